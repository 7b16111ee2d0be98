/*
 * Checks the home screen: the section tabs, the header's date, hour bar and money labels, the
 * message ticker and its log, and the popup notices. Each test drives the UI from a guided run
 * with clicks and game-time waits, then reads labels and visibility by scene path. The `Notices`
 * helper steps the clock an hour at a time and drains every popup it meets, so a test can collect
 * the notices raised over several days.
 */
using System.Collections.Generic;
using EngineHost;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    private const string Tabs = Run.Home + "Buttons/";
    private const string Log = "GameCenter/MessagePanel(Clone)";

    [Fact]
    public void TabsSwitchSectionsAndTheMoneyBoxOpensTheBar()
    {
        Run run = Run.Guided();
        string[] tabs = { "btnCompany", "btnStock", "btnDevelopment", "btnBar", "btnInvest" };
        string[] panels = { "CommpanyList", "HospitalPanel", "ScienceAndTechnologyPanel", "BarPanel", "InvestPanel" };
        // The tabs are clicked in reverse order. A first visit can raise a confirmation hint,
        // which is answered before the check.
        for (int i = tabs.Length - 1; i >= 0; i--)
        {
            run.Click(Tabs + tabs[i]);
            if (run.HintText != null)
            {
                run.Answer("确定");
            }
            for (int j = 0; j < tabs.Length; j++)
            {
                // Only the clicked tab's panel and its highlight image may be visible; every other
                // tab's panel and image must be hidden.
                Assert.Equal(i == j, Run.Shown("GameCenter/" + panels[j] + "(Clone)"));
                Assert.Equal(i == j, Run.Shown(Tabs + tabs[j] + "/Image"));
            }
        }
        // The money box in the header opens the bar section and highlights its tab, just as its
        // tab button does.
        run.Click(Run.Home + "Head/Box");
        Assert.True(Run.Shown("GameCenter/BarPanel(Clone)"));
        Assert.False(Run.Shown("GameCenter/CommpanyList(Clone)"));
        Assert.True(Run.Shown(Tabs + "btnBar/Image"));
    }

    [Fact]
    public void HeaderRollsTheDateFillsTheHourBarAndFollowsMoney()
    {
        Run run = Run.Guided();
        Assert.Equal("1", run.Text(Run.Home + "Head/Broad/Time/Day"));
        Assert.Equal("9：00", run.Text(Run.Home + "Head/Broad/labTimeB"));
        run.Wait(5);
        // Wait counts in game hours: five hours take 9:00 to 14:00.
        Assert.Equal("14：00", run.Text(Run.Home + "Head/Broad/labTimeB"));
        Assert.InRange(Player.Find(Run.Home + "Head/Broad/progress").GetComponent<Image>().fillAmount, 0.5f, 0.6f);
        run.Days(1);
        Assert.Equal("2", run.Text(Run.Home + "Head/Broad/Time/Day"));
        Assert.Equal("1", run.Text(Run.Home + "Head/Broad/Time/Month"));
        Assert.Equal("2018", run.Text(Run.Home + "Head/Broad/Time/Year"));

        run.Click(Run.Company);
        run.Wait(0.3f);
        // The company page's "btnInto" popup is confirmed, raised twice with Add1, then accepted.
        // The header's NowMoney label then reads 8.00万.
        run.Click(Run.Page + "Com/btnInto");
        run.Answer("确定");
        run.Click("GameCenter/ChangeValuePanel(Clone)/Add1");
        run.Click("GameCenter/ChangeValuePanel(Clone)/Add1");
        run.Click("GameCenter/ChangeValuePanel(Clone)/OK");
        run.Wait(4);
        Assert.Equal("8.00万", run.Text(Run.Home + "Head/Box/lab2/NowMoney"));
        // AllMoney shows the company's money in the same unit format with two decimals.
        Assert.Equal(run.Play.companyManage.companies[0].money.ToUnitString("F2"), run.Text(Run.Home + "Head/Box/lab1/AllMoney"));
        Assert.True(run.Play.companyManage.companies[0].money > 30000);

        // tens of millions, then a change below a hundredth of it: both labels still reach it
        run.Do("focus off");
        run.Play.companyManage.companies[0].GetMoney(5e7);
        run.Play.GetMoney(5e7);
        run.Wait(5);
        run.Play.GetMoney(150);
        run.Wait(0.5f);
        run.Play.companyManage.companies[0].GetMoney(150);
        run.Wait(1);
        // The small later changes must still reach both labels after the large amounts have
        // settled.
        Assert.Equal(run.Play.flowMoney.ToUnitString("F2"), run.Text(Run.Home + "Head/Box/lab2/NowMoney"));
        Assert.Equal(run.Play.fixedMoney.ToUnitString("F2"), run.Text(Run.Home + "Head/Box/lab1/AllMoney"));
    }

    [Fact]
    public void TickerShowsTheNewestMessageAndOpensTheLog()
    {
        Run run = Run.Guided();
        run.Days(4);
        string newest = "2018/1/5:[系统]我的房产开放了，可以把房产分配给公司";
        // The ticker shows the first 27 characters of the newest message followed by seven dots.
        Assert.Equal(newest.Substring(0, 27) + ".......", run.Text(Run.Home + "RollLabel/label"));
        run.Click(Run.Home + "RollLabel");
        run.Wait(0.3f);
        Assert.True(Run.Shown(Log));
        Assert.Equal(newest, run.Text(Log + "/Scroll View/Viewport/Content/Text(Clone)"));
        // The log lists the newest message first; "#2" is the second row.
        Assert.Equal("2018/1/4:[系统]售楼处开放了，去投资页面看看吧", run.Text(Log + "/Scroll View/Viewport/Content/Text(Clone)#2"));
        // Clicking the panel's mask closes the log.
        run.Click(Run.PathOf(GameCenter.Single.messagePanel.mask.transform));
        run.Wait(0.3f);
        Assert.False(Run.Shown(Log));
    }

    /// <summary>
    /// Events pop up notices. House-listing notices appear only once the toggle in the build panel
    /// is turned on, but they are logged either way.
    /// </summary>
    [Fact]
    public void NoticesPopForEventsAndTheHouseToggleDecidesListingNotices()
    {
        Run run = Run.Guided();
        run.Play.companyManage.companies[0].money = 100; // arranged: too little left for the day's wages
        run.Play.hospital.hosHp = 150; // arranged: the father's HP below a fifth
        List<string> shown = Notices(run, 8);
        Assert.Contains("咖啡公司资金已为负数，请尽快注资", shown);
        Assert.Contains("父亲身体十分虚弱，请尽快治疗", shown);
        Assert.DoesNotContain("新的楼盘开售了，去售楼处看看吧", shown);
        Assert.Contains(run.Play.message.message, m => MessageManage.MessageToString(m) == "2018/1/8:[房产]新的楼盘开售了");
        Assert.Contains(run.Play.message.message, m => MessageManage.MessageToString(m) == "2018/1/2:[医院]父亲身体十分虚弱，请尽快治疗");

        run.Click(Tabs + "btnInvest");
        run.Click("GameCenter/InvestPanel(Clone)/Buttons/Scroll View/Viewport/Content/BtnBuyBuild");
        run.Answer("确定");
        run.Click("GameCenter/InvestPanel(Clone)/BuildPanel/Toggle");
        // After the toggle is clicked, the listing notice appears within the next seven days.
        Assert.Contains("新的楼盘开售了，去售楼处看看吧", Notices(run, 7));
    }

    /// <summary>
    /// Advances one game hour at a time until `days` days have passed, answering and recording
    /// every hint that is open after each step.
    /// </summary>
    private static List<string> Notices(Run run, int days)
    {
        List<string> shown = new List<string>();
        System.DateTime end = run.Play.GameTime().AddDays(days);
        while (run.Play.GameTime() < end)
        {
            run.Wait(1);
            while (run.HintText != null)
            {
                shown.Add(run.HintText);
                run.Answer("了解");
            }
        }
        return shown;
    }
}
