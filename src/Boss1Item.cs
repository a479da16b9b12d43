/*
 * Boss target that needs ten hits and spins while the level has scores. Init resets its health and
 * reads its start and end tint from the background colour table. It then turns the mask 180
 * degrees over half a second and registers itself with the score control only when that tween
 * completes. Each Hit moves the sprite colour toward the end tint, and the last hit unregisters
 * the boss and returns it to the pool.
 */
using UnityEngine;
using Qarth;
using DG.Tweening;

namespace SydaTia.Game
{
    public class Boss1Item : ScoreBase
    {
        [SerializeField]
        private GameObject m_Mask;                      //遮罩

        private Color m_InitColor;                      //初始化颜色
        private Color m_TargetColor;                    //目标颜色

        /// <summary>
        /// Divisor for the tint fraction; Init copies it into m_Hp so a pooled instance starts at
        /// full health again.
        /// </summary>
        private int m_InitHp = 10;                      //初始化血量
        private int m_Hp = 10;                          //血量

        //初始化得分物体,Id得分id,Mask遮罩的角度
        public override void Init(int id, int colorId)
        {
            base.Init(id, colorId);

            // The "Score" child gets the Boss1 tag on every Init, not the root object.
            transform.Find("Score").tag = "Boss1";

            m_Hp = m_InitHp;
            // Entries 2 and 3 of the colour row for colorId are the start and end tints, parsed
            // from hex strings.
            m_InitColor = TDBackgroundColorTable.GetColorById(colorId)[2].ToString().String2ColorHex();
            m_TargetColor = TDBackgroundColorTable.GetColorById(colorId)[3].ToString().String2ColorHex();

            m_Mask.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_Mask.transform.DOLocalRotate(new Vector3(0, 0, 180), 0.5f).OnComplete(() =>
            {
                LevelMgr.S.ScoreControl.AddScore(id, this);
            });
        }

        public override void Hit()
        {
            LevelMgr.S.CheckCombo();

            m_Hp--;

            // Example: after the third hit m_Hp is 7, so minusHp is 3 and the tint sits 3/10 of
            // the way to the end colour.
            int minusHp = m_InitHp - m_Hp;

            m_Sprite.color = Color.Lerp(m_InitColor, m_TargetColor, (float)minusHp / m_InitHp);

            if ( m_Hp > 0)
            {
                return;
            }

            // At zero health the fraction is already 10/10, so this pins the sprite on the end
            // colour.
            m_Sprite.color = Color.Lerp(m_InitColor, m_TargetColor, 1);

                LevelMgr.S.ScoreControl.RemoveScore(m_Id);
            GameObjectPoolMgr.S.Recycle(gameObject);
             
        }

        public override void Attack(GameObject obj, BulletItem item)
        {
        }


#region 旋转
        void Update()
        {
            if (LevelMgr.S.ScoreControl.scoreDic.Count > 0)
            {
                // Turns 60 degrees per second, with its sign taken from the negated m_IsLeft; this
                // happens only while scoreDic holds at least one entry.
                transform.localEulerAngles += new Vector3(0f, 0f, 60f * Time.deltaTime * -LevelMgr.S.m_IsLeft);
            }
        }
#endregion
    }
}
