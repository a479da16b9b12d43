/*
 * Runs the continue-or-end screen shown when a run is lost. Stage, score, stage progress icons and
 * the current skin icon are filled from LevelMgr and SkinMgr in OnUIInit. Opening starts an
 * 8-second countdown on the circle image. A fully rewarded ad closes the panel and sends Relive.
 * Pressing No, or letting the countdown finish, ends the level and opens SettlementPanel. Closing
 * kills the countdown, so a revive can't be followed by a late game over.
 */
using UnityEngine;
using UnityEngine.UI;
using Qarth;
using DG.Tweening;
using SydaTia.Game;

namespace SydaTia.Game
{
    public class DyingPanel : AbstractPanel
    {
        [SerializeField]
        private Image[] m_StageIcons = null;

        [SerializeField]
        private Image m_DyingCircleImg = null;

        [SerializeField]
        private Image m_MiddleSkinIcon = null;

        [SerializeField]
        private Text m_StageNum = null;

        [SerializeField]
        private Text m_ScoreNum = null;

        [SerializeField]
        private Button m_ADButton = null;

        [SerializeField]
        private Button m_NoButton = null;

        protected override void OnUIInit()
        {
            InitDyingPanel();
            m_ADButton.onClick.AddListener(() =>
            {
                ADButtonEvent();
            });

            m_NoButton.onClick.AddListener(() =>
            {
                NoButtonEvent();
            });
        }

        protected override void OnOpen()
        {
            // The fill tweens from its current value down to 0 over 8 seconds, and completing it
            // is handled exactly like pressing No.
            m_DyingCircleImg.DOFillAmount(0f, 8f).OnComplete(() =>
            {
                NoButtonEvent();
            });
        }

        protected override void OnClose()
        {
            // The countdown stops with the panel, whichever way it closes.
            m_DyingCircleImg.DOKill();
        }

        private void InitDyingPanel()
        {
            m_StageNum.text = string.Format("STAGE {0}", TMonoSingleton<LevelMgr>.S.Stage);
            m_ScoreNum.text = TMonoSingleton<LevelMgr>.S.Score.ToString();

            // The number of lit icons is (Stage - 1) % 4 + 1. At stage 6 that is 5 % 4 = 1, so
            // icons 0 and 1 are lit; at stage 4 all four are lit. The array needs at least four
            // entries.
            int stageIconCount = TMonoSingleton<LevelMgr>.S.Stage - 1;
            for (int i = 0; i <= stageIconCount % 4; i++)
            {
                m_StageIcons[i].color = new Color32(255, 193, 32, 255);
            }

            string iconName = TMonoSingleton<SkinMgr>.S.GetIconStringWithID(TMonoSingleton<SkinMgr>.S.GetCurrentUsedSkinID());
            m_MiddleSkinIcon.sprite = FindSprite(iconName, true);

        }

        private void ADButtonEvent()
        {
            AdDisplayer.Builder().SetForceShow(true).
                SetPlacementID(Define.CONTINUE_REWARD).
                SetOnAdShowResultCallback((isShowSuccess, isRewardSuccess, rewardID) =>
                {
                    // A shown but unrewarded ad leaves the panel open, and the countdown keeps
                    // running.
                    if (isShowSuccess && isRewardSuccess)
                    {
                        AfterADButtonEvent();
                    }
                }).
                Show("Dying_Reward_Video");

        }

        private void AfterADButtonEvent()
        {
            // The panel closes before Relive is sent, and the close kills the countdown tween.
            CloseSelfPanel();
            TSingleton<EventSystem>.S.Send<EventID>(EventID.Relive);
        }

        private void NoButtonEvent()
        {
            // The level is ended before the settlement panel opens, so that panel reads final
            // values.
            TMonoSingleton<LevelMgr>.S.GameOverLevel();
            CloseSelfPanel();
            TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.SettlementPanel);
        }
    }
}
