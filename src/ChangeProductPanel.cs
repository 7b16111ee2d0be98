/*
 * Shows a popup that lists the products of the industry's company type as ChangeProductItem cards,
 * in produce mode or sell mode. RefreshView walks play.SatManage.products, reusing cards by index
 * and cloning the template when it runs out. It fills each card with costs in produce mode, or
 * with stock and sell price in sell mode. Selecting a card switches the industry's product when it
 * differs, then closes the panel. Clicking the mask calls OnSelect(true) once selectID is set,
 * then closes. The card for the current product is highlighted without firing its callback.
 */
using System;
using System.Collections.Generic;
using MudTool;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChangeProductPanel : PopupUIbase
{
    ChangeProductItem prefabItem;
    public ChangeProductItem nowSelect;
    List<ChangeProductItem> items;
    PlayerInfo play;
    /// <summary>
    /// Empty until a card picks a product other than the current one. This class never resets it,
    /// so later mask clicks still call OnSelect.
    /// </summary>
    public string selectID = string.Empty;
    public UnityAction<bool> OnSelect;
    public bool isSell = false;
    XmlData comData;
    XmlData itemData;
    Industry industry;
    public override void Init()
    {
        base.Init();
        OnClickMaskCallback(() =>
        {
            if (selectID != string.Empty)
            {
                OnSelect(true);
            }
            HideView();
        });
        // The template card is hidden here and only cloned, never shown itself.
        prefabItem = transform.GetChild(0).GetChild(0).GetChild(0).Find("ChangItem").GetComponent<ChangeProductItem>();
        items = new List<ChangeProductItem>();
        prefabItem.HideView();
        comData = new XmlData("Company");
        itemData = new XmlData("Item");
    }
    public void ShowView(Industry industry,bool isSell = false)
    {
        this.isSell = isSell;
        this.industry = industry;
        RefreshView();
        base.ShowView();
    }

    public void RefreshView()
    {
        // Hides all cards first, so cards beyond the current product count stay hidden.
        HideAll();
        play = GetObject<PlayerInfo>();
        for (int i = 0; i < play.SatManage.products[industry.com.typeid].Count; i++)
        {
            ChangeProductItem item;
            string name = itemData[play.SatManage.products[industry.com.typeid][i]]["name"];
            string pid = play.SatManage.products[industry.com.typeid][i];
            if ( !isSell)
            {
                if (i >= items.Count)
                {
                    var go = GameObject.Instantiate(prefabItem.gameObject);
                    item = go.GetComponent<ChangeProductItem>();
                    item.transform.SetParent(prefabItem.transform.parent, false);
                    item.Init();
                    items.Add(item);
                }
                else
                {
                    item = items[i];
                }
               
                // makeneed is a ';'-separated list of "id|amount" pairs: "a|2;b|1" gives the lines
                // "<name of a>x2" and "<name of b>x1". An id of "-1" is skipped and leaves its
                // slot null. The extra last slot holds the processing cost.
                string[] makeNeeds = itemData[play.SatManage.products[industry.com.typeid][i]]["makeneed"].Split(';');
                string[] raw = new string[makeNeeds.Length+1];
                for (int j = 0; j < makeNeeds.Length; j++)
                {
                    var need = makeNeeds[j].Split('|');
                    if (need[0] == "-1") continue;
                    raw[j] = itemData[need[0]]["name"] + "x" + MyConvert.StringToFloat(need[1]);
                }
                // The cost line is makecost scaled by the player's cost multiplier for this
                // product and company type.
                raw[makeNeeds.Length] = "加工成本:"+MyConvert.StringToFloat(itemData[pid]["makecost"])* this.GetObject<PlayerInfo>().GetMakeCostAddition(pid, industry.com.typeid);
                
                item.SetText(name, itemData[pid]["icon"], raw);
                item.OnSelect = () =>
                {
                    if (nowSelect != null)
                        nowSelect.CancelSelect();
                    // Picking the product already in use only re-highlights the card and closes;
                    // SetProductId runs only on a change.
                    if (pid != industry.productId)
                    {
                        selectID = pid;
                        industry.SetProductId(pid);
                    }

                    nowSelect = item;
                    HideView();
                };
                // Highlights the current product through OnClick(false), so OnSelect does not fire
                // and close the panel during the refresh.
                if (industry.productId == play.SatManage.products[industry.com.typeid][i])
                {
                    nowSelect = item;
                    item.OnClick(false);
                }
            }
            else
            {
                if (i >= items.Count)
                {
                    var go = GameObject.Instantiate(prefabItem.gameObject);
                    item = go.GetComponent<ChangeProductItem>();
                    item.transform.SetParent(prefabItem.transform.parent, false);
                    item.Init();
                    items.Add(item);
                }
                else
                {
                    item = items[i];
                }

                // Sell mode passes {stock, price}: the stock from the packet with no decimals, and
                // the unit sell price scaled by the market multiplier for this company type.
                item.SetText(name, itemData[pid]["icon"], new[] {this.GetObject<PlayerInfo>().packet.getNum(pid).ToString("F0"), "单价:"+ (this.GetObject<PlayerInfo>().GetItemSellPrice(pid) * play.GetMarketSellPriceAddition(pid, industry.com.typeid)).ToString("F0") },true);
                item.OnSelect = () =>
                {
                    if (nowSelect != null)
                        nowSelect.CancelSelect();
                    if (pid != industry.productId)
                    {
                        selectID = pid;
                        industry.SetProductId(pid);
                    }

                    nowSelect = item;
                    HideView();
                };
                if (industry.productId == play.SatManage.products[industry.com.typeid][i])
                {
                    nowSelect = item;
                    item.OnClick(false);
                }
            }
            item.ShowView();
        }
    }

    /// <summary>
    /// Hides the cards but keeps them in items, so RefreshView can reuse them by index.
    /// </summary>
    public void HideAll()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].HideView();
        }
    }
}
