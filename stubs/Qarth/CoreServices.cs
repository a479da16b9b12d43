// Stand-in for Qarth's device services (audio, analytics, vibration, store, settings; none can be had here): they record what was asked.
using System.Collections.Generic;
using UnityEngine;

namespace Qarth
{
    public class AudioMgr : TMonoSingleton<AudioMgr>
    {
        private const string SOUND_KEY = "qarth_sound_enable";
        private const string MUSIC_KEY = "qarth_music_enable";

        private int m_NextId = 1;

        public readonly List<string> playedSounds = new List<string>();
        public readonly List<string> playedMusic = new List<string>();
        public readonly Dictionary<int, float> pitches = new Dictionary<int, float>();
        public readonly Dictionary<int, float> volumes = new Dictionary<int, float>();

        // The background music asked for last; it plays while music is enabled.
        public string currentMusic { get; private set; }

        public bool isSoundEnable
        {
            get { return PlayerPrefs.GetInt(SOUND_KEY, 1) == 1; }
            set { PlayerPrefs.SetInt(SOUND_KEY, value ? 1 : 0); }
        }

        public bool isMusicEnable
        {
            get { return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1; }
            set { PlayerPrefs.SetInt(MUSIC_KEY, value ? 1 : 0); }
        }

        // -1 when nothing plays (sound off or no name).
        public int PlaySound(string name)
        {
            if (!isSoundEnable || string.IsNullOrEmpty(name))
            {
                return -1;
            }
            playedSounds.Add(name);
            return m_NextId++;
        }

        public int PlaySoundShoot(string name)
        {
            return PlaySound(name);
        }

        public int PlayBg(string name, bool loop = true)
        {
            currentMusic = name;
            playedMusic.Add(name);
            return m_NextId++;
        }

        public void SetPitch(int id, float pitch)
        {
            if (id > 0)
            {
                pitches[id] = pitch;
            }
        }

        public void SetVolume(int id, float volume)
        {
            if (id > 0)
            {
                volumes[id] = volume;
            }
        }
    }

    public class DataAnalysisMgr : TMonoSingleton<DataAnalysisMgr>
    {
        public readonly List<string> events = new List<string>();

        public void LevelBegin(string level)
        {
            events.Add("LevelBegin:" + level);
        }

        public void LevelComplate(string level)
        {
            events.Add("LevelComplate:" + level);
        }

        public void LevelFailed(string level, string reason)
        {
            events.Add("LevelFailed:" + level + ":" + reason);
        }

        public void CustomEventWithDate(string eventId, string label, bool withDate = false)
        {
            events.Add("Custom:" + eventId + ":" + label);
        }
    }

    public class UtilityMgr : TSingleton<UtilityMgr>
    {
        public int vibrateCount { get; private set; }

        public void Vibrate()
        {
            vibrateCount++;
        }
    }

    public class SocialMgr : TSingleton<SocialMgr>
    {
        public int marketRatePageCount { get; private set; }

        public void OpenMarketRatePage()
        {
            marketRatePageCount++;
        }
    }

    public class Setting : TSingleton<Setting>
    {
        private const string BUZZER_KEY = "qarth_buzzer_enable";

        public bool isBuzzerAble
        {
            get { return PlayerPrefs.GetInt(BUZZER_KEY, 1) == 1; }
            set { PlayerPrefs.SetInt(BUZZER_KEY, value ? 1 : 0); }
        }
    }

    public class SoundButton : MonoBehaviour
    {
        public static string defaultClickSound = "sound_click";
    }
}
