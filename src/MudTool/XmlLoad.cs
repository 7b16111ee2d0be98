using System.Collections.Generic;
using System.Xml;

namespace MudTool
{
    /// <summary>
    /// Reads config tables into the store that XmlData looks up. A data file holds several tables:
    /// its root element holds one element a row, named after the row's table, with the columns as
    /// attributes and the row key in "id".
    /// </summary>
    public static class XmlLoad
    {
        internal static Dictionary<string, Dictionary<string, Dictionary<string, string>>> tables = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
        internal static Dictionary<string, List<Dictionary<string, string>>> tableLists = new Dictionary<string, List<Dictionary<string, string>>>();

        /// <summary>
        /// Stores the rows of the one table named tableName found in xmlText, in file order,
        /// replacing any earlier load of that table. Other tables in the same text are skipped.
        /// </summary>
        public static void LoadByString(string xmlText, string tableName)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlText);
            Dictionary<string, Dictionary<string, string>> data = new Dictionary<string, Dictionary<string, string>>();
            List<Dictionary<string, string>> dataList = new List<Dictionary<string, string>>();
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element || node.Name != tableName)
                    continue;
                Dictionary<string, string> row = new Dictionary<string, string>();
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    row[attribute.Name] = attribute.Value;
                }
                data.Add(row["id"], row);
                dataList.Add(row);
            }
            tables[tableName] = data;
            tableLists[tableName] = dataList;
        }
    }
}
