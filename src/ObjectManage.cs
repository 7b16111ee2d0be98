using System;
using System.Collections.Generic;

/// <summary>
/// The one registry of the game's shared objects, one a type: the last one added for a type wins.
/// </summary>
public class ObjectManage
{
    private static ObjectManage gm;
    public static ObjectManage GM
    {
        get
        {
            if (gm == null)
            {
                gm = new ObjectManage();
            }
            return gm;
        }
    }

    private Dictionary<Type, object> objects = new Dictionary<Type, object>();

    public void AddGameObject<T>(T obj) where T : class
    {
        objects[typeof(T)] = obj;
    }

    /// <summary>
    /// The object registered for T, or null when there is none.
    /// </summary>
    public T GetObject<T>() where T : class
    {
        object obj;
        if (objects.TryGetValue(typeof(T), out obj))
            return (T)obj;
        return null;
    }

    /// <summary>
    /// Unregisters obj only if it is the one registered for T.
    /// </summary>
    public void RemoveGameObject<T>(T obj) where T : class
    {
        object registered;
        if (objects.TryGetValue(typeof(T), out registered) && ReferenceEquals(registered, obj))
            objects.Remove(typeof(T));
    }

    /// <summary>
    /// Clears every registration.
    /// </summary>
    public void Destroy()
    {
        objects.Clear();
    }
}
