/*
 * A grid cell in the skin panel that shows one bullet theme's background, icon and selection
 * board. Callers run InitComponent, then InitData, then InitUI. UpdateCellState reads the unlock
 * state from SkinMgr and the selection from the parent panel. While the cell is enabled, every
 * ChangeBullect event reruns UpdateCellState, so a click on any cell refreshes all enabled cells.
 * Cells given null data show a coming-soon icon and decide selection by cell identity instead of
 * by theme.
 */
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class SkinCell : MonoBehaviour
    {
        private Image m_BG;

        private Image m_Board;

        private Image m_Icon;

        private Button CellButton;


        //资源数据
        private TDBullectTheme m_SkinData;

        private ResLoader m_Loader;

        //父SkinPanel
        private SkinPanel m_Parent;
        /// <summary>
        /// These two flags are cached by UpdateCellState, and SetIcon and CellButtonEvent read
        /// them, so those methods see stale values until UpdateCellState has run.
        /// </summary>
        private bool m_isUnlocked;
        private bool m_isSelected;

        private void OnEnable()
        {
            // The event subscription and the click listener follow the enable/disable lifecycle,
            // so a disabled cell ignores ChangeBullect broadcasts.
            TSingleton<EventSystem>.S.Register<EventID>(EventID.ChangeBullect, UpdateCellState);
            CellButton = this.transform.GetComponent<Button>();
            CellButton.onClick.AddListener(CellButtonEvent);

        }

        private void OnDisable()
        {
            TSingleton<EventSystem>.S.UnRegister<EventID>(EventID.ChangeBullect, UpdateCellState);
            CellButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Child order is fixed: 0 is the background, 1 the icon, 2 the board. This must run before
        /// any setter, because they all dereference these images.
        /// </summary>
        public void InitComponent(SkinPanel parent)
        {
            m_BG = transform.GetChild(0).GetComponent<Image>();
            m_Icon = transform.GetChild(1).GetComponent<Image>();
            m_Board = transform.GetChild(2).GetComponent<Image>();
            m_Parent = parent;
        }
        public void InitData(TDBullectTheme theme, SkinPanel parent)
        {
            m_SkinData = theme;
            m_Parent = parent;
            // The loader is allocated on the first InitData call and kept; SetSilhouette passes it
            // to the silhouette helper.
            if (m_Loader == null)
            {
                m_Loader = ResLoader.Allocate("temp");
            }
        }
        public void InitUI()
        {
            // State is refreshed first so that m_isUnlocked is current when SetIcon decides
            // whether a locked skin shows its special sprite.
            UpdateCellState(0);
            SetIcon();
        }
        public void SetIcon()
        {
            string strIcon = null;
            if (m_SkinData==null)
            {
                strIcon = "Skin_ComingSoon";
                m_Icon.sprite = m_Parent.FindSprite(strIcon);
                return;
            }
            // The literal "Null" in the table marks a theme with no special locked sprite. Such
            // themes fall through to SkinMgr's normal icon.
            if (!m_isUnlocked&&m_SkinData.specailSpriteName!="Null")
            {
                strIcon = m_SkinData.specailSpriteName;
                m_Icon.sprite = m_Parent.FindSprite(strIcon);
                return;
            }

            strIcon = TMonoSingleton<SkinMgr>.S.GetIconStringWithID(m_SkinData.id);

            m_Icon.sprite = m_Parent.FindSprite(strIcon);
        }

        public void SetBGState(bool isUnlock)
        {
            if (isUnlock)
            {
                m_BG.sprite = m_Parent.FindSprite("Skin_UnlockBG");
            }
            else
            {
                m_BG.sprite = m_Parent.FindSprite("Skin_LockBG");
            }
        }

        public void SetBoardSelected(bool isUnlock,bool isSelected)
        {
            if (isSelected)
            {
                // Selecting a cell also records it on the parent, and empty cells later compare
                // against that reference to decide their own selection.
                m_Parent.CurrentSelectedSkinCell = this;
                // While select-all mode is on, no single board is shown, even on the selected
                // cell.
                if (DataClassHandler<GameData>.data.GetSelectAllSkins())
                {
                    m_Board.gameObject.SetActive(false);
                }
                else
                {
                    m_Board.gameObject.SetActive(true);
                    if (isUnlock)
                    {
                        m_Board.sprite = m_Parent.FindSprite("Skin_UnlockSelected");
                    }
                    else
                    {
                        m_Board.sprite = m_Parent.FindSprite("Skin_LockSelected");
                    }
                }
            }
            else
            {
                m_Board.gameObject.SetActive(false);
            }
        }

        public void SetBoardSelectedWithAnim(bool isShow)
        {
            m_Board.gameObject.SetActive(isShow);
        }

        public void SetSilhouette(bool isUnlock)
        {
            if (isUnlock)
            {
                m_Icon.material = null;
                m_Icon.color = new Color(1, 1, 1);
            }
            else
            {
                // A locked skin is drawn as a dark blue silhouette. Unlocking clears that material
                // and resets the tint to white.
                SpriteSilhouetteHelper.SetSilhouetteWithColor(new Color32(8, 41, 107, 255), ref m_Icon, m_Loader);
            }
        }
        public void UpdateCellState(int key, params object[] param)
        {
            //有Data的Cell
            if (m_SkinData!=null)
            {
                m_isUnlocked = TMonoSingleton<SkinMgr>.S.isSkinUnlockedWithID(m_SkinData.id);
                // Cells with data match by theme reference against the parent's selected data.
                m_isSelected = m_SkinData == m_Parent.CurrentSelectedSkinData;
            }
            //没有Data的Cell
            else
            {
                m_isUnlocked = false;
                m_isSelected = this == m_Parent.CurrentSelectedSkinCell;
            }
            
            
            SetBGState(m_isUnlocked);
            SetSilhouette(m_isUnlocked);
            SetBoardSelected(m_isUnlocked, m_isSelected);
        }

        public void CellButtonEvent()
        {
            // Any click cancels select-all mode before the selection changes.
            DataClassHandler<GameData>.data.SetSelectAllSkins(false);
            m_Parent.UpdateSelectAllButtonState(false);

            //点击已选中飞机面板会关闭
            if (m_isUnlocked && m_isSelected)
            {
                m_Parent.CloseSelfPanel();
            }
            else
            {
                m_Parent.CurrentSelectedSkinData = m_SkinData;
                m_Parent.CurrentSelectedSkinCell = this;
                // The broadcast makes every enabled cell, this one included, rerun
                // UpdateCellState. A locked skin becomes selected for preview, but only an
                // unlocked one is equipped.
                TSingleton<EventSystem>.S.Send<EventID>(EventID.ChangeBullect);
                if (m_isUnlocked)
                {
                    TMonoSingleton<SkinMgr>.S.SetCurrentUsedSkinID(m_SkinData.id);
                }
            }
            
        }

        public TDBullectTheme GetSkinData()
        {
            return m_SkinData;
        }
    }
}
