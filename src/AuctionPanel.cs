/*
 * Runs a monthly auction and a storage room in one list view. Auction lots come from the player's
 * save data and a config table. They are drawn in order, and the loop stops at the first unopened
 * lot, which it opens with a random target number of rival bids. Rival bids (OtherWantBuy) and
 * player raises (the row's click handler) chain through TickManage timers held in bidAction and
 * tempTick until one side stops. The lot is then settled and InitAuctionShow runs again to open
 * the next lot. InitCollect reuses the same rows to list owned items.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MudTool;
using System;

public class AuctionPanel : BaseGmManage
{
    public  ItemManage<AuctionItem> auctionItem;
    private ButtonExtend btnBack;
    private Text labTitle;
    private Text labInfo;
    private Text labBottomTitile;
    private PlayerInfo play;
    private XmlData xmldata;
    private XmlData xmlValue;
    /// <summary>
    /// This is a percentage raise per bid read from config; for example, 10 adds 10% of the opening
    /// price for every bid.
    /// </summary>
    private int addValue;
    /// <summary>
    /// Holds the pending rival-bid or player-win timer; it is cleared when the player raises or the
    /// panel is disabled.
    /// </summary>
    private TimeAction bidAction;
    /// <summary>
    /// Holds two entries, the lower and upper bound for the random count of rival bids a lot
    /// receives.
    /// </summary>
    private string[] auction_bid;
    private ButtonExtend btnStart;
    /// <summary>
    /// Holds the timer that opens rival bidding or settles a lost lot; a player click clears it.
    /// </summary>
    private TimeAction tempTick;
    private Toggle toggle;
    private Text labDes;
    /// <summary>
    /// Set when a lot is settled, so that the closing message is posted once the last lot has been
    /// passed.
    /// </summary>
    private bool isOver=false;
    /// <summary>
    /// Remembers storage mode, so that RefreshView redraws the storage list instead of the auction.
    /// </summary>
    private bool isCollect = false;
    public Sprite[] Icons;
   
    public override void RefreshView()
    {
        base.RefreshView();
        if (isCollect)
        {
            InitCollect();
            return;
        }
        // Auctions run on days 1 to 19 of the game month. After day 19 the start button only shows
        // a preparing caption, and on day 1 the whole auction view is rebuilt.
        if (play.GameTime().Day > 19)
        {
            if (btnStart.gameObject.activeSelf)
            {
                btnStart.transform.GetChild(0).GetComponent<Text>().text = "拍卖准备中";
                btnStart.interactable = false;
            }
          
        }
        else if (play.GameTime().Day == 1)
        {
            ShowView();
        }
    }

    


    public override void Init()
    {
        base.Init();
        btnBack = transform.parent.Find("Bottom/Back").GetComponent<ButtonExtend>();
        labBottomTitile = transform.parent.Find("Bottom/Text").GetComponent<Text>();
        labTitle = transform.Find("Text").GetComponent<Text>();
        labInfo = transform.Find("info").GetComponent<Text>();
        toggle = transform.Find("Toggle").GetComponent<Toggle>();
        btnStart = transform.Find("btnStart").GetComponent<ButtonExtend>();
        labDes = transform.Find("dec").GetComponent<Text>();
        // The toggle writes straight to the player's settings through play, which ShowView or
        // InitCollect assigns.
        toggle.onValueChanged.AddListener((bool bo) =>
        {
            play.setting.AuctionAttion = bo;
        });
        auctionItem = new ItemManage<AuctionItem>(transform.Find("Scroll View/Viewport/Content").Find("AuctionItem").GetComponent<AuctionItem>());
        auctionItem.prefabItem.HideView();
        xmldata = new XmlData("Auction");
        xmlValue = new XmlData("DefaultValue");
        addValue = MyConvert.StringToInt(xmlValue["auction_raise"]["value"]);
        auction_bid = xmlValue["auction_bid"]["value"].Split(';');
        btnStart.onClick_AddListener(() =>
        {
            InitAuctionShow();
        });
        sllotPanel = transform.parent.Find("ChangeSllot").GetComponent<BuildChangeSllot>();
    }

    public BuildChangeSllot sllotPanel { get; private set; }

    public override void ShowView()
    {
        isCollect = false;
        if (play == null)
        {
            play = GetObject<PlayerInfo>();
        }

        
            labTitle.text = "拍卖会";
            labDes.gameObject.SetActive(false);
            toggle.gameObject.SetActive(true);
            toggle.isOn = play.setting.AuctionAttion;
        // The date range shown is the current month's 1st to 19th, or the next month's once the
        // 19th has passed.
        if(play.GameTime().Day<=19)
        {
            labInfo.text = play.GameTime().Month + "月1号-" + play.GameTime().Month + "月19号";
        }
            else
            {
            labInfo.text = (play.GameTime().AddMonths(1).Month ) + "月1号-" +( play.GameTime().AddMonths(1).Month ) + "月19号";
        }
            btnBack.transform.parent.gameObject.SetActive(true);
            labBottomTitile.text = "拍卖会";
            GameCenter.Single.homeFrame.SetButton(false);
            // Listeners are replaced so that the back button hides only this panel, whichever mode
            // last set it up.
            btnBack.onClick_RemoveAllListener();
            btnBack.onClick_AddListener(() =>
            {
                btnBack.transform.parent.gameObject.SetActive(true);
                HideView();
            });

        base.ShowView();
        if (play.GameTime().Day > 19)
        {
            btnStart.transform.GetChild(0).GetComponent<Text>().text = "拍卖准备中";
            btnStart.interactable = false;
            btnStart.gameObject.SetActive(true);
            transform.Find("Scroll View").gameObject.SetActive(false);
            return;
        }

        // Any lot that has left state 0 means an auction is under way or done. In that case the
        // save is moved on through RefreshStateToOver and the list is redrawn instead of showing
        // the start button.
        for (int i = 0; i < play.auction.Data.Items.Count; i++)
        {
            if (play.auction.Data.Items[i].State != 0)
            {
              
                    play.auction.RefreshStateToOver();
                    InitAuctionShow();
                
                return;
            }
        }
        btnStart.transform.GetChild(0).GetComponent<Text>().text = "开始拍卖";
        btnStart.interactable = true;
        btnStart.gameObject.SetActive(true);
        transform.Find("Scroll View").gameObject.SetActive(false);
        
    }

    /// <summary>
    /// Rebuilds the list from the first lot. Settled lots are drawn with their final price, and the
    /// first lot still at state 0 is opened, where the loop stops, so later lots stay hidden until
    /// this one ends.
    /// </summary>
    public void InitAuctionShow()
    {
        btnStart.gameObject.SetActive(false);
        transform.Find("Scroll View").gameObject.SetActive(true);
        if (play == null)
        {
            play = GetObject<PlayerInfo>();
        }
        auctionItem.HideAll();
        // max holds the index of the last lot passed without opening; it reaches Count - 1 only
        // when no unopened lot remains.
        int max = 0;
        for (int i = 0; i < play.auction.Data.Items.Count; i++)
        {
            AuctionItem item = auctionItem.Instantiate();
            // The click handler below captures this variable; for the lot being opened it is later
            // set to the random target number of rival bids.
            int bidNum = 0;
            SaveDataPacket.AuctionitemData data = play.auction.Data.Items[i];
            string name = play.auction.auctionConfig[data.Id]["name"];
            string info = play.auction.auctionConfig[data.Id]["desc"];
            // The opening price is the config price times the Range percent; for example, 1000
            // with Range 80 gives 800.
            float price = MyConvert.StringToInt(play.auction.auctionConfig[data.Id]["price"]) * data.Range * 0.01f;
            int icon = MyConvert.StringToInt(play.auction.auctionConfig[data.Id]["icon"]);
            item.InitAuctionPanel(Icons[icon], name, info, price, data, () =>
            {
                // This first check uses the opening price, and a second check below uses the
                // raised price.
                if (play.GetAllUseMoney() < price)
                {
                    ObjectManage.GM.GetObject<HintPanel>().ShowHint(string.Empty, "个人资金不足", new string[] { "确定" }, new UnityEngine.Events.UnityAction[] { () => { ObjectManage.GM.GetObject<HintPanel>().HideView(); } });
                    return;
                }

                if (data.State == 4)
                {
                    // The raise is one step above the current bid count; for example, with price
                    // 800, addValue 10 and BidNum 2, it is 800 + 800×10×3×0.01 = 1040.
                    float nowValue = price + price * addValue * (data.BidNum + 1) * 0.01f;

                    if (play.GetAllUseMoney() < nowValue)
                    {
                        
                            ObjectManage.GM.GetObject<HintPanel>().ShowHint(string.Empty, "个人资金不足", new string[] { "确定" }, new UnityEngine.Events.UnityAction[] { () => { ObjectManage.GM.GetObject<HintPanel>().HideView(); } });
                        return;
                    }

                    // Both counters rise together, so the number of rival bids still to come
                    // (bidNum - BidNum) does not change. Clearing bidAction drops the rival bid
                    // that was pending.
                    data.BidNum++;
                    bidNum++;
                    data.State = 3;
                    item.SetFinel(nowValue);
                    TickManage.DeaultTick.ClearInvoke(bidAction);
                }
                item.SetButtonText(data.State);
                item.StartTween();

                // While rival bids remain, the next one follows in 4 to 5 seconds; otherwise the
                // player wins after 5 seconds.
                if (bidNum > data.BidNum)
                {
                    bidAction = TickManage.DeaultTick.Invoke(o =>
                    {
                        OtherWantBuy(data, item, price,bidNum);
                    },RandomTool.GetRandom(4000,5000));
                }
                else
                {
                    bidAction = TickManage.DeaultTick.Invoke(o =>
                    {
                        //竞拍成功
                        float money = price + price * addValue * (data.BidNum ) * 0.01f;
                        if (play.UseMoney(money))
                        {
                            play.collect.AddItem(data.Id, 1);
                            data.State = 1;
                            item.SetButtonText(data.State);
                            item.SetFinel(money, true);
                        }
                        isOver = true;
                        InitAuctionShow();
                        //结算
                    }, 5000);
                }
                // Also cancels the timer that would open rival bidding or settle a lost lot, since
                // the player has now acted.
                TickManage.DeaultTick.ClearInvoke(tempTick);
            });
          
            // Lots already past state 0 show their final price; stopped lots (5) get none.
            if (data.State != 0&&data.State!=5)
                item.SetFinel(price + price * addValue * (data.BidNum) * 0.01f, true);
            // Opening a lot draws a random rival-bid target from the configured range, sets state
            // 4 so the player may bid, and schedules the first rival bid in 4 to 5 seconds.
            if (data.State == 0)
            {
                //开拍
                bidNum = RandomTool.GetRandom(MyConvert.StringToInt(auction_bid[0]), MyConvert.StringToInt(auction_bid[1]));
         
                Debug.Log(bidNum);
                data.State = 4;
                data.BidNum = 0;
                item.SetFinel(price, false);
                item.SetButtonText(4);
                item.StartTween();
                tempTick=TickManage.DeaultTick.Invoke(o =>
                {
                    OtherWantBuy(data, item, price, bidNum);
                }, RandomTool.GetRandom(4000, 5000));
                // Only one lot is active at a time, so the loop ends here without advancing max.
                break;
            }
            max = i;
        }
        // The closing message is posted once every lot has been passed and a lot was just settled;
        // isOver is reset so it is not posted twice.
        if (max ==play.auction.Data.Items.Count - 1&&isOver)
        {
            isOver = false;
            play.message.addMessage("本次拍卖到此结束", SaveDataPacket.MessageType.Auction);
        }
    }

    /// <summary>
    /// A rival raises, so the lot goes to state 4 with a bid count one higher, and the player is
    /// shown as outbid and may raise again. With an opening price of 800 and addValue 10, the first
    /// rival bid reads 880.
    /// </summary>
    public void OtherWantBuy(SaveDataPacket.AuctionitemData data,AuctionItem item,float price,int bidNum)
    {
        //他人开始竞价
        data.State = 4;
        data.BidNum++;
        item.SetFinel(price + price * addValue * (data.BidNum ) * 0.01f);
        item.StartTween();
        item.SetButtonText(data.State);
        
        // While the count is below the target, another rival bid is scheduled. Once the target is
        // reached, the lot is lost after 4.5 to 5 seconds unless a player click clears tempTick
        // first.
        if(bidNum>data.BidNum)
        {

            bidAction = TickManage.DeaultTick.Invoke(o =>
            {
                OtherWantBuy(data, item, price, bidNum);
            }, RandomTool.GetRandom(4000, 5000));
        
        }
        else
        {
            tempTick=TickManage.DeaultTick.Invoke(b =>
            {
                UnityEngine.Debug.Log("without Auction");
                //竞拍失败
                data.State = 2;
                item.SetButtonText(data.State);
                item.SetFinel(price + price * addValue * (data.BidNum ) * 0.01f, true);
                isOver = true;
                InitAuctionShow();
            }, RandomTool.GetRandom(4500, 5000));
        }
    }

    /// <summary>
    /// Storage mode lists every owned item whose count is above zero, using the same rows.
    /// </summary>
    public void InitCollect()
    {

        isCollect = true;
        
        if (play == null)
        {
            play = GetObject<PlayerInfo>();
        }

        // Registering InitCollect with the popup makes the list redraw after the popup closes, so
        // the counts reflect a used item.
        sllotPanel.OnHideViewCallback(InitCollect);

        labInfo.text = string.Empty;
        auctionItem.HideAll();
        labTitle.text = "储物间";
        toggle.gameObject.SetActive(false);
        bool isShow = false;
        foreach (var temp in play.collect.packet)
        {
            if (temp.Value.Num>0)
            {
                AuctionItem item = auctionItem.Instantiate();
             
                string info = play.auction.auctionConfig[temp.Value.Itemid]["desc"];
                string name = play.auction.auctionConfig[temp.Value.Itemid]["name"];
                int icon = MyConvert.StringToInt(play.auction.auctionConfig[temp.Value.Itemid]["icon"]);
                // Only item id "100" gets a use button; it opens the popup that spends one to
                // raise a company's building limit.
                item.InitCollect(Icons[icon], name, info, (int) temp.Value.Num, temp.Value.Itemid == "100", () =>
                {
                    if (temp.Value.Itemid == "100")
                    {
                        sllotPanel.ShowPanelView();
                    }
                });
                isShow = true;
            }
        }
        labDes.gameObject.SetActive(!isShow);
        btnStart.gameObject.SetActive(false);
        transform.Find("Scroll View").gameObject.SetActive(true);
        btnBack.transform.parent.gameObject.SetActive(true);
        labBottomTitile.text = "储物间";
        GameCenter.Single.homeFrame.SetButton(false);
        btnBack.onClick_RemoveAllListener();
        btnBack.onClick_AddListener(() =>
        {
            btnBack.transform.parent.gameObject.SetActive(true);
            HideView();
        });

        base.ShowView();
    }

    /// <summary>
    /// Cancels both pending timers so that no bid or settlement fires while the panel is disabled.
    /// </summary>
    private void OnDisable()
    {
        TickManage.DeaultTick.ClearInvoke(bidAction);
        TickManage.DeaultTick.ClearInvoke(tempTick);
    }

    /// <summary>
    /// Restores the home buttons that ShowView and InitCollect turned off.
    /// </summary>
    public override void HideView()
    {
        base.HideView();

        btnBack.transform.parent.gameObject.SetActive(false);

        GameCenter.Single.homeFrame.SetButton(true);
        GameCenter.Single.investPanel.SetButtonPanel(true);
    }
}
