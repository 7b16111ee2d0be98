/*
 * Animates a UI panel in and out with DOTween according to uiType: a fade, a scale pop, or a slide
 * from one screen edge. A CanvasGroup keeps the panel non-interactive until the show finishes. An
 * optional full-screen mask button is created on demand, placed just behind the panel, detached on
 * hide, and can carry a click callback. Init must run before ShowView or HideView, since it sets
 * up the CanvasGroup, the root rect used for slide distances and the resting position the slides
 * return to. The isShow flag makes repeated show or hide calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class PopupUIbase : BaseGmManage {
    public enum type {
        none,
        normal,
        popup,
        top,
        bottom,
        left,
        right,
    }
    public type uiType;

    private CanvasGroup canvas;

    [SerializeField]
    public static Sprite maskSprite = null;
    public Button mask;
    private System.Action hideAction;
    private System.Action showAction;

    private bool isShow;

    public bool isHaveMask = true;
    /// <summary>
    /// When false, the mask is a sibling in the panel's parent rather than a child of the panel.
    /// </summary>
    public bool maskIsChild = false;
    public RectTransform rootRect;
    /// <summary>
    /// World position captured in Init; every slide starts from or returns to it.
    /// </summary>
    private Vector3 originalPos;
    /// <summary>
    /// World position of the mask at creation, reapplied after reparenting each time the mask is
    /// shown.
    /// </summary>
    private Vector3 maskPos;
    private System.Action maskClickAction;
    private Color maskColor = new Color(0, 0, 0, 0.7f);

    public void SetType(type t) {
        uiType = t;
    }

    public override void Init() {
        if (gameObject.GetComponent<CanvasGroup>() == null) {
            canvas = gameObject.AddComponent<CanvasGroup>();
        } else {
            canvas = gameObject.GetComponent<CanvasGroup>();
        }

        // The root's size gives the slide distance for the edge types.
        rootRect = transform.root.GetComponent<RectTransform>();
        originalPos = transform.position;
    }

    public void OnAddGM() {

    }

    /// <summary>
    /// Waits two frames, then, if the mask has ended up above the panel in sibling order, moves it
    /// back to the panel's index so it renders behind the panel.
    /// </summary>
    IEnumerator JudgeMaskIndex() {
        if (isHaveMask && maskIsChild == false) {
            yield return 0;
            yield return 0;
            if (mask.transform.GetSiblingIndex() > transform.GetSiblingIndex()) {
                mask.transform.SetSiblingIndex(transform.GetSiblingIndex());
            }
        }
    }

    public override void ShowView() {
        if (isShow)
            return;
        isShow = true;
        // Finishes any running transform tween, such as a half-done hide scale, so the new show
        // starts from its end state; that tween's callback then sees isShow true and does nothing.
        transform.DOComplete();
        SetMaskActive(true);

        gameObject.SetActive(true);
        canvas.alpha = 0;
        canvas.interactable = false;
        if (uiType == type.normal) {
            canvas.DOFade(1, 0.3f).OnComplete(() => {
                canvas.interactable = true;
                if (showAction != null)
                    showAction();
            });
        } else if (uiType == type.popup) {
            // Starts at half size and overshoots back to full size with OutBack.
            transform.localScale = new Vector3(0.5f, 0.5f, 1);
            transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
            canvas.DOFade(1, 0.2f).OnComplete(() => {
                canvas.interactable = true;
                if (showAction != null)
                    showAction();
            });
        } else if (uiType == type.top) {
            // Offsets only when the panel rests at originalPos, because a panel left off screen by
            // an unfinished hide is already there. With originalPos.y 540 and a root height of
            // 1080, it starts at 1620 and slides down to 540.
            if (transform.position == originalPos)
                transform.position = transform.position + new Vector3(0, rootRect.sizeDelta.y, 0);
            transform.DOMoveY(originalPos.y, 0.2f).SetEase(Ease.OutBack);
            canvas.DOFade(1, 0.2f).OnComplete(() => {
                canvas.interactable = true;
                if (showAction != null)
                    showAction();
            });
        } else if (uiType == type.bottom) {
            if (transform.position == originalPos)
                transform.position = transform.position - new Vector3(0, rootRect.sizeDelta.y, 0);
            transform.DOMoveY(originalPos.y, 0.2f).SetEase(Ease.OutBack);
            canvas.DOFade(1, 0.2f).OnComplete(() => {
                canvas.interactable = true;
                if (showAction != null)
                    showAction();
            });
        } else if (uiType == type.left) {
            if (transform.position == originalPos)
                transform.position = transform.position - new Vector3(rootRect.sizeDelta.x, 0, 0);
            transform.DOMoveX(originalPos.x, 0.2f).SetEase(Ease.OutBack);
            canvas.DOFade(1, 0.2f).OnComplete(() => {
                canvas.interactable = true;
                if (showAction != null)
                    showAction();
            });
        } else if (uiType == type.right) {
            if (transform.position == originalPos)
                transform.position = transform.position + new Vector3(rootRect.sizeDelta.x, 0, 0);
            transform.DOMoveX(originalPos.x, 0.2f).SetEase(Ease.OutBack);
            canvas.DOFade(1, 0.2f).OnComplete(() => {
                canvas.interactable = true;
                if (showAction != null)
                    showAction();
            });
        } else {
            canvas.alpha = 1;
            gameObject.SetActive(true);
            canvas.interactable = true;
            if (showAction != null)
                showAction();
        }
        // Cancels a mask-order check still pending from an earlier show before starting a new one.
        StopAllCoroutines();
        StartCoroutine(JudgeMaskIndex());
    }

    /// <summary>
    /// Does nothing when the panel has no mask, or when asked to hide a mask that was never
    /// created.
    /// </summary>
    public virtual void SetMaskActive(bool bo) {
        if (isHaveMask == false) return;
        if (mask == null && bo == true)
            CreatMaskToChild();
        else if (mask == null && bo == false)
            return;
        mask.gameObject.SetActive(bo);

        if (bo) {
            if (maskIsChild) {
                mask.transform.SetParent(transform, false);
                // First sibling draws beneath the panel's other children.
                mask.transform.SetAsFirstSibling();
            } else {
                mask.transform.SetParent(transform.parent, false);
                // Taking the panel's index pushes the panel one place up, so the mask sits
                // directly behind it.
                mask.transform.SetSiblingIndex(transform.GetSiblingIndex());
                if (mask.transform.GetSiblingIndex() > transform.GetSiblingIndex())
                    mask.transform.SetSiblingIndex(transform.GetSiblingIndex());
            }
            if (maskClickAction != null) {
                // Listeners are replaced, not stacked, each time the mask is shown with a click
                // action.
                mask.onClick.RemoveAllListeners();
                mask.onClick.AddListener(() => {
                    maskClickAction();
                });
            }
            mask.transform.position = maskPos;
        } else {

            // Hidden masks move to the scene root and lose their listeners.
            mask.transform.SetParent(null, false);
            mask.onClick.RemoveAllListeners();

        }
    }

    /// <summary>
    /// Builds an Image with a Button sized to the root rect, parents it under the root and records
    /// its world position as maskPos. The sprite comes from the shared maskSprite.
    /// </summary>
    public void CreatMaskToChild() {
        Image image = new GameObject().AddComponent<Image>();
        mask = image.gameObject.AddComponent<Button>();
        mask.gameObject.name = "UI_Mask";
        image.rectTransform.sizeDelta = rootRect.sizeDelta;
        image.rectTransform.anchoredPosition = Vector2.zero;
        image.rectTransform.SetParent(rootRect.transform, false);
        maskPos = new Vector3();
        maskPos.x = image.transform.position.x;
        maskPos.y = image.transform.position.y;
        maskPos.z = image.transform.position.z;
        image.sprite = maskSprite;
    }

    public override void HideView() {
        if (isShow == false)
            return;
        isShow = false;
        transform.DOComplete();
        if (uiType == type.normal) {
            canvas.interactable = false;
            canvas.DOFade(0, 0.2f).OnComplete(() => {
                // Skips the cleanup if the panel was shown again before the fade ended, so a quick
                // reshow is not deactivated.
                if (isShow == false) {
                    canvas.interactable = true;
                    SetMaskActive(false);
                    gameObject.SetActive(false);
                }
            });
        } else if (uiType == type.popup) {
            canvas.interactable = false;
            transform.DOScale(new Vector3(0.5f, 0.5f, 1), 0.2f).SetEase(Ease.InBack).OnComplete(() => {
                if (isShow == false) {
                    transform.localScale = Vector3.one;
                    gameObject.SetActive(false);
                    SetMaskActive(false);
                }
            });
            canvas.DOFade(0, 0.2f);
        } else if (uiType == type.top) {
            canvas.interactable = false;
            transform.DOMoveY(originalPos.y + rootRect.sizeDelta.y, 0.2f).SetEase(Ease.InBack);
            canvas.DOFade(1, 0.2f).OnComplete(() => {
                if (isShow == false) {
                    // The panel returns to originalPos while inactive, so the next show's position
                    // check sees it at rest and offsets it again.
                    if (transform.position != originalPos)
                        transform.position = originalPos;
                    gameObject.SetActive(false);
                    SetMaskActive(false);
                }
            });
        } else if (uiType == type.bottom) {
            canvas.interactable = false;
            transform.DOMoveY(originalPos.y - rootRect.sizeDelta.y, 0.2f).SetEase(Ease.InBack);
            canvas.DOFade(1, 0.2f).OnComplete(() => {
                if (isShow == false) {
                    if (transform.position != originalPos)
                        transform.position = originalPos;
                    gameObject.SetActive(false);
                    SetMaskActive(false);
                }
            });
        } else if (uiType == type.left) {
            canvas.interactable = false;
            transform.DOMoveX(originalPos.x - rootRect.sizeDelta.x, 0.2f).SetEase(Ease.InBack);
            canvas.DOFade(1, 0.2f).OnComplete(() => {
                if (isShow == false) {
                    if (transform.position != originalPos)
                        transform.position = originalPos;
                    gameObject.SetActive(false);
                    SetMaskActive(false);
                }
            });

        } else if (uiType == type.right) {
            canvas.interactable = false;
            transform.DOMoveX(originalPos.x + rootRect.sizeDelta.x, 0.2f).SetEase(Ease.InBack);
            canvas.DOFade(1, 0.2f).OnComplete(() => {
                if (isShow == false) {
                    if (transform.position != originalPos)
                        transform.position = originalPos;
                    gameObject.SetActive(false);
                    SetMaskActive(false);
                }
            });
        } else {
            SetMaskActive(false);
            gameObject.SetActive(false);
        }

        // Runs at once, before the hide animation completes. Only one hide callback is kept,
        // because OnHideViewCallback replaces it.
        if (hideAction != null)
            hideAction();
    }

    public void OnHideViewCallback(System.Action temp) {
        hideAction = temp;
    }

    /// <summary>
    /// Show and mask-click callbacks accumulate with +=, unlike the hide callback.
    /// </summary>
    public void OnShowViewCallback(System.Action temp) {
        showAction += temp;
    }

    public void OnClickMaskCallback(System.Action temp) {
        maskClickAction += temp;
    }
    /// <summary>
    /// The mask may live outside the panel's hierarchy, so it is destroyed explicitly.
    /// </summary>
    public virtual void OnDestroy() {
        if (mask != null)
            GameObject.Destroy(mask.gameObject);
    }
}
