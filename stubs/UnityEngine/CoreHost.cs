// Stand-in for Unity's player loop, Time and Input (Unity engine is not available here): the frame loop a host or a
// test drives, the reset between runs, named assets and prefab templates, and keys pressed for one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Component> s_Updatables = new List<Component>();
        private static readonly List<(Object obj, float due)> s_PendingDestroys = new List<(Object, float)>();
        private static readonly List<Action> s_ResetActions = new List<Action>();
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        // Messages of the exceptions caught in callbacks ("Type: message").
        public static readonly List<string> errors = new List<string>();

        // One frame: Start (once) and Update, Qarth timers, tweens, LateUpdate, due timed destroys.
        public static void Step(float dt)
        {
            Input.BeginFrame();
            Time.Advance(dt);
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Updatables.RemoveAll(c => c.m_Destroyed);
            Component[] frame = s_Updatables.ToArray();
            foreach (Component c in frame)
            {
                if (c.m_Destroyed || !c.m_EnabledState)
                {
                    continue;
                }
                Lifecycle life = Lifecycle.Get(c.GetType());
                if (!c.m_Started)
                {
                    c.m_Started = true;
                    life.Call(c, life.start);
                    if (c.m_Destroyed || !c.m_EnabledState)
                    {
                        continue;
                    }
                }
                life.Call(c, life.update);
            }
            Qarth.QarthRuntime.Update(dt);
            DG.Tweening.TweenRunner.Update(dt);
            foreach (Component c in frame)
            {
                if (c.m_Destroyed || !c.m_EnabledState || !c.m_Started)
                {
                    continue;
                }
                Lifecycle life = Lifecycle.Get(c.GetType());
                life.Call(c, life.lateUpdate);
            }
            if (s_PendingDestroys.Count > 0)
            {
                var due = s_PendingDestroys.FindAll(p => p.due <= Time.time + 1e-5f);
                s_PendingDestroys.RemoveAll(p => p.due <= Time.time + 1e-5f);
                foreach (var p in due)
                {
                    Object.Destroy(p.obj);
                }
            }
            Input.EndFrame();
        }

        // Steps of dt until seconds have passed (the last step shorter).
        public static void Advance(float seconds, float dt = 1f / 60f)
        {
            double left = seconds;
            while (left > 1e-6)
            {
                float step = (float)Math.Min(dt, left);
                Step(step);
                left -= step;
            }
        }

        // Forgets the whole world (no callbacks), runs the reset actions, clears tweens, Qarth, PlayerPrefs memory,
        // time, input and errors; with dataPath, Application.persistentDataPath points there (folder created).
        public static void Reset(string dataPath = null)
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            s_Objects.Clear();
            s_Updatables.Clear();
            s_PendingDestroys.Clear();
            s_Assets.Clear();
            Action[] actions = s_ResetActions.ToArray();
            s_ResetActions.Clear();
            foreach (Action a in actions)
            {
                a();
            }
            DG.Tweening.TweenRunner.Clear();
            Qarth.QarthRuntime.Reset();
            HedgehogTeam.EasyTouch.EasyTouch.ClearEvents();
            PlayerPrefs.Forget();
            Time.Reset();
            Input.Reset();
            errors.Clear();
            if (dataPath is not null)
            {
                Application.persistentDataPath = dataPath;
            }
        }

        public static void AddResetAction(Action action)
        {
            s_ResetActions.Add(action);
        }

        public static void RegisterAsset(string name, Object asset)
        {
            s_Assets[name] = asset;
        }

        public static Object LoadAsset(string name)
        {
            return name is not null && s_Assets.TryGetValue(name, out Object asset) && asset ? asset : null;
        }

        // A template outside the scene (no callbacks, not found by the Find* calls), registered as an asset by that name.
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name, true, typeof(Transform));
            go.m_IsTemplate = true;
            go.m_Building = false;
            RegisterAsset(name, go);
            return go;
        }

        // GetKeyDown(key) is true during the next Step only.
        public static void PressKey(KeyCode key)
        {
            Input.s_Pending.Add(key);
        }

        internal static void ScheduleDestroy(Object obj, float due)
        {
            s_PendingDestroys.Add((obj, due));
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            time = 0f;
            timeScale = 1f;
        }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Down.UnionWith(s_Pending);
            s_Pending.Clear();
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_Down.Clear();
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32
    }
}
