/*
 * Checks the investment section: locked buttons, stock trading, horse betting, houses, auctions,
 * the storeroom and talent hiring. The helpers open a sub-panel, work the number popup and read
 * button state, and each test follows a guided run forward by whole days until its feature is
 * open. Many tests spend personal money down while a popup is open, to show that the check happens
 * when OK is pressed. Repeated rows are reached by path, with "#n" selecting the nth row of the
 * same name.
 */
using System;
using EngineHost;
using UnityEngine.UI;
using Xunit;

public class InvestTests
{
    private const string P = "GameCenter/InvestPanel(Clone)/";
    private const string Menu = P + "Buttons/Scroll View/Viewport/Content/";
    private const string Pop = "GameCenter/ChangeValuePanel(Clone)/";
    private const string Stocks = P + "StockPanel/StockList/Scroll View/Viewport/Content/StockItem(Clone)";
    private const string Builds = P + "BuildPanel/Scroll View/Viewport/Content/BuildItem(Clone)";
    private const string Lots = P + "AuctionPanel/Scroll View/Viewport/Content/AuctionItem(Clone)";
    private const string Slots = P + "ChangeSllot/Scroll View/Viewport/Content/item(Clone)";
    private const string Talents = P + "ManagerPanel/Scroll View/Viewport/Content/ManagerPanel(Clone)";

    /// <summary>
    /// The first row has no suffix; later rows get "#2", "#3" and so on.
    /// </summary>
    private static string Nth(string row, int n)
    {
        return n == 1 ? row : row + "#" + n;
    }

    private static void Open(Run run, string button)
    {
        run.Click(Run.Home + "Buttons/btnInvest");
        run.Wait(0.3f);
        run.Click(Menu + button);
        run.Wait(0.3f);
        // A hint is answered only when its header reads "帮助", so other hints stay open for the
        // test to check.
        if (run.HintText != null && run.Text(Run.Hint + "Hand") == "帮助")
        {
            run.Answer("确定");
        }
    }

    /// <summary>
    /// Opens a number popup from `opener`, then presses the chosen add button `adds` times.
    /// </summary>
    private static void Choose(Run run, string opener, int adds, string add = "Add1")
    {
        run.Click(opener);
        run.Wait(0.3f);
        for (int i = 0; i < adds; i++)
        {
            run.Click(Pop + add);
        }
    }

    private static bool Interactable(string path)
    {
        return Player.Find(path).GetComponent<Button>().IsInteractable();
    }

    [Fact]
    public void LockedInvestButtonsShowTheirOpeningDateAndRefuse()
    {
        Run run = Run.Guided();
        run.Click(Run.Home + "Buttons/btnInvest");
        run.Wait(0.3f);
        // Until the opening date, the masked horse button shows that date and only answers with a
        // hint.
        Assert.Equal("将于2018年1月8日开放", run.Text(Menu + "BtnHorse/mask/Text"));
        run.Click(Menu + "BtnHorse");
        Assert.Equal("赛马场--将于2018年1月8日开放", run.HintText);
        run.Answer("确定");
        Assert.False(Run.Shown(P + "PlayHoursPanel"));
        run.Days(7);
        Assert.False(Run.Shown(Menu + "BtnHorse/mask"));
        run.Click(Menu + "BtnHorse");
        Assert.True(Run.Shown(P + "PlayHoursPanel"));
        // On the horse panel, the BtnStock menu button is hidden.
        Assert.False(Run.Shown(Menu + "BtnStock"));
    }

    [Fact]
    public void StocksAreListedBoughtAndSoldWithinMoneyAndHoldings()
    {
        Run run = Run.Guided();
        run.Days(6);
        Open(run, "BtnStock");
        Assert.Equal("豆香咖啡", run.Text(Stocks + "/name"));
        Assert.Equal((run.Play.stock.GetTodayAverage() * 100).ToString("F2") + "%", run.Text(P + "StockPanel/StockList/Head/ratio"));
        run.Click(Stocks);
        StockInfo stock = run.Play.stock.GetAllStock()[0];
        Assert.Equal("最新价:" + stock.sellPrice.ToString("F1"), run.Text(P + "StockPanel/StockInfo/Now"));
        double money = run.Play.GetAllUseMoney();
        // One press of Add1 buys 100 shares, at a cost of 100 × sellPrice.
        Choose(run, P + "StockPanel/StockInfo/buy", 1);
        run.Click(Pop + "OK");
        run.Wait(0.3f);
        Assert.Equal(100, stock.haveNum);
        Assert.Equal(money - 100 * stock.sellPrice, run.Play.GetAllUseMoney(), 2);
        Assert.StartsWith("持有量:100(", run.Text(P + "StockPanel/StockInfo/have"));
        // Add10 asks for more than the 100 shares held, so the popup clamps its number to 100.
        Choose(run, P + "StockPanel/StockInfo/sell", 1, "Add10");
        Assert.Equal("100", run.Text(Pop + "Num"));
        run.Click(Pop + "OK");
        run.Wait(0.3f);
        Assert.Equal(0, stock.haveNum);
        // Selling at an unchanged price returns exactly the money spent, to two decimals.
        Assert.Equal(money, run.Play.GetAllUseMoney(), 2);
        Choose(run, P + "StockPanel/StockInfo/buy", 1);
        // money spent elsewhere while the popup is open
        run.Play.UseMoney(run.Play.GetAllUseMoney() - 1);
        run.Click(Pop + "OK");
        Assert.Equal("个人资金不足，无法买入", run.HintText);
        Assert.Equal(0, stock.haveNum);
    }

    [Fact]
    public void HorseBetsArePaidByTheWinnerOddsAndRefusedWhenShortOrStarted()
    {
        Run run = Run.Guided();
        run.Days(7);
        Open(run, "BtnHorse");
        string grid = P + "PlayHoursPanel/HouseGrid/Horse0";
        for (int i = 1; i <= 9; i++)
        {
            // Horse i gets i presses, so horse 3 shows "3注".
            Choose(run, grid + i, i);
            run.Click(Pop + "OK");
            run.Wait(0.3f);
        }
        Assert.Equal("3注", run.Text(grid + "3/money"));
        double money = run.Play.GetAllUseMoney();
        Choose(run, grid + "1", 1);
        // money spent elsewhere while the popup is open
        run.Play.UseMoney(money - 50);
        run.Click(Pop + "OK");
        Assert.Equal("个人资金不足，无法押注", run.HintText);
        run.Answer("确定");
        run.Play.GetMoney(money - 50);
        Choose(run, grid + "1", 1);
        // Three days pass with the popup open, so pressing OK meets a race that has already
        // started.
        run.Days(3);
        run.Click(Pop + "OK");
        Assert.Equal("比赛已开始，无法押注", run.HintText);
        run.Answer("确定");
        SaveDataPacket.HorseData win = run.Play.horseRaceManage.RaceData().WinHorse;
        // The winner at index Num is grid row Num + 1, which had Num + 1 bets placed.
        Assert.Equal(win.Num + 1, win.BuyNum);
        // Each bet is worth 100, so the payout is Odds × bets × 100 on top of the money held
        // before the refused bet.
        Assert.Equal(money + win.Odds * win.BuyNum * 100, run.Play.GetAllUseMoney(), 1);
        for (int i = 1; i <= 9; i++)
        {
            // After the race, every row except the winner's is masked.
            Assert.Equal(i != win.Num + 1, Run.Shown(grid + i + "/mask"));
        }
        Assert.Equal(50, run.Play.horseRaceManage.RaceData().MaxNum);
    }

    [Fact]
    public void HousesAreBoughtSoldAndGivenToACompanyUpToItsLimit()
    {
        Run run = Run.Guided();
        run.Days(6);
        // enough money for three listings of any price
        run.Play.GetMoney(1000000);
        Open(run, "BtnBuyBuild");
        BulidManage houses = run.Play.buildManage;
        for (int n = 1; n <= 3; n++)
        {
            double money = run.Play.GetAllUseMoney();
            string price = run.Text(Nth(Builds, n) + "/price");
            run.Click(Nth(Builds, n) + "/Button");
            Assert.Equal("是否确定购买", run.HintText);
            run.Answer("确定");
            Assert.Equal("已售出", run.Text(Nth(Builds, n) + "/Button/Text"));
            Assert.False(Interactable(Nth(Builds, n) + "/Button"));
            // The row's "总价:" label must equal the money the purchase took.
            Assert.Equal("总价:" + (money - run.Play.GetAllUseMoney()), price);
        }
        run.Click(Nth(Builds, 4) + "/Button");
        // A day passes before the fourth listing is confirmed, so the purchase is refused as
        // already sold.
        run.Days(1);
        Assert.Equal("是否确定购买", run.HintText);
        run.Answer("确定");
        Assert.Equal("该房已售出，不可购买", run.HintText);
        run.Answer("确定");
        // money spent elsewhere
        run.Play.UseMoney(run.Play.GetAllUseMoney());
        run.Click(Builds + "/Button");
        run.Answer("确定");
        Assert.Equal("个人资金不足无法购买，无法购买", run.HintText);
        run.Answer("确定");
        Assert.Equal(3, houses.GetBuildData().BuyID.Count);
        run.Click(P + "Bottom/Back");
        Open(run, "BtnBuild");
        for (int n = 1; n <= 3; n++)
        {
            // Each house is offered to the company in turn. The third allotment hits the company's
            // limit of two.
            run.Click(Nth(Builds, n) + "/allot");
            run.Wait(0.3f);
            Assert.Equal("为公司分配房产", run.Text(P + "ChangeSllot/Text"));
            run.Click(Slots);
            run.Wait(0.3f);
        }
        Assert.Equal("该公司购房次数已经达上限", run.HintText);
        run.Answer("确定");
        Assert.EndsWith("分配:咖啡公司", run.Text(Builds + "/roomNum"));
        Assert.EndsWith("分配:闲置", run.Text(Nth(Builds, 3) + "/roomNum"));
        Assert.Equal(2, houses.GetComBuildNum("1"));
        // Substring(3) drops the "总价:" prefix and leaves the integer price.
        int value = int.Parse(run.Text(Nth(Builds, 3) + "/price").Substring(3));
        run.Click(Nth(Builds, 3) + "/Button");
        run.Answer("确定");
        // Money was spent down to zero, so after selling the house it holds the 90% refund alone.
        Assert.Equal(value * 0.9, run.Play.GetAllUseMoney(), 0);
        Assert.Equal(2, houses.GetBuildData().BuyID.Count);
    }

    /// <summary>
    /// Waits in half-hour steps, 100 at most, until the row reads won or lost. When `bid` is set,
    /// it clicks the row's bid button whenever it is shown and can be pressed.
    /// </summary>
    private static void LetRowSettle(Run run, string row, bool bid)
    {
        for (int i = 0; i < 100 && run.Text(row + "/state") != "已拍到" && run.Text(row + "/state") != "未拍到"; i++)
        {
            if (bid && Run.Shown(row + "/Button") && Interactable(row + "/Button"))
            {
                run.Click(row + "/Button");
            }
            run.Wait(0.5f);
        }
    }

    [Fact]
    public void AuctionLotsAreWonByOutbiddingTheRivalAndLostOtherwise()
    {
        Run run = Run.Guided();
        run.Days(9);
        Open(run, "BtnAuction");
        Assert.Equal("1月1号-1月19号", run.Text(P + "AuctionPanel/info"));
        run.Click(P + "AuctionPanel/btnStart");
        SaveDataPacket.AuctionitemData first = run.Play.auction.Data.Items[0];
        double money = run.Play.GetAllUseMoney();
        // money spent elsewhere
        run.Play.UseMoney(money);
        run.Click(Lots + "/Button");
        // With personal money spent down, the first bid is refused before any bid is placed.
        Assert.Equal("个人资金不足", run.HintText);
        run.Answer("确定");
        run.Play.GetMoney(money);
        float held = run.Play.collect.getNum(first.Id);
        LetRowSettle(run, Lots, true);
        Assert.Equal("已拍到", run.Text(Lots + "/state"));
        Assert.Equal(held + 1, run.Play.collect.getNum(first.Id));
        // The winning price on the row equals the money the win took, with no decimals.
        Assert.Equal("成交价:" + (money - run.Play.GetAllUseMoney()).ToString("F0"), run.Text(Lots + "/final"));
        money = run.Play.GetAllUseMoney();
        string second = run.Play.auction.Data.Items[1].Id;
        held = run.Play.collect.getNum(second);
        LetRowSettle(run, Nth(Lots, 2), false);
        Assert.Equal("未拍到", run.Text(Nth(Lots, 2) + "/state"));
        Assert.Equal(held, run.Play.collect.getNum(second));
        // An auction lost without bidding leaves both the collectibles and the money unchanged.
        Assert.Equal(money, run.Play.GetAllUseMoney());
        // The date is moved to 18 February. The button still offers to start on the 18th and the
        // 19th, and changes to its preparing state on the 20th.
        run.Days((new DateTime(2018, 2, 18) - run.Play.GameTime()).Days);
        Assert.Equal("开始拍卖", run.Text(P + "AuctionPanel/btnStart/Text"));
        run.Days(1);
        Assert.Equal("开始拍卖", run.Text(P + "AuctionPanel/btnStart/Text"));
        Assert.True(Interactable(P + "AuctionPanel/btnStart"));
        run.Days(1);
        Assert.Equal("拍卖准备中", run.Text(P + "AuctionPanel/btnStart/Text"));
        Assert.False(Interactable(P + "AuctionPanel/btnStart"));
    }

    [Fact]
    public void StoreroomItemRaisesACompanyHouseLimitEvenAfterAnAuction()
    {
        Run run = Run.Guided();
        run.Days(9);
        Open(run, "BtnAuction");
        run.Click(P + "AuctionPanel/btnStart");
        LetRowSettle(run, Lots, false);
        run.Click(P + "Bottom/Back");
        Open(run, "BtnStoreroom");
        Assert.Equal("购房指标", run.Text(Lots + "/name"));
        // The storeroom holds ten house quotas, and giving one to a company leaves nine.
        Assert.Equal("拥有数量:10", run.Text(Lots + "/price"));
        run.Click(Lots + "/Button");
        run.Wait(0.3f);
        Assert.Equal("增加公司房产上限", run.Text(P + "ChangeSllot/Text"));
        run.Click(Slots);
        run.Wait(0.3f);
        Assert.Equal("拥有数量:9", run.Text(Lots + "/price"));
        // The company's house limit rises to 3, even though the auction was held first.
        Assert.Equal(3, run.Play.companyManage.GetComById("1").GetBuildMaxNum());
    }

    [Fact]
    public void TalentIsInvitedWithTheLikedCollectibleAndRerolledForAFee()
    {
        Run run = Run.Guided();
        run.Days(11);
        Open(run, "Btntalent");
        run.Click(Talents + "/Button");
        Assert.Equal("缺少藏品无法邀请", run.HintText);
        run.Answer("确定");
        // An invitation without the liked collectible "101" hires nobody.
        Assert.Empty(run.Play.managers.managers);
        // a collectible won at auction
        run.Play.collect.AddItem("101", 1);
        run.Click(Talents + "/Button");
        Assert.Single(run.Play.managers.managers);
        // The invitation uses up the collectible.
        Assert.Equal(0, run.Play.collect.getNum("101"));
        Assert.False(Run.Shown(Nth(Talents, 3)));
        double money = run.Play.GetAllUseMoney();
        run.Click(P + "ManagerPanel/refresh");
        // A refresh costs 1000 personal money, taken when the hint is confirmed, and lists a third
        // row again.
        Assert.Equal("刷新将消耗个人资金1000", run.HintText);
        run.Answer("确定");
        Assert.Equal(money - 1000, run.Play.GetAllUseMoney());
        Assert.True(Run.Shown(Nth(Talents, 3)));
        // all but two of the eighteen hired: the next market lists the two left
        run.Play.collect.AddItem("101", 15);
        // Refreshes whenever the first row is gone, and keeps inviting until 16 managers are
        // hired.
        while (run.Play.managers.managers.Count < 16)
        {
            if (!Run.Shown(Talents))
            {
                run.Click(P + "ManagerPanel/refresh");
                run.Answer("确定");
            }
            run.Click(Talents + "/Button");
        }
        run.Click(P + "ManagerPanel/refresh");
        run.Answer("确定");
        // After refreshing, only two rows are listed, so the market shows only the managers not
        // yet hired.
        Assert.True(Run.Shown(Nth(Talents, 2)));
        Assert.False(Run.Shown(Nth(Talents, 3)));
        // money spent elsewhere
        run.Play.UseMoney(run.Play.GetAllUseMoney() - 999);
        run.Click(P + "ManagerPanel/refresh");
        run.Answer("确定");
        Assert.Equal("个人资金不足", run.HintText);
        run.Answer("确定");
        // The refused refresh leaves the 999 untouched.
        Assert.Equal(999, run.Play.GetAllUseMoney());
    }
}
