// Starts the game as host/ does. Each test body runs through Fresh.Run, as a fresh process would.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the game on dir (a new folder when null) and gives back the folder.</summary>
    public static string Start(string dir = null)
    {
        dir = dir ?? NewDir();
        GameSession.Start(dir);
        // The server's notice comes first at each login: the player reads it.
        if (Visible<UIServerNotice>())
        {
            GameSession.Run("tap UIServerNotice/CloseBtn");
        }
        return dir;
    }

    public static string Run(params string[] commands)
    {
        return string.Join("\n", commands.Select(GameSession.Run));
    }

    public static bool Visible<T>() where T : UIWindow
    {
        return UIWindowManager.Singleton.IsVisible<T>();
    }

    /// <summary>The login pop-ups put away, as a player who has closed them.</summary>
    public static void ClosePopUps()
    {
        MapPopManager.ClearMapPopWindow();
        LoginState.Instance.ClosePopUpWindow(false, true);
    }

    /// <summary>
    /// Runs host/ (built in folder) on dir as a user would on another day (day "yyyy-MM-dd", 10:00, under
    /// Debian's faketime), with the commands on its input; gives back what it printed.
    /// </summary>
    public static string RunHostOn(string folder, string dir, string day, params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("faketime") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string arg in new[] { "-f", "@" + day + " 10:00:00", Path.Combine(folder, "Host"), dir })
        {
            start.ArgumentList.Add(arg);
        }
        using (Process host = Process.Start(start))
        {
            host.ErrorDataReceived += (sender, e) => { };
            host.BeginErrorReadLine();
            host.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output;
        }
    }

    /// <summary>A copy of the built host/ whose text table of that name holds text; gives back its folder.</summary>
    public static string HostWith(string table, string text)
    {
        string host = NewDir();
        foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(host, Path.GetRelativePath(AppContext.BaseDirectory, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        File.WriteAllText(Path.Combine(host, "Resources", table + ".txt"), text);
        return host;
    }

    /// <summary>Saved keys of a player whose newest stage is that one, with more keys (",\"Key\":value").</summary>
    public static string Keys(int stage, string more = "")
    {
        return "{\"StageAvailableCount\":" + stage + ",\"FinishedStageCount\":" + (stage - 1) + more + "}";
    }

    /// <summary>Keys that leave no daily reward to pop.</summary>
    public static readonly string NoDaily = "\"DailyGetRewardDay\":" + DateTime.Now.ToString("yyMMdd") + ",\"VideoDaily\":1";

    /// <summary>Taps the board until the stage ends, then lets the end play out.</summary>
    public static void PlayToEnd()
    {
        for (int moves = 0; GameLogic.Singleton.GetGameFlow() != TGameFlow.EGameState_End; moves++)
        {
            Assert.True(moves < 20);
            Run("tap Board");
        }
        Run("wait 6");
    }

    /// <summary>Saves keys into dir before the game starts there.</summary>
    public static void Save(string dir, string json)
    {
        File.WriteAllText(Path.Combine(dir, PlayerPrefs.FileName), json);
    }
}
