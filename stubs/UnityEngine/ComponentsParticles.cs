// Stand-in for UnityEngine's ParticleSystem and Gradient (Unity engine is not available here): nothing is drawn;
// the particle count is computed from Time.time and the emission periods since Play (no update hook).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Holds no colour or alpha keys, unlike Unity's Gradient, which defines them and can evaluate
    /// a colour along them; a MinMaxGradient made from it carries only the reference.
    /// </summary>
    public class Gradient
    {
    }

    public enum ParticleSystemGradientMode
    {
        Color,
        Gradient,
        TwoColors,
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                constantMin = constant;
                constantMax = constant;
            }

            public float constant
            {
                get { return constantMax; }
                set { constantMin = value; constantMax = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin;
            public Color colorMax;
            public Gradient gradient;

            public MinMaxGradient(Color color)
            {
                mode = ParticleSystemGradientMode.Color;
                colorMin = color;
                colorMax = color;
                gradient = null;
            }

            public MinMaxGradient(Color min, Color max)
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
                gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                mode = ParticleSystemGradientMode.Gradient;
                colorMin = Color.white;
                colorMax = Color.white;
                this.gradient = gradient;
            }

            public Color color
            {
                get { return colorMax; }
                set { colorMax = value; }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }

            public static implicit operator MinMaxGradient(Gradient gradient)
            {
                return new MinMaxGradient(gradient);
            }
        }

        // Modules are views: every setter writes through to the system, as in Unity.
        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration
            {
                get { return m_System.m_Duration; }
                set { ParticleSystem s = m_System; s.Change(() => s.m_Duration = value); }
            }

            public bool loop
            {
                get { return m_System.m_Loop; }
                set { ParticleSystem s = m_System; s.Change(() => s.m_Loop = value); }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_System.m_StartLifetime; }
                set { m_System.m_StartLifetime = value; }
            }

            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { ParticleSystem s = m_System; s.Change(() => s.m_EmissionEnabled = value); }
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_System.m_RateOverTime; }
                set { ParticleSystem s = m_System; s.Change(() => s.m_RateOverTime = value); }
            }
        }

        // One stretch of time during which particles were emitted at a fixed rate.
        private struct Period
        {
            public float start;
            public float end;
            public float rate;
        }

        private float m_Duration = 5f;
        private bool m_Loop = true;
        private MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        private int m_MaxParticles = 1000;
        private bool m_PlayOnAwake = true;
        private bool m_EmissionEnabled = true;
        private MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);

        // Live particles are not part of the component's data (an instantiated copy starts fresh, as in Unity), so
        // the playback state is kept beside the component instead of in its fields.
        private sealed class Playback
        {
            public bool playing;
            public float playStart;
            public bool emitting;
            public Period current;
            public List<Period> past = new List<Period>();
        }

        private static readonly ConditionalWeakTable<ParticleSystem, Playback> s_Playback = new ConditionalWeakTable<ParticleSystem, Playback>();

        private Playback Run
        {
            get { return s_Playback.GetValue(this, _ => new Playback()); }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public bool isEmitting
        {
            get { return InPhase() && m_EmissionEnabled; }
        }

        public bool isPlaying
        {
            get { return InPhase() || particleCount > 0; }
        }

        /// <summary>
        /// Unity counts the particles it simulates, but here the count is derived from the emission
        /// periods. Every particle emitted within the last constantMax seconds of start lifetime
        /// counts as alive, emission follows the rate exactly, and a lifetime range has no effect.
        /// The result is capped at 1000, Unity's default maxParticles, which has no setter here.
        /// </summary>
        public int particleCount
        {
            get
            {
                float now = Time.time;
                float from = now - m_StartLifetime.constantMax;
                if (from >= now)
                {
                    return 0;
                }
                int count = 0;
                foreach (Period p in Run.past)
                {
                    count += Emitted(p, now) - Emitted(p, from);
                }
                if (Run.emitting)
                {
                    Period open = Run.current;
                    open.end = EmitEnd();
                    count += Emitted(open, now) - Emitted(open, from);
                }
                return Math.Min(count, m_MaxParticles);
            }
        }

        // Play, Stop and Clear act on the child systems too, like Unity's default withChildren = true.
        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.PlaySelf();
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.Change(() => ps.Run.playing = false);
            }
        }

        public void Clear()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.Change(() => ps.Run.past.Clear());
            }
        }

        private void PlaySelf()
        {
            if (InPhase())
            {
                return;
            }
            Change(() =>
            {
                Run.playing = true;
                Run.playStart = Time.time;
            });
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                PlaySelf();
            }
        }

        private void OnDisable()
        {
            s_Playback.Remove(this);
        }

        private bool InPhase()
        {
            return Run.playing && (m_Loop || Time.time - Run.playStart < m_Duration);
        }

        private float EmitEnd()
        {
            return m_Loop ? Time.time : Math.Min(Time.time, Run.playStart + m_Duration);
        }

        // Closes the running emission period, applies the change, then opens a new period if the system emits.
        private void Change(Action change)
        {
            Playback run = Run;
            float now = Time.time;
            if (run.emitting)
            {
                run.current.end = EmitEnd();
                run.past.Add(run.current);
                run.emitting = false;
            }
            run.past.RemoveAll(p => p.end <= now - m_StartLifetime.constantMax);
            change();
            if (InPhase() && m_EmissionEnabled)
            {
                run.emitting = true;
                run.current = new Period { start = now, end = now, rate = m_RateOverTime.constantMax };
            }
        }

        // Particles emitted in the period up to time t: one every 1/rate seconds after the period's start.
        private static int Emitted(Period p, float t)
        {
            float until = Math.Min(t, p.end);
            if (until <= p.start || p.rate <= 0f)
            {
                return 0;
            }
            return (int)Math.Floor((until - p.start) * p.rate + 1e-4f);
        }
    }
}
