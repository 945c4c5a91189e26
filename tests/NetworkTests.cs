using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class NetworkTests : GameTest
{
    readonly Process _service = StartService(Gamedata.kVersion);
    Process _other;

    public override void Dispose()
    {
        foreach (var process in new[] { _other, _service })
        {
            if (process == null) continue;
            process.Kill();
            process.WaitForExit();
        }
        base.Dispose();
    }

    void OpenNetworkChallenge(string name, int bestTime, int experience)
    {
        WriteProfile(name, bestTime, experience);
        Engine.Start(0);
        Run(0.1f);
        Press("w");
        Press("return");
    }

    [Fact]
    public void TwoPlayersPlayAMatchAndBothGetTheirResult()
    {
        OpenNetworkChallenge("Ann", 10, 300);
        RunUntil(() => Shows("no game available, waiting for player"));

        var otherFolder = Directory.CreateDirectory(Path.Combine(Folder, "bob")).FullName;
        File.WriteAllLines(Path.Combine(otherFolder, "profile.txt"), new[] { "Bob", "5", "4000" });
        _other = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "example.dll")}\"")
            { WorkingDirectory = otherFolder, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
        var seen = new StringBuilder();
        _other.OutputDataReceived += (_, line) => { lock (seen) seen.AppendLine(line.Data); };
        _other.BeginOutputReadLine();
        _other.BeginErrorReadLine();
        _other.StandardInput.WriteLine("wait 0.5\npress w\npress return\nwait 100");
        Func<string, bool> otherShows = text => { lock (seen) return seen.ToString().Contains(text); };

        RunUntil(() => Shows("Label: vs"), 20);
        Assert.True(Shows("Label: Bob"));
        RunUntil(() => Shows("playing against Bob") && otherShows("playing against Ann"), 10);
        Gamedata.Instance.GameTime = 2f;
        Gamedata.Instance.SpawnFailSign(Vector3.zero);
        RunUntil(() => otherShows("Ann lost!"));

        RunUntil(() => Engine.Level == 10, 60);
        Run(0.1f);
        Assert.True(Shows("DEFEATED"));
        Assert.True(Shows("You gain 1 Experience"));
        Assert.Equal("301", Profile[2]);
        RunUntil(() => otherShows("VICTORY"));
        Assert.True(otherShows("Label: Ann\nLabel: 2\nLabel: 2\n"));
        Assert.NotEqual("4000", File.ReadAllLines(Path.Combine(otherFolder, "profile.txt"))[2]);
        Press("return");
        Assert.Equal(0, Engine.Level);
    }

    [Fact]
    public void AFullHostIsSkippedAndAFailingOneLeadsToHostingAGame()
    {
        var fullHost = new TcpListener(IPAddress.Loopback, 0);
        fullHost.Start();
        int fullPort = ((IPEndPoint)fullHost.LocalEndpoint).Port;
        using var full = new TcpClient("127.0.0.1", 23466);
        new StreamWriter(full.GetStream()) { AutoFlush = true }.WriteLine($"REGISTER SimultaneousNetworkHost {fullPort} 2 Full");
        using var gone = new TcpClient("127.0.0.1", 23466);
        new StreamWriter(gone.GetStream()) { AutoFlush = true }.WriteLine("REGISTER SimultaneousNetworkHost 9 1 Gone");

        OpenNetworkChallenge("Ann", 10, 300);
        RunUntil(() => Shows("no game available, waiting for player"));
        Assert.False(fullHost.Pending());
        fullHost.Stop();

        Press("return");
        Assert.Equal(0, Engine.Level);
    }

    [Theory]
    [InlineData(30, 20, 0, 3600 * 60, 30 + 15)]
    [InlineData(30, 20, 3600 * 60, 0, 30 - 15)]
    [InlineData(10, 20, 0, 3600 * 60, 3)]
    public void ExperienceGainRewardsAWinAndCapsTheLevelDifferenceAtTen(int time, int enemyTime, int experience, int enemyExperience, int gain)
    {
        var data = Gamedata.Instance;
        data.GameTime = time;
        data.EnemyTime = enemyTime;
        data.CurrentExperience = experience;
        data.UserLevel = data.CalculateLevel(experience);
        data.EnemyExperience = enemyExperience;
        Assert.Equal(gain, data.CalculateExperienceGain());
        Assert.Equal(experience + gain, data.CurrentExperience);
    }
}
