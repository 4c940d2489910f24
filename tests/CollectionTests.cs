using System;
using Xunit;
using static EventsGame;
using static TestGame;

/// <summary>The weekly collection event: the table opens it Friday for 72 hours from stage 3; tiers of
/// 20, 50 and 100 pieces. The loaded row's window can be moved, so that a test runs on any day.</summary>
public class CollectionTests
{
    /// <summary>Today's weekday shifted by days, Monday 1 to Sunday 7, as the event counts them.</summary>
    static int Weekday(int days = 0)
    {
        return ((int)DateTime.Now.DayOfWeek + 6 + days % 7 + 7) % 7 + 1;
    }

    static CollectionManager Collection(int count, int stage = 12)
    {
        Start(stage, ",\"Key_Collect_Count\":" + count + ",\"Key_Last_Collect_Color\":1");
        return CollectionManager.Instance;
    }

    /// <summary>Moves the loaded row's window to start on that day and run those hours, and checks it again.</summary>
    static bool Window(int openDay, int hours)
    {
        CollectionManager manager = CollectionManager.Instance;
        manager.currentInfo.openDayOfWeek = openDay;
        manager.currentInfo.duration = hours;
        manager.CheckActive();
        return manager.isActive;
    }

    [Fact]
    public void BoardShowsInTheWeeklyWindowAndTheCountIsResetOutsideIt()
    {
        Fresh.Run(() =>
        {
            CollectionManager manager = Collection(30);
            ClearPopUps();
            bool open = Weekday() >= 5;
            Assert.Equal(open, manager.isActive);
            Assert.Equal(30, manager.lastCollectCount);
            string hud = TestGame.Run("show UIHud");
            Assert.Equal(open, hud.Contains("CollectionBoard"));
            if (open)
            {
                Assert.Contains("CollectionCountDown \"" + StringHelper.GetTimeCountDownString(manager.GetActiveCountDown()), hud);
                Assert.Equal(30, manager.CollectCount);
                // The window runs out: the HUD's countdown checks again, hides the board and resets the count.
                manager.currentInfo.duration = 0;
                Assert.DoesNotContain("CollectionBoard", TestGame.Run("wait 0.1", "show UIHud"));
            }
            Assert.Equal(0, DB.GetInt(CollectionManager.Key_Collect_Count));
        });
    }

    [Fact]
    public void AWonStageAddsItsPiecesAndALostOneNothing()
    {
        Fresh.Run(() =>
        {
            CollectionManager manager = Collection(0, 13);
            Assert.True(Window(Weekday(), 48));
            ClearPopUps();
            UnityEngine.Random.InitState(1);
            TestGame.Run("tap Map3D/Stage13", "tap UIStageInfo/PlayBtn", "tap Board", "tap Board");
            Assert.True(manager.tempCount > 0);
            TestGame.Run("tap UIHud/MainBtn", "wait 1", "tap UIHud/OutBtn", "tap UIMessageBox/YesBtn");
            Assert.Equal(0, manager.tempCount);
            Assert.Equal(0, manager.CollectCount);
            Assert.True(Play(13));
            Assert.True(manager.CollectCount > 0);
            Assert.Equal(manager.CollectCount, DB.GetInt(CollectionManager.Key_Collect_Count));
        });
    }

    [Fact]
    public void ReachedTiersAreClaimedOnceEachUntilTheLast()
    {
        Fresh.Run(() =>
        {
            CollectionManager manager = Collection(0);
            ClearPopUps();
            Assert.True(Window(Weekday(), 48));
            manager.CollectCount = 25;
            manager.LoginPush();
            Assert.True(Reach<UICollectionInfo>());
            string info = TestGame.Run("show UICollectionInfo");
            Assert.Contains("CollectIcon sprite=Collect" + manager.CollectColor[0], info);
            Assert.Contains("LabelProgress \"25/20\"", info);
            TestGame.Run("tap UICollectionInfo/ClaimBtn");
            Assert.Equal(100, LocalUser.Current.Coins);
            info = TestGame.Run("show UICollectionInfo");
            Assert.Contains("LabelProgress \"25/50\"", info);
            Assert.Contains("ClaimBtn [button disabled]", info);

            // Back on the map (as after a stage), the HUD shows the board of the event that opened meanwhile.
            HudManager.Instance.JustShowMainMenu();
            TestGame.Run("wait 0.1");
            HudManager.Instance.ShowMapItems();
            TestGame.Run("wait 0.1");
            manager.CollectCount = 100;
            TestGame.Run("tap UICollectionInfo/CloseBtn");
            manager.LoginPush();
            Assert.True(Reach<UICollectionInfo>());
            TestGame.Run("tap UICollectionInfo/ClaimBtn", "tap UICollectionInfo/ClaimBtn");
            Assert.Equal(600, LocalUser.Current.Coins);
            Assert.Equal(2, GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemPreGame_AddEatColor));
            Assert.True(HeartManager.IsFreeHeart());
            Assert.Equal(3, DB.GetInt(CollectionManager.Key_Reward_State));
            Assert.False(manager.isActive);
            Assert.False(Visible<UICollectionInfo>());
            Assert.DoesNotContain("CollectionBoard", TestGame.Run("show UIHud"));
        });
    }

    [Fact]
    public void AFestivalStageOnTheNewestStageNumberAddsNoPieces()
    {
        Fresh.Run(() =>
        {
            Start(10, ",\"Key_Festival_Finished_StageHalloween\":9");
            Assert.True(Window(Weekday(), 48));
            ClearPopUps();
            TestGame.Run("tap UIHud/HalloweenBtn", "wait 1");
            FestivalTests.PlayFestivalStage();
            Assert.Equal(10, GlobalVars.CurStageNum);
            Assert.True(Visible<UIRetry>());
            TestGame.Run("tap UIRetry/NextBtn", "wait 3");
            Assert.Equal(0, CollectionManager.Instance.tempCount);
            Assert.Equal(0, CollectionManager.Instance.CollectCount);
        });
    }

    [Fact]
    public void WindowBoundsLevelsAndColourChangeDecideTheEvent()
    {
        Fresh.Run(() =>
        {
            CollectionManager manager = Collection(0);
            // The saved pieces were of another colour: a new event starts from nothing.
            DB.SetInt(CollectionManager.Key_Last_Collect_Color, 0);
            DB.SetInt(CollectionManager.Key_Collect_Count, 30);
            Assert.True(Window(Weekday(), 48));
            Assert.Equal(0, manager.CollectCount);
            DB.SetInt(CollectionManager.Key_Collect_Count, 30);
            manager.CheckActive();
            Assert.Equal(30, manager.CollectCount);
            int hours = (int)(DateTime.Now - DateTime.Today.AddDays(-1)).TotalHours;
            Assert.False(Window(Weekday(-1), hours));
            Assert.Equal(0, DB.GetInt(CollectionManager.Key_Collect_Count));
            Assert.True(Window(Weekday(-1), hours + 1));
            Assert.InRange(manager.GetActiveCountDown().TotalHours, 0, 1);
            Assert.False(Window(Weekday(1), 48));
            LocalUser.Current.StageAvailableCount = 2;
            Assert.False(Window(Weekday(), 48));
        });
        // Past the close stage, a player who still holds saved pieces keeps the event (on a Friday, the first day).
        string dir = NewDir();
        Save(dir, Keys(95, ",\"Key_Collect_Count\":30,\"Key_Last_Collect_Color\":1"));
        Assert.Contains("CollectionBoard", RunHostOn(AppContext.BaseDirectory, dir, "2026-12-18", "show UIHud"));
    }
}
