/*
 * Shows one production line: its staff count and daily output, the product with its inputs, and a
 * progress bar. A coroutine started by RefreshProgress reads the line's production progress every
 * frame. It starts or stops a looping fill animation and shows why production stopped. The change
 * and manage buttons pass the industry to the ChangProduct and ShowMakeStaff callbacks, which the
 * owner must assign before a click.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using MudTool;
using UnityEngine.Events;


public class IndustryStaffsItem : BaseGmManage
{
    private Text labStaffs;
    private Text labMake;
    private ButtonExtend btnChange;
    private ButtonExtend btnManage;
    private Image progress;
    private Text labinfoW;
    private Text labinfoB;
    /// <summary>
    /// Config labels split on ';', where index 0 is the idle text and the rest are picked at random
    /// while the bar runs.
    /// </summary>
    private string[] labelinfo;
    private Industry industry;
    private XmlData itemdata;
    private Text labState;
    private Image imgIcon;
    public UnityAction<Industry,bool> ChangProduct;
    public UnityAction<Industry> ShowMakeStaff;
    public override void Init()
    {
        base.Init();
        labStaffs = transform.Find("item/num").GetComponent<Text>();
        imgIcon = transform.Find("trage/Image").GetComponent<Image>();
        labState = transform.Find("trage/state").GetComponent<Text>();
        labMake = transform.Find("trage/num").GetComponent<Text>();
        btnManage = transform.Find("item/Button").GetComponent<ButtonExtend>();
        btnChange = transform.Find("trage/Button").GetComponent<ButtonExtend>();
        labinfoW = transform.Find("progress/Text").GetComponent<Text>();
        labinfoB = transform.Find("progress").Find("progress/Text").GetComponent<Text>();
        progress = transform.Find("progress/progress").GetComponent<Image>();
        XmlData defValue = new XmlData("DefaultValue");
        itemdata = new XmlData("Item");
        labelinfo = defValue["IndustryLabel"]["value"].Split(';');
        progress.fillAmount = 0f;
        labinfoB.text = labelinfo[0];
        labinfoW.text = labinfoB.text;
        btnChange.onClick_AddListener(() =>
        {
            ChangProduct(industry,false);
        });
        btnManage.onClick_AddListener(() =>
        {
            ShowMakeStaff(industry);
        });
    }

    public void InitView(Industry industry)
    {
        this.industry = industry;
        RefreshView();
    }

    public override void RefreshView()
    {
        base.RefreshView();
        ProductLine pro = industry as ProductLine;
        // Daily output is makeSpeed × the player's bonus × staff; for example, 2 × 1.5 × 10 shows
        // "30/天".
        labStaffs.text = pro.GetData().Staffs.Num + "人\n"
                         +(pro.makeSpeed* GetObject<PlayerInfo>().GetMakeSpeedAddition(pro.productId,industry.com.typeid) * pro.GetData().Staffs.Num).ToString("F0")+"/天";
        string all = "[";
        // Inputs are appended as name, x, count, with no separator between them, inside one pair
        // of brackets.
        for (int i = 0; i < pro.needitem.Length; i++)
        {
            all +=itemdata[pro.needitem[i].Id]["name"]+"x"+ pro.needitem[i].Num;
        }
        all += "]";
        labMake.text = itemdata[pro.productId]["name"]+all;    
        imgIcon.sprite = GameCenter.Single.LoadIcon(itemdata[pro.productId]["icon"]);
        RefreshProgress();
    }

    public void RefreshProgress()
    {
        // isPlayProg keeps a single watcher coroutine running, and OnDisable clears it so that a
        // later refresh starts a new one.
        if (!isPlayProg)
        {
            StartCoroutine(StartRefreshProgress(industry as ProductLine));
        }
    }

    private bool isPlayProg;
    private bool isPlayTween;
    
    private IEnumerator StartRefreshProgress(ProductLine produce)
    {
        isPlayProg = true;
        // last starts at 1, so a first reading that differs from 1 counts as a change and starts
        // the animation.
        float last = 1f;
        progress.fillAmount = RandomTool.GetRandom(0, 100)*0.01f;
        while (true)
        {
            yield return 0;
           
            // Progress at zero on two frames in a row while animating means production has
            // stopped. The bar is then reset and the reason shown: blank for no staff, short of
            // funds when MoneyCanMake is under 1, otherwise short of materials.
            if (isPlayTween && last <= 0f &&produce.GetNowProductPanel()<=0f)
            {
                progress.DOKill();
                progress.fillAmount = 0f;
                labinfoB.text = labelinfo[0];
                labinfoW.text = labinfoB.text;
                isPlayTween = false;
                if (produce.GetStaffNum() == 0)
                {
                    labState.text =string.Empty;
                }
                else if (produce.MoneyCanMake() < 1f)
                {
                    labState.text = "[生产费用不足]";
                }
                else
                {
                    labState.text = "[生产原料不足]";
                }
            }
            else if(!isPlayTween &&last!=produce.GetNowProductPanel())
            {  
                StartPlayProgress();
                labState.text = string.Empty;
            }
            last = produce.GetNowProductPanel();
        }
    }
    

    private void StartPlayProgress()
    {   
        isPlayTween = true;
        labinfoB.text = labelinfo[RandomTool.GetRandom(1, labelinfo.Length)];
        labinfoW.text = labinfoB.text;
        // The fill is mirrored and then tweened to 1 at one full bar per 3 seconds; for example,
        // 0.3 becomes 0.7 and finishes in 0.9 s. Each completion restarts from 0, so the bar loops
        // until DOKill.
        progress.fillAmount = 1f - progress.fillAmount;
        progress.DOFillAmount(1f, 3f*(1f-progress.fillAmount)).OnComplete(() =>
        {
            StartPlayProgress();
        });
    }

    public void OnDisable()
    {
        // Resets both flags so that the watcher and the animation start again on the next refresh.
        isPlayProg = false;
        isPlayTween = false;
        if (progress != null)
        {
            progress.DOKill();
            progress.fillAmount = 0f;
            labinfoB.text = labelinfo[0];
            labinfoW.text = labinfoB.text;
        }
    }
}
