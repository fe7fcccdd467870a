using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Builds the scene as the start does, drives it with the start's typed commands, and keeps every
/// line the game prints.
/// </summary>
public static class Harness
{
    public static readonly List<string> Lines = new List<string>();
    static readonly string data = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"));
    static StandInServer server;

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>The stand-in servers, started once in this process, with data.json's replies.</summary>
    public static StandInServer Server => server ??= new StandInServer(JObject.Parse(data), FreePort(), FreePort());

    /// <summary>The start pointed at the stand-in servers, whose replies and log begin anew.</summary>
    public static void Online()
    {
        Server.Data = JObject.Parse(data);
        lock (Server.Log) Server.Log.Clear();
        Start($"http://127.0.0.1:{Server.ApiPort}", $"127.0.0.1:{Server.GamePort}");
    }

    /// <summary>A signed-in, verified player who agreed to the privacy policy presses start.</summary>
    public static void PressStart()
    {
        PlayerPrefs.SetInt("UserId", 10001);
        PlayerPrefs.SetString("Token", "stand-in-token-10001");
        PlayerPrefs.SetInt("china_ok", 1);
        PlayerPrefs.SetString("server_url", "127.0.0.1");
        PlayerPrefs.SetString("server_id", Server.GamePort.ToString());
        Do("set 游戏登录视图.同意隐私政策 true", "click 游戏登录视图.开始游戏按钮");
    }

    /// <summary>PressStart, then waits until the player is in the game on the stand-in server.</summary>
    public static void EnterGame()
    {
        PressStart();
        Until(() => "成功进入游戏".Equals(Get("游戏登录视图.网络状态")));
    }

    /// <summary>Online, then EnterGame.</summary>
    public static void InGame()
    {
        Online();
        EnterGame();
    }

    /// <summary>How many lines the stand-in servers printed with the text.</summary>
    public static int Requests(string text)
    {
        lock (Server.Log) return Server.Log.Count(l => l.Contains(text));
    }

    /// <summary>Waits until the stand-in game server has printed each text.</summary>
    public static void Sent(params string[] texts)
    {
        foreach (var t in texts) Until(() => Server.Saw(t));
    }

    /// <summary>Sends the replies scripted under key to the connected game, as POST /push/key does.</summary>
    public static void Push(string key, JArray replies = null)
    {
        if (replies != null) Server.Data["game"][key] = replies;
        using var http = new HttpClient();
        http.PostAsync($"http://127.0.0.1:{Server.ApiPort}/push/{Uri.EscapeDataString(key)}", null).Result.EnsureSuccessStatusCode();
    }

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

    public static bool Printed(string text)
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
        foreach (var t in texts) Until(() => Printed(t));
    }
}
