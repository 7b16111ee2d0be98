using System.IO;

namespace MudTool
{
    public static class RWLocalFile
    {
        public static bool IsHaveFile(string path)
        {
            return File.Exists(path);
        }

        public static Stream ReadFile(string path)
        {
            return File.OpenRead(path);
        }

        /// <summary>
        /// Writes str to dir/name.sav and keeps a copy in dir/name.bank. The copy is written first,
        /// so whenever one file is being written the other is whole.
        /// </summary>
        public static void SaveString(string str, string dir, string name)
        {
            File.WriteAllText(dir + "/" + name + ".bank", str);
            File.WriteAllText(dir + "/" + name + ".sav", str);
        }

        public static void DelectFile(string path)
        {
            File.Delete(path);
        }
    }
}
