using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using System.IO;
using static OptimizationOutputDoNext;
using System.Linq;
using System;
using System.Drawing;
using UnityEngine.Networking;
using SimpleFileBrowser;
using Newtonsoft.Json.Linq;

/// <summary>
/// Builds the per-camera list of assets to optimize, lets the user exclude assets, and writes the
/// chosen list as JSON for each camera.
/// </summary>
public class PopulateAssetsToOptimize : MonoBehaviour
{
    // Start is called before the first frame update

    public GameObject acceptButton;
    public GameObject waitForSelectButton;
    public GameObject theButtonToGetTheAssetDataFrom;
    public GameObject theCanvas;
    /// <summary>
    /// theAssets is replaced on every rebuild, so any reference taken from it before ClickTheButton
    /// goes stale.
    /// </summary>
    public List<Dictionary<string, Dictionary<int, object>>> theAssetsInfoToSendBack;
    public Dictionary<int, Dictionary<string, int>> framesAndOptimizationType;
    public Dictionary<int, Dictionary<string, List<int>>> framesMeshNamePolygonTexture;
    public GameObject container;
    public GameObject parentAsset;
    public List<FrameAsset> frameAssets; 
    public List<AssetInfo> theAssets;

    public List<AssetInfo> nameOfAssetsToNoOptimize = new List<AssetInfo>();
    private AssetInfo thePossibleAssetToRemove;
    public GameObject ProjectProfilingOptiErrorAsset;
    public GameObject theManager;
    public string jsonPathLocation;
    public string directoryPath;
    public List<GameObject> theListOfAssetsThatShowUp = new List<GameObject>(); // the parent list for the assets that show up
    public List<GameObject> theListOfAssetsThatShowUpButAreNotForOptimization = new List<GameObject>(); // the attached parent list of assets but that very asset should not be optimized
    public GameObject uploadAndWhatCamera;

    // THE START OF THE UNITY 
    void Start()
    {
        // Awake sets theManager too, so it is available before any Start runs; Start assigns the
        // same value again.
        theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
    }

    void Awake()
    {
        theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
    }
    // END OF THE UNITY

    // START OF THE UPDATE
    void Update()
    {
    }
    // END OF THE UPDATE

    // PORTION to show you how many cameras there are, and keep track of the number of assets in existence
    // THIS GETS DATA FROM THE APICALL
    public void ClickTheButton() 
    {
        // ClickTheButton rebuilds the whole screen for the current camera: clear, load the frame
        // data, choose the assets, draw them, then update the camera label.
        frameAssets = new List<FrameAsset>(); // WE NEED TO MAKE SURE THE NEW LIST IS EMPTY FOR EVERY NEW ITERATION, IF WE DONT THEN WE GET INDEX OUT OF RANGE ERRORS
        frameAssets.Clear(); // both of the above are set to 0 so we have no clue about anything and can fill them with whatever we want
        frameAssets = null; 
        ResetForNextCameraOrSelectDeselect(); // this function will clear the three lists that we need to populate for the assets

        
        // An iteration of 0 means no camera has been shown yet, so the first camera counts as 1.
        if (theCanvas.GetComponent<ApiCall>().currentIteration == 0)
        {
            theCanvas.GetComponent<ApiCall>().currentIteration = 1; // only for the first time does it get set to 1
        }

        theCanvas.GetComponent<ApiCall>().ImportFrameData(); // this gets the frame data from the json file that was created when we got the info from the API CALL
        
        // This replaces the empty list above, so frameAssets is whatever ImportFrameData left on
        // ApiCall.
        frameAssets = theCanvas.GetComponent<ApiCall>().frameAssets;
        
        // MakeTheAssetsToClick must run before FlipThough, because FlipThough only draws what is
        // in theAssets.
        MakeTheAssetsToClick(); // this function will make the assets that are created in the render described below
        FlipThough(); // function that deletes the objects off the screen 
        SetTheAssets();
    }
    // -------------------------------------------------------- END OF SHOWING THE CAMERAS FUNCTION ---------------------------------------------------
    // FUNCTIONS TO MOVE THROUGH THE CAMERAS or back through them to reach the assets -------------
    public void MoveForward()
    {
        // reset everything to be deleted uh OH
        frameAssets.Clear();
        frameAssets = null;
        // code above will allow us to delete all the data used for one iteration 
        theCanvas.GetComponent<ApiCall>().currentIteration ++; // increase the iteration to continue with the next set 
        // The current camera's choices are saved only after the iteration has been increased, so
        // SaveTheData reads files at the new iteration minus 2.
        if(theCanvas.GetComponent<ApiCall>().currentIteration <= theCanvas.GetComponent<ApiCall>().numberOfCameras)
        {
            // set the text on screen
            int currentIteration = theCanvas.GetComponent<ApiCall>().currentIteration;
            int numberOfCameras = theCanvas.GetComponent<ApiCall>().numberOfCameras;
            uploadAndWhatCamera.GetComponent<TMP_Text>().text= $"Camera {currentIteration} of {numberOfCameras}";
            // this for loop will ensure that we can loop through all cameras if there are multiple
            SaveTheData(); // saves the text to the json file that we can locate and then put into the system
            ClickTheButton(); // run the above code again
        }
        else
        {
            // Do the Select assets screen They are done editing the choices 
            
            SaveTheData(); // save the data from the final screen being shown in the edit mesh
            // On the last camera its data is saved and the screen moves on to the SelectAssets
            // view.
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ShowUIElement(theCanvas.GetComponent<WhereToGoBackToProjectScanner>().SelectAssets);
            // This will fill the final list that will be sent back to the calling party

        }
    }

    public void MoveBackward()
    {
        // reset everything to be deleted uh OH
        frameAssets.Clear(); // clears the list all the objects that are created when these functions are called
        frameAssets = null; // makes the data null making it garbage collection fodder
        // code above will allow us to delete all the data used for one iteration
        theCanvas.GetComponent<ApiCall>().currentIteration --; // decrease the iteration to continue with a lower set
        int currentIteration = theCanvas.GetComponent<ApiCall>().currentIteration;
        int numberOfCameras = theCanvas.GetComponent<ApiCall>().numberOfCameras;
        uploadAndWhatCamera.GetComponent<TMP_Text>().text= $"ASSET {currentIteration} of {numberOfCameras}";
        // Stepping back past camera 1 leaves this screen and resets the iteration to 0, so the
        // next ClickTheButton starts again at camera 1.
        if(theCanvas.GetComponent<ApiCall>().currentIteration <= 0)
        {
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().SetTheCurrentUIElement(theCanvas.GetComponent<WhereToGoBackToProjectScanner>().SelectAssets);
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().GoToPreviousUIElement(); // this one will have to go back to the beginning of the scanning process
            
            theCanvas.GetComponent<ApiCall>().currentIteration  = 0; // reset the default so we can start from the beginning again
        }
        else
        {
            ClickTheButton();
        }
    }
    // ---------------------- END OF THE SCREEN NAVIGATION THROUGH THE CAMERA NEXT AND PREVIOUS BUTTONS -----------------------

    public void ResetForNextCameraOrSelectDeselect() // this function resets the things that will make errors that we dont need like for example making new things instead of overwriting the old ones that we have used this is used so that we dont have index errors.
    {
        // Every rebuild starts from an empty asset list; the rows already on screen are destroyed
        // so they are not drawn twice.
        theAssets = new List<AssetInfo>();
        
        if (theListOfAssetsThatShowUp.Count > 0)
        {
            foreach (GameObject go in theListOfAssetsThatShowUp)
            {
                Destroy(go);
            }
            theListOfAssetsThatShowUp.Clear();
        }
    }

    public void SetTheAssets() // this will allow us to make sure that the assets come back to the right order
    {         
        int camTotal = theManager.GetComponent<ApiSystem>().theTotalNumberOfCameras;
        
        int currentIteration = theCanvas.GetComponent<ApiCall>().currentIteration;
        
        if (currentIteration == 0)
        {
            // With no camera index yet, the label shows camera 1 instead of camera 0.
            theCanvas.GetComponent<ApiCall>().currentIteration ++; // anything if its Ascene does not have a camera that needs focus then it will be the camera that is 0 for the index 
            currentIteration = theCanvas.GetComponent<ApiCall>().currentIteration;
        }
        // A project with zero cameras is still handled as a single camera.
        if (theCanvas.GetComponent<ApiCall>().numberOfCameras == 0)
        {
            uploadAndWhatCamera.GetComponent<TMP_Text>().text= $"Camera {currentIteration} of {1}";
        }
        else
        {
            uploadAndWhatCamera.GetComponent<TMP_Text>().text= $"{currentIteration} of {theCanvas.GetComponent<ApiCall>().numberOfCameras} being Optimized. Camera total {camTotal}";
        }
    }
    /// <summary>
    /// Returns one pixel-count entry per texture, keyed textureSize_0, textureSize_1 and so on in
    /// loop order, across every material of the asset.
    /// </summary>
    public Dictionary<string,int> GetPerTextureSizes(AssetInfo asset)
    {   
        int theTextureSize = 0;
        int iterations = 0;
        Dictionary<string,int> textureSizes = new Dictionary<string, int>();
        
        foreach(var material in asset.materialWithTexture)
        {
            foreach(var eachTexture in material.Value.Textures)
            {
                string theTextureSizes= eachTexture.Value.textureSize;
                // A size given as "width_height" is multiplied directly, e.g. "2048_1024" gives
                // 2097152 pixels; any other value is opened as an image file path.
                string[] lengthSplit = theTextureSizes.Split("_");
                if (lengthSplit.Length == 2)
                {
                    // int.Parse throws here if either part is not a number, and this branch has no
                    // catch.
                    int indivdualTextureSize =  (int.Parse(lengthSplit[0]) *  int.Parse(lengthSplit[1]));
                    theTextureSize += indivdualTextureSize;
                    textureSizes.Add($"textureSize_{iterations}",indivdualTextureSize);
                    iterations ++;
                }
                else
                {
                    try // THE TEXTURE SIZES HAVE TO BE CALCULATED HERE BECAUSE THEY ARE NOT GIVEN AS WIDTH_HEIGHT
                    {
                        using (System.Drawing.Image image = System.Drawing.Image.FromFile(theTextureSizes))
                        {
                            // Display the width and height in the console or use them as needed
                            System.Console.WriteLine("Width: " + image.Width + ", Height: " + image.Height);

                            int indivdualTextureSize =  image.Width * image.Height;
                            theTextureSize += indivdualTextureSize;
                            textureSizes.Add($"textureSize_{iterations}", indivdualTextureSize);
                            iterations ++;
                        }
                    }
                    catch
                    {
                        int indivdualTextureSize =  0;

                        theTextureSize += indivdualTextureSize;
                        textureSizes.Add($"textureSize_{iterations}", indivdualTextureSize);
                        iterations ++;
                    }

                }
            }
        }

        return textureSizes;
    }
    
    /// <summary>
    /// Sums the pixel counts like GetPerTextureSizes; a texture path that can't be read as an image
    /// counts as 0.
    /// </summary>
    public int CalculateTotalTextureSize(AssetInfo asset)
    {
        int totalTextureSize = 0;
        Dictionary<string, int> textureSizes = new Dictionary<string, int>();

        foreach (var material in asset.materialWithTexture)
        {
            foreach (var eachTexture in material.Value.Textures)
            {
                string theTextureSizes = eachTexture.Value.textureSize;

                string[] lengthSplit = theTextureSizes.Split("_");

                if (lengthSplit.Length == 2)
                {
                    // Split string is successful, calculate and add to total
                    int individualTextureSize = int.Parse(lengthSplit[0]) * int.Parse(lengthSplit[1]);
                    totalTextureSize += individualTextureSize;
                }
                else
                {
                    // Split string is not successful, calculate width and height of the image
                    try
                    {
                        using (System.Drawing.Image image = System.Drawing.Image.FromFile(theTextureSizes))
                        {
                            // Display the width and height in the console or use them as needed
                            System.Console.WriteLine("Width: " + image.Width + ", Height: " + image.Height);

                            // Calculate the texture size using the image dimensions
                            int individualTextureSize = image.Width * image.Height;
                            totalTextureSize += individualTextureSize;
                        }
                    }
                    catch
                    {
                        // An image that can't be read adds nothing to the total.
                    }
                }
            }
        }

        return totalTextureSize;
    }


    // ------ THIS IS THE MESS OF FUNCTIONS NEEDED TO RUN THE ACCEPT OR DECLINE BUTTONS IF A BUTTON IS CLICKED ONCE THEN SWITCH TO THE NEXT IMAGE  INSTEAD OF BOTH AT THE SAME TIME ----
    public void AddToTheListOfNotToAdd(AssetInfo theAsset, GameObject includedImage,GameObject leftOutImage, GameObject selfGameObject)
    {
        includedImage.SetActive(false);
        leftOutImage.SetActive(true);

        // The excluded row is kept in the exclusion list, and only its on-screen entry is dropped,
        // so FlipThough will not destroy it.
        theListOfAssetsThatShowUpButAreNotForOptimization.Add(selfGameObject);

        foreach(GameObject go in theListOfAssetsThatShowUp)
        {
            if(go.name ==selfGameObject.name)
            {
                // The loop breaks right after Remove, because changing the list while still
                // enumerating it would throw.
                theListOfAssetsThatShowUp.Remove(go);
                break;
            }
        }
        // Rebuilding after an exclusion lets assets further down the ranking fill the budget the
        // excluded one used to cover.
        ClickTheButton(); // this will populate for the objects that do not show up for the object that was previously ignored
        // without having this in it, it means that the assets that show up after we ignore an object don't show up which makes no sense.
    }
    public void RemoveFromListOfNotToAdd(AssetInfo theAsset, GameObject includedImage,GameObject leftOutImage, GameObject selfGameObject)
    {

        includedImage.SetActive(true);
        leftOutImage.SetActive(false);
        // Items are matched by object name, which is the actor name, so assets sharing an actor
        // name count as the same one.
        foreach(GameObject go in theListOfAssetsThatShowUpButAreNotForOptimization)
        {
            if(go.name == selfGameObject.name)
            {
                theListOfAssetsThatShowUpButAreNotForOptimization.Remove(go);
                Destroy(go);
                break;
            }
        }
        ClickTheButton();

    }
    // --------------- END OF THE THING ---------------------------------------------

    public void FlipThough() // this will move through all the objects and remove them from the screen that are the ignored objects.
    {
        // destroy the objects that are created in the next iteration
        foreach (var theObject in theListOfAssetsThatShowUp)
        {
            // Rows whose name is in the exclusion list are spared; every other row from the last
            // pass is destroyed.
            var garbageCollection = true;

            foreach (var refuseObject in theListOfAssetsThatShowUpButAreNotForOptimization)
            {
                if (theObject.name == refuseObject.name)
                {
                    garbageCollection = false;
                }
            }
            if (garbageCollection)
            {
                Destroy (theObject);
            }
        }

        // The list is cleared only after the loop, so the rows are no longer held here when the
        // new ones are added.
        theListOfAssetsThatShowUp.Clear(); // this is necessayr otherwise the garbage collection starts garbage collecting things above this point

        foreach (var theAsset in theAssets) // loops through the assets to create more assets
        {
            GameObject child = Instantiate(container, parentAsset.transform); // makes a list item in the screen
            child.GetComponent<theAssetInfo>().theAsset = theAsset;
            theListOfAssetsThatShowUp.Add(child);
            int count = child.transform.childCount;

            child.name = theAsset.actorName; // sets the base name of the gameobject to that of this value
            // loop through the chlidren 
            for (int i = 0; i<count; i++)
            {
                var newGo = child.transform.GetChild(i).gameObject;

                // These child names must match the container prefab's hierarchy; if they do not,
                // the row shows its default text.
                if(newGo.name == "Frame 59") // this is the name of the frame that will show up on the screen
                {
                    int howManyMore = newGo.transform.childCount;
                    for (int j = 0; j < howManyMore; j++)
                    {
                        var newerGo = newGo.transform.GetChild(j).gameObject;
                        if(newerGo.name == "ASSET NAME") // name
                        {
                            newerGo.GetComponent<TMP_Text>().text = $"{theAsset.staticMeshName}"; // sets the path to what is expected for the screen to show
                        }
                        if(newerGo.name == "2GB") // size
                        {
                            // This is one of the many calcutions that we need to make if textures dont exist then we need to calculate the value ourselves, this is not just for the display but for calculations in the backend too.
                            newerGo.GetComponent<TMP_Text>().text = $"{CalculateTotalTextureSize(theAsset).ToString()}";
                        }

                    }
                }
            }
        }
    }

    // USED FOR CREATING THE ASSETS THAT OPTIMIZE BASED ON WHAT THE POLYGON COUNT IS AND THE TEXTURE COUNT IS
    public void MakeTheAssetsToClick()
    {
        // For each frame, assets are taken farthest first until the reported polygon and texture
        // excess is used up; excluded actor names are skipped.
        theAssets = new List<AssetInfo>();

        foreach (var theObject in frameAssets)
        {

            int numberOfTextures = theObject.OptiNeeded.Texture.Number;
            int numberOfPolygons = theObject.OptiNeeded.Polygon.Number;
            var sortedPolygonAssets = theObject.OptiNeeded.Polygon.Assets
                .OrderByDescending(a => a.distance)
                .ToList();
            var sortedTextureAssets = theObject.OptiNeeded.Texture.Assets
                .OrderByDescending(a => a.distance)
                .ToList();

            HashSet<string> setOfAssetsToNotOptimize = new HashSet<string>(theListOfAssetsThatShowUpButAreNotForOptimization.Select(go => go.name));

            // THE POLYGON COUNT SOME WILL BE OVERWRITTEN SO COLLECT WHATEVER WILL BE NEEDED TO BE SENT BACK WHICH IS A LIST THAT HAS TO BE MADE
            foreach (var theAsset in sortedPolygonAssets)
            {
                // A non-short-circuit & is used, so both sides are always evaluated; the result is
                // the same as with &&.
                if (!setOfAssetsToNotOptimize.Contains(theAsset.actorName) & numberOfPolygons > 0 )
                {
                // adding the assets for the polygon count
                
                var currentDictionary = theAsset.OptimizationType;

                // add it to the level of name so that we get the right variables for backend
                var keysToUpdate = new List<string>();

                foreach (var key in currentDictionary.Keys)
                {   
                    // Only a mesh entry still at "0" becomes "decimate 30", so a value already set
                    // by an earlier pass or frame is kept.
                    if (key == "mesh" && currentDictionary[key] == "0")
                    {
                        keysToUpdate.Add(key);
                    }
                }
                foreach (var key in keysToUpdate)
                {
                    currentDictionary[key] = $"decimate 30";
                }
                theAssets.Add(theAsset);
                // Each decimated asset is counted as removing 30% of its polygons, e.g. 10000
                // needed minus 0.3 times 20000 gives -4000, which means done.
                numberOfPolygons =  (int)(Mathf.Ceil(numberOfPolygons - (theAsset.PolygonCount *.30f)));
                
                }
            }
            // Accept stays off while excess polygons remain; only the first frame can switch it
            // on, so a later frame's excess keeps it off.
            if(numberOfPolygons > 0)
            {
                acceptButton.SetActive(false);
                waitForSelectButton.SetActive(true);

            }
            else if(0 >= numberOfPolygons && theObject == frameAssets[0])
            {
                acceptButton.SetActive(true);
                waitForSelectButton.SetActive(false);
            }
            foreach (var theAsset in sortedTextureAssets)
            
            {
                
                bool isAssetMadeOrNot = !setOfAssetsToNotOptimize.Contains(theAsset.actorName); // this will make sure that other items are added if there was one that was not an asset that needed to be optimized
            // THIS IS THE CODE TO COLLECT THE TEXTURE ASSETS USED
                if (numberOfTextures > 0 & isAssetMadeOrNot)
                {
                    // THE TEXTURE COUNT
                    var currentDictionary = theAsset.OptimizationType;
                    var keysToUpdate = new List<string>();
                    int calculatedOptimizationSizeValue = 0;
                    foreach (var key in currentDictionary.Keys)
                    {   
                        if (key == "texture" && currentDictionary[key] == "0")
                        {
                            keysToUpdate.Add(key);
                        }
                    }
                    var theDictionary = GetPerTextureSizes(theAsset);
                    foreach (var key in keysToUpdate)
                    {  
                        int initialTextureSize = 0;
 
                        foreach(var theValue in theDictionary.Values)
                        {
                            if (theValue > initialTextureSize)
                            {
                                initialTextureSize = theValue;
                            }
                        }
                        if (initialTextureSize > 1)
                        {
                            // The new size is half the square root of the largest texture's pixel
                            // count, e.g. 4194304 gives 2048/2 = 1024.
                            calculatedOptimizationSizeValue = (int)(Math.Sqrt(initialTextureSize))/2;
                            currentDictionary[key] = $"resize {calculatedOptimizationSizeValue}";
                        
                        }
                    }
                    // The saving is counted as the new size squared times the number of textures,
                    // e.g. 1024 times 1024 times 3 gives 3145728.
                    int ActualOptimizationSize = calculatedOptimizationSizeValue * calculatedOptimizationSizeValue * theDictionary.Count;
                    theAssets.Add(theAsset);
                    numberOfTextures =  (int)(Mathf.Ceil(numberOfTextures - (ActualOptimizationSize*1f)));
                }

            }
            // Accept stays off while excess textures or polygons remain in any frame.
            if(numberOfTextures > 0 || numberOfPolygons > 0)
            {
                acceptButton.SetActive(false);
                waitForSelectButton.SetActive(true);

            }
            else if(0 >= numberOfTextures && theObject == frameAssets[0])
            {
                acceptButton.SetActive(true);
                waitForSelectButton.SetActive(false);
            }
            
            
        }
        // An asset picked for both polygons and textures, or in several frames, is kept once, in
        // the order it was first added.
        theAssets = theAssets
            .GroupBy(asset => asset.actorName)
            .Select(group => group.First())
            .ToList();
        Debug.Log(theAssets);
        // -----------------------------------------
    }

    public void SaveTheData()
    {
        string projectName = Path.GetFileNameWithoutExtension(theManager.GetComponent<ApiSystem>().projectLocation);
        // Serialize the object to JSON
        string jsonString = JsonConvert.SerializeObject(theAssets);
        
        string[] files = theCanvas.GetComponent<ApiCall>().files;

        // Construct the directory path based on the folder location and project name
        directoryPath = Application.persistentDataPath + "/projects/" + projectName;
        if (theCanvas.GetComponent<ApiCall>().numberOfCameras > 0)
        {
            
            int currentIteration = theCanvas.GetComponent<ApiCall>().currentIteration;
            // The file is indexed at the iteration minus 2 because the iteration was already
            // advanced; at iteration 1 this index is -1 and throws.
            string fileName = Path.GetFileNameWithoutExtension(files[currentIteration-2]);
            string[] fileNameParts = fileName.Split('_');
            // The last underscore-separated part of the file name is dropped, e.g. "scene_cam_3"
            // gives "scene_cam.json".
            string theoptimizationGlbName = string.Join("_", fileNameParts.Take(fileNameParts.Length - 1));       

            jsonPathLocation = directoryPath + "/" + theoptimizationGlbName + ".json";
        }
        else
        {
            int currentIteration = theCanvas.GetComponent<ApiCall>().currentIteration;
            string fileName = Path.GetFileNameWithoutExtension(files[currentIteration-2]);
            string[] fileNameParts = fileName.Split('_');
            string theoptimizationGlbName = string.Join("_", fileNameParts.Take(fileNameParts.Length - 1));       

            jsonPathLocation = directoryPath + "/" + theoptimizationGlbName + ".json";
        }


        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }

        // Any existing file is deleted first, so each camera's JSON file holds only the latest
        // save.
        while (File.Exists(jsonPathLocation))
        {
            File.Delete(jsonPathLocation);
        }

        // Write the JSON string to the file
        File.WriteAllText(jsonPathLocation, jsonString);

    }

}
