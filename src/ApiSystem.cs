using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The signed-in user and the project being profiled, on the manager object.
/// </summary>
public class ApiSystem : MonoBehaviour
{
    public string projectLocation;
    public string mapLocation;
    public string userID;
    public string oneTimeLogin;
    public string theUserCSVLocation;
    public int theTotalNumberOfCameras;
    public bool paymentSuccessful;

    /// <summary>
    /// Charges the user for profiling the project's map; paymentSuccessful is true only when the
    /// API accepts the charge.
    /// </summary>
    public IEnumerator ChargeUser(string projectName, string mapName)
    {
        string url = $"https://api.example/applicationapi/v1/apps/unreal-engine-profiler/users/{userID}/charge?one_time_token={oneTimeLogin}&project={Uri.EscapeDataString(projectName)}&map={Uri.EscapeDataString(mapName)}";
        using (UnityWebRequest www = UnityWebRequest.Post(url, new List<IMultipartFormSection>()))
        {
            yield return www.SendWebRequest();
            paymentSuccessful = www.result == UnityWebRequest.Result.Success;
            if (!paymentSuccessful)
            {
                Debug.Log(www.error);
            }
        }
    }
}
