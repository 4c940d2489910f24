using System;
using Xunit;

public class FestivalTests
{
    /// <summary>Saved data of a player who plays the given stage next.</summary>
    static string Player(int stage, string more = "")
    {
        return "{\"StageAvailableCount\": " + stage + ", \"FinishedStageCount\": " + (stage - 1) + more + "}";
    }

    /// <summary>The login pop-ups put away, as a player who has closed them.</summary>
    static void CloseLoginPopUps()
    {
        MapPopManager.ClearMapPopWindow();
        LoginState.Instance.ClosePopUpWindow(false, true);
    }

    [Fact]
    public void HalloweenShowsItsBoardAndPushAndItsButtonOpensTheMap()
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, Player(10));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            string hud = TestGame.Run("show UIHud");
            Assert.Contains("HalloweenBoard", hud);
            Assert.Matches("HalloweenTime \"(\\d+Days|\\d\\d:\\d\\d:\\d\\d)\"", hud);
            Assert.Contains(MapPopManager.InMapNeedPopWindowList, w => w is UIHalloweenPush);
            CloseLoginPopUps();
            TestGame.Run("tap UIHud/HalloweenBtn", "wait 1");
            string map = TestGame.Run("show UIHalloweenMap");
            Assert.Contains("Stage1 sprite=festival_stage_current", map);
            Assert.Contains("Stage2 sprite=festival_stage_locked", map);
            Assert.Contains("EnergyTxt \"5/5\"", map);
            Assert.Contains("ProgressTxt \"0/10\"", map);
            Assert.True(FestivalManager.Instance.isFestivalMode);
            TestGame.Run("tap UIHalloweenMap/CloseBtn");
            Assert.False(UIWindowManager.Singleton.IsVisible<UIHalloweenMap>());
            Assert.False(FestivalManager.Instance.isFestivalMode);
        });
    }

    [Fact]
    public void OnlyOneFestivalIsCurrent()
    {
        string dir = TestGame.NewDir();
        // Christmas opens at stage 3, Halloween at 6: the first active one turns the other's switch off.
        TestGame.Save(dir, Player(4));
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
        TestGame.Save(dir, Player(10));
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
        string dir = TestGame.NewDir();
        TestGame.Save(dir, Player(10));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            FestivalManager before = FestivalManager.Instance;
            before.Reload();
            Assert.NotNull(FestivalManager.Instance);
            Assert.NotSame(before, FestivalManager.Instance);
            Assert.True(FestivalManager.Instance.halloweenActivity.IsActive);
            CloseLoginPopUps();
            TestGame.Run("tap UIHud/HalloweenBtn", "wait 1");
            Assert.True(UIWindowManager.Singleton.IsVisible<UIHalloweenMap>());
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
            Assert.InRange(festival.GetActivityCountDown().TotalDays, 5, 6);
            // An event over New Year seen in January: this year's run has not begun, last year's runs on.
            festival.startDate = today.AddDays(330);
            festival.endDate = today.AddDays(370);
            Assert.InRange(festival.GetActivityCountDown().TotalDays, 4, 7);
            // Not begun, and last year's run is over.
            festival.startDate = today.AddDays(30);
            festival.endDate = today.AddDays(60);
            Assert.Equal(TimeSpan.Zero, festival.GetActivityCountDown());
            // Over.
            festival.startDate = today.AddDays(-60);
            festival.endDate = today.AddDays(-1);
            Assert.Equal(TimeSpan.Zero, festival.GetActivityCountDown());
            festival.RefreshActive();
            Assert.False(festival.IsActive);
        });
    }

    [Fact]
    public void WithoutEnergyTheStageCannotStartAndEnergyComesBackByItsInterval()
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, Player(10, ", \"Key_Energy_CountHalloween\": 0, \"Coins\": 30"));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            CloseLoginPopUps();
            FestivalManager.Instance.ShowFestivalMap();
            TestGame.Run("wait 1");
            Assert.Contains("PlayBtn [button disabled]", TestGame.Run("show UIHalloweenMap"));
            FestivalEnergy energy = FestivalManager.Instance.CurrentActivity.energy;
            energy.LastChangeTime = GlobalVars.TimeUtcNow.AddSeconds(-energy.energyInterval - 5);
            string map = TestGame.Run("show UIHalloweenMap");
            Assert.Contains("EnergyTxt \"1/5\"", map);
            Assert.Matches("EnergyTimeTxt \"00:29:[0-5]\\d\"", map);
            Assert.Contains("PlayBtn [button]", map);
            // One more for 20 coins; then short of coins, the coin store.
            TestGame.Run("tap UIHalloweenMap/BuyEnergyBtn");
            Assert.Equal(2, energy.EnergyCount);
            Assert.Equal(10, DB.GetInt("Coins"));
            TestGame.Run("tap UIHalloweenMap/BuyEnergyBtn");
            Assert.Equal(2, energy.EnergyCount);
            Assert.True(UIWindowManager.Singleton.IsVisible<UIStore>());
        });
    }
}
