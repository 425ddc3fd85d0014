/*
 * Drives the upload flow of OptimizationOutputDoNext against the shared API object in Scenes.Api,
 * with each test on a fresh scene that has its own persistentDataPath. A typical test picks a
 * stage from the dropdown and may rewrite the capture CSV or the camera's profiler JSON. It then
 * runs WhatToDoNext with the API marked as paid. Finally it reads the JSON files the upload leaves
 * in persistentDataPath and the active state of the result panels. The last test calls
 * GetFrameDuration directly to check how frames over budget are split into CPU bound and GPU
 * bound.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static OptimizationOutputDoNext;

public class UploadTests
{
    [Fact]
    public void ChoosingAStageSetsTheIdsThatTheUploadSends()
    {
        ProfilerScene scene = Scenes.New();
        scene.Screens.ShowUIElement(scene.OutputScreen);
        var dropdown = scene.Dropdown.GetComponent<TMP_Dropdown>();
        Assert.Equal(new[] { "Company Name - Location - Stage", "Northwind Studios - Leeds - Stage 2", "Northwind Studios - Bristol - Volume A" },
            dropdown.options.Select(option => option.text));

        // Choosing option 2 and then the placeholder at index 0 shows that going back to the
        // placeholder keeps the IDs of the last real stage.
        dropdown.value = 2;
        scene.Upload.OnDropdownOptionChanged();
        dropdown.value = 0;
        scene.Upload.OnDropdownOptionChanged();

        // The IDs are private instance fields, so they are read by reflection; renaming any of
        // them breaks this lookup by name.
        Assert.Equal(new[] { "7", "14", "40" }, new[] { "companyID", "locationID", "stageID" }.Select(id =>
            typeof(OptimizationOutputDoNext).GetField(id, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene.Upload)));
    }

    [Fact]
    public void AUserWithoutProfilesIsToldSo()
    {
        ProfilerScene scene = Scenes.New();
        // With this user ID the API returns no profiles, so the dropdown keeps only its
        // placeholder option.
        scene.ApiSystem.userID = "2002";
        scene.Screens.ShowUIElement(scene.OutputScreen);

        Assert.True(scene.NoProfiles.activeSelf);
        Assert.Equal("No profiles found", scene.NoProfiles.GetComponent<TMP_Text>().text);
        Assert.Single(scene.Dropdown.GetComponent<TMP_Dropdown>().options);
    }

    [Fact]
    public void AnUnpaidUploadShowsInsufficientCreditsAndUploadsNothing()
    {
        ProfilerScene scene = StageChosen();

        // Scenes.Api.Paid is still false here, unlike in PaidUpload, and that is what brings up
        // the payment settings.
        scene.Upload.WhatToDoNext();

        Assert.True(scene.PaymentSettings.activeSelf);
        Assert.True(scene.NoCardWords.activeSelf);
        Assert.Equal("Insufficient Credits", scene.NoCardWords.GetComponent<TMP_Text>().text);
        Assert.False(scene.ProcessingPanel.activeSelf);
        // An unpaid upload must write nothing: no JSON file of any kind may appear in
        // persistentDataPath.
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*.json"));
    }

    [Fact]
    public void APaidUploadFindsTheFramesOverBudgetAndWhatToOptimise()
    {
        ProfilerScene scene = StageChosen();

        PaidUpload(scene);

        var combined = JArray.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Cam1_CombinedProfileData.json")));
        // At 30 fps the budget is 1000/30 ≈ 33.33 ms, so a 41.5 ms frame is the roughly 8.2 ms
        // over noted below.
        Assert.Equal("41.5", (string)combined[0]["1"]["FrameTime"]);
        Assert.Equal(4, ((JObject)combined[0]).Count);
        List<FrameAsset> frames = FrameData();
        // Frame 1 is CPU bound, 8.2 ms over: the two largest polygon counts, 12000 and 8000.
        Assert.Equal(new[] { 1, 2 }, frames.Select(frame => frame.FrameNumber));
        Assert.Equal(20000, frames[0].OptiNeeded.Polygon.Number);
        Assert.Equal(3, frames[0].OptiNeeded.Polygon.Assets.Count);
        Assert.Equal(0, frames[0].OptiNeeded.Texture.Number);
        // Frame 2 is GPU bound, 19 ms over: the four largest texture areas, here both assets'.
        Assert.Equal(2048 * 2048 + 1024 * 1024 + 4096 * 4096, frames[1].OptiNeeded.Texture.Number);
        Assert.Equal(0, frames[1].OptiNeeded.Polygon.Number);
        Assert.Equal(new[] { "Wall_05", "Statue_01" }, frames[1].OptiNeeded.Texture.Assets.Select(asset => asset.actorName));
        // A run with frames over budget ends on the optimisation error panel, not on success.
        Assert.True(scene.OptiError.activeSelf);
        Assert.False(scene.Success.activeSelf);
        Assert.False(scene.ProcessingPanel.activeSelf);
        Assert.Equal(1, scene.ApiSystem.theTotalNumberOfCameras);
    }

    [Theory]
    [InlineData(5, 20000)]   // under 10 ms over: the two largest polygon counts
    [InlineData(12, 22500)]  // under 15 ms over: the three largest
    [InlineData(60, 22500)]  // 50 ms over or more: the eleven largest, here all three
    public void ThePolygonTargetFollowsTheMillisecondsOverBudget(float msOver, int polygons)
    {
        ProfilerScene scene = StageChosen();
        // Each row puts the game thread 1 ms under the frame time and the GPU at 20 ms, so the
        // frame is CPU bound. For msOver 5, the frame time is ≈ 38.33 ms and the game thread ≈
        // 37.33 ms.
        Capture(scene, $"1,{1000f / 30 + msOver},{1000f / 30 + msOver - 1},5.0,20.0");

        PaidUpload(scene);

        Assert.Equal(polygons, FrameData().Single().OptiNeeded.Polygon.Number);
    }

    [Fact]
    public void TheResultPanelShowsSuccessOrAPluginError()
    {
        ProfilerScene calm = StageChosen();
        // A 20 ms frame is under the 33.33 ms budget, so no frame is over and no *_frameData.json
        // is written.
        Capture(calm, "0,20.0,15.0,5.0,12.0");
        PaidUpload(calm);
        Assert.True(calm.Success.activeSelf);
        Assert.False(calm.OptiError.activeSelf);
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*_frameData.json"));

        ProfilerScene plugins = StageChosen();
        // Setting projectPlugins makes the same over-budget upload end on the plugin panel instead
        // of the optimisation error panel.
        plugins.Upload.projectPlugins = true;
        PaidUpload(plugins);
        Assert.True(plugins.PluginError.activeSelf);
        Assert.False(plugins.OptiError.activeSelf);
    }

    [Fact]
    public void ACameraThatCantBeUploadedOrReadIsSkippedAndNotShownAsSuccess()
    {
        // The capture's frame row has no GPU time, so the API refuses it.
        ProfilerScene refused = StageChosen();
        // The row gives only Frame and FrameTime, so it lacks the GPUTime column the header
        // promises.
        Capture(refused, "1,40.0");
        PaidUpload(refused);
        AssertAskedForARestart(refused);

        // The camera has no profiler JSON beside it.
        ProfilerScene unread = StageChosen();
        // Passing null leaves out the JSON folder, so only the camera CSV exists.
        Project(unread, null);
        PaidUpload(unread);
        AssertAskedForARestart(unread);
    }

    [Fact]
    public void AnAssetWithoutAPolygonCountIsLeftOut()
    {
        ProfilerScene scene = StageChosen();
        JObject json = JObject.Parse(File.ReadAllText(Path.Combine(Scenes.Data, "JSON", "CameraTest_Sequence_Cam1.json")));
        ((JObject)json["1"]["2"]).Remove("PolygonCount");
        Project(scene, json.ToString());

        PaidUpload(scene);

        // Only Rock_01 and Tree_03 remain, yet the target is still 20000, so the left-out asset
        // was not among the two that made it up.
        Assert.Equal(new[] { "Rock_01", "Tree_03" }, FrameData()[0].OptiNeeded.Polygon.Assets.Select(asset => asset.actorName));
        Assert.Equal(20000, FrameData()[0].OptiNeeded.Polygon.Number);
    }

    [Fact]
    public void WithoutAStageNothingIsUploaded()
    {
        ProfilerScene scene = Scenes.New();
        scene.Screens.ShowUIElement(scene.OutputScreen);

        // No stage has been chosen, so even a paid upload shows no processing panel and writes
        // nothing.
        PaidUpload(scene);

        Assert.False(scene.ProcessingPanel.activeSelf);
        Assert.False(scene.Success.activeSelf);
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*.json"));
    }

    [Fact]
    public void WithoutAManagerTheOutputScreenAsksForARestart()
    {
        ProfilerScene scene = StageChosen();
        // A null manager sends WhatToDoNext to the restart message instead of uploading.
        scene.ApiCall.theManager = null;

        scene.Upload.WhatToDoNext();

        Assert.True(scene.NoProfiles.activeSelf);
        Assert.Equal("SOMETHING HAPPENED RESTART SYSTEM!", scene.NoProfiles.GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void FramesOverBudgetAreSplitIntoCpuAndGpuBound()
    {
        // The times are read with a dot as the decimal separator, whatever the machine's culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture uses a comma as the decimal separator, so a culture-dependent parse would
        // read 33.2 as 332 and put frame 5 over budget.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var frames = new Dictionary<string, Dictionary<string, string>>
        {
            ["0"] = Frame("40", "30", "20"),
            ["1"] = Frame("40", "20", "30"),
            ["2"] = Frame("40", "25", "25"),
            ["3"] = Frame("33", "32", "20"),
            ["4"] = new Dictionary<string, string> { ["GameThreadTime"] = "50", ["GPUTime"] = "20" },
            ["5"] = Frame("33.2", "20.5", "10"),
        };

        // With 30 the budget is ≈ 33.33 ms. Frame 0 (game thread 30 > GPU 20) is CPU bound, ≈ 6.67
        // ms over. Frame 1 (GPU 30 > game thread 20) is GPU bound. Frame 2 ties at 25 and lands in
        // neither group. Frames 3 (33) and 5 (33.2) are under budget, and frame 4 has no
        // FrameTime.
        Dictionary<string, object> bound = new GameObject().AddComponent<OptimizationOutputDoNext>().GetFrameDuration(30, frames);
        // The culture is set back right after the call so that the other tests, which run one at a
        // time in this process, see the original culture.
        CultureInfo.CurrentCulture = culture;

        var cpu = (Dictionary<int, Dictionary<string, float>>)bound["cpuBound"];
        var gpu = (Dictionary<int, Dictionary<string, float>>)bound["gpuBound"];
        Assert.Equal(new[] { 0 }, cpu.Keys);
        Assert.Equal(new[] { 1 }, gpu.Keys);
        Assert.Equal(40 - 1000f / 30, cpu[0]["MSOver"], 3);
        // totalTimeinMS holds the budget, 1000/30, and not the frame's 40 ms.
        Assert.Equal(1000f / 30, gpu[1]["totalTimeinMS"], 3);
    }

    private static void AssertAskedForARestart(ProfilerScene scene)
    {
        Assert.False(scene.ProcessingPanel.activeSelf);
        Assert.False(scene.Success.activeSelf);
        Assert.True(scene.NoProfiles.activeSelf);
        Assert.Equal("SOMETHING HAPPENED RESTART SYSTEM!", scene.NoProfiles.GetComponent<TMP_Text>().text);
    }

    /// <summary>Points the scene at a project of the example's camera and, unless null, this profiler JSON.</summary>
    private static void Project(ProfilerScene scene, string json)
    {
        // Inside the scene's own persistentDataPath, the project gets a Cameras folder and, when
        // json is given, a JSON folder beside it.
        string project = Path.Combine(Application.persistentDataPath, "Project");
        Directory.CreateDirectory(Path.Combine(project, "Cameras"));
        File.Copy(Path.Combine(Scenes.Data, "Cameras", "CameraTest_Sequence_Cam1.csv"), Path.Combine(project, "Cameras", "CameraTest_Sequence_Cam1.csv"));
        if (json != null)
        {
            Directory.CreateDirectory(Path.Combine(project, "JSON"));
            File.WriteAllText(Path.Combine(project, "JSON", "CameraTest_Sequence_Cam1.json"), json);
        }
        // Only the Cameras folder is handed to the API system; the JSON folder is expected beside
        // it.
        scene.ApiSystem.theUserCSVLocation = Path.Combine(project, "Cameras");
    }

    private static Dictionary<string, string> Frame(string frameTime, string gameThread, string gpu) =>
        new Dictionary<string, string> { ["FrameTime"] = frameTime, ["GameThreadTime"] = gameThread, ["GPUTime"] = gpu };

    private static ProfilerScene StageChosen()
    {
        ProfilerScene scene = Scenes.New();
        scene.Screens.ShowUIElement(scene.OutputScreen);
        // Index 1 is the first real stage after the placeholder, the Leeds Stage 2 option.
        scene.Dropdown.GetComponent<TMP_Dropdown>().value = 1;
        scene.Upload.OnDropdownOptionChanged();
        return scene;
    }

    /// <summary>Replaces the newest capture with one of the given frame rows, after frame 0 at 60 fps.</summary>
    private static void Capture(ProfilerScene scene, string row)
    {
        // Frame 0 at 16 ms is under the 30 fps budget, so only the given row decides the result.
        // The header fixes the column order that the row must follow.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Profiler/ExampleProject/Saved/Profiling/CSV/capture.csv"),
            $"Frame,FrameTime,GameThreadTime,RenderThreadTime,GPUTime\n0,16.0,12.0,9.0,14.0\n{row}\n");
    }

    private static void PaidUpload(ProfilerScene scene)
    {
        // Paid is a flag on the API object shared by every test. The finally block resets it even
        // when WhatToDoNext throws, so the next test starts unpaid.
        Scenes.Api.Paid = true;
        try
        {
            scene.Upload.WhatToDoNext();
        }
        finally
        {
            Scenes.Api.Paid = false;
        }
    }

    /// <summary>
    /// Reads the Cam1 frame list the upload writes, which appears only when some frame was over
    /// budget.
    /// </summary>
    private static List<FrameAsset> FrameData() =>
        JsonConvert.DeserializeObject<List<FrameAsset>>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Cam1_frameData.json")));
}
