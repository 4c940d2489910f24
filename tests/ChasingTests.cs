/*
 * Checks the chasing event through the test game. Each test starts a fresh session with a saved
 * stage and chase keys, then wins stages, runs frames or calls the ChasingManager directly, and
 * reads its state or the screen as text. The weekday rule makes most expectations depend on
 * ChaseDay, so the tests pass on any day of the week; one test runs the host on chosen days
 * instead. Chasing adds today's open date so the player has met the event, and Chase adds a
 * half-done chase from a given day.
 */
using System;
using Xunit;
using static EventsGame;
using static TestGame;

/// <summary>The chasing event: Monday to Thursday from stage 3 to 90; the table puts the chest 3 stages
/// after the start and the key 2 after the chest, and a key lasts 120 minutes. Players here met the event today.</summary>
public class ChasingTests
{
    static bool ChaseDay()
    {
        // DayOfWeek runs from Sunday 0 to Saturday 6, so this is true from Monday (1) to Thursday
        // (4); tests compare with it so that they pass on any day.
        return DateTime.Now.DayOfWeek >= DayOfWeek.Monday && DateTime.Now.DayOfWeek <= DayOfWeek.Thursday;
    }

    static ChasingManager Chasing(int stage, string more = "")
    {
        // The more fragment is spliced into the same JSON text, so it must begin with a comma, as
        // Chase's output does; the date is written in the current culture's format.
        Start(stage, ",\"Key_User_Open_Date_Chasing\":\"" + DateTime.Now + "\"" + more);
        return ChasingManager.Instance;
    }

    /// <summary>A chase saved on that day with its chest found (its first key) and its key made at keyMade.</summary>
    static string Chase(DateTime day, DateTime keyMade)
    {
        // keyMade is saved as the key's limit date and weighed against the 120-minute key life:
        // DateTime.Now keeps the key, three hours back has it run out.
        return ",\"Key_Last_Start_Chasing_Date\":\"" + day + "\",\"Key_User_Chasing_State\":2,\"Key_Chasing_Had_Box\":1,\"Key_Start_Chasing_Stage\":8,\"Key_Key_Generate_Times\":1,\"Key_Chasing_Start_Limit_Date\":\"" + keyMade + "\"";
    }

    /// <summary>Whether the map shows that icon on that stage.</summary>
    static bool IconOn(string icon, int stage)
    {
        // Show indents two spaces a depth, so the pattern wants the icon at depth 3 with only
        // deeper lines between it and the stage's line; the space after the number keeps Stage1
        // from matching Stage16, but it also needs something printed after the stage's name.
        return System.Text.RegularExpressions.Regex.IsMatch(TestGame.Run("show Map3D"), "Stage" + stage + " [^\n]*\n(      [^\n]*\n)*      " + icon);
    }

    [Fact]
    public void BoardShowsMondayToThursdayAndTheChaseStartsAnewEachDay()
    {
        Fresh.Run(() =>
        {
            // Saved yesterday, the chase is dropped at start: state, chest and start stage are
            // back to their empty values even on a chase day.
            ChasingManager chasing = Chasing(12, Chase(DateTime.Today.AddDays(-1), DateTime.Now));
            ClearPopUps();
            Assert.Equal(ChaseDay(), chasing.isActive);
            Assert.Equal(ChaseDay(), TestGame.Run("show UIHud").Contains("ChasingBoard"));
            Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
            Assert.False(chasing.IsHadBox);
            Assert.Equal(0, chasing.StartStageId);
        });
        Fresh.Run(() =>
        {
            ChasingManager chasing = Chasing(12, Chase(DateTime.Today, DateTime.Now));
            // Saved today, the half-done chase survives, but only on a chase day.
            Assert.Equal(ChaseDay() ? ChasingManager.ChasingState.GetBox : ChasingManager.ChasingState.UnStart, chasing.State);
            Assert.Equal(ChaseDay(), chasing.IsHadBox);
        });
    }

    [Fact]
    public void TheBoardShowsOnlyMondayToThursdayWithinItsDates()
    {
        // The four days are a Monday, a Thursday, a Friday and a Sunday, each with a new player
        // folder.
        foreach ((string day, bool shown) in new[] { ("2026-12-14", true), ("2026-12-17", true), ("2026-12-18", false), ("2026-12-20", false) })
        {
            string dir = NewDir();
            Save(dir, Keys(12));
            Assert.Equal(shown, RunHostOn(AppContext.BaseDirectory, dir, day, "show UIHud").Contains("ChasingBoard"));
        }
        // Dates that run from December into January: on a Monday in January the chase is on.
        string host = HostWith("ChasingConfig", "12-01 01-31 3 0 120 3 2 Gold:300 ItemDrawChance:1");
        string player = NewDir();
        Save(player, Keys(12));
        Assert.Contains("ChasingBoard", RunHostOn(host, player, "2027-01-04", "show UIHud"));
    }

    [Fact]
    public void WinsFindTheChestThenTheKeyAndTheRewardEndsTheChase()
    {
        Fresh.Run(() =>
        {
            ChasingManager chasing = Chasing(13);
            // Winning a stage makes the next one the newest reached: the chase starts at 13, so
            // the chest is at 13 + 3 = 16 and, once found, the key at 16 + 2 = 18.
            Assert.True(Play(13));
            Assert.Equal(ChaseDay(), Visible<UIChasingInfo>());
            if (!ChaseDay())
            {
                Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
                return;
            }
            Assert.Contains("Reach stage 16 to find the chest.", TestGame.Run("show UIChasingInfo"));
            Assert.True(IconOn("ChasingBox", 16));
            Play(14);
            Play(15);
            Assert.True(Visible<UIChasingInfo>());
            // The key's 120 minutes have just begun, so the timer reads 01:59:5x after the few
            // seconds of frames since.
            Assert.Contains("LabelKeyTime \"01:59:5", TestGame.Run("show UIChasingInfo"));
            Assert.True(IconOn("ChasingKey", 18));
            Play(16);
            Play(17);
            // Winning 17 reaches the key stage 18, which brings the reward popup.
            Assert.True(Visible<UIChasingReward>());
            TestGame.Run("tap UIChasingReward/ClaimBtn");
            Assert.Equal(ChasingManager.ChasingState.Finish, chasing.State);
            Assert.True(LocalUser.Current.Coins >= 300);
            Assert.False(IconOn("ChasingKey", 18));
        });
    }

    [Fact]
    public void AnExpiredKeyIsRemadeAfterTwoWinsAndLostAgainFailsTheChase()
    {
        Fresh.Run(() =>
        {
            ChasingManager chasing = Chasing(16, Chase(DateTime.Today, DateTime.Now.AddHours(-3)));
            if (!ChaseDay())
            {
                Assert.False(chasing.isActive);
                return;
            }
            // Three hours is past the 120-minute key life, so the key has already run out at
            // start.
            Assert.True(Reach<UIChasingInfo>());
            Assert.Contains("The key ran out. Win 2 new stages for a new key.", TestGame.Run("show UIChasingInfo"));
            Play(16);
            // One win is not enough; the key is remade only after the second, two stages past it:
            // 17 + 2 = 19.
            Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
            Play(17);
            Assert.True(chasing.ShouldShowKey());
            Assert.Equal(19, chasing.GetKeyStageId());
            // Expiring the remade key and running a few frames lets the manager's own check find
            // it, and a second lost key fails the chase.
            chasing.StartLimitDate = DateTime.Now.AddHours(-3);
            TestGame.Run("wait 0.1");
            Assert.Equal(ChasingManager.ChasingState.Fail, chasing.State);
            Assert.True(Reach<UIChasingInfo>());
            Assert.Contains("The chase is lost.", TestGame.Run("show UIChasingInfo"));
        });
    }

    [Fact]
    public void OnlyPlayersInTheStageRangeChase()
    {
        Fresh.Run(() =>
        {
            ChasingManager chasing = Chasing(2);
            Assert.False(chasing.isActive);
            // Both ends of the range count: 3 and 90 are active on a chase day, 91 is not.
            foreach (int stage in new[] { 3, 90 })
            {
                LocalUser.Current.StageAvailableCount = stage;
                chasing.CheckActive();
                Assert.Equal(ChaseDay(), chasing.isActive);
            }
            LocalUser.Current.StageAvailableCount = 91;
            chasing.CheckActive();
            Assert.False(chasing.isActive);
        });
    }

    [Fact]
    public void OnlyNewestNormalWinsMoveTheChaseAndALostKeyIsRemadeOnce()
    {
        Fresh.Run(() =>
        {
            ChasingManager chasing = Chasing(10);
            // The weekday rule is tried above: here the chase is on whatever the day.
            chasing.isActive = true;
            Action<int> win = stage =>
            {
                LocalUser.Current.StageAvailableCount = stage;
                chasing.ChangeStateWhenWin(stage);
            };
            // A challenge-mode win and, below, a win on a stage older than the newest reached (9
            // under 10) leave the chase unstarted.
            GlobalVars.CurAppFlow = TAppFlow.GameMode_Challenge;
            win(10);
            Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
            GlobalVars.CurAppFlow = TAppFlow.GameMode_Normal;
            chasing.ChangeStateWhenWin(9);
            Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
            // Normal wins from 10: winning 11 shows the chest at 10 + 3 = 13, and winning 12 finds
            // it and shows the key at 13 + 2 = 15.
            win(10);
            win(11);
            Assert.True(chasing.ShouldShowBox());
            Assert.Equal(13, chasing.GetBoxStageId());
            win(12);
            Assert.True(chasing.ShouldShowKey());
            Assert.Equal(15, chasing.GetKeyStageId());
            // 121 minutes is one past the key life, so the key is lost; two more wins remake it at
            // 14 + 2 = 16.
            chasing.StartLimitDate = DateTime.Now.AddMinutes(-121);
            chasing.CheckKeyActive();
            Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
            win(13);
            win(14);
            Assert.Equal(16, chasing.GetKeyStageId());

            // Losing the remade key fails the chase, because a key is remade only once.
            chasing.StartLimitDate = DateTime.Now.AddMinutes(-121);
            chasing.CheckKeyActive();
            Assert.Equal(ChasingManager.ChasingState.Fail, chasing.State);
        });
    }
}
