/*
 * Drives the puzzle-pack screens through the test host: each test calls Launch, sends button, tap
 * and drag commands with Cmd, then checks what is Shown, Logged, stored in Globals.options or
 * written under Data. Pack finds a group by ID in any list, Tile takes a component from the active
 * object with a given name, and Until runs frames until a background condition holds. The nested
 * Server serves the content folder over HTTP on a free loopback port, so a preview can be held at
 * half its bytes until a test opens Gate. Packs, Pack and Tile read the scene that Launch builds,
 * so they are only used after it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PacksTests : GameTest
{
    /// <summary>
    /// Local path of the default content folder; file paths are appended to it by plain
    /// concatenation, so Server and the copy steps read the same files the game loads by default.
    /// </summary>
    static readonly string Content = new Uri(SceneBuilder.DefaultContentUrl()).LocalPath;
    PacksBehaviour Packs { get { return Scene.ThePacksBehaviour; } }
    /// <summary>
    /// Searches every pack list for the ID, so it finds bought, shop and special groups alike.
    /// </summary>
    PackDataGroup Pack(string id) { return Packs.FindItemInAnyPackDataGroupList(id); }

    /// <summary>
    /// Only an active object with exactly this name counts, so an inactive copy with the same name
    /// is skipped; First throws when none is active, which fails the test at once.
    /// </summary>
    static T Tile<T>(string name) where T : Component
    {
        return EngineHost.Objects.First(g => g.name == name && g.activeInHierarchy).GetComponent<T>();
    }

    // Frames until the downloads (real reads in the background) are through.
    static void Until(Func<bool> done)
    {
        // The condition is checked before each frame and the loop stops at a 20-second wall-clock
        // deadline; the 5 ms sleep gives background reads time between frames, and the final
        // assert checks done once more so a timeout fails the test.
        for (var end = DateTime.Now.AddSeconds(20); !done() && DateTime.Now < end; Thread.Sleep(5)) EngineHost.Frame();
        Assert.True(done());
    }

    /// <summary>
    /// Opens the pack list from the game menu and waits a second before the caller's commands, so
    /// taps find tiles that are already laid out.
    /// </summary>
    static void Open(params string[] then)
    {
        Cmd("send GameMenuBehaviour ButtonPuzzles", "wait 1");
        Cmd(then);
    }

    /// <summary>
    /// If a pack is still open, going back first puts the pack tiles on screen, so the pack tile
    /// can be tapped by name before the puzzle tile.
    /// </summary>
    void Play(string pack, string id)
    {
        Cmd("send SceneMain ButtonPuzzles", "wait 1");
        if (Packs.CurrentPackDataGroup != null) Cmd("send PacksBehaviour ButtonGoBack");
        Cmd("tap " + pack, "tap " + id, "wait 1");
    }

    [Fact]
    public void CatalogMakesEachPackWithNumberedPuzzles()
    {
        Launch();
        Open("tap landscapes");
        Assert.Contains("text LabelProgress: 4 " + Text("puzzles"), Shown);
        // Headers are the pack ID, a dash and a zero-padded number, so puzzles 1 to 4 read
        // landscapes-001 to landscapes-004.
        for (int i = 1; i <= 4; i++) Assert.Contains("text LabelHeader: landscapes-00" + i, Shown);
        Assert.False(Logged("ERROR"));
    }

    [Fact]
    public void BadOrDuplicateIdsLogErrorsExceptAllowedCodes()
    {
        Launch();
        // The constructor checks the IDs and logs in the form "ID (name)": "x1" has a digit,
        // "land" repeats a code already used and 1 repeats a number. Only three errors are
        // expected, so the "10"/92 pair, repeated in both code and number, logs nothing.
        new PackDataGroup("a", "x1", 90, "", 0, false);
        new PackDataGroup("b", "land", 91, "", 0, false);
        new PackDataGroup("c", "cc", 1, "", 0, false);
        new PackDataGroup("d", "10", 92, "", 0, false);
        new PackDataGroup("e", "10", 92, "", 0, false);
        Assert.Equal(new[] { "ERROR: ID can't contain number: x1 (a)", "ERROR: Duplicate Code ID: land (b)", "ERROR: Duplicate Num ID: 1 (c)" },
            EngineHost.LogLines.Where(l => l.StartsWith("ERROR")));
    }

    [Fact]
    public void APuzzleTappedInItsPackStartsAndIsRecorded()
    {
        Launch();
        Open("tap landscapes", "tap landscapes-002");
        Assert.Equal(Puzzle.PUZZLE_STATE.PLAYING, Scene.ThePuzzle.PuzzleState);
        Assert.Equal("landscapes-002", Scene.ThePuzzle.CurrentItem.ID);
        // InProgress ends each ID with a pipe while PreviousProgress holds the bare last ID, so
        // the joined text is the ID twice around one pipe.
        Assert.Equal("landscapes-002|landscapes-002", Globals.options.InProgress + Globals.options.PreviousProgress);
    }

    [Fact]
    public void MovesCancelTapsByTileKindAndBackReturns()
    {
        Launch();
        // Drags cancel a tap at 20 units or more: a 20-unit vertical move cancels the plain tile,
        // and a 20-unit horizontal move cancels the featured banner. The plain tile still opens
        // after a 30-unit horizontal and 19-unit vertical move.
        Open("drag landscapes 0 -20", "drag featured-wildlife2 20 0");
        Assert.Null(Packs.CurrentPackDataGroup);
        Cmd("drag landscapes 30 19");
        Assert.Equal("landscapes", Packs.CurrentPackDataGroup.ID);
        Cmd("send PacksBehaviour ButtonGoBack");
        Assert.Null(Packs.CurrentPackDataGroup);
        // Twice the pixels per unit: 39 pixels are under 20 units.
        Scene.CameraGame.pixelHeight = 1536;
        Cmd("drag featured-wildlife2 0 39");
        Assert.Equal("wildlife2", Packs.CurrentPackDataGroup.ID);
        // Back from the shop to the top list: Shop shows the shop again.
        Cmd("send GameMenuBehaviour ButtonShop", "send PacksBehaviour ButtonGoBack", "send GameMenuBehaviour ButtonShop");
        // From the shop, back and Shop again, the current group is the shop group itself, not the
        // top list.
        Assert.Same(Packs.ShopPackDataGroup, Packs.CurrentPackDataGroup);
    }

    [Fact]
    public void PreviewsSpinWithTheBarFollowingTheDownloadThenShow()
    {
        using var server = new Server { Hold = "/landscapes/preview" };
        // Closing the gate makes the handler for the landscapes preview stop after half its bytes.
        server.Gate.Reset();
        Launch(content: server.Url);
        Open();
        var tile = Tile<PackBase>("landscapes");
        var banner = Tile<PackFeaturedGroup>("featured-wildlife2");
        // The progress sprite must reach half the background's width, matching the half file the
        // server sent; Round absorbs float error in the width.
        Until(() => tile.GoDownload.activeSelf && Math.Round(tile.SpriteDownloadProgress.dimensions.x) == tile.SpriteDownloadBackground.dimensions.x / 2);
        // A nonzero z angle shows the waiting spinner has turned while the bytes are held.
        Assert.True(tile.TransformWaiting.gameObject.activeSelf && tile.TransformWaiting.localEulerAngles.z != 0);
        server.Gate.Set();
        Until(() => tile.SpritePreview.material.mainTexture != null && banner.SpritePreview.material.mainTexture != null);
        Assert.False(tile.GoDownload.activeSelf || tile.TransformWaiting.gameObject.activeSelf || tile.SpriteBlack.activeSelf);
        Assert.Equal(new[] { 25.6f, 60f }, new[] { tile, banner }.Select(t => t.SpritePreview.transform.localScale.x));
        Assert.Equal("Wildlife $1.99", banner.LabelHeader.text + " " + banner.LabelPrice.text);
    }

    [Fact]
    public void FailedPreviewsShowTheMarkerAndShowPriceOffNoPrice()
    {
        Launch(content: "file:///nonexistent/");
        Open();
        var tile = Tile<PackBase>("featured-wildlife2");
        Until(() => tile.SpriteFailed.activeSelf);
        Assert.False(tile.TransformWaiting.gameObject.activeSelf || tile.SpritePreview.gameObject.activeSelf);
        // With the content back, the list shown again asks for the failed preview again.
        Globals.ContentUrl = SceneBuilder.DefaultContentUrl();
        Open("send GameMenuBehaviour ButtonPuzzles", "wait 1");
        Until(() => Tile<PackFeaturedGroup>("featured-wildlife2").SpritePreview.material.mainTexture != null);

        Launch();
        // ShowPrice is set after Launch and before Open, so the banner is built without a price.
        Pack("wildlife2").ShowPrice = false;
        Open();
        var banner = Tile<PackFeaturedGroup>("featured-wildlife2");
        Until(() => banner.SpritePreview.material.mainTexture != null);
        // The header is still shown, while the price and its shadow are both empty.
        Assert.Equal("Wildlife|", banner.LabelHeader.text + "|" + banner.LabelPrice.text + banner.LabelPriceShadow.text);
    }

    [Fact]
    public void HdScreensAskForTwoTimesImages()
    {
        using var server = new Server();
        Launch(content: server.Url);
        string today = Globals.GetTodaysDateAsInt().ToString();
        // A "date;title" line makes a daily puzzle for today, so its image is requested too.
        Cmd("send PacksBehaviour ProcessTextFileDaily " + today + ";Dawn");
        // At 1536 pixels high the screen counts as HD once ResizedWindow runs, and images are
        // asked for with "-2x".
        Scene.CameraGame.pixelHeight = 1536;
        // Paths are checked against everything the server was asked for; Server strips "-2x", so
        // the plain image answers the request.
        Func<string, bool> asked = path => server.Asked.Contains("/puzzles/" + path + "-2x.jpg");
        Cmd("send SceneMain ResizedWindow", "send GameMenuBehaviour ButtonPuzzles");
        Until(() => asked("wildlife2/featured") && asked("daily/" + today));
        // Shop previews are only requested once the shop is opened.
        Cmd("tap shop");
        Until(() => asked("famouslandmarks/preview"));
    }

    [Fact]
    public void DeletingProgressClearsItAndScrollsToTheTop()
    {
        Launch();
        Play("landscapes", "landscapes-002");
        Cmd("send SceneMain ButtonPuzzles");
        // A nonzero scroll position shows that deleting one puzzle's progress scrolls back to the
        // top.
        Packs.lastScrollPosition = 0.5f;
        Cmd("send landscapes-002 ButtonDelete");
        Box.ButtonConfirm();
        Assert.Equal("", Globals.options.InProgress + Globals.options.PreviousProgress);
        Assert.DoesNotContain(Text("inprogress"), Shown);
        Assert.Equal(0f, Packs.lastScrollPosition);
    }

    [Fact]
    public void DeletingACustomPuzzleRemovesItsFilesOnYesOnly()
    {
        Launch();
        // The preview name comes from Replace, so "photo.jpg" becomes "photo-preview.jpg".
        string photo = NorvitiaImagePicker.GetCustomFolder() + "photo.jpg", preview = photo.Replace(".jpg", "-preview.jpg");
        File.Copy(Content + "puzzles/zen/zen-001.jpg", photo);
        File.Copy(Content + "puzzles/zen/zen-001-preview.jpg", preview);
        Play("customphotos", "photo");
        Cmd("send SceneMain ButtonPuzzles");
        Cmd("send photo ButtonDeletePuzzle");
        // Cancel keeps both files and leaves "photo|" in progress.
        Box.ButtonCancel();
        Assert.True(File.Exists(photo) && File.Exists(preview));
        Assert.Equal("photo|", Globals.options.InProgress);
        // The download manager's cached copies of the photo and its preview go with it.
        Func<int> cached = () => Directory.GetFiles(Data, "photo*.bin", SearchOption.AllDirectories).Length;
        // Waits for both cached copies, photo and preview, so the confirmed delete has two files
        // to remove.
        Until(() => cached() == 2);
        Cmd("send photo ButtonDeletePuzzle");
        Box.ButtonConfirm();
        Assert.False(File.Exists(photo) || File.Exists(preview));
        Assert.Equal(0, cached());
        Assert.Equal("", Globals.options.InProgress);
    }

    [Fact]
    public void EditShowsDeleteButtonsAndDeleteAllKeepsTheScroll()
    {
        Launch();
        Play("landscapes", "landscapes-002");
        Play("farmanimals", "farmanimals-001");
        // A saved game for this puzzle, which delete all must remove along with the progress.
        PlayerPrefs.SetString("s.p.farmanimals-001", "saved");
        // Back to the top list, then into the in-progress group, where both tiles are listed.
        Cmd("send SceneMain ButtonPuzzles", "wait 1", "send PacksBehaviour ButtonGoBack", "tap inprogress");
        var tiles = new[] { Tile<PackItem>("landscapes-002"), Tile<PackItem>("farmanimals-001") };
        Assert.DoesNotContain(tiles, t => t.GoButtonDelete.activeSelf);
        Assert.Contains("text LabelButtonEdit: " + Text("EDIT"), Shown);
        Cmd("send PackProgressHeader ButtonEdit");
        Assert.All(tiles, t => Assert.True(t.GoButtonDelete.activeSelf));
        Assert.True(Tile<PackProgressHeader>("header").GoButtonDeleteAll.activeSelf);
        Assert.Contains("text LabelButtonEdit: " + Text("DONE"), Shown);
        Packs.lastScrollPosition = 0.5f;
        Cmd("send PackProgressHeader ButtonDeleteAll");
        Box.ButtonConfirm();
        Assert.Equal("", Globals.options.InProgress);
        Assert.False(PlayerPrefs.HasKey("s.p.farmanimals-001"));
        Assert.DoesNotContain("farmanimals-001", Shown);
        // Unlike deleting a single puzzle, delete all leaves the scroll position where it was.
        Assert.Equal(0.5f, Packs.lastScrollPosition);
    }

    [Fact]
    public void BoughtNewAndShownSurviveARestart()
    {
        Launch();
        // The purchase of zen is approved before the buy is tapped, so the confirm completes it.
        StoreStandIn.Approve("zen");
        Cmd("send GameMenuBehaviour ButtonShop", "wait 1", "tap zen", "send PackGroupHeader ButtonBuy", "wait 1");
        Box.ButtonConfirm();
        // Quit saves, so bought and NEW states are read back at the next Launch.
        EngineHost.Quit();
        Launch();
        Open();
        Assert.Contains("text LabelHeader: Horizons\ntext LabelBanner: NEW\ntext LabelHeader: Zen\ntext LabelBanner: NEW", Shown);
        // Opening Horizons marks it as seen, so after the next restart only Zen keeps its NEW
        // banner.
        Cmd("tap horizons");
        EngineHost.Quit();
        Launch();
        Open();
        // Only bought packs are listed above the shop.
        Assert.Contains("text LabelHeader: Horizons\ntext LabelHeader: Zen\ntext LabelBanner: NEW\ntext LabelHeader: Shop", Shown);
    }

    [Fact]
    public void CloudLoadKeepsCloudPurchasesAndDeleteFolderEmptiesTheCache()
    {
        Launch();
        // The device's save says "not bought" (0;0;1), the cloud's "bought".
        CloudKeyValueStore.SetString("s.g.zen", "1;0;1");
        // Load(true) reads the cloud values, and zen ends up bought; wildlife2, set in neither,
        // stays unbought.
        Globals.savegame.Load(true);
        Assert.True(Pack("zen").IsBought);
        Assert.False(Pack("wildlife2").IsBought);

        Open();
        string folder = Path.Combine(Data, "puzzles", "landscapes");
        // Waits until the landscapes preview has been cached as preview.bin, so the folder exists
        // before it is deleted.
        Until(() => File.Exists(Path.Combine(folder, "preview.bin")));
        Pack("landscapes").DeleteFolder();
        Assert.False(Directory.Exists(folder));
    }

    [Fact]
    public void DailiesGiveTodaysPuzzleAndStartRemovesOlderImages()
    {
        Launch();
        string today = Globals.GetTodaysDateAsInt().ToString(), dir = Path.Combine(Data, "puzzles", "daily");
        // Dailies are "date;title" lines: one for an old day and one for today.
        Globals.options.CurrentCustomDailys = "20200101;Old\n" + today + ";Dawn lighthouse\n";
        Directory.CreateDirectory(dir);
        // Empty files are enough; only their names matter to the start-up cleanup.
        foreach (var name in new[] { "20200101.bin", "20200101-preview.bin", today + "-preview.bin" }) File.WriteAllText(Path.Combine(dir, name), "");
        EngineHost.Quit();
        Launch();
        // The restart removed both files of the old day and kept today's preview.
        Assert.Equal(new[] { today + "-preview.bin" }, Directory.GetFiles(dir).Select(Path.GetFileName));
        Open();
        Assert.Contains("text LabelHeader: Dawn lighthouse", Shown);
        Cmd("tap daily", "tap " + today);
        Assert.Equal(today, Scene.ThePuzzle.CurrentItem.ID);
    }

    // The content over HTTP: half a file, the rest when Gate opens if the path holds Hold; "-2x" as the plain file.
    sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Every requested path in order of arrival; handler tasks add to it while the test thread
        /// reads it, hence a concurrent queue.
        /// </summary>
        public readonly ConcurrentQueue<string> Asked = new ConcurrentQueue<string>();
        /// <summary>
        /// Starts open, so no request waits unless a test calls Reset.
        /// </summary>
        public readonly ManualResetEventSlim Gate = new ManualResetEventSlim(true);
        public readonly string Url;
        /// <summary>
        /// The default "?" never appears in an AbsolutePath, which excludes the query, so by
        /// default no request is held.
        /// </summary>
        public string Hold = "?";

        public Server()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so HttpListener can
            // bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // Each request is served on its own task, so a request held at the gate does not block
            // the others.
            Task.Run(async () => { while (true) { var c = await listener.GetContextAsync(); _ = Task.Run(() => Serve(c)); } });
        }

        void Serve(HttpListenerContext c)
        {
            // Removing "-2x" maps "/puzzles/x/featured-2x.jpg" to the plain "featured.jpg" under
            // Content.
            string path = c.Request.Url.AbsolutePath, file = Content + path.Replace("-2x", "");
            Asked.Enqueue(path);
            var s = c.Response.OutputStream;
            if (File.Exists(file))
            {
                var b = File.ReadAllBytes(file);
                // The full length is declared before any bytes, so the client can measure progress
                // against the whole file.
                c.Response.ContentLength64 = b.Length;
                // Sends the first half; for 1001 bytes that is 500 now and 501 after the gate.
                s.Write(b, 0, b.Length / 2);
                s.Flush();
                // Only this handler's thread waits; other requests carry on.
                if (path.Contains(Hold)) Gate.Wait();
                s.Write(b, b.Length / 2, b.Length - b.Length / 2);
            }
            else c.Response.StatusCode = 404;
            c.Response.Close();
        }

        public void Dispose()
        {
            // Opening the gate first lets a held handler finish writing before the listener
            // closes.
            Gate.Set();
            listener.Close();
        }
    }
}
