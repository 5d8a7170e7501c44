using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts with Fresh(): new empty GAME_DATA and S3_ROOT folders and a reset engine. The
// rest drive the example's scene as a user does: frames, clicks and button presses.
public static class TestEnv
{
    internal static UIController UI => UIController.GetInstance();
    internal static GameState Save => GameState.GetInstance();

    internal static void Wait(float seconds)
    {
        for (float t = 0f; t < seconds; t += 1f / 30f) Engine.Tick(1f / 30f);
    }

    internal static void Click(string name) => GameObject.Find(name).SendMessage("OnClick");

    // Builds the example's scene and lets it boot to the title.
    internal static void Boot()
    {
        MainScene.Build();
        Wait(5f);
    }

    internal static void ToMainMenu()
    {
        Boot();
        Engine.Press("Submit");
        Wait(1.5f);
    }

    public static void Fresh()
    {
        string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "data"));
        Directory.CreateDirectory(Path.Combine(root, "s3"));
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(root, "data"));
        Environment.SetEnvironmentVariable("S3_ROOT", Path.Combine(root, "s3"));
        Engine.Reset();
    }
}
