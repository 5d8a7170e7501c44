/*
 * Main builds the scene, reads lines until input ends, quit is typed or the engine reports a quit
 * request, and hands each line's first word and the rest to Run. Run maps each command to an
 * engine call, a message sent to objects or a UIController move; ticks always advance a fixed 1/30
 * second. After the loop every object gets OnApplicationQuit, whichever way the loop ended.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the main scene, then runs typed commands, one a line, from
/// standard input or the file named as the first argument, printing the UIController and
/// GameLogic states after each.
/// </summary>
public static class Program
{
    /// <summary>
    /// wait 1 runs about 30 ticks of this length.
    /// </summary>
    const float Frame = 1f / 30f;

    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        MainScene.Build();

        string line;
        // QuitRequested is checked before every read, so no line after a quitting command runs.
        while (!Engine.QuitRequested && null != (line = input.ReadLine()))
        {
            // At most two parts: touch 10 20 gives touch and 10 20, so an argument may hold
            // spaces.
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without echo or state line.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            string arg = words.Length > 1 ? words[1] : "";
            // quit leaves without echo; the end of the loop still sends OnApplicationQuit.
            if (words[0] == "quit")
            {
                break;
            }
            Console.WriteLine("> " + line.Trim());
            Run(words[0], arg);
            // Printed after every command, unknown ones included.
            Console.WriteLine("UIController " + UIController.GetInstance().currentState + ", GameLogic " + GameLogic.GetInstance().currentState);
        }
        // As an app ends, the engine sends OnApplicationQuit to every object once.
        Engine.SendToAll("OnApplicationQuit");
        if (Engine.QuitRequested)
        {
            Console.WriteLine("The game quit.");
        }
        return 0;
    }

    static void Run(string command, string arg)
    {
        switch (command)
        {
            case "tick":
                // A missing or unreadable count gives one tick; zero or a negative count gives
                // none.
                for (int i = Int(arg, 1); i > 0; i--) Engine.Tick(Frame);
                break;
            case "wait":
                // Stops early once the game asks to quit.
                for (float t = Float(arg, 0); t > 0 && !Engine.QuitRequested; t -= Frame) Engine.Tick(Frame);
                break;
            case "click":
                GameObject go = GameObject.Find(arg);
                if (null == go) Console.WriteLine("Nothing active is named " + arg);
                else go.SendMessage("OnClick");
                break;
            case "press":
                Engine.Press(arg);
                break;
            case "touch":
                string[] xy = arg.Split(' ');
                // A missing or unreadable coordinate counts as 0: touch 5 touches (5, 0).
                Engine.Touch(new Vector2(Float(xy[0], 0), Float(xy.Length > 1 ? xy[1] : "", 0)));
                break;
            case "release":
                Engine.Release();
                break;
            case "type":
                Engine.Type(arg);
                break;
            case "forward":
                UIController.GetInstance().MoveForward(arg);
                break;
            case "back":
                UIController.GetInstance().MoveBackward();
                break;
            case "focus":
                // Only the argument 1 means true; anything else, empty included, means false.
                Engine.SendToAll("OnApplicationFocus", arg == "1");
                break;
            case "pause":
                Engine.SendToAll("OnApplicationPause", arg == "1");
                break;
            case "state":
                // What a player would see: the texts shown, the checkmarks and the buttons to click.
                foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
                {
                    if (!string.IsNullOrEmpty(label.text)) Console.WriteLine("  text " + label.name + ": " + label.text);
                }
                foreach (Checkmark mark in UnityEngine.Object.FindObjectsOfType<Checkmark>())
                {
                    // Each checkmark is named by its parent; a visible cross reads off.
                    Console.WriteLine("  check " + mark.transform.parent.name + (mark.oCross.activeSelf ? ": off" : ": on"));
                }
                foreach (ButtonPopup button in UnityEngine.Object.FindObjectsOfType<ButtonPopup>())
                {
                    Console.WriteLine("  button " + button.name);
                }
                break;
            default:
                Console.WriteLine("Commands: tick N, wait SECONDS, click NAME, press BUTTON, touch X Y, release, type TEXT, forward WORD, back, focus 0|1, pause 0|1, state, quit");
                break;
        }
    }

    static int Int(string s, int fallback)
    {
        int n;
        return int.TryParse(s, out n) ? n : fallback;
    }

    static float Float(string s, float fallback)
    {
        float f;
        // Parsed with the invariant culture so 0.5 reads the same on every locale; Int uses the
        // current culture.
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : fallback;
    }
}
