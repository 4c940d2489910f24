using System;
using Xunit;

public class ChasingTests
{
    /// <summary>Whether today is Monday to Thursday, the chase's days.</summary>
    static bool ChaseDay()
    {
        return DateTime.Now.DayOfWeek >= DayOfWeek.Monday && DateTime.Now.DayOfWeek <= DayOfWeek.Thursday;
    }

    /// <summary>A player at that stage who met the event today, with more saved keys.</summary>
    static string Start(int stage, string more = "")
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, "{\"StageAvailableCount\":" + stage + ",\"FinishedStageCount\":" + (stage - 1)
            + ",\"Key_User_Open_Date_Chasing\":\"" + DateTime.Now + "\"" + more + "}");
        TestGame.Start(dir);
        return dir;
    }

    /// <summary>A chase saved on that day with its chest found and its key running.</summary>
    static string Chase(DateTime day)
    {
        return ",\"Key_Last_Start_Chasing_Date\":\"" + day + "\",\"Key_User_Chasing_State\":2,\"Key_Chasing_Had_Box\":1,\"Key_Start_Chasing_Stage\":8,\"Key_Chasing_Start_Limit_Date\":\"" + DateTime.Now + "\"";
    }

    [Fact]
    public void BoardShowsMondayToThursdayAndTheChaseStartsAnewEachDay()
    {
        Fresh.Run(() =>
        {
            Start(12, Chase(DateTime.Today.AddDays(-1)));
            PiggyTests.ClearPopUps();
            ChasingManager chasing = ChasingManager.Instance;
            Assert.Equal(ChaseDay(), chasing.isActive);
            Assert.Equal(ChaseDay(), TestGame.Run("show UIHud").Contains("ChasingBoard"));
            Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
            Assert.False(chasing.IsHadBox);
            Assert.Equal(0, chasing.StartStageId);
        });
        Fresh.Run(() =>
        {
            Start(12, Chase(DateTime.Today));
            ChasingManager chasing = ChasingManager.Instance;
            Assert.Equal(ChaseDay() ? ChasingManager.ChasingState.GetBox : ChasingManager.ChasingState.UnStart, chasing.State);
            Assert.Equal(ChaseDay(), chasing.IsHadBox);
        });
    }

    [Fact]
    public void OnlyPlayersInTheStageRangeChase()
    {
        Fresh.Run(() =>
        {
            Start(2);
            ChasingManager chasing = ChasingManager.Instance;
            Assert.False(chasing.isActive);
            // The table opens the chase at stage 3; it closes 30 stages before the last (120).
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
            Start(10);
            ChasingManager chasing = ChasingManager.Instance;
            // The weekday rule is tried above: here the chase is on whatever the day.
            chasing.isActive = true;
            Action<int> win = stage =>
            {
                LocalUser.Current.StageAvailableCount = stage;
                chasing.ChangeStateWhenWin(stage);
            };
            GlobalVars.CurAppFlow = TAppFlow.GameMode_Challenge;
            win(10);
            Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
            GlobalVars.CurAppFlow = TAppFlow.GameMode_Normal;
            chasing.ChangeStateWhenWin(9);
            Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
            // The table puts the chest 3 stages after the start and the key 2 after the chest.
            win(10);
            Assert.Equal(ChasingManager.ChasingState.StartChasing, chasing.State);
            Assert.Equal(13, chasing.GetBoxStageId());
            win(11);
            Assert.True(chasing.ShouldShowBox());
            win(12);
            Assert.True(chasing.ShouldShowKey());
            Assert.Equal(15, chasing.GetKeyStageId());
            Assert.InRange(chasing.GetKeyActiveCountDown().TotalMinutes, 119, 120);

            chasing.StartLimitDate = DateTime.Now.AddMinutes(-121);
            chasing.CheckKeyActive();
            Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
            Assert.Equal(ChasingManager.ChasingViewState.KeyDestroy, chasing.ViewState);
            Assert.True(chasing.IsHadBox);
            win(13);
            Assert.Equal(ChasingManager.ChasingState.UnStart, chasing.State);
            win(14);
            Assert.Equal(ChasingManager.ChasingState.GetBox, chasing.State);
            Assert.Equal(16, chasing.GetKeyStageId());

            chasing.StartLimitDate = DateTime.Now.AddMinutes(-121);
            chasing.CheckKeyActive();
            Assert.Equal(ChasingManager.ChasingState.Fail, chasing.State);
            Assert.True(chasing.IsFinishOrFail());
            win(15);
            Assert.Equal(ChasingManager.ChasingState.Fail, chasing.State);
        });
    }
}
