/*
 * Drives the home screen's top bar: date labels, a time-of-day progress bar, two animated money
 * readouts and the row of section buttons. Init must run first, because it caches every label and
 * button and records origanY, the resting height that the date roll animation returns to. Each
 * section button hides all panels through GameCenter, shows the panel with its own index and
 * highlights itself through InitButtons. While the component is enabled it listens to PlayerInfo's
 * money events, and each new amount restarts a coroutine that counts the label from the previous
 * amount to the new one, one step per frame.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using MudTool;
using System.Collections.Generic;

public class HomeFrame : BaseGmManage
{
    private Text labyear, labmonth, labday;
    private Text labFiexdMoney, labFlowMoney;
    public RollLabel rolllabel;
    private ButtonExtend btnCommpany;
    private ButtonExtend btnStock, btnSAndT, btnbar, btnInvestPanel, btnGotoBar;
    private Text labTimeB, labTimeW;
    private Image imgLine;
    private GameObject line;

    private bool timeFalg = false;
    private int tick;
    /// <summary>
    /// 流动金钱
    /// </summary>
    private double flowMoney;
    /// <summary>
    /// Per-frame step of the flow counter, recomputed by SetFlowMoney; its magnitude is never below
    /// 1.
    /// </summary>
    private float flowOffest;
    /// <summary>
    /// Value shown while the flow counter animates; it is kept as a float and also serves as the
    /// start of the next animation.
    /// </summary>
    private float lastFloawMoney;
    public bool isFlowPlay = false;
    /// <summary>
    /// Handle of the running flow coroutine, kept so that a new amount can stop it before starting
    /// another.
    /// </summary>
    Coroutine flowChange;
    /// <summary>
    /// 固定金钱
    /// </summary>
    private double fixedMoney;
    private float fixedOffest;
    private float lastFixedMoney;
    public bool isFixedPlay = false;
    Coroutine fixedChange;

    /// <summary>
    /// Date last shown; SetDayChange compares against it to decide which parts to animate.
    /// </summary>
    DateTime lastDate;
    Color32 textColor = new Color32(230, 225, 222, 255);
    /// <summary>
    /// Same colour as textColor with zero alpha; fading to it hides a label without moving it.
    /// </summary>
    Color32 transpareColor = new Color32(230, 225, 222, 0);
    /// <summary>
    /// 顶部UI动画原点
    /// </summary>
    float origanY;


    public void SetHeadMessage(string text)
    {
        rolllabel.SetRollLabel(text, 10f);
    }
    public override void Init()
    {
        base.Init();
        labmonth = transform.Find("Head/Broad/Time/Month").GetComponent<Text>();
        labday = transform.Find("Head/Broad/Time/Day").GetComponent<Text>();
        labyear = transform.Find("Head/Broad/Time/Year").GetComponent<Text>();
        labFiexdMoney = transform.Find("Head/Box").Find("lab1/AllMoney").GetComponent<Text>();
        labFlowMoney = transform.Find("Head/Box").Find("lab2/NowMoney").GetComponent<Text>();

        btnCommpany = transform.Find("Buttons/btnCompany").GetComponent<ButtonExtend>();
        btnStock = transform.Find("Buttons/btnStock").GetComponent<ButtonExtend>();
        btnSAndT = transform.Find("Buttons/btnDevelopment").GetComponent<ButtonExtend>();
        btnbar = transform.Find("Buttons/btnBar").GetComponent<ButtonExtend>();
        btnInvestPanel = transform.Find("Buttons/btnInvest").GetComponent<ButtonExtend>();
        btnGotoBar = transform.Find("Head/Box").GetComponent<ButtonExtend>();
        rolllabel = transform.Find("RollLabel").GetComponent<RollLabel>();


        imgLine = transform.Find("Head/Broad/progress").GetComponent<Image>();
        labTimeB = transform.Find("Head/Broad/labTimeB").GetComponent<Text>();
        labTimeW = transform.Find("Head/Broad").Find("progress/labTimeW").GetComponent<Text>();

        // Buttons map to GameCenter panel indices 0 to 4 in this order, and InitButtons uses the
        // same indices for the highlight.
        btnCommpany.onClick_AddListener(delegate
        {
            GameCenter.Single.HideAllPanel();
            GameCenter.Single.ShowPanel(0);
            InitButtons(0);
        });

        btnStock.onClick.AddListener(delegate
        {
            GameCenter.Single.HideAllPanel();
            GameCenter.Single.ShowPanel(1);
            InitButtons(1);
        });

        btnSAndT.onClick.AddListener(delegate
        {
            GameCenter.Single.HideAllPanel();
            GameCenter.Single.ShowPanel(2);
            InitButtons(2);
        });

        btnbar.onClick.AddListener(delegate
        {
            GameCenter.Single.HideAllPanel();
            GameCenter.Single.ShowPanel(3);
            InitButtons(3);
        });

        btnInvestPanel.onClick.AddListener(delegate
        {
            GameCenter.Single.HideAllPanel();
            GameCenter.Single.ShowPanel(4);
            InitButtons(4);
        });
        // Unlike the section buttons, the money box calls neither HideAllPanel nor InitButtons, so
        // the current panel and highlight stay as they are.
        btnGotoBar.onClick_AddListener(delegate
        {
            GameCenter.Single.ShowBarPanel();
        });
        // Captured once from the day label; ChangeDay tweens both the day and the month label back
        // to this height.
        origanY = labday.rectTransform.anchoredPosition.y;
        rolllabel.OnClick = delegate { GameCenter.Single.messagePanel.ShowView(); };
    }

    private void OnEnable()
    {
        // Subscribes only when a PlayerInfo is already registered; OnDisable removes the same two
        // handlers.
        if (GetObject<PlayerInfo>() != null)
        {
            GetObject<PlayerInfo>().OnFixedChange += SetFixedMoney;
            GetObject<PlayerInfo>().OnFlowChange += SetFlowMoney;
        }
    }
    private void OnDisable()
    {
        if (GetObject<PlayerInfo>() != null)
        {
            GetObject<PlayerInfo>().OnFixedChange -= SetFixedMoney;
            GetObject<PlayerInfo>().OnFlowChange -= SetFlowMoney;
        }
    }
    /// <summary>
    /// Adds both handlers without a null check, so PlayerInfo must exist; each extra call adds
    /// another copy of each handler to the events.
    /// </summary>
    public void AddDeglet()
    {
        GetObject<PlayerInfo>().OnFixedChange += SetFixedMoney;
        GetObject<PlayerInfo>().OnFlowChange += SetFlowMoney;
    }
    public void SetImageFillAmount(float progress)
    {
        // Maps progress 0..1 to a whole hour from 9 to 19, truncating: 0 gives 9, 0.45 gives 13
        // (13.5 truncated), 1 gives 19. When timeFalg is set, spaces replace the colon separator.
        int num = (int)(10f * progress + 9f);
        labTimeB.text = num + (timeFalg ? "   00" : "：00");
        labTimeW.text = num + (timeFalg ? "   00" : "：00");
        imgLine.fillAmount = progress;
    }
    public void InitButtons(int i)
    {
        // Shows the Image child only on the button matching i; any index outside 0 to 4 hides
        // every highlight.
        btnCommpany.transform.Find("Image").gameObject.SetActive(i == 0);
        btnStock.transform.Find("Image").gameObject.SetActive(i == 1);
        btnSAndT.transform.Find("Image").gameObject.SetActive(i == 2);
        btnbar.transform.Find("Image").gameObject.SetActive(i == 3);
        btnInvestPanel.transform.Find("Image").gameObject.SetActive(i == 4);
    }
    /// <summary>
    /// 启用关闭顶部按钮
    /// </summary>
    /// <param name="bo"></param>
    public void SetButton(bool bo)
    {
        // Toggles btnbar's parent, so every object under that parent shows or hides together.
        btnbar.transform.parent.gameObject.SetActive(bo);
    }
    public void SetFlowMoney(double money)
    {
        // The new count starts from the previous target, not from the value currently displayed,
        // and moves by one hundredth of the change per frame, about 100 frames in all.
        lastFloawMoney = (float)flowMoney;
        flowMoney = money;
        flowOffest = ((float)flowMoney - lastFloawMoney) * 0.01f;
        // Steps smaller than 1 become ±1. Going from 0 to 50 gives 0.5, which is raised to 1, so
        // the count takes about 50 frames. A change of 0 gives -1, and the coroutine then exits at
        // once.
        if (Mathf.Abs(flowOffest) < 1)
        {
            flowOffest = flowOffest > 0 ? 1 : -1;
        }
        // An interrupted count is abandoned, and the label jumps to the previous target before the
        // new count starts from there.
        if (flowChange != null)
        {
            StopCoroutine(flowChange);
            labFlowMoney.text = lastFloawMoney.ToUnitString(string.Empty);
        }
        flowChange = StartCoroutine(ChangFlowMoney());

    }
    public void SetFixedMoney(double money)
    {
        // Same scheme as SetFlowMoney for the fixed amount; on interruption this label uses the
        // "F0" format, while the flow label uses an empty format string.
        lastFixedMoney = (float)fixedMoney;
        fixedMoney = money;
        fixedOffest = ((float)fixedMoney - lastFixedMoney) * 0.01f;
        if (Mathf.Abs(fixedOffest) < 1)
        {
            fixedOffest = fixedOffest > 0 ? 1 : -1;
        }
        if (fixedChange != null)
        {
            StopCoroutine(fixedChange);
            labFiexdMoney.text = lastFixedMoney.ToUnitString("F0");
        }
        fixedChange = StartCoroutine(ChangFixedMoney());
    }
    /// <summary>
    /// 设置年月日
    /// </summary>
    /// <param name="date"></param>
    public void SetYearMonthDay(DateTime date)
    {
        labday.text = string.Empty + date.Day;
        labmonth.text = string.Empty + date.Month;
        labyear.text = date.Year.ToString();
        // Sets the baseline for SetDayChange; before any call lastDate is the default DateTime, 1
        // January of year 1.
        lastDate = date;
    }
    /// <summary>
    /// 设置年月日变化动画
    /// </summary>
    /// <param name="date"></param>
    public void SetDayChange(DateTime date)
    {
        // Day and month roll independently, so crossing into a new month usually animates both
        // labels.
        if (lastDate.Day != date.Day)
        {
            ChangeDay(date.Day, labday.rectTransform);
        }
        if (lastDate.Month != date.Month)
        {
            ChangeDay(date.Month, labmonth.rectTransform);

        }
        if (lastDate.Year != date.Year)
        {
            // The year fades out over 0.5 s, swaps its text once fully transparent, then fades
            // back in over 0.5 s.
            labyear.DOColor(transpareColor, 0.5f).OnComplete(() =>
            {
                labyear.text = date.Year.ToString();
                labyear.DOColor(textColor, 0.5f);
            });

        }
        // Updated only after the ChangeDay calls, because ChangeDay reads lastDate for the old
        // number on the outgoing copy.
        lastDate = date;
    }
    /// <summary>
    /// 月份数字：镜像运动
    /// </summary>
    /// <param name="i"></param>
    /// <param name="tran"></param>
    public void ChangeDay(int i, RectTransform tran)
    {
        // Clones the label so the old number slides up 70 units and fades out, while the original
        // moves 70 units down, slides back up to origanY and fades in with the new number. Both
        // tweens last 1 s, and the clone is destroyed when its fade ends.
        GameObject go = Instantiate(tran.gameObject);
        go.transform.SetParent(tran.parent);
        go.transform.localScale = Vector3.one;
        float offset = 70;
        go.transform.position = new Vector3(tran.position.x, tran.position.y, tran.position.z);
        tran.anchoredPosition = tran.anchoredPosition - new Vector2(0, offset);
        go.GetComponent<RectTransform>().DOAnchorPosY(origanY + offset, 1f);
        tran.DOAnchorPosY(origanY, 1f);
        Text downtxt = go.GetComponent<Text>();
        Text t = tran.GetComponent<Text>();
        // The clone's text depends on which label was passed: the month label gets lastDate.Month,
        // and any other label gets lastDate.Day.
        downtxt.text = (tran == labmonth.rectTransform ? lastDate.Month : lastDate.Day).ToString();
        t.text = i.ToString();
        t.color = transpareColor;

        downtxt.DOColor(transpareColor, 1f).OnComplete(() =>
        {
            Destroy(go);

        });
        t.DOColor(textColor, 1f);
    }
    string GetYearNumToString(int num)
    {
        // Builds the string from the last digit leftwards through the Unit.NumUnit lookup, so 2024
        // becomes NumUnit[2], NumUnit[0], NumUnit[2], NumUnit[4] in that order; 0 or a negative
        // input gives an empty string.
        string str = string.Empty;
        while (num > 0)
        {
            str = Unit.NumUnit[num % 10] + str;
            num = num / 10;
        }
        return str;
    }

    IEnumerator ChangFlowMoney()
    {
        // isFlowPlay stays true for the whole count, so other code can tell the label is still
        // moving.
        isFlowPlay = true;
        // Loops while the gap is larger than one step and a step still moves the float, then snaps
        // to the exact target. An overshoot of less than a step never shows.
        while (Mathf.Abs(lastFloawMoney - (float)flowMoney) > Mathf.Abs(flowOffest) && lastFloawMoney + flowOffest != lastFloawMoney)
        {
            lastFloawMoney += flowOffest;
            labFlowMoney.text = lastFloawMoney.ToUnitString("F2");
            // One step per frame, so the length of the count depends on frame rate.
            yield return 0;
        }
        // The final text comes from the double target, so the last value shown is exact even if
        // the float steps drifted.
        labFlowMoney.text = flowMoney.ToUnitString("F2");
        lastFloawMoney = (float)flowMoney;
        isFlowPlay = false;
    }
    IEnumerator ChangFixedMoney()
    {
        isFixedPlay = true;
        // Same loop as ChangFlowMoney: it ends when the remaining gap fits in one step or when
        // adding the step no longer changes the float.
        while (Mathf.Abs(lastFixedMoney - (float)fixedMoney) > Mathf.Abs(fixedOffest) && lastFixedMoney + fixedOffest != lastFixedMoney)
        {
            lastFixedMoney += fixedOffest;
            labFiexdMoney.text = lastFixedMoney.ToUnitString("F2");
            yield return 0;
        }
        labFiexdMoney.text = fixedMoney.ToUnitString("F2");
        lastFixedMoney = (float)fixedMoney;
        isFixedPlay = false;
    }
}
