/*
 * Holds the lots of one auction round inside a save-backed AuctionData and rebuilds them on day 1
 * of each month. Accounts reads the player's game date. On day 1 it calls InitItem, which makes
 * one lot for each distinct liked item of the hired managers and fills the rest, up to five, with
 * random lots from the Auction config. The RefreshState methods move every lot still in state 0 to
 * another state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MudTool;
using SaveDataPacket;
using UnityEngine.Events;

public class Auction
{

    AuctionData data;

    public AuctionData Data
    {
        get
        {
            return data;
        }

        set
        {
            data = value;
        }
    }

    PlayerInfo play;
    private SaveTime time
    {
        get
        {
            return data.Time;
        }

        set
        {
            data.Time = value;
        }
    }

    /// <summary>
    /// Lots live directly in data.Items, so clearing or adding here changes the object that save
    /// returns.
    /// </summary>
    private Google.Protobuf.Collections.RepeatedField<AuctionitemData> items
    {
        get
        {
            return data.Items;
        }
    }

    public XmlData auctionConfig;

    /// <summary>
    /// Bounds for a lot's range, read from DefaultValue auction_range and split on ';' into min and
    /// max.
    /// </summary>
    public string[] range;


    /// <summary>
    /// 初始化新存档
    /// </summary>
    /// <param name="play"></param>
    public Auction(PlayerInfo play)
    {
        data = new AuctionData();
        this.play = play;
        Init();
        InitItem();
    }

    /// <summary>
    /// 从存档初始化
    /// </summary>
    /// <param name="play"></param>
    /// <param name="data"></param>
    public Auction(PlayerInfo play, AuctionData data)
    {
        // Loading keeps the saved lots as they are, since this constructor does not call InitItem.
        this.data = data == null ? new AuctionData() : data;
        this.play = play;
        Init();
    }

    public void Init()
    {
        auctionConfig = new XmlData("Auction");

        range = new XmlData("DefaultValue")["auction_range"]["value"].Split(';');
    }

    /// <summary>
    /// 保存
    /// </summary>
    /// <returns></returns>
    public AuctionData save()
    {
        return data;
    }


    /// <summary>
    /// 结算
    /// </summary>
    public void Accounts()
    {
        // Day 1 replaces every lot. Day 20 only posts a message and leaves the lots alone.
        if (play.GameTime().Day == 1)
        {
            play.message.addMessage("新的一期拍卖会开始了", MessageType.Auction, "6");
            InitItem();
        }

        if (play.GameTime().Day == 20)
        {
            play.message.addMessage("拍卖会停拍休整", MessageType.Auction, string.Empty);
        }
    }

    /// <summary>
    /// 停拍刷新状态
    /// </summary>
    public void RefreshStateToStop()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].State == 0)
            {
                items[i].State = 5;
            }
        }
    }

    /// <summary>
    /// 刷新状态为结束
    /// </summary>
    public void RefreshStateToOver()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].State == 0)
            {
                items[i].State = 2;
            }
        }
    }


    /// <summary>
    /// 初始化拍卖行物品
    /// </summary>
    public void InitItem()
    {
        items.Clear();
        var temp = play.managers.GetManagerLike();
        for (int i = 0; i < temp.Count; i++)
        {
            AuctionitemData auc = RandItem(temp[i]);
            items.Add(auc);
        }
        // Tops the list up to five lots. Example: two liked items give two liked lots plus three
        // random ones. With five or more liked items this loop runs zero times.
        for (int i = 0; i < 5 - temp.Count; i++)
        {
            AuctionitemData auc = RandItem();
            items.Add(auc);
        }
    }

    /// <summary>
    /// 生成拍卖行物品
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public AuctionitemData RandItem(string id = null)
    {
        AuctionitemData data = new AuctionitemData();

        data.State = 0;
        data.BidNum = 0;
        data.LastTime = 0;

        // The upper bound gets 1 added before the draw, so auction_range "3;6" passes 3 and 7.
        data.Range = RandomTool.GetRandom(MyConvert.StringToInt(range[0]), MyConvert.StringToInt(range[1]) + 1);

        if (id == null)
        {
            int index = 0;
            // Redraws config rows until one has isAuc "1", so only flagged rows become random
            // lots.
            while (true)
            {
                index = RandomTool.GetRandom(0, auctionConfig.Count);

                if (auctionConfig.dataList[index]["isAuc"] == "1")
                {
                    break;
                }
            }

            Dictionary<string, string> config = auctionConfig.dataList[index];
            data.Id = config["id"];
        }
        else
        {
            // A given id skips the isAuc check; this is how liked items enter the sale.
            data.Id = id;
        }

        return data;
    }
}
