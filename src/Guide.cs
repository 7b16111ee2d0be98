using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Tutorial overlay: points at one control at a time and keeps the clock stopped until the player
/// taps it; each control tapped counts one guide step.
/// </summary>
public class Guide : BaseGmManage
{
    private RectTransform tip;
    private RectTransform target;
    private ButtonExtend button;
    private UnityAction onTap;
    /// <summary>
    /// Set once the guided control's panel closed or the control was rebuilt.
    /// </summary>
    private bool lost;

    private void Awake()
    {
        tip = transform.Find("Tip") as RectTransform;
        onTap = OnTap;
        AddObject(this);
    }

    /// <summary>
    /// Stops the clock once for the new target. A call while another target is guided and its panel
    /// open comes from that target's own press (BuyRawItem's +1 resumes the clock, then guides to
    /// the buy button), so the replaced step counts and the clock is stopped again; after the
    /// guided control's panel closed, the stop already held carries over to the new target.
    /// </summary>
    public void ShowGuide(RectTransform target)
    {
        if (!tip.gameObject.activeSelf)
        {
            GameCenter.Single.StopGame();
        }
        else if (!lost)
        {
            if (this.target != target)
            {
                GetObject<PlayerInfo>().unLockManage.StepGuide();
            }
            GameCenter.Single.StopGame();
        }
        if (button != null)
        {
            button.onClick.RemoveListener(onTap);
        }
        this.target = target;
        lost = false;
        button = target.GetComponent<ButtonExtend>();
        button.onClick.AddListener(onTap);
        tip.position = target.position;
        tip.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the guided button carries this listener, so a tap on any other button does nothing.
    /// </summary>
    private void OnTap()
    {
        button.onClick.RemoveListener(onTap);
        button = null;
        tip.gameObject.SetActive(false);
        GetObject<PlayerInfo>().unLockManage.StepGuide();
        GameCenter.Single.PlayGame();
    }

    private void Update()
    {
        if (tip.gameObject.activeSelf && !IsOpen(target))
        {
            lost = true;
        }
    }

    /// <summary>
    /// False once the control is destroyed or its panel is closed: the popup holding it (whose
    /// show callback guides again when it reopens) or, outside popups, the screen.
    /// </summary>
    private bool IsOpen(Transform control)
    {
        if (control == null)
        {
            return false;
        }
        for (; control != null; control = control.parent)
        {
            if (!control.gameObject.activeSelf)
            {
                return false;
            }
            if (control.GetComponent<PopupUIbase>() != null)
            {
                return true;
            }
        }
        return true;
    }
}
