/*
 * Shows run results: max combo, score and TotalCombo / 2 as the coins-earned text, along with the
 * current coins and the daily gift timer. Its buttons return to the menu, restart, claim the daily
 * gift, open skins or settings, or watch a rewarded ad for 50 coins. The ad group is shown only
 * while the "Reward0" ad reports ready, checked on init and on every coin update. OnOpen also
 * calls CheckBossSkins.
 */
using UnityEngine;
using UnityEngine.UI;
using Qarth;

namespace SydaTia.Game {
	public class SettlementPanel : AbstractPanel {
		[SerializeField]
		private Text m_CoinsAmount = null;

		[SerializeField]
		private Text m_CurrentCoinsAmount = null;

		[SerializeField]
		private Text m_ComboNum = null;

		[SerializeField]
		private Text m_ScoreNum = null;

		[SerializeField]
		private Text m_DailyGiftAlerm = null;

		[SerializeField]
		private Button m_BackButton = null;

		[SerializeField]
		private Button m_ADCoinsButton = null;

		[SerializeField]
		private Button m_RestartButton = null;

		[SerializeField]
		private Button m_DailyGiftButton = null;

		[SerializeField]
		private Button m_SkinButton = null;


		[SerializeField]
		private Button m_SettingButton = null;


		[SerializeField]
		private Animator m_SkinButtonAnim;

		[SerializeField]
		private Animator m_DailyGiftButtonAnim;

		[SerializeField]
		private GameObject m_ADGroup = null;

		protected override void OnUIInit() {
			m_ComboNum.text = string.Format("Combo: {0}", TMonoSingleton<LevelMgr>.S.MaxCombo);
			m_ScoreNum.text = TMonoSingleton<LevelMgr>.S.Score.ToString();
			// This uses integer division, so a TotalCombo of 7 shows "3". It only sets text; this
			// panel does not add that amount to the coins.
			m_CurrentCoinsAmount.text = (TMonoSingleton<LevelMgr>.S.TotalCombo / 2).ToString();
			UpdateDailyGiftTimerText();
            UpdateCoinsText();
			NeedHideADGroup();

			m_BackButton.onClick.AddListener(BackButtonEvent);
			m_ADCoinsButton.onClick.AddListener(ADCoinsButtonEvent);
			m_RestartButton.onClick.AddListener(RestartButtonEvent);
			m_DailyGiftButton.onClick.AddListener(DailyGiftButtonEvent);
			m_SkinButton.onClick.AddListener(SkinButtonEvent);
			m_SettingButton.onClick.AddListener(SettingButtonEvent);
		}

		protected override void OnOpen() {
			RegisterEvent<EventID>(EventID.OnCoinsAdd, UpdateCoinsText);
			RegisterEvent<EventID>(EventID.OnDailyGiftTimerCutDown, UpdateDailyGiftTimerText);
			TMonoSingleton<SkinMgr>.S.CheckBossSkins();
		}

		private void UpdateCoinsText(int key = 0, params object[] param)
		{
			m_CoinsAmount.text = PlayerInfoMgr.playerCoins.ToString();
            bool isEnough = PlayerInfoMgr.playerCoins >= 250;
			m_SkinButtonAnim.SetBool("isActive", isEnough);
			// The ad group's readiness is rechecked on each coin update, so it can hide after an
			// ad reward.
			NeedHideADGroup();
        }

		private void UpdateDailyGiftTimerText(int key = 0, params object[] param) {
			int timerValue = DataClassHandler<GameData>.data.GetDailyGiftTimer();
			// This matches the menu's gift display; for example, 125 seconds shows "0:2:5" with
			// the button disabled.
			if (timerValue <= 0) {
				m_DailyGiftButton.interactable = true;
				m_DailyGiftAlerm.text = "READY!";
				m_DailyGiftButtonAnim.SetBool("isActive", true);
			} else {
				m_DailyGiftButton.interactable = false;

				int hour = timerValue / 3600;
				int minute = (timerValue % 3600) / 60;
				int second = (timerValue % 3600) % 60;

				m_DailyGiftAlerm.text = string.Format("{0}:{1}:{2}", hour, minute, second);
				m_DailyGiftButtonAnim.SetBool("isActive", false);
			}
		}


		private void BackButtonEvent() {
			CloseSelfPanel();
			// The start panel opens after this one closes.
			TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.GameStartPanel);
		}


		private void ADCoinsButtonEvent()
		{

			// When the ad is not ready, the tap does nothing.
			if (TSingleton<AdsMgr>.S.GetAdInterface("Reward0").isAdReady)
			{
				AdDisplayer.Builder().SetForceShow(true).
					SetPlacementID(Define.ADCOINSADD_REWARD).
					SetOnAdShowResultCallback((isShowSuccess, isRewardSuccess, rewardID) =>
					{
						// Coins are granted only when the ad was both shown and rewarded.
						if (isShowSuccess && isRewardSuccess)
						{
							AfterADCoinsButtonEvent();
						}
					}).
					Show("AD_CoinsAdd_Reward");
			}
		}

		private void AfterADCoinsButtonEvent()
		{
			PlayerInfoMgr.AddCoins(50);
		}



		private void RestartButtonEvent() {
			CloseSelfPanel();
			// The panel closes before Restart is sent.
			TSingleton<EventSystem>.S.Send<EventID>(EventID.Restart);
		}

		//投币、开始计时
		private void DailyGiftButtonEvent() {
			TMonoSingleton<LevelMgr>.S.StartDailyGiftTimer();
			TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.CoinsPopPanel, 100);
		}

		private void SkinButtonEvent() {
			TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.SkinPanel);
		}

		private void SettingButtonEvent()
		{
			TMonoSingleton<UIMgr>.S.OpenPanel<UIID>(UIID.SettingPanelNew);
		}


		private void NeedHideADGroup()
		{
			// The group's visibility follows ad readiness directly.
			m_ADGroup.SetActive(TSingleton<AdsMgr>.S.GetAdInterface("Reward0").isAdReady);
		}
	}
}
