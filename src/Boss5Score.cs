/*
 * Drives one arm of a Boss5Item. Init opens its two masks to ±63 degrees over 0.5 s, then moves
 * the collider offset and calls back the owner. MoveStep counts 1 → 0 → -1 through Hit. At 0 the
 * arm spins at 60 degrees per second, in a direction set by m_IsLeft. Below 0 the masks close, and
 * the owner's NextStep runs when they finish.
 */
using UnityEngine;
using Qarth;
using DG.Tweening;
using System;

namespace SydaTia.Game
{
    public class Boss5Score : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Mask1;

        [SerializeField]
        private GameObject m_Mask2;

        [SerializeField]
        private SpriteRenderer m_Sprite;

        [SerializeField]
        private PolygonCollider2D m_Collider2d;

        [SerializeField]
        private bool m_IsLeft;

        [SerializeField]
        private Transform m_CenterPointer;

        public Transform centerPointer
        {
            get
            {
                return m_CenterPointer;
            }

        }

        private int m_MoveStep;

        public int MoveStep
        {
            get
            {
                return m_MoveStep;
            }
        }

        Boss5Item m_Item;

        public void Init(System.Action callBack, Boss5Item item)
        {
            m_MoveStep = 1;
            m_Item = item;
            // The colour comes from the owner's current ColorId, so calling Init again after a
            // stage change picks up the new colour.
            m_Sprite.color = Helper.String2ColorHex(TDBackgroundColorTable.GetColorById(item.ColorId)[2].ToString());
            transform.localEulerAngles = Vector3.zero;
            m_Mask1.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 2));
            m_Mask2.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -2));
            m_Mask1.transform.DOLocalRotate(new Vector3(0, 0, 63), 0.5f);
            m_Mask2.transform.DOLocalRotate(new Vector3(0, 0, -63), 0.5f).OnComplete(() =>
            {
                AdjustCollider();
                callBack();
            });
        }

        public void Hit()
        {
            m_MoveStep--;
            // Only the step from 0 to -1 starts the closing. Further hits keep lowering MoveStep,
            // and each one starts the close tweens again.
            if (m_MoveStep < 0)
            {
                m_Mask1.transform.DOLocalRotate(new Vector3(0, 0, 2), 0.5f);
                m_Mask2.transform.DOLocalRotate(new Vector3(0, 0, -2), 0.5f).OnComplete(Over);
            }
        }


        void Over()
        {
            m_Item.NextStep();
        }
        void Update()
        {
            if (m_MoveStep == 0)
            {
                transform.localEulerAngles += new Vector3(0, 0, 60 * Time.deltaTime * (m_IsLeft ? 1 : -1));
            }
        }

        void AdjustCollider()
        {
            float d = 3.4f;
            var diagonalOffset = Math.Sqrt(Math.Pow(d, 2) / 2);
            // The offset is 3.4/√2 on both axes, about (2.404, 2.404), which is the same corner
            // NormalScoreItem uses for its box.
            m_Collider2d.offset = new Vector2((float)diagonalOffset, (float)diagonalOffset);
        }

        GameObject m_EffectObj;

        void PlayEffect()
        {
            // The name is the ElementParType2 member for step - 1. Enum.GetName returns null when
            // no member has that value.
            string effectName = Enum.GetName(typeof(ElementParType2), m_Item.step - 1);
            m_EffectObj = GameObjectPoolMgr.S.Allocate(effectName);
            m_EffectObj.transform.SetParent(transform);
            m_EffectObj.transform.localPosition = Vector3.zero;
            m_EffectObj.transform.localEulerAngles = new Vector3(0, 0, 27);
        }

        void ReclyeEffect()
        {
            GameObjectPoolMgr.S.Recycle(m_EffectObj);
        }
    }
}
