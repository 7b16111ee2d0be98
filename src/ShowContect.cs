using UnityEngine.Events;

/// <summary>
/// One prompt of HintPanel: index is the icon, below 0 for none; callBack[i] answers button[i].
/// </summary>
public class ShowContect
{
    public string title;
    public int index;
    public string contect;
    public string[] button;
    public UnityAction[] callBack;
}
