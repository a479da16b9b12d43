/*
 * Tunes a particle system per boss. SetColor picks one of two gradients as the start color, and
 * SetLength shortens the particle lifetime as a rate grows. Hide and Show toggle emission, and
 * Hide also clears the live particles.
 */
using UnityEngine;

namespace SydaTia.Game
{
    public class GodPar : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem m_Par;
        [SerializeField]
        private Gradient m_Gra1;
        [SerializeField]
        private Gradient m_Gra2;

        [SerializeField]
        private float m_maxLifeTime = 2f;
        public void SetColor(int whichBoss)
        {
            var par = transform.GetComponent<ParticleSystem>().main;
            if (whichBoss == 0)
            {
                par.startColor = m_Gra1;
            }
            if (whichBoss == 1)
            {
                par.startColor = m_Gra2;
            }
        }

        public void SetLength(float rate)
        {
            var par = transform.GetComponent<ParticleSystem>().main;
            // Lifetime falls linearly: with the default 2 seconds, a rate of 0.25 gives 1.5 and a
            // rate of 1 gives 0.
            par.startLifetime = m_maxLifeTime - m_maxLifeTime * rate;
        }

        public void Hide()
        {
            var par = transform.GetComponent<ParticleSystem>().emission;
            par.enabled = false;
            m_Par.Clear();
        }

        public void Show()
        {
            var par = transform.GetComponent<ParticleSystem>().emission;
            par.enabled = true;
        }
    }


}
