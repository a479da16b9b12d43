/*
 * Creates the score targets for each stage and tracks them by index in scoreDic. A normal stage
 * spawns three or four targets, one every 0.1 s through the Timer, while a boss stage spawns a
 * single pooled boss object. AddScore registers each target, and once the count reaches m_Repeat
 * the level starts playing. Removing a target moves the combo mark to the next lower index,
 * wrapping around, and removing the last one asks for a new stage. When the level dies or ends,
 * all targets are recycled.
 */
using System.Collections.Generic;
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    public class ScoreControl : LevelComponment
    {
        /// <summary>
        /// Handle of the pending spawn timer, which is cancelled before a new batch is posted.
        /// </summary>
        private int m_TimeInt = -1;
        private int m_Repeat = -1;
        private int m_ColorIndex = -1;
        private int m_ScoreStep = 1;

        public Dictionary<int, ScoreBase> scoreDic = new Dictionary<int, ScoreBase>();

        public float scoreRotation;
        public override void OnLevelInit()
        {
            base.OnLevelInit();
        }

        public override void OnLevelStart()
        {
            base.OnLevelStart();
        }
        private void changeSkin()
        {
            TSingleton<EventSystem>.S.Send(EventID.ChangeBullect,new object[]{TDBullectThemeTable.dataList[DataClassHandler<GameData>.data.m_CurrentUsedSkinID].spriteName});
        }
        public override void OnCreateStage(int colorId, TDBoss boss)
        {
            foreach (var item in scoreDic.Values)
            {
                GameObjectPoolMgr.S.Recycle(item.gameObject);
            }
            scoreDic.Clear();
            CreateScore(colorId,boss, 0);
        }

        /// <summary>
        /// A count below 2, including the default 0, is replaced by 3 or 4, because the int
        /// overload of Random.Range excludes its upper bound. The pending timer is cancelled only
        /// on the normal path.
        /// </summary>
        public void CreateScore(int colorId, TDBoss boss, int count = 0)
        {
            m_ColorIndex = colorId;
            changeSkin();
            if (boss != null)
            {
                m_Repeat = 1;
                GameObject bossObj = GameObjectPoolMgr.S.Allocate(boss.name);
                ScoreBase bossScore = bossObj.GetComponent<ScoreBase>();
                bossScore.Init(1, m_ColorIndex);
            }
            else
            {
                TMonoSingleton<Timer>.S.Cancel(m_TimeInt);
                if (count < 2)
                {
                    count = UnityEngine.Random.Range(3,5);
                }
                m_Repeat = count;
                scoreRotation = UnityEngine.Random.Range(0, 60);
                m_TimeInt = TMonoSingleton<Timer>.S.Post2Really(OnTimeCreateSocre, 0.1f, count);
            }
        }

        /// <summary>
        /// The count picks the prefab by name, so count 1 gives Score0 and count 3 gives Score2; it
        /// is also passed on to Init.
        /// </summary>
        private void OnTimeCreateSocre(int count)
        {
            GameObject scoreObj = GameObjectPoolMgr.S.Allocate("Score"+(count-1));
            NormalScoreItem scoreItem = scoreObj.GetComponent<NormalScoreItem>();
            scoreItem.Init(count, m_ColorIndex);
        }

        public void AddScore(int i, ScoreBase item)
        {
            if (!scoreDic.ContainsKey(i))
                scoreDic.Add(i, item);
            // Duplicate indexes are ignored, so play starts only once m_Repeat distinct targets
            // are in.
            if (scoreDic.Count == m_Repeat)
                GameplayMgr.S.PlayLevel();
        }

        public void RemoveScore(int i, bool isCombo = true)
        {
            scoreDic.Remove(i);
            levelMgr.CheckCombo(isCombo);
            SetNextCombo(i);
            if (scoreDic.Count == 0)
                GameplayMgr.S.CreateStage();
        }

        /// <summary>
        /// Searches downward from i for a remaining target and marks the first one found as the
        /// combo target. From index 1 the search wraps to m_Repeat and continues down. With
        /// m_Repeat 4, targets 2 and 4 left and 3 removed, it checks 3, then 2, and stops there.
        /// Reaching the start index again ends the search.
        /// </summary>
        private void SetNextCombo(int i)
        {
            foreach (var item in scoreDic.Values)
            {
                item.IsCombo = false;
            }
            int startIndex = i;
            while (i > 0 && scoreDic.Count != 0)
            {
                if (scoreDic.ContainsKey(i))
                {
                    scoreDic[i].IsCombo = true;
                    break;
                }
                else
                {
                    //循环到头         
                    if (i == 1)
                    {
                        i = m_Repeat;
                    }
                    else
                    {
                        i--;
                        if (startIndex == i)                       
                        {
                            break;
                        }
                    }
                }
            }
        }
        public void ResetCombo()
        {
            foreach (var item in scoreDic.Values)
            {
                item.IsCombo = false;
            }
        }
        public override void OnLevelDying()
        {
            base.OnLevelDying();
            foreach (var item in scoreDic.Values)
            {
                GameObjectPoolMgr.S.Recycle(item.gameObject);
            }
            scoreDic = new Dictionary<int, ScoreBase>();
        }
        public override void OnLevelOver()
        {
            base.OnLevelOver();
            foreach (var item in scoreDic.Values)
            {
                GameObjectPoolMgr.S.Recycle(item.gameObject);
            }
            scoreDic = new Dictionary<int, ScoreBase>();
        }

        public void HitScore(ScoreBase item)
        {
            if (item != null)
            {
                item.Hit();
            }
        }

        public bool CheckOver(ScoreBase item)
        {
            if (item != null)
            {
                return item.CheckOver();
            }
            return true;
        }
    }
}
