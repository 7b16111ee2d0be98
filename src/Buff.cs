/*
 * Defines timed buffs: BuffClassBase keeps the duration, start and end times and the enabled flag
 * that OnStart sets and OnOver clears, while StackBuff fills its settings from the "Event" table
 * row keyed by its id and rolls a random value when it starts.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using MudTool;
using TimeData = SaveDataPacket.SaveTime;

public class BuffClassBase
{
    public float time;
    public DateTime startTime;
    public DateTime endTime;
    public string buffID;
    public int buffType;
    public float tempValue;
    public bool isEnable;
    
    public BuffClassBase(string id)
    {
    }
    
    public virtual void OnStart(DateTime start)
    {
        startTime = start;
        isEnable = true;
    }

    public virtual void OnOver()
    {
        isEnable = false;
    }
}
class AdvertBuff : BuffClassBase
{
    

    public AdvertBuff(string id)
        :base(id)
    {
       
    }
}
class StackBuff:BuffClassBase
{
    public string stackBuffType;
    public string affectcom;
    public string gloable;
    public string odds;
    public string dces;
    public string range;
    public int cd;
    public List<StockInfo> stocks;
    public StackBuff(string id,List <StockInfo> stocks):base(id)
    {
        buffID = id;
        buffType = 1;
        this.stocks = stocks;
        // Every field comes from this one row; int.Parse throws when the cd or days value is not
        // an integer.
        var data = new XmlData("Event");
        stackBuffType = data[id]["type"];
        cd = int.Parse(data[id]["cd"]);
        affectcom = data[id]["affectcom"];
        odds=data[id]["odds"];
        time =int.Parse(data[id]["days"]);
        gloable = data[id]["gloable"];
        range = data[id]["range"];
    }

    public override void OnStart(DateTime start)
    {
        base.OnStart(start);
        // range holds two bounds split by ';', e.g. "2;5" passes 2 and 5 to RandomTool.GetRandom;
        // fewer than two parts throws on randoms[1].
        string [] randoms=range.Split(';');
        tempValue = RandomTool.GetRandom(MyConvert.StringToFloat(randoms[0])
            , MyConvert.StringToFloat(randoms[1]));
    }
}
