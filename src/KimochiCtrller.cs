/*
 * Plays a short happy or sad reaction: SetKimochii fades in the listed fade sprites one after
 * another, then fades in the chosen face and shakes it, and arms a two-second counter that Update
 * runs down before fading everything back out. Awake hides every sprite first, so nothing shows
 * until SetKimochii is called.
 */
using DG.Tweening;
using Qarth;
using System.Collections.Generic;
using UnityEngine;

namespace SydaTia.Game
{
    public class KimochiCtrller : MonoBehaviour
    {
        public SpriteRenderer sprHappy;
        public SpriteRenderer sprSad;
        public List<SpriteRenderer> sprFades;

        float _fKimochiTime = 2f;
        float _fKimochiCounter = 0;

        public void SetKimochii(bool state)
        {
            if (sprFades != null)
            {
                for (int i = 0; i < sprFades.Count; i++)
                {
                    sprFades[i].gameObject.SetActive(true);
                    sprFades[i].color = new Color(1f, 1f, 1f, 0);
                    // Killing running tweens first lets a repeated call restart the fade instead
                    // of stacking on one left from the previous call.
                    sprFades[i].DOKill();
                    // Each fade sprite starts 0.2 seconds after the previous one, so with three
                    // sprites they begin at 0, 0.2 and 0.4 seconds, before the face's 0.6-second
                    // delay.
                    sprFades[i].DOFade(1f, 0.5f).SetDelay(i * 0.2f);
                }
            }

            sprHappy.gameObject.SetActive(state);
            sprSad.gameObject.SetActive(!state);

            SpriteRenderer tarSpr = state ? sprHappy : sprSad;

            tarSpr.color = new Color(1f, 1f, 1f, 0);
            tarSpr.DOKill();
            tarSpr.DOFade(1f, 0.5f).SetDelay(0.6f).OnComplete(() =>
            {
                tarSpr.transform.DOKill();
                tarSpr.transform.DOShakeScale(0.2f, 0.2f, 20, 90);
            });

            _fKimochiCounter = _fKimochiTime;
        }

        private void Awake()
        {
            sprHappy.gameObject.SetActive(false);
            sprSad.gameObject.SetActive(false);
            sprFades.ForEach(p =>
            {
                p.gameObject.SetActive(false);
            });
        }

        private void Update()
        {
            if (_fKimochiCounter > 0)
            {
                _fKimochiCounter -= Time.deltaTime;
                if (_fKimochiCounter <= 0)
                {
                    sprFades.ForEach(p =>
                    {
                        p.DOKill();
                        p.DOFade(0f, 0.5f);
                    });
                    sprHappy.DOKill();
                    sprHappy.DOFade(0f, 0.5f);
                    sprSad.DOKill();
                    sprSad.DOFade(0f, 0.5f);
                }
            }
        }
    }
}
