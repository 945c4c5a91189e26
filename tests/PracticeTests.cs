using System.Linq;
using UnityEngine;
using Xunit;

public class PracticeTests : GameTest
{
    void StartPractice(int bestTime)
    {
        WriteProfile("Sam", bestTime, 100);
        Engine.Start(0);
        Run(0.2f);
        Press("return");
        Run(0.2f);
    }

    static void SkipTutorial()
    {
        RunDodging(2.1f);
        Press("q");
    }

    /// <summary>Plays as a perfect slider player would: no enemy ever reaches a slider.</summary>
    static void RunDodging(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.05f)
        {
            foreach (var enemy in Engine.Live().Where(g => g.name == "SliderEnemy(Clone)")) Object.Destroy(enemy);
            Engine.Frame(0.05f);
        }
    }

    [Fact]
    public void GamesJoinEveryTenSecondsAndAnUnclearedCubeEndsTheRun()
    {
        StartPractice(3);
        Assert.True(Shows("Press Q and E to balance the ball"));
        SkipTutorial();
        Assert.False(Shows("Press Q and E"));
        Hold("e", 1f);
        Assert.NotEqual(0f, Find("AccelerometerGame").transform.rotation.eulerAngles.z);
        Run(9.5f);
        Assert.True(Shows("Press W S and UP DOWN"));
        SkipTutorial();
        Hold("w", 0.3f);
        Assert.True(Find("PlayerSliderLeft").transform.position.y > -2.5f);
        RunDodging(10f);
        Assert.True(Shows("Press U I O and J K L"));
        Assert.Equal(Screen.width * 0.5f, Camera.allCameras.Single(c => c.gameObject.name == "SliderGameCam").pixelRect.width);
        SkipTutorial();
        RunDodging(10f);
        Assert.True(Shows("Press A D and LEFT RIGHT"));
        SkipTutorial();
        var player = Find("Player");
        Engine.KeyDown("d");
        RunDodging(0.8f);
        Engine.KeyUp("d");
        Assert.True(player.transform.position.x > 120f);
        Assert.True(Shows("Box: " + (int)(Gamedata.Instance.GameTime + 0.5f) + " "));

        RunDodging(25f);
        Assert.True(Gamedata.Instance.IsFinished);
        Assert.NotNull(Find("FailSign(Clone)"));
        int time = (int)(Gamedata.Instance.GameTime + 0.5f);
        Assert.Equal(time.ToString(), Profile[1]);
        Press("return");
        Run(0.2f);
        Assert.Equal(0, Engine.Level);
        Assert.True(Shows($"Sam: level 1, best time {time}s"));
    }

    [Fact]
    public void TutorialIsSkippedByAKeyAfterTwoSecondsOrAtOnceByReturn()
    {
        StartPractice(0);
        Run(1f);
        Press("q");
        Assert.True(Shows("Press Q and E"));
        Run(1.1f);
        Press("q");
        Assert.False(Shows("Press Q and E"));
        Assert.True(Gamedata.Instance.IsRunning);

        Run(10f);
        Assert.True(Shows("Press W S and UP DOWN"));
        Press("return");
        Assert.True(Gamedata.Instance.IsRunning);
    }

    [Fact]
    public void AWorseTimeIsNotSaved()
    {
        StartPractice(500);
        SkipTutorial();
        Run(1f);
        Gamedata.Instance.SpawnFailSign(Vector3.zero);
        Assert.Equal("500", Profile[1]);
    }

    static void StartGame(int level)
    {
        Engine.Start(level);
        Gamedata.Instance.IsRunning = true;
        Run(0.1f);
    }

    [Fact]
    public void EnemyTouchingASliderEndsTheRun()
    {
        WriteProfile("Sam", 0, 0);
        StartGame(2);
        var slider = Find("PlayerSliderLeft").transform.position;
        Object.Instantiate(Resources.Load("Prefabs/SliderEnemy"), slider + new Vector3(-2f, 0, 0), Quaternion.Euler(new Vector3(-90, 180, 0)));
        Run(0.5f);
        Assert.False(Gamedata.Instance.IsFinished);
        Run(2f);
        Assert.True(Gamedata.Instance.IsFinished);
    }

    [Fact]
    public void ButtonClearsItsLitCubeAndAWrongButtonCostsOneSecondOncePerPress()
    {
        WriteProfile("Sam", 0, 0);
        StartGame(3);
        Run(1.1f);
        var lit = Enumerable.Range(1, 6).Select(i => Find("SW" + i)).Single(IsLit);
        Press(Key(lit.name));
        Assert.False(IsLit(lit));
        Assert.Equal(0, Gamedata.Instance.Penalty);

        Run(1.1f);
        var unlit = Enumerable.Range(1, 6).Select(i => Find("SW" + i)).First(c => !IsLit(c));
        Hold(Key(unlit.name), 0.5f);
        Assert.Equal(1, Gamedata.Instance.Penalty);
    }

    static bool IsLit(GameObject cube) => cube.renderer.material.name == "Materials/Game3";

    static string Key(string cube) => new[] { "k", "i", "o", "u", "l", "j" }[cube[2] - '1'];

    [Fact]
    public void RotaterCollectsTheCubeItTouchesAndAForgottenCubeEndsTheRun()
    {
        WriteProfile("Sam", 0, 0);
        StartGame(4);
        var player = Find("Player");
        var cube = (GameObject)Object.Instantiate(Resources.Load("Prefabs/RotaterCube"), player.transform.position, Quaternion.identity);
        Run(0.1f);
        Assert.True(cube == null);
        Run(27f);
        Assert.True(Gamedata.Instance.IsFinished);
    }
}
