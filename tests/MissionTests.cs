using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MissionTests
{
    /// <summary>Saved keys of a player at that stage whose daily reward is taken today, and more keys.</summary>
    public static string Player(int stage, int coins, string more = "")
    {
        return TestGame.Keys(stage, ", \"Coins\": " + coins + ", " + TestGame.NoDaily + more);
    }

    static string Saved(string more)
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, Player(5, 100, more));
        return dir;
    }

    /// <summary>What show prints for one day's board of the daily rewards.</summary>
    static string Day(string shown, int day)
    {
        return Regex.Match(shown, "Day" + day + "Board\n(  {2,}.*\n?)*").Value;
    }

    [Fact]
    public void MissionGoesToItsStageAndPaysOnceOrTwiceWithTheAd()
    {
        string dir = Saved("");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            TestGame.Run("tap UIHud/MissionBtn");
            string shown = TestGame.Run("show UIMission");
            Assert.Contains("MissionContent \"Win 3 stages\"", shown);
            Assert.Contains("ProgressLabel \"0/3\"", shown);
            Assert.Contains("CountLabel \"x50\"", shown);
            Assert.Contains("OKBtnLabel \"Go\"", shown);
            TestGame.Run("tap UIMission/OKBtn", "wait 3");
            Assert.Contains("Title \"Level 5\"", TestGame.Run("show UIStageInfo"));
            Assert.Equal("", TestGame.Run("show UIMission"));
        });
        dir = Saved(", \"MissionProgress\": 3");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            TestGame.Run("tap UIHud/MissionBtn", "tap UIMission/OKBtn");
            Assert.Contains("ItemNum \"x50\"", TestGame.Run("show UINewItem"));
            TestGame.Run("tap UINewItem/OKBtn", "wait 3");
            Assert.Equal(150, DB.GetInt("Coins"));
            string shown = TestGame.Run("show UIMission");
            Assert.Contains("MissionContent \"Spend 100 coins\"", shown);
            Assert.Contains("ProgressLabel \"0/100\"", shown);
        });
        dir = Saved(", \"MissionProgress\": 3");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            TestGame.Run("tap UIHud/MissionBtn", "tap UIMission/DoubleBtn");
            Assert.Contains("MockMsg", TestGame.Run("show UIMockADS"));
            Assert.Contains("ItemNum \"x100\"", TestGame.Run("show UINewItem"));
            TestGame.Run("tap UINewItem/OKBtn", "wait 3");
            Assert.Equal(200, DB.GetInt("Coins"));
        });
    }

    [Fact]
    public void FinishedMissionWithoutNetworkGrantsNothing()
    {
        string dir = Saved(", \"MissionProgress\": 3");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            TestGame.Run("net off", "tap UIHud/MissionBtn", "tap UIMission/OKBtn");
            Assert.Contains("Please connect to the internet.", TestGame.Run("show UIInGameNotice"));
            Assert.Equal("", TestGame.Run("show UINewItem"));
            Assert.Equal(100, DB.GetInt("Coins"));
            Assert.Equal(3, MissionManager.Instance.GetCurMissionProgress());
        });
    }

    [Fact]
    public void ProgressCountsOnlyTheCurrentKindUpToItsTargetAndTheLastMissionEndsThem()
    {
        string dir = Saved("");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            MissionManager missions = MissionManager.Instance;
            Assert.True(PaymentManager.GetInstance().ConsumeCoins(50));
            Assert.Equal(0, missions.GetCurMissionProgress());
            UnityEngine.Random.InitState(7);
            TestGame.Run("tap Map3D/Stage1", "tap UIStageInfo/PlayBtn");
            for (int moves = 0; !GameLogic.Singleton.IsStageFinish(); moves++)
            {
                Assert.True(moves < 17);
                TestGame.Run("tap Board");
            }
            Assert.Equal(1, missions.GetCurMissionProgress());
            missions.AddProgress(MissionManager.MissionType.WinStage, 5);
            Assert.Equal(3, missions.GetCurMissionProgress());
            missions.ChangeMission(2);
            Assert.True(PaymentManager.GetInstance().ConsumeCoins(30));
            Assert.Equal(30, missions.GetCurMissionProgress());
        });
        dir = Saved(", \"MissionId\": 6, \"MissionProgress\": 10");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            TestGame.Run("tap UIHud/MissionBtn", "tap UIMission/OKBtn", "tap UINewItem/OKBtn", "wait 8");
            Assert.False(MissionManager.Instance.MissionAvailable());
            Assert.Contains("MissionTitle \"All missions done\"", TestGame.Run("show UIMission"));
            Assert.Equal(1, DB.GetInt("Item_ItemDrawChance"));
        });
    }

    [Fact]
    public void DailyRewardIsClaimedAtLoginAndOnceMoreByVideo()
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, "{\"StageAvailableCount\": 5, \"Coins\": 100}");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            string shown = TestGame.Run("show UIDailyRewards");
            Assert.Contains("Selected", Day(shown, 1));
            Assert.Contains("OKText \"Sign in\"", shown);
            // Off-line the claim waits, and OKBtn takes it once the network is back.
            TestGame.Run("net off", "tap UIDailyRewards/OKBtn", "wait 2", "net on");
            Assert.Equal(100, DB.GetInt("Coins"));
            TestGame.Run("tap UIDailyRewards/OKBtn", "wait 2");
            Assert.Equal(150, DB.GetInt("Coins"));
            shown = TestGame.Run("show UIDailyRewards");
            Assert.Contains("Checked", Day(shown, 1));
            Assert.Contains("WatchVideo [button]", shown);
            TestGame.Run("tap UIDailyRewards/WatchVideo", "wait 2");
            Assert.Equal(200, DB.GetInt("Coins"));
            Assert.Equal("", TestGame.Run("show UIDailyRewards"));
            TestGame.Run("tap UIHud/DailyRewardBtn");
            shown = TestGame.Run("show UIDailyRewards");
            Assert.DoesNotContain("WatchVideo", shown);
            Assert.Contains("OKText \"OK\"", shown);
        });
        // The next day: day 2 is due, and the video is offered again.
        TestGame.Save(dir, "{\"StageAvailableCount\": 5, \"DailyRewardedDay\": 0, \"VideoDaily\": 1, \"DailyGetRewardDay\": "
            + DateTime.Now.AddDays(-1).ToString("yyMMdd") + "}");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.Contains("Selected", Day(TestGame.Run("show UIDailyRewards"), 2));
            TestGame.Run("tap UIDailyRewards/OKBtn", "wait 8");
            Assert.Equal(1, DB.GetInt("Item_Item_AddOneHeart"));
            Assert.Equal(0, DB.GetInt("VideoDaily"));
            Assert.Contains("WatchVideo [button]", TestGame.Run("show UIDailyRewards"));
        });
    }

    [Fact]
    public void DailyRewardStreakGoesOnDayByDayAndStartsAgainAfterSevenOrAGap()
    {
        string dir = Saved("");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            LocalUser user = LocalUser.Current;
            int day;
            Assert.False(user.CanGetDailyReward(out day));
            user.DailyRewardedDay = 3;
            user.DailyGetRewardDay = int.Parse(DateTime.Now.AddDays(-1).ToString("yyMMdd"));
            Assert.True(user.CanGetDailyReward(out day));
            Assert.Equal(4, day);
            user.DailyGetRewardDay = int.Parse(DateTime.Now.AddDays(-2).ToString("yyMMdd"));
            Assert.True(user.CanGetDailyReward(out day));
            Assert.Equal(0, day);
            user.DailyRewardedDay = 6;
            user.DailyGetRewardDay = int.Parse(DateTime.Now.AddDays(-1).ToString("yyMMdd"));
            TestGame.Run("tap UIHud/DailyRewardBtn");
            string shown = TestGame.Run("show UIDailyRewards");
            Assert.Contains("Selected", Day(shown, 1));
            Assert.DoesNotContain("Checked", Day(shown, 7));
        });
    }

    [Fact]
    public void NewItemsAddUpPerKindAndTheCountersEndThatMuchHigher()
    {
        string dir = Saved("");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            PaymentManager.GetInstance().AddCoins(50);
            UINewItem.AppendGold(50);
            PaymentManager.GetInstance().AddCoins(30);
            UINewItem.AppendGold(30);
            PetManager.Singleton.AddPetPoint(10);
            UINewItem.AppendPetPoint(10);
            PetManager.Singleton.AddPetPoint(5);
            UINewItem.AppendPetPoint(5);
            UINewItem.ShowItems(null);
            string shown = TestGame.Run("show UINewItem");
            Assert.Contains("ItemNum \"x80\"", shown);
            Assert.Contains("ItemNum \"x15\"", shown);
            // The counter waits for OK; the save has the points already.
            Assert.Equal(new[] { 0, 15 }, new[] { LocalUser.Current.PetPoint, DB.GetInt("PetPoint") });
            TestGame.Run("tap UINewItem/OKBtn", "wait 2");
            Assert.Equal(180, LocalUser.Current.Coins);
            Assert.Equal(15, LocalUser.Current.PetPoint);
            Assert.Contains("MoneyNumber \"180\"", TestGame.Run("show UIHud"));
        });
    }

    [Fact]
    public void NewItemsTakeSlotsInTheOrderTheyComeAndANewBatchStartsAtTheFirst()
    {
        string dir = Saved("");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            UINewItem.AppendItem(PurchasedItem.ItemDrawChance, 1);
            UINewItem.AppendGold(20);
            UINewItem.AppendItem(PurchasedItem.Item_AddOneHeart, 1);
            UINewItem.AppendItem(PurchasedItem.ItemDrawChance, 2);
            UINewItem.AppendPetPoint(5);
            UINewItem.AppendGold(10);
            UINewItem.ShowItems(null);
            string shown = TestGame.Run("show UINewItem");
            Assert.Matches("Item1 sprite=ItemDrawChance\n *ItemNum \"x3\"\n *Item2 sprite=BoxGold\n *ItemNum \"x30\"\n"
                + " *Item3 sprite=Item_AddOneHeart\n *ItemNum \"x1\"\n *Item4 sprite=BoxPetPoint\n *ItemNum \"x5\"", shown);
            Assert.DoesNotContain("Item5", shown);
            TestGame.Run("tap UINewItem/OKBtn", "wait 8");
            UINewItem.AppendPetPoint(7);
            UINewItem.ShowItems(null);
            shown = TestGame.Run("show UINewItem");
            Assert.Contains("Item1 sprite=BoxPetPoint", shown);
            Assert.DoesNotContain("Item2", shown);
        });
    }
}
