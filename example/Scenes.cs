// The scenes of the Unity project, built in code as the player would load them.
using EngineHost;
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Player.RegisterScene("Init", BuildInit);
        Player.RegisterScene("Home", delegate { });
    }

    /// <summary>
    /// The GameCenter root (the screen's canvas, kept across scenes) with the guide overlay, and the
    /// splash object that loads the config; fields are set before the objects wake, as the inspector
    /// would.
    /// </summary>
    static void BuildInit()
    {
        GameObject center = new GameObject("GameCenter");
        center.SetActive(false);
        ((RectTransform)center.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        GameCenter game = center.AddComponent<GameCenter>();
        game.headIcon = new Sprite[3];
        for (int i = 0; i < game.headIcon.Length; i++)
        {
            game.headIcon[i] = Resources.Load<Sprite>("Head/head_" + (i + 1));
        }
        center.AddComponent<HttpManage>().ipAddress = HttpManage.AddressEnum.loopback;
        center.SetActive(true);
        Object.Instantiate(Resources.Load<GameObject>("Prefab/UI/Guide")).transform.SetParent(center.transform, false);

        GameObject init = new GameObject("InitScene");
        init.SetActive(false);
        init.AddComponent<AssetsLoadScript>();
        init.AddComponent<InitScene>().Mask = Resources.Load<Sprite>("Mask");
        init.SetActive(true);
    }
}
