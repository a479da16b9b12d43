/*
 * Drives a boss made of Boss5Score children, each of which registers with ScoreControl after its
 * own masks open. The first Hit sets every child rotating. A later Hit on the rotating child it
 * struck closes that child. Each closed child calls NextStep, and after m_InitHp closes the boss
 * moves to the next of four stages. Each new stage gets a new colour, background and rotation,
 * reopens its children and raises OnStageChange. After stage 4 the boss is removed.
 */
using UnityEngine;
using Qarth;
using DG.Tweening;

namespace SydaTia.Game
{
    public class Boss5Item : ScoreBase
    {
        [SerializeField]
        private SpriteRenderer m_SpriteBg;

        [SerializeField]
        private Boss5Score m_Score1;
        [SerializeField]
        private Boss5Score m_Score2;

        private bool m_IsHit;

        private System.Action m_AddScore;

        /// <summary>
        /// Number of closed children needed to finish a stage. m_Hp counts down from this value.
        /// </summary>
        private int m_InitHp = 2;

        private int m_Hp = 2;
        private int m_Step = 1;


        Boss5Score[] m_BossScores;

        private int m_ColorId;

        /// <summary>
        /// Limits effects played through the else branch of Attack. It starts at 2, so that branch
        /// plays at most one effect per stage.
        /// </summary>
        private int m_Left = 2;
        public int step
        {
            get
            {
                return m_Step;
            }
        }

        public int ColorId
        {
            get
            {
                return m_ColorId;
            }
        }

        private GameObject m_NowHitObj;


        public override void Init(int id, int colorId)
        {
            base.Init(id, colorId);
            m_ColorId = colorId;
            m_Step = 1;
            m_IsHit = false;
            m_Hp = m_InitHp;
            transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
            m_NowHitObj = null;
            m_Left = 2;
            GetSprite(colorId);
            m_AddScore = CallBackAdd;
            // Every child calls CallBackAdd once its masks finish opening, so AddScore runs once
            // for each child with the same id.
            m_BossScores = transform.GetComponentsInChildren<Boss5Score>();
            foreach (var item in m_BossScores)
            {
                item.Init(m_AddScore, this);
            }
        }

        private void CallBackAdd()
        {
            LevelMgr.S.ScoreControl.AddScore(m_Id, this);
        }

        private void GetSprite(int colorId)
        {
            m_SpriteBg.sprite = TMonoSingleton<LevelMgr>.S.Loader.LoadSync(TDBackgroundColorTable.GetColorById(colorId)[5].ToString()) as Sprite;
        }

        public override void Hit()
        {
            // Only a child that is already rotating (MoveStep 0) and was the last one attacked
            // goes to -1, which closes it and leads to NextStep.
            foreach (var item in m_BossScores)
            {
                if (m_NowHitObj == item.gameObject && item.MoveStep == 0)
                {
                    item.Hit();
                }
            }
            // This runs after the first loop, so a child just moved to -1 is not hit again. Every
            // child still at 1 goes to 0 and starts rotating.
            foreach (var item in m_BossScores)
            {
                if (item.MoveStep > 0)
                {
                    item.Hit();
                }
            }

            LevelMgr.S.CheckCombo(IsCombo);
        }

        public override void Attack(GameObject obj, BulletItem item )
        {
            m_NowHitObj = obj;
            // The order of the children matters. As soon as a child that is not yet rotating is
            // found, one effect plays and the loop stops. Rotating children seen before that point
            // use up m_Left instead.
            foreach (var bossScore in m_BossScores)
            {
                if (bossScore.MoveStep > 0)
                {
                    PlayEffect(item);
                    break;
                }
                else
                {
                    if (bossScore.MoveStep == 0 && m_Left > 1)
                    {
                        m_Left--;
                        PlayEffect(item);
                    }
                }
            }
        }

        void PlayEffect(BulletItem item)
        {
            GameObject parObj = GameObjectPoolMgr.S.Allocate("ElementPar");
            parObj.transform.SetParent(GameplayMgr.S.transform);
            ElementPar par = parObj.GetComponent<ElementPar>();
            // This assumes the struck object carries a Boss5Score, because its centre point places
            // the effect. The effect type is m_Step - 1, which is 0 to 3.
            Boss5Score hitScore = m_NowHitObj.GetComponent<Boss5Score>();
            par.Play(hitScore.centerPointer.position, (ElementParType)(m_Step - 1), 180);
        }

        public void NextStep()
        {
            // With m_InitHp at 2, a stage ends only after two children have closed.
            m_Hp--;
            if (m_Hp <= 0)
            {
                m_Step++;
                if (m_Step > 4)
                {
                    LevelMgr.S.ScoreControl.RemoveScore(m_Id, true);
                    GameObjectPoolMgr.S.Recycle(this.gameObject);
                }
                else
                {
                    m_ColorId = TDBackgroundColorTable.GetNextStepBossColor(m_ColorId, m_Step);
                    // The event carries the new colour id so that listeners can recolour for the
                    // new stage.
                    EventSystem.S.Send(EventID.OnStageChange, LevelMgr.S.Stage, m_ColorId);
                    m_IsHit = false;
                    m_Hp = m_InitHp;
                    GetSprite(m_ColorId);
                    m_NowHitObj = null;
                    transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
                    foreach (var item in m_BossScores)
                    {
                        item.Init(m_AddScore, this);
                    }
                    m_Left = 2;
                }
            }
        }


    }
}
