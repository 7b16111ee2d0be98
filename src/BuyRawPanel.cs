/*
 * Shows a popup of purchase rows for the raw materials a building accepts, with one button that
 * buys them all. InitView stores the material ids and the raw id list, then RefreshView shows a
 * pooled BuyRawItem row only for raw ids found in material. Each row writes its chosen quantity
 * into itemNum, so the choice survives a rebuild. The buy button sums the row totals and shows a
 * hint if the company cannot pay. Otherwise it buys every row, calls RefreshIndustryInfo(false)
 * and closes. During early guide steps, showing the panel points the guide at the first row's add
 * button and then at the buy button.
 */
using System;
using System.Collections.Generic;
using MudTool;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BuyRawPanel : PopupUIbase
{

    BuyRawItem prafabItem;
    List<BuyRawItem> itemList;
    /// <summary>
    /// Ids the building accepts; JudgeCanBuy filters rawlist against this array.
    /// </summary>
    private string[] material;//建造材料
    List<string> rawlist;
    PlayerInfo play;
    ButtonExtend btnCancel;
    bool isfirst;
    string typeid;
    ButtonExtend btnBuy;
   public UnityAction<bool> RefreshIndustryInfo;
    private Company company;
    /// <summary>
    /// Quantity chosen for each raw id. The rows' callbacks write it, rebuilt rows read it back,
    /// and InitView clears it.
    /// </summary>
    Dictionary<string, int> itemNum;
    /// <summary>
    /// Size of rawlist at the last rebuild. RefreshView rebuilds the rows only when this differs
    /// from the current size; otherwise it only refreshes prices.
    /// </summary>
    int nowcount = 0;//原料实际数量
    PlayerInfo player { get { if (play == null) { play = GetObject<PlayerInfo>(); } return play; }
        set { play = value; }
    }
    public override void Init()
    {
        base.Init();
        prafabItem = transform.Find("Scroll View").Find("Viewport").Find("Content").Find("BuyRawItem").GetComponent<BuyRawItem>();
        prafabItem.HideView();
        rawlist = new List<string>();
        itemList = new List<BuyRawItem>();
        btnBuy = transform.Find("btnbuy").GetComponent<ButtonExtend>();
        btnCancel= transform.Find("btnCancel").GetComponent<ButtonExtend>();
        btnCancel.onClick_AddListener(() =>
        {
            HideView();
        });
        btnBuy.onClick_AddListener(() =>
        {
            float total = 0;
            // Buys only when the sum of all rows' totals fits the company's money, so either every
            // row is bought or none is.
            for (int i = 0; i < itemList.Count; i++)
            {
                total += itemList[i].GetAllPrice();
            }
            if (total > company.GetAllMoney())
            {
                this.GetObject<HintPanel>().ShowHint("提示", "资金不足，无法全部采购", new[] { "确定" }, new UnityAction[] { () => {
                this.GetObject<HintPanel>().HideView();
                } });
                return;
            }
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].BuyRaw();
            }
            // Invoked directly, so RefreshIndustryInfo must be assigned before the buy button can
            // be pressed.
            RefreshIndustryInfo(false);
            HideView();
        });
        itemNum = new Dictionary<string, int>();

        
        OnShowViewCallback(() =>
        {
            isfirst = true;
            // The guide for steps below 4 reads itemList[0], so at least one row must already
            // exist.
            if (player.unLockManage.GetGuideStep() < 4)
            {
                GetObject<Guide>().ShowGuide(itemList[0].btnAdd1.transform as RectTransform);
                itemList[0].OnGuide = () =>
                {
                    GetObject<Guide>().ShowGuide(btnBuy.transform as RectTransform);
                };
            }
        });

    }
    public void InitView(string[] material,List<string> rawList,string typeid,Company com)
    {
        this.material = material;
        rawlist = rawList;
        this.typeid = typeid;
        company = com;
        itemNum.Clear();
        // Resetting this to 0 makes RefreshView rebuild the rows for any non-empty list, even one
        // the same size as before.
        nowcount = 0;
        RefreshView();
        ShowView();
    }

    public void RefreshView()
    {
       
        // Rebuild path: hides every row, then fills each allowed raw id into a hidden row or into
        // a fresh clone of the template.
        if (nowcount != rawlist.Count)
        {
            nowcount = rawlist.Count;
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].HideView();
            }

            for (int i = 0; i < rawlist.Count; i++)
            {
                if (!JudgeCanBuy(rawlist[i]))
                {
                    continue;
                }
                BuyRawItem item = GetDisableItem();
                int tempNum = 0;
                // Restores the quantity chosen earlier; ids never chosen start at 0.
                if (itemNum.ContainsKey(rawlist[i]))
                {
                    tempNum = itemNum[rawlist[i]];
                }
                if (item != null)
                {
                    item.InitShowView(rawlist[i], company, tempNum, (id, num) =>
                    {
                        itemNum[id] = num;
                    });
                    item.ShowView();
                }
                else
                {
                    // Clones the template under the same parent. Init runs before InitShowView
                    // because InitShowView uses the parts that Init looks up.
                    item = Instantiate(prafabItem.gameObject).GetComponent<BuyRawItem>();
                    item.transform.SetParent(prafabItem.transform.parent, false);
                    item.transform.localScale = Vector3.one;
                    item.Init();
                    item.ShowView();
                    item.InitShowView(rawlist[i], company, tempNum, (id, num) =>
                    {
                        itemNum[id] = num;
                    });
                    itemList.Add(item);
                }
            }
        }
        else
        {
            // Same size: re-reads prices only for visible rows and keeps their quantities.
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].IsActive())
                {
                    itemList[i].RefreshView();
                }
            }
        }
    }
    /// <summary>
    /// Returns the first inactive pooled row, or null, which tells RefreshView to clone a new row.
    /// </summary>
    public BuyRawItem GetDisableItem()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            if (!itemList[i].IsActive())
            {
                return itemList[i];
            }
        }
        return null;
    }
    public override void HideView()
    {
        if (isfirst)
        {
            isfirst = false;
        }
        base.HideView();
    }

    /// <summary>
    /// Linear search of material. InitView must set material first, or reading its Length throws
    /// NullReferenceException.
    /// </summary>
    private bool JudgeCanBuy(string id)
    {
        for (int i = 0; i < material.Length; i++)
        {
            if (material[i] == id)
            {
                return true;
            }
        }
        return false;
    }
}
