/*
 * Pools copies of a prefab placed under the prefab's own parent, reusing any inactive copy before
 * cloning a new one. The generic class tracks BaseGmManage components and uses their IsActive,
 * ShowView, HideView and Init. The non-generic class does the same with bare GameObjects and
 * activeSelf. Hiding an item returns it to the pool, and ClearAll destroys every pooled copy while
 * the prefab itself stays.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemManage<T> where T : BaseGmManage {
    public List<BaseGmManage> itemList;
    public T prefabItem;

    public ItemManage(T prefabitem) {
        this.prefabItem = prefabitem;
        // The template is hidden so it never shows itself, and it is never added to itemList, so
        // it is never handed out.
        this.prefabItem.HideView();
        itemList = new List<BaseGmManage>();
    }

    /// <summary>
    /// Returns the first hidden pooled item in list order, or null when every item is showing or
    /// the pool is empty.
    /// </summary>
    public T GetDisableItem() {
        for (int i = 0; i < itemList.Count; i++) {
            if (itemList[i].IsActive() == false) {
                return itemList[i] as T;
            }
        }
        return null;
    }

    public T Instantiate() {
        T item = GetDisableItem();
        if (item == null) {
            GameObject pre = UnityEngine.Object.Instantiate(prefabItem.gameObject);
            pre.transform.localScale = Vector3.one;
            pre.transform.SetParent(prefabItem.transform.parent, false);
            item = pre.GetComponent<T>();
            // Init runs once per clone, when it is created, and not when a pooled item is reused.
            item.Init();
            itemList.Add(item);
        }
        item.ShowView();
        return item;
    }


    public void HideAll() {
        for (int i = 0; i < itemList.Count; i++) {
            itemList[i].HideView();
        }
    }

    public void ClearAll() {
        for (int i = 0; i < itemList.Count; i++) {
            MonoBehaviour.Destroy(itemList[i].gameObject);
        }
        itemList.Clear();
    }
}
public class ItemManage {
    public List<GameObject> itemList;
    public GameObject prefabItem;

    public ItemManage(GameObject prefabitem) {
        this.prefabItem = prefabitem;
        this.prefabItem.SetActive(false);
        itemList = new List<GameObject>();
    }

    public GameObject GetDisableItem() {
        for (int i = 0; i < itemList.Count; i++) {
            // Same reuse rule as the generic pool, judged by the GameObject's own active flag.
            if (itemList[i].activeSelf == false) {
                return itemList[i];
            }
        }
        return null;
    }

    public T Instantiate<T>() {
        GameObject item = GetDisableItem();
        if (item == null) {
            item = UnityEngine.Object.Instantiate(prefabItem);
            item.transform.localScale = Vector3.one;
            item.transform.SetParent(prefabItem.transform.parent, false);

            itemList.Add(item);
        }
        item.SetActive(true);
        // Returns whatever GetComponent finds, so the caller gets nothing if the prefab lacks a T.
        return item.GetComponent<T>();
    }


    public void HideAll() {
        for (int i = 0; i < itemList.Count; i++) {
            itemList[i].SetActive(false);
        }
    }

    public void ClearAll() {
        for (int i = 0; i < itemList.Count; i++) {
            MonoBehaviour.Destroy(itemList[i]);
        }
        itemList.Clear();
    }
}
