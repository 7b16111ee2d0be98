/*
 * Shows the hospital screen: a health bar, a status line, the monthly bill, prices of the
 * operation and medicine actions, and a list of upgradeable techs. InitShowView fetches the player
 * once and calls RefreshView, which reads everything from play.hospital and rebuilds the tech rows
 * through InitItemTranfrom. Starting an upgrade from a row refreshes the whole view again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MudTool;

/// <summary>
/// 医院界面
/// </summary>
public class HospitalPanel : BaseGmManage
{
	private Image imgProgress;
	private Text labState;//当前状态
	private Text labMoney;//支付
	private Text labOperation;//手术花费
	private ItemManage listItems;
	private PlayerInfo play;
	private Text labBottomTitle;
	private Text labMedcine;
    private ButtonExtend btnOpertion;
    private ButtonExtend btnMedcine;
    private Text labHpB;
    private Text labHpW;

    public override void Init()
	{
		base.Init();
		imgProgress = transform.Find("Progress/Image").GetComponent<Image>();
		labState = transform.Find("state").GetComponent<Text>();
		labMoney = transform.Find("Money").GetComponent<Text>();
		btnOpertion = transform.Find("BtnOperation").GetComponent<ButtonExtend>();
		labOperation = transform.Find("operation").GetComponent<Text>();
		labMedcine = transform.Find("medcine").GetComponent<Text>();
		btnMedcine = transform.Find("BtnMedcine").GetComponent<ButtonExtend>();
		listItems = new ItemManage(transform.Find("Scroll View/Viewport").Find("Content/item").gameObject);
		labHpB= transform.Find("Progress/hpB").GetComponent<Text>();
		labHpW = transform.Find("Progress/Image/hpW").GetComponent<Text>();

		btnMedcine.onClick_AddListener(() => { play.hospital.UseMedcine(); });
		btnOpertion.onClick_AddListener(() => { play.hospital.UseOpeation(); });
	}
	
	public void InitShowView()
	{
		ShowView();
		if (play == null)
        {
			play = GetObject<PlayerInfo>();
            // The first-tips call runs only when play is first fetched by this panel.
            play.unLockManage.SetShowFirstTips("12");
        }
		GameCenter.Single.homeFrame.SetButton(false);
		RefreshView();
	}

    public override void RefreshView()
    {
        base.RefreshView();
		var hos = play.hospital;
		// Casting to float avoids integer division: 90 of 100 gives 0.9 and a green bar, 50 gives
		// yellow, and exactly 40 gives 0.4, which is not above 0.4, so red.
		imgProgress.fillAmount = (float)hos.hosHp / hos.MaxHp;
        if (imgProgress.fillAmount > 0.8)
        {
            imgProgress.color = ConfigColor.greenColor;
        }
        else if (imgProgress.fillAmount > 0.4)
        {
			imgProgress.color = ConfigColor.yellow;
        }
        else
        {
			imgProgress.color = ConfigColor.red;
        }
		labHpB.text = hos.hosHp + "/" + hos.MaxHp;
		labHpW.text = hos.hosHp + "/" + hos.MaxHp;
        // States "1" and "2" have a countdown in their description, filled with the configured
        // value minus the days returned by GetlastDay; for value 7 after 3 days it shows 4. Other
        // states show their description unchanged.
        switch (hos.State)
        {
			case "1":
				labState.text = string.Format(hos.hosStatusConfing[hos.State]["desc"], MyConvert.StringToInt(hos.hosStatusConfing[hos.State]["value"]) - hos.GetlastDay());
				break;
			case "2":
				labState.text = string.Format(hos.hosStatusConfing[hos.State]["desc"], MyConvert.StringToInt(hos.hosStatusConfing[hos.State]["value"]) - hos.GetlastDay()); ;
				break;
			default:
				labState.text = hos.hosStatusConfing[hos.State]["desc"];
				break;
        }
        
        if (hos.isPay)
        {
            // From day 5 of the month, or when there is no positive previous bill, the current
            // month's total is shown; earlier in the month the previous bill is shown with last
            // month's date, so on day 3 of March it is labelled February.
            if (play.GameTime().Day >= 5 || hos.lastTotalMoney <= 0)
            {
				labMoney.text = hos.totalMoney.ToUnitString() + "(" + play.GameTime().Year + "年" + play.GameTime().Month + "月账单)";
			}
			else
			{
				var time = play.GameTime().AddMonths(-1);
                labMoney.text = hos.lastTotalMoney.ToUnitString() + "(" + time.Year + "年" + time.Month + "月账单)";
			}
		}
		else
        {
			// When the bill is unpaid the label ends as last month's amount followed by a note
			// that funds ran out and equipment stopped.
			var time = play.GameTime().AddMonths(-1);
			labMoney.text = hos.lastTotalMoney.ToUnitString() + "(" + time.Year + "年" + time.Month + "月账单)";
			if (!hos.isPay)
			{
				labMoney.text = hos.lastTotalMoney.ToUnitString();
				labMoney.text += "(余额不足,设备停行)";
			}
		}
		labOperation.text = hos.opMoney.ToUnitString() + "/次(恢复" + hos.hosSurgery +"点)";
		labMedcine.text = hos.medMoney.ToUnitString() + "/次" + (hos.hosMedcine == 0 ? "已失效" : "(延缓" + hos.hosMedcine + "天)");

		listItems.HideAll();
        var list = hos.skillItem.Values.ToList();
        for (int i = 0; i < list.Count; i++)
        {
			var item = listItems.Instantiate<Transform>();
			InitItemTranfrom(item,list[i]);
        }

    }

	private void InitItemTranfrom(Transform item, SaveDataPacket.HospitalSkill skill)
	{
		var hos = play.hospital;
		// A null result means no upgrade is running for this tech, so the row offers the button;
		// otherwise it shows a countdown.
		var update = hos.GetUpdateSATDate(skill.Id);
		// Tech "104" is labelled as research instead of an upgrade and also shows the
		// medicine-making success rate.
		if (skill.Id == "104")
        {
			item.Find("info").GetComponent<Text>().text = hos.hosTechConfig[skill.Id]["desc"] + "(成功率:"+ play.hospital.makeMedratio + "%)";
        }
        else
        {
			item.Find("info").GetComponent<Text>().text = hos.hosTechConfig[skill.Id]["desc"];
        }
        
		item.Find("name").GetComponent<Text>().text = hos.hosTechConfig[skill.Id]["name"];
		ButtonExtend btnClick = item.Find("Button").GetComponent<ButtonExtend>();
		if (update == null)
        {
            if (skill.Id == "104")
            {
				btnClick.transform.GetChild(0).GetComponent<Text>().text = "研究";
			}
            else
            {
				btnClick.transform.GetChild(0).GetComponent<Text>().text = "升级";
			}
			item.Find("name/money").GetComponent<Text>().text = "花费:"+ skill.Money.ToUnitString("F0");
			btnClick.interactable = true;
			btnClick.gameObject.SetActive(true);
			item.Find("Maxlv").gameObject.SetActive(false);
			btnClick.onClick_RemoveAllListener();
			btnClick.onClick_AddListener(() => {
				// AddUpdata gets the current game time and the configured duration; the view only
				// refreshes when it returns true.
				if (hos.AddUpdata(skill.Id, play.GameTime(), MyConvert.StringToInt(hos.hosTechConfig[skill.Id]["time"])))
				{
					RefreshView();
				}
			});
		}
		else
		{
			item.Find("name/money").GetComponent<Text>().text = string.Empty;
			// Remaining days are the configured duration minus whole days since the start: a
			// 10-day upgrade started 3 days ago shows 7.
			var lastDay = (play.GameTime() - update.StratTime.ToDateTime()).Days;
			var value = update.Time - lastDay + "";
			btnClick.gameObject.SetActive(false);
			item.Find("Maxlv").gameObject.SetActive(true);
			item.Find("Maxlv").GetComponent<Text>().text = "剩余时间:" + value + "天";
			btnClick.transform.GetChild(0).GetComponent<Text>().text = "升级中";
			btnClick.interactable = false;
		}
	}

    public override void HideView()
    {
        base.HideView();
    }
}
