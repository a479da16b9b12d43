/*
 * Keeps track of bullet theme skins: InitDic groups every row of the theme table by its type
 * string and builds a matching per-type list of unlocked IDs from the saved unlock list, and the
 * other methods read or update the saved GameData and those dictionaries. InitDic must run before
 * any method that touches the dictionaries. Unlocking appends to both the saved list and the
 * per-type list, marks the data dirty and logs an analytics event; boss-skin unlocks are also
 * queued so CheckBossSkins can show one tip panel per call.
 */
using UnityEngine;
using System.Collections.Generic;
using Qarth;
using System.Linq;
using System;

namespace SydaTia.Game
{
    public class SkinMgr : TMonoSingleton<SkinMgr>
    {
        Dictionary<SkinType, List<TDBullectTheme>> m_SkinsDic;

        public Dictionary<SkinType, List<TDBullectTheme>> SkinsDic {
            get { return m_SkinsDic; }
        }

        public void InitDic()
        {
            m_SkinsDic = new Dictionary<SkinType, List<TDBullectTheme>>();
            m_UnlockSkinsDic = new Dictionary<SkinType, List<int>>();
            foreach (var item in Enum.GetValues(typeof(SkinType)))
            {
                m_SkinsDic.Add((SkinType)item, new List<TDBullectTheme>());
                m_UnlockSkinsDic.Add((SkinType)item, new List<int>());
            }

            foreach (var item in TDBullectThemeTable.dataList)
            {
                SkinType type = StringToType(item.type);
                m_SkinsDic[type].Add(item);
            }

            foreach (var item in GetUnlockSkinsID())
            {
                // Saved IDs are used as indexes into the table's data list, so this depends on
                // each row's position matching its ID.
                SkinType type = StringToType(TDBullectThemeTable.dataList[item].type);
                m_UnlockSkinsDic[type].Add(item);
            }
        }

        /// <summary>
        /// Drops everything up to the first dash and inserts 150- after the next dash, so a sprite
        /// name a-b-c becomes b-150-c; with no second dash the prefix goes at the start, giving
        /// 150-b for a-b.
        /// </summary>
        public string GetIconStringWithID(int skinID)
        {
            string spriteName = TDBullectThemeTable.dataList[skinID].spriteName;
            int index = spriteName.IndexOf("-");
            string str = spriteName.Substring(index + 1, spriteName.Length - (index + 1));
            return str.Insert(str.IndexOf("-") + 1, "150-");
        }

        #region GunSkins
        public List<int> GetUnlockSkinsID()
        {
            return DataClassHandler<GameData>.data.m_UnlockSkinsID;
        }

        public List<int> GetUnlockADSkins()
        {
            return DataClassHandler<GameData>.data.m_UnlockADSkinsNum;
        }

        /// <summary>
        /// Returns how many more ad unlocks the skin's page still needs, read from the saved counts
        /// at the row's pageIndex.
        /// </summary>
        public int GetADUnlcokSkinsNum(int id)
        {
            int index = TDBullectThemeTable.dataList[id].pageIndex;
            return GetUnlockADSkins()[index];
        }

        public void SetCurrentUsedSkinID(int skinID)
        {
            DataClassHandler<GameData>.data.m_CurrentUsedSkinID = skinID;
            // Listeners of ChangeBullect receive the sprite name, not the ID.
            TSingleton<EventSystem>.S.Send(EventID.ChangeBullect, TDBullectThemeTable.dataList[skinID].spriteName);
            DataClassHandler<GameData>.data.SetDataDirty();
        }


        public int GetCurrentUsedSkinID()
        {
            return DataClassHandler<GameData>.data.m_CurrentUsedSkinID;
        }

        public TDBullectTheme GetCurrentUsedSkinData()
        {
            return TDBullectThemeTable.dataList[GetCurrentUsedSkinID()];
        }

        public void UnlockThemeWithID(int skinID, bool NowUse= true)
        {
            TDBullectTheme data = TDBullectThemeTable.dataList[skinID];
            SkinType type = StringToType(data.type);
            // An AD4 skin needs several calls: each one decrements the saved counter for its page,
            // and only the call that brings it to zero records the unlock and, if NowUse is set,
            // equips the skin.
            if (data.type == "AD4")
            {
                int index = data.pageIndex;
                GetUnlockADSkins()[index]--;
                if (GetUnlockADSkins()[index] == 0)
                {
                    GetUnlockSkinsID().Add(skinID);
                    m_UnlockSkinsDic[type].Add(skinID);
                    if (NowUse)
                    {
                        SetCurrentUsedSkinID(skinID);
                    }
                    else
                    {
                        DataClassHandler<GameData>.data.SetDataDirty();
                    }
                }
                DataClassHandler<GameData>.data.SetDataDirty();
            }
            else
            {
                GetUnlockSkinsID().Add(skinID);
                m_UnlockSkinsDic[type].Add(skinID);

                if (NowUse)
                {
                    SetCurrentUsedSkinID(skinID);
                }
                else
                {
                    DataClassHandler<GameData>.data.SetDataDirty();
                }
            }

            TMonoSingleton<DataAnalysisMgr>.S.CustomEventWithDate("UnLockSkin", skinID.ToString(), true);
        }

        public bool isSkinUnlockedWithID(int skinID)
        {
            if (GetUnlockSkinsID().Contains(skinID))
            {
                return true;
            }
            return false;
        }

        public bool isAllSkinsUnlocked(SkinType type)
        {
            if (m_UnlockSkinsDic[type].Count == m_SkinsDic[type].Count)
            {
                return true;
            }
            return false;
        }

        public List<TDBullectTheme> GetLockSkinsWithType(SkinType type)
        {
            // Checks the saved unlock list once for each skin of the type, so the cost grows with
            // both list sizes.
            return m_SkinsDic[type].Where((x) => { return !GetUnlockSkinsID().Contains(x.id); }).ToList();
        }

        Dictionary<SkinType, List<int>> m_UnlockSkinsDic;

        public string GetProgress(SkinType type)
        {
            return string.Format("{0}/{1}", m_UnlockSkinsDic[type].Count, m_SkinsDic[type].Count);
        }

        List<int> m_CurrentUnlockedBossSkins = new List<int>();

        /// <summary>
        /// Already-unlocked skins are skipped so no tip is queued twice; others are unlocked
        /// without being equipped.
        /// </summary>
        public void AddCurrentUnlockedBossSkins(int skinID)
        {
            if (isSkinUnlockedWithID(skinID))
            {
                return;
            }
            m_CurrentUnlockedBossSkins.Add(skinID);
            UnlockThemeWithID(skinID, false);
        }

        public void CheckBossSkins()
        {
            if (m_CurrentUnlockedBossSkins.Count > 0)
            {
                int skinID = m_CurrentUnlockedBossSkins[0];
                // Only the oldest queued skin is shown per call; the rest wait for later calls.
                m_CurrentUnlockedBossSkins.RemoveAt(0);
                TMonoSingleton<UIMgr>.S.OpenPanel(UIID.UnLockTipsPanel, skinID);
            }
        }

        public static SkinType StringToType(string value)
        {
            // Enum.Parse throws if a type string in the table has no matching SkinType name.
            return (SkinType)Enum.Parse(typeof(SkinType), value);
        }
        #endregion
    }
}
