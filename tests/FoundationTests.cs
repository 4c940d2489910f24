/*
 * Each test drives the game through TestGame inside Fresh.Run, so every run starts with fresh
 * statics and shares only the save folder made by TestGame.NewDir. The tests cover start-up into
 * LoginState, DB keys reaching the PlayerPrefs file on quit, a countdown and festival energy
 * surviving a second run, and stacked pop-ups. Checks placed after a Fresh.Run read what the
 * finished run left on disk.
 */
using System;
using System.IO;
using UnityEngine;
using UnityPlayer;
using Xunit;

public class FoundationTests
{
    [Fact]
    public void StartsToTheMapAndSavesTheKeysOnQuit()
    {
        string dir = TestGame.NewDir();
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            // The game's first state after start-up is LoginState, the same state the level tests
            // return to when the map comes back.
            Assert.IsType<LoginState>(Match3Application.Singleton.mCurGameState);
            Assert.Contains("Match3Application", TestGame.Run("show"));
            DB.SetInt("Probe", 7);
            TestGame.Run("quit");
            // Debug.Exceptions must be empty, so an exception anywhere in start-up or quit fails
            // the test even when the other checks pass.
            Assert.Empty(Debug.Exceptions);
        });
        // This read happens outside the run, after quit has written the file, so the key set with
        // DB.SetInt must reach it as a "Probe": 7 entry.
        Assert.Contains("\"Probe\": 7", File.ReadAllText(Path.Combine(dir, PlayerPrefs.FileName)));
    }

    [Fact]
    public void CountdownCountsDownAndOutlivesARestart()
    {
        string dir = TestGame.NewDir();
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.True(CountDownManager.Instance.StartCountDown("Bonus", 90));
            // Two seconds pass before quit, so the next run should find about 88 of the 90 seconds
            // left.
            TestGame.Run("wait 2", "quit");
        });
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.True(CountDownManager.Instance.CountDown("Bonus"));
            TimeSpan left = CountDownManager.Instance.GetCountDownValue("Bonus");
            // The time spent restarting lowers the value further, hence the wide range below the
            // full 90.
            Assert.InRange(left.TotalSeconds, 60, 90);
            // About 88 seconds left prints as 00:01:28, which falls inside the pattern's 00:01:00
            // to 00:01:29.
            Assert.Matches("^00:01:[0-2][0-9]$", CountDownManager.Instance.GetCountDownStr("Bonus"));
            // Assert.Throws passes only when the exception's type is exactly Exception, not a
            // subclass of it.
            Assert.Throws<Exception>(() => CountDownManager.Instance.StartCountDown("Bad_Key", 10));
        });
    }

    [Fact]
    public void FestivalEnergyRefillsByWholeIntervalsPerFestival()
    {
        string dir = TestGame.NewDir();
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            FestivalEnergy halloween = new FestivalEnergy("Halloween", 5, 600, 10);
            Assert.True(halloween.UseEnergy());
            Assert.True(halloween.UseEnergy());
            // The energy starts at the full 5, and two uses leave 3.
            Assert.Equal(3, halloween.EnergyCount);
            // 1500 s ago: two whole intervals come back, and the 300 s left over carries on.
            halloween.LastChangeTime = GlobalVars.TimeUtcNow.AddSeconds(-1500);
            TestGame.Run("quit");
        });
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            FestivalEnergy again = new FestivalEnergy("Halloween", 5, 600, 10);
            // 3 plus two whole 600 s intervals is 5, which is the full count; a Christmas energy
            // built on the same folder is also full, so the two festivals are counted apart.
            Assert.Equal(5, again.EnergyCount);
            Assert.Equal(5, new FestivalEnergy("Christmas", 5, 600, 10).EnergyCount);
            again.EnergyCount = 0;
            // With no energy left, UseEnergy returns false instead of going below zero.
            Assert.False(again.UseEnergy());
        });
    }

    [Fact]
    public void ClosingAPopUpBringsBackTheOneUnderIt()
    {
        Fresh.Run(() =>
        {
            TestGame.Start();
            UINeedLogin login = UIWindowManager.Singleton.GetUIWindow<UINeedLogin>();
            UIPiggyRule rules = UIWindowManager.Singleton.GetUIWindow<UIPiggyRule>();
            LoginState.Instance.PopUpWindow(login);
            LoginState.Instance.PopUpWindow(rules);
            // Pushing a second pop-up hides the one beneath it.
            Assert.False(login.Visible);
            Assert.Equal("tapped UIPiggyRule/CloseBtn", TestGame.Run("tap UIPiggyRule/CloseBtn"));
            Assert.False(rules.Visible);
            // Closing the top pop-up brings back the one under it, and the plain show output lists
            // it again.
            Assert.True(login.Visible);
            Assert.Contains("UINeedLogin", Player.Show());
        });
    }
}
