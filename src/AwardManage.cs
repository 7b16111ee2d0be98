/*
 * Tracks when each of four ad rewards was last claimed, measured in in-game time. The money and
 * timeback rewards use a weekly period counted from Unit.StartTime. The hp and Indinvitation
 * rewards use the game month. JudgeIsCD compares the current period with the one stored for the
 * reward, and SetTime stores it after a claim.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MudTool;
public class AwardManage
{
    /// <summary>
    /// Number of slots in data.Data. Each reward's enum value is used as its index, so that value
    /// must be below this count.
    /// </summary>
    public const int awardNum = 4;
    public SaveDataPacket.AwardData data;
    public PlayerInfo play;
    public AwardManage(PlayerInfo play)
    {
        data = new SaveDataPacket.AwardData();
        this.play = play;
        for(int i=0;i< awardNum;i++)
        {
            // -1 marks a reward never claimed. It differs from every month number, so hp and
            // Indinvitation first report true.
            data.Data.Add(-1);
        }
    }
    public AwardManage(PlayerInfo play,SaveDataPacket.AwardData data)
    {
        this.play = play;
        this.data = data;
    }
    public void Account()
    {
    }
    public bool JudgeIsCD(AdAwardType id)
    {
        // Saved data loaded with an empty list gets the four -1 slots here, so the indexing below
        // stays in range.
        if (data.Data.Count == 0)
        {
            for (int i = 0; i < awardNum; i++)
            {
                data.Data.Add(-1);
            }
        }
        switch (id)
        {
            case AdAwardType.money:
                // Ceiling is applied before the integer division. For example, 10.5 days since the
                // start gives 11, and 11 / 7 gives period 1.
                int period = (int)System.Math.Ceiling((play.GameTime() - Unit.StartTime).TotalDays) / 7;//记录每周几
                if (period != data.Data[(int)id])
                {
                    // True means no claim is stored for the current period.
                    return true;
                }
                return false;
            case AdAwardType.hp:
                period = play.GameTime().Month;//记录每月几
                if (period != data.Data[(int)id])
                {
                    return true;
                }
                return false;
            case AdAwardType.timeback:
                period = (int)System.Math.Ceiling((play.GameTime() - Unit.StartTime).TotalDays) / 7;//记录每周几
                if (period != data.Data[(int)id])
                {
                    return true;
                }
                return false;
            case AdAwardType.Indinvitation:
                period = play.GameTime().Month;//记录每月几
                if (period != data.Data[(int)id])
                {
                    return true;
                }
                return false;
        }
        return false;
    }
    public void SetTime(AdAwardType id)
    {
        switch (id)
        {
            case AdAwardType.money:
                int period = (int)System.Math.Ceiling((play.GameTime() - Unit.StartTime).TotalDays) / 7;//记录每周几
                data.Data[(int)id]=period;
                break;
            case AdAwardType.hp:
                period = play.GameTime().Month;//记录每月几
                data.Data[(int)id] = period;
                break;
            case AdAwardType.timeback:
                period = (int)System.Math.Ceiling((play.GameTime() - Unit.StartTime).TotalDays) / 7;//记录每周几
                data.Data[(int)id] = period;
                break;
            case AdAwardType.Indinvitation:
                period = play.GameTime().Month;//记录每月几
                data.Data[(int)id] = period;
                break;
        }
    }
    public SaveDataPacket.AwardData Save()
    {
        return data;
    }
}
