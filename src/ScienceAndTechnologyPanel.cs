/*
 * A technology screen with two views: a list with one button for each company type the player
 * owns, and the tech list for the chosen type, drawn by SATKindItem. Choosing a type fills and
 * shows the tech view, records the type and shows the bottom bar. Back returns to the list and
 * re-enables the home frame buttons. ShowView always starts on the list and rebuilds the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using MudTool;
using UnityEngine.UI;

public class ScienceAndTechnologyPanel : BaseGmManage
{
    private Transform ScrollContent;
    private SATKindItem sATKind;
    private GameObject scienceinfo;
    private GameObject kindListPanel;
    private ButtonExtend btnBack;
    private XmlData config;
    private Text labtitle;
    private Transform kindItem;
    private List<Transform> buttonList;
    private string selectKindid;

    private PlayerInfo play;

    public override void Init()
    {
        base.Init();
        buttonList = new List<Transform>();
        config = new XmlData("Company");

        ScrollContent = transform.Find("ScienceInfo/Scroll View").Find("Viewport/Content");
        scienceinfo = transform.Find("ScienceInfo").gameObject;
        kindListPanel = transform.Find("KindListView").gameObject;
        sATKind = ScrollContent.GetComponent<SATKindItem>();
        // The SATKindItem is initialized here because it sits inside the ScienceInfo view, which
        // is deactivated just after.
        sATKind.Init();    //初始化

        scienceinfo.SetActive(false);

        btnBack = transform.Find("Bottom").Find("Back").GetComponent<ButtonExtend>();
        labtitle = btnBack.transform.parent.Find("Text").GetComponent<Text>();
        kindItem = transform.Find("KindListView/Viewport").Find("Content/Item");

        // Undoes InitKind: list shown, tech view hidden, and SetButton(true) mirroring its
        // SetButton(false).
        btnBack.onClick_AddListener(() =>
        {
            scienceinfo.SetActive(false);
            kindListPanel.SetActive(true);
            GameCenter.Single.homeFrame.SetButton(true);
            btnBack.transform.parent.gameObject.SetActive(false);
        });

        btnBack.transform.parent.gameObject.SetActive(false);
    }

    public override void ShowView()
    {
		if (play == null) 
		{
            play = this.GetObject<PlayerInfo>();
		}
        base.ShowView();
        scienceinfo.SetActive(false);
        kindListPanel.SetActive(true);
        play.unLockManage.SetShowFirstTips("13");
        InitItem();
    }

    public void RefreshView()
    {
        // Rebuilds the tech rows for the last chosen company type.
        sATKind.InitShow(selectKindid);
    }

    public void HideAll()
    {
        for (int i = 0; i < buttonList.Count; i++)
        {
            buttonList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the first hidden button for reuse, or null when every pooled button is in use.
    /// </summary>
    public Transform GetDisableItem()
    {
        for (int i = 0; i < buttonList.Count; i++)
        {
            if (!buttonList[i].gameObject.activeSelf)
                return buttonList[i];
        }
        return null;
    }

    public void InitItem()
    {
        // Copies the Company config rows into an array so the click handlers can index them later.
        Dictionary<string, string>[] all = new Dictionary<string, string>[config.data.Count];
        config.data.Values.CopyTo(all, 0);

        HideAll();
        for (int i = 0; i < all.Length; i++)
        {
            string itemid = all[i]["id"];
            // Only company types the player owns get a button.
            if (!isOpen(itemid))
                continue;
            Transform itemTransform = GetDisableItem();
            if (itemTransform == null)
            {
                // With no hidden button free, the template item is cloned under its own parent and
                // kept in the pool.
                itemTransform = GameObject.Instantiate(kindItem.gameObject).transform;
                buttonList.Add(itemTransform);
                itemTransform.SetParent(kindItem.parent, false);
                itemTransform.localScale = Vector3.one;
            }
            itemTransform.Find("Name").GetComponent<Text>().text = all[i]["name"] + "公司";
            // Icons are looked up by id minus one: id 3 uses comIcon[2].
            itemTransform.Find("Image").GetComponent<Image>().sprite = GameCenter.Single.commpanyList.comIcon[MyConvert.StringToInt(all[i]["id"]) - 1];
            itemTransform.gameObject.SetActive(true);
            // The for variable i is shared by every closure, so each handler needs its own copy of
            // the row index.
            int index = i;
            // Reused buttons drop their old listener before this show's one is added.
            itemTransform.GetComponent<ButtonExtend>().onClick_RemoveAllListener();
            itemTransform.GetComponent<ButtonExtend>().onClick_AddListener(() =>
            {
                selectKindid = all[index]["id"];
                labtitle.text = all[index]["name"] + "公司";
                InitKind(all[index]["id"]);
                btnBack.transform.parent.gameObject.SetActive(true);
            });
        }
    }

    public bool isOpen(string id)
    {
        PlayerInfo play = this.GetObject<PlayerInfo>();
        // Linear scan of the player's companies for one with this typeid.
        for (int i = 0; i < play.companyManage.companies.Count; i++)
        {
            if (play.companyManage.companies[i].typeid == id)
                return true;
        }
        return false;
    }

    public void InitKind(string kindid)
    {
        // A null id leaves both views as they are.
        if (kindid == null)
            return;
        sATKind.InitShow(kindid);
        scienceinfo.SetActive(true);
        kindListPanel.SetActive(false);
        GameCenter.Single.homeFrame.SetButton(false);
    }
}
