using System;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts with Fresh(): new empty GAME_DATA and S3_ROOT folders and a reset engine.
public static class TestEnv
{
    public static void Fresh()
    {
        string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "data"));
        Directory.CreateDirectory(Path.Combine(root, "s3"));
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(root, "data"));
        Environment.SetEnvironmentVariable("S3_ROOT", Path.Combine(root, "s3"));
        UnityEngine.Engine.Reset();
    }
}
