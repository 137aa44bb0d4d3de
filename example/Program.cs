// The example host: does the engine's part of starting the game. It loads scene Login on the
// engine stand-in and runs frames in real time (about 30 a second) while it reads a player's
// commands from standard input: call Type.Method [object], type OBJECT TEXT, key NAME,
// scroll OBJECT PIXELS, wait SECONDS, show, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    const float FrameTime = 1f / 30f;

    public static void Main()
    {
        EngineHost.SceneFolder = Path.Combine(AppContext.BaseDirectory, "Scenes");
        EngineHost.ScriptAssembly = typeof(NetManager).Assembly;
        Application.LoadLevel("Login");

        BlockingCollection<string> commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double waitUntil = 0;
        long frames = 0;
        while (!EngineHost.QuitRequested)
        {
            string command;
            if (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out command))
            {
                string[] words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0 && words[0] == "quit")
                    break;
                if (words.Length > 0 && words[0] == "wait")
                    waitUntil = clock.Elapsed.TotalSeconds + double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
                else if (words.Length > 0)
                    Run(words);
            }
            else if (commands.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil)
                break;

            EngineHost.Step(FrameTime);
            frames++;
            double ahead = frames * FrameTime - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
    }

    static void Run(string[] words)
    {
        try
        {
            switch (words[0])
            {
                case "call":
                    EngineHost.Call(words[1], words.Length > 2 ? words[2] : null);
                    break;
                case "type":
                    EngineHost.TypeText(words[1], words.Length > 2 ? words[2] : string.Empty);
                    break;
                case "key":
                    EngineHost.PressKey(words[1]);
                    break;
                case "scroll":
                    EngineHost.Scroll(words[1], float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Console.Write(EngineHost.Show());
                    break;
                default:
                    Console.WriteLine("commands: call Type.Method [object] | type OBJECT TEXT | key NAME | scroll OBJECT PIXELS | wait SECONDS | show | quit");
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("?? " + (e.InnerException ?? e).Message);
        }
    }
}
