using UnityEngine;
using UnityEngine.UI;
using Minio;
using Newtonsoft.Json;
using Minio.DataModel;
using System.Reactive.Linq;

/// <summary>
/// This class has only empty Unity hooks and no fields, so attaching it has no effect.
/// </summary>
public class ProcessButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
