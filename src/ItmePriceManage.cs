/*
 * Keeps a buy price and a sell price for each item id, drawn at random from the "min;max" ranges
 * in the Item config. GetItem creates an entry on first lookup. Account rerolls every known id,
 * and Save returns the entries as an array. Each reroll keeps the previous prices so the spread
 * can be reported.
 */
using SaveDataPacket;
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using MudTool;

public class ItmePriceManage 
{

    PlayerInfo player;

    Dictionary<string, ItemPrice> itemPrices;

    XmlData data;

    public ItmePriceManage(PlayerInfo player)
    {
        this.player = player;
        data = new XmlData("Item");
        itemPrices = new Dictionary<string, ItemPrice>();
    }

    public ItmePriceManage(PlayerInfo player,Google.Protobuf.Collections.RepeatedField<ItemPrice> sdata)
    {
        this.player = player;
        data = new XmlData("Item");
        itemPrices = new Dictionary<string, ItemPrice>();
        if (sdata == null)
        {
            return;
        }
        for (int i=0;i< sdata.Count;i++)
        {
            // Dictionary.Add throws if the saved list repeats an id.
            itemPrices.Add(sdata[i].Id, sdata[i]);
        }
    }

    public ItemPrice[] Save()
    {
        ItemPrice[] res = new ItemPrice[itemPrices.Count];
        itemPrices.Values.CopyTo(res,0);
        return res;
    }
    /// <summary>
    /// 刷新价格
    /// </summary>
    public void Account()
    {
        // Keys are copied first because writing through the indexer while enumerating Keys would
        // break the enumeration.
        string[] ids = new string[itemPrices.Count];
        itemPrices.Keys.CopyTo(ids, 0);
        for (int i=0;i< itemPrices.Count; i++)
        {
            itemPrices[ids[i]] = RefreshPrice(itemPrices[ids[i]]);
        }
    }

    public float GetItemBuyPrice(string id)
    {
        return GetItem(id).BuyPrice;
    }

    public float GetItemSpread(string id)
    {
        // An unknown id reports 0 and, unlike GetItem, creates no entry.
        if(!itemPrices.ContainsKey(id))
        {
            return 0;
        }

        ItemPrice item= itemPrices[id];

        // Uses the buy spread when the item can be bought, otherwise the sell spread. Example:
        // last buy 80 and buy now 95 give 15. A last price of 0 means only one roll so far and
        // gives 0.
        if (item.BuyPrice != -1)
        {
            if (item.LastbuyPrice == 0)
            {
                return 0;
            }
            return item.BuyPrice - item.LastbuyPrice;
        }
        else
        {
            if (item.LastsellPrice == 0)
            {
                return 0;
            }

            return item.SellPrice - item.LastsellPrice;
        }
    }

    public float GetItemSellPrice(string id)
    {
        return GetItem(id).SellPrice;
    }

    public ItemPrice GetItem(string id)
    {
        if (itemPrices.ContainsKey(id))
        {
            return itemPrices[id];
        }
        else
        {
            itemPrices.Add(id, InitItemPrice(id));
            return itemPrices[id];
        }
    }


    ItemPrice InitItemPrice(string id)
    {
        ItemPrice res = new ItemPrice();
        res.Id = id;
        // The first roll copies the default 0 into the last prices, so GetItemSpread reports 0
        // until the next Account.
        res = RefreshPrice(res);
        return res;
    }


    ItemPrice RefreshPrice(ItemPrice item)
    {
        // A config value of "-1" marks the price as unavailable. It is stored as -1, is not
        // rolled, and leaves the last price untouched.
        if (data[item.Id]["buyprice"] == "-1")
        {
            item.BuyPrice = -1;
        }
        else
        {
            string[] range = data[item.Id]["buyprice"].Split(';');
            item.LastbuyPrice = item.BuyPrice;
            item.BuyPrice = RandomTool.GetRandom(MyConvert.StringToInt(range[0]), MyConvert.StringToInt(range[1]));
        }

        if (data[item.Id]["sellprice"] == "-1")
        {
            item.SellPrice = -1;
        }
        else
        {
            string[] range = data[item.Id]["sellprice"].Split(';');
            item.LastsellPrice = item.SellPrice;
            item.SellPrice = RandomTool.GetRandom(MyConvert.StringToInt(range[0]), MyConvert.StringToInt(range[1]));
        }

        return item;
    }

    
}
