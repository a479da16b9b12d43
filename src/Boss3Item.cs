/*
 * Boss made of three rotating pieces, cleared when every piece tagged "Boss3" has been hit once.
 * Init registers the boss with the score control right away, with no reveal tween. It then gathers
 * the tagged objects, enables their colliders, turns off their parents' SpriteMask and keeps them
 * as pending targets. Attack checks off a piece on its first hit, and once none remain it
 * unregisters the boss and returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Qarth;

namespace SydaTia.Game
{
    public class Boss3Item : ScoreBase
    {
        [SerializeField]
        private GameObject m_Score1;                    //得分物体1
        [SerializeField]
        private GameObject m_Score2;                    //得分物体2
        [SerializeField]
        private GameObject m_Score3;                    //得分物体3
        private List<GameObject> m_HitScoreObjs;        //子弹碰到的得分物体

        private bool m_IsHit;

        //初始化得分物体,Id得分id,Mask遮罩的角度
        public override void Init(int id, int colorId)
        {
            base.Init(id, colorId);

            m_IsHit = true;
            LevelMgr.S.ScoreControl.AddScore(id, this);
            // Searches the whole scene for active objects with the Boss3 tag, not only this
            // object's children.
            GameObject[] objs = GameObject.FindGameObjectsWithTag("Boss3");
            // The list is created before InitGameState, whose null check would otherwise skip all
            // setup.
            m_HitScoreObjs = new List<GameObject>();

            InitGameState(objs);
        }

#region 旋转
        void Update()
        {
            // Score1 and Score3 turn at 60 degrees per second in the opposite direction to Score2.
            m_Score1.transform.localEulerAngles += new Vector3(0f, 0f, 60f * Time.deltaTime * -1);
            m_Score2.transform.localEulerAngles += new Vector3(0f, 0f, 60f * Time.deltaTime);
            m_Score3.transform.localEulerAngles += new Vector3(0f, 0f, 60f * Time.deltaTime * -1);
        }
#endregion
#region 状态初始化
        private void InitGameState(GameObject[] objs)
        {
            if (m_HitScoreObjs != null)
            {
                foreach (GameObject obj in objs)
                {
                    obj.transform.GetComponent<PolygonCollider2D>().enabled = true;
                    obj.transform.parent.GetComponent<SpriteMask>().enabled = false;
                    m_HitScoreObjs.Add(obj);
                }
            }
        }

        public override void Hit()
        {
            base.Hit();
        }

#endregion
        public override void Attack(GameObject obj, BulletItem item)
        {
            // Only a piece still pending counts, so hitting a cleared piece neither triggers a
            // combo check nor changes the list.
            if (m_HitScoreObjs.Contains(obj))
            {
                LevelMgr.S.CheckCombo();

                // Turning the collider off and the parent mask on marks the piece as cleared.
                obj.transform.GetComponent<PolygonCollider2D>().enabled = false;
                obj.transform.parent.GetComponent<SpriteMask>().enabled = true;
                m_HitScoreObjs.Remove(obj);
            }

            // Clearing runs once the list is empty, whether or not this particular hit removed a
            // piece.
            if (m_HitScoreObjs.Count > 0)
            {
                return;
            }

            LevelMgr.S.ScoreControl.RemoveScore(m_Id);
            GameObjectPoolMgr.S.Recycle(gameObject);
        }
    }
}
