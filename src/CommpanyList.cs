/*
 * Builds the list of the player's companies from a template item and keeps each entry's asset
 * label live. RefreshList rebuilds all entries. Each entry adds a closure to the OnRefresh chain,
 * and a coroutine started on enable invokes that chain every frame. Init must run before
 * RefreshList, because it creates listItem and finds the template and the create button.
 */
using System.Collections;
using System.Collections.Generic;
using MudTool;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CommpanyList : BaseGmManage
{
    GameObject prefabCommpany;
    List<GameObject> listItem;

    ButtonExtend btnCreate;
    CreateComPanel createPanel;
    public Sprite[] comIcon;
    UnityAction OnRefresh;

    /// <summary>
    /// Each item opens the company's industry view on click and adds a label updater to OnRefresh.
    /// The icon index is Typeid minus 1, so type id 1 maps to comIcon[0].
    /// </summary>
    void initCommpanyItem(Transform item,Company company)
    {
        Text labName = item.Find("name").GetComponent<Text>();
        Text labProPerty = item.Find("Property").GetComponent<Text>();
        labName.text = company.name;
        labProPerty.text = "可用资产:" + company.money;
        ButtonExtend btn = item.Find("Button").GetComponent<ButtonExtend>();
        btn.onClick_AddListener(() => {

            GameCenter.Single.HideAllPanel();
            GameCenter.Single.industryInfo.InitIndustry(company);
        });
        OnRefresh += () => {
            // Shows money in units of 10000 with two decimals. Example: 123456 becomes 12.35
            // followed by the unit.
            labProPerty.text = "可用资产:"+ (company.money*0.0001).ToString("F2")+"万";
        };
        item.Find("Image").GetComponent<Image>().sprite = comIcon[company.companyData.Typeid.StringToInt() - 1];
    }
    IEnumerator StartRefresh()
    {
        while (true)
        {
            // Yielding 0 waits one frame, so the refresh chain runs once per frame while the
            // object is enabled.
            yield return 0;
            if (OnRefresh != null)
                OnRefresh();
        }
    }
    private void OnEnable()
    {
        StartCoroutine(StartRefresh());
    }

    public override void Init()
    {
        base.Init();
        listItem = new List<GameObject>();
        prefabCommpany = transform.Find("Scroll View/Viewport").Find("Content/ComItem").gameObject;
        btnCreate = transform.Find("Scroll View/Viewport").Find("Content/CreateCom").GetComponent<ButtonExtend>();
        // The create panel is found and initialised on first click only; later clicks just show
        // it.
        btnCreate.onClick.AddListener(() => {
            
            if (createPanel == null)
            {
                 createPanel = transform.Find("CreateComPanel").GetComponent<CreateComPanel>();
                createPanel.Init();
            }
            createPanel.ShowView();
        });
      }
    /// <summary>
    /// Needs at least one built item.
    /// </summary>
    public RectTransform GetFirstItmeButton()
    {
        return listItem[0].transform.Find("Button").GetComponent<RectTransform>();
    }
    public void RefreshList()
    {
        // Clearing OnRefresh drops the updaters of the destroyed items before the new ones are
        // added.
        OnRefresh = null;
        PlayerInfo player = GetObject<PlayerInfo>();
        for (int i = 0; i < listItem.Count; i++)
        {
            Destroy(listItem[i]);
        }

        listItem.Clear();
        OnRefresh = null;
        for (int i = 0; i < player.companyManage.companies.Count; i++)
        {
            GameObject item = GameObject.Instantiate(prefabCommpany);
            item.transform.SetParent(prefabCommpany.transform.parent, false);
            // Moves the new item one place before the current last child, so whichever child was
            // last before the loop stays last.
            item.transform.SetSiblingIndex(item.transform.parent.childCount - 2);
            initCommpanyItem(item.transform, player.companyManage.companies[i]);
            item.SetActive(true);
            listItem.Add(item);
        }
    }

}
