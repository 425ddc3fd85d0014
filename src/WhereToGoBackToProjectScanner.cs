using UnityEngine;

/// <summary>
/// The canvas's screens and panels, and which screen to go back to.
/// </summary>
public class WhereToGoBackToProjectScanner : MonoBehaviour
{
    public GameObject theManager;
    public GameObject PaymentSettings;
    public GameObject OutputScreen;
    public GameObject ProjectProfilingSuccess;
    public GameObject ProjectProfilingOptiError;
    public GameObject ProjectProfilingPluginError;
    public GameObject SelectAssets;

    public void ShowUIElement(GameObject element)
    {
    }

    public void SetTheCurrentUIElement(GameObject element)
    {
    }

    public void GoToPreviousUIElement()
    {
    }
}
