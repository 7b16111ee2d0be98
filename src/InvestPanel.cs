/*
 * Hub for the investment features: a scrolling button list opens horse racing, property buying and
 * owning, stocks, auctions, collections and the talent panel. Init wires each button to check the
 * feature's unlock state before opening its sub-panel and hiding the button list. SetButtonPanel
 * shows or hides that list and, for every locked feature, shows a mask with its opening time.
 * RefreshView refreshes whichever sub-panels are active, and HideView deactivates them.
 */
using UnityEngine;
using UnityEngine.UI;
using MudTool;

public class InvestPanel : BaseGmManage
{
	private ButtonExtend btnStock;
	private ButtonExtend btnHorse;
	private ButtonExtend btnBuild;
	private ButtonExtend btnAuction;
	private ButtonExtend btnStoreroom;
	private ButtonExtend btntalent;
	private ButtonExtend btnBuyBuild;

	private GameObject btnsPanel;

	private PlayHoursPanel horsePanel;
	private BuildPanel buildPanel;
	private AuctionPanel auctionPanel;
	private ManagerPanel managerPanel;
	private HospitalPanel hospitalPanel;
	private StockPanel stockPanel;

	private PlayerInfo play;

	/// <summary>
	/// Sub-panels are initialised here before any button can open them.
	/// </summary>
	public override void Init()
	{
		base.Init();
		btnsPanel = transform.Find("Buttons/Scroll View").Find("Viewport/Content").gameObject;
		btnStock = btnsPanel.transform.Find("BtnStock").GetComponent<ButtonExtend>();
		btnHorse = btnsPanel.transform.Find("BtnHorse").GetComponent<ButtonExtend>();
		btnBuild = btnsPanel.transform.Find("BtnBuild").GetComponent<ButtonExtend>();
		btnAuction = btnsPanel.transform.Find("BtnAuction").GetComponent<ButtonExtend>();
		btnStoreroom = btnsPanel.transform.Find("BtnStoreroom").GetComponent<ButtonExtend>();
		btntalent = btnsPanel.transform.Find("Btntalent").GetComponent<ButtonExtend>();
		btnBuyBuild = btnsPanel.transform.Find("BtnBuyBuild").GetComponent<ButtonExtend>();

		horsePanel = transform.Find("PlayHoursPanel").GetComponent<PlayHoursPanel>();
        horsePanel.Init();
		buildPanel = transform.Find("BuildPanel").GetComponent<BuildPanel>();
		buildPanel.Init();
		managerPanel = transform.Find("ManagerPanel").GetComponent<ManagerPanel>();
		managerPanel.Init();
		auctionPanel = transform.Find("AuctionPanel").GetComponent<AuctionPanel>();
		auctionPanel.Init();
		stockPanel = transform.Find("StockPanel").GetComponent<StockPanel>();
		stockPanel.Init();

        // At this point play may still be unavailable, which is why SetButtonPanel returns early
        // when it cannot fetch the player.
        SetButtonPanel( true);

		btnHorse.onClick_AddListener(()=> {
            // Opening calls pass true to GetUnLockState while the mask refresh passes false; the
            // unlock ids and the first-tip ids are separate numberings, here unlock 1 pairs with
            // tip 5.
            if (play.unLockManage.GetUnLockState("1", true))
			{
				horsePanel.ShowView();
				play.unLockManage.SetShowFirstTips("5");
				SetButtonPanel( false);
			}
		});
		btnBuild.onClick_AddListener(()=> {
            if (play.unLockManage.GetUnLockState("6", true))
			{
				// Owned properties and the sales office share one BuildPanel, opened in different
				// modes under unlock ids 6 and 3.
				buildPanel.InitSellOrAllotView();
				play.unLockManage.SetShowFirstTips("2");
				SetButtonPanel( false);
			}
		});
		btnBuyBuild.onClick_AddListener(() => {
            if (play.unLockManage.GetUnLockState("3", true))
            {
				buildPanel.InitBuyView();
				play.unLockManage.SetShowFirstTips("1");
				SetButtonPanel(false);
			}
		});
		btnStock.onClick_AddListener(() => { 
            if (play.unLockManage.GetUnLockState("2", true))
            {
				stockPanel.ShowView();
				play.unLockManage.SetShowFirstTips("4");
				// Only the stock button disables the home frame buttons here; the build panel
				// modes do it themselves.
				GameCenter.Single.homeFrame.SetButton(false);
				SetButtonPanel( false);
			}
		});
		btnAuction.onClick.AddListener(()=> { 
            if (play.unLockManage.GetUnLockState("4", true))
            {
				auctionPanel.ShowView();
				play.unLockManage.SetShowFirstTips("3");
				SetButtonPanel( false);
			}
		});
		
		btnStoreroom.onClick.AddListener(() => { 
            if (play.unLockManage.GetUnLockState("7", true))
            {
				// The collection button opens the auction panel in its collection mode rather than
				// a separate panel.
				auctionPanel.InitCollect();
				play.unLockManage.SetShowFirstTips("6");
				SetButtonPanel( false);
			}
		});
		btntalent.onClick_AddListener(()=> {
            if (play.unLockManage.GetUnLockState("5", true))
            {
				ShowTalentPanel();
				SetButtonPanel( false);
			}
		});
	}

	public void ShowTalentPanel()
	{
		managerPanel.InitShowView();
		SetButtonPanel( false);
	}

    #region 开启关闭Button
    public void SetButtonPanel( bool isActive)
    {
        // The list is toggled before the player check, so hiding works even when play is still
        // null.
        btnsPanel.SetActive(isActive);

        if (play == null)
        {
			play = GetObject<PlayerInfo>();
        }
        if (play == null)
        {
			return;
        }
        // Each feature follows the same pattern: locked shows the mask with the text from
        // GetOpenPlayTime, unlocked hides the mask.
        if (!play.unLockManage.GetUnLockState("1", false))//赛马
        {
			SetButtonShow(btnHorse.transform, play.unLockManage.GetOpenPlayTime("1"));
        }
		else
        {
			btnHorse.transform.Find("mask").gameObject.SetActive(false);
        }
        if (!play.unLockManage.GetUnLockState("2", false))//股票
        {
			SetButtonShow(btnStock.transform, play.unLockManage.GetOpenPlayTime("2"));
        }
		else
        {
			btnStock.transform.Find("mask").gameObject.SetActive(false);
        }
        if (!play.unLockManage.GetUnLockState("3", false))//售楼处
        {
			SetButtonShow(btnBuyBuild.transform, play.unLockManage.GetOpenPlayTime("3"));
        }
		else
        {
			btnBuyBuild.transform.Find("mask").gameObject.SetActive(false);
        }
        if (!play.unLockManage.GetUnLockState("4", false))//拍卖
        {
			SetButtonShow(btnAuction.transform, play.unLockManage.GetOpenPlayTime("4"));
        }
		else
        {
			btnAuction.transform.Find("mask").gameObject.SetActive(false);
        }
        if (!play.unLockManage.GetUnLockState("5", false))//管理
        {
			SetButtonShow(btntalent.transform, play.unLockManage.GetOpenPlayTime("5"));
        }
		else
        {
			btntalent.transform.Find("mask").gameObject.SetActive(false);
        }
        if (!play.unLockManage.GetUnLockState("6", false))//房产
        {
			SetButtonShow(btnBuild.transform, play.unLockManage.GetOpenPlayTime("6"));
        }
		else
		{
			btnBuild.transform.Find("mask").gameObject.SetActive(false);
		}
		if (!play.unLockManage.GetUnLockState("7", false))//收藏品
		{
			SetButtonShow(btnStoreroom.transform, play.unLockManage.GetOpenPlayTime("7"));
		}
		else
		{
			btnStoreroom.transform.Find("mask").gameObject.SetActive(false);
		}
	}
	#endregion

	public override void ShowView()
    {
        base.ShowView();
		SetButtonPanel(true);
    }

    public override void HideView()
    {
        base.HideView();
        // Sub-panels are deactivated directly rather than through their HideView, so overrides
        // such as BuildPanel.HideView do not run from here.
        horsePanel.gameObject.SetActive(false);
		buildPanel.gameObject.SetActive(false);
		auctionPanel.gameObject.SetActive(false);
		managerPanel.gameObject.SetActive(false);
		stockPanel.gameObject.SetActive(false);
	}
	public void SetButtonShow(Transform tran, string con)
    {
		// The mask's first child holds the text describing when the feature opens.
		tran.Find("mask").gameObject.SetActive(true);
		tran.Find("mask").GetChild(0).GetComponent<Text>().text = con;
	}
    public  override void RefreshView()
    {
        base.RefreshView();
        // The lock masks are only redrawn while the button list is visible, and only active
        // sub-panels are refreshed, each through its own refresh entry point.
        if (btnsPanel.activeSelf)
        {
			SetButtonPanel(true);
		}
        if (horsePanel.IsActive())
        {
            horsePanel.InitShow();
        }
		if (buildPanel.IsActive())
        {
			buildPanel.RefreshView();
        }
        if (auctionPanel.IsActive())
        {
			auctionPanel.RefreshView();
        }
        if (managerPanel.IsActive())
        {
			managerPanel.RefreshView();
        }
		if (stockPanel.IsActive())
        {
			stockPanel.RefreshPanelShow();
        }
    }
}
