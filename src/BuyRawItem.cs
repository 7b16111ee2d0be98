/*
 * Handles one purchase row for a raw material. The player picks a quantity with four step buttons
 * or a scrollbar, and the row keeps the unit price, the quantity and the total, capped by the
 * company's money. Holding a step button repeats its step through TickManage until the button is
 * released or the row is disabled. Each change is passed to the owning panel through the
 * SetItemNum callback supplied by InitShowView. Init must run before InitShowView, which must run
 * before any SetNum, because SetNum uses compay, price and SetItemNum.
 */
using System;
using MudTool;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BuyRawItem : BaseGmManage
{
    ButtonExtend btnAdd10;
    public ButtonExtend btnAdd1;
    ButtonExtend btnMinus1;
    ButtonExtend btnMinus10;

    ScrollBarExtend sbSetNum;
    Text labName;
    Text labTotal;
    Text labMoney;
    Text labNum;
    /// <summary>
    /// Fetches PlayerInfo on first access and stores it in play, so code that reads play directly
    /// relies on Init having run.
    /// </summary>
    PlayerInfo player { get { if (play == null) { play = GetObject<PlayerInfo>(); } return play; }
        set { play = value; }
    }
    PlayerInfo play;
    Image icon;
    /// <summary>
    /// Step sizes for the single and tenfold buttons: 10 and 100 units.
    /// </summary>
    int numofOne = 10;
    int numofTen = 100;

    /// <summary>
    /// Handle of the running repeat loop. Null means no loop is running, which stops a second press
    /// from starting another one.
    /// </summary>
    TimeAction ChangeNum;
    public UnityAction OnGuide;
    public override void Init()
    {
        base.Init();
        labMoney = transform.Find("Money").GetComponent<Text>();
        labNum = transform.Find("labNum").GetComponent<Text>();
        labName = transform.Find("Name").GetComponent<Text>();
        btnAdd10 = transform.Find("add10").GetComponent<ButtonExtend>();
        btnAdd1 = transform.Find("add1").GetComponent<ButtonExtend>();
        btnMinus1 = transform.Find("minus1").GetComponent<ButtonExtend>();
        btnMinus10 = transform.Find("minus10").GetComponent<ButtonExtend>();
        labTotal = transform.Find("Totla").GetComponent<Text>();
        icon = transform.Find("Image").GetComponent<Image>();
        sbSetNum = transform.Find("Scrollbar").GetComponent<ScrollBarExtend>();
        player = GetObject<PlayerInfo>();

        btnAdd1.OnPointDown.AddListener(() =>
        {
            SetNum(numofOne);
            // The single step above always happens; the repeat loop starts only when none is
            // running.
            if (ChangeNum != null) return;
            // During guide steps below 4, this button resumes the game and runs OnGuide instead of
            // starting the repeat loop.
            if (play.unLockManage.GetGuideStep() < 4 && OnGuide != null)
            {
                GameCenter.Single.PlayGame();
                OnGuide.Invoke();
                return;
            }
            ChangeNum = TickManage.DeaultTick.InvokeLoop((o) =>
                {
                    SetNum(numofOne);
                }, 500, 50);
        });
        btnAdd10.OnPointDown.AddListener(() =>
        {
            SetNum(numofTen);
            if (ChangeNum != null)
                return;
            ChangeNum = TickManage.DeaultTick.InvokeLoop((o) =>
            {
                SetNum(numofTen);
            }, 500, 50);
        });
        btnMinus1.OnPointDown.AddListener(() =>
        {
            SetNum(-numofOne);
            if (ChangeNum != null)
                return;
            ChangeNum = TickManage.DeaultTick.InvokeLoop((o) =>
            {
                SetNum(-numofOne);
            }, 500, 50);
        });
        btnMinus10.OnPointDown.AddListener(() =>
        {
            SetNum(-numofTen);

            if (ChangeNum != null)
                return;
            ChangeNum = TickManage.DeaultTick.InvokeLoop((o) =>
            {
                SetNum(-numofTen);
            }, 500, 50);
        });

        // All four release handlers clear the same shared handle, so releasing any button stops
        // whichever loop is running.
        btnAdd1.OnPointUp.AddListener(() =>
        {
            TickManage.DeaultTick.ClearInvoke(ChangeNum);
            ChangeNum = null;
        });
        btnAdd10.OnPointUp.AddListener(() =>
        {
            TickManage.DeaultTick.ClearInvoke(ChangeNum);
            ChangeNum = null;
        });
        btnMinus1.OnPointUp.AddListener(() =>
        {
            TickManage.DeaultTick.ClearInvoke(ChangeNum);
            ChangeNum = null;
        });
        btnMinus10.OnPointUp.AddListener(() =>
        {
            TickManage.DeaultTick.ClearInvoke(ChangeNum);
            ChangeNum = null;
        });

        sbSetNum.onValueChanged.AddListener((value) =>
        {
            // Only a user drag sets the quantity here. SetNum also writes sbSetNum.value, and this
            // guard keeps that write from changing num again.
            if (sbSetNum.isDrag)
            {
                // Maps the scrollbar linearly to affordable units: money 1000, price 30 and value
                // 0.5 give floor(33.33*0.5) = 16.
                num = Mathf.FloorToInt((float)compay.GetAllMoney() / price * value);
                labNum.text = num.ToString();
                SetTolta();
                SetItemNum(id, num);
            }
        });
        num = 0;
    }

    /// <summary>
    /// Binds the row to an item id and a company, restores a previously chosen num, and loads the
    /// name and icon from the "Item" table. The scrollbar resets to 0 even when num is restored.
    /// </summary>
    public void InitShowView(string id, Company com, int num, UnityAction<string,int> SetNum)
    {
        this.id = id;
        sbSetNum.value = 0;
        compay = com;
        this.num = num;
        XmlData data = new XmlData("Item");
        labName.text = data[id]["name"];
        icon.sprite = GameCenter.Single.LoadIcon(data[id]["icon"]);
        RefreshView();
        labNum.text = num.ToString();

        SetItemNum = SetNum;
    }
    public void RefreshView()
    {
        // A negative buy price means the item falls back to its sell price.
        price = player.GetItemBuyPrice(id);
        if (price < 0)
        {
            price = player.GetItemSellPrice(id);
        }
        labMoney.text = "单价:" + price.ToString("F0");
        SetTolta();
    }
    string id;
    int num;
    Company compay;
    UnityAction<string, int> SetItemNum;
    /// <summary>
    /// Adds dalte, then clamps num to 0..floor(money/price); money 250 and price 30 cap it at 8.
    /// The scrollbar is set to num/cap only when the cap is not 0, which avoids dividing by zero.
    /// </summary>
    public void SetNum(int dalte)
    {
        num += dalte;
        if (num < 0)
        {
            num = 0;
        }
        int tempNum = Mathf.FloorToInt((float)compay.GetAllMoney() / price);
        if (num > tempNum)
        {
            num = tempNum;
        }
        if (tempNum != 0)
            sbSetNum.value = (float)num / tempNum;
        labNum.text = num.ToString();
        SetTolta();
        SetItemNum(id,num);
    }

    float price;
    /// <summary>
    /// Computes total = num * price * the purchase multiplier from PlayerInfo for this item and
    /// company type. When that exceeds the company's money, num is cut to floor(money/price) and
    /// the total is recomputed.
    /// </summary>
    public void SetTolta()
    {
        totla = num * price * player.GetMakeByRawMoneyAddition(id, compay.typeid);
        if (totla > compay.GetAllMoney())
        {
            num = Mathf.FloorToInt((float)compay.GetAllMoney() / price);
            totla = num * price * player.GetMakeByRawMoneyAddition(id, compay.typeid);
        }
        labTotal.text = "总价:" + totla.ToString("F0");
    }
    float totla;
    public float GetAllPrice()
    {
        return totla;
    }
    /// <summary>
    /// Does nothing for a zero quantity. Otherwise it debits the stored total from the company and
    /// adds num of id to the packet. The panel checks the combined total before calling this.
    /// </summary>
    public void BuyRaw()
    {
        if (num <= 0) return;
        compay.UseMoney(totla);
        player.packet.AddItem(id, num);
    }

    /// <summary>
    /// Runs when the row's GameObject is disabled. It zeroes num and stops any repeat loop, so a
    /// hidden row stops stepping.
    /// </summary>
    public void OnDisable()
    {
        num = 0;
        TickManage.DeaultTick.ClearInvoke(ChangeNum);
        ChangeNum = null;
    }
}
