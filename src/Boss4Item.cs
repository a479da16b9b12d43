/*
 * Drives a four-stage spider boss with two masks that open in opposite directions at 20 degrees
 * per second. The level ends when the left mask reaches 180 degrees, which takes 9 seconds of
 * uninterrupted motion from 0. Hit pauses or resumes the masks with a 5-unit timer, as Boss2Item
 * does. Boss4Monster calls NextStep when a bullet reaches it. Each call advances the skin and
 * turns the boss 90 degrees, and the boss is removed after stage 4.
 */
using UnityEngine;
using Qarth;
using DG.Tweening;
using Spine.Unity;

namespace SydaTia.Game
{
    public class Boss4Item : ScoreBase
    {
        [SerializeField]
        private GameObject m_MaskLeft;
        [SerializeField]
        private GameObject m_MaskRight;
        [SerializeField]
        private Boss4Monster m_Boss4Monster;
        [SerializeField]
        private SpriteRenderer m_LeftSprite;
        [SerializeField]
        private SpriteRenderer m_RightSprite;
        [SerializeField]
        private GameObject m_Boss;
        private int m_TimerInt;
        private bool m_IsMove;
        int step;
        int m_ColorId;
        public override void Init(int id, int colorId)
        {
            base.Init(id, colorId);
            m_Boss4Monster.Init(this, id);
            m_MaskLeft.transform.localEulerAngles = Vector3.zero;
            m_MaskRight.transform.localEulerAngles = Vector3.zero;
            m_IsMove = true;
            m_TimerInt = -1;
            step = 1;
            m_ColorId = colorId;
            m_Boss4Monster.ChangeBoss(step);
            m_Boss.transform.localEulerAngles = new Vector3(0, 0, 45);
            LevelMgr.S.ScoreControl.AddScore(id, this);
            // Both side sprites take column 2 of the colour row for the starting colour id.
            m_LeftSprite.color = Helper.String2ColorHex(TDBackgroundColorTable.GetColorById(colorId)[2].ToString());
            m_RightSprite.color = Helper.String2ColorHex(TDBackgroundColorTable.GetColorById(colorId)[2].ToString());
        }

        void Update()
        {
            if (m_IsMove)
            {
                m_MaskLeft.transform.localEulerAngles += new Vector3(0, 0, 20) * Time.deltaTime;
                m_MaskRight.transform.localEulerAngles += new Vector3(0, 0, -20) * Time.deltaTime;
                CheckGameState();
            }
        }

        void CheckGameState()
        {
            // localEulerAngles.z reads back as a value from 0 to 360, so the mask's growing angle
            // crosses 180 after 9 seconds of motion.
            if (m_MaskLeft.transform.localEulerAngles.z >= 180)
            {
                GameOver();
            }
        }

        public override void Hit()
        {
            LevelMgr.S.CheckCombo(IsCombo);
            m_IsMove = !m_IsMove;
            Timer.S.Cancel(m_TimerInt);
            if (!m_IsMove)
            {
                m_TimerInt = Timer.S.Post2Scale(OnTimerCallBack, 5);
            }

        }


        public override void Attack(GameObject obj, BulletItem item = null)
        {
            // The bullet's position is read from item, so this needs a non-null BulletItem;
            // BulletItem passes itself. The allowed angle is the left mask's current opening, so
            // early shots have a narrower window than late ones.
            if (Vector3.Angle(item.transform.position - GameplayMgr.S.trsRootEntity.position, m_Boss4Monster.transform.position - GameplayMgr.S.trsRootEntity.position) >
                m_MaskLeft.transform.localEulerAngles.z)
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


        public void NextStep()
        {
            LevelMgr.S.CheckCombo(IsCombo);
            step++;
            // Stages run from 1 to 4. The fifth call unregisters the boss as a combo and recycles
            // it.
            if (step > 4)
            {
                LevelMgr.S.ScoreControl.RemoveScore(m_Id, true);
                GameObjectPoolMgr.S.Recycle(this.gameObject);
            }
            else
            {
                // Each new stage turns the boss a further 90 degrees, closes both masks, restarts
                // their motion and cancels any pause timer. It then loads the skin for the new
                // step.
                m_Boss.transform.localEulerAngles += new Vector3(0, 0, 90);
                m_MaskLeft.transform.localEulerAngles = Vector3.zero;
                m_MaskRight.transform.localEulerAngles = Vector3.zero;
                m_IsMove = true;
                Timer.S.Cancel(m_TimerInt);
                m_TimerInt = -1;
                m_ColorId = TDBackgroundColorTable.GetNextStepBossColor(m_ColorId, step);
                m_Boss4Monster.ChangeBoss(step);
            }

        }
    }
}
