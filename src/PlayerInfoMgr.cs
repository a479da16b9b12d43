using Qarth;

namespace SydaTia.Game
{
    /// <summary>
    /// Player coins and skin, read from GameData; owns the dirty recorder and saves GameData each second it is dirty.
    /// </summary>
    public class PlayerInfoMgr
    {
        public static DataDirtyRecorder dataDirtyRecorder = new DataDirtyRecorder();

        public PlayerInfoMgr()
        {
            Timer.S.Post2Really(CheckSave, 1, -1);
        }

        public static int playerCoins
        {
            get
            {
                return DataClassHandler<GameData>.data.GetCoin();
            }
        }

        public static void AddCoins(int coins)
        {
            DataClassHandler<GameData>.data.AddCoin(coins);
            EventSystem.S.Send(EventID.OnCoinsAdd, coins);
        }

        public static int GetBullectTheme()
        {
            return DataClassHandler<GameData>.data.m_CurrentUsedSkinID;
        }

        private void CheckSave(int count)
        {
            if (dataDirtyRecorder.isDirty)
            {
                DataClassHandler<GameData>.Save();
            }
        }
    }
}
