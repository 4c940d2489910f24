using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityPlayer;
using Xunit;
using static TestGame;

public class PaymentTests
{
    /// <summary>What the game printed (its log and analytics events) while body ran.</summary>
    static string Log(Action body)
    {
        // The finally block puts the old error writer back even when body throws, so a failed
        // assertion inside body never leaves later tests writing into this StringWriter.
        StringWriter log = new StringWriter();
        TextWriter error = Console.Error;
        Console.SetError(log);
        try
        {
            body();
        }
        finally
        {
            Console.SetError(error);
        }
        return log.ToString();
    }

    static string Message()
    {
        // Returns an empty string when no message box is up, so Assert.Contains on the result
        // fails instead of reading text from a window that isn't showing.
        return Visible<UIMessageBox>() ? TestGame.Run("show UIMessageBox") : "";
    }

    [Fact]
    public void SavedCoinsLoadAndAddedCoinsAreSavedAtOnce()
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, "{\"Coins\": 250}");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.Equal(250, LocalUser.Current.Coins);
            PaymentManager.GetInstance().AddCoins(50);
            // The file is read before any quit, so AddCoins must write to disk at once: 250 saved
            // plus 50 added is 300.
            Assert.Contains("\"Coins\": 300", File.ReadAllText(Path.Combine(dir, PlayerPrefs.FileName)));
            // Spending more than the balance is refused; 301 against 300 fails and spending
            // exactly 300 leaves 0.
            Assert.False(PaymentManager.GetInstance().ConsumeCoins(301));
            Assert.True(PaymentManager.GetInstance().ConsumeCoins(300));
            Assert.Equal(0, LocalUser.Current.Coins);
        });
    }

    [Fact]
    public void ConsumeCoinsRefusesNothingAndTheCapAndMarksLowCoins()
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, "{\"Coins\": 100000000}");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            PaymentManager payment = PaymentManager.GetInstance();
            // A saved balance of 100000000 refuses even a one-coin spend.
            Assert.False(payment.ConsumeCoins(1));
            DB.SetInt("Coins", 150);
            // DB.SetInt changes only the stored value; ReloadCoins is needed before the manager
            // sees 150.
            payment.ReloadCoins();
            // A zero-coin spend is refused even with coins on hand.
            Assert.False(payment.ConsumeCoins(0));
            Assert.True(payment.ConsumeCoins(40));
            Assert.False(DB.HasKey("LowCoinsTime"));
            // 150 - 40 = 110 leaves no low-coins mark and 110 - 20 = 90 sets it, so the mark's
            // threshold lies above 90 and no higher than 110.
            Assert.True(payment.ConsumeCoins(20));
            Assert.True(DB.HasKey("LowCoinsTime"));
            // Going back up to 140 (90 + 50) removes the mark again.
            payment.AddCoins(50);
            Assert.False(DB.HasKey("LowCoinsTime"));
            Assert.Equal(140, LocalUser.Current.Coins);
        });
    }

    [Fact]
    public void TheActivityAndTheCoinButtonOpenTheCoinStoreUnlessItIsHidden()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            TestGame.Run("tap UIActivity/OKBtn");
            // The cart type records which window opened the store, here the activity's OK button.
            Assert.Equal("UIActivity", PaymentManager.GetInstance().CartType);
            string store = TestGame.Run("show UIStore");
            Assert.Contains("Coins \"550\"", store);
            Assert.Contains("Price \"$4.99\"", store);
            TestGame.Run("tap UIStore/CloseBtn");
            GameEnviroment.Instance.HideStore = 1;
            TestGame.Run("tap UIHud/AddCoinBtn");
            Assert.Contains("The store is closed.", Message());
        });
        Fresh.Run(() =>
        {
            TestGame.Start();
            // HideStore is set before the activity button is tapped, so the store window must
            // never open.
            GameEnviroment.Instance.HideStore = 1;
            TestGame.Run("tap UIActivity/OKBtn");
            Assert.Contains("The store is closed.", Message());
            Assert.False(Visible<UIStore>());
            GameEnviroment.Instance.HideStore = 0;
            TestGame.Run("tap UIMessageBox/OkBtn", "tap UIHud/AddCoinBtn");
            // After HideStore is cleared, the store opened from the HUD button records "UIStore"
            // as the cart type.
            Assert.Equal("UIStore", PaymentManager.GetInstance().CartType);
            Assert.True(Visible<UIStore>());
        });
    }

    [Fact]
    public void AnUnpaidCoinPackOrSubscriptionWaitsThenFailsAndGrantsNothing()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            TestGame.Run("tap UIActivity/OKBtn");
            // The wait window is checked before any frame runs; one frame later the unpaid
            // purchase has failed and the wait window is gone.
            Player.Tap("UIStore/Pack2/BuyBtn");
            Assert.Contains("Waiting for the store...", Player.Show("UIWait"));
            Player.Frame();
            Assert.Contains("The purchase failed.", Message());
            Assert.False(Visible<UIWait>());
            Assert.Equal(0, LocalUser.Current.Coins);
            TestGame.Run("tap UIMessageBox/OkBtn", "tap UIStore/CloseBtn", "tap UIHud/SubscribeBtn", "tap UISubscribe/SubscribeBtn");
            Assert.Contains("The purchase failed.", Message());
            Assert.False(SubscribeManager.Instance.HadSubscribe);
            // A failed purchase adds nothing to the stored purchase count.
            Assert.Equal(0, DB.GetInt("PurchaseCount"));
        });
    }

    [Fact]
    public void AnUnpaidContinueBringsTheGameEndBack()
    {
        Fresh.Run(() =>
        {
            EventsGame.Start(9);
            // A fixed seed makes the board, and so the five taps that follow, repeat the same way
            // on every run.
            UnityEngine.Random.InitState(1);
            TestGame.Run("tap UIActivity/CancelBtn", "tap Map3D/Stage9", "tap UIStageInfo/PlayBtn");
            for (int i = 0; i < 5; i++)
            {
                TestGame.Run("tap Board");
            }
            TestGame.Run("wait 2", "tap UIGameEnd/PlayOnWithBuy1");
            Assert.False(Visible<UIGameEnd>());
            Assert.Contains("The purchase failed.", Message());
            TestGame.Run("tap UIMessageBox/OkBtn");
            // After the failed continue is dismissed, the game-end window is again the state's
            // pop-up, so the player can still choose.
            Assert.Same(UIWindowManager.Singleton.GetUIWindow<UIGameEnd>(), GameState.Instance.GetPopUpWindow());
        });
    }

    [Fact]
    public void APaidCoinPackGrantsItsCoinsAndCountsAsTheFirstPurchase()
    {
        string dir = TestGame.NewDir();
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            TestStore.Pays = true;
            TestGame.Run("tap UIActivity/OKBtn", "tap UIStore/Pack2/BuyBtn");
            // Only the log of the wait is captured, since that is when the paid purchase completes
            // and the first-pay events are sent.
            string log = Log(() => TestGame.Run("wait 0.1"));
            Assert.Equal(550, LocalUser.Current.Coins);
            Assert.Contains("Thank you! You got 550 coins.", Message());
            Assert.Contains("[GA] design FirstPay", log);
            Assert.Contains("[FB] FirstPayment", log);
            Assert.Equal(4.99f, PaymentManager.PurchaseInTotal, 3);
            // The first purchase also records a count of 1 and purchase stage 1, which the second
            // run reads back from the save.
            Assert.Equal(1, LocalUser.Current.StageAvailableCount);
            TestGame.Run("quit");
        });
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.Equal(4.99f, PaymentManager.PurchaseInTotal, 3);
            Assert.Equal(1, PaymentManager.PurchaseCount);
            Assert.Equal(1, PaymentManager.PurchaseStage);
            // The purchase time must have been saved during the first run, so it is at most a few
            // minutes old here.
            Assert.InRange((DateTime.Now - PaymentManager.PurchaseTime).TotalMinutes, 0, 5);
            TestStore.Pays = true;
            TestGame.Run("tap UIActivity/OKBtn", "tap UIStore/Pack1/BuyBtn");
            // The first-pay events are sent only for the first purchase; the second adds to the
            // count, making 2.
            Assert.DoesNotContain("FirstPay", Log(() => TestGame.Run("wait 0.1")));
            Assert.Equal(2, DB.GetInt("PurchaseCount"));
        });
    }

    [Fact]
    public void ACoinPackThatArrivesWithNoBuyerWaitingStillGrantsItsCoins()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            TestStore.Pays = true;
            // This wait lets the store start before the purchase is sent directly to it.
            TestGame.Run("wait 0.1");
            // PurchaseMethod.None and an empty string stand for a purchase with no window waiting
            // for it; coins_1200 must still add 1200 coins.
            PaymentManager.GetInstance().CurremtPayImplement.Purchase("coins_1200", PurchaseMethod.None, string.Empty);
            TestGame.Run("wait 0.1");
            Assert.Equal(1200, LocalUser.Current.Coins);
        });
    }

    [Fact]
    public void APaidSubscriptionGrantsTheSubscribersGift()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            TestStore.Pays = true;
            TestGame.Run("tap UIActivity/CancelBtn", "tap UIHud/SubscribeBtn");
            TestGame.Run("tap UISubscribe/SubscribeBtn", "wait 0.1");
            Assert.True(SubscribeManager.Instance.HadSubscribe);
            Assert.True(DB.HasKey("KEY_HAD_FREE_SUBSCRIBE"));
            // The range 28 to 31 covers a one-month subscription whatever the month's length.
            Assert.InRange(LocalUser.Current.GetVipDays(), 28, 31);
            Assert.Same(UIWindowManager.Singleton.GetUIWindow<UISubscribeReward>(), LoginState.Instance.GetPopUpWindow());
            TestGame.Run("tap UISubscribeReward/GetRewardBtn", "wait 2");
            Assert.True(HeartManager.IsFreeHeart());
            Assert.True(SubscribeManager.Instance.IsRewardItem());
            // Collecting the reward removes the reward window from the login pop-ups.
            Assert.Null(LoginState.Instance.GetPopUpWindow());
        });
    }

    [Fact]
    public void ARestoredSubscriptionIsGranted()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            TestStore.Pays = true;
            TestGame.Run("wait 0.1");
            PaymentManager.GetInstance().CurremtPayImplement.Purchase("subscribe_month", PurchaseMethod.None, string.Empty);
            TestGame.Run("wait 0.1");
            // Unlike coins, a subscription arriving with no buyer waiting is not granted until
            // Restore runs.
            Assert.False(SubscribeManager.Instance.HadSubscribe);
            PaymentManager.GetInstance().Restore();
            TestGame.Run("wait 0.1");
            Assert.True(SubscribeManager.Instance.HadSubscribe);
            Assert.True(Visible<UISubscribeReward>());
        });
    }

    [Fact]
    public void TheSubscribeWindowOffersTheTrialFirstAndAsksOncePerShowing()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            TestGame.Run("tap UIActivity/CancelBtn", "tap UIHud/SubscribeBtn");
            // Before any subscription is held, the button offers the free trial.
            Assert.Contains("SubscribeBtnLabel \"Free trial\"", TestGame.Run("show UISubscribe"));
            string log = Log(() => TestGame.Run("tap UISubscribe/SubscribeBtn", "tap UIMessageBox/OkBtn", "tap UISubscribe/SubscribeBtn"));
            // Splitting on a word that appears once gives two parts: the purchase is asked for
            // once, and the second tap after the failure message logs no new request.
            Assert.Equal(2, log.Split("WantToPurchase").Length);
            TestStore.Pays = true;
            TestGame.Run("tap UISubscribe/CloseBtn", "tap UIHud/SubscribeBtn", "tap UISubscribe/SubscribeBtn", "wait 0.1");
            TestGame.Run("tap UISubscribeReward/GetRewardBtn", "wait 2", "tap UIHud/SubscribeBtn");
            // Once the trial has been used, the button label changes to plain "Subscribe".
            Assert.Contains("SubscribeBtnLabel \"Subscribe\"", TestGame.Run("show UISubscribe"));
        });
    }

    [Fact]
    public void PayRefusesWhileTheStoreIsHiddenNotReadyOrStarting()
    {
        Fresh.Run(() =>
        {
            // DelayInit keeps the store from starting at game start, so the refusals below can be
            // seen.
            PaymentManager.DelayInit = true;
            TestGame.Start();
            PaymentManager payment = PaymentManager.GetInstance();
            GameEnviroment.Instance.HideStore = 1;
            // The hidden-store message comes first, before any readiness check.
            payment.BuySubscribe((int)PayIndex.Subscribe);
            Assert.Contains("The store is closed.", Message());
            TestGame.Run("tap UIMessageBox/OkBtn");
            GameEnviroment.Instance.HideStore = 0;

            payment.BuyCoins(1);
            Assert.Contains("The store is not ready yet.", Message());
            TestGame.Run("tap UIMessageBox/OkBtn");
            // Not started: the first buy starts the store, the next one waits for it silently.
            string log = Log(() =>
            {
                payment.BuySubscribe((int)PayIndex.Subscribe);
                Assert.Equal(PayImplementState.Initing, payment.CurremtPayImplement.GetInitState());
                payment.BuySubscribe((int)PayIndex.Subscribe);
            });
            // Neither buy reaches the store while it is starting: no purchase request is logged
            // and no wait window is shown.
            Assert.DoesNotContain("WantToPurchase", log);
            Assert.False(Visible<UIWait>());
            TestGame.Run("wait 0.1");
            Assert.True(payment.InitPaymentSDKResult);
            // Once started, the store fills in item prices; the subscription at index 0 reads
            // "0.99".
            Assert.Equal("0.99", payment.GetPaymentItemByIndex(0).GetDefaultSubItem().PriceStr);
        });
    }

    [Fact]
    public void SubscriptionDatesCancelExpireOrGrantTheSubscription()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            PaymentManager payment = PaymentManager.GetInstance();
            SubscribeManager subscribe = SubscribeManager.Instance;
            TestStore.Pays = true;
            TestGame.Run("tap UIActivity/CancelBtn", "tap UIHud/SubscribeBtn", "tap UISubscribe/SubscribeBtn", "wait 0.1");
            TestGame.Run("tap UISubscribeReward/GetRewardBtn", "wait 2");
            Assert.True(subscribe.HadSubscribe);

            // DateTime.MinValue as the cancel date means not cancelled; an expiry still ahead
            // changes nothing and returns false.
            Assert.False(payment.OnUpdateSubscriptionDate(DateTime.Now.AddDays(20), DateTime.MinValue));
            Assert.True(subscribe.SubscribeValidity());
            // Any real cancel date returns true and drops the subscription even though its expiry
            // is 20 days away.
            Assert.True(payment.OnUpdateSubscriptionDate(DateTime.Now.AddDays(20), new DateTime(2018, 1, 1)));
            Assert.False(subscribe.HadSubscribe);
            Assert.False(subscribe.SubscribeValidity());

            // The store still holds it while the player's record is gone: the renewal grants it again.
            payment.RenewSubscriptions();
            Assert.True(subscribe.HadSubscribe);
            Assert.True(Visible<UISubscribeReward>());

            // An expiry in the past returns true and the subscription is no longer valid.
            Assert.True(payment.OnUpdateSubscriptionDate(DateTime.Now.AddDays(-1), DateTime.MinValue));
            Assert.False(subscribe.SubscribeValidity());
        });
    }
}
