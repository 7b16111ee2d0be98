/*
 * Exercises the company screens of a guided run: the company list, founding, the company page,
 * money moves between player and company, staffing, production lines, raw purchases and managers.
 * Each test starts from Page or Run.Guided and drives the game through clicks, drags and waits,
 * then checks both the on-screen text and the Play model. To check a refusal, several tests change
 * state directly while a panel is open, so the confirm click meets the new limit. Refused then
 * asserts the hint and dismisses it. Money popups move money in blocks picked with Choose, and the
 * sums below start from 10万 of personal money.
 */
using EngineHost;
using Xunit;

public class CompanyTests
{
    private const string List = "GameCenter/CommpanyList(Clone)/";
    private const string Create = List + "CreateComPanel/";
    private const string Value = "GameCenter/ChangeValuePanel(Clone)/";
    private const string Staff = Run.Info + "ManageStaffPanel/";
    private const string Line = Run.Page + "Staffs/Content/item(Clone)/";
    private const string Raws = Run.Info + "BuyRawPanel/Scroll View/Viewport/Content/BuyRawItem(Clone)";
    private const string Products = Run.Info + "ChangeProduct/Scroll View/Viewport/Content/ChangItem(Clone)";

    [Fact]
    public void CompanyListShowsEachCompanyWithLiveFunds()
    {
        Run run = Run.Guided();
        string row = List + "Scroll View/Viewport/Content/ComItem(Clone)/";
        Assert.Equal("咖啡公司", run.Text(row + "name"));
        string before = run.Text(row + "Property");
        // The list shows funds in 万 with two decimals, e.g. money 123456 becomes 可用资产:12.35万.
        Assert.Equal("可用资产:" + (Com(run).money * 0.0001).ToString("F2") + "万", before);
        run.Days(2);
        Assert.Equal("可用资产:" + (Com(run).money * 0.0001).ToString("F2") + "万", run.Text(row + "Property"));
        // Two days of running must change the shown funds, so the row refreshes rather than
        // keeping its first value.
        Assert.NotEqual(before, run.Text(row + "Property"));
    }

    [Fact]
    public void FoundingACompanyChargesItsMinimumAndIsRefusedWhenNotAllowed()
    {
        Run run = Page();
        Choose(run, "btnInto", 6); // arranged through the UI: personal money down to 4万
        run.Click(Value + "OK");
        run.Click(Run.Info + "Bottom/Back");
        Open(run, List + "Scroll View/Viewport/Content/CreateCom");
        // The first offered type is the coffee kind already owned and the second costs 5万. Each
        // refusal below is therefore reached in turn: nothing chosen, then the same type, then too
        // little personal money.
        Assert.Equal("咖啡公司", run.Text(Create + "Scroll View/Viewport/Content/item(Clone)/type"));
        Assert.Equal("资金:5万", run.Text(Create + "Scroll View/Viewport/Content/item(Clone)#2/money"));
        Refused(run, Create + "btnCreate", "请选择需要创办公司");
        run.Click(Create + "Scroll View/Viewport/Content/item(Clone)");
        Refused(run, Create + "btnCreate", "无法创办同类型公司");
        run.Click(Create + "Scroll View/Viewport/Content/item(Clone)#2");
        Refused(run, Create + "btnCreate", "个人资金不足，无法创办");
        // A refused founding charges nothing, so personal money is still 40000.
        Assert.Equal(40000, run.Play.flowMoney);

        run.Click(Create + "btnCancel");
        run.Wait(0.3f);
        run.Click(Run.Company);
        run.Wait(0.3f);
        Choose(run, "btnOut", 2); // arranged through the UI: personal money up to 5.8万
        run.Click(Value + "OK");
        run.Click(Run.Info + "Bottom/Back");
        Open(run, List + "Scroll View/Viewport/Content/CreateCom");
        run.Click(Create + "Scroll View/Viewport/Content/item(Clone)#2");
        // Moving 2万 out at the 10% rate adds 18000, giving 58000; founding then charges the 50000
        // minimum and leaves the 8000 asserted below.
        run.Click(Create + "btnCreate");
        run.Wait(0.3f);
        Assert.Equal(8000, run.Play.flowMoney, 2);
        Assert.Equal("面包公司", run.Text(List + "Scroll View/Viewport/Content/ComItem(Clone)#2/name"));
        Assert.Equal(30000, run.Play.companyManage.companies[1].money);
        // The head total adds the funds of both companies.
        Assert.Equal((run.Play.companyManage.companies[0].money + 30000).ToUnitString("F2"), run.Text(Run.Home + "Head/Box/lab1/AllMoney"));
        Assert.False(Run.Shown(Create + "btnCreate"));
    }

    [Fact]
    public void CompanyPageShowsLinesSalesRawsFactsAndManager()
    {
        Run run = Page();
        Assert.Equal("咖啡公司", run.Text(Run.Info + "Bottom/Text"));
        // Sales have 2 staff making 20 a day and the line has 3 making 30, so 5 staff with none
        // idle. The 250 a day in wages is 50 per head.
        Assert.Equal("2人\n20/天", run.Text(Run.Page + "Sell/Content/info/num"));
        Assert.Equal("咖啡[库存:" + run.Play.packet.getNum("2001") + "]", run.Text(Run.Page + "Sell/Content/num/num"));
        Assert.Equal("咖啡豆", run.Text(Run.Page + "Buy/RawContent/RawItem(Clone)/name"));
        // Stock and raw counts are read from the packet, so these checks hold for whatever amounts
        // the guided start left.
        Assert.Equal("" + (int)run.Play.packet.getNum("1001"), run.Text(Run.Page + "Buy/RawContent/RawItem(Clone)/num"));
        Assert.Equal("3人\n30/天", run.Text(Line + "item/num"));
        Assert.Equal("咖啡[咖啡豆x1]", run.Text(Line + "trage/num"));
        Assert.Equal("创办时间:2018年1月1日\n雇佣员工:5/10(空闲0人)\n员工工资:250/天\n职业经理人:空缺\n公司房产:0/2", run.Text(Run.Page + "Com/info"));
        Assert.Equal(Com(run).money.ToUnitString("F2"), run.Text(Run.Page + "Com/staff"));
        Assert.Equal("空缺\n雇佣经理后可以自动购买原材料", run.Text(Run.Page + "manager/num"));
    }

    [Fact]
    public void MovingMoneyIntoACompanyTakesTheFeeAndFollowsItsFunds()
    {
        Run run = Page();
        Open(run, Run.Page + "Buy/head/batchBuy"); // arranged through the UI: raws bought, funds under 1万 show to the yuan
        run.Do("drag " + Raws + "/Scrollbar 0.6");
        run.Click(Run.Info + "BuyRawPanel/btnbuy");
        Choose(run, "btnInto", 2);
        // The popup text must refresh while it is open; after two seconds of production the
        // company funds it shows have moved.
        string opened = run.Text(Value + "Commpany/now");
        run.Wait(2);
        Assert.NotEqual(opened, run.Text(Value + "Commpany/now"));
        Assert.Equal("公司资金:" + Com(run).money.ToUnitString() + "\n个人资金:10万", run.Text(Value + "Commpany/now"));
        Assert.Equal("税收:5%", run.Text(Value + "Commpany/ratio"));

        run.Do("focus off"); // the clock stops so the sums are exact
        double before = Com(run).money;
        // Two blocks take 20000 from personal money, and at the 5% rate 19000 reaches the company.
        // Personal money therefore falls from 10万 to 8万.
        Assert.Equal((before + 19000).ToUnitString() + "\n8万", run.Text(Value + "Commpany/over"));
        run.Click(Value + "OK");
        Assert.Equal(before + 19000, Com(run).money, 2);
        Assert.Equal(80000, run.Play.flowMoney);

        run.Wait(0.3f);
        Choose(run, "btnInto", 10);
        // Ten clicks ask for 10万, but only 8万 of personal money is left, so the count stops at 8
        // blocks.
        Assert.Equal("8", run.Text(Value + "Num"));
        run.Play.UseMoney(50000); // arranged: personal money falls while the popup is open
        // Spending 50000 leaves 30000, less than the 8 blocks chosen, so the move is refused and
        // neither side changes.
        Refused(run, Value + "OK", "个人资金不足，无法转入");
        Assert.Equal(before + 19000, Com(run).money, 2);
        Assert.Equal(30000, run.Play.flowMoney);
    }

    [Fact]
    public void MovingMoneyOutOfACompanyTakesTheFee()
    {
        Run run = Page();
        Choose(run, "btnInto", 5); // arranged through the UI: enough company money for two moves
        run.Click(Value + "OK");
        run.Days(1);
        double before = Com(run).money;
        Choose(run, "btnOut", 2);
        Assert.Equal("税收:10%", run.Text(Value + "Commpany/ratio"));
        // Moving out costs 10%: the company loses the full 20000 while the player gains 18000. The
        // 5万 left after the earlier move in thus becomes 6.8万.
        Assert.Equal((before - 20000).ToUnitString() + "\n6.8万", run.Text(Value + "Commpany/over"));
        run.Click(Value + "OK");
        Assert.Equal(before - 20000, Com(run).money);
        Assert.Equal(68000, run.Play.flowMoney, 2);

        run.Wait(0.3f);
        Choose(run, "btnOut", 9);
        // Nine blocks exceed the company funds, so the count stops at the whole 万 the company
        // holds, e.g. 27800 gives 2.
        Assert.Equal("" + (int)(Com(run).money / 10000), run.Text(Value + "Num"));
        Com(run).UseMoney(10000); // arranged: company money falls while the popup is open
        Refused(run, Value + "OK", "公司资金不足，无法转出");
        // Company funds are down 30000 in all: the 20000 moved out plus the 10000 spent directly.
        // The refused move changes neither side.
        Assert.Equal(before - 30000, Com(run).money);
        Assert.Equal(68000, run.Play.flowMoney, 2);
    }

    [Fact]
    public void HiringAndFiringChangeStaffAndAreRefusedPastHousingOrMoney()
    {
        Run run = Page();
        run.Days(1);
        double before = Com(run).money;
        Open(run, Run.Page + "Com/btnstaffs");
        // Pressing +1 without release and then cancelling must not carry over; after two seconds
        // the reopened panel still shows the current 5.
        Player.Find(Staff + "Add1").GetComponent<ButtonExtend>().OnPointDown.Invoke(); // +1 held down
        run.Click(Staff + "Cancel");
        run.Wait(2);
        Open(run, Run.Page + "Com/btnstaffs");
        run.Wait(1);
        Assert.Equal("5", run.Text(Staff + "Num"));
        run.Click(Staff + "Add1");
        run.Click(Staff + "Add1");
        // Each hire costs a 100 fee, so two cost 200, and wages grow from 250 to 350 at 50 a head.
        Assert.Equal("中介费用:200", run.Text(Staff + "Total"));
        Assert.Equal("当前:5\n目标:7", run.Text(Staff + "info/staffs"));
        Assert.Equal("工资:250/天\n工资:350/天", run.Text(Staff + "info/money"));
        run.Click(Staff + "OK");
        Assert.Contains("雇佣员工:7/10(空闲2人)", run.Text(Run.Page + "Com/info"));
        // Only the fee is taken at once, so company funds drop by exactly 200.
        Assert.Equal(before - 200, Com(run).money);

        Open(run, Run.Page + "Com/btnstaffs");
        run.Click(Staff + "Minus1");
        run.Click(Staff + "OK");
        Assert.Contains("雇佣员工:6/10(空闲1人)", run.Text(Run.Page + "Com/info"));
        // Firing costs nothing: idle staff fall to 1 and funds stay the same.
        Assert.Equal(before - 200, Com(run).money);

        Open(run, Run.Page + "Com/btnstaffs");
        run.Click(Staff + "Add10");
        // Ten clicks from 6 stop at 10, the cap shown after the slash in the staff count.
        Assert.Equal("10", run.Text(Staff + "Num"));
        Com(run).freeRoom = 8; // arranged: housing shrinks while the panel is open
        Refused(run, Staff + "OK", "住房数量不足，无法雇佣");
        // With housing cut to 8, the target of 10 is refused and the staff count stays at 6.
        Assert.Equal(6, Com(run).GetAllStaff());

        Open(run, Run.Page + "Buy/head/batchBuy"); // arranged through the UI: raws bought with all company money
        run.Do("drag " + Raws + "/Scrollbar 1");
        run.Click(Run.Info + "BuyRawPanel/btnbuy");
        run.Wait(0.3f);
        Open(run, Run.Page + "Com/btnstaffs");
        run.Click(Staff + "Add1");
        // With all company money spent on raws, even one hire's fee can no longer be paid.
        Refused(run, Staff + "OK", "公司资金不足，无法雇佣");
        Assert.Equal(6, Com(run).GetAllStaff());
    }

    [Fact]
    public void StaffGoOnALineAndOnSalesOnlyFromTheIdlePool()
    {
        Run run = Page();
        Open(run, Run.Page + "Sell/Content/info/Button");
        Assert.Equal("人员管理", run.Text(Staff + "title"));
        run.Click(Staff + "Minus1");
        run.Click(Staff + "Minus1");
        run.Click(Staff + "OK");
        // Taking both sales staff off moves them to the idle pool, which grows from 0 to 2.
        Assert.Equal("0人\n0/天", run.Text(Run.Page + "Sell/Content/info/num"));
        Assert.Contains("(空闲2人)", run.Text(Run.Page + "Com/info"));

        Open(run, Line + "item/Button");
        run.Click(Staff + "Add1");
        run.Click(Staff + "OK");
        // A line draws from the idle pool: its 3 staff become 4 making 40 a day, and idle drops to
        // 1.
        Assert.Equal("4人\n40/天", run.Text(Line + "item/num"));
        Assert.Contains("(空闲1人)", run.Text(Run.Page + "Com/info"));

        Open(run, Run.Page + "Sell/Content/info/Button");
        run.Click(Staff + "Add10");
        // Ten clicks assign at most the idle staff, here 1.
        Assert.Equal("1", run.Text(Staff + "Num"));
        Com(run).SetStaffs(0); // arranged: the idle staff are gone while the panel is open
        Refused(run, Staff + "OK", "没有足够人员进行分配");
        Assert.Equal("0人\n0/天", run.Text(Run.Page + "Sell/Content/info/num"));
    }

    [Fact]
    public void ChangingALineProductChargesAndRunsAtTheNewProduct()
    {
        Run run = Page();
        run.Days(1);
        run.Play.SatManage.products["1"].Add("2002"); // arranged: 拿铁 unlocked, as 8 days of research would
        Open(run, Line + "trage/Button");
        Assert.Equal("拿铁", run.Text(Products + "#2/title"));
        Assert.Equal("加工成本:8", run.Text(Products + "#2/money"));
        run.Click(Products + "#2");
        run.Wait(0.3f);
        Assert.Equal("拿铁[咖啡豆x1牛奶x1]", run.Text(Line + "trage/num"));
        // The same 3 staff now make 24 a day instead of 30.
        Assert.Equal("3人\n24/天", run.Text(Line + "item/num"));

        Open(run, Run.Page + "Buy/head/batchBuy");
        run.Click(Raws + "/add10");
        run.Click(Raws + "#2/add10");
        run.Click(Run.Info + "BuyRawPanel/btnbuy");
        double before = Com(run).money;
        float made = run.Play.packet.getNum("2002");
        run.Wait(5);
        made = run.Play.packet.getNum("2002") - made;
        Assert.InRange(made, 10, 13);
        // Five seconds of play make 10 to 13 units, and the company pays the processing cost of 8
        // for each unit made.
        Assert.Equal(before - 8 * made, Com(run).money);

        Open(run, Run.Page + "Sell/Content/num/Button");
        run.Click(Products + "#2");
        run.Wait(0.3f);
        // The sales side can be switched to the new product as well.
        Assert.StartsWith("拿铁[库存:", run.Text(Run.Page + "Sell/Content/num/num"));
    }

    [Fact]
    public void BuyingALineCostsCompanyMoneyAndIsRefusedWhenShort()
    {
        Run run = Page();
        run.Days(1);
        double before = Com(run).money;
        run.Click(Run.Page + "Staffs/Content/addLine/Button");
        // A new line costs 10000 of company money and needs a confirmation first.
        Assert.Equal("是否消耗公司资金 10000 增加一条生产线", run.HintText);
        run.Answer("确定");
        Assert.Equal(before - 10000, Com(run).money);
        Assert.Equal("0人\n0/天", run.Text(Run.Page + "Staffs/Content/item(Clone)#2/item/num"));

        run.Click(Run.Page + "Staffs/Content/addLine/Button");
        run.Answer("确定");
        // The second line is refused because the funds left after the first are under 10000, and
        // no third line row appears.
        Assert.Equal("公司资金不足", run.HintText);
        run.Answer("确定");
        Assert.Equal(before - 10000, Com(run).money);
        Assert.False(Run.Shown(Run.Page + "Staffs/Content/item(Clone)#3"));
    }

    [Fact]
    public void BulkBuyingRawsChargesTheShownTotalAndIsRefusedPastCompanyMoney()
    {
        Run run = Page();
        run.Days(1);
        double before = Com(run).money;
        Open(run, Run.Page + "Buy/head/batchBuy");
        run.Click(Raws + "/add10");
        // One add10 click sets the first raw's amount to 100.
        Assert.Equal("100", run.Text(Raws + "/labNum"));
        string total = run.Text(Raws + "/Totla");
        run.Click(Run.Info + "BuyRawPanel/btnbuy");
        // The total shown before buying must equal what the purchase took from company funds, in
        // whole yuan.
        Assert.Equal("总价:" + (before - Com(run).money).ToString("F0"), total);
        Assert.Equal(100, run.Play.packet.getNum("1001"));
        Assert.Equal("100", run.Text(Run.Page + "Buy/RawContent/RawItem(Clone)/num"));

        run.Do("focus off"); // the clock stops so production leaves money and raws still
        run.Wait(0.3f);
        Open(run, Run.Page + "Buy/head/batchBuy");
        run.Do("drag " + Raws + "/Scrollbar 1");
        Com(run).UseMoney(100); // arranged: company money falls while the panel is open
        before = Com(run).money;
        // The drag picked as much as the funds allowed, so after the extra 100 is spent the
        // purchase is refused whole. Funds and the 100 raws stay unchanged.
        Refused(run, Run.Info + "BuyRawPanel/btnbuy", "资金不足，无法全部采购");
        Assert.Equal(before, Com(run).money);
        Assert.Equal(100, run.Play.packet.getNum("1001"));
    }

    [Fact]
    public void ManagerIsAppointedAndRemovedWithUnlockFiveAndTheTalentMarketAndBackAreReached()
    {
        Run run = Page();
        // Before the talent market opens, the manager button gives only a hint and opens no
        // manager panel.
        Refused(run, Run.Page + "manager/Button", "人才市场--将于2018年1月12日开放");
        Assert.False(Run.Shown(Run.Info + "SetManagersPanel"));
        run.Click(Run.Info + "Bottom/Back");
        // Back leaves the company page for the company list.
        Assert.True(Run.Shown(List + "Scroll View"));
        Assert.False(Run.Shown(Run.Info + "Bottom"));

        run.Days(11);
        // Eleven days reach the market's opening day; a manager is then set up directly through
        // the managers model and placed in the office.
        SaveDataPacket.ManagerData hire = run.Play.managers.RandManager(); // arranged: one manager hired
        run.Play.collect.AddItem(hire.Likeid, 1);
        run.Play.managers.OfficeManager(hire);
        run.Click(Run.Company);
        run.Wait(0.3f);
        // Appointing the first row makes that manager the company's and shows the manager's name
        // on the page.
        run.Appoint("SetManagersItem(Clone)");
        Assert.Equal(hire.Id, Com(run).manager.Id);
        Assert.StartsWith(run.Play.managers.ManagerConfig[hire.Id]["name"] + " ", run.Text(Run.Page + "manager/num"));
        // The second row removes the manager, clearing both the company's manager id and the
        // manager's company.
        run.Appoint("SetManagersItem(Clone)#2");
        Assert.Equal("", Com(run).manager.Id);
        Assert.Equal("", hire.Com);

        // The talent button leaves the company page for the invest panel's manager view.
        run.Click(Run.Page + "manager/btnTalent");
        Assert.True(Run.Shown("GameCenter/InvestPanel(Clone)/ManagerPanel"));
        Assert.False(Run.Shown(Run.Info + "Bottom"));
        Assert.True(Run.Shown("GameCenter/InvestPanel(Clone)/Bottom/Text"));
        Assert.Equal("人才市场", run.Text("GameCenter/InvestPanel(Clone)/Bottom/Text"));
    }

    /// <summary>
    /// Starts a guided run, opens the company page and waits 0.3 seconds before the test clicks
    /// into it.
    /// </summary>
    private static Run Page()
    {
        Run run = Run.Guided();
        run.Click(Run.Company);
        run.Wait(0.3f);
        return run;
    }

    /// <summary>
    /// Gives the first company, the one the guided start owns; tests read and change its funds and
    /// staff directly.
    /// </summary>
    private static Company Com(Run run)
    {
        return run.Play.companyManage.companies[0];
    }

    /// <summary>
    /// Clicks a button and waits, and if a hint comes up it confirms it, so a panel behind a notice
    /// still opens.
    /// </summary>
    private static void Open(Run run, string path)
    {
        run.Click(path);
        run.Wait(0.3f);
        if (run.HintText != null)
        {
            run.Answer("确定");
        }
    }

    /// <summary>
    /// Opens the money popup behind btnInto or btnOut and clicks Add1 once per block, leaving the
    /// OK click to the caller. The sums in these tests make one block 1万.
    /// </summary>
    private static void Choose(Run run, string button, int blocks)
    {
        Open(run, Run.Page + "Com/" + button);
        for (int i = 0; i < blocks; i++)
        {
            run.Click(Value + "Add1");
        }
    }

    /// <summary>
    /// Clicks, waits for the hint, checks its text and dismisses it; the caller then checks that
    /// nothing changed.
    /// </summary>
    private static void Refused(Run run, string path, string hint)
    {
        run.Click(path);
        run.Wait(0.3f);
        Assert.Equal(hint, run.HintText);
        run.Answer("确定");
    }
}
