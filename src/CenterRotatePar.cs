/*
 * Spins a motion root around its local X axis at an angle that grows every frame. The trail
 * objects are shown only while the parent particle system has more than 30 live particles.
 * Enabling or disabling the component resets the rotation and the angle.
 */
using UnityEngine;

namespace SydaTia.Game
{
    public class CenterRotatePar : MonoBehaviour
    {
        [SerializeField]
        private Transform m_MotionRoot;

        [SerializeField]
        private float m_Speed;

        [SerializeField]
        private ParticleSystem m_ParentPar;
        [SerializeField]
        private GameObject[] m_Trails;
        void Update()
        {
            // m_Speed holds the accumulated angle in degrees and grows by 480 per second; half a
            // second after enable it is 240.
            m_Speed += Time.deltaTime * 480;
            m_MotionRoot.localRotation = Quaternion.Euler(m_Speed, 0, 0);
            if (m_ParentPar.particleCount <= 30)
            {
                for (int i = 0; i < m_Trails.Length; i++)
                {
                    m_Trails[i].SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < m_Trails.Length; i++)
                {
                    m_Trails[i].SetActive(true);
                }
            }
        }

        private void OnEnable()
        {
            m_MotionRoot.localRotation = Quaternion.identity;
            m_Speed = 0.0f;
        }
        private void OnDisable()
        {
            m_MotionRoot.localRotation = Quaternion.identity;
            for(int i = 0 ; i < m_Trails.Length ; i++)
            {
                m_Trails[i].transform.localRotation = Quaternion.identity;
            }
            m_Speed = 0.0f;
        }
    }

}
