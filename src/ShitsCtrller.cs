/*
 * Shows and hides a set of sprites with a particle effect: Show places them at a fixed local
 * position and fades them in while playing the particles, and ThrowAway fades them out and stops
 * the particles. State tracks which of the two was called last.
 */
using DG.Tweening;
using UnityEngine;

namespace SydaTia.Game
{
    public class ShitsCtrller : MonoBehaviour
    {
        public SpriteRenderer[] ShitRenders;
        public ParticleSystem ShitParticle;

        bool _bState;

        public bool State { get { return _bState; } }

        private void Awake()
        {
            for (int i = 0; i < ShitRenders.Length; i++)
            {
                ShitRenders[i].color = Color.clear;
            }
            ShitParticle.Stop();
        }

        public void Show()
        {
            this.transform.localPosition = new Vector3(-1.5f, -2f, 0f);
            for (int i = 0; i < ShitRenders.Length; i++)
            {
                // Resetting to clear first makes each Show fade in from transparent even if an
                // earlier fade had not finished.
                ShitRenders[i].color = Color.clear;
                ShitRenders[i].DOColor(Color.white, 0.5f);
            }
            ShitParticle.Play();
            _bState = true;
        }

        public void ThrowAway()
        {
            for (int i = 0; i < ShitRenders.Length; i++)
            {
                ShitRenders[i].DOColor(Color.clear, 0.5f);
            }
            ShitParticle.Stop();
            _bState = false;
        }
    }
}
