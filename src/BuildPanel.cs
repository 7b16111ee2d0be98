/*
 * Lists properties in two modes inside one panel: a sales office where listed houses can be
 * bought, and an owned-property view where each house can be sold or assigned to a company.
 * BuildPanel fills the scroll list with BuildItem rows and prices each house from its config price
 * scaled by today's fee. Each row's buttons open confirmation hints that call the build manager
 * and then rebuild the list. The mode opened last is stored in Refresh so RefreshView can redraw
 * it, and HideView undoes the bottom-bar and home-button changes that opening made.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MudTool;
using UnityEngine.Events;

/// <summary>
/// 房产界面Item
/// </summary>
public class BuildItem : BaseGmManage
{

	private Text labroomNum;//房间数
	private Text labaddress;
	private Text labprice;

	private ButtonExtend btnClick;
	private Image imgIcon;

	private ButtonExtend btnSllot;//配置住宿
	/// <summary>
	/// Looks up the row's child widgets by fixed names; it must run before either InitShow method,
	/// which write to these fields.
	/// </summary>
	public override void Init()
	{
		base.Init();
		labroomNum = transform.Find("roomNum").GetComponent<Text>();
		labaddress = transform.Find("address").GetComponent<Text>();
		labprice = transform.Find("price").GetComponent<Text>();
		btnClick = transform.Find("Button").GetComponent<ButtonExtend>();
		btnSllot = transform.Find("allot").GetComponent<ButtonExtend>();
		imgIcon = transform.Find("Image").GetComponent<Image>();
    }
    
    public void InitShowBuy(Sprite icon,int room,string address,int price,bool isSell,UnityAction action)
	{
		labroomNum.text = "房间数:" + room + "室";
		labaddress.text = "地址:" + address;
		imgIcon.sprite = icon;
		labprice.text = "总价:" + price.ToString();
		// Clearing listeners first means repeated calls on the same row leave only the current
		// action attached.
		btnClick.onClick_RemoveAllListener();
		btnClick.onClick_AddListener(action);
		if (isSell)
        {
			btnClick.transform.GetChild(0).GetComponent<Text>().text = "已售出";

		}    
        else
        {
			btnClick.transform.GetChild(0).GetComponent<Text>().text = "购买";
		}
		// A sold listing keeps its row but shows the sold label and cannot be clicked; the assign
		// button only belongs to owned houses, so it is hidden here.
		btnClick.interactable = !isSell;
		btnSllot.gameObject.SetActive(false);
	}
    public void InitShowSell(Sprite icon, int room, string address, int price,string com, UnityAction action,UnityAction sllot)
    {
        labroomNum.text = "房间数:" + room + "室\t分配:"+com;
        labaddress.text = "地址:" + address;
        imgIcon.sprite = icon;
        labprice.text = "总价:" + price.ToString();
        btnClick.onClick_RemoveAllListener();
		btnClick.onClick_AddListener(action);
		btnSllot.gameObject.SetActive(true);
		btnClick.interactable = true;
		btnClick.transform.GetChild(0).GetComponent<Text>().text = "出售";
		btnSllot.onClick_RemoveAllListener();
		btnSllot.onClick_AddListener(sllot);
    }
}
/// <summary>
/// 房产选项界面
/// </summary>
public class BuildPanel : BaseGmManage
{
	public ItemManage<BuildItem> buildItem;
	
	private ButtonExtend btnBack;

	private Text labTitle;
	private Text labinfo;
	private Text labBottomTitile;

	private PlayerInfo play;
	public Sprite[] Icons;

	private BuildChangeSllot sllotPanel;

	private XmlData xmldata;
	private UnityAction Refresh;
	private Toggle togAttention;
	private Text labDes;

	/// <summary>
	/// Refresh is only set by InitBuyView or InitSellOrAllotView, so calling this before either has
	/// run throws.
	/// </summary>
	public override void RefreshView()
	{
		base.RefreshView();
		Refresh.Invoke();
    }
    
    public override void Init()
	{
		base.Init();
		btnBack = transform.parent.Find("Bottom/Back").GetComponent<ButtonExtend>();
		togAttention = transform.Find("Toggle").GetComponent<Toggle>();
		// The toggle writes straight into the player settings; play is fetched lazily by the two
		// Init...View methods, and the toggle is only made visible by InitBuyView.
		togAttention.onValueChanged.AddListener((bool bo) => { play.setting.BuildAttention = bo; });
		labBottomTitile = transform.parent.Find("Bottom/Text").GetComponent<Text>();
		labinfo = transform.Find("info").GetComponent<Text>();
		labTitle = transform.Find("Text").GetComponent<Text>();
		labDes = transform.Find("dec").GetComponent<Text>();
		// The row template under the scroll content becomes the prefab for ItemManage and is
		// hidden so only instantiated rows appear.
		buildItem = new ItemManage<BuildItem>(transform.Find("Scroll View/Viewport/Content").Find("BuildItem").GetComponent<BuildItem>());
		buildItem.prefabItem.HideView();
		sllotPanel = transform.parent.Find("ChangeSllot").GetComponent<BuildChangeSllot>();
		sllotPanel.Init();
		xmldata = new XmlData("Company");
	}
	
	public void InitBuyView()//买
	{
		if (play == null)
        {
			play = GetObject<PlayerInfo>();
		}
		buildItem.HideAll();
		Refresh = InitBuyView;
		labTitle.text = "售楼处";
		togAttention.gameObject.SetActive(true);
		togAttention.isOn = play.setting.BuildAttention;
		labinfo.text = "(已购买"+ play.buildManage.GetBuildData().BuyID.Count +")";
		for (int i = 0; i < play.buildManage.GetBuildData().ShowID.Count; i++)
		{
			var item = buildItem.Instantiate();
			var temp = play.buildManage.GetBuildData().ShowID[i];
			string address = play.buildManage.GetAddressString(temp);
			int icon = MyConvert.StringToInt(play.buildManage.houseData[temp.Id]["icon"]);
			int room = MyConvert.StringToInt(play.buildManage.houseData[temp.Id]["room"]);
			int price = MyConvert.StringToInt(play.buildManage.houseData[temp.Id]["price"]);
			// TodayFee acts as a percentage of the configured price, truncated to int: a config
			// price of 200000 with TodayFee 120 gives 200000 * 0.01 * 120 = 240000.
			price = (int)(price * 0.01f * play.buildManage.GetBuildData().TodayFee);
			// Config icon values are 1-based, so icon 1 selects Icons[0]. Buying only happens
			// after the hint's confirm button; the list is then rebuilt so the rows and bought
			// count reflect the purchase.
			item.InitShowBuy(Icons[icon-1],room,address,price,temp.IsSell, () => { ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "是否确定购买", new string[] { "取消", "确定" }, () => { ObjectManage.GM.GetObject<HintPanel>().HideView(); }, () => { ObjectManage.GM.GetObject<HintPanel>().HideView(); play.buildManage.BuyBuildData(temp); InitBuyView(); }); });
        }

		ShowView();
		labDes.gameObject.SetActive(false);
		btnBack.transform.parent.gameObject.SetActive(true);
		labBottomTitile.text = "售楼处";
		GameCenter.Single.homeFrame.SetButton(false);
		btnBack.onClick_RemoveAllListener();
		btnBack.onClick_AddListener(()=> { HideView(); });
	}
	
	public void InitSellOrAllotView()//房产   卖  改
	{
        // Registering this method as the assign panel's hide callback makes closing that panel
        // redraw the owned list with the new assignment.
        sllotPanel.OnHideViewCallback(InitSellOrAllotView);
        if (play == null)
        {
            play = GetObject<PlayerInfo>();
        }
		Refresh = InitSellOrAllotView;
		buildItem.HideAll();
		labTitle.text = "房产";
        togAttention.gameObject.SetActive(false);
        labinfo.text = "(已购买" + play.buildManage.GetBuildData().BuyID.Count + ")";
		buildItem.HideAll();
		for (int i = 0; i < play.buildManage.GetBuildData().BuyID.Count; i++)
		{
			var item = buildItem.Instantiate();
			var temp = play.buildManage.GetBuildData().BuyID[i];
			string address = play.buildManage.GetAddressString(temp);
			int icon = MyConvert.StringToInt(play.buildManage.houseData[temp.Id]["icon"]);
			int room = MyConvert.StringToInt(play.buildManage.houseData[temp.Id]["room"]);
			int price = MyConvert.StringToInt(play.buildManage.houseData[temp.Id]["price"]);
			price = (int)(price * 0.01f * play.buildManage.GetBuildData().TodayFee);
			// A house with a null or empty company id shows as idle; otherwise its id is looked up
			// in the Company data and its name shown with a company suffix.
			string com = temp.Com == string.Empty || temp.Com == null ? "闲置" : xmldata[temp.Com]["name"] +"公司";
			// The sell hint tells the player that staff without housing resign the next day and
			// that houseFee percent is taken as agent fee; confirming sells the house and rebuilds
			// the list.
			item.InitShowSell(Icons[icon - 1], room, address, price,com, () => { ObjectManage.GM.GetObject<HintPanel>().ShowHint("提示", "无住处的员工将在次日辞职，\n出售后将抽取" + play.buildManage.houseFee + "%的中介费\n是否确实出售", new string[] { "取消", "确定" }, () => { ObjectManage.GM.GetObject<HintPanel>().HideView(); }, () => { ObjectManage.GM.GetObject<HintPanel>().HideView(); play.buildManage.SellBuildData(temp); InitSellOrAllotView(); }); },()=>{ sllotPanel.ShowPanelView(temp); InitSellOrAllotView(); });
		}
		labDes.gameObject.SetActive(play.buildManage.GetBuildData().BuyID.Count == 0);
		ShowView();
		btnBack.transform.parent.gameObject.SetActive(true);
		labBottomTitile.text = "房产";
		GameCenter.Single.homeFrame.SetButton(false);
		btnBack.onClick_RemoveAllListener();
		btnBack.onClick_AddListener(() => { HideView(); });
	}

    /// <summary>
    /// Besides hiding itself this restores what the Init...View methods changed: the bottom bar is
    /// hidden and both the home frame and invest button panel are re-enabled.
    /// </summary>
    public override void HideView()
    {
        base.HideView();
		btnBack.transform.parent.gameObject.SetActive(false);
		GameCenter.Single.homeFrame.SetButton(true);
		GameCenter.Single.investPanel.SetButtonPanel(true);
	}
}
