/*
 * A single row in the manager selection list. Init caches the row's title, label, highlight image,
 * head icon and its own button. InitView fills these in, replaces the click handler and hides the
 * icon when none is given. SetSelect and SetCancel switch the highlight image on or off and turn
 * the text white or black.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetManagersItem : BaseGmManage {
    Text labName = null;
    Text labinfo = null;
    GameObject imgBG = null;
    Image imgIcon = null;
    ButtonExtend btnClick = null;
    public override void Init() {
        base.Init();
        labName = transform.Find("title").GetComponent<Text>();
        labinfo = transform.Find("label").GetComponent<Text>();
        imgBG = transform.Find("Image").gameObject;
        imgIcon = transform.Find("head").GetComponent<Image>();
        btnClick = transform.GetComponent<ButtonExtend>();
    }
    public void InitView(Sprite icon, string name, string info, UnityEngine.Events.UnityAction Onclick) {
        labName.text = name;
        labinfo.text = info;
        // Rows are reused by the list, so the old handler is removed before the new one is added;
        // otherwise the earlier choice would also fire.
        btnClick.onClick_RemoveAllListener();
        if (icon != null) {
            imgIcon.sprite = icon;
            imgIcon.gameObject.SetActive(true);
        } else {
            imgIcon.gameObject.SetActive(false);
        }
        btnClick.onClick_AddListener(Onclick);
    }
    public void SetSelect() {
        labName.color = ConfigColor.white;
        labinfo.color = ConfigColor.white;
        imgBG.SetActive(true);
    }
    public void SetCancel() {
        labName.color = ConfigColor.Black;
        labinfo.color = ConfigColor.Black;
        imgBG.SetActive(false);
    }
}
