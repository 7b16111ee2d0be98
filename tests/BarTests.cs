/*
 * Drives the bar's two ad rewards through the UI of a guided run. Clicking an item's button pays
 * its reward and switches the label to the cooling text until the period ends. Run.Days then moves
 * the calendar on so the next period's reward can be claimed.
 */
using Xunit;

public class BarTests
{
    private const string Money = "GameCenter/BarPanel(Clone)/Scroll View/Viewport/Content/BarItem(Clone)";
    private const string Hp = "GameCenter/BarPanel(Clone)/Scroll View/Viewport/Content/BarItem(Clone)#2";

    [Fact]
    public void MoneyAdPaysOnceAWeekAndCoolsDownUntilTheNextWeek()
    {
        Run run = Run.Guided();
        run.Click(Run.Home + "Head/Box");
        Assert.Equal("观看广告可以获得少量资金\n金额：400", run.Text(Money + "/Accuracy"));
        Assert.Equal("观看", run.Text(Money + "/Button/Text"));
        double money = run.Play.GetAllUseMoney();
        // The first week pays 400, so total use money rises by exactly 400, and a second click
        // while cooling adds nothing.
        run.Click(Money + "/Button");
        Assert.Equal(money + 400, run.Play.GetAllUseMoney());
        Assert.Equal("冷却中", run.Text(Money + "/Button/Text"));
        run.Click(Money + "/Button");
        Assert.Equal(money + 400, run.Play.GetAllUseMoney());
        run.Wait(4);
        // The head shows money in 万 (10,000), so 10.04万 reads as 100,400.
        Assert.Equal("10.04万", run.Text(Run.Home + "Head/Box/lab2/NowMoney"));

        run.Days(7);
        run.Click(Run.Home + "Buttons/btnBar");
        Assert.Equal("观看", run.Text(Money + "/Button/Text"));
        // After seven days the offer doubles to 800, so the running total becomes money + 400 +
        // 800 = money + 1200.
        Assert.Equal("观看广告可以获得少量资金\n金额：800", run.Text(Money + "/Accuracy"));
        run.Click(Money + "/Button");
        Assert.Equal(money + 1200, run.Play.GetAllUseMoney());

        // A continued save whose reward list is empty must still offer the ad rather than treat it
        // as cooling.
        run = Run.Continued(d => d.AwardData.Data.Clear()); // a save without the reward list
        run.Click(Run.Home + "Head/Box");
        Assert.Equal("观看", run.Text(Money + "/Button/Text"));
    }

    [Fact]
    public void FirstAidAdRestoresTwentyHpCappedAtMaxOnceAMonth()
    {
        Run run = Run.Guided();
        run.Click(Run.Home + "Buttons/btnBar");
        // Right after the start the +20 is capped, so HP must read exactly 1000.
        run.Click(Hp + "/Button");
        Assert.Equal(1000, run.Play.hospital.hosHp);
        Assert.Equal("冷却中", run.Text(Hp + "/Button/Text"));

        // From day 7 the father loses at least 2 HP a day, so by February he is well below 980.
        run.Days(31);
        run.Click(Run.Home + "Buttons/btnBar");
        Assert.Equal("观看", run.Text(Hp + "/Button/Text"));
        int hp = run.Play.hospital.hosHp;
        // After a month the button reopens and HP is low enough for the full 20 to apply without
        // reaching the cap.
        run.Click(Hp + "/Button");
        Assert.Equal(hp + 20, run.Play.hospital.hosHp);
        Assert.Equal("冷却中", run.Text(Hp + "/Button/Text"));
    }
}
