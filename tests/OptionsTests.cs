using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;
using P = NorvitiaPlatform.PlatformType;

public class OptionsTests : GameTest
{
    OptionsBehaviour O { get { return Scene.TheOptionsBehaviour; } }

    /// <summary>
    /// The waits give the boot and the panel time to finish before anything is read.
    /// </summary>
    void Open(P platform = P.GooglePlay) { Launch(platform); Cmd("wait 2", "send GameMenuBehaviour ButtonOptions", "wait 1"); }

    /// <summary>
    /// The same menu button that opens the panel also closes it.
    /// </summary>
    void Close() { Cmd("send GameMenuBehaviour ButtonOptions", "wait 1"); }

    void Play() { Cmd("send GameMenuBehaviour ButtonPuzzles", "tap farmanimals", "tap farmanimals-001", "wait 1"); }

    /// <summary>
    /// Row names carry a sort prefix before a space, so a row is found by its name suffix.
    /// </summary>
    Transform Row(string name) { return O.TransformContents.Cast<Transform>().First(t => t.name.EndsWith(" " + name)); }

    /// <summary>
    /// Each piece set is a child of the PieceSet row, in order, and set is its index.
    /// </summary>
    bool Marked(int set) { return Row("PieceSet").Cast<Transform>().ElementAt(set).GetComponent<PieceSetItem>().SpriteSelected.gameObject.activeSelf; }

    int Count(string log) { return EngineHost.LogLines.Count(l => l.Contains(log)); }

    [Fact]
    public void OpenDropsRowsThePlatformLacksAndStacksTheRest()
    {
        Open();
        Assert.Contains("panel OptionsBehaviour", Shown);
        Assert.Contains("sprite SpriteFlag: flag-english", Shown);
        Assert.Contains("text LabelButtonLanguage: English", Shown);
        Assert.Null(O.GoItemFullscreen);
        Assert.Null(O.GoItemGameCenter);
        Assert.Null(O.GoItemRestorePurchases);
        // GooglePlay lacks the fullscreen, Game Center and restore rows, which leaves 17.
        // MoreGames, the 17th, sits at -16 × 76 = -1216, and the length is 17 × 76 + 96 = 1388.
        Assert.Equal(17, O.TransformContents.Cast<Transform>().Count());
        Assert.Equal(0f, Row("Music").localPosition.y);
        Assert.Equal(-76f, Row("Sound").localPosition.y);
        Assert.Equal(-16 * 76f, Row("MoreGames").localPosition.y);
        Assert.Equal(17 * 76f + 96f, O.ScrollableArea.ContentLength);
        Assert.True(O.ToggleTime.IsOn && O.TogglePieceShadow.IsOn && !O.ToggleLargePuzzleArea.IsOn);
        Assert.Equal(1f, O.ScollBarMusic.Value);
    }

    [Fact]
    public void RowsFollowThePlatformAndTheirSettings()
    {
        Open(P.PC);
        Assert.NotNull(O.GoItemFullscreen);
        Assert.NotNull(O.GoItemRestorePurchases);
        Assert.Null(O.GoItemGameCenter);
        Assert.Equal(Screen.fullScreen, O.ToggleFullscreen.IsOn);
        // PC adds the fullscreen and restore rows, giving 19 rows and a length of 19 × 76 + 96 =
        // 1540.
        Assert.Equal(19 * 76f + 96f, O.ScrollableArea.ContentLength);

        Open(P.AppStore);
        Assert.Null(O.GoItemFullscreen);
        Assert.True(O.ToggleGameCenter.IsOn);
        // Game Center starts on. Switched off and closed, it is still off after the reboot.
        Cmd("toggle OptionsBehaviour.ToggleGameCenter");
        Close();
        Open(P.AppStore);
        Assert.False(O.ToggleGameCenter.IsOn);
        Assert.NotNull(O.GoItemRestorePurchases);
    }

    [Fact]
    public void RowsAreSortedByNameAndInactiveRowsTakeNoRoom()
    {
        Launch();
        Cmd("wait 2");
        Transform contents = Scene.TheOptionsBehaviour.TransformContents;
        // The 00 prefix puts MoreGames first, and the hidden Sound row takes no slot: Music sits
        // at -76, Language at -152, and the length is 16 × 76 + 96 = 1312.
        contents.Cast<Transform>().First(t => t.name.EndsWith(" MoreGames")).name = "00 MoreGames";
        contents.Cast<Transform>().First(t => t.name.EndsWith(" Sound")).gameObject.SetActive(false);
        Cmd("send GameMenuBehaviour ButtonOptions", "wait 1");
        Assert.Equal(0f, Row("MoreGames").localPosition.y);
        Assert.Equal(-76f, Row("Music").localPosition.y);
        Assert.Equal(-152f, Row("Language").localPosition.y);
        Assert.Equal(16 * 76f + 96f, O.ScrollableArea.ContentLength);
    }

    [Fact]
    public void CloseSavesTheTogglesCancelsRemindersAndHidesTheTime()
    {
        Open();
        Assert.NotEmpty(EtceteraAndroid.PendingNotifications);
        // The clock stays shown until Close applies the toggles; Close then cancels the pending
        // reminders and hides the clock.
        Cmd("toggle OptionsBehaviour.ToggleTime", "toggle OptionsBehaviour.ToggleNotifications", "toggle OptionsBehaviour.ToggleOrganizedScatter");
        Assert.True(Scene.TextTime.gameObject.activeSelf);
        Close();
        Assert.Empty(EtceteraAndroid.PendingNotifications);
        Assert.False(Scene.TextTime.gameObject.activeSelf);

        Open();
        Assert.False(O.ToggleTime.IsOn || O.ToggleNotifications.IsOn);
        Assert.True(O.ToggleOrganizedScatter.IsOn);
    }

    [Fact]
    public void CloseWithNotificationsOnKeepsTheReminders()
    {
        Open();
        int pending = EtceteraAndroid.PendingNotifications.Count;
        Assert.NotEqual(0, pending);
        Close();
        // With notifications left on, Close keeps the reminder count unchanged and the clock
        // shown.
        Assert.Equal(pending, EtceteraAndroid.PendingNotifications.Count);
        Assert.True(Scene.TextTime.gameObject.activeSelf);
    }

    [Fact]
    public void VolumeBelowFiveHundredthsIsSilenceForMusicAndUiSound()
    {
        Open();
        // Both values fall under 0.05 and give silence. The music slider is then saved as 0, not
        // 0.04, while 0.6 passes through unchanged.
        Cmd("scroll OptionsBehaviour.ScollBarMusic 0.04", "scroll OptionsBehaviour.ScollBarSound 0.03");
        Assert.Equal(0f, Scene.TheMusicPlayer.GetComponent<AudioSource>().volume);
        Assert.Equal(0f, tk2dUIAudioManager.Instance.audioSrc.volume);
        Cmd("scroll OptionsBehaviour.ScollBarSound 0.6");
        Assert.Equal(0.6f, tk2dUIAudioManager.Instance.audioSrc.volume);
        Close();
        Open();
        Assert.Equal(0f, O.ScollBarMusic.Value);
        Assert.Equal(0.6f, O.ScollBarSound.Value);
    }

    [Fact]
    public void LanguageAsksOnceThenCyclesEveryText()
    {
        Open();
        // The first press asks. Cancel keeps English, and Confirm switches to Finnish.
        Cmd("send OptionsBehaviour ButtonLanguage");
        Assert.Equal(Text("CHANGE LANGUAGE"), Box.LabelMessage.text);
        Cmd("send MessageBoxBehaviour ButtonCancel", "send OptionsBehaviour ButtonLanguage");
        Assert.Contains("flag-english", Shown);
        Cmd("send MessageBoxBehaviour ButtonConfirm");
        Assert.Contains("sprite SpriteFlag: flag-finnish", Shown);
        Assert.Contains("text LabelButtonLanguage: Suomi", Shown);
        Cmd("send OptionsBehaviour ButtonResetPuzzles");
        Assert.Equal("Kyllä", Box.LabelButtonConfirm.text);
        // With the Finnish reset box open, another press moves to French without asking and
        // relabels the open box.
        Cmd("send OptionsBehaviour ButtonLanguage");
        Assert.Equal("Oui", Box.LabelButtonConfirm.text);
        Assert.Equal("Non", Box.LabelButtonCancel.text);
        Cmd("send MessageBoxBehaviour ButtonCancel");
        // Later presses never ask and run from German to English. One more press returns to
        // Finnish, which a reboot keeps, along with the sort label in that language.
        var cycle = new[] { "german", "italian", "norwegian", "brazilportuguese", "russian", "americanspanish", "swedish", "danish", "dutch", "english" };
        foreach (var language in cycle)
        {
            Cmd("send OptionsBehaviour ButtonLanguage");
            Assert.False(Box.IsActive);
            Assert.Contains("sprite SpriteFlag: flag-" + language, Shown);
        }
        Cmd("send OptionsBehaviour ButtonLanguage");
        Close();
        Open();
        Assert.Contains("sprite SpriteFlag: flag-finnish", Shown);
        Assert.Contains("text LabelButtonSort: " + Text("OPTION SORT STANDARD"), Shown);
    }

    [Fact]
    public void SortSwitchesBetweenStandardAndAToZ()
    {
        Open();
        // Each press flips SortPuzzles between 1 for A-Z and 0 for Standard.
        Cmd("send OptionsBehaviour ButtonSort");
        Assert.Contains("text LabelButtonSort: Sort: A-Z", Shown);
        Assert.Equal(1, Globals.options.SortPuzzles);
        Cmd("send OptionsBehaviour ButtonSort");
        Assert.Contains("text LabelButtonSort: Sort: Standard", Shown);
        Assert.Equal(0, Globals.options.SortPuzzles);
    }

    [Fact]
    public void CheckboxesMakeTheShadowOnceFlipFullscreenAndClick()
    {
        Open(P.PC);
        bool full = Screen.fullScreen;
        Cmd("toggle OptionsBehaviour.ToggleFullscreen");
        Assert.NotEqual(full, Screen.fullScreen);
        Cmd("toggle OptionsBehaviour.TogglePieceShadow");
        // Outside a puzzle, the shadow toggle creates no shadow.
        Assert.False(Scene.ThePuzzle.createdShadow);
        Cmd("toggle OptionsBehaviour.ToggleLargePuzzleArea");
        Assert.Equal("Start a new puzzle to see puzzle area size changes.", Box.LabelMessage.text);
        // The log holds one placed-piece sound line for each of the three toggles.
        Assert.Equal(3, Count("Sound: SoundPlacedPiece"));

        Cmd("send MessageBoxBehaviour ButtonConfirm");
        Play();
        // Inside a puzzle, switching the shadow off and on creates it, and only once.
        Cmd("send GameMenuBehaviour ButtonOptions", "toggle OptionsBehaviour.TogglePieceShadow", "toggle OptionsBehaviour.TogglePieceShadow");
        Assert.True(Scene.ThePuzzle.createdShadow);
        Assert.Equal(1, Count("piece shadow created"));
    }

    [Fact]
    public void ResetPuzzlesClearsProgressOnlyOnYes()
    {
        Launch();
        Cmd("wait 2");
        Play();
        Cmd("send GameMenuBehaviour ButtonOptions");
        Close();
        Open();
        Cmd("send OptionsBehaviour ButtonResetPuzzles");
        Assert.Equal(Text("RESET PUZZLES MESSAGE"), Box.LabelMessage.text);
        Cmd("send MessageBoxBehaviour ButtonCancel");
        Close();
        Open();
        // After the first farmanimals puzzle was played, InProgress lists it with a trailing bar,
        // and Cancel kept it.
        Assert.Equal("farmanimals-001|", Globals.options.InProgress);
        Cmd("send OptionsBehaviour ButtonResetPuzzles", "send MessageBoxBehaviour ButtonConfirm");
        // Confirming clears both progress strings, as the reboot shows.
        Launch();
        Assert.Equal("", Globals.options.InProgress + Globals.options.PreviousProgress);
    }

    [Fact]
    public void DownloadPuzzlesCachesEveryShownPackWithProgress()
    {
        Open();
        Cmd("send OptionsBehaviour ButtonDownloadPuzzles");
        Assert.True(Scene.TransformPanelAutoProgress.gameObject.activeSelf);
        Assert.Contains("text LabelMessage: " + Text("MESSAGE DOWNLOADING PACK"), Shown);
        // Ten seconds of game time let the whole queue finish and the bar close.
        Cmd("wait 10");
        Assert.False(Scene.TransformPanelAutoProgress.gameObject.activeSelf);
        foreach (var pack in new[] { "landscapes", "farmanimals", "cities" })
        {
            var files = Directory.GetFiles(Path.Combine(Data, "puzzles", pack));
            // Each pack gets its preview plus a main image and a preview for every puzzle, so 2 ×
            // puzzles + 1 files.
            Assert.Equal(Scene.ThePacksBehaviour.FindItemInAnyPackDataGroupList(pack) is PackDataGroup g ? 2 * g.ListChildren.Count + 1 : 0, files.Length);
        }
        // No folder is made for horizons.
        Assert.False(Directory.Exists(Path.Combine(Data, "puzzles", "horizons")));
    }

    [Fact]
    public void CreditsHelpAndMoreGamesOpenTheirPanels()
    {
        Open();
        foreach (var (button, panel) in new[] { ("Credits", "Credits"), ("Help", "Help"), ("MoreGames", "ShareList") })
        {
            Cmd("send OptionsBehaviour Button" + button, "wait 1");
            Assert.Contains("panel " + panel + "Behaviour", Shown);
            // After each panel opens, the options button shows its plain button sprite again.
            Assert.Equal("button", Scene.TheGameMenuBehaviour.SpriteButtonOptions.CurrentSprite.name);
        }
    }

    [Fact]
    public void PieceSetMovesTheOneMarkerAndIsSaved()
    {
        Open();
        Assert.True(Marked(0));
        // Only one marker is on at a time. Tapping the chosen set again keeps it chosen, and the
        // choice survives the reboot as PieceSet 2.
        Cmd("tap PieceSet2");
        Assert.True(Marked(2));
        Assert.False(Marked(0) || Marked(1));
        Cmd("tap PieceSet2");
        Assert.True(Marked(2));
        Close();
        Open();
        Assert.Equal(2, Globals.options.PieceSet);
        Assert.True(Marked(2));
        Assert.False(Marked(0));
    }
}
