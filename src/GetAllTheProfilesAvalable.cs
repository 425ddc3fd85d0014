/*
 * Rebuilds the stage dropdown from the signed-in user's profiles each time its object is enabled,
 * reading the user id and one-time token from ApiSystem on theManager. Each option's shown text is
 * its key in optionToIdMap to the company, location and stage ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using Newtonsoft.Json.Linq;

/// <summary>
/// The user's company, location and stage profiles, offered in the stage dropdown.
/// </summary>
public class GetAllTheProfilesAvalable : MonoBehaviour
{
    public GameObject noProfiles;
    public GameObject TheDropdown;
    public GameObject theManager;
    public Dictionary<string, (string, string, string)> optionToIdMap = new Dictionary<string, (string, string, string)>();

    void OnEnable()
    {
        StartCoroutine(GetProfiles());
    }

    /// <summary>
    /// Fills the dropdown with the placeholder, then one "Company - Location - Stage" option per
    /// profile; with no profile, or when the request fails, noProfiles shows why.
    /// </summary>
    private IEnumerator GetProfiles()
    {
        string userId = theManager.GetComponent<ApiSystem>().userID;
        string oneTimeToken = theManager.GetComponent<ApiSystem>().oneTimeLogin;
        string url = $"https://api.example/applicationapi/v1/apps/unreal-engine-profiler/users/{userId}/profiles?one_time_token={oneTimeToken}";

        TMP_Dropdown dropdown = TheDropdown.GetComponent<TMP_Dropdown>();
        // Reset first so that a refetch starts clean. The placeholder keeps index 0, so profile
        // options start at 1, and stale ids leave the map.
        dropdown.options = new List<TMP_Dropdown.OptionData> { new TMP_Dropdown.OptionData("Company Name - Location - Stage") };
        dropdown.value = 0;
        optionToIdMap.Clear();

        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
            {
                // On failure the dropdown keeps only the placeholder and the map stays empty.
                noProfiles.GetComponent<TMP_Text>().text = "Could not get your profiles: " + www.error;
                noProfiles.SetActive(true);
                yield break;
            }

            foreach (JToken profile in JArray.Parse(www.downloadHandler.text))
            {
                string option = $"{profile["company"]} - {profile["location"]} - {profile["stage"]}";
                dropdown.options.Add(new TMP_Dropdown.OptionData(option));
                // Keyed by the shown text, so two profiles with the same three names give two
                // options but one map entry, which holds the later ids.
                optionToIdMap[option] = ((string)profile["company_id"], (string)profile["location_id"], (string)profile["stage_id"]);
            }
        }

        if (optionToIdMap.Count == 0)
        {
            noProfiles.GetComponent<TMP_Text>().text = "No profiles found";
        }
        // Hidden as soon as one profile is read; with none, the message set above shows.
        noProfiles.SetActive(optionToIdMap.Count == 0);
    }
}
