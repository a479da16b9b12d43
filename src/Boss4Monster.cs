/*
 * Animates and routes hits for the spider shown by Boss4Item. Init starts an endless 0.7 s yoyo
 * scale tween toward 1. A trigger from an object tagged "Bullect" removes that bullet from
 * BullectControl and moves the owner to its next step.
 */
using DG.Tweening;
using Qarth;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace SydaTia.Game
{
    public class Boss4Monster : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_Sprire;
        [SerializeField]
        private SkeletonAnimation m_Anim;
        private Boss4Item m_Boss4Item;
        private int m_Id;

        public Spine.Skeleton CurAnim { get { return m_Anim.Skeleton; } }

        public void Init(Boss4Item item, int id)
        {
            m_Boss4Item = item;
            m_Id = id;

            transform.DOScale(new Vector3(1, 1, 1), 0.7f).SetLoops(-1, LoopType.Yoyo);
        }
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Bullect")
            {
                LevelMgr.S.BullectControl.RemoveBullect(other.transform.GetComponent<BulletItem>());
                NextBoss();
            }
        }

        private void NextBoss()
        {
            m_Boss4Item.NextStep();
        }

        public void ChangeBoss(int step)
        {
            // The skin name is "spider_" followed by the step, for example "spider_3". UpdateCache
            // is called after the skin is set.
            CurAnim.SetSkin("spider_" + step);
            CurAnim.UpdateCache();
        }
    }
}
