using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene as the start builds it, with its saves in a folder of its own and what the stand-ins
/// print caught.
/// </summary>
sealed class TestGame : IDisposable
{
    static readonly TextWriter console = Console.Out;
    public readonly string saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public Player player;
    StringWriter output;

    public TestGame()
    {
        Start();
    }

    /// <summary>
    /// Starts the scene again on the same saves, as a player reopening the game.
    /// </summary>
    public void Start()
    {
        EngineLoop.Clear();
        Application.persistentDataPath = saves;
        output = new StringWriter();
        Console.SetOut(output);
        player = new Player(Scene.Build());
        player.Wait(1f);
    }

    public string Output
    {
        get { return output.ToString(); }
    }

    public string Show()
    {
        return player.Show();
    }

    public void Press(string name)
    {
        Assert.True(player.Press(name), "press " + name + "\n" + player.Show() + Output);
    }

    public void Tap(int x, int y)
    {
        player.Tap(x, y);
    }

    public void Wait(float seconds)
    {
        player.Wait(seconds);
    }

    /// <summary>
    /// Answers each open window with its first button: ok, or the second text button (no thanks,
    /// later).
    /// </summary>
    public void CloseWindows()
    {
        while (ModalWindowController.Instance.showingWindow)
        {
            Assert.True(player.Press("ok") || player.Press("option2"));
            Wait(0.1f);
        }
    }

    /// <summary>
    /// Plays the level's scripted moves back, which lights every cell.
    /// </summary>
    public void Solve()
    {
        foreach (Vector2Int move in GameManager.Instance.currentLevel.moves)
        {
            Tap(move.x, move.y);
        }
        Wait(3f);
    }

    /// <summary>
    /// Starts the named level from the next game start on.
    /// </summary>
    public void StartAt(string levelName)
    {
        GameStateController.Instance.TryToSetLastPlayedLevel(levelName);
        Start();
    }

    public static Cell CellAt(int x, int y)
    {
        return Player.Cells()[new Vector2Int(x, y)];
    }

    public static GameState State
    {
        get { return (GameState)typeof(GameStateController).GetField("gameState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameStateController.Instance); }
    }

    /// <summary>
    /// An exception the engine caught in the game's code fails the test too.
    /// </summary>
    public void Dispose()
    {
        EngineLoop.Clear();
        Console.SetOut(console);
        Directory.Delete(saves, true);
        Assert.DoesNotContain("[error]", Output);
    }
}
