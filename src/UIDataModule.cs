/*
 * Registers UI panels with Qarth.UIDataTable in two stages. RegisterStaticPanel is static and
 * registers only LogoPanel, so it can run before the module exists. OnComAwake registers the full
 * panel set when the module wakes. Both stages first set the shared path prefixes through
 * InitUIPath, and each switches the table's AB mode with SetABMode before adding panels.
 */
using UnityEngine;
using Qarth;

namespace SydaTia.Game
{
    public class UIDataModule : AbstractModule
    {
        #region Static
        /// <summary>
        /// Does not call RegisterAllPanel, so only LogoPanel is registered until OnComAwake runs.
        /// </summary>
        public static void RegisterStaticPanel()
        {
            InitUIPath();
            Qarth.UIDataTable.SetABMode(false);
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.LogoPanel, null, "LogoPanel/LogoPanel", true);
        }
        #endregion

        public UIDataModule()
            : base()
        {

        }

        protected override void OnComAwake()
        {
            InitUIPath();
            RegisterAllPanel();
        }

        static void InitUIPath()
        {
            // Both prefixes are static format strings with one {0} slot, shared by every panel and
            // page.
            PanelData.PREFIX_PATH = "Resources/UI/Panels/{0}";
            PageData.PREFIX_PATH = "Resources/UI/Panels/{0}";
        }

        void RegisterAllPanel()
        {
            // AB mode stays on for every registration from here until it is switched off for
            // SkinPanel.
            Qarth.UIDataTable.SetABMode(true);

            // The trailing number is passed on some registrations and left out on others, where
            // AddPanelData's own default or overload applies.
            Qarth.UIDataTable.AddPanelData<EngineUI>(EngineUI.FloatMessagePanel, null, "Common/FloatMessagePanel", true, 1);
            Qarth.UIDataTable.AddPanelData<EngineUI>(EngineUI.MsgBoxPanel, null, "Common/MsgBoxPanel", true, 1);
            Qarth.UIDataTable.AddPanelData<EngineUI>(EngineUI.HighlightMaskPanel, null, "Guide/HighlightMaskPanel", true);
            Qarth.UIDataTable.AddPanelData<EngineUI>(EngineUI.GuideHandPanel, null, "Guide/GuideHandPanel", true);
            Qarth.UIDataTable.AddPanelData<EngineUI>(EngineUI.MaskPanel, null, "Common/MaskPanel", true, 1);
            Qarth.UIDataTable.AddPanelData<EngineUI>(EngineUI.ColorFadeTransition, null, "Common/ColorFadeTransition", true, 1);
            Qarth.UIDataTable.AddPanelData<SDKUI>(SDKUI.AdTestPanel, null, "Common/AdTestPanel", true);
            Qarth.UIDataTable.AddPanelData<SDKUI>(SDKUI.NativeBannerTestPanel, null, "Common/NativeBannerTestPanel", true);
            Qarth.UIDataTable.AddPanelData<SDKUI>(SDKUI.AdDisplayer, null, "Common/AdDisplayer", false, 1);
            Qarth.UIDataTable.AddPanelData<SDKUI>(SDKUI.FBTestPanel, null, "Common/FBTestPanel", true);
            Qarth.UIDataTable.AddPanelData<SDKUI>(SDKUI.FBLoginPanel, null, "Facebook/FBLoginPanel", true);
            Qarth.UIDataTable.AddPanelData<SDKUI>(SDKUI.FBLogoutPanel, null, "Facebook/FBLogoutPanel", true);
            Qarth.UIDataTable.AddPanelData<SDKUI>(SDKUI.FBPlayerInfoPanel, null, "Facebook/FBPlayerInfoPanel", true);
            Qarth.UIDataTable.AddPanelData<SDKUI>(SDKUI.FBRankPanel, null, "Facebook/FBRankPanel", true);


            // Game panels are keyed by UIID, the same enum LogoPanel uses.
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.GamingPanel, null, "GamePanel/GamingPanel", true, 1);
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.ScoreFloatMsgPanel, null, "GamePanel/ScoreFloatMsgPanel", true);
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.UnLockTipsPanel, null, "GamePanel/UnLockTipsPanel", true, 0);
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.SettingPanelNew, null, "GamePanel/SettingPanelNew", true, 1);
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.GameStartPanel, null, "GamePanel/GameStartPanel", true, 0);
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.DyingPanel, null, "GamePanel/DyingPanel", true, 0);
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.SettlementPanel, null, "GamePanel/SettlementPanel", true, 0);
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.CoinsPopPanel, null, "GamePanel/CoinsPopPanel", true, 0);
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.SuggestionPanel, null, "GamePanel/SuggestionPanel", true, 0);

            // Switched off again before SkinPanel, so SkinPanel is added with the same AB setting
            // as LogoPanel and the module ends with AB mode off.
            Qarth.UIDataTable.SetABMode(false);
            Qarth.UIDataTable.AddPanelData<UIID>(UIID.SkinPanel,   null,    "SkinPanel/SkinPanel", true);
        }
    }
}
