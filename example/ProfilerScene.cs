/*
 * Builds in code the object tree of the tool's scene and wires the references between its
 * components, so the example and the tests can drive the screens without a loaded scene. The
 * constructor copies the capture into persistentDataPath and fills ApiSystem on Manager. It then
 * hangs the screens under Canvas, most of them inactive. Nothing runs until Start. A screen left
 * inactive runs its OnEnable only when it is later shown, because the stub's SetActive starts any
 * object of a started tree that becomes active.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The objects that the tool's scene holds, built in code with their fields set as the inspector
/// would set them.
/// </summary>
public class ProfilerScene
{
    public readonly GameObject Canvas = new GameObject("Canvas");
    public readonly GameObject Manager = new GameObject("Manager");
    public readonly GameObject OutputScreen, Dropdown, NoProfiles, PaymentSettings, NoCardWords;
    public readonly GameObject ProcessingPanel, Header, SubHeader, ProgressBar, Percent;
    public readonly GameObject Success, OptiError, PluginError, SelectAssets;
    public readonly GameObject AssetScreen, AcceptButton, WaitForSelectButton, AssetList, CameraLabel, AssetRow;
    public readonly ApiCall ApiCall;
    public readonly ApiSystem ApiSystem;
    public readonly WhereToGoBackToProjectScanner Screens;
    public readonly OptimizationOutputDoNext Upload;
    public readonly PopulateAssetsToOptimize Assets;

    /// <summary>
    /// The scene for the example project: the user 1001, the capture of data/capture.csv under
    /// persistentDataPath, and the cameras in data/Cameras.
    /// </summary>
    public ProfilerScene(string dataFolder)
    {
        // CreateDirectory does nothing when the folder already exists. The overwrite flag lets
        // another scene on the same data path replace the earlier copy of capture.csv instead of
        // throwing.
        string captureFolder = Path.Combine(Application.persistentDataPath, "Profiler", "ExampleProject", "Saved", "Profiling", "CSV");
        Directory.CreateDirectory(captureFolder);
        File.Copy(Path.Combine(dataFolder, "capture.csv"), Path.Combine(captureFolder, "capture.csv"), true);

        ApiSystem = Manager.AddComponent<ApiSystem>();
        ApiSystem.userID = "1001";
        ApiSystem.oneTimeLogin = "example-token";
        ApiSystem.projectLocation = "/projects/ExampleProject";
        ApiSystem.mapLocation = "/projects/ExampleProject/Content/Maps/Main";
        ApiSystem.theUserCSVLocation = Path.Combine(dataFolder, "Cameras");

        ApiCall = Canvas.AddComponent<ApiCall>();
        ApiCall.theManager = Manager;
        Screens = Canvas.AddComponent<WhereToGoBackToProjectScanner>();
        Screens.theManager = Manager;

        // Created inactive, so Start doesn't fetch profiles. GetAllTheProfilesAvalable's OnEnable
        // runs when the screen is first shown, by which time ApiSystem already holds the user id
        // and token.
        OutputScreen = Child(Canvas, "OutputScreen", false);
        Dropdown = Child(OutputScreen, "Dropdown");
        Dropdown.AddComponent<TMP_Dropdown>();
        NoProfiles = Text(OutputScreen, "NoProfiles", false);
        var profiles = OutputScreen.AddComponent<GetAllTheProfilesAvalable>();
        profiles.noProfiles = NoProfiles;
        profiles.TheDropdown = Dropdown;
        profiles.theManager = Manager;

        ProcessingPanel = Child(Canvas, "ProcessingPanel", false);
        Header = Text(ProcessingPanel, "Header");
        SubHeader = Text(ProcessingPanel, "SubHeader");
        ProgressBar = Child(ProcessingPanel, "ProgressBar");
        ProgressBar.AddComponent<Slider>();
        Percent = Text(ProcessingPanel, "Percent");

        PaymentSettings = Child(Canvas, "PaymentSettings", false);
        NoCardWords = Text(PaymentSettings, "NoCardWords", false);
        PaymentSettings.AddComponent<CheckUserHasCards>().noCardPlaceHolderWords = NoCardWords;

        Success = Child(Canvas, "ProjectProfilingSuccess", false);
        OptiError = Child(Canvas, "ProjectProfilingOptiError", false);
        PluginError = Child(Canvas, "ProjectProfilingPluginError", false);
        SelectAssets = Child(Canvas, "SelectAssets", false);
        Screens.PaymentSettings = PaymentSettings;
        Screens.OutputScreen = OutputScreen;
        Screens.ProjectProfilingSuccess = Success;
        Screens.ProjectProfilingOptiError = OptiError;
        Screens.ProjectProfilingPluginError = PluginError;
        Screens.SelectAssets = SelectAssets;

        // profilesSystem is OutputScreen itself, the object that carries GetAllTheProfilesAvalable
        // and its option-to-id map.
        Upload = OutputScreen.AddComponent<OptimizationOutputDoNext>();
        Upload.theProcessingPanel = ProcessingPanel;
        Upload.theProcessingPanelHeader = Header;
        Upload.theProcessingPanelSubHeader = SubHeader;
        Upload.theProcessingPanelProgressBar = ProgressBar;
        Upload.theProcessingPanelPercent = Percent;
        Upload.TheDropdown = Dropdown;
        Upload.profilesSystem = OutputScreen;
        Upload.theCanvas = Canvas;

        AssetScreen = Child(Canvas, "AssetScreen", false);
        AcceptButton = Child(AssetScreen, "Accept");
        WaitForSelectButton = Child(AssetScreen, "WaitForSelect");
        AssetList = Child(AssetScreen, "AssetList");
        CameraLabel = Text(AssetScreen, "Camera");
        // AssetRow is a root of its own, outside Canvas, so Start never reaches it. It serves only
        // as the row template handed to Assets.container.
        AssetRow = new GameObject("AssetRow");
        AssetRow.AddComponent<theAssetInfo>();
        // The tests read a row's texts by position: the frame's first text ends up with the mesh
        // name and the second with the texture size, so these two must stay in this order.
        GameObject frame = Child(AssetRow, "Frame 59");
        Text(frame, "ASSET NAME");
        Text(frame, "2GB");
        Assets = AssetScreen.AddComponent<PopulateAssetsToOptimize>();
        Assets.acceptButton = AcceptButton;
        Assets.waitForSelectButton = WaitForSelectButton;
        Assets.theCanvas = Canvas;
        Assets.container = AssetRow;
        Assets.parentAsset = AssetList;
        Assets.ProjectProfilingOptiErrorAsset = OptiError;
        Assets.uploadAndWhatCamera = CameraLabel;
    }

    /// <summary>
    /// Call once, after the constructor. It marks the whole tree under Canvas and Manager as
    /// started and runs Awake, OnEnable and Start on the active objects only.
    /// </summary>
    public void Start() => SceneRunner.Start(Canvas, Manager);

    /// <summary>
    /// Deactivating before the scene starts triggers nothing, since only a started object runs
    /// OnEnable when it becomes active.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.SetActive(active);
        return child;
    }

    /// <summary>
    /// The text starts empty; a name such as "ASSET NAME" below names the object only.
    /// </summary>
    private static GameObject Text(GameObject parent, string name, bool active = true)
    {
        GameObject text = Child(parent, name, active);
        text.AddComponent<TMP_Text>();
        return text;
    }
}
