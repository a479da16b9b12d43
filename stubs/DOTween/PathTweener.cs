// Stand-in for DOTween's path tweens (DOTween is not available here): a local position moved through waypoints at constant speed.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct PathOptions
    {
        public bool closePath;
        public AxisConstraint lockPosition;
        public AxisConstraint lockRotation;
    }
}

namespace DG.Tweening
{
    public sealed class PathTweener : Tweener
    {
        private readonly Transform m_Transform;
        private readonly Vector3[] m_Waypoints;
        private readonly PathType m_PathType;
        private readonly int m_Resolution;
        private PathOptions m_Options;

        private Vector3[] m_Points;                                 // start position, waypoints, start again when closed
        private readonly List<float> m_SampleU = new List<float>(); // segment index + fraction
        private readonly List<float> m_SampleLength = new List<float>();

        internal PathTweener(Transform target, Vector3[] waypoints, float duration, PathType pathType, int resolution)
        {
            m_Target = target;
            m_Transform = target;
            m_Waypoints = (Vector3[])waypoints.Clone();
            m_Duration = duration;
            m_PathType = pathType;
            m_Resolution = Math.Max(resolution, 1);
            TweenRunner.Add(this);
        }

        // closePath: the path goes back to where it started. Locked position axes keep their current value.
        public PathTweener SetOptions(bool closePath, AxisConstraint lockPosition = AxisConstraint.None,
            AxisConstraint lockRotation = AxisConstraint.None)
        {
            m_Options.closePath = closePath;
            m_Options.lockPosition = lockPosition;
            // lockRotation is stored, but nothing in this stub reads it and the stub never rotates
            // the target. In DOTween, lockRotation limits which axes a path tween turns when it is
            // set to look ahead with SetLookAt.
            m_Options.lockRotation = lockRotation;
            return this;
        }

        internal override void Begin()
        {
            List<Vector3> points = new List<Vector3>();
            points.Add(m_Transform.localPosition);
            points.AddRange(m_Waypoints);
            if (m_Options.closePath)
            {
                points.Add(points[0]);
            }
            m_Points = points.ToArray();

            // Arc-length table: each segment sampled `resolution` times (once when linear).
            int steps = m_PathType == PathType.Linear ? 1 : m_Resolution;
            m_SampleU.Clear();
            m_SampleLength.Clear();
            m_SampleU.Add(0f);
            m_SampleLength.Add(0f);
            Vector3 last = m_Points[0];
            float length = 0f;
            for (int seg = 0; seg < m_Points.Length - 1; seg++)
            {
                for (int i = 1; i <= steps; i++)
                {
                    float u = seg + (float)i / steps;
                    Vector3 point = PointAt(u);
                    length += Vector3.Distance(last, point);
                    last = point;
                    m_SampleU.Add(u);
                    m_SampleLength.Add(length);
                }
            }
        }

        internal override void ApplyProgress(float p)
        {
            p = Math.Min(Math.Max(p, 0f), 1f);
            float total = m_SampleLength[m_SampleLength.Count - 1];
            float u = m_SampleU[m_SampleU.Count - 1];
            if (p < 1f && total > 0f)
            {
                float d = p * total;
                int i = 1;
                while (i < m_SampleLength.Count - 1 && m_SampleLength[i] < d)
                {
                    i++;
                }
                float span = m_SampleLength[i] - m_SampleLength[i - 1];
                float k = span > 0f ? (d - m_SampleLength[i - 1]) / span : 0f;
                u = m_SampleU[i - 1] + (m_SampleU[i] - m_SampleU[i - 1]) * k;
            }
            Vector3 pos = PointAt(u);
            Vector3 current = m_Transform.localPosition;
            AxisConstraint lockPos = m_Options.lockPosition;
            if ((lockPos & AxisConstraint.X) != 0)
            {
                pos.x = current.x;
            }
            if ((lockPos & AxisConstraint.Y) != 0)
            {
                pos.y = current.y;
            }
            if ((lockPos & AxisConstraint.Z) != 0)
            {
                pos.z = current.z;
            }
            m_Transform.localPosition = pos;
        }

        // u = segment index + fraction along it; the curve goes through every point.
        private Vector3 PointAt(float u)
        {
            int last = m_Points.Length - 1;
            if (last == 0)
            {
                return m_Points[0];
            }
            int seg = Math.Min((int)Math.Floor(u), last - 1);
            float t = u - seg;
            Vector3 p1 = m_Points[seg];
            Vector3 p2 = m_Points[seg + 1];
            if (m_PathType == PathType.Linear)
            {
                return TweenMath.Lerp(p1, p2, t);
            }
            bool closed = m_Options.closePath && last > 1;
            Vector3 p0 = seg > 0 ? m_Points[seg - 1] : (closed ? m_Points[last - 1] : p1);
            Vector3 p3 = seg + 2 <= last ? m_Points[seg + 2] : (closed ? m_Points[1] : p2);
            // Catmull-Rom: passes through p1 at t = 0 and p2 at t = 1.
            float t2 = t * t;
            float t3 = t2 * t;
            return new Vector3(
                CatmullRom(p0.x, p1.x, p2.x, p3.x, t, t2, t3),
                CatmullRom(p0.y, p1.y, p2.y, p3.y, t, t2, t3),
                CatmullRom(p0.z, p1.z, p2.z, p3.z, t, t2, t3));
        }

        private static float CatmullRom(float p0, float p1, float p2, float p3, float t, float t2, float t3)
        {
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }
    }
}
