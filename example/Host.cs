using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the phone's part: one typed command a line, touches in world units, button presses, waits,
/// and the screen printed as text.
/// </summary>
public static class Host
{
    /// <summary>
    /// Runs one command; false once the player quits.
    /// </summary>
    public static bool Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                case "":
                    break;
                case "touch":
                    TouchPhase phase = Enum.Parse<TouchPhase>(words[1], true);
                    Vector2 position = new Vector2(Number(words[2]), Number(words[3]));
                    Input.touches = new[] { new Touch { phase = phase, position = position } };
                    Engine.Frame();
                    break;
                case "press":
                    Press(words[1]);
                    break;
                case "wait":
                    for (int i = (int)Math.Round(Number(words[1]) / Engine.FrameTime); i > 0; i--)
                        Engine.Frame();
                    break;
                case "seed":
                    UnityEngine.Random.InitState(int.Parse(words[1]));
                    break;
                case "screen":
                    Screen();
                    break;
                case "quit":
                    Engine.Quit();
                    return false;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine("bad command: " + line);
        }
        return true;
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    // As a finger would: only an active, enabled, interactable button answers.
    static void Press(string name)
    {
        if (!GameScene.Buttons.TryGetValue(name, out Button button))
            Console.WriteLine("no button: " + name);
        else if (!button.isActiveAndEnabled || !button.interactable)
            Console.WriteLine("button not pressable: " + name);
        else
            button.onClick();
        Engine.Frame();
    }

    /// <summary>
    /// The board from the top of the offered pieces down to the floor, then the score and each
    /// active panel.
    /// </summary>
    public static void Screen()
    {
        int floorY = Globals.FloorY;
        char[,] cells = new char[10, 40];
        int top = Game.gridHeight;
        foreach (Transform piece in SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Transform>()))
        {
            char mark = piece.GetComponent<GhostTetronimo>() ? '+'
                : !piece.GetComponent<Tetronimo>() ? ' '
                : piece.GetComponent<Tetronimo>().enabled ? '@'
                : piece.tag == "Tetronimo" ? 'o' : '#';
            if (mark == ' ')
                continue;
            foreach (Transform mino in piece)
            {
                int x = (int)Mathf.Round(mino.position.x), y = (int)Mathf.Round(mino.position.y);
                if (!mino.gameObject.activeInHierarchy || x < 0 || x > 9 || y < floorY || y >= 40)
                    continue;
                if (cells[x, y] == '\0' || mark != '+')
                    cells[x, y] = mino.childCount > 0 ? '$' : mark;
                top = Math.Max(top, y);
            }
        }
        for (int y = top; y >= floorY; y--)
        {
            string row = "";
            for (int x = 0; x < 10; x++)
                row += cells[x, y] == '\0' ? '.' : cells[x, y];
            Console.WriteLine($"{y,3} {row}");
        }
        Console.WriteLine($"{floorY - 1,3} ==========");
        Console.WriteLine($"score {Globals.currentScore}, best {Globals.bestScore}");
        foreach (Transform panel in GameScene.Canvas.transform)
        {
            if (!panel.gameObject.activeSelf)
                continue;
            Console.WriteLine($"[{panel.name}]");
            foreach (Text text in panel.GetComponentsInChildren<Text>())
                Console.WriteLine($"  {text.name}: {text.text.Replace("\n", " ")}{(text.enabled ? "" : " (hidden)")}");
            foreach (Button button in panel.GetComponentsInChildren<Button>())
                Console.WriteLine($"  ({button.name} {button.image.sprite?.name}{(button.enabled && button.interactable ? "" : ", greyed")})");
        }
    }
}
