/*
 * Moves a pooled bullet and decides the outcome of each shot from the tags it touches.
 * SetDirection puts it at the shooter, registers it with BullectControl and launches it at 4.5
 * units per second. Target tags record which ScoreBase was struck, and some call Attack or
 * HitScore at once. On "ScoreBg", the bullet scores if a target was struck and no "GameOver" zone
 * was crossed, and ends the level otherwise. OnReset2Cache returns its particle effect to the
 * pool.
 */
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    public class BulletItem : PoolObjectComponent
    {
        Vector3 m_dec;
        [SerializeField]
        SpriteRenderer m_Sprite;
        private bool m_Score;
        private bool m_Over;
        private GameObject m_ParticleObj;
        private Color m_TempColor;
        ScoreBase m_ScoreController;
        public Vector3 Dec
        {
            get
            {
                return m_dec;
            }
        }
        public bool Score { get; set; }

        private void Update()
        {
            transform.Rotate(transform.forward * 700f * Time.deltaTime);
        }

        public void SetDirection(Vector3 direction, ResLoader loader, Sprite sprite)
        {
            m_Sprite.sprite = sprite;
            m_TempColor = Helper.String2ColorHex(TDBackgroundColorTable.GetColorById(LevelMgr.S.nowColorId)[2].ToString());
            m_ParticleObj = LevelMgr.S.AllocateEffectShooter(m_ParticleObj, transform);

            // The bullet is parented to the muzzle to take its position and rotation. It is then
            // moved under the root entity, with SetParent's default keeping that world placement.
            transform.SetParent(LevelMgr.S.ShooterControl.GetBullectPos());
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.SetParent(GameplayMgr.S.trsRootEntity);
            // Clearing the trail stops a streak being drawn from wherever this instance last was.
            transform.Find("Trail").GetComponent<TrailRenderer>().Clear();
            transform.Find("Trail").gameObject.SetActive(true);
            m_Score = false;
            m_Over = false;
            LevelMgr.S.BullectControl.AddBullect(this);
            m_dec = direction;
            GetComponent<CircleCollider2D>().enabled = true;
            // Only the direction of the vector is used, so any non-zero length gives the same 4.5
            // speed.
            GetComponent<Rigidbody2D>().velocity = (m_dec.normalized * 4.5f);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "ScoreBg")
            {
                EffectContol.S.PlayEffect(GameplayMgr.S.trsRootEffect, transform.localPosition, "Effect_Hit2", m_TempColor);
                EffectContol.S.PlayEffect(GameplayMgr.S.trsRootEffect, transform.localPosition, "Effect_Hit");
                // A target must have been touched before the backdrop is reached, and no
                // "GameOver" zone may have been crossed. Otherwise the level ends. The bullet is
                // removed in both cases.
                if (m_Score && !m_Over)
                {
                    m_Score = false;
                    m_Over = false;
                    LevelMgr.S.ScoreControl.HitScore(m_ScoreController);
                }
                else
                {
                    GameplayMgr.S.OverLevel();
                }
                LevelMgr.S.BullectControl.RemoveBullect(this);
            }

            if (other.tag == "Score")
            {
                m_Score = true;
                m_ScoreController = other.transform.parent.GetComponent<NormalScoreItem>();
                m_ScoreController.Attack(other.gameObject);
            }

            // Boss1 is scored as soon as it is touched, without waiting for the backdrop.
            if (other.tag == "Boss1")
            {
                m_Score = true;
                m_ScoreController = other.transform.parent.GetComponent<Boss1Item>();
                LevelMgr.S.ScoreControl.HitScore(m_ScoreController);
            }

            // Boss2 is only recorded here, and it is scored when the bullet later reaches
            // "ScoreBg".
            if (other.tag == "Boss2")
            {
                m_Score = true;
                m_ScoreController = other.transform.parent.parent.GetComponent<Boss2Item>();
            }

            // Once this flag is set, reaching the backdrop ends the level even if a target was
            // touched first.
            if (other.tag == "GameOver")
            {
                m_Over = true;
            }

            // Boss3 removes the bullet on contact and plays the hit effects itself, so this bullet
            // never reaches the "ScoreBg" branch.
            if (other.tag == "Boss3")
            {
                m_Score = true;
                m_ScoreController = other.transform.parent.parent.parent.parent.GetComponent<Boss3Item>();
                m_ScoreController.Attack(other.gameObject);
                EffectContol.S.PlayEffect(GameplayMgr.S.trsRootEffect, transform.localPosition, "Effect_Hit2", m_TempColor);
                EffectContol.S.PlayEffect(GameplayMgr.S.trsRootEffect, transform.localPosition, "Effect_Hit");
                LevelMgr.S.BullectControl.RemoveBullect(this);
            }

            if (other.tag == "Boss4")
            {
                m_Score = true;
                m_ScoreController = other.transform.parent.parent.parent.GetComponent<Boss4Item>();
                if(m_ScoreController!=null)
                m_ScoreController.Attack(other.gameObject, this);

            }
            if (other.tag == "Boss5")
            {
                m_Score = true;
                m_ScoreController = other.transform.parent.GetComponent<Boss5Item>();
                m_ScoreController.Attack(other.gameObject, this);

            }
        }

        public override void OnReset2Cache()
        {
            base.OnReset2Cache();
            // The particle reference is cleared after it is recycled, so the next SetDirection
            // passes null to AllocateEffectShooter rather than a pooled object.
            if (m_ParticleObj != null)
            {
                GameObjectPoolMgr.S.Recycle(m_ParticleObj);
                m_ParticleObj = null;
            }
        }
    }
}
