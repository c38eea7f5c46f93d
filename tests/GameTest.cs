using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the example's scene afresh, with its own PlayerPrefs file and the game's static
/// state reset, and reads what the game printed.
/// </summary>
public abstract class GameTest : IDisposable
{
    // The game's static state as it is before any scene runs; arrays are copied, not shared.
    static readonly Dictionary<FieldInfo, object> initial = typeof(Game).Assembly.GetTypes()
        .Where(type => !type.ContainsGenericParameters)
        .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(field => !field.IsLiteral && !field.IsInitOnly)
        .ToDictionary(field => field, field => Copy(field.GetValue(null)));

    static object Copy(object value) => value is Array array ? array.Clone() : value;

    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Printed = new StringWriter();
    protected readonly string PrefsFile = Path.GetTempFileName();

    protected GameTest()
    {
        // The last test's scene goes first, so that its OnDisable and OnDestroy see its own state.
        SceneManager.builders["Empty"] = () => { };
        SceneManager.LoadScene("Empty");
        Engine.Frame();
        foreach (KeyValuePair<FieldInfo, object> field in initial)
            field.Key.SetValue(null, Copy(field.Value));
        UnityPurchasing.approvePurchases = false;
        ((HashSet<string>)typeof(UnityPurchasing).GetField("owned", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        Console.SetOut(Printed);
        UnityEngine.Random.InitState(0);
        Restart();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PrefsFile);
    }

    protected void Restart(string prefs = "")
    {
        File.WriteAllText(PrefsFile, prefs);
        GameScene.Start(PrefsFile);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Host.Execute(command);
    }

    protected static void Wait(float seconds) => Run("wait " + seconds);

    protected static void WaitUntil(Func<bool> condition, float seconds = 60)
    {
        for (int frames = (int)(seconds * 30); !condition(); frames--)
        {
            Assert.True(frames > 0, "timed out");
            Engine.Frame();
        }
    }

    protected string Prefs => File.ReadAllText(PrefsFile);

    protected static GameObject Panel(string name) => GameScene.Canvas.transform.Cast<Transform>().First(t => t.name == name).gameObject;

    protected static IEnumerable<Tetronimo> Pieces() =>
        SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Tetronimo>());

    protected static Tetronimo Falling => Pieces().FirstOrDefault(p => p.enabled);

    protected static List<Vector2> Cells(Component piece) =>
        piece.transform.Cast<Transform>().Select(m => (Vector2)Link.Game_.Round(m.position)).ToList();

    protected static bool Filled(int x, int y) => Game.grid[x, y] != null;

    /// <summary>
    /// Starts play with the pieces that the seed gives and waits for the first one to fall.
    /// </summary>
    protected static Tetronimo Play(int seed = 1)
    {
        Run("seed " + seed, "press Play");
        WaitUntil(() => Falling != null && GameObject.FindGameObjectWithTag("currentGhost") != null);
        return Falling;
    }

    /// <summary>
    /// A landed piece from the pool, written into the grid as a landing does.
    /// </summary>
    protected static Tetronimo Block(string shape, float x, float y)
    {
        Tetronimo piece = Landed(shape, x, y);
        Link.Game_.UpgradeGrid(piece);
        return piece;
    }

    static Tetronimo Landed(string shape, float x, float y)
    {
        GameObject piece = PoolManager.GetObject(shape, new Vector3(x, y), Quaternion.identity);
        piece.tag = "Untagged";
        foreach (BoxCollider2D box in piece.GetComponentsInChildren<BoxCollider2D>())
            box.enabled = true;
        return piece.GetComponent<Tetronimo>();
    }

    /// <summary>
    /// Rows from..to landed full but for the open columns and the cells already taken: one block a
    /// cell, from a pooled cube whose other minos are off.
    /// </summary>
    protected static void Rows(int from, int to, params int[] open)
    {
        for (int y = from; y <= to; y++)
            for (int x = 0; x < 10; x++)
                if (!open.Contains(x) && !Filled(x, y))
                {
                    Transform cube = Landed("TetronimoCube", x, y).transform;
                    foreach (Transform mino in cube)
                        mino.gameObject.SetActive(mino == cube.GetChild(0));
                    Game.grid[x, y] = cube.GetChild(0);
                }
    }
}
