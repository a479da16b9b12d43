/*
 * Drives whole runs of the game through text commands sent to a Session, then checks the level,
 * the gameplay state machine, the fields shown on panels and the saved data. Start and
 * StartWithFourTargets boot the scene, click the start button and wait 1.5 seconds, which leaves
 * the level in LevelPlaying. Hit is the sequence every scoring step uses: tap to fire, touch a
 * score zone, then touch the background. Targets reads the live score dictionary, so the tests
 * refer to target ids rather than to positions.
 */
using System.Linq;
using Qarth;
using SydaTia.Example;
using SydaTia.Game;
using UnityEngine;
using Xunit;

namespace SydaTia.Tests
{
    public class MainRunTests
    {
        public static Session Start(string saveFolder = null)
        {
            var session = Game.Boot(saveFolder);
            session.Run("click GameStartPanel m_StartButton");
            session.Run("wait 1.5");
            return session;
        }

        /// <summary>
        /// A first stage with four targets, found by seeding the game's random draws.
        /// </summary>
        public static Session StartWithFourTargets(string saveFolder = null)
        {
            // The loop has no upper bound. It reboots with seeds 0, 1, 2 and so on until the first
            // stage draws four targets. Seeding after Boot and before the start click makes the
            // draw repeat for the same seed.
            for (int seed = 0; ; seed++)
            {
                // Every attempt boots with the same saveFolder argument. When that argument is
                // null, Game.Boot makes a new temporary folder for each attempt.
                var session = Game.Boot(saveFolder);
                UnityEngine.Random.InitState(seed);
                session.Run("click GameStartPanel m_StartButton");
                session.Run("wait 1.5");
                if (Targets().Length == 4)
                {
                    return session;
                }
            }
        }

        /// <summary>
        /// The tap fires a shot. Touching "Score &lt;id&gt;" puts it in that target's zone, and
        /// touching ScoreBg ends the shot. Together the three steps count as one landed hit.
        /// </summary>
        public static void Hit(Session session, int target)
        {
            session.Run("tap");
            session.Run("touch Score " + target);
            session.Run("touch ScoreBg");
        }

        static int[] Targets()
        {
            // Keys are sorted in ascending order, so ids[0] is the lowest id and the last entry is
            // the highest.
            return LevelMgr.S.ScoreControl.scoreDic.Keys.OrderBy(k => k).ToArray();
        }

        /// <summary>
        /// A fresh save shows zero coins and zero bests, a ready daily gift and the icon of skin 0.
        /// The state stays LevelInit until the start button is clicked.
        /// </summary>
        [Fact]
        public void BootOpensTheStartScreen()
        {
            Game.Boot();
            var shown = Session.Show("GameStartPanel");
            Assert.Contains("GameStartPanel.m_CoinsAmount = 0", shown);
            Assert.Contains("GameStartPanel.m_BestScoreNum = 0", shown);
            Assert.Contains("GameStartPanel.m_BestComboNum = 0", shown);
            Assert.Contains("GameStartPanel.m_DailyGiftAlerm = READY!", shown);
            Assert.Contains("GameStartPanel.m_MiddleSkinIcon = Coins-150-01", shown);
            Assert.Equal(GameplayMgr.GameplayStateID.LevelInit, GameplayMgr.S.stateMachine.currentStateId);
        }

        [Fact]
        public void StartOpensStageOneWithThreeOrFourTargets()
        {
            Start();
            Assert.Null(Session.FindPanel("GameStartPanel"));
            Assert.Equal(GameplayMgr.GameplayStateID.LevelPlaying, GameplayMgr.S.stateMachine.currentStateId);
            Assert.Equal(1, LevelMgr.S.Stage);
            Assert.InRange(Targets().Length, 3, 4);
            // The ids run consecutively from 1, so three targets must be exactly 1, 2, 3.
            Assert.Equal(Enumerable.Range(1, Targets().Length), Targets());
            Assert.Contains("GamingPanel.m_StageTxt = STAGE1", Session.Show("GamingPanel"));
        }

        [Fact]
        public void TapFiresFromTheTurningShooterAndAFullTurnWithoutAShotResetsTheCombo()
        {
            var session = Start();
            var shooter = Object.FindObjectOfType<ShooterItem>();
            float before = shooter.transform.localEulerAngles.z;
            session.Run("wait 0.25");
            // The shooter's z angle changes within 0.25 seconds with no input, which shows it
            // turns on its own.
            Assert.NotEqual(before, shooter.transform.localEulerAngles.z);

            int[] ids = Targets();
            Hit(session, ids[1]);
            session.Run("tap");
            // Scene.Get reads m_BullectList by name. Single fails unless exactly one bullet
            // exists, and that bullet must sit at the shooter's GetBullect position.
            var bullet = ((System.Collections.Generic.List<BulletItem>)Scene.Get(LevelMgr.S.BullectControl, "m_BullectList")).Single();
            Assert.Equal(shooter.GetBullect.position, bullet.transform.position);
            session.Run("touch Score " + ids[0]);
            session.Run("touch ScoreBg");
            Assert.Equal(1, LevelMgr.S.Combo);
            session.Run("wait 1.5");
            // The combo is still 1 after 1.5 seconds and drops to 0 within one more second without
            // a shot.
            Assert.Equal(1, LevelMgr.S.Combo);
            session.Run("wait 1");
            Assert.Equal(0, LevelMgr.S.Combo);
        }

        [Fact]
        public void HitsScoreInComboOrderAndTheLastTargetStartsStageTwo()
        {
            var session = StartWithFourTargets();
            // The direction is recorded here so the test can check that stage two reverses it.
            int direction = LevelMgr.S.m_IsLeft;
            // Trace with ids 1 to 4: hitting 2 gives score 1 and sets the combo target to 1.
            // Hitting 1 raises the combo to 1 and wraps the target to 4. Hitting 3 instead of 4
            // resets the combo to 0. Hitting 4, the last target, starts stage two.
            Hit(session, 2);
            Assert.Equal(1, LevelMgr.S.Score);
            Assert.Equal(0, LevelMgr.S.Combo);
            Assert.Contains("comboTarget=1", Session.State());
            Hit(session, 1);
            Assert.Equal(1, LevelMgr.S.Combo);
            Assert.Contains("comboTarget=4", Session.State());
            Hit(session, 3);
            Assert.Equal(0, LevelMgr.S.Combo);
            Assert.Equal(3, LevelMgr.S.Score);
            Hit(session, 4);
            Assert.Equal(1, LevelMgr.S.Combo);
            Assert.Equal(2, LevelMgr.S.Stage);
            Assert.Equal(-direction, LevelMgr.S.m_IsLeft);
            Assert.NotEqual(0, LevelMgr.S.nowColorId);
            Assert.Contains("GamingPanel.m_StageTxt = STAGE2", Session.Show("GamingPanel"));
            session.Run("wait 1.5");
            Assert.Equal(GameplayMgr.GameplayStateID.LevelPlaying, GameplayMgr.S.stateMachine.currentStateId);
        }

        static void PlayThreeInComboThenMiss(Session session, string miss)
        {
            // Hits 3, 2, 1 in descending order build a combo of 2 and a score of 3. The final tap
            // touches the miss zone, or only the background when miss is null.
            Hit(session, 3);
            Hit(session, 2);
            Hit(session, 1);
            session.Run("tap");
            if (miss != null)
            {
                session.Run("touch " + miss);
            }
            session.Run("touch ScoreBg");
        }

        [Fact]
        public void AMissEndsTheRunAndTheSettlementShowsItsFigures()
        {
            var session = StartWithFourTargets();
            PlayThreeInComboThenMiss(session, null);
            Assert.Equal(GameplayMgr.GameplayStateID.LevelDying, GameplayMgr.S.stateMachine.currentStateId);
            Assert.Equal(3, DataClassHandler<GameData>.data.GetScore());
            Assert.Equal(2, DataClassHandler<GameData>.data.GetCombo());
            // The run ends in LevelDying with best score 3, best combo 2 and one coin. The
            // settlement panel appears only after the 1.1 second wait.
            Assert.Equal(1, PlayerInfoMgr.playerCoins);
            Assert.Null(Session.FindPanel("SettlementPanel"));
            session.Run("wait 1.1");
            var shown = Session.Show("SettlementPanel");
            Assert.Contains("SettlementPanel.m_ScoreNum = 3", shown);
            Assert.Contains("SettlementPanel.m_ComboNum = Combo: 2", shown);
            Assert.Contains("SettlementPanel.m_CurrentCoinsAmount = 1", shown);
            Assert.Contains("SettlementPanel.m_CoinsAmount = 1", shown);

            // Restart goes back to stage 1 with score 0 and reaches LevelPlaying after 1.5
            // seconds.
            session.Run("click SettlementPanel m_RestartButton");
            session.Run("wait 1.5");
            Assert.Equal(1, LevelMgr.S.Stage);
            Assert.Equal(0, LevelMgr.S.Score);
            Assert.Equal(GameplayMgr.GameplayStateID.LevelPlaying, GameplayMgr.S.stateMachine.currentStateId);
        }

        [Fact]
        public void AGameOverZoneBeforeTheBackgroundEndsTheRunAndBackShowsTheNewBest()
        {
            var session = StartWithFourTargets();
            // Touching the GameOver zone before the background also ends the run. Back then closes
            // the settlement panel, and the start screen shows the new bests.
            PlayThreeInComboThenMiss(session, "GameOver");
            session.Run("wait 1.1");
            session.Run("click SettlementPanel m_BackButton");
            Assert.Null(Session.FindPanel("SettlementPanel"));
            var shown = Session.Show("GameStartPanel");
            Assert.Contains("GameStartPanel.m_BestScoreNum = 3", shown);
            Assert.Contains("GameStartPanel.m_BestComboNum = 2", shown);
        }

        [Fact]
        public void ARunningLevelIsCleanedBeforeANewInit()
        {
            Start();
            // Calling InitLevel while playing sets the state back to LevelInit and reopens the
            // start panel. A following NextLevel leaves the state at LevelInit.
            GameplayMgr.S.InitLevel();
            Assert.Equal(GameplayMgr.GameplayStateID.LevelInit, GameplayMgr.S.stateMachine.currentStateId);
            Assert.NotNull(Session.FindPanel("GameStartPanel"));
            GameplayMgr.S.NextLevel();
            Assert.Equal(GameplayMgr.GameplayStateID.LevelInit, GameplayMgr.S.stateMachine.currentStateId);
        }

        [Fact]
        public void TheComboTargetAfterTheFirstWrapsToTheHighestId()
        {
            var session = Start();
            int[] ids = Targets();
            Hit(session, 1);
            // Hitting id 1 first makes the combo target the highest id, so the target sequence
            // wraps from 1 to the top.
            Assert.Contains("comboTarget=" + ids[ids.Length - 1], Session.State());
        }

        [Fact]
        public void ASecondStartShowsTheSavedCoinsAndBest()
        {
            string folder = Game.NewSaveFolder();
            var session = StartWithFourTargets(folder);
            PlayThreeInComboThenMiss(session, null);
            // The test waits past the 1.1 second settlement delay, then boots again on the same
            // folder. The start screen shows coins 1 and bests 3 and 2.
            session.Run("wait 1.5");
            Game.Boot(folder);
            var shown = Session.Show("GameStartPanel");
            Assert.Contains("GameStartPanel.m_CoinsAmount = 1", shown);
            Assert.Contains("GameStartPanel.m_BestScoreNum = 3", shown);
            Assert.Contains("GameStartPanel.m_BestComboNum = 2", shown);
        }
    }
}
