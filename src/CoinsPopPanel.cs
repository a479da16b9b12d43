using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    /// <summary>
    /// Shows the coins given (the first open argument) and adds them; its button closes it.
    /// </summary>
    public class CoinsPopPanel : AbstractPanel
    {
        [SerializeField]
        private Text m_CoinsAmount = null;

        [SerializeField]
        private Button m_CloseButton = null;

        protected override void OnUIInit()
        {
            m_CloseButton.onClick.AddListener(CloseSelfPanel);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            int coins = (int)args[0];
            m_CoinsAmount.text = coins.ToString();
            PlayerInfoMgr.AddCoins(coins);
        }
    }
}
