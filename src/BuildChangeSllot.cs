/*
 * A popup that lists the player's company types, one row per distinct type, in two modes. One mode
 * assigns a building to a company or leaves it idle. The other spends a storage item to raise a
 * company's building limit. Each row's click runs the change and then closes the popup.
 */
using MudTool;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class BuildChangeSllot : PopupUIbase
{

    private ItemManage<BuildChangeSllotItem> item;
    private XmlData xmldata;
    private UnityAction OnHide;
    private Text title;
    private PlayerInfo play;
    /// <summary>
    /// Holds type ids already listed, so that companies sharing a type get only one row.
    /// </summary>
    private List<string> com;
    public override void Init()
    {
        base.Init();
        item = new ItemManage<BuildChangeSllotItem>(transform.Find("Scroll View/Viewport").Find("Content/item").GetComponent<BuildChangeSllotItem>());
        xmldata = new XmlData("Company");
        com = new List<string>();
        uiType = type.popup;
        OnClickMaskCallback(() => { HideView(); });
        title = transform.Find("Text").GetComponent<Text>();
    }

   
    /// <summary>
    /// Marks the company the building already belongs to as selected. A final row sets the building
    /// idle with an empty company id and is marked when Com is null or empty.
    /// </summary>
    public void ShowPanelView(SaveDataPacket.BuildData build)
    {
        
        base.ShowView();
        if (play == null)
        {
            play = GetObject<PlayerInfo>();
        }

        item.HideAll();
        com.Clear();
        for (int i = 0; i < play.companyManage.companies.Count; i++)
        {
            string comid = play.companyManage.companies[i].typeid;
            if(com.Contains(comid))
            { continue; }
            BuildChangeSllotItem comItem = item.Instantiate();
            comItem.InitShow(build.Com == comid, xmldata[comid]["name"] + "公司",  () =>
            {
                play.buildManage.SetBuildCom(build,comid);
                HideView();
            });
            com.Add(comid);
        }
        BuildChangeSllotItem idleItem = item.Instantiate();
        idleItem.InitShow(build.Com == string.Empty||build.Com==null, "闲置", () =>
        {
            play.buildManage.SetBuildCom(build, string.Empty);
            HideView();
        });
        title.text = "为公司分配房产";
    }

    /// <summary>
    /// Each click tries to spend one item "100". The company's limit is raised only if that
    /// succeeds, and the popup closes either way.
    /// </summary>
    public void ShowPanelView()
    {
        base.ShowView();
        if (play == null)
        {
            play = GetObject<PlayerInfo>();
        }

        item.HideAll();
        com.Clear();
        for (int i = 0; i < play.companyManage.companies.Count; i++)
        {
            string comid = play.companyManage.companies[i].typeid;
            if (com.Contains(comid))
            { continue; }
            BuildChangeSllotItem comItem = item.Instantiate();
            comItem.InitShow(false , xmldata[comid]["name"] + "公司", () =>
            {
                if (play.collect.UseItem("100", 1))
                {
                    play.companyManage.GetComById(comid).AddMaxBuildNum();
                }
                HideView();
            });
            com.Add(comid);
        }
        title.text = "增加公司房产上限";
    }
}
