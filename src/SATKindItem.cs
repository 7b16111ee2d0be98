/*
 * Lists the technologies of one company type in rows from a pool built on a hidden prefab row.
 * InitShow hides all rows and adds one for each tech whose "company" matches and whose
 * prerequisites are met. Rows at max level go to the end and the others to the front.
 */
using UnityEngine;
using System.Collections.Generic;
using SaveDataPacket;
using MudTool;

public class SATKindItem : BaseGmManage
{
    private SATInstanceItem sATItemPrefab;
    private UnityEngine.UI.Text title;
    private XmlData data;
    private XmlData comdata;
    List<SATInstanceItem> itemList;

    public override void Init()
    {
        base.Init();
        sATItemPrefab = transform.Find("SATItem").GetComponent<SATInstanceItem>();
		sATItemPrefab.HideView();
		data = new XmlData("Tech");      //科技数据
		itemList = new List<SATInstanceItem>();
        comdata = new XmlData("Company");    //公司数据
	}

    public void InitShow(string id)
    {
		ScienceATechnoloyData[] satdatas = this.GetObject<PlayerInfo>().SatManage.GetAllSATData();
		HideAllItem();
		for (int i = 0; i < satdatas.Length; i++)
		{
			// Matches the tech's "company" field in the Tech config against the chosen id.
			if (id == data[satdatas[i].Id]["company"])
			{
				AddInstance(satdatas[i]);
			}
		}
	}
	public void AddInstance(ScienceATechnoloyData satdata)
	{
		if (!FrontIsSatisfy(satdata.Id)) return;
		// Reuses the first inactive pooled row, otherwise clones the prefab and adds the clone to
		// the pool.
		SATInstanceItem item = GetDisableItem();
		if (item == null)
		{
			item = Instantiate(sATItemPrefab.gameObject).GetComponent<SATInstanceItem>();
			itemList.Add(item);
		}
		item.transform.SetParent(sATItemPrefab.transform.parent, false);
		item.transform.localScale = Vector3.one;
        // Init runs again on every reuse, so the row's components are looked up afresh before it
        // is shown.
        item.Init();        //主动初始化
		item.ShowView();

		if (item.InitShow(satdata.Id, data[satdata.Id]))
		{  //如果满级
            item.transform.SetAsLastSibling();
		}
		else
		{
			item.transform.SetAsFirstSibling();
		}
	}

    private void HideAllItem()
    {
        for (int i = 0; i < itemList.Count; i++)
            itemList[i].gameObject.SetActive(false);
    }

    private SATInstanceItem GetDisableItem()
    {
        for (int i = 0; i < itemList.Count; i++)
            if (!itemList[i].IsActive())
                return itemList[i];
        return null;
    }

	public void RefreshView()
	{
		for (int i = 0; i < itemList.Count; i++)
		{
			// Redraws every pooled row, hidden ones included, and moves the max-level ones to the
			// end.
			if (itemList[i].RefreshView())
			{
				itemList[i].transform.SetAsLastSibling();
			}
		}
	}

	public bool FrontIsSatisfy(string id)
	{
		//前置是-1 则可选
		if (data[id]["pre"] == "-1")
			return true;
		// "pre" lists id|level pairs split by ';': "3|2;5|1" needs tech 3 at level 2 or more and
		// tech 5 at level 1 or more, and any shortfall returns false.
		string[] items = data[id]["pre"].Split(';');  //分解
		for (int i = 0; i < items.Length; i++)
		{
			string[] item = items[i].Split('|');  //科技前置[0]-id,[1]-等级
			if (this.GetObject<PlayerInfo>().SatManage.GetDataById(item[0]).Lv < MudTool.MyConvert.StringToInt(item[1]))
			{
				return false;
			}
		}
		return true;
	}
}
