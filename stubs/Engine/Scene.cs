// Stand-in for the Unity engine written for this project: the scene state, messages, cloning and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EngineHost
{
    /// <summary>
    /// Holds the shared scene state (root transforms, deferred destroys and running coroutines) and
    /// implements engine callbacks on it. Message methods such as Update or Awake are found by
    /// reflection up to Component, cached per type and name, and invoked through Player.Guard.
    /// Refresh sends Awake and OnEnable, or OnDisable, as objects become active or inactive.
    /// DestroyNow marks a whole subtree dying, disables its behaviours, sends OnDestroy and marks
    /// everything destroyed. Clone copies a GameObject tree, then copies serialized fields,
    /// remapping references that point inside the copied tree.
    /// </summary>
    internal static class Scene
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();

        // Messages ---------------------------------------------------------------------------

        internal static MethodInfo FindMessage(Type type, string name, Type[] args)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo m))
            {
                const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                {
                    m = t.GetMethod(name, flags, null, args, null);
                }
                messages[(type, name)] = m;
            }
            return m;
        }

        internal static void Send(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMessage(b.GetType(), name, Type.EmptyTypes);
            if (m != null)
            {
                Player.Guard(() => m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null));
            }
        }

        // Activation -------------------------------------------------------------------------

        internal static void Refresh(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.destroyed)
                {
                    continue;
                }
                if (go.activeInHierarchy)
                {
                    if (!b.awoken)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                    if (!b.enabledState && !b.destroyed && go.activeInHierarchy)
                    {
                        b.enabledState = true;
                        Send(b, "OnEnable");
                    }
                }
                else if (b.enabledState)
                {
                    Disable(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.m_Parent == go.transform)
                {
                    Refresh(child.gameObject);
                }
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            b.enabledState = false;
            b.StopAllCoroutines();
            Send(b, "OnDisable");
        }

        internal static bool IsLive(MonoBehaviour b)
        {
            return !b.destroyed && b.enabledState && b.gameObject.activeInHierarchy;
        }

        internal static void Walk(Transform t, bool activeOnly, Action<GameObject> visit)
        {
            if (activeOnly && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            visit(t.gameObject);
            foreach (Transform c in t.children.ToArray())
            {
                Walk(c, activeOnly, visit);
            }
        }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Transform r in roots.ToArray())
            {
                Walk(r, true, go =>
                {
                    foreach (Component c in go.components)
                    {
                        if (c is MonoBehaviour b && IsLive(b))
                        {
                            list.Add(b);
                        }
                    }
                });
            }
            return list;
        }

        // Destruction ------------------------------------------------------------------------

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                Walk(go.transform, false, g => g.dying = true);
                Walk(go.transform, false, g =>
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour b && b.enabledState)
                        {
                            Disable(b);
                        }
                    }
                });
                Walk(go.transform, false, g =>
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour b && b.awoken && !b.destroyed)
                        {
                            Send(b, "OnDestroy");
                        }
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                });
                go.transform.Siblings()?.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Transform)
            {
                Console.Error.WriteLine("Destroying the Transform component is not allowed: " + obj.name);
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour b)
                {
                    if (b.enabledState)
                    {
                        Disable(b);
                    }
                    if (b.awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in list)
                {
                    DestroyNow(o);
                }
            }
        }

        // Coroutines -------------------------------------------------------------------------

        internal static void Step(Coroutine co)
        {
            try
            {
                if (co.routine.MoveNext())
                {
                    co.wait = co.routine.Current;
                    co.yieldFrame = Player.frame;
                    if (co.wait is WaitForSeconds w)
                    {
                        co.resumeAt = Player.time + w.seconds;
                    }
                }
                else
                {
                    co.done = true;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Player.Report(e);
            }
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (co.yieldFrame >= Player.frame)
                {
                    continue;
                }
                if (co.wait is WaitForSeconds && Player.time + 1e-6 < co.resumeAt)
                {
                    continue;
                }
                if (co.wait is WWW www)
                {
                    www.WaitDone();
                }
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Cloning ----------------------------------------------------------------------------

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Only GameObjects and components can be cloned here, whereas Unity's Instantiate
                // also copies other objects such as ScriptableObjects.
                throw new ArgumentException("Instantiate: only GameObjects and components can be cloned");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.m_Active = source.m_Active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = copy.AddRaw(c.GetType());
                }
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (!serialized.TryGetValue(type, out List<FieldInfo> list))
            {
                list = new List<FieldInfo>();
                const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(flags))
                    {
                        bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                        // Only fields of plain types, and one-dimensional arrays or Lists of them,
                        // are copied. Fields such as [Serializable] classes or Quaternion structs
                        // keep the clone's defaults, whereas Unity copies those too.
                        if (marked && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                serialized[type] = list;
            }
            return list;
        }

        private static bool Plain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector2) || t == typeof(Vector3)
                || t == typeof(Color) || t == typeof(Color32) || t == typeof(Rect) || typeof(Object).IsAssignableFrom(t);
        }

        private static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Plain(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Plain(t.GetGenericArguments()[0]);
            }
            return Plain(t);
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            return value;
        }
    }
}
