/*
 * Fills one message row in a list: Init looks up the title, info, icon and button children once,
 * and InitShow then writes a message's content into them, hiding the button when no button text is
 * given.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarMessageItem:BaseGmManage
{

    Text labtitle;
    Text labinfo;
    Text labBtn;
    Image imgIcon;
    ButtonExtend btnbuy;
    public override void Init()
    {
        base.Init();
        labtitle = transform.Find("Mtype").GetComponent<Text>();
        labinfo = transform.Find("Accuracy").GetComponent<Text>();
        btnbuy = transform.Find("Button").GetComponent<ButtonExtend>();
        labBtn = transform.Find("Button/Text").GetComponent<Text>();
        imgIcon = transform.Find("Image").GetComponent<Image>();
    }
    public void InitShow(Sprite icon,string title,string info,string btn, UnityEngine.Events.UnityAction OnClick)
    {
        if (btn == null)
        {
            btnbuy.gameObject.SetActive(false);
        }
        else
        {
            btnbuy.gameObject.SetActive(true);

            // Listeners are cleared first so a reused row runs only the latest OnClick instead of
            // every handler it was given before.
            btnbuy.onClick_RemoveAllListener();
            btnbuy.onClick_AddListener(OnClick);
            labBtn.text = btn;
        }
        labtitle.text = title;
        labinfo.text = info;

        imgIcon.sprite = icon;
    }
}
