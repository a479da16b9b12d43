/*
 * Tracks the bullets that are live in a level so they can be returned to the game object pool.
 * Bullets are registered with AddBullect. The list is emptied back into the pool when the level
 * ends, when it dies, or when a new stage is created.
 */
using System.Collections.Generic;
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    public class BullectControl : LevelComponment
    {
        private List<BulletItem> m_BullectList = new List<BulletItem>();
        public override void OnLevelInit()
        {
            base.OnLevelInit();
        }
        public override void OnLevelStart()
        {
            base.OnLevelStart();
        }
        void Update()
        {
        }

        public void AddBullect(BulletItem item)
        {
            m_BullectList.Add(item);
        }

        /// <summary>
        /// Only listed bullets are recycled, so removing the same bullet twice recycles it just
        /// once.
        /// </summary>
        public void RemoveBullect(BulletItem item)
        {
            if(m_BullectList.Contains(item))
            {
                m_BullectList.Remove(item);
                GameObjectPoolMgr.S.Recycle(item.gameObject);
            }
        }

        /// <summary>
        /// The list is cleared after the loop because it can't change while it is being enumerated.
        /// </summary>
        public void RemoveAllBullect()
        {
            foreach (var item in m_BullectList)
            {
                GameObjectPoolMgr.S.Recycle(item.gameObject);
            }
            m_BullectList.Clear();
        }
        public override void OnLevelOver()
        {
            base.OnLevelOver();
            RemoveAllBullect();
        }

        public override void OnLevelDying()
        {
            base.OnLevelDying();
            RemoveAllBullect();
        }

        public override void OnCreateStage(int colorId,TDBoss boss)
        {
            RemoveAllBullect();
        }
    }

}
