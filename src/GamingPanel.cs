/*
 * Runs the in-game HUD: score, stage label, stage progress images, coins, combo text and the
 * background colour. Init must be called from outside to subscribe to score, stage, combo and coin
 * events, because no open or init override here registers them. A stage change carries the stage
 * in param[0], a colour table id in param[1] and an optional boss suffix in param[2]. That id sets
 * the text colour and tweens the BGColorTool top and bottom colours. The boss start and end
 * animations hide the combo text, play, and then run the caller's callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
	public class GamingPanel : AbstractPanel
	{
		[SerializeField] private Text m_ScoreTxt;
		[SerializeField] private Text m_StageTxt;
		[SerializeField] private List<Image> m_StageImgList;
		[SerializeField] private Qarth.Gradient m_Gradient;
		[SerializeField] private GameObject m_Normal;
		[SerializeField] private GameObject m_Boss;

		[SerializeField] private Text m_TxtCombo;
		[SerializeField] private Text m_TxtCoins;


		[SerializeField] private Button m_Switch;

		[SerializeField] private GameObject m_AnimObj;
		[SerializeField] private Text m_TxtBoss;
		[SerializeField] private Image m_ImgBoss;
		[SerializeField] private Text m_TxtBossDefend;

		/// <summary>
		/// If this is not called, score, stage, combo and coin events leave the HUD unchanged.
		/// </summary>
		public void Init()
		{
			RegisterEvent<EventID>(EventID.OnScoreChange, OnScoreChange);
			RegisterEvent<EventID>(EventID.OnStageChange, OnStageChange);
			RegisterEvent<EventID>(EventID.ShowCombo, OnShowCombo);
			RegisterEvent<EventID>(EventID.OnCoinsAdd, OnCoinChange);
		}

		protected override void OnUIInit()
		{
			base.OnUIInit();
		}

		private void OnScoreChange(int key, params object[] param)
		{
			// Any object in param[0] is shown through ToString.
			m_ScoreTxt.text = param[0].ToString();
		}

		private void OnStageChange(int key, params object[] param)
		{
			// Coins are refreshed before the guard, so even a short param array updates them.
			m_TxtCoins.text = PlayerInfoMgr.playerCoins.ToString();
			if (param == null || param.Length < 2)
			{
				return;
			}

			ChangeColor((int)param[1]);
			int stage = (int)param[0];
			string strBoss = "BOSS";
			// With no suffix, the boss label stays plain "BOSS"; for example, a suffix of 3 gives
			// "BOSS:3".
			if (param.Length > 2 && param[2] != null)
			{
			    strBoss += ":" + param[2];
			}
			m_StageTxt.text = "STAGE" + stage;
			// Within each group of four stages, indexes 1 to 3 are normal stages and index 0 is
			// the boss stage. Stage 5 gives 1, which resets every image to white. Stage 8 gives 0,
			// which shows the boss layout.
			int index = stage % 4;
			if (index == 1)
			{
				foreach (var stageImg in m_StageImgList)
				{
					stageImg.color = Color.white;
				}
			}

			// Column 3 of the colour row sets the text and progress colour; ChangeColor uses
			// columns 0 and 1 for the background.
			Color start = Helper.String2ColorHex(TDBackgroundColorTable.GetColorById((int)param[1])[3].ToString());
			m_ScoreTxt.color = start;
			m_StageTxt.color = start;
			m_Boss.SetActive(false);
			m_Normal.SetActive(true);
			if (index == 0)
			{
				m_Boss.SetActive(true);
				m_Normal.SetActive(false);
				m_StageTxt.text = strBoss;
				m_StageTxt.color = start;
				foreach (var stageImg in m_StageImgList)
				{
					stageImg.color = start;
				}
			}

			// The images from index down to 1 are coloured, and image 0 is never touched. At stage
			// 7, index 3 colours images 3, 2 and 1, so the list needs at least four entries.
			for (int i = index; i > 0; i--)
			{
				m_StageImgList[i].color = start;
			}
		}

		private void OnCoinChange(int key, params object[] param)
		{
			m_TxtCoins.text = PlayerInfoMgr.playerCoins.ToString();
		}

		protected override void OnOpen()
		{
			base.OnOpen();
			m_AnimObj.SetActive(false);
			m_Gradient.gameObject.SetActive(false);
			m_TxtCoins.text = PlayerInfoMgr.playerCoins.ToString();
		}

		void Update()
		{
		}

		void LateUpdate()
		{
		}

		protected override void OnClose()
		{
			base.OnClose();
		}

		protected override void BeforDestroy()
		{
		}

		private void ChangeColor(int colorId)
		{
			// Each tween reads the current BGColorTool colour through the getter and writes
			// through the setter over 0.7 seconds. A new stage change therefore blends from
			// wherever the previous tween left off.
			DOTween.To(() => { return TMonoSingleton<BGColorTool>.S.bottomColor; },
				(Color r) => { TMonoSingleton<BGColorTool>.S.bottomColor = r; },
				Helper.String2ColorHex(TDBackgroundColorTable.GetColorById(colorId)[0].ToString()), 0.7f);
			DOTween.To(() => { return TMonoSingleton<BGColorTool>.S.topColor; },
				(Color r) => { TMonoSingleton<BGColorTool>.S.topColor = r; },
				Helper.String2ColorHex(TDBackgroundColorTable.GetColorById(colorId)[1].ToString()), 0.7f);
		}

		private void OnShowCombo(int key, params object[] param)
		{
			// For a zero combo the text fades out first and only then reads "COMBO0", so the reset
			// is not visible. DOKill(false) stops fades on the Text without completing them. The
			// scale tween targets the transform, so these calls leave it running.
			if (param[0] != null && (int)param[0] == 0)
			{
				m_TxtCombo.DOKill(false);
				m_TxtCombo.DOFade(0, 0.1f).OnComplete(() =>
				{
					m_TxtCombo.text = "COMBO" + (int)param[0];
				});
			}
			else
			{
				m_TxtCombo.text = "COMBO" + (int)param[0];
				m_TxtCombo.DOKill(false);
				// The text pops to 1.8 times its size for 0.1 seconds, then snaps back to 1.
				m_TxtCombo.transform.DOScale(new Vector3(1.8f, 1.8f, 1.8f), 0.1f).OnComplete(() =>
				{
					m_TxtCombo.transform.localScale = Vector3.one;
				});
				m_TxtCombo.DOFade(1, 0.1f);
			}
		}

		public void PlayBossStartAnim(Action callBack)
		{
			m_AnimObj.SetActive(true);
			m_TxtCombo.gameObject.SetActive(false);
			m_TxtBoss.transform.localScale = Vector3.zero;
			m_ImgBoss.transform.localScale = Vector3.zero;
			// Colours are reset to white because the previous run faded their alpha to 0.
			m_TxtBoss.color = Color.white;
			m_ImgBoss.color = Color.white;
			// Both scale from 0 to 1.5 together over 0.6 seconds, snap to 1, then fade for 0.3
			// seconds. The callback runs only after the image fade ends, just before the combo
			// text is shown again.
			DOTween.Sequence().Join(m_TxtBoss.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.6f))
				.Join(m_ImgBoss.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.6f))
				.OnComplete(() =>
				{
					m_TxtBoss.transform.localScale = Vector3.one;
					m_ImgBoss.transform.localScale = Vector3.one;
					m_TxtBoss.DOFade(0, 0.3f);
					m_ImgBoss.DOFade(0, 0.3f).OnComplete(() =>
					{
						m_AnimObj.SetActive(false);
						callBack();
						m_TxtCombo.gameObject.SetActive(true);
					});
				});
		}

		public void PlayBossEndAnim(Action callBack)
		{
			m_TxtCombo.gameObject.SetActive(false);
			m_AnimObj.SetActive(true);
			m_TxtBossDefend.transform.localScale = Vector3.zero;
			m_TxtBossDefend.color = Color.white;
			// This matches the start animation, but with the single defend text.
			DOTween.Sequence().Join(m_TxtBossDefend.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.6f)).OnComplete(
				() =>
				{
					m_TxtBossDefend.transform.localScale = Vector3.one;
					m_TxtBossDefend.DOFade(0, 0.3f).OnComplete(() =>
					{
						m_AnimObj.SetActive(false);
						callBack();
						m_TxtCombo.gameObject.SetActive(true);
					});
				});
		}
	}
}
