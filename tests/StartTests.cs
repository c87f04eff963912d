/*
 * Asserts that a first launch shows the startup panel with the tutorial label, logs a platform
 * entry and hides the black overlay after waiting, while a second launch adds the game menu with
 * neither.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void FirstLaunchShowsTheTutorialThenALaterLaunchShowsTheGameMenu()
    {
        Launch();
        Assert.Contains("panel StartupBehaviour", Shown);
        Assert.Contains("text LabelTutorial: " + Text("tutorial touch"), Shown);
        Assert.True(Logged("NorvitiaPlatform"));
        Assert.True(Scene.SpriteOverlayBlackBackground.gameObject.activeSelf);
        Cmd("wait 2");
        Assert.False(Scene.SpriteOverlayBlackBackground.gameObject.activeSelf);

        // Relaunching within the same test relies on state kept from the first launch.
        Launch();
        Assert.Contains("panel GameMenuBehaviour", Shown);
        Assert.Contains("panel StartupBehaviour", Shown);
        Assert.DoesNotContain("LabelTutorial", Shown);
        Assert.False(Logged("NorvitiaPlatform"));
    }
}
