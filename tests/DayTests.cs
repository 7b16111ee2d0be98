/*
 * Drives the game through whole and part days and checks the daily settlement against values read
 * before and after. Each test starts from a guided run and takes the first company, whose line
 * turns raws "1001" into product "2001" and whose shop sells that product. A test stops one side
 * by setting its staff to zero so the other side's effect can be measured alone. `run.Wait`
 * advances game hours and `run.Days` advances whole days. Expected money is rebuilt from the item
 * table's make cost and the player's current buy and sell prices.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MudTool;
using SaveDataPacket;
using Xunit;

public class DayTests
{
    /// <summary>
    /// Path of the header label that shows the day of the month; it reads "1" on a fresh guided
    /// run.
    /// </summary>
    private const string Day = Run.Home + "Head/Broad/Time/Day";

    /// <summary>
    /// Reads the "makecost" column of the item's row in the Item table; it is the money charged for
    /// each unit the line makes.
    /// </summary>
    private static float Cost(string item)
    {
        return MyConvert.StringToFloat(new XmlData("Item")[item]["makecost"]);
    }

    /// <summary>
    /// Clearing first makes the stock exactly `num`, whatever was held before.
    /// </summary>
    private static void SetStock(PlayerInfo play, string item, float num)
    {
        play.packet.ClearItem(item);
        play.packet.AddItem(item, num);
    }

    /// <summary>
    /// Takes the newest company-type message, so the check sees the latest warning even when older
    /// ones are logged.
    /// </summary>
    private static string LastCompanyMessage(PlayerInfo play)
    {
        return play.message.message.Last(m => m.Type == MessageType.Commpany).Content;
    }

    /// <summary>
    /// One day end runs the line over all raws, the shop over all product, pays wages, moves the
    /// date to 2 and writes the save file.
    /// </summary>
    [Fact]
    public void DayEndRunsLineAndShopPaysWagesRollsTheDateAndSaves()
    {
        Run run = Run.Guided();
        PlayerInfo play = run.Play;
        Company com = play.companyManage.companies[0];
        float raws = play.packet.getNum("1001");
        float made = play.packet.getNum("2001");
        float price = play.GetItemSellPrice("2001");
        double money = com.money;
        int staff = com.GetAllStaff();
        Assert.True(raws > 0);
        Assert.Equal("1", run.Text(Day));

        run.Days(1);

        Assert.Equal("2", run.Text(Day));
        Assert.Equal(0, play.packet.getNum("1001"));
        Assert.Equal(0, play.packet.getNum("2001"));
        // Every raw is made into product at its make cost, all product (old plus new) is sold, and
        // wages are paid. For example, with 10 raws, 5 made, cost 2, price 6 and 3 staff on wages
        // 4, money changes by -20 + 90 - 12 = +58.
        Assert.Equal(money - raws * Cost("2001") + (raws + made) * price - staff * com.staffs.Wages, com.money);
        // The save file is read back to check that the stored game time and company money match
        // the live ones.
        PlayerData save = ProtobufSerializer.DeSerialize(PlayerData.Parser, File.ReadAllText(Path.Combine(run.Dir, "SaveFile.sav")));
        Assert.Equal(play.GameTime(), save.NowTime.ToDateTime());
        Assert.Equal(com.money, save.Industry[0].Money);
    }

    /// <summary>
    /// The line makes raws into product until raws or money runs out, whichever comes first.
    /// </summary>
    [Fact]
    public void LineMakesSpeedTimesStaffADayFromRawsAndMoneyUntilEitherRunsOut()
    {
        Run run = Run.Guided();
        PlayerInfo play = run.Play;
        Company com = play.companyManage.companies[0];
        ProductLine line = (ProductLine)com.industry[0];
        // The shop is closed, so only the line moves the product stock.
        com.industry[1].SetStaffs(0);
        // A day passes before stock is set, so the checks start at the day's opening hour.
        run.Days(1);
        SetStock(play, "1001", 100);
        float made = play.packet.getNum("2001");
        double money = com.money;
        // Eight hours are expected to give 0.8 of a day's output, makeSpeed × line staff. The +1
        // in the range allows for truncating to int. For example, speed 10 and 3 staff give 24 or
        // 25 units.
        run.Wait(8);
        made = play.packet.getNum("2001") - made;
        int eightTenths = (int)(line.makeSpeed * line.GetStaffNum() * 0.8f);
        Assert.InRange(made, eightTenths, eightTenths + 1);
        // Each unit made uses one raw and charges one make cost.
        Assert.Equal(100 - made, play.packet.getNum("1001"));
        Assert.Equal(money - made * Cost("2001"), com.money);

        // With only 6 raws, five hours would make more than 6 units, so the line stops at exactly
        // 6 and the raws reach 0.
        SetStock(play, "1001", 6);
        made = play.packet.getNum("2001");
        run.Wait(5);
        Assert.Equal(0, play.packet.getNum("1001"));
        Assert.Equal(6, play.packet.getNum("2001") - made);

        run.Days(1);
        SetStock(play, "1001", 100);
        // Money for seven units only.
        com.money = 7 * Cost("2001");
        made = play.packet.getNum("2001");
        run.Wait(5);
        Assert.Equal(7, play.packet.getNum("2001") - made);
        Assert.Equal(93, play.packet.getNum("1001"));
        Assert.Equal(0, com.money);
    }

    /// <summary>
    /// When no raws are in stock, a managed line buys what it needs at the company's discounted buy
    /// price while it makes each unit.
    /// </summary>
    [Fact]
    public void ManagedLineBuysMissingRawsAtTheCompanyBuyPriceWithTheBonusOnce()
    {
        Run run = Run.Guided();
        // Eleven days pass before a manager is hired, the same advance the manager and talent
        // tests use.
        run.Days(11);
        PlayerInfo play = run.Play;
        Company com = play.companyManage.companies[0];
        ProductLine line = (ProductLine)com.industry[0];
        // A hired manager with a 5% raw-purchase cut runs the line, appointed by his row.
        ManagerData boss = new ManagerData { Id = "1" };
        play.managers.SetManagerSkillInfo(boss);
        boss.Value = 5;
        play.collect.AddItem(boss.Likeid, 1);
        play.managers.OfficeManager(boss);
        // The manager is appointed through the company page UI, by clicking his row in the manager
        // list.
        run.Click(Run.Company);
        run.Wait(0.3f);
        run.Appoint("SetManagersItem(Clone)");
        // The shop is closed and no raws are in stock.
        com.industry[1].SetStaffs(0);
        play.packet.ClearItem("1001");
        run.Days(1);
        float price = play.GetItemBuyPrice("1001", com.typeid);
        // The company-type price must be lower than the general buy price, which proves the
        // manager's cut applies.
        Assert.True(price < play.GetItemBuyPrice("1001"));
        float made = play.packet.getNum("2001");
        double money = com.money;
        run.Wait(8);
        made = play.packet.getNum("2001") - made;
        Assert.True(made > 20);
        Assert.Equal(0, play.packet.getNum("1001"));
        // Each unit costs needitem[0].Num raws at the discounted price plus the make cost. For
        // example, 24 units needing 1 raw at 9.5 with cost 2 charge 24 × 11.5 = 276. The 0.01
        // tolerance absorbs float rounding.
        double expected = money - made * (line.needitem[0].Num * price + Cost("2001"));
        Assert.InRange(com.money, expected - 0.01, expected + 0.01);
    }

    /// <summary>
    /// The shop sells sellSpeed × shop staff a day at the current sell price until stock runs out.
    /// </summary>
    [Fact]
    public void ShopSellsSpeedTimesStaffADayAtTheSellPriceWhileStockLasts()
    {
        Run run = Run.Guided();
        PlayerInfo play = run.Play;
        Company com = play.companyManage.companies[0];
        Market shop = (Market)com.industry[1];
        // The line is stopped, so only the shop moves the product stock.
        com.industry[0].SetStaffs(0);
        run.Days(1);
        SetStock(play, "2001", 100);
        float price = play.GetItemSellPrice("2001");
        double money = com.money;
        run.Wait(8);
        float sold = 100 - play.packet.getNum("2001");
        // The same 0.8 rule as the line applies, using the shop's staff count from its data.
        int eightTenths = (int)(shop.sellSpeed * shop.GetData().Staffs.Num * 0.8f);
        Assert.InRange(sold, eightTenths, eightTenths + 1);
        Assert.Equal(money + sold * price, com.money);

        run.Days(1);
        SetStock(play, "2001", 3);
        // The price is read again after the day change, because sell prices are rerolled each day.
        price = play.GetItemSellPrice("2001");
        money = com.money;
        // With only 3 units, five hours sell everything, so income is exactly 3 × price.
        run.Wait(5);
        Assert.Equal(0, play.packet.getNum("2001"));
        Assert.Equal(money + 3 * price, com.money);
    }

    /// <summary>
    /// Wages are charged on every staff member, and staff above the company's room capacity are
    /// then removed, idle ones first.
    /// </summary>
    [Fact]
    public void WagesPayEveryStaffDailyThenStaffBeyondTheRoomsLeaveIdleFirst()
    {
        Run run = Run.Guided();
        PlayerInfo play = run.Play;
        Company com = play.companyManage.companies[0];
        // No raws or products, so wages are the only charge; eight idle staff more than the rooms hold.
        play.packet.ClearItem("1001");
        play.packet.ClearItem("2001");
        // Eight more idle staff push the total above GetCanStaffs.
        com.SetStaffs(com.staffs.Num + 8);
        int staff = com.GetAllStaff();
        Assert.True(staff > com.GetCanStaffs());
        double money = com.money;

        run.Days(1);
        Assert.Equal(money - staff * com.staffs.Wages, com.money);
        Assert.Equal(com.GetCanStaffs(), com.GetAllStaff());
        // The excess is taken from the eight idle staff. For example, with room for 10 and 14 in
        // total, 4 leave and 8 - 4 = 4 idle staff remain.
        Assert.Equal(8 - (staff - com.GetCanStaffs()), com.staffs.Num);

        money = com.money;
        run.Days(1);
        // On the second day only the staff who remain are paid.
        Assert.Equal(money - com.GetCanStaffs() * com.staffs.Wages, com.money);
    }

    /// <summary>
    /// The first day that ends in negative money only warns. The next day's charge bankrupts the
    /// company.
    /// </summary>
    [Fact]
    public void NegativeFundsWarnThenTheNextChargeBankruptsClearingStaffRawsAndProducts()
    {
        Run run = Run.Guided();
        PlayerInfo play = run.Play;
        Company com = play.companyManage.companies[0];
        // Everyone idle, both of the company's raws and its product in stock, 100 left.
        com.industry[0].SetStaffs(0);
        com.industry[1].SetStaffs(0);
        play.packet.AddItem("1001", 5);
        play.packet.AddItem("1003", 5);
        play.packet.AddItem("2001", 5);
        com.money = 100;
        int staff = com.GetAllStaff();

        run.Days(1);
        // 100 less the day's wages goes negative, which triggers the warning message.
        Assert.Equal(100 - staff * com.staffs.Wages, com.money);
        Assert.Equal("咖啡公司资金已为负数，请尽快注资", LastCompanyMessage(play));
        // The second raw "1003" is untouched while the company still exists.
        Assert.Equal(5, play.packet.getNum("1003"));

        run.Days(1);
        // On bankruptcy, money is reset to 0, all staff are removed, and both raws and the product
        // are cleared.
        Assert.Equal(0, com.money);
        Assert.Equal(0, com.GetAllStaff());
        Assert.Equal("咖啡公司资金耗尽，宣告破产", LastCompanyMessage(play));
        foreach (string item in new[] { "1001", "1003", "2001" })
        {
            Assert.Equal(0, play.packet.getNum(item));
        }
    }

    /// <summary>
    /// Once a manager's year comes round, he takes one liked collectible or leaves on that same
    /// day.
    /// </summary>
    [Fact]
    public void PastManagerDaysEachManagerTakesOneLikedCollectibleOrLeavesTheSameDay()
    {
        Run run = Run.Guided();
        run.Days(11);
        PlayerInfo play = run.Play;
        ManagerManage managers = play.managers;
        // Four managers hired today, with two of their liked collectibles to spare.
        for (int i = 0; i < 4; i++)
        {
            // Four random managers are hired. Each is given his liked collectible to pay for the
            // hire, and the check after the first day shows these are used up.
            ManagerData hire = managers.RandManager();
            play.collect.AddItem(hire.Likeid, 1);
            managers.OfficeManager(hire);
        }
        string like = managers.managers[0].Likeid;
        // The check requires all four to share one liked collectible, so the two spare items cover
        // only two of them.
        Assert.All(managers.managers, m => Assert.Equal(like, m.Likeid));
        play.collect.AddItem(like, 2);
        // hired a year less a day ago (喜好 x1/年)
        foreach (ManagerData m in managers.managers)
        {
            // LastTime is set 364 days back, so the year completes after the second day, not the
            // first.
            m.LastTime = ToolExent.toSaveTime(play.GameTime().AddDays(-364));
        }
        run.Days(1);
        Assert.Equal(4, managers.managers.Count);
        // After one day nobody has reached a full year, so all four stay and both spare
        // collectibles remain.
        Assert.Equal(2, play.GetCollectNum(like));

        run.Days(1);
        Assert.Equal(2, managers.managers.Count);
        Assert.Equal(0, play.GetCollectNum(like));
        // The two who were paid get LastTime reset to today, and the two without a collectible
        // leave with a "离开公司" message.
        Assert.All(managers.managers, m => Assert.Equal(play.GameTime(), m.LastTime.ToDateTime()));
        Assert.Equal(2, play.message.message.Count(m => m.Type == MessageType.Manager && m.Content.EndsWith("离开公司")));

        run.Days(1);
        // With LastTime reset, no further payment is due on the third day.
        Assert.Equal(2, managers.managers.Count);
    }

    /// <summary>
    /// Over six days, each item's buy and sell prices stay within the ranges in its table row. The
    /// spread shows the change since the day before.
    /// </summary>
    [Fact]
    public void EveryPricedItemRerollsDailyWithinItsItemRangeAndShowsTheChange()
    {
        Run run = Run.Guided();
        PlayerInfo play = run.Play;
        XmlData items = new XmlData("Item");
        Dictionary<string, float> last = new Dictionary<string, float>();
        bool moved = false;
        for (int day = 0; day < 6; day++)
        {
            foreach (Dictionary<string, string> row in items.dataList)
            {
                string id = row["id"];
                float buy = play.GetItemBuyPrice(id);
                float sell = play.GetItemSellPrice(id);
                AssertInItemRange(row["buyprice"], buy);
                AssertInItemRange(row["sellprice"], sell);
                // The buy price is shown when the item has one; otherwise the sell price is shown.
                float shown = buy != -1 ? buy : sell;
                if (last.ContainsKey(id))
                {
                    // The spread must equal today's shown price minus yesterday's shown price.
                    Assert.Equal(shown - last[id], play.GetItemSpread(id));
                    // At least one price must change across the five rerolls, so a frozen table
                    // fails.
                    moved |= shown != last[id];
                }
                last[id] = shown;
            }
            run.Days(1);
        }
        Assert.True(moved);
    }

    /// <summary>
    /// A range of "-1" means the item has no such price, and the price must be -1 too. Any other
    /// range is "low;high" in integers, with both ends included.
    /// </summary>
    private static void AssertInItemRange(string range, float price)
    {
        if (range == "-1")
        {
            Assert.Equal(-1, price);
            return;
        }
        string[] ends = range.Split(';');
        Assert.InRange(price, MyConvert.StringToInt(ends[0]), MyConvert.StringToInt(ends[1]));
    }

    /// <summary>
    /// Each day a stock's price is rerolled inside the "stockprice" range of its DefaultCom row and
    /// appended to a history capped at seven entries.
    /// </summary>
    [Fact]
    public void StockPricesMoveDailyWithinTheirRangeKeepingSevenDaysOfHistory()
    {
        Run run = Run.Guided();
        PlayerInfo play = run.Play;
        XmlData config = new XmlData("DefaultCom");
        // Six days pass first, so the history is already full before the checked days.
        run.Days(6);
        for (int day = 0; day < 8; day++)
        {
            // The history is copied before the day passes, because the check compares against the
            // older list.
            List<List<float>> before = play.stock.GetAllStock().Select(s => s.history.ToList()).ToList();
            run.Days(1);
            for (int i = 0; i < before.Count; i++)
            {
                StockInfo s = play.stock.GetAllStock()[i];
                string[] range = config[s.id]["stockprice"].Split(';');
                Assert.InRange(s.sellPrice, MyConvert.StringToInt(range[0]), MyConvert.StringToInt(range[1]));
                // For example, a history of [a..g] plus a new price h must become [b..h].
                Assert.Equal(before[i].Append(s.sellPrice).TakeLast(7), s.history);
            }
        }
    }
}
