/*
 * Shows one row of the auction or storage list: a name, a description, an icon, a price line, a
 * status line and one button whose caption and enabled state follow the item's numeric state. The
 * owning panel calls Init once. It then calls either InitAuctionPanel for an auction lot or
 * InitCollect for an owned item. During bidding it calls SetFinel, SetButtonText and StartTween as
 * bids arrive. The background image's fill serves as a five-second bar that each bid restarts.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SaveDataPacket;
using UnityEngine.Events;
using MudTool;


public class AuctionItem : BaseGmManage
{
    private Text labname;
    private Text labinfo;
    private Text labprice;
    private Text labFinal;
    private ButtonExtend btnClick;
    public Image imgBg;

    private Image imgIcon;
    private AuctionitemData item;
    private Text labState;

    public override void Init()
    {
        base.Init();
        labname = transform.Find("name").GetComponent<Text>();
        labinfo = transform.Find("info").GetComponent<Text>();
        labprice = transform.Find("price").GetComponent<Text>();
        labFinal = transform.Find("final").GetComponent<Text>();
        imgBg = transform.Find("bg").GetComponent<Image>();
        btnClick = transform.Find("Button").GetComponent<ButtonExtend>();
        imgIcon = transform.Find("Image").GetComponent<Image>();
        labState = transform.Find("state").GetComponent<Text>();
        // The background fill is the bid bar and stays empty until StartTween runs.
        imgBg.fillAmount = 0f;
    }

    public void InitAuctionPanel(Sprite icon, string name, string info, float price
        ,AuctionitemData data, UnityAction action)
    {
        item = data;
        labFinal.text = string.Empty;
        int state = data.State;
        labname.text = name;
        labinfo.text = info;
        imgIcon.sprite = icon;
        labprice.text ="起拍价:"+ price.ToString("F0");
        btnClick.gameObject.SetActive(true);
        // Clearing listeners before adding one leaves a single click handler, even when the same
        // row is set up again.
        btnClick.onClick_RemoveAllListener();
        btnClick.onClick_AddListener(action);
        imgBg.fillAmount = 0f;
        // State codes are 5 for stopped, 1 for won and 0 for not yet open with an enabled bid
        // button; any other value is shown as a lost lot with the button hidden.
        switch (state)
        {
            case 5:
                labState.text = "停止拍卖";
                btnClick.transform.GetChild(0).GetComponent<Text>().text = "停止拍卖";
                btnClick.gameObject.SetActive(false);
                break;
            case 1:
                labState.text = "已拍到";
                btnClick.transform.GetChild(0).GetComponent<Text>().text = "已成交";
                btnClick.gameObject.SetActive(false);
                break;
            case 0:
                labState.text = "未开拍";
                btnClick.transform.GetChild(0).GetComponent<Text>().text = "竞拍";
                btnClick.gameObject.SetActive(true);
                btnClick.interactable = true;
                break;
            default:
                state = 2;
                labState.text = "未拍到";
                btnClick.transform.GetChild(0).GetComponent<Text>().text = "竞拍失败";
                btnClick.gameObject.SetActive(false);
                btnClick.interactable = false;
                break;
        }
    }

    /// <summary>
    /// In storage mode the price line shows the owned count, the status and final-price lines are
    /// cleared, and the use button appears only when isShowButton is true.
    /// </summary>
    public void InitCollect(Sprite icon, string name, string info,int num, bool isShowButton,UnityAction action)
    {
        labprice.text = "拥有数量:"+num;
        labState.text = string.Empty;
        labFinal.text = string.Empty;
        imgIcon.sprite = icon;
        labname.text = name;
        labinfo.text = info;
        btnClick.gameObject.SetActive(isShowButton);
        btnClick.interactable = true;
        btnClick.onClick_RemoveAllListener();
        btnClick.onClick_AddListener(action);

        btnClick.transform.GetChild(0).GetComponent<Text>().text ="使用";
    }

    /// <summary>
    /// Only the stopped state (5) is re-checked, using the record stored by InitAuctionPanel.
    /// </summary>
    public override void RefreshView()
    {
        base.RefreshView();
        if (item.State == 5)
        {
            labState.text = "停止拍卖";
            btnClick.transform.GetChild(0).GetComponent<Text>().text = "停止拍卖";
            btnClick.gameObject.SetActive(false);
        }
    }

    public void SetFinel(float money,bool isover=false)
    {
        if (!isover)
        {
            labFinal.text = "当前价:" + money.ToString("F0");
        }
        else
        {
            labFinal.text = "成交价:" + money.ToString("F0");
        }
    }

    /// <summary>
    /// State 3 means the player holds the top bid, so the raise button is shown but disabled. State
    /// 4 means someone outbid them, so it is enabled. States 1 and 2 hide it. Other values change
    /// nothing.
    /// </summary>
    public void SetButtonText(int State)
    {
        if (State == 3)
        {
            labState.text = "已出价";
            btnClick.transform.GetChild(0).GetComponent<Text>().text = "加价";
            btnClick.gameObject.SetActive(true);
            btnClick.interactable = false;
        }
        else if (State == 4)
        {
            labState.text = "他人出价";
            btnClick.transform.GetChild(0).GetComponent<Text>().text = "加价";
            btnClick.gameObject.SetActive(true);
            btnClick.interactable = true;
        }
        else if (State == 1)
        {
            labState.text = "已拍到";
            btnClick.transform.GetChild(0).GetComponent<Text>().text = "已成交";
            btnClick.gameObject.SetActive(false);
            btnClick.interactable = false;
        }
        else if (State == 2)
        {
            labState.text = "未拍到";
            btnClick.transform.GetChild(0).GetComponent<Text>().text = "竞拍失败";
            btnClick.gameObject.SetActive(false);
            btnClick.interactable = false;
        }
    }
    
    /// <summary>
    /// DOComplete finishes a running fill tween, whose callback empties the bar, so each bid
    /// restarts the five-second fill from zero rather than stacking tweens.
    /// </summary>
    public void StartTween()
    {
        imgBg.DOComplete();
        imgBg.fillAmount = 0f;
        imgBg.DOFillAmount(1f, 5f).OnComplete(() =>
        {
            imgBg.fillAmount = 0f;
        });
    }

    /// <summary>
    /// Completes and empties the bar so that a hidden row shows no half-filled bar later.
    /// </summary>
    public void OnDisable()
    {
        imgBg.DOComplete();
        imgBg.fillAmount = 0f;
    }

}
