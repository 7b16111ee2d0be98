/*
 * A clickable label that forwards clicks from its ButtonExtend to OnClick and cuts long text. Roll
 * scrolls the label left each frame and wraps it back to the start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

public class RollLabel : MonoBehaviour
{
    private Text label;
    private RectTransform rollrect;
    private RectTransform rect;
    private float moreLenght = 10f;

    private Coroutine rolling;

    private ButtonExtend btnBg;

    public UnityAction OnClick;

    void Awake()
    {
        label = transform.Find("label").GetComponent<Text>();
        rollrect = label.GetComponent<RectTransform>();
        rect = transform.GetComponent<RectTransform>();
        btnBg = transform.GetComponent<ButtonExtend>();

        // OnClick must be set before the first click.
        btnBg.onClick_AddListener(() =>
        {
            OnClick();
        });
    }

    public void SetRollLabel(string text, float speed = 10f)
    {
        // Text over 27 characters keeps its first 27 and gains seven dots: a 40-character text
        // becomes 34.
        if (text.Length > 27)
        {
            text = text.Substring(0, 27);
            text += ".......";
        }
        label.text = text;
    }

    IEnumerator Roll(float speed)
    {
        while (true)
        {
            yield return 0;
            // Wraps once the label has left by the container width, its own width and twice the
            // margin: with a width of 200, 300 and a margin of 10, the reset happens at x = -520.
            if (rollrect.anchoredPosition.x <= -(rect.rect.size.x + rollrect.sizeDelta.x + moreLenght + moreLenght))
            {
                rollrect.anchoredPosition = new Vector2(moreLenght, 0);
            }
            rollrect.anchoredPosition = new Vector2(rollrect.anchoredPosition.x - speed * Time.deltaTime, 0);
        }
    }

    void OnDestroy()
    {
        if (rolling != null)
            StopCoroutine(rolling);
    }
}
