/*
 * Tests the lucky-draw wheel through the running game. Saved writes a player's keys into a new
 * folder before Fresh.Run starts the game there, Open taps the HUD into the wheel window, and
 * Prize cuts the prize board out of the window's text. Spins are paid with a ticket, with coins,
 * as a triple draw, or by a video that then cools down for an hour. Each case checks the wheel's
 * turn, the coins and items in DB, and which buttons are refused. One case zeroes every slot
 * weight but one to force the drawn slot.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityPlayer;
using Xunit;

public class WheelTests
{
    /// <summary>A player past the wheel's stage, started before today, with more keys.</summary>
    static string Saved(int coins, string more = "")
    {
        string dir = TestGame.NewDir();
        // The player is at stage 30 and has logged in once today, and more is appended after those
        // keys, so it must begin with a comma.
        TestGame.Save(dir, MissionTests.Player(30, coins, ", \"LoginDay\": " + DateTime.Now.ToString("yyMMdd") + ", \"LoginCountToday\": 1" + more));
        return dir;
    }

    /// <summary>Opens the wheel from the HUD and gives back what it shows.</summary>
    static string Open()
    {
        TestGame.Run("tap UIHud/LuckyDrawBtn");
        return TestGame.Run("show UIActivityDraw");
    }

    /// <summary>What the prize board shows: its icon sprite and count.</summary>
    static string Prize()
    {
        // Takes the RewardTrans line and the lines after it indented by three or more spaces. With
        // no prize board shown there is no match and the result is an empty string, which the
        // tests use as "no prize shown".
        return Regex.Match(TestGame.Run("show UIActivityDraw"), "RewardTrans\n(  {2,}.*\n?)*").Value;
    }

    [Fact]
    public void WheelShowsTwelveSlotsAndTheTickets()
    {
        string dir = Saved(100, ", \"Item_ItemDrawChance\": 2");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            string shown = Open();
            // Each of the twelve slots shows as a Fan line.
            Assert.Equal(12, Regex.Matches(shown, "\n *Fan").Count);
            Assert.Matches("Icon sprite=BoxGold\n *ItemName \"Coins\"\n *Count \"10\"", shown);
            Assert.Matches("Icon sprite=Item_AddOneHeart\n.*\n *Count \"1\"", shown);
            // The two saved tickets show as x2, and a spin costs one.
            Assert.Contains("ItemNum \"x2\"", shown);
            Assert.Contains("DrawItem \"x1\"", shown);
        });
    }

    [Fact]
    public void TicketSpinTurnsTheWheelOntoTheDrawnSlotAndGetGrantsIt()
    {
        string dir = Saved(100, ", \"Item_ItemDrawChance\": 1");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Open();
            var slots = ActivityManager.Singleton.GetLuckyDrawRewardData();
            // With every weight zero but slot 1's, the draw can only land on slot 1.
            slots.ForEach(s => s.weight = 0);
            slots[1].weight = 1;
            Transform wheel = Player.Find("UIActivityDraw/Wheel").transform;
            TestGame.Run("tap UIActivityDraw/DrawBtn", "wait 1");
            // One second in, the wheel is turning, the ticket is spent and no prize is shown yet.
            Assert.NotEqual(Quaternion.identity.z, wheel.localRotation.z);
            Assert.Contains("ItemNum \"x0\"", TestGame.Run("show UIActivityDraw"));
            Assert.Equal("", Prize());
            TestGame.Run("wait 8");
            // The stop is 1080 - 11×30 = 750 degrees backwards: three full turns less eleven of
            // the twelve 30-degree slots. Only z and w are compared, to three places.
            Quaternion end = Quaternion.Euler(0, 0, -(1080 - 11 * 30));
            Assert.Equal(end.z, wheel.localRotation.z, 3);
            Assert.Equal(end.w, wheel.localRotation.w, 3);
            Assert.Matches("Icon sprite=Item_AddOneHeart\n.*\n *Count \"1\"", Prize());
            TestGame.Run("tap UIActivityDraw/GetBtn", "wait 8");
            // The granted heart item is saved under the key Item_Item_AddOneHeart.
            Assert.Equal(1, DB.GetInt("Item_Item_AddOneHeart"));
            Assert.Equal("", Prize());
        });
    }

    [Fact]
    public void CoinSpinPaysDrawCoinsAndTooFewCoinsOpenTheCoinStore()
    {
        string dir = Saved(100);
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Open();
            TestGame.Run("tap UIActivityDraw/DrawBtn");
            // 100 - 65 shows a coin spin costs 35.
            Assert.Equal(65, DB.GetInt("Coins"));
            TestGame.Run("wait 8");
            Assert.Matches("Icon sprite=BoxGold\n.*\n *Count \"30\"", Prize());
            TestGame.Run("tap UIActivityDraw/GetBtn", "wait 3");
            // 65 left plus the 30-coin prize gives 95.
            Assert.Equal(95, DB.GetInt("Coins"));
        });
        // 20 coins is less than a 35-coin spin, so the spin opens the store on its coin tab, takes
        // no coins and leaves the draw button usable.
        dir = Saved(20);
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Open();
            TestGame.Run("tap UIActivityDraw/DrawBtn");
            Assert.Equal(UIStore.StoreTab.COIN, UIWindowManager.Singleton.GetUIWindow<UIStore>().Tab);
            Assert.Contains("CoinTab", TestGame.Run("show UIStore"));
            Assert.Equal(20, DB.GetInt("Coins"));
            Assert.Contains("DrawBtn [button]", TestGame.Run("show UIActivityDraw"));
        });
    }

    [Fact]
    public void TripleDrawCostsThreeDrawsAndGrantsThriceAndSellGivesTheShownCoins()
    {
        string dir = Saved(300);
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Open();
            string shown = TestGame.Run("tap UIActivityDraw/Draw3Btn", "show UIActivityDraw");
            // A triple draw costs 3 × 35 = 105.
            Assert.Contains("DrawCoin \"105\"", shown);
            Assert.Matches("Draw3Btn \\[button\\]\n *Selected", shown);
            TestGame.Run("tap UIActivityDraw/DrawBtn", "wait 8");
            // 300 - 105 = 195, and the prize of 3 × 30 coins brings it to 285.
            Assert.Equal(195, DB.GetInt("Coins"));
            Assert.Matches("Icon sprite=BoxGold\n.*\n *Count \"90\"", Prize());
            TestGame.Run("tap UIActivityDraw/GetBtn", "wait 3");
            Assert.Equal(285, DB.GetInt("Coins"));
            TestGame.Run("tap UIActivityDraw/DrawBtn", "wait 8");
            // 285 - 105 = 180 after the second triple draw.
            Assert.Equal(180, DB.GetInt("Coins"));
            string prize = Prize();
            Assert.Matches("Icon sprite=ItemAfterGame_PlusStep\n.*\n *Count \"3\"", prize);
            Assert.Contains("WorthGold \"60\"", prize);
            TestGame.Run("tap UIActivityDraw/SellBtn", "wait 3");
            // Selling the three steps pays the 60 shown, so 180 becomes 240 and no steps are kept.
            Assert.Equal(240, DB.GetInt("Coins"));
            Assert.Equal(0, DB.GetInt("Item_ItemAfterGame_PlusStep"));
            // A timed prize thrice runs three times its hours.
            ActivityManager.Singleton.GetLuckyDrawRewardData().ForEach(s => s.goldWeight = s.rewards.Items[0].TimeLimit);
            TestGame.Run("tap UIActivityDraw/DrawBtn", "wait 8", "tap UIActivityDraw/GetBtn", "wait 8");
            // Just under three hours of free hearts remain, so the timer reads 02:59.
            Assert.StartsWith("02:59:", HeartManager.GetFreeHeartRestTimeStr());
        });
    }

    [Fact]
    public void VideoSpinIsFreeThenOffForAnHourAlsoAfterARestart()
    {
        string dir = Saved(0);
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Open();
            TestGame.Run("tap UIActivityDraw/WatchBtn");
            Assert.Contains("MockMsg", TestGame.Run("show UIMockADS"));
            TestGame.Run("wait 8", "tap UIActivityDraw/GetBtn", "wait 8");
            string shown = TestGame.Run("show UIActivityDraw");
            Assert.Contains("WatchBtn [button disabled]", shown);
            // After the free spin the button is off and the countdown reads under one hour.
            Assert.Matches("CountDown \"Free able in 00:59:[0-5][0-9]\"", shown);
            TestGame.Run("quit");
        });
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            string shown = Open();
            Assert.Contains("WatchBtn [button disabled]", shown);
            // After the restart the saved countdown is still running, so the button stays off and
            // a tap shows no ad.
            Assert.Matches("CountDown \"Free able in 00:5[0-9]:[0-5][0-9]\"", shown);
            Assert.Contains("disabled: not tapped", TestGame.Run("tap UIActivityDraw/WatchBtn"));
            Assert.Equal("", TestGame.Run("show UIMockADS"));
        });
    }

    [Fact]
    public void ASpinUnderWayRefusesEveryOtherDraw()
    {
        string dir = Saved(200, ", \"Item_ItemDrawChance\": 2");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Open();
            TestGame.Run("tap UIActivityDraw/DrawBtn", "wait 1");
            foreach (string button in new[] { "DrawBtn", "Draw3Btn", "WatchBtn", "CancelBtn" })
            {
                // While the wheel turns, each draw button and the cancel button refuse taps.
                Assert.Contains("disabled: not tapped", TestGame.Run("tap UIActivityDraw/" + button));
            }
            // Only the one spin's ticket is gone, 2 to 1, and no coins or ads are spent.
            Assert.Equal(1, DB.GetInt("Item_ItemDrawChance"));
            Assert.Equal(200, DB.GetInt("Coins"));
            Assert.Equal("", TestGame.Run("show UIMockADS"));
        });
    }

    [Fact]
    public void TheVideoCoolDownEndsAfterItsHour()
    {
        // The cooldown began an hour ago and its saved end is a minute back, so the video spin is
        // offered again at start.
        long ended = DateTime.Now.AddMinutes(-1).Ticks;
        string dir = Saved(0, ", \"LuckyDrawCountDown\": \"" + DateTime.Now.AddHours(-1).Ticks
            + "\", \"CountDownString\": \"LuckyDrawCountDown_Local|" + ended + "\"");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.True(UIActivityDraw.CanWatchVideo());
            string shown = Open();
            Assert.Contains("WatchBtn [button]", shown);
            Assert.DoesNotContain("Free able in", shown);
        });
    }
}
