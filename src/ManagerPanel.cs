/*
 * Shows the player's talent list as rows of manager candidates and lets the player hire one or pay
 * to regenerate the list. Init must run first, because InitShowView relies on the row template,
 * labels and back button that Init finds. The play reference is filled only in InitShowView, so
 * the refresh handler expects the list to have been shown at least once. Clicking a row passes
 * that entry to play.managers.OfficeManager and then rebuilds the list. Showing the panel turns on
 * the shared bottom bar and hides the home frame buttons, and HideView reverses both.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManagerPanel : BaseGmManage {
    public ItemManage<ManagerItemPanel> managerItem;
    ButtonExtend btnBack = null;
    Text labTitle = null;
    Text labBottomTitile = null;
    PlayerInfo play;
    TimeAction bidAction;
    ButtonExtend Btnrefresh = null;
    int refreshMoney = 0;
    public override void Init() {
        base.Init();
        // The refresh cost is read once, from the "talent_refresh" entry of the DefaultValue
        // config table.
        refreshMoney = MudTool.MyConvert.StringToInt(new MudTool.XmlData("DefaultValue")["talent_refresh"]["value"]);
        btnBack = transform.parent.Find("Bottom/Back").GetComponent<ButtonExtend>();
        Btnrefresh = transform.Find("refresh").GetComponent<ButtonExtend>();
        labBottomTitile = transform.parent.Find("Bottom/Text").GetComponent<Text>();
        labTitle = transform.Find("Text").GetComponent<Text>();
        managerItem = new ItemManage<ManagerItemPanel>(transform.Find("Scroll View/Viewport/Content").Find("ManagerPanel").GetComponent<ManagerItemPanel>());
        // The template row stays hidden, so only rows created through ItemManage become visible.
        managerItem.prefabItem.HideView();
        Btnrefresh.onClick_AddListener(() => {
            // The action array lines up with the label array by index: the first action cancels
            // and the second confirms.
            ObjectManage.GM.GetObject<HintPanel>().ShowHint(string.Empty, "刷新将消耗个人资金" + refreshMoney, new string[] { "取消", "确定" }, new UnityEngine.Events.UnityAction[] {
                ()=>{ObjectManage.GM.GetObject<HintPanel>().HideView();},
                ()=> {
                    // The confirmation is closed first because the same HintPanel may be reopened
                    // at once with the insufficient-funds message.
                    ObjectManage.GM.GetObject<HintPanel>().HideView();
                    // Only a strictly smaller balance is refused, so a balance of 500 against a
                    // cost of 500 still goes ahead.
                    if(play.GetAllUseMoney()<refreshMoney){
                        ObjectManage.GM.GetObject<HintPanel>().ShowHint(string.Empty, "个人资金不足", new string[] { "确定"},new UnityEngine.Events.UnityAction[] {
                            ()=>{ObjectManage.GM.GetObject<HintPanel>().HideView();}
                        });
                    }else{
                         // The money is taken first, then the market is regenerated, and then the
                         // rows are redrawn from the new talent list.
                         play.UseMoney(refreshMoney);
                        play.managers.InitTalentMarket();
                        InitShowView();
                    }
                   
                }
            });
            
        });
    }
    public void InitShowView() {
        if (play == null) {
            play = GetObject<PlayerInfo>();
        }
        // Rows from the previous call are hidden before new ones are taken, so repeated rebuilds
        // do not leave stale rows showing.
        managerItem.HideAll();
        labTitle.text = "人才市场";
        for (int index = 0; index < play.managers.talent.Count; index++) {
            ManagerItemPanel item = managerItem.Instantiate();
            SaveDataPacket.ManagerData mdata = play.managers.talent[index];
            string ability = play.managers.SkillConfig[play.managers.ManagerConfig[mdata.Id]["passive"]]["desc"] + " " + mdata.Value + "%";
            string name = play.managers.ManagerConfig[mdata.Id]["name"] + "    " + play.managers.ManagerConfig[mdata.Id]["level"];
            string like = play.auction.auctionConfig[mdata.Likeid]["name"] + "x1/年   \n藏品数:" + play.collect.getNum(mdata.Likeid);
            // Icon numbers in the config start at 1 while headIcon starts at 0, so an icon value
            // of "3" selects headIcon[2].
            int icon = MudTool.MyConvert.StringToInt(play.managers.ManagerConfig[mdata.Id]["icon"]) - 1;
            // mdata is declared inside the loop, so each row's callback hires its own entry.
            item.InitShowView(GameCenter.Single.headIcon[icon], name, ability, like, () => {
                play.managers.OfficeManager(mdata);
                InitShowView();
            });
        }
        ShowView();
        btnBack.transform.parent.gameObject.SetActive(true);
        labBottomTitile.text = "人才市场";
        GameCenter.Single.homeFrame.SetButton(false);
        // InitShowView runs again after every hire and refresh, so the old back handlers are
        // removed first to keep them from stacking.
        btnBack.onClick_RemoveAllListener();
        btnBack.onClick_AddListener(() => {
            btnBack.transform.parent.gameObject.SetActive(true);
            HideView();
        });
    }

    public override void HideView() {
        base.HideView();
        btnBack.transform.parent.gameObject.SetActive(false);
        GameCenter.Single.homeFrame.SetButton(true);
        GameCenter.Single.investPanel.SetButtonPanel(true);
    }
}
