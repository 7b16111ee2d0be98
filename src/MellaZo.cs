namespace MellaZo
{
    /// <summary>
    /// The unqualified XmlData of the files that use MellaZo; it reads the same store as
    /// MudTool.XmlData.
    /// </summary>
    public class XmlData : MudTool.XmlData
    {
        public XmlData(string table) : base(table)
        {
        }
    }
}
