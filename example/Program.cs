// The host: registers the levels, starts level 0 (or the level given as the first argument) and runs
// the frames, about 60 a second, reading commands from standard input and printing what the GUI draws.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

Levels.Register();
Engine.Start(args.Length > 0 ? int.Parse(args[0]) : 0);

var commands = new BlockingCollection<string>();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null) commands.Add(line);
    commands.CompleteAdding();
}) { IsBackground = true }.Start();

var clock = Stopwatch.StartNew();
double last = 0, gameTime = 0, waitUntil = 0;
string[] held = new string[0];
string printed = null;
while (Engine.Running)
{
    Thread.Sleep(Math.Max(0, (int)((last + 1 / 60.0 - clock.Elapsed.TotalSeconds) * 1000)));
    double now = clock.Elapsed.TotalSeconds, deltaTime = Math.Min(now - last, 0.1);
    last = now;
    string[] pressed = new string[0];
    if (gameTime >= waitUntil)
    {
        foreach (var key in held) Engine.KeyUp(key);
        held = new string[0];
        if (commands.TryTake(out var line)) Run(line.Trim());
        else if (commands.IsCompleted) Application.Quit();
    }
    int level = Engine.Level;
    Engine.Frame((float)deltaTime);
    gameTime += deltaTime;
    foreach (var key in pressed) Engine.KeyUp(key);
    var screen = $"-- level {level} --\n" + string.Join("\n", Engine.Drawn.Select(text => text.Replace("\n", " ")));
    if (screen != printed) Console.WriteLine(printed = screen);

    void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        var rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "press":
                pressed = words.Skip(1).Select(k => k.ToLowerInvariant()).ToArray();
                foreach (var key in pressed) Engine.KeyDown(key);
                break;
            case "hold":
                held = words.Skip(1).SkipLast(1).Select(k => k.ToLowerInvariant()).ToArray();
                foreach (var key in held) Engine.KeyDown(key);
                waitUntil = gameTime + double.Parse(words[^1]);
                break;
            case "wait":
                waitUntil = gameTime + double.Parse(rest);
                break;
            case "type":
                Engine.Type(rest);
                break;
            case "click":
                Engine.Click(rest);
                break;
            case "look":
                foreach (var go in Engine.Live())
                    Console.WriteLine($"{go.name} {go.transform.position} scale {go.transform.localScale} rotation {go.transform.rotation.eulerAngles}" +
                                      (go.renderer != null ? $" {go.renderer.material.color} {go.renderer.material.name}" : string.Empty));
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("commands: press KEY..., hold KEY... SECONDS, wait SECONDS, type TEXT, click TEXT, look, quit");
                break;
        }
    }
}
