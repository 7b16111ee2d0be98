namespace MudTool
{
    /// <summary>
    /// Marks a plain object kept in ObjectManage (PlayerInfo). Nothing calls members through it.
    /// </summary>
    public interface BaseInter
    {
    }
}
