/*
 * Checks the saved player rules that the other tests lean on, each test inside its own Fresh.Run
 * after TestGame.Start has loaded a game. Reward strings and config tables are parsed and looked
 * up, items are added, spent and run out, and the daily reward streak is read from stored day
 * stamps. The restart test shares one save directory between two Fresh.Run blocks. The first block
 * writes the values and ends with "quit", and the second starts from the same directory and reads
 * them back. Hearts are then refilled from a moved "HeartTime".
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The rules of the player data, items, hearts and tables that the jobs rest on.</summary>
public class CoreTests
{
    [Fact]
    public void RewardStringsAndTablesParseIntoRewards()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            // Entries are split by commas into name:value, with an optional third part as a time
            // limit. An item name becomes an Item reward with that item as its ItemId, so the last
            // entry is an Item worth 1 with TimeLimit 6.
            GameRewards rewards = CapsConfig.TranslateStrToRewards("Gold:100,PetPoint:3,Gift:1,ItemDrawChance:2,Item_InfiniteHeart:1:6");
            Assert.Equal(new[] { GameRewardType.Gold, GameRewardType.PetPoint, GameRewardType.Gift, GameRewardType.Item, GameRewardType.Item },
                rewards.Items.ConvertAll(v => v.Type));
            Assert.Equal(new[] { 100, 3, 1, 2, 1 }, rewards.Items.ConvertAll(v => v.Value));
            Assert.Equal(PurchasedItem.ItemDrawChance, rewards.Items[3].ItemId);
            Assert.Equal(new[] { 0, 0, 0, 0, 6 }, rewards.Items.ConvertAll(v => v.TimeLimit));
            // An empty string yields no rewards, while a name that is neither a known type nor an
            // item throws an ArgumentException or a subclass of it.
            Assert.Empty(CapsConfig.TranslateStrToRewards("").Items);
            Assert.ThrowsAny<ArgumentException>(() => CapsConfig.TranslateStrToRewards("Diamond:5"));

            // Table lookups answer null for a missing row instead of throwing: stage 18 has a
            // hard-stage row and stage 19 has none, level 6 has rewards and level 7 has none.
            Assert.NotNull(CapsConfig.GetHardStage(18));
            Assert.Null(CapsConfig.GetHardStage(19));
            Assert.Null(CapsConfig.GetLevelRewards(7));
            Assert.Equal(PurchasedItem.ItemPreGame_AddEatColor, CapsConfig.GetLevelRewards(6).rewards.Items[0].ItemId);
            Assert.Equal(new[] { 20, 40 }, CapsConfig.MapBlockers[0].ConvertAll(b => b.Stage));
            Assert.Equal(new[] { PiggyType.Free, PiggyType.Level1, PiggyType.Level2, PiggyType.Level3 }, CapsConfig.Instance.PiggyConfigMap.Keys);
            Assert.Equal(1, CapsConfig.Instance.PiggyConfigMap[PiggyType.Free].fullReward[PurchasedItem.ItemPreGame_AddEatColor]);
            Assert.Equal(25, CustomConfig.OpenLuckyDrawStage);
        });
    }

    [Fact]
    public void ItemsCountSpendAndExpireAndInfiniteHeartsAreTime()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            GameUserItemManager items = GameUserItemManager.Instance;
            // The fresh player may already hold some of this item, so every amount below is
            // counted from "before".
            int before = items.GetItemCount(PurchasedItem.ItemAfterGame_PlusStep);
            items.AddItem(PurchasedItem.ItemAfterGame_PlusStep, 2);
            // Asking for three more than is held fails and takes nothing, which the next line
            // proves when exactly before + 2 still succeeds and leaves 0.
            Assert.False(items.UseItem(PurchasedItem.ItemAfterGame_PlusStep, before + 3));
            Assert.True(items.UseItem(PurchasedItem.ItemAfterGame_PlusStep, before + 2));
            Assert.Equal(0, items.GetItem(PurchasedItem.ItemAfterGame_PlusStep).Count);

            // A third argument makes the item timed. It is not counted among the Normal items but
            // still shows as 1 in GetItemCount.
            items.AddItem(PurchasedItem.ItemPreGame_AddEatColor, 1, 2);
            Assert.Equal(0, items.GetItemCountByItemType(PurchasedItem.ItemPreGame_AddEatColor, GameUserItemManager.UserItemType.Normal));
            Assert.Equal(1, items.GetItemCount(PurchasedItem.ItemPreGame_AddEatColor));
            Assert.True(items.UseItem(PurchasedItem.ItemPreGame_AddEatColor, 1));
            // A second use of the one timed item still succeeds, so it is bounded by its end time,
            // stored as UTC ticks under "ItemTimeLimit_" plus the item name, rather than by its
            // count.
            Assert.True(items.UseItem(PurchasedItem.ItemPreGame_AddEatColor, 1));
            DB.SetLong("ItemTimeLimit_ItemPreGame_AddEatColor", GlobalVars.TimeUtcNow.AddMinutes(-1).Ticks);
            Assert.False(items.UseItem(PurchasedItem.ItemPreGame_AddEatColor, 1));

            // An infinite heart becomes time instead of a count: 2 leaves 0 items and about two
            // hours of free hearts ("01:59…").
            items.AddItem(PurchasedItem.Item_InfiniteHeart, 1, 2);
            Assert.Equal(0, items.GetItemCount(PurchasedItem.Item_InfiniteHeart));
            Assert.StartsWith("01:59", HeartManager.GetFreeHeartRestTimeStr());
            // StartFreeHeart adds to the running time rather than replacing it, so two more hours
            // give "03:59…".
            HeartManager.StartFreeHeart(2);
            Assert.StartsWith("03:59", HeartManager.GetFreeHeartRestTimeStr());
        });
    }

    [Fact]
    public void PlayerFieldsAndHeartsSurviveARestart()
    {
        string dir = TestGame.NewDir();
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.Equal(1, LocalUser.Current.StageAvailableCount);
            LocalUser.Current.StageAvailableCount = 8;
            LocalUser.Current.FinishedStageCount = 7;
            PetManager.Singleton.AddPetPoint(12);
            LocalUser.Current.StageStars[0] = 3;
            LocalUser.Current.RiddleStars[1] = 2;
            // The star arrays are written under their keys so that the second run can read the
            // changed elements back.
            DB.SetIntArray("StageStars", LocalUser.Current.StageStars);
            DB.SetIntArray("RiddleStars", LocalUser.Current.RiddleStars);
            GameUserItemManager.Instance.AddItem(PurchasedItem.ItemDrawChance, 4);
            HeartManager.HeartCount = 2;
            TestGame.Run("quit");
        });
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            // TotalStar is 3 stage stars plus 2 riddle stars, which gives 5.
            Assert.Equal(new[] { 8, 7, 12, 5 }, new[] { LocalUser.Current.StageAvailableCount, LocalUser.Current.FinishedStageCount, LocalUser.Current.PetPoint, LocalUser.Current.TotalStar });
            Assert.Equal(1, LocalUser.Current.LoginCountToday);
            // Only a lower bound is checked for the draw chances.
            Assert.True(GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemDrawChance) >= 4);
            Assert.Equal(2, HeartManager.HeartCount);
            // 65 minutes later two hearts of 30 minutes are back, and the next one is 25 minutes away.
            DB.SetLong("HeartTime", GlobalVars.TimeUtcNow.AddMinutes(-65).Ticks);
            HeartManager.RefreshHeart();
            Assert.Equal(4, HeartManager.HeartCount);
            // HeartTime moves forward by the two whole intervals it paid for, from 65 to 5 minutes
            // ago, so the 5 minutes already spent toward the next heart are kept.
            Assert.InRange((GlobalVars.TimeUtcNow - HeartManager.GetHeartTime).TotalMinutes, 4.9, 5.1);
            // Right after that step less than one interval has passed, so a second refresh adds
            // nothing.
            HeartManager.RefreshHeart();
            Assert.Equal(4, HeartManager.HeartCount);
        });
    }

    [Fact]
    public void DailyRewardKeepsItsStreakOnlyDayAfterDay()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            int day;
            Assert.True(LocalUser.Current.CanGetDailyReward(out day));
            // A player who has never claimed starts the streak at day 0.
            Assert.Equal(0, day);
            Func<int, int> stamp = ago =>
            {
                // Each stamp is the server date that many days back, written as the digits yymmdd:
                // the two-digit year times 10000, plus the month times 100, plus the day.
                DateTime d = GlobalVars.ServerTime.AddDays(-ago);
                return d.Year % 100 * 10000 + d.Month * 100 + d.Day;
            };
            LocalUser.Current.DailyRewardedDay = 4;
            LocalUser.Current.DailyGetRewardDay = stamp(1);
            // Claimed day 4 yesterday, so today's claim continues the streak as day 5.
            Assert.True(LocalUser.Current.CanGetDailyReward(out day));
            Assert.Equal(5, day);
            LocalUser.Current.DailyGetRewardDay = stamp(2);
            // A gap of two days breaks the streak, and the claim starts again at day 0.
            Assert.True(LocalUser.Current.CanGetDailyReward(out day));
            Assert.Equal(0, day);
            LocalUser.Current.DailyGetRewardDay = stamp(0);
            // Already claimed today: no claim is allowed, and day reports the last claimed index,
            // 4.
            Assert.False(LocalUser.Current.CanGetDailyReward(out day));
            Assert.Equal(4, day);
        });
    }
}
