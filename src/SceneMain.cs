/*
 * Runs the main scene: it loads the savegame, restores settings and layout, and either resumes the
 * last game or shows the startup panel. It then routes input, app pause and quit, and analytics
 * for the rest of the session. Start does the one-time work in a fixed order and hands off to the
 * LateStart coroutine. LateStart repeats the layout once the screen size has settled, sets up
 * anchors and decides which panel appears. The static hide positions are written by SetupPositions
 * and read by other panels. Escape and Menu/Space are checked every frame and routed to whichever
 * panel or message box is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Prime31;

public class SceneMain : MonoBehaviour
{
    public const float BAR_MENU_WIDTH = 180.0f;
    public static Vector3 UNDO_LIST_HIDDEN = new Vector3(0.0f, -60.0f, 0.0f);

    /// <summary>
    /// The SHOW positions stay at the origin. The HIDE positions below stay zero until
    /// SetupPositions fills them in from the camera's screen extents in Start and LateStart, so
    /// reading them earlier gives zero.
    /// </summary>
    public static Vector3 POSITION_EXTRA_BAR_PANEL_SHOW = new Vector3(0, 0, 0);
    public static Vector3 POSITION_EXTRA_BAR_PANEL_HIDE = new Vector3(0, 0, 0);
    public static Vector3 POSITION_BAR_PANEL_SHOW = new Vector3(0, 0, 0);
    public static Vector3 POSITION_BAR_PANEL_HIDE = new Vector3(0, 0, 0);
    public static Vector3 POSITION_MAIN_PANEL_SHOW = new Vector3(0, 0, 0);
    public static Vector3 POSITION_MAIN_PANEL_HIDE = new Vector3(0, 0, 0);
    public static Vector3 POSITION_BOTTOM_PANEL_HIDE = new Vector3(0, 0, 0);
    public static Vector3 POSITION_BOTTOM_SMALL_PANEL_HIDE = new Vector3(0, 0, 0);
    public static Vector3 POSITION_TOP_SMALL_PANEL_HIDE = new Vector3(0, 0, 0);
    /// <summary>
    /// Places a panel far above the view without deactivating it.
    /// </summary>
    public static Vector3 POSITION_COMPLETELY_HIDDEN = new Vector3(0, 5000, 0);
    private static SceneMain s_Instance = null;

    /// <summary>
    /// Found lazily with FindObjectOfType on first access and cached afterwards. If no SceneMain is
    /// in the scene, it returns null.
    /// </summary>
    public static SceneMain Instance
    {

        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(SceneMain)) as SceneMain;
            }

            return s_Instance;
        }

    }

    public GameObject PrefabSceneLoad;
    public GameObject PrefabPackDownloadManager;
    public GameObject PrefabAutoDownloadManager;

    public Camera CameraGame;
    public tk2dCamera tk2dCameraGame;
    public GoalList TheGoalList;
    public OptionsBehaviour TheOptionsBehaviour;
    public CreditsBehaviour TheCreditsBehaviour;
    public GameMenuBehaviour TheGameMenuBehaviour;
    public PuzzleMenuBehaviour ThePuzzleMenuBehaviour;
    public FinishedMenuBehaviour TheFinishedMenuBehaviour;
    public MessageBoxBehaviour TheMessageBoxBehaviour;
    public HelpBehaviour TheHelpBehaviour;
    public PopupMessageBehaviour ThePopupMessageBehaviour;
    public PopupProgressBehaviour ThePopupProgressBehaviour;
    public PacksBehaviour ThePacksBehaviour;
    public StarsBehaviour TheStarsBehaviour;
    public LoadingGameBehaviour TheLoadingGameBehaviour;
    public NorvitiaAdInterstitial TheNorvitiaAdInterstitial;
    public NorvitiaAdBanner TheNorvitiaAdBanner;
    public ShareListBehaviour TheShareListBehaviour;
    public AutoDownloadManager TheAutoDownloadManager;
    public BackgroundDownloadManager TheBackgroundDownloadManager;
    public NorvitiaImagePicker TheNorvitiaImagePicker;
    public BuyBehaviour TheBuyBehaviour;
    public StartupBehaviour TheStartupBehaviour;

    public DragRecognizer FingerGesturesDragRecognizer;
    public tk2dFontData FontNormal;
    public tk2dFontData FontNormal26;

    public Puzzle ThePuzzle;
    public tk2dSpriteCollectionData ScDataBackground;

    public Tutorial TheTutorial;

    public SoundCore TheSoundCore;
    public MusicPlayer TheMusicPlayer;

    public Transform TransformPanelMainPacks;
    public Transform TransformPanelMainOptions;
    public Transform TransformPanelMainGoals;
    public Transform TransformPanelMainCredits;
    public Transform TransformPanelMainHelp;
    public Transform TransformPanelMainLoadingGame;
    public Transform TransformPanelMainShare;
    public Transform TransformPanelMainStartup;
    public Transform TransformPanelBarGameMenu;
    public Transform TransformPanelBarBackMenu;
    public Transform TransformPanelBarPuzzleMenu;
    public Transform TransformPanelBarFinishedMenu;
    public Transform TransformPanelFps;
    public Transform TransformPanelMessageBox;
    public Transform TransformPanelPopupMessage;
    public Transform TransformPanelPopupProgress;
    public Transform TransformPanelAutoProgress;
    public Transform TransformPanelStars;
    public Transform TransformPanelNorvitiaAdBanner;
    public Transform TransformPanelNorvitiaAdInterstitial;

    public tk2dSprite SpriteBackground;
    public tk2dSprite SpriteUiBackground;
    public tk2dSprite SpriteLoadingBackground;
    public tk2dSlicedSprite SpriteOverlayBlackBackground;
    public tk2dSlicedSprite SpriteOverlayBlackBackgroundGame;

    public GameObject GoButtonMenu;
    public GameObject GoButtonPuzzleMenu;
    public GameObject GoTutorialPuzzleMenu;
    public GameObject GoUiBackground;

    public tk2dSpriteCollectionData SpriteCollectionMain;

    public tk2dTextMesh TextTime;
    public tk2dTextMesh TextTimeShadow;

    public BoxCollider ColliderButtonMenu;
    public BoxCollider ColliderButtonPuzzleMenu;

    /// <summary>
    /// Handler for the bar panel's back button, called by ButtonPanelBarBack and by Escape while
    /// the back bar is visible. A null handler makes both do nothing.
    /// </summary>
    public Action OnPanelBarBackClicked;

    /// <summary>
    /// Set in Start and read once at the end of LateStart, which shows the message box and clears
    /// the flag.
    /// </summary>
    bool showUpdateMessage = false;
    /// <summary>
    /// Kept so a new fade can complete and destroy a fade that is still running, instead of two
    /// tweens driving the overlay colour.
    /// </summary>
    GoTween TweenFadeoutBlack;
    /// <summary>
    /// Counts Escape presses on the startup panel or on no panel. Two presses before
    /// InvokeResetExitTaps runs quit the app.
    /// </summary>
    int numBackExitTapped = 0;

    /// <summary>
    /// CurrentMainPanel decides the Escape branch: null means no main panel is open, and otherwise
    /// Activate is called on it to close it.
    /// </summary>
    public NorvitiaPanel CurrentBarPanel;
    public NorvitiaPanel CurrentExtraBarPanel;
    public NorvitiaPanel CurrentMainPanel;

    /// <summary>
    /// On pause, the game saves only once more than 5 seconds have passed since launch, so a pause
    /// during startup writes nothing. On resume, it checks the feed again and hides the black
    /// overlay.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (Time.time > 5.0f
                && Globals.savegame != null)
            {
                Globals.savegame.Save(false);
            }
        }
        else
        {
            NorvitiaNetwork.Instance.CheckFeed(true);
            SpriteOverlayBlackBackground.gameObject.SetActive(false);
        }
    }

    void OnApplicationQuit()
    {
        if (Globals.savegame != null)
        {
            Globals.savegame.Save(false);
        }
    }

    /// <summary>
    /// Dates are compared as integers, so a later day must give a larger value. DaysPlayed goes up
    /// at most once per calendar day, however often this runs. The changed values are written by
    /// the next Save, such as on pause or quit.
    /// </summary>
    void LogDayManager()
    {
        if (Globals.options.LastPlayedDate < Globals.GetTodaysDateAsInt())
        {
            Globals.options.LastPlayedDate = Globals.GetTodaysDateAsInt();
            Globals.options.DaysPlayed++;
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Only the first resolution override's scale mode is read. With no auto-scaling, the
    /// background is fitted to the screen height with no lower limit: 768 over a 1024 high sprite
    /// gives 0.75. The UI and loading backgrounds copy the same scale.
    /// </summary>
    public void SetBackgroundScale()
    {
        if (tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.None)
        {
            float height = tk2dCameraGame.ScreenExtents.height;
            float percScale = height / SpriteBackground.CurrentSprite.GetBounds().size.y;
            SpriteBackground.scale = new Vector3(percScale, percScale, percScale);
            SpriteUiBackground.scale = SpriteBackground.scale;
            SpriteLoadingBackground.scale = SpriteBackground.scale;
        }

        if (tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight ||
            tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitWidth)
        {
            // Both modes measure the screen width against the sprite width, so the background
            // spans the screen. The scale is clamped to at least 1: 640 over 1024 gives 0.625,
            // which is raised to 1.
            float howWide = tk2dCameraGame.ScreenExtents.width;
            float percScale = howWide / SpriteBackground.CurrentSprite.GetBounds().size.x;
            if (percScale < 1)
            {
                percScale = 1;
            }
            SpriteBackground.scale = new Vector3(percScale, percScale, percScale);
            SpriteUiBackground.scale = SpriteBackground.scale;
            SpriteLoadingBackground.scale = SpriteBackground.scale;
        }
    }

    /// <summary>
    /// Reschedules the three reminder notifications from scratch each launch, and any exception is
    /// swallowed so launch goes on.
    /// </summary>
    void ProcessNotifications()
    {
        try
        {
            DateTime now = DateTime.Now;
            // Outside the 10:00 to 22:59 window, the base time moves to 11:00 today. Offsets are
            // still measured from the real current time. At 23:30, next7 is 6 days 11.5 hours, so
            // the reminder fires at 11:00 seven dates later. At 03:00, it is 7 days 8 hours. At
            // 15:00, it is exactly 7 days.
            if (now.Hour < 10 || now.Hour > 22)
            {
                now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 11, 0, 0, DateTime.Now.Kind);
            }

            TimeSpan next7 = now.AddDays(7).Subtract(DateTime.Now);
            TimeSpan next10 = now.AddDays(10).Subtract(DateTime.Now);
            TimeSpan next14 = now.AddDays(14).Subtract(DateTime.Now);

            // A stored id of -1 means no reminder was scheduled. The stored ids are cancelled, and
            // then everything is cancelled, so no older reminder survives.
            if (Globals.options.AndroidWeeklyNotificationId != -1)
            {
                EtceteraAndroid.cancelNotification(Globals.options.AndroidWeeklyNotificationId);
            }
            if (Globals.options.AndroidWeeklyNotificationId10 != -1)
            {
                EtceteraAndroid.cancelNotification(Globals.options.AndroidWeeklyNotificationId10);
            }
            if (Globals.options.AndroidWeeklyNotificationId14 != -1)
            {
                EtceteraAndroid.cancelNotification(Globals.options.AndroidWeeklyNotificationId14);
            }

            EtceteraAndroid.cancelAllNotifications();

            // One configuration object is reused for all three reminders. Only the delay changes
            // between scheduleNotification calls, and each returned id is kept so the next launch
            // can cancel it.
            if (Globals.options.Notifications)
            {
                string mtext = Globals.textManager.GetText("notification weekly", string.Empty).Replace("#", Globals.GAMENAME);

                AndroidNotificationConfiguration mconfig = new AndroidNotificationConfiguration(
                    (long)next7.TotalSeconds,
                    Globals.GAMENAME,
                    mtext,
                    mtext
                 );

                mconfig.extraData = "notification weekly";
                mconfig.sound = false;
                mconfig.vibrate = false;
                mconfig.smallIcon = "notification_small_icon";
                mconfig.largeIcon = "notification_large_icon";

                mconfig.secondsFromNow = (long)next7.TotalSeconds;
                mconfig.requestCode = -1;
                Globals.options.AndroidWeeklyNotificationId = EtceteraAndroid.scheduleNotification(mconfig);

                mconfig.secondsFromNow = (long)next10.TotalSeconds;
                mconfig.requestCode = -1;
                Globals.options.AndroidWeeklyNotificationId10 = EtceteraAndroid.scheduleNotification(mconfig);

                mconfig.secondsFromNow = (long)next14.TotalSeconds;
                mconfig.requestCode = -1;
                Globals.options.AndroidWeeklyNotificationId14 = EtceteraAndroid.scheduleNotification(mconfig);
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// The order matters. Resolution scale and positions come before anything is laid out. The
    /// savegame is loaded before any options are read. FirstLaunch is read in several places before
    /// it is cleared near the end, and the Save after that clearing stores it.
    /// </summary>
    void Start()
    {
        SimpleRNG.SetSeedFromSystemTime();

        tk2dUIManager.KxCheckForModification();

        Globals.CameraGame = CameraGame;
        Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);

        // much easier than automatically computing this junk.
        SetupPositions();

        ThePacksBehaviour.CreatePacks();

        // Globals.savegame is created only when absent, so reloading this scene keeps the data
        // already in memory. A scheduled cloud load runs after the local load, so its data
        // replaces local data. Language and texts are set after loading, so they use the loaded
        // options.
        if (Globals.savegame == null)
        {
            Globals.savegame = new Savegame();
            Globals.savegame.Load(false);

            if (Globals.ScheduledCloudLoad)
            {
                Globals.savegame.Load(true);
                Globals.ScheduledCloudLoad = false;
            }

            Globals.SetGameLanguage();
            Globals.textManager.Refresh();
            Globals.ReplacePcBuildText();
        }

        PackDownloadManager.CreateCustomFolder();
        ThePacksBehaviour.CleanDailyPuzzles();
        // A previous game counts as in progress only if its id appears in InProgress followed by
        // "|". In that case the fade-in is skipped and the UI background is shown, because
        // LateStart will resume that game. Otherwise the black overlay fades out to reveal the
        // menus.
        if (string.IsNullOrEmpty(Globals.options.PreviousProgress) || Globals.options.InProgress.Contains(Globals.options.PreviousProgress + "|") == false)
        {
            FadeOutOverlayBlack();
        }
        else
        {
            GoUiBackground.SetActive(true);
            SpriteOverlayBlackBackground.gameObject.SetActive(false);
        }

        NorvitiaIapSystem.Instance.UpdatePrices();

        NorvitiaIapSystem.Instance.UpdatePurchasedItems();

        // On first launch, every shop "new" mark is cleared.
        if (Globals.options.FirstLaunch)
        {
            ThePacksBehaviour.RemoveShopNewMarks();
        }

        ThePacksBehaviour.AddRatePack(false);
        ThePacksBehaviour.UpdateAvailablePacks();
        ThePacksBehaviour.ProcessTextFileDaily(Globals.options.CurrentCustomDailys);

        SetBackgroundScale();

        SetupOptions();

        NorvitiaNetwork.Instance.CheckFeed(false);



        // A first launch shows the startup panel with its tutorial message right away. LateStart
        // then sees the panel active and does not set it up a second time.
        if (Globals.options.FirstLaunch)
        {
            AnalyticsLogEvent("NorvitiaPlatform", NorvitiaPlatform.platformType.ToString());

            TheTutorial.TutorialTouchMessage = true;
            TheStartupBehaviour.Setup();
            TransformPanelMainStartup.gameObject.SetActive(true);

            TheStartupBehaviour.ShowTutorialMessage();
            TheStartupBehaviour.Activate(-1.0f);
        }

        ProcessNotifications();

        TheNorvitiaImagePicker.Setup();

        Destroy(TransformPanelFps.gameObject);

        // The update message is flagged only for a returning player whose stored marker differs
        // from the current one. Both branches store the marker, so the message appears at most
        // once and never on a fresh install.
        if (Globals.HasUpdateMessage()
            && string.IsNullOrEmpty("q") == false
            && Globals.options.FirstLaunch == false
            && Globals.options.ShownUpdateMessage != "q")
        {
            Globals.options.ShownUpdateMessage = "q";
            showUpdateMessage = true;
        }
        else
        {
            Globals.options.ShownUpdateMessage = "q";
        }

        if (Globals.options.FirstLaunch)
        {
            Globals.options.FirstLaunch = false;
        }

        // Persists FirstLaunch = false and the update marker set just above.
        Globals.savegame.Save(false);
        Globals.Log("HD: " + Globals.Is2x + ", Tablet: " + Globals.IsTablet() + ", Low Memory Device: " + Globals.IsLowMemoryDevice() + " (" + SystemInfo.systemMemorySize + ")");

        LogDayManager();

        if (NorvitiaAdSystem.Instance != null)
        {
            NorvitiaAdSystem.Instance.PreloadInterstitial();
        }

        // The coroutine is started by name so ResizedWindow can stop it by name. The true argument
        // asks for the one-time startup logic on top of the layout pass.
        StartCoroutine("LateStart", true);
    } 

    /// <summary>
    /// Layout runs twice: once at once, and again after two end-of-frame waits and 0.1 s, when the
    /// screen extents have settled. Each anchor's Setup is isolated with try/catch, so one failing
    /// anchor does not stop the rest.
    /// </summary>
    IEnumerator LateStart(bool isStartup)
    {
        LateStartCode();

        // wait until end of frame since unity apparently has scaling delays 
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.1f);

        LateStartCode();

        for (int i = 0; i < Globals.ListGuiAnchor.Count; i++)
        {
            GuiAnchor currAnchor = Globals.ListGuiAnchor[i];
            if (currAnchor != null)
            {
                try
                {
                    currAnchor.Setup();
                }
                catch
                {

                }
            }
        }

        if (isStartup)
        {
            // Set only when a saved game was found and started. It stops the startup panel from
            // being shown over the running game.
            bool isCustomGameRunning = false;

            // The resume is skipped when a custom photo was flagged as crashed. In that case the
            // custom photo list is opened instead, further below.
            if (string.IsNullOrEmpty(Globals.GotCrashedCustomPhoto) 
                && string.IsNullOrEmpty(Globals.options.PreviousProgress) == false
                && Globals.options.InProgress.Contains(Globals.options.PreviousProgress + "|"))
            {
                ThePacksBehaviour.UpdateDailyItem();
                ThePacksBehaviour.UpdateCustomPhotoGroup();

                ThePacksBehaviour.CurrentPackDataGroup = ThePacksBehaviour.ProgressPackDataGroup;

                if (ThePacksBehaviour.CurrentPackDataGroup != null)
                {
                    ThePacksBehaviour.UpdateProgressGroup();

                    PackDataBase tempPackDataBase = ThePacksBehaviour.FindItemInPackDataBaseList(
                        ThePacksBehaviour.CurrentPackDataGroup.ListChildren,
                        Globals.options.PreviousProgress
                    );

                    ThePacksBehaviour.CurrentPackDataItem = tempPackDataBase as PackDataItem;
                }

                // The game starts only when both the group and the item were resolved. Either way
                // CurrentPackDataGroup is reset to null afterwards, and on failure the item is
                // cleared too, so no partial selection is left behind.
                if (ThePacksBehaviour.CurrentPackDataGroup != null && ThePacksBehaviour.CurrentPackDataItem != null)
                {
                    isCustomGameRunning = true;
                    ThePacksBehaviour.DownloadTextureMain();
                    ThePacksBehaviour.StartGame(true);
                    ThePacksBehaviour.CurrentPackDataGroup = null;
                }
                else
                {
                    ThePacksBehaviour.CurrentPackDataGroup = null;
                    ThePacksBehaviour.CurrentPackDataItem = null;
                }
            }

            // activeInHierarchy is already true when the first-launch path in Start opened the
            // startup panel, so this branch covers returning players only.
            if (isCustomGameRunning == false && TransformPanelMainStartup.gameObject.activeInHierarchy == false)
            {
                TheStartupBehaviour.Setup();
                TransformPanelMainStartup.gameObject.SetActive(true);
                TheGameMenuBehaviour.Activate(-1.0f);

                TheStartupBehaviour.Activate(-1.0f);
            }

            // The crash marker is cleared after the list is shown, so the custom photo list opens
            // only once.
            if (string.IsNullOrEmpty(Globals.GotCrashedCustomPhoto) == false)
            {
                ThePacksBehaviour.Activate(-1.0f);
                ThePacksBehaviour.ShowList(ThePacksBehaviour.CustomPhotoPackDataGroup);
                Globals.GotCrashedCustomPhoto = string.Empty;
            }

            // Re-anchors the small preview with its current z kept, after the anchors above have
            // been set up.
            if (ThePuzzle != null
                && ThePuzzle.TransformSmallPreview != null
                && ThePuzzle.AnchorSmallPreview != null)
            {
                ThePuzzle.AnchorSmallPreview.Setup();
                ThePuzzle.TransformSmallPreview.SetWithCurrentZ(ThePuzzle.AnchorSmallPreview.transform.localPosition);
            }

            Invoke("LateResetFullscreen", 1.0f);
        }

        if (showUpdateMessage)
        {
            showUpdateMessage = false;
            TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.options.KulKar ?
                "^cFF0FNew in this version:^cFFFF\n\n- Added new free pack: Flags of the U.S. states.\n- Added 6 new puzzle packs to the Shop.\n\nEnjoy!"
                : "^cFF0FNew in this version:^cFFFF\n\n- Added new free pack: Flags of the U.S. states.\n- Added 6 new puzzle packs to the Shop.\n\nEnjoy!",
                Globals.textManager.GetText("OK", string.Empty), string.Empty, string.Empty, null, true);
        }
        
        Globals.UpdatePuzzleTextManager();

        // Frees assets and memory left over from the startup loading.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    void LateStartCode()
    {
        // much easier than automatically computing this junk.
        SetupPositions();
        SetBackgroundScale();
    }

    void LateResetFullscreen()
    {
    }

    /// <summary>
    /// Hide positions sit 10 units past the edge they slide out of. With a bar width of 180, the
    /// bar hides at x = -190 and the extra bar at +190. With a screen height of 768, the main panel
    /// hides at y = 778 and the bottom panel at -778. The small panels hide at ±394, which is half
    /// the height plus 10.
    /// </summary>
    void SetupPositions()
    {
        POSITION_EXTRA_BAR_PANEL_HIDE = new Vector3(
            BAR_MENU_WIDTH + 10.0f,
            0.0f, 0.0f);
        POSITION_BAR_PANEL_HIDE = new Vector3(
            -(BAR_MENU_WIDTH + 10.0f),
            0.0f, 0.0f);
        POSITION_MAIN_PANEL_HIDE = new Vector3(0.0f, tk2dCameraGame.ScreenExtents.height + 10.0f, 0.0f);

        POSITION_BOTTOM_PANEL_HIDE = new Vector3(0.0f, -(tk2dCameraGame.ScreenExtents.height + 10.0f), 0.0f);
        POSITION_BOTTOM_SMALL_PANEL_HIDE = new Vector3(0.0f, -(tk2dCameraGame.ScreenExtents.height / 2.0f + 10.0f), 0.0f);
        POSITION_TOP_SMALL_PANEL_HIDE = new Vector3(0.0f, (tk2dCameraGame.ScreenExtents.height / 2.0f + 10.0f), 0.0f);
    }

    /// <summary>
    /// Applies the music and sound volumes from options, then the chosen background. A downloadable
    /// background that is not cached yet first gets the built-in fallback selected, so a background
    /// is always set. The chosen one is then requested anyway.
    /// </summary>
    public void SetupOptions()
    {
        if (TheMusicPlayer != null)
        {
            TheMusicPlayer.UpdateVolume();
        }

        tk2dUIAudioManager.Instance.audioSrc.volume = Globals.options.SoundVolume;

        BackgroundItem item = TheOptionsBehaviour.FindBackgroundItem(Globals.options.Background);
        if (item != null)
        {
            item.Init();

            if (item.IsDownloadable && item.IsFileCached() == false)
            {
                LoadBackground("ScBackground-01");
            }
        }
        LoadBackground(Globals.options.Background);
    }

    /// <summary>
    /// The gesture handlers pass taps, pinches and drags on to the puzzle. The double-tap handler
    /// does nothing.
    /// </summary>
    void OnTap(TapGesture gesture)
    {
        ThePuzzle.OnTap(gesture);
    }

    void OnPinch(PinchGesture gesture)
    {
        ThePuzzle.OnPinch(gesture);
    }

    void OnDoubleTap(TapGesture gesture)
    {
    }

    void OnDrag(DragGesture gesture)
    {
        ThePuzzle.OnDrag(gesture);
    }

    /// <summary>
    /// Maps piece set indexes 0 to 2 to their names. Any other value gives an empty string.
    /// </summary>
    public string GetPieceSetString(int theSet)
    {
        switch (theSet)
        {
        case 0:
            return "Standard";
        case 1:
            return "Spike";
        case 2:
            return "Rectangle";
        }

        return string.Empty;
    }

    /// <summary>
    /// Opens the game menu only from the hidden state, so taps while it is shown do nothing.
    /// </summary>
    public void ButtonMenu()
    {
        if (Instance.TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
        {
            Instance.TheGameMenuBehaviour.Activate(-1.0f);
        }
    }

    /// <summary>
    /// The tutorial hint is marked as clicked, hidden and its button tween stopped before the menu
    /// opens. Once the option is stored, the hint does not come back.
    /// </summary>
    public void ButtonPuzzleMenu()
    {
        Globals.options.TutorialPuzzleMenuClicked = true;

        Instance.GoTutorialPuzzleMenu.SetActive(false);
        ThePuzzle.StopTweenPuzzleMenuButton();

        if (Instance.ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
        {
            Instance.ThePuzzleMenuBehaviour.Activate(-1.0f);
        }
    }

    /// <summary>
    /// Makes sure the game menu is shown before passing the click on to its own puzzles button.
    /// </summary>
    public void ButtonPuzzles()
    {
        if (TheGameMenuBehaviour.PanelState != NorvitiaPanel.PANEL_STATE.SHOWING)
        {
            TheGameMenuBehaviour.Activate(-1.0f);
        }

        TheGameMenuBehaviour.ButtonPuzzles();
    }

    public void ButtonPause()
    {
        ThePuzzleMenuBehaviour.ButtonPause();
    }

    public void ButtonCloseSmallPreview()
    {
        ThePuzzle.ActivatePreviewWindow();
    }

    public void ButtonNorvitiaBannerAd()
    {
        if (TheNorvitiaAdBanner != null)
        {
            TheNorvitiaAdBanner.ButtonClickedAd();
        }
    }

    public void ButtonPanelBarBack()
    {
        if (OnPanelBarBackClicked != null)
        {
            OnPanelBarBackClicked();
        }
    }

    /// <summary>
    /// Backgrounds unknown to the options list are ignored. Init runs before selection so the item
    /// is ready to apply.
    /// </summary>
    public void LoadBackground(string background)
    {
        BackgroundItem item = TheOptionsBehaviour.FindBackgroundItem(background);
        if (item != null)
        {
            item.Init();
            TheOptionsBehaviour.SelectedBackground(item);
        }
    }

    /// <summary>
    /// Sets full opacity, since a finished fade leaves the overlay transparent. Resuming the app
    /// hides it again.
    /// </summary>
    public void MakeScreenBlack()
    {
        SpriteOverlayBlackBackground.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        SpriteOverlayBlackBackground.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fades from opaque black to transparent: a 0.75 s delay, then a 1 s colour tween, then the
    /// completion callback deactivates the overlay. About 1.75 s in all. A fade that is already
    /// running is completed and destroyed first, so calls can repeat.
    /// </summary>
    public void FadeOutOverlayBlack()
    {
        if (SpriteOverlayBlackBackground == null)
        {
            return;
        }

        if (TweenFadeoutBlack != null)
        {
            TweenFadeoutBlack.complete();
            TweenFadeoutBlack.destroy();
            TweenFadeoutBlack = null;
        }

        SpriteOverlayBlackBackground.color = Color.black;
        SpriteOverlayBlackBackground.gameObject.SetActive(true);

        GoTweenConfig configFloat = new GoTweenConfig();
        configFloat.colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.0f), false);
        configFloat.setDelay(0.75f);
        configFloat.onComplete(TweenFadeOutOverlayBlackCompleted);

        TweenFadeoutBlack = Go.to(SpriteOverlayBlackBackground, 1, configFloat);
    }

    /// <summary>
    /// Deactivating the overlay at the end stops a fully transparent sprite from being drawn.
    /// </summary>
    public void TweenFadeOutOverlayBlackCompleted(AbstractGoTween tween)
    {
        SpriteOverlayBlackBackground.gameObject.SetActive(false);
    }

    /// <summary>
    /// spatialBlend 0 makes the sound fully 2D. The source is returned so a caller can stop a
    /// looping clip.
    /// </summary>
    public AudioSource PlaySoundClip(AudioClip theSound, bool loop = false)
    {
        AudioSource source = TheSoundCore.GetNextAudioSource();
        source.clip = theSound;
        source.loop = loop;
        source.spatialBlend = 0.0f;
        TheSoundCore.PlaySound(source);

        return source;
    }

    /// <summary>
    /// Wraps the single value under the key "Parameter" and sends it to both analytics services.
    /// </summary>
    public void AnalyticsLogEvent(string name, string parameter)
    {
        FlurryAnalyticsLogEventWithParameters(name, new Dictionary<string, object>() { { "Parameter", parameter } });
        UnityAnalyticsLogEventWithParameters(name, new Dictionary<string, object>() { { "Parameter", parameter } });
    }

    public void AnalyticsLogEventWithParameters(string eventName, Dictionary<string, object> eventParameters)
    {
        FlurryAnalyticsLogEventWithParameters(eventName, eventParameters);
        UnityAnalyticsLogEventWithParameters(eventName, eventParameters);
    }

    /// <summary>
    /// Flurry takes string values, so each value is converted with Convert.ToString. Any exception
    /// is swallowed so analytics never stop the caller.
    /// </summary>
    private void FlurryAnalyticsLogEventWithParameters(string eventName, Dictionary<string, object> eventParameters)
    {
        try
        {
            Dictionary<string, string> dest = new Dictionary<string, string>();
            foreach(var item in eventParameters)
            {
                dest.Add(item.Key, Convert.ToString(item.Value));
            }

            FlurryAnalytics.logEvent(eventName, dest);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A result other than Ok is only logged, and exceptions are swallowed, so event logging cannot
    /// break gameplay.
    /// </summary>
    private void UnityAnalyticsLogEventWithParameters(string eventName, Dictionary<string, object> eventParameters)
    {
        try
        {
            UnityEngine.Analytics.AnalyticsResult analyticsResult = UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParameters);
            if (analyticsResult != UnityEngine.Analytics.AnalyticsResult.Ok)
            {
                Globals.Log("Unity Analytics Failed: " + analyticsResult);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Reapplies the resolution scale and restarts LateStart with false. Only the layout and
    /// anchors are redone, and the resume and panel logic are skipped. The name-based StopCoroutine
    /// matches the name-based start.
    /// </summary>
    public void ResizedWindow()
    {
        Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);
        StopCoroutine("LateStart");
        StartCoroutine("LateStart", false);
        Globals.Log("Resized window.");
    }

    /// <summary>
    /// Acts only when the finished panel is hidden, so repeated calls do not stack. An open puzzle
    /// menu is closed first. newStars needs at least two entries, and either of the first two being
    /// set shows the stars popup.
    /// </summary>
    public void ShowPanelFinished(bool[] newStars, bool setIsTutorialPuzzle)
    {
        if (TheFinishedMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
        {
            if (ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
            {
                ThePuzzleMenuBehaviour.Activate(-1.0f);
            }

            TheFinishedMenuBehaviour.Show(newStars, setIsTutorialPuzzle);

            if (newStars[0] || newStars[1])
            {
                TheStarsBehaviour.Show(true);
            }

            if (NorvitiaAdSystem.Instance != null)
            {
                NorvitiaAdSystem.Instance.ShowBannerAd(true, false);
            }
        }
    }

    void Update()
    {
        UpdateKeys();
        UpdateResize();
    }

    void UpdateResize()
    {
    }

    /// <summary>
    /// After 0.75 s, windowed mode uses 1152x720. Fullscreen uses the last entry in
    /// Screen.resolutions, which Unity lists in ascending order. The layout is then redone through
    /// ResizedWindow.
    /// </summary>
    IEnumerator ThreadWaitFullscreen()
    {
        yield return new WaitForSeconds(0.75f);

        if (Screen.fullScreen == false)
        {
            Screen.SetResolution(1152, 720, false);
        }
        else
        {
            Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length - 1].width, Screen.resolutions[Screen.resolutions.Length - 1].height, true);
        }

        ResizedWindow();
    }

    /// <summary>
    /// Scheduled 5 s after each counted press. Presses 3 s apart quit the app. Presses 6 s apart
    /// only reach a count of 1, because the first reset has already run.
    /// </summary>
    void InvokeResetExitTaps()
    {
        numBackExitTapped = 0;
    }

    void UpdateKeys()
    {
        // Escape is handled in priority order: the message box first, then the open main panel's
        // own back action, then the exit count. Escape does nothing while a game is loading. The
        // back bar handler is used when the bar is visible. Otherwise the main panel is closed
        // through Activate.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (TheMessageBoxBehaviour.IsActive)
            {
                TheMessageBoxBehaviour.ButtonBack();
            }
            else if (CurrentMainPanel != null)
            {
                if (TheLoadingGameBehaviour.IsActive)
                {
                }
                else if (ThePacksBehaviour.IsActive)
                {
                    ThePacksBehaviour.ButtonGoBack();
                }
                else if (TheStartupBehaviour.IsActive)
                {
                    Invoke("InvokeResetExitTaps", 5.0f);

                    numBackExitTapped++;

                    if (numBackExitTapped >= 2)
                    {
                        Application.Quit();
                    }
                }
                else if (TransformPanelBarBackMenu.gameObject.activeSelf && OnPanelBarBackClicked != null)
                {
                    OnPanelBarBackClicked();
                }
                else
                {
                    CurrentMainPanel.Activate(-1.0f);
                }
            }
            else
            {
                // With no main panel open, Escape opens the game menu on PC. Other builds use the
                // double-press exit.
                if (Globals.IsPcBuild())
                {
                    TheGameMenuBehaviour.Activate(-1.0f);
                }
                else
                {
                    Invoke("InvokeResetExitTaps", 5.0f);

                    numBackExitTapped++;

                    if (numBackExitTapped >= 2)
                    {
                        Application.Quit();
                    }
                }
            }
        }

        // Menu and Space open the puzzle menu only when no tutorial or touch message is active and
        // the puzzle menu button is visible.
        if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.Space))
        {
            if (TheTutorial.IsActive == false
                && TheTutorial.TutorialTouchMessage == false
                && GoButtonPuzzleMenu.activeInHierarchy)
            {
                ThePuzzleMenuBehaviour.Activate(-1.0f);
            }
        }
    }
}
