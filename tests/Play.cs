using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game scene that host builds, with its saved data in a fresh folder, and reads what shows.
static class Play
{
    static StringWriter log = new StringWriter();
    static HttpListener server;

    public static GameController gc => GameController.instance;
    public static string Log => log.ToString();
    public static string Shown => Host.GameScreen();

    // A saved game to continue: the board top row first, one level a cell ("." free), and the item in hand.
    public static GameController Start(int hand = 1, params string[] rows)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Directory.CreateTempSubdirectory("game").FullName);
        Environment.SetEnvironmentVariable("http_proxy", null);
        Facebook.Unity.FB.LogOut();
        Social.bestScores.Clear();
        PlayerPrefs.SetInt("TutorialDone", 1);
        PlayerPrefs.SetInt("Placeholder", hand);
        if (rows.Length > 0)
        {
            PlayerPrefs.SetString("Tiles", string.Join(",", Enumerable.Range(0, 36).Select(i => rows[5 - i / 6].Split(' ', StringSplitOptions.RemoveEmptyEntries)[i % 6].Replace(".", "0"))));
        }
        return Load();
    }

    public static GameController Load()
    {
        log = new StringWriter();
        Console.SetOut(log);
        UnityEngine.Random.InitState(7);
        Scene.LoadGame();
        Engine.Advance(0.5f);
        return gc;
    }

    // The stand-in server on this machine, reached through http_proxy like the game's own servers.
    public static void Serve()
    {
        server ??= Server.Start(18765, Path.Combine(AppContext.BaseDirectory, "data"));
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:18765");
    }

    public static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Run(line);
            Assert.Empty(Engine.errors);
        }
    }

    // Frames until the condition holds, waiting on real time for the network.
    public static void Until(Func<bool> condition)
    {
        for (Stopwatch clock = Stopwatch.StartNew(); !condition() && clock.Elapsed.TotalSeconds < 10; System.Threading.Thread.Sleep(5)) Engine.Frame();
        Assert.True(condition());
    }

    public static void Hand(int level) => gc.currentSpawn.SetItem(level, false);
    public static Element Cell(int x, int y) => gc.grid.tiles[gc.grid.GetIndexFromPos(x, y)];
    public static int Level(int x, int y) => Cell(x, y).level;
    public static string Row(int y) => string.Join(" ", Enumerable.Range(0, 6).Select(x => Level(x, y)));
    public static T Field<T>(object target, string name) => Host.Get<T>(target, name);
    public static bool Open(string hudField) => Field<GameObject>(gc.hud, hudField).activeInHierarchy;
}
