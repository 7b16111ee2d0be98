/*
 * The detail view for one stock, showing holdings, latest price, tradable amount, holding price,
 * bonus tiers and a price-history line chart. InitShow stores the StockInfo and calls RefreshLine.
 * RefreshLine also rebinds buy and sell to ChangeValuePanel for that stock, and StockPanel calls
 * it again while this view is active. The chart reads dataList, which Init injects once;
 * RefreshLine clears and refills that same list and then hands it to Replace.
 */
using UnityEngine;
using UnityEngine.UI;
using SpringGUI;
using System.Collections.Generic;
using MudTool;

public class StockInfoPanel : BaseGmManage {
    LineChart linePanel = null;
    Text labHave = null;
    Text labMoney = null;
    Text labTodayNum = null;
    Text labGetPrice = null;
    Text labInfo = null;

    ButtonExtend btnBuy = null;
    ButtonExtend btnSell = null;
    StockInfo stockinfo;
    List<DataSturt> dataList;
    PlayerInfo play;
    public override void Init() {
        base.Init();
        linePanel = transform.Find("LineChart").GetComponent<LineChart>();
        labHave = transform.Find("have").GetComponent<Text>();
        labMoney = transform.Find("Now").GetComponent<Text>();
        labTodayNum = transform.Find("today").GetComponent<Text>();
        btnBuy = transform.Find("buy").GetComponent<ButtonExtend>();
        btnSell = transform.Find("sell").GetComponent<ButtonExtend>();
        labGetPrice = transform.Find("Get").GetComponent<Text>();
        labInfo = transform.Find("info").GetComponent<Text>();
        linePanel.ShowUnit();
        
        dataList = new List<DataSturt>();
        linePanel.Inject(dataList);
        HideView();
    }
    public void InitShow(StockInfo info) {
        stockinfo = info;
        RefreshLine();
        ShowView();
    }
    public void RefreshLine() {
        if (play == null) {
            play = GetObject<PlayerInfo>();
        }
        // The displayed percentage is truncated to a whole number, so a ratio of 0.257 shows as
        // 25%.
        int ratio = (int)(stockinfo.GetHaveRotio() * 100);
        labHave.text = "持有量:" + stockinfo.haveNum.ToUnitString() + "(" + ratio + "%)";
        labMoney.text = "最新价:" + stockinfo.sellPrice.ToString("F1");
        labTodayNum.text = "可交易量:" + stockinfo.dailyNum.ToUnitString();
        labGetPrice.text = "持仓价:" + stockinfo.getPrice.ToString("F1");
        btnBuy.onClick_RemoveAllListener();
        btnBuy.onClick_AddListener(() => {
            GetObject<ChangeValuePanel>().ShowStock("买入", stockinfo);
        });
        btnSell.onClick_RemoveAllListener();
        btnSell.onClick_AddListener(() => {
            GetObject<ChangeValuePanel>().ShowStock("卖出", stockinfo, true);
        });
        // Starting at 0, the largest history value is found; a history with no positive value
        // leaves it at 0.
        float maxValue = 0;
        for (int index = 0; index < stockinfo.history.Count; index++) {
            if (maxValue < stockinfo.history[index]) {
                maxValue = stockinfo.history[index];
            }
        }

        StockTechInfo techInfo = play.stock.GetTeachInfoById(stockinfo.id);
        labInfo.text = string.Empty;
        for (int i = 0; i < techInfo.needpct.Length; i++) {
            string colorValue = string.Empty;
            // A tier is drawn fully opaque only when the untruncated ratio is strictly above its
            // threshold, as the bonus counts it; reaching it exactly still shows it faded.
            if (stockinfo.GetHaveRotio() * 100 > techInfo.needpct[i]) {
                colorValue = "<color=#3F3333FF>";
            } else {
                colorValue = "<color=#3F333390>";
            }
            // desc is used as a format string that receives the tier's threshold as argument 0 and
            // its value as argument 1.
            labInfo.text += colorValue + string.Format(techInfo.desc, techInfo.needpct[i], techInfo.value[i]) + "</color>\n";
        }

        // GetMaxNum rounds the peak up to a scale top, and a tenth of that top becomes the unit
        // step. A peak of 37 gives a top of 50 and a step of 5, so a point of 37 is plotted at
        // 37/5/10 = 0.74 of the height.
        maxValue = GetMaxNum(maxValue) / 10;
        if (maxValue == 0) {
            maxValue = 1;
        }
        linePanel.xunit = (int)maxValue;
        dataList.Clear();
        for (int i = 0; i < stockinfo.history.Count; i++) {
            if (stockinfo.history[i] > 0) {
                // Points of zero or less are skipped, but x still comes from i, so gaps stay in
                // place. Index 0 sits at 0.1286 and index 6 at 0.9.
                DataSturt data = new DataSturt(0.12857142f * (i + 1), stockinfo.history[i] / maxValue / 10);
                dataList.Add(data);
            } else {
                continue;
            }
        }
        linePanel.Replace(0, dataList);
        linePanel.ShowUnit();
    }
    /// <summary>
    /// Divides by ten until the value is below 10, multiplying i by ten each time. It then returns
    /// 5*i below 5 and 10*i otherwise, so 370 gives 500 and 73 gives 100. Zero or negative input
    /// returns 5.
    /// </summary>
    public int GetMaxNum(float num) {
        int i = 1;
        while (true) {
            if (num < 10) {
                if (num < 5) {
                    return i * 5;
                } else {
                    return i * 10;
                }
            } else {
                num = num / 10;
                i = i * 10;
            }
        }
    }
    /// <summary>
    /// A chart point that holds the x and y values it was built with.
    /// </summary>
    public class DataSturt {
        public DataSturt(float x,float y)
        {
            xValue = x;
            yValue = y;
        }
        public float xValue { get; set; }

        public float yValue { get; set; }
    }
}
