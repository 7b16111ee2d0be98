/*
 * Drives one technology row: name with level/max, effect text, cost, and an upgrade button or a
 * status line. InitShow rebinds the button and stores the id and config row; RefreshView redraws
 * from the player's SatManage and reports whether the tech is at max level, which SATKindItem uses
 * to sort the row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MudTool;
using SaveDataPacket;

public class SATInstanceItem : BaseGmManage
{
    private Text labname;
    private Text labinfo;
    private Text maxlv;
	private Text labcost;
    private ButtonExtend btnLvUp;
    private Text labbtn;

	private string id;
	private Dictionary<string, string> data;

    private PlayerInfo play;

	public override void Init()
	{
        base.Init();
        labname = transform.Find("Name").GetComponent<Text>();
        labinfo = transform.Find("info").GetComponent<Text>();
        labcost = transform.Find("Name/cost").GetComponent<Text>();
        maxlv = transform.Find("Maxlv").GetComponent<Text>();
        btnLvUp = transform.Find("Button").GetComponent<ButtonExtend>();
        labbtn = btnLvUp.transform.Find("Text").GetComponent<Text>();
	}
	public bool InitShow(string id,Dictionary<string, string> data)
	{
        // Rows are pooled, so the old click handler is removed before binding this tech's handler.
        btnLvUp.onClick_RemoveAllListener();
        btnLvUp.onClick_AddListener(() =>
		{
            int time = MyConvert.StringToInt(data["time"]);
            PlayerInfo play = this.GetObject<PlayerInfo>();

            // SatManage may refuse the upgrade; then nothing changes. On success the row shows the
            // duration and the whole SAT panel refreshes.
            if (!play.SatManage.AddUpdata(id, play.GameTime(), time)) return;
            btnLvUp.gameObject.SetActive(false);
            maxlv.text = "剩余时间:" + time;
            maxlv.gameObject.SetActive(true);
            GameCenter.Single.SATPanel.RefreshView();
		});
		this.id = id;
		this.data = data;
        play = GetObject<PlayerInfo>();
		// Returns true only at max level.
		return RefreshView();
	}

	public bool RefreshView()
	{
        int lv = play.SatManage.GetDataById(id).Lv;

		float value = MyConvert.StringToFloat(data["value"]);
		int max = MyConvert.StringToInt(data["max"]);
		string cost = data["cost"];
		string desc = data["desc"];

		labname.text = data["name"] + "  " + lv + "/" + max;
		// The effect is value times level as a percent: value 2.5 at level 3 shows "7.5%". Level 0
		// or a product of zero or less shows no number.
		labinfo.text = desc + " " + (lv == 0 ? string.Empty : ((value * lv) > 0 ? (value * lv).ToString("F1") + "%" : string.Empty));
		labcost.text = "花费:" + cost;
		if (lv == max)
		{                //如果是满级
			btnLvUp.gameObject.SetActive(false);
			maxlv.gameObject.SetActive(true);
			labcost.gameObject.SetActive(false);
			maxlv.text = "已满级";
            labcost.text = string.Empty;
            return true;
		}

		//判断正在升级
		UpdateSATDate updata = play.SatManage.GetUpdateSATDate(id);
		if (updata != null)
		{
			btnLvUp.gameObject.SetActive(false);
			maxlv.gameObject.SetActive(true);
			labcost.gameObject.SetActive(false);
			TimeSpan span = play.GameTime() - updata.StratTime.ToDateTime();
			// Remaining days are the duration minus whole elapsed days: a 10-day upgrade started
			// 3.5 days ago shows 7.
			float leftDays = updata.Time - span.Days;
			maxlv.text = "剩余时间:" + leftDays.ToString("F0") + "天";
        }
		else if (lv == 0)
		{
			labbtn.text = "开启";
			btnLvUp.gameObject.SetActive(true);
			maxlv.gameObject.SetActive(false);
			labcost.gameObject.SetActive(true);
        }
		else
		{
			labbtn.text = "升级";
			btnLvUp.gameObject.SetActive(true);
			maxlv.gameObject.SetActive(false);
			labcost.gameObject.SetActive(true);
		}
        // Returns false for every state below max level.
        return false;
	}
}
