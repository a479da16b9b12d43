/*
 * Binds three toggles to the sound and music flags of AudioMgr and the vibration flag of Setting.
 * Each change writes its flag and shows or hides the matching text object.
 */
using UnityEngine;
using UnityEngine.UI;
using SydaTia.Game;
using Qarth;

namespace SydaTia.Game
{
public class SettingPanelNew : AbstractPanel {
    [SerializeField]       
    private Toggle m_SoundToggle;
    [SerializeField]
    private Toggle m_VibrationToggle;
    [SerializeField]
    private Toggle m_MusicToggle;
    [SerializeField]
    private Button m_CloseButtonl;

    [SerializeField]
    private Text m_SoundToggleText;
    [SerializeField]
    private Text m_VibrationToggleText;
    [SerializeField]
    private Text m_MusicToggleText;

    public override BackKeyCodeResult OnBackKeyDown()
    {
        CloseSelfPanel();
        // The back key closes this panel, just as the close button does.
        return BackKeyCodeResult.PROCESS_AND_BLOCK;
    }

    protected override void OnUIInit()
    {
        m_SoundToggle.onValueChanged.AddListener(ChangeSoundState);
        m_VibrationToggle.onValueChanged.AddListener(ChangeVibration);
        m_MusicToggle.onValueChanged.AddListener(ChangeMusic);
        m_CloseButtonl.onClick.AddListener(CloseSelfPanel);
    }

    private void ChangeMusic(bool isOn)
    {
        TMonoSingleton<AudioMgr>.S.isMusicEnable = isOn;
        m_MusicToggleText.gameObject.SetActive(isOn);
    }

    protected override void OnOpen()
    {
        // Setting isOn raises onValueChanged only when the value actually changes, so the change
        // handlers then also update the text objects. An unchanged value leaves a text object as
        // it was.
        m_SoundToggle.isOn = TMonoSingleton<AudioMgr>.S.isSoundEnable;
        m_MusicToggle.isOn = TMonoSingleton<AudioMgr>.S.isMusicEnable;
        m_VibrationToggle.isOn = TSingleton<Setting>.S.isBuzzerAble;
    }

    private void ChangeVibration(bool isOn)
    {
        TSingleton<Setting>.S.isBuzzerAble = isOn;
        m_VibrationToggleText.gameObject.SetActive(isOn);
    }

    private void ChangeSoundState(bool isOn)
    {
        TMonoSingleton<AudioMgr>.S.isSoundEnable = isOn;
        m_SoundToggleText.gameObject.SetActive(isOn);
    }
}
}
