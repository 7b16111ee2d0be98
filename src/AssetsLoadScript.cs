/*
 * Loads the XML configuration tables out of asset bundles, one table per frame, and registers each
 * parsed table under a name. StartLoadConfig builds the list of entries and starts the LoadAsset
 * coroutine. For each entry the coroutine opens the bundle from GlobalData.AssetPath and passes
 * one TextAsset's text to XmlLoad. Once every entry is done, unused assets are unloaded and a
 * forced generation-0 collection runs.
 */
using MudTool;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetsLoadScript : MonoBehaviour
{

    /// <summary>
    /// Each entry is {bundle file, TextAsset name inside that bundle, name the table is registered
    /// under}, e.g. {"data", "Auction", "Skill"}.
    /// </summary>
    private List<string[]> DataConfig;

    public void StartLoadConfig()
    {
        DataConfig = new List<string[]>();
        DataConfig.Add(new string[] { "data", "Item", "Item" });
        DataConfig.Add(new string[] { "data", "Item", "Company" });
        DataConfig.Add(new string[] { "data", "Default", "DefaultCom" });
        DataConfig.Add(new string[] { "data", "Default", "Stocktech" });
        DataConfig.Add(new string[] { "data", "RndEvent", "Event" });
        DataConfig.Add(new string[] { "data", "RndEvent", "Msg" });
        DataConfig.Add(new string[] { "data", "Tech", "Tech" });
        DataConfig.Add(new string[] { "data", "Default", "DefaultValue" });
        DataConfig.Add(new string[] { "data", "House", "House" });
        DataConfig.Add(new string[] { "data", "Auction", "Auction" });
        DataConfig.Add(new string[] { "data", "Auction", "Manager" });
        DataConfig.Add(new string[] { "data", "Auction", "Skill" });
        DataConfig.Add(new string[] { "data", "Hospital", "Hosevent" });
        DataConfig.Add(new string[] { "data", "Hospital", "Hosfee" });
        DataConfig.Add(new string[] { "data", "Hospital", "Hosstatus" });
        DataConfig.Add(new string[] { "data", "Hospital", "Hostech" });
        DataConfig.Add(new string[] { "data", "Unlock", "Unlock" });
        DataConfig.Add(new string[] { "data", "Unlock", "FirstUse" });
        StartCoroutine(LoadAsset());
    }

    IEnumerator LoadAsset()
    {

        for (int i = 0; i < DataConfig.Count; i++)
        {
            // Yielding before each load spreads the 18 entries over 18 frames, with the first
            // landing one frame after StartLoadConfig.
            yield return 0;
            LoadDataConfig(DataConfig[i][0], DataConfig[i][1], DataConfig[i][2]);
        }
        Resources.UnloadUnusedAssets();
        GC.Collect(0, GCCollectionMode.Forced);
    }

    private void LoadDataConfig(string abFileName, string configFileName, string ConfigName)
    {
        AssetBundle dataAB = ABLoad.LoadAssetBundles(GlobalData.AssetPath() + abFileName, true);
        XmlLoad.LoadByString(dataAB.LoadAsset<TextAsset>(configFileName).text, ConfigName);
    }
}
