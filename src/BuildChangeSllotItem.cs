/*
 * One selectable row for the company popup, made of a highlight background, a label and a click
 * action supplied by InitShow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BuildChangeSllotItem : BaseGmManage
{

    private GameObject bg;
    private Text labText;
    private ButtonExtend btnSelect;
    public override void Init()
    {
        base.Init();
        bg = transform.Find("bg").gameObject;
        labText = transform.Find("Text").GetComponent<Text>();
        btnSelect = transform.GetComponent<ButtonExtend>();
    }

    /// <summary>
    /// Selected rows get the highlight and white text, and the others get none and black text.
    /// Listeners are replaced so that only the latest action runs.
    /// </summary>
    public void InitShow(bool isSelect,string text,UnityAction select)
    {
        if (isSelect)
        {
            OnSelect();
        }
        else
        {
            bg.SetActive(false);
            labText.color = ConfigColor.Black;
        }
        btnSelect.onClick_RemoveAllListener();
        btnSelect.onClick_AddListener(select);
        labText.text = text;
    }

    public void OnSelect()
    {
        bg.SetActive(true);
        labText.color = ConfigColor.white;
    }
    
}
