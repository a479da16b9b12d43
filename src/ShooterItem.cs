/*
 * A pooled shooter view. Init places it at the origin of the gameplay root entity and sets the
 * bullet sprite. ChangeColor tints the body and the inner background from entries 2 and 4 of a
 * background colour table row. GetBullect exposes the bullet transform.
 */
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    public class ShooterItem : PoolObjectComponent
    {
        ResLoader m_Loader;

        public Transform GetBullect
        {
            get { return m_BullectTrans; }
        }

        public void Init(Sprite sprite)
        {
            // The loader is allocated only once and kept while the object is reused from the pool.
            if (m_Loader == null)
            {
                m_Loader = ResLoader.Allocate("shooter");
            }
            transform.SetParent(GameplayMgr.S.trsRootEntity);
            transform.localPosition = Vector3.zero;
            m_BullectSprite.sprite = sprite;
        }


        [SerializeField]
        Transform m_BulletPos;
        [SerializeField]
        SpriteRenderer m_Sprite;
        [SerializeField]
        SpriteRenderer m_InsideBg;
        [SerializeField]
        Transform m_BullectTrans;
        [SerializeField]
        SpriteRenderer m_BullectSprite;

        public void ChangeColor(int colorId)
        {
            // Body and inner background come from the same colour row, so both follow one colour
            // id.
            m_Sprite.color = Helper.String2ColorHex(TDBackgroundColorTable.GetColorById(colorId)[2].ToString());
            m_InsideBg.color = Helper.String2ColorHex(TDBackgroundColorTable.GetColorById(colorId)[4].ToString());
        }

        public override void OnReset2Cache()
        {
            base.OnReset2Cache();
        }
    }
}
