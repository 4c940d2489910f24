using System;
using UnityEngine.Purchasing;
using Xunit;

public class PiggyTests
{
    /// <summary>Saved keys of a player at stage 12 whose bank is of that tier and holds those coins.</summary>
    static string Saved(PiggyType type, int coins, string more = "")
    {
        return "{\"StageAvailableCount\":12,\"FinishedStageCount\":11,\"KEY_PIGGY_TYPE\":" + (int)type + ",\"KEY_PIGGY_COIN\":" + coins + more + "}";
    }

    /// <summary>Closes the login pop-ups that come before T until T comes; false when it does not.</summary>
    internal static bool Reach<T>() where T : UIWindow, new()
    {
        UIWindow wanted = UIWindowManager.Singleton.GetUIWindow<T>();
        for (int i = 0; i < 20 && !wanted.Visible; i++)
        {
            LoginState.Instance.ClosePopUpWindow(false);
            TestGame.Run("wait 0.1");
        }
        return wanted.Visible;
    }

    /// <summary>Closes every login pop-up.</summary>
    internal static void ClearPopUps()
    {
        for (int i = 0; i < 20 && (MapPopManager.HasMapPopWindow() || LoginState.Instance.GetPopUpWindow() != null); i++)
        {
            LoginState.Instance.ClosePopUpWindow(false, true);
            TestGame.Run("wait 0.1");
        }
    }

    static string Start(string saved)
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, saved);
        return dir;
    }

    [Fact]
    public void InfoWindowShowsTheBankItsRulesAndRefusesToOpenBelowTheMinimum()
    {
        string dir = Start(Saved(PiggyType.Free, 100));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            ClearPopUps();
            Assert.Contains("PiggyCoin \"100\"", TestGame.Run("show UIHud"));
            TestGame.Run("tap UIHud/PiggyBtn");
            string info = TestGame.Run("show UIPiggyInfo");
            Assert.Contains("OpenCoin \"150\"", info);
            Assert.Contains("MaxCoin \"600\"", info);
            Assert.Contains("LabelCurrCoin \"100\"", info);
            Assert.Contains("Collect 150 coins to open the bank.", info);
            Assert.Contains("NotHave1 [button]", info);
            TestGame.Run("tap UIPiggyInfo/HelpBtn");
            Assert.True(UIWindowManager.Singleton.GetUIWindow<UIPiggyRule>().Visible);
            TestGame.Run("tap UIPiggyRule/CloseBtn");
            Assert.False(UIWindowManager.Singleton.GetUIWindow<UIPiggyRule>().Visible);
            TestGame.Run("tap UIPiggyInfo/OpenBtn");
            Assert.Contains("The bank has too few coins to open.", TestGame.Run("show UIMessageBox"));
            Assert.False(UIWindowManager.Singleton.GetUIWindow<UIPiggyBreak>().Visible);
        });
    }

    [Fact]
    public void FreeBankOpensAndAPaidBankOpensOnlyWhenPaid()
    {
        string dir = Start(Saved(PiggyType.Free, 300));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            ClearPopUps();
            PiggyManager piggy = PiggyManager.Instance;
            TestGame.Run("tap UIHud/PiggyBtn", "tap UIPiggyInfo/OpenBtn");
            Assert.Contains("Reward1", TestGame.Run("show UIPiggyBreak"));
            TestGame.Run("tap UIPiggyBreak/OpenBtn");
            Assert.Equal(300, LocalUser.Current.Coins);
            Assert.Equal(1, GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemDrawChance));
            Assert.Equal(PiggyType.Level1, piggy.CurrType);
            Assert.Equal(0, piggy.CurrCoin);
            Assert.Null(LoginState.Instance.GetPopUpWindow());

            piggy.CurrCoin = 700;
            TestGame.Run("tap UIHud/PiggyBtn", "tap UIPiggyInfo/OpenBtn");
            Assert.Contains("LabelPrice \"$5.99\"", TestGame.Run("show UIPiggyBreak"));
            TestGame.Run("tap UIPiggyBreak/OpenBtn", "wait 1");
            Assert.Contains("The purchase failed.", TestGame.Run("show UIMessageBox"));
            Assert.Equal(PiggyType.Level1, piggy.CurrType);
            Assert.Equal(700, piggy.CurrCoin);
            Assert.Equal(300, LocalUser.Current.Coins);

            TestStore.Pays = true;
            TestGame.Run("tap UIPiggyBreak/OpenBtn", "wait 1");
            Assert.Equal(PiggyType.Level2, piggy.CurrType);
            Assert.Equal(1000, LocalUser.Current.Coins);
            Assert.Equal(1, GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemAfterGame_PlusStep));
            Assert.False(UIWindowManager.Singleton.GetUIWindow<UIPiggyBreak>().Visible);
        });
    }

    [Fact]
    public void AnExpiredFullBankIsEmptiedAndTheClearWindowComes()
    {
        string opened = Convert.ToString(DateTime.UtcNow.AddDays(-3.5));
        string dir = Start(Saved(PiggyType.Level1, 2000, ",\"KEY_ALREADY_MIN_COIN\":1,\"KEY_PIGGY_OPEN_TIME\":\"" + opened + "\""));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.True(Reach<UIPiggyClear>());
            Assert.Equal(0, PiggyManager.Instance.CurrCoin);
            TestGame.Run("tap UIPiggyClear/OkBtn");
            Assert.False(UIWindowManager.Singleton.GetUIWindow<UIPiggyClear>().Visible);
            Assert.Equal(1, PiggyManager.Instance.PiggyResetTimes);
            Assert.False(PiggyManager.Instance.AlreadyMinCoin);
            Assert.Equal(PiggyType.Level1, PiggyManager.Instance.CurrType);
        });
    }

    [Fact]
    public void LoginPushOffersABankThatCanOpen()
    {
        string dir = Start(Saved(PiggyType.Level1, 700));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.True(Reach<UIPiggyPush>());
            string push = TestGame.Run("show UIPiggyPush");
            Assert.Contains("LabelCoin \"700\"", push);
            Assert.Contains("LabelPrice \"$5.99\"", push);
            Assert.True(PiggyManager.Instance.PushOnLogin);
            TestGame.Run("tap UIPiggyPush/ButtonClose");
            Assert.False(UIWindowManager.Singleton.GetUIWindow<UIPiggyPush>().Visible);
            Assert.False(PiggyManager.Instance.PushOnLogin);
        });
        string below = Start(Saved(PiggyType.Level1, 500));
        Fresh.Run(() =>
        {
            TestGame.Start(below);
            ClearPopUps();
            Assert.False(PiggyManager.Instance.PushOnLogin);
        });
    }

    [Fact]
    public void TiersOpenByFinishedStagesAndEndAfterTheLast()
    {
        string dir = Start(Saved(PiggyType.Null, 0));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            PiggyManager piggy = PiggyManager.Instance;
            // The free tier's openLevel is 4: it opens with 3 finished stages.
            LocalUser.Current.FinishedStageCount = 2;
            piggy.IsCanOpenPiggy();
            Assert.False(piggy.isPiggyOpen);
            Assert.Equal(PiggyType.Null, piggy.CurrType);
            LocalUser.Current.FinishedStageCount = 3;
            piggy.IsCanOpenPiggy();
            Assert.True(piggy.isPiggyOpen);
            Assert.Equal(PiggyType.Free, piggy.CurrType);
            // A paid tier not reached yet keeps its type, closed and empty.
            piggy.CurrType = PiggyType.Level2;
            piggy.CurrCoin = 900;
            LocalUser.Current.FinishedStageCount = 28;
            piggy.IsCanOpenPiggy();
            Assert.False(piggy.isPiggyOpen);
            Assert.Equal(PiggyType.Level2, piggy.CurrType);
            Assert.Equal(0, piggy.CurrCoin);
            piggy.CurrType = PiggyType.Level3;
            piggy.CurrCoin = 12000;
            LocalUser.Current.FinishedStageCount = 49;
            piggy.OpenPiggy();
            Assert.Equal(PiggyType.Finish, piggy.CurrType);
            Assert.False(piggy.isPiggyOpen);
            Assert.False(piggy.GetOpenState(49));
        });
    }

    [Fact]
    public void CoinsComeByStarsUpToTheCapAndAFullBankCountsDown()
    {
        string dir = Start(Saved(PiggyType.Free, 0));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            PiggyManager piggy = PiggyManager.Instance;
            piggy.IsCanOpenPiggy();
            piggy.AddCoinToPiggy(3);
            Assert.Equal(60, piggy.CurrCoin);
            Assert.False(piggy.IsCanOpen());
            Assert.Equal(TimeSpan.Zero, piggy.GetCountDown());
            piggy.CurrCoin = 590;
            piggy.AddCoinToPiggy(1);
            Assert.Equal(600, piggy.CurrCoin);
            Assert.True(piggy.IsPiggyFull());
            Assert.Equal("Full", piggy.GetCoinText());
            // The countdown starts when a refresh finds the bank full, and runs timeLimit (3) days.
            piggy.IsCanOpenPiggy();
            Assert.InRange(piggy.GetCountDown().TotalHours, 71.9, 72);
            piggy.OpenTime = DateTime.UtcNow.AddDays(-2);
            Assert.InRange(piggy.GetCountDown().TotalHours, 23.9, 24);
            piggy.IsCanOpenPiggy();
            Assert.Equal(600, piggy.CurrCoin);
            piggy.OpenTime = DateTime.UtcNow.AddDays(-3);
            Assert.Equal(TimeSpan.Zero, piggy.GetCountDown());
            piggy.IsCanOpenPiggy();
            Assert.Equal(0, piggy.CurrCoin);
            Assert.True(piggy.IsClearCountDown);
        });
    }
}
