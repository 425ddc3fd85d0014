using System.Collections;
using UnityEngine;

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

    public IEnumerator ChargeUser(string projectName, string mapName)
    {
        yield break;
    }
}
