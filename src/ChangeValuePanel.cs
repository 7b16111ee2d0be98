/*
 * A reusable popup that lets the player pick a quantity and see what it will cost or pay. It
 * serves four uses: company deposit, company withdrawal, horse bet and stock trade. Each Show
 * method resets the step sizes and labels, then installs its own SetNum, OnChangeValue,
 * SetTotalMoney, OnConfirm and OnRefresh delegates over the shared fields num, price and total.
 * Init wires the step buttons, the slider and OK to whichever delegates the last Show call
 * installed, so a Show method must run before any of them is used. RefreshView re-runs OnRefresh
 * only while the panel is active.
 */
using System;
using MudTool;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChangeValuePanel : PopupUIbase
{
    Text labTitle;
    Text labNum;
    Text labTotal;
    GameObject Commpanylab;
    Text labNow;
    Text labOver;
    Text labRatio;
    ButtonExtend btnMinus10;
    ButtonExtend btnMinus1;
    ButtonExtend btnAdd1;
    ButtonExtend btnAdd10;
    ScrollBarExtend sbChange;
    ButtonExtend btnCancel;
    ButtonExtend btnOk;
    /// <summary>
    /// Handle of the hold-to-repeat loop from TickManage. It is non-null only while a step button
    /// is held, so a second press cannot start a second loop; pointer-up and OnDisable clear it.
    /// </summary>
    TimeAction ChangeNum;

    /// <summary>
    /// Selected quantity in units of price; each SetNum clamps it to the range 0 to the current
    /// maximum.
    /// </summary>
    long num;
    double price;

    /// <summary>
    /// Money amount for the current num, written only through SetTotalMoney and read by the
    /// OnConfirm closures.
    /// </summary>
    double total;
    UnityAction<float> OnChangeValue;
    UnityAction OnConfirm;
    UnityAction OnRefresh;
    UnityAction<int> SetNum;
    public int showtype = 0;
    UnityAction<double> SetTotalMoney;
    /// <summary>
    /// Step sizes for the small and large buttons: 1 and 10 in most modes, 100 and 1000 in stock
    /// mode.
    /// </summary>
    private int numofOne = 1;
    private int numofTen = 10;
    /// <summary>
    /// Prefix for labTotal used by DefaultSetTotalMoney; the company modes hide labTotal's text and
    /// use the Commpany labels instead.
    /// </summary>
    private string labConent = string.Empty;
    public override void Init()
    {
        base.Init();

        ObjectManage.GM.AddGameObject(this);
        labTitle = transform.Find("title").GetComponent<Text>();
        labNum = transform.Find("Num").GetComponent<Text>();
        labTotal = transform.Find("Total").GetComponent<Text>();
        btnMinus1 = transform.Find("Minus1").GetComponent<ButtonExtend>();
        btnMinus10 = transform.Find("Minus10").GetComponent<ButtonExtend>();
        btnAdd1 = transform.Find("Add1").GetComponent<ButtonExtend>();
        btnAdd10 = transform.Find("Add10").GetComponent<ButtonExtend>();
        btnCancel = transform.Find("Cancel").GetComponent<ButtonExtend>();
        btnOk = transform.Find("OK").GetComponent<ButtonExtend>();
        Commpanylab = transform.Find("Commpany").gameObject;

        labNow = Commpanylab.transform.Find("now").GetComponent<Text>();
        labOver = Commpanylab.transform.Find("over").GetComponent<Text>();
        labRatio = Commpanylab.transform.Find("ratio").GetComponent<Text>();

        sbChange = transform.Find("Scrollbar").GetComponent<ScrollBarExtend>();

        // Clicking the mask does nothing, so only Cancel or OK closes the panel.
        OnClickMaskCallback(()=> { });

        // Each press applies one step at once, then starts a repeating loop of the same step. The
        // loop runs until OnPointUp clears it.
        btnAdd1.OnPointDown.AddListener(()=> {
            SetNum(numofOne);
            if(ChangeNum!=null)
            return;

            ChangeNum = TickManage.DeaultTick.InvokeLoop((o)=> { SetNum(numofOne); }, 500, 50);

        });
        btnAdd10.OnPointDown.AddListener(() => {
            SetNum(numofTen);
            if (ChangeNum != null)
                return;
            ChangeNum = TickManage.DeaultTick.InvokeLoop((o) => { SetNum(numofTen); }, 500, 50);
        });

        btnMinus1.OnPointDown.AddListener(() => {
            SetNum(-numofOne);
            if (ChangeNum != null)
                return;
            ChangeNum = TickManage.DeaultTick.InvokeLoop((o) => { SetNum(-numofOne); }, 500, 50);
        });
        btnMinus10.OnPointDown.AddListener(() => {
            SetNum(-numofTen);
            if (ChangeNum != null)
                return;
            ChangeNum = TickManage.DeaultTick.InvokeLoop((o) => { SetNum(-numofTen); }, 500, 50);
        });

        btnAdd1.OnPointUp.AddListener(() => {
            TickManage.DeaultTick.ClearInvoke(ChangeNum);
            ChangeNum = null;
        });
        btnAdd10.OnPointUp.AddListener(() => {
            TickManage.DeaultTick.ClearInvoke(ChangeNum);
            ChangeNum = null;
        });

        btnMinus1.OnPointUp.AddListener(() => {
            TickManage.DeaultTick.ClearInvoke(ChangeNum);
            ChangeNum = null;
        });
        btnMinus10.OnPointUp.AddListener(() => {
            TickManage.DeaultTick.ClearInvoke(ChangeNum);
            ChangeNum = null;
        });

        // The isDrag check means only a user drag calls OnChangeValue. Slider values that SetNum
        // writes are not handled again as input.
        sbChange.onValueChanged.AddListener((value) => {
            if (sbChange.isDrag)
            {
                OnChangeValue(value);
            }
        });

        sbChange.value = 0;

        btnCancel.OnPointDown.AddListener(() => {
            HideView();
        });

        // OnConfirm runs first and the panel then hides. It still hides when OnConfirm returned
        // early after showing a hint.
        btnOk.OnPointDown.AddListener(() =>{
            OnConfirm();
            HideView();
        });

        HideView();

        labTotal.gameObject.SetActive(true);
    }
    private void OnEnable()
    {
        if (sbChange != null)
        {
            sbChange.value = 0;
        }
    }
    /// <summary>
    /// 转入
    /// </summary>
    public void ShowIntoMoney(Company com)
    {
        // Deposit mode works in whole blocks of 10000. Example: with 35000 usable, numMax = 3, so
        // pressing +10 clamps num to 3 and total to 30000. With intoFee 5 the company gains
        // 30000*95*0.01 = 28500.
        num = 0;
        labTitle.text = "转入";
        numofOne = 1;
        numofTen = 10;
        btnAdd1.transform.GetChild(0).GetComponent<Text>().text = "+1";
        btnAdd10.transform.GetChild(0).GetComponent<Text>().text = "+10";
        btnMinus1.transform.GetChild(0).GetComponent<Text>().text = "-1";
        btnMinus10.transform.GetChild(0).GetComponent<Text>().text = "-10";
        PlayerInfo player = GetObject<PlayerInfo>();
        price = 10000;
        labTotal.text = string.Empty;
        Commpanylab.SetActive(true);
        // The fee is taken from the amount the company receives; the player's side drops by the
        // full total.
        SetTotalMoney = (num) => {
            total = num;
            labNow.text = "公司资金:" + com.money.ToUnitString() + "\n个人资金:" + player.flowMoney.ToUnitString() + string.Empty;
            labOver.text = (com.money + total * (100 - com.intoFee) * 0.01d).ToUnitString() + "\n" + (player.flowMoney - total).ToUnitString() + string.Empty;
            labRatio.text = "税收:" + com.intoFee + "%";
        };
        OnConfirm = () =>{
            // The check uses GetAllUseMoney, while the label above shows flowMoney.
            if (total> player.GetAllUseMoney())
            {
                ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "个人资金不足，无法转入", new string[] { "前往获取", "确定" }, new UnityAction[] { () => { GameCenter.Single.ShowBarPanel(); ObjectManage.GM.GetObject<HintPanel>().HideView(); }, () => { ObjectManage.GM.GetObject<HintPanel>().HideView(); }});
                return;
            }
            com.GetMoney(total * (100 - com.intoFee) * 0.01d);
            player.UseMoney(total);
            HideView();
        };

        SetNum = (i) => {
            num += i;
            if (num < 0)
            {
                num = 0;
            }
            // The maximum is recomputed on every step, so it follows the player's money at press
            // time. When it is 0 the slider is left unchanged to avoid dividing by zero.
            int numMax =(int)(player.GetAllUseMoney() / price);
            if (num > numMax) { num = numMax; }
            SetTotalMoney(num * price);
            labNum.text = num.ToString();
            if(numMax!=0)
            sbChange.value = (float)num / numMax;
        };
        labNum.text = num.ToString();
        OnRefresh = () =>
        {
            SetTotalMoney(num * price);
        };
        OnChangeValue = (value) => {
            // Maps slider position 0..1 onto the affordable range. Example: 35000 usable and value
            // 0.5 give (int)(3.5*0.5) = 1 block.
            num = (int)(player.GetAllUseMoney() / price * value);
            SetTotalMoney(num * price);
            labNum.text = num.ToString();
        };
        SetTotalMoney(num * price);
        ShowView();
    }

    /// <summary>
    /// 转出
    /// </summary>
     public void ShowOutMoney(Company com)
    {
        num = 0;
        labTitle.text = "转出";
        numofOne = 1;
        numofTen = 10;
        labTotal.text =string.Empty;
        Commpanylab.SetActive(true);
        btnAdd1.transform.GetChild(0).GetComponent<Text>().text = "+1";
        btnAdd10.transform.GetChild(0).GetComponent<Text>().text = "+10";
        btnMinus1.transform.GetChild(0).GetComponent<Text>().text = "-1";
        btnMinus10.transform.GetChild(0).GetComponent<Text>().text = "-10";
        PlayerInfo player = GetObject<PlayerInfo>();
        price = 10000;
        SetTotalMoney = (num) => {
            total = num;
            labNow.text = "公司资金:" + com.money.ToUnitString() + "\n个人资金:" + player.flowMoney.ToUnitString() + string.Empty;
            // In withdrawal mode the company side drops by the full total. The player receives
            // total reduced by outFee percent.
            labOver.text = (com.money - total).ToUnitString() + "\n" + (player.flowMoney + total * (100 - com.outFee) * 0.01d).ToUnitString()+string.Empty;
            labRatio.text = "税收:" + com.outFee + "%";
        };
        OnConfirm = () =>
        {
            if (total  > com.money)
            {
                ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "公司资金不足，无法转出", new string[] { "确定" }, new UnityAction[] {()=> { ObjectManage.GM.GetObject<HintPanel>().HideView(); } });
                return;
            }
            com.UseMoney(total );
            player.GetMoney(total * (100 - com.outFee) * 0.01d);
            HideView();
        };

        SetNum = (i) => {
            num += i;
            if (num < 0)
            {
                num = 0;
            }
            // The maximum here is the company's money in whole blocks of 10000, not the player's
            // money.
            int numMax = (int)(com.money / price);

            if (num > numMax) { num = numMax; }
            SetTotalMoney(num*price);
            labNum.text = num.ToString();
            if (numMax != 0)
                sbChange.value = (float)num / numMax;
        };
        OnChangeValue = (value) => {
            num = (int)(com.money/ price * value);
            SetTotalMoney(num * price);
            labNum.text = num.ToString();
        };
        labNum.text = num.ToString();
        OnRefresh = () =>
        {
            SetTotalMoney(num * price);
        };
        SetTotalMoney(num * price);
        ShowView();
    }

    /// <summary>
    /// 买马
    /// </summary>
    public void ShowBuyHorse(int hoursnum,int price, UnityAction<long> OnConfirm)
    {
        Commpanylab.SetActive(false);
        SetTotalMoney = DefaultSetTotalMoney;
        num = 0;
        labTitle.text = "押注:"+ hoursnum +"号马";
        labConent = "消耗个人资金:";

        numofOne = 1;
        numofTen = 10;
        this.price = price;
        btnAdd1.transform.GetChild(0).GetComponent<Text>().text = "+1";
        btnAdd10.transform.GetChild(0).GetComponent<Text>().text = "+10";
        btnMinus1.transform.GetChild(0).GetComponent<Text>().text = "-1";
        btnMinus10.transform.GetChild(0).GetComponent<Text>().text = "-10";
        PlayerInfo player = GetObject<PlayerInfo>();
        this.OnConfirm = () => {
            if (total > player.GetAllUseMoney())
            {
                ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "个人资金不足，无法押注", new string[] { "前往获取", "确定" }, new UnityAction[] { () => { GameCenter.Single.ShowBarPanel(); ObjectManage.GM.GetObject<HintPanel>().HideView(); }, () => { ObjectManage.GM.GetObject<HintPanel>().HideView(); } });
                return;
            }
            // A NowSkip value of 1 blocks the bet with a hint.
            if (player.horseRaceManage.RaceData().NowSkip == 1)
            {
                ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "比赛已开始，无法押注", new string[] { "确定" }, new UnityAction[] { () => { ObjectManage.GM.GetObject<HintPanel>().HideView(); } });
                return;
            }
            OnConfirm(num);
        };

        SetNum = (i) => {
            num += i;
            if (num < 0)
            {
                num = 0;
            }
            // The cast applies before the division, so this is integer division. Example: 2599.9
            // usable with price 100 gives 2599 / 100 = 25.
            long numMax = (long)player.GetAllUseMoney() / price;
            if (num > numMax) { num = numMax; }
            SetTotalMoney(num * price);
            labNum.text = num.ToString();
            if (numMax != 0)
                sbChange.value = (float)num / numMax;
        };
        OnChangeValue = (value) => {
            num = (long)(player.GetAllUseMoney() / price * value);
            SetTotalMoney(num * price);
            labNum.text = num.ToString();
        };
        labNum.text = num.ToString();
        // No refresh action is set in this mode, so RefreshView leaves the horse totals unchanged.
        OnRefresh = null;
        SetTotalMoney(num * price);
        ShowView();
    }
    /// <summary>
    /// Skips work while hidden and lets the active mode re-read live values.
    /// </summary>
    public override void RefreshView()
    {
        if (!IsActive())
            return;
        if (OnRefresh != null)
            OnRefresh();
    }

    /// <summary>
    /// Stock mode trades in steps of 100 and 1000. Price comes from stock.sellPrice, re-read by
    /// OnRefresh, so totals follow price changes while the panel stays open.
    /// </summary>
    public void ShowStock(string name,StockInfo stock,bool isSell=false)
    {
        Commpanylab.SetActive(false);
        SetTotalMoney = DefaultSetTotalMoney;
        num = 0;
        showtype = 1;
        labConent = "总价:";
        numofOne =100;
        numofTen = 1000;
        btnAdd1.transform.GetChild(0).GetComponent<Text>().text = "+100";
        btnAdd10.transform.GetChild(0).GetComponent<Text>().text = "+1000";
        btnMinus1.transform.GetChild(0).GetComponent<Text>().text = "-100";
        btnMinus10.transform.GetChild(0).GetComponent<Text>().text = "-1000";
        PlayerInfo player = GetObject<PlayerInfo>();
        // Buying spends total after a funds check and selling credits total. Then the signed
        // count, negative for a sale, goes to BuyOrSellStock, and the invest panel is refreshed if
        // it is open.
        OnConfirm = () => {
            if (!isSell)
            {
                if (total > player.GetAllUseMoney())
                {
                    ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "个人资金不足，无法买入", new string[] {"确定" }, new UnityAction[] {  () => { ObjectManage.GM.GetObject<HintPanel>().HideView(); } });
                    return;
                }
                player.UseMoney(total);
            }
            else
            {
                player.GetMoney(total);
            }
            stock.BuyOrSellStock((isSell)?-num:num);
              if (GameCenter.Single.investPanel.IsActive())
            {
                GameCenter.Single.investPanel.RefreshView();
            }
        };
        
        SetNum = (i) => {
            num += i;
            if (num < 0)
            {
                num = 0;
            }
            // For a sale the cap is the shares held. For a purchase it is the smaller of dailyNum
            // and the affordable count. Example: 5000 usable at price 12 gives 416.67; dailyNum
            // 300 is not greater, so the cap is 300.
            long numMax = 0;
            if (isSell)
            {
                numMax = stock.haveNum;
            }
            else
            {
                double value =player.GetAllUseMoney() / stock.sellPrice;
                numMax = stock.dailyNum > value ? (int)Math.Floor(value) : stock.dailyNum;
            }
            if (num > numMax) { num = numMax; }
            SetTotalMoney(num * price);
            labNum.text = num.ToString();
            if(numMax!=0)
            sbChange.value = (float)num / numMax;
        };
        labTitle.text = name;

        OnChangeValue = (value) => {
            long numMax = 0;
            if (isSell)
            {
                numMax = stock.haveNum;
            }
            else
            {
                double v =player.GetAllUseMoney() / stock.sellPrice;
                numMax = stock.dailyNum > v ? (int)Math.Floor(v ) : stock.dailyNum;
            }
        
            // Same cap as SetNum, scaled by the slider position and truncated toward zero.
            num = (int)(numMax * value);
            SetTotalMoney(num * price);
            labNum.text = num.ToString();
        };
        labNum.text = num.ToString();

        OnRefresh = () =>
        {
            price = stock.sellPrice;
            SetTotalMoney(num * price);
        };
        // Running OnRefresh here sets price before the first total is shown.
        OnRefresh();
        ShowView();
    }
    /// <summary>
    /// Display path for the horse and stock modes: records the amount as total and shows it after
    /// labConent.
    /// </summary>
    public void DefaultSetTotalMoney(double money)
    {
        total = money;
        labTotal.text = labConent + money.ToUnitString();
    }
    public void OnDisable()
    {
        // Stops any running repeat loop when the panel is disabled, so a step cannot keep firing
        // after pointer-up is missed.
        TickManage.DeaultTick.ClearInvoke(ChangeNum);
        ChangeNum = null;
    }
    
}
