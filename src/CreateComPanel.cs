/*
 * A popup for founding a company, built from the "Company" XML config. Init creates one selectable
 * item per config entry and orders the items by their minmoney value. Clicking an item records its
 * id in Nowselect and moves the highlight to it. The create button validates the selection, type
 * uniqueness and funds, then charges the player, adds the company and rebuilds the company list.
 */
using System;
using System.Collections.Generic;
using MudTool;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CreateComPanel : PopupUIbase
{
    ButtonExtend btnCreat;
    GameObject prefabItem;

    public string Nowselect = string.Empty;
   XmlData config;
    /// <summary>
    /// Sorted minmoney values of items placed so far, used to find each new item's position.
    /// </summary>
    List<int> money;

    Transform nowSelectItem;

    ButtonExtend  btnCancel;

    public override void Init()
    {
        base.Init();

        money = new List<int>();
        btnCreat = transform.Find("btnCreate").GetComponent<ButtonExtend>();
        btnCancel = transform.Find("btnCancel").GetComponent<ButtonExtend>();
        prefabItem = transform.Find("Scroll View/Viewport").Find("Content/item").gameObject;
            btnCancel.onClick_AddListener(()=> {
                HideView();
            });
        config = new XmlData("Company");
        prefabItem.SetActive(false);
        foreach (var item in config.data)
        {
            Transform itemTran = GameObject.Instantiate(prefabItem, prefabItem.transform.parent).transform;
            itemTran.gameObject.SetActive(true);
            InitButton(itemTran, item.Value);
        }

        HideView();

        OnClickMaskCallback(()=> { HideView(); });

        btnCreat.onClick_AddListener(() => {
            PlayerInfo player = GetObject<PlayerInfo>();
            // Blocks creation with a hint until an item has been selected.
            if (Nowselect == null|| Nowselect==string.Empty)
            {
                GetObject<HintPanel>().ShowHint("提示", "请选择需要创办公司",new string[] { "确定"}, new UnityAction[] { ()=> { GetObject<HintPanel>().HideView(); } });
                return;
            }

            int money = config[Nowselect]["minmoney"].StringToInt();
            // Only one company of each type is allowed.
            if (GetObject<PlayerInfo>().companyManage.isHaveTypeCom(Nowselect))
            {
                GetObject<HintPanel>().ShowHint("提示", "无法创办同类型公司", new string[] { "确定" }, new UnityAction[] { () => { GetObject<HintPanel>().HideView(); } });
                return;
            }
            // The check is strict, so the player needs strictly more flow money than minmoney; an
            // equal amount is refused.
            if (money < player.flowMoney)
            {
                player.UseMoney(money);
            }
            else
            {
                 GetObject<HintPanel>().ShowHint("提示", "个人资金不足，无法创办", new string[] { "前往获取", "确定" }, new UnityAction[] { () => { GameCenter.Single.ShowBarPanel(); GetObject<HintPanel>().HideView(); }, () => { GetObject<HintPanel>().HideView(); } });
                return;
            }
            Company company = new Company(player, Nowselect);
            player.companyManage.AddCompany(company);
            // After the company is added, fixedMoney is set to 0 and the list panel is rebuilt so
            // the new entry appears.
            player.fixedMoney = 0;
            GameCenter.Single.commpanyList.RefreshList();
            HideView();
        });
    }

    /// <summary>
    /// Fills one item's labels and icon, inserts it into position by minmoney, and wires its
    /// selection click.
    /// </summary>
    public void InitButton(Transform tran, Dictionary<string, string> data)
    {
        tran.Find("type").GetComponent<Text>().text = data["name"] + "公司";
        tran.Find("money").GetComponent<Text>().text = "资金:" + data["minmoney"].StringToFloat().ToUnitString();

        int index =0;
        
        int minMoney = data["minmoney"].StringToInt();
        // Finds the insert position: the first stored value greater than minMoney. Example: stored
        // [100, 500] and minMoney 300 give index 1 and [100, 300, 500]. Equal values go after
        // existing ones.
        for (int i = 0; i < money.Count; i++)
        {
            if (money[i] > minMoney)
                break;
            index++;
        }

        tran.Find("icon").GetComponent<Image>().sprite = GameCenter.Single.commpanyList.comIcon[data["id"].StringToInt() - 1];
        money.Insert(index, minMoney);
        // Selecting an item turns off the previous item's highlight and black text, then
        // highlights this one in white and remembers it.
        tran.GetComponent<ButtonExtend>().onClick_AddListener(()=> {
            Nowselect = data["id"];
            if (nowSelectItem != null)
            {
                nowSelectItem.Find("Image").gameObject.SetActive(false);
                nowSelectItem.Find("type").GetComponent<Text>().color = ConfigColor.Black;
                nowSelectItem.Find("money").GetComponent<Text>().color = ConfigColor.Black;
            }
            tran.Find("Image").gameObject.SetActive(true);
            tran.Find("type").GetComponent<Text>().color = ConfigColor.white;
            tran.Find("money").GetComponent<Text>().color = ConfigColor.white;
            nowSelectItem = tran;
             });
        tran.SetSiblingIndex(index);
        }
}
