/*
 * Fills one invitable-person row with an icon, name, ability and liking, and wires its invite
 * button to the given action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MudTool;

public class ManagerItemPanel : BaseGmManage
{
	private Text labname;
	private Text labpower;
	private Text lablike;

	private ButtonExtend btnClick;
	private Image imgIcon;
	public override void Init()
	{
		base.Init();
		labname = transform.Find("name").GetComponent<Text>();
		labpower = transform.Find("power").GetComponent<Text>();
		lablike = transform.Find("like").GetComponent<Text>();
		btnClick = transform.Find("Button").GetComponent<ButtonExtend>();
		imgIcon = transform.Find("Image").GetComponent<Image>();
		// The button label is set once here since InitShowView never changes it; each InitShowView
		// replaces the click listener and re-enables the button.
		btnClick.transform.GetChild(0).GetComponent<Text>().text = "邀请";
	}

    public void InitShowView(Sprite icon, string name, string power, string like,UnityAction Onclick)
    {
		imgIcon.sprite = icon;
		labname.text = name;
		lablike.text = "喜好:" + like;
		labpower.text = "能力:" + power;
		btnClick.onClick_RemoveAllListener();
		btnClick.onClick_AddListener(Onclick);
		btnClick.interactable = true;
    }
}
