/*
 * Shows one company's detail screen: its sell market, the raw materials its products need, its
 * production lines with their staff, its manager, and a summary of staff, wages and property. Init
 * caches the UI parts, wires the buttons to the sub-panels, and must run before InitIndustry,
 * which binds a Company, lists its lines and sets isShow. While isShow is true, Update calls
 * RefreshProductline every frame, which refreshes the sell view, the raw-material list, the line
 * items and the company summary in that order. Raw items are pooled: hidden items are reused
 * before new copies of the template are made.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using MudTool;

public class IndustryInfo : BaseGmManage
{
    Company industry;
    ButtonExtend btnBack;//返回
    Text labName;//公司名称
    RawItem prefabRawItem;
    Text labInfo;//公司信息
    Text labStaff;//公司财富信息

    Text labManageinfo;//经理人信息
    Image imgManagerIcon;//经理人头像
    ButtonExtend btnManagerSet;
    ButtonExtend btnToTalent;//前往科技
    ButtonExtend btnInto, btnOut;//转入转出
    ButtonExtend btnStaffsSet;//分配员工

    Text labSellInfo, labSellNum;
    Image imgSellIcon;
    Text labSellStaff;
    ButtonExtend btnAdvert, btnChangeSell;//广告与更改 


    List<RawItem> rawItems;
    ButtonExtend batchBuy;//批量购买

    private PlayerInfo play;
    ChangeProductPanel changePanel;//原料设置
    ManageStaffPanel managestaff;//分配员工界面
    SetManagersPanel setManagerPanel;
    BuyRawPanel buyRawPanel;
    /// <summary>
    /// Pool of production-line items; InitIndustry hides them all and takes one per ProductLine.
    /// </summary>
    ItemManage<IndustryStaffsItem> staffsItem;
    List<string> rawList;
    Transform scrollView, SellPanel;
    /// <summary>
    /// False while AutoLayOut is toggling objects; RefreshMake skips line refreshes until the pass
    /// finishes.
    /// </summary>
    private bool isLayOutOver = true;
    ButtonExtend btnLineAdd;

    ChangeValuePanel ChangPanel;

    /// <summary>
    /// Material ids from the company config for the bound type; empty until InitIndustry runs.
    /// </summary>
    string[] material;
    XmlData itemdata;
    private bool isShow = false;
    Market market;
    /// <summary>
    /// Number of products the raw list was built for; if the current count differs, the list is
    /// rebuilt.
    /// </summary>
    int CanProductNum;
    public IndustryInfo()
    {

    }
    public override void Init()
    {
        base.Init();
        rawItems = new List<RawItem>();
        btnBack = transform.Find("Bottom/Back").GetComponent<ButtonExtend>();
        labName = transform.Find("Bottom/Text").GetComponent<Text>();
        scrollView = transform.Find("Scroll View/Viewport").Find("Content");
        prefabRawItem = scrollView.Find("Buy/RawContent/RawItem").GetComponent<RawItem>();
        //出售部分
        labSellInfo = scrollView.Find("Sell/Content").Find("info/num").GetComponent<Text>();
        imgSellIcon = scrollView.Find("Sell/Content").Find("num/Image").GetComponent<Image>();
        labSellStaff = scrollView.Find("Sell/Content").Find("info/name").GetComponent<Text>();
        labSellNum = scrollView.Find("Sell/Content").Find("num/num").GetComponent<Text>();

        btnAdvert = scrollView.Find("Sell/Content").Find("info/Button").GetComponent<ButtonExtend>();
        btnChangeSell = scrollView.Find("Sell/Content").Find("num/Button").GetComponent<ButtonExtend>();

        changePanel = transform.Find("ChangeProduct").GetComponent<ChangeProductPanel>();


        batchBuy = scrollView.Find("Buy/head/batchBuy").GetComponent<ButtonExtend>();
        // Passes the current material list, raw list and company to the batch-buy panel; industry
        // is null until InitIndustry has run.
        batchBuy.onClick_AddListener(delegate
       {
           buyRawPanel.InitView(material, rawList, industry.typeid, industry);

       });
        labManageinfo = scrollView.Find("manager/num").GetComponent<Text>();
        imgManagerIcon = scrollView.Find("manager/Image").GetComponent<Image>();
        btnManagerSet = scrollView.Find("manager/Button").GetComponent<ButtonExtend>();
        btnToTalent = scrollView.Find("manager/btnTalent").GetComponent<ButtonExtend>();

        labInfo = scrollView.Find("Com/info").GetComponent<Text>();
        labStaff = scrollView.Find("Com/staff").GetComponent<Text>();
        btnInto = scrollView.Find("Com/btnInto").GetComponent<ButtonExtend>();
        btnOut = scrollView.Find("Com/btnOut").GetComponent<ButtonExtend>();
        btnStaffsSet = scrollView.Find("Com/btnstaffs").GetComponent<ButtonExtend>();
        btnLineAdd = scrollView.Find("Staffs/Content/addLine/Button").GetComponent<ButtonExtend>();

        setManagerPanel = transform.Find("SetManagersPanel").GetComponent<SetManagersPanel>();
        setManagerPanel.Init();
        btnInto.onClick_AddListener(delegate
        {

            // ChangPanel is assigned only in Update, so it is set once the panel has been shown
            // for at least one frame.
            ChangPanel.ShowIntoMoney(industry);
            // Each of these actions shows a one-time tip through unLockManage, keyed by a string
            // id.
            play.unLockManage.SetShowFirstTips("8", null);
        });
        btnOut.onClick_AddListener(delegate
        {
            ChangPanel.ShowOutMoney(industry);
            play.unLockManage.SetShowFirstTips("9", null);

        });

        btnLineAdd.onClick_AddListener(delegate
        {
            // Re-binds the whole panel once the purchase callback runs, which also re-evaluates
            // whether the add-line button stays visible.
            industry.BuyProductLine(delegate
            {
                InitIndustry(industry);

            });

        });
        btnStaffsSet.onClick_AddListener(delegate
        {
            managestaff.ShowMakeStaff(industry);
            play.unLockManage.SetShowFirstTips("10", null);
        });
        changePanel.Init();
        // Selecting a product in the change panel refreshes the lines and any open dependent
        // panels.
        changePanel.OnSelect = RefreshLabel;
        btnBack.onClick_AddListener(delegate
        {
            gameObject.SetActive(false);

            // Raw items are only hidden, not destroyed, so the pool is kept for the next company.
            ClearRawList();
            GameCenter.Single.ShowPanel(0);
        });
        btnManagerSet.onClick_AddListener(delegate
        {
            // Opens the manager panel only when unlock "5" reports as unlocked.
            if (play.unLockManage.GetUnLockState("5", true))
            {
                setManagerPanel.InitShowView(industry);
            }

        });
        btnToTalent.onClick_AddListener(delegate
         {
             gameObject.SetActive(false);
             ClearRawList();
             GameCenter.Single.ShowTalentPanel();
         });
        btnAdvert.onClick_AddListener(delegate
        {
            managestaff.ShowMakeStaff(market);
        });
        btnChangeSell.onClick_AddListener(delegate
        {
            changePanel.ShowView(market, true);
        });
        // Registers this panel through AddObject, the counterpart of the GetObject lookups used
        // here.
        AddObject(this);
        // An empty array rather than null, so batch buy and JudgeCanBuy can run before any company
        // is bound.
        material = new string[] { };
        rawList = new List<string>();
        buyRawPanel = transform.Find("BuyRawPanel").GetComponent<BuyRawPanel>();
        buyRawPanel.Init();
        buyRawPanel.RefreshIndustryInfo = RefreshProductline;
        managestaff = transform.Find("ManageStaffPanel").GetComponent<ManageStaffPanel>();
        managestaff.Init();
        itemdata = new XmlData("Item");
        // The item under Staffs/Content serves as the template for the line pool.
        staffsItem = new ItemManage<IndustryStaffsItem>(scrollView.Find("Staffs/Content/item").GetComponent<IndustryStaffsItem>());
    }
    public void InitIndustry(Company industry)//初始化面板
    {
        // PlayerInfo is looked up only on the first bind, and the first-time tip, whose guide
        // points at the batch-buy button, is registered then.
        if (play == null)
        {
            play = GetObject<PlayerInfo>();
            play.unLockManage.SetShowFirstTips("11", delegate { GetObject<Guide>().ShowGuide(batchBuy.GetComponent<RectTransform>()); });
        }
        // Zeroing the count forces RefreshShowBuyRaw to rebuild the raw list for the new company;
        // if the type has no products, the cleared list simply stays empty.
        CanProductNum = 0;
        rawList.Clear();
        staffsItem.HideAll();
        ShowView();
        XmlData companyConfig = new XmlData("Company");
        // The config's material entry is a ';'-separated list of ids.
        material = companyConfig[industry.typeid]["material"].Split(';');
        this.industry = industry;
        int proudctLineCount = 0;
        // Each entry is either a Market, kept for the sell view (the last one found wins), or a
        // ProductLine, which gets a pooled item wired to the change and staff panels.
        for (int i = 0; i < industry.industry.Count; i++)
        {
            if (industry.industry[i] is Market)
            {
                market = industry.industry[i] as Market;
            }
            else if (industry.industry[i] is ProductLine)
            {
                IndustryStaffsItem item = staffsItem.Instantiate();
                item.InitView(industry.industry[i]);
                item.ChangProduct = changePanel.ShowView;
                item.ShowMakeStaff = managestaff.ShowMakeStaff;
                proudctLineCount++;
            }
        }
        // The add-line button shows only while there are fewer than 3 lines: with 2 it is visible,
        // with 3 it is hidden.
        btnLineAdd.gameObject.SetActive((proudctLineCount < 3));
        RefreshProductline();
        labName.text = industry.name;
        RefreshManager();
        // Set last, so Update starts refreshing only once the panel is fully bound.
        isShow = true;
    }

    public void RefreshLabel(bool isLayOut = true)
    {
        RefreshProductline(isLayOut);
        if (buyRawPanel.IsActive())
        {
            buyRawPanel.RefreshView();
        }
        GetObject<ChangeValuePanel>().RefreshView();
    }

    public void RefreshManager()
    {
        // An empty manager id and a manager missing from play.managers both show the vacancy text
        // and hide the icon.
        if (industry.manager.Id != string.Empty)
        {
            SaveDataPacket.ManagerData data = play.managers.GetManager(industry.manager.Id);
            if (data != null)
            {
                labManageinfo.text = play.managers.ManagerConfig[data.Id]["name"] + " " + play.managers.ManagerConfig[data.Id]["level"] + "\n入职时间:" + data.WorkTime.ToString(0)
                     + "\n喜好:" + play.auction.auctionConfig[data.Likeid]["name"] + "x1/年\n藏品数:" + play.collect.getNum(data.Likeid) + "\n效果:"
                        + play.managers.SkillConfig[play.managers.ManagerConfig[data.Id]["passive"]]["desc"] + data.Value + "%";
                // The config's icon number is 1-based, so icon "1" selects headIcon[0].
                int i = MyConvert.StringToInt(play.managers.ManagerConfig[data.Id]["icon"]) - 1;
                imgManagerIcon.sprite = GameCenter.Single.headIcon[i];
                imgManagerIcon.gameObject.SetActive(true);
            }
            else
            {
                imgManagerIcon.gameObject.SetActive(false);
                labManageinfo.text = "空缺\n雇佣经理后可以自动购买原材料";
            }
        }
        else
        {
            imgManagerIcon.gameObject.SetActive(false);
            labManageinfo.text = "空缺\n雇佣经理后可以自动购买原材料";
        }
    }
    void RefreshSellShow(Market temp)
    {
        if (temp == null)
        {
            return;
        }
        // Shows the market's staff count and daily sales rounded to whole units, then the product
        // name with its current stock from the player's packet.
        labSellInfo.text = temp.GetData().Staffs.Num + "人\n" + temp.sellNum.ToString("F0") + "/天";
        labSellNum.text = itemdata[temp.GetData().Proudctid]["name"] + "[库存:" + GetObject<PlayerInfo>().packet.getNum(temp.GetData().Proudctid) + "]";
        imgSellIcon.sprite = GameCenter.Single.LoadIcon(itemdata[temp.GetData().Proudctid]["icon"]);
    }
    void ClearRawList()
    {
        for (int i = 0; i < rawItems.Count; i++)
        {
            rawItems[i].gameObject.SetActive(false);
        }
    }
    void RefreshComponyInfo()
    {
        SaveDataPacket.ManagerData managerData = play.managers.GetManager(industry.manager.Id);
        labInfo.text = "创办时间:" + industry.time.Year + "年" + industry.time.Month + "月" + industry.time.Day + "日";
        labInfo.text += "\n雇佣员工:" + industry.GetAllStaff() + "/" + industry.GetCanStaffs() + "(空闲" + industry.staffs.Num + "人)";
        // The daily wage bill is all staff times the single wage rate: 12 staff at 50 gives 600
        // per day.
        labInfo.text += "\n员工工资:" + industry.GetAllStaff() * industry.staffs.Wages + "/天";
        if (managerData != null)
        {
            labInfo.text += "\n职业经理人:" + play.managers.ManagerConfig[managerData.Id]["name"] + "(" + play.managers.ManagerConfig[managerData.Id]["level"] + ")";
        }
        else
        {
            labInfo.text += "\n职业经理人:空缺";
        }
        labInfo.text += "\n公司房产:" + play.buildManage.GetComBuildNum(industry.companyData.Typeid) + "/" + industry.GetBuildMaxNum();
        labStaff.text = industry.money.ToUnitString("F2");
    }
    void RefreshShowBuyRaw()
    {
        ClearRawList();
        // The raw list is rebuilt, and a layout pass started, only when the number of products for
        // this company type has changed since the last build.
        if (CanProductNum != play.SatManage.products[industry.typeid].Count)
        {
            RefreshRawList();
            StartCoroutine(AutoLayOut());
        }
        // Every item was just hidden, so GetDisableItem hands them out again in list order; new
        // copies of the template are added only when the list outgrows the pool.
        for (int i = 0; i < rawList.Count; i++)
        {

            RawItem freeItem = GetDisableItem();
            if (freeItem != null)
            {
                freeItem.InitMakeNeed(rawList[i], industry);
                freeItem.ShowView();
            }
            else
            {
                RawItem item = Instantiate(prefabRawItem.gameObject).GetComponent<RawItem>();
                item.Init();
                item.transform.SetParent(prefabRawItem.transform.parent, false);
                item.InitMakeNeed(rawList[i], industry);
                item.ShowView();
                rawItems.Add(item);
            }
        }
    }
    void RefreshProductline(bool LayOut = true)
    {
        RefreshSellShow(market);
        RefreshShowBuyRaw();
        RefreshMake();
        RefreshComponyInfo();
        if (changePanel.IsActive())
        {
            changePanel.RefreshView();
        }
    }
    void RefreshMake()
    {
        // A line item refreshes only when it is visible and no layout pass is running.
        for (int i = 0; i < staffsItem.itemList.Count; i++)
        {
            if (isLayOutOver && staffsItem.itemList[i].IsActive())
            {
                staffsItem.itemList[i].RefreshView();
            }
        }
    }
    private void Update()
    {
        if (!isShow)
        {
            return;
        }
        // Runs the full refresh every frame while the panel is shown, so the figures follow
        // simulation changes without any events.
        RefreshProductline(false);
        if (ChangPanel == null)
        {
            ChangPanel = GetObject<ChangeValuePanel>();
        }
        if (ChangPanel.IsActive())
        {
            ChangPanel.RefreshView();
        }

    }
    void RefreshRawList()
    {
        // Collects the distinct ids needed by every product of the company type. rawList is not
        // cleared here, so the Clear in InitIndustry is what resets it between companies.
        CanProductNum = play.SatManage.products[industry.typeid].Count;
        for (int j = 0; j < play.SatManage.products[industry.typeid].Count; j++)
        {
            string[] material = itemdata[play.SatManage.products[industry.typeid][j]]["makeneed"].Split(';');
            for (int i = 0; i < material.Length; i++)
            {
                // Each makeneed entry is split on '|' and only the part before the first '|' is
                // kept as the id. The entries "a|2;b|1" add "a" and "b", and ids already listed
                // are skipped.
                if (!rawList.Contains(material[i].Split('|')[0]))
                {
                    rawList.Add(material[i].Split('|')[0]);
                }
            }
        }

    }

    RawItem GetDisableItem()
    {
        for (int i = 0; i < rawItems.Count; i++)
        {
            if (!rawItems[i].IsActive())
            {
                return rawItems[i];
            }
        }
        return null;
    }
    IEnumerator AutoLayOut()
    {
        // Switches the raw container and the scroll content off and back on across separate
        // frames, so their layout is recalculated when they are re-enabled; meanwhile isLayOutOver
        // holds off line refreshes.
        isLayOutOver = false;
        yield return 0;
        prefabRawItem.transform.parent.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(false);
        yield return 0;
        scrollView.gameObject.SetActive(true);
        yield return 0;
        prefabRawItem.transform.parent.gameObject.SetActive(true);
        isLayOutOver = true;
    }
    bool JudgeCanBuy(string id)
    {
        // Linear search of the config material ids; returns true only for an exact match.
        for (int i = 0; i < material.Length; i++)
        {
            if (material[i] == id)
            {
                return true;
            }
        }
        return false;
    }
    void OnDisable()
    {
        // Stops the per-frame refresh in Update until InitIndustry binds a company again.
        isShow = false;
    }
}
