// The start: does the engine's part for the GameA scene. It loads the scene, then reads one
// command a line from standard input and runs frames between them, until the input ends or the
// game quits. Debug.Log lines go to stdout; each help card is reported as it comes on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using StandIn;
using UnityEngine;

public static class Program
{
    static readonly HashSet<GameObject> shown = new HashSet<GameObject>();

    public static void Main(string[] args)
    {
        ResearchCondition condition = args.Length > 0 ? Enum.Parse<ResearchCondition>(args[0], true) : ResearchCondition.Interactive;
        PlayerPrefs.SetString("SessionID", args.Length > 1 ? args[1] : "S1");
        // Further arguments NAME=VALUE are stored settings: a whole number with SetInt, one with a
        // decimal point with SetFloat.
        for (int i = 2; i < args.Length; i++)
        {
            string[] setting = args[i].Split('=', 2);
            if (setting[1].Contains('.')) PlayerPrefs.SetFloat(setting[0], Number(setting[1]));
            else PlayerPrefs.SetInt(setting[0], int.Parse(setting[1], CultureInfo.InvariantCulture));
        }
        Engine.AddScene("GameA", () => GameAScene.Build(condition));
        Engine.LoadScene(0);

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            switch (words[0])
            {
                case "key": Engine.Press(Key(words[1])); Step(); Engine.Release(Key(words[1])); break;
                case "down": Engine.Press(Key(words[1])); break;
                case "up": Engine.Release(Key(words[1])); break;
                case "mouse": Engine.MouseTo(Number(words[1]), Number(words[2])); break;
                case "click": Engine.MouseButton(0, true); Step(); Engine.MouseButton(0, false); break;
                case "wait":
                    for (int i = (int)Math.Ceiling(Number(words[1]) / 0.02f - 1e-4); i > 0 && !Engine.QuitRequested; i--) Step();
                    continue;
                case "call":
                    GameObject target = GameObject.Find(words[1]);
                    if (target != null) target.SendMessage(words[2]);
                    else Console.Error.WriteLine("No active object at " + words[1]);
                    break;
                default: Console.Error.WriteLine("Unknown command: " + line); continue;
            }
            Step();
        }
    }

    static void Step()
    {
        Engine.Frame();
        foreach (GameObject card in GameAScene.HelpCards)
        {
            if (card && card.activeInHierarchy && shown.Add(card))
                Console.WriteLine("[screen] " + card.transform.parent.parent.name + " help " + card.name);
            else if (!(card && card.activeInHierarchy)) shown.Remove(card);
        }
    }

    static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
