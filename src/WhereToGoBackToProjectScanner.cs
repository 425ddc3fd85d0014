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
    private GameObject currentUIElement;
    private GameObject previousUIElement;

    /// <summary>
    /// Hides the element now shown, shows element and remembers the one it left.
    /// </summary>
    public void ShowUIElement(GameObject element)
    {
        currentUIElement?.SetActive(false);
        previousUIElement = currentUIElement;
        currentUIElement = element;
        element.SetActive(true);
    }

    public void SetTheCurrentUIElement(GameObject element)
    {
        currentUIElement = element;
    }

    /// <summary>
    /// Hides the element now shown and shows the one remembered.
    /// </summary>
    public void GoToPreviousUIElement()
    {
        currentUIElement?.SetActive(false);
        currentUIElement = previousUIElement;
        currentUIElement?.SetActive(true);
    }
}
