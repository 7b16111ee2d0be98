/*
 * Shows one selectable card with a product's name, icon, one line per raw entry and a cost or
 * price line. SetText rebuilds the raw lines from a hidden template Text and resets the card to
 * unselected. OnClick marks the card selected by showing the dark background and turning all text
 * white; CancelSelect reverses that. Clicking the card calls OnClick, which invokes the OnSelect
 * callback set by the owning panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChangeProductItem : BaseGmManage
{
    GameObject blackBG;
    Text title;
    Text label;
    Text prafabText;
    Text labMoney;
    List<Text> items;
     ButtonExtend btnBG;
    Image icon;
    public UnityAction OnSelect;
    /// <summary>
    /// Looks up the child parts and hides the raw-line template, so only its clones appear.
    /// </summary>
    public void Init()
    {
        base.Init();
        blackBG = transform.Find("Image").gameObject;
        title = transform.Find("title").GetComponent<Text>();
        prafabText = transform.Find("raw/item").GetComponent<Text>();
        prafabText.gameObject.SetActive(false);
        label = transform.Find("label").GetComponent<Text>();
        btnBG = transform.GetComponent<ButtonExtend>();
    labMoney = transform.Find("money").GetComponent<Text>();
        icon= transform.Find("icon").GetComponent<Image>();
        btnBG.onClick_AddListener(() => { OnClick(); });
        items = new List<Text>();
    }

    /// <summary>
    /// The last raw entry always goes to labMoney. In buy mode every other entry becomes a line. In
    /// sell mode raw[0] is the stock shown on label and the lines start at index 1, so {stock,
    /// price} produces no lines.
    /// </summary>
    public void SetText(string name, string icon, string[] raw,bool isSell = false)
    {
        int j = 0;
        if (!isSell)
        {
            label.text = "消耗:";
            labMoney.text = raw[raw.Length-1];
        }
        else
        {
            label.text = "库存:" + raw[0];
            labMoney.text = raw[raw.Length - 1];
            j = 1;
        }
        title.text = name;
        this.icon.sprite = GameCenter.Single.LoadIcon(icon);
        ClearItem();
        // The loop stops before the last entry because that entry is already shown on labMoney.
        for (int i = j; i < raw.Length-1; i++)
        {
            var item=  GameObject.Instantiate(prafabText.gameObject);
            item.transform.SetParent(prafabText.transform.parent, false);
            item.GetComponent<Text>().text = raw[i];
            item.SetActive(true);
            items.Add(item.GetComponent<Text>());
        }
        CancelSelect();
    }

    /// <summary>
    /// With isInit false the panel can highlight the current product without firing OnSelect, which
    /// would close the panel.
    /// </summary>
    public void OnClick(bool isInit = true)
    {
        if (isInit)
            OnSelect();
        blackBG.SetActive(true);
        title.color = ConfigColor.white;
        label.color = ConfigColor.white;
        labMoney.color = ConfigColor.white;
        for (int i = 0; i < items.Count; i++)
        {
            items[i].color = ConfigColor.white;
        }
    }

    public void CancelSelect()
    {
        blackBG.SetActive(false);
        title.color = ConfigColor.Black;
        label.color = ConfigColor.Black;
        labMoney.color = ConfigColor.Black;
        for (int i = 0; i < items.Count; i++)
        {
            items[i].color = ConfigColor.Black;
        }
    }

    /// <summary>
    /// Destroys the cloned lines so that repeated SetText calls do not pile them up.
    /// </summary>
    public void ClearItem()
    {
        for (int i = 0; i < items.Count; i++)
        {
            GameObject.Destroy(items[i].gameObject);
        }
        items.Clear();
    }
}
