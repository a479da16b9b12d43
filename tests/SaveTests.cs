/*
 * Checks the saved-data rules and how skins are grouped. Each class boots in its constructor, and
 * xUnit creates a new instance for every test, so each test starts on a new temporary save folder.
 */
using System.Collections.Generic;
using Qarth;
using SydaTia.Game;
using Xunit;

namespace SydaTia.Tests
{
    public class SaveTests
    {
        public SaveTests()
        {
            Game.Boot();
        }

        [Fact]
        public void LastPlayTimeKeepsTheLargerValue()
        {
            GameData.LastPlayTimeString = "100";
            // Setting "50" after "100" has no effect because it is smaller, while "200" replaces
            // the stored value.
            GameData.LastPlayTimeString = "50";
            Assert.Equal("100", GameData.LastPlayTimeString);
            GameData.LastPlayTimeString = "200";
            Assert.Equal("200", GameData.LastPlayTimeString);
        }

        [Fact]
        public void BestScoreAndComboOnlyRise()
        {
            var data = DataClassHandler<GameData>.data;
            data.SetScore(10);
            data.SetScore(5);
            data.SetCombo(7);
            data.SetCombo(3);
            // Lower values passed to SetScore and SetCombo are ignored, so the stored values are
            // the maximums, 10 and 7.
            Assert.Equal(10, data.GetScore());
            Assert.Equal(7, data.GetCombo());
        }

        [Fact]
        public void AFreshSaveUnlocksSkinZeroAndFillsTheAdCounters()
        {
            var data = DataClassHandler<GameData>.data;
            // A fresh save unlocks only skin 0, starts both ad counters at 4 and selects skin 0.
            Assert.Equal(new List<int> { 0 }, data.m_UnlockSkinsID);
            Assert.Equal(new List<int> { 4, 4 }, data.m_UnlockADSkinsNum);
            Assert.Equal(0, data.m_CurrentUsedSkinID);
        }
    }

    public class SkinMgrTests
    {
        public SkinMgrTests()
        {
            Game.Boot();
        }

        [Fact]
        public void SkinsAreGroupedByTheirType()
        {
            Assert.Equal(6, SkinMgr.S.SkinsDic[SkinType.Coins1].Count);
            Assert.Equal(2, SkinMgr.S.SkinsDic[SkinType.AD4].Count);
            Assert.Equal(5, SkinMgr.S.SkinsDic[SkinType.Boss].Count);
            // Coins1 reports 1/6 because skin 0 is unlocked in a fresh save.
            Assert.Equal("1/6", SkinMgr.S.GetProgress(SkinType.Coins1));
            Assert.Equal("0/5", SkinMgr.S.GetProgress(SkinType.Boss));
        }

        [Fact]
        public void AnAdSkinUnlocksWhenItsCounterReachesZero()
        {
            // Skin 6 starts from an ad counter of 4. Three calls leave 1, and the fourth unlocks
            // the skin, selects it and raises AD4 progress to 1/2.
            for (int i = 0; i < 3; i++)
            {
                SkinMgr.S.UnlockThemeWithID(6);
            }
            Assert.False(SkinMgr.S.isSkinUnlockedWithID(6));
            Assert.Equal(1, SkinMgr.S.GetADUnlcokSkinsNum(6));
            SkinMgr.S.UnlockThemeWithID(6);
            Assert.True(SkinMgr.S.isSkinUnlockedWithID(6));
            Assert.Equal(6, SkinMgr.S.GetCurrentUsedSkinID());
            Assert.Equal("1/2", SkinMgr.S.GetProgress(SkinType.AD4));
        }

        [Fact]
        public void TheIconNameDropsThePrefixAndInsertsTheSize()
        {
            // Id 0 maps to Coins-150-01 and id 10 maps to Boss-150-03, with 150 between the type
            // and the two-digit index.
            Assert.Equal("Coins-150-01", SkinMgr.S.GetIconStringWithID(0));
            Assert.Equal("Boss-150-03", SkinMgr.S.GetIconStringWithID(10));
        }
    }
}
