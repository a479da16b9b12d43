/*
 * Runs the gameplay scene through a state machine. InitGameplay builds the machine, object pools,
 * effect loader and player info, registers event handlers, then enters LevelInit. Public methods
 * and event handlers switch states, and the nested state classes pass Enter, Execute and Exit on
 * to LevelMgr and UIMgr. Update ticks the machine once per frame. A separate path tracks play
 * time: CheckTimeReward runs on unpause and starts a repeating one-minute timer through
 * StartTimeRecord.
 */
using UnityEngine;
using Qarth;
using DG.Tweening.Plugins.Options;

namespace SydaTia.Game
{
    //层级：场景状态 (战斗、主页、循环小游戏)
    public class GameplayMgr : TMonoSingleton<GameplayMgr>
    {
        /// <summary>
        /// Created in InitGameplay; Update null-checks it, so frames before initialisation do
        /// nothing.
        /// </summary>
        private GameplayStateMachine m_GameplayStateMachine;       //隶属当前场景的状态机
        private ResLoader m_ResLoader;
        private PlayerInfoMgr m_PlayerInfoMgr;

        public Transform trsRootEffect;
        public Transform trsRootEntity;

        /// <summary>
        /// Handle returned by Timer.S.Post2Really when the play-time timer is posted.
        /// </summary>
        private int m_GameplayTimer;
        /// <summary>
        /// Set by CheckTimeReward; while it is true, each OnGameTimeRecord call also saves the
        /// current timestamp as the last play time.
        /// </summary>
        private bool m_GetTimeReward;

        //状态机控制器
        public GameplayStateMachine stateMachine
        {
            get
            {
                return m_GameplayStateMachine;
            }
        }

        /// <summary>
        /// 初始化关卡
        /// </summary>
        public void InitGameplay()
        {
            // Must exist before InitLevel at the end of this method, because InitLevel reads
            // currentStateId.
            m_GameplayStateMachine = new GameplayStateMachine(this);

            InitGameplayPool();
            EffectContol.S.InitEffLoader();
            m_PlayerInfoMgr = new PlayerInfoMgr();

            EventSystem.S.Register(EventID.GameStart, GameStart);
            EventSystem.S.Register(EventID.GameOver, GameOver);
            EventSystem.S.Register(EventID.Restart, Restart);
            EventSystem.S.Register(EventID.Relive, Revive);
            EventSystem.S.Register(EngineEventID.OnApplicationFocusChange,RecordLastPlayTime);
            EventSystem.S.Register(EngineEventID.OnApplicationPauseChange, OnApplicationPauseChange);

            InitLevel();
        }

        /// <summary>
        /// 初始化关卡
        /// </summary>
        public void InitLevel()
        {
            // A level that is in progress, meaning any state other than NONE or LevelClean, first
            // passes through LevelClean so CleanLevel runs before LevelInit. On first start the
            // state is NONE and this step is skipped.
            if (m_GameplayStateMachine.currentStateId != GameplayStateID.NONE && m_GameplayStateMachine.currentStateId != GameplayStateID.LevelClean)
            {
                m_GameplayStateMachine.SetCurrentStateByID(GameplayStateID.LevelClean);
            }

            m_GameplayStateMachine.SetCurrentStateByID(GameplayStateID.LevelInit);
        }

        public void GameStart(int key, params object[] para)
        {
            StartLevel();
        }

        /// <summary>
        /// 开始关卡
        /// </summary>
        public void StartLevel()
        {
            m_GameplayStateMachine.SetCurrentStateByID(GameplayStateID.LevelStart);
        }

        /// <summary>
        /// 进行关卡
        /// </summary>
        public void PlayLevel()
        {
            m_GameplayStateMachine.SetCurrentStateByID(GameplayStateID.LevelPlaying);
        }

        /// <summary>
        /// 反转关卡
        /// </summary>
        public void CreateStage()
        {
            // The level is reversed before LevelCreate is entered, and that state's Enter then
            // calls LevelMgr.CreateStage.
            LevelMgr.S.Reverse();
            m_GameplayStateMachine.SetCurrentStateByID(GameplayStateID.LevelCreate);
        }

        /// <summary>
        /// 复活关卡
        /// </summary>
        public void ReviveLevel()
        {
            m_GameplayStateMachine.SetCurrentStateByID(GameplayStateID.LevelRevive);
        }

        /// <summary>
        /// 通关
        /// </summary>
        public void PassLeve()
        {
            // Follows the same clean-first pattern as InitLevel, so CleanLevel runs before
            // PassLevel.
            if (m_GameplayStateMachine.currentStateId != GameplayStateID.NONE && m_GameplayStateMachine.currentStateId != GameplayStateID.LevelClean)
            {
                m_GameplayStateMachine.SetCurrentStateByID(GameplayStateID.LevelClean);
            }

            m_GameplayStateMachine.SetCurrentStateByID(GameplayStateID.LevelPass);
        }

        /// <summary>
        /// 下一关
        /// </summary>
        public void NextLevel()
        {
            // Does nothing from NONE or when already in LevelInit; from any other state it
            // re-enters LevelInit without the clean step.
            if (m_GameplayStateMachine.currentStateId != GameplayStateID.NONE && m_GameplayStateMachine.currentStateId != GameplayStateID.LevelInit)
            {
                m_GameplayStateMachine.SetCurrentStateByID(GameplayStateID.LevelInit);
            }
        }

        /// <summary>
        /// 结束关卡
        /// </summary>
        public void OverLevel()
        {
            // The sound name comes from the const table under NORMAL_HIT, with an empty string as
            // the fallback.
            AudioMgr.S.PlaySoundShoot(TDConstTable.QueryString(ConstType.NORMAL_HIT, string.Empty));
            m_GameplayStateMachine.SetCurrentStateByID(GameplayStateID.LevelDying);
        }

        private void GameOver(int key, params object[] para)
        {
            // The first argument is cast to int; a GameOver event sent without it is ignored.
            if (para != null && para.Length > 0 && para[0] != null)
            {
                OnGameOver((int)para[0]);
            }
        }

        private void Revive(int key, params object[] para)
        {
            ReviveLevel();
        }

        private void Restart(int key, params object[] para)
        {
            StartLevel();
        }

        public void OnGameOver(int diedTime)
        {

        }

        private void InitGameplayPool()
        {
            m_ResLoader = ResLoader.Allocate("GamePlay");
            // Each pool is keyed by the first string, which may differ from the asset name. The
            // "bullet" pool, for example, loads the asset "Bullet1", and callers allocate by the
            // key.
            GameObjectPoolMgr.S.AddPool("ScoreBg", m_ResLoader.LoadSync("ScoreBg") as GameObject, 5, 2);
            GameObjectPoolMgr.S.AddPool("Shooter", m_ResLoader.LoadSync("Shooter") as GameObject, 5, 2);
            GameObjectPoolMgr.S.AddPool("bullet", m_ResLoader.LoadSync("Bullet1") as GameObject, 20, 10);
            GameObjectPoolMgr.S.AddPool("Score0", m_ResLoader.LoadSync("Score0") as GameObject, 10, 4);
            GameObjectPoolMgr.S.AddPool("Score1", m_ResLoader.LoadSync("Score1") as GameObject, 10, 4);
            GameObjectPoolMgr.S.AddPool("Score2", m_ResLoader.LoadSync("Score2") as GameObject, 10, 4);
            GameObjectPoolMgr.S.AddPool("Score3", m_ResLoader.LoadSync("Score3") as GameObject, 10, 4);

            GameObjectPoolMgr.S.AddPool("Boss1", m_ResLoader.LoadSync("Boss1") as GameObject, 2, 1);
            GameObjectPoolMgr.S.AddPool("Boss2", m_ResLoader.LoadSync("Boss2") as GameObject, 2, 1);
            GameObjectPoolMgr.S.AddPool("Boss3", m_ResLoader.LoadSync("Boss3") as GameObject, 2, 1);
            GameObjectPoolMgr.S.AddPool("Boss4", m_ResLoader.LoadSync("Boss4") as GameObject, 2, 1);
            GameObjectPoolMgr.S.AddPool("Boss5", m_ResLoader.LoadSync("Boss5") as GameObject, 2, 1);

            GameObjectPoolMgr.S.AddPool("Effect_Star", m_ResLoader.LoadSync("Effect_Star") as GameObject, 21, 10);
            GameObjectPoolMgr.S.AddPool("Effect_Bomb", m_ResLoader.LoadSync("Effect_Bomb") as GameObject, 21, 10);
            GameObjectPoolMgr.S.AddPool("RingBreakPar3", m_ResLoader.LoadSync("RingBreakPar3") as GameObject, 5, 1);

            GameObjectPoolMgr.S.AddPool("SkinCell", m_ResLoader.LoadSync("SkinCell") as GameObject, 16, 16);
        }

        void Update()
        {
            if (m_GameplayStateMachine != null)
            {
                m_GameplayStateMachine.UpdateState(Time.deltaTime);
            }
        }

        #region 状态实现
        //标记状态机包含的状态
        public enum GameplayStateID
        {
            /// <summary>
            /// Reported by currentStateId whenever the machine has no current GamePlayState.
            /// </summary>
            NONE,
            LevelInit,      //球关卡初始化
            LevelStart,     //开始关卡
            LevelPlaying,   //进行关卡
            LevelCreate,	//反转关卡
            LevelDying,     //在等待广告反馈（可能会复活或者直接转入LevelOver）
            LevelRevive,	//复活关卡
            LevelPass,		//通关关卡
            LevelOver,      //直接游戏失败
            LevelClean,     //通关后清算
        }

        //场景状态
        #region 通用状态State
        public class GamePlayState : FSMState<GameplayMgr>
        {
            /// <summary>
            /// Assigned by GameplayStateFactory when each state is registered.
            /// </summary>
            public GameplayStateID stateID
            {
                get;
                set;
            }

            public override void Enter(GameplayMgr entity)
            {
                base.Enter(entity);
            }

            public override void Execute(GameplayMgr entity, float dt)
            {
                base.Execute(entity, dt);
            }

            public override void Exit(GameplayMgr entity)
            {
                base.Exit(entity);
            }
        }

        //初始化关卡状态，打开关卡开始界面
        public class GameplayState_LevelInit : GamePlayState
        {
            public override void Enter(GameplayMgr mgr)
            {
                // LevelMgr sets up the level before the start panel opens.
                LevelMgr.S.InitLevel();
                UIMgr.S.OpenPanel(UIID.GameStartPanel);
            }
        }

        //进入开始界面状态，点击开始，动画结束
        public class GameplayState_LevelStart : GamePlayState
        {
            public override void Enter(GameplayMgr mgr)
            {
                // The panel is opened first so FindPanel can return it; the as-cast yields null if
                // the panel is not a GamingPanel.
                UIMgr.S.OpenPanel(UIID.GamingPanel);
                (UIMgr.S.FindPanel<UIID>(UIID.GamingPanel) as GamingPanel).Init();
                LevelMgr.S.StartLevel();
            }
        }

        //进入可游玩状态
        public class GameplayState_LevelPlaying : GamePlayState
        {
            public override void Enter(GameplayMgr mgr)
            {
                // Touch input is registered on Enter and removed on Exit, so it is live only while
                // in LevelPlaying.
                LevelMgr.S.RegisterTouchEvent();
            }

            public override void Execute(GameplayMgr entity, float dt)
            {
                // Calls LevelMgr.PlayLevel every frame with the frame time passed down from
                // GameplayMgr.Update.
                LevelMgr.S.PlayLevel(dt);
            }

            public override void Exit(GameplayMgr entity)
            {
                LevelMgr.S.RemoveTouchEvent();
            }
        }

        //创建状态，进行到一定的关卡后反转，重新生成关卡
        public class GameplayState_LevelCreate : GamePlayState
        {
            public override void Enter(GameplayMgr entity)
            {
                LevelMgr.S.CreateStage();
            }
        }

        //死亡状态，有广告则显示广告，没有则打开结算
        public class GameplayState_LevelDying : GamePlayState
        {
            public override void Enter(GameplayMgr mgr)
            {
                AdInterface adInterface = AdsMgr.S.GetAdInterface("Reward0");
                // Takes the revive path only when the "Reward0" ad is ready and the stage is above
                // 2. For example, at stage 2 it always goes straight to game over.
                if (adInterface.isAdReady && LevelMgr.S.Stage > 2)
                {
                    LevelMgr.S.DyingLevel();
                }
                else
                {
                    LevelMgr.S.GameOverLevel();
                    GameObject breakPar = GameObjectPoolMgr.S.Allocate("RingBreakPar3");
                    // Parented under GameplayMgr so the burst is not attached to any level object.
                    breakPar.transform.SetParent(GameplayMgr.S.transform);
                    ParticleSystem par = breakPar.GetComponent<ParticleSystem>();
                    // Clear before Play restarts a reused pooled particle system from empty.
                    par.Clear();
                    par.Play();
                    // After the delay the particle object goes back to the pool and then the
                    // settlement panel opens.
                    LevelMgr.S.CallWithDelay(() =>
                    {
                        GameObjectPoolMgr.S.Recycle(breakPar);
                        UIMgr.S.OpenPanel(UIID.SettlementPanel);
                    }, 1);
                }
            }
        }

        //复活状态
        public class GameplayState_LevelRevive : GamePlayState
        {
            public override void Enter(GameplayMgr mgr)
            {
                LevelMgr.S.ReceiveLevel();
            }
        }

        //通关状态，进入下一关
        public class GameplayState_LevelPass : GamePlayState
        {
            public override void Enter(GameplayMgr mgr)
            {
                LevelMgr.S.PassLevel();
            }
        }

        //彻底失败，退出关卡的状态
        public class GameplayState_LevelOver : GamePlayState
        {
            public override void Enter(GameplayMgr mgr)
            {
                LevelMgr.S.GameOverLevel();
            }
        }

        //清算关卡状态
        public class GameplayState_LevelClean : GamePlayState
        {
            public override void Enter(GameplayMgr mgr)
            {
                LevelMgr.S.CleanLevel();
            }
        }
        #endregion
        #endregion

        #region method main
        protected void InitGamePool()
        {
            EffectContol.S.InitEffLoader();
        }

        protected void OnApplicationPauseChange(int key, params object[] args)
        {
            // args[0] is read as a bool; the time-reward check runs only when it is false.
            bool isActive = (bool)(args[0]);
            if (!isActive)
            {
                Log.i("Game Unpause.");
                CheckTimeReward();
            }
        }

        private void OnGameTimeRecord(int count)
        {
            // Shows the suggestion panel once count reaches 3, and on every later call.
            if (count >= 3)
            {
                ShowSuggestionPanel();
            }
            // Game data is saved on every call, whatever the count.
            DataClassHandler<GameData>.Save();
            var time = UnityExtensions.GetTimeStamp();
            if (m_GetTimeReward && !string.IsNullOrEmpty(time))
            {
                GameData.LastPlayTimeString = time;
            }
        }

        public void CheckTimeReward()
        {
            // With no saved timestamp the else branch runs as a first play: m_GetTimeReward
            // becomes true and the timer starts.
            var timeStr = GameData.LastPlayTimeString;
            if (!string.IsNullOrEmpty(timeStr))
            {
                // Unix epoch in UTC, so a millisecond timestamp can be turned back into a
                // DateTime.
                System.DateTime startTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);

                UIMgr.S.OpenPanel(UIID.GamingPanel);

                var time = UnityExtensions.GetTimeStamp();
                if (!string.IsNullOrEmpty(time))
                {
                    // The saved time is overwritten with now, but the old value is already held in
                    // timeStr.
                    GameData.LastPlayTimeString = time;
                    var msCurTime = long.Parse(time);
                    // msCurTime is first set to the current time, then overwritten with the saved
                    // time; if the saved string fails to parse, TryParse leaves it at 0.
                    long.TryParse(timeStr, out msCurTime);
                    var curTime = System.DateTime.UtcNow;
                    var outTime = startTime.AddMilliseconds(msCurTime);
                    // Whole minutes since the saved time; the value is only logged.
                    int min = (int)(curTime - outTime).TotalMinutes;
                    Log.i(min);
                    StartTimeRecord();
                }
                else
                {
                    // With no current timestamp available, the reward flag is cleared and play
                    // starts without the elapsed-time step.
                    m_GetTimeReward = false;
                    StartGameOffLine();
                }
            }
            else
            {
                m_GetTimeReward = true;
                StartGameOffLine();
            }
        }

        private void StartGameOffLine()
        {
            UIMgr.S.OpenPanel(UIID.GamingPanel);
            StartTimeRecord();
        }

        private void ShowSuggestionPanel()
        {
            // A missing key counts as 1, and any stored negative value stops the suggestion panel
            // from opening.
            float score = PlayerPrefs.GetFloat("record_rate_1202", 1);
            if (score < 0)
            {
                return;
            }
            UIMgr.S.OpenPanel(UIID.SuggestionPanel);
        }

        public long GetBaseRewardMoney()
        {
            return 20;
        }

        private void RecordLastPlayTime(int key, params object[] param)
        {
            // The last play time is recorded only when the focus flag in param[0] is false.
            if (!((bool)param[0]))
            {
                DataClassHandler<GameData>.data.RecordLastPlayTime();
            }
        }

        public void StartTimeRecord()
        {
            // Runs one record step at once with count 0, then posts OnGameTimeRecord to repeat on
            // a 60-unit interval.
            OnGameTimeRecord(0);
            m_GameplayTimer = Timer.S.Post2Really(OnGameTimeRecord, 60 * 1f, -1);
        }
        #endregion
    }
}
