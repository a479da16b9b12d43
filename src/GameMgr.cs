using UnityEngine;
using Qarth;

namespace SydaTia.Game
{
    /// <summary>
    /// The start the scene holds: reads the tables, registers the panels, loads the save and starts the gameplay.
    /// </summary>
    public class GameMgr : MonoBehaviour
    {
        // The table caches are static, so the tables are read once per process.
        private static bool s_TablesLoaded;

        void Start()
        {
            if (!s_TablesLoaded)
            {
                TableLoader.Load(TDBackgroundColorTable.metaData, TDBossTable.metaData, TDBullectThemeTable.metaData, TDConstTable.metaData);
                TDBackgroundColorTable.InitNormalScoreColorDic();
                TDBossTable.InitRateBoss();
                s_TablesLoaded = true;
            }

            UIDataModule.RegisterStaticPanel();
            gameObject.AddComponent<UIDataModule>();
            DataClassHandler<GameData>.Load();
            GameplayMgr.S.InitGameplay();
        }
    }
}
