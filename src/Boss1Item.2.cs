/*
 * Drives a boss target whose two masks open to a random angle, after which a circle either grows
 * again and again or slides back and forth. Init opens the masks and, once they are open, tags the
 * child "ScoreBox1" as "Boss1" and registers with ScoreControl. While the box collider is on,
 * Update keeps all three colliders matched to the mask angle. Each pass of the growth loop moves
 * m_ScoreCount to the next band, and ChangeRadis rebuilds the polygons for that band and turns the
 * box off. Hit stops the circle's tweens, closes the masks and recycles; Attack turns every
 * collider off.
 */
using UnityEngine;
using Qarth;
using DG.Tweening;


namespace SydaTia.Game
{
    public class Boss1Item : ScoreBase
    {
        [SerializeField]
        private GameObject m_Mask;
        [SerializeField]
        private GameObject m_MaskOpposite;
        [SerializeField]
        private GameObject m_Boss1Circle;
        [SerializeField]
        private PolygonCollider2D m_PolygonCollider2D1;
        [SerializeField]
        private PolygonCollider2D m_PolygonCollider2D2;
        [SerializeField]
        private BoxCollider2D m_BoxCollider2D;

        /// <summary>
        /// Mask opening angle in degrees, picked in Init from m_InitDegreeList.
        /// </summary>
        private float m_Degree;
        private float m_Rotation;
        private int[] m_InitDegreeList = new int[] { 60, 63, 67 };

        /// <summary>
        /// Flags per score band, indexed like m_ScoreList and m_TimeList. Init does not reset them,
        /// so a later Init on the same instance sees whatever values the growth loop left behind.
        /// </summary>
        private bool[] m_ScoreIsDiZeng = new bool[] { true, true, true, true };
        private int[] m_ScoreList = new int[] { 20, 30, 40, 50 };
        private float[] m_TimeList = new float[] { 0.5f, 1, 1.5f, 2 };

        private int m_ScoreCount;
        private float m_Time;
        public override void Init(int id, int colorId)
        {
            base.Init(id, colorId);
            var index = Random.Range(0, 3);
            // Random.Range with int bounds excludes the upper bound, so the band is 0 to 3 and the
            // mask index is 0 to 2.
            m_ScoreCount = Random.Range(0, 4);
            m_Time = m_TimeList[m_ScoreCount];
            m_Boss1Circle.transform.localPosition = new Vector3(0, 0, 0);

            // On a first Init every flag is true, so the circle grows. The sliding branch, which
            // moves 10 units along X and back every 7 seconds, only runs when an earlier run has
            // cleared the chosen band's flag.
            if (!m_ScoreIsDiZeng[m_ScoreCount])
            {
                m_Boss1Circle.transform.DOLocalMoveX(10, 7).SetLoops(-1, LoopType.Yoyo);
            }

            // Each id turns the target 85 degrees, with the sign set by m_IsLeft, and the shared
            // scoreRotation is added. For example, id 2 with m_IsLeft 1 and scoreRotation 0 gives
            // -170 degrees.
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 85 * id * LevelMgr.S.m_IsLeft * -1 + LevelMgr.S.ScoreControl.scoreRotation));
            m_Degree = m_InitDegreeList[index];
            m_BoxCollider2D.enabled = true;
            m_Mask.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 2));
            m_MaskOpposite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -2));
            // Both masks start 2 degrees off centre and open symmetrically over 0.5 s. The
            // completion callback is set on only one of the two tweens.
            m_Mask.transform.DOLocalRotate(new Vector3(0, 0, m_Degree), 0.5f);
            m_MaskOpposite.transform.DOLocalRotate(new Vector3(0, 0, -m_Degree), 0.5f).OnComplete(() =>
            {
                AdjustCollider();

                // Bullets react to the "Boss1" tag, so the target cannot be scored until the masks
                // have finished opening.
                transform.Find("ScoreBox1").tag = "Boss1";
                LevelMgr.S.ScoreControl.AddScore(id, this);
                if (m_ScoreIsDiZeng[m_ScoreCount])
                {
                    // The scale runs from 0 to 200 over the current band's time and loops forever.
                    // SetTarget ties the tween to the circle transform, so DOKill on that
                    // transform in Hit stops it.
                    DOVirtual.Float(0, 200, m_Time, (x) => { m_Boss1Circle.transform.localScale = new Vector3(x, x, x); })
                        .OnStepComplete(() =>
                        {
                            // The band climbs until the last index and then alternates between the
                            // last two. Starting at 1, it goes 1→2→3, then 3→2, 2→3, and so on,
                            // clearing each flag on the way up and setting flag 3 on the way down.
                            if (m_ScoreCount < m_ScoreList.Length - 1)
                            {
                                m_ScoreIsDiZeng[m_ScoreCount] = false;
                                m_ScoreCount++;
                            }
                            else
                            {
                                m_ScoreIsDiZeng[m_ScoreCount] = true;
                                m_ScoreCount--;
                            }
                            m_Time = m_TimeList[m_ScoreCount];
                            ChangeRadis();
                        }).SetLoops(-1).SetTarget(m_Boss1Circle.transform);
                }
            });

        }

        /// <summary>
        /// Builds the band-shaped colliders for the current score. Turning the box off also stops
        /// Update, so AdjustCollider can no longer overwrite these points.
        /// </summary>
        void ChangeRadis()
        {
            m_PolygonCollider2D2.enabled = true;
            m_BoxCollider2D.enabled = false;

            float d = 1;
            float angle = LevelMgr.S.m_IsLeft * 25.4f;
            float sum = 0;
            float action = 0;

            if (m_ScoreList[m_ScoreCount] <= 35)
            {
                // Both operands are ints, so the division truncates toward zero: 20 gives -10/6 =
                // -1 and a sum of -25, 30 gives 0 and -24, 40 gives 0 and -29, and 50 gives 2 and
                // -27.
                action = (m_ScoreList[m_ScoreCount] - 30) / 6;
                sum = action - 2 - 22;
            }
            if (m_ScoreList[m_ScoreCount] > 35)
            {
                action = (m_ScoreList[m_ScoreCount] - 35) / 6;
                sum = action - 2 - 27;
            }
            // With m_IsLeft equal to 1, the final angle is 0.4, 1.4, -3.6 or -1.6 degrees for
            // scores 20, 30, 40 and 50.
            angle += sum;
            // With d equal to 1 this is √0.5, about 0.707.
            var diagonalOffset = System.Math.Sqrt(System.Math.Pow(d, 2) / 2);

            var bandCos = System.Math.Cos(Mathf.Deg2Rad * (angle)) * d;

            m_PolygonCollider2D2.offset = new Vector2((float)diagonalOffset, -(float)diagonalOffset);

            // The bottom edge runs from -0.707 to 0.707 at y 0. The top edge is shifted in x by
            // cos·sin of the angle and lies at height cos² of the angle. At 0.4 degrees it shifts
            // about 0.007 and sits almost at 1.
            m_PolygonCollider2D1.points = new Vector2[] {
            new Vector2( (float)diagonalOffset, 0),
            new Vector2(-(float)diagonalOffset, 0),
            new Vector2(-(float)diagonalOffset+(float)(bandCos *  Mathf.Sin(Mathf.Deg2Rad * angle)), (float)(bandCos *  Mathf.Cos(Mathf.Deg2Rad * angle))),
            new Vector2((float)diagonalOffset+ (float)(bandCos *  Mathf.Sin(Mathf.Deg2Rad * angle)),(float)(bandCos *  Mathf.Cos(Mathf.Deg2Rad * angle)))
            };

            // This quad's top corners are the first quad's corners scaled by 1.02. Its bottom
            // corners sit at cos² minus 0.707, with x values of 0.707-2 and -0.707+2, which are
            // about -1.293 and 1.293. It is drawn with the offset (0.707, -0.707) set above.
            m_PolygonCollider2D2.points = new Vector2[] {

            new Vector2( (float)(diagonalOffset) -2, (float)(bandCos *  Mathf.Cos(Mathf.Deg2Rad * angle) -diagonalOffset)),
            new Vector2(-(float) diagonalOffset +2, (float)(bandCos *  Mathf.Cos(Mathf.Deg2Rad * angle) -diagonalOffset)),
            new Vector2((-(float)diagonalOffset+(float)(bandCos *  Mathf.Sin(Mathf.Deg2Rad * angle)))*1.02f, (float)(bandCos *  Mathf.Cos(Mathf.Deg2Rad * angle))* 1.02f),
            new Vector2(((float)diagonalOffset+ (float)(bandCos *  Mathf.Sin(Mathf.Deg2Rad * angle)))* 1.02f,(float)(bandCos *  Mathf.Cos(Mathf.Deg2Rad * angle))* 1.02f)
            };

        }

        public override void Hit()
        {
            base.Hit();
            // The circle's tweens are stopped before the masks close, so the growth loop cannot
            // call ChangeRadis again while the target is leaving.
            m_Boss1Circle.transform.DOKill();
            // If other targets are still registered, the masks close over 0.5 s before the object
            // goes back to the pool. If this is the last target, it is recycled at once. In both
            // cases RemoveScore at the end runs right away.
            if (LevelMgr.S.ScoreControl.scoreDic.Count > 1)
            {
                m_Mask.transform.DOLocalRotate(new Vector3(0, 0, 2), 0.5f);
                m_MaskOpposite.transform.DOLocalRotate(new Vector3(0, 0, -2), 0.5f).OnComplete(() =>
                {
                    DOTween.Kill(m_Boss1Circle.transform);
                    OnRecycle();
                });
            }
            else
            {
                DOTween.Kill(m_Boss1Circle.transform);
                OnRecycle();
            }
            LevelMgr.S.ScoreControl.RemoveScore(m_Id, IsCombo);
        }

        public override void Attack(GameObject obj, BulletItem item = null)
        {
            base.Attack(obj);
            // Turning off all three colliders means later contacts with this target no longer
            // register.
            m_BoxCollider2D.enabled = false;
            m_PolygonCollider2D1.enabled = false;
            m_PolygonCollider2D2.enabled = false;
        }

        /// <summary>
        /// Uses a radius of 3.4 and a diagonal offset of 3.4/√2, about 2.404. The first pair of
        /// point sets is replaced later in the same call by sets whose inner edge sits at maskCos.
        /// </summary>
        private void AdjustCollider()
        {
            var d = 3.4f;
            var diagonalOffset = System.Math.Sqrt(System.Math.Pow(d, 2) / 2);
            m_PolygonCollider2D1.points = new Vector2[] {
            new Vector2( d, 0),
            new Vector2(-d, 0),
            new Vector2(-d, (float)diagonalOffset),
            new Vector2(d, (float)diagonalOffset) };
            m_PolygonCollider2D2.points = new Vector2[] {
            new Vector2( (float)diagonalOffset, (float)diagonalOffset),
            new Vector2(-(float)diagonalOffset, (float)diagonalOffset),
            new Vector2(-(float)diagonalOffset, d),
            new Vector2((float)diagonalOffset, d) };

            // This is the mask's current z angle projected onto the radius. At 63 degrees, cos is
            // about 0.454, so maskCos is about 1.544.
            var maskCos = System.Math.Cos(Mathf.Deg2Rad * (m_Mask.transform.localEulerAngles.z)) * d;

            // Each side is twice (2.404 - maskCos). At 63 degrees that is about 1.72, so a wider
            // mask opening gives a larger box.
            m_BoxCollider2D.size = new Vector2((float)(diagonalOffset - maskCos) * 2, (float)(diagonalOffset - maskCos) * 2);

            m_PolygonCollider2D1.points = new Vector2[] {
            new Vector2( d, (float)maskCos),
            new Vector2(-d, (float)maskCos),
            new Vector2(-d, (float)diagonalOffset),
            new Vector2(d, (float)diagonalOffset) };

            m_PolygonCollider2D2.points = new Vector2[] {
            new Vector2( (float)diagonalOffset, (float)diagonalOffset),
            new Vector2(-(float)diagonalOffset, (float)diagonalOffset),
            new Vector2(-(float)diagonalOffset, (float)maskCos),
            new Vector2((float)diagonalOffset, (float)maskCos) };
        }

        /// <summary>
        /// The box is enabled in Init, so during the 0.5 s mask opening this recalculates the
        /// colliders every frame.
        /// </summary>
        private void Update()
        {
            // The colliders follow the mask until ChangeRadis turns the box off for the score band.
            if (m_BoxCollider2D.enabled)
            {
                AdjustCollider();
            }
        }

    }
}
