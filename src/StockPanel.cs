/*
 * The stock market screen, where a list view and a detail view share one panel. Init finds the
 * list, the header labels, the inner StockInfoPanel (which it also initializes) and two back
 * buttons. The parent bottom bar leaves the screen, and the inner one returns from the detail
 * view. ShowView hides the details, refreshes and wires the outer back button. RefreshList
 * rebuilds every row on each call and sums the invested and current values in units of ten
 * thousand. RefreshPanelShow refreshes the open detail view, the list and ChangeValuePanel
 * together.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class StockPanel : BaseGmManage {
    GameObject listPanel;
    StockInfoPanel stockInfo;
    StockListItem stockItemPrefab;
    List<StockListItem> stocklist;

    MudTool.XmlData config;

    ButtonExtend btnInfoBack = null;
    Text labName = null;


    Text labIntoMoney, labNowMoney, labindexNum, labratio;
    GameObject imgup, imgdown;
    ButtonExtend btnBack = null;
    Text labBottomTitle = null;
    PlayerInfo play;
    public override void Init() {
        base.Init();
        listPanel = transform.Find("StockList").gameObject;
        stockInfo = transform.Find("StockInfo").gameObject.GetComponent<StockInfoPanel>();
        stockItemPrefab = listPanel.transform.Find("Scroll View/Viewport/Content/StockItem").GetComponent<StockListItem>();
        stockItemPrefab.HideView();
        stocklist = new List<StockListItem>();
        stockInfo.Init();
        // The DefaultCom config maps each stock id to its display name, for both the rows and the
        // detail title.
        config = new MudTool.XmlData("DefaultCom");
        labName = transform.Find("Bottom/Text").GetComponent<Text>();
        btnInfoBack = transform.Find("Bottom/Back").GetComponent<ButtonExtend>();
        btnBack = transform.parent.Find("Bottom/Back").GetComponent<ButtonExtend>();
        labBottomTitle = transform.parent.Find("Bottom/Text").GetComponent<Text>();

        labIntoMoney = listPanel.transform.Find("Head/intoMoney").GetComponent<Text>();
        labNowMoney = listPanel.transform.Find("Head/nowMoney").GetComponent<Text>();
        labindexNum = listPanel.transform.Find("Head/indexNum").GetComponent<Text>();
        labratio = listPanel.transform.Find("Head/ratio").GetComponent<Text>();
        imgdown = listPanel.transform.Find("Head/down").gameObject;
        imgup = listPanel.transform.Find("Head/up").gameObject;
        // The inner back button returns from the detail view to the list and switches which bottom
        // bar is visible.
        btnInfoBack.onClick_AddListener(() => {
            stockInfo.HideView();
            listPanel.SetActive(true);
            btnInfoBack.transform.parent.gameObject.SetActive(false);
            btnBack.transform.parent.gameObject.SetActive(true);
        });
    }
    public void RefreshPanelShow() {
        // The detail view is refreshed only while it is active, because its stock is set only
        // after a row has opened it.
        if (stockInfo.IsActive()) {
            stockInfo.RefreshLine();
        }
        RefreshList();
        GetObject<ChangeValuePanel>().RefreshView();
    }
    public void RefreshList() {
        if (play == null) {
            play = GetObject<PlayerInfo>();
        }
        List<StockInfo> data = play.stock.GetAllStock();
        float ratio = play.stock.GetTodayAverage();
        labratio.text = (ratio * 100).ToString("F2") + "%";
        labindexNum.text = play.stock.GetIndexNum().ToString("F2");
        // Header colors follow the sign of today's average. Positive shows red with the up arrow,
        // zero shows black with no arrow, and negative shows green with the down arrow.
        if (ratio > 0) {
            labratio.color = ConfigColor.red;
            labindexNum.color = ConfigColor.red;
            imgdown.SetActive(false);
            imgup.SetActive(true);
        } else if (ratio == 0) {
            labratio.color = ConfigColor.Black;
            labindexNum.color = ConfigColor.Black;
            imgdown.SetActive(false);
            imgup.SetActive(false);
        } else {
            labratio.color = ConfigColor.greenColor;
            labindexNum.color = ConfigColor.greenColor;
            imgdown.SetActive(true);
            imgup.SetActive(false);
        }
        // The old rows are destroyed before new ones are built, so the list matches GetAllStock on
        // each call.
        ClearList();
        float todayGet = 0;
        float todayMoney = 0;
        for (int i = 0; i < data.Count; i++) {
            StockListItem temp = GameObject.Instantiate(stockItemPrefab.gameObject).GetComponent<StockListItem>();
            temp.transform.SetParent(stockItemPrefab.transform.parent, false);
            temp.ShowView();
            // Init runs on each clone so that the clone caches references to its own labels and
            // button.
            temp.Init();
            temp.InitView(config[data[i].id]["name"], data[i].sellPrice, data[i].GetRateOfRise(), data[i].haveNum, data[i].getPrice);
            temp.transform.localScale = Vector3.one;
            stocklist.Add(temp);
            // i is copied into index because every closure would otherwise share the loop variable
            // and see data.Count when clicked.
            int index = i;
            temp.btnClick.onClick_AddListener(() => {
                stockInfo.InitShow(data[index]);
                listPanel.SetActive(false);
                btnBack.transform.parent.gameObject.SetActive(false);
                btnInfoBack.transform.parent.gameObject.SetActive(true);
                GameCenter.Single.homeFrame.SetButton(false);
                labName.text = config[data[index].id]["name"];
            });
            // Multiplying by 0.0001 gives units of ten thousand: a price of 12.5 times 8000 shares
            // gives 10.00.
            todayGet += data[index].getPrice * data[index].haveNum*0.0001F;
            todayMoney += data[index].sellPrice * data[index].haveNum *0.0001F   ;
        }
        labIntoMoney.text = "投入资金:" + todayGet.ToString("F2") + "万";
        labNowMoney.text = "当前资产:" + todayMoney.ToString("F2") + "万";
    }
    public override void ShowView() {
        base.ShowView();
        // Each time the panel opens, it starts on the list with the details hidden.
        stockInfo.HideView();
        RefreshPanelShow();
        listPanel.SetActive(true);
        btnInfoBack.transform.parent.gameObject.SetActive(false);
        labBottomTitle.text = "股票";
        // The shared back button's listeners are cleared before this panel's handler is added.
        btnBack.onClick_RemoveAllListener();
        btnBack.onClick_AddListener(() => {
            btnBack.transform.parent.gameObject.SetActive(true);
            HideView();
        });
        btnBack.transform.parent.gameObject.SetActive(true);
    }
    public void ClearList() {
        for (int i = 0; i < stocklist.Count; i++) {
            // Destroy takes effect at the end of the frame, but the list is emptied right away, so
            // no destroyed row is reused.
            Destroy(stocklist[i].gameObject);
        }
        stocklist.Clear();
    }
    public override void HideView() {
        base.HideView();
        btnBack.transform.parent.gameObject.SetActive(false);
        GameCenter.Single.homeFrame.SetButton(true);
        GameCenter.Single.investPanel.SetButtonPanel(true);
    }
}
