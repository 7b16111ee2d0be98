using System.Collections.Generic;
using UnityEngine;

namespace MudTool
{
    public static class ABLoad
    {
        private static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Loads the bundle at path. A bundle can be open only once, so with isCache it is kept and
        /// every later request for the same path gets the one already open.
        /// </summary>
        public static AssetBundle LoadAssetBundles(string path, bool isCache)
        {
            AssetBundle bundle;
            if (bundles.TryGetValue(path, out bundle))
                return bundle;
            bundle = AssetBundle.LoadFromFile(path);
            if (isCache)
                bundles[path] = bundle;
            return bundle;
        }
    }
}
