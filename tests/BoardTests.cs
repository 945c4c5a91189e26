using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class BoardTests : GameTest
{
    readonly Process _board;
    readonly StringBuilder _printed = new StringBuilder();

    public BoardTests()
    {
        _board = Process.Start(new ProcessStartInfo("python3", Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/board.py")))
            { WorkingDirectory = Folder, RedirectStandardInput = true, RedirectStandardOutput = true });
        _board.OutputDataReceived += (_, line) => { lock (_printed) _printed.AppendLine(line.Data); };
        // Output lines arrive on another thread, hence the lock shared with BoardPrinted, and the
        // constructor then blocks with no time limit until the board prints that it is on.
        _board.BeginOutputReadLine();
        while (!BoardPrinted("board on")) System.Threading.Thread.Sleep(10);
    }

    public override void Dispose()
    {
        base.Dispose();
        System.Threading.Thread.Sleep(300);
        _board.Kill();
        _board.WaitForExit();
    }

    void Set(string values)
    {
        // Turns "S1 1500, S2 2500" into one line per value and then pauses 100 ms of real time.
        _board.StandardInput.WriteLine(values.Replace(", ", "\n"));
        System.Threading.Thread.Sleep(100);
    }

    bool BoardPrinted(string text)
    {
        lock (_printed) return _printed.ToString().Contains(text);
    }

    [Fact]
    public void BoardValuesReachTheGameAndItsLedsAnswer()
    {
        Engine.Start(11);
        RunUntil(() => Shows("Input Method: board"));
        Set("SW2 1, P1 96, P2 4000, S1 4000, S2 30, X 5, Y -40, Z 127");
        RunUntil(() => Shows("SW2 True"));
        Assert.True(Shows("SW1 False"));
        Assert.True(Shows("right rotater 4000"));
        Assert.True(Shows("left rotater  96"));
        Assert.True(Shows("right slider  4000"));
        Assert.True(Shows("left slider   0"));
        Assert.True(Shows("angleX 5"));
        Assert.True(Shows("angleY -40"));
        Assert.True(Shows("angleZ 127"));

        Set("S1 4049, S2 60, Y -43");
        // Of these three values the test expects only the left slider reading to change on the
        // HUD.
        Run(0.2f);
        Assert.True(Shows("right slider  4000"));
        Assert.True(Shows("left slider   60"));
        Assert.True(Shows("angleY -40"));

        InputManager.Instance.GetSpecialHardware().EnableLED(2);
        RunUntil(() => BoardPrinted("LED 2 on"));
    }

    [Fact]
    public void BoardSlidersPlaceTheSlidersBetweenWholeUnits()
    {
        WriteProfile("Sam", 0, 0);
        Engine.Start(2);
        Gamedata.Instance.IsRunning = true;
        Run(0.1f);
        Set("S1 1500, S2 2500");
        RunUntil(() => Find("PlayerSliderRight").transform.position.y == 0f && Find("PlayerSliderLeft").transform.position.y == 0f);
    }

    [Fact]
    public void PracticeOnTheBoardLightsTheLedOfEachGameAndClearsThemAtTheEnd()
    {
        WriteProfile("Sam", 0, 0);
        Engine.Start(0);
        Set("S1 3000");
        RunUntil(() => Shows("Practice RGBA(255"));
        Set("SW5 1");
        // S1 3000 is expected to put the menu highlight on Practice, and pressing SW5 to open
        // level 5.
        RunUntil(() => Engine.Level == 5);
        Set("SW5 0");
        RunUntil(() => BoardPrinted("LED 1 on"));
        Gamedata.Instance.SpawnFailSign(Vector3.zero);
        RunUntil(() => BoardPrinted("LED 1 off"));
    }
}
