using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the scene Unity would load for the game: an object for each field SceneMain, the panels and the tiles
/// use (made and wired by reflection), the options rows, the background items and the managers; then wakes it.
/// The host and the tests both start the game through Boot.
/// </summary>
public static class SceneBuilder
{
    /// <summary>The message each options toggle sends, as the scene's toggle controls are set up.</summary>
    public static readonly Dictionary<string, string> ToggleMessages = new Dictionary<string, string>
    {
        { "ToggleFullscreen", "CheckedFullscreen" }, { "TogglePieceShadow", "OnTogglePieceShadow" },
        { "ToggleLargePuzzleArea", "CheckedPuzzleArea" },
    };

    static readonly string[] Checkboxes = { "Fullscreen", "GameCenter", "PuzzlePreview", "PieceShadow", "Time", "Notifications", "OrganizedScatter", "LargePuzzleArea" };
    static Dictionary<Type, Component> shared;

    /// <summary>The content folder in stubs/, as a file:// URL.</summary>
    public static string DefaultContentUrl()
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "stubs", "content")))
                    return new Uri(Path.Combine(dir.FullName, "stubs", "content") + "/").AbsoluteUri;
        return string.Empty;
    }

    /// <summary>Starts the game as a new process would: a fresh scene, Awake/OnEnable/Start and the first frames.</summary>
    public static SceneMain Boot(string dataPath, NorvitiaPlatform.PlatformType platform = NorvitiaPlatform.PlatformType.GooglePlay, string contentUrl = null, int frames = 6)
    {
        EngineHost.Reset();
        ResetStatics();
        Application.persistentDataPath = dataPath;
        // The device has the store of the build's platform (on PC and Web the game starts none).
        UnityEngine.Purchasing.StoreStandIn.StoreName = platform switch
        {
            NorvitiaPlatform.PlatformType.Amazon => UnityEngine.Purchasing.AmazonApps.Name,
            NorvitiaPlatform.PlatformType.AppStore => UnityEngine.Purchasing.AppleAppStore.Name,
            NorvitiaPlatform.PlatformType.MacAppStore => UnityEngine.Purchasing.MacAppStore.Name,
            _ => UnityEngine.Purchasing.GooglePlay.Name,
        };
        Globals.ContentUrl = contentUrl ?? DefaultContentUrl();
        SceneMain scene = null;
        EngineHost.Load(() => scene = Build(platform));
        for (int i = 0; i < frames; i++) EngineHost.Frame();
        return scene;
    }

    /// <summary>The game's static state starts anew in a new process.</summary>
    static void ResetStatics()
    {
        Globals.options = new Options();
        Globals.savegame = null;
        Globals.textManager = new TextManager();
        Globals.gameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
        Globals.ScheduledCloudLoad = false;
        Globals.GotCrashedCustomPhoto = string.Empty;
        Globals.ListGuiAnchor.Clear();
        PacksBehaviour.CODE_IDS = string.Empty;
        PacksBehaviour.NUM_IDS = string.Empty;
        typeof(NorvitiaIapSystem).GetField("s_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(AssetBundleManager).GetField("downloads", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new Dictionary<string, WWW>());
    }

    static SceneMain Build(NorvitiaPlatform.PlatformType platform)
    {
        shared = new Dictionary<Type, Component>();
        var scene = new GameObject("SceneMain").AddComponent<SceneMain>();
        new GameObject("NorvitiaPlatform").AddComponent<NorvitiaPlatform>().Platform = platform;
        new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
        new GameObject("NorvitiaUnityAnalytics").AddComponent<NorvitiaUnityAnalytics>();

        // The game's own behaviours that SceneMain holds are one each; every panel sits on its panel transform.
        foreach (var f in Fields(scene).Where(f => typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && IsGameType(f.FieldType) && !f.FieldType.IsAbstract))
        {
            var panelField = typeof(SceneMain).GetField("TransformPanel" + PanelName(f.FieldType));
            var go = new GameObject(panelField != null ? panelField.Name.Substring("Transform".Length) : f.FieldType.Name);
            var c = go.AddComponent(f.FieldType);
            shared[f.FieldType] = c;
            f.SetValue(scene, c);
            if (panelField != null)
            {
                panelField.SetValue(scene, go.transform);
                go.SetActive(false);
            }
        }
        var packs = scene.ThePacksBehaviour;
        packs.ThePackDownloadManager = new GameObject("PackDownloadManager").AddComponent<PackDownloadManager>();
        // The music plays on the music player's own audio source.
        scene.TheMusicPlayer.gameObject.AddComponent<AudioSource>();
        BuildOptionsRows(scene.TheOptionsBehaviour);
        Wire(scene);
        foreach (var c in shared.Values.ToList()) Wire(c);
        foreach (var c in scene.TheOptionsBehaviour.TransformContents.GetComponentsInChildren<MonoBehaviour>().Where(c => IsGameType(c.GetType()))) Wire(c);
        foreach (var b in scene.TheOptionsBehaviour.ListBackgroundItems) { b.SpriteLock.SetSprite("lock"); b.SpriteSelected.SetSprite("selected"); }
        scene.TheAutoDownloadManager.Scrollbar.transform.SetParent(scene.TransformPanelAutoProgress);

        scene.tk2dCameraGame.ScreenExtents = new Rect(0, 0, 1024, 768);
        foreach (var sprite in new[] { scene.SpriteBackground, scene.SpriteUiBackground, scene.SpriteLoadingBackground })
        {
            sprite.SetSprite(sprite.name);
            sprite.CurrentSprite.boundsSize = new Vector3(1024, 768, 0);
        }
        // The waiting overlay holds its text and spinner, and waits hidden.
        var buy = scene.TheBuyBehaviour;
        foreach (var c in new Component[] { buy.LabelWaiting, buy.SpriteWaiting, buy.TransformSpriteWaiting }) c.transform.SetParent(buy.PanelWaiting.transform);
        foreach (var go in new[] { buy.PanelWaiting, scene.TransformPanelBarBackMenu.gameObject, scene.TransformPanelAutoProgress.gameObject, scene.GoButtonPuzzleMenu, scene.GoTutorialPuzzleMenu, scene.GoUiBackground })
            go.SetActive(false);
        // The list's top sits near the top of the screen; the tile templates wait hidden, their spinners and marks off.
        packs.TransformList.localPosition = new Vector3(512, 700, 0);
        foreach (var f in Fields(packs).Where(f => f.Name.StartsWith("Template")))
        {
            var template = (Component)f.GetValue(packs);
            template.gameObject.SetActive(false);
            if (template is PackBase tile)
                foreach (var go in new[] { tile.TransformWaiting.gameObject, tile.SpriteFailed, tile.GoDownload }) go.SetActive(false);
        }
        return scene;
    }

    /// <summary>Options rows under TransformContents: a row a setting, the checkbox rows with their toggles,
    /// the piece sets and the three backgrounds (01 bundled, 02 downloadable, 03 premium).</summary>
    static void BuildOptionsRows(OptionsBehaviour options)
    {
        options.TransformContents = Child(options, "Contents").transform;
        int n = 0;
        GameObject Row(string name) => Child(options.TransformContents, (++n).ToString("00") + " " + name).gameObject;
        options.ScollBarMusic = Child(Row("Music").transform, "ScollBarMusic").AddComponent<tk2dUIScrollbar>();
        options.ScollBarSound = Child(Row("Sound").transform, "ScollBarSound").AddComponent<tk2dUIScrollbar>();
        Row("Language");
        Row("Sort");
        foreach (var name in Checkboxes)
        {
            var row = Row(name);
            var box = Child(row.transform, "Checkbox" + name);
            box.AddComponent<tk2dSprite>().CurrentSprite.boundsSize = new Vector3(40, 40, 0);
            typeof(OptionsBehaviour).GetField("ItemCheckbox" + name).SetValue(options, box.AddComponent<tk2dUIItem>());
            typeof(OptionsBehaviour).GetField("ColliderCheckbox" + name).SetValue(options, box.AddComponent<BoxCollider>());
            typeof(OptionsBehaviour).GetField("Toggle" + name).SetValue(options, box.AddComponent<tk2dUIToggleControl>());
            typeof(OptionsBehaviour).GetField("GoItem" + name)?.SetValue(options, row);
        }
        var pieceSets = Row("PieceSet").transform;
        for (int i = 0; i < 3; i++)
        {
            var item = Child(pieceSets, "PieceSet" + i).AddComponent<PieceSetItem>();
            item.PieceSet = i;
        }
        var backgrounds = Row("Background").transform;
        options.ListBackgroundItems = new List<BackgroundItem>();
        for (int i = 1; i <= 3; i++)
        {
            var go = Child(backgrounds, "ScBackground-0" + i);
            var item = go.AddComponent<BackgroundItem>();
            item.Background = go.name;
            item.IsPremium = i == 3;
            item.uiItem = go.AddComponent<tk2dUIItem>();
            options.ListBackgroundItems.Add(item);
        }
        foreach (var name in new[] { "DownloadPuzzles", "ResetPuzzles" }) Row(name);
        options.GoItemRestorePurchases = Row("RestorePurchases");
        foreach (var name in new[] { "Credits", "Help", "MoreGames" }) Row(name);
        foreach (Transform row in options.TransformContents) row.gameObject.AddComponent<OptionsItem>();
    }

    /// <summary>Gives every empty public field of a scene type an object of its own, named after the field,
    /// under the component's object; the game's shared behaviours are used where a field asks for one. A field
    /// for a chosen piece set or background stays empty: it points at one of the rows' items once one is chosen.</summary>
    static void Wire(Component owner)
    {
        foreach (var f in Fields(owner).Where(f => f.FieldType != typeof(PieceSetItem) && f.FieldType != typeof(BackgroundItem) && (f.GetValue(owner) == null || (f.GetValue(owner) is UnityEngine.Object o && !o))))
        {
            var t = f.FieldType;
            if (t == typeof(GameObject)) f.SetValue(owner, Child(owner, f.Name));
            else if (t == typeof(Transform)) f.SetValue(owner, Child(owner, f.Name).transform);
            else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
            {
                if (shared.TryGetValue(t, out var one)) { f.SetValue(owner, one); continue; }
                var c = Child(owner, f.Name).AddComponent(t);
                f.SetValue(owner, c);
                Wire(c);
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && !typeof(Texture).IsAssignableFrom(t))
            {
                var asset = (UnityEngine.Object)Activator.CreateInstance(t);
                asset.name = f.Name;
                f.SetValue(owner, asset);
            }
        }
    }

    static IEnumerable<FieldInfo> Fields(Component c)
    {
        return c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(f => IsGameType(f.DeclaringType) && f.GetCustomAttribute<HideInInspector>() == null && !typeof(Delegate).IsAssignableFrom(f.FieldType));
    }

    static bool IsGameType(Type t) { return t.Namespace == null && !t.Name.StartsWith("tk2d"); }

    static string PanelName(Type t)
    {
        var map = new Dictionary<string, string>
        {
            { "PacksBehaviour", "MainPacks" }, { "OptionsBehaviour", "MainOptions" }, { "GoalList", "MainGoals" },
            { "CreditsBehaviour", "MainCredits" }, { "HelpBehaviour", "MainHelp" }, { "LoadingGameBehaviour", "MainLoadingGame" },
            { "ShareListBehaviour", "MainShare" }, { "StartupBehaviour", "MainStartup" }, { "GameMenuBehaviour", "BarGameMenu" },
            { "PuzzleMenuBehaviour", "BarPuzzleMenu" }, { "FinishedMenuBehaviour", "BarFinishedMenu" }, { "MessageBoxBehaviour", "MessageBox" },
            { "PopupMessageBehaviour", "PopupMessage" }, { "PopupProgressBehaviour", "PopupProgress" }, { "StarsBehaviour", "Stars" },
            { "NorvitiaAdBanner", "NorvitiaAdBanner" }, { "NorvitiaAdInterstitial", "NorvitiaAdInterstitial" },
        };
        return map.TryGetValue(t.Name, out var name) ? name : t.Name;
    }

    static GameObject Child(Component parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }
}
