/*
 * Rating prompt: opening it shows the engine mask panel and stores -1 under a rating preference
 * key, the rate button opens the store rating page and closes at once, and the close button closes
 * only after the hide animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using Qarth;
namespace SydaTia.Game
{
    public class SuggestionPanel : AbstractAnimPanel
    {
        [SerializeField]
        Button m_BtnClose;
        [SerializeField]
        Button m_BtnCommond;

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_BtnClose.onClick.AddListener(CloseSelf);
            m_BtnCommond.onClick.AddListener(Commond);
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);
            // Save writes the preference to disk right away instead of waiting for the app to
            // quit.
            PlayerPrefs.SetFloat("record_rate_1202", -1);
            PlayerPrefs.Save();
        }
        private void Commond()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);
            TSingleton<Qarth.SocialMgr>.S.OpenMarketRatePage();
            CloseSelfPanel();
        }
        void CloseSelf()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);
            HideSelfWithAnim();
        }
        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
            CloseSelfPanel();
        }
    }
}
