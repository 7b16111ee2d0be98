using System.Collections.Generic;

namespace MudTool
{
    /// <summary>
    /// View of one config table that XmlLoad has already read. Building one is a cheap lookup with
    /// no parsing, so callers may make a new one wherever they need it.
    /// </summary>
    public class XmlData
    {
        /// <summary>
        /// Rows by their id, in file order. Each row maps column to raw cell text and also holds "id".
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> data;
        /// <summary>
        /// The same rows by position.
        /// </summary>
        public List<Dictionary<string, string>> dataList;

        public XmlData(string table)
        {
            data = XmlLoad.tables[table];
            dataList = XmlLoad.tableLists[table];
        }

        public Dictionary<string, string> this[string id]
        {
            get
            {
                return data[id];
            }
        }

        public int Count
        {
            get
            {
                return dataList.Count;
            }
        }
    }
}
