/*
 * Fills one page of SkinCells with the themes of one SkinType and plays the random-purchase
 * highlight animation. Child i gets the i-th theme of that type. Any child beyond the end of the
 * theme list gets null data and shows as coming soon.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Qarth;
using UnityEngine;
using UnityEngine.UI;
namespace SydaTia.Game
{
    public class SkinCellContainer : IUListItemView
    {
        private List<Transform> m_Childs;

        private SkinPanel m_Parent;

        private SkinType m_Type;

        public void InitCellContainer(SkinPanel parent,List<Transform> childs,SkinType type)
        {
            m_Childs = childs;
            m_Parent = parent;
            m_Type = type;
            SetCellData();
        }

        private void SetCellData()
        {
            List<TDBullectTheme> types = TMonoSingleton<SkinMgr>.S.SkinsDic[m_Type];
            for (int i = 0; i < m_Childs.Count; i++)
            {
                SkinCell cell = m_Childs[i].GetComponent<SkinCell>();
                cell.InitComponent(m_Parent);
                //还有空暂时不解锁的未设置声音文件的Skin
                if (i >= types.Count)
                {
                    cell.InitData(null, m_Parent);
                }
                else
                {
                    cell.InitData(types[i], m_Parent);
                }
                cell.InitUI();
            }
        }

        /// <summary>
        /// Only the parent's current cell is touched, so any other boards stay as they are.
        /// </summary>
        public void ResetSelectedState()
        {
            m_Parent.CurrentSelectedSkinCell.SetBoardSelectedWithAnim(false);
        }
        /// <summary>
        /// Each step highlights a random remaining locked skin for tweenTime seconds, removes it
        /// from the list and recurses. When one skin is left, it is selected, unlocked and the
        /// callback runs. The caller's list is consumed in place.
        /// </summary>
        public void RandomPurchAnim(List<TDBullectTheme> lockedSkins,Action Callback,float timeSpan=0.04f,float TotalTime=0.75f)
        {
            if (lockedSkins.Count <= 1)
            {
                DataClassHandler<GameData>.data.SetSelectAllSkins(false);
                m_Parent.UpdateSelectAllButtonState(false);
                m_Parent.CurrentSelectedSkinData = lockedSkins[0];
                TMonoSingleton<SkinMgr>.S.UnlockThemeWithID(lockedSkins[0].id,true);
                Callback();
            }
            else
            {
                int randomIndex = RandomHelper.Range(0, lockedSkins.Count);
                // pageIndex is used directly as a child index, so it must be a position inside
                // this container.
                int cellNumerInContainer = lockedSkins[randomIndex].pageIndex;
                SkinCell cell = m_Childs[cellNumerInContainer].GetComponent<SkinCell>();
                // With 5 locked skins and the defaults, tweenTime is 0.75 - 4*0.04 = 0.59 s, then
                // 0.63, 0.67 and 0.71 s, so the highlight slows down as the list shrinks.
                float tweenTime = TotalTime - (lockedSkins.Count - 1) * timeSpan;
                cell.SetBoardSelectedWithAnim(true);
                m_Childs[cellNumerInContainer].DOScale(1f, tweenTime).OnComplete(delegate ()
                {
                    cell.SetBoardSelectedWithAnim(false);
                    lockedSkins.RemoveAt(randomIndex);
                    // The recursive call passes no timing arguments, so later steps use the
                    // default values.
                    RandomPurchAnim(lockedSkins, Callback);
                });
            }
        }
    }
}
