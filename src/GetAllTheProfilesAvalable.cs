using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The user's company, location and stage profiles, offered in the stage dropdown.
/// </summary>
public class GetAllTheProfilesAvalable : MonoBehaviour
{
    public GameObject noProfiles;
    public Dictionary<string, (string, string, string)> optionToIdMap = new Dictionary<string, (string, string, string)>();
}
