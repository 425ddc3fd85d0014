using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using static OptimizationOutputDoNext;

/// <summary>
/// Holds the frame data of the upload on the canvas: the cameras' frame-data files and the one
/// being shown.
/// </summary>
public class ApiCall : MonoBehaviour
{
    public GameObject theManager;
    public string[] files;
    public int numberOfCameras;
    public int currentIteration;
    public List<FrameAsset> frameAssets;
    public string path;

    /// <summary>
    /// Writes the camera's frame assets as JSON to path.
    /// </summary>
    public void SaveFrameData()
    {
        File.WriteAllText(path, JsonConvert.SerializeObject(frameAssets));
    }

    /// <summary>
    /// Lists the cameras' frame-data files that the upload saved, in name order, and loads the
    /// frame assets of the current camera (counted from 1).
    /// </summary>
    public void ImportFrameData()
    {
        files = Directory.GetFiles(Application.persistentDataPath, "*_frameData.json").OrderBy(file => file, System.StringComparer.Ordinal).ToArray();
        numberOfCameras = files.Length;
        frameAssets = JsonConvert.DeserializeObject<List<FrameAsset>>(File.ReadAllText(files[currentIteration - 1]));
    }
}
