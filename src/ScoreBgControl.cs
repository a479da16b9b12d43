/*
 * Manages the pooled score background for a level. It is allocated on level start, or on stage
 * creation if it is missing, and recycled when the level dies or ends. After level init it listens
 * for stage changes and passes the second event parameter to the item as a color id.
 */
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    public class ScoreBgControl : LevelComponment
    {
        private ScoreBgItem m_ScoreItem;

        public override void OnLevelInit()
        {
            base.OnLevelInit();
            TSingleton<EventSystem>.S.Register(EventID.OnStageChange, OnStageChange);
        }
        /// <summary>
        /// Events with fewer than two parameters are ignored; param[1] must be a boxed int, or the
        /// cast throws.
        /// </summary>
        private void OnStageChange(int key, params object[] param)
        {
            if (param == null || param.Length < 2)
            {
                return;
            }
            m_ScoreItem.ChangeColor((int)param[1]);
        }
        public override void OnLevelStart()
        {
            base.OnLevelStart();
            GameObject scoreBgObj = GameObjectPoolMgr.S.Allocate("ScoreBg");
            m_ScoreItem = scoreBgObj.GetComponent<ScoreBgItem>();
            m_ScoreItem.Init();
        }
        public override void OnCreateStage(int colorId ,TDBoss boss)
        {
            if (m_ScoreItem == null)
            {
                GameObject scoreBgObj = GameObjectPoolMgr.S.Allocate("ScoreBg");
                m_ScoreItem = scoreBgObj.GetComponent<ScoreBgItem>();
                m_ScoreItem.Init();
            }
        }
        public override void OnLevelDying()
        {
            base.OnLevelDying();
            Recycle();
        }
        public override void OnLevelOver()
        {
            base.OnLevelOver();
            Recycle();
        }
        /// <summary>
        /// The field is set to null even when nothing was allocated, so the next stage creation
        /// allocates a new item.
        /// </summary>
        private void Recycle()
        {
            if (m_ScoreItem != null)
            {
                GameObjectPoolMgr.S.Recycle(m_ScoreItem.gameObject);
            }
            m_ScoreItem = null;
        }
    }
}
