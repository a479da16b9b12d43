/*
 * Holds the saved player progress: unlocked skins, the selected skin, a daily gift countdown, the
 * best combo and score, and coins. Every change that should be saved calls SetDataDirty, using the
 * dirty recorder bound in the constructor. After loading, the skin lists are filled if the skin
 * dictionary is empty. The gift countdown is then reduced by the seconds since the last recorded
 * play time, and the timer restarts if time remains.
 */
using System.Collections.Generic;
using Qarth;
using UnityEngine;
using System;

namespace SydaTia.Game
{
	public class GameData : IDataClass
	{
        public List<int> m_UnlockSkinsID;
        public List<int> m_UnlockADSkinsNum;
        public int m_CurrentUsedSkinID;
        public bool m_SelectAllSkins;

        public int m_DailyGiftTimer;
        public string m_LastPlayTime;

        public int m_BestCombo;
        public int m_BestScore;
        public int Coins;

        /// <summary>
        /// Stored in PlayerPrefs outside the saved data, and it only grows. When nothing is stored
        /// yet, any value is written. Otherwise both values are parsed as long and the new one
        /// replaces the old only if it is larger, so writing 100 over 200 keeps 200. A value that
        /// fails to parse counts as 0.
        /// </summary>
        public static string LastPlayTimeString
        {
            get
            {
                return PlayerPrefs.GetString(Define.LAST_PLAY_TIME, string.Empty);
            }
            set
            {
                if (!string.IsNullOrEmpty(PlayerPrefs.GetString(Define.LAST_PLAY_TIME, string.Empty)))
                {
                    long oldTime = 0;
                    long.TryParse(PlayerPrefs.GetString(Define.LAST_PLAY_TIME), out oldTime);
                    long newTime = 0;
                    long.TryParse(value, out newTime);
                    if (newTime > oldTime)
                    {
                        PlayerPrefs.SetString(Define.LAST_PLAY_TIME, value);
                    }
                }
                else
                {
                    PlayerPrefs.SetString(Define.LAST_PLAY_TIME, value);
                }
            }
        }

        public GameData()
        {
            SetDirtyRecorder(PlayerInfoMgr.dataDirtyRecorder);
        }

        public void SetCurrentSkinId(int id)
        {
        }
        public void AddCoin(int coin)
        {
            Coins += coin;
            SetDataDirty();
        }
        public int GetCoin()
        {
            return Coins;
        }
        /// <summary>
        /// Only the best value is kept: a lower combo neither changes it nor marks the data dirty.
        /// </summary>
        public void SetCombo(int combo)
        {
            if (m_BestCombo < combo)
            {
                m_BestCombo = combo;
                SetDataDirty();
            }
        }
        public int GetCombo()
        {
            return m_BestCombo;
        }
        public void SetScore(int score)
        {
            if (m_BestScore < score)
            {
                m_BestScore = score;
                SetDataDirty();
            }
        }
        public int GetScore()
        {
            return m_BestScore;
        }
        public bool GetSelectAllSkins()
        {
            return m_SelectAllSkins;
        }
        public void SetSelectAllSkins(bool isSelectAll)
        {
            m_SelectAllSkins = isSelectAll;
            SetDataDirty();
        }
        public override void InitWithEmptyData()
        {
            LoadSkinInfo();
        }
        public override void OnDataLoadFinish()
        {
            if (TMonoSingleton<SkinMgr>.S.SkinsDic == null)
            {
                LoadSkinInfo();
            }

            if(m_DailyGiftTimer > 0)
            {
                int offlineSeconds = GetOfflineTimerTotalSeconds();
                // Clamped at zero: with 300 seconds left and 500 spent offline, the timer becomes
                // 0 and is not restarted.
                m_DailyGiftTimer = Mathf.Max(m_DailyGiftTimer - offlineSeconds, 0);
                if (m_DailyGiftTimer > 0)
                {
                    TMonoSingleton<LevelMgr>.S.StartDailyGiftTimer();
                }
            }
            
        }

        public int GetDailyGiftTimer()
        {

            return m_DailyGiftTimer;
        }

        public void CutDownDailyGiftTimer()
        {
            m_DailyGiftTimer --;
            SetDataDirty();
        }

        private int GetOfflineTimerTotalSeconds()
        {
            if(string.IsNullOrEmpty(m_LastPlayTime))
            {
                return 0;
            }
            TimeSpan ts = DateTime.Now - Convert.ToDateTime(m_LastPlayTime);
            return (int)ts.TotalSeconds;
        }
        public void RecordLastPlayTime()
        {
            // Writes through the shared GameData instance rather than through this object, then
            // marks this one dirty.
            DataClassHandler<GameData>.data.m_LastPlayTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            SetDataDirty();
        }
        /// <summary>
        /// A first load unlocks skin 0 and selects it. The AD skin list is then padded to one entry
        /// per AD4 skin, each new entry starting at 4. An existing save therefore keeps its counts
        /// and only gains entries for newly added skins.
        /// </summary>
        private void LoadSkinInfo()
        {
            if (m_UnlockSkinsID == null)
            {
                m_UnlockSkinsID = new List<int>();
                m_UnlockSkinsID.Add(0);
                TMonoSingleton<SkinMgr>.S.SetCurrentUsedSkinID(0);
            }
            TMonoSingleton<SkinMgr>.S.InitDic();
            if (m_UnlockADSkinsNum == null)
            {
                m_UnlockADSkinsNum = new List<int>();
            }
            int adSkinNum = TMonoSingleton<SkinMgr>.S.SkinsDic[SkinType.AD4].Count;
            if (m_UnlockADSkinsNum.Count < adSkinNum)
            {
                int AddNum = adSkinNum - m_UnlockADSkinsNum.Count;
                for (int i = 0; i < AddNum; i++)
                {
                    m_UnlockADSkinsNum.Add(4);
                }
                SetDataDirty();
            }
        }
    }
}
