/*
 * Wraps a sprite renderer whose material carries two color properties, _MainColor and
 * _SecondColor. Callers can read or set them directly, or tween both over time with DOTween.
 */
using DG.Tweening;
using UnityEngine;

namespace SydaTia.Game
{
    public class BGItem : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_Render;
        public Color topColor
        {
            get{ return m_Render.material.GetColor("_MainColor");}
            set{ m_Render.material.SetColor("_MainColor",value);}
        }
        public Color bottomColor
        {
            get{ return m_Render.material.GetColor("_SecondColor");}
            set{ m_Render.material.SetColor("_SecondColor",value);}
        }
        /// <summary>
        /// Both tweens start together and run for the same duration.
        /// </summary>
        public void SetColor(Color main,Color second,float duration)
        {
            m_Render.material.DOColor(main,"_MainColor",duration);
            m_Render.material.DOColor(second,"_SecondColor",duration);
            
        }
    }

}
