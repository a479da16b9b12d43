/*
 * Plays the game through a scripted session to reach each boss stage, beat the boss and check what
 * follows. Each test starts from MainRunTests.Start. ReachBossStage sets the stage counter one
 * short of the boss and can seed UnityEngine.Random so that the boss draw gives a chosen boss. It
 * then clears that stage by hitting every score zone, and Shoot sends session commands aimed at a
 * tagged target. AssertBeaten checks the end state after a boss falls: no score zones left, its
 * skin unlocked, the next stage playing and no logged errors.
 */
using System.Linq;
using Qarth;
using SydaTia.Example;
using SydaTia.Game;
using UnityEngine;
using Xunit;

namespace SydaTia.Tests
{
    public class BossTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test runs in a session
        /// of its own, started by the constructor.
        /// </summary>
        readonly Session m_Session;

        public BossTests()
        {
            m_Session = MainRunTests.Start();
        }

        void ClearStage()
        {
            // The keys are copied in ascending order before hitting, because each hit removes its
            // entry and changing a Dictionary while enumerating it throws. The tests assert the
            // dictionary is empty afterwards.
            foreach (int id in LevelMgr.S.ScoreControl.scoreDic.Keys.OrderBy(k => k).ToList())
            {
                MainRunTests.Hit(m_Session, id);
            }
        }

        /// <summary>
        /// Clears the current stage as the one before the given boss stage; with a boss id, the random draw of the
        /// boss stage is seeded to give that boss.
        /// </summary>
        void ReachBossStage(int stage, int bossId = 0)
        {
            // Starting one stage short makes clearing the current stage advance to the requested
            // boss stage.
            LevelMgr.S.Stage = stage - 1;
            // With bossId 0 the loop never runs and the draw is left to the current Random state.
            // Otherwise each seed is tried in turn. GetBossIdByStage consumes random numbers, so
            // on a match the same seed is set again and the game's own draw repeats the result.
            // For example, if seed 3 gives boss 4, Random ends seeded with 3.
            for (int seed = 0; bossId != 0; seed++)
            {
                UnityEngine.Random.InitState(seed);
                if (TDBossTable.GetBossIdByStage(stage).id == bossId)
                {
                    UnityEngine.Random.InitState(seed);
                    break;
                }
            }
            ClearStage();
            // Two seconds covers the intro shown on reaching a boss stage; the first test sees the
            // boss open 1.5 seconds after the intro starts.
            m_Session.Run("wait 2");
        }

        /// <summary>
        /// Passing background false leaves out the extra touch on ScoreBg; the tests that count
        /// score on a boss pass false.
        /// </summary>
        void Shoot(string tag, int n = 1, bool background = true)
        {
            m_Session.Run("tap");
            m_Session.Run("touch " + tag + " " + n);
            if (background)
            {
                m_Session.Run("touch ScoreBg");
            }
        }

        /// <summary>
        /// The score zones and the skin are checked right after the last hit. The next stage, the
        /// LevelPlaying state and the panel text are checked only after 2.5 seconds.
        /// </summary>
        void AssertBeaten(int stageAfter, int skinId)
        {
            Assert.Empty(LevelMgr.S.ScoreControl.scoreDic);
            Assert.True(SkinMgr.S.isSkinUnlockedWithID(skinId));
            m_Session.Run("wait 2.5");
            Assert.Equal(stageAfter, LevelMgr.S.Stage);
            Assert.Equal(GameplayMgr.GameplayStateID.LevelPlaying, GameplayMgr.S.stateMachine.currentStateId);
            Assert.Contains("GamingPanel.m_StageTxt = STAGE" + stageAfter, Session.Show("GamingPanel"));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void StageFourReachedByHitsPlaysTheIntroThenOpensTheStageBoss()
        {
            // Stages 1 to 3 each get a 1.5-second wait and are then cleared, which lands on stage
            // 4, the first boss stage.
            for (int stage = 1; stage < 4; stage++)
            {
                m_Session.Run("wait 1.5");
                ClearStage();
            }
            Assert.Equal(4, LevelMgr.S.Stage);
            // m_AnimObj active with no score zones yet means the intro is running; the boss zone
            // with key 1 appears only after it.
            Assert.True(((GameObject)Scene.Get(Session.FindPanel("GamingPanel"), "m_AnimObj")).activeSelf);
            Assert.Empty(LevelMgr.S.ScoreControl.scoreDic);
            m_Session.Run("wait 1.5");
            Assert.Contains("GamingPanel.m_StageTxt = BOSS:Wheel", Session.Show("GamingPanel"));
            Assert.IsType<Boss1Item>(LevelMgr.S.ScoreControl.scoreDic[1]);
            Assert.Equal(GameplayMgr.GameplayStateID.LevelPlaying, GameplayMgr.S.stateMachine.currentStateId);
        }

        [Fact]
        public void BossOneFallsAfterTenHitsOnItsScoreZone()
        {
            ReachBossStage(4);
            int score = LevelMgr.S.Score;
            for (int i = 0; i < 9; i++)
            {
                Shoot("Boss1", 1, false);
            }
            Assert.Single(LevelMgr.S.ScoreControl.scoreDic);
            Shoot("Boss1", 1, false);
            // Ten hits, and one more point as the boss leaves (RemoveScore checks the combo too).
            Assert.Equal(score + 11, LevelMgr.S.Score);
            AssertBeaten(5, 8);
        }

        [Fact]
        public void BossTwoComesBackOnceWithTheOtherDirectionAndItsSecondColour()
        {
            ReachBossStage(8);
            Assert.IsType<Boss2Item>(LevelMgr.S.ScoreControl.scoreDic[1]);
            // m_IsLeft holds the turning direction as a sign, and five hits on Boss2 negate it.
            int direction = LevelMgr.S.m_IsLeft;
            for (int i = 0; i < 5; i++)
            {
                Shoot("Boss2");
            }
            Assert.Equal(-direction, LevelMgr.S.m_IsLeft);
            m_Session.Run("wait 1");
            // The expected bottom colour is the first entry of the colour row that
            // GetNextStepBossColor(6, 2) picks, converted from its hex string.
            string bottom = TDBackgroundColorTable.GetColorById(TDBackgroundColorTable.GetNextStepBossColor(6, 2))[0];
            Assert.Equal(bottom.String2ColorHex(), BGColorTool.S.bottomColor);
            Assert.Single(LevelMgr.S.ScoreControl.scoreDic);
            for (int i = 0; i < 5; i++)
            {
                Shoot("Boss2");
            }
            AssertBeaten(9, 9);
        }

        [Fact]
        public void BossThreeFallsWhenItsThreePartsAreHit()
        {
            ReachBossStage(12);
            int score = LevelMgr.S.Score;
            // Hitting part 2 twice scores once. Parts 1 and 3 then add one each, and the boss's
            // removal adds one more: 1 + 1 + 1 + 1 = 4.
            Shoot("Boss3", 2, false);
            Shoot("Boss3", 2, false);
            Assert.Equal(score + 1, LevelMgr.S.Score);
            Shoot("Boss3", 1, false);
            Shoot("Boss3", 3, false);
            Assert.Equal(score + 4, LevelMgr.S.Score);
            AssertBeaten(13, 10);
        }

        void UnlockBossOneSkins()
        {
            foreach (int id in TDBullectThemeTable.GetIdByBossId(1))
            {
                SkinMgr.S.AddCurrentUnlockedBossSkins(id);
            }
        }

        [Fact]
        public void BossFourFallsAfterItsMonstersFourSteps()
        {
            // The stage-16 boss draw is made with boss one's theme skins already counted as
            // unlocked.
            UnlockBossOneSkins();
            ReachBossStage(16, 4);
            var monster = Object.FindObjectOfType<Boss4Monster>();
            // Each of the first three hits moves the monster's skin one step, from spider_1 to
            // spider_4; the fourth hit beats the boss.
            Assert.Equal("spider_1", monster.CurAnim.Skin);
            for (int step = 2; step <= 4; step++)
            {
                Shoot("Monster", 1, false);
                Assert.Equal("spider_" + step, monster.CurAnim.Skin);
            }
            Shoot("Monster", 1, false);
            AssertBeaten(17, 11);
        }

        [Fact]
        public void BossFourEndsTheRunWhenItsOpeningReachesHalfATurn()
        {
            UnlockBossOneSkins();
            ReachBossStage(16, 4);
            // Fifteen seconds pass in all, with one shot on Boss4. The run is still LevelPlaying
            // at ten seconds and LevelDying at fifteen, and the settlement panel appears 1.1
            // seconds after that.
            m_Session.Run("wait 6");
            Shoot("Boss4");
            m_Session.Run("wait 4");
            Assert.Equal(GameplayMgr.GameplayStateID.LevelPlaying, GameplayMgr.S.stateMachine.currentStateId);
            m_Session.Run("wait 5");
            Assert.Equal(GameplayMgr.GameplayStateID.LevelDying, GameplayMgr.S.stateMachine.currentStateId);
            m_Session.Run("wait 1.1");
            Assert.NotNull(Session.FindPanel("SettlementPanel"));
        }

        [Fact]
        public void BossFiveFallsWhenBothHalvesCloseInEachOfItsFourSteps()
        {
            UnlockBossOneSkins();
            ReachBossStage(16, 5);
            var boss = (Boss5Item)LevelMgr.S.ScoreControl.scoreDic[1];
            // Each step takes two touches on target 1 and one on target 2, then 0.6 seconds for
            // the halves to close before the step counter advances. After the fourth step the boss
            // is beaten.
            for (int step = 1; step <= 4; step++)
            {
                Assert.Equal(step, boss.step);
                Shoot("Boss5", 1);
                Shoot("Boss5", 1);
                Shoot("Boss5", 2);
                m_Session.Run("wait 0.6");
            }
            AssertBeaten(17, 12);
        }

        [Fact]
        public void TheSettlementShowsTheUnlockedBossSkin()
        {
            ReachBossStage(4);
            for (int i = 0; i < 10; i++)
            {
                Shoot("Boss1", 1, false);
            }
            // After boss one falls, a 2.5-second wait, a tap with only the background touched and
            // another 1.1 seconds bring up the unlock tip. Closing it leaves the settlement panel
            // open.
            m_Session.Run("wait 2.5");
            m_Session.Run("tap");
            m_Session.Run("touch ScoreBg");
            m_Session.Run("wait 1.1");
            var shown = Session.Show("UnLockTipsPanel");
            Assert.Contains("UnLockTipsPanel.m_SkinIcon = Boss-150-01", shown);
            Assert.Contains("UnLockTipsPanel.m_BossName = Wheel", shown);
            m_Session.Run("click UnLockTipsPanel m_CloseButton");
            Assert.Null(Session.FindPanel("UnLockTipsPanel"));
            Assert.NotNull(Session.FindPanel("SettlementPanel"));
        }
    }
}
