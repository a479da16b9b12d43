/*
 * A singleton that runs level flow: it keeps score, combo and stage counters, picks boss or normal
 * stages, and broadcasts lifecycle events to every LevelComponment. InitLevel must come first,
 * because it allocates the loader and binds components. StartLevel then resets counters, PlayLevel
 * forwards each frame, and CreateStage advances to the next stage. Every stage number divisible by
 * four is a boss stage. The first death opens the revive panel, and a second death in the same run
 * ends the game.
 */
using UnityEngine;
using Qarth;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;

namespace SydaTia.Game
{
    public class LevelMgr : TMonoSingleton<LevelMgr>
    {
        [SerializeField]
        private LevelComponment[] m_LevelComponment;
        [SerializeField]
        BullectControl m_BullectControl;
        [SerializeField]
        ScoreBgControl m_ScoreBgControl;
        [SerializeField]
        ShooterControl m_ShooterControl;
        [SerializeField]
        ScoreControl m_ScoreControl;

        Dictionary<int, string[]> m_ColorDic = new Dictionary<int, string[]>();
        /// <summary>
        /// -1 before the first stage. Stage 1 forces it to 0, and later normal stages step through
        /// the normal colour sequence.
        /// </summary>
        int m_NowColorId = -1;

        /// <summary>
        /// A direction sign, 1 or -1, flipped by Reverse and read by ScoreItem to mirror rotations.
        /// </summary>
        public int m_IsLeft = 1;
        int m_Stage;
        int m_Score;
        ResLoader m_Loader;
        int m_Combo;
        int m_MaxCombo;
        int m_TotalCombo;
        /// <summary>
        /// Counts game overs since the last ad that was both shown and rewarded.
        /// </summary>
        int m_InnerAd = 0;
        /// <summary>
        /// The combo effect currently attached to the bullet. It is recycled whenever the combo
        /// breaks, resets or the run ends.
        /// </summary>
        GameObject m_ParticleObj;
        /// <summary>
        /// Deaths in the current run; ResetValues clears it, but reviving does not.
        /// </summary>
        int m_DiedTime;
        /// <summary>
        /// -1 when no daily gift countdown is running.
        /// </summary>
        int m_DialyGiftTimerID = -1;

        /// <summary>
        /// Non-null only while a boss stage is active; it decides whether the next stage change
        /// plays the boss-end transition.
        /// </summary>
        TDBoss boss;

        #region Properties
        public BullectControl BullectControl { get { return m_BullectControl; } }
        public ScoreBgControl ScoreBgControl { get { return m_ScoreBgControl; } }
        public ShooterControl ShooterControl { get { return m_ShooterControl; } }
        public ScoreControl ScoreControl { get { return m_ScoreControl; } }

        public int Score
        {
            get
            {
                return m_Score;
            }
            set
            {
                m_Score = value;
            }
        }

        public int Stage
        {
            get
            {
                return m_Stage;
            }
            set
            {
                m_Stage = value;
            }
        }

        public ResLoader Loader
        {
            get
            {
                return m_Loader;
            }
        }

        public int TotalCombo
        {
            get
            {
                return m_TotalCombo;
            }
        }

        public int Combo
        {
            get
            {
                return m_Combo;
            }
            set
            {
                m_Combo = value;
            }
        }

        public int MaxCombo
        {
            get
            {
                return m_MaxCombo;
            }
            set
            {
                m_MaxCombo = value;
            }
        }

        public int nowColorId
        {
            get { return m_NowColorId; }
        }
        #endregion


        #region Init
        public void Init()
        {
            ResetValues();
            // A new loader is allocated on every Init call.
            m_Loader = ResLoader.Allocate("tmp");

            // Replaces the empty dictionary created at the field declaration.
            m_ColorDic = TDBackgroundColorTable.normalColorDic;
        }

        public void RegisterTouchEvent()
        {
            EasyTouch.On_TouchStart += On_TouchStart;
        }

        public void RemoveTouchEvent()
        {
            EasyTouch.On_TouchStart -= On_TouchStart;
        }

        private void On_TouchStart(Gesture ges)
        {
            //非UI上才射击
            if (ges.isOverGui)
            {
                // Touches over UI are ignored, so pressing buttons never fires a shot.
                return;
            }

            ShooterControl.Shoot();
        }
        #endregion

        #region Score

        /// <summary>
        /// Every call adds one point, hit or miss. A hit raises the combo and replays the star
        /// effect, and a miss clears both. The combo sound pitch is 1 + combo/10, clamped: combo 5
        /// gives 1.5, and combo 10 or more caps at 2.
        /// </summary>
        public void CheckCombo(bool isCombo = true)
        {
            AudioMgr.S.PlaySoundShoot(TDConstTable.QueryString(ConstType.NORMAL_HIT));
            m_Score += 1;
            EventSystem.S.Send(EventID.OnScoreChange, m_Score);
            if (isCombo)  //攻击打中
            {
                m_Combo++;
                m_TotalCombo++;
                var id = AudioMgr.S.PlaySoundShoot(TDConstTable.QueryString(ConstType.COMBO_HIT));
                AudioMgr.S.SetPitch(id, 1f + Mathf.Clamp01(m_Combo / 10f));
                if (m_Combo > m_MaxCombo)
                {
                    m_MaxCombo = m_Combo;
                }
                // The previous effect is recycled and a new one is chosen for the current combo
                // tier on every hit.
                m_ParticleObj = AllocateEffectShooter(m_ParticleObj, ShooterControl.GetBullectPos());
            }
            else
            {
                if (m_ParticleObj != null)
                {
                    GameObjectPoolMgr.S.Recycle(m_ParticleObj);
                    m_ParticleObj = null;
                }
                m_Combo = 0;
            }

            EventSystem.S.Send(EventID.ShowCombo, m_Combo);
        }

        /// <summary>
        /// Recycles nowObj, then allocates by combo tier: 4 to 7 gives a yellow star, 8 to 11 a
        /// red-green star, 12 or more a bomb. The ranges do not overlap, so at most one object is
        /// allocated, and a combo of 3 or less returns null.
        /// </summary>
        public GameObject AllocateEffectShooter(GameObject nowObj, Transform parent)
        {
            if (nowObj != null)
            {
                GameObjectPoolMgr.S.Recycle(nowObj);
            }
            nowObj = null;
            //特效
            if (m_Combo > 3 && m_Combo < 8)
            {
                nowObj = GameObjectPoolMgr.S.Allocate("Effect_Star");
                nowObj.transform.SetParent(parent);
                nowObj.transform.localPosition = Vector3.zero;
                var newMain = nowObj.transform.GetComponent<ParticleSystem>().main;
                // The main module returned by a ParticleSystem is a handle to the system, so
                // setting startColor on the copy changes the effect itself.
                newMain.startColor = new ParticleSystem.MinMaxGradient(Color.yellow);
            }
            //特效2
            if (m_Combo >= 8 && m_Combo < 12)
            {
                nowObj = GameObjectPoolMgr.S.Allocate("Effect_Star");
                nowObj.transform.SetParent(parent);
                nowObj.transform.localPosition = Vector3.zero;
                var newMain = nowObj.transform.GetComponent<ParticleSystem>().main;
                newMain.startColor = new ParticleSystem.MinMaxGradient(Color.red, Color.green);
            }
            //到极限
            if (m_Combo >= 12)
            {
                nowObj = GameObjectPoolMgr.S.Allocate("Effect_Bomb");
                nowObj.transform.SetParent(parent);
                nowObj.transform.localPosition = Vector3.zero;
            }
            return nowObj;
        }
        #endregion

        #region Timer
        public void StartDailyGiftTimer()
        {
            // Six hours, or 21600 seconds, is set only when the stored countdown has run out, so
            // an unfinished countdown resumes instead of restarting.
            if (DataClassHandler<GameData>.data.m_DailyGiftTimer <= 0)
            {
                DataClassHandler<GameData>.data.m_DailyGiftTimer = 60 * 60 * 6;
            }
            EventSystem.S.Send(EventID.OnDailyGiftTimerCutDown);
            m_DialyGiftTimerID = Timer.S.Post2Really(index =>
            {
                DataClassHandler<GameData>.data.CutDownDailyGiftTimer();
                EventSystem.S.Send(EventID.OnDailyGiftTimerCutDown);
                if (DataClassHandler<GameData>.data.GetDailyGiftTimer() <= 0)
                {
                    // The callback cancels its own timer once the stored countdown reaches zero
                    // and marks that none is running.
                    Timer.S.Cancel(m_DialyGiftTimerID);
                    m_DialyGiftTimerID = -1;
                }
            }, 1, -1);
        }
        #endregion

        public void Reverse()
        {
            m_IsLeft *= -1;
        }

        #region Over Revive
        /// <summary>
        /// 游戏结束
        /// </summary>
        public void GameOver()
        {
            DataAnalysisMgr.S.LevelFailed(m_Stage.ToString(), string.Empty);

            if (TSingleton<Setting>.S.isBuzzerAble)
                TSingleton<UtilityMgr>.S.Vibrate();
            // 广告
            m_InnerAd++;

            // From the third game over on, an interstitial is requested. The counter resets only
            // when the ad is both shown and rewarded, so until then every game over requests
            // another.
            if(m_InnerAd > 2)
            {
                AdDisplayer.Builder().SetForceShow(false).SetPlacementID(Define.RESTART_INTER)
                        .SetOnAdShowResultCallback(OnAdComplete).Show("Restart_Inter");
            }

            DataClassHandler<GameData>.data.SetCombo(m_MaxCombo);
            DataClassHandler<GameData>.data.SetScore(m_Score);
            // Integer division: a total combo of 7 awards 3 coins.
            DataClassHandler<GameData>.data.AddCoin(m_TotalCombo / 2);
            if (m_ParticleObj != null)
            {
                GameObjectPoolMgr.S.Recycle(m_ParticleObj);
                m_ParticleObj = null;
            }
        }

        void OnAdComplete(bool isShowSuccess, bool isRewardSuccess, string rewardID)
        {
            if (isShowSuccess && isRewardSuccess)
            {
                m_InnerAd = 0;
            }
        }

        public void ResetCombo()
        {
            m_Combo = 0;
            m_ScoreControl.ResetCombo();
            if (m_ParticleObj != null)
            {
                GameObjectPoolMgr.S.Recycle(m_ParticleObj);
                m_ParticleObj = null;
            }
            EventSystem.S.Send(EventID.ShowCombo, m_Combo);
        }

        private void ResetValues()
        {
            m_IsLeft = 1;
            m_Stage = 0;
            m_Score = 0;
            m_Combo = 0;
            m_MaxCombo = 0;
            m_DiedTime = 0;
            boss = null;
            m_TotalCombo = 0;
        }
        #endregion


        #region Override
        public void InitLevel()
        {
            Init();
            // Falls back to components on the same GameObject when none were assigned in the
            // inspector.
            if (this.m_LevelComponment == null || this.m_LevelComponment.Length == 0)
            {
                this.m_LevelComponment = base.GetComponents<LevelComponment>();
            }
            foreach(var component in this.m_LevelComponment)
            {
                // Gives each component a back-reference before any lifecycle event reaches it.
                component.levelMgr = this;
            }
            var id = AudioMgr.S.PlayBg(TDConstTable.QueryString(ConstType.BGM_MAIN), true);
            AudioMgr.S.SetVolume(id, 0.8f);
        }
        public void StartLevel()
        {
            // Stage returns to 0 here, so the first stage created afterwards becomes stage 1.
            ResetValues();
            if (m_ParticleObj != null)
            {
                GameObjectPoolMgr.S.Recycle(m_ParticleObj);
                m_ParticleObj = null;
            }
            for (int i = 0; i < this.m_LevelComponment.Length; i++)
            {
                this.m_LevelComponment[i].OnLevelStart();
            }
            EventSystem.S.Send(EventID.OnScoreChange, m_Score);
            GameplayMgr.S.CreateStage();
        }
        public void PlayLevel(float dt)
        {
            for (int i = 0; i < this.m_LevelComponment.Length; i++)
            {
                this.m_LevelComponment[i].OnLevelPlaying(dt);
            }
        }
        public void CreateStage()
        {
            //上报关卡内容
            if (m_Stage > 0)
            {
                // Skipped at stage 0, so the first stage creation reports no completion.
                DataAnalysisMgr.S.LevelComplate(m_Stage.ToString());
            }

            // When a boss stage is ending, components get the dying event and the next stage is
            // created only after the boss-end animation calls back.
            if (CheckBossBullect())
            {
                for (int i = 0; i < this.m_LevelComponment.Length; i++)
                {
                    this.m_LevelComponment[i].OnLevelDying();
                }

                //播放过渡特效
                var gamingPanel = UIMgr.S.FindPanel<UIID>(UIID.GamingPanel) as GamingPanel;
                gamingPanel.PlayBossEndAnim(EndStageCallBack);
            }
            else
            {
                EndStageCallBack();
            }
        }

        private void EndStageCallBack()
        {
            // The stage is incremented before it is built, so creation from stage 0 builds stage
            // 1.
            m_Stage++;
            CreateStageById(m_Stage);

            //埋点
            DataAnalysisMgr.S.LevelBegin(m_Stage.ToString());
        }

        /// <summary>
        /// When a boss was active, unlocks only the first bullet skin tied to that boss that is
        /// still locked. It returns true whenever a boss was active, even if every skin was already
        /// unlocked.
        /// </summary>
        bool CheckBossBullect()
        {
            if (boss != null)
            {
                var bullectIds = TDBullectThemeTable.GetIdByBossId(boss.id);
                for (int i = 0; i < bullectIds.Count; i++)
                {
                    if (!SkinMgr.S.isSkinUnlockedWithID(bullectIds[i]))
                    {
                        SkinMgr.S.AddCurrentUnlockedBossSkins(bullectIds[i]);
                        break;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public void CreateStageById(int stage, TDBoss reviveBoss = null)
        {
            // Stages 4, 8, 12 and so on are boss stages; all others are normal.
            if (stage % 4 == 0)
            {
                for (int i = 0; i < this.m_LevelComponment.Length; i++)
                {
                    this.m_LevelComponment[i].OnLevelDying();
                }
                // On revive, the boss already held in the field is kept rather than looked up
                // again.
                if (reviveBoss == null)
                {
                    boss = TDBossTable.GetBossIdByStage(m_Stage);
                }
                m_NowColorId = TDBackgroundColorTable.GetColorIdByBossId(boss.id);
                var gamingPanel = UIMgr.S.FindPanel<UIID>(UIID.GamingPanel) as GamingPanel;
                gamingPanel.PlayBossStartAnim(CreateStageCallBack);
            }
            else
            {

                // Normal stages advance the colour sequence and clear the boss, so the next stage
                // change skips the boss-end transition.
                m_NowColorId = TDBackgroundColorTable.GetNextNormalColorId(m_NowColorId);
                boss = null;
                CreateStageCallBack();
            }
        }

        public void CreateStageCallBack()
        {
            // Stage 1 always starts with colour 0 and no boss, overriding the colour derived from
            // the initial -1.
            if (m_Stage == 1)
            {
                m_NowColorId = 0;
                boss = null;
            }

            for (int i = 0; i < this.m_LevelComponment.Length; i++)
            {
                this.m_LevelComponment[i].OnCreateStage(m_NowColorId, boss);
            }

            // The event carries the stage, the colour id, and the boss name, or an empty string on
            // normal stages.
            EventSystem.S.Send(EventID.OnStageChange, m_Stage, m_NowColorId, boss != null ? boss.bossName : string.Empty);
        }

        public void DyingLevel()
        {
            // First death: explosion, then the revive panel after one second. Second death: game
            // over immediately, then the settlement panel after one second. In both cases the
            // pooled explosion is recycled in the delayed callback.
            m_DiedTime++;

            if (m_DiedTime > 1)
            {
                GameOverLevel();

                // 播放爆炸特效
                var particle = GameObjectPoolMgr.S.Allocate("RingBreakPar3");
                particle.transform.SetParent(GameplayMgr.S.transform);
                var ps = particle.GetComponent<ParticleSystem>();

                // Clearing before playing restarts a reused pooled particle system from a clean
                // state.
                ps.Clear();
                ps.Play();

                this.CallWithDelay(() =>
                {
                    GameObjectPoolMgr.S.Recycle(particle);
                    UIMgr.S.OpenPanel(UIID.SettlementPanel);
                }, 1f);
            }
            else
            {
                // 播放爆炸特效
                var particle = GameObjectPoolMgr.S.Allocate("RingBreakPar3");
                particle.transform.SetParent(GameplayMgr.S.transform);
                var ps = particle.GetComponent<ParticleSystem>();

                ps.Clear();
                ps.Play();

                this.CallWithDelay(() =>
                {
                    GameObjectPoolMgr.S.Recycle(particle);
                    UIMgr.S.OpenPanel(UIID.DyingPanel);

                }, 1f);


                // Only this branch sends the dying event; the game-over branch sends the over
                // event through GameOverLevel.
                for (int i = 0; i < this.m_LevelComponment.Length; i++)
                {
                    this.m_LevelComponment[i].OnLevelDying();
                }
            }
        }

        public void GameOverLevel()
        {
            GameOver();
            for (int i = 0; i < this.m_LevelComponment.Length; i++)
            {
                this.m_LevelComponment[i].OnLevelOver();
            }
        }

        public void ReceiveLevel()
        {
            // A revive rebuilds the current stage without incrementing it and clears the combo.
            // m_DiedTime is left as is, so the next death ends the run.
            m_Combo = 0;
            if (m_ParticleObj != null)
            {
                GameObjectPoolMgr.S.Recycle(m_ParticleObj);
                m_ParticleObj = null;
            }
            CreateStageById(m_Stage, boss);
            // Components receive the revive event after the stage has been rebuilt.
            for (int i = 0; i < this.m_LevelComponment.Length; i++)
            {
                this.m_LevelComponment[i].OnLevelRevive();
            }
            EventSystem.S.Send(EventID.ShowCombo, m_Combo);
        }
        public void PassLevel()
        {
            for (int i = 0; i < this.m_LevelComponment.Length; i++)
            {
                this.m_LevelComponment[i].OnLevelPass();
            }
        }
        public void CleanLevel()
        {
            for (int i = 0; i < this.m_LevelComponment.Length; i++)
            {
                this.m_LevelComponment[i].OnLevelClean();
            }
        }
        #endregion Override
    }
}
