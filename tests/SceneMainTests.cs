/*
 * Exercises the main scene controller: start-up bookkeeping, resuming a puzzle, scheduling
 * reminders, saving on pause and quit, the Escape, Space and Menu keys, routing buttons and
 * gestures, layout and background scale, the finished panel, analytics and sound. Relaunch quits
 * through the host, which saves, and launches again on the same stored data; an optional change
 * runs first, so it is saved and read back at the next start. Most tests Launch and then Relaunch,
 * so the start under test is not the first launch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;
using static NorvitiaPanel.PANEL_STATE;

public class SceneMainTests : GameTest
{
    static Options O { get { return Globals.options; } }

    // Quits as the host does at the end of input (the quit saves), then starts again on the same data.
    void Relaunch(Action change = null, NorvitiaPlatform.PlatformType p = NorvitiaPlatform.PlatformType.GooglePlay)
    {
        // The change runs before Quit, so Quit's save stores it for the next Launch.
        change?.Invoke();
        EngineHost.Quit();
        Launch(p);
    }

    PuzzleMenuBehaviour Menu { get { return Scene.ThePuzzleMenuBehaviour; } }

    [Fact]
    public void LaterLaunchesCountDaysAndShowTheUpdateOnce()
    {
        Launch();
        Relaunch();
        Assert.False(O.FirstLaunch);
        // The second start is the first counted day, and no update message is shown.
        Assert.Equal(1, O.DaysPlayed);
        Assert.DoesNotContain("New in this version", Shown);
        // An older last-played date and a different ShownUpdateMessage make the next start show
        // the update message.
        Relaunch(() => { O.LastPlayedDate = 20200101; O.ShownUpdateMessage = "p"; });
        Assert.Contains("New in this version", Shown);
        Relaunch();
        // The next start counts a second day and does not repeat the message.
        Assert.Equal(2, O.DaysPlayed);
        Assert.DoesNotContain("New in this version", Shown);
    }

    [Fact]
    public void ResumeNeedsTheWholeIdInProgress()
    {
        Launch();
        // PreviousProgress names an ID that appears whole in InProgress, so the start resumes it
        // without the start-up panel or black overlay.
        Relaunch(() => { O.InProgress = "farmanimals-002|landscapes-001|"; O.PreviousProgress = "landscapes-001"; });
        Assert.Equal(Puzzle.PUZZLE_STATE.PLAYING, Scene.ThePuzzle.PuzzleState);
        Assert.True(Logged("Puzzle: resume landscapes-001"));
        Assert.False(Scene.SpriteOverlayBlackBackground.gameObject.activeSelf);
        Assert.DoesNotContain("panel", Shown);

        // "landscapes-00" is only a prefix of an ID in progress, so nothing resumes and the
        // start-up panel shows over the black overlay.
        Relaunch(() => { O.InProgress = "landscapes-001|"; O.PreviousProgress = "landscapes-00"; });
        Assert.Equal(Puzzle.PUZZLE_STATE.NONE, Scene.ThePuzzle.PuzzleState);
        Assert.Contains("panel StartupBehaviour", Shown);
        Assert.True(Scene.SpriteOverlayBlackBackground.gameObject.activeSelf);
    }

    [Fact]
    public void RemindersReplaceThePendingOnesUnlessOff()
    {
        // A notification pending before launch, which the launch must replace: afterwards only the
        // three weekly IDs are pending.
        EtceteraAndroid.scheduleNotification(new AndroidNotificationConfiguration(5, "old", "old", "old"));
        Launch();
        var now = DateTime.Now;
        // Before 10:00 or after 22:59, reminders count from 11:00 today, otherwise from now. At
        // 23:30 the 7-day reminder is due in 7 days minus 12.5 hours; at 03:00, in 7 days and 8
        // hours.
        var start = now.Hour < 10 || now.Hour > 22 ? now.Date.AddHours(11) : now;
        var ids = new[] { O.AndroidWeeklyNotificationId, O.AndroidWeeklyNotificationId10, O.AndroidWeeklyNotificationId14 };
        Assert.Equal(ids.OrderBy(i => i), EtceteraAndroid.PendingNotifications.Keys.OrderBy(i => i));
        var days = new[] { 7, 10, 14 };
        for (int i = 0; i < 3; i++)
        {
            var n = EtceteraAndroid.PendingNotifications[ids[i]];
            double due = (start.AddDays(days[i]) - now).TotalSeconds;
            // Five seconds either way covers the time between Launch and this check.
            Assert.InRange((double)n.secondsFromNow, due - 5, due + 5);
            // The subtitle is the localized text with "#" replaced by the game name.
            Assert.Equal(Text("notification weekly").Replace("#", Globals.GAMENAME), n.subtitle);
        }
        // With notifications off, the next start leaves nothing pending.
        Relaunch(() => O.Notifications = false);
        Assert.Empty(EtceteraAndroid.PendingNotifications);
    }

    [Fact]
    public void PauseSavesAfterFiveSecondsResumeAndQuit()
    {
        Launch();
        // The click changes an option, but a pause right away does not save it yet.
        Cmd("send SceneMain ButtonPuzzleMenu", "send SceneMain OnApplicationPause true");
        Assert.Equal("False", PlayerPrefs.GetString("o.TutorialPuzzleMenuClicked"));
        // After five seconds a pause saves, and the stored text is "True".
        Cmd("wait 5", "send SceneMain OnApplicationPause true");
        Assert.Equal("True", PlayerPrefs.GetString("o.TutorialPuzzleMenuClicked"));
        Scene.MakeScreenBlack();
        int feeds = NorvitiaNetwork.Instance.FeedChecks;
        // Resuming checks the feed once more and removes the black overlay.
        Cmd("send SceneMain OnApplicationPause false");
        Assert.Equal(feeds + 1, NorvitiaNetwork.Instance.FeedChecks);
        Assert.False(Scene.SpriteOverlayBlackBackground.gameObject.activeSelf);
        O.PieceSet = 2;
        // Quit saves too; PieceSet is stored as the text "2".
        EngineHost.Quit();
        Assert.Equal("2", PlayerPrefs.GetString("o.PieceSet"));
    }

    [Fact]
    public void EscapeFollowsTheOrderOfUpdateKeys()
    {
        Launch();
        Relaunch();
        MessageBoxBehaviour.MSGBOX_RESULT? answer = null;
        // An open message box takes the first Escape and answers CANCEL.
        Box.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, "?", "Yes", "No", "", r => answer = r);
        Cmd("key Escape");
        Assert.Equal(MessageBoxBehaviour.MSGBOX_RESULT.CANCEL, answer);
        var packs = Scene.ThePacksBehaviour;
        Cmd("send SceneMain ButtonPuzzles");
        packs.ShowList(packs.ListAvailablePackData[0]);
        // With a pack open, Escape only goes back to the pack list.
        Cmd("key Escape");
        Assert.True(packs.IsActive && packs.CurrentPackDataGroup == null);
        Cmd("key Escape", "send GameMenuBehaviour ButtonOptions", "key Escape");
        Assert.False(packs.IsActive || Scene.TheOptionsBehaviour.IsActive);
        // With every panel closed, one Escape does not quit yet; another one a second later does.
        Cmd("key Escape");
        Assert.False(EngineHost.QuitRequested);
        Cmd("wait 1", "key Escape");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void EscapeOnStartupBackBarLoadingAndPc()
    {
        Launch();
        Relaunch();
        // On the start-up panel Escape neither quits nor closes it, even with six seconds between
        // presses.
        Cmd("key Escape", "wait 6", "key Escape");
        Assert.False(EngineHost.QuitRequested);
        Assert.True(Scene.TheStartupBehaviour.IsActive);

        int backs = 0;
        // The loading panel ignores Escape.
        Cmd("send LoadingGameBehaviour Activate", "key Escape");
        Assert.True(Scene.TheLoadingGameBehaviour.IsActive);
        Cmd("send GameMenuBehaviour ButtonOptions");
        Scene.TransformPanelBarBackMenu.gameObject.SetActive(true);
        Scene.OnPanelBarBackClicked = () => backs++;
        // While the back bar is visible, Escape calls its handler and leaves options open; once
        // the bar is hidden, Escape closes options.
        Cmd("key Escape");
        Assert.True(backs == 1 && Scene.TheOptionsBehaviour.IsActive);
        Scene.TransformPanelBarBackMenu.gameObject.SetActive(false);
        Cmd("key Escape");
        Assert.False(Scene.TheOptionsBehaviour.IsActive);

        Relaunch(null, NorvitiaPlatform.PlatformType.PC);
        // On PC, Escape with the menu closed opens it, the next one hides it, and neither quits.
        Cmd("send GameMenuBehaviour ButtonClose", "wait 1", "key Escape");
        Assert.Equal(SHOWING, Scene.TheGameMenuBehaviour.PanelState);
        Cmd("key Escape");
        Assert.Equal(HIDING, Scene.TheGameMenuBehaviour.PanelState);
        Assert.False(EngineHost.QuitRequested);
    }

    [Fact]
    public void MenuAndSpaceOpenThePuzzleMenuOutsideTheTutorial()
    {
        Launch();
        Scene.GoButtonPuzzleMenu.SetActive(true);
        // While the tutorial waits for a touch, Space does not open the puzzle menu even with its
        // button visible.
        Cmd("key Space");
        Assert.False(Menu.IsActive);
        // A tap on the screen answers the tutorial's touch message.
        Cmd("send SceneMain OnTap t", "key Space");
        Assert.True(Menu.IsActive);
        Assert.DoesNotContain("LabelTutorial", Shown);
        Relaunch();
        // After the restart the button is hidden, and Space only opens the menu once it is made
        // visible.
        Cmd("key Space");
        Assert.False(Menu.IsActive);
        Scene.GoButtonPuzzleMenu.SetActive(true);
        Cmd("key Space");
        Assert.True(Menu.IsActive);
        // The Menu key toggles the open menu shut, and does nothing while the tutorial is active.
        Cmd("key Menu");
        Assert.False(Menu.IsActive);
        Scene.TheTutorial.IsActive = true;
        Cmd("key Menu");
        Assert.False(Menu.IsActive);
    }

    [Fact]
    public void ButtonsAndGesturesReachPanelsAndPuzzle()
    {
        Launch();
        Relaunch();
        var menu = Scene.TheGameMenuBehaviour;
        Cmd("send SceneMain ButtonMenu");
        Assert.Equal(SHOWING, menu.PanelState);
        // Close followed by ButtonMenu shows the game menu again.
        Cmd("send GameMenuBehaviour ButtonClose", "send SceneMain ButtonMenu");
        Assert.Equal(SHOWING, menu.PanelState);
        Cmd("send GameMenuBehaviour ButtonClose", "send SceneMain ButtonPuzzles");
        // The puzzles button opens the pack list while the game menu stays active.
        Assert.True(menu.IsActive && Scene.ThePacksBehaviour.IsActive);
        Cmd("send SceneMain ButtonPause");
        Assert.True(Menu.IsActive);
        Scene.GoTutorialPuzzleMenu.SetActive(true);
        Cmd("send SceneMain ButtonPuzzleMenu");
        // Opening the puzzle menu hides the tutorial hint; that click is saved and read back after
        // the relaunch at the end.
        Assert.True(Menu.IsActive && !Scene.GoTutorialPuzzleMenu.activeSelf);
        Cmd("send SceneMain ButtonCloseSmallPreview", "send SceneMain ButtonNorvitiaBannerAd");
        Assert.True(Logged("Puzzle: preview window") && Logged("Ads: banner clicked"));
        EngineHost.LogLines.Clear();
        // With no banner object the banner button logs nothing, and the back-bar button does
        // nothing until a handler is set.
        Scene.TheNorvitiaAdBanner = null;
        Cmd("send SceneMain ButtonNorvitiaBannerAd", "send SceneMain ButtonPanelBarBack");
        Assert.False(Logged("Ads: banner clicked"));
        int backs = 0;
        Scene.OnPanelBarBackClicked = () => backs++;
        Cmd("send SceneMain ButtonPanelBarBack");
        Assert.Equal(1, backs);
        foreach (var g in new[] { "Tap", "Pinch", "Drag" })
        {
            // Each gesture message reaches the puzzle as a gesture object whose type name is the
            // gesture's name plus "Gesture".
            Cmd("send SceneMain On" + g + " g");
            Assert.Equal(g + "Gesture", Scene.ThePuzzle.LastGesture.GetType().Name);
        }
        Relaunch();
        Assert.True(O.TutorialPuzzleMenuClicked);
    }

    [Fact]
    public void LayoutFollowsCameraAndScaleMode()
    {
        Launch();
        // Hide positions are set from the camera at start-up and worked out again on
        // ResizedWindow.
        Assert.Equal(778, SceneMain.POSITION_MAIN_PANEL_HIDE.y);
        var mode = Scene.tk2dCameraGame.resolutionOverride[0];
        Scene.tk2dCameraGame.ScreenExtents = new Rect(0, 0, 2048, 1536);
        Cmd("send StartupBehaviour Activate", "wait 1", "send SceneMain ResizedWindow", "wait 1");
        Assert.DoesNotContain("panel", Shown);
        // After the resize to 2048 by 1536, main and bottom panels hide at plus and minus 1546,
        // small panels at plus and minus 778, and bars at plus and minus 190.
        Assert.Equal(new[] { 1546f, -1546f, -778f, 778f, -190f, 190f }, new[] { SceneMain.POSITION_MAIN_PANEL_HIDE.y, SceneMain.POSITION_BOTTOM_PANEL_HIDE.y,
            SceneMain.POSITION_BOTTOM_SMALL_PANEL_HIDE.y, SceneMain.POSITION_TOP_SMALL_PANEL_HIDE.y, SceneMain.POSITION_BAR_PANEL_HIDE.x, SceneMain.POSITION_EXTRA_BAR_PANEL_HIDE.x });
        // Single requires all three backgrounds to share one y scale, so a mismatch fails here
        // too.
        float Scale() => new[] { Scene.SpriteBackground, Scene.SpriteUiBackground, Scene.SpriteLoadingBackground }.Select(s => s.scale.y).Distinct().Single();
        Assert.Equal(2f, Scale());
        // At 2048 by 1536 the scale is 2 in either fit mode; it is 1 only at 640 by 480.
        mode.autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitWidth;
        Cmd("send SceneMain SetBackgroundScale");
        Assert.Equal(2f, Scale());
        mode.autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;
        Cmd("send SceneMain SetBackgroundScale");
        Assert.Equal(2f, Scale());
        Scene.tk2dCameraGame.ScreenExtents = new Rect(0, 0, 640, 480);
        Cmd("send SceneMain SetBackgroundScale");
        Assert.Equal(1f, Scale());
    }

    [Fact]
    public void FinishedPuzzleShowsMenuOnceStarsAndBanner()
    {
        Launch();
        // The finished menu shows without the stars panel.
        Cmd("send SceneMain ShowPanelFinished false,false,true false");
        Assert.True(Scene.TheFinishedMenuBehaviour.IsActive && !Scene.TransformPanelStars.gameObject.activeSelf);
        Cmd("send FinishedMenuBehaviour Activate", "wait 1");
        var ads = new GameObject("Ads").AddComponent<NorvitiaAdSystem>();
        // With an ad system present, the finished panel closes the puzzle menu opened by pause and
        // shows the banner and stars.
        Cmd("send SceneMain ButtonPause", "send SceneMain ShowPanelFinished false,true false");
        Assert.False(Menu.IsActive);
        Assert.True(Scene.TheFinishedMenuBehaviour.IsActive && ads.BannerShowing && Scene.TransformPanelStars.gameObject.activeSelf);
        // Three seconds on, the finished menu shows again without the stars.
        Cmd("wait 3", "send SceneMain ShowPanelFinished true,true false");
        Assert.True(Scene.TheFinishedMenuBehaviour.IsActive && !Scene.TransformPanelStars.gameObject.activeSelf);
    }

    /// <summary>
    /// Its ToString throws, so formatting an event parameter fails.
    /// </summary>
    class Unprintable { public override string ToString() { throw new FormatException(); } }

    [Fact]
    public void AnalyticsReachFlurryAndUnitySwallowingFailures()
    {
        Launch();
        // Start-up sends the platform event to both analytics outputs, and the SDK reports it
        // started.
        Assert.True(Logged("Flurry: NorvitiaPlatform {Parameter=GooglePlay}") && Logged("Analytics: NorvitiaPlatform Parameter=GooglePlay") && Logged("Analytics SDK started"));
        // A null parameter set is logged with one empty "Parameter" entry.
        Scene.AnalyticsLogEvent("Empty", null);
        Scene.AnalyticsLogEventWithParameters("Days", new Dictionary<string, object> { { "Days", 3 } });
        Assert.True(Logged("Flurry: Empty {Parameter=}") && Logged("Flurry: Days {Days=3}") && Logged("Analytics: Days Days=3"));
        // A parameter that cannot be formatted logs nothing, and no exception leaves the call.
        Scene.AnalyticsLogEventWithParameters("Bad", new Dictionary<string, object> { { "x", new Unprintable() } });
        Assert.False(Logged("Bad"));
    }

    [Fact]
    public void SoundsPlay2DOnTheNextSourceAndOneUiManager()
    {
        Launch();
        var clip = Scene.TheSoundCore.SoundStar;
        // The first source plays the clip in a loop; its spatial blend is then set to 3D to show
        // that a later play resets it.
        var first = Scene.PlaySoundClip(clip, true);
        first.spatialBlend = 1f;
        Assert.True(first.isPlaying && first.loop && first.clip == clip);
        // Three more plays take other sources; the fifth play comes back to the first one as 2D
        // and not looping.
        for (int i = 0; i < 3; i++) Assert.NotSame(first, Scene.PlaySoundClip(clip));
        var again = Scene.PlaySoundClip(clip);
        Assert.Same(first, again);
        Assert.True(again.spatialBlend == 0f && !again.loop);

        var ui = tk2dUIAudioManager.Instance;
        var second = new GameObject("Second").AddComponent<tk2dUIAudioManager>();
        Cmd("wait 0.1");
        // A second UI audio manager is destroyed within a frame, so Unity's null check on it is
        // false and the first stays the instance with a single AudioSource.
        Assert.False(second);
        Assert.Same(ui, tk2dUIAudioManager.Instance);
        Assert.Same(ui.audioSrc, ui.gameObject.GetComponents<AudioSource>().Single());
        AudioListener.volume = 0.4f;
        Cmd("send tk2dUIAudioManager Play click");
        // Volume is restored before the assert, so a failure does not leave it at 0.4 for later
        // tests; the log still records 0.4.
        AudioListener.volume = 1f;
        Assert.True(Logged("Sound: click once at 0.4"));
    }
}
