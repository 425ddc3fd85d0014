/*
 * Drives the tool once from the console. Every request reaches the loopback API, and every
 * coroutine finishes inside the call that starts it, so each printed state is final.
 */
using System;
using System.IO;
using System.Linq;
using ProfilerApi;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The host's part: starts the API stand-in on loopback, builds and starts the scene, then plays
// one click path: choose the first stage, press upload, and print what the screen shows.
await using var api = new ProfilerApiStandIn();
// Set before the scene exists, because each web request reads this address when the request is
// built.
Environment.SetEnvironmentVariable("PROFILER_API_URL", await api.StartAsync());
// A data path given by the caller is kept; otherwise a fresh temp folder keeps runs from sharing
// files.
if (Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") == null)
{
    Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("profiler-example-").FullName);
}

var scene = new ProfilerScene(Path.Combine(AppContext.BaseDirectory, "data"));
scene.Start();
// Activating the screen runs its OnEnable, which fills the dropdown before the next line.
scene.Screens.ShowUIElement(scene.OutputScreen);
TMP_Dropdown dropdown = scene.Dropdown.GetComponent<TMP_Dropdown>();
Console.WriteLine("Stages: " + string.Join(" | ", dropdown.options.Select(option => option.text)));

// Index 0 is the placeholder, so 1 is the first profile. Setting value fires no event here, so the
// change handler is called by hand.
dropdown.value = 1;
scene.Upload.OnDropdownOptionChanged();
Console.WriteLine("Chosen: " + dropdown.options[dropdown.value].text);
scene.Upload.WhatToDoNext();

Console.WriteLine($"Processing panel: {Shown(scene.ProcessingPanel)}, \"{Text(scene.Header)}\" \"{Text(scene.SubHeader)}\" {scene.ProgressBar.GetComponent<Slider>().value} \"{Text(scene.Percent)}\"");
foreach (GameObject panel in new[] { scene.PaymentSettings, scene.Success, scene.OptiError, scene.PluginError, scene.SelectAssets })
{
    Console.WriteLine($"{panel.name}: {Shown(panel)}");
}
Console.WriteLine($"Payment message: {Shown(scene.NoCardWords)}, \"{Text(scene.NoCardWords)}\"");

static string Shown(GameObject panel) => panel.activeInHierarchy ? "shown" : "hidden";
static string Text(GameObject text) => text.GetComponent<TMP_Text>().text;
