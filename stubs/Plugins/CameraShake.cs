// Stand-in for the EZ Camera Shake plug-in (EZCameraShake is not available here): shakes with fade in/out that move the camera's transform.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public enum CameraShakeState { FadingIn, FadingOut, Sustained, Inactive }

    public class CameraShakeInstance
    {
        public float Magnitude;
        public float Roughness;
        public Vector3 PositionInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 RotationInfluence = new Vector3(1f, 1f, 1f);
        public bool DeleteOnInactive = true;
        public float ScaleMagnitude = 1f;
        public float ScaleRoughness = 1f;

        private float m_Fade;               // 0..1, how much of the shake is felt
        private float m_FadeInDuration;
        private float m_FadeOutDuration;
        private float m_FadeOutAfterIn = -1f; // one-shot: fade-out time that follows the fade-in
        private bool m_Sustain;
        /// <summary>
        /// Starts at zero, so every shake with the same roughness traces the same wave. EZ Camera
        /// Shake starts each shake at a random point in its noise.
        /// </summary>
        private float m_Tick;

        // A sustained shake, silent until StartFadeIn.
        public CameraShakeInstance(float magnitude, float roughness)
        {
            Magnitude = magnitude;
            Roughness = roughness;
        }

        // A one-shot shake: fades in, then straight out.
        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude;
            Roughness = roughness;
            if (fadeInTime > 0f)
            {
                StartFadeIn(fadeInTime);
                m_FadeOutAfterIn = fadeOutTime;
            }
            else
            {
                m_Fade = 1f;
                StartFadeOut(fadeOutTime);
            }
        }

        public void StartFadeIn(float fadeInTime)
        {
            m_Sustain = true;
            m_FadeOutDuration = 0f;
            m_FadeInDuration = fadeInTime;
            if (fadeInTime <= 0f)
            {
                m_Fade = 1f;
            }
        }

        public void StartFadeOut(float fadeOutTime)
        {
            m_Sustain = false;
            m_FadeInDuration = 0f;
            m_FadeOutAfterIn = -1f;
            m_FadeOutDuration = fadeOutTime;
            if (fadeOutTime <= 0f)
            {
                m_Fade = 0f;
            }
        }

        public CameraShakeState CurrentState
        {
            get
            {
                if (m_Sustain && m_Fade < 1f)
                {
                    return CameraShakeState.FadingIn;
                }
                if (!m_Sustain && m_Fade > 0f)
                {
                    return CameraShakeState.FadingOut;
                }
                return m_Sustain ? CameraShakeState.Sustained : CameraShakeState.Inactive;
            }
        }

        // Advances the fade and returns this frame's shake: each axis a smooth wave in [-1, 1] times the magnitude and fade.
        public Vector3 UpdateShake(float dt)
        {
            if (m_Sustain)
            {
                if (m_Fade < 1f)
                {
                    m_Fade = m_FadeInDuration > 0f ? Math.Min(1f, m_Fade + dt / m_FadeInDuration) : 1f;
                }
                if (m_Fade >= 1f && m_FadeOutAfterIn >= 0f)
                {
                    StartFadeOut(m_FadeOutAfterIn);
                }
            }
            else if (m_Fade > 0f)
            {
                m_Fade = m_FadeOutDuration > 0f ? Math.Max(0f, m_Fade - dt / m_FadeOutDuration) : 0f;
            }
            m_Tick += dt * Roughness * ScaleRoughness;
            float size = Magnitude * ScaleMagnitude * m_Fade;
            // Each axis is the sum of two sine waves and reaches up to ±1. EZ Camera Shake uses
            // Perlin noise minus 0.5, which stays within about ±0.5, so at the same magnitude a
            // shake here can swing up to twice as far.
            return new Vector3(Wave(m_Tick, 0.3f), Wave(m_Tick * 1.13f, 2.1f), Wave(m_Tick * 0.87f, 4.4f)) * size;
        }

        private static float Wave(float t, float phase)
        {
            return (float)(0.6 * Math.Sin(t + phase) + 0.4 * Math.Sin(2.37 * t + 1.7 * phase));
        }
    }

    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        public Vector3 DefaultPosInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 DefaultRotInfluence = new Vector3(1f, 1f, 1f);
        // The pose the shakes move around: taken from the transform whenever no shake was moving it.
        public Vector3 RestPositionOffset;
        public Vector3 RestRotationOffset;
        private bool m_Moving;

        private List<CameraShakeInstance> m_Shakes = new List<CameraShakeInstance>();

        public List<CameraShakeInstance> ShakeInstances
        {
            get { return new List<CameraShakeInstance>(m_Shakes); }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(Instance, this))
            {
                Instance = null;
            }
        }

        private void Update()
        {
            if (!m_Moving)
            {
                // The rest pose is read back from the transform on every frame that no shake moved
                // it, and the transform is written only while shaking and on the frame after. EZ
                // Camera Shake instead sets localPosition and localEulerAngles to
                // RestPositionOffset and RestRotationOffset plus the shake on every frame, so
                // other code cannot move that transform.
                RestPositionOffset = transform.localPosition;
                RestRotationOffset = transform.localEulerAngles;
            }
            bool any = false;
            Vector3 pos = Vector3.zero;
            Vector3 rot = Vector3.zero;
            for (int i = m_Shakes.Count - 1; i >= 0; i--)
            {
                CameraShakeInstance shake = m_Shakes[i];
                if (shake.CurrentState == CameraShakeState.Inactive && shake.DeleteOnInactive)
                {
                    m_Shakes.RemoveAt(i);
                }
                else if (shake.CurrentState != CameraShakeState.Inactive)
                {
                    any = true;
                    Vector3 offset = shake.UpdateShake(Time.deltaTime);
                    pos += Vector3.Scale(offset, shake.PositionInfluence);
                    rot += Vector3.Scale(offset, shake.RotationInfluence);
                }
            }
            if (any || m_Moving)
            {
                // The last moving frame puts the rest pose back exactly.
                transform.localPosition = any ? RestPositionOffset + pos : RestPositionOffset;
                transform.localEulerAngles = any ? RestRotationOffset + rot : RestRotationOffset;
            }
            m_Moving = any;
        }

        public CameraShakeInstance Shake(CameraShakeInstance shake)
        {
            m_Shakes.Add(shake);
            return shake;
        }

        public CameraShakeInstance ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            CameraShakeInstance shake = new CameraShakeInstance(magnitude, roughness, fadeInTime, fadeOutTime);
            shake.PositionInfluence = DefaultPosInfluence;
            shake.RotationInfluence = DefaultRotInfluence;
            return Shake(shake);
        }

        public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
        {
            CameraShakeInstance shake = new CameraShakeInstance(magnitude, roughness);
            shake.PositionInfluence = DefaultPosInfluence;
            shake.RotationInfluence = DefaultRotInfluence;
            shake.StartFadeIn(fadeInTime);
            return Shake(shake);
        }
    }
}
