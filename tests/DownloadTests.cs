/*
 * Drives the game's download paths through script commands and checks what ends up on screen, on
 * disk and in the saved options. It covers the background picker in the options panel, with its
 * network, premium and cache rules, and the download managers' queue, retries, cache and bulk
 * progress bar. Each test boots a fresh scene on its own data folder through GameTest. Fetches run
 * in the background, so Settle advances game frames until a condition holds. A cached download
 * sits under Data at the URL's path below the content root, with .bin in place of .jpg.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class DownloadTests : GameTest
{
    /// <summary>
    /// The texture the background object shows. The bundled one has an empty name and is 1024 wide,
    /// while a fetched one is named after its file, as the tests below check.
    /// </summary>
    Texture Bg { get { return Scene.ScDataBackground.inst.materialInsts[0].mainTexture; } }
    /// <summary>
    /// The cache file a fetch of ScBackground-02 leaves behind; if it is absent, that background
    /// was never fetched.
    /// </summary>
    string Bin02 { get { return Data + "/backgrounds/scbackground-02.bin"; } }
    /// <summary>
    /// True when the screen dump holds the localized text of key right after a colon, which is how
    /// label values appear in it. A message is matched whichever label shows it.
    /// </summary>
    static bool Says(string key) { return Shown.Contains(": " + Text(key)); }

    /// <summary>Runs frames while the fetches, which run in the background, come in.</summary>
    static void Settle(Func<bool> done)
    {
        // Checks done before every frame and gives up after 400 rounds: at most about two seconds
        // of sleep and 400 × 0.05 = 20 seconds of game time, after which the assert fails the
        // test.
        for (int i = 0; i < 400 && !done(); i++) { Thread.Sleep(5); Cmd("wait 0.05"); }
        Assert.True(done());
    }

    /// <summary>Nothing asked ScBackground-02 to load: it is not fetched or cached, and the chosen background stays.</summary>
    void NotLoaded()
    {
        Assert.NotSame(Scene.TheOptionsBehaviour.ListBackgroundItems[1], Scene.TheOptionsBehaviour.DownloadingBackgroundItem);
        // One second of game time would give a fetch, had one started, room to write its cache
        // file.
        Cmd("wait 1");
        Assert.False(File.Exists(Bin02));
        Assert.Equal("ScBackground-01", Globals.options.Background);
    }

    /// <summary>A JPEG header of that size: all the engine reads of an image.</summary>
    static byte[] Jpg(int w, int h) { return new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 1, 1, 0x11, 0 }; }

    /// <summary>A content server of the test's own, with these files.</summary>
    string Server(params (string path, byte[] bytes)[] files)
    {
        // The server folder sits inside Data, so Dispose removes it along with the cache.
        string dir = Data + "/server/";
        Directory.CreateDirectory(dir);
        foreach (var f in files) { Directory.CreateDirectory(Path.GetDirectoryName(dir + f.path)); File.WriteAllBytes(dir + f.path, f.bytes); }
        // The directory path ends in a slash, so the file URI keeps it and content paths can be
        // appended straight after it.
        return new Uri(dir).AbsoluteUri;
    }

    [Fact]
    public void StartShowsTheBundledBackgroundAndAnUncachedSavedOneAfterIt()
    {
        Launch();
        // Before any choice is made, the bundled background shows.
        Assert.Equal("", Bg.name);
        Assert.Equal(1024, Bg.width);
        Cmd("send GameMenuBehaviour ButtonOptions", "tap ScBackground-02");
        Settle(() => Bg?.name == "scbackground-02");
        // After quitting and deleting the cached file, a boot that runs a single frame still shows
        // the bundled background first. The saved choice is then fetched again.
        EngineHost.Quit();
        File.Delete(Bin02);
        Scene = SceneBuilder.Boot(Data, frames: 1);
        Assert.Equal("", Bg.name);
        Settle(() => Bg?.name == "scbackground-02");
    }

    [Fact]
    public void ChoosingADownloadableBackgroundOnTheLocalNetworkDownloadsSelectsSavesAndCachesIt()
    {
        Launch();
        Cmd("send GameMenuBehaviour ButtonOptions", "tap ScBackground-02");
        // On the local network the tap starts the fetch without asking.
        Assert.True(Says("background downloading"));
        Settle(() => Says("background finished"));
        var items = Scene.TheOptionsBehaviour.ListBackgroundItems;
        // Once the fetch finishes, tile 1 is current and only its selection marker is on.
        Assert.Same(items[1], Scene.TheOptionsBehaviour.CurrentBackgroundItem);
        Assert.True(items[1].SpriteSelected.gameObject.activeSelf);
        Assert.False(items[0].SpriteSelected.gameObject.activeSelf);
        Assert.True(File.Exists(Bin02));
        // A relaunch keeps the saved choice and loads its texture again.
        EngineHost.Quit();
        Launch();
        Assert.Equal("ScBackground-02", Globals.options.Background);
        Settle(() => Bg?.name == "scbackground-02");
    }

    [Fact]
    public void BackgroundChoiceFollowsTheNetworkThePremiumAndTheCache()
    {
        Launch();
        Cmd("send GameMenuBehaviour ButtonOptions", "tap ScBackground-01");
        // Tapping the bundled tile takes effect at once, and the options panel is no longer shown.
        Assert.DoesNotContain("panel OptionsBehaviour", Shown);
        Cmd("send GameMenuBehaviour ButtonOptions", "tap ScBackground-03");
        // A premium tile asks instead, and confirming opens the packs panel on the premium group.
        Assert.True(Says("background premium"));
        Box.ButtonConfirm();
        Cmd("wait 1");
        Assert.Contains("panel PacksBehaviour", Shown);
        Assert.Equal("premium", Scene.ThePacksBehaviour.CurrentPackDataGroup.ID);

        // Offline, an uncached tile only reports that there is no internet. On carrier data it
        // asks first, and cancelling leaves nothing fetched.
        Cmd("send GameMenuBehaviour ButtonOptions", "net NotReachable", "tap ScBackground-02");
        Assert.True(Says("background no internet"));
        Box.ButtonConfirm();
        Cmd("net ReachableViaCarrierDataNetwork", "tap ScBackground-02");
        Assert.True(Says("background ask download"));
        Box.ButtonCancel();
        NotLoaded();
        // Tapping again and confirming this time fetches the background.
        Cmd("tap ScBackground-02");
        Box.ButtonConfirm();
        Settle(() => Globals.options.Background == "ScBackground-02");

        // Offline, a bundled and a cached one load without a word.
        Cmd("net NotReachable", "send GameMenuBehaviour ButtonOptions", "tap ScBackground-01", "wait 4");
        Assert.Equal("ScBackground-01", Globals.options.Background);
        Cmd("send GameMenuBehaviour ButtonOptions", "tap ScBackground-02");
        Settle(() => Globals.options.Background == "ScBackground-02");
        // No message box was raised for either tile.
        Assert.False(Box.IsActive);
    }

    [Fact]
    public void ABackgroundThatCannotBeFetchedFailsAndTheBundledOneComesBeforeTheServer()
    {
        // The server offers only a 300×200 ScBackground-01, yet the background stays 1024 wide:
        // the bundled copy wins over the server's.
        Launch(content: Server(("backgrounds/scbackground-01.jpg", Jpg(300, 200))));
        Assert.Equal(1024, Bg.width);
        Cmd("send GameMenuBehaviour ButtonOptions", "tap ScBackground-02");
        // ScBackground-02 is absent from the server, so the fetch fails, the choice falls back to
        // ScBackground-01 and nothing is cached.
        Settle(() => Says("background failed"));
        Assert.Equal("ScBackground-01", Globals.options.Background);
        Assert.Same(Scene.TheOptionsBehaviour.ListBackgroundItems[0], Scene.TheOptionsBehaviour.CurrentBackgroundItem);
        Assert.False(File.Exists(Bin02));
    }

    [Fact]
    public void ATileSelectsOnATapNotAfterAMoveAndPremiumTilesAreLockedUntilBought()
    {
        Launch();
        // A tile counts as locked while its lock sprite is active in the hierarchy; tile 2 is the
        // premium one.
        Func<int, bool> locked = i => Scene.TheOptionsBehaviour.ListBackgroundItems[i].SpriteLock.gameObject.activeInHierarchy;
        Cmd("send GameMenuBehaviour ButtonOptions");
        Assert.True(locked(2));
        Assert.False(locked(0) || locked(1));
        StoreStandIn.Approve("premium");
        Scene.TheBuyBehaviour.BuyItem("premium");
        Box.ButtonConfirm();
        Cmd("wait 2", "send GameMenuBehaviour ButtonOptions");
        Assert.False(locked(2));

        // With the camera 1536 pixels high, a 20-unit drag down counts as a move and loads
        // nothing. A 19-unit drag across still counts as a tap and starts the download.
        Scene.CameraGame.pixelHeight = 1536;
        Cmd("drag ScBackground-02 0 20");
        NotLoaded();
        Cmd("drag ScBackground-02 19 0");
        Assert.True(Says("background downloading"));
    }

    [Fact]
    public void TheQueueRunsThreeAtOnceEachUrlOnceAndCachesAsBin()
    {
        Launch();
        var pdm = Scene.ThePacksBehaviour.ThePackDownloadManager;
        string url = Globals.ContentUrl + "puzzles/farmanimals/farmanimals-00";
        // i % 3 + 1 gives 2, 3, 1, 2, 3, so the five preview requests name three URLs. With the
        // three main images the queue holds 6, which shows each URL is queued only once.
        for (int i = 1; i <= 5; i++) pdm.DownloadItem(url + (i % 3 + 1) + "-preview.jpg", null, true, false, false, true);
        for (int i = 1; i <= 3; i++) pdm.DownloadItem(url + i + ".jpg", null, false, false, false, true);
        Assert.Equal(6, pdm.listDownloads.Count);
        Cmd("wait 0.01");
        // One frame later three entries have left the queue, so three fetches run at once.
        Assert.Equal(3, pdm.listDownloads.Count);
        Settle(() => File.Exists(Data + "/puzzles/farmanimals/farmanimals-003.bin"));
        Assert.True(File.Exists(Data + "/puzzles/farmanimals/farmanimals-002-preview.bin"));
    }

    [Fact]
    public void ImagesOfTheWrongSizeAreRetriedThenFailAndACachedFileComesFromTheCache()
    {
        // Every image here is one the game refuses: a 99-wide preview, an 800×800 main and a
        // 1200×600 main all fail below. 1200×1200 is the main size accepted afterwards.
        Launch(content: Server(("a/small.jpg", Jpg(99, 600)), ("a/main.jpg", Jpg(800, 800)), ("a/big.jpg", Jpg(1200, 1200)), ("a/wide.jpg", Jpg(1200, 600))));
        var pdm = Scene.ThePacksBehaviour.ThePackDownloadManager;
        int tries = 0, failed = 0;
        Texture2D got = null;
        foreach (var (name, preview) in new[] { ("small", true), ("main", false), ("wide", false) })
            pdm.DownloadItem(Globals.ContentUrl + "a/" + name + ".jpg", null, preview, false, false, true, false, null, () => failed++, p => tries++, t => got = t);
        Settle(() => failed == 3);
        // The retry callback runs twelve times across the three requests before all three report
        // failure. None of them delivers a texture or leaves a cache file.
        Assert.Equal(12, tries);
        Assert.Null(got);
        Assert.False(File.Exists(Data + "/a/main.bin"));

        pdm.DownloadItem(Globals.ContentUrl + "a/big.jpg", null, false, false, false, true, false, null, null, null, t => got = t);
        Settle(() => got != null);
        Assert.True(File.Exists(Data + "/a/big.bin"));
        got = null;
        File.WriteAllBytes(Data + "/a/cached.bin", Jpg(600, 600));
        // cached.jpg is not on the server, so the 600-wide texture can only come from the .bin
        // written just before.
        pdm.DownloadItem(Globals.ContentUrl + "a/cached.jpg", null, false, false, false, false, false, null, null, null, t => got = t);
        Settle(() => got != null);
        Assert.Equal(600, got.width);
    }

    [Fact]
    public void TexturesGoToTheirPackAndPreviewsOutOfViewAreDropped()
    {
        Launch();
        var packs = Scene.ThePacksBehaviour;
        var pack = packs.FindItemInAnyPackDataGroupList("farmanimals");
        // The list slides in with farmanimals' tile in view, which asks for its preview; then the list scrolls away.
        Cmd("send GameMenuBehaviour ButtonPuzzles");
        Assert.True(pack.ThePackBase.TransformWaiting.gameObject.activeSelf);
        // Scrolled far off, the tile's waiting marker goes away. Back in view, other packs' images
        // load while farmanimals' preview stays unloaded and uncached, so the dropped request is
        // not fetched later.
        packs.TransformList.localPosition = new Vector3(512, 90000, 0);
        Cmd("wait 2");
        Assert.False(pack.ThePackBase.TransformWaiting.gameObject.activeSelf);
        packs.TransformList.localPosition = new Vector3(512, 700, 0);
        Settle(() => packs.FindItemInAnyPackDataGroupList("landscapes").TexturePreview != null && packs.FindItemInAnyPackDataGroupList("wildlife2").TextureFeatured != null);
        Assert.Null(pack.TexturePreview);
        Assert.False(File.Exists(Data + "/puzzles/farmanimals/preview.bin"));

        var animals = pack.ListChildren;
        var pdm = packs.ThePackDownloadManager;
        // With the fifth argument set, the texture lands in TextureRecommended; without it, the
        // child's TextureMain is filled.
        pdm.DownloadItem(animals[0].GetDownloadUrl(), animals[0], false, false, true, false);
        pdm.DownloadItem(animals[1].GetDownloadUrl(), animals[1], false, false, false, false);
        Settle(() => animals[0].TextureRecommended != null && animals[1].TextureMain != null);
        pdm.DownloadItem(animals[2].GetDownloadUrl(), animals[2], false, false, false, false);
        Settle(() => animals[2].TextureMain != null);
        // Loading the third child's main texture cleared the second's, so only the newest main
        // texture stays held.
        Assert.Null(animals[1].TextureMain);
    }

    [Fact]
    public void BulkDownloadsShowTheBarAndCallBackOnceWhenTheQueueEmpties()
    {
        Launch();
        var adm = Scene.TheAutoDownloadManager;
        var pack = Scene.ThePacksBehaviour.FindItemInAnyPackDataGroupList("farmanimals");
        int done = 0;
        adm.DownloadAllItems(pack, false, () => done++);
        // The bar shows at once. The queue starts with the pack preview, then each puzzle's main
        // image followed by its preview: 1 + 3 × 2 = 7 entries for the pack's three puzzles.
        Assert.True(Scene.TransformPanelAutoProgress.gameObject.activeSelf);
        string[] order = { "preview", "farmanimals-001", "farmanimals-001-preview", "farmanimals-002" };
        Assert.Equal(order, adm.listDownloads.Take(4).Select(d => Path.GetFileNameWithoutExtension(d.url)));
        Assert.Equal(7, adm.listDownloads.Count);
        Cmd("wait 0.01");
        Assert.Equal(0.42f, adm.Scrollbar.Value);
        // The callback fires once, when the queue empties; the bar stays up until about a second
        // later.
        Settle(() => done == 1);
        Assert.True(Scene.TransformPanelAutoProgress.gameObject.activeSelf);
        Cmd("wait 1.1");
        Assert.False(Scene.TransformPanelAutoProgress.gameObject.activeSelf);
        Assert.Equal(1, done);
        Settle(() => Directory.GetFiles(Data + "/puzzles/farmanimals").Length == 7);

        // A plain URL list takes the same path: the bar shows again and the callback runs once
        // more, not once per URL.
        adm.DownloadAllUrls(new[] { Globals.ContentUrl + "puzzles/cities/cities-001.jpg", Globals.ContentUrl + "puzzles/cities/preview.jpg" }, () => done++);
        Cmd("wait 0.01");
        Assert.True(Scene.TransformPanelAutoProgress.gameObject.activeSelf);
        Settle(() => done == 2);
        Cmd("wait 2");
        Assert.Equal(2, done);
    }
}
