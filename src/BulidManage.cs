/*
 * Manages the player's houses: LoadConfig reads address parts, the fee range and house records
 * from XmlData tables, and InitShowBuild fills a list of four random houses on sale. BuyBuildData
 * charges the player and adds a shown house to the owned list. SellBuildData drops an owned house
 * and pays back part of its price. Owned and shown houses both live in one BuildManageData object,
 * which Save hands back directly. Prices scale by TodayFee, a percentage rerolled with each new
 * sale list, and Account rerolls that list on Mondays. SetBuildCom ties an owned house to a
 * company id, with a per-company cap.
 */
using System.Collections.Generic;
using UnityEngine;
using MellaZo;
using SaveDataPacket;
using UnityEngine.Events;

public class BulidManage {

    /// <summary>
    /// Holds BuyID (owned houses), ShowID (houses on sale), TodayFee and the refresh Time.
    /// </summary>
    private BuildManageData buildData;

    public string[] addressCity;
    public string[] addressRoad;
    public int addressMaxNum;

    /// <summary>
    /// House records keyed by house id; "price" sets buy and sell amounts, and "room" sets staff
    /// capacity.
    /// </summary>
    public XmlData houseData;

    public int canBuyNum;

    /// <summary>
    /// Bounds for TodayFee, read from the "min;max" text of house_range.
    /// </summary>
    private int max_range;
    private int min_range;

    /// <summary>
    /// Percentage of the price-times-fee amount kept back when a house is sold.
    /// </summary>
    public int houseFee;

    PlayerInfo play;
    public Dictionary<string, string>[] houseInfo;

    /// <summary>
    /// LoadConfig must run first, because InitShowBuild draws from houseInfo and the fee range.
    /// InitShowBuild reads the game time through ObjectManage, since play is only set after it.
    /// </summary>
    public BulidManage(PlayerInfo play) {
        buildData = new BuildManageData();
        LoadConfig();
        InitShowBuild(play.GameTime());
        this.play = play;
    }
    /// <summary>
    /// Keeps the saved sale list and fee as they are; nothing is rerolled on load.
    /// </summary>
    public BulidManage(BuildManageData data) {
        buildData = data;
        LoadConfig();
        play = ObjectManage.GM.GetObject<PlayerInfo>();
    }
    public BuildManageData GetBuildData() {
        return buildData;
    }
    public BuildManageData Save() {
        return buildData;
    }

    /// <summary>
    /// True as soon as one owned house has a null or empty Com; an empty owned list gives false.
    /// </summary>
    public bool isHaveNoComBuild() {
        for (int i = 0; i < buildData.BuyID.Count; i++) {
            if (buildData.BuyID[i].Com == null || buildData.BuyID[i].Com == string.Empty) return true;
        }
        return false;
    }

    /// <summary>
    /// Adds a house of id "1000" at a random address, assigned to com, without charging any money.
    /// </summary>
    public void InitDefault(string com) {
        var data = InitBuild("1000");
        data.Com = com;

        buildData.BuyID.Add(data);
    }
    /// <summary>
    /// Sums the "room" values of every house owned by com; for example, houses with 5 and 8 rooms
    /// give 13.
    /// </summary>
    public int GetCanStaff(string com) {
        int num = 0;
        for (int i = 0; i < buildData.BuyID.Count; i++) {
            if (buildData.BuyID[i].Com == com) {
                num += houseData[buildData.BuyID[i].Id]["room"].StringToInt();
            }
        }
        return num;
    }
    public void Account(System.DateTime time) {
        if (time.DayOfWeek== System.DayOfWeek.Monday) {
            play.message.addMessage("新的楼盘开售了", MessageType.House, "3");
            InitShowBuild(time);
        }
    }
    /// <summary>
    /// Picks the four houses independently, so the same house id can appear more than once, each at
    /// its own random address.
    /// </summary>
    public void InitShowBuild(System.DateTime time) {
        buildData.Time = ObjectManage.GM.GetObject<PlayerInfo>().GameTime().SaveTimeParse();
        buildData.TodayFee = RandomTool.GetRandom(min_range, max_range);
        buildData.ShowID.Clear();
        for (int i = 0; i < 4; i++) {
            var num = RandomTool.GetRandom(0, houseInfo.Length);
            var house = InitBuild(houseInfo[num]["id"]);
            house.IsSell = false;
            buildData.ShowID.Add(house);
        }
    }
    /// <summary>
    /// Address parts are indexes into addressCity and addressRoad; HouseNum starts at 1.
    /// </summary>
    public BuildData InitBuild(string id) {
        return new BuildData() {
            Id = id,
            City = RandomTool.GetRandom(0, addressCity.Length),
            Road = RandomTool.GetRandom(0, addressRoad.Length),
            HouseNum = RandomTool.GetRandom(1, addressMaxNum)
        };

    }
    /// <summary>
    /// A house missing from ShowID gets a hint and no purchase. Cost is price × TodayFee / 100; for
    /// example, price 200000 at fee 90 costs 180000. After the purchase the house stays in ShowID
    /// with IsSell set.
    /// </summary>
    public void BuyBuildData(BuildData buid) {
        if (!buildData.ShowID.Contains(buid)) {
            ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "该房已售出，不可购买",new string[] { "确定" },new UnityAction[] { delegate
            {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            } });
            return;
        }
        var house = houseData[buid.Id]["price"].StringToInt();
        if (ObjectManage.GM.GetObject<PlayerInfo>().GetAllUseMoney() < house * 0.01f * buildData.TodayFee) {
            ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "个人资金不足无法购买，无法购买", new string[] { "前往获取", "确定" }, new UnityAction[] { delegate
            {
                GameCenter.Single.ShowBarPanel();
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            }, delegate
            {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            }});
            return;
        }
        ObjectManage.GM.GetObject<PlayerInfo>().UseMoney(house * 0.01f * buildData.TodayFee);
        buildData.BuyID.Add(buid);
        buid.IsSell = true;
    }
    /// <summary>
    /// Pays price × TodayFee% × (100 − houseFee)%, using today's fee: price 200000, fee 90 and
    /// houseFee 10 pay 162000. A house not owned is ignored.
    /// </summary>
    public void SellBuildData(BuildData build) {
        var money = houseData[build.Id]["price"].StringToInt();

        if (buildData.BuyID.Contains(build)) {
            buildData.BuyID.Remove(build);
            ObjectManage.GM.GetObject<PlayerInfo>().GetMoney(money * 0.01f * buildData.TodayFee * 0.01f * (100 - houseFee));
        }
    }


    public void LoadConfig() {
        var value = new XmlData("DefaultValue");
        addressCity = value["address_city"]["value"].Split(';');
        addressRoad = value["address_road"]["value"].Split(';');
        var house = new XmlData("House");
        // Copies the house records into an array so that InitShowBuild can pick one by random
        // index.
        houseInfo = new Dictionary<string, string>[house.data.Count];
        house.data.Values.CopyTo(houseInfo, 0);
        houseData = house;
        addressMaxNum = value["address_maxnum"]["value"].StringToInt();
        canBuyNum = value["max_house"]["value"].StringToInt();
        var range = value["house_range"]["value"].Split(';');
        min_range = range[0].StringToInt();
        max_range = range[1].StringToInt();
        houseFee = value["house_fee"]["value"].StringToInt();
    }

    public string GetAddressString(BuildData build) {
        return addressCity[build.City] + addressRoad[build.Road] + build.HouseNum + "号";
    }
    /// <summary>
    /// An empty com unassigns the house with no check. Otherwise the house is assigned only while
    /// the company's owned count is below its GetBuildMaxNum; that count includes this house if it
    /// is already assigned to com.
    /// </summary>
    public void SetBuildCom(BuildData build,string com) {
        if (com != string.Empty) {
            var buildNum = play.companyManage.GetComById(com).GetBuildMaxNum();
            var comNum = GetComBuildNum(com);
            if (buildNum > comNum) {
                build.Com = com;
            }
            else {
                ObjectManage.GM.GetObject<HintPanel>().ShowHint("系统提示", "该公司购房次数已经达上限", new string[] { "确定" }, new UnityAction[] { delegate
                {
                    ObjectManage.GM.GetObject<HintPanel>().HideView();
                } });
            }
        }
        else {
            build.Com = com;
        }
    }

    public int GetComBuildNum(string com) {
        var num = 0;
        for (int i = 0; i < buildData.BuyID.Count; i++) {
            if (com == buildData.BuyID[i].Com)  num++;
        }
        return num;
    }
}
