/*
 * Shows the current horse-race round: the phase number, one HouseItem per horse, a date line, the
 * previous winner and a prize threshold. Init collects the HouseItem children of HouseGrid in
 * child order and initializes each of them. InitShow indexes that list by each horse's Num, so
 * every Num must be a valid child index. ShowView wires the shared back button, hides the home
 * frame buttons and refills the view from play.horseRaceManage.RaceData(), and HideView undoes the
 * button changes. The Toggle writes play.setting.HouseAttention, and InitShow sets the Toggle from
 * that same setting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using MudTool;

public class PlayHoursPanel : BaseGmManage {
    ButtonExtend btnBack = null;
    Text labTitle = null;
    List<HouseItem> houses;
    PlayerInfo play;
    Text labPhase, labLastResult, labTime, labInfo;
    Toggle isAttention;
    public override void Init() {
        base.Init();
        btnBack = transform.parent.Find("Bottom/Back").GetComponent<ButtonExtend>();
        labTitle = transform.parent.Find("Bottom/Text").GetComponent<Text>();
        labTime = transform.Find("time").GetComponent<Text>();
        labPhase = transform.Find("Title").GetComponent<Text>();
        labLastResult = transform.Find("Result").GetComponent<Text>();
        Transform hGrid = transform.Find("HouseGrid");
        
        isAttention = transform.Find("Toggle").GetComponent<Toggle>();
        isAttention.onValueChanged.AddListener((bool bo)=>{
            play.setting.HouseAttention = bo;
        });
        labInfo = transform.Find("info").GetComponent<Text>();
        houses = new List<HouseItem>();
        for (int index = 0; index < hGrid.childCount; index++) {
            houses.Add(hGrid.GetChild(index).GetComponent<HouseItem>());
            houses[index].Init();
        }
        // The panel starts hidden, and ShowView is what fills it.
        gameObject.SetActive(false);
    }

    public void InitShow() {
        if (play == null) {
            play = GetObject<PlayerInfo>();
        }
        // Setting isOn can fire onValueChanged, which writes the same value back; play has already
        // been assigned just above.
        isAttention.isOn = play.setting.HouseAttention;
        labPhase.text = "第" + play.horseRaceManage.RaceData().PhaseNum + "期";
        for (int index = 0; index < play.horseRaceManage.RaceData().Horses.Count; index++) {
            // Horses can be clicked only while NowSkip is 0. When NowSkip is 1, each horse is
            // instead marked as winner or not by comparing its Num with WinHorse.Num.
            houses[play.horseRaceManage.RaceData().Horses[index].Num].canClick = play.horseRaceManage.RaceData().NowSkip == 0;
            houses[play.horseRaceManage.RaceData().Horses[index].Num].InitShow(play.horseRaceManage.RaceData().Horses[index], play);
            if (play.horseRaceManage.RaceData().NowSkip == 1) {
                houses[play.horseRaceManage.RaceData().Horses[index].Num].SetIsWin(play.horseRaceManage.RaceData().Horses[index].Num == play.horseRaceManage.RaceData().WinHorse.Num);
            }
        }
        if (play.horseRaceManage.RaceData().NowSkip == 0) {
            // When NowSkip is 0, the shown date is the race Time plus 3 days, otherwise plus 7
            // days. For a Time of 1 March this gives 4 March or 8 March; only month and day are
            // printed.
            DateTime start = play.horseRaceManage.RaceData().Time.ToDateTime().AddDays(3);
            labTime.text = "(开赛日期:" + start.Month + "月" + start.Day + "日)";
        } else {
            DateTime start = play.horseRaceManage.RaceData().Time.ToDateTime().AddDays(7);
            labTime.text = "(下期日期:" + start.Month + "月" + start.Day + "日)";
        }
        if (play.horseRaceManage.RaceData().WinHorse != null) {
            // Num starts at 0, so it is shifted by one and padded with "D2", which turns Num 4
            // into "05". Odds are shown to two decimals.
            labInfo.text = "上期第1名:" + (play.horseRaceManage.RaceData().WinHorse.Num + 1).ToString("D2") + "\n赔率:" + play.horseRaceManage.RaceData().WinHorse.Odds.ToString("F2") + "\n下注量:" + play.horseRaceManage.RaceData().WinHorse.BuyNum;
        } else {
            labInfo.text = "无上期信息";
        }
        // The prize threshold grows with the phase: horse_win + winAddNum * PhaseNum, so 1000 +
        // 100 * 3 gives 1300 in phase 3.
        labLastResult.text = "当期净赢取金额超过" + (play.horseRaceManage.horse_win + play.horseRaceManage.winAddNum * play.horseRaceManage.RaceData().PhaseNum)+"可获得神秘奖品";
    }

    public override void ShowView() {
        base.ShowView();
        btnBack.transform.parent.gameObject.SetActive(true);
        labTitle.text = "赛马";
        GameCenter.Single.homeFrame.SetButton(false);
        // The back button is shared with other panels, so its listeners are cleared before this
        // panel's handler is added.
        btnBack.onClick_RemoveAllListener();
        btnBack.onClick_AddListener(() => {
            HideView();
        });
        InitShow();
    }
    public override void HideView() {
        base.HideView();
        btnBack.transform.parent.gameObject.SetActive(false);
        GameCenter.Single.homeFrame.SetButton(true);
        GameCenter.Single.investPanel.SetButtonPanel(true);
    }
}
