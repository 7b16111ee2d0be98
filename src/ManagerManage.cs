/*
 * Keeps the hired managers and a talent market of up to three candidates, both in a save-backed
 * ManagerManageData; talent and talentMarket read the same list. Candidates come from the Manager
 * config. Each manager's company, bonus type and liked item come from its passive skill in the
 * Skill config. Hiring costs one liked item. The daily Accounts charges another liked item once
 * manager_days have passed and lets go anyone who lacks one. Auction.InitItem reads liked items
 * through GetManagerLike, and bonuses are read through GetAdditionByType.
 */
using System.Collections.Generic;
using MudTool;
using SaveDataPacket;
using UnityEngine.Events;
using System;
using System.Linq;

public class ManagerManage
{

    PlayerInfo play;

    /// <summary>
    /// Days a manager works between liked-item payments, read from DefaultValue manager_days.
    /// </summary>
    private int manager_days;

    private ManagerManageData data;

    public Google.Protobuf.Collections.RepeatedField<ManagerData> talent
    {
        get
        {
            return data.TalentMarket;
        }
    }
    public Google.Protobuf.Collections.RepeatedField<ManagerData> managers
    {
        get
        {
            return data.Managers;
        }
    }
    private Google.Protobuf.Collections.RepeatedField<ManagerData> talentMarket
    {
        get
        {
            return data.TalentMarket;
        }
    }

    public XmlData ManagerConfig;
    public XmlData SkillConfig;

    static UnityAction dl;
    /// <summary>
    /// 初始化新存档
    /// </summary>
    /// <param name="play"></param>
    public ManagerManage(PlayerInfo play)
    {
        data = new ManagerManageData();
        this.play = play;
        Init();
        InitTalentMarket();
    }
    /// <summary>
    /// 读取存档
    /// </summary>
    /// <param name="play"></param>
    /// <param name="data"></param>
    public ManagerManage(PlayerInfo play, ManagerManageData data)
    {
        // Init runs first so the configs exist before SetManagerSkillInfo reads them below.
        Init();
        this.data = data == null ? new ManagerManageData() : data;
        this.play = play;

        if (this.data.Managers != null)
        {
            for (int i = 0; i < this.data.Managers.Count; i++)
            {
                // Company, Type and Likeid are rebuilt from the current config rather than taken
                // from the save.
                SetManagerSkillInfo(this.data.Managers[i]);
            }
        }

    }

    /// <summary>
    /// 得到原材料采购效率
    /// </summary>
    /// <returns></returns>
    public int GetBuyRawMoneyAddition(string com)
    {
        return GetAdditionByType("1", com);
    }

    /// <summary>
    /// 得到车间生产速度增益
    /// </summary>
    /// <returns></returns>
    public int GetMakeSpeedAddition(string com)
    {
        return GetAdditionByType("2", com);
    }

    public int GetAdditionByType(string type,string com)
    {
        for (int i = 0; i < managers.Count; i++)
        {
            // A manager counts only when posted to com and that company is the one its skill
            // applies to. The first match wins, so a second manager of the same type adds nothing.
            // Returns 0 when none match.
            if (managers[i].Com == com && managers[i].Com == managers[i].Company && managers[i].Type == type)
            {
                return managers[i].Value;
            }
        }
        return 0;
    }

    public ManagerData GetManager(string id)
    {
        for (int i = 0; i < managers.Count; i++)
        {
            if (managers[i].Id == id)
            {
                return managers[i];
            }
        }
        // Returns null when no hired manager has the id.
        return null;
    }

    /// <summary>
    /// 存储数据
    /// </summary>
    /// <returns></returns>
    public ManagerManageData Save()
    {
        return data;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        SkillConfig = new XmlData("Skill");
        ManagerConfig = new XmlData("Manager");

        manager_days = MyConvert.StringToInt(new XmlData("DefaultValue")["manager_days"]["value"]);

    }

    /// <summary>
    /// 初始化人才市场
    /// </summary>
    public void InitTalentMarket()
    {
        talentMarket.Clear();
        // Stops at three, or earlier once hired plus listed managers reach the config size.
        // Example: 10 config rows with 8 hired yield 2 candidates.
        for (int i = 0; i < 3 && managers.Count + talentMarket.Count < ManagerConfig.data.Count; i++)
        {
            talentMarket.Add(RandManager());
        }
    }

    public List<string> GetManagerLike()
    {
        // Distinct liked ids in hiring order.
        List<string> res = new List<string>();
        for (int i = 0; i < managers.Count; i++)
        {
            if (!res.Contains(managers[i].Likeid))
            {
                res.Add(managers[i].Likeid);
            }
        }
        return res;
    }

    /// <summary>
    /// 随机一名管理人员
    /// </summary>
    /// <returns></returns>
    public ManagerData RandManager()
    {
        //从id随机 
        int id=0;
        bool isManager = false;
        // Redraws until the config id is neither hired nor already listed; InitTalentMarket asks
        // only while one is free.
        while (true)
        {
            id = RandomTool.GetRandom(0, ManagerConfig.data.Count);

            for (int j = 0; j < managers.Count; j++)
            {
                if (managers[j].Id.Equals(ManagerConfig.dataList[id]["id"]))
                {
                    isManager = true;
                    break;
                }
            }
            for (int j = 0; j < talent.Count; j++)
            {
                if (talent[j].Id.Equals(ManagerConfig.dataList[id]["id"]))
                {
                    isManager = true;
                    break;
                }
            }
            if (!isManager)
            {
                break;
            }
            else
            {
                isManager = false;
            }
        }
        //随机技能
        Dictionary<string, string> config = ManagerConfig.dataList[id];
        ManagerData res = new ManagerData();
        res.Id = config["id"];

        SetManagerSkillInfo(res);

        string[] numRange = config["value"].Split(';');
        // The skill value is drawn from the config's "min;max" with 1 added to the upper bound.
        res.Value = RandomTool.GetRandom(MyConvert.StringToInt(numRange[0]), MyConvert.StringToInt(numRange[1]) + 1);
        // Candidates get LastTime set now, and hiring resets it again.
        res.LastTime = ToolExent.toSaveTime(play.GameTime());
        return res;
    }

    public void SetManagerSkillInfo(ManagerData temp)
    {
        // The passive skill id in the Manager row selects the Skill row that supplies company and
        // type.
        temp.Company = SkillConfig[ManagerConfig[temp.Id]["passive"]]["company"];
        temp.Type = SkillConfig[ManagerConfig[temp.Id]["passive"]]["type"];
        temp.Likeid = ManagerConfig[temp.Id]["like"];
    }

    /// <summary>
    /// 结算
    /// </summary>
    public void Accounts()
    {
        // Walked backwards, since QuitOffice removes from managers.
        for (int i = managers.Count - 1; i >= 0; i--)
        {
            // Once the days since LastTime pass manager_days, one liked item is consumed and
            // LastTime moves on. A manager without a stocked item leaves.
            if ((play.GameTime() - ToolExent.ToDateTime(managers[i].LastTime)).Days > manager_days)
            {
                // Pays with the like id from config, which is the same value SetManagerSkillInfo
                // stores in Likeid.
                if(play.UseCollect(ManagerConfig[managers[i].Id]["like"],1))
                {
                    managers[i].LastTime = ToolExent.toSaveTime(play.GameTime());
                    continue;
                }

                QuitOffice(managers[i]);
                
            }
        }

        // Each Friday the market is redrawn, and candidates not hired are discarded.
        if (play.GameTime().DayOfWeek == DayOfWeek.Friday)
        {
            InitTalentMarket();
            play.message.addMessage("人才市场更新简历", MessageType.Manager, string.Empty);
        }
    }

    /// <summary>
    /// 聘用
    /// </summary>
    /// <param name="manager"></param>
    public void OfficeManager(ManagerData manager)
    {
        // One liked item is taken up front. LastTime and WorkTime both restart, so the next
        // payment falls manager_days later.
        if (play.collect.UseItem(manager.Likeid, 1))
        {
            talent.Remove(manager);
            managers.Add(manager);
            manager.LastTime = ToolExent.toSaveTime(play.GameTime());
            manager.WorkTime = ToolExent.toSaveTime(play.GameTime());
        }
        else
        {
            // Without the item the candidate stays listed, and a hint panel is shown whose single
            // button hides it.
            ObjectManage.GM.GetObject<HintPanel>().ShowHint(string.Empty, "缺少藏品无法邀请",new string[] { "确定" }, new UnityAction[] { delegate { ObjectManage.GM.GetObject<HintPanel>().HideView(); } });
        }

        
    }

    /// <summary>
    /// 辞退
    /// </summary>
    /// <param name="manager"></param>
    public void QuitOffice(ManagerData manager)
    {
        for (int i = 0; i < managers.Count; i++)
        {
            // Matches by Id, not by object.
            if (managers[i].Id==manager.Id)
            {
                play.message.addMessage(ManagerConfig[manager.Id]["name"] + "因收集" + play.auction.auctionConfig[manager.Likeid]["name"] + "喜好无法满足而离开公司", MessageType.Manager, "4", null, ManagerConfig[manager.Id]["name"], play.auction.auctionConfig[manager.Likeid]["name"]);
                managers.RemoveAt(i);

                // If the manager was posted to a company, that company's manager slot is cleared
                // by blanking its Id and Com.
                if (manager.Com != string.Empty && manager.Com != null)
                {
                    play.companyManage.GetComById(manager.Com).manager.Id = string.Empty;
                    play.companyManage.GetComById(manager.Com).manager.Com = string.Empty;
                }
            }
        }
    }
}
