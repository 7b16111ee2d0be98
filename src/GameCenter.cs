/*
 * Runs the game loop and the main screen, persisting across scenes as the static Single. StartGame
 * builds the UI panels and a Tick timer and registers two repeating callbacks on it. OnDayAccout
 * counts nowTick up to AdayTime and then rolls the day through GOToNextDay. OnLogicAction is
 * registered at an interval of 1000 / Frame against 1000 for OnDayAccout; it advances every
 * company by timeRate and fills the day progress bar. StopGame and PlayGame pause and resume the
 * timer through a counter, and OverGame cancels the loops and reloads the Init scene.
 */
using DG.Tweening;
using MudTool;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameCenter : BaseGmManage
{
    public GameObject loading;

    public int Frame = 30;
    public static GameCenter Single;
    /// <summary>
    /// Null until StartGame runs, so OnApplicationFocus, StopGame and PlayGame do nothing before a
    /// game has started.
    /// </summary>
    private Tick gameTick;
    private TimeAction OnDayAction;
    private TimeAction logicFrame;

    private PlayerInfo player;

    [SerializeField]
    private MessagePanel messagepanel;

    public Sprite[] headIcon;

    public CommpanyList commpanyList;
    public HomeFrame homeFrame;
    public IndustryInfo industryInfo;
    public ScienceAndTechnologyPanel SATPanel;
    public InvestPanel investPanel;
    public BarPanel barPanel;
    public HospitalPanel hospital;

    public MessagePanel messagePanel
    {
        get
        {
            if (messagepanel == null)
            {
                messagepanel = LoadResource.LoadResourceByPath<MessagePanel>("Prefab/UI/Popup", this.gameObject);
            }

            return messagepanel;
        }
        set
        {
            messagepanel = value;
        }
    }

    [SerializeField]
    private int adayTime;
    /// <summary>
    /// Number of OnDayAccout ticks in one game day. The setter also recomputes timeRate = 1 /
    /// AdayTime / Frame, which is the bar fraction each logic frame adds; e.g. 60 and 30 give
    /// 1/1800. With AdayTime 0 the float division yields Infinity.
    /// </summary>
    public int AdayTime
    {
        get
        {
            return adayTime;
        }
        set
        {
            adayTime = value;
            timeRate = 1f / AdayTime / Frame;
        }
    }

    public int nowTick;
    private float timeRate;

    #region
    private void Awake()
    {
        Single = this;
        // The object survives scene loads, so OverGame has to destroy it explicitly before
        // reloading the Init scene.
        DontDestroyOnLoad(this.gameObject);
        // Turns off Unity's logger globally, so the Debug.Log calls here and in HttpManage print
        // nothing.
        Debug.unityLogger.logEnabled = false;
        AndroidSDK.GetSinagle().initSDK();
    }
    #endregion

    #region 游戏进程控制
    private void OnDestroy()
    {
        ObjectManage.GM.Destroy();
        if (gameTick != null)
        {
            gameTick.Destroy();
        }
    }

    private float leaveTime;
    public void OnApplicationFocus(bool focus)
    {
        // Losing focus records the time and pauses through StopGame. Regaining focus resumes
        // through PlayGame only while player.hospital.hosHp is above 1; otherwise it just takes
        // back one pause count and leaves the timer stopped.
        if (focus)
        {
            if (gameTick != null && player.hospital.hosHp > 1)
            {
                PlayGame();
            }
            else if (gameTick != null)
            {
                stopNum--;
            }
        }
        else
        {
            if (gameTick != null)
            {
                leaveTime = Time.time;
                StopGame();
            }
        }
    }

    private bool isStoplock;
    /// <summary>
    /// Pause nesting count: each StopGame adds one and each PlayGame removes one. The timer
    /// restarts only when the count returns to exactly 0, so every StopGame needs a matching
    /// PlayGame.
    /// </summary>
    private int stopNum;
    public void StopGame()
    {
        if (gameTick != null)
        {
            stopNum++;
            gameTick.Stop();
        }
    }

    public void PlayGame()
    {
        if (gameTick != null)
        {
            stopNum--;
            if (stopNum == 0)
                gameTick.Play();
        }
    }
    #endregion

    public void ShowStart()
    {
        StartScene startscene = LoadResource.LoadResourceByPath<StartScene>("Prefab/UI", this.gameObject);
        startscene.gameObject.SetActive(true);
    }

    /// <summary>
    /// With haveSave false, InitPlayerInfo creates the player; with true, player must already be
    /// set, as loadSave does before calling. AdayTime is read first because timeRate and the speed
    /// change use it. The timer is played only after both loops are registered and the UI is
    /// filled.
    /// </summary>
    public void StartGame(bool haveSave = false)
    {
        // Reads real_time from the DefaultValue table, the name AssetsLoadScript registers, so
        // that loading has to finish before a game starts.
        AdayTime = MyConvert.StringToInt(new XmlData("DefaultValue")["real_time"]["value"]);
        gameTick = new Tick(1, 10);
        homeFrame = LoadResource.LoadResourceByPath<HomeFrame>("Prefab/UI", this.gameObject);
        homeFrame.ShowView();
        commpanyList = LoadResource.LoadResourceByPath<CommpanyList>("Prefab/UI", this.gameObject);
        commpanyList.ShowView();
        industryInfo = LoadResource.LoadResourceByPath<IndustryInfo>("Prefab/UI", this.gameObject);
        industryInfo.HideView();
        industryInfo = LoadResource.LoadResourceByPath<IndustryInfo>("Prefab/UI", this.gameObject);
        industryInfo.HideView();
        investPanel = LoadResource.LoadResourceByPath<InvestPanel>("Prefab/UI", this.gameObject);
        investPanel.HideView();
        SATPanel = LoadResource.LoadResourceByPath<ScienceAndTechnologyPanel>("Prefab/UI", this.gameObject);
        SATPanel.HideView();
        barPanel = LoadResource.LoadResourceByPath<BarPanel>("Prefab/UI", this.gameObject);
        barPanel.HideView();
        hospital = LoadResource.LoadResourceByPath<HospitalPanel>("Prefab/UI", this.gameObject);
        hospital.HideView();

        #region 模态窗口
        LoadResource.LoadResourceByPath<ChangeValuePanel>("Prefab/UI/Popup", this.gameObject);
        #endregion

        timeRate = 1f / AdayTime / Frame;

        homeFrame.InitButtons(0);

        // The returned handles are what OverGame passes to ClearInvoke. For Frame 30 the logic
        // interval is 1000 / 30 = 33 in integer division.
        OnDayAction = gameTick.InvokeLoop(new UnityAction<object>(OnDayAccout), 1000, 1000);
        logicFrame = gameTick.InvokeLoop(new UnityAction<object>(OnLogicAction), 0, 1000 / Frame);

        if (!haveSave)
        {
            InitPlayerInfo();
        }

        if (player.setting.Speed2 == 1 && player.setting.Speed4 != 1)
        {
            ChangADaySpeed(2);
        }
        else if (player.setting.Speed4 == 1)
        {
            ChangADaySpeed(4);
        }

        homeFrame.SetYearMonthDay(player.GameTime());
        homeFrame.SetFixedMoney(player.fixedMoney);
        homeFrame.SetFlowMoney(player.flowMoney);
        homeFrame.AddDeglet();

        commpanyList.RefreshList();

        gameTick.Play();
        player.fixedMoney = 0;

        if (!haveSave)
        {
            TickManage.DeaultTick.Invoke(delegate
            {
                player.unLockManage.SetShowFirstTips("7", delegate
                {
                    GetObject<Guide>().ShowGuide(commpanyList.GetFirstItmeButton());
                });

            }, 10);
        }

        if (player.unLockManage.GetGuideStep() >= 4)
        {
            GetObject<HttpManage>().SendLogin();
        }
    }

    /// <summary>
    /// Parses the save line into a PlayerInfo and starts the game. If either step throws, a hint
    /// offers to retry from SaveFile.bank, whose first line is parsed the same way. Any failure
    /// there, including a missing file, ends in OverGame, as does declining the retry.
    /// </summary>
    public void loadSave(string str)
    {
        try
        {
            player = new PlayerInfo(str);
            StartGame(true);
        }
        catch (Exception)
        {
            GetObject<HintPanel>().ShowHint("系统提示", "上次保存数据异常尝试还原", new string[] { "确定", "取消" },
            delegate
            {
                GetObject<HintPanel>().HideView();
                try
                {
                    if (RWLocalFile.IsHaveFile(GlobalData.SavePath() + "/SaveFile.bank"))
                    {
                        var stream = RWLocalFile.ReadFile(GlobalData.SavePath() + "/SaveFile.bank");
                        StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8);
                        str = sr.ReadLine();
                        stream.Close();
                        sr.Close();
                        player = new PlayerInfo(str);
                        StartGame(true);
                    }
                    else
                    {
                        throw new Exception("cant find bank save");
                    }
                }
                catch (Exception er)
                {
                    Debug.Log(er.Data);
                    GetObject<HintPanel>().ShowHint("系统提示", "还原失败", new string[] { "确定" }, delegate
                    {
                        GetObject<HintPanel>().HideView();
                        OverGame();
                    });
                }

            }, delegate
            {
                GetObject<HintPanel>().HideView();
                OverGame();
            });
        }
    }

    public void OnDayAccout(object o)
    {
        // Runs once per day tick under a lock on this object. With AdayTime 31, the forced
        // generation-0 collection happens when nowTick reaches 15 (31 / 2 in integer division),
        // and the day rolls over at 31.
        lock (this)
        {
            nowTick++;
            frameTick = 0;
            if (nowTick == adayTime / 2)
            {
                GC.Collect(0, GCCollectionMode.Forced);
            }
            if (nowTick >= AdayTime)
            {
                GOToNextDay();
            }
        }
    }

    public int frameTick;
    public void GOToNextDay()
    {
        frameTick = 0;
        nowTick = 0;
        player.AccountOnDay();
        homeFrame.SetDayChange(player.GameTime());
        RefeshView();
    }

    public void RefeshView()
    {
        if (industryInfo.IsActive())
        {
            industryInfo.RefreshLabel();
            industryInfo.RefreshManager();
        }

        if (investPanel.IsActive())
        {
            investPanel.RefreshView();
        }

        if (SATPanel.IsActive())
        {
            SATPanel.RefreshView();
        }

        if (hospital.IsActive())
        {
            hospital.RefreshView();
        }

        if (messagePanel != null && messagePanel.IsActive())
        {
            messagePanel.RefreshView();
        }
    }

    /// <summary>
    /// Bar fill = frameTick * timeRate + nowTick / adayTime. With AdayTime 60, Frame 30, nowTick 15
    /// and frameTick 15 this gives 15/1800 + 15/60 ≈ 0.258. Each company's OnFarem receives the
    /// same per-frame fraction timeRate.
    /// </summary>
    public void OnLogicAction(object obj)
    {
        frameTick++;
        homeFrame.SetImageFillAmount(frameTick * timeRate + (float)nowTick / adayTime);
        for (int i = 0; i < player.companyManage.companies.Count; i++)
        {
            player.companyManage.companies[i].OnFarem(timeRate);
        }
    }

    /// <summary>
    /// Creates the player at Unit.StartTime, grants start_money from DefaultValue and adds company
    /// "1". PlayerPrefs.DeleteAll also wipes the server id that HttpManage keeps under "id".
    /// </summary>
    private void InitPlayerInfo()
    {
        player = new PlayerInfo(Unit.StartTime);
        XmlData Default = new XmlData("DefaultValue");

        player.GetMoney(MyConvert.StringToInt(Default["start_money"]["value"]));

        Company coffeeComany = new Company(player, "1");
        player.companyManage.AddCompany(coffeeComany);

        player.fixedMoney = 0;
        PlayerPrefs.DeleteAll();

    }

    public void ShowTalentPanel()
    {
        HideAllPanel();
        ShowPanel(4);
        homeFrame.InitButtons(4);
        investPanel.ShowTalentPanel();
    }

    public void ShowBarPanel()
    {
        HideAllPanel();
        ShowPanel(3);
        homeFrame.InitButtons(3);
    }

    /// <summary>
    /// Index mapping: 0 company list, 1 hospital, 2 science and technology, 3 bar, 4 invest. Any
    /// other value shows nothing but still enables the home buttons.
    /// </summary>
    public void ShowPanel(int i)
    {
        if (i == 0)
        {
            commpanyList.ShowView();
        }
        else if (i == 1)
        {
            hospital.InitShowView();
        }
        else if (i == 2)
        {
            SATPanel.ShowView();
        }
        else if (i == 3)
        {
            barPanel.ShowView();
        }
        else if (i == 4)
        {
            investPanel.ShowView();
        }
        homeFrame.SetButton(true);
    }

    public void HideAllPanel()
    {
        homeFrame.SetButton(false);
        commpanyList.HideView();
        investPanel.HideView();
        industryInfo.HideView();
        barPanel.HideView();
        SATPanel.HideView();
        hospital.HideView();
    }

    public void OverGame()
    {
        if (OnDayAction != null)
        {
            gameTick.ClearInvoke(OnDayAction);
        }

        if (logicFrame != null)
        {
            gameTick.ClearInvoke(logicFrame);
        }
        ObjectManage.GM.Destroy();
        Destroy(this.gameObject);
        SceneManager.LoadScene("Init");
    }

    private bool isShowQuit;
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isShowQuit)
                return;
            isShowQuit = true;
            GetObject<HintPanel>().ShowHint("系统", "是否退出游戏", new string[] { "取消", "确定" },
            delegate
            {
                isShowQuit = false;
                GetObject<HintPanel>().HideView();
            },
            delegate
            {
                Application.Quit();
            });
        }
    }

    [SerializeField]
    public Dictionary<string, Sprite> icons;
    /// <summary>
    /// Caches sprites from Resources at ItemIcon/item_&lt;name&gt;. Resources.Load returns null for
    /// a missing sprite and that null is cached, so later calls return it without loading again.
    /// </summary>
    public Sprite LoadIcon(string name)
    {
        if (icons == null)
        {
            icons = new Dictionary<string, Sprite>();
        }

        if (icons.ContainsKey(name))
        {

            return icons[name];
        }
        else
        {
            icons.Add(name, Resources.Load<Sprite>("ItemIcon/item_" + name));
            return icons[name];
        }
    }

    /// <summary>
    /// Rescales the day length by the factor i while keeping the same fraction of the day. With
    /// real_time 60, i 2 and nowTick 30 of 60, the fraction is 0.5, AdayTime becomes (int)(60 / 2)
    /// + 1 = 31, and nowTick becomes (int)(0.5 * 31) + 1 = 16. The AdayTime setter recomputes
    /// timeRate.
    /// </summary>
    public void ChangADaySpeed(float i)
    {
        float oldNowTime = (float)nowTick / AdayTime;
        AdayTime = (int)(MyConvert.StringToInt(new XmlData("DefaultValue")["real_time"]["value"]) / i) + 1;
        nowTick = (int)(oldNowTime * AdayTime) + 1;
    }
}
