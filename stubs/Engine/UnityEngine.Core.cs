// Stand-in for the Unity engine written for this project: objects, hierarchy, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using EngineHost;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        internal string m_Name = "";
        internal bool destroyed;

        public string name
        {
            get { return Owner.m_Name; }
            set { Owner.m_Name = value; }
        }

        private Object Owner
        {
            get
            {
                Component c = this as Component;
                return c != null && (object)c.gameObject != null ? c.gameObject : this;
            }
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Reference equality only. In Unity, Equals compares the same way == does, so a
            // destroyed object equals null there, but here it does not equal null through Equals.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Scene.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Scene.Clone(original, parent);
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                Scene.pendingDestroys.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.dontDestroyOnLoad = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject constructing;

        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool detached;
        internal bool isAsset;
        internal bool dying;
        internal bool dontDestroyOnLoad;
        private RectTransform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool detached)
        {
            m_Name = name;
            this.detached = detached;
            // Every GameObject gets a RectTransform here, even outside a UI, whereas Unity gives a
            // new GameObject a plain Transform.
            m_Transform = (RectTransform)AddRaw(typeof(RectTransform));
            if (!detached)
            {
                Scene.roots.Add(m_Transform);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        internal bool activeInHierarchy
        {
            get
            {
                if (!m_Active || dying || destroyed)
                {
                    return false;
                }
                Transform p = m_Transform.parent;
                return p == null ? !detached : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value || destroyed)
            {
                return;
            }
            m_Active = value;
            Scene.Refresh(this);
        }

        internal Component AddRaw(Type type)
        {
            GameObject previous = constructing;
            constructing = this;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                components.Add(c);
                return c;
            }
            finally
            {
                constructing = previous;
            }
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)AddRaw(typeof(T));
            Scene.Refresh(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        private GameObject m_GameObject;

        public Component()
        {
            m_GameObject = GameObject.constructing;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        [field: SerializeField] public Vector3 localPosition { get; set; }
        [field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return m_Parent; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform root
        {
            get { return m_Parent == null ? this : m_Parent.root; }
        }

        public Vector3 position
        {
            // World position is just the sum of local positions up the parent chain, and the
            // parents' localScale is never applied as it is in Unity. So a child at local (1,0,0)
            // under a parent scaled by 2 at the origin still sits at (1,0,0).
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == m_Parent && (p != null || !gameObject.detached))
            {
                return;
            }
            Vector3 world = position;
            Siblings()?.Remove(this);
            m_Parent = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else if (!gameObject.isAsset)
            {
                gameObject.detached = false;
                Scene.roots.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            Scene.Refresh(gameObject);
        }

        internal List<Transform> Siblings()
        {
            if (m_Parent != null)
            {
                return m_Parent.children;
            }
            return gameObject.detached ? null : Scene.roots;
        }

        public int GetSiblingIndex()
        {
            List<Transform> s = Siblings();
            return s == null ? 0 : s.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> s = Siblings();
            if (s == null)
            {
                return;
            }
            s.Remove(this);
            s.Insert(System.Math.Clamp(index, 0, s.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }
    }

    public sealed class RectTransform : Transform
    {
        [field: SerializeField] public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            // Unlike Unity, where anchoredPosition is measured from the anchor reference point,
            // this is simply the x and y of localPosition.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            // Assumes a centered pivot and takes sizeDelta as the full size, which in Unity holds
            // only when the anchors meet at one point. A sizeDelta of 100 by 100 gives the rect
            // (-50,-50,100,100).
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool enabledState;

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            Scene.coroutines.Add(co);
            Scene.Step(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Scene.coroutines)
            {
                if (co.owner == this)
                {
                    co.done = true;
                }
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal object wait;
        internal int yieldFrame;
        internal double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
