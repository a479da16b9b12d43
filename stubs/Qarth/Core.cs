// Stand-in for the Qarth framework's core (Qarth is not available here): runtime hooks, singletons, events, timers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Qarth
{
    // Driven by the host's frame loop (Host.Step / Host.Reset).
    public static class QarthRuntime
    {
        private static readonly List<Action> m_ResetHooks = new List<Action>();

        public static void Update(float dt)
        {
            Timer.Tick(dt);
            MonoBehaviourExtensions.Tick(dt);
        }

        public static void Reset()
        {
            Timer.Clear();
            MonoBehaviourExtensions.Clear();
            EventSystem.ClearAll();
            GameObjectPoolMgr.ClearAll();
            ResLoader.ClearCache();
            UIMgr.ResetAll();
            foreach (Action hook in m_ResetHooks)
            {
                hook();
            }
        }

        // Hooks that run at every Reset (for generic statics such as DataClassHandler<T>).
        internal static void AddResetHook(Action hook)
        {
            m_ResetHooks.Add(hook);
        }

        // Like Unity does for callbacks (Lifecycle.Invoke reports through here too): log the exception, record it, go on.
        internal static void Report(Exception e)
        {
            Debug.LogException(e);
            Host.errors.Add(e.GetType().Name + ": " + e.Message);
        }
    }

    public class TSingleton<T> where T : TSingleton<T>, new()
    {
        private static T m_Instance;

        public static T S
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new T();
                    Host.AddResetAction(() => m_Instance = null);
                    m_Instance.OnSingletonInit();
                }
                return m_Instance;
            }
        }

        public virtual void OnSingletonInit()
        {
        }
    }

    public class TMonoSingleton<T> : MonoBehaviour where T : TMonoSingleton<T>
    {
        private static T m_Instance;

        public static T S
        {
            get
            {
                if ((UnityEngine.Object)m_Instance == null)
                {
                    T found = UnityEngine.Object.FindObjectOfType<T>();
                    if ((UnityEngine.Object)found == null)
                    {
                        found = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    m_Instance = found;
                    Host.AddResetAction(() => m_Instance = null);
                    found.OnSingletonInit();
                }
                return m_Instance;
            }
        }

        public virtual void OnSingletonInit()
        {
        }
    }

    public delegate void OnEvent(int key, params object[] param);

    public enum EngineEventID
    {
        OnApplicationFocusChange = 100000,
        OnApplicationPauseChange,
    }

    public class EventSystem : TSingleton<EventSystem>
    {
        private static readonly Dictionary<int, List<OnEvent>> m_Handlers = new Dictionary<int, List<OnEvent>>();

        internal static void ClearAll()
        {
            m_Handlers.Clear();
        }

        public bool Register<T>(T key, OnEvent fun) where T : IConvertible
        {
            int id = Convert.ToInt32(key);
            List<OnEvent> list;
            if (!m_Handlers.TryGetValue(id, out list))
            {
                list = new List<OnEvent>();
                m_Handlers.Add(id, list);
            }
            if (fun == null || list.Contains(fun))
            {
                return false;
            }
            list.Add(fun);
            return true;
        }

        public void UnRegister<T>(T key, OnEvent fun) where T : IConvertible
        {
            List<OnEvent> list;
            if (m_Handlers.TryGetValue(Convert.ToInt32(key), out list))
            {
                list.Remove(fun);
            }
        }

        public bool Send<T>(T key, params object[] param) where T : IConvertible
        {
            int id = Convert.ToInt32(key);
            List<OnEvent> list;
            if (!m_Handlers.TryGetValue(id, out list) || list.Count == 0)
            {
                return false;
            }
            // A handler may unregister itself or others while the event is sent.
            foreach (OnEvent fun in list.ToArray())
            {
                if (list.Contains(fun))
                {
                    fun(id, param);
                }
            }
            return true;
        }
    }

    public class Timer : TMonoSingleton<Timer>
    {
        private class Item
        {
            public int id;
            public Action<int> callback;
            public float delay;
            public int repeat;
            public int count;
            public double due;
            public bool scaled;
            public bool done;
        }

        private static readonly List<Item> m_Items = new List<Item>();
        private static int m_NextId = 1;
        private static double m_RealTime;
        private static double m_ScaleTime;

        public int Post2Really(Action<int> callback, float delay, int repeat = 1)
        {
            return Add(callback, delay, repeat, false);
        }

        public int Post2Scale(Action<int> callback, float delay, int repeat = 1)
        {
            return Add(callback, delay, repeat, true);
        }

        public bool Cancel(int id)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].id == id)
                {
                    m_Items[i].done = true;
                    m_Items.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        private static int Add(Action<int> callback, float delay, int repeat, bool scaled)
        {
            Item item = new Item();
            item.id = m_NextId++;
            item.callback = callback;
            item.delay = delay;
            item.repeat = repeat;
            item.scaled = scaled;
            item.due = (scaled ? m_ScaleTime : m_RealTime) + delay;
            m_Items.Add(item);
            return item.id;
        }

        internal static void Tick(float dt)
        {
            m_RealTime += dt;
            m_ScaleTime += dt * Time.timeScale;
            foreach (Item item in m_Items.ToArray())
            {
                double now = item.scaled ? m_ScaleTime : m_RealTime;
                while (!item.done && now + 1e-5 >= item.due)
                {
                    item.count++;
                    if (item.repeat >= 0 && item.count >= item.repeat)
                    {
                        item.done = true;
                        m_Items.Remove(item);
                    }
                    // A zero delay fires once per frame.
                    item.due = item.delay > 0 ? item.due + item.delay : now + 1e-3;
                    try
                    {
                        item.callback(item.count);
                    }
                    catch (Exception e)
                    {
                        QarthRuntime.Report(e);
                    }
                }
            }
        }

        internal static void Clear()
        {
            m_Items.Clear();
            m_RealTime = 0;
            m_ScaleTime = 0;
        }
    }

    public static class MonoBehaviourExtensions
    {
        private class Call
        {
            public MonoBehaviour owner;
            public Action action;
            public float left;
        }

        private static readonly List<Call> m_Calls = new List<Call>();

        // Like a coroutine: dropped when its MonoBehaviour is destroyed or its object deactivated.
        public static void CallWithDelay(this MonoBehaviour mb, Action action, float seconds)
        {
            Call call = new Call();
            call.owner = mb;
            call.action = action;
            call.left = seconds;
            m_Calls.Add(call);
        }

        internal static void Tick(float dt)
        {
            foreach (Call call in m_Calls.ToArray())
            {
                if (call.owner == null || !call.owner.gameObject.activeInHierarchy)
                {
                    m_Calls.Remove(call);
                    continue;
                }
                call.left -= dt;
                if (call.left <= 1e-5f)
                {
                    m_Calls.Remove(call);
                    try
                    {
                        call.action();
                    }
                    catch (Exception e)
                    {
                        QarthRuntime.Report(e);
                    }
                }
            }
        }

        internal static void Clear()
        {
            m_Calls.Clear();
        }
    }
}
