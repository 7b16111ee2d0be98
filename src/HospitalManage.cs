/*
 * Simulates a patient's illness through string-coded states, daily HP loss, treatments, monthly
 * hospital bills and hospital upgrades. All of this lives in one HospitalData save object, which
 * the properties read and write. Accounts is the daily step: RefreshState moves the state and
 * fires worsening events, HP drops by hosDown, and fees build up in totalMoney. From the 5th, the
 * month's bill is collected. Low or zero HP brings a warning, a revival or the end of the game,
 * and RefreshTime completes due upgrades. UseMedcine and UseOpeation change the state on request,
 * and AddUpdata queues upgrades that UpdataByID applies later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using MudTool;
using SaveDataPacket;
using UnityEngine;
public class HospitalManage
{
    /// <summary>
    /// Save object behind every property below. Save returns it with the pending upgrades copied
    /// back in.
    /// </summary>
    SaveDataPacket.HospitalData data;
    PlayerInfo play;

    public XmlData hosfeeConfig;
    public XmlData hoseventConfing;
    public XmlData hosStatusConfing;
    public XmlData hosTechConfig;
    /// <summary>
    /// Upgrade levels and costs, keyed by tech config id. CaculMakeRatio expects an entry for every
    /// row of hosTechConfig, including 104.
    /// </summary>
    public Dictionary<string, HospitalSkill> skillItem;
    /// <summary>
    /// Upgrades in progress, keyed by tech id. There is at most one per id, because AddUpdata
    /// refuses duplicates.
    /// </summary>
    Dictionary<string, UpdateSATDate> update;
    public int MaxHp { get; private set; }
    /// <summary>
    /// Floored sum computed in CaculMakeRatio. It scales the 104 upgrade cost, lengthens its
    /// duration and sets its chance value.
    /// </summary>
    public int makeMedratio=0;
    public int ratioValue;//功效提升比例
    public int hospital_revive;
    /// <summary>
    /// Potency that hosMedcine loses on each medicine use outside states 4 and 5.
    /// </summary>
    int meddown;
    #region 属性
    /// <summary>
    /// State codes are strings. 1 is the starting stable state, 2 follows an operation and 7
    /// follows medicine. States 3, 4, 5 and 6 are reached through RefreshState and
    /// StartWorsenEvent.
    /// </summary>
    public string State
    {
        get
        {
            return data.NowState;
        }
        set
        {
            data.NowState = value;
        }
    }
    /// <summary>
    /// HP lost per Accounts call once the state has left 1. It is doubled while a bill is unpaid.
    /// </summary>
    public int hosDown
    {
        get
        {
            return data.Hosdown;
        }
        set
        {
            data.Hosdown = value;
        }
    }
    public int hosSurgery
    {
        get
        {
            return data.Hossurgery;
        }
        set
        {
            data.Hossurgery = value;
        }
    }
    public int hosHp
    {
        get
        {
            return data.HpValue;
        }
        set
        {
            data.HpValue = value;
        }
    }
    public int hosMedcine
    {
        get
        {
            return data.HosMedcine;
        }
        set
        {
            data.HosMedcine=value;
        }
    }
    public float totalMoney
    {
        get
        {
            return data.TotalDeMoney;
        }
        set
        {
            data.TotalDeMoney = value;
        }
    }
    public float lastTotalMoney
    {

        get
        {
            return data.LastMoney;
        }
        set
        {
            data.LastMoney = value;
        }
    }
    public float deMoney
    {
        get
        {
            return data.DeMoney;
        }
        set
        {
            data.DeMoney = value;
        }
    }
    public float opMoney
    {
        get
        {
            return data.OpMoney;
        }
        set
        {
            data.OpMoney = value;
        }
    }
    public float medMoney
    {
        get {
            return data.MedMoney;
        }
        set { data.MedMoney=value; }
    }
    public bool isPay
    {
        get
        {
            return data.IsPay;

        }
        set
        {
            data.IsPay = value;
        }
    }
    #endregion
    #region Constractor
    /// <summary>
    /// New game: fresh save data, config loaded, then all starting values, the state and the skills
    /// are built.
    /// </summary>
    public HospitalManage( PlayerInfo play)
    {
        data = new SaveDataPacket.HospitalData();
        this.play = play;
        Init();
        data.IsOpSuccess = true;
        InitSkill();
    }
    public HospitalManage(SaveDataPacket.HospitalData data, PlayerInfo play)
    {
        this.play = play;
        if (data != null)
        {
            // Rebuilds both lookups from the saved lists. A duplicated id in either list makes
            // Dictionary.Add throw.
            skillItem = new Dictionary<string, HospitalSkill>();
            this.data = data;
            for(int i=0;i<data.SkillItem.Count;i++)
            {
                skillItem.Add(data.SkillItem[i].Id,data.SkillItem[i]);
            }
            update = new Dictionary<string, UpdateSATDate>();
            for (int i = 0; i < data.Update.Count; i++)
            {
                update.Add(data.Update[i].Id,data.Update[i]);
            }
        }
        else
        {
            this.data = new SaveDataPacket.HospitalData();
            Init();
            this.data.IsOpSuccess = true;
            InitSkill(); 
        }
        // Runs in both branches because the config tables and limits are not saved. With null
        // data, Init therefore runs twice.
        Init();
        // Recomputes makeMedratio and the 104 cost from the restored levels.
        CaculMakeRatio();

    }
    #endregion
    #region 广告奖励
    public void GetAdAwardHp()
    {
        // Adds a flat 20 HP, capped at MaxHp.
        hosHp += 20;
        if (hosHp > MaxHp)
        {
            hosHp = MaxHp;
        }
    }
    #endregion
    #region 方法
    public void Init()
    {
        hosTechConfig = new XmlData("Hostech");
        hosStatusConfing = new XmlData("Hosstatus");
        hosfeeConfig = new XmlData("Hosfee");
        hoseventConfing = new XmlData("Hosevent");
        XmlData config = new XmlData("DefaultValue");
        MaxHp = config["hospital_hp"]["value"].StringToInt();
        meddown = config["hospital_meddown"]["value"].StringToInt();
        hospital_revive = config["hospital_revive"]["value"].StringToInt();
        // ratioValue comes from the value column of tech row 104.
        ratioValue =hosTechConfig["104"]["value"].StringToInt();
    }
    public SaveDataPacket.HospitalData Save()
    {
        // During play, pending upgrades live only in the dictionary, so the saved list is cleared
        // and refilled before the data is handed out.
        data.Update.Clear();
        data.Update.Add(update.Values.ToList());
        return data;
    }
    /// <summary>
    /// 结算医院
    /// </summary>
    public void Accounts()
    {
        
        // State changes run before the HP loss, so a state that leaves 1 today already costs HP
        // today.
        RefreshState();
        if (State != "1")
        {
            hosHp -= hosDown;
            if (hosHp < 0)
            {
                hosHp = 0;
            }
            if (isPay)
            {
                // The daily fee builds up only while bills are paid.
                totalMoney += deMoney;//总费用
            }

        }
        // On day 1 the month's running total moves into the outstanding bill, which is collected
        // from the 5th.
        if (play.GameTime().Day == 1)
        {
            play.message.addMessage("医院本月已出，5号将会收取费用，请注意个人资金余额",MessageType.Hospital);
            lastTotalMoney += totalMoney;
            totalMoney = 0;
        }
        if (lastTotalMoney > 0)
        {
            // From the 5th on, collection is retried on every call until it succeeds. For example,
            // hosDown 6 becomes 12 on a failed charge and returns to 6 once paid. Integer halving
            // rounds down, so 13 would become 6.
            if (play.GameTime().Day >= 5)
            {
                if (play.UseMoney(lastTotalMoney))
                {
                    // The isPay checks limit the doubling and the halving to once per unpaid
                    // spell, however many days the charge fails.
                    if (!isPay)
                    {
                        isPay = true;
                        hosDown = hosDown / 2;//恢复前条件
                    }
                    lastTotalMoney = 0;
                }
                else
                {
                    if (isPay)
                    {
                        isPay = false;
                        hosDown = hosDown * 2;//未缴费时下降值加倍 
                    }
                }
            }
        }
        // The warning band is above 0 and at most 20% of MaxHp. With MaxHp 100, that is HP 1 to
        // 20.
        if (hosHp<=MaxHp*0.2f && hosHp>0)
        {
            play.message.addMessage(play.message.messageConfig["10"]["desc"],MessageType.Hospital, "10");
        }
       else if (hosHp <= 0)
        {
			// An item with id 200 in the collection is spent to add hospital_revive HP instead of
			// ending the game.
			if (play.collect.getNum("200") > 0)
			{
				play.message.addMessage(play.message.messageConfig["11"]["desc"], MessageType.Hospital, "11");
				play.collect.UseItem("200", 1);
				hosHp += hospital_revive;
			}
            else
            {
                // Without that item the game stops, and the message's callback offers only a
                // restart.
                GameCenter.Single.StopGame();//暂停游戏
                play.message.addMessage ("父亲因病去世", MessageType.Hospital, "7",()=> 
                {
                    ShowIsRevive();
                });
                
            }
        }
        // Upgrades are completed after the day's state and HP work, using the same game time.
        RefreshTime(play.GameTime());
    }
    //因病死亡，需要删除当前玩家正在游玩的游戏
    public void ShowIsRevive()
    {
        // Deletes the current save first. Any error from the deletion is ignored.
        try
        {
            MudTool.RWLocalFile.DelectFile(GlobalData.SavePath() + "/SaveFile.sav");
        }
        catch (System.Exception)
        {
        }
        ObjectManage.GM.GetObject<HintPanel>().ShowHint("游戏结束", "很遗憾，父亲因病去世\n是否花费(重新开始后将丢失所有游戏进度)", new string[] { "重新开始" }, new UnityAction[] { () =>
        {
            // Ends the game, then deletes the bank file, again ignoring errors.
            GameCenter.Single.OverGame();
            try
            {
                MudTool.RWLocalFile.DelectFile(GlobalData.SavePath() + "/SaveFile.bank");

            }
            catch (System.Exception)
            {
            }

        } });
    }
    /// <summary>
    /// 获取当前状态累计的天数
    /// </summary>
    /// <returns></returns>
    public int GetlastDay()
    {
        // Whole days between StateTime and the current game time, truncated by TimeSpan.Days.
        return (play.GameTime() - data.StateTime.ToDateTime()).Days;
       
    }
    /// <summary>
    /// 药物治疗
    /// </summary>
    public void UseMedcine()
    {
        if (!isPay)
        {
            //提醒类型： 补交费用才可使用治疗
            ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "请先结算上月帐单", new string[] { "确定" }, new UnityAction[] { () =>
            {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            } });
            return;
        }
        // Medicine is refused in states 1, 2 and 7 and allowed in 3, 4, 5 and 6.
        if (data.NowState == "1" || data.NowState == "2" || data.NowState == "7")
        {
            //提醒类型： 只有在中期恶化才可使用
            ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "当前状态下无法进行药物治疗", new string[] { "确定" }, new UnityAction[] { () =>
            {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            } });
            return;
            
        }
        // The low-potency notice does not stop the treatment.
        if (hosMedcine < 3)
        {
            //提醒类型： 药物功效小于X时，提醒玩家药物抗药性增强，药效很弱。
            ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "病菌抗药性提升，药性衰退", new string[] { "确定" }, new UnityAction[] { () =>
            {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            } });
        }
        // The fee is charged before the zero-potency exit, so a use at potency 0 is billed but
        // changes nothing else.
        totalMoney += medMoney;
        if (hosMedcine == 0)
        {
            return;
        }
        // In states 4 and 5, medicine lowers daily loss and raises the surgery gain using event
        // rows 1 and 2. Potency is not spent in these states.
        if(data.NowState=="4" || data.NowState == "5")
        {
            if (data.NowState == "4")
            {
                data.Hosdown -= hoseventConfing["1"]["downup"].StringToInt();
                data.Hossurgery += hoseventConfing["1"]["surgeryup"].StringToInt();
            }
            if (data.NowState == "5")
            {
                data.Hosdown -= hoseventConfing["2"]["downup"].StringToInt();
                data.Hossurgery += hoseventConfing["2"]["surgeryup"].StringToInt();
            }
           
        }
        else
        {
            // In other states, medicine delays the next worsening by the current potency in days,
            // then potency drops by meddown, floored at 0. For example, with potency 5 and meddown
            // 2, WorsenDay grows by 5 and potency becomes 3.
            data.WorsenDay += hosMedcine;
            Debug.Log("worsendDay To " + data.WorsenDay);
            hosMedcine -= meddown;
            if (hosMedcine < 0)
            {
                hosMedcine = 0;
            }
            
        }
       
        // Every applied medicine ends in state 7, which returns to 3 after the days set in status
        // row 3.
        State = "7";
        data.StateTime = play.GameTime().toSaveTime();
        GameCenter.Single.RefeshView();


    }
    /// <summary>
    /// 手术治疗
    /// </summary>
    public void UseOpeation()
    {
        if (!isPay)
        {
            //提醒类型： 补交费用才可使用治疗
            ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "请先结算上月帐单", new string[] { "确定" }, new UnityAction[] { () =>
            {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            } });
            return;
        }
        if (data.NowState == "1" || data.NowState == "2" || data.NowState == "7")
        {
            //提醒类型： 只有在中期恶化才可使用
            ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "当前状态下无法进行手术治疗", new string[] { "确定" }, new UnityAction[] { () =>
            {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            } });
            return;

        }
        // Only the fee and the switch to state 2 happen here. RefreshState decides the outcome
        // when state 2 ends.
        totalMoney += opMoney;
        data.NowState = "2";
        data.StateTime = play.GameTime().toSaveTime();
        GameCenter.Single.RefeshView();


    }
    #region 初始化方法
    /// <summary>
    /// 初始化个数值
    /// </summary>
    public void InitValue()
    {
        // Reads the base values and the three fee rows: 1 is the daily fee, 2 the operation and 3
        // the medicine.
        XmlData defualteData = new XmlData("DefaultValue");
        hosDown = defualteData["hospital_down"]["value"].StringToInt();
        hosSurgery = defualteData["hospital_surgery"]["value"].StringToInt();
        hosHp = defualteData["hospital_hp"]["value"].StringToInt();
        hosMedcine = defualteData["hospital_medcine"]["value"].StringToInt();
        opMoney = hosfeeConfig["2"]["price"].StringToInt();
        medMoney= hosfeeConfig["3"]["price"].StringToInt();
        deMoney = hosfeeConfig["1"]["price"].StringToInt();
        isPay = true;
        lastTotalMoney = 0;
        totalMoney = 0;
  
    }
    //初始状态
    public void InitState()
    {
        data.NowState = "1";//初始状态平稳期
        data.StateTime = play.GameTime().toSaveTime();
    }
    #endregion
    /// <summary>
    /// 父亲每天的状态刷新，准备下一个状态之后是直接进入下一个状态，还是触发事件后发生下一个状态。
    /// 进入下一个状态，近况之后，如果是中期恶化，初始化手术失败率
    /// </summary>

    public void RefreshState()
    {
        switch (data.NowState)
        {
            case "1":
                // The stable state lasts the days in status row 1. It then moves to 3 and rolls a
                // fresh worsening event from row 1.
                if ((play.GameTime()-data.StateTime.ToDateTime()).Days >= hosStatusConfing["1"]["value"].StringToInt())
                {
                    data.NowState = "3";
                    InitWorsenEvent("1");//激活中期恶化的后果
                    data.StateTime = play.GameTime().toSaveTime();
                }
                break;
            case "2":
                if ((play.GameTime() - data.StateTime.ToDateTime()).Days >= hosStatusConfing["2"]["value"].StringToInt())
                {
                    data.NowState = "3";
                    // IsOpSuccess turns false only through the worsening check below, while in
                    // state 2.
                    if (!data.IsOpSuccess)
                    {
                        play.message.addMessage("手术失败,病情恶化",MessageType.Hospital, "8");
                        StartWorsenEvent();//开始激活恶化的事件
                        // Set after StartWorsenEvent, overriding the 4 that method writes.
                        data.NowState = "5";
                    }
                    else
                    {//进入平稳期
                        // A successful operation heals by hosSurgery, capped at MaxHp, and stays
                        // in 3. With no surgery gain left, it goes to 6 instead.
                        if (hosSurgery <= 0)
                        {
                            data.NowState = "6";
                            
                        }
                        else
                        {
                            hosHp += hosSurgery;
                            if (hosHp > MaxHp)
                            {
                                hosHp = MaxHp;

                            }
                            
                        }
                    }
                    // Reset so the next operation starts as a success.
                    data.IsOpSuccess = true;
                    data.StateTime = play.GameTime().toSaveTime();
                }
                break;
            case "6"://平稳期6单独Case判断
               
                // States 6 and 7 both wait the days in status row 3 before returning to 3.
                if ((play.GameTime() - data.StateTime.ToDateTime()).Days >= hosStatusConfing["3"]["value"].StringToInt())
                {
                    data.NowState = "3";

                }
                break;
            case "7":
                if ((play.GameTime() - data.StateTime.ToDateTime()).Days >= hosStatusConfing["3"]["value"].StringToInt())
                {
                    data.NowState = "3";
                    
                }
                break;
        }
       // Outside state 1, a worsening fires once WorsenDay days have passed since WorsenTime. For
       // example, WorsenTime on day 10 with WorsenDay 4 fires on day 14. Both branches roll a new
       // WorsenTime, so it cannot fire again at once unless the rolled count is 0 or less.
       if (State != "1")
        {
            if ((play.GameTime() - data.WorsenTime.ToDateTime()).Days >= data.WorsenDay)
            {
                // In state 2 the worsening marks the pending operation as failed and rolls from
                // event row 2, instead of applying damage now.
                if (data.NowState == "2")
                {
                    data.IsOpSuccess = false; //手术失败！
                    InitWorsenEvent("2");

                }
                else
                {
                    play.message.addMessage("父亲病情恶化",MessageType.Hospital, "8");
                    StartWorsenEvent();//开始激活恶化的事件

                }
            }
        }
    }
    /// <summary>
    /// 开始恶化的事件
    /// </summary>
    public void StartWorsenEvent()
    {
        // Unpaid bills double the added loss, in line with the halving applied when the bill is
        // later paid.
        if (isPay)
        {
            hosDown += data.Worsendown;
        }
        else
        {
            hosDown += data.Worsendown*2;
        }
        hosSurgery -= data.Worsensurgery;
        if (hosSurgery < 0)
        {
            hosSurgery = 0;
        }
        
        hosMedcine -= data.Worsenmed;
        if (hosMedcine < 0)
        {
            hosMedcine = 0;
        }

        // Sets state 4 and rolls the next event from row 1.
        data.NowState = "4";
        InitWorsenEvent("1");
    }
    /// <summary>
    /// 初始化恶化的下一个事件
    /// </summary>
    public void InitWorsenEvent(string id)
    {
        // Each config field holds a min;max pair, such as 3;7, whose parts are passed to
        // RandomTool.GetRandom. A field without a semicolon makes the [1] index throw
        // IndexOutOfRangeException.
        data.WorsenTime = play.GameTime().toSaveTime();
        data.WorsenDay = RandomTool.GetRandom(hoseventConfing[id]["cd"].Split(';')[0].StringToInt(), hoseventConfing[id]["cd"].Split(';')[1].StringToInt());
        data.Worsensurgery = RandomTool.GetRandom(hoseventConfing[id]["surgery"].Split(';')[0].StringToInt(), hoseventConfing[id]["surgery"].Split(';')[1].StringToInt());
        data.Worsenmed = RandomTool.GetRandom(hoseventConfing[id]["medcine"].Split(';')[0].StringToInt(), hoseventConfing[id]["medcine"].Split(';')[1].StringToInt());
        data.Worsendown = RandomTool.GetRandom(hoseventConfing[id]["down"].Split(';')[0].StringToInt(), hoseventConfing[id]["down"].Split(';')[1].StringToInt());
    }
    #endregion


    #region 建院技术相关方法
    /// <summary>
    /// 更新建院技术
    /// </summary>
    /// <param name="id"></param>
    void UpdataByID(string id)
    {
        // Removed first so the same id can be queued again.
        update.Remove(id);
        HospitalSkill skill = skillItem[id];
        skill.Lv++;
        // Cost grows by the grow percent, rounded to a whole hundred. For example, grow 20 on 5000
        // gives 20*5000*0.0001 = 10, times 100 = 1000, so the cost becomes 6000.
        skill.Money += Mathf.RoundToInt(hosTechConfig[id]["grow"].StringToInt() * skill.Money * 0.01f * 0.01f) * 100;//更新后消耗金钱增加
        switch (id)
        {
            case "101":															
                // 101 lowers the daily HP loss, never below 1, and raises the daily fee by its fee
                // row's grow percent in the same way.
                hosDown-=hosTechConfig[id]["value"].StringToInt();
                if (hosDown < 1)
                {
                    hosDown = 1;
                }
                deMoney += Mathf.RoundToInt(deMoney * hosfeeConfig["1"]["grow"].StringToInt() * 0.01f * 0.01f) * 100;//更新费用系数也增加
                break;
            case "102":
                hosSurgery+= hosTechConfig[id]["value"].StringToInt();
                opMoney += Mathf.RoundToInt(opMoney * hosfeeConfig["2"]["grow"].StringToInt() * 0.01f * 0.01f) * 100;
                break;
            case "103":
                hosMedcine+= hosTechConfig[id]["value"].StringToInt();
                medMoney += Mathf.RoundToInt(medMoney * hosfeeConfig["3"]["grow"].StringToInt() * 0.01f * 0.01f) * 100;
                break;
            case "104":
                
                // 104 passes makeMedratio*100 to RandomTool.GetRandom. On true, one item 200 is
                // added.
                if (RandomTool.GetRandom(makeMedratio * 100))
                {
                    play.message.addMessage(play.message.messageConfig["12"]["desc"], MessageType.Hospital);
                    play.collect.AddItem("200", 1);
                }
                else
                {
                    play.message.addMessage(play.message.messageConfig["13"]["desc"], MessageType.Hospital);
                }
               
                break;

        }
        // This also overwrites the 104 cost, so for 104 the growth above is replaced by
        // CaculMakeRatio's price.
        CaculMakeRatio();
    }
    /// <summary>
    /// 根据Id获取建院升级的数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
	public UpdateSATDate GetUpdateSATDate(string id)
	{
		// Null means no upgrade is pending for that id.
		if (update.ContainsKey(id))
        {
            return update[id];
        }
		return null;
	}
    public HospitalSkill GetDataById(string id)
    {
        // Throws KeyNotFoundException for an id missing from skillItem.
        return skillItem[id];
    }
    /// <summary>
    /// 添加更新项
    /// </summary>
    /// <returns></returns>
    public bool AddUpdata(string id,DateTime start,int time)
    {
        // Checks, in order, that money is enough by GetAllUseMoney, that bills are paid and that
        // no upgrade is pending for this id. Each failed check returns false.
        if (skillItem[id].Money > play.GetAllUseMoney())
        {
            ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "个人资金不足，无法升级或开启",new string[] {"前往获取","确定"},new UnityAction[] { () =>
            {
                GameCenter.Single.ShowBarPanel();
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            }, () =>
            {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            } });
            return false;
        }
        if (!isPay)
        {
            //提醒类型： 补交费用才可使用治疗
            ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "请先结算上月帐单", new string[] { "确定" }, new UnityAction[] { () =>
            {
                ObjectManage.GM.GetObject<HintPanel>().HideView();
            } });
            return false;
        }
        if (update.ContainsKey(id))
        {
            return false;
        }
        if (play.UseMoney(skillItem[id].Money))
        {
            if (id=="104")
            {
                // The 104 upgrade takes makeMedratio extra days.
                time += makeMedratio;
                Debug.Log(makeMedratio);
            }
            update.Add(id, new UpdateSATDate() { Id = id, StratTime = start.SaveTimeParse(), Time = time });
        }    
        return true;
    }
    /// <summary>
    /// 刷新Time
    /// </summary>
    public void RefreshTime(DateTime now)
    {
       
        // Copied to a list because UpdataByID removes entries from the dictionary while this loop
        // runs.
        List<UpdateSATDate> _update = update.Values.ToList();
        for (int i=0;i< _update.Count;i++)
        {
            // An upgrade finishes when its start plus Time-1 days is earlier than now. For
            // example, Time 3 completes on the first refresh more than two days after the start.
            if (_update[i].StratTime.ToDateTime().AddDays(_update[i].Time-1)<now)
            {
                UpdataByID(_update[i].Id);
            }
        }
    }
    /// <summary>
    /// 一开始的时候初始化
    /// </summary>
    public void InitSkill()
    {
        //初始化状态
        InitState();
        // InitValue needs hosfeeConfig and the event roll needs hoseventConfing, so Init must run
        // before this method.
        InitValue();
        InitWorsenEvent("1");
        skillItem = new Dictionary<string, HospitalSkill>();
        update = new Dictionary<string, UpdateSATDate>();
       
        var cfgArray = hosTechConfig.data.Values.ToList();
        for (int i = 0; i < cfgArray.Count; i++)
        {
            // One level-0 skill per tech config row, priced from its price column.
            skillItem.Add(cfgArray[i]["id"], new HospitalSkill()
            {
                Id = cfgArray[i]["id"],
                Lv = 0,
                Money = cfgArray[i]["price"].StringToInt()
            });
        }
        // The same skills go into the save data's list.
        data.SkillItem.Add(skillItem.Values.ToList());
        CaculMakeRatio();
    }
    public void CaculMakeRatio()
    {
        float num = 0;
        int price = 0;
		for (int i = 0; i < hosTechConfig.dataList .Count; i++)
        {
            int medpct = hosTechConfig.dataList[i]["medpct"].StringToInt();
            var skill = GetDataById(hosTechConfig.dataList[i]["id"]);
            // Each level adds medpct*Lv/(100+Lv), which approaches medpct as levels grow. For
            // example, Lv 10 with medpct 50 adds about 4.55.
            num=num+ ((float)skill.Lv / (100 + skill.Lv)) * medpct;
            if (hosTechConfig.dataList[i]["id"]=="104")
            {
                price = hosTechConfig.dataList[i]["price"].StringToInt();
            }
        }
        // Floored, so 4.55 gives 4.
        makeMedratio = Mathf.FloorToInt(num);
        // The 104 cost is its base price times the ratio, or just the base price while the ratio
        // is 0 or 1.
        skillItem["104"].Money = price * (makeMedratio>1? makeMedratio : 1);
        
    }
    #endregion
}
