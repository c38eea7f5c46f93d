using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game and reads commands from standard input; the first argument, if any, is the
/// PlayerPrefs file.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameScene.Start(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!Host.Execute(line))
                return;
        }
        Engine.Quit();
    }
}
