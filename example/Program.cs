// The host's part for running the scripts of src/ outside the engine: builds one scene from the
// real components, then runs its frames from commands typed one a line on standard input, and
// prints one line of the scene's state after each.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The first command-line argument picks one entry: its build runs once, and its state line is
    /// printed after each command.
    /// </summary>
    static readonly Dictionary<string, (Action build, Func<string> state)> scenes = new Dictionary<string, (Action, Func<string>)>
    {
        { "babel", (BabelScene.Build, BabelScene.State) },
        { "terminal", (TerminalScene.Build, TerminalScene.State) },
        { "degrees", (DegreesScene.Build, DegreesScene.State) },
    };

    public static int Main(string[] args)
    {
        // With no argument or an unknown scene name, prints the usage line and exits with code 2.
        if (args.Length == 0 || !scenes.TryGetValue(args[0], out var scene))
        {
            Console.WriteLine("usage: dotnet run --project example -- babel|terminal|degrees < commands");
            return 2;
        }
        // Reset comes before build, so every run starts from an empty host.
        Host.Reset();
        scene.build();
        string line;
        // Reads until end of input. Blank lines and lines starting with '#' are skipped silently;
        // every other line is echoed with '> ', run, and followed by a state line, except a quit
        // that succeeds, which ends the program with code 0 and no state line.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), line)) return 0;
            Console.WriteLine(scene.state());
        }
        return 0;
    }

    /// <summary>Runs one command; false once the program has quit.</summary>
    public static bool Run(string[] words, string line)
    {
        // words[0] always exists here, because blank lines are skipped before Run is called.
        switch (words[0])
        {
            case "frames":
                Host.Frames(int.Parse(words[1]));
                break;
            // The key stays held for exactly one frame; 'hold' keeps it down for the given number
            // of frames.
            case "press":
                Host.PressKey(Key(words[1]));
                Host.Frame();
                Host.ReleaseKey(Key(words[1]));
                break;
            case "hold":
                Host.PressKey(Key(words[1]));
                Host.Frames(int.Parse(words[2]));
                Host.ReleaseKey(Key(words[1]));
                break;
            case "type":
                // Takes the rest of the raw line after the first space, inner spaces included, so
                // 'type hi there' sends 'hi there'.
                Host.Type(line.Substring(line.IndexOf(' ') + 1));
                Host.Frame();
                break;
            case "drag":
                // Words: right or any other button, start x and y, end x and y, and the frame
                // count; only 'right' selects button 1.
                Drag(words[1] == "right" ? 1 : 0, F(words[2]), F(words[3]), F(words[4]), F(words[5]), int.Parse(words[6]));
                break;
            case "edit":
                // 'edit on' turns play mode off; any other word turns it back on.
                Host.SetPlaying(words[1] != "on");
                Host.Frame();
                break;
            case "quit":
                Application.Quit();
                // Waits at most 10 frames for the quit to take effect; returning false stops
                // reading commands.
                for (int i = 0; i < 10 && !Host.HasQuit; i++) Host.Frame();
                Console.WriteLine(Host.HasQuit ? "quit" : "quit cancelled");
                return !Host.HasQuit;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

    /// <summary>
    /// The invariant culture makes '1.5' parse the same in every locale.
    /// </summary>
    static float F(string word) { return float.Parse(word, System.Globalization.CultureInfo.InvariantCulture); }

    static void Drag(int button, float x1, float y1, float x2, float y2, int frames)
    {
        Host.MoveMouse(new Vector3(x1, y1));
        Host.PressMouse(button);
        Host.Frame();
        for (int i = 1; i <= frames; i++)
        {
            // The mouse moves in equal steps. From x 0 to 100 over 4 frames it goes to 25, 50, 75
            // and 100. With 0 frames the loop does not run and the mouse never leaves the start.
            Host.MoveMouse(new Vector3(x1 + (x2 - x1) * i / frames, y1 + (y2 - y1) * i / frames));
            Host.Frame();
        }
        Host.ReleaseMouse(button);
        Host.Frame();
    }

    /// <summary>A rounded vector for the state lines.</summary>
    public static string V(Vector3 v) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##},{1:0.##},{2:0.##})", v.x, v.y, v.z); }
}
