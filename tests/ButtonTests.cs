/*
 * Tests three UI behaviours by building bare GameObjects, wiring their public fields, starting
 * them through SceneRunner and then checking active flags, interactability and image colours. A
 * back button's click swaps which of two panels is active. The output screen starts with a faded,
 * non-interactable upload button and hidden result panels until Output swaps in the next button.
 * The profiling button stays faded until CameraWait is called.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ButtonTests
{
    [Fact]
    public void BackButtonHidesTheCurrentPanelAndShowsTheOriginal()
    {
        var original = new GameObject("Original");
        // Because the original starts inactive, the final assertion can only pass if the click
        // turned it on.
        original.SetActive(false);
        var current = new GameObject("Current");
        var back = new GameObject("Back");
        back.AddComponent<Button>();
        var click = back.AddComponent<BackButtonClick>();
        click.OriginalPrefab = original;
        click.CurrentPrefab = current;
        SceneRunner.Start(original, current, back);

        // Invoking onClick directly runs its listeners as a press would, without any input events.
        back.GetComponent<Button>().onClick.Invoke();

        Assert.False(current.activeSelf);
        Assert.True(original.activeSelf);
    }

    [Fact]
    public void OutputScreenStartsWithAFadedButtonAndNoResultPanel()
    {
        var canvas = new GameObject("Canvas");
        var panels = canvas.AddComponent<WhereToGoBackToProjectScanner>();
        panels.ProjectProfilingSuccess = new GameObject("Success");
        panels.ProjectProfilingOptiError = new GameObject("OptiError");
        panels.ProjectProfilingPluginError = new GameObject("PluginError");
        var screen = new GameObject("OutputScreen").AddComponent<OutputScreen>();
        screen.theButton = NewButton("Upload");
        screen.theNewButton = NewButton("Next");
        screen.theCanvas = canvas;
        SceneRunner.Start(canvas, screen.gameObject);

        Assert.True(screen.theButton.activeSelf);
        Assert.False(screen.theButton.GetComponent<Button>().interactable);
        // An alpha of 30 out of 255 gives the faded look, while the RGB stays white.
        Assert.Equal(new Color32(255, 255, 255, 30), screen.theButton.GetComponent<Image>().color);
        Assert.False(screen.theNewButton.activeSelf);
        Assert.False(panels.ProjectProfilingSuccess.activeSelf);
        Assert.False(panels.ProjectProfilingOptiError.activeSelf);
        Assert.False(panels.ProjectProfilingPluginError.activeSelf);

        screen.Output();
        Assert.False(screen.theButton.activeSelf);
        Assert.True(screen.theNewButton.activeSelf);
    }

    [Fact]
    public void ProfilingButtonWaitsForTheCameraBeforeItCanBePressed()
    {
        var profiling = new GameObject("Profiling").AddComponent<ProfilingButton>();
        profiling.theButton = NewButton("Profile");
        SceneRunner.Start(profiling.gameObject);
        Assert.False(profiling.theButton.GetComponent<Button>().interactable);
        Assert.Equal(30, profiling.theButton.GetComponent<Image>().color.a);

        profiling.CameraWait();

        Assert.True(profiling.theButton.GetComponent<Button>().interactable);
        // After CameraWait the colour changes and the alpha goes from faded to fully opaque, 255.
        Assert.Equal(new Color32(5, 140, 221, 255), profiling.theButton.GetComponent<Image>().color);
    }

    /// <summary>
    /// Each test button carries both a Button, for interactable, and an Image, for color, because
    /// the assertions read both.
    /// </summary>
    private static GameObject NewButton(string name)
    {
        var button = new GameObject(name);
        button.AddComponent<Button>();
        button.AddComponent<Image>();
        return button;
    }
}
