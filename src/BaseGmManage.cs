using UnityEngine;

/// <summary>
/// Base of the game's views. It defines no Unity messages, so subclasses keep their own Awake,
/// OnEnable and the like, and Init runs only when a caller (or LoadResource) calls it.
/// </summary>
public class BaseGmManage : MonoBehaviour
{
    public virtual void Init()
    {
    }

    public virtual void ShowView()
    {
        gameObject.SetActive(true);
    }

    public virtual void HideView()
    {
        gameObject.SetActive(false);
    }

    public virtual void RefreshView()
    {
    }

    /// <summary>
    /// The view's own active flag (activeSelf), so a row under a hidden panel still counts as shown.
    /// </summary>
    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public T GetObject<T>() where T : class
    {
        return ObjectManage.GM.GetObject<T>();
    }

    public void AddObject<T>(T obj) where T : class
    {
        ObjectManage.GM.AddGameObject(obj);
    }

    public void RemoveObject<T>(T obj) where T : class
    {
        ObjectManage.GM.RemoveGameObject(obj);
    }
}
