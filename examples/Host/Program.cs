// The host's part: starts the server stand-in and the engine stand-in on the game, turns typed lines into the
// player's actions and prints what the screen shows. The game's own classes come from its scenes and code.
using System;
using System.IO;
using System.Linq;
using MidaVel.Server;
using UnityEngine;

static class Program
{
    static int Main()
    {
        // The server stays null when MIDAVEL_SERVER is already set, so that address is used and
        // nothing is disposed at the end.
        StandInServer server = null;
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MIDAVEL_SERVER")))
        {
            string serverData = Environment.GetEnvironmentVariable("MIDAVEL_SERVER_DATA");
            server = new StandInServer(Path.Combine(AppContext.BaseDirectory, "Resources"),
                string.IsNullOrEmpty(serverData) ? Path.Combine(Path.GetTempPath(), "MidaVel.Server") : serverData);
            // The address Start returns is published before Engine.Start, so anything that reads
            // the variable while the game starts sees it.
            Environment.SetEnvironmentVariable("MIDAVEL_SERVER", server.Start());
        }
        Engine.Start();
        // A 0.1-second run after start-up and after each command lets the engine handle the last
        // action before the next line is read.
        Engine.Run(0.1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without running the engine.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (words[0] == "quit") break;
            // An unknown or malformed command is echoed with "? ", and the engine still runs its
            // 0.1 seconds.
            if (!Act(words)) Console.WriteLine("? " + line.Trim());
            Engine.Run(0.1f);
        }
        Engine.Quit();
        server?.Dispose();
        return 0;
    }

    static bool Act(string[] words)
    {
        switch (words[0])
        {
            case "screen": Console.Write(Engine.Screen()); return true;
            case "tap": return words.Length == 2 && Engine.Tap(words[1]);
            // "type name hello world" types "hello world" into name, and "type name" alone types
            // an empty string.
            case "type": return words.Length >= 2 && Engine.Type(words[1], string.Join(" ", words.Skip(2)));
            case "drag": return words.Length >= 2 && Engine.Drag(words.Skip(1).ToArray());
            case "pause": Engine.Pause(true); return true;
            case "resume": Engine.Pause(false); return true;
            case "key": if (words.Length != 2) return false; Engine.Key(words[1]); return true;
            case "wait":
                // The invariant culture makes "wait 1.5" mean 1.5 seconds whatever the machine's
                // locale.
                if (words.Length != 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds)) return false;
                Engine.Run(seconds); return true;
            default: return false;
        }
    }
}
