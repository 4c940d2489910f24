/*
 * These tests play stages from the map with a seeded Random, so the same taps on Board give the
 * same moves and the same outcome on every run. Player saves a player with a newest stage and a
 * coin balance. Play starts the game, seeds Random, opens the stage and checks that the level
 * state is running. The tests then tap moves and read the end windows: winning, continuing with
 * coins, an item or a video, giving up, a time bomb, the piggy bank, hard-stage rewards, quitting
 * mid-level, and prices that rise with each continue.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>Playing a stage from the map and its end. The board's colours come from a seeded Random.</summary>
public class LevelTests
{
    /// <summary>A player whose newest stage is available, with coins and more saved keys.</summary>
    static string Player(int available, int coins, string more = "")
    {
        string dir = TestGame.NewDir();
        // Keys comes from TestGame and builds the stage keys; the coins and any more keys go on
        // after a comma inside the same object.
        TestGame.Save(dir, Keys(available, ",\"Coins\":" + coins + more));
        return dir;
    }

    static void Play(string dir, int stage)
    {
        TestGame.Start(dir);
        // The seed is set after start-up and before the stage opens, so the board is drawn from a
        // known sequence.
        Random.InitState(7);
        TestGame.Run("tap Map3D/Stage" + stage, "tap UIStageInfo/PlayBtn");
        Assert.IsType<MainGameState>(Match3Application.Singleton.mCurGameState);
    }

    static void Tap(int moves)
    {
        for (int i = 0; i < moves; i++)
        {
            TestGame.Run("tap Board");
        }
        // Each tap is one attempted move, and any exception logged during the taps fails the test.
        Assert.Empty(Debug.Exceptions);
    }


    static string Show(string root)
    {
        return TestGame.Run("show " + root);
    }

    static StageData Playing
    {
        get { return GameLogic.Singleton.PlayingStageData; }
    }

    [Fact]
    public void WinningStageOneSavesItsStarsAndOpensStageTwo()
    {
        string dir = TestGame.NewDir();
        Fresh.Run(() =>
        {
            Play(dir, 1);
            // Starting a stage takes one of the five hearts.
            Assert.Equal(4, HeartManager.HeartCount);
            int moves = 0;
            while (!Visible<UIRetry>())
            {
                // The loop allows at most 16 taps before the retry window must show a win.
                Assert.True(++moves < 17);
                Tap(1);
            }
            Assert.Contains("Title \"Level complete!\"", Show("UIRetry"));
            Assert.True(LocalUser.Current.StageStars[0] >= 1);
            TestGame.Run("tap UIRetry/NextBtn", "wait 3");
            // Next returns to LoginState, clears the board and shows the player's Head marker next
            // to Stage2.
            Assert.IsType<LoginState>(Match3Application.Singleton.mCurGameState);
            Assert.Equal("", Show("Board"));
            Assert.Matches(@"Stage2 \[button\]\n +Point[^\n]*\n +Head", Show("Map3D"));
            TestGame.Run("quit");
        });
        string saved = File.ReadAllText(Path.Combine(dir, PlayerPrefs.FileName));
        // The save written at quit records stage 2 as open and one stage as finished.
        Assert.Contains("\"StageAvailableCount\": 2", saved);
        Assert.Contains("\"FinishedStageCount\": 1", saved);
    }

    [Fact]
    public void ContinuesWithCoinsAddFiveStepsCostMoreAndOpenTheStoreWhenShort()
    {
        string dir = Player(10, 200);
        Fresh.Run(() =>
        {
            Play(dir, 9);
            Tap(5);
            string end = Show("UIGameEnd");
            Assert.Contains("AlertInfo \"No more moves!\"", end);
            // Five taps use all of stage 9's moves; the first coin continue costs 90.
            Assert.Contains("GoldNum \"90\"", end);
            TestGame.Run("tap UIGameEnd/PlayOnWithPayBtn");
            Assert.False(Visible<UIGameEnd>());
            Assert.Equal(5, Playing.StepLimit);
            // The continue adds five steps and takes 90 of the 200 coins, leaving 110.
            Assert.Equal(110, LocalUser.Current.Coins);
            Tap(5);
            // The second continue costs 130, which is more than the 110 coins left.
            Assert.Contains("GoldNum \"130\"", Show("UIGameEnd"));
            TestGame.Run("tap UIGameEnd/PlayOnWithPayBtn");
            Assert.True(Visible<UIStore>());
            Assert.Equal(110, LocalUser.Current.Coins);
            // With too few coins the store opens, and no coins are taken and no steps added.
            Assert.Equal(0, Playing.StepLimit);
        });
    }

    [Fact]
    public void AnOwnedStepItemIsUsedBeforeCoins()
    {
        string dir = Player(10, 200, ",\"Item_ItemAfterGame_PlusStep\":1");
        Fresh.Run(() =>
        {
            Play(dir, 9);
            Tap(5);
            string end = Show("UIGameEnd");
            Assert.Contains("ItemNum \"1\"", end);
            // An owned step item replaces the coin button on the end window.
            Assert.DoesNotContain("PlayOnWithPayBtn", end);
            TestGame.Run("tap UIGameEnd/PlayOnWithItem");
            Assert.Equal(5, Playing.StepLimit);
            Assert.Equal(0, GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemAfterGame_PlusStep));
            // The item gives the same five steps and leaves the coins untouched.
            Assert.Equal(200, LocalUser.Current.Coins);
            Assert.Contains("Num \"0\"", Show("UIGameBottom"));
        });
    }

    [Fact]
    public void TheVideoContinueAddsTwoStepsAndThenCoolsDown()
    {
        string dir = Player(10, 200);
        Fresh.Run(() =>
        {
            Play(dir, 9);
            Tap(5);
            TestGame.Run("tap UIGameEnd/PlayOnWithRewardedVideo");
            Assert.True(Visible<UIMockADS>());
            Assert.Equal(2, Playing.StepLimit);
            // A video continue gives two steps and does not count toward addStepCount, so the coin
            // price stays 90 afterwards.
            Assert.Equal(0, GameLogic.Singleton.RuntimeStatistics.addStepCount);
            Tap(2);
            // After the video the button is disabled with a cool-down of about five minutes.
            Assert.Matches("PlayOnWithRewardedVideo \\[button disabled\\]\n +CountDown \"00:0[45]:", Show("UIGameEnd"));
            Assert.Contains("GoldNum \"90\"", Show("UIGameEnd"));
        });
    }

    [Fact]
    public void GivingUpAsksFirstOnlyWhenATargetIsThreeOrFewerShort()
    {
        string dir = Player(10, 200);
        Fresh.Run(() =>
        {
            Play(dir, 9);
            Tap(5);
            Playing.CollectCount[0] = 7;
            TestGame.Run("tap UIGameEnd/GiveUpBtn");
            // The message's 3 left with 7 collected puts the target at 10, so being 3 short asks
            // first.
            Assert.Contains("Message \"Only 3 left! Give up?\"", Show("UIGameEndConfirm"));
            TestGame.Run("tap UIGameEndConfirm/CloseBtn");
            Assert.True(UIGameEnd.m_confirmCanceled);
            Assert.True(Visible<UIGameEnd>());
            // At 6 collected, 4 short, giving up goes straight to the failed stage.
            Playing.CollectCount[0] = 6;
            TestGame.Run("tap UIGameEnd/GiveUpBtn");
            Assert.False(Visible<UIGameEndConfirm>());
            Assert.Contains("Title \"Level failed\"", Show("UIStageTarget"));
            TestGame.Run("wait 1.5");
            Assert.Contains("Title \"Level failed\"", Show("UIRetry"));
            // A lost stage raises the saved ContinuousFailCount to 1.
            Assert.Equal(1, DB.GetInt("ContinuousFailCount"));
            TestGame.Run("tap UIRetry/RetryBtn");
            Assert.Equal(0, GameLogic.Singleton.GetProgress());
            // Retry resets the progress and takes another heart, from 4 to 3.
            Assert.Equal(3, HeartManager.HeartCount);
        });
    }

    [Fact]
    public void ATimeBombThatGoesOffOffersTheBombItem()
    {
        string dir = Player(12, 200);
        Fresh.Run(() =>
        {
            Play(dir, 12);
            // Stage 12 starts its time bomb at 4, so four taps set it off.
            Assert.Contains("TimeBomb \"4\"", Show("UIGameHead"));
            Tap(4);
            Assert.Equal(TGameFailReason.TimeBombIsBombed, GameLogic.Singleton.GetFailReason());
            string end = Show("UIGameEnd");
            Assert.Contains("AlertInfo \"The bomb went off!\"", end);
            Assert.Contains("Item sprite=5MoreMoveBomb", end);
            TestGame.Run("tap UIGameEnd/PlayOnWithPayBtn");
            Assert.Contains("TimeBomb \"5\"", Show("UIGameHead"));
            // The bomb continue puts the timer back to 5; StepLimit is then 11.
            Assert.Equal(11, Playing.StepLimit);
        });
    }

    [Fact]
    public void AWonStageFillsAnOpenPiggyBankByItsStars()
    {
        string dir = Player(6, 0);
        Fresh.Run(() =>
        {
            Play(dir, 6);
            Tap(17);
            Assert.True(Visible<UIPiggyEffect>());
            int stars = GameLogic.Singleton.GetStar();
            TestGame.Run("wait 6");
            // The coins added to the piggy bank are the stars won times the coin rate that
            // GetStarsToCoin(1) gives.
            Assert.Equal(stars * PiggyManager.Instance.GetStarsToCoin(1), PiggyManager.Instance.CurrCoin);
            Assert.True(Visible<UIRetry>());
        });
    }

    [Fact]
    public void AHardStageWonFirstOnTheNewestStageGrantsItsOwnRewards()
    {
        string dir = Player(35, 0);
        Fresh.Run(() =>
        {
            Play(dir, 35);
            Tap(17);
            TestGame.Run("wait 7");
            string rewards = Show("UIDevilRewards");
            // A first win on hard stage 35 gives 150 coins and free hearts.
            Assert.Contains("CountLabel \"x150\"", rewards);
            Assert.Contains("sprite=Item_InfiniteHeart", rewards);
            TestGame.Run("tap UIDevilRewards/NextLevelBtn", "wait 1.5");
            Assert.Equal(150, LocalUser.Current.Coins);
            Assert.True(HeartManager.IsFreeHeart());
            // The free video is offered once a show: watched here, it is offered again when a hard stage is next won
            // first (the same stage, its progress put back).
            TestGame.Run("tap UIDevilRewards/DoubleBtn", "wait 1.5");
            Assert.True(Visible<UIRetry>());
            TestGame.Run("tap UIRetry/NextBtn", "wait 3");
            // These two counts make stage 35 the newest stage again, so the next win counts as a
            // first win.
            LocalUser.Current.StageAvailableCount = 35;
            LocalUser.Current.FinishedStageCount = 34;
            // Reseeding gives the same board, so the same 17 taps win again.
            Random.InitState(7);
            TestGame.Run("tap Map3D/Stage35", "tap UIStageInfo/PlayBtn");
            Tap(17);
            TestGame.Run("wait 7", "tap UIDevilRewards/NextLevelBtn", "wait 1.5");
            Assert.Contains("DoubleBtn [button]", Show("UIDevilRewards"));
        });
        // Won again later, the stage is no longer a first win: the retry window comes instead.
        dir = Player(36, 0);
        Fresh.Run(() =>
        {
            Play(dir, 35);
            Tap(17);
            TestGame.Run("wait 7");
            // With stage 36 open, winning stage 35 skips the hard-stage rewards.
            Assert.False(Visible<UIDevilRewards>());
            Assert.True(Visible<UIRetry>());
        });
    }

    [Fact]
    public void QuittingALevelAsksFirstAndCountsAsLost()
    {
        string dir = TestGame.NewDir();
        Fresh.Run(() =>
        {
            Play(dir, 1);
            Tap(1);
            TestGame.Run("tap UIHud/MainBtn", "wait 1", "tap UIHud/OutBtn");
            // Leaving a level asks first, warning that it counts as lost.
            Assert.Contains("MsgTxt \"Quit this level? It counts as lost.\"", Show("UIMessageBox"));
            TestGame.Run("tap UIMessageBox/NoBtn");
            Tap(1);
            // Declining keeps the level going: two taps in all leave 15 steps.
            Assert.Equal(15, Playing.StepLimit);
            TestGame.Run("tap UIHud/MainBtn", "wait 1", "tap UIHud/OutBtn", "tap UIMessageBox/YesBtn");
            Assert.IsType<LoginState>(Match3Application.Singleton.mCurGameState);
            Assert.Equal(1, DB.GetInt("ContinuousFailCount"));
            // Confirming counts a loss and leaves the open stages at 1.
            Assert.Equal(1, LocalUser.Current.StageAvailableCount);
        });
    }

    [Fact]
    public void StepsAndBombOutTogetherNeedBothAndThePriceRisesFromItsBase()
    {
        string dir = Player(12, 1000);
        Fresh.Run(() =>
        {
            Play(dir, 12);
            // Setting the steps to the bomb's 4 makes both run out on the same tap.
            Playing.StepLimit = 4;
            Tap(4);
            Assert.Equal(TGameFailReason.StepLimitAndTimeBombIsBombed, GameLogic.Singleton.GetFailReason());
            UIGameEnd end = UIWindowManager.Singleton.GetUIWindow<UIGameEnd>();
            // With steps and bomb out together the first price is 120; after one continue it is
            // 173, and with addStepCount 2 it is 240.
            Assert.Equal(120, end.CalcItemPrice());
            TestGame.Run("tap UIGameEnd/PlayOnWithPayBtn");
            Assert.Equal(5, Playing.StepLimit);
            Assert.Equal(5, Playing.TimeBombStep);
            Assert.Equal(173, end.CalcItemPrice());
            GameLogic.Singleton.RuntimeStatistics.addStepCount = 2;
            Assert.Equal(240, end.CalcItemPrice());
            // Only the single paid continue is taken: 1000 - 120 = 880.
            Assert.Equal(880, LocalUser.Current.Coins);
        });
    }

    [Fact]
    public void MeetingTheTargetOnTheLastStepWinsTheStage()
    {
        string dir = Player(3, 0);
        Fresh.Run(() =>
        {
            Play(dir, 3);
            Playing.StepLimit = 1;
            // Copying the stage's target count makes the goal met before the last step.
            Playing.CollectCount[0] = GlobalVars.CurStageData.CollectCount[0];
            Tap(1);
            Assert.Equal(TGameFailReason.None, GameLogic.Singleton.GetFailReason());
            // A target met on the last step wins instead of showing the end window.
            Assert.False(Visible<UIGameEnd>());
            Assert.Contains("Title \"Level complete!\"", Show("UIRetry"));
            Assert.Equal(TGameFlow.EGameState_End, GameLogic.Singleton.GetGameFlow());
            Tap(1);
            // A tap after the win uses no step below zero; StepLimit stays 0.
            Assert.Equal(0, Playing.StepLimit);
        });
    }
}
