/*
 * Drives a basic target whose two masks open from ±2 degrees to ±60, 63 or 67 degrees, after which
 * it registers with ScoreControl. Update resizes the box collider every frame to fit the current
 * mask angle. A bullet's Attack turns the box off. Hit closes the masks and recycles the target,
 * or recycles it at once when it is the last one, and unregisters it straight away.
 */
using UnityEngine;
using Qarth;
using DG.Tweening;
using System;

namespace SydaTia.Game
{
    public class NormalScoreItem : ScoreBase
    {
        [SerializeField]
        private GameObject m_Mask;
        [SerializeField]
        private GameObject m_MaskOpposite;
        [SerializeField]
        private BoxCollider2D m_BoxCollider2D;


        private float m_Degree;
        private float m_Rotation;
        private int[] m_InitDegreeList = new int[] { 60, 63, 67 };


        private int m_Hp = 10;

        public override void Init(int id, int colorId)
        {
            base.Init(id, colorId);

            // The child is tagged "Score" because BulletItem reacts to that tag and calls Attack
            // on this parent.
            transform.Find("Score").tag = "Score";
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 85 * id * LevelMgr.S.m_IsLeft * -1 + LevelMgr.S.ScoreControl.scoreRotation));

            m_BoxCollider2D.enabled = true;

            m_Mask.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 2));
            m_MaskOpposite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -2));

            int index = UnityEngine.Random.Range(0, 3);
            m_Degree = m_InitDegreeList[index];


            m_Mask.transform.DOLocalRotate(new Vector3(0, 0, m_Degree), 0.5f);
            m_MaskOpposite.transform.DOLocalRotate(new Vector3(0, 0, -m_Degree), 0.5f).OnComplete(() =>
            {
                AdjustCollider();
                LevelMgr.S.ScoreControl.AddScore(id, this);
            });
        }

        public override void Hit()
        {
            base.Hit();
            // The close animation plays only while other targets are still registered. RemoveScore
            // below runs immediately in either case.
            if (LevelMgr.S.ScoreControl.scoreDic.Count > 1)
            {
                m_Mask.transform.DOLocalRotate(new Vector3(0, 0, 2), 0.5f);
                m_MaskOpposite.transform.DOLocalRotate(new Vector3(0, 0, -2), 0.5f).OnComplete(() =>
                {
                    OnRecycle();
                });
            }
            else
            {
                OnRecycle();
            }

            LevelMgr.S.ScoreControl.RemoveScore(m_Id, IsCombo);
        }

        public override void Attack(GameObject obj, BulletItem item = null)
        {
            base.Attack(obj, item);
            m_BoxCollider2D.enabled = false;
        }

        private void AdjustCollider()
        {
            var d = 3.4f;
            var diagonalOffset = Math.Sqrt(Math.Pow(d, 2) / 2);
            m_BoxCollider2D.offset = new Vector2((float)diagonalOffset, (float)diagonalOffset);
            // The box is a square at (2.404, 2.404) with side 2*(2.404 - 3.4·cos(mask angle)). At
            // 60 degrees the side is 2*(2.404 - 1.7), about 1.41. At 67 degrees it is about 2.15.
            var maskCos = Math.Cos(Mathf.Deg2Rad * (m_Mask.transform.localEulerAngles.z)) * d;
            m_BoxCollider2D.size = new Vector2((float)(diagonalOffset - maskCos) * 2, (float)(diagonalOffset - maskCos) * 2);
        }

        private void Update()
        {
            AdjustCollider();
        }

    }
}
