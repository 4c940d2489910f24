// Starts the game as host/ does. Each test body runs through Fresh.Run, as a fresh process would.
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

    /// <summary>Saves keys into dir before the game starts there.</summary>
    public static void Save(string dir, string json)
    {
        File.WriteAllText(Path.Combine(dir, PlayerPrefs.FileName), json);
    }
}
