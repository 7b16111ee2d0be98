using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Button that also reports the press and the release, for press-and-hold controls.
/// </summary>
public class ButtonExtend : Button
{
    /// <summary>
    /// Raised when the button is pressed while interactable.
    /// </summary>
    public UnityEvent OnPointDown = new UnityEvent();
    /// <summary>
    /// Raised on every release, so a hold started before the button was disabled still ends.
    /// </summary>
    public UnityEvent OnPointUp = new UnityEvent();

    public void onClick_AddListener(UnityAction call)
    {
        onClick.AddListener(call);
    }

    public void onClick_RemoveAllListener()
    {
        onClick.RemoveAllListeners();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (IsInteractable())
            OnPointDown.Invoke();
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        OnPointUp.Invoke();
    }
}
