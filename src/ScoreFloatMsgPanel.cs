/*
 * Shows a floating text label from args[0]. When args[1] holds a float, the label moves to that
 * world Y over 0.3 seconds and the panel closes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Qarth;
using DG.Tweening;

namespace SydaTia.Game
{
	public class ScoreFloatMsgPanel : AbstractPanel
	{
		[SerializeField] private Text m_FloatMsgLabel;
		[SerializeField] private Vector2 m_OriginPosition;

		protected override void OnPanelOpen(params object[] args)
		{
			m_FloatMsgLabel.text = args[0] as string;
			if (args.Length > 1)
			{
				DOTween.Sequence().Append(m_FloatMsgLabel.rectTransform.DOMoveY((float)args[1], 0.3f)).OnComplete(() =>
				{
					CloseSelfPanel();
				});
			}
		}

		protected override void OnClose()
		{
			// Restoring position and text on close resets the label for the next open.
			m_FloatMsgLabel.transform.position = m_OriginPosition;
			m_FloatMsgLabel.text = string.Empty;
		}
	}
}
