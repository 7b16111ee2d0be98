/*
 * Holds one player's game state: flowing and fixed money, game date, packets and every feature
 * manager, built either fresh for a new game or from a protobuf save string. AccountOnDay is the
 * daily step: it advances the date, settles companies, recomputes fixed money, runs the managers
 * whose features are unlocked, and ends by writing the whole state back with SaveData. Money
 * changes go through UseMoney and GetMoney, which also refresh fixed money. Change events are
 * queued on TickManage.queueAction rather than raised at once. The addition getters combine
 * manager, technology and stock percentages into multipliers.
 */
using MudTool;

public class PlayerInfo : BaseInter {

    #region fund
    /// <summary>
    /// 流动资金
    /// </summary>
    public double flowMoney {
        get;
        private set;
    }
    private double fixedmoney;
    /// <summary>
    /// 固定资金
    /// </summary>
    public double fixedMoney {
        // The setter ignores the value given: fixed money is always recomputed from the
        // companies' money.
        get {
            return fixedmoney;
        }
        set {
            fixedmoney = 0;
            fixedmoney += companyManage.GetAllCompanyMoney();
            // The callback reads the field when the queue runs, so several changes queued before
            // then all report the latest value.
            TickManage.queueAction.Enqueue(() => {
                if (OnFixedChange != null)
                    OnFixedChange(fixedmoney);
            });
        }
    }
    /// <summary>
    /// 固定资金事件
    /// </summary>
    public UnityEngine.Events.UnityAction<double> OnFixedChange;
    /// <summary>
    /// 流动资金事件
    /// </summary>
    public UnityEngine.Events.UnityAction<double> OnFlowChange;
    #endregion
    #region 基本信息
    /// <summary>
    /// 游戏时间
    /// </summary>
    private System.DateTime time;
    /// <summary>
    /// 包裹
    /// </summary>
    public PlayerPacket packet;
    /// <summary>
    /// 收藏品
    /// </summary>
    public PlayerPacket collect;
    /// <summary>
    /// 科技管理器
    /// </summary>
    public SATManage SatManage;
    /// <summary>
    /// 产业管理器
    /// </summary>
    public CompanyManage companyManage;
    /// <summary>
    /// 道具管理器
    /// </summary>
    private ItmePriceManage itemPrices;
    /// <summary>
    /// 信息管理器
    /// </summary>
    public MessageManage message;
    /// <summary>
    /// 股票管理
    /// </summary>
    public StockListClass stock;
    /// <summary>
    /// 赛马管理器
    /// </summary>
    public HorseRaceManage horseRaceManage;
    /// <summary>
    /// 建筑管理器
    /// </summary>
    public BulidManage buildManage;

    public Auction auction;
    /// <summary>
    /// 经理管理器
    /// </summary>
    public ManagerManage managers;

    public HospitalManage hospital;
    /// <summary>
    /// 玩家设置
    /// </summary>
    public SaveDataPacket.PlaySetting setting;

    public UnLockManage unLockManage;
    /// <summary>
    /// 成就管理
    /// </summary>
    public AwardManage awradManage;
    private string name = " ";

    /// <summary>
    /// Order matters: UnLockManage's constructor runs Account at once, which reads the game time
    /// and may use message and horseRaceManage, so those are built before it.
    /// </summary>
    public PlayerInfo(System.DateTime time) {
        ObjectManage.GM.AddGameObject<PlayerInfo>(this);
        SatManage = new SATManage(this);
        this.time = time;
        itemPrices = new ItmePriceManage(this);
        packet = new PlayerPacket();
        message = new MessageManage(this);
        stock = new StockListClass(this);
        horseRaceManage = new HorseRaceManage(this);
        buildManage = new BulidManage(this);
        managers = new ManagerManage(this);
        collect = new PlayerPacket();
        // A new game begins with 10 of collection item "100", which GetCanBuyBuildNum adds to the
        // buyable build count.
        collect.AddItem("100", 10);
        auction = new Auction(this);
        hospital = new HospitalManage(this);
        companyManage = new CompanyManage(this);
        setting = new SaveDataPacket.PlaySetting();
        unLockManage = new UnLockManage(this);
        awradManage = new AwardManage(this);
        setting.IsAuto = false;
        setting.Speed2 = 0;
        setting.Speed4 = 0;
        setting.HouseAttention = false;
        setting.BuildAttention = false;
        setting.AuctionAttion = false;
    }

    /// <summary>
    /// Restores a game from the string SaveData writes. The fixedmoney field is set directly, so no
    /// fixed-money event is queued, and the global tick counters in GameCenter are overwritten too.
    /// </summary>
    public PlayerInfo(string str) {
        ObjectManage.GM.AddGameObject<PlayerInfo>(this);
        SaveDataPacket.PlayerData da = MudTool.ProtobufSerializer.DeSerialize<SaveDataPacket.PlayerData>(SaveDataPacket.PlayerData.Parser, str);
        fixedmoney = da.FixedMoney;
        flowMoney = da.FlowMone;
        GameCenter.Single.frameTick = da.NowFarme;
        GameCenter.Single.nowTick = da.NowTick;
        name = da.Name;
        time = da.NowTime.ToDateTime();

        packet = new PlayerPacket(da.Warehouses);
        itemPrices = new ItmePriceManage(this, da.ItemPrice);
        stock = new StockListClass(this, da.Stock);
        SatManage = new SATManage(this, da.Satdata);
        managers = new ManagerManage(this, da.Managers);
        companyManage = new CompanyManage(this, da.Industry);
        horseRaceManage = new HorseRaceManage(da.HorseRace, this);
        buildManage = new BulidManage(da.BuildManage);
        message = new MessageManage(da.Message, this);
        collect = new PlayerPacket(da.CollectData);
        auction = new Auction(this, da.AuctionData);
        hospital = new HospitalManage(da.Hospital, this);
        unLockManage = new UnLockManage(da.UnlockData, this);
        awradManage = new AwardManage(this, da.AwardData);
        setting = da.Setting;
    }




    public System.DateTime GameTime() {
        return time;
    }
    #endregion

    #region 科技加成

    /// <summary>
    /// 生产速度增加
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetMakeSpeedAddition(string id, string com) {
        // Starts at 1 and adds each source's percentage divided by 100; with 10 from managers, 5
        // from technology and 0 from stock, the result is 1.15.
        float num = 1;
        num += managers.GetMakeSpeedAddition(com) * 0.01f;
        num += SatManage.GetAdditionByType(id, "1", com) * 0.01f;
        num += stock.GetMakeSpeedAddtion(com) * 0.01f;
        return num;
    }

    /// <summary>
    /// 市场出售效率
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetMarketSellSpeedAddition(string id, string com) {
        // No bonus source feeds this multiplier, so it stays 1.
        float num = 1;
        return num;
    }

    /// <summary>
    /// 产出购买原材料时的价格加成
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetMakeByRawMoneyAddition(string id, string com) {
        // Subtracts the manager and stock percentages from 1 and clamps at 0; 30 and 80 give -0.1,
        // which is returned as 0.
        float num = 1;
        num -= managers.GetBuyRawMoneyAddition(com) * 0.01f;
        num -= stock.GetMakeRawAddtion(com) * 0.01f;
        return num > 0 ? num : 0;
    }

    /// <summary>
    /// 市场售卖价格
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetMarketSellPriceAddition(string id, string com) {
        float num = 1;
        // Technology type "3" raises the sell price; 15 gives 1.15.
        num += SatManage.GetAdditionByType(id, "3", com) * 0.01f;
        return num;
    }

    /// <summary>
    /// 制造成本加成（减少）
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetMakeCostAddition(string id, string com) {
        float num = 1;
        // Technology type "2" lowers the cost multiplier; 20 gives 0.8.
        num -= SatManage.GetAdditionByType(id, "2", com) * 0.01f;
        return num;
    }

    /// <summary>
    /// 制造效率（需要时间缩短）
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetMakeEfficiencyAddition(string id, string com) {
        float num = 1;
        return num;
    }
    #endregion
    #region 包裹和道具的交互
    /// <summary>
    /// 可购买建筑数量
    /// </summary>
    /// <returns></returns>
    public int GetCanBuyBuildNum() {
        // Adds the count of collection item "100" to the build manager's own allowance, truncated
        // to int.
        return buildManage.canBuyNum + (int)collect.getNum("100");
    }
    #endregion

    #region 道具
    /// <summary>
    /// 获取道具购买价格
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetItemBuyPrice(string id, string com) {
        // Base price from ItmePriceManage times the raw-material multiplier, so a base of 200 with
        // a 0.8 multiplier costs 160. The one-argument overload skips the multiplier.
        return itemPrices.GetItemBuyPrice(id) * (GetMakeByRawMoneyAddition(id, com));
    }

    public float GetItemBuyPrice(string id) {
        return itemPrices.GetItemBuyPrice(id);
    }
    /// <summary>
    /// 获取道具的浮动范围
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetItemSpread(string id) {
        return itemPrices.GetItemSpread(id);
    }

    /// <summary>
    /// 获取道具出售价格
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetItemSellPrice(string id) {
        return itemPrices.GetItemSellPrice(id);
    }
    #endregion
    #region 继承管理器
    public void OnAddGM() {

    }
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init() {
    }

    /// <summary>
    /// Only flowing money counts as spendable; fixed money is excluded.
    /// </summary>
    public double GetAllUseMoney() {
        return flowMoney;
    }

    public UnityEngine.GameObject GetGameObject() {
        return null;
    }
    #endregion


    /// <summary>
    /// Technology refreshes against the day being closed, before time moves forward. Companies are
    /// accounted before fixedMoney = 0, so the recomputed fixed money uses their settled values.
    /// </summary>
    public void AccountOnDay() {
        SatManage.RefreshTime(time);
        time = time.AddDays(1);
        companyManage.AccountsAllCompany();
        // Each gated subsystem runs only when its id is in the unlocked list; below, "2" gates
        // stock, "1" horse racing, "4" auction, "3" builds and "5" managers.
        if (unLockManage.GetUnLockState("2")) {
            stock.Account();
        }

        itemPrices.Account();
        // Assigning any value recomputes fixed money from the companies and queues OnFixedChange.
        fixedMoney = 0;

        //赛马
        if (unLockManage.GetUnLockState("1")) {
            horseRaceManage.Account();
        }

        if (unLockManage.GetUnLockState("4")) {
            auction.Accounts();
        }

        if (unLockManage.GetUnLockState("3")) {
            buildManage.Account(time);
        }

        if (unLockManage.GetUnLockState("5")) {
            managers.Accounts();
        }

        // Hospital and unlock accounting run every day. Unlock accounting follows the date change,
        // so features whose day has just passed open now, and saving last captures all of it.
        hospital.Accounts();
        unLockManage.Account();
        SaveData();
    }

    /// <summary>
    /// Returns false and changes nothing when flowing money is NaN or below m. An m equal to the
    /// balance is allowed and leaves 0.
    /// </summary>
    public bool UseMoney(double m) {
        if (System.Double.IsNaN(flowMoney))
            return false;
        if (flowMoney >= m) {
            flowMoney -= m;
            // The subtraction only triggers the setter, which refreshes fixed money from the
            // companies and queues its event.
            fixedMoney -= m;
            TickManage.queueAction.Enqueue(() => {
                if (OnFlowChange != null)
                    OnFlowChange(flowMoney);
            });
            return true;
        } else
            return false;
    }

    /// <summary>
    /// Adds m with no range check, so a negative m lowers flowing money. A NaN balance is left
    /// untouched.
    /// </summary>
    public void GetMoney(double m) {
        if (System.Double.IsNaN(flowMoney))
            return;
        flowMoney += m;
        fixedMoney += m;
        TickManage.queueAction.Enqueue(() => {
            if (OnFlowChange != null)
                OnFlowChange(flowMoney);
        });
    }

    /// <summary>
    /// 存储游戏数据
    /// </summary>
    public void SaveData() {
        // Mirrors the loading constructor field by field, then serializes with protobuf and
        // overwrites the file "SaveFile" under GlobalData.SavePath().
        SaveDataPacket.PlayerData da = new SaveDataPacket.PlayerData();
        da.FixedMoney = fixedmoney;
        da.NowFarme = GameCenter.Single.frameTick;
        da.NowTick = GameCenter.Single.nowTick;
        da.FlowMone = flowMoney;
        da.Name = name;
        da.NowTime = time.SaveTimeParse();

        da.Warehouses.AddRange(packet.SaveData());
        da.ItemPrice.AddRange(itemPrices.Save());
        da.Stock.AddRange(stock.StockSave());
        da.Industry.AddRange(companyManage.Save());
        da.Satdata = SatManage.Save();
        da.HorseRace = horseRaceManage.Save();
        da.BuildManage = buildManage.Save();
        da.Message.AddRange(message.message);
        da.CollectData.AddRange(collect.SaveData());
        da.AuctionData = auction.save();
        da.Managers = managers.Save();
        da.Hospital = hospital.Save();
        da.Setting = setting;
        da.UnlockData = unLockManage.Save();
        da.AwardData = awradManage.Save();
        string str = MudTool.ProtobufSerializer.Serialize<SaveDataPacket.PlayerData>(da);
        MudTool.RWLocalFile.SaveString(str, GlobalData.SavePath(), "SaveFile");
    }
    #region collect
    /// <summary>
    /// 使用收藏品
    /// </summary>
    /// <param name="id"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    public bool UseCollect(string id, int num) {
        return collect.UseItem(id, num);
    }
    /// <summary>
    /// 获取收藏品数量
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float GetCollectNum(string id) {
        return collect.getNum(id);
    }
    #endregion
}
