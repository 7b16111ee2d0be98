/*
 * Simulates a stock market over the stocks in the DefaultCom XmlData table, each wrapped in a
 * StockInfo that reads and writes one StockData record. StockListClass builds the list fresh or
 * from saved records. Its daily Account step moves each price, refreshes daily volume and adds
 * each stock's configured share increment. It also reports an index, the average rise and the
 * value of the player's holdings. StockTechInfo rows from the Stocktech table grant integer
 * bonuses to a company once the player holds more than set percentages of a linked stock.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf.Collections;
using MellaZo;
using SaveDataPacket;
public class StockListClass {

    private List<StockInfo> stocklist;
    PlayerInfo player;
    private List<StockTechInfo> stockTech;



    /// <summary>
    /// Loaded from the Stocktech table on first read; the setter does nothing. The Add inside goes
    /// through this getter, which by then returns the list being filled.
    /// </summary>
    public List<StockTechInfo> StockTech {
        get {
            if (stockTech == null) {
                stockTech = new List<StockTechInfo>();
                XmlData data = new XmlData("Stocktech");
                for (int i = 0; i < data.dataList.Count; i++) {
                    StockTechInfo info = new StockTechInfo(data.dataList[i]);
                    StockTech.Add(info);
                }
            }
            return stockTech;
        }


        private set {
        }
    }

    /// <summary>
    /// Each saved record is paired with the config row of its own id.
    /// </summary>
    public StockListClass(PlayerInfo play, RepeatedField<StockData> data) {
        player = play;
        stocklist = new List<StockInfo>();

        var config = new XmlData("DefaultCom");
        for (int i = 0; i < data.Count; i++) {
            var info = new StockInfo(config[data[i].Id], data[i]);
            stocklist.Add(info);
        }


    }
    public StockListClass(PlayerInfo play) {
        player = play;
        stocklist = new List<StockInfo>();
        InitByConfig();

    }

    public List<StockData> StockSave() {
        var data = new List<StockData>();
        for (int i = 0; i < stocklist.Count; i++) {
            data.Add(stocklist[i].stock);
        }
        return data;
    }

    /// <summary>
    /// Average price weighted by shares the player does not hold, times 40. For example, maxNum
    /// 1000, haveNum 200 and price 10 give 8000 / 800 × 40 = 400. With no unheld shares the divisor
    /// is zero.
    /// </summary>
    public float GetIndexNum() {
        float money = 0;
        double num = 0;
        for (int i = 0; i < stocklist.Count; i++) {
            money += (stocklist[i].maxNum - stocklist[i].haveNum) * stocklist[i].sellPrice;
            num += (stocklist[i].maxNum - stocklist[i].haveNum);
        }
        return (float)(money / num * 40d);
    }
    public void InitByConfig() {
        var config = new XmlData("DefaultCom");
        foreach (KeyValuePair<string, Dictionary<string, string>> item in config.data) {
            StockInfo info = new StockInfo(item.Value, player);
            stocklist.Add(info);
        }

    }


    public List<StockInfo> GetAllStock() {
        return stocklist;
    }
    /// <summary>
    /// Each price moves by a random amount between −6% and +6.4% of itself, clamped by SetSellNum;
    /// for example, price 50 moves by −3 to +3.2. Volume and share growth come after the price
    /// change.
    /// </summary>
    public void Account() {
        for (int i = 0; i < stocklist.Count; i++) {
            stocklist[i].SetSellNum(stocklist[i].sellPrice + RandomTool.GetRandom(-6f * stocklist[i].sellPrice * 10,6.4f* stocklist[i].sellPrice * 10) / 1000f);
            stocklist[i].DailyNum(player.GameTime());
            stocklist[i].Account();
        }
    }


    /// <summary>
    /// For each tech row matching com and type, the held percentage is checked against every
    /// threshold, and each threshold strictly exceeded adds its value. With needpct 10;30 and value
    /// 2;5, holding 35% gives 7.
    /// </summary>
    public int GetAddtion(string typeid,string com) {
        int addition = 0;
        for (int i = 0; i < StockTech.Count; i++) {
            if (StockTech[i].com == com&& StockTech[i].type == typeid) {
                var stock = GetStockByID(stockTech[i].stockID);
                float num = stock.GetHaveRotio()*100;
                for (int j = 0; j < StockTech[i].needpct.Length; j++) {
                    if (num > stockTech[i].needpct[j]) {
                        addition += stockTech[i].value[j];
                    }
                }
            }
        }
        return addition;
    }

    public int GetMakeRawAddtion(string com) {
        return GetAddtion("1", com);
    }
    public int GetMakeSpeedAddtion(string com) {
        return GetAddtion("2", com);
    }

    public StockInfo GetStockByID(string id) {
        for (int i = 0; i < stocklist.Count; i++) {
            if (stocklist[i].id == id) {
                return stocklist[i];
            }
        }
        return null;
    }

    public StockTechInfo GetTeachInfoById(string id) {
        for (int i = 0; i < StockTech.Count; i++) {
            if (StockTech[i].stockID == id) {
                return StockTech[i];
            }
        }
        return null;
    }

    public float GetTodayAverage() {
        float average = 0;
        for (int i = 0; i < stocklist.Count; i++) {
            average += stocklist[i].GetRateOfRise();
        }
        average = average / stocklist.Count;
        return average;
    }

    /// <summary>
    /// Value of the player's holdings at current prices.
    /// </summary>
    public float GetAllStockMoney() {
        float money = 0;
        for (int i = 0; i < stocklist.Count; i++) {
            money += stocklist[i].haveNum * stocklist[i].sellPrice;
        }
        return money;
    }
}

public class StockInfo {

    public Dictionary<string, string> config;


    /// <summary>
    /// The StockData record behind every read-only property below, so writes to it show through
    /// them.
    /// </summary>
    public SaveDataPacket.StockData stock { get; private set; }

    /// <summary>
    /// Price bounds from the "min;max" text of stockprice; SetSellNum clamps to them.
    /// </summary>
    public float maxPrice;
    public float minPrice;

    public string id {
        get {
            return stock.Id;
        }
    }
    public float sellPrice {
        get{
            return stock.SellNum;
        }
    }
    public long dailyNum {
        get {
            return stock.DailyNum;
        }
    }
    public long haveNum {
        get {
            return stock.HaveNum;
        }
    }
    public RepeatedField<float> history {
        get {
            return stock.History;
        }
    }
    public float getPrice {
        get {
            return stock.GetPrice;
        }
    }
    public long maxNum {
        get {
            return stock.MaxNum;
        }
    }
    /// <summary>
    /// Daily volume is random between dailymax/4 (integer division) and dailymax; for example,
    /// dailymax 1000 gives 250 to 1000.
    /// </summary>
    public StockInfo(Dictionary<string, string> config, PlayerInfo play) {
        stock = new StockData();
        stock.Id = config["id"];
        stock.Time = play.GameTime().SaveTimeParse();
        this.config = config;
        var str = config["stockprice"].Split(';');
        minPrice = str[0].StringToInt();
        maxPrice = str[1].StringToInt();
        SetSellNum(RandomTool.GetRandom(minPrice, maxPrice));
        var num = config["dailymax"].StringToInt();
        stock.DailyNum =  RandomTool.GetRandom(num/4, num) ;
        stock.MaxNum = config["max"].StringToInt();
    }
    /// <summary>
    /// Keeps the saved record and only recomputes the price bounds from config.
    /// </summary>
    public StockInfo(Dictionary<string, string> config,StockData data) {
        this.config = config;
        var str = config["stockprice"].Split(';');
        minPrice = str[0].StringToInt();
        maxPrice = str[1].StringToInt();
        stock = data;
    }
    public void Account() {
        stock.MaxNum += config["add"].StringToInt();
    }

    public float GetHaveRotio() {
        return (float)stock.HaveNum / stock.MaxNum;
    }
    /// <summary>
    /// Rerolls volume when the stored day or year differs from date's day of year or year, then
    /// caps it so held plus daily shares stay within MaxNum. For example, MaxNum 1000 with 900 held
    /// and a roll of 300 gives 100. The stored time is updated on every call.
    /// </summary>
    public void DailyNum(System.DateTime date) {
        if (stock.Time.Day != date.DayOfYear || stock.Time.Year != date.Year) {
            var xml = new XmlData("DefaultCom");
            stock.DailyNum = RandomTool.GetRandom(xml[id]["dailymax"].StringToInt()/4,
                xml[id]["dailymax"].StringToInt());
            if (stock.DailyNum+stock.HaveNum > stock.MaxNum) {
                stock.DailyNum = stock.MaxNum - haveNum;
            }
        }
        stock.Time = date.SaveTimeParse();
    }
    /// <summary>
    /// A positive i buys, and GetPrice becomes the share-weighted average cost: 100 held at 10 plus
    /// 50 bought at 16 gives 12. A negative i sells, leaving the cost unchanged and adding the sold
    /// amount back to DailyNum. Holding zero shares resets the cost to 0.
    /// </summary>
    public void BuyOrSellStock(long i) {
      
        if (i > 0) {
           
            stock.GetPrice = getPrice * ((float)haveNum / (haveNum + i)) + sellPrice * ((float)i / (haveNum + i));

        }
        stock.HaveNum += i;
        stock.DailyNum -= i;
        if (stock.HaveNum == 0) stock.GetPrice = 0;
    }

    /// <summary>
    /// SetSellNum makes the last history entry the current price, so this is the change from the
    /// previous entry: 10 to 11 gives 0.1. Fewer than two entries or a zero price gives 0.
    /// </summary>
    public float GetRateOfRise() {
        if (history.Count < 2) return 0;
        if (history[history.Count-1] == 0) return 0;
        return history[history.Count - 2] == 0 ? 0 : (sellPrice - history[history.Count - 2]) / history[history.Count - 2];
    }
    /// <summary>
    /// Clamps the price to the bounds, then appends it to history, keeping at most seven entries by
    /// dropping the oldest.
    /// </summary>
    public void SetSellNum(float num) {
        if (num < minPrice) {
            num = minPrice;
        }
        if (num > maxPrice) {
            num = maxPrice;
        }
        stock.SellNum = num;
        if (history.Count < 7) {
            stock.History.Add(num);
        }
        else {
            history.RemoveAt(0);
            history.Add(num);
        }
    }
}

/// <summary>
/// One Stocktech row; value and needpct are parallel arrays parsed from ';' lists, and needpct is
/// in percent.
/// </summary>
public class StockTechInfo {
    public string id;
    public string type;
    public string com;
    public string desc;
    public int[] value;
    public int[] needpct;
    public string stockID;

    public StockTechInfo(Dictionary<string,string> data) {
        type = data["type"];
        id = data["id"];
        com = data["com"];
        desc= data["desc"];
        var dataStr = data["value"].Split(';');
        value = new int[dataStr.Length];
        for (int i = 0; i < dataStr.Length; i++) {
            value[i] = dataStr[i].StringToInt();
        }
         dataStr = data["needpct"].Split(';');
        needpct = new int[dataStr.Length];
        for (int i = 0; i < dataStr.Length; i++) {
            needpct[i] = dataStr[i].StringToInt();
        }
        stockID = data["StockID"];
    }
}
