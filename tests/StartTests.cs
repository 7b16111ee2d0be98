/*
 * Tests the launch and start-screen flow. It covers table loading, a new game and the prompt
 * before overwriting a save, the intro newspaper pages, and continuing from a save or its bank
 * copy. It also covers the back-key quit prompt, the clock pausing on focus loss and during
 * tutorial tips, the father's death ending the game, and the guide's step counter. Helpers build a
 * guided run aged some days, name the save files in a run's folder, read an image fill or the
 * prompt title, and snapshot the player state so a continued game can be compared with the one
 * that saved.
 */
using System;
using System.IO;
using System.Linq;
using EngineHost;
using MudTool;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    const string Tip = "GameCenter/Guide(Clone)/Tip";
    const string Hours = Run.Home + "Head/Broad/progress";
    const string ComName = "GameCenter/CommpanyList(Clone)/Scroll View/Viewport/Content/ComItem(Clone)/name";

    /// <summary>
    /// Gives a guided game after the given days, so its folder holds a save that a new run on the
    /// same Dir can continue.
    /// </summary>
    static Run Saved(int days)
    {
        Run run = Run.Guided();
        run.Days(days);
        return run;
    }

    /// <summary>
    /// Gives the path of the save file in the run's folder, or of its bank copy when ext is "bank";
    /// the restore tests corrupt these files.
    /// </summary>
    static string SaveFile(Run run, string ext = "sav")
    {
        return Path.Combine(run.Dir, "SaveFile." + ext);
    }

    /// <summary>
    /// Reads an Image's fill amount; the tests use it for the hour progress bar and the signature
    /// stroke.
    /// </summary>
    static float Fill(string path)
    {
        return Player.Find(path).GetComponent<Image>().fillAmount;
    }

    static string Title(Run run)
    {
        return run.Text(Run.Hint + "Hand");
    }

    [Fact]
    public void LaunchLoadsTheTablesAndShowsTheStartScreen()
    {
        Run run = new Run();
        Assert.Equal("当前版本:" + Unit.vision + "_", run.Text(Run.Start + "vision"));
        foreach (string table in new[] { "Item", "Company", "DefaultCom", "Stocktech", "Event", "Msg", "Tech", "DefaultValue", "House", "Auction", "Manager", "Skill", "Hosevent", "Hosfee", "Hosstatus", "Hostech", "Unlock", "FirstUse" })
        {
            // The table name is the failure message, so a failing assertion names the empty table.
            Assert.True(new XmlData(table).Count > 0, table);
        }
        Assert.True(Run.Shown(Run.Start + "btnStart"));
    }

    [Fact]
    public void NewGameOpensTheHomeScreenWithOneCompanyTheStartMoneyAndTheGoal()
    {
        Run run = new Run();
        run.Click(Run.Start + "btnStart");
        run.Wait(0.5f);
        Assert.Equal("目标", Title(run));
        run.Answer("确定");
        Assert.Null(Player.Find(Run.Start + "btnStart"));
        Assert.Equal(Unit.StartTime, run.Play.GameTime());
        // The money field is compared as text with the table's start_money value, and the home
        // label's formatted form is checked separately.
        Assert.Equal(new XmlData("DefaultValue")["start_money"]["value"], run.Play.flowMoney.ToString());
        Assert.Equal("10.00万", run.Text(Run.Home + "Head/Box/lab2/NowMoney"));
        Assert.Equal("1", run.Play.companyManage.companies.Single().typeid);
        Assert.Equal(new XmlData("Company")["1"]["name"] + "公司", run.Text(ComName));
        Assert.True(Run.Shown(Tip));
        // The guide tip sits exactly on the first company's button.
        Assert.Equal(Player.Find(Run.Company).transform.position, Player.Find(Tip).transform.position);
    }

    [Fact]
    public void NewGameOverASaveAsksBeforeOverwritingIt()
    {
        Run old = Saved(1);
        // The save text is kept so the test can show that neither the cancel nor the confirmed new
        // game rewrites the file right away.
        string saved = File.ReadAllText(SaveFile(old));
        Run run = new Run(old.Dir);
        run.Click(Run.Start + "btnStart");
        run.Wait(0.5f);
        Assert.StartsWith("当前已有存档，是否覆盖重新开始", run.HintText);
        run.Answer("取消");
        Assert.Null(run.HintText);
        Assert.True(Run.Shown(Run.Start + "btnStart"));
        Assert.False(Run.Shown(Run.Home + "Head"));
        run.Click(Run.Start + "btnStart");
        run.Wait(0.5f);
        run.Answer("确定");
        Assert.Equal("目标", Title(run));
        Assert.Equal(Unit.StartTime, run.Play.GameTime());
        Assert.Equal(saved, File.ReadAllText(SaveFile(run)));
    }

    [Fact]
    public void IntroNewspapersTurnOnePageATapThenTheSignatureThenTheGame()
    {
        Run run = new Run();
        // isPlay is an inspector setting of the start screen.
        Player.Find("GameCenter/StartScene(Clone)").GetComponent<StartScene>().isPlay = false;
        run.Click(Run.Start + "btnStart");
        string[] pages = { "HuanQiuRiBao", "GuoMingRiBao", "JinJiXunRiBao", "KaoLaRiBao", "TongZhiDan" };
        for (int i = 0; i < pages.Length; i++)
        {
            if (i > 0)
            {
                run.Click(Run.Start + "StartAnimation");
            }
            // Each page starts at a scale other than one and reaches full scale within 0.7
            // seconds, while the next page already sits at the origin waiting for the tap.
            Assert.NotEqual(Vector3.one, Player.Find(Run.Start + "StartAnimation/" + pages[i]).transform.localScale);
            run.Wait(0.7f);
            Assert.Equal(Vector3.one, Player.Find(Run.Start + "StartAnimation/" + pages[i]).transform.localScale);
            if (i + 1 < pages.Length)
            {
                Assert.Equal(Vector3.zero, Player.Find(Run.Start + "StartAnimation/" + pages[i + 1]).transform.localPosition);
            }
        }
        // A tap after the last page draws the signature, whose fill reaches 1 within 1.1 seconds;
        // only a further tap opens the home screen.
        run.Click(Run.Start + "StartAnimation");
        run.Wait(1.1f);
        Assert.Equal(1f, Fill(Run.Start + "StartAnimation/TongZhiDan/Name"));
        Assert.False(Run.Shown(Run.Home + "Head"));
        run.Click(Run.Start + "StartAnimation");
        run.Wait(0.5f);
        Assert.True(Run.Shown(Run.Home + "Head"));
        Assert.Equal("目标", Title(run));
    }

    [Fact]
    public void ContinueBringsBackTheSavedDateMoneyAndCompaniesOrSaysThereIsNoSave()
    {
        Run run = new Run();
        run.Click(Run.Start + "btnContinue");
        run.Wait(0.5f);
        Assert.Equal("没有读取到存档", run.HintText);
        run.Answer("确定");
        Assert.True(Run.Shown(Run.Start + "btnContinue"));

        Run old = Saved(6);
        DateTime date = old.Play.GameTime();
        string money = old.Text(Run.Home + "Head/Box/lab2/NowMoney");
        string company = old.Text(ComName);
        // The snapshot of the continued game is taken before any wait, so the loaded state is
        // compared before the clock moves it.
        string before = Snapshot(old.Play);
        run = new Run(old.Dir);
        run.Click(Run.Start + "btnContinue");
        Assert.Equal(before, Snapshot(run.Play));
        run.Wait(4);
        // After 4 seconds no prompt is open, because a valid save loads without the restore
        // question.
        Assert.Null(run.HintText);
        Assert.Equal(date.Day.ToString(), run.Text(Run.Home + "Head/Broad/Time/Day"));
        Assert.Equal(date.Month.ToString(), run.Text(Run.Home + "Head/Broad/Time/Month"));
        Assert.Equal(money, run.Text(Run.Home + "Head/Box/lab2/NowMoney"));
        Assert.Equal(company, run.Text(ComName));
    }

    [Fact]
    public void CorruptSaveIsRestoredFromTheBankOrFailsBackToTheStartScreen()
    {
        Run old = Saved(1);
        DateTime date = old.Play.GameTime();
        // Corrupting only the .sav file leaves the bank copy, so continue offers a restore, and
        // the date comes back from that copy.
        File.WriteAllText(SaveFile(old), "garbage");
        Run run = new Run(old.Dir);
        run.Click(Run.Start + "btnContinue");
        run.Wait(0.5f);
        Assert.Equal("上次保存数据异常尝试还原", run.HintText);
        run.Answer("确定");
        Assert.Null(run.HintText);
        Assert.Equal(date, run.Play.GameTime());

        // With both files corrupt the restore fails, and the game falls back to the start screen
        // instead of the home screen.
        File.WriteAllText(SaveFile(run), "garbage");
        File.WriteAllText(SaveFile(run, "bank"), "garbage");
        run = new Run(old.Dir);
        run.Click(Run.Start + "btnContinue");
        run.Wait(0.5f);
        run.Answer("确定");
        Assert.Equal("还原失败", run.HintText);
        run.Answer("确定");
        run.Wait(4);
        Assert.True(Run.Shown(Run.Start + "btnContinue"));
        Assert.False(Run.Shown(Run.Home + "Head"));
    }

    [Fact]
    public void BackKeyAsksOnceWhetherToQuit()
    {
        Run run = new Run();
        run.Do("key Escape");
        Assert.Equal("是否退出游戏", run.HintText);
        // A second Escape while the prompt is open adds no second prompt; one cancel clears it.
        run.Do("key Escape");
        run.Answer("取消");
        Assert.Null(run.HintText);
        Assert.False(Player.Quitted);
        run.Do("key Escape");
        run.Answer("确定");
        Assert.True(Player.Quitted);
    }

    [Fact]
    public void LosingFocusStopsTheClockAndRegainingItResumes()
    {
        Run run = Run.Guided();
        DateTime date = run.Play.GameTime();
        run.Do("focus off");
        // The fill is read as focus goes. After 30 unfocused seconds neither the date nor the fill
        // has moved, while 10 focused seconds bring a full day.
        float hour = Fill(Hours);
        run.Wait(30);
        Assert.Equal(date, run.Play.GameTime());
        Assert.Equal(hour, Fill(Hours));
        run.Do("focus on");
        run.Wait(10);
        Assert.Equal(date.AddDays(1), run.Play.GameTime());
        // at 1 HP the clock stays stopped; once he is better, the next focus resumes it
        run.Play.hospital.hosHp = 1;
        run.Do("focus off");
        run.Do("focus on");
        run.Play.hospital.hosHp = 1000;
        run.Do("focus off");
        run.Do("focus on");
        run.Wait(10);
        Assert.Equal(date.AddDays(2), run.Play.GameTime());
    }

    [Fact]
    public void FatherDyingEndsTheGameDeletesTheSaveAndStartsOver()
    {
        Run run = Run.Guided();
        // The father's HP would take many days to run out.
        run.Play.hospital.hosHp = 0;
        run.Wait(10);
        Assert.Equal("父亲因病去世了", run.HintText);
        DateTime date = run.Play.GameTime();
        run.Answer("了解");
        Assert.Equal("游戏结束", Title(run));
        // The save is gone once the game-over title shows, and the clock stays frozen through the
        // 20 seconds waited.
        Assert.False(File.Exists(SaveFile(run)));
        run.Wait(20);
        Assert.Equal(date, run.Play.GameTime());
        run.Answer("重新开始");
        run.Wait(4);
        Assert.True(Run.Shown(Run.Start + "btnStart"));
        // Restarting removes the bank copy too, so continue then reports that there is no save.
        Assert.False(File.Exists(SaveFile(run, "bank")));
        run.Click(Run.Start + "btnContinue");
        run.Wait(0.5f);
        Assert.Equal("没有读取到存档", run.HintText);
    }

    [Fact]
    public void TutorialTipsPauseTheClockAndTheGuideCountsItsFourSteps()
    {
        Run run = new Run();
        run.Click(Run.Start + "btnStart");
        // Fifteen seconds on the goal prompt leave the date at the start time.
        run.Wait(15);
        Assert.Equal("目标", Title(run));
        Assert.Equal(Unit.StartTime, run.Play.GameTime());
        float hour = Fill(Hours);
        run.Answer("确定");
        run.Wait(15);
        Assert.Equal(hour, Fill(Hours));
        Assert.Equal(Player.Find(Run.Company).transform.position, Player.Find(Tip).transform.position);
        // The guide step is 0 before the company tap, 1 after it, 2 on opening batch buy, 3 on
        // adding the first raw and 4 once bought, when the tip hides.
        Assert.Equal(0, run.Play.unLockManage.GetGuideStep());
        run.Click(Run.Company);
        Assert.Equal(1, run.Play.unLockManage.GetGuideStep());
        run.Wait(0.5f);
        Assert.Equal("帮助", Title(run));
        run.Answer("确定");
        Assert.Equal(Player.Find(Run.Page + "Buy/head/batchBuy").transform.position, Player.Find(Tip).transform.position);
        run.Click(Run.Page + "Buy/head/batchBuy");
        Assert.Equal(2, run.Play.unLockManage.GetGuideStep());
        run.Wait(0.5f);
        // cancelled by mistake and opened again: the guide comes back on +1, the clock still stopped
        hour = Fill(Hours);
        run.Click(Run.Info + "BuyRawPanel/btnCancel");
        run.Play.SatManage.products["1"].Add("2002"); // arranged: 拿铁 unlocked, a second raw to buy
        run.Wait(5);
        run.Click(Run.Page + "Buy/head/batchBuy");
        run.Wait(0.5f);
        // Adding to the second raw item, #2 among namesakes, leaves the guide at step 2; only the
        // first item's add1 moves it on.
        run.Click(Run.Info + "BuyRawPanel/Scroll View/Viewport/Content/BuyRawItem(Clone)#2/add1");
        Assert.Equal(2, run.Play.unLockManage.GetGuideStep());
        run.Wait(1);
        Assert.Equal(hour, Fill(Hours));
        run.Click(Run.Info + "BuyRawPanel/Scroll View/Viewport/Content/BuyRawItem(Clone)/add1");
        Assert.Equal(3, run.Play.unLockManage.GetGuideStep());
        run.Click(Run.Info + "BuyRawPanel/btnbuy");
        Assert.Equal(4, run.Play.unLockManage.GetGuideStep());
        Assert.False(Run.Shown(Tip));
        run.Wait(10);
        // Only after step 4 does the clock run, so 10 seconds bring exactly one day past the start
        // time.
        Assert.Equal(Unit.StartTime.AddDays(1), run.Play.GameTime());
    }

    static string Snapshot(PlayerInfo play)
    {
        // Joins the date, the money, each company's name, type, staff, line and house counts, the
        // stock and build saves and the messages into one string, so a single equality covers the
        // whole restored state.
        return string.Join("\n", new object[]
        {
            play.GameTime(),
            play.flowMoney,
            string.Join(";", play.companyManage.companies.Select(c => c.name + c.typeid + " staff " + c.GetAllStaff() + " lines " + c.industry.Count + " houses " + c.companyData.MaxBuild)),
            string.Join(";", play.stock.StockSave()),
            play.buildManage.Save(),
            string.Join(";", play.message.message),
        });
    }
}
