/*
 * Checks how the asset screen picks assets to optimise from saved frame data. Two cameras'
 * frame-data files are written where ApiCall looks for them, and the screen is shown with
 * OptiError as the screen to go back to. Each test then drives PopulateAssetsToOptimize through
 * clicks, left-out assets and camera moves, checking the rows, the buttons, the camera label and
 * the saved choices. Texture sizes are checked from a width_height string and from a real PNG.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static OptimizationOutputDoNext;

public class AssetScreenTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test works on its own scene.
    /// </summary>
    private readonly ProfilerScene scene = Scenes.New();

    public AssetScreenTests()
    {
        // Camera 1: a polygon target of 4000 and a texture target of 1000000; camera 2: a texture
        // target that its only asset can't meet.
        WriteFrameData("Cam1",
            Frame(1, 4000, new List<AssetInfo> { Asset("A", 300, 10000, "512_512"), Asset("B", 900, 6000, "256_256"), Asset("C", 600, 8000, "128_128") }, 0),
            Frame(2, 0, new List<AssetInfo> { Asset("D", 100, 500, "2048_2048", "1024_1024") }, 1000000));
        // Cam1 sorts before Cam2 in ApiCall's ordinal file order, so it is camera 1. E's single 64
        // by 64 texture, 4096 pixels, is far below 5000000.
        WriteFrameData("Cam2", Frame(5, 0, new List<AssetInfo> { Asset("E", 50, 100, "64_64") }, 5000000));
        scene.ApiSystem.theTotalNumberOfCameras = 2;
        // Marking OptiError current and then showing AssetScreen hides OptiError and leaves it as
        // the screen to go back to.
        scene.Screens.SetTheCurrentUIElement(scene.OptiError);
        scene.Screens.ShowUIElement(scene.AssetScreen);
    }

    [Fact]
    public void TheListTakesTheFarthestAssetsUntilTheTargetsAreMet()
    {
        scene.Assets.ClickTheButton();

        // Frame 1's polygon assets by distance run B (900), C (600), A (300). B and C are expected
        // to meet the 4000 target with A left out, and D to cover frame 2's texture target.
        Assert.Equal(new[] { "B", "C", "D" }, Rows());
        Assert.Equal(new[] { "decimate 30", "decimate 30", "0" }, scene.Assets.theAssets.Select(asset => asset.OptimizationType["mesh"]));
        // D's textures make 2048 by 2048 plus 1024 by 1024, that is 5242880 pixels, against the
        // 1000000 target.
        Assert.Equal("resize 1024", scene.Assets.theAssets[2].OptimizationType["texture"]);
        Transform frame = scene.AssetList.transform.GetChild(0).GetChild(0);
        Assert.Equal("SM_B", frame.GetChild(0).GetComponent<TMP_Text>().text);
        // B's single 256 by 256 texture gives 65536 pixels.
        Assert.Equal("65536", frame.GetChild(1).GetComponent<TMP_Text>().text);
        Assert.True(scene.AcceptButton.activeSelf);
        Assert.False(scene.WaitForSelectButton.activeSelf);
        Assert.Equal("1 of 2 being Optimized. Camera total 2", scene.CameraLabel.GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void AnAssetLeftOutGivesItsPlaceToTheNextAndComesBack()
    {
        scene.Assets.ClickTheButton();
        GameObject rowC = scene.Assets.theListOfAssetsThatShowUp[1];
        GameObject shown = new GameObject("Shown"), leftOut = new GameObject("LeftOut");

        scene.Assets.AddToTheListOfNotToAdd(rowC.GetComponent<theAssetInfo>().theAsset, shown, leftOut, rowC);
        Assert.Equal(new[] { "B", "A", "D" }, Rows());
        Assert.True(leftOut.activeSelf);

        // Without B too, A alone can't meet frame 1's polygon target, whatever frame 2 meets.
        GameObject rowB = scene.Assets.theListOfAssetsThatShowUp[0];
        scene.Assets.AddToTheListOfNotToAdd(rowB.GetComponent<theAssetInfo>().theAsset, shown, leftOut, rowB);
        Assert.Equal(new[] { "A", "D" }, Rows());
        Assert.True(scene.WaitForSelectButton.activeSelf);
        Assert.False(scene.AcceptButton.activeSelf);
        // B comes back first, so the next check sees only C's return.
        scene.Assets.RemoveFromListOfNotToAdd(rowB.GetComponent<theAssetInfo>().theAsset, shown, leftOut, rowB);

        scene.Assets.RemoveFromListOfNotToAdd(rowC.GetComponent<theAssetInfo>().theAsset, shown, leftOut, rowC);
        Assert.Equal(new[] { "B", "C", "D" }, Rows());
        // The stub's Destroy only unparents, so a null parent shows the left-out row was destroyed
        // rather than put back.
        Assert.Null(rowC.transform.parent);
        Assert.True(shown.activeSelf);
    }

    [Fact]
    public void EachCameraChoiceIsSavedOnTheWayThroughTheCameras()
    {
        scene.Assets.ClickTheButton();
        scene.Assets.MoveForward();
        Assert.Equal(new[] { "E" }, Rows());
        Assert.True(scene.WaitForSelectButton.activeSelf);
        Assert.Equal("2 of 2 being Optimized. Camera total 2", scene.CameraLabel.GetComponent<TMP_Text>().text);
        // Going back restores camera 1's rows as chosen before. Going back once more returns to
        // the remembered screen and resets currentIteration to 0.
        scene.Assets.MoveBackward();
        Assert.Equal(new[] { "B", "C", "D" }, Rows());
        scene.Assets.MoveBackward();
        Assert.True(scene.OptiError.activeSelf);
        Assert.Equal(0, scene.ApiCall.currentIteration);

        scene.Assets.ClickTheButton();
        scene.Assets.MoveForward();
        // Moving forward from the last camera ends on SelectAssets, and each camera's rows are
        // saved to a file named after its frame-data file's prefix.
        scene.Assets.MoveForward();
        Assert.True(scene.SelectAssets.activeSelf);
        Assert.False(scene.OptiError.activeSelf);
        string project = Path.Combine(Application.persistentDataPath, "projects", "ExampleProject");
        Assert.Equal(new[] { "B", "C", "D" }, Saved(Path.Combine(project, "Cam1.json")));
        Assert.Equal(new[] { "E" }, Saved(Path.Combine(project, "Cam2.json")));
    }

    [Fact]
    public void TextureSizesAreReadFromTheSizeOrTheImageFile()
    {
        string png = Path.Combine(Application.persistentDataPath, "texture.png");
        using (var bitmap = new System.Drawing.Bitmap(3, 5)) bitmap.Save(png, ImageFormat.Png);

        // In the order given: the width_height string gives 2048 times 1024, the 3 by 5 PNG gives
        // 15 pixels, and the file that doesn't exist gives 0.
        Assert.Equal(new[] { 2048 * 1024, 15, 0 }, scene.Assets.GetPerTextureSizes(Asset("T", 0, 0, "2048_1024", png, png + ".missing")).Values);
        Assert.Equal(2048 * 1024 + 15, scene.Assets.CalculateTotalTextureSize(Asset("T", 0, 0, "2048_1024", png, png + ".missing")));
    }

    private IEnumerable<string> Rows() => scene.Assets.theListOfAssetsThatShowUp.Select(row => row.name);

    private static IEnumerable<string> Saved(string path) => JArray.Parse(File.ReadAllText(path)).Select(asset => (string)asset["actorName"]);

    /// <summary>
    /// Written under persistentDataPath with the _frameData.json suffix that
    /// ApiCall.ImportFrameData searches for.
    /// </summary>
    private static void WriteFrameData(string camera, params FrameAsset[] frames) =>
        File.WriteAllText(Path.Combine(Application.persistentDataPath, camera + "_frameData.json"), JsonConvert.SerializeObject(frames));

    /// <summary>A frame as the upload saves it: a CPU frame's texture data holds its polygon assets.</summary>
    private static FrameAsset Frame(int number, int polygons, List<AssetInfo> assets, int textures) => new FrameAsset
    {
        FrameNumber = number,
        OptiNeeded = new OptiNeeded
        {
            Polygon = new OptimizationData { Number = polygons, Assets = polygons > 0 ? assets : new List<AssetInfo>() },
            Texture = new OptimizationData { Number = textures, Assets = assets },
        },
    };

    /// <summary>
    /// Each asset gets one material, M_ plus the actor, holding one texture per size string, named
    /// T0, T1 and so on. Its mesh name, SM_ plus the actor, is what a row shows.
    /// </summary>
    private static AssetInfo Asset(string actor, double distance, int polygons, params string[] textureSizes) => new AssetInfo
    {
        actorName = actor,
        staticMeshName = "SM_" + actor,
        distance = distance,
        PolygonCount = polygons,
        OptimizationType = new Dictionary<string, string> { ["mesh"] = "0", ["texture"] = "0" },
        materialWithTexture = new Dictionary<string, MaterialWithTexture>
        {
            ["M_" + actor] = new MaterialWithTexture { Textures = textureSizes.Select((size, i) => (size, i)).ToDictionary(t => "T" + t.i, t => new TextureInfo { textureSize = t.size }) },
        },
    };
}
