/*
 * Covers in-app purchases: each test sets the store's answers for a product with StoreStandIn
 * (approve, cancel, price, receipt, failed restore), buys a pack from the shop with Buy and checks
 * messages, options and log lines. A Buy without Approve is declined, so it exercises the refusal
 * path. Launch may be called again within a test to start over on the saved data and check what
 * persisted; Application.platform and the platform passed to Launch choose which store rules
 * apply.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using P = NorvitiaPlatform.PlatformType;

public class ShopTests : GameTest
{
    /// <summary>
    /// Opens the shop, taps the pack and presses buy on its header; the caller confirms any message
    /// box.
    /// </summary>
    void Buy(string pack) { Cmd("send GameMenuBehaviour ButtonShop", "tap " + pack, "send PackGroupHeader ButtonBuy"); }

    PackDataGroup Pack(string id) { return Scene.ThePacksBehaviour.FindItemInAnyPackDataGroupList(id); }

    /// <summary>
    /// Counts matching log lines, for messages that must appear a set number of times.
    /// </summary>
    static int Count(string text) { return EngineHost.LogLines.Count(l => l.Contains(text)); }

    [Fact]
    public void StoreStartsWithThePlatformsStoreIdsButNotOnPcAndWeb()
    {
        // Each platform's store IDs for zen and premium; the App Store keeps the bare "zen" but
        // not the bare "premium".
        foreach (var (platform, zen, premium) in new[] {
            (P.Amazon, "com.norvitia.android.jigsawpuzzleepic.zen", "com.norvitia.android.jigsawpuzzleepic.premium"),
            (P.MacAppStore, "com.norvitia.mac.jigsawpuzzleepic.pack.zen", "com.norvitia.mac.jigsawpuzzleepic.pack.premium"),
            (P.AppStore, "zen", "com.norvitia.ios.jigsawpuzzleepic.premium"),
            (P.GooglePlay, "zen", "premium") })
        {
            Launch(platform);
            // The store starts with all 178 products, whatever the platform.
            Assert.True(Logged("Store: initialized on ") && Logged(" with 178 products"));
            Buy("zen");
            // The decline message is dismissed before going back to buy premium.
            Box.ButtonConfirm();
            Cmd("send PacksBehaviour ButtonGoBack", "tap shop", "tap premium", "send PackGroupHeader ButtonBuy");
            Assert.True(Logged("purchase of " + zen + " declined") && Logged("purchase of " + premium + " declined"), platform.ToString());
        }
        // PC and Web never start the store.
        foreach (var platform in new[] { P.PC, P.Web })
        {
            Launch(platform);
            Assert.False(Logged("Store: initialized"));
        }
    }

    [Fact]
    public void NoStoreProductIsFreeAndOnlyTheStoreGrantsAPurchase()
    {
        Launch();
        // The game joins the store's products to the catalog by id: a store price lands on each pack the store sells.
        foreach (var pack in Scene.ThePacksBehaviour.ListPackData) StoreStandIn.SetPrice(pack.ID, "$9");
        // The relaunch reads the prices set before it.
        Launch();
        var sold = Scene.ThePacksBehaviour.ListPackData.Where(p => p.Price == "$9").ToList();
        Assert.Contains(Pack("zen"), sold);
        // A store price alone marks no pack as bought, and a puzzle of unbought zen does not
        // start.
        Assert.DoesNotContain(sold, p => p.IsBought);
        Cmd("send GameMenuBehaviour ButtonShop", "tap zen", "tap zen-001");
        Assert.Equal(Puzzle.PUZZLE_STATE.NONE, Scene.ThePuzzle.PuzzleState);

        Cmd("send BuyBehaviour BuyItem zen", "send MessageBoxBehaviour ButtonConfirm");
        // A success message sent by hand throws instead of granting the pack; after a relaunch
        // nothing is bought and KulFyr is still false.
        Assert.Throws<ArgumentException>(() => Cmd("send BuyBehaviour PurchaseWasSuccessful false"));
        Launch();
        Assert.Equal("", Globals.options.BoughtPacks);
        Assert.False(Globals.options.KulFyr || Pack("zen").IsBought);
    }

    [Fact]
    public void RefusedPurchaseShowsTheReasonClearsTheOverlayAndCanBeRetried()
    {
        Launch();
        Buy("zen");
        // The decline reason follows the failure text; the waiting label is back to "please wait"
        // and its panel hidden.
        Assert.Contains(Text("PURCHASE FAILED") + " PaymentDeclined", Shown);
        Assert.Equal(Text("please wait"), Scene.TheBuyBehaviour.LabelWaiting.text);
        Assert.False(Scene.TheBuyBehaviour.PanelWaiting.activeSelf);
        Box.ButtonConfirm();
        Cmd("send PackGroupHeader ButtonBuy");
        // After the box is dismissed the buy can be tried again and reaches the store a second
        // time.
        Assert.Equal(2, Count("Store: purchase of zen declined"));
        Assert.True(Box.IsActive);
    }

    [Fact]
    public void OfflineCancelledAndUnstartedPurchases()
    {
        Launch();
        // Offline, the buy shows the internet message and never logs an attempt.
        Cmd("net NotReachable");
        Buy("zen");
        Assert.Contains(Text("internet unavailable"), Shown);
        Assert.False(Logged("Attempting purchase."));
        Box.ButtonConfirm();
        // Nothing was left pending: the next tap online reaches the store; a cancel shows nothing.
        StoreStandIn.CancelNext("zen");
        Cmd("net ReachableViaLocalAreaNetwork", "send PackGroupHeader ButtonBuy");
        Assert.True(Logged("purchase of zen cancelled"));
        Assert.False(Box.IsActive);
        Assert.False(Scene.TheBuyBehaviour.PanelWaiting.activeSelf);

        // On PC each tap logs an attempt and then shows the account message, so two taps log two
        // attempts.
        Launch(P.PC);
        Buy("zen");
        Assert.Contains(Text("purchase failed") + " Check that your App Store account is working", Shown);
        Box.ButtonConfirm();
        Cmd("send PackGroupHeader ButtonBuy");
        Assert.Equal(2, Count("Attempting purchase."));
    }

    [Fact]
    public void ApprovedPurchaseUnlocksThePackForGood()
    {
        Launch();
        var packs = Scene.ThePacksBehaviour;
        // The shop group starts with four packs and KulKar false.
        Assert.Equal(4, packs.ShopPackDataGroup.ListChildren.Count);
        Assert.False(Globals.options.KulKar);

        StoreStandIn.Approve("wildlife2");
        Buy("wildlife2");
        Assert.True(Pack("wildlife2").IsBought);
        // Bought IDs are stored with a pipe after each, and the pack leaves the featured and
        // recommended lists.
        Assert.Equal("wildlife2|", Globals.options.BoughtPacks);
        Assert.DoesNotContain(Pack("wildlife2"), packs.ListFeaturedPackData);
        Assert.DoesNotContain(Pack("wildlife2"), packs.ListRecommendedPackData);
        Assert.Contains(Text("thanks for your purchase"), Shown);
        Assert.True(Logged("SoundStar") && Logged("Bought Pack #1 {Pack=wildlife2}") && Logged("Purchased Pack {Parameter=wildlife2}"));
        var image = Path.Combine(Data, "puzzles", "wildlife2", "wildlife2-004.bin");
        // The pack's images download in the background; waits up to 300 rounds of 10 ms plus a 0.1
        // s frame for the fourth image.
        for (int i = 0; i < 300 && !File.Exists(image); i++) { Thread.Sleep(10); Cmd("wait 0.1"); }
        Assert.True(File.Exists(image));

        // Dismissing the thanks returns to the shop, with no buy button on show.
        Box.ButtonConfirm();
        Assert.Contains("text LabelHeader: Shop", Shown);
        Assert.DoesNotContain("LabelButtonBuy", Shown);

        Launch();
        Assert.True(Pack("wildlife2").IsBought);
        Assert.False(Pack("zen").IsBought);
    }

    [Fact]
    public void PremiumSetsTheFlagAndOnlyTheFirstThreePurchasesAreNumbered()
    {
        Launch();
        // Only the first three purchases get a number, while every purchase logs a purchase event
        // and premium sets KulKar.
        foreach (var id in new[] { "zen", "premium", "famouslandmarks", "wildlife2" })
        {
            StoreStandIn.Approve(id);
            Buy(id);
            Box.ButtonConfirm();
        }
        Assert.True(Logged("Bought Pack #3 {Pack=famouslandmarks}"));
        Assert.False(Logged("Bought Pack #4"));
        Assert.Equal(4, Count("Flurry: Purchased Pack"));
        Launch();
        Assert.True(Globals.options.KulKar);
        // BoughtPacks keeps the order of purchase.
        Assert.Equal("zen|premium|famouslandmarks|wildlife2|", Globals.options.BoughtPacks);
    }

    [Fact]
    public void DevicePlatformsRefuseAnUnverifiedReceiptButAmazonHasNoCheck()
    {
        foreach (var (platform, device) in new[] { (P.GooglePlay, RuntimePlatform.Android), (P.AppStore, RuntimePlatform.IPhonePlayer), (P.MacAppStore, RuntimePlatform.OSXPlayer), (P.Amazon, RuntimePlatform.Android) })
        {
            // The device platform is set before Launch so the receipt check of that store applies;
            // an Amazon build skips it.
            Application.platform = device;
            Launch(platform);
            StoreStandIn.Approve("zen");
            Buy("zen");
            Assert.Equal(platform != P.Amazon, Shown.Contains("Invalid purchase. Unable to verify purchase."));
            Assert.Equal(platform == P.Amazon, Pack("zen").IsBought);
        }
    }

    [Fact]
    public void StorePriceShowsOnItsPackAndAReceiptBuysItsPackOnce()
    {
        StoreStandIn.SetPrice("zen", "$2.00");
        StoreStandIn.SetReceipt("wildlife2", "receipt");
        Launch();
        // Two launches read the same receipt, yet BoughtPacks holds wildlife2 once.
        Launch();
        Assert.Equal("wildlife2|", Globals.options.BoughtPacks);
        Assert.True(Pack("wildlife2").IsBought);
        Cmd("send GameMenuBehaviour ButtonShop", "tap zen");
        // The store price "$2.00" shows on the buy button as "$2".
        Assert.Contains("text LabelButtonBuy: $2" + Environment.NewLine, Shown);
    }

    [Fact]
    public void RestoreOnTheAppStoreSaysWhetherAPurchaseCameBack()
    {
        Launch(P.AppStore);
        // With nothing to restore the App Store reports none, after the restoring progress
        // message.
        Cmd("send OptionsBehaviour ButtonRestorePurchases");
        Assert.Contains(Text("restore none"), Shown);
        Assert.Contains("text LabelMessage: " + Text("PROGRESS RESTORING"), Shown);
        Box.ButtonConfirm();
        // With a receipt in place, restore reports complete and zen is bought.
        StoreStandIn.SetReceipt("zen", "receipt");
        Cmd("send OptionsBehaviour ButtonRestorePurchases");
        Assert.Contains(Text("restore complete"), Shown);
        Assert.True(Pack("zen").IsBought);
    }

    [Fact]
    public void RestoreFailsWhenTheStoreFailsAndOnOtherStores()
    {
        // A failing restore shows the failure and never the "none" message, on both stores.
        StoreStandIn.FailRestore = true;
        foreach (var platform in new[] { P.MacAppStore, P.GooglePlay })
        {
            Launch(platform);
            Cmd("send OptionsBehaviour ButtonRestorePurchases");
            Assert.Contains("text LabelMessage: " + Text("restore failed"), Shown);
            Assert.DoesNotContain(Text("restore none"), Shown);
        }
    }

    [Fact]
    public void HeaderBuyOpensTheStudioPageOnWebAndDoesNothingWithoutAPack()
    {
        Launch(P.Web);
        // On Web the header buy opens the studio's page instead of starting a purchase.
        Buy("zen");
        Assert.True(Logged("OpenURL: http://www.gamestudio.example/jigsawpuzzleepic/?web"));
        Launch();
        // With no pack chosen, buy starts nothing, shows no box and opens no page.
        Cmd("send PackGroupHeader ButtonBuy");
        Assert.False(Logged("Attempting purchase."));
        Assert.False(Box.IsActive);
        Assert.False(Logged("OpenURL"));
    }
}
