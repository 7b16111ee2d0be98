/*
 * Tracks the player's items as a map from item id to a Warehouse record with a float count, loaded
 * from and saved to a list of those records.
 */
using SaveDataPacket;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 管理玩家背包
/// </summary>
public class PlayerPacket 
{

    public Dictionary<string, Warehouse> packet;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="data"></param>
    public PlayerPacket(Google.Protobuf.Collections.RepeatedField<Warehouse> data)
    {
        packet = new Dictionary<string, Warehouse>();
        if (data == null)
        {
            return;
        }
        for (int i = 0; i < data.Count; i++)
        {
            // Dictionary.Add throws if two saved records share an Itemid.
            packet.Add(data[i].Itemid ,data[i]);
        }
    }

    public PlayerPacket()
    {
        packet = new Dictionary<string, Warehouse>();
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    /// <returns></returns>
    public List<Warehouse> SaveData()
    {
        // Returns a new list that holds the live records.
        return packet.Values.ToList();

    }


    /// <summary>
    /// 获得物品数量
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public float getNum(string id)
    {
        if (!packet.ContainsKey(id))
        {
            return 0;
        }
        return packet[id].Num;
    }


    public void ClearItem(string id)
    {
        if(!packet.ContainsKey(id))
        {
            return;
        }
        // Keeps the entry at 0 instead of removing it, so it is still saved.
        packet[id].Num = 0;
    }

    /// <summary>
    /// 使用
    /// </summary>
    /// <param name="id"></param>
    /// <param name="useNum"></param>
    /// <returns></returns>
    public bool UseItem(string id,float useNum)
    {
        if (!packet.ContainsKey(id))
        {
            return false;
        }
        // All or nothing: with 3 held and 5 asked for, returns false and 3 remain.
        if (packet[id].Num < useNum)
        {
            return false;
        }
        packet[id].Num -= useNum;
        return true;

    }


    /// <summary>
    /// 新增
    /// </summary>
    /// <param name="id"></param>
    /// <param name="addNum"></param>
    /// <returns></returns>
    public bool AddItem(string id,float addNum)
    {
        if (!packet.ContainsKey(id))
        {
            // A first add creates a Material record whose Packetid equals the id. The method
            // always returns true.
            Warehouse war = new Warehouse();
            war.Itemid = id;
            war.Num = addNum;
            war.Packetid = id;
            war.Type = Itemtype.Material;
            packet.Add(id,war);
        }
        else
        {
            packet[id].Num += addNum;
        }
        return true;
    }
}
