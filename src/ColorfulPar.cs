/*
 * Restarts a particle system with a chosen start color. When no ParticleSystem is assigned, it
 * looks one up on the same object.
 */
using UnityEngine;

namespace SydaTia.Game
{
    public class ColorfulPar : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem m_Par;
        public void PlayEffectWithColor(Color color)
        {
            if(m_Par == null)
            {
                m_Par = GetComponent<ParticleSystem>();
            }
            // Clearing first removes the particles of an earlier play, so the old color doesn't
            // linger.
            m_Par.Clear();
            var main = m_Par.main;
            main.startColor = color;
            m_Par.Play();
        }
        public void PlayEffectWithShape(MeshRenderer mesh)
        {

        }
        public void PlayEffectWithShape(Mesh mesh)
        {

        }
        public void PlayEffectWithShape(SpriteRenderer sprite)
        {

        }
    }

}
