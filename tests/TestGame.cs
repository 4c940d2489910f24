// Starts the game as host/ does, each time as a fresh process would: every static of the game and of
// the stand-ins goes back to its initial value first.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the game on dir (a new folder when null) and gives back the folder.</summary>
    public static string Start(string dir = null)
    {
        dir = dir ?? NewDir();
        ResetStatics();
        GameSession.Start(dir);
        return dir;
    }

    /// <summary>Quits (saving the keys) and starts again on the same folder.</summary>
    public static void Restart(string dir)
    {
        GameSession.Run("quit");
        Start(dir);
    }

    public static string Run(params string[] commands)
    {
        return string.Join("\n", commands.Select(GameSession.Run));
    }

    /// <summary>Saves keys into dir before the game starts there.</summary>
    public static void Save(string dir, string json)
    {
        File.WriteAllText(Path.Combine(dir, PlayerPrefs.FileName), json);
    }

    static void ResetStatics()
    {
        Assembly[] assemblies = { typeof(Match3Application).Assembly, typeof(GameObject).Assembly };
        Type[] types = assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters).ToArray();
        foreach (Type t in types)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
            }
        }
        foreach (Type t in types)
        {
            t.TypeInitializer?.Invoke(null, null);
        }
    }
}
