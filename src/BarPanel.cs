/*
 * Builds a scrollable list of two rewarded-ad offers and applies purchase rewards to the player.
 * Init clones rows from a template item and registers a callback that the Android SDK calls when
 * an ad finishes. The clicked row sets nowAwardID before ShowAdAward asks the SDK for an ad, so
 * GetADAward knows later which reward to grant. overCharge and GetMonthOver add money, days or
 * flags to PlayerInfo, report the amount through HttpManage and show a confirmation hint. Every
 * granting method ends in RefreshView, so the cooldown labels and amounts are redrawn.
 */
using cfg;
using MudTool;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BarPanel : BaseGmManage
{

    /// <summary>
    /// Sprites indexed by the row index passed to AddItme: index 0 is the money row and 1 the
    /// health row, so the array needs at least two entries.
    /// </summary>
    public Sprite[] icon;
    ItemManage<BarMessageItem> prefabItem;
    private PlayerInfo play;
    /// <summary>
    /// Shared between ShowAdAward and GetADAward: the clicked row writes it, and the SDK's ad
    /// callback reads it afterwards.
    /// </summary>
    private AdAwardType nowAwardID;
    public override void Init()
    {
        base.Init();
       
        prefabItem = new ItemManage<BarMessageItem>(transform.Find("Scroll View").Find("Viewport").Find("Content").Find("BarItem").GetComponent<BarMessageItem>());
        // Assigns the delegate rather than adding to it, so this handler replaces whatever
        // OnAdAward held before. The json payload is only logged; the reward is chosen from
        // nowAwardID.
        AndroidSDK.GetSinagle().OnAdAward = (json) =>
        {
            Debug.Log(json);
            GetADAward();
        };
    }

    public override void ShowView()
    {
        // PlayerInfo is fetched on first show because RefreshView dereferences play, so ShowView
        // must run before any refresh.
        if (play == null)
        {
            play = GetObject<PlayerInfo>();
        }
        base.ShowView();
        RefreshView();
    }

    public override void RefreshView()
    {
        base.RefreshView();
        // Hides the rows from the previous refresh so the list shows only the two rows added
        // below.
        prefabItem.HideAll();
        // Ad money grows by 400 for each full week of game time since Unit.StartTime: 15.2 days
        // gives (int)2.17 = 2, so 400*(1+2) = 1200. GetADAward repeats this formula, so the shown
        // amount and the granted amount stay equal only while both match.
        float m =400*( 1+(int)((play.GameTime() - Unit.StartTime).TotalDays / 7));
        // The first button label is used when JudgeIsCD returns true. ShowAdAward refuses to run
        // when it returns false, so true marks a reward that is available.
        AddItme(0, "天使基金", "观看广告可以获得少量资金\n金额："+ToolExent.ToUnitString(m),play.awradManage.JudgeIsCD(AdAwardType.money)? "观看":"冷却中",()=>
        {
            nowAwardID = AdAwardType.money;
            ShowAdAward();
        });
        AddItme(1, "急救箱", "医院爸爸回复少量生命\n回复量："+20, play.awradManage.JudgeIsCD(AdAwardType.hp) ? "观看" : "冷却中", () =>
        {
            nowAwardID = AdAwardType.hp;
            ShowAdAward();
        });
    }
    /// <summary>
    /// Scans the "month_card" list in loginData for an entry whose "id" equals id. Returns false
    /// when loginData, the key or the list is absent, or when the list is empty.
    /// </summary>
    public bool IsSuperVip(string id = "8")
    {
        if (Unit.loginData != null)
        {
            if (Unit.loginData.ContainsKey("month_card"))
            {
                List<object> vipData = Unit.loginData["month_card"] as List<object>;
                if (vipData != null)
                {
                    if (vipData.Count > 0)
                    {
                        for (int i = 0; i < vipData.Count; i++)
                        {
                            Dictionary<string, object> itemData = vipData[i] as Dictionary<string, object>;
                            if (itemData["id"].ToString() == id)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Sends the charge request and the verify request, then grants the reward for id through
    /// overCharge in the same call, with isFirst false. Both response callbacks are empty.
    /// </summary>
    public void SendMessage(int id)
    {
        string Orderid = string.Empty;
        GetObject<HttpManage>().ChargeRequest(id, (data) =>
        {
        });
        GetObject<HttpManage>().ChargeVerify(Orderid, id.ToString(), (Vdata) =>
        {
        });
        overCharge(id.ToString(), false);
    }

    /// <summary>
    /// Id "7" grants 200000 and uses up one VipDay; id "8" grants 1000000 and uses up one
    /// SupVipDay. Any other id grants nothing but still reports 100 to the server and shows the
    /// success hint.
    /// </summary>
    public void GetMonthOver(string id)
    {
        int money = 100;
        switch (id)
        {
            case "7":
                money = 200000;
                GetObject<PlayerInfo>().GetMoney(200000);
                play.unLockManage.VipDay--;
                break;
            case "8":
                money = 1000000;
                GetObject<PlayerInfo>().GetMoney(1000000);
                play.unLockManage.SupVipDay--;
                break;
        }
        GetObject<HttpManage>().SendChargeGetReward(id, money);
        GetObject<HintPanel>().ShowHint("系统提示", "领取成功", new[] { "确定" }, new UnityAction[] { () => {
                GetObject<HintPanel>().HideView();
        } });
        RefreshView();
    }

    /// <summary>
    /// Applies a purchase by its id string. Packs "2" to "4" pay double while their Charge flag is
    /// unset and then set it. Pack "1" pays another 10000 while Isfrist is set. "5" and "6" unlock
    /// a speed setting and reapply it, "7" and "8" add 30 VipDay, and "9" and "10" pay a fixed sum
    /// and set a fund flag. Unknown ids only show the hint, save and report 0.
    /// </summary>
    public void overCharge(string id, bool isFirst = false)
    {
        int n = 0;
        switch (id)
        {
            case "1":
                n = 10000;
                GetObject<PlayerInfo>().GetMoney(10000);
                if (GetObject<PlayerInfo>().unLockManage.Isfrist)
                {
                    GetObject<PlayerInfo>().GetMoney(10000);
                    n = 20000;
                    isFirst = false;
                }
                GetObject<PlayerInfo>().unLockManage.Isfrist = false;

                break;
            case "2":
                // The first purchase of "2", with Charge1 false, grants 100000*2 = 200000; later
                // purchases grant 100000.
                GetObject<PlayerInfo>().GetMoney(100000 * (play.unLockManage.Charge1 ? 1 : 2));
                n = 100000 * (isFirst ? 1 : 2);
                play.unLockManage.Charge1 = true;
                break;
            case "3":
                GetObject<PlayerInfo>().GetMoney(1000000 * (play.unLockManage.Charge2 ? 1 : 2));
                play.unLockManage.Charge2 = true;
                n = 1000000 * (isFirst ? 1 : 2);
                break;
            case "4":
                GetObject<PlayerInfo>().GetMoney(10000000 * (play.unLockManage.Charge3 ? 1 : 2));
                play.unLockManage.Charge3 = true;
                n = 10000000 * (isFirst ? 1 : 2);
                break;
            case "5":
                play.setting.Speed2 = 1;
                SetSpeed();
                break;
            case "6":
                play.setting.Speed4 = 1;
                SetSpeed();
                break;
            case "7":
                play.unLockManage.VipDay += 30;
                break;
            case "8":
                play.unLockManage.VipDay += 30;                
                break;
            case "9":
                GetObject<PlayerInfo>().GetMoney(3000000);
                n = 3000000;
                play.unLockManage.fund2 = true;
                break;
            case "10":
                GetObject<PlayerInfo>().GetMoney(80000000);
                n = 80000000;
                play.unLockManage.fund4 = true;
                break;
            default:
                break;
        }
        GetObject<HintPanel>().ShowHint("系统提示", "购买成功", new[] { "确定" }, new UnityAction[] { () => {
            GetObject<HintPanel>().HideView();
        } });
        play.SaveData();
        GetObject<HttpManage>().SendChargeGetReward(id, n);
        RefreshView();
    }

    /// <summary>
    /// The speed starts at 1, Speed4 adds 1 and Speed2 adds 0.5. Both unlocked gives 2.5, Speed4
    /// alone gives 2 and Speed2 alone gives 1.5.
    /// </summary>
    public void SetSpeed()
    {
        float n = 1;
        if (play.setting.Speed4 == 1) n += 1f;
        if(play.setting.Speed2 == 1) n += 0.5f;
        GameCenter.Single.ChangADaySpeed( n);
    }

    /// <summary>
    /// Returns early while the reward is cooling down. Otherwise it maps nowAwardID to an SDK scene
    /// string and asks the SDK to show it at origin with the full screen size. An unmapped type
    /// passes an empty scene string. The reward arrives later through the OnAdAward callback.
    /// </summary>
    public void ShowAdAward()
    {
        if(!play.awradManage.JudgeIsCD(nowAwardID))
        {
            return;
        }
        string scenID = string.Empty;
        switch (nowAwardID)
        {
            case AdAwardType.money:
                scenID = "bbtest1_1";
                break;
            case AdAwardType.hp:
                scenID = "bbtest1_2";
                break;
            default:
                break;
        }
        AndroidSDK.GetSinagle().ShowScene(scenID, 0.ToString(), 0.ToString(), Screen.width.ToString(), Screen.height.ToString());
    }
    /// <summary>
    /// Takes a row from prefabItem, initialises it and fills it. index selects the sprite in icon,
    /// so an index past the end of the array throws IndexOutOfRangeException.
    /// </summary>
    public void AddItme(int index,string title,string info,string btn=null,UnityAction onclick = null)
    {
        var item = prefabItem.Instantiate();
        item.Init();
        item.InitShow(icon[index],title,info, btn, onclick);
        item.ShowView();
    }

   /// <summary>
   /// Grants the reward for nowAwardID, then starts that reward's cooldown with SetTime and
   /// refreshes, so the row switches to its cooldown label.
   /// </summary>
   public void GetADAward()
    {
        switch (nowAwardID)
        {
            case AdAwardType.money:
                play.GetMoney(400 * (1 + (int)((play.GameTime() - Unit.StartTime).TotalDays / 7)));
                break;
            case AdAwardType.hp:
                play.hospital.GetAdAwardHp();
                break;
            default:
                break;
        }
        play.awradManage.SetTime(nowAwardID);
        RefreshView();
    }
}
