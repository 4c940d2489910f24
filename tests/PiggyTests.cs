/*
 * Tests the piggy bank through the running game. Each case starts a fresh game at a chosen stage
 * with the bank's tier and coins preset as saved keys. It then either drives the windows by tap
 * and show commands or calls PiggyManager directly and checks CurrType, CurrCoin and the timers.
 * The UI cases cover filling by won stars, the info and rule windows, free and paid opening
 * through TestStore, the expiry clear window and the login push. The direct cases check tier
 * gating by FinishedStageCount, the coin cap and the three-day countdown of a full bank.
 */
using System;
using UnityEngine.Purchasing;
using Xunit;
using static EventsGame;
using static TestGame;

/// <summary>The piggy bank. Tiers from Config: Free opens at stage 4, 20 coins a star, 150 to open, 600 full;
/// Level1 opens at 10, 600 to open, 2000 full, $5.99; each full bank lasts 3 days.</summary>
public class PiggyTests
{
    /// <summary>
    /// Starts the game at stage, 12 unless given. The tier goes in as its enum number and more is
    /// pasted straight after the coin key, so more must begin with a comma like the keys before it.
    /// </summary>
    static void Bank(PiggyType type, int coins, string more = "", int stage = 12)
    {
        Start(stage, ",\"KEY_PIGGY_TYPE\":" + (int)type + ",\"KEY_PIGGY_COIN\":" + coins + more);
    }

    [Fact]
    public void WonStarsFillTheBankUpToItsCap()
    {
        Fresh.Run(() =>
        {
            Bank(PiggyType.Free, 400, "", 13);
            Assert.True(Play(13));
            // StageStars[12] holds the stars won on stage 13, at 20 coins each: with 3 stars the
            // bank goes from 400 to 460.
            Assert.Equal(400 + 20 * LocalUser.Current.StageStars[12], PiggyManager.Instance.CurrCoin);
            // 590 plus even one star's 20 would be 610, so the win must stop at the 600 cap of the
            // Free tier.
            PiggyManager.Instance.CurrCoin = 590;
            Assert.True(Play(14));
            Assert.Equal(600, PiggyManager.Instance.CurrCoin);
            Assert.Contains("PiggyCoin \"Full\"", TestGame.Run("show UIHud"));
        });
    }

    [Fact]
    public void InfoWindowShowsTheBankItsRulesAndRefusesToOpenBelowTheMinimum()
    {
        Fresh.Run(() =>
        {
            // 100 coins is below the 150 a Free bank needs to open, so opening is refused further
            // down.
            Bank(PiggyType.Free, 100);
            ClearPopUps();
            TestGame.Run("tap UIHud/PiggyBtn");
            string info = TestGame.Run("show UIPiggyInfo");
            Assert.Contains("MaxCoin \"600\"", info);
            Assert.Contains("LabelCurrCoin \"100\"", info);
            Assert.Contains("Collect 150 coins to open the bank.", info);
            Assert.Contains("NotHave1 [button]", info);
            TestGame.Run("tap UIPiggyInfo/HelpBtn");
            Assert.True(Visible<UIPiggyRule>());
            TestGame.Run("tap UIPiggyRule/CloseBtn", "tap UIPiggyInfo/OpenBtn");
            Assert.False(Visible<UIPiggyRule>());
            // The refusal comes as a message box, and the break window never opens.
            Assert.Contains("The bank has too few coins to open.", TestGame.Run("show UIMessageBox"));
            Assert.False(Visible<UIPiggyBreak>());
        });
    }

    [Fact]
    public void FreeBankOpensAndAPaidBankOpensOnlyWhenPaid()
    {
        Fresh.Run(() =>
        {
            // 300 coins clears the 150 minimum and the Free tier asks for no payment.
            Bank(PiggyType.Free, 300);
            ClearPopUps();
            PiggyManager piggy = PiggyManager.Instance;
            TestGame.Run("tap UIHud/PiggyBtn", "tap UIPiggyInfo/OpenBtn", "tap UIPiggyBreak/OpenBtn");
            // The bank's 300 coins go to the player, a draw chance is given, and the tier moves to
            // Level1 empty.
            Assert.Equal(300, LocalUser.Current.Coins);
            Assert.Equal(1, GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemDrawChance));
            Assert.Equal(PiggyType.Level1, piggy.CurrType);
            Assert.Equal(0, piggy.CurrCoin);
            Assert.Null(LoginState.Instance.GetPopUpWindow());
            Assert.Contains("PiggyCoin \"0\"", TestGame.Run("show UIHud"));

            // 700 is above Level1's 600 minimum, so the break window opens with the $5.99 price.
            piggy.CurrCoin = 700;
            TestGame.Run("tap UIHud/PiggyBtn", "tap UIPiggyInfo/OpenBtn");
            Assert.Contains("LabelPrice \"$5.99\"", TestGame.Run("show UIPiggyBreak"));
            TestGame.Run("tap UIPiggyBreak/OpenBtn", "wait 1");
            // TestStore refuses payment until Pays is set, so the failed purchase leaves the tier
            // and the 700 coins as they were.
            Assert.Contains("The purchase failed.", TestGame.Run("show UIMessageBox"));
            Assert.Equal(PiggyType.Level1, piggy.CurrType);
            Assert.Equal(700, piggy.CurrCoin);

            TestStore.Pays = true;
            TestGame.Run("tap UIPiggyBreak/OpenBtn", "wait 1");
            Assert.Equal(PiggyType.Level2, piggy.CurrType);
            // 300 kept from the free bank plus the 700 paid out gives 1000.
            Assert.Equal(1000, LocalUser.Current.Coins);
            Assert.Equal(1, GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemAfterGame_PlusStep));
            Assert.False(Visible<UIPiggyBreak>());
        });
    }

    [Fact]
    public void AnExpiredFullBankIsEmptiedAndTheClearWindowComes()
    {
        Fresh.Run(() =>
        {
            // A full Level1 bank whose open time is 3.5 days back is half a day past its 3 days.
            // The time is written with Convert.ToString, so it uses the current culture's date
            // format.
            Bank(PiggyType.Level1, 2000, ",\"KEY_ALREADY_MIN_COIN\":1,\"KEY_PIGGY_OPEN_TIME\":\"" + Convert.ToString(DateTime.UtcNow.AddDays(-3.5)) + "\"");
            Assert.True(Reach<UIPiggyClear>());
            Assert.Equal(0, PiggyManager.Instance.CurrCoin);
            TestGame.Run("tap UIPiggyClear/OkBtn");
            Assert.False(Visible<UIPiggyClear>());
            // Clearing counts one reset and lifts the minimum-coin flag that was saved as 1.
            Assert.Equal(1, PiggyManager.Instance.PiggyResetTimes);
            Assert.False(PiggyManager.Instance.AlreadyMinCoin);
        });
    }

    [Fact]
    public void LoginPushOffersABankThatCanOpen()
    {
        Fresh.Run(() =>
        {
            // 700 is over Level1's 600 minimum, so a push is offered at login.
            Bank(PiggyType.Level1, 700);
            Assert.True(Reach<UIPiggyPush>());
            string push = TestGame.Run("show UIPiggyPush");
            Assert.Contains("LabelCoin \"700\"", push);
            Assert.Contains("LabelPrice \"$5.99\"", push);
            TestGame.Run("tap UIPiggyPush/ButtonClose");
            Assert.False(Visible<UIPiggyPush>());
            Assert.False(PiggyManager.Instance.PushOnLogin);
        });
        Fresh.Run(() =>
        {
            // 500 is below 600, so this login sets no push.
            Bank(PiggyType.Level1, 500);
            Assert.False(PiggyManager.Instance.PushOnLogin);
        });
    }

    [Fact]
    public void TiersOpenByFinishedStagesAndEndAfterTheLast()
    {
        Fresh.Run(() =>
        {
            Bank(PiggyType.Null, 0);
            PiggyManager piggy = PiggyManager.Instance;
            // A finished count of 2 means stage 3 is the newest, one short of the Free tier's
            // stage 4; a count of 3 opens it.
            LocalUser.Current.FinishedStageCount = 2;
            piggy.IsCanOpenPiggy();
            Assert.False(piggy.isPiggyOpen);
            LocalUser.Current.FinishedStageCount = 3;
            piggy.IsCanOpenPiggy();
            Assert.True(piggy.isPiggyOpen);
            Assert.Equal(PiggyType.Free, piggy.CurrType);
            // Level2 opens at stage 30: before it the tier is kept, closed and empty.
            piggy.CurrType = PiggyType.Level2;
            piggy.CurrCoin = 900;
            LocalUser.Current.FinishedStageCount = 28;
            piggy.IsCanOpenPiggy();
            Assert.False(piggy.isPiggyOpen);
            Assert.Equal(PiggyType.Level2, piggy.CurrType);
            Assert.Equal(0, piggy.CurrCoin);
            piggy.CurrType = PiggyType.Level3;
            // Level3 with a finished count of 49 ends the run of tiers: OpenPiggy turns it to
            // Finish and leaves the bank closed.
            LocalUser.Current.FinishedStageCount = 49;
            piggy.OpenPiggy();
            Assert.Equal(PiggyType.Finish, piggy.CurrType);
            Assert.False(piggy.isPiggyOpen);
        });
    }

    [Fact]
    public void CoinsComeByStarsUpToTheCapAndAFullBankCountsDown()
    {
        Fresh.Run(() =>
        {
            Bank(PiggyType.Free, 0);
            PiggyManager piggy = PiggyManager.Instance;
            // 3 stars at 20 coins each add 60 to an empty bank.
            piggy.AddCoinToPiggy(3);
            Assert.Equal(60, piggy.CurrCoin);
            Assert.Equal(TimeSpan.Zero, piggy.GetCountDown());
            // 590 + 20 = 610, capped to 600.
            piggy.CurrCoin = 590;
            piggy.AddCoinToPiggy(1);
            Assert.Equal(600, piggy.CurrCoin);
            // The countdown starts when a refresh finds the bank full.
            piggy.IsCanOpenPiggy();
            // A full bank lasts 3 days, so a fresh countdown reads just under 72 hours.
            Assert.InRange(piggy.GetCountDown().TotalHours, 71.9, 72);
            // With the open time 2 days back, the coins stay and about 24 hours are left.
            piggy.OpenTime = DateTime.UtcNow.AddDays(-2);
            piggy.IsCanOpenPiggy();
            Assert.Equal(600, piggy.CurrCoin);
            Assert.InRange(piggy.GetCountDown().TotalHours, 23.9, 24);
            // At 3 days the countdown is zero, and the next refresh empties the bank and marks the
            // clear countdown.
            piggy.OpenTime = DateTime.UtcNow.AddDays(-3);
            Assert.Equal(TimeSpan.Zero, piggy.GetCountDown());
            piggy.IsCanOpenPiggy();
            Assert.Equal(0, piggy.CurrCoin);
            Assert.True(piggy.IsClearCountDown);
        });
    }
}
