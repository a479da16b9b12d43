/*
 * A pooled target segment. Init rotates it into a slot 80 degrees per id, mirrored by the level's
 * direction sign, and opens two mask halves to a random angle. After that opening tween, it sizes
 * its collider and registers itself with ScoreControl. A normal segment closes and recycles on its
 * first hit. A boss segment spins and records each hit, taking damage only through Attack; after
 * ten damaging hits it turns fully to the target colour and is removed.
 */
using UnityEngine;
using Qarth;
using SydaTia.Game;
using DG.Tweening;

namespace SydaTia.Game
{
    public class ScoreItem : ScoreBase
    {
        [SerializeField]
        GameObject m_Mask;
        [SerializeField]
        GameObject m_MaskOpposite;
        [SerializeField]
        BoxCollider2D m_BoxCollider2D;

        /// <summary>
        /// The possible opening angles in degrees; one is picked at random for each Init.
        /// </summary>
        int[] m_InitDegreeList = new int[3] { 60, 63, 67 };
        float m_Degree;
        bool m_IsHit;

        int m_Hp = 10;

        public bool isBoss;

        Color m_TargetColor;
        /// <summary>
        /// The colour that boss damage blends away from.
        /// </summary>
        Color m_InitColor = Helper.String2ColorHex("1d1d1d");

        #region 生命周期
        public override void Init(int id, int colorId)
        {
            base.Init(id, colorId);
            isBoss = false;
            m_IsHit = false;
            m_Hp = 10;

            // For example, id 2 with direction sign 1 gives -160 degrees, and a sign of -1 mirrors
            // it to 160.
            transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 80 * id * LevelMgr.S.m_IsLeft * -1));
            //碰撞体根据Mask旋转
            m_BoxCollider2D.enabled = true;
            // The masks start nearly closed at plus and minus 2 degrees before the opening tween.
            m_Mask.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 2f));
            m_MaskOpposite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -2f));

            int index = Random.Range(0, 3);
            m_Degree = m_InitDegreeList[index];
            m_Mask.transform.DOLocalRotate(new Vector3(0, 0, m_Degree), 0.5f);
            // Collider sizing waits for the tween to finish because AdjustCollider reads the
            // mask's final angle. Registration happens only after sizing.
            m_MaskOpposite.transform.DOLocalRotate(new Vector3(0, 0, -m_Degree), 0.5f).OnComplete(() =>
            {
                AdjustCollider();
                LevelMgr.S.ScoreControl.AddScore(id, this);
            });
            IsCombo = true;
        }
        public override void Hit()
        {
            base.Hit();
            // A boss only flags the hit here; damage is applied later in Attack.
            if (isBoss)
            {
                m_IsHit = true;
                return;
            }
            m_IsHit = false;
            m_BoxCollider2D.enabled = false;
            // With other segments still registered, the masks animate shut before recycling. The
            // last remaining segment is recycled at once.
            if (LevelMgr.S.ScoreControl.scoreDic.Count > 1)
            {
                m_Mask.transform.DOLocalRotate(new Vector3(0, 0, 2f), 0.5f);
                m_MaskOpposite.transform.DOLocalRotate(new Vector3(0, 0, -2f), 0.5f).OnComplete(OnRecycle);
            }
            else
            {
                OnRecycle();
            }
            // Removal is reported immediately, even when recycling waits for the closing tween.
            LevelMgr.S.ScoreControl.RemoveScore(m_Id, IsCombo);
        }
        void Update()
        {
            if (isBoss)
            {
                // A boss spins at 60 degrees per second, in the direction opposite to the
                // direction sign.
                transform.localEulerAngles += new Vector3(0f, 0, 60f * Time.deltaTime * -LevelMgr.S.m_IsLeft);
                IsCombo = true;
            }
        }
        /// <summary>
        /// With r = 3.4, x = r/√2 ≈ 2.404, so the box sits on the diagonal. Its side is 2·(x −
        /// r·cos(mask angle)). At 60 degrees that is 2·(2.404 − 1.7) ≈ 1.41; at 67 degrees it is
        /// 2·(2.404 − 1.328) ≈ 2.15. A wider opening gives a larger box.
        /// </summary>
        void AdjustCollider()
        {
            var r = 3.4f;
            var x = System.Math.Sqrt(System.Math.Pow(r, 2) / 2f);
            m_BoxCollider2D.offset = new Vector2((float)x, (float)x);
            var f = System.Math.Cos(Mathf.Deg2Rad * m_Mask.transform.localEulerAngles.z) * r;              //扇形展开角度
            m_BoxCollider2D.size = new Vector2(((float)x - (float)f) * 2, ((float)x - (float)f) * 2);
        }

        /// <summary>
        /// Index 2 of the params is the segment colour and index 3 is the boss target colour, both
        /// as hex strings.
        /// </summary>
        void ChangeColor(int key, params object[] param)
        {
            m_Sprite.color = Helper.String2ColorHex(param[2].ToString());
            if (isBoss)
            {
                m_TargetColor = Helper.String2ColorHex(param[3].ToString());
            }
        }
        #endregion

        /// <summary>
        /// Each damaging hit needs a fresh flag from Hit and consumes it. With hp going from 10 to
        /// 7, damage is 3 and the colour is 30% of the way to the target. At zero hp the segment is
        /// removed as a combo hit and recycled.
        /// </summary>
        public void Attack()
        {
            if (isBoss && m_IsHit)  //boss特殊处理
            {
                LevelMgr.S.CheckCombo(true);
                m_IsHit = false;
                m_Hp--;
                int damage = 10 - m_Hp;
                m_Sprite.color = Color.Lerp(m_InitColor, m_TargetColor, ((float)damage / 10f));
                if (m_Hp <= 0)
                {
                    m_Sprite.color = Color.Lerp(m_InitColor, m_TargetColor, 1f);
                    LevelMgr.S.ScoreControl.RemoveScore(m_Id, true);
                    GameObjectPoolMgr.S.Recycle(this.gameObject);
                }
            }
        }
    }
}
