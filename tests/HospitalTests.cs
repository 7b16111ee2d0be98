/*
 * Checks the hospital panel: the father's health, the monthly bill settled on the 5th, medicine,
 * surgery and facility upgrades. Every test opens the panel through the btnStock tab of a guided
 * run, advances days, and reads labels and hints by path. The bill and the isPay flag link the
 * steps: medicine and surgery are added to the current month's bill, and both are refused while
 * last month's bill is unpaid.
 */
using Xunit;

public class HospitalTests
{
    private const string Panel = "GameCenter/HospitalPanel(Clone)/";

    /// <summary>
    /// The first visit raises a confirmation hint, which is answered before the panel is used.
    /// </summary>
    private static Run OpenHospital()
    {
        Run run = Run.Guided();
        run.Click(Run.Home + "Buttons/btnStock");
        run.Answer("确定");
        return run;
    }

    [Fact]
    public void HospitalShowsTheFathersConditionAndChargesLastMonthsBillOnTheFifth()
    {
        Run run = OpenHospital();
        Assert.Equal("1000/1000", run.Text(Panel + "Progress/hpB"));
        Assert.Equal("病情暂时稳定，7天后开始住院治疗", run.Text(Panel + "state"));
        Assert.Equal("0(2018年1月账单)", run.Text(Panel + "Money"));
        Assert.Equal("5000/次(恢复100点)", run.Text(Panel + "operation"));
        Assert.Equal("1000/次(延缓5天)", run.Text(Panel + "medcine"));

        // Eight days take the date past the seven-day stable period, so the illness worsens and
        // the bill starts to grow.
        run.Days(8);
        Assert.Equal("996/1000", run.Text(Panel + "Progress/hpB"));
        Assert.Equal("病情缓慢恶化中", run.Text(Panel + "state"));
        Assert.Equal("1000(2018年1月账单)", run.Text(Panel + "Money"));

        double money = run.Play.GetAllUseMoney();
        // Twenty-six more days reach 4 February, when January's bill stands at 1.25万. The next
        // day, the 5th, 12500 is taken from usable money and the label moves to February's bill.
        run.Days(26);
        Assert.Equal("1.25万(2018年1月账单)", run.Text(Panel + "Money"));
        run.Days(1);
        Assert.Equal(money - 12500, run.Play.GetAllUseMoney());
        Assert.Equal("2000(2018年2月账单)", run.Text(Panel + "Money"));
    }

    [Fact]
    public void MedicineCalmsAWorseningIllnessAndIsRefusedWhenStableOrUnpaid()
    {
        Run run = OpenHospital();
        // Medicine is refused while the condition is stable.
        run.Click(Panel + "BtnMedcine");
        Assert.Equal("当前状态下无法进行药物治疗", run.HintText);
        run.Answer("确定");

        run.Days(7);
        run.Click(Panel + "BtnMedcine");
        Assert.Equal("药物起效，病情暂时平稳", run.Text(Panel + "state"));
        // The medicine charge goes onto the month's bill, not personal money, and each use
        // shortens the delay it gives from 5 days to 4.
        Assert.Equal("1500(2018年1月账单)", run.Text(Panel + "Money"));
        Assert.Equal("1000/次(延缓4天)", run.Text(Panel + "medcine"));

        run.Play.hospital.isPay = false; // arranged: last month's bill unpaid, which takes until the 5th of next month
        run.Click(Panel + "BtnMedcine");
        Assert.Equal("请先结算上月帐单", run.HintText);
        run.Answer("确定");
        // The refused dose leaves the bill total unchanged at 1500.
        Assert.Equal(1500, run.Play.hospital.totalMoney);
    }

    [Fact]
    public void SurgeryRestoresHealthAfterItsDaysAndIsRefusedWhenStableOrUnpaid()
    {
        Run run = OpenHospital();
        // Surgery is refused while stable, just like medicine.
        run.Click(Panel + "BtnOperation");
        Assert.Equal("当前状态下无法进行手术治疗", run.HintText);
        run.Answer("确定");

        run.Days(7);
        run.Click(Panel + "BtnOperation");
        Assert.Equal("正在手术中，3天后结束", run.Text(Panel + "state"));
        // The 5000 operation fee is also added to the month's bill.
        Assert.Equal("5500(2018年1月账单)", run.Text(Panel + "Money"));

        // No worsening can fall before day 17, so the surgery succeeds: 994 + 100, capped at 1000, less the day's 2.
        run.Days(3);
        Assert.Equal("病情缓慢恶化中", run.Text(Panel + "state"));
        Assert.Equal("998/1000", run.Text(Panel + "Progress/hpB"));

        run.Play.hospital.isPay = false; // arranged: last month's bill unpaid, which takes until the 5th of next month
        run.Click(Panel + "BtnOperation");
        Assert.Equal("请先结算上月帐单", run.HintText);
        run.Answer("确定");
        // The refused surgery leaves the hospital state as it was.
        Assert.Equal("3", run.Play.hospital.State);
    }

    [Fact]
    public void HospitalUpgradeIsPaidFromPersonalMoneyAndTakesEffectAfterItsDays()
    {
        Run run = OpenHospital();
        // The first upgrade row is the nursing equipment, costing 1万.
        string care = Panel + "Scroll View/Viewport/Content/item(Clone)";
        Assert.Equal("护理设备", run.Text(care + "/name"));
        Assert.Equal("花费:1万", run.Text(care + "/name/money"));
        double money = run.Play.GetAllUseMoney();
        run.Click(care + "/Button");
        // Upgrades are paid from personal money at once and take three days to finish.
        Assert.Equal(money - 10000, run.Play.GetAllUseMoney());
        Assert.Equal("剩余时间:3天", run.Text(care + "/Maxlv"));

        run.Play.UseMoney(run.Play.GetAllUseMoney() - 1000); // arranged: personal money spent down to 1000
        string revive = Panel + "Scroll View/Viewport/Content/item(Clone)#4";
        Assert.Equal("研究", run.Text(revive + "/Button/Text"));
        run.Click(revive + "/Button");
        Assert.Equal("个人资金不足，无法升级或开启", run.HintText);
        // When personal money is short, the refusal offers a way to get more, and it leads to the
        // bar panel.
        run.Answer("前往获取");
        Assert.True(Run.Shown("GameCenter/BarPanel(Clone)/Scroll View"));

        run.Days(3);
        run.Click(Run.Home + "Buttons/btnStock");
        Assert.Equal("升级", run.Text(care + "/Button/Text"));
        // After three days the upgrade has taken effect, and the cost of both rows has doubled to
        // 2万.
        Assert.Equal(1, run.Play.hospital.hosDown);
        Assert.Equal("花费:2万", run.Text(care + "/name/money"));
        Assert.Equal("花费:2万", run.Text(revive + "/name/money"));
        run.Play.GetMoney(20000);
        run.Click(care + "/Button");
        // Adding exactly 20000 and upgrading again returns money to 1000, so the charge was
        // exactly 20000.
        Assert.Equal(1000, run.Play.GetAllUseMoney());
    }
}
