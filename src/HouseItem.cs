/*
 * Draws one horse-race betting row and lets the player buy more bets on that horse through a value
 * panel, charging money and updating the stake before redrawing.
 */
using UnityEngine;
using UnityEngine.UI;
using MudTool;

public class HouseItem : BaseGmManage
{
	private Text labNum;
	private Text labMoney;
	private Text labObbs;
	private ButtonExtend btnClick;
	private GameObject mask;
	private SaveDataPacket.HorseData horseData;
	public bool canClick;
	public override void Init()
	{
		base.Init();
		labNum = transform.Find("num").GetComponent<Text>();
		labMoney = transform.Find("money").GetComponent<Text>();
		btnClick = transform.GetComponent<ButtonExtend>();
		labObbs = transform.Find("odds").GetComponent<Text>();
		mask = transform.Find("mask").gameObject;
	}
	public void InitShow(SaveDataPacket.HorseData horseData,PlayerInfo play)
	{
		// Num is zero-based and shown padded to two digits, so 0 displays as 01.
		labNum.text = (horseData.Num+1).ToString("D2");
		if (horseData.BuyNum == 0)
        {
			labMoney.text = "未下注";

		}    
        else
        {
			labMoney.text = horseData.BuyNum.ToUnitString() + "注";
		}
		labObbs.text = "赔率:" + horseData.Odds.ToString("F1");
		btnClick.onClick_RemoveAllListener();
		btnClick.onClick_AddListener(() => 
		{
            if (canClick)
            {
                // Bets are only taken while canClick is set; buying 5 at a price of 100 charges
                // 500 and adds 5 to BuyNum.
                GetObject<ChangeValuePanel>().ShowBuyHorse(horseData.Num + 1, play.horseRaceManage.price, (long num) =>
                {
                    var p = GetObject<PlayerInfo>();
                    p.UseMoney(num * play.horseRaceManage.price);
                    horseData.BuyNum += num;
                    InitShow(horseData, play);
                });
            }
		});
		mask.SetActive(false);
	}
	public void SetIsWin(bool isWin)
    {
		// Losing horses get their mask shown; InitShow always clears it.
		mask.SetActive(!isWin);
    }
}
