/*
 * Fills the panel from the skin id it is opened with: the icon comes from SkinMgr's icon name for
 * that id and the boss name from the bullet theme table. The close button closes the panel and
 * then asks SkinMgr to check the boss skins again.
 */
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    /// <summary>
    /// Tells which boss skin was unlocked (the first open argument); closing it shows the next queued tip.
    /// </summary>
    public class UnLockTipsPanel : AbstractPanel
    {
        [SerializeField]
        private Image m_SkinIcon = null;

        [SerializeField]
        private Text m_BossName = null;

        [SerializeField]
        private Button m_CloseButton = null;

        protected override void OnUIInit()
        {
            m_CloseButton.onClick.AddListener(CloseButtonEvent);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            // The cast unboxes, so the first argument must be a boxed int; any other type throws,
            // and opening with no arguments throws too.
            int skinID = (int)args[0];
            m_SkinIcon.sprite = FindSprite(TMonoSingleton<SkinMgr>.S.GetIconStringWithID(skinID), true);
            m_BossName.text = TDBullectThemeTable.GetData(skinID).bossName;
        }

        private void CloseButtonEvent()
        {
            CloseSelfPanel();
            TMonoSingleton<SkinMgr>.S.CheckBossSkins();
        }
    }
}
