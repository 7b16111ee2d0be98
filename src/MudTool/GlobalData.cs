using UnityEngine;

namespace MudTool
{
    public static class GlobalData
    {
        /// <summary>
        /// Folder of the save files, without a trailing slash.
        /// </summary>
        public static string SavePath()
        {
            return Application.persistentDataPath;
        }

        /// <summary>
        /// Folder of the asset bundles, with a trailing slash.
        /// </summary>
        public static string AssetPath()
        {
            return Application.streamingAssetsPath + "/";
        }
    }
}
