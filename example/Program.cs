using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the scene, shows the login screen and runs the player loop, taking typed
/// commands from standard input until quit or the end of the input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string Arg(string name, string otherwise)
        {
            var at = Array.IndexOf(args, name);
            return at >= 0 && at + 1 < args.Length ? args[at + 1] : otherwise;
        }

        PlayerPrefs.FilePath = Arg("--prefs", "game.prefs.json");
        GameScene.Build(Arg("--api", "http://127.0.0.1:8088"), Arg("--game", "127.0.0.1:5055"));

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!lines.IsCompleted)
        {
            PlayerLoop.Frame();
            while (lines.TryTake(out var line))
            {
                Console.WriteLine("> " + line);
                if (!Commands.Execute(line)) return;
            }
            Thread.Sleep(1000 / Math.Max(Application.targetFrameRate, 1));
        }
    }
}
