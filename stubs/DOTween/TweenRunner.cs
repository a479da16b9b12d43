// Stand-in for DOTween's update loop and static entry points (DOTween is not available here): the host's frame loop drives every tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenRunner
    {
        private static readonly List<Tween> m_Tweens = new List<Tween>();
        private static readonly List<Tween> m_New = new List<Tween>();

        internal static void Add(Tween t)
        {
            m_New.Add(t);
        }

        // One frame: tweens made before this call start now; ones made during it wait for the next call.
        internal static void Update(float dt)
        {
            for (int i = 0; i < m_New.Count; i++)
            {
                if (m_New[i].m_Owner == null)
                {
                    m_Tweens.Add(m_New[i]);
                }
            }
            m_New.Clear();
            int count = m_Tweens.Count;
            for (int i = 0; i < count; i++)
            {
                Tween t = m_Tweens[i];
                if (t.m_Killed || t.m_Owner != null || t.m_Completed)
                {
                    continue;
                }
                if (t.HasDeadTarget())
                {
                    t.m_Killed = true;
                    continue;
                }
                t.m_Elapsed += dt;
                if (t.Goto((float)t.m_Elapsed) && t.m_AutoKill)
                {
                    t.m_Killed = true;
                }
            }
            m_Tweens.RemoveAll(t => t.m_Killed || t.m_Owner != null);
        }

        internal static void Clear()
        {
            m_Tweens.Clear();
            m_New.Clear();
        }

        // Kills the top-level tweens (running or not started yet) whose target is this object.
        internal static int Kill(object target, bool complete)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween t in m_Tweens)
            {
                if (!t.m_Killed && t.m_Owner == null && ReferenceEquals(t.m_Target, target))
                {
                    found.Add(t);
                }
            }
            foreach (Tween t in m_New)
            {
                if (!t.m_Killed && t.m_Owner == null && ReferenceEquals(t.m_Target, target))
                {
                    found.Add(t);
                }
            }
            foreach (Tween t in found)
            {
                t.Kill(complete);
            }
            return found.Count;
        }
    }

    public static class DOTween
    {
        public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            return new ValueTweener<Color>(null, getter, setter, (s, p) => TweenMath.Lerp(s, endValue, p), duration);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    // Unclamped interpolation (incremental loops go past 1).
    internal static class TweenMath
    {
        public static float Lerp(float a, float b, float p)
        {
            return a + (b - a) * p;
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p), Lerp(a.z, b.z, p));
        }

        public static Color Lerp(Color a, Color b, float p)
        {
            return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));
        }

        // Shortest signed difference from a to b in degrees, in (-180, 180].
        public static float DeltaAngle(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d < 0f)
            {
                d += 360f;
            }
            return d > 180f ? d - 360f : d;
        }
    }
}
