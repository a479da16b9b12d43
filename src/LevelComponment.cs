/*
 * Base for level parts that react to LevelMgr phase hooks. Every hook is virtual and empty here.
 * Assigning levelMgr stores the manager, caches its loader and runs OnLevelInit, so subclasses see
 * m_Loader set from that point on.
 */
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    public class LevelComponment : MonoBehaviour
    {
        private LevelMgr m_LevelMgr;
        protected ResLoader m_Loader;

        public LevelMgr levelMgr
        {
            get
            {
                return m_LevelMgr;
            }
            // Setting this property triggers initialisation. Assigning the same manager twice runs
            // OnLevelInit twice.
            set
            {
                m_LevelMgr = value;
                m_Loader = m_LevelMgr.Loader;
                OnLevelInit();
            }
        }

        protected virtual void OnLevelComponmentInit()
        {
        }

        public virtual void OnLevelInit()
        {
        }

        public virtual void OnLevelStart()
        {
        }

        public virtual void OnLevelPlaying(float dt)
        {
        }
        public virtual void OnCreateStage(int colorId, TDBoss boss)
        {
        }

        public virtual void OnLevelDying()
        {
        }

        public virtual void OnLevelRevive()
        {
        }

        public virtual void OnLevelPass()
        {
        }

        public virtual void OnLevelPause()
        {
        }

        public virtual void OnLevelResume()
        {
        }

        public virtual void OnLevelOver()
        {
        }

        public virtual void OnLevelClean()
        {
        }
    }
}
