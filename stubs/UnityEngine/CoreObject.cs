// Stand-in for UnityEngine's Object, GameObject, Component, Behaviour and MonoBehaviour (Unity engine is not available here):
// the object tree, components, fake null, and the lifecycle callbacks called by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        // Unity's fake null: a destroyed Object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed;
            bool bNull = b is null || b.m_Destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o is not null && !o.m_Destroyed;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)ObjectCloner.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)ObjectCloner.Clone(original, parent);

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        // t == 0: now (OnDisable, OnDestroy, detached); t > 0: by the frame loop once t seconds have passed.
        public static void Destroy(Object obj, float t)
        {
            if (!obj)
            {
                return;
            }
            if (t > 0f)
            {
                Host.ScheduleDestroy(obj, Time.time + t);
                return;
            }
            // With t == 0 the teardown happens during this call, and OnDisable and OnDestroy run
            // at once, whereas Unity's Destroy waits until after the current frame's Update loop;
            // code that reads the object later in the same frame sees it as null here but not in
            // Unity.
            if (obj is GameObject go)
            {
                go.DestroyTree();
            }
            else if (obj is Transform tr)
            {
                Debug.LogError("Destroying the Transform is not allowed; destroy its GameObject: " + tr.name);
            }
            else if (obj is Component c)
            {
                c.DestroyComponent();
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        // First active scene object of type T, in creation order.
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.s_Objects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy || !go.IsInScene)
                {
                    continue;
                }
                if (go is T self)
                {
                    return self;
                }
                foreach (Component c in go.m_Components)
                {
                    if (c is T found)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsTemplate;
        internal bool m_Building;
        private string m_Tag = "Untagged";

        public GameObject(string name) : this(name, false, typeof(Transform))
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform))
        {
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool building, Type transformType)
        {
            this.name = name;
            m_Building = building;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Host.s_Objects.Add(this);
        }

        public Transform transform => m_Transform;

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in its tag list.
        /// </summary>
        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        /// <summary>
        /// Any int is stored here, whereas Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // False for templates (prefabs made by the host) and anything under them, and for clones still being built.
        internal bool IsInScene
        {
            get
            {
                Transform t = m_Transform;
                while (t.m_Parent is not null)
                {
                    t = t.m_Parent;
                }
                GameObject root = t.m_GameObject;
                return !root.m_IsTemplate && !root.m_Building;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            m_ActiveSelf = value;
            RefreshTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return m_Transform;
            }
            Component c = AttachNew(type);
            c.RefreshState();
            return c;
        }

        internal Component AttachNew(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (Lifecycle.Get(type).updates)
            {
                Host.s_Updatables.Add(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive, false);
            return list.ToArray();
        }

        private bool CollectInChildren<T>(List<T> list, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    list.Add(t);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                if (child.m_GameObject.CollectInChildren(list, includeInactive, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        // Active scene objects with that tag, in creation order.
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, where Unity throws.
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Host.s_Objects)
            {
                if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy && go.IsInScene)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }

        // Calls the method (any visibility, with the value when it takes one parameter) on every MonoBehaviour here.
        public void SendMessage(string methodName, object value = null)
        {
            // When no component here has the method, nothing happens, whereas Unity's SendMessage
            // by default logs an error that the message has no receiver.
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                {
                    continue;
                }
                for (Type t = c.GetType(); t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = FindMessageMethod(t, methodName);
                    if (m is not null)
                    {
                        object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
                        Lifecycle.Invoke(c, m, args);
                        break;
                    }
                }
            }
        }

        private static MethodInfo FindMessageMethod(Type t, string methodName)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name == methodName && m.GetParameters().Length <= 1)
                {
                    return m;
                }
            }
            return null;
        }

        // Brings every component of this subtree in line with its current active/enabled/in-scene state.
        internal void RefreshTree()
        {
            foreach (Component c in m_Components.ToArray())
            {
                c.RefreshState();
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.m_GameObject.RefreshTree();
            }
        }

        internal void DestroyTree()
        {
            if (m_Destroyed)
            {
                return;
            }
            List<GameObject> all = new List<GameObject>();
            CollectTree(all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    c.DestroyComponent();
                }
                go.m_Destroyed = true;
            }
            Transform parent = m_Transform.m_Parent;
            if (parent is not null)
            {
                parent.m_Children.Remove(m_Transform);
                m_Transform.m_Parent = null;
            }
        }

        internal void CollectTree(List<GameObject> all)
        {
            all.Add(this);
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.CollectTree(all);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_EnabledState;
        internal bool m_Started;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject.m_Transform;

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual bool IsEnabledFlag => true;

        // Awake on first activation; OnEnable/OnDisable on each change of (active in hierarchy, in scene, enabled).
        internal void RefreshState()
        {
            if (m_Destroyed || this is Transform)
            {
                return;
            }
            GameObject go = m_GameObject;
            Lifecycle life = Lifecycle.Get(GetType());
            if (!go.activeInHierarchy || !go.IsInScene)
            {
                if (m_EnabledState)
                {
                    m_EnabledState = false;
                    life.Call(this, life.onDisable);
                }
                return;
            }
            if (!m_Awoken)
            {
                m_Awoken = true;
                life.Call(this, life.awake);
                if (m_Destroyed)
                {
                    return;
                }
            }
            bool want = IsEnabledFlag && go.activeInHierarchy && go.IsInScene;
            if (want && !m_EnabledState)
            {
                m_EnabledState = true;
                life.Call(this, life.onEnable);
            }
            else if (!want && m_EnabledState)
            {
                m_EnabledState = false;
                life.Call(this, life.onDisable);
            }
        }

        internal void DestroyComponent()
        {
            if (m_Destroyed)
            {
                return;
            }
            Lifecycle life = Lifecycle.Get(GetType());
            if (m_EnabledState)
            {
                m_EnabledState = false;
                life.Call(this, life.onDisable);
            }
            if (m_Awoken)
            {
                life.Call(this, life.onDestroy);
            }
            m_Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                RefreshState();
            }
        }

        internal override bool IsEnabledFlag => m_Enabled;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    // The callbacks a component type declares (any visibility, on the type or a base), found once per type.
    internal sealed class Lifecycle
    {
        private static readonly Dictionary<Type, Lifecycle> s_Cache = new Dictionary<Type, Lifecycle>();

        public MethodInfo awake, onEnable, onDisable, start, update, lateUpdate, onDestroy;
        public bool updates;

        public static Lifecycle Get(Type type)
        {
            if (!s_Cache.TryGetValue(type, out Lifecycle life))
            {
                life = new Lifecycle();
                if (type != typeof(Transform) && !type.IsSubclassOf(typeof(Transform)))
                {
                    life.awake = Find(type, "Awake");
                    life.onEnable = Find(type, "OnEnable");
                    life.onDisable = Find(type, "OnDisable");
                    life.start = Find(type, "Start");
                    life.update = Find(type, "Update");
                    life.lateUpdate = Find(type, "LateUpdate");
                    life.onDestroy = Find(type, "OnDestroy");
                }
                life.updates = life.start is not null || life.update is not null || life.lateUpdate is not null;
                s_Cache[type] = life;
            }
            return life;
        }

        private static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t is not null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m is not null)
                {
                    return m;
                }
            }
            return null;
        }

        public void Call(Component c, MethodInfo m)
        {
            if (m is not null)
            {
                Invoke(c, m, null);
            }
        }

        // Like Unity, an exception in a callback is logged and the game goes on; Host.errors keeps its message.
        public static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Qarth.QarthRuntime.Report(e);
            }
        }
    }
}
