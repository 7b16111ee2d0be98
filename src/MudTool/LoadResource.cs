using UnityEngine;

namespace MudTool
{
    public static class LoadResource
    {
        /// <summary>
        /// Loads the view folder/T (named after the class), puts a copy of it under parent keeping
        /// its local layout, and calls Init on it once. Nothing else calls Init on a loaded view.
        /// </summary>
        public static T LoadResourceByPath<T>(string folder, GameObject parent) where T : BaseGmManage
        {
            GameObject prefab = Resources.Load<GameObject>(folder + "/" + typeof(T).Name);
            GameObject view = UnityEngine.Object.Instantiate(prefab);
            view.transform.SetParent(parent.transform, false);
            T component = view.GetComponent<T>();
            component.Init();
            return component;
        }
    }
}
