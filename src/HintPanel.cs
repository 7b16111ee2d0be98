/*
 * Shows a modal hint dialog with a title, text, optional icon and one button per label, each wired
 * to the callback at the same index. Every hint shown is pushed on ShowStack; HideView pops the
 * current one and re-shows the one beneath, so nested prompts return to the previous one. Buttons
 * are clones of the first child of BG/Buttons and are destroyed whenever the content changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HintPanel : PopupUIbase
{

    private Text textHard;
    private Text textContect;
    private GameObject btnPrefab;
    private List<GameObject> btns;
    private Image imgMessage;
    public Sprite[] icon;
    public Stack<ShowContect> ShowStack;
    public override void Init()
    {
        ShowStack = new Stack<ShowContect>();
        AddObject(this);
        textHard = transform.Find("BG/Hand").GetComponent<Text>();
        textContect = transform.Find("BG/contect").GetComponent<Text>();
        // The first child serves only as a template; its clones are tracked in btns, so
        // ClearButton never destroys it.
        btnPrefab = transform.Find("BG/Buttons").GetChild(0).gameObject;
        imgMessage = transform.Find("BG/icon").GetComponent<Image>();
        btns = new List<GameObject>();
        gameObject.SetActive(false);
        base.Init();
    }
    public void ShowHint(string title, string contect, string[] button, params UnityEngine.Events.UnityAction[] callBack)
    {
        // index -1 marks the no-icon variant so HideView can re-show it with the right overload.
        ShowContect temp = new ShowContect
        {
            title = title,
            index = -1,
            contect = contect,
            button = button,
            callBack = callBack
        };
        ShowStack.Push(temp);

        ClearButton();
        imgMessage.gameObject.SetActive(false);
        for (int i = 0; i < button.Length; i++)
        {
            var btnNow = Instantiate(btnPrefab);
            btns.Add(btnNow);
            btnNow.SetActive(true);
            btnNow.transform.SetParent(btnPrefab.transform.parent, false);

            btnNow.transform.GetChild(0).GetComponent<Text>().text = button[i];
            // callBack needs at least as many entries as button, or indexing throws.
            btnNow.GetComponent<ButtonExtend>().onClick.AddListener(callBack[i]);

        }
        textHard.text = title;
        textContect.text = contect;
        
        ShowView();
        StartCoroutine(layOut());
        textContect.GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutVertical();
    }
    IEnumerator layOut()
    {
        // Waits one frame so the text has been laid out before the group is recomputed.
        yield return 0;
        transform.Find("BG").GetComponent<UnityEngine.UI.VerticalLayoutGroup>().SetLayoutVertical();
    }
    public void ShowHint(string title,int index ,string contect, string[] button, params UnityEngine.Events.UnityAction[] callBack)
    {
        ShowContect temp = new ShowContect
        {
            title = title,
            index = index,
            contect = contect,
            button = button,
            callBack = callBack
        };
        ShowStack.Push(temp);
        ClearButton();
        // index must be valid for the icon array.
        imgMessage.sprite = icon[index];
        imgMessage.gameObject.SetActive(true);
        for (int i = 0; i < button.Length; i++)
        {
            var btnNow = Instantiate(btnPrefab);
            btns.Add(btnNow);
            btnNow.SetActive(true);
            btnNow.transform.SetParent(btnPrefab.transform.parent, false);

            btnNow.transform.GetChild(0).GetComponent<Text>().text = button[i];
            btnNow.GetComponent<ButtonExtend>().onClick.AddListener(callBack[i]);

        }
        textHard.text = title;
        textContect.text = contect;
        ShowView();
        StartCoroutine(layOut());
            textContect.GetComponent<UnityEngine.UI.ContentSizeFitter>().SetLayoutVertical();
    }
    public override void HideView()
    {
        // Pops the hint being closed, then pops the one beneath and shows it again, which pushes
        // it back; e.g. stack [A, B] becomes [A] with A on screen.
        if (ShowStack.Count > 0)
        {
            ShowStack.Pop();
        }
        ClearButton();
        base.HideView();
        if (ShowStack.Count>0)
        {
            var show = ShowStack.Pop();
            if(show.index<0)
            ShowHint(show.title, show.contect, show.button, show.callBack);
            else
                ShowHint(show.title,show.index, show.contect, show.button, show.callBack);
        }
    }
    public void ClearButton()
    {
        for(int i=0;i<btns.Count;i++)
        {
            Destroy(btns[i]);
        }
        btns.Clear();
    }
}
