using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scrollbar that tells a drag by the user from a value set in code.
/// </summary>
public class ScrollBarExtend : Scrollbar
{
    /// <summary>
    /// True only between the start and the end of a drag by the user.
    /// </summary>
    public bool isDrag
    {
        get;
        private set;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        isDrag = false;
    }
}
