/*
 * Simulates a company's cash, staff and industries: Company wraps the saved CompanyData and a list
 * of Industry objects, where ProductLine turns raw items into products and Market sells products
 * for money. OnFarem hands a time rate to each industry, which turns it into fractional progress
 * and whole units of work; AettleAccounts then settles leftover progress and charges wages. Staff
 * move between the company's idle pool and its industries through Industry.SetStaffs, so the pool
 * can briefly go negative. Each industry keeps the same IndustryData object that sits in
 * companyData.Industry, so the state Save returns already reflects their changes.
 */
using MudTool;
using System;
using System.Collections.Generic;
using UnityEngine;



public class Company
{
    /// <summary>
    /// Saved state; money, staffs, typeid, time and manager all read and write it directly, and
    /// Save returns it as is.
    /// </summary>
    public SaveDataPacket.CompanyData companyData;
    public double money
    {
        get
        {
            return companyData.Money;
        }
        // Any write, including GoBroke and every GetMoney or UseMoney, also zeroes
        // play.fixedMoney.
        set
        {
            companyData.Money = value;
            play.fixedMoney = 0;
        }
    }
    public void AddMaxBuildNum()
    {
        companyData.MaxBuild++;
    }
    /// <summary>
    /// Charges mon against company cash. If cash is already negative, the charge is dropped: the
    /// company goes broke and message "5" is posted. Otherwise the charge is made even when it
    /// overdraws, and message "9" is posted; e.g. cash 50 and mon 80 leave -30 with message 9, and
    /// the next UseMoney call triggers the bankruptcy.
    /// </summary>
    public void UseMoney(double mon)
    {
        if (money < 0)
        {
            GoBroke();
            play.message.addMessage(string.Format
                (play.message.GetMessageBuyID("5").Replace('\n', ' '), indata[typeid]["name"]),
                SaveDataPacket.MessageType.Commpany, "5", () => { }, indata[typeid]["name"]);
            return;
        }
        money -= mon;
        if (money < 0) play.message.addMessage(string.Format
                (play.message.messageConfig["9"]["desc"],
                indata[typeid]["name"]), SaveDataPacket.MessageType.Commpany, "9"
                , () => { }, (indata[typeid]["name"]));
    }
    public void GetMoney(double mon)
    {
        money += mon;
    }
    public PlayerInfo play;
    public List<Industry> industry;
    public SaveDataPacket.StaffInfo staffs
    {
        get
        {
            if (companyData.Staffs == null) companyData.Staffs = new SaveDataPacket.StaffInfo();
            return companyData.Staffs;
        }
        set
        {
            companyData.Staffs = value;
        }
    }
    public string typeid
    {
        get { return companyData.Typeid; }
        set { companyData.Typeid = value; }
    }
    public string name;
    /// <summary>
    /// typeid must be set before Init, which reads the Company row for it and creates the industry
    /// list the two Add calls need. The new line and market take their makenum and sellnum staff
    /// from the idle pool through Industry.SetStaffs, which drives the pool negative, so the pool
    /// is reset to 0 afterwards.
    /// </summary>
    public Company(PlayerInfo play, string typeID)
    {
        this.play = play;
        companyData = new SaveDataPacket.CompanyData();
        typeid = typeID;
        companyData.Staffs = new SaveDataPacket.StaffInfo();
        companyData.Manager = new SaveDataPacket.ManagerData();
        Init();
        GetMoney(MyConvert.StringToInt(indata[typeID]["freemoney"]));
        companyData.MaxBuild = MyConvert.StringToInt(indata[typeID]["maxhouse"]);
        time = ToolExent.SaveTimeParse(play.GameTime());

        AddProductLine().SetStaffs(MyConvert.StringToInt(indata[typeid]["makenum"]));

        AddMarketIndustry().SetStaffs(MyConvert.StringToInt(indata[typeid]["sellnum"]));
        staffs.Num = 0;
    }
    /// <summary>
    /// Each saved IndustryData is wrapped in a Market or ProductLine that keeps the same data
    /// object, and any other industry type is skipped; com is assigned only after construction.
    /// </summary>
    public Company(SaveDataPacket.CompanyData data, PlayerInfo play)
    {
        this.play = play;
        companyData = data;
        Init();
        for (int i = 0; i < data.Industry.Count; i++)
        {
            switch (data.Industry[i].IndutyType) 
            {
                case SaveDataPacket.IndustryType.Market:
                    Market market = new Market(data.Industry[i], play);
                    market.com = this;
                    industry.Add(market); 
                    break;
                case SaveDataPacket.IndustryType.Productline:
                    ProductLine productLine = new ProductLine(data.Industry[i], play);
                    industry.Add(productLine);
                    productLine.com = this;
                    break;
            }
        }
    }
    public double GetAllMoney()
    {
        return money;
    }
    public int GetBuildMaxNum()
    {

        return companyData.MaxBuild;
    }
    /// <summary>
    /// timeRate goes unchanged to every industry, and each one scales it by its own output rate.
    /// </summary>
    public void OnFarem(float timeRate)
    {
        for (int i = 0; i < industry.Count; i++) industry[i].OnFarem(timeRate);
    }
    public SaveDataPacket.SaveTime time
    {
        get { return companyData.Time; }
        set { companyData.Time = value; }
    }
    public SaveDataPacket.ManagerData manager
    {
        get
        {
            return companyData.Manager;
        }
        set { companyData.Manager = value; }
    }
    public void SetStaffs( int num)
    {
        staffs.Num = num;
    }
    public SaveDataPacket.CompanyData Save()
    {
        return companyData;
    }
    /// <summary>
    /// Company table, loaded in Init; its rows are keyed by typeid.
    /// </summary>
    XmlData indata;
    /// <summary>
    /// freeRoom, newLine and minMoney are read from the company's row in Init; newLine is the price
    /// BuyProductLine charges for one more line.
    /// </summary>
    public int freeRoom;
    public int newLine;
    public int minMoney;
    /// <summary>
    /// 进入加成
    /// </summary>
    public int intoFee = 100;
    /// <summary>
    /// 离开加成
    /// </summary>
    public int outFee = 100;
    /// <summary>
    /// Must run after typeid is set. Loads the fee defaults and the company row, starts an empty
    /// industry list and sets the idle pool's wages from makewages, the rate AettleAccounts charges
    /// for every staff member.
    /// </summary>
    public void Init()
    {
        XmlData defaultFee = new XmlData("DefaultValue");
        intoFee = MyConvert.StringToInt(defaultFee["to_company"]["value"]);
        outFee = MyConvert.StringToInt(defaultFee["to_person"]["value"]);
        indata = new XmlData("Company");
        industry = new List<Industry>();
        staffs.Wages = MyConvert.StringToInt(indata[typeid]["makewages"]);
        freeRoom = MyConvert.StringToInt(indata[typeid]["freeroom"]);
        newLine = MyConvert.StringToInt(indata[typeid]["newline"]);
        minMoney = MyConvert.StringToInt(indata[typeid]["minmoney"]);
        name = indata[typeid]["name"]+"公司";
    }
    /// <summary>
    /// Capacity is the table's free room plus whatever buildings of this type add.
    /// </summary>
    public int GetCanStaffs()
    {
        return freeRoom+play.buildManage.GetCanStaff(typeid);
    }
    private Market AddMarketIndustry()
    {

        Market tem = new Market(typeid, play);
        tem.com = this;
        industry.Add(tem);
        // Storing the same IndustryData object in the save list lets Save reflect later changes.
        companyData.Industry.Add(tem.GetData());
        return tem;
    }

    private ProductLine AddProductLine()
    {
        // Nothing is added and null is returned once companyData.Industry holds 4 entries, the
        // market included.
        if (companyData.Industry.Count >= 4) return null;
        ProductLine tem = new ProductLine(typeid, play);
        tem.com = this;
        industry.Add(tem);
        companyData.Industry.Add(tem.GetData());
        return tem;
    }
    /// <summary>
    /// Asks for confirmation first, and the cancel button only closes the dialog. On confirm the
    /// dialog is closed, then cash is compared with newLine: short cash shows a second hint,
    /// otherwise newLine is charged, a line is added and OnComplete is invoked.
    /// </summary>
    public void BuyProductLine(UnityEngine.Events.UnityAction OnComplete)
    {

        ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "是否消耗公司资金 " + newLine + " 增加一条生产线",
            new string[] { "取消", "确定" },
            () =>
            {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            },
            () => {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
                if (GetAllMoney() < newLine)
                {
                    ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "公司资金不足", new string[] { "确定" },
                        () =>
                        {
                            ObjectManage.GM.GetObject<HintPanel>().HideView();
                        });
                }
                else
                {
                    UseMoney(newLine);
                    AddProductLine();
                    OnComplete();
                }
            });
    }

    /// <summary>
    /// Zeroes cash and sends every industry's staff back to the pool through SetStaffs, then
    /// empties the pool so all staff are gone; every raw material listed for the type and every
    /// product in play.SatManage.products for it are cleared from the packet.
    /// </summary>
    public void GoBroke()
    {

        money = 0;
        for(int i=0;i<industry.Count;i++)
        {
            industry[i].SetStaffs(0);
        }
        staffs.Num = 0;
        // material is a ';'-separated list of item ids.
        string[] raws=indata[typeid]["material"].Split(';');
        for(int i=0;i<raws.Length;i++)
        {
            play.packet.ClearItem(raws[i]);
        }
        var list = play.SatManage.products[typeid];
        for(int i=0;i<list.Count;i++)
        {
            play.packet.ClearItem(list[i]);
        }
    }
    /// <summary>
    /// 调整员工
    /// </summary>
    /// <param name="num">期望科技的员工数量</param>
    /// <param name="canNum">可用的员工数量</param>
    public void SetStaffLeave(int num, int canNum)
    {
        // newNum is the excess to remove. When the idle pool covers it, only the pool shrinks;
        // otherwise the pool is used up and the rest comes from industries in list order. E.g. num
        // 10 and canNum 6 give 4; a pool of 1 leaves 3, an industry with 2 goes to 0 leaving 1,
        // and the next one with 5 drops to 4. With num below canNum, newNum is negative and the
        // else branch grows the pool.
        int newNum = num - canNum;
        if (staffs.Num < newNum)
        {
            newNum -= staffs.Num;
            for (int i = 0; i < industry.Count; i++)
            {
                int tem = industry[i].GetData().Staffs.Num - newNum;
                if (tem < 0)
                {
                    // The shortfall carries over to the next industry.
                    newNum = -tem;
                    industry[i].SetStaffs(0);
                }
                else
                {
                    industry[i].SetStaffs(tem);
                    break;
                }
            }
            // SetStaffs returned the removed staff to the pool; zeroing the pool makes them leave.
            staffs.Num = 0;
        }
        else
        {
            staffs.Num -= newNum;
        }
    }
    /// <summary>
    /// Settles each industry's leftover progress first, then charges staffs.Wages for every staff
    /// member, pool and industries together; e.g. wages 5 and 12 staff cost 60.
    /// </summary>
    public void AettleAccounts(){
        for (int i = 0; i < industry.Count; i++)
        {
            industry[i].AettleAccounts();
        }

        UseMoney(staffs.Wages * GetAllStaff());
    }
    public int GetAllStaff()
    {
        int n = 0;
        for (int i = 0; i < industry.Count; i++)
        {
            n += industry[i].GetData().Staffs.Num;
        }
        return n+staffs.Num;
    }
}

/// <summary>
/// Base for a company's work units; its IndustryData carries staff, product id, start time and
/// Lastplan, the fractional progress toward the next whole unit.
/// </summary>
public abstract class Industry
{
    public Company com;
    protected SaveDataPacket.IndustryData data;
    public PlayerInfo player;
    public abstract void InitSelf();
    /// <summary>
    /// Wraps saved data as is; without a player, the one held by ObjectManage.GM is used.
    /// </summary>
    public Industry(SaveDataPacket.IndustryData data, PlayerInfo player = null)
    {
        if (player == null) player = ObjectManage.GM.GetObject<PlayerInfo>();
        this.player = player;
        this.data = data;
    }
    /// <summary>
    /// Starts fresh data with no staff, StartTime at the current game time and progress 0;
    /// subclasses set Typeid and product afterwards.
    /// </summary>
    public Industry( PlayerInfo player = null)
    {
        if (player == null) player = ObjectManage.GM.GetObject<PlayerInfo>();
        this.player = player;
        data = new SaveDataPacket.IndustryData();
        data.Staffs = new SaveDataPacket.StaffInfo();
        data.StartTime = ToolExent.toSaveTime(player.GameTime());
        data.Lastplan = 0;
    }
    public string productId { get { return data.Proudctid; } protected set { data.Proudctid = value; } }
    /// <summary>
    /// Staff move to or from the company's idle pool: going from 3 to 5 takes 2 from
    /// com.staffs.Num, and going to 0 returns all 3. com must be set before this runs.
    /// </summary>
    public virtual void SetStaffs(int num)
    {
        com.staffs.Num+=data.Staffs.Num-num;
        data.Staffs.Num = num;
    }
    public virtual void SetProductId(string id)
    {
        productId = id;
    }
    public virtual void AettleAccounts() {
        // Keeps only the fraction past a finished unit, i.e. Lastplan - 1; e.g. 1.4 becomes 0.4.
        if (data.Lastplan >= 1) data.Lastplan = -(1 - data.Lastplan);
    }
    public virtual void OnFarem(float nowPlan)
    {
    }
    public virtual SaveDataPacket.IndustryData GetData() { return data; }

}


/// <summary>
/// Turns raw items into products: progress per call is nowPlan × makeNum, where makeNum is
/// makeSpeed × speed addition × staff, and each whole unit consumes the needitem materials and
/// makeCost money.
/// </summary>
public class ProductLine : Industry
{
    public float makeSpeed;
    private float makeCost;
    public SaveDataPacket.MakeNeedItem[] needitem;
    /// <summary>
    /// 已经生产
    /// </summary>
    private float num = 0;
    private float makeNum;
    /// <summary>
    /// 首次产出
    /// </summary>
    private float lastNum = 0;
    /// <summary>
    /// 取货量
    /// </summary>
    private float getNum = 0;
    public ProductLine(string typeid,PlayerInfo player=null):base(player)
    {
        data.Typeid = typeid;
        data.IndutyType = SaveDataPacket.IndustryType.Productline;
        XmlData indata = new XmlData("Company");
        // Takes the first product in the company row's ';' list.
        SetProductId(indata[typeid]["product"].Split(';')[0]);
        InitSelf();
    }
    public ProductLine(SaveDataPacket.IndustryData data,PlayerInfo player = null) : base(data,player) {
        data.IndutyType = SaveDataPacket.IndustryType.Productline;
        // SetProductId runs again so needitem and costs are rebuilt from the saved product id.
        SetProductId(data.Proudctid);
        InitSelf();
    }
    public int GetStaffNum()
    {
        return data.Staffs.Num;
    }
    public override void InitSelf()
    {
        XmlData indata=new XmlData("Item");
        XmlData companyInfo=new XmlData("Company");
        makeCost = MyConvert.StringToFloat(indata[productId]["makecost"]);
        makeSpeed = MyConvert.StringToFloat(indata[productId]["makespeed"]);
        data.Staffs.Wages = MyConvert.StringToInt(companyInfo[data.Typeid]["makewages"]);
        // Output per unit of time; it is recomputed wherever staff, product or additions may
        // change.
        makeNum = this.makeSpeed*player.GetMakeSpeedAddition(productId,data.Typeid)*data.Staffs.Num;

    }
    public override void SetStaffs(int num)
    {
        base.SetStaffs(num);
        makeNum = this.makeSpeed * player.GetMakeSpeedAddition(productId, data.Typeid) * data.Staffs.Num;
    }
    public float GetAdayMakeNum()
    {

        return makeNum;
    }
    public override void SetProductId(string productid)
    {
        base.SetProductId(productid);
        var item = new XmlData("Item");
        
        // makeneed is ';'-separated id|count pairs; e.g. "a|2;b|3" yields two needs of 2 and 3 per
        // unit.
        var raw = item[productId]["makeneed"].Split(';');
        needitem = new SaveDataPacket.MakeNeedItem[raw.Length];
        makeSpeed = MyConvert.StringToInt(item[productId]["makespeed"]);
       for (int i = 0; i < raw.Length; i++)
        {
            needitem[i] = new SaveDataPacket.MakeNeedItem();
            needitem[i].Id = raw[i].Split('|')[0];
            needitem[i].Num = MyConvert.StringToInt(raw[i].Split('|')[1]);
        }
        makeCost = MyConvert.StringToFloat(item[productId]["makecost"]);
        makeNum = this.makeSpeed * player.GetMakeSpeedAddition(productId, data.Typeid) * data.Staffs.Num;
    }
    /// <summary>
    /// 按时间生产
    /// </summary>
    public override void OnFarem(float nowPlan)
    {
        // In manual mode without a manager, progress only advances when something can be made: if
        // no unit can be made from stock and cash, or there is no output rate, progress drops to
        // 0. Under auto mode or a manager, progress is always added and missing materials are
        // bought.
        if(!player.setting.IsAuto)
        if (com.manager.Id == string.Empty || com.manager.Id == null)
        {
         if (CanProductNum() == 0) {
                base.OnFarem(nowPlan);
                    data.Lastplan = 0;
                    return; 
            }
            if (makeNum  <= 0) { base.OnFarem(nowPlan);
                    data.Lastplan = 0;
                    return; }
        }

        var addPlan = nowPlan * makeNum;
       data.Lastplan+= addPlan;
        // Whole units are produced and the fraction is kept; e.g. Lastplan 0.7 plus 0.5 × 2 gives
        // 1.7, so 1 unit is made and 0.7 remains.
        if (data.Lastplan > 1)
        {
            ProductNum((int)Math.Floor(data.Lastplan),player.setting.IsAuto || (com.manager.Id != string.Empty&&com.manager.Id!=null));
            data.Lastplan -= Mathf.Floor(data.Lastplan);
        }

        base.OnFarem(nowPlan);
    }
    /// <summary>
    /// 获取产品细节
    /// </summary>
    public float GetNowProductPanel()
    {
        return data.Lastplan;
    }
    /// <summary>
    /// make is the floor of num + lastNum - getNum; raw materials for it are taken with the cost
    /// addition applied, the fractional rest stays in num and getNum restarts at 0.
    /// </summary>
    public int GetProductNum()
    {
        int make = Mathf.FloorToInt(num + lastNum - getNum);
        for(int i=0;i<needitem.Length;i++)
        {
            needitem[i].Use = make * needitem[i].Num*player.GetMakeCostAddition(productId,data.Typeid);
            player.packet.UseItem(needitem[i].Id,needitem[i].Use);
        }
        num = num + lastNum - getNum - make;
        getNum = 0;
        return make;
    }
    /// <summary>
    /// With isNeedRaw false, gnum is capped at CanProductNum and materials come from stock. With
    /// true there is no cap: stock that covers the need is used, partial stock is used up and the
    /// rest bought at GetItemBuyPrice, and no stock means buying all of it; e.g. a need of 6 with 4
    /// held uses 4 and buys 2. Production cost and the product credit follow in both cases, and
    /// getNum counts the units made.
    /// </summary>
    public void ProductNum(int gnum,bool isNeedRaw=false)
    {
        if(!isNeedRaw)
        {
            if( gnum>CanProductNum())
            {
                gnum = CanProductNum();
            }
        }
        for (int i = 0; i < needitem.Length; i++)
        {
            needitem[i].Use = gnum * needitem[i].Num;
            if(!isNeedRaw)
                player.packet.UseItem(needitem[i].Id,needitem[i].Use);
            else
            {
                if(player.packet.getNum(needitem[i].Id)>0)
                {
                if(!player.packet.UseItem(needitem[i].Id, needitem[i].Use))
                    {
                        int has =(int) player.packet.getNum(needitem[i].Id);
                        player.packet.UseItem(needitem[i].Id, has);
                        float toBuy= player.GetItemBuyPrice(needitem[i].Id,com.typeid)*(needitem[i].Use-has) ;
                        com.UseMoney(toBuy);
                    }
                }
                else
                    {

                        // With no stock at all, the full need is bought at the company's buy price.
                        float cost = player.GetItemBuyPrice(needitem[i].Id, com.typeid)  * needitem[i].Use;
                        com.UseMoney(cost);
                    }
            }
        }
        var cost2 = gnum * makeCost * player.GetMakeCostAddition(productId, data.Typeid);
        if (cost2 > 0)
            com.UseMoney(cost2);
        player.packet.AddItem(productId,gnum);
        getNum += gnum;
    }
    /// <summary>
    /// Takes the smallest of the cash limit and each material's stock divided by its need, floored
    /// and never below 0; e.g. cash for 7.5 units and 10 of a material needing 2 give 5.
    /// </summary>
    public int CanProductNum()
    {
        float make=MoneyCanMake();
        for(int i=0;i<needitem.Length;i++)
        {
            float tem= player.packet.getNum(needitem[i].Id)/needitem[i].Num;
            if (make > tem)
                make = tem;
        }
        if (make < 0) make = 0;
        return (int)Math.Floor(make);
    }
    public float MoneyCanMake()
    {
        // A product with no cost is unlimited by cash, while negative cash allows nothing.
        if (makeCost == 0) return int.MaxValue;

         
         if(com.money<0)return 0;

       
        return (float)com.money /(makeCost*player.GetMakeCostAddition(productId,data.Typeid));
    }
    /// <summary>
    /// makeNum is recomputed after settling so changed additions apply on the next OnFarem.
    /// </summary>
    public override void AettleAccounts()
    {
        base.AettleAccounts();
        makeNum = this.makeSpeed * player.GetMakeSpeedAddition(productId, data.Typeid) * data.Staffs.Num;
    }
}

/// <summary>
/// Sells the company's product from the packet: progress per call is nowPlan × sellNum, where
/// sellNum is sellSpeed × sell speed addition × staff, and each whole unit earns the sell price ×
/// price addition.
/// </summary>
public class Market : Industry
{
    public float sellSpeed;
    public float sellNum;
    public Market(SaveDataPacket.IndustryData data,PlayerInfo player = null) : base(data,player) {
    // The product id comes with the saved data, so only InitSelf runs.
    InitSelf();
    }
    public Market( string typeid, PlayerInfo player = null) : base(player)
    {
        data.Typeid = typeid;
        XmlData indata = new XmlData("Company");
        SetProductId(indata[typeid]["product"].Split(';')[0]);
        InitSelf();
    }
    public override void SetProductId(string id)
    {
        base.SetProductId(id);
        var indata = new XmlData("Item");
        sellSpeed = MyConvert.StringToInt(indata[productId]["sellspeed"]);
        sellNum = sellSpeed * player.GetMarketSellSpeedAddition(productId, null) * data.Staffs.Num;
    }
    public override void InitSelf()
    {
        if (player == null) player = ObjectManage.GM.GetObject<PlayerInfo>();
        // The type and wages are set here, so both constructors get them through InitSelf.
        data.IndutyType = SaveDataPacket.IndustryType.Market;
        XmlData companyInfo = new XmlData("Company");
        XmlData itemInfo=new XmlData("Item");
        data.Staffs.Wages = MyConvert.StringToInt(companyInfo[data.Typeid]["sellwages"]);
        if (productId != null)
        {
            sellSpeed = MyConvert.StringToInt(itemInfo[productId]["sellspeed"]);
            sellNum = sellSpeed * player.GetMarketSellSpeedAddition(productId, null) * data.Staffs.Num;
        }
    }
    public override void SetStaffs(int num)
    {
        base.SetStaffs(num);
        sellNum = sellSpeed * player.GetMarketSellSpeedAddition(productId, null) * data.Staffs.Num;
    }
    /// <summary>
    /// 按时间收益
    /// </summary>
    public override void OnFarem(float nowPlan)
        {
            // Unlike ProductLine, an empty stock or zero rate leaves Lastplan untouched, so
            // progress resumes later.
            if (player.packet.getNum(productId) == 0) { base.OnFarem(nowPlan);return; }
            if (sellNum <= 0) {
                base.OnFarem(nowPlan);
                return; }
            var addPlan = nowPlan * sellNum;
        data.Lastplan += addPlan;
            if (data.Lastplan > 1)
            {
                int num = (int)Mathf.Floor(data.Lastplan);
               
                     // If UseItem reports that it cannot take num, all remaining stock is sold
                     // instead.
                     if (player.packet.UseItem(productId, num))
                    {
                    var money= player.GetItemSellPrice(productId) * num*player.GetMarketSellPriceAddition(productId,com.typeid);
                       
                        com.GetMoney(money);
                   
                     }
                     else
                    {
                    var itemNum= player.packet.getNum(productId);
                    player.packet.UseItem(productId, itemNum);
                        var money = player.GetItemSellPrice(productId) *itemNum*player.GetMarketSellPriceAddition(productId, com.typeid);
                        
                       
                        com.GetMoney(money);
                      
                     }

                
                // Drops by the whole requested num even when less stock was sold; e.g. 1.8 leaves
                // 0.8.
                data.Lastplan -=  num;
        }
        
    }
    /// <summary>
    /// Sells the days since StartTime × the speed, without staff count, and credits the revenue to
    /// the company; StartTime moves on one day.
    /// </summary>
    public void GetTodayNum()
    {

  
        float itemmoney = player.GetItemSellPrice(productId)*player.GetMarketSellPriceAddition(productId,com.typeid);

        // Days since StartTime are counted inclusively, so the same day gives 1; the amount is
        // then capped at stock.
        int day = (player.GameTime() - ToolExent.ToDateTime(data.StartTime)).Days + 1;
        float num = day * sellSpeed * player.GetMarketSellSpeedAddition(productId, null);
        if(player.packet.getNum(productId)<num)
        {
            num = player.packet.getNum(productId);
        }
        Debug.Log("出售:speed:" + sellSpeed + ":" + num);
        player.packet.UseItem(productId, num);
        var money = itemmoney * num;
        com.GetMoney(money);
   
        // Moves StartTime on one day so the next call starts after today.
        data.StartTime.Day++;
    }
    public override void AettleAccounts()
    {
        // sellNum is refreshed before settling so new staff or additions take effect.
        sellNum = sellSpeed * player.GetMarketSellSpeedAddition(productId, null) * data.Staffs.Num;
        base.AettleAccounts();
    }
}
