/*
 * Charges the user, then sends each client camera CSV to the profiling server together with the
 * newest profiler CSV, and polls until a combined profile JSON can be downloaded for that camera.
 * Frames slower than a 30 fps budget are split into CPU-bound and GPU-bound sets. For each such
 * frame, the assets recorded at that frame in the camera's scene JSON are ranked by polygon count
 * or by total texture area, and the top few are summed. The slower the frame, the more assets go
 * into the sum. Results for each camera go to ApiCall to be saved, and a panel with a header,
 * sub-header, slider and percent text shows progress throughout. OnDropdownOptionChanged must set
 * the company, location and stage ids before WhatToDoNext starts a run, and GetFrameDuration
 * leaves its result in boundFrames, which the coroutine reads right after calling it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

using TMPro;

using System.IO;

using System.Linq;
using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// The public GameObject references are dereferenced without null checks during a run, so each one
/// must be assigned before WhatToDoNext is called.
/// </summary>
public class OptimizationOutputDoNext : MonoBehaviour
{
    //Loading Data
    public GameObject theProcessingPanel;
    public GameObject theProcessingPanelHeader;
    public GameObject theProcessingPanelSubHeader;
    public GameObject theProcessingPanelProgressBar;
    public GameObject theProcessingPanelPercent;

    public string CSVOutput;
    public GameObject TheDropdown;
    public GameObject profilesSystem;
    /// <summary>
    /// Set to the newest CSV under the first Profiler subfolder, and sent unchanged as the
    /// unreal_project part with every camera's upload.
    /// </summary>
    public string unrealProjectFilePath;
    public string clientProjectFilePath;
    /// <summary>
    /// These three ids are kept as strings from the dropdown map and parsed to int once per camera;
    /// they go into the upload query string.
    /// </summary>
    private string companyID;
    private string locationID;
    private string stageID;
    public GameObject theCanvas;

    /// <summary>
    /// Reassigned twice during a run: first from ApiCall, then from WhereToGoBackToProjectScanner.
    /// The later value is the one used for the user id, the token and the final camera count.
    /// </summary>
    public GameObject theManager;
    /// <summary>
    /// Parsed body of the upload response. Only its "endpoint" entry is read, and it forms the path
    /// of the download URL.
    /// </summary>
    private Dictionary<string, object> theOutputFromTheEndpoint;
    /// <summary>
    /// Scene JSON chosen for the current camera. Its file name, with the prefix and extension
    /// removed, also names both files this run writes.
    /// </summary>
    private string jsonFile = "";

    private string userId;

    /// <summary>
    /// Passed as a query parameter in both the upload URL and the download URL.
    /// </summary>
    private string oneTimeToken;
    private string version;

    public List<Dictionary<string,string>> profilingJsonData;
    /// <summary>
    /// Read only after a camera has been processed. When true, the run stops before anything is
    /// saved.
    /// </summary>
    public bool projectPlugins;

    /// <summary>
    /// Written by GetFrameDuration. It holds two Dictionary&lt;int, Dictionary&lt;string,
    /// float&gt;&gt; maps under "cpuBound" and "gpuBound", and the coroutine casts them back to
    /// that type.
    /// </summary>
    private Dictionary<string, object> boundFrames;
    /// <summary>
    /// Upload, Download, GetProfilingData, ProcessCPU and ProcessGPU are cleared every time the
    /// component is enabled.
    /// </summary>
    public bool Upload;

    public bool Download;

    public bool GetProfilingData;

    public bool ProcessCPU;

    public bool ProcessGPU;

    /// <summary>
    /// Scene JSON of the current camera. Its top-level property names are frame numbers as text,
    /// and each frame holds its assets keyed by id.
    /// </summary>
    private JObject jsonInfo;

    /// <summary>
    /// Location of the combined profile downloaded for the current camera; it is read back straight
    /// after the download loop.
    /// </summary>
    public string savePath;

    /// <summary>
    /// Rebuilt for each camera, with one entry for each CPU-bound or GPU-bound frame found in that
    /// camera's profile.
    /// </summary>
    private List<FrameAsset> frameAssets;
    
    /// <summary>
    /// Number is either a summed polygon count or a summed texture area in texels. Assets lists the
    /// assets read from the scene JSON for that frame.
    /// </summary>
    public class OptimizationData
    {
        public int Number { get; set; }

        public List<AssetInfo> Assets { get; set; }
    }

    /// <summary>
    /// Polygon is filled from CPU-bound frames and Texture from GPU-bound frames. The side a frame
    /// was not classed under is left with Number 0.
    /// </summary>
    public class OptiNeeded
    {
        public OptimizationData Texture { get; set; }

        public OptimizationData Polygon { get; set; }
    }

    /// <summary>
    /// FrameNumber is the integer key from the combined profile, and it is compared with the scene
    /// JSON's property names in text form.
    /// </summary>
    public class FrameAsset
    {
        public int FrameNumber { get; set; }
        public OptiNeeded OptiNeeded { get; set; }
    }

    /// <summary>
    /// Built only by GetAllTheData. Its four id fields are set to 0, and OptimizationType is given
    /// "mesh" and "texture" entries of "0".
    /// </summary>
    public class AssetInfo
    {
        public string actorName { get; set; }
        public string staticMeshName { get; set; }
        public string staticMeshPath { get; set; }
        public Position position { get; set; }
        public Rotation rotation { get; set; }
        public Scale scale { get; set; }
        public int lodLevel { get; set; }
        public double distance { get; set; }
        public double screenSize { get; set; }
        public double precentTri { get; set; }
        public int PolygonCount { get; set; }
        public int company_id { get; set; }
        public int product_id { get; set; }
        public int project_id { get; set; }
        public int asset_id { get; set; }
        public Dictionary<string, string> OptimizationType {get; set;}
        /// <summary>
        /// Keyed by material name. Each entry maps texture names to the details copied from the
        /// scene JSON.
        /// </summary>
        public Dictionary<string,MaterialWithTexture> materialWithTexture { get; set; }

    }

    public class Position
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }

    /// <summary>
    /// Filled from the JSON keys pitch, yaw and roll, copied exactly as stored.
    /// </summary>
    public class Rotation
    {
        public double pitch { get; set; }
        public double yaw { get; set; }
        public double roll { get; set; }
    }

    public class Scale
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }

    /// <summary>
    /// textureSize stays as text here. The GPU pass parses it separately, either as a
    /// "width_height" string or as an image path.
    /// </summary>
    public class TextureInfo
    {
        public string textureName { get; set; }
        public string texturePath { get; set; }
        public string textureParam { get; set; }
        public string textureSize { get; set; }
    }

    public class MaterialWithTexture
    {
        public Dictionary<string, TextureInfo> Textures { get; set; }
    }

    /// <summary>
    /// Index of the current camera CSV, starting at 1. After the loop it equals the number of CSV
    /// files visited, skipped ones included.
    /// </summary>
    int currentNumber;
    

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Each time the component is enabled, the five flags go back to false.
    /// </summary>
    void OnEnable()
    {
        Upload = false;
        Download = false;
        GetProfilingData = false;
        ProcessCPU = false;
        ProcessGPU = false;
    }

    /// <summary>
    /// Each call starts a separate coroutine, so calling twice runs two uploads side by side over
    /// the same fields.
    /// </summary>
    public void WhatToDoNext()
    {
        StartCoroutine(UploadFileCoRoutine());
    }

    /// <summary>
    /// Runs the whole flow: payment, then for each camera an upload, a download poll, CPU and GPU
    /// analysis and a save. Its final panel depends on EverythingGood and aCameraFailed.
    /// </summary>
    private IEnumerator UploadFileCoRoutine()
    {
        // Without a chosen stage there are no ids to send, so nothing is charged or uploaded.
        if (stageID == null)
        {
            yield break;
        }

        // Project and map names come from the last path segment of ApiSystem's projectLocation and
        // mapLocation, and both are passed to ChargeUser.
        string projectName = "";
        string mapName = "";
        bool gotProjectInfo = false;

        theManager = theCanvas.GetComponent<ApiCall>().theManager;
        // Any exception here, for example a missing ApiSystem component, leaves gotProjectInfo
        // false, and the run stops with the restart message.
        try
        {
            projectName = Path.GetFileName(theManager.GetComponent<ApiSystem>().projectLocation);
            mapName = Path.GetFileName(theManager.GetComponent<ApiSystem>().mapLocation);
            gotProjectInfo = true;
        }
        catch
        {
            gotProjectInfo = false;
        }

        if (gotProjectInfo)
        {
            // The coroutine waits for ChargeUser to finish before paymentSuccessful is checked. If
            // paymentSuccessful is false, nothing is uploaded.
            yield return StartCoroutine(theManager.GetComponent<ApiSystem>().ChargeUser(projectName, mapName));
            if (!theManager.GetComponent<ApiSystem>().paymentSuccessful)
            {
                //output screen with error message
                theCanvas.GetComponent<WhereToGoBackToProjectScanner>().PaymentSettings.SetActive(true);

                // The payment panel appears first; the insufficient-credits text is set and shown
                // only after three seconds.
                yield return new WaitForSeconds(3);
                theCanvas.GetComponent<WhereToGoBackToProjectScanner>().PaymentSettings.GetComponent<CheckUserHasCards>().noCardPlaceHolderWords.GetComponent<TMP_Text>().text = "Insufficient Credits";
                theCanvas.GetComponent<WhereToGoBackToProjectScanner>().PaymentSettings.GetComponent<CheckUserHasCards>().noCardPlaceHolderWords.SetActive(true);
                yield break;
            }
        }
        else if (!gotProjectInfo)
        {
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().OutputScreen.GetComponent<GetAllTheProfilesAvalable>().noProfiles.GetComponent<TMP_Text>().text = "SOMETHING HAPPENED RESTART SYSTEM!";
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().OutputScreen.GetComponent<GetAllTheProfilesAvalable>().noProfiles.SetActive(true);
            yield break;
        }

        // The processing panel opens with a zero slider before any file system work begins.
        theProcessingPanel.SetActive(true);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Getting Newest Files For Upload";
        theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = "0%";

        UnityEngine.Debug.Log("get data for upload");
        theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
        userId = theManager.GetComponent<ApiSystem>().userID;
        oneTimeToken = theManager.GetComponent<ApiSystem>().oneTimeLogin;
        // The version is fixed at "5" and parsed to int for the query string.
        version = "5";

        // Takes the first subfolder that Directory.GetDirectories returns under Profiler and
        // appends Saved/Profiling/CSV. With no subfolder, indexing [0] throws and the coroutine
        // ends.
        string ClientImportLocation = Directory.GetDirectories(Application.persistentDataPath + "/Profiler/", "*", SearchOption.TopDirectoryOnly)[0] + "/Saved/Profiling/CSV/";        

        // This folder is listed file by file below, and each file in it counts as one camera.
        string clientProjectPath = theManager.GetComponent<ApiSystem>().theUserCSVLocation;
        clientProjectPath = clientProjectPath.Replace("\\", "/");
        
        // Chooses by last write time. If no CSV exists or the folder can't be read, the result is
        // null.
        unrealProjectFilePath = GetNewestFile(ClientImportLocation,  "*.csv");

        // EverythingGood turns false as soon as any camera produces frame data. aCameraFailed is
        // set whenever a camera is skipped. Together they choose the final panel.
        bool EverythingGood = true;
        bool aCameraFailed = false;

        //Need to clear out the cached folder first
        string[] filesIn = Directory.GetFiles(Application.persistentDataPath, "*.json");
        foreach (string file in filesIn)
        {
            File.Delete(file);
        }

        yield return new WaitForSeconds(0.2f);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Files Found";
        theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 1;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = "100%";

        currentNumber = 0;
        // Directory.GetFiles returns every file here, not only CSVs. The order of the files sets
        // the camera numbers shown on the panel.
        foreach (string clientFilePathfile in Directory.GetFiles(clientProjectPath))
        {
            currentNumber += 1;
            yield return new WaitForSeconds(1f);
            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Camera {currentNumber}";
            theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = "0%";

            //variables
            DateTime csvFileTime = File.GetCreationTime(clientFilePathfile);
            string url = "https://api.example/applicationapi/v1/apps/unreal-engine-profiler/process";

            //query
            int theUserID = int.Parse(userId);
            int theVersion = int.Parse(version);
            // companyID, locationID and stageID are only set by OnDropdownOptionChanged; the
            // upload does not start before a stage is picked.
            int theCompanyID = int.Parse(companyID);
            int theLocationID = int.Parse(locationID);
            int theStageID = int.Parse(stageID);
            // The query carries the user, token, version and the three dropdown ids; the token
            // goes in unencoded.
            url += $"?user_id={theUserID}&one_time_token={oneTimeToken}&version={theVersion}&companyID={theCompanyID}&locationID={theLocationID}&stageID={theStageID}";
            
            List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
            // The same newest CSV is read from disk again for each camera and sent as the
            // unreal_project part.
            unrealProjectFilePath = unrealProjectFilePath.Replace("\\", "/");
            byte[] fileBytesForUnreal = File.ReadAllBytes(unrealProjectFilePath);
            formData.Add(new MultipartFormFileSection("unreal_project", fileBytesForUnreal, Path.GetFileName(unrealProjectFilePath), "text/csv"));

            // The camera's own CSV goes in the client_project part, under its original file name.
            byte[] fileData = File.ReadAllBytes(clientFilePathfile.Replace("\\", "/"));
            formData.Add(new MultipartFormFileSection("client_project", fileData, Path.GetFileName(clientFilePathfile), "text/csv"));
            

            // The JSON folder sits next to the CSV folder. For example, a CSV folder of
            // C:/Proj/CSV gives C:/Proj/JSON.
            string projectCSVLocation = Directory.GetParent(clientProjectPath).FullName;
            string jsonDirectory = projectCSVLocation + "/JSON";

            yield return new WaitForSeconds(0.2f);
            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Camera {currentNumber}";
            theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0.1f;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = "10%";

            jsonDirectory = jsonDirectory.Replace("\\", "/");

            // Clearing jsonFile first means a failed lookup can't fall back to the previous
            // camera's JSON.
            jsonFile = "";
            try
            {
                string[] filesInTheJSONDir = Directory.GetFiles(jsonDirectory, "*.json");
                
                // The JSON chosen is the one whose creation time is closest to this camera CSV's.
                // If the folder is missing or empty, jsonFile stays "" and the camera is skipped
                // when its JSON fails to parse.
                jsonFile = filesInTheJSONDir.OrderBy(f => Math.Abs((File.GetCreationTime(f) - csvFileTime).TotalSeconds)).First();
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }
            


            // When no JSON was found, jsonFile is "", ReadAllText below throws and is caught, and
            // the parse of the empty text then skips the camera.
            jsonFile = jsonFile.Replace("\\", "/");
            
            yield return new WaitForSeconds(0.5f);
            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Camera {currentNumber}";
            theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0.3f;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = "30%";

            string projectProfilerDataJSON = "";
            try
            {
                projectProfilerDataJSON = File.ReadAllText(jsonFile);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }
            
            yield return null;

            // Deserialize JSON data to a JObject
            try
            {
                // Stored on the field so the CPU and GPU loops, and GetAllTheData through its
                // parameter, can read this camera's scene data.
                jsonInfo = JObject.Parse(projectProfilerDataJSON);
            }
            catch (Newtonsoft.Json.JsonException jsonEx)
            {
                Console.WriteLine("An error occurred while deserializing the JSON: " + jsonEx.Message);
                // A parse failure skips this camera; the later cameras are still uploaded.
                aCameraFailed = true;
                continue;
            }

            yield return new WaitForSeconds(0.5f);
            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Camera {currentNumber}";
            theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0.7f;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = "70%";

            // The using block disposes the request even when the error branch continues to the
            // next camera.
            using (UnityWebRequest www = UnityWebRequest.Post(url, formData))
            {
                yield return www.SendWebRequest();

                // On an upload error there is nothing to poll for, so this camera is skipped.
                if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                {
                    UnityEngine.Debug.Log(www.error);
                    aCameraFailed = true;
                    continue;
                }
                else
                {
                    UnityEngine.Debug.Log("Upload complete!");
                    // The body must be a JSON object; its "endpoint" value builds the download
                    // URL.
                    theOutputFromTheEndpoint = JsonConvert.DeserializeObject<Dictionary<string, object>>(www.downloadHandler.text);

                    yield return new WaitForSeconds(1);
                    theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
                    theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Camera {currentNumber} Finished Uploading";
                    theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 1;
                    theProcessingPanelPercent.GetComponent<TMP_Text>().text = "100%";
                }
            }
        
            // Waits two seconds after a successful upload before the first download attempt.
            yield return new WaitForSeconds(2);

            // The download is polled every 5 seconds with no limit until it succeeds with a size
            // that matches Content-Length.
            while (true)
            {
                theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Connecting to Server";
                theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Waiting for Camera {currentNumber} download";
                theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0;
                theProcessingPanelPercent.GetComponent<TMP_Text>().text = "0%";

                // The URL is rebuilt on each attempt from the user id, the "endpoint" value and
                // the token.
                string downloadUrl = $"https://api.example/applicationapi/v1/apps/unreal-engine-profiler/users/{theUserID}/location/{theOutputFromTheEndpoint["endpoint"]}?one_time_token={oneTimeToken}";

                using (UnityWebRequest www = UnityWebRequest.Get(downloadUrl))
                {
                    yield return www.SendWebRequest();

                    // Any result other than Success falls through to the five-second wait at the
                    // bottom of the loop and then tries again.
                    if (www.result == UnityWebRequest.Result.Success)
                    {

                        yield return new WaitForSeconds(1);
                        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Connecting to Server";
                        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Waiting for Camera {currentNumber} download";
                        theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0.8f;
                        theProcessingPanelPercent.GetComponent<TMP_Text>().text = "80%";

                        // Check if the Content-Length header matches the size of the downloaded data
                        string contentLength = www.GetResponseHeader("Content-Length");
                        // The check applies only when Content-Length is present and parses. For
                        // example, a header of 2048 with 1024 bytes received waits five seconds
                        // and retries, and the continue skips the wait at the bottom of the loop.
                        if (contentLength != null && long.TryParse(contentLength, out var expectedFileSize) && expectedFileSize != (long)www.downloadedBytes)
                        {
                            Debug.Log($"Downloaded data size ({www.downloadedBytes} bytes) does not match expected file size ({expectedFileSize} bytes).");
                            yield return new WaitForSeconds(5);
                            continue;
                        }

                        // Generate a unique filename or path here, if need
                        string theFileName = Path.GetFileName(jsonFile).Replace("CameraTest_Sequence_", "").Replace(".json", "");
                        Console.WriteLine(theFileName);
                        // Save the downloaded data to a file
                        savePath = Application.persistentDataPath + "/" + $"{theFileName}_CombinedProfileData.json";
                        // WriteAllBytes replaces any file already at this path.
                        File.WriteAllBytes(savePath, www.downloadHandler.data);

                        Debug.Log("File downloaded and saved to " + savePath);

                        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Connected to Server";
                        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Profile Camera {currentNumber} download";
                        theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 1;
                        theProcessingPanelPercent.GetComponent<TMP_Text>().text = "100%";
                        yield return new WaitForSeconds(2);



                        // Only a complete, successful download leaves the polling loop.
                        break;
                    }
                }


                yield return new WaitForSeconds(5);

            
            }

            yield return new WaitForSeconds(2);   


            savePath = savePath.Replace("\\", "/");
            // Read the content of the specific JSON file

            string fileContent = File.ReadAllText(savePath).Trim(); // Trim any unnecessary whitespace/newlines

            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Data";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Profile Camera {currentNumber} processing";
            theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = "0%";

            yield return new WaitForSeconds(1);

            // Deserialize JSON
            List<Dictionary<string, Dictionary<string, string>>> data = JsonConvert.DeserializeObject<List<Dictionary<string, Dictionary<string, string>>>>(fileContent);

            // A budget of 30 fps is 33.33 ms per frame. The return value is ignored because the
            // result is read from boundFrames. An empty array makes data[0] throw.
            GetFrameDuration(30, data[0]);

            // A new list is made for each camera, so the frame data of earlier cameras is never
            // mixed in.
            frameAssets = new List<FrameAsset>();

            var cpuFrames = (Dictionary<int,Dictionary<string, float>>)boundFrames["cpuBound"];

            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Data";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Profile Camera {currentNumber} processing";
            theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0.1f;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = "10%";
            yield return new WaitForSeconds(1);

            // Only frames that went over budget and had a larger game-thread time than GPU time
            // are visited here.
            foreach (var frameDict in cpuFrames)
            {

                // limitSelector is the number of largest assets summed: 2 below 10 ms over, one
                // more for each further 5 ms band, and 11 at 50 ms or more. For example, FrameTime
                // 43.33 ms is 10 ms over, which gives 3. Since GetFrameDuration stores only frames
                // over budget, MSOver is positive here.
                float getNumberOver = frameDict.Value["MSOver"];
                int limitSelector;
                
                // Select appropriate value based on mSecOver range
                if (getNumberOver < 0f){
                    limitSelector = 1;

                } 
                else if (getNumberOver < 10f){
                    limitSelector = 2;

                }
                  
                else if (getNumberOver < 15f){
                    limitSelector = 3;

                }
                  
                else if (getNumberOver < 20f){ 
                    limitSelector = 4;

                } 
                else if (getNumberOver < 25f){
                    limitSelector = 5;

                } 
                else if (getNumberOver < 30f){   
                    limitSelector = 6;

                }
                   
                else if (getNumberOver < 35f){
                    limitSelector = 7;

                }
                   
                else if (getNumberOver < 40f){
                    limitSelector = 8;

                }
                    
                else if (getNumberOver < 45f){
                    limitSelector = 9;

                } 
                else if (getNumberOver < 50f){
                    limitSelector = 10;

                }
                else{limitSelector = 11;}

                // polys holds one polygon count per asset that has one. allPolyAssetsData holds
                // every asset that GetAllTheData could read.
                List<int> polys = new List<int>();
                List<AssetInfo> allPolyAssetsData = new List<AssetInfo>();
                // Every frame property of the scene JSON is scanned to find the one named exactly
                // like this frame number. Frame 12 matches "12" but not "012".
                foreach (JProperty unrealProperty in jsonInfo.Children().OfType<JProperty>())
                {
                    //Do something for each frame, here we use it as framekey, for loop for each unreal frame
                    string unrealFrameKey = unrealProperty.Name;
                    if (unrealFrameKey == frameDict.Key.ToString())
                    {
                        foreach (JProperty unrealAssetProperty in jsonInfo[unrealFrameKey].Children().OfType<JProperty>())
                        {
                            //Do something for each asset, here we use it as frameKeyInside, for loop for each Asset
                            string frameKeyInside = unrealAssetProperty.Name;
                            var value = jsonInfo[unrealFrameKey][frameKeyInside];
                            // An asset with no PolygonCount still goes on to GetAllTheData, which
                            // reads PolygonCount with Value<int>(). That read fails, so it gives
                            // null and the asset is left out.
                            if (value["PolygonCount"] == null)
                            {
                                UnityEngine.Debug.Log("PolygonCount is null for frame: " + unrealFrameKey + ", asset: " + frameKeyInside);
                            }
                            else
                            {
                                //Here we add the polycount to the polys list
                                int polyCountForFrame = value["PolygonCount"].Value<int>();
                                polys.Add(polyCountForFrame);
                            }

                            //we need to get the positions, rotations and all other data from each asset
                            AssetInfo allData = GetAllTheData(jsonInfo, unrealFrameKey, frameKeyInside);
                            if (allData == null)
                            {
                                UnityEngine.Debug.Log("allData is null for frame: " + unrealFrameKey + ", asset: " + frameKeyInside);
                            }
                            else
                            {
                                allPolyAssetsData.Add(allData);
                            }
                        }
                    }
                }

                // Get the largest polycounts up to the limit and sum them up
                int largestPolycountsSum = polys
                    .OrderByDescending(n => n)
                    .Take(limitSelector)
                    .ToList()
                    .Sum();
                
                // Texture and Polygon share one asset list instance. Texture's Number stays 0
                // because the frame is CPU-bound.
                OptiNeeded opti = new OptiNeeded
                {
                    Texture = new OptimizationData { Number = 0, Assets = allPolyAssetsData },
                    Polygon = new OptimizationData { Number = largestPolycountsSum, Assets = allPolyAssetsData },
                };

                FrameAsset allFrameData = new FrameAsset{FrameNumber = frameDict.Key, OptiNeeded = opti};

                frameAssets.Add(allFrameData);

            }

            

            //GPU BELOW

            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Data";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Profile Camera {currentNumber} processing";
            theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0.5f;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = "50%";
            yield return new WaitForSeconds(1);

            // GPU-bound frames are handled like the CPU ones, except that assets are ranked by
            // total texture area.
            var gpuFrames = (Dictionary<int,Dictionary<string, float>>)boundFrames["gpuBound"];

            foreach (var frameDict in gpuFrames)
            {

                int limitSelector;

                // This uses the same MSOver bands as the CPU loop, so the same frame lateness
                // gives the same number of assets.
                float getNumberOver = frameDict.Value["MSOver"];
                
                // Select appropriate value based on mSecOver range
                if (getNumberOver < 0f){
                    limitSelector = 1;

                } 
                else if (getNumberOver < 10f){
                    limitSelector = 2;

                }
                  
                else if (getNumberOver < 15f){
                    limitSelector = 3;

                }
                  
                else if (getNumberOver < 20f){ 
                    limitSelector = 4;

                } 
                else if (getNumberOver < 25f){
                    limitSelector = 5;

                } 
                else if (getNumberOver < 30f){   
                    limitSelector = 6;

                }
                   
                else if (getNumberOver < 35f){
                    limitSelector = 7;

                }
                   
                else if (getNumberOver < 40f){
                    limitSelector = 8;

                }
                    
                else if (getNumberOver < 45f){
                    limitSelector = 9;

                } 
                else if (getNumberOver < 50f){
                    limitSelector = 10;

                }
                else{limitSelector = 11;}

                // largestTextureSizes gets one total per asset, whether or not the asset could be
                // read as a whole.
                List<int> largestTextureSizes = new List<int>();
                List<AssetInfo> allSizeTextureAssetsData = new List<AssetInfo>();

                foreach (JProperty unrealProperty in jsonInfo.Children().OfType<JProperty>())
                {
                    //Do something for each frame, here we use it as framekey, for loop for each unreal frame
                    string unrealFrameKey = unrealProperty.Name;
                    if (unrealFrameKey == frameDict.Key.ToString())
                    {
                        foreach (JProperty unrealAssetProperty in jsonInfo[unrealFrameKey].Children().OfType<JProperty>())
                        {
                            //Do something for each asset, here we use it as frameKeyInside, for loop for each Asset
                            string frameKeyInside = unrealAssetProperty.Name;
                            
                            // Holds the sum of width times height over every texture of every
                            // material of this asset. An asset without materialWithTexture keeps
                            // 0.
                            int textureLimit = 0;
                            // The ?. and ?? let an asset with no materialWithTexture key run zero
                            // times instead of throwing.
                            foreach (JProperty unrealMaterialProperty in jsonInfo[unrealFrameKey][frameKeyInside]["materialWithTexture"]?.Children().OfType<JProperty>() ?? Enumerable.Empty<JProperty>())
                            {
                                
                                string materialKey = unrealMaterialProperty.Name;
                                foreach (JProperty unrealTextureProperty in jsonInfo[unrealFrameKey][frameKeyInside]["materialWithTexture"][materialKey].Children().OfType<JProperty>())
                                {
                                    
                                    string textureKey = unrealTextureProperty.Name;
                                    string[] textureSizesArray = new string[2];
                                    try
                                    {
                                        // A value like "2048_1024" splits into two parts, giving
                                        // 2048 × 1024 = 2,097,152 texels. A missing textureSize
                                        // throws and is caught below, which skips the texture.
                                        string textureSizeValueAsString = jsonInfo[unrealFrameKey][frameKeyInside]["materialWithTexture"][materialKey][textureKey]["textureSize"].Value<string>();
                                        textureSizesArray = textureSizeValueAsString.Split('_');
                                        // When the split does not give two parts, the string is
                                        // tried as an image path to read real dimensions; the
                                        // texture is skipped only when that fails too.
                                        if (textureSizesArray.Length != 2)
                                        {
                                            try
                                            {
                                                // The whole textureSize string is opened as an image
                                                // file to read its real width and height.
                                                using (System.Drawing.Image image = System.Drawing.Image.FromFile(textureSizeValueAsString))
                                                {
                                                    //Get the width and height of the image.
                                                    string widthAsString = image.Width.ToString();
                                                    string heightAsString = image.Height.ToString();

                                                    Console.WriteLine("Width: " + widthAsString + ", Height: " + heightAsString);
                                                    textureSizesArray = new[] { widthAsString, heightAsString };
                                                }
                                            }
                                            
                                            catch (System.Exception e)
                                            {
                                                //Handle any error that might occur while getting the image size.
                                                Console.WriteLine("Error: " + e.Message);
                                            }

                                            if (textureSizesArray.Length != 2)
                                            {
                                                UnityEngine.Debug.Log("Unexpected texture size format for frame: " + unrealFrameKey + ", asset: " + frameKeyInside + ", material: " + materialKey + ", texture: " + textureKey + ". Expected '_'-separated string, got " + textureSizeValueAsString);
                                                continue; // Skip this texture due to unexpected format
                                            }
                                        }
                                    }
                                    catch (System.Exception e)
                                    {
                                        // Log or handle the error
                                        UnityEngine.Debug.Log("Error getting or processing texture size for frame: " + unrealFrameKey + ", asset: " + frameKeyInside + ", material: " + materialKey + ", texture: " + textureKey + ". Error: " + e.Message);
                                        continue; // Skip this texture due to error
                                    }

                                    // This parse sits outside the try above, so both parts must be
                                    // whole numbers here.
                                    int widthXheight = int.Parse(textureSizesArray[0]) * int.Parse(textureSizesArray[1]);

                                    textureLimit += widthXheight;

                                }

                            }
                            
                            // Every asset adds a total, zero included, so assets without textures
                            // still take places in the ranking.
                            largestTextureSizes.Add(textureLimit);

                            AssetInfo allData = GetAllTheData(jsonInfo, unrealFrameKey, frameKeyInside);
                            if (allData == null)
                            {
                                UnityEngine.Debug.Log("allData is null for frame: " + unrealFrameKey + ", asset: " + frameKeyInside);
                            }
                            else
                            {
                                allSizeTextureAssetsData.Add(allData);
                            }

                        }
                    }
                }
                // This is the same top-N sum as the polygon one. For example, totals of 4,194,304,
                // 1,048,576 and 0 with a limit of 2 give 5,242,880.
                int largestTextureSizesSum = largestTextureSizes
                    .OrderByDescending(n => n)
                    .Take(limitSelector)
                    .ToList()
                    .Sum();

                // The block below runs only when no CPU entry exists for this frame number.
                bool frameExists = false;
                //Checks if the frame already exists and, if so, sets its texture data
                foreach (FrameAsset theFrame in frameAssets)
                {
                    // GetFrameDuration puts a frame number into only one of its two maps, so
                    // within one camera a GPU frame never shares a number with a CPU entry.
                    if(theFrame.FrameNumber == frameDict.Key)
                    {
                        frameExists = true;
                        theFrame.OptiNeeded.Texture.Number = largestTextureSizesSum;
                        theFrame.OptiNeeded.Texture.Assets = allSizeTextureAssetsData;
                        break;
                    }
                }

                if(frameExists == false)
                {
                    
                    // A GPU-only frame gets Polygon Number 0 with an empty asset list, so its
                    // Texture data stays apart from any polygon data.
                    OptiNeeded opti = new OptiNeeded
                    {
                        Texture = new OptimizationData { Number = largestTextureSizesSum, Assets = allSizeTextureAssetsData},
                        Polygon = new OptimizationData { Number = 0, Assets = new List<AssetInfo>() }
                    };

                    FrameAsset allFrameData = new FrameAsset{FrameNumber = frameDict.Key, OptiNeeded = opti};

                    frameAssets.Add(allFrameData);

                }

            }

            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Data";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = $"Profile Camera {currentNumber} processing";
            theProcessingPanelProgressBar.GetComponent<UnityEngine.UI.Slider>().value = 0.8f;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = "80%";
            yield return new WaitForSeconds(1);

            // This is checked only after the first camera's analysis. On true, nothing is saved,
            // the processing panel stays open and no final panel is shown.
            if(projectPlugins == true)
            {
                //output screen with error message
                theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingPluginError.SetActive(true);
                yield break;
            }

            // Any camera with slow frames marks the run for the optimisation panel at the end.
            if (frameAssets.Count > 0)
            {

                EverythingGood = false;
                // Each camera overwrites ApiCall's frameAssets and path just before SaveFrameData,
                // so every save writes the data of the current camera.
                theCanvas.GetComponent<ApiCall>().frameAssets = frameAssets;

                // Generate a unique filename or path here, if needed
                string theFileName = Path.GetFileName(jsonFile).Replace("CameraTest_Sequence_", "").Replace(".json", "");

                //Create a seperate file just for when the user wants to download it.
                Console.WriteLine(theFileName);
                // For example, a JSON named CameraTest_Sequence_12.json gives 12_frameData.json in
                // persistentDataPath.
                string newPath = Application.persistentDataPath + "/" + $"{theFileName}_frameData.json";

                theCanvas.GetComponent<ApiCall>().path = newPath;
                UnityEngine.Debug.Log(newPath);

                theCanvas.GetComponent<ApiCall>().SaveFrameData();
            }
            else if (frameAssets.Count <= 0)
            {
                UnityEngine.Debug.Log(Path.GetFileName(jsonFile).Replace("CameraTest_Sequence_", "").Replace(".json", ""));
                UnityEngine.Debug.Log("Does Not Need To Save");
            }
            
        }


        // If the loop never runs, or no camera had slow frames and none was skipped, this shows
        // success.
        if(EverythingGood == true && aCameraFailed == false)
        {
            // The success panel replaces the processing panel.
            theProcessingPanel.SetActive(false);
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingSuccess.SetActive(true);
        }
        else if(EverythingGood == false)
        {
            // Slow frames in any camera take priority over skipped cameras. currentNumber, which
            // counts every CSV file visited, is passed on as the total number of cameras.
            theProcessingPanel.SetActive(false);
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingOptiError.SetActive(true);
            theManager.GetComponent<ApiSystem>().theTotalNumberOfCameras = currentNumber;
        }
        else
        {
            // Reached when no camera had slow frames but at least one was skipped.
            theProcessingPanel.SetActive(false);
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().OutputScreen.GetComponent<GetAllTheProfilesAvalable>().noProfiles.GetComponent<TMP_Text>().text = "SOMETHING HAPPENED RESTART SYSTEM!";
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().OutputScreen.GetComponent<GetAllTheProfilesAvalable>().noProfiles.SetActive(true);
        }

        yield return new WaitForSeconds(1);
    }
    
    /// <summary>
    /// Maps the selected dropdown label to its company, location and stage ids through
    /// optionToIdMap.
    /// </summary>
    public void OnDropdownOptionChanged()
    {
        //get the selected option of the dropdown
        string selectedOption = TheDropdown.GetComponent<TMP_Dropdown>().options[TheDropdown.GetComponent<TMP_Dropdown>().value].text;

        // The placeholder label returns early and keeps any ids chosen before, so a stage picked
        // earlier stays in effect.
        if (selectedOption == "Company Name - Location - Stage")
        {
            return;
        }

        (string, string, string) companyLocationStageIds = profilesSystem.GetComponent<GetAllTheProfilesAvalable>().optionToIdMap[selectedOption];

        // The tuple gives the company id first, then the location id, then the stage id, all as
        // strings.
        companyID = companyLocationStageIds.Item1;
        locationID = companyLocationStageIds.Item2;
        stageID = companyLocationStageIds.Item3;
    }

    /// <summary>
    /// Gets the newest file in a directory based on a filetype
    /// </summary>
    public string GetNewestFile(string directoryPath, string fileType)
    {
        // fileType is a search pattern such as "*.csv". It returns the full path of the file
        // written most recently, or null when none match or the folder can't be read.
        Debug.Log($"GetNewestFile called with directoryPath: {directoryPath} and fileType: {fileType}");

        try
        {
            var directoryInfo = new DirectoryInfo(directoryPath);
            var files = directoryInfo.GetFiles(fileType);

            Debug.Log("Found " + files.Length + " files.");

            // Files are compared by LastWriteTimeUtc, so a file copied in recently with an old
            // timestamp may not be picked.
            var newestFile = files.OrderByDescending(file => file.LastWriteTimeUtc).FirstOrDefault();

            if (newestFile == null)
            {
                Debug.Log("No newest file found.");
                return null;
            }

            Debug.Log("Newest file: " + newestFile.FullName);

            // Assuming you want to return the full file path
            return newestFile.FullName;
        }
        catch (Exception ex)
        {
            Debug.Log($"Exception in GetNewestFile: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Gets the cpu bound and gpu bound frames
    /// </summary>
    public Dictionary<string, object> GetFrameDuration(int fps, Dictionary<string, Dictionary<string, string>> theClientProfilingData)
    {
        // Builds the per-frame maps from the profile's FrameTime, GameThreadTime and GPUTime
        // strings, then stores them in boundFrames and also returns them.
        var cpuBoundsFrames = new Dictionary<int, Dictionary<string, float>>();
        var gpuBoundsFrames = new Dictionary<int, Dictionary<string, float>>();

        // At 30 fps this is 0.0333 s. An fps of 0 gives infinity, so no frame is over the budget
        // and both maps stay empty.
        float frameDurationSeconds = 1.0f / fps;
        float thePercentTimer = frameDurationSeconds * 0;
        // thePercentTimer is zero, so the budget is the whole frame time: 33.33 ms at 30 fps.
        float bufferAdjustedDurationMs = (frameDurationSeconds - thePercentTimer) * 1000;
        

        // A frame key that is not an integer, or a frame missing GameThreadTime or GPUTime, throws
        // inside the try, and the empty catch skips that frame without a log.
        foreach (var frame in theClientProfilingData)
        {
            try
            {
                int frameNumber = int.Parse(frame.Key);
                var frameData = frame.Value;

                if (!frameData.ContainsKey("FrameTime"))
                {
                    UnityEngine.Debug.Log(string.Format("No Frametime for frame number: {0}", frameNumber));
                    continue; // Skip this part of the loop
                }
                
                // InvariantCulture makes "34.5" parse the same on machines whose locale uses a
                // comma as the decimal separator.
                float frameDurationMs = float.Parse(frameData["FrameTime"], System.Globalization.CultureInfo.InvariantCulture);

                // For example, a FrameTime of 40 ms is 6.67 ms over the 33.33 ms budget.
                if (frameDurationMs > bufferAdjustedDurationMs)
                {
                    float timeOverLimit = frameDurationMs - bufferAdjustedDurationMs;

                    // A frame is GPU-bound when its game-thread time is the smaller one. For
                    // example, 20 ms against a GPU time of 35 ms gives GPU. Equal times go into
                    // neither map.
                    if (float.Parse(frameData["GameThreadTime"], System.Globalization.CultureInfo.InvariantCulture) < float.Parse(frameData["GPUTime"], System.Globalization.CultureInfo.InvariantCulture)) 
                    {
                        UnityEngine.Debug.Log("gpu bound");
                        // totalTimeinMS records the budget, not the frame's own time. Only MSOver
                        // is read later.
                        gpuBoundsFrames[frameNumber] = new Dictionary<string, float> { { "totalTimeinMS", bufferAdjustedDurationMs  }, {"MSOver", timeOverLimit } };
                    }
                    else if (float.Parse(frameData["GameThreadTime"], System.Globalization.CultureInfo.InvariantCulture) > float.Parse(frameData["GPUTime"], System.Globalization.CultureInfo.InvariantCulture)) 
                    {
                        UnityEngine.Debug.Log("cpu bound");
                        cpuBoundsFrames[frameNumber] = new Dictionary<string, float> { { "totalTimeinMS", bufferAdjustedDurationMs  }, {"MSOver", timeOverLimit } };
                    }
                }
            }
            catch{
            }

        }

        // Each call replaces boundFrames entirely with the two maps built here.
        boundFrames = new Dictionary<string, object>
        {
            { "cpuBound", cpuBoundsFrames },
            { "gpuBound", gpuBoundsFrames }
        };

        return boundFrames;
    }

    /// <summary>
    /// Every field is read with Value&lt;T&gt;() on a path that is assumed to exist. An asset
    /// missing any of them, such as its position, PolygonCount or materialWithTexture, gives null,
    /// which the callers leave out.
    /// </summary>
    private AssetInfo GetAllTheData(JObject jsonInfo, string frameName, string assetIDNumber)
    {
        try
        {
            // A missing position, scale or rotation object makes the indexer return null, and the
            // next index or Value call throws into the catch below.
            var positionData = new Position
            {
                x = jsonInfo[frameName][assetIDNumber]["position"]["x"].Value<double>(),
                y = jsonInfo[frameName][assetIDNumber]["position"]["y"].Value<double>(),
                z = jsonInfo[frameName][assetIDNumber]["position"]["z"].Value<double>()
            };

            var scaleData = new Scale
            {
                x = jsonInfo[frameName][assetIDNumber]["scale"]["x"].Value<double>(),
                y = jsonInfo[frameName][assetIDNumber]["scale"]["y"].Value<double>(),
                z = jsonInfo[frameName][assetIDNumber]["scale"]["z"].Value<double>()
            };

            var rotationData = new Rotation
            {
                yaw = jsonInfo[frameName][assetIDNumber]["rotation"]["yaw"].Value<double>(),
                pitch = jsonInfo[frameName][assetIDNumber]["rotation"]["pitch"].Value<double>(),
                roll = jsonInfo[frameName][assetIDNumber]["rotation"]["roll"].Value<double>()
            };

            // Scalar fields are converted with Value<T>, so a field that is present but can't be
            // converted, such as a non-numeric lodLevel, also ends in the catch.
            var assetInfo = new AssetInfo
            {
                actorName = jsonInfo[frameName][assetIDNumber]["actorName"].Value<string>(),
                staticMeshName = jsonInfo[frameName][assetIDNumber]["staticMeshName"].Value<string>(),
                staticMeshPath = jsonInfo[frameName][assetIDNumber]["staticMeshPath"].Value<string>(),
                materialWithTexture = new Dictionary<string, MaterialWithTexture>(),
                position = positionData,
                rotation = rotationData,
                scale = scaleData,
                lodLevel = jsonInfo[frameName][assetIDNumber]["lodLevel"].Value<int>(),
                distance = jsonInfo[frameName][assetIDNumber]["distance"].Value<double>(),
                screenSize = jsonInfo[frameName][assetIDNumber]["screenSize"].Value<double>(),
                precentTri = jsonInfo[frameName][assetIDNumber]["precentTri"].Value<double>(),
                PolygonCount = jsonInfo[frameName][assetIDNumber]["PolygonCount"].Value<int>(),
                company_id = 0,
                product_id = 0,
                project_id = 0,
                asset_id = 0,
                OptimizationType = new Dictionary<string, string>
                {

                },
            };

            // Both optimisation types start as "0" on every asset built here.
            assetInfo.OptimizationType["mesh"] = "0";
            assetInfo.OptimizationType["texture"] = "0";
        

            // Unlike the GPU pass, this loop has no null guard, so an asset with no
            // materialWithTexture gives null from this method.
            foreach (JProperty materialProp in jsonInfo[frameName][assetIDNumber]["materialWithTexture"].Children().OfType<JProperty>())
            {
                string materialKey = materialProp.Name;
                var materialInfo = new MaterialWithTexture
                {
                    Textures = new Dictionary<string, TextureInfo>()
                };

                foreach (JProperty textureProp in jsonInfo[frameName][assetIDNumber]["materialWithTexture"][materialKey].Children().OfType<JProperty>())
                {
                    string textureKey = textureProp.Name;

                    // All four texture fields are copied as strings. textureSize is not parsed
                    // here.
                    var textureInfo = new TextureInfo
                    {
                        textureName = jsonInfo[frameName][assetIDNumber]["materialWithTexture"][materialKey][textureKey]["textureName"].Value<string>(),
                        texturePath = jsonInfo[frameName][assetIDNumber]["materialWithTexture"][materialKey][textureKey]["texturePath"].Value<string>(),
                        textureParam = jsonInfo[frameName][assetIDNumber]["materialWithTexture"][materialKey][textureKey]["textureParam"].Value<string>(),
                        textureSize = jsonInfo[frameName][assetIDNumber]["materialWithTexture"][materialKey][textureKey]["textureSize"].Value<string>()
                    };

                    materialInfo.Textures[textureKey] = textureInfo;
                }

                assetInfo.materialWithTexture[materialKey] = materialInfo;
            }

            // Only an asset whose every field was read gets this far.
            return assetInfo;
        }
        catch (Exception ex)
        {
            // The caller logs its own line as well when null comes back, so a skipped asset shows
            // up twice in the log.
            UnityEngine.Debug.Log("Could not read asset " + assetIDNumber + " of frame " + frameName + ": " + ex.Message);
            return null;
        }
    }

}
