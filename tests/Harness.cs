using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Builds the scene as the start does, drives it with the start's typed commands, and keeps every
/// line the game prints.
/// </summary>
public static class Harness
{
    public static readonly List<string> Lines = new List<string>();

    public static void Start(string api = "http://127.0.0.1:9", string game = "127.0.0.1:9", bool keepPrefs = false)
    {
        if (NetworkFactory.StatusCode == StatusCode.Connect) NetworkFactory.Instance?.Disconnect();
        PlayerLoop.Clear();
        GameManager.Instance = null;
        NetworkFactory.Instance = null;
        NetworkFactory.StatusCode = default;
        NetworkFactory.OperationHandlers.Clear();
        NetworkFactory.EventHandlers.Clear();
        NetworkFactory.SubEventHandlers.Clear();
        GameManager.GameStarted = false;
        GameManager.IsGoingHome = false;
        GameManager.DisconnectReason = GameManager.ClientDisconnectReason.未知原因;
        战斗视图.MessageCache.Clear();
        if (!keepPrefs) PlayerPrefs.DeleteAll();
        Debug.Output = line =>
        {
            lock (Lines) Lines.Add(line);
        };
        lock (Lines) Lines.Clear();
        GameScene.Build(api, game);
        PlayerLoop.Frame();
    }

    public static void Do(params string[] commands)
    {
        foreach (var c in commands) Commands.Execute(c);
    }

    public static object Get(string path) => Commands.Resolve(path);

    public static bool Saw(string text)
    {
        lock (Lines) return Lines.Any(l => l != null && l.Contains(text));
    }

    /// <summary>Runs frames until the condition holds; fails the test after the time is up.</summary>
    public static void Until(Func<bool> condition, double seconds = 10)
    {
        if (!PlayerLoop.RunUntil(condition, seconds)) throw new TimeoutException("condition not met; last lines:\n" + string.Join("\n", Lines.TakeLast(30)));
    }

    public static void Saw(params string[] texts)
    {
        foreach (var t in texts) Until(() => Saw(t));
    }
}
