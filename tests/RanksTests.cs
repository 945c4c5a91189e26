using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RanksTests : GameTest
{
    Process _service;

    public override void Dispose()
    {
        _service?.Kill();
        _service?.WaitForExit();
        base.Dispose();
    }

    [Fact]
    public void VersionButtonSaysUpToDateOrOpensTheNewVersion()
    {
        _service = StartService(Gamedata.kVersion);
        WriteProfile("Sam", 12, 100);
        Engine.Start(0);
        RunUntil(() => Shows("Button: up to date!"));

        _service.Kill();
        _service.WaitForExit();
        _service = StartService("9.99");
        Engine.Click("up to date!");
        RunUntil(() => Shows("Button: new version"));
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        Engine.Click("new version");
        Run(0.1f);
        Console.SetOut(console);
        Assert.Contains("open URL: http://127.0.0.1:23480/download/9.99", output.ToString());
    }

    int Row(string name) => Engine.Drawn.ToList().IndexOf("Label: " + name);

    [Fact]
    public void UploadedProfilesShowByBestTimeAndByExperience()
    {
        _service = StartService(Gamedata.kVersion);
        WriteProfile("Sam", 50, 100);
        Engine.Start(6);
        Run(0.1f);
        RunUntil(() => !ProfileManagment.Instance.WaitingForInet);
        Engine.Click("Upload profile");
        RunUntil(() => Row("Sam") >= 0);

        Gamedata.Instance.Username = "Ann";
        Gamedata.Instance.BestTime = 20;
        Gamedata.Instance.CurrentExperience = 900;
        Engine.Click("Upload profile");
        RunUntil(() => Row("Ann") >= 0);
        Assert.True(Row("Sam") < Row("Ann"));
        Engine.Click("Sort by experience");
        Run(0.1f);
        Assert.True(Row("Ann") < Row("Sam"));
        Engine.Click("Sort by best time");
        Run(0.1f);
        Assert.True(Row("Sam") < Row("Ann"));

        Engine.Click("Back");
        Run(0.1f);
        Assert.Equal(0, Engine.Level);
    }

    [Fact]
    public void WithTheServiceDownTheButtonStaysCheckAndRanksSaySo()
    {
        WriteProfile("Sam", 12, 100);
        Engine.Start(0);
        RunUntil(() => ProfileManagment.Instance.InternetMessage.StartsWith("no connection"));
        Engine.Click("check");
        Run(0.1f);
        RunUntil(() => !ProfileManagment.Instance.WaitingForInet);
        Assert.True(Shows("Button: check"));

        Engine.Start(6);
        Run(0.1f);
        RunUntil(() => !ProfileManagment.Instance.WaitingForInet);
        Engine.Click("Upload profile");
        RunUntil(() => Shows("Label: no connection to the ranks server"));
        Assert.Equal(string.Empty, ProfileManagment.Instance.TimeResult);
    }
}
