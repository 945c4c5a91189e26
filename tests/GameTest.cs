/*
 * Gives each test its own temporary working folder, which Dispose restores and deletes, and steps
 * the engine's frames with a fixed 0.05 s deltaTime. Parallel runs are turned off because the
 * working folder and the engine, driven through static calls, are shared by the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as the example joins it, in a fresh working folder, stepping frames with a fixed deltaTime.</summary>
public abstract class GameTest : IDisposable
{
    const float kDeltaTime = 0.05f;
    static GameTest() => Levels.Register();

    protected readonly string Folder = Directory.CreateTempSubdirectory("game").FullName;
    readonly string _previousFolder = Directory.GetCurrentDirectory();

    protected GameTest() => Directory.SetCurrentDirectory(Folder);

    public virtual void Dispose()
    {
        Application.Quit();
        Engine.Frame(kDeltaTime);
        Directory.SetCurrentDirectory(_previousFolder);
        Directory.Delete(Folder, true);
    }

    protected void WriteProfile(string name, int bestTime, int experience) =>
        File.WriteAllLines(Path.Combine(Folder, "profile.txt"), new[] { name, bestTime.ToString(), experience.ToString() });

    protected string[] Profile => File.ReadAllLines(Path.Combine(Folder, "profile.txt"));

    protected static void Run(float seconds)
    {
        // Run(1f) steps 20 frames of 0.05 s, or 21 when the float sum lands just under the limit.
        for (float t = 0; t < seconds; t += kDeltaTime) Engine.Frame(kDeltaTime);
    }

    /// <summary>
    /// All keys go down for one frame and up for the next, so each press is seen to start and end
    /// before Press returns.
    /// </summary>
    protected static void Press(params string[] keys)
    {
        foreach (var key in keys) Engine.KeyDown(key);
        Engine.Frame(kDeltaTime);
        foreach (var key in keys) Engine.KeyUp(key);
        Engine.Frame(kDeltaTime);
    }

    /// <summary>
    /// No frame runs after KeyUp, so the release shows only on the caller's next frame.
    /// </summary>
    protected static void Hold(string key, float seconds)
    {
        Engine.KeyDown(key);
        Run(seconds);
        Engine.KeyUp(key);
    }

    /// <summary>Runs frames in real time, as network answers need, until the condition holds.</summary>
    protected static void RunUntil(Func<bool> condition, float seconds = 10f)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        // Each 10 ms sleep lets real time pass for network replies, and past the deadline the
        // Assert fails the test.
        while (!condition() && DateTime.Now < end)
        {
            Engine.Frame(kDeltaTime);
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(condition());
    }

    /// <summary>Starts the stand-in of the game's web service and master server (stubs/Server).</summary>
    protected static Process StartService(string version)
    {
        var service = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Server.dll")}\" {version}")
            { RedirectStandardOutput = true });
        // Waits for the service's first output line, so that it is up before the test talks to it.
        service.StandardOutput.ReadLine();
        return service;
    }

    protected static bool Shows(string text) => Engine.Drawn.Any(line => line.Contains(text));

    protected static GameObject Find(string name) => GameObject.Find(name);
}
