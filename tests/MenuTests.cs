/*
 * Plays the menus and their screens through whole frames and checks the HUD text, the level
 * loaded, the profile file, and object positions and colours. One test calls the level formulas of
 * Gamedata directly without starting the engine.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void FirstStartAsksForTheNameAndLaterStartsLoadTheProfile()
    {
        Engine.Start(0);
        Run(0.2f);
        Assert.True(Shows("please enter your profile name"));
        Assert.False(File.Exists(Path.Combine(Folder, "profile.txt")));

        // The test expects the typed name to be saved without its space, dash and exclamation
        // mark.
        Engine.Type("Al ex-9!");
        Run(0.1f);
        Press("return");
        Run(0.1f);
        Assert.True(Shows("Alex9: level 0, best time 0s"));
        Assert.Equal(new[] { "Alex9", "0", "0" }, Profile);

        Engine.Start(0);
        Run(0.2f);
        Assert.False(Shows("please enter your profile name"));
        Assert.True(Shows("Alex9: level 0, best time 0s"));
    }

    /// <summary>
    /// Each row gives the keys pressed before l and the level that l must open, and with no keys
    /// the first selection opens level 5.
    /// </summary>
    [Theory]
    [InlineData(new string[0], 5)]
    [InlineData(new[] { "w" }, 7)]
    [InlineData(new[] { "down" }, 6)]
    [InlineData(new[] { "s", "s" }, 8)]
    public void SelectionOpensItsScreen(string[] moves, int level)
    {
        WriteProfile("Sam", 12, 100);
        Engine.Start(0);
        Run(0.2f);
        foreach (var key in moves) Press(key);
        Press("l");
        Assert.Equal(level, Engine.Level);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        WriteProfile("Sam", 12, 100);
        Engine.Start(0);
        Run(0.2f);
        Press("w");
        Press("w");
        Assert.True(Shows("Quit RGBA(255"));
        Press("return");
        Assert.False(Engine.Running);
    }

    [Fact]
    public void CreditsCycleColoursAndReturnGoesBack()
    {
        WriteProfile("Sam", 12, 100);
        Engine.Start(8);
        Run(0.2f);
        Assert.True(Shows("Label: Alex Miller RGBA(0.91, 0.7, 0.7, 1)"));
        Run(2f);
        Assert.True(Shows("Label: Alex Miller RGBA(0.7, 0.76, 1, 1)"));
        Press("return");
        Assert.Equal(0, Engine.Level);
    }

    [Fact]
    public void PetIsSizedAndTintedFromTheProfileAndWanders()
    {
        WriteProfile("Sam", 12, 6000);
        Engine.Start(0);
        Run(0.1f);
        var pet = Find("Pet");
        Assert.Equal(0.65f, pet.transform.localScale.x, 3);
        Assert.Equal(231f / 255f, pet.renderer.material.color.r, 3);
        // Expected alpha with 6000 experience: 195 / 2400 * (6000 - 4860) + 60 = 152.625, divided
        // by 255, about 0.599.
        Assert.Equal((195f / 2400f * (6000 - 4860) + 60) / 255f, pet.renderer.material.color.a, 3);
        var before = pet.transform.position;
        Run(1f);
        Assert.NotEqual(before, pet.transform.position);
    }

    [Fact]
    public void ShakenCameraMovesAndComesBack()
    {
        WriteProfile("Sam", 12, 100);
        Engine.Start(0);
        Run(0.1f);
        var camera = Camera.main;
        var home = camera.transform.position;
        camera.SendMessage("Shake", new Vector2(0.2f, 0.003f));
        Run(0.5f);
        Assert.NotEqual(home, camera.transform.position);
        // After 4.5 s in all, the shake must have ended with the camera exactly back at its start.
        Run(4f);
        Assert.Equal(home, camera.transform.position);
    }

    [Fact]
    public void TestHudShowsKeyboardInput()
    {
        Engine.Start(11);
        Run(0.1f);
        Assert.True(Shows("Input Method: keyboard"));
        Assert.True(Shows("left slider   0"));
        // k is pressed and never released while w is held for half a second.
        Engine.KeyDown("k");
        Hold("w", 0.5f);
        Assert.True(Shows("SW1 True"));
        Assert.False(Shows("left slider   0"));
    }

    [Fact]
    public void LevelFollowsExperience()
    {
        // By these asserts 60 experience reaches level 1 and 240 reaches level 2, which matches
        // CalculateNextLevel(1) and CalculatePrevLevel(2).
        var data = Gamedata.Instance;
        Assert.Equal(0, data.CalculateLevel(59));
        Assert.Equal(1, data.CalculateLevel(60));
        Assert.Equal(2, data.CalculateLevel(240));
        Assert.Equal(240, data.CalculateNextLevel(1));
        Assert.Equal(60, data.CalculatePrevLevel(2));
        Assert.Equal(0, data.CalculatePrevLevel(0));
    }
}
