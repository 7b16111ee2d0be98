// BarPanel has `using cfg;` and uses nothing from it; the namespace only has to exist.
namespace cfg
{
}
