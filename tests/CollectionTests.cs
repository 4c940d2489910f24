using System;
using Xunit;

public class CollectionTests
{
    /// <summary>Today's weekday shifted by days, Monday 1 to Sunday 7, as the event counts them.</summary>
    static int Weekday(int days = 0)
    {
        return ((int)DateTime.Now.DayOfWeek + 6 + days % 7 + 7) % 7 + 1;
    }

    static string Start(int count)
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, "{\"StageAvailableCount\":12,\"FinishedStageCount\":11,\"Key_Collect_Count\":" + count + ",\"Key_Last_Collect_Color\":1}");
        TestGame.Start(dir);
        return dir;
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
            Start(30);
            CollectionManager manager = CollectionManager.Instance;
            PiggyTests.ClearPopUps();
            // The table's window opens Friday for 72 hours.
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
                hud = TestGame.Run("wait 0.1", "show UIHud");
                Assert.DoesNotContain("CollectionBoard", hud);
            }
            Assert.Equal(0, manager.CollectCount);
            Assert.Equal(0, DB.GetInt(CollectionManager.Key_Collect_Count));
        });
    }

    [Fact]
    public void ReachedTiersAreClaimedOnceEachUntilTheLast()
    {
        Fresh.Run(() =>
        {
            Start(0);
            CollectionManager manager = CollectionManager.Instance;
            PiggyTests.ClearPopUps();
            Assert.True(Window(Weekday(), 48));
            manager.CollectCount = 25;
            manager.LoginPush();
            Assert.True(PiggyTests.Reach<UICollectionInfo>());
            string info = TestGame.Run("show UICollectionInfo");
            Assert.Contains("CollectIcon sprite=Collect" + manager.CollectColor[0], info);
            Assert.Contains("LabelProgress \"25/20\"", info);
            Assert.Contains("ClaimBtn [button]", info);
            TestGame.Run("tap UICollectionInfo/ClaimBtn");
            Assert.Equal(100, LocalUser.Current.Coins);
            info = TestGame.Run("show UICollectionInfo");
            Assert.Contains("LabelProgress \"25/50\"", info);
            Assert.Contains("ClaimBtn [button disabled]", info);
            Assert.Equal("UICollectionInfo/ClaimBtn is disabled: not tapped", TestGame.Run("tap UICollectionInfo/ClaimBtn"));
            Assert.Equal(100, LocalUser.Current.Coins);

            manager.CollectCount = 100;
            TestGame.Run("tap UIHud/CollectionBtn", "tap UICollectionInfo/ClaimBtn", "tap UICollectionInfo/ClaimBtn");
            Assert.Equal(600, LocalUser.Current.Coins);
            Assert.Equal(2, GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemPreGame_AddEatColor));
            Assert.True(HeartManager.IsFreeHeart());
            Assert.Equal(3, DB.GetInt(CollectionManager.Key_Reward_State));
            Assert.False(manager.isActive);
            Assert.False(UIWindowManager.Singleton.GetUIWindow<UICollectionInfo>().Visible);
        });
    }

    [Fact]
    public void WindowBoundsLevelsAndColourChangeDecideTheEvent()
    {
        Fresh.Run(() =>
        {
            Start(0);
            CollectionManager manager = CollectionManager.Instance;
            // The saved pieces were of another colour: a new event starts from nothing.
            DB.SetInt(CollectionManager.Key_Last_Collect_Color, 0);
            DB.SetInt(CollectionManager.Key_Collect_Count, 30);
            Assert.True(Window(Weekday(), 48));
            Assert.Equal(0, manager.CollectCount);
            Assert.Equal((int)manager.CollectColor[0], manager.LastCollectColor);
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
    }
}
