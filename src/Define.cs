/*
 * Collects string key constants in one class so every user compares the same text; GameData reads
 * and writes LAST_PLAY_TIME as a PlayerPrefs key.
 */
using Qarth;
using UnityEngine;

namespace SydaTia.Game
{
    public class Define
    {
        public const string AD_SHOP_REWARD = "ShopReward";
        public const string BONUS_CLICKED = "BonusClicked";
        /// <summary>
        /// Under this key, LastPlayTimeString in GameData compares values parsed as long, not the
        /// formatted date kept in m_LastPlayTime.
        /// </summary>
        public const string LAST_PLAY_TIME = "LastPlayTime";
        public const string BUZZ_STATE = "BuzzState";
        public const string SOUND_OPEN_STATE = "SoundOpenState";
        public const string GRAPHICS_STATE = "Graphics_State";
        public const string CONTINUE_REWARD = "ContinueReward";
        public const string ADSKINS_REWARD = "ADskinsReward";
        public const string ADCOINSADD_REWARD = "ADcoinsAddReward";
        public const string RESTART_INTER = "RestartInter";
        public const string MAIN_BANNER = "MainBanner";
    }
}
