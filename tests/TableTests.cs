/*
 * Checks the background colour, boss and bullet theme tables after a boot: which colour ids are
 * normal, how boss colours step, what unknown ids return, which boss a stage gets and which themes
 * belong to a boss. Random choices are made repeatable by seeding UnityEngine.Random before each
 * draw.
 */
using System.Collections.Generic;
using System.Linq;
using Qarth;
using SydaTia.Game;
using Xunit;

namespace SydaTia.Tests
{
    public class TableTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test runs on a freshly booted game
        /// with its tables loaded.
        /// </summary>
        public TableTests()
        {
            Game.Boot();
        }

        [Fact]
        public void NormalColoursAreTheBosslessRowsAndTheNextOneDiffers()
        {
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, TDBackgroundColorTable.normalColorDic.Keys.OrderBy(k => k));
            // A reload of the table and its normal colours replaces them.
            TableLoader.Load(TDBackgroundColorTable.metaData);
            TDBackgroundColorTable.InitNormalScoreColorDic();
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, TDBackgroundColorTable.normalColorDic.Keys.OrderBy(k => k));
            // Each of twenty seeds draws the next normal colour after colour 2; every draw must be
            // between 0 and 4 and must not be 2.
            for (int seed = 0; seed < 20; seed++)
            {
                UnityEngine.Random.InitState(seed);
                int next = TDBackgroundColorTable.GetNextNormalColorId(2);
                Assert.InRange(next, 0, 4);
                Assert.NotEqual(2, next);
            }
        }

        [Fact]
        public void BossColoursFollowTheBossAndItsSteps()
        {
            // Boss 2 maps to colour 6, whose next step is 7, and colour 9 at step 4 gives 12.
            Assert.Equal(6, TDBackgroundColorTable.GetColorIdByBossId(2));
            Assert.Equal(7, TDBackgroundColorTable.GetNextStepBossColor(6, 2));
            Assert.Equal(12, TDBackgroundColorTable.GetNextStepBossColor(9, 4));
            Assert.Equal("C31432", TDBackgroundColorTable.GetColorById(5)[0]);
        }

        [Fact]
        public void UnknownIdsFallBackToColourOneAndBossOne()
        {
            Assert.Null(TDBackgroundColorTable.GetColorById(99));
            Assert.Equal(5, TDBackgroundColorTable.GetColorIdByBossId(99));
            Assert.Equal(0, TDBackgroundColorTable.GetBossIdByColorId(99));
            // Boss 2 has no third step: the answer is colour 1's boss (none) at step 1.
            Assert.Equal(0, TDBackgroundColorTable.GetNextStepBossColor(6, 3));
        }

        [Fact]
        public void EachBossStageRepeatsEveryTwelveStages()
        {
            Assert.Equal(1, TDBossTable.GetBossIdByStage(4).id);
            Assert.Equal(2, TDBossTable.GetBossIdByStage(8).id);
            Assert.Equal(3, TDBossTable.GetBossIdByStage(12).id);
            Assert.Equal(1, TDBossTable.GetBossIdByStage(16).id);
            // Stage 5 is not a boss stage, so no boss comes back.
            Assert.Null(TDBossTable.GetBossIdByStage(5));
        }

        [Fact]
        public void ABossWhoseSkinsAreAllUnlockedGivesWayToTheRandomPool()
        {
            // With every theme of boss 1 unlocked, stage 4 draws from bosses 4 and 5 across forty
            // seeds, and boss 1 may still appear.
            DataClassHandler<GameData>.data.m_UnlockSkinsID.AddRange(TDBullectThemeTable.GetIdByBossId(1));
            var drawn = new HashSet<int>();
            for (int seed = 0; seed < 40; seed++)
            {
                UnityEngine.Random.InitState(seed);
                drawn.Add(TDBossTable.GetBossIdByStage(4).id);
            }
            Assert.Subset(new HashSet<int> { 1, 4, 5 }, drawn);
            Assert.Contains(4, drawn);
            Assert.Contains(5, drawn);
        }

        [Fact]
        public void ThemesAreFoundByTheirBoss()
        {
            // Boss id 0 owns themes 0 to 7, and an unknown boss gives an empty list rather than
            // null.
            Assert.Equal(new List<int> { 9 }, TDBullectThemeTable.GetIdByBossId(2));
            Assert.Equal(Enumerable.Range(0, 8).ToList(), TDBullectThemeTable.GetIdByBossId(0));
            Assert.Empty(TDBullectThemeTable.GetIdByBossId(42));
        }
    }
}
