// Stand-in for the ad SDK: a rewarded ad is always reported as watched.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.Events;

public class AndroidSDK
{
    private static AndroidSDK single;

    // Called with the SDK's JSON once per rewarded ad watched; the game assigns it.
    public UnityAction<string> OnAdAward;

    public static AndroidSDK GetSinagle()
    {
        if (single == null)
        {
            single = new AndroidSDK();
        }
        return single;
    }

    public void initSDK()
    {
        // Nothing to set up, so calling it again is harmless.
    }

    // Shows the rewarded ad for the scene; x, y, w and h only place the ad on screen.
    public void ShowScene(string sceneId, string x, string y, string w, string h)
    {
        if (OnAdAward == null)
        {
            return;
        }
        Dictionary<string, object> award = new Dictionary<string, object>
        {
            { "scene", sceneId },
            { "watched", true }
        };
        OnAdAward.Invoke(JsonSerializer.Serialize(award));
    }
}
