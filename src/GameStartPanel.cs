/*
 * Runs the main menu. It shows best combo and best score from saved GameData, the coin count, the
 * daily gift state and the current skin icon. The three update methods run once in OnUIInit. From
 * OnOpen they also run on coin, gift timer and skin change events, and their default parameters
 * let them serve both uses. Start sends GameStart and closes the menu. The gift button starts the
 * gift timer and opens CoinsPopPanel with 100.
 */
using Qarth;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class GameStartPanel : AbstractPanel
    {
        [SerializeField]
        private Text m_CoinsAmount = null;

        [SerializeField]
        private Text m_BestScoreNum = null;

        [SerializeField]
        private Text m_BestComboNum = null;

        [SerializeField]
        private Text m_DailyGiftAlerm = null;

        [SerializeField]
        private Image m_MiddleSkinIcon = null;

        [SerializeField]
        private Button m_StartButton = null;

        [SerializeField]
        private Button m_SettingButton = null;

        [SerializeField]
        private Button m_SkinButton = null;

        [SerializeField]
        private Button m_DailyGiftButton = null;

        [SerializeField]
        private Animator m_SkinButtonAnim;

        [SerializeField]
        private Animator m_DailyGiftButtonAnim;

        protected override void OnUIInit()
        {
            // Best values are read only here, so they are not refreshed by any event this panel
            // listens to.
            LoadBestInfo(); 
            UpdateCoinsText();
            UpdateDailyGiftTimerText();
            UpdateSkinIcon();

            m_SettingButton.onClick.AddListener(() =>
            {
                TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.SettingPanelNew);
            });

            m_SkinButton.onClick.AddListener(() =>
            {
                TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.SkinPanel);
            });

            m_StartButton.onClick.AddListener(StartButtonEvent);
            m_DailyGiftButton.onClick.AddListener(DailyGiftButtonEvent);
        }

        protected override void OnOpen()
        {
            // Click listeners are added in OnUIInit, while event handlers are registered in
            // OnOpen.
            RegisterEvent<EventID>(EventID.OnCoinsAdd, UpdateCoinsText);
            RegisterEvent<EventID>(EventID.OnDailyGiftTimerCutDown, UpdateDailyGiftTimerText);
            RegisterEvent<EventID>(EventID.ChangeBullect, UpdateSkinIcon);
        }

        private void LoadBestInfo()
        {
            m_BestComboNum.text = (DataClassHandler<GameData>.data.GetCombo()).ToString();
            m_BestScoreNum.text = (DataClassHandler<GameData>.data.GetScore()).ToString();
        }

        /// <summary>
        /// The defaulted key and params let this be called directly with no arguments and also be
        /// registered as an event handler.
        /// </summary>
        private void UpdateSkinIcon(int key = 0, params object[] param)
        {
            string iconStr = TMonoSingleton<SkinMgr>.S.GetIconStringWithID(TMonoSingleton<SkinMgr>.S.GetCurrentUsedSkinID());
            m_MiddleSkinIcon.sprite = FindSprite(iconStr, true);
        }

        private void UpdateCoinsText(int key = 0, params object[] param)
        {
            m_CoinsAmount.text = PlayerInfoMgr.playerCoins.ToString();
            // Coins of 250 or more turn on the skin button's "isActive" animation; below that it
            // is turned off.
            bool isEnough = PlayerInfoMgr.playerCoins >= 250;
            m_SkinButtonAnim.SetBool("isActive", isEnough);
        }

        private void UpdateDailyGiftTimerText(int key = 0, params object[] param)
        {
            int timerValue = DataClassHandler<GameData>.data.GetDailyGiftTimer();
            // The value is treated as seconds remaining; zero or less marks the gift as claimable
            // and enables the button.
            if (timerValue <= 0)
            {
                m_DailyGiftButton.interactable = true;
                m_DailyGiftAlerm.text = "READY!";
                m_DailyGiftButtonAnim.SetBool("isActive", true);
            }
            else
            {
                m_DailyGiftButton.interactable = false;

                // For 3725 seconds: hour = 1, minute = 125 / 60 = 2, second = 125 % 60 = 5, shown
                // as "1:2:5" without zero padding.
                int hour = timerValue / 3600;
                int minute = (timerValue % 3600) / 60;
                int second = (timerValue % 3600) % 60;

                m_DailyGiftAlerm.text = string.Format("{0}:{1}:{2}", hour, minute, second);
                m_DailyGiftButtonAnim.SetBool("isActive", false);
            }

        }

        private void StartButtonEvent()
        {
            // The event is sent before closing, so listeners react while the menu is still open.
            TSingleton<EventSystem>.S.Send<EventID>(EventID.GameStart);
            CloseSelfPanel();
        }

        //投币、开始计时
        private void DailyGiftButtonEvent()
        {
            // The timer is started first; 100 is passed to CoinsPopPanel as its open argument.
            TMonoSingleton<LevelMgr>.S.StartDailyGiftTimer();
            TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.CoinsPopPanel, 100);
        }
    }

}
