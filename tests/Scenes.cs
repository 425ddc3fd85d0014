using System;
using System.IO;
using ProfilerApi;
using Xunit;

// Tests share one API stand-in and the process's settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scenes
{
    public static readonly ProfilerApiStandIn Api = StartApi();
    public static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");

    /// <summary>The example project's scene, with a persistentDataPath of its own.</summary>
    public static ProfilerScene New()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("profiler-test-").FullName);
        var scene = new ProfilerScene(Data);
        scene.Start();
        return scene;
    }

    private static ProfilerApiStandIn StartApi()
    {
        var api = new ProfilerApiStandIn();
        Environment.SetEnvironmentVariable("PROFILER_API_URL", api.StartAsync().GetAwaiter().GetResult());
        return api;
    }
}
