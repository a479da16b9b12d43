/*
 * Drives the example game through Session commands such as click, toggle, swipe, cell, wait, key,
 * focus and pause, then checks the start, settings, skin shop, daily gift, dying, settlement and
 * rate-prompt panels. It checks them through their printed fields, their active state and the
 * saved GameData. Each test boots its own game, and some boot into a fresh save folder so that a
 * second Game.Boot on that folder reads back what the first one wrote. Run-based tests reuse
 * MainRunTests to start a run and hit targets, and they force a miss with a tap followed by a
 * touch on the score background. Extra Session objects writing into a StringWriter capture the
 * messages printed for refused commands, while panels are looked up through the static Session and
 * Scene members.
 */
using System;
using System.IO;
using System.Linq;
using Qarth;
using SydaTia.Example;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// The screens around the run: settings, skin shop, daily gift, revive, settlement, rate prompt and focus,
    /// played through the example's session commands.
    /// </summary>
    public class ScreenTests
    {
        /// <summary>
        /// Read through the handler on every access rather than cached, so it reflects whatever the
        /// latest Game.Boot loaded.
        /// </summary>
        static GameData Data
        {
            get { return DataClassHandler<GameData>.data; }
        }

        /// <summary>The value `show PANEL` prints for a field, without the "(hidden)" mark.</summary>
        static string Shown(string panel, string field)
        {
            // Single throws when the panel prints no line starting with "panel.field = ", or more
            // than one, so a missing field fails the test; for example "SkinPanel.m_ProgressAmount
            // = 1/6" yields "1/6".
            string prefix = panel + "." + field + " = ";
            string line = Session.Show(panel).Single(l => l.StartsWith(prefix, StringComparison.Ordinal));
            // Dropping the mark lets callers compare values of inactive objects too; whether an
            // object is shown is checked separately by Visible.
            return line.Substring(prefix.Length).Replace(" (hidden)", "");
        }

        /// <summary>
        /// Takes the field straight from the panel object, which may be a GameObject or any
        /// Component; activeInHierarchy is false when the object or any of its parents is inactive.
        /// </summary>
        static bool Visible(string panel, string field)
        {
            object value = Scene.Get(Session.FindPanel(panel), field);
            // A value that is neither a GameObject nor a Component makes the cast throw.
            var go = value as GameObject ?? ((Component)value).gameObject;
            return go.activeInHierarchy;
        }

        static string Clock(int seconds)
        {
            // Builds the countdown text without zero padding: 21599 seconds gives 5:59:59, and
            // 21600 gives 6:0:0.
            return string.Format("{0}:{1}:{2}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
        }

        /// <summary>
        /// A tap followed by a touch on the score background counts as a miss in these tests, which
        /// moves the run into its dying state.
        /// </summary>
        static void Miss(Session session)
        {
            session.Run("tap");
            session.Run("touch ScoreBg");
        }

        static Session ReachStageThree()
        {
            // Clears stage one's four targets in the order 3, 2, 1, 4, then hits whatever targets
            // stage two placed in scoreDic.
            var session = MainRunTests.StartWithFourTargets();
            foreach (int id in new[] { 3, 2, 1, 4 })
            {
                MainRunTests.Hit(session, id);
            }
            // The 1.5 second wait lets the stage change finish before the next targets are read.
            session.Run("wait 1.5");
            // ToList takes a snapshot of the keys, so the loop is unaffected if a hit changes the
            // dictionary.
            foreach (int id in LevelMgr.S.ScoreControl.scoreDic.Keys.ToList())
            {
                MainRunTests.Hit(session, id);
            }
            session.Run("wait 1.5");
            // Fails here if the route no longer reaches stage three, before any caller depends on
            // it.
            Assert.Equal(3, LevelMgr.S.Stage);
            return session;
        }

        // ---- Settings ----

        [Fact]
        public void EachSettingToggleWritesItsSettingAndLabelAndIsReadBackOnTheNextOpen()
        {
            // A dedicated save folder lets the restart later in this test read back what this
            // session saved.
            string folder = Game.NewSaveFolder();
            var session = Game.Boot(folder);
            session.Run("click GameStartPanel m_SettingButton");
            // A fresh save starts with sound on and its label shown.
            Assert.Equal("on", Shown("SettingPanelNew", "m_SoundToggle"));
            Assert.True(Visible("SettingPanelNew", "m_SoundToggleText"));

            // Each toggle sets its manager's flag at once, with no close or save step needed
            // before the asserts.
            session.Run("toggle SettingPanelNew m_SoundToggle off");
            session.Run("toggle SettingPanelNew m_MusicToggle off");
            session.Run("toggle SettingPanelNew m_VibrationToggle off");
            Assert.False(AudioMgr.S.isSoundEnable);
            Assert.False(AudioMgr.S.isMusicEnable);
            Assert.False(Setting.S.isBuzzerAble);
            // Each label follows its toggle, so turning a setting off hides its text.
            Assert.False(Visible("SettingPanelNew", "m_SoundToggleText"));
            Assert.False(Visible("SettingPanelNew", "m_MusicToggleText"));
            Assert.False(Visible("SettingPanelNew", "m_VibrationToggleText"));

            session.Run("toggle SettingPanelNew m_MusicToggle on");
            Assert.True(AudioMgr.S.isMusicEnable);
            Assert.True(Visible("SettingPanelNew", "m_MusicToggleText"));
            session.Run("click SettingPanelNew m_CloseButtonl");
            Assert.Null(Session.FindPanel("SettingPanelNew"));

            // The next open, in this program and after a restart, shows what was saved.
            foreach (bool restart in new[] { false, true })
            {
                // False reuses the running session and true boots again from the same folder, so
                // both the in-memory state and the saved file are checked.
                var next = restart ? Game.Boot(folder) : session;
                next.Run("click GameStartPanel m_SettingButton");
                Assert.Equal("off", Shown("SettingPanelNew", "m_SoundToggle"));
                Assert.Equal("on", Shown("SettingPanelNew", "m_MusicToggle"));
                Assert.Equal("off", Shown("SettingPanelNew", "m_VibrationToggle"));
                Assert.False(Visible("SettingPanelNew", "m_SoundToggleText"));
                Assert.True(Visible("SettingPanelNew", "m_MusicToggleText"));
                Assert.False(Visible("SettingPanelNew", "m_VibrationToggleText"));
                // The back key closes it too.
                next.Run("key escape");
                Assert.Null(Session.FindPanel("SettingPanelNew"));
            }
        }

        // ---- Skin shop ----

        static SkinCell Cell(int page, int index)
        {
            // Each page of the grid list is a cell root; index picks a child of that root, and the
            // SkinCell on that child is returned.
            var list = (UGridListView)Scene.Get(Session.FindPanel("SkinPanel"), "m_ListView");
            return list.GetCellRootByIndex(page).GetChild(index).GetComponent<SkinCell>();
        }

        static string TopIconShader()
        {
            return ((Image)Scene.Get(Session.FindPanel("SkinPanel"), "m_TopSkinIcon")).material.shader.name;
        }

        static void AssertPage(string title, string progress, bool coinButtons, string progressName)
        {
            Assert.Equal(title, Shown("SkinPanel", "m_MiddleTitle"));
            Assert.Equal(progress, Shown("SkinPanel", "m_ProgressAmount"));
            Assert.Equal(coinButtons, Visible("SkinPanel", "m_RandomPurchButton"));
            Assert.Equal(coinButtons, Visible("SkinPanel", "m_ADCoinsButton"));
            Assert.Equal(!coinButtons, Visible("SkinPanel", "m_ProgressGroup"));
            if (progressName != null)
            {
                Assert.Equal(progressName, Shown("SkinPanel", "m_ProgressName"));
            }
        }

        [Fact]
        public void TheShopOpensOnTheCurrentSkinsPageAndSwipesChangeThePage()
        {
            var session = Game.Boot();
            session.Run("click GameStartPanel m_SkinButton");
            // The starting skin is on page 0, so the shop opens there with one of the six coin
            // skins unlocked.
            AssertPage("GET FOR COINS", "1/6", true, null);
            Assert.False(Visible("SkinPanel", "m_RandomPurchMask"));
            // Swiping right on the first page keeps it, and swiping left on the last page also
            // keeps it.
            session.Run("swipe right");
            AssertPage("GET FOR COINS", "1/6", true, null);

            session.Run("swipe left");
            AssertPage("WATCH VEDIO", "0/2", false, "BULLEDTS UNLOCKED");
            session.Run("swipe left");
            AssertPage("BOSS BULLETS", "0/5", false, "BOSSES DEFEATED");
            session.Run("swipe left");
            AssertPage("BOSS BULLETS", "0/5", false, "BOSSES DEFEATED");
            session.Run("swipe right");
            AssertPage("WATCH VEDIO", "0/2", false, "BULLEDTS UNLOCKED");
        }

        [Fact]
        public void AClickOnAnUnlockedSkinEquipsItAndTheShopReopensOnItsPage()
        {
            var session = Game.Boot();
            // Unlocks boss skin 8 before the shop opens, so the shop is built from that state.
            SkinMgr.S.AddCurrentUnlockedBossSkins(8);
            session.Run("click GameStartPanel m_SkinButton");
            session.Run("swipe left");
            session.Run("swipe left");
            // "cell 2 0" is the first cell of the third page, the boss page reached by the two
            // left swipes.
            session.Run("cell 2 0");
            Assert.Equal(8, SkinMgr.S.GetCurrentUsedSkinID());
            Assert.Equal("Boss-150-01", Shown("SkinPanel", "m_TopSkinIcon"));
            Assert.Equal("Wheel", Shown("SkinPanel", "m_BossName"));
            Assert.Equal("Boss-150-01", Shown("GameStartPanel", "m_MiddleSkinIcon"));

            session.Run("click SkinPanel m_BackButton");
            Assert.Null(Session.FindPanel("SkinPanel"));
            session.Run("click GameStartPanel m_SkinButton");
            // Reopening lands on the boss page because the equipped skin lives there, and its
            // count now reads 1/5.
            AssertPage("BOSS BULLETS", "1/5", false, "BOSSES DEFEATED");
            Assert.Equal("Boss-150-01", Shown("SkinPanel", "m_TopSkinIcon"));
        }

        [Fact]
        public void ALockedCellIsPreviewedAndBuyingItFor500UnlocksAndEquipsIt()
        {
            var session = Game.Boot();
            session.Run("click GameStartPanel m_SkinButton");
            Assert.False(Visible("SkinPanel", "m_NormalPurchButton"));
            // Page 1's cells are off screen while page 0 is shown.
            var output = new StringWriter();
            new Session(output).Run("cell 1 0");
            Assert.Contains("SkinPanel cell 1 0 is not on screen", output.ToString());
            Assert.False(Visible("SkinPanel", "m_NormalPurchButton"));
            Assert.False(Visible("SkinPanel", "m_TopADButton"));
            Assert.Equal("Coins-150-01", Shown("SkinPanel", "m_TopSkinIcon"));
            // Choosing locked cell 2 only previews it: the equipped skin stays 0, the buy button
            // appears and the top icon is drawn with the silhouette shader.
            session.Run("cell 0 2");
            Assert.Equal(0, SkinMgr.S.GetCurrentUsedSkinID());
            Assert.True(Visible("SkinPanel", "m_NormalPurchButton"));
            Assert.Equal("Sprites/Silhouette", TopIconShader());
            Assert.Equal("Coins-150-01", Shown("GameStartPanel", "m_MiddleSkinIcon"));

            // 520 coins minus the 500 price leaves the 20 checked below, and progress rises from
            // 1/6 to 2/6.
            PlayerInfoMgr.AddCoins(520);
            session.Run("click SkinPanel m_NormalPurchButton");
            Assert.True(SkinMgr.S.isSkinUnlockedWithID(2));
            Assert.Equal(2, SkinMgr.S.GetCurrentUsedSkinID());
            Assert.Equal(20, PlayerInfoMgr.playerCoins);
            Assert.Equal("20", Shown("SkinPanel", "m_CoinsAmount"));
            Assert.Equal("2/6", Shown("SkinPanel", "m_ProgressAmount"));
            Assert.False(Visible("SkinPanel", "m_NormalPurchButton"));
            Assert.NotEqual("Sprites/Silhouette", TopIconShader());
            Assert.Equal("Coins-150-03", Shown("GameStartPanel", "m_MiddleSkinIcon"));
        }

        [Fact]
        public void NotEnoughCoinsChangesNothing()
        {
            var session = Game.Boot();
            // 249 is one coin short of the 250 random price and below the 500 direct price, so
            // both clicks are refused.
            PlayerInfoMgr.AddCoins(249);
            session.Run("click GameStartPanel m_SkinButton");
            session.Run("cell 0 2");
            // Records the mask state before the clicks, so the test only asserts that the refused
            // random unlock leaves it unchanged.
            bool mask = Visible("SkinPanel", "m_RandomPurchMask");
            session.Run("click SkinPanel m_NormalPurchButton");
            session.Run("click SkinPanel m_RandomPurchButton");
            Assert.Equal(mask, Visible("SkinPanel", "m_RandomPurchMask"));
            // Waiting longer than the random unlock takes in the next test confirms that nothing
            // unlocks late.
            session.Run("wait 4");
            Assert.Equal(249, PlayerInfoMgr.playerCoins);
            Assert.Equal(new[] { 0 }, Data.m_UnlockSkinsID);
            Assert.Equal(0, SkinMgr.S.GetCurrentUsedSkinID());
            Assert.Equal("1/6", Shown("SkinPanel", "m_ProgressAmount"));
            Assert.True(Visible("SkinPanel", "m_NormalPurchButton"));
        }

        [Fact]
        public void TheRandomUnlockFor250AnimatesThenUnlocksAndEquipsOneLockedSkin()
        {
            var session = Game.Boot();
            PlayerInfoMgr.AddCoins(250);
            session.Run("click GameStartPanel m_SkinButton");
            session.Run("click SkinPanel m_RandomPurchButton");
            // Shortly after the click the mask is up and no coins have been taken yet.
            session.Run("wait 0.1");
            Assert.True(Visible("SkinPanel", "m_RandomPurchMask"));
            Assert.Equal(250, PlayerInfoMgr.playerCoins);
            // Child 2 of a cell is the frame being checked; exactly one cell on page 0 has it
            // active, and that cell's skin is still locked.
            var framed = Enumerable.Range(0, 6).Where(i => Cell(0, i).transform.GetChild(2).gameObject.activeSelf).ToList();
            Assert.Single(framed);
            Assert.False(SkinMgr.S.isSkinUnlockedWithID(framed[0]));

            // After three more seconds the draw has settled: one skin with an id from 1 to 5 is
            // unlocked, equipped and paid for, taking 250 coins to 0.
            session.Run("wait 3");
            var unlocked = Data.m_UnlockSkinsID.Where(id => id != 0).ToList();
            Assert.Single(unlocked);
            Assert.InRange(unlocked[0], 1, 5);
            Assert.Equal(unlocked[0], SkinMgr.S.GetCurrentUsedSkinID());
            Assert.Equal(0, PlayerInfoMgr.playerCoins);
            Assert.Equal("2/6", Shown("SkinPanel", "m_ProgressAmount"));
            // The mask stays up a little longer and is gone after another 1.5 seconds.
            session.Run("wait 1.5");
            Assert.False(Visible("SkinPanel", "m_RandomPurchMask"));
        }

        [Fact]
        public void AfterSwipesTheRandomUnlockAnimatesThePageInView()
        {
            var session = Game.Boot();
            SkinMgr.S.AddCurrentUnlockedBossSkins(8);
            // With boss skin 8 equipped the shop opens on the boss page, and the two right swipes
            // bring the coins page back into view before the random unlock starts.
            SkinMgr.S.SetCurrentUsedSkinID(8);
            PlayerInfoMgr.AddCoins(250);
            session.Run("click GameStartPanel m_SkinButton");
            session.Run("swipe right");
            session.Run("swipe right");
            session.Run("click SkinPanel m_RandomPurchButton");
            session.Run("wait 0.1");
            Assert.Single(Enumerable.Range(0, 6), i => Cell(0, i).transform.GetChild(2).gameObject.activeSelf);
        }

        [Fact]
        public void WhileTheRandomUnlockRunsItsMaskCoversTheShop()
        {
            var session = Game.Boot();
            PlayerInfoMgr.AddCoins(300);
            var output = new StringWriter();
            session.Run("click GameStartPanel m_SkinButton");
            session.Run("click SkinPanel m_RandomPurchButton");
            // The second Session clicks while the mask is up and is told the button is covered, so
            // only one unlock is paid: 300 minus 250 leaves 50, and the save holds skin 0 plus one
            // more.
            new Session(output).Run("click SkinPanel m_RandomPurchButton");
            Assert.Contains("SkinPanel.m_RandomPurchButton is covered", output.ToString());
            session.Run("wait 6");
            Assert.Equal(50, PlayerInfoMgr.playerCoins);
            Assert.Equal(2, Data.m_UnlockSkinsID.Count);
            Assert.Equal("2/6", Shown("SkinPanel", "m_ProgressAmount"));
        }

        [Fact]
        public void AnAdSkinUnlocksAfterItsCounterOfAds()
        {
            var session = Game.Boot();
            // The settlement test shows that only the (true, true) setting pays out, so here each
            // click of the top ad button counts as one completed view.
            AdsMgr.S.SetTestAd(true, true);
            session.Run("click GameStartPanel m_SkinButton");
            session.Run("swipe left");
            // "cell 1 0" is the first cell of the page reached by one left swipe, which holds ad
            // skin 6.
            session.Run("cell 1 0");
            Assert.True(Visible("SkinPanel", "m_TopADButton"));
            Assert.Equal("enabled", Shown("SkinPanel", "m_TopADButton"));
            Assert.Equal("4 LEFT", Shown("SkinPanel", "m_ADPurchButtonNum"));
            // Each completed ad lowers the count by one, from 4 LEFT down to 1 LEFT, without
            // unlocking the skin.
            for (int left = 3; left >= 1; left--)
            {
                session.Run("click SkinPanel m_TopADButton");
                Assert.Equal(left + " LEFT", Shown("SkinPanel", "m_ADPurchButtonNum"));
            }
            Assert.False(SkinMgr.S.isSkinUnlockedWithID(6));
            Assert.Equal(0, SkinMgr.S.GetCurrentUsedSkinID());

            // The fourth ad unlocks and equips skin 6 and hides the ad button.
            session.Run("click SkinPanel m_TopADButton");
            Assert.True(SkinMgr.S.isSkinUnlockedWithID(6));
            Assert.Equal(6, SkinMgr.S.GetCurrentUsedSkinID());
            Assert.False(Visible("SkinPanel", "m_TopADButton"));
            Assert.Equal("AD-150-01", Shown("GameStartPanel", "m_MiddleSkinIcon"));
        }

        [Fact]
        public void SelectAllCyclesTheTopIconThroughTheUnlockedSkins()
        {
            var session = Game.Boot();
            // Unlocking theme 3 and boss skin 8 leaves skins 0, 3 and 8 unlocked, and the cycle
            // visits them in that order before wrapping.
            SkinMgr.S.UnlockThemeWithID(3, false);
            SkinMgr.S.AddCurrentUnlockedBossSkins(8);
            session.Run("click GameStartPanel m_SkinButton");
            session.Run("toggle SkinPanel m_SelectAllButton on");
            Assert.True(Data.GetSelectAllSkins());
            Assert.True(Visible("SkinPanel", "m_SelectAllOnText"));
            Assert.Equal("Coins-150-01", Shown("SkinPanel", "m_TopSkinIcon"));
            // The icon still shows the first skin at 0.25 seconds, has changed by 0.75 seconds and
            // then changes every 0.5 seconds.
            session.Run("wait 0.25");
            Assert.Equal("Coins-150-01", Shown("SkinPanel", "m_TopSkinIcon"));
            foreach (var icon in new[] { "Coins-150-04", "Boss-150-01", "Coins-150-01" })
            {
                session.Run("wait 0.5");
                Assert.Equal(icon, Shown("SkinPanel", "m_TopSkinIcon"));
            }

            // Turning select-all off stops the cycle on the equipped skin 0, not on the last icon
            // shown.
            session.Run("toggle SkinPanel m_SelectAllButton off");
            Assert.False(Data.GetSelectAllSkins());
            Assert.False(Visible("SkinPanel", "m_SelectAllOnText"));
            session.Run("wait 0.5");
            Assert.Equal("Coins-150-01", Shown("SkinPanel", "m_TopSkinIcon"));
            Assert.Equal(0, SkinMgr.S.GetCurrentUsedSkinID());

            // Closed with select-all on, the shop reopens cycling; turning it off restores the icon and the frame.
            session.Run("toggle SkinPanel m_SelectAllButton on");
            session.Run("click SkinPanel m_BackButton");
            session.Run("click GameStartPanel m_SkinButton");
            Assert.Equal("Coins-150-01", Shown("SkinPanel", "m_TopSkinIcon"));
            // After a reopen the cycle starts again from the first unlocked skin.
            session.Run("wait 0.75");
            Assert.Equal("Coins-150-04", Shown("SkinPanel", "m_TopSkinIcon"));
            session.Run("toggle SkinPanel m_SelectAllButton off");
            Assert.Equal("Coins-150-01", Shown("SkinPanel", "m_TopSkinIcon"));
            Assert.True(Cell(0, 0).transform.GetChild(2).gameObject.activeSelf);
        }

        // ---- Daily gift ----

        [Fact]
        public void TheReadyDailyGiftAdds100AndCountsDownSixHoursOnTheStartAndSettlementScreens()
        {
            var session = Game.Boot();
            // A new save has the gift ready to claim.
            Assert.Equal("READY!", Shown("GameStartPanel", "m_DailyGiftAlerm"));
            session.Run("click GameStartPanel m_DailyGiftButton");
            // The claim opens CoinsPopPanel and adds 100 coins; the countdown starts at six hours
            // (21600 seconds), shown as 6:0:0, and the button is disabled.
            Assert.Equal("100", Shown("CoinsPopPanel", "m_CoinsAmount"));
            Assert.Equal(100, PlayerInfoMgr.playerCoins);
            Assert.Equal("100", Shown("GameStartPanel", "m_CoinsAmount"));
            Assert.Equal("6:0:0", Shown("GameStartPanel", "m_DailyGiftAlerm"));
            Assert.Equal("disabled", Shown("GameStartPanel", "m_DailyGiftButton"));
            session.Run("wait 1");
            Assert.Equal("5:59:59", Shown("GameStartPanel", "m_DailyGiftAlerm"));
            session.Run("click CoinsPopPanel m_CloseButton");
            Assert.Null(Session.FindPanel("CoinsPopPanel"));
            // During the countdown the gift button takes no click.
            var output = new StringWriter();
            new Session(output).Run("click GameStartPanel m_DailyGiftButton");
            Assert.Contains("GameStartPanel.m_DailyGiftButton is disabled", output.ToString());
            Assert.Null(Session.FindPanel("CoinsPopPanel"));
            Assert.Equal(100, PlayerInfoMgr.playerCoins);

            // A run is started and lost so that the settlement panel can be checked for the same
            // countdown.
            session.Run("click GameStartPanel m_StartButton");
            session.Run("wait 1.5");
            Miss(session);
            session.Run("wait 1.1");
            int left = Data.GetDailyGiftTimer();
            // The waits since the claim add up to 3.6 seconds, so the timer is a few seconds below
            // 21600; the range allows for the exact tick.
            Assert.InRange(left, 21590, 21597);
            Assert.Equal(Clock(left), Shown("SettlementPanel", "m_DailyGiftAlerm"));
            Assert.Equal("disabled", Shown("SettlementPanel", "m_DailyGiftButton"));
            session.Run("wait 1");
            Assert.Equal(Clock(left - 1), Shown("SettlementPanel", "m_DailyGiftAlerm"));
        }

        [Fact]
        public void AfterARestartTheOfflineTimeIsTakenOffTheGiftCountdown()
        {
            string folder = Game.NewSaveFolder();
            // The waits after the claim take about 3 seconds, leaving roughly 21597 on the timer
            // before the save is edited.
            var session = Game.Boot(folder);
            session.Run("click GameStartPanel m_DailyGiftButton");
            session.Run("wait 2");
            // Focus off records m_LastPlayTime in the save, as the focus test checks, and the next
            // boot uses that time.
            session.Run("focus off");
            session.Run("wait 1");
            // An hour away: the recorded last play time is moved one hour back.
            Data.m_LastPlayTime = Convert.ToDateTime(Data.m_LastPlayTime).AddHours(-1).ToString("yyyy/MM/dd HH:mm:ss");
            // Save writes the edited time to the folder that the next boot reads.
            DataClassHandler<GameData>.Save();

            session = Game.Boot(folder);
            int left = Data.GetDailyGiftTimer();
            // The restart takes the hour off: 21597 minus 3600, with up to three seconds of slack
            // for boot and timing.
            Assert.InRange(left, 21597 - 3600 - 3, 21597 - 3600);
            Assert.Equal(100, PlayerInfoMgr.playerCoins);
            Assert.Equal(Clock(left), Shown("GameStartPanel", "m_DailyGiftAlerm"));
            session.Run("wait 1");
            Assert.Equal(left - 1, Data.GetDailyGiftTimer());
            Assert.Equal(Clock(left - 1), Shown("GameStartPanel", "m_DailyGiftAlerm"));
        }

        // ---- Revive ----

        [Fact]
        public void WithAReadyAdAMissFromStageThreeOffersAReviveOfTheSameStageAndASecondDeathEndsTheRun()
        {
            var session = ReachStageThree();
            // The ad is set ready after stage three is reached and before the miss that brings up
            // the offer.
            AdsMgr.S.SetTestAd(true, true);
            int score = LevelMgr.S.Score;
            Miss(session);
            // Waiting 1.1 seconds lets the dying panel appear.
            session.Run("wait 1.1");
            Assert.Equal("STAGE 3", Shown("DyingPanel", "m_StageNum"));
            Assert.Equal(score.ToString(), Shown("DyingPanel", "m_ScoreNum"));

            // Accepting shows the ContinueReward placement; 1.5 seconds later play resumes at the
            // same stage with targets in place.
            session.Run("click DyingPanel m_ADButton");
            Assert.Null(Session.FindPanel("DyingPanel"));
            Assert.Contains("ContinueReward", AdsMgr.S.shownPlacements);
            session.Run("wait 1.5");
            Assert.Equal(GameplayMgr.GameplayStateID.LevelPlaying, GameplayMgr.S.stateMachine.currentStateId);
            Assert.Equal(3, LevelMgr.S.Stage);
            Assert.NotEmpty(LevelMgr.S.ScoreControl.scoreDic);
            // Eight seconds without a miss bring no settlement, so the revived run is still live.
            session.Run("wait 8");
            Assert.Null(Session.FindPanel("SettlementPanel"));
            Assert.Equal(GameplayMgr.GameplayStateID.LevelPlaying, GameplayMgr.S.stateMachine.currentStateId);

            // A second miss goes straight to the settlement, with no second offer.
            Miss(session);
            session.Run("wait 1.1");
            Assert.Null(Session.FindPanel("DyingPanel"));
            Assert.NotNull(Session.FindPanel("SettlementPanel"));
        }

        [Theory]
        [InlineData("click DyingPanel m_NoButton")]
        [InlineData("wait 8.1")]
        public void NoOrTheCountdownOfTheReviveOfferOpensTheSettlement(string command)
        {
            // Refusing the offer and letting it time out after about 8 seconds both end the run
            // the same way.
            var session = ReachStageThree();
            AdsMgr.S.SetTestAd(true, true);
            Miss(session);
            session.Run("wait 1.1");
            Assert.NotNull(Session.FindPanel("DyingPanel"));
            Assert.Null(Session.FindPanel("SettlementPanel"));
            session.Run(command);
            Assert.Null(Session.FindPanel("DyingPanel"));
            Assert.Equal(LevelMgr.S.Score.ToString(), Shown("SettlementPanel", "m_ScoreNum"));
            // Neither path shows the reward ad.
            Assert.DoesNotContain("ContinueReward", AdsMgr.S.shownPlacements);
            // The run has ended: its best and its coins are kept, as when it ends without the offer.
            Assert.Equal(LevelMgr.S.Score, Data.GetScore());
            // A fresh boot starts with 0 coins, so the coins equal half the total combo under
            // integer division; for example, a combo of 7 pays 3.
            Assert.Equal(LevelMgr.S.TotalCombo / 2, PlayerInfoMgr.playerCoins);
        }

        [Fact]
        public void WithoutAReadyAdAMissAtStageThreeEndsTheRun()
        {
            // No ad is made ready, so the miss enters LevelDying with the best score already
            // stored, and the settlement follows without the offer.
            var session = ReachStageThree();
            Miss(session);
            Assert.Equal(GameplayMgr.GameplayStateID.LevelDying, GameplayMgr.S.stateMachine.currentStateId);
            Assert.Equal(LevelMgr.S.Score, Data.GetScore());
            session.Run("wait 1.1");
            Assert.Null(Session.FindPanel("DyingPanel"));
            Assert.NotNull(Session.FindPanel("SettlementPanel"));
        }

        // ---- Settlement ----

        [Fact]
        public void TheSettlementAdCoinsButtonAdds50OnlyWhenTheAdCompletes()
        {
            // A stage-one run whose test ad is ready but does not complete.
            var session = MainRunTests.Start();
            AdsMgr.S.SetTestAd(true, false);
            Miss(session);
            session.Run("wait 1.1");
            // Stage 1: no revive offer even with a ready ad.
            Assert.Null(Session.FindPanel("DyingPanel"));
            Assert.True(Visible("SettlementPanel", "m_ADCoinsButton"));
            int coins = PlayerInfoMgr.playerCoins;
            // An ad that does not complete pays nothing, while a completed one pays 50 and updates
            // the shown coin count.
            session.Run("click SettlementPanel m_ADCoinsButton");
            Assert.Equal(coins, PlayerInfoMgr.playerCoins);

            AdsMgr.S.SetTestAd(true, true);
            session.Run("click SettlementPanel m_ADCoinsButton");
            Assert.Equal(coins + 50, PlayerInfoMgr.playerCoins);
            Assert.Equal((coins + 50).ToString(), Shown("SettlementPanel", "m_CoinsAmount"));
        }

        [Fact]
        public void TheSettlementSkinsAndSettingsButtonsOpenTheirScreens()
        {
            var session = MainRunTests.Start();
            Miss(session);
            session.Run("wait 1.1");
            session.Run("click SettlementPanel m_SkinButton");
            Assert.Equal("GET FOR COINS", Shown("SkinPanel", "m_MiddleTitle"));
            session.Run("click SkinPanel m_BackButton");
            session.Run("click SettlementPanel m_SettingButton");
            Assert.Equal("on", Shown("SettingPanelNew", "m_SoundToggle"));
        }

        [Fact]
        public void AfterThreeDeathsTheInterstitialIsAskedFor()
        {
            var session = MainRunTests.Start();
            // The RestartInter placement is absent before each of the three deaths and is present
            // after the third restart.
            for (int death = 1; death <= 3; death++)
            {
                Assert.DoesNotContain("RestartInter", AdsMgr.S.shownPlacements);
                Miss(session);
                session.Run("wait 1.1");
                session.Run("click SettlementPanel m_RestartButton");
                session.Run("wait 1.5");
            }
            Assert.Contains("RestartInter", AdsMgr.S.shownPlacements);
        }

        // ---- Rate prompt ----

        [Fact]
        public void FromTheThirdMinuteAfterAPauseTheRatePromptOpensOnceWithTheMask()
        {
            var session = Game.Boot();
            // Pausing and resuming starts the timing: no prompt appears by 170 seconds, and by 185
            // seconds it is open together with MaskPanel.
            session.Run("pause on");
            session.Run("pause off");
            session.Run("wait 170");
            Assert.Null(Session.FindPanel("SuggestionPanel"));
            session.Run("wait 15");
            Assert.NotNull(Session.FindPanel("SuggestionPanel"));
            Assert.NotNull(Session.FindPanel("MaskPanel"));

            // The rate button opens the market page once and closes both panels, and the next 125
            // seconds bring no new prompt.
            session.Run("click SuggestionPanel m_BtnCommond");
            Assert.Equal(1, Qarth.SocialMgr.S.marketRatePageCount);
            Assert.Null(Session.FindPanel("SuggestionPanel"));
            Assert.Null(Session.FindPanel("MaskPanel"));
            session.Run("wait 125");
            Assert.Null(Session.FindPanel("SuggestionPanel"));
        }

        [Fact]
        public void WhileTheRatePromptIsOpenItsMaskCoversTheOtherPanels()
        {
            var session = Game.Boot();
            session.Run("pause on");
            session.Run("pause off");
            // At 186 seconds the prompt is already open, as the previous test showed it is by 185.
            session.Run("wait 186");
            var output = new StringWriter();
            // MaskPanel covers the start button, so the game stays in LevelInit.
            new Session(output).Run("click GameStartPanel m_StartButton");
            Assert.Contains("GameStartPanel.m_StartButton is covered", output.ToString());
            Assert.Equal(GameplayMgr.GameplayStateID.LevelInit, GameplayMgr.S.stateMachine.currentStateId);

            session.Run("click SuggestionPanel m_BtnClose");
            // Closing the prompt and waiting half a second frees the start button.
            session.Run("wait 0.5");
            session.Run("click GameStartPanel m_StartButton");
            session.Run("wait 1.5");
            Assert.Equal(GameplayMgr.GameplayStateID.LevelPlaying, GameplayMgr.S.stateMachine.currentStateId);
        }

        // ---- Focus ----

        [Fact]
        public void FocusOffRecordsTheLastPlayTimeInTheSave()
        {
            string folder = Game.NewSaveFolder();
            var session = Game.Boot(folder);
            // Focus on alone writes no play time; after focus off, the next boot from the folder
            // reads back a time within ten seconds of now.
            session.Run("focus on");
            Assert.Null(Data.m_LastPlayTime);
            session.Run("focus off");
            session.Run("wait 1.1");
            Game.Boot(folder);
            Assert.InRange((DateTime.Now - Convert.ToDateTime(Data.m_LastPlayTime)).TotalSeconds, -1, 10);
        }
    }
}
