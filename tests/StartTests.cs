using EngineHost;
using MudTool;
using Xunit;

public class StartTests
{
    [Fact]
    public void LaunchLoadsTheTablesAndShowsTheStartScreen()
    {
        Run run = new Run();
        Assert.Equal("当前版本:" + Unit.vision + "_", run.Text(Run.Start + "vision"));
        foreach (string table in new[] { "Item", "Company", "DefaultCom", "Stocktech", "Event", "Msg", "Tech", "DefaultValue", "House", "Auction", "Manager", "Skill", "Hosevent", "Hosfee", "Hosstatus", "Hostech", "Unlock", "FirstUse" })
        {
            Assert.True(new XmlData(table).Count > 0, table);
        }
        Assert.True(Run.Shown(Run.Start + "btnStart"));
    }
}
