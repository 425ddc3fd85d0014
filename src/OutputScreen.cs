/*
 * Sets up an output screen: on start it greys out and disables one button, hides a second, and
 * hides the three project-profiling result panels on the canvas; Output later swaps which button
 * is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OutputScreen : MonoBehaviour
{
    // Start is called before the first frame update
    public GameObject theButton;
    public GameObject theNewButton;
    public GameObject theCanvas;
    void Start()
    {
        theButton.GetComponent<UnityEngine.UI.Button>().interactable = false;
        // Alpha 30 of 255 leaves the button mostly transparent, so it reads as disabled.
        theButton.GetComponent<Image>().color = new Color32(255,255,255,30);
        theButton.SetActive(true);
        theNewButton.SetActive(false);
        theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingSuccess.SetActive(false);
        theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingOptiError.SetActive(false);
        theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingPluginError.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Output()
    {
        theButton.SetActive(false);
        theNewButton.SetActive(true);
    }
}
