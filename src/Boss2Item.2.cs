/*
 * Drives a boss whose mask turns at 60 degrees per second. A hit toggles the rotation off or on,
 * and a pause ends by itself after a 5-unit timer. The target registers with ScoreControl straight
 * away in Init. Attack ends the level when the bullet's direction from the root entity is more
 * than 12.2 degrees from this target's. NextStep unregisters the boss and returns it to the pool.
 */
using UnityEngine;
using DG.Tweening;
using Qarth;

namespace SydaTia.Game
{
    public class Boss2Item : ScoreBase
    {

        [SerializeField]
        private Boss2ItemCore m_Boss2ItemCore;
        [SerializeField]
        private GameObject m_Mask;
        [SerializeField]
        private GameObject m_Boss;

        private float m_RotateDeg;
        private float m_RotateTime;
        /// <summary>
        /// Largest allowed angle, in degrees, between the bullet and this target as seen from
        /// trsRootEntity.
        /// </summary>
        private float m_ColliderRange = 12.2f;
        private int m_TimerInt;
        private bool m_IsTimer;
        private bool m_IsMove;
        public override void Init(int id, int colorId)
        {
            base.Init(id, colorId);
            m_Boss2ItemCore.Init(this,id);
            m_IsMove = true;
            m_RotateDeg = 1;
            m_TimerInt = -1;
            m_RotateTime = Random.Range(2, 4);
            m_Boss.transform.localEulerAngles = new Vector3(0, 0, 45);
            LevelMgr.S.ScoreControl.AddScore(id, this);
        }
        void Update()
        {
            if (m_IsMove)
            {
                m_Mask.transform.localEulerAngles += new Vector3(0, 0, 60) * Time.deltaTime;
            }
        }

        public override void Hit()
        {
            LevelMgr.S.CheckCombo(IsCombo);
            // Any pending resume timer is cancelled before a new one starts. A second hit during a
            // pause therefore resumes the rotation at once and leaves no timer behind.
            m_IsMove = !m_IsMove;
            Timer.S.Cancel(m_TimerInt);
            if (!m_IsMove)
            {
                m_TimerInt = Timer.S.Post2Scale(OnTimerCallBack, 5);
            }

        }


        public override void Attack(GameObject obj, BulletItem bulletItem)
        {
            // Both vectors are measured from trsRootEntity, so this compares directions around the
            // root rather than distances.
            if (Vector3.Angle(obj.transform.position - GameplayMgr.S.trsRootEntity.position, transform.position - GameplayMgr.S.trsRootEntity.position) > m_ColliderRange)
            {
                GameOver();
            }
        }

        void OnTimerCallBack(int i)
        {
            m_IsMove = true;
        }

        private void GameOver()
        {
            GameplayMgr.S.OverLevel();
        }


        private float Accuracy(float InputFloat)
        {
            return (int)(InputFloat * 100) / 100;
        }

        public void NextStep()
        {
            LevelMgr.S.ScoreControl.RemoveScore(m_Id);
            GameObjectPoolMgr.S.Recycle(this.gameObject);
        }
    }
}
