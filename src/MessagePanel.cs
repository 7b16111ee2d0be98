/*
 * A popup listing the player's messages as text rows taken from an ItemManage pool, rebuilt on
 * every show or refresh; clicking the mask closes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessagePanel : PopupUIbase
{
    private ItemManage itemManage;
    private PlayerInfo play;
    public override void Init()
    {
        base.Init();
        itemManage = new ItemManage(transform.Find("Scroll View/Viewport").Find("Content/Text").gameObject);
        OnClickMaskCallback(() => HideView());

    }

    public override void ShowView()
    {
        if (play == null) play = this.GetObject<PlayerInfo>();
        base.ShowView();
        RefreshView();
    }

    public override void RefreshView()
    {
        // Refresh requests while hidden do nothing; ShowView refreshes once the panel is active.
        if (!gameObject.activeSelf) return;
        itemManage.HideAll();
        base.RefreshView();

        // Rows are added from the last stored message back to the first.
        for (int i = play.message.message.Count - 1; i >= 0; i--)
        {
            Text text = itemManage.Instantiate<Text>();
            text.text = MessageManage.MessageToString(play.message.message[i]);
            // Sizes each row to its text right away, before layout runs.
            text.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        }
        StartCoroutine(layOut());
    }

    IEnumerator layOut()
    {
        // Waits one frame before touching the layout group.
        yield return 0;
        itemManage.prefabItem.transform.parent.GetComponent<VerticalLayoutGroup>().useGUILayout = true;
    }
    void OnDestroy()
    {
        itemManage.ClearAll();
    }
}
