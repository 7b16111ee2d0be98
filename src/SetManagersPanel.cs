/*
 * A popup that assigns one of the player's managers to a Company, or leaves the post empty.
 * InitShowView lists the managers that are free or already on this company, highlights the current
 * one and then appends a vacancy row. Either choice frees the previous manager's Com, updates
 * com.manager.Id, refreshes industryInfo and closes the popup. Clicking the mask also closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetManagersPanel : PopupUIbase {
    ItemManage<SetManagersItem> itemlist = null;
    PlayerInfo play;
    GameObject text=null;
    public override void Init() {
        base.Init();
        itemlist = new ItemManage<SetManagersItem>(transform.Find("Scroll View/Viewport").Find("Content/SetManagersItem").GetComponent<SetManagersItem>());
        text = transform.Find("Text").gameObject;
        OnClickMaskCallback(() => {
            HideView();
        });
    }

    public void InitShowView(Company com) {
        if (play == null) {
            play = GetObject<PlayerInfo>();
        }
        
        itemlist.HideAll();
        for (int index = 0; index < play.managers.managers.Count; index++) {
            SaveDataPacket.ManagerData mdata = play.managers.managers[index];
            // Managers whose Com names another company are skipped, and a null or empty Com counts
            // as free.
            if (mdata.Com == string.Empty || mdata.Com == null || mdata.Com == com.typeid) {
                SetManagersItem item = itemlist.Instantiate();
                string name = play.managers.ManagerConfig[mdata.Id]["name"] + "   " + play.managers.ManagerConfig[mdata.Id]["level"] + "   " + play.auction.auctionConfig[mdata.Likeid]["name"];
                string passe = play.managers.SkillConfig[play.managers.ManagerConfig[mdata.Id]["passive"]]["desc"] + " " + mdata.Value + "%";
                int icon = MudTool.MyConvert.StringToInt(play.managers.ManagerConfig[mdata.Id]["icon"]) - 1;
                item.InitView(GameCenter.Single.headIcon[icon], name, passe, () => {
                    // The old manager is released first, so its Com no longer points at this
                    // company. Picking the same manager again clears its Com and then sets it
                    // back.
                    if(com.manager.Id!= string.Empty&&com.manager.Id != null)
                    {
                        play.managers.GetManager(com.manager.Id).Com = string.Empty;
                    }
                    mdata.Com = com.typeid;
                    com.manager.Id = mdata.Id;
                    GameCenter.Single.industryInfo.RefreshManager();
                    HideView();
                });
                if (mdata.Com == com.typeid) {
                    item.SetSelect();
                } else {
                    item.SetCancel();
                }
                
            }
        }
        // The vacancy row is added whenever the player has any manager, even if all of them work
        // elsewhere. With no managers at all, only the hint text is shown.
        if (play.managers.managers.Count == 0) {
            text.SetActive(true);
        } else {
            SetManagersItem vacantItem = itemlist.Instantiate();
            text.SetActive(false);
            vacantItem.InitView(null, "空缺该职位", string.Empty, () => {
                if(com.manager.Id!= string.Empty&&com.manager.Id != null)
                {
                    play.managers.GetManager(com.manager.Id).Com = string.Empty;
                }
                com.manager.Id = string.Empty;
                GameCenter.Single.industryInfo.RefreshManager();
                HideView();
            });
            // The vacancy row is highlighted when the company's manager Id is null or empty.
            if (com.manager.Id == string.Empty||com.manager.Id==null) {
                vacantItem.SetSelect();
            } else {
                vacantItem.SetCancel();
            }
        }
        ShowView();
    }
}
