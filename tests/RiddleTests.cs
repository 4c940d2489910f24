/*
 * Tests the riddle event through the running game. Each case starts fresh at stage 10 with preset
 * stars, hearts or riddle progress, then works the HUD and riddle windows by tap and show
 * commands, or calls RiddleManager directly. A box needs its riddle's three sub-levels won and
 * enough stars across the stages and the riddle. It then goes from LOCKED through CAN_OPEN,
 * OPENING and CAN_GET to COMPLETE as it is opened, its timer is cut with coins and its reward is
 * taken. OpenFirstRiddle is the shared way in: it clears the login pop-ups and picks the first
 * riddle from the HUD.
 */
using System;
using Xunit;
using static TestGame;

public class RiddleTests
{
    /// <summary>
    /// Nine stages at 3 stars each make 27, the total the first box asks for, so the progress text
    /// reads 27/27.
    /// </summary>
    const string AllStars = "\"StageStars\": \"3,3,3,3,3,3,3,3,3\"";

    /// <summary>The login pop-ups put away, then the first riddle picked from the HUD.</summary>
    static string OpenFirstRiddle()
    {
        ClosePopUps();
        // The taps and shows run in this order and come back joined, so the text ends with the
        // riddle screen as shown.
        return TestGame.Run("tap UIHud/RiddleBtn", "show UIRiddleRetry", "tap UIRiddleRetry/Riddle1", "show UIRiddle");
    }

    [Fact]
    public void TheHudOpensTheRiddleWithItsFirstSubLevelPlayableAndOnlyTheOpenBoxButton()
    {
        Fresh.Run(() =>
        {
            EventsGame.Start(10, ", " + AllStars);
            Assert.Contains("RiddleBoard", TestGame.Run("show UIHud"));
            string shown = OpenFirstRiddle();
            Assert.Contains("Name \"Riddle 1\"", shown);
            // Only the first riddle is offered here.
            Assert.DoesNotContain("Riddle2", shown);
            Assert.Contains("HeadTitle \"Riddle 1\"", shown);
            Assert.Contains("ProgressTxt \"27/27\"", shown);
            Assert.Contains("Hint \"Play the three levels to open the box.\"", shown);
            Assert.Contains("Stage1Btn [button]", shown);
            // Until the first sub-level is won, the second and third stay disabled.
            Assert.Contains("Stage2Btn [button disabled]", shown);
            Assert.Contains("Stage3Btn [button disabled]", shown);
            Assert.Contains("OpenBoxBtn [button]", shown);
            // Tapping a hidden button reports it as hidden instead of acting, so the cut-time and
            // reward buttons do nothing before the box is opened.
            Assert.Contains("ReduceTimeBtn is hidden", TestGame.Run("tap UIRiddle/ReduceTimeBtn"));
            Assert.Contains("GetRewardBtn is hidden", TestGame.Run("tap UIRiddle/GetRewardBtn"));
            // No box open time is saved for riddle 1 until its box is opened.
            Assert.False(DB.HasKey(RiddleManager.Key_Box_Open_Time + 1));
            // Closing the stage pop-up takes the riddle screen's dark off.
            Assert.Contains("Dark", TestGame.Run("tap UIRiddle/Stage1Btn", "show UIRiddleBottom"));
            Assert.DoesNotContain("Dark", TestGame.Run("tap UIStageInfo/CloseBtn", "show UIRiddleBottom"));
        });
    }

    [Fact]
    public void WonSubLevelsOpenTheNextThenTheBoxOpensItsTimeIsCutAndItGivesItsRewardsOnce()
    {
        Fresh.Run(() =>
        {
            EventsGame.Start(10, ", " + AllStars + ", \"Coins\": 10");
            OpenFirstRiddle();
            // A fixed seed makes the boards, and so the taps of PlayToEnd, come out the same on
            // each run.
            UnityEngine.Random.InitState(7);
            for (int sub = 1; sub <= 3; sub++)
            {
                TestGame.Run("tap UIRiddle/Stage" + sub + "Btn", "tap UIStageInfo/PlayBtn");
                Assert.Equal(TAppFlow.GameMode_Riddle, GlobalVars.CurAppFlow);
                // The stage number played is one above the sub-level's number.
                Assert.Equal(sub + 1, GlobalVars.CurStageNum);
                Assert.False(Visible<UIRiddle>());
                PlayToEnd();
                TestGame.Run("tap UIRetry/NextBtn", "wait 2");
                Assert.True(Visible<UIRiddle>());
                // RiddleProgress[0] counts the first riddle's won sub-levels, so after each win it
                // equals the loop's sub.
                Assert.Equal(sub, LocalUser.Current.RiddleProgress[0]);
                Assert.True(RiddleManager.Singleton.GetCurStageStar(sub) > 0);
                string shown = TestGame.Run("show UIRiddle");
                Assert.Matches("Passed" + sub + " \\[button\\]", shown);
                if (sub < 3)
                {
                    Assert.Contains("Stage" + (sub + 1) + "Btn [button]", shown);
                }
            }
            Assert.Equal(9, LocalUser.Current.FinishedStageCount);
            string opening = TestGame.Run("tap UIRiddle/OpenBoxBtn", "show UIRiddle");
            Assert.Contains("OpeningBoard", opening);
            // The timer may already have ticked, so either 0:10:00 or a second count in 0:09:5x is
            // accepted.
            Assert.Matches("OpenBoxTimeTxt \"0:(10:00|09:5\\d)\"", opening);
            // Ten coins cut the ten minutes left, and the board turns to the reward.
            Assert.Contains("PriceTxt \"10\"", TestGame.Run("tap UIRiddle/ReduceTimeBtn", "show UIRiddleReduceTime"));
            // The player started with 10 coins, and the cut spends them all.
            string ready = TestGame.Run("tap UIRiddleReduceTime/ReduceBtn", "show UIRiddle");
            Assert.Contains("GetBoard", ready);
            Assert.Contains("Hint \"Collect your reward!\"", ready);
            Assert.Contains("RewardTxt \"Gold x30\"", TestGame.Run("tap UIRiddle/GetRewardBtn", "show UIUnlockItem"));
            Assert.Equal(RiddleManager.LevelState.COMPLETE, RiddleManager.Singleton.GetLevelState(1));
            Assert.DoesNotContain("GetBoard", TestGame.Run("show UIRiddle"));
            TestGame.Run("tap UIUnlockItem/OKBtn", "wait 3");
            // 10 - 10 + 30 from the reward leaves 30 coins.
            Assert.Equal(30, LocalUser.Current.Coins);
            // A box taken once shows no reward button again.
            Assert.Contains("GetRewardBtn is hidden", TestGame.Run("tap UIRiddle/GetRewardBtn"));
        });
    }

    [Fact]
    public void WithoutHeartsASubLevelOpensNoMoreHeartsWhoseCloseTakesTheDarkOff()
    {
        Fresh.Run(() =>
        {
            // A heart count of 0 with its time set to now leaves the player with no hearts to
            // play.
            EventsGame.Start(10, ", \"HeartCount\": 0, \"HeartTime\": \"" + DateTime.UtcNow.Ticks + "\"");
            OpenFirstRiddle();
            TestGame.Run("tap UIRiddle/Stage1Btn");
            Assert.True(Visible<UINoMoreHearts>());
            Assert.False(Visible<UIStageInfo>());
            Assert.DoesNotContain("Dark", TestGame.Run("tap UINoMoreHearts/CloseBtn", "show UIRiddleBottom"));
        });
    }

    [Fact]
    public void CloseReturnsToTheMapWithItsHudItems()
    {
        Fresh.Run(() =>
        {
            EventsGame.Start(10);
            OpenFirstRiddle();
            Assert.Equal(TAppFlow.RiddleScreen, GlobalVars.CurAppFlow);
            // While the riddle screen is up, the HUD shows no left menu; it comes back once the
            // flow returns to the map.
            Assert.DoesNotContain("LeftMenu", TestGame.Run("wait 2", "show UIHud"));
            TestGame.Run("tap UIRiddle/CloseBtn", "wait 2");
            Assert.False(Visible<UIRiddle>());
            Assert.False(Visible<UIRiddleBottom>());
            Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
            Assert.Contains("LeftMenu", TestGame.Run("show UIHud"));
        });
    }

    [Fact]
    public void TheBoxStateFollowsProgressStarsAndTimer()
    {
        // 24 stars on the stages and 2 in the riddle: 26 of the 27 that the first box asks for.
        Fresh.Run(() =>
        {
            // Stage stars 6×3 + 3×2 = 24 and riddle stars 1+1+0 = 2 make 26. The riddle progress
            // is 2 of 3 sub-levels.
            EventsGame.Start(10, ", \"StageStars\": \"3,3,3,3,3,3,2,2,2\", \"RiddleStars\": \"1,1,0\", \"RiddleProgress\": \"2,0,0\"");
            RiddleManager riddles = RiddleManager.Singleton;
            riddles.CurStageNum = 1;
            Assert.Equal(RiddleManager.LevelState.LOCKED, riddles.GetLevelState(1));
            // All three sub-levels won is not enough while the stars are at 26, so the box stays
            // locked and will not open.
            LocalUser.Current.RiddleProgress[0] = 3;
            Assert.Equal(RiddleManager.LevelState.LOCKED, riddles.GetLevelState(1));
            Assert.False(riddles.OpenCurrentBox());
            // A third riddle star makes 27, which lets the box open.
            LocalUser.Current.RiddleStars[2] = 1;
            Assert.Equal(27, riddles.GetTotalStar());
            Assert.Equal(RiddleManager.LevelState.CAN_OPEN, riddles.GetLevelState(1));
            Assert.True(riddles.HasAvailableBox());
            Assert.True(riddles.OpenCurrentBox());
            Assert.Equal(RiddleManager.LevelState.OPENING, riddles.GetLevelState(1));
            Assert.False(riddles.HasAvailableBox());
            Assert.Empty(riddles.GetNextBoxRewards().Items);
            // Cutting the whole time left turns the box to CAN_GET with no time left.
            riddles.ReduceCurrentBoxTime(riddles.GetCountDownLeftTime());
            Assert.Equal(RiddleManager.LevelState.CAN_GET, riddles.GetLevelState(1));
            Assert.Equal(0, riddles.GetCountDownLeftTime());
            // The third riddle has no box.
            Assert.Equal(RiddleManager.LevelState.EMPTY, riddles.GetLevelState(3));
        });
    }
}
