// Stand-in for DOTween's tween types (DOTween is not available here): tweens, tweeners and sequences that really run on frame time.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo, Incremental }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Full3D = 1 }

    [Flags]
    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8 }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object m_Target;
        internal float m_Duration;          // one loop, seconds
        internal float m_Delay;
        internal int m_Loops = 1;           // -1: forever
        internal LoopType m_LoopType = LoopType.Restart;
        internal bool m_AutoKill = true;
        internal TweenCallback m_OnComplete;
        internal Sequence m_Owner;
        internal bool m_Killed;
        internal bool m_Begun;              // start values taken
        internal bool m_Completed;
        internal double m_Elapsed;          // top-level tweens: time since their first update

        internal float FullDuration
        {
            get { return m_Loops < 0 ? float.PositiveInfinity : m_Delay + m_Duration * m_Loops; }
        }

        // Takes the start values when the tween starts (after its delay).
        internal abstract void Begin();

        // Shows the tween at a point of a loop (frac in [0, 1]).
        internal abstract void Apply(int loop, float frac);

        // Back to the start of its timeline, keeping the start values (a looping sequence replays it).
        internal virtual void Rewind()
        {
            m_Completed = false;
        }

        internal virtual bool HasDeadTarget()
        {
            // A destroyed UnityEngine.Object equals null through Unity's operator.
            UnityEngine.Object obj = m_Target as UnityEngine.Object;
            return !ReferenceEquals(obj, null) && obj == null;
        }

        // Shows the tween at pos seconds from its start (delay included); fires the callbacks it passes.
        // Returns true when the tween has reached its end.
        internal bool Goto(float pos)
        {
            float t = pos - m_Delay;
            if (t < 0f)
            {
                if (m_Begun)
                {
                    Apply(0, 0f);
                }
                return false;
            }
            if (!m_Begun)
            {
                m_Begun = true;
                Begin();
            }
            int loop;
            float frac;
            bool end;
            if (m_Duration <= 0f)
            {
                end = true;
                loop = Math.Max(m_Loops, 1) - 1;
                frac = 1f;
            }
            else
            {
                float q = t / m_Duration;
                loop = (int)Math.Floor(q + 1e-5f);
                frac = Math.Max(0f, q - loop);
                end = m_Loops >= 0 && loop >= m_Loops;
                if (end)
                {
                    loop = m_Loops - 1;
                    frac = 1f;
                }
            }
            Apply(loop, frac);
            if (end && !m_Completed && !m_Killed)
            {
                m_Completed = true;
                if (m_OnComplete != null)
                {
                    m_OnComplete();
                }
            }
            return end;
        }

        public void Kill(bool complete = false)
        {
            if (m_Killed)
            {
                return;
            }
            if (complete && m_Loops >= 0 && !m_Completed)
            {
                Goto(FullDuration);
            }
            m_Killed = true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal override void Apply(int loop, float frac)
        {
            float p = frac;
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
            {
                p = 1f - frac;
            }
            else if (m_LoopType == LoopType.Incremental)
            {
                p = loop + frac;
            }
            // Progress is passed on linearly: this stub applies no easing, unlike DOTween, which
            // eases tweens by default (OutQuad unless the default is changed).
            ApplyProgress(p);
        }

        // p: 0 at the start value, 1 at the end value (beyond 1 for incremental loops).
        internal abstract void ApplyProgress(float p);
    }

    // A tween of one value read by a getter and written by a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        private Func<T> m_Getter;
        private Action<T> m_Setter;
        private Func<T, float, T> m_Evaluate;
        private T m_Start;

        public ValueTweener(object target, Func<T> getter, Action<T> setter, Func<T, float, T> evaluate, float duration)
        {
            m_Target = target;
            m_Getter = getter;
            m_Setter = setter;
            m_Evaluate = evaluate;
            m_Duration = duration;
            TweenRunner.Add(this);
        }

        internal override void Begin()
        {
            m_Start = m_Getter();
        }

        internal override void ApplyProgress(float p)
        {
            m_Setter(m_Evaluate(m_Start, p));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> m_Children = new List<Tween>();
        private readonly List<float> m_Starts = new List<float>();
        private float m_LastStart;
        private int m_CurLoop = -1;
        private float m_Pos;

        internal Sequence()
        {
            TweenRunner.Add(this);
        }

        // Runs t after everything added so far.
        public Sequence Append(Tween t)
        {
            float start = 0f;
            for (int i = 0; i < m_Children.Count; i++)
            {
                start = Math.Max(start, m_Starts[i] + m_Children[i].FullDuration);
            }
            return Add(t, start);
        }

        // Runs t together with the previously added tween.
        public Sequence Join(Tween t)
        {
            return Add(t, m_LastStart);
        }

        private Sequence Add(Tween t, float start)
        {
            if (t.m_Loops < 0)
            {
                t.m_Loops = 1;
            }
            t.m_Owner = this;
            m_Children.Add(t);
            m_Starts.Add(start);
            m_LastStart = start;
            m_Duration = Math.Max(m_Duration, start + t.FullDuration);
            return this;
        }

        internal override void Begin()
        {
            m_Duration = 0f;
            for (int i = 0; i < m_Children.Count; i++)
            {
                m_Duration = Math.Max(m_Duration, m_Starts[i] + m_Children[i].FullDuration);
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            m_CurLoop = -1;
            for (int i = 0; i < m_Children.Count; i++)
            {
                m_Children[i].Rewind();
            }
        }

        internal override bool HasDeadTarget()
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                if (m_Children[i].HasDeadTarget())
                {
                    return true;
                }
            }
            return false;
        }

        private bool Backward(int loop)
        {
            return m_LoopType == LoopType.Yoyo && loop % 2 == 1;
        }

        internal override void Apply(int loop, float frac)
        {
            if (m_CurLoop < 0)
            {
                m_CurLoop = 0;
                m_Pos = -1f;
            }
            while (m_CurLoop < loop)
            {
                Move(Backward(m_CurLoop) ? 0f : m_Duration);
                if (m_Killed)
                {
                    return;
                }
                m_CurLoop++;
                for (int i = 0; i < m_Children.Count; i++)
                {
                    m_Children[i].Rewind();
                }
                m_Pos = Backward(m_CurLoop) ? m_Duration + 1f : -1f;
            }
            Move((Backward(loop) ? 1f - frac : frac) * m_Duration);
        }

        // Plays the children from the last position to this one, in timeline order.
        private void Move(float to)
        {
            float from = m_Pos;
            m_Pos = to;
            if (to >= from)
            {
                for (int i = 0; i < m_Children.Count && !m_Killed; i++)
                {
                    float start = m_Starts[i];
                    if (to >= start && from < start + m_Children[i].FullDuration)
                    {
                        m_Children[i].Goto(to - start);
                    }
                }
            }
            else
            {
                for (int i = m_Children.Count - 1; i >= 0 && !m_Killed; i--)
                {
                    float start = m_Starts[i];
                    if (to <= start + m_Children[i].FullDuration && from > start)
                    {
                        m_Children[i].Goto(Math.Max(0f, to - start));
                    }
                }
            }
        }
    }
}
