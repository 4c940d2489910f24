// Plays Unity's part: loads the scene's start object (Match3Application) with the saved data in a
// folder, and runs the user's commands, each for at least one frame.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityPlayer;

public static class GameSession
{
    public const string Help = "commands: tap PATH | type PATH TEXT | wait SECONDS | show [ROOT] | net on|off | quit";

    public static void Start(string dataDir)
    {
        // Invariant culture for new threads and for this one, so numbers parse and print the same
        // whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Player.Start(Path.GetFullPath(dataDir));
        GameObject app = new GameObject("Match3Application");
        app.AddComponent<Match3Application>();
        // Runs one frame after adding the component, so it has had a frame before the first
        // command.
        Player.Frame();
    }

    public static bool Quit
    {
        get { return Application.QuitRequested; }
    }

    /// <summary>Runs one command line and gives back what it printed.</summary>
    public static string Run(string line)
    {
        // At most three words: the third keeps the rest of the line, spaces included, so "type A/B
        // hello world" gives "hello world" as the text.
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        string arg = words.Length > 1 ? words[1] : null;
        string output;
        switch (words[0])
        {
            case "tap" when arg != null:
                output = Player.Tap(arg);
                Player.Frame();
                return output;
            case "type" when words.Length == 3:
                output = Player.Type(arg, words[2]);
                Player.Frame();
                return output;
            // A number like "0.5" parses; "0,5" or a missing number falls through to the help
            // text.
            case "wait" when arg != null && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Player.Frames(seconds);
                return "waited " + arg + " s";
            case "show":
                Player.Frame();
                // A frame runs before the tree is read, and trailing newlines are cut from the
                // listing.
                return Player.Show(arg).TrimEnd('\n');
            case "net" when arg == "on" || arg == "off":
                Player.Network = arg == "on";
                Player.Frame();
                return "network " + arg;
            case "quit":
                Application.Quit();
                return "bye";
            default:
                // Unknown words end here, and so do cases whose guards fail, such as "tap" with no
                // path.
                return Help;
        }
    }
}
