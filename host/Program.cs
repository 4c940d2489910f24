// dotnet run --project host -- DIR: starts the game with its saved data in DIR and reads commands,
// one a line, from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project host -- DIR");
            return 2;
        }
        GameSession.Start(args[0]);
        Console.WriteLine("started; " + GameSession.Help);
        string line;
        while (!GameSession.Quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(GameSession.Run(line));
        }
        if (!GameSession.Quit)
        {
            Application.Quit();
        }
        return 0;
    }
}
