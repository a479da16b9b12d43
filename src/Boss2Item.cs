/*
 * Two-phase boss whose body spins in the direction opposite m_IsLeft. Init resets phase, health
 * and spin, then reveals itself with a mask tween and registers with the score control when the
 * tween ends. Each hit while health remains turns the mask 30 degrees further and lengthens the
 * GodPar effect. When phase one runs out, the boss clears bullets, reverses the level, announces
 * the next colour and fades out. NextBossStep then fades it back in, and ResetEffect resumes
 * spinning. Running out in phase two unregisters and recycles it.
 */
using UnityEngine;
using Qarth;
using DG.Tweening;

namespace SydaTia.Game
{
    public class Boss2Item : ScoreBase
    {
        [SerializeField]
        private GameObject m_Mask;                      //遮罩
        [SerializeField]
        private SpriteRenderer m_Head;                  //头
        [SerializeField]
        private SpriteRenderer m_Body;                  //身体
        [SerializeField]
        private SpriteRenderer m_Food;                  //食物
        [SerializeField]
        private GodPar m_GodPar;                        //能量耗尽特效

        private int m_ColorId;
        /// <summary>
        /// True from the phase change until the fade-in ends; Update skips the body spin during
        /// that window.
        /// </summary>
        private bool m_IsRelive;

        /// <summary>
        /// Holds -m_IsLeft and is used as a signed multiplier; ChangeRotation also branches on
        /// whether it is negative.
        /// </summary>
        private int m_Rotation;                         //自转方向

        private int m_InitHp = 5;                       //初始化血量
        private int m_Hp = 5;                           //血量

        /// <summary>
        /// Phase counter: starts at 1, and Hit raises it to 2 once, which is the phase that can end
        /// the boss.
        /// </summary>
        private int m_Step = 1;                         //boss阶段

        //初始化得分物体,Id得分id,Mask遮罩的角度
        public override void Init(int id, int colorId)
        {
            base.Init(id, colorId);

            m_ColorId = colorId;

            m_Step = 1;
            m_Hp = m_InitHp;
            m_IsRelive = false;
            transform.Find("Body/Body").tag = "Boss2";

            m_GodPar.SetLength(0);
            ChangeRotation();

            m_Mask.transform.localEulerAngles = new Vector3(0f, 0f, 0f);

            // The target angle is scaled by the spin sign. For example, m_Rotation of -1 gives
            // +180 instead of -180.
            m_Mask.transform.DOLocalRotate(new Vector3(0, 0, -180) * m_Rotation, 0.5f).OnComplete(AddScore);
        }
        //遮罩旋转完成，第一次初始化时完成
        private void AddScore()
        {
            LevelMgr.S.ScoreControl.AddScore(m_Id, this);
        }

        public override void Hit()
        {
            LevelMgr.S.CheckCombo();

            m_Hp--;

            if (m_Hp > 0)
            {
                // Kills the running mask tween so a quick second hit doesn't fight the first.
                m_Mask.transform.DOKill();
                // Only the 30-degree step is scaled by m_Rotation. With m_InitHp 5, m_Hp 3 and
                // m_Rotation 1, the target is -180 + 60 = -120 degrees.
                m_Mask.transform.DOLocalRotate(new Vector3(0, 0, -180) + new Vector3(0, 0, 30) * (m_InitHp - m_Hp) * m_Rotation, 0.5f);
                // The effect length is the fraction of health lost; in the same example that is
                // 2/5 = 0.4.
                m_GodPar.SetLength((float)(m_InitHp - m_Hp) / m_InitHp);
                return;
            }

            if (m_Step < 2)
            {
                LevelMgr.S.BullectControl.RemoveAllBullect();
                LevelMgr.S.Reverse();
                //清除特效
                m_GodPar.Hide();
                // Re-reads m_IsLeft after the level's Reverse call, which may flip the spin and
                // move the head and food to the other side.
                ChangeRotation();

                m_Step++;
                m_Hp = m_InitHp;
                m_IsRelive = true;
                // m_Step is already 2 here, so the event carries the colour chosen for phase two
                // along with the current stage.
                EventSystem.S.Send(EventID.OnStageChange, LevelMgr.S.Stage, TDBackgroundColorTable.GetNextStepBossColor(m_ColorId, m_Step));

                // All three sprites fade to transparent over 0.3 seconds, and NextBossStep runs
                // when the joined sequence completes.
                DOTween.Sequence().Join(m_Head.DOFade(0, 0.3f)).Join(m_Body.DOFade(0, 0.3f)).Join(m_Food.DOFade(0, 0.3f)).OnComplete(NextBossStep);

                return;
            }

            LevelMgr.S.ScoreControl.RemoveScore(m_Id);
            GameObjectPoolMgr.S.Recycle(gameObject);
        }

        public override void Attack(GameObject obj, BulletItem item)
        {
        }

#region 下一阶段处理
        private void NextBossStep()
        {
            m_GodPar.SetLength(0);
            // Integer Random.Range excludes 360, so the new angle falls between 0 and 359 degrees.
            transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(0, 360));
            m_Mask.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            // Replays the reveal tween without AddScore, because the boss stays registered from
            // its first Init.
            m_Mask.transform.DOLocalRotate(new Vector3(0, 0, -180) * m_Rotation, 0.5f);

            // ResetEffect clears m_IsRelive only after the fade-in, so the body stays still until
            // the boss is fully visible.
            DOTween.Sequence().Join(m_Head.DOFade(1, 0.3f)).Join(m_Body.DOFade(1, 0.3f)).Join(m_Food.DOFade(1, 0.3f)).OnComplete(ResetEffect);
        }
        private void ResetEffect()
        {
            m_IsRelive = false;
            m_GodPar.Show();
        }
#endregion
#region 自转
        private void Update()
        {
            if (m_IsRelive)
            {
                return;
            }

            // Spins the "Body" child at 90 degrees per second in the direction of m_Rotation.
            transform.Find("Body").localEulerAngles += new Vector3(0f, 0f, 90 * Time.deltaTime * m_Rotation);
        }
#endregion

#region unit
        private void ChangeRotation()
        {
            // Head and food sit on the +y side when the spin sign is negative and on the -y side
            // otherwise.
            m_Rotation = LevelMgr.S.m_IsLeft * -1;
            if (m_Rotation < 0)
            {
                m_Head.transform.localPosition = new Vector3(0f, 3.478752f, 0f);
                m_Food.transform.localPosition = new Vector3(0f, 3.478752f, 0f);
            }
            else
            {
                m_Head.transform.localPosition = new Vector3(0f, -3.478752f, 0f);
                m_Food.transform.localPosition = new Vector3(0f, -3.478752f, 0f);
            }
        }
#endregion
    }
}
