/*
 * Keeps a button disabled and faded from start until CameraWait is called, which waits one second
 * of scaled game time, then makes the button opaque blue and clickable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Minio;
using Newtonsoft.Json;
using Minio.DataModel;
using System.Reactive.Linq;
using Newtonsoft.Json.Linq;
using UserProfileManager;

public class ProfilingButton : MonoBehaviour
{
    public GameObject theButton;
    void Start()
    {
        theButton.GetComponent<UnityEngine.UI.Button>().interactable = false;
        theButton.GetComponent<Image>().color = new Color32(255,255,255,30);
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void CameraWait()
    {
        StartCoroutine(CameraWaitCoRoutine());
    }

    public IEnumerator CameraWaitCoRoutine() // CAMERA WAIT FOR THAT ONE LITTLE POP
    {
        // The coroutine stops if this object is disabled during the wait, leaving the button
        // disabled.
        yield return new WaitForSeconds(1);
        CameraWaitComplete();
    }
    public void CameraWaitComplete()
    {
        theButton.GetComponent<Image>().color = new Color32(5,140,221,255);
        theButton.GetComponent<UnityEngine.UI.Button>().interactable = true;
    }
}
