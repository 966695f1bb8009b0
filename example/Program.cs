/*
 * Uses --seed N to make UnityEngine.Random repeatable and --android to turn clicks into touches,
 * builds a LevelScene with its default 20 characters, then runs one command per line of standard
 * input until it ends.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: builds the level scene, sets it going and reads one command a line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The value after --seed must be an integer: int.Parse throws otherwise, and a missing
        // value is an index out of range.
        int seed = Array.IndexOf(args, "--seed");
        if (seed >= 0)
        {
            UnityEngine.Random.generator = new System.Random(int.Parse(args[seed + 1]));
        }
        if (args.Contains("--android"))
        {
            Application.platform = RuntimePlatform.Android;
        }

        var scene = new LevelScene();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Runs of spaces count as one separator, so a blank or all-space line yields no words
            // and is ignored by case null.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                // A command with the wrong word count fails its when guard and falls to default,
                // which prints the usage.
                case "wait" when words.Length == 2:
                    scene.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                // Enum.TryParse is case-sensitive here, so the name must match a KeyCode member
                // exactly.
                case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                    scene.Key(key);
                    break;
                case "click" when words.Length == 3:
                    scene.Click(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "press" when words.Length == 2:
                    if (!scene.Press(words[1]))
                    {
                        Console.WriteLine($"nothing to press named {words[1]}");
                    }
                    break;
                case "show":
                    Console.WriteLine(scene.Show());
                    break;
                default:
                    Console.WriteLine("commands: wait SECONDS | key NAME | click X Y | press NAME | show");
                    break;
            }
        }
    }
}
