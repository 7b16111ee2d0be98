/*
 * A popup number picker for staff counts with two modes: assigning a company's spare staff to one
 * industry, or hiring and dismissing a company's staff against housing and a per-head agency fee.
 * Init wires the four step buttons and Cancel/OK once, but they only call the SetNum,
 * SetTotalMoney and OnConfirm delegates, which each ShowMakeStaff overload replaces, so a Show
 * call must come before any button press. Holding a step button applies the step once, then
 * repeats it on a tick loop kept in ChangeNum until the pointer is released or the panel is
 * disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ManageStaffPanel : PopupUIbase
{
    private Text labTitle;
    private Text labNum;
    private Text labTotal;
    private Text labstaffs;
    private Text labmoney;
    private ButtonExtend btnMinus10;
    private ButtonExtend btnMinus1;
    private ButtonExtend btnAdd1;
    private ButtonExtend btnAdd10;
    private ButtonExtend btnCancel;
    private ButtonExtend btnOk;
    /// <summary>
    /// Handle of the running hold-to-repeat loop, or null when none runs; the null check on press
    /// keeps a single loop at a time.
    /// </summary>
    private TimeAction ChangeNum;
    private MudTool.XmlData comData;

    private UnityEngine.Events.UnityAction OnConfirm;             //确认
    /// <summary>
    /// Applies a signed step to num, keeps it at zero or above, clamps it to the mode's limit and
    /// updates the labels; replaced by each Show overload.
    /// </summary>
    private UnityEngine.Events.UnityAction<int> SetNum;
    private int num;
    private float price;
    private float total;
    private float fee;
    private Industry industry;
    private string typeid;
    private PlayerInfo play;
    private float allFee;
    private Company com;
    /// <summary>
    /// Returns false when num is over the mode's limit, leaving SetNum to clamp it; otherwise
    /// refreshes the labels, and in company mode the fee, and returns true.
    /// </summary>
    private Func<bool> SetTotalMoney;                           //设置计算钱

    /// <summary>
    /// Step sizes used by all four buttons; both Show overloads reset them to 1 and 10 along with
    /// the button captions.
    /// </summary>
    private int numofOne = 1;
    private int numofTen = 10;

    public override void Init()
    {
        base.Init();
        ObjectManage.GM.AddGameObject(this);
        labTitle = transform.Find("title").GetComponent<Text>();
        labNum = transform.Find("Num").GetComponent<Text>();
        labTotal = transform.Find("Total").GetComponent<Text>();
        btnMinus1 = transform.Find("Minus1").GetComponent<ButtonExtend>();
        btnMinus10 = transform.Find("Minus10").GetComponent<ButtonExtend>();
        labmoney = transform.Find("info/money").GetComponent<Text>();
        labstaffs = transform.Find("info/staffs").GetComponent<Text>();
        btnAdd1 = transform.Find("Add1").GetComponent<ButtonExtend>();
        btnAdd10 = transform.Find("Add10").GetComponent<ButtonExtend>();
        btnCancel = transform.Find("Cancel").GetComponent<ButtonExtend>();
        btnOk = transform.Find("OK").GetComponent<ButtonExtend>();

        btnAdd1.OnPointDown.AddListener(() =>
        {
            // Apply the step at once so a short tap still counts, then start a repeating loop
            // unless one is already running from another held button.
            SetNum(numofOne);
            if (ChangeNum != null) return;
            ChangeNum = TickManage.DeaultTick.InvokeLoop(o =>
            {
                SetNum(numofOne);
            }, 500, 50);
        });
        btnAdd10.OnPointDown.AddListener(() =>
        {
            SetNum(numofTen);
            if (ChangeNum != null) return;
            ChangeNum = TickManage.DeaultTick.InvokeLoop(o =>
            {
                SetNum(numofTen);
            }, 500, 50);
        });
        btnMinus1.OnPointDown.AddListener(() =>
        {
            SetNum(-numofOne);
            if (ChangeNum != null) return;
            ChangeNum = TickManage.DeaultTick.InvokeLoop(o =>
            {
                SetNum(-numofOne);
            }, 500, 50);
        });
        btnMinus10.OnPointDown.AddListener(() =>
        {
            SetNum(-numofTen);
            if (ChangeNum != null) return;
            ChangeNum = TickManage.DeaultTick.InvokeLoop(o =>
            {
                SetNum(-numofTen);
            }, 500, 50);
        });

        // Releasing any step button stops whichever loop is running and clears the handle, so the
        // next press can start a new one.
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

        btnCancel.OnPointDown.AddListener(() =>
        {
            HideView();
        });
        btnOk.OnPointDown.AddListener(() =>
        {
            // OnConfirm may show a hint and return without changing anything; the panel closes
            // either way.
            OnConfirm();
            HideView();
        });
        // Start hidden; the panel appears only through a ShowMakeStaff call.
        HideView();
        // Company config, read by typeid for the per-head fee in company mode.
        comData = new MudTool.XmlData("Company");
    }

    public void ShowMakeStaff(Industry indus)
    {
		if (play == null) 
		{
            play = this.GetObject<PlayerInfo>();
		}

        numofOne = 1;
        numofTen = 10;
        btnAdd1.transform.GetChild(0).GetComponent<Text>().text = "+1";
        btnAdd10.transform.GetChild(0).GetComponent<Text>().text = "+10";
        btnMinus1.transform.GetChild(0).GetComponent<Text>().text = "-1";
        btnMinus10.transform.GetChild(0).GetComponent<Text>().text = "-10";

        // num starts at the industry's current staff; the limit is that count plus the company's
        // unassigned staff.
        num = indus.GetData().Staffs.Num;
        typeid = indus.com.typeid;
        industry = indus;
        labTitle.text = "人员管理";       //显示文本
        price = indus.GetData().Staffs.Wages;   //设置价格
        SetNum = i =>
        {   //设置数量并保存
            num += i;
            if (num < 0)
                num = 0;
            // Over the limit, clamp to it: with 5 staff in the industry and 3 unassigned, pressing
            // +10 gives 15, which SetTotalMoney rejects, so num becomes 8.
            if (!SetTotalMoney())
            {
                num = indus.com.staffs.Num + indus.GetData().Staffs.Num;
            }
            labNum.text = num.ToString();
        };
        OnConfirm = () =>
        {        //确认按钮回调
            // Allowed when the added staff, num minus the industry's current count, fit in the
            // company's unassigned pool.
            if (num - indus.GetData().Staffs.Num <= indus.com.staffs.Num)
            {
                indus.SetStaffs(num);
                this.GetObject<IndustryInfo>().RefreshLabel(false);
            }
            else
            {
                GetObject<HintPanel>().ShowHint("提示", "没有足够人员进行分配", new string[] { "确定" }, new UnityEngine.Events.UnityAction[] { () => GetObject<HintPanel>().HideView() });
                return;
            }
        };

        SetTotalMoney = () =>
        {
            if (num > indus.com.staffs.Num + indus.GetData().Staffs.Num)
                return false;
            labstaffs.text = "当前:" + indus.GetData().Staffs.Num + "\n目标:" + num;

            return true;
        };

        labNum.text = num.ToString();
        // Industry mode shows no wages or fee: the money label is hidden and the total label
        // blank.
        labmoney.gameObject.SetActive(false);
        labTotal.text = string.Empty;
        // Fills the current/target label for the starting count.
        SetTotalMoney();
        ShowView();
    }
    public void ShowMakeStaff(Company indus)
    {
		if (play == null) 
		{
            play = GetObject<PlayerInfo>();
		}
        // num starts at the company's total staff; growing it costs the fee per added head,
        // shrinking it costs nothing.
        num = indus.GetAllStaff();
        typeid = indus.typeid;
        com = indus;
        labTitle.text = "招募解雇";

        labTotal.text = "中介费用:" + 0;
        price = indus.staffs.Wages;
        numofOne = 1;
        numofTen = 10;
        btnAdd1.transform.GetChild(0).GetComponent<Text>().text = "+1";
        btnAdd10.transform.GetChild(0).GetComponent<Text>().text = "+10";
        btnMinus1.transform.GetChild(0).GetComponent<Text>().text = "-1";
        btnMinus10.transform.GetChild(0).GetComponent<Text>().text = "-10";

        OnConfirm = () =>
        {        //确认按钮回调
            // Needs allFee strictly below the company's money, then enough housing as reported by
            // GetCanStaffs.
            if (allFee < indus.GetAllMoney())
            {
                if (num > indus.GetCanStaffs())
                {
                    GetObject<HintPanel>().ShowHint("提示", "住房数量不足，无法雇佣", new string[] { "确定" }, new UnityEngine.Events.UnityAction[] { () => GetObject<HintPanel>().HideView() });
                    return;
                }
                // If the growth exceeds the unassigned pool, the pool is set to the new growth
                // plus the old pool; otherwise staff leave going from allStaff down to num.
                int allStaff = indus.GetAllStaff();
                if (num - allStaff > indus.staffs.Num)
                {
                    indus.SetStaffs(num - allStaff + indus.staffs.Num);
                }
                else
                {
                    indus.SetStaffLeave(allStaff, num);
                }
                // The fee is charged only after staff were set or released.
                indus.UseMoney(allFee);
                this.GetObject<IndustryInfo>().RefreshLabel(false);
            }
            else
            {
                GetObject<HintPanel>().ShowHint("提示", "公司资金不足，无法雇佣", new string[] { "确定" }, new UnityEngine.Events.UnityAction[] { () => GetObject<HintPanel>().HideView() });
                return;
            }
        };
        SetNum = i =>
        {   //设置数量并保存
            num += i;
            if (num < 0)
                num = 0;
            if (!SetTotalMoney())
            {
                // Over the limit, num is clamped to the housing limit, the buildings' staff
                // capacity for this type plus freeRoom, and the fee is recomputed for that count.
                num = play.buildManage.GetCanStaff(indus.typeid) + indus.freeRoom;
                allFee = (num - indus.GetAllStaff()) * fee;
                labTotal.text = "中介费用:" + (num - com.GetAllStaff()) * fee;
            }
            labNum.text = num.ToString();
        };

        SetTotalMoney = () =>
        {
            // Fee only for growth: with 20 staff, num 25 and fee 100, allFee is 500; at exactly 20
            // it is 0, and below 20 it is 0 with a blank fee label.
            if (num >= com.GetAllStaff())
            {
                allFee = (num - com.GetAllStaff()) * fee;
                // allFee is already set for this count when the check fails; SetNum then
                // recomputes it for the clamped count.
                if (num > play.buildManage.GetCanStaff(com.typeid) + indus.freeRoom)
                    return false;

                labTotal.text = "中介费用:" + (num - com.GetAllStaff()) * fee;
            }
            else
            {
                allFee = 0;
                labTotal.text = string.Empty;
            }
            // Shows current and target daily wages: total staff times Wages, then num times Wages.
            labmoney.text = "工资:" + com.GetAllStaff() * com.staffs.Wages + "/天\n工资:" + num * com.staffs.Wages + "/天";
            labstaffs.text = "当前:" + com.GetAllStaff() + "\n目标:" + num;

            return true;
        };
        SetTotalMoney();

        labNum.text = num.ToString();
        labmoney.gameObject.SetActive(true);
        // The fee per added head comes from the Company config entry for this typeid.
        fee = MudTool.MyConvert.StringToInt(comData[typeid]["fee"]);
        ShowView();
    }
    /// <summary>
    /// Clears a hold loop still running, so a press after reopening can start a new loop.
    /// </summary>
    void OnDisable()
    {
        TickManage.DeaultTick.ClearInvoke(ChangeNum);
        ChangeNum = null;
    }
}
