/*
 * Owns the pooled shooter for a level. On level start it is allocated and given the current bullet
 * theme sprite; it spins around Z every playing frame and is recycled when the level dies or ends.
 * Shoot fires a pooled bullet along the shooter's up vector and records the angle at that moment.
 * If the shooter then turns back to that angle without another shot, SetRotateCount resets the
 * combo. Stage change events recolor the shooter while the level runs.
 */
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    public class ShooterControl : LevelComponment
    {
        private ShooterItem m_ShooterItem;
        private GameObject m_ParticleObj;
        public Sprite m_Sprite;
        /// <summary>
        /// Turn-check state: 0 while watching for a full turn after a shot, 1 once a turn has been
        /// counted, and -1 when checking is off until the next shot.
        /// </summary>
        private int m_RoateCount = -1;

        private Vector3 m_RotationNow = Vector3.zero;
        public override void OnLevelInit()
        {
             m_RoateCount = 0;
        }
        private void OnStageChange(int key,params object[] param)
        {
            if(param == null || param.Length<2)
            {
                return;
            }

            ChangeColor((int)param[1]);
        }
        public void ResetRoateCount()
        {
            m_RoateCount = -1;
        }
        public override void OnCreateStage(int colorId,TDBoss boss)
        {
            if(m_ShooterItem == null)
			{
                GameObject shooterObj = GameObjectPoolMgr.S.Allocate ("Shooter");        
                m_ShooterItem = shooterObj.GetComponent<ShooterItem> ();
                m_ShooterItem.Init(m_Sprite);
            }
            ResetRoateCount();
        }

        public override void OnLevelStart()
        {
            TSingleton<EventSystem>.S.Register(EventID.OnStageChange, OnStageChange);
            GameObject shooterObj = GameObjectPoolMgr.S.Allocate("Shooter");
            m_ShooterItem = shooterObj.GetComponent<ShooterItem>();
            // The sprite comes from the bullet theme table entry for the player's theme and is
            // reused for every bullet.
            m_Sprite = m_Loader.LoadSync(TDBullectThemeTable.GetData(PlayerInfoMgr.GetBullectTheme()).spriteName) as Sprite;
            m_ShooterItem.Init(m_Sprite);
        }

        public Transform GetBullectPos()
        {
            if (m_ShooterItem != null)
            {
                return m_ShooterItem.GetBullect;
            }
            return null;
        }
        public override void OnLevelDying()
        {
            base.OnLevelDying();
            Recycle();
        }

        public override void OnLevelOver()
        {
            Recycle();
            m_Sprite=null;
            TSingleton<EventSystem>.S.UnRegister(EventID.OnStageChange, OnStageChange);
        }
        private void Recycle()
        {
            if (m_ShooterItem != null)
            {
                GameObjectPoolMgr.S.Recycle(m_ShooterItem.gameObject);
            }
            m_ShooterItem = null;
        }
        private void ChangeColor(int colorId)
        {
            if (m_ShooterItem != null)
            {
                m_ShooterItem.ChangeColor(colorId);
            }
        }

        public override void OnLevelPlaying(float dt)
        {
            if (m_ShooterItem != null)//旋转方向 受m_IsLeft控制为正反
            {
                // The turn rate is 180 degrees per second times the direction sign, raised by 3%
                // per combo up to 1.5 times: combo 10 gives 1.3, and combo 17 or more gives 1.5.
                m_ShooterItem.transform.localEulerAngles += new Vector3(0.0f, 0.0f, 180 * dt * LevelMgr.S.m_IsLeft * Mathf.Clamp(0.03f * LevelMgr.S.Combo + 1, 1f, 1.5f));

                if (m_RoateCount == 0)//判定转圈回合数     
                {
                    if (LevelMgr.S.m_IsLeft < 0)//如果逆时针
                    {
                        // localEulerAngles.z stays between 0 and 360, so on this branch the
                        // falling angle must wrap past zero before it exceeds the shot angle. The
                        // 5 degree window then catches the return: with a shot at 90, an angle of
                        // 93 counts.
                        if (m_ShooterItem.transform.localEulerAngles.z > m_RotationNow.z)//校准离开判定区 
                        {
                            //然后再 回到判定区 转圈次数+1
                            if (Mathf.Abs(m_ShooterItem.transform.localEulerAngles.z - m_RotationNow.z) < 5)
                            {
                                SetRotateCount(1);
                            }
                        }
                    }
                    if (LevelMgr.S.m_IsLeft > 0)//如果顺时针
                    {
                        if (m_ShooterItem.transform.localEulerAngles.z < m_RotationNow.z)
                        {
                            if (Mathf.Abs(m_ShooterItem.transform.localEulerAngles.z - m_RotationNow.z) < 5)
                            {
                                SetRotateCount(1);
                            }
                        }
                    }
                }
            }
        }

        public void Shoot()
        {
            GameObject bulletObj = GameObjectPoolMgr.S.Allocate ("bullet");             
            BulletItem bulletItem = bulletObj.GetComponent<BulletItem> ();
            bulletItem.SetDirection(m_ShooterItem.transform.up,m_Loader,m_Sprite);
            m_RotationNow = m_ShooterItem.transform.localEulerAngles;
            m_RoateCount = 0;
        }
        public void SetRotateCount(int i)
        {
            m_RoateCount = i;
            // The combo is reset only when a turn is counted and the stage number is not a
            // multiple of 4; on stages 4, 8 and so on, a full turn leaves the combo alone.
            if (i > 0&&levelMgr.Stage%4!=0)
            {
                if(m_ParticleObj!=null)
                {
                    GameObjectPoolMgr.S.Recycle(m_ParticleObj);
                    m_ParticleObj = null;
                }
                levelMgr.ResetCombo();
            }
        }
    }
}
