/*
 * Drives the Halloween and Christmas festivals through the running game, starting players from
 * saved keys and reading the UI through "show" text or the managers' fields. Some tests set an
 * activity's stage ids, dates or energy time directly to reach a state fast, then check what the
 * map, HUD or counts show. Which festival is current follows the player's newest stage, and only
 * one festival stays on. PlayFestivalStage seeds the board and plays from the festival map to the
 * end, and the collection tests reuse it. A won stage moves progress on and can give a reward,
 * while a lost one costs energy and falls back.
 */
using System;
using Xunit;
using static TestGame;

public class FestivalTests
{
    [Fact]
    public void HalloweenShowsItsBoardAndPushAndItsButtonOpensTheMap()
    {
        Fresh.Run(() =>
        {
            EventsGame.Start(10);
            string hud = TestGame.Run("show UIHud");
            Assert.Contains("HalloweenBoard", hud);
            // The countdown text is either a whole number of days or hh:mm:ss.
            Assert.Matches("HalloweenTime \"(\\d+Days|\\d\\d:\\d\\d:\\d\\d)\"", hud);
            Assert.Contains(MapPopManager.InMapNeedPopWindowList, w => w is UIHalloweenPush);
            ClosePopUps();
            TestGame.Run("tap UIHud/HalloweenBtn", "wait 1");
            string map = TestGame.Run("show UIHalloweenMap");
            // A new player starts at festival stage 1 with stage 2 locked, full energy of 5 and no
            // progress out of 10.
            Assert.Contains("Stage1 sprite=festival_stage_current", map);
            Assert.Contains("Stage2 sprite=festival_stage_locked", map);
            Assert.Contains("EnergyTxt \"5/5\"", map);
            Assert.Contains("ProgressTxt \"0/10\"", map);
            // Opening the festival map turns festival mode on, and closing it turns the mode off
            // again.
            Assert.True(FestivalManager.Instance.isFestivalMode);
            TestGame.Run("tap UIHalloweenMap/CloseBtn");
            Assert.False(Visible<UIHalloweenMap>());
            Assert.False(FestivalManager.Instance.isFestivalMode);
        });
    }

    [Fact]
    public void OnlyOneFestivalIsCurrent()
    {
        string dir = TestGame.NewDir();
        // Christmas opens at stage 3, Halloween at 6: the first active one turns the other's switch off.
        TestGame.Save(dir, Keys(4));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.IsType<ChristmasActivity>(FestivalManager.Instance.CurrentActivity);
            Assert.False(GameEnviroment.Instance.OpenHalloween);
            string hud = TestGame.Run("show UIHud");
            Assert.Contains("ChristmasBoard", hud);
            Assert.DoesNotContain("HalloweenBoard", hud);
            Assert.Contains(MapPopManager.InMapNeedPopWindowList, w => w is UIChristmasPush);
        });
        // The same directory is saved again at stage 10, where both festivals are open, and this
        // time Halloween becomes current and switches Christmas off.
        TestGame.Save(dir, Keys(10));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.IsType<HalloweenActivity>(FestivalManager.Instance.CurrentActivity);
            Assert.False(GameEnviroment.Instance.OpenChristmas);
            Assert.False(FestivalManager.Instance.christmasActivity.IsActive);
            Assert.DoesNotContain("ChristmasBoard", TestGame.Run("show UIHud"));
            Assert.DoesNotContain(MapPopManager.InMapNeedPopWindowList, w => w is UIChristmasPush);
        });
    }

    [Fact]
    public void ReloadLeavesAWorkingManager()
    {
        Fresh.Run(() =>
        {
            EventsGame.Start(10);
            FestivalManager before = FestivalManager.Instance;
            // Reload replaces the singleton with a new object, so the test checks that the new one
            // still works from the HUD button.
            before.Reload();
            Assert.NotNull(FestivalManager.Instance);
            Assert.NotSame(before, FestivalManager.Instance);
            Assert.True(FestivalManager.Instance.halloweenActivity.IsActive);
            ClosePopUps();
            TestGame.Run("tap UIHud/HalloweenBtn", "wait 1");
            Assert.True(Visible<UIHalloweenMap>());
        });
    }

    [Fact]
    public void TheDateWindowCountsItsLastDayAndRunsOverNewYear()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            FestivalActivity festival = FestivalManager.Instance.halloweenActivity;
            DateTime today = GlobalVars.TimeNow.Date;
            // Under way: the time left runs to the end of the last day.
            festival.startDate = today.AddDays(-5);
            festival.endDate = today.AddDays(5);
            // Counting to the end of day +5 puts the time left between 5 and 6 days, depending on
            // the hour now.
            Assert.InRange(festival.GetActivityCountDown().TotalDays, 5, 6);
            // An event over New Year seen in January: this year's run has not begun, last year's runs on.
            festival.startDate = today.AddDays(330);
            festival.endDate = today.AddDays(370);
            // Shifted back a year, the run spans roughly -35 to +5 days, so about five days
            // remain; the range leaves room for the length of the year.
            Assert.InRange(festival.GetActivityCountDown().TotalDays, 4, 7);
            // Not begun, and last year's run is over.
            festival.startDate = today.AddDays(30);
            festival.endDate = today.AddDays(60);
            // A year back this window ended about 305 days ago, so neither run counts and the
            // result is zero.
            Assert.Equal(TimeSpan.Zero, festival.GetActivityCountDown());
            // Over.
            festival.startDate = today.AddDays(-60);
            festival.endDate = today.AddDays(-1);
            Assert.Equal(TimeSpan.Zero, festival.GetActivityCountDown());
            // RefreshActive derives IsActive from the window, so an ended window switches the
            // festival off.
            festival.RefreshActive();
            Assert.False(festival.IsActive);
        });
    }

    [Fact]
    public void WithoutEnergyTheStageCannotStartAndEnergyComesBackByItsInterval()
    {
        Fresh.Run(() =>
        {
            EventsGame.Start(10, ", \"Key_Energy_CountHalloween\": 0, \"Coins\": 30");
            ClosePopUps();
            FestivalManager.Instance.ShowFestivalMap();
            TestGame.Run("wait 1");
            Assert.Contains("PlayBtn [button disabled]", TestGame.Run("show UIHalloweenMap"));
            FestivalEnergy energy = FestivalManager.Instance.CurrentActivity.energy;
            // Moving the last change back by one interval and 5 seconds gains one energy, and the
            // timer shows the next one as less than 30 minutes away.
            energy.LastChangeTime = GlobalVars.TimeUtcNow.AddSeconds(-energy.energyInterval - 5);
            string map = TestGame.Run("show UIHalloweenMap");
            Assert.Contains("EnergyTxt \"1/5\"", map);
            Assert.Matches("EnergyTimeTxt \"00:29:[0-5]\\d\"", map);
            Assert.Contains("PlayBtn [button]", map);
            // One more for 20 coins; then short of coins, the coin store.
            TestGame.Run("tap UIHalloweenMap/BuyEnergyBtn");
            Assert.Equal(2, energy.EnergyCount);
            // The purchase costs 20 of the 30 coins, which leaves 10.
            Assert.Equal(10, DB.GetInt("Coins"));
            TestGame.Run("tap UIHalloweenMap/BuyEnergyBtn");
            // With 10 coins the purchase is refused: the energy stays at 2 and the coin store
            // opens instead.
            Assert.Equal(2, energy.EnergyCount);
            Assert.True(Visible<UIStore>());
        });
    }

    /// <summary>Plays the current festival stage from the map until it ends: won with the retry window, or lost with the end window.</summary>
    internal static void PlayFestivalStage()
    {
        // Seeding as EventsGame.Play does makes the board and its outcome repeat from run to run.
        UnityEngine.Random.InitState(7);
        TestGame.Run("tap UIHalloweenMap/PlayBtn", "tap UIStageInfo/PlayBtn");
        // Both taps must land the game in its main state with the festival map hidden before play
        // begins.
        Assert.IsType<MainGameState>(Match3Application.Singleton.mCurGameState);
        Assert.False(Visible<UIHalloweenMap>());
        PlayToEnd();
    }

    [Fact]
    public void AWonFestivalStageMovesOnAndGivesItsRewardALostOneSpendsEnergyAndGoesBack()
    {
        Fresh.Run(() =>
        {
            EventsGame.Start(10, ", \"Key_Festival_Finished_StageHalloween\": 4");
            ClosePopUps();
            TestGame.Run("tap UIHud/HalloweenBtn", "wait 1");
            PlayFestivalStage();
            // With 4 stages finished, the stage played is festival stage 5.
            Assert.Equal(5, GlobalVars.CurStageNum);
            TestGame.Run("tap UIRetry/NextBtn", "wait 1");
            string map = TestGame.Run("show UIHalloweenMap");
            Assert.Contains("ProgressTxt \"5/10\"", map);
            // After the win the first map slot is the current one and shows stage 6.
            Assert.Matches("Stage1 sprite=festival_stage_current\n +Num \"6\"", map);
            Assert.Contains("RewardTxt \"Gold x50\"", TestGame.Run("show UIUnlockItem"));
            Assert.Equal(9, LocalUser.Current.FinishedStageCount);
            // Stage 9 is lost: one energy goes and progress falls back to the checkpoint at 5.
            FestivalManager.Instance.CurrentActivity.FinishedStageId = 8;
            FestivalManager.Instance.CurrentActivity.currentStageId = 9;
            TestGame.Run("tap UIUnlockItem/OKBtn", "wait 3");
            // The 50 gold from the stage 5 reward is in the coin balance by the time the reward
            // window closes.
            Assert.Equal(50, LocalUser.Current.Coins);
            TestGame.Run("tap UIHalloweenMap/CloseBtn", "tap UIHud/HalloweenBtn", "wait 1");
            PlayFestivalStage();
            // The same seed on stage 9 ends in a loss and shows the end window.
            Assert.True(Visible<UIGameEnd>());
            TestGame.Run("tap UIGameEnd/GiveUpBtn", "wait 1.5");
            map = TestGame.Run("show UIHalloweenMap");
            Assert.Contains("EnergyTxt \"4/5\"", map);
            Assert.Contains("ProgressTxt \"5/10\"", map);
        });
    }

    [Fact]
    public void TheLastStageStartsOverAndEndsThePushAndALossFallsBackByEachFestivalsRule()
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, Keys(10));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            FestivalActivity halloween = FestivalManager.Instance.halloweenActivity;
            halloween.FinishedStageId = 3;
            halloween.LevelFail();
            // A loss before the first checkpoint falls all the way back: 3 finished becomes 0.
            Assert.Equal(0, halloween.FinishedStageId);
            halloween.FinishedStageId = 7;
            halloween.LevelFail();
            // Halloween keeps its checkpoint: 7 finished falls back to 5, so the current stage is
            // 6.
            Assert.Equal(6, halloween.currentStageId);
            FestivalActivity christmas = FestivalManager.Instance.christmasActivity;
            christmas.FinishedStageId = 7;
            christmas.LevelFail();
            // Christmas falls back to its first stage instead and also spends one of its 5
            // energies, leaving 4.
            Assert.Equal(1, christmas.currentStageId);
            Assert.Equal(4, christmas.energy.EnergyCount);
            halloween.FinishedStageId = 9;
            halloween.currentStageId = 10;
            Assert.False(halloween.IsGetAllReward());
            // Winning stage 10 of 10 gives the 100 gold and starts the run over at stage 1, with
            // every reward marked as taken.
            halloween.LevelWin();
            Assert.Equal("Gold", halloween.wonRewards[0].Type.ToString());
            Assert.Equal(100, halloween.wonRewards[0].Value);
            Assert.Equal(0, halloween.FinishedStageId);
            Assert.Equal(1, halloween.currentStageId);
            Assert.True(halloween.IsGetAllReward());
            // After "quit" the second run still finds Halloween active, but with all rewards taken
            // its push no longer joins the map pop-ups.
            TestGame.Run("quit");
        });
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.True(FestivalManager.Instance.halloweenActivity.IsActive);
            Assert.DoesNotContain(MapPopManager.InMapNeedPopWindowList, w => w is UIHalloweenPush);
        });
    }
}
