/*
 * Drives a guided game through the research panel and checks four things. Starting a research
 * charges the company's own money and shows a countdown. A start the company cannot afford is
 * refused with a hint, and that row stays at level 0. After the countdown's days the row shows
 * level 1, an upgrade button and its effect. A continued game whose save lost its first research
 * entry shows that row back at 0.
 */
using UnityEngine;
using UnityEngine.UI;
using EngineHost;
using Xunit;

public class ResearchTests
{
    private const string Panel = "GameCenter/ScienceAndTechnologyPanel(Clone)/";

    [Fact]
    public void ResearchIsPaidByTheCompanyAndRaisesItsLevelAfterItsDays()
    {
        Run run = Run.Guided();
        Company coffee = run.Play.companyManage.GetComById("1");
        run.Click(Run.Home + "Buttons/btnDevelopment");
        run.Answer("确定");
        run.Click(Panel + "KindListView/Viewport/Content/Item(Clone)");
        string speed = Row("烘焙工艺");
        Assert.Equal("烘焙工艺  0/5", run.Text(speed + "/Name"));
        Assert.Equal("开启", run.Text(speed + "/Button/Text"));
        double money = coffee.GetAllMoney();
        run.Click(speed + "/Button");
        // A band around 5000, rather than an exact figure, leaves room for money that changes
        // between the two reads.
        Assert.InRange(money - coffee.GetAllMoney(), 4900, 5100);
        Assert.Equal("剩余时间:3天", run.Text(speed + "/Maxlv"));

        coffee.UseMoney(coffee.GetAllMoney() - 1000); // arranged: the company's money spent down to 1000
        run.Click(Row("节能设备") + "/Button");
        Assert.Equal("公司资金不足，无法升级或开启", run.HintText);
        run.Answer("确定");
        Assert.Equal("节能设备  0/5", run.Text(Row("节能设备") + "/Name"));

        // Two days leave the research unfinished, and the third day ends the three-day countdown
        // shown above.
        run.Days(2);
        Assert.Equal("烘焙工艺  0/5", run.Text(Row("烘焙工艺") + "/Name"));
        run.Days(1);
        speed = Row("烘焙工艺");
        Assert.Equal("烘焙工艺  1/5", run.Text(speed + "/Name"));
        Assert.Equal("升级", run.Text(speed + "/Button/Text"));
        Assert.Equal("提升咖啡公司生产速度 10.0%", run.Text(speed + "/info"));

        run = Run.Continued(d => d.Satdata.Data.RemoveAt(0)); // a save without the first research
        run.Click(Run.Home + "Buttons/btnDevelopment");
        run.Answer("确定");
        run.Click(Panel + "KindListView/Viewport/Content/Item(Clone)");
        Assert.Equal("烘焙工艺  0/5", run.Text(Row("烘焙工艺") + "/Name"));
    }

    private static string Row(string name)
    {
        // Only active rows count, and the first whose name text starts with the given name wins,
        // since that text also carries the level, as in "烘焙工艺  0/5".
        Transform rows = Player.Find(Panel + "ScienceInfo/Scroll View/Viewport/Content").transform;
        for (int i = 0; i < rows.childCount; i++)
        {
            Transform row = rows.GetChild(i);
            if (row.gameObject.activeSelf && row.Find("Name").GetComponent<Text>().text.StartsWith(name))
            {
                return Run.PathOf(row);
            }
        }
        Assert.Fail("no research row " + name);
        return null;
    }
}
