using UnityEngine;
using UnityEngine.UI; // Thêm thư viện này để sử dụng Button

public class BackButtonClick : MonoBehaviour
{
    public GameObject OriginalPrefab; // Prefab ban đầu
    public GameObject CurrentPrefab;  // Prefab hiện tại để ẩn

    /// <summary>
    /// Start runs once, so the listener is added once; this requires a Button on this GameObject.
    /// </summary>
    void Start()
    {
        // Gán sự kiện OnClick cho Button
        GetComponent<Button>().onClick.AddListener(Back);
    }

    /// <summary>
    /// Hides the current panel before showing the original; if both reference the same object, it
    /// stays active.
    /// </summary>
    void Back()
    {
        CurrentPrefab.SetActive(false);
        OriginalPrefab.SetActive(true);
    }
}
