/*
 * Runs a repeating horse-betting round stored in raceData. InitHorses builds nine horses with
 * distinct weights and odds. GetResult makes a weighted draw for the winner. Account drives the
 * cycle from the days elapsed since the round started: at three days it draws and pays out, and
 * from seven days on it starts a new round and raises PhaseNum. Bet price and bonus thresholds
 * come from the DefaultValue config.
 */
using MudTool;
using SaveDataPacket;
using System.Collections.Generic;
using UnityEngine;

public class HorseRaceManage
{

    private HorseRaceData raceData;
    private PlayerInfo player;

    public int price = 0;
    public int horse_win = 0;
    public int winAddNum = 0;

    /// <summary>
    /// Weights already used in the round being built; JusdgeIsSame checks against them to keep
    /// weights distinct.
    /// </summary>
    List<int> rights;


    public HorseRaceManage(PlayerInfo p)
    {
        raceData = new HorseRaceData();
        raceData.PhaseNum = 0;

        player = p;
        rights = new List<int>();

        price = MyConvert.StringToInt(new XmlData("DefaultValue")["horse_bet"]["value"]);
        horse_win = MyConvert.StringToInt(new XmlData("DefaultValue")["horse_win"]["value"]);
        winAddNum = MyConvert.StringToInt(new XmlData("DefaultValue")["horse_wingrow"]["value"]);
    }

    public HorseRaceManage(HorseRaceData data, PlayerInfo p)
    {
        rights = new List<int>();

        player = p;

        price = MyConvert.StringToInt(new XmlData("DefaultValue")["horse_bet"]["value"]);
        horse_win = MyConvert.StringToInt(new XmlData("DefaultValue")["horse_win"]["value"]);
        winAddNum = MyConvert.StringToInt(new XmlData("DefaultValue")["horse_wingrow"]["value"]);

        if (data == null)
        {
            raceData = new HorseRaceData();
            raceData.PhaseNum = 0;
            // A missing save starts a round at once, so PhaseNum becomes 1.
            InitHorses();
        }
        else
        {
            raceData = data;
        }
    }

    public HorseRaceData Save()
    {
        return raceData;
    }

    /// <summary>
    /// 结算
    /// </summary>
    public void Account()
    {

        // Counts whole days since the round start. The payout branch needs exactly 3, so it runs
        // only if Account is called on that day, and days 4 to 6 do nothing.
        int offtime = (player.GameTime() - ToolExent.ToDateTime(raceData.Time)).Days;

        if (offtime == 3)
        {
            //开奖
            GetResult();
            long number=0;
            // Payout is odds times the stakes on the winner times the bet price; the loop below
            // sums the stakes on all horses to get what was spent.
            float wingget = raceData.WinHorse.Odds * raceData.WinHorse.BuyNum *price;
            for (int i = 0; i < raceData.Horses.Count; i++)
            {
                number += raceData.Horses[i].BuyNum;
            }
            // Example: odds 2.5, 4 stakes and price 100 give a payout of 1000. With 6 stakes in
            // total the cost is 600, so the net is 400. In phase 3 that beats 200 + 50 × 3 = 350,
            // so collectible 100 is granted.
            if ((wingget-number*price)> (horse_win+winAddNum*raceData.PhaseNum))
            {
                player.collect.AddItem("100",1);
            }

            player.GetMoney(wingget);

            player.message.addMessage("第" + raceData.PhaseNum + "期赛马结果公布", MessageType.Horse, "1", null, raceData.PhaseNum.ToString());

        }  
        else if(offtime>= 7)
        {
            InitHorses();
            player.message.addMessage("第" + raceData.PhaseNum + "期赛马开始竞猜", MessageType.Horse, "2", null, raceData.PhaseNum.ToString());
        }
    }

    /// <summary>
    /// 初始化马匹
    /// </summary>
    public void InitHorses()
    {
        rights.Clear();
        raceData.Horses.Clear();
        // MaxNum is the top of the draw range. It starts at 50, the fixed weight of horse 0, and
        // grows only if a drawn weight exceeds it.
        raceData.MaxNum = 50;

        raceData.NowSkip = 0;
        raceData.Time = ToolExent.toSaveTime(player.GameTime());
        raceData.PhaseNum++;
        raceData.Horses.Add(new HorseData());
        raceData.Horses[0].Num = 0;
        raceData.Horses[0].BuyNum = 0;
        raceData.Horses[0].Right = 50;
        rights.Add(50);
        for (int i = 1; i < 9; i++)
        {
            raceData.Horses.Add(new HorseData());
            raceData.Horses[i].Num = i;
            raceData.Horses[i].BuyNum = 0;
            int right = RandomTool.GetRandom(1, 50);
            // Redraws until the weight is not in rights; rights already holds 50, so no horse ties
            // horse 0.
            while (JusdgeIsSame(right))
            {
                right = RandomTool.GetRandom(1, 50);
            }
            raceData.Horses[i].Right = right;
            if (right>raceData.MaxNum)
            {
                raceData.MaxNum = right;
            }
            rights.Add(right);
        }
        int minright = 0;
        for (int i = 1; i < raceData.Horses.Count; i++)
        {
            // Each pass bubbles the smallest remaining weight down to index i-1, so that slot is
            // final before its odds are set.
            for (int j = raceData.Horses.Count-1; j >= i; j--)
            {
                if (raceData.Horses[j].Right<raceData.Horses[j-1].Right)
                {
                    HorseData tempHorse = raceData.Horses[j];
                    raceData.Horses[j]= raceData.Horses[j-1];
                    raceData.Horses[j-1]= tempHorse;
                }
            }
            // A horse's share is the gap between its weight and the previous horse's weight, and
            // its odds are 0.9 × MaxNum divided by that gap. Example: weights 5 then 12 with
            // MaxNum 50 give 9 and about 6.43.
            raceData.Horses[i - 1].Odds = 0.9f / ((float)raceData.Horses[i - 1].Right - minright) * raceData.MaxNum;
            // The odds are then raised to the power 0.75 and scaled by 1.25, so 9 becomes about
            // 6.50.
            raceData.Horses[i - 1].Odds = Mathf.Pow(Mathf.Pow(raceData.Horses[i - 1].Odds, 3), 0.25f) * 1.25f;
            minright = raceData.Horses[i - 1].Right;
        }
        // The last horse after the sort gets the plain gap ratio, without the power step.
        raceData.Horses[raceData.Horses.Count - 1].Odds = 0.9f / ((float)raceData.Horses[raceData.Horses.Count - 1].Right - minright) * raceData.MaxNum;
    }

    /// <summary>
    /// 得到结果
    /// </summary>
    public void GetResult()
    {
        raceData.NowSkip = 1;
        // The first horse in sorted order whose weight is at least the draw wins. Wider gaps
        // therefore win more often.
        int indexValue = RandomTool.GetRandom(0, raceData.MaxNum+1);

        for (int i = 0; i < raceData.Horses.Count; i++)
        {
            if (indexValue <= raceData.Horses[i].Right)
            {
                // WinHorse is created once and then overwritten in later rounds.
                if (raceData.WinHorse==null)
                {
                    raceData.WinHorse = new HorseData();
                }
                raceData.WinHorse.BuyNum = raceData.Horses[i].BuyNum;
                raceData.WinHorse.Num = raceData.Horses[i].Num;
                raceData.WinHorse.Odds = raceData.Horses[i].Odds;
                break;
            }
        }
        raceData.NowSkip = 1;
    }

    public HorseRaceData RaceData()
    {
        return raceData;
    }

    /// <summary>
    /// 计算中奖金额
    /// </summary>
    /// <param name="winHorse"></param>
    /// <returns></returns>
    float CaculeWinMoney(HorseData winHorse)
    {
        // Same product as the payout in Account.
        return winHorse.BuyNum * winHorse.Odds*price;
    }

    bool JusdgeIsSame(int num)
    {
        for (int i = 0; i < rights.Count; i++)
        {
            if (num==rights[i])
            {
                return true;
            }
        }
        return false;
    }
}
