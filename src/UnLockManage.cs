/*
 * Tracks which feature ids are unlocked, along with other saved account flags, all held in one
 * UnLockData record that Save hands back for the player's save file. A feature from the "Unlock"
 * config opens once the game date is more than its "days" value past Unit.StartTime. Account
 * checks this each day and once for a new game, and can post a message when a feature opens. The
 * class also shows hint panels for locked features and one-time first-use tips from the "FirstUse"
 * config, pausing the game until a tip is confirmed.
 */
using MudTool;

public class UnLockManage {
    private SaveDataPacket.UnLockData data;
    private PlayerInfo play;
    private MudTool.XmlData unlockConfig;
    private MudTool.XmlData firstConfig;

    public UnLockManage(SaveDataPacket.UnLockData data, PlayerInfo play) {
        // Loading skips Account, so nothing unlocks until the next daily accounting.
        Init();
        this.play = play;
        this.data = data;
    }
    public UnLockManage(PlayerInfo play) {
        Init();
        this.play = play;
        data = new SaveDataPacket.UnLockData();
        data.Chrage1 = false;
        data.Chrage2 = false;
        data.Chrage3 = false;
        fund4 = false;
        fund2 = false;
        data.Vip = 0;
        data.SuperVip = 0;
        // Opens any feature whose day has already passed at the game's start date.
        Account();
    }

    public void StepGuide() {
        data.GuideStep++;
    }


    public int VipDay {
        get {
            return data.Vip;
        }
        set {
            data.Vip = value;
        }
    }

    public int SupVipDay {
        get {
            return data.SuperVip;
        }
        set {
            data.SuperVip = value;
        }
    }
    public bool Charge1 {
        get {
            return data.Chrage1;
        }
        set {
            data.Chrage1 = value;
        }
    }
    public bool Charge2 {
        get {
            return data.Chrage2;
        }
        set {
            data.Chrage2 = value;
        }
    }
    public bool Charge3 {
        get {
            return data.Chrage3;
        }
        set {
            data.Chrage3 = value;
        }
    }
    public bool Isfrist {
        get {
            return data.IsFirst;
        }
        set {
            data.IsFirst = value;
        }
    }
    public bool fund2 {
        get {
            return data.Fund2;
        }
        set {
            data.Fund2 = value;
        }
    }
    public bool fund4 {
        get {
            return data.Fund4;
        }
        set {
            data.Fund4 = value;
        }
    }
    public int GetGuideStep() {
        return data.GuideStep;
    }

    private void Init() {
        unlockConfig = new MudTool.XmlData("Unlock");
        firstConfig = new MudTool.XmlData("FirstUse");
    }

    public void ShowHintPanel(string id) {
        string reason = string.Empty;
        // The open date is StartTime plus days plus 1, the first date that Account's strict check
        // passes: days 3 from start day D gives D+4.
        System.DateTime dt = Unit.StartTime.AddDays(play.unLockManage.GetUnLockDay(id, out reason) + 1);
        ObjectManage.GM.GetObject<HintPanel>().ShowHint("系统提示", reason + "--将于" + dt.ToCnString() + "开放", new string[] { "确定" }, new UnityEngine.Events.UnityAction[] { () => {
            ObjectManage.GM.GetObject<HintPanel>().HideView();
        } });
    }

    public string GetOpenPlayTime(string id) {
        string reason = string.Empty;
        System.DateTime dt = Unit.StartTime.AddDays(play.unLockManage.GetUnLockDay(id, out reason) + 1);
        return "将于" + dt.ToCnString() + "开放";
    }

    /// <summary>
    /// 第一次使用时显示提示框
    /// </summary>
    /// <param name="id"></param>
    /// <param name="OnConfirm"></param>
    public void SetShowFirstTips(string id, UnityEngine.Events.UnityAction OnConfirm = null) {
        // Each id shows once. It is recorded at once rather than on confirmation, so a second call
        // while the hint is open returns early.
        if (data.FirstData.Contains(id))
            return;
        // The game is paused here and resumed only by the confirm button.
        GameCenter.Single.StopGame();
        string reason = firstConfig[id]["content"];
        string title = "帮助";
        if (id == "7")
            title = "目标";
        ObjectManage.GM.GetObject<HintPanel>().ShowHint(title, reason, new string[] { "确定" }, new UnityEngine.Events.UnityAction[] { () => {
            ObjectManage.GM.GetObject<HintPanel>().HideView();
            GameCenter.Single.PlayGame();
            if (OnConfirm != null)
                OnConfirm();
        } });
        data.FirstData.Add(id);
    }

    public void UnLockAll() {
        for (int i = 0; i < unlockConfig.dataList.Count; i++) {
            System.Collections.Generic.Dictionary<string, string> dic = unlockConfig.dataList[i];
            string id = dic["id"];
            data.Data.Add(id);
        }
    }

    public SaveDataPacket.UnLockData Save() {
        return data;
    }

    public void Account() {
        // Quick exit once the unlocked count matches the config's entry count.
        if (data.Data.Count == unlockConfig.Count)
            return;
        for (int i = 0; i < unlockConfig.dataList.Count; i++) {
            System.Collections.Generic.Dictionary<string, string> dic = unlockConfig.dataList[i];
            string id = dic["id"];
            if (!GetUnLockState(id)) {
                // The check is strictly greater: with days 3, the feature opens when 4 whole days
                // have passed.
                if ((play.GameTime() - Unit.StartTime).Days > MudTool.MyConvert.StringToInt(dic["days"])) {
                    data.Data.Add(id);
                    // A msg value of "0" means no message is posted.
                    if (dic["msg"] != "0") {
                        play.message.addMessage(play.message.GetMessageBuyID(dic["msg"]), SaveDataPacket.MessageType.System, dic["msg"], null, new string[0]);
                    }
                    // Unlocking id "1" also sets up horses; PlayerInfo uses the same id to gate
                    // horse racing accounting.
                    if(id=="1")
                        play.horseRaceManage.InitHorses();
                }

            }
        }

    }

    #region 垢辜
    public int GetUnLockDay(string id, out string str) {
        str = unlockConfig[id]["name"];
        return MudTool.MyConvert.StringToInt(unlockConfig[id]["days"]);
    }

    /// <summary>
    /// With isShow true, a locked id also brings up the hint panel with its opening date.
    /// </summary>
    public bool GetUnLockState(string id, bool isShow = false) {
        if (data.Data.Contains(id))
            return true;
        if (isShow) {
            ShowHintPanel(id);
        }
        return false;
    }
    #endregion
}
