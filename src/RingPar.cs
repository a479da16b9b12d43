/*
 * Rotates the object around Z at a set speed once Play has given it a start angle. Stop puts it
 * back at -90 and halts it. In play mode, ticking debug in the inspector starts it from -90 with
 * the serialized speed.
 */
using UnityEngine;

namespace SydaTia.Game
{
    public class RingPar : MonoBehaviour
    {
        public bool debug;
        public float speed
        {
            get { return m_Speed; }
        }
        [SerializeField]
        private float m_Speed = 1;
        [SerializeField]
        private float m_StartZ = -90;
        [SerializeField]
        private float m_EndZ = 90;
        [SerializeField]
        private ParticleSystem m_Par;

        [SerializeField]
        private ParticleSystem m_StorePar;
        private ParticleSystem.EmissionModule m_ParEmiss;
        private Vector3 m_CurrentR;
        private bool m_IsInited = false;
        /// <summary>
        /// Sets the Z angle to from. Update then adds speed degrees per second to the stored angle,
        /// so a speed of 90 starting from -90 reaches 0 after one second.
        /// </summary>
        public void Play(float from, float to, float speed)
        {
            m_StartZ = from;
            m_EndZ = to;
            m_Speed = speed;
            m_CurrentR = new Vector3(0, 0, m_StartZ);
            transform.eulerAngles = m_CurrentR;
            m_IsInited = true;
        }

        public void Stop()
        {
            m_StartZ = -90;
            m_EndZ = 90;
            m_CurrentR = new Vector3(0, 0, m_StartZ);
            transform.eulerAngles = m_CurrentR;
            m_IsInited = false;
        }
        /// <summary>
        /// OnValidate runs on inspector edits, so this fires only while the game is playing, debug
        /// is on and the ring is idle.
        /// </summary>
        private void OnValidate()
        {
            if (Application.isPlaying)
            {
                if (debug)
                {
                    if (!m_IsInited)
                    {
                        Play(-90, 90, m_Speed);
                        m_IsInited = true;
                    }
                }
            }
        }

        void Update()
        {
            if (!m_IsInited)
            {
                return;
            }
            m_CurrentR += new Vector3(0, 0, Time.deltaTime * m_Speed);
            transform.localRotation = Quaternion.Euler(m_CurrentR);
        }
    }
}
