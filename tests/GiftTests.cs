/*
 * These tests cover the offer windows (gift bags) as a player meets them: at login, behind the
 * daily reward, reopened from the HUD, bought through the store, or earned with videos. Player
 * writes a save whose keys set the stage and today's daily-reward day, and Slot adds a saved login
 * offer that started some hours ago. GiftComesUp closes the pop-ups in front until UIGift is on
 * top. Pops and Offer test one offer on its own against the player's stage, coins, payments,
 * hearts, weekday and date, and free the slot again so that each rule starts clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class GiftTests
{
    /// <summary>
    /// Today packs the two-digit year, the month and the day into one YYMMDD-style number, the form
    /// the saved DailyGetRewardDay key is compared with.
    /// </summary>
    static readonly int Today = DateTime.Now.Year % 100 * 10000 + DateTime.Now.Month * 100 + DateTime.Now.Day;

    /// <summary>A player at stage (past stage 1) who took today's daily reward (or not), with keys added before the start.</summary>
    static string Player(bool dailyTaken = true, string keys = "", int stage = 2)
    {
        string dir = TestGame.NewDir();
        // A dailyTaken of false saves 0 as the reward day, which leaves today's daily reward still
        // due.
        TestGame.Save(dir, TestGame.Keys(stage, ", \"DailyGetRewardDay\": " + (dailyTaken ? Today : 0) + keys));
        return dir;
    }

    /// <summary>The saved slot of the login offer: offer id, started hoursAgo.</summary>
    static string Slot(int id, double hoursAgo)
    {
        // The _1 suffix is the login slot; the start time is stored as DateTime ticks inside a
        // JSON string, so a Slot with hoursAgo 25 puts the start one hour past a 24-hour offer.
        return ", \"CurrentGiftBagId_1\": " + id + ", \"CurrentGiftBagPopCount_1\": 1, \"StartGiftTime_1\": \"" + DateTime.Now.AddHours(-hoursAgo).Ticks + "\"";
    }

    /// <summary>Closes the login pop-ups in front of the offer window, as the player would.</summary>
    static bool GiftComesUp()
    {
        // At most ten pop-ups are closed, each followed by a short wait so the next one can come
        // up; any pop-up on top that is not UIGift is closed.
        for (int i = 0; i < 10 && !(LoginState.Instance.GetPopUpWindow() is UIGift); i++)
        {
            LoginState.Instance.ClosePopUpWindow();
            TestGame.Run("wait 0.2");
        }
        return LoginState.Instance.GetPopUpWindow() is UIGift;
    }

    static int Hearts()
    {
        return GameUserItemManager.Instance.GetItemCount(PurchasedItem.Item_AddOneHeart);
    }

    /// <summary>Takes the rewards shown for offer id; checks what they added and that the offer is bought and gone.</summary>
    static void TakeRewards(int id, int coins, int hearts)
    {
        TestGame.Run("tap UINewItem/OKBtn", "wait 8");
        // The three values are compared as one tuple, so coins, hearts and the bought flag for
        // this id must all match at once, with the flag at 1.
        Assert.Equal((coins, hearts, 1), (LocalUser.Current.Coins, Hearts(), LocalUser.Current.HasBuyNewGiftBags[id]));
        Assert.Null(LoginState.Instance.GetPopUpWindow());
        // A bought offer must no longer be able to pop at login.
        Assert.False(GiftBagManager.Instance.CheckCanPop(GiftBagManager.PopPos.Login));
    }

    [Fact]
    public void TheOfferComesAtLoginAfterTheDailyRewardAndTheHudReopensIt()
    {
        // Past the daily reward's open stage, a due daily reward keeps the offer away.
        string due = Player(false, "", 3);
        Fresh.Run(() =>
        {
            TestGame.Start(due);
            // At stage 3 the due daily reward takes the offer's place, and the offer is left for
            // the HUD's Home position.
            Assert.False(GiftComesUp());
            Assert.Equal(GiftBagManager.PopPos.Home, UIGift.popPos);
        });
        // Below it, the offer comes.
        string early = Player(false);
        Fresh.Run(() =>
        {
            TestGame.Start(early);
            Assert.True(GiftComesUp());
            string gift = TestGame.Run("show UIGift");
            // A 24-hour offer that has just started shows 23:5x left, both in its window and on
            // the HUD countdown.
            Assert.Matches("TimeLeft \"23:5", gift);
            Assert.Contains("Reward1 sprite=BoxGold", gift);
            Assert.Matches("GiftBagCountDown \"23:5", TestGame.Run("show UIHud"));
            TestGame.Run("tap UIGift/CloseBtn");
            // Closing the window moves the offer to the Home position, from where the HUD's
            // GiftBagBtn opens it again.
            Assert.Equal(GiftBagManager.PopPos.Home, UIGift.popPos);
            Assert.Contains("tapped", TestGame.Run("tap UIHud/GiftBagBtn"));
            Assert.IsType<UIGift>(LoginState.Instance.GetPopUpWindow());
        });
    }

    [Fact]
    public void AStoreOfferGrantsNothingUnpaidAndItsRewardsOnceWhenPaid()
    {
        string dir = Player(true, Slot(1, 1));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.True(GiftComesUp());
            Assert.Contains("Price \"$1.99\"", TestGame.Run("show UIGift"));
            int coins = LocalUser.Current.Coins, hearts = Hearts();
            TestGame.Run("tap UIGift/BuyBtn", "wait 1");
            // The test store does not pay by default, so the first buy shows the localized failure
            // message and the bought flag stays at 0.
            Assert.Contains(Localization.Get("PurchaseFailed"), TestGame.Run("show"));
            Assert.Equal(0, LocalUser.Current.HasBuyNewGiftBags[1]);
            // The failure leaves other pop-ups in front, so the offer window has to be brought
            // back before the second buy.
            GiftComesUp();
            UnityEngine.Purchasing.TestStore.Pays = true;
            TestGame.Run("tap UIGift/BuyBtn", "wait 1");
            string shown = TestGame.Run("show UINewItem");
            Assert.Contains("BoxGold", shown);
            Assert.Contains("BoxPetPoint", shown);
            Assert.Contains("Item_AddOneHeart", shown);
            // Offer 1 grants 500 coins, 3 hearts and 20 pet points, and these are added only once.
            TakeRewards(1, coins + 500, hearts + 3);
            Assert.Equal(20, LocalUser.Current.PetPoint);
            TestGame.Run("quit");
        });
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            // A bought offer does not come back at the next login.
            Assert.False(GiftComesUp());
        });
    }

    [Fact]
    public void AVideoOfferCountsEachVideoAndGrantsAfterTheLast()
    {
        string dir = Player(true, Slot(2, 1));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.True(GiftComesUp());
            int coins = LocalUser.Current.Coins, hearts = Hearts();
            // Offer 2 takes three videos: the first two taps leave 2 and then 1, and the third tap
            // below grants the rewards.
            for (int left = 2; left >= 1; left--)
            {
                TestGame.Run("tap UIGift/BuyBtn", "wait 0.1");
                string gift = TestGame.Run("show UIGift");
                Assert.Contains("VideosLeft \"" + left + "\"", gift);
                // After a video the cool-down starts at 30 minutes, so the display reads 00:30:00
                // or just under it.
                Assert.Matches("VideoCD \"00:(29:5|30:00)", gift);
                Assert.Contains("disabled", TestGame.Run("tap UIGift/BuyBtn"));
                // Thirty minutes on: the next video can be watched.
                GiftBagManager.Instance.CurrentGift.watchAdsTime = GlobalVars.TimeNow.AddMinutes(-31);
                TestGame.Run("wait 0.1");
            }
            TestGame.Run("tap UIGift/BuyBtn", "wait 0.1");
            Assert.Contains("BoxGold", TestGame.Run("show UINewItem"));
            TakeRewards(2, coins + 100, hearts + 1);
        });
    }

    [Fact]
    public void AnOfferPastItsHoursIsNotShownAndAfterItsCoolDownANewOneComes()
    {
        // An offer started 25 hours ago is past its hours: it is not shown, but its saved id stays
        // in the slot.
        string expired = Player(true, Slot(1, 25));
        Fresh.Run(() =>
        {
            TestGame.Start(expired);
            Assert.False(GiftComesUp());
            Assert.False(GiftBagManager.Instance.CheckCanPop(GiftBagManager.PopPos.Login));
            Assert.Equal(1, DB.GetInt("CurrentGiftBagId_1"));
        });
        string cooled = Player(true, Slot(1, 49));
        Fresh.Run(() =>
        {
            TestGame.Start(cooled);
            Assert.True(GiftComesUp());
            // At 49 hours the cool-down is over, so a new offer starts and its start time is
            // rewritten to the present moment.
            Assert.InRange(new DateTime(DB.GetLong("StartGiftTime_1")), DateTime.Now.AddMinutes(-1), DateTime.Now);
        });
    }

    /// <summary>Whether the offer alone would be picked; a picked one is run out and freed again.</summary>
    static bool Pops(CloudGiftBag gift)
    {
        GiftBagManager manager = GiftBagManager.Instance;
        // The manager's list is replaced, so only this offer can be picked.
        manager.GiftBags = new List<CloudGiftBag> { gift };
        bool popped = false;
        manager.PopGift(GiftBagManager.PopPos.GameToMap, () => popped = true);
        if (popped)
        {
            // Setting activeTime to MinValue makes the picked offer look long expired, so Update
            // frees its slot; with PopMaxcount 9, one show is not enough to ban it.
            manager.CurrentGift.activeTime = DateTime.MinValue;
            manager.Update();
        }
        return popped;
    }

    static CloudGiftBag Offer()
    {
        // The first live rule changes nothing and is still picked, so the -1 in PayCount and
        // HeartCount leaves those checks open.
        return new CloudGiftBag { Id = 5, PopPosition = (int)GiftBagManager.PopPos.GameToMap, Active = true, PayCount = -1, HeartCount = -1, Duration = 24, PopMaxcount = 9, Rewards = new GameRewards() };
    }

    [Fact]
    public void AnOfferIsPickedOnlyWhenEveryRuleHolds()
    {
        Fresh.Run(() =>
        {
            TestGame.Start(Player());
            DateTime now = GlobalVars.TimeNow;
            // The player: stage 2, no coins, never paid, five hearts.
            Action<CloudGiftBag>[] live =
            {
                g => { }, g => { g.StageFrom = 1; g.StageTo = 3; }, g => g.GoldTo = 10, g => g.PayCount = 0,
                g => g.Week = (int)now.DayOfWeek + 1, g => g.SpecialDate = now.Date, g => g.SpecialDate = new DateTime(2000, 1, 1),
            };
            // Each of these must block the offer: a bound equal to stage 2 on either side, 0 coins
            // under GoldFrom 5, a payer-only PayFrom, a HeartCount of 0 against five hearts,
            // tomorrow's weekday, yesterday's date, or an inactive offer.
            Action<CloudGiftBag>[] dead =
            {
                g => g.StageFrom = 2, g => g.StageTo = 2, g => g.GoldFrom = 5, g => g.PayFrom = 1, g => g.HeartCount = 0,
                g => g.Week = (int)now.AddDays(1).DayOfWeek + 1, g => g.SpecialDate = now.Date.AddDays(-1), g => g.Active = false,
            };
            // Each rule is paired with its expected result, true for live and false for dead, and
            // is applied to a new Offer so that no change carries over.
            foreach (var rule in live.Select(r => (r, true)).Concat(dead.Select(r => (r, false))))
            {
                CloudGiftBag gift = Offer();
                rule.Item1(gift);
                Assert.Equal(rule.Item2, Pops(gift));
            }
        });
    }

    [Fact]
    public void AnOfferShownItsMaximumUnboughtIsBannedWithItsSavedSlot()
    {
        Fresh.Run(() =>
        {
            TestGame.Start(Player());
            CloudGiftBag gift = Offer();
            gift.PopMaxcount = 1;
            GiftBagManager.Instance.GiftBags = new List<CloudGiftBag> { gift };
            GiftBagManager.Instance.PopGift(GiftBagManager.PopPos.GameToMap, () => { });
            // The GameToMap position saves its offer in slot _2, while the login position uses _1.
            Assert.Equal(5, DB.GetInt("CurrentGiftBagId_2"));
            // With Duration 24, an activeTime 24 hours back makes Update end the offer.
            gift.activeTime = GlobalVars.TimeNow.AddHours(-24);
            GiftBagManager.Instance.Update();
            // Ended after its single allowed show and never bought, offer 5 is banned under the
            // BiftBagPopLimit_5 key, and its slot key is removed.
            Assert.Equal(1, DB.GetInt("BiftBagPopLimit_5"));
            Assert.False(DB.HasKey("CurrentGiftBagId_2"));
            Assert.Null(GiftBagManager.Instance.GetCurrent(GiftBagManager.PopPos.GameToMap));
            gift.activeTime = DateTime.MinValue;
            // Even with its time cleared, the banned offer is no longer picked.
            Assert.False(Pops(gift));
        });
    }
}
