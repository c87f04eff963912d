/*
 * Connects the game's puzzle packs to Unity Purchasing. Setup registers every pack as a consumable
 * with an ID for each store, then starts initialization with this class as the store listener.
 * When OnInitialized stores the controller, it copies localized prices and already-receipted
 * products into the packs UI through the scene singleton. BuyItem and RestoreItems set request
 * flags and hand off to the store, which answers through ProcessPurchase or OnPurchaseFailed;
 * those read the flags to decide between showing a message box and staying silent. Each outcome
 * ends in FinishPurchase, which clears the purchase flag and tells the buy behaviour the flow is
 * over.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing.Extension;

/// <summary>
/// Plain class, not a MonoBehaviour, used through the lazily created Instance; the same object is
/// passed to UnityPurchasing.Initialize, so its IStoreListener methods receive the store callbacks.
/// </summary>
public class NorvitiaIapSystem : IStoreListener
{

    /// <summary>
    /// Joined in front of the bare pack ID to make the Amazon store ID, so "zen" becomes this
    /// prefix followed by "zen".
    /// </summary>
    public const string AMAZON_ID_PREFIX = "com.norvitia.android.jigsawpuzzleepic.";
    /// <summary>
    /// Joined in front of the bare pack ID to make the Mac App Store ID, in the same way as the
    /// Amazon prefix.
    /// </summary>
    public const string MAC_ID_PREFIX = "com.norvitia.mac.jigsawpuzzleepic.pack.";


    /// <summary>
    /// Returns at once on PC and Web, so isInitialized stays false there and BuyItem and
    /// RestoreItems take their failure branches. Any exception raised during setup is caught below
    /// and leaves the system uninitialized.
    /// </summary>
    public void Setup(NorvitiaPlatform platform)
    {
        try
        {
            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC ||
                NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web)
            {
                return;
            }

            // Guards against registering products and initializing a second time once
            // OnInitialized has set the flag.
            if (!isInitialized)
            {

                // Every AddProductToBuilder call below adds to this one builder, which is handed
                // to UnityPurchasing.Initialize once the list is complete.
                var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

                // Each ID here is lower case and becomes the product definition ID. UpdatePrices
                // and UpdatePurchasedItems look up pack items by the lower-cased definition ID, so
                // these strings must match the pack item IDs for prices and unlocks to reach the
                // UI.
                AddProductToBuilder(builder, "famouslandmarks");

                AddProductToBuilder(builder, "wildlife2");

                AddProductToBuilder(builder, "antiquities2");

                AddProductToBuilder(builder, "zen");

                AddProductToBuilder(builder, "exploration");

                AddProductToBuilder(builder, "wildflowers");

                AddProductToBuilder(builder, "paradise2");

                AddProductToBuilder(builder, "sealife3");

                AddProductToBuilder(builder, "caribbean");

                AddProductToBuilder(builder, "texas");

                AddProductToBuilder(builder, "gardening2");

                AddProductToBuilder(builder, "complex2");

                AddProductToBuilder(builder, "beaches3");

                AddProductToBuilder(builder, "dogs3");

                AddProductToBuilder(builder, "cats3");

                AddProductToBuilder(builder, "powernature2");

                AddProductToBuilder(builder, "farming2");

                AddProductToBuilder(builder, "adventure2");

                AddProductToBuilder(builder, "tropicalanimals2");

                AddProductToBuilder(builder, "philippines");

                AddProductToBuilder(builder, "magicalnature2");

                AddProductToBuilder(builder, "jungle2");

                AddProductToBuilder(builder, "citylife3");

                AddProductToBuilder(builder, "california");

                AddProductToBuilder(builder, "tropical3");

                AddProductToBuilder(builder, "mountains3");

                AddProductToBuilder(builder, "lakes3");

                AddProductToBuilder(builder, "florida");

                AddProductToBuilder(builder, "egypt");

                AddProductToBuilder(builder, "birds3");

                AddProductToBuilder(builder, "tropicalanimals");

                AddProductToBuilder(builder, "magicalnature");

                AddProductToBuilder(builder, "ireland");

                AddProductToBuilder(builder, "sweets3");

                AddProductToBuilder(builder, "coffee");

                AddProductToBuilder(builder, "stilllife2");

                AddProductToBuilder(builder, "newyork");

                AddProductToBuilder(builder, "africa2");

                AddProductToBuilder(builder, "asia2");

                AddProductToBuilder(builder, "europe");

                AddProductToBuilder(builder, "cuteanimals2");

                AddProductToBuilder(builder, "colors4");

                AddProductToBuilder(builder, "beaches2");

                AddProductToBuilder(builder, "serenity");

                AddProductToBuilder(builder, "kids4");

                AddProductToBuilder(builder, "france2");

                AddProductToBuilder(builder, "germany2");

                AddProductToBuilder(builder, "hawaii");

                AddProductToBuilder(builder, "usa4");

                AddProductToBuilder(builder, "mountains2");

                AddProductToBuilder(builder, "lakes2");

                AddProductToBuilder(builder, "canada2");

                AddProductToBuilder(builder, "food3");

                AddProductToBuilder(builder, "fishing");

                AddProductToBuilder(builder, "summersports");

                AddProductToBuilder(builder, "wintersports");

                AddProductToBuilder(builder, "complex");

                AddProductToBuilder(builder, "mist2");

                AddProductToBuilder(builder, "fruit3");

                AddProductToBuilder(builder, "flowers3");

                AddProductToBuilder(builder, "tropical2");

                AddProductToBuilder(builder, "citylife2");

                AddProductToBuilder(builder, "space2");

                AddProductToBuilder(builder, "animals3");

                AddProductToBuilder(builder, "forests");

                AddProductToBuilder(builder, "easter2");

                AddProductToBuilder(builder, "pets2");

                AddProductToBuilder(builder, "majestic3");

                AddProductToBuilder(builder, "sealife2");

                AddProductToBuilder(builder, "babyanimals2");

                AddProductToBuilder(builder, "colors3");

                AddProductToBuilder(builder, "christmas2");

                AddProductToBuilder(builder, "backpacking");

                AddProductToBuilder(builder, "vangogh");

                AddProductToBuilder(builder, "handcraft");

                AddProductToBuilder(builder, "countryside");

                AddProductToBuilder(builder, "cruise");

                AddProductToBuilder(builder, "kids3");

                AddProductToBuilder(builder, "thailand");

                AddProductToBuilder(builder, "scotland");

                AddProductToBuilder(builder, "argentina");

                AddProductToBuilder(builder, "newzealand");

                AddProductToBuilder(builder, "mexico");

                AddProductToBuilder(builder, "scandinavia");

                AddProductToBuilder(builder, "lasvegas");

                AddProductToBuilder(builder, "food2");

                AddProductToBuilder(builder, "fruit2");

                AddProductToBuilder(builder, "summer2");

                AddProductToBuilder(builder, "spring2");

                AddProductToBuilder(builder, "autumn2");

                AddProductToBuilder(builder, "sweets2");

                AddProductToBuilder(builder, "winter2");

                AddProductToBuilder(builder, "paradise");

                AddProductToBuilder(builder, "mist");

                AddProductToBuilder(builder, "cats2");

                AddProductToBuilder(builder, "dogs2");

                AddProductToBuilder(builder, "birds2");

                AddProductToBuilder(builder, "flowers2");

                AddProductToBuilder(builder, "wildlife");

                AddProductToBuilder(builder, "norway");

                AddProductToBuilder(builder, "travel");

                AddProductToBuilder(builder, "jungle");

                AddProductToBuilder(builder, "lakes");

                AddProductToBuilder(builder, "mountains");

                AddProductToBuilder(builder, "india");

                AddProductToBuilder(builder, "citylife");

                AddProductToBuilder(builder, "japan");

                AddProductToBuilder(builder, "china");

                AddProductToBuilder(builder, "stilllife");

                AddProductToBuilder(builder, "famouspaintings2");

                AddProductToBuilder(builder, "majestic2");

                AddProductToBuilder(builder, "usa3");

                AddProductToBuilder(builder, "gardening");

                AddProductToBuilder(builder, "brazil");

                AddProductToBuilder(builder, "animals2");

                AddProductToBuilder(builder, "babyanimals");

                AddProductToBuilder(builder, "sunsets");

                AddProductToBuilder(builder, "food");

                AddProductToBuilder(builder, "pets");

                AddProductToBuilder(builder, "horses");

                AddProductToBuilder(builder, "kids2");

                AddProductToBuilder(builder, "easter");

                AddProductToBuilder(builder, "colors2");

                AddProductToBuilder(builder, "safari");

                AddProductToBuilder(builder, "technology");

                AddProductToBuilder(builder, "sealife");

                AddProductToBuilder(builder, "cuteanimals");

                AddProductToBuilder(builder, "iceland");

                AddProductToBuilder(builder, "sports");

                AddProductToBuilder(builder, "worldheritagesites");

                AddProductToBuilder(builder, "spring");

                AddProductToBuilder(builder, "halloween");

                AddProductToBuilder(builder, "majestic");

                AddProductToBuilder(builder, "adventure");

                AddProductToBuilder(builder, "colors");

                AddProductToBuilder(builder, "cats");

                AddProductToBuilder(builder, "dogs");

                AddProductToBuilder(builder, "sweets");

                AddProductToBuilder(builder, "animals");

                AddProductToBuilder(builder, "famouspaintings");

                AddProductToBuilder(builder, "birds");

                AddProductToBuilder(builder, "flowers");

                AddProductToBuilder(builder, "winter");

                AddProductToBuilder(builder, "asia");

                AddProductToBuilder(builder, "usanorth");

                AddProductToBuilder(builder, "usasouth");

                AddProductToBuilder(builder, "tropical");

                AddProductToBuilder(builder, "summer");

                AddProductToBuilder(builder, "farming");

                AddProductToBuilder(builder, "alaska");

                AddProductToBuilder(builder, "autumn");

                AddProductToBuilder(builder, "vintage");

                AddProductToBuilder(builder, "cathedrals");

                AddProductToBuilder(builder, "powernature");

                AddProductToBuilder(builder, "worldwonders");

                AddProductToBuilder(builder, "fruit");

                AddProductToBuilder(builder, "kids");

                AddProductToBuilder(builder, "beaches");

                AddProductToBuilder(builder, "sailing");

                AddProductToBuilder(builder, "ancient");

                AddProductToBuilder(builder, "music");

                AddProductToBuilder(builder, "space");

                AddProductToBuilder(builder, "trains");

                AddProductToBuilder(builder, "france");

                AddProductToBuilder(builder, "germany");

                AddProductToBuilder(builder, "castles");

                AddProductToBuilder(builder, "england");

                AddProductToBuilder(builder, "canada");

                AddProductToBuilder(builder, "australia");

                AddProductToBuilder(builder, "italy");

                AddProductToBuilder(builder, "russia");

                AddProductToBuilder(builder, "spain");

                AddProductToBuilder(builder, "greece");

                AddProductToBuilder(builder, "africa");

                AddProductToBuilder(builder, "antiquities");

                AddProductToBuilder(builder, "christmas");

                AddProductToBuilder(builder, "paintings");

                // The only registration that passes true, so it is the only product whose App
                // Store ID carries the iOS prefix; every other pack uses its bare ID on the App
                // Store.
                AddProductToBuilder(builder, "premium", true);



                // A validator is created only when HasPlatformValidator is true, which excludes
                // Amazon. ProcessPurchase skips receipt checks whenever the validator is null.
                if (HasPlatformValidator())
                {
                    // Receipts are checked against the GooglePlayTangle and AppleTangle data and
                    // the app's bundle identifier.
                    validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
                }

                // Initialization completes asynchronously: the result arrives later at
                // OnInitialized or OnInitializeFailed, not as a return value here.
                UnityPurchasing.Initialize(this, builder);
            }
        }
        catch (Exception)
        {
        }
    }


    /// <summary>
    /// Maps one pack ID onto four store IDs and registers it as a Consumable. For "zen": Google
    /// Play "zen", Amazon AMAZON_ID_PREFIX + "zen", App Store "zen", Mac MAC_ID_PREFIX + "zen".
    /// With useIosPrefix set, only the App Store entry changes, gaining the iOS prefix.
    /// </summary>
    void AddProductToBuilder(ConfigurationBuilder builder, string id, bool useIosPrefix = false)
    {
        builder.AddProduct(id, ProductType.Consumable, new IDs() {
            { id, GooglePlay.Name },
            { AMAZON_ID_PREFIX + id, AmazonApps.Name },
            { (useIosPrefix ? "com.norvitia.ios.jigsawpuzzleepic." : string.Empty) + id, AppleAppStore.Name },
            { MAC_ID_PREFIX + id, MacAppStore.Name },
        });
    }



    /// <summary>
    /// Returns false for Amazon and true for every other platform type. Setup and ProcessPurchase
    /// both use it to decide whether receipts are validated.
    /// </summary>
    public bool HasPlatformValidator()
    {
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon)
        {
            return false;
        }


        return true;
    }


    /// <summary>
    /// When initialized, the purchase flag is raised before InitiatePurchase. ProcessPurchase and
    /// OnPurchaseFailed then treat the result as a customer purchase rather than a restore, and
    /// they show error boxes. When not initialized, the buy flow is closed and a failure box is
    /// shown; a billing hint is appended when the recorded failure reason is PurchasingUnavailable.
    /// </summary>
    public void BuyItem(string id)
    {
        if (isInitialized)
        {
            StandaloneChecks();

            // Must be set before InitiatePurchase, because the store callbacks read this flag to
            // choose between a customer purchase and a restore.
            customerRequestedPurchase = true;
            controller.InitiatePurchase(id);
        }
        else
        {
            string message = string.Empty;

            if (initFailedReason == InitializationFailureReason.PurchasingUnavailable)
            {
                message = " Check that your App Store account is working, your payment/billing is correct, and that purchases are not disabled in Settings.";
            }

            // Closes the buy flow before the box opens, so the buy UI does not stay waiting for a
            // purchase that was never sent to the store.
            FinishPurchase();
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("purchase failed") + message, Globals.textManager.GetText("OK"), string.Empty, string.Empty, ClosedMessageBox);
        }


    }

    /// <summary>
    /// A restore runs only when the store is initialized and the platform is the App Store or the
    /// Mac App Store. In every other case, including Google Play and Amazon, the failure box is
    /// shown instead.
    /// </summary>
    public void RestoreItems()
    {

        if (isInitialized &&
            ((NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.AppStore) ||
             (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)))
        {
            StandaloneChecks();


            // Cleared so that only ProcessPurchase calls made during this restore can set it; the
            // callback below uses it to choose the result message.
            didUnlockPurchase = false;

            // Restore will trigger ProcessPurchase if not already owned.
            customerRequestedRestore = true;

            // The callback runs after the store has replayed any restored transactions through
            // ProcessPurchase. It applies receipted products to the packs and then reports
            // "restore complete" if anything was unlocked, or "restore none" if nothing was.
            appleExtensions.RestoreTransactions((result) =>
            {
                if (result)
                {
                    Debug.Log("Apple: Transactions restored.");

                    // Unlocks any product that now has a receipt but whose pack item is not yet
                    // marked bought, which covers products ProcessPurchase did not deliver.
                    UpdatePurchasedItems();

                    if (customerRequestedRestore)
                    {
                        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText(didUnlockPurchase ? "restore complete" : "restore none"), Globals.textManager.GetText("OK"), string.Empty, string.Empty, ClosedMessageBox);
                    }
                }
                else
                {
                    SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("restore failed"), Globals.textManager.GetText("OK"), string.Empty, string.Empty, ClosedMessageBox);



                }

                // Cleared on both the success and failure paths, then the buy flow is closed so
                // the UI leaves its waiting state.
                customerRequestedRestore = false;
                FinishPurchase();

            });
        }
        else
        {
            string message = string.Empty;

            if (initFailedReason == InitializationFailureReason.PurchasingUnavailable)
            {
                message = " Check that your App Store account is working, your payment/billing is correct, and that purchases are not disabled in Settings.";
            }


            FinishPurchase();
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("restore failed") + message, Globals.textManager.GetText("OK"), string.Empty, string.Empty, ClosedMessageBox);
        }


    }

    private void StandaloneChecks()
    {
    }

    //Called when the message box for this page is closed.
    public void ClosedMessageBox(MessageBoxBehaviour.MSGBOX_RESULT result)
    {

    }

    /// <summary>
    /// Copies each store product's localized price onto its pack item and removes a zero-cents
    /// ending. For example, "$2.00" becomes "$2", "2,00 €" becomes "2 €", and "$1.99" is left
    /// unchanged. Products with no matching pack item, or with an empty price string, are skipped.
    /// </summary>
    public void UpdatePrices()
    {
        if (isInitialized)
        {
            if (SceneMain.Instance != null)
            {
                if (SceneMain.Instance.ThePacksBehaviour != null)
                {
                    foreach (var product in controller.products.all)
                    {
                        if (product != null)
                        {
                            // Pack items are found by the lower-cased definition ID, so a
                            // registered ID with upper-case letters still matches a lower-case
                            // pack ID.
                            var packItem = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(product.definition.id.ToLower());
                            if (packItem != null)
                            {
                                if (!string.IsNullOrEmpty(product.metadata.localizedPriceString))
                                {
                                    packItem.Price = product.metadata.localizedPriceString.Replace(",00", string.Empty).Replace(".00", string.Empty);
                                }
                            }
                        }
                    }
                }
            }
        }
    }



    /// <summary>
    /// Unlocks every product that carries a receipt. The IsBought check means a pack that is
    /// already bought is not passed to PurchasedPack a second time, so calling this repeatedly from
    /// OnInitialized and from a restore is harmless.
    /// </summary>
    public void UpdatePurchasedItems()
    {

        if (isInitialized)
        {
            if (SceneMain.Instance != null)
            {
                if (SceneMain.Instance.ThePacksBehaviour != null)
                {
                    foreach (var product in controller.products.all)
                    {
                        if (product != null)
                        {
                            if (product.hasReceipt)
                            {
                                var packItem = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(product.definition.id.ToLower());
                                if (packItem != null)
                                {
                                    if (!packItem.IsBought)
                                    {
                                        SceneMain.Instance.TheBuyBehaviour.PurchasedPack(packItem);
                                    }
                                }
                            }
                        }
                    }

                }
            }

        }
    }



    /// <summary>
    /// Ends every purchase or restore path. It clears customerRequestedPurchase and tells the buy
    /// behaviour to finish, and the null checks let it run when no scene or buy behaviour is
    /// loaded.
    /// </summary>
    private void FinishPurchase()
    {
        customerRequestedPurchase = false;
        if (SceneMain.Instance != null)
        {
            if (SceneMain.Instance.TheBuyBehaviour != null)
            {
                SceneMain.Instance.TheBuyBehaviour.FinishThePurchase();
            }
        }
    }

    /// <summary>
    /// Reports success to the buy behaviour before FinishPurchase clears the request flag. The
    /// restoring argument tells the buy behaviour whether the customer started this purchase.
    /// </summary>
    private void PurchaseSuccessful(bool restoring)
    {
        if (SceneMain.Instance != null)
        {
            if (SceneMain.Instance.TheBuyBehaviour != null)
            {
                SceneMain.Instance.TheBuyBehaviour.PurchaseWasSuccessful(restoring);
            }
        }
        FinishPurchase();

    }













    //Unity variables
    public static NorvitiaIapSystem Instance
    {
        // Created on first access and reused afterwards, so Setup, the UI calls and the store
        // callbacks all share the flags and controller held on this one object.
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NorvitiaIapSystem();
            }

            return s_Instance;
        }
    }

    static NorvitiaIapSystem s_Instance = null;


    //Unity Purchasing Variables
    IStoreController controller;
    /// <summary>
    /// Obtained in OnInitialized and used by RestoreItems to restore transactions.
    /// </summary>
    IAppleExtensions appleExtensions;
    /// <summary>
    /// Set to true only in OnInitialized. It gates buying, restoring, price updates and unlock
    /// updates.
    /// </summary>
    bool isInitialized = false;
    /// <summary>
    /// Recorded by OnInitializeFailed. BuyItem and RestoreItems read it to decide whether to add
    /// the billing hint.
    /// </summary>
    InitializationFailureReason initFailedReason;
    /// <summary>
    /// Remains null on Amazon and on platforms where Setup returned early; in those cases
    /// ProcessPurchase grants purchases without checking the receipt.
    /// </summary>
    CrossPlatformValidator validator;

    //Tracking customer requests


    public bool customerRequestedRestore;
    /// <summary>
    /// Raised by BuyItem and cleared by FinishPurchase. While it is false, a ProcessPurchase call
    /// counts as a restore, and no error boxes are shown.
    /// </summary>
    public bool customerRequestedPurchase;
    /// <summary>
    /// Set by ProcessPurchase whenever content is unlocked; RestoreItems clears it first and reads
    /// it afterwards to pick its message.
    /// </summary>
    public bool didUnlockPurchase;





    //IStoreListener methods

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // The controller and flag must be set before the two update calls below, because both
        // return early while isInitialized is false.
        this.controller = controller;
        isInitialized = true;

        // Registers OnDeferred so the store can report purchases that are waiting for approval.
        appleExtensions = extensions.GetExtension<IAppleExtensions>();
        appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        UpdatePrices();
        UpdatePurchasedItems();
    }


    /// <summary>
    /// Records only the reason. isInitialized stays false, so later buy or restore requests show
    /// failure boxes that include the hint when it applies.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        initFailedReason = error;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Takes a copy of the flag before anything runs, because FinishPurchase clears the field
        // on every path. The copy decides both whether error boxes are shown and the restoring
        // argument.
        var x = customerRequestedPurchase;

        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);


        // Test if on device with validator / Apple / Amazon first
        if (validator != null && HasPlatformValidator())
        {

            // Receipts are validated only on Android, iPhone and macOS players. On other runtimes,
            // such as the editor, execution falls through and the purchase is granted.
            if (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                try
                {
                    // On Google Play, result has a single product ID.
                    // On Apple stores, receipts contain multiple products.
                    var result = validator.Validate(e.purchasedProduct.receipt);
                    // For informational purposes, we list the receipt(s)
                    Debug.Log("Receipt is valid. " + result.Length);
                }
                catch (IAPSecurityException)
                {
                    // The box is shown only for a purchase the customer started; a failed receipt
                    // check during a restore or a replayed transaction only writes to the log.
                    if (x)
                    {
                        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
                                                                        "Invalid purchase. Unable to verify purchase.",
                                                                        Globals.textManager.GetText("OK"),
                                                                       string.Empty,
                                                                       string.Empty,
                                                                        ClosedMessageBox);
                    }
                    FinishPurchase();

                    Debug.Log("Invalid receipt, not unlocking content");
                    // Returning Complete tells Unity Purchasing the transaction is finished, so it
                    // is not delivered again even though nothing was unlocked.
                    return PurchaseProcessingResult.Complete;
                }

                catch (Exception om)
                {
                    if (x)
                    {
                        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
                                                                        "Invalid purchase. Unable to verify purchase.",
                                                                        Globals.textManager.GetText("OK"),
                                                                       string.Empty,
                                                                       string.Empty,
                                                                        ClosedMessageBox);
                    }
                    FinishPurchase();
                    Debug.Log("Unexpected exception " + om);
                    return PurchaseProcessingResult.Complete;
                }
            }
        }



        // Read by the RestoreItems callback to choose between "restore complete" and "restore
        // none".
        didUnlockPurchase = true;


        // For example, after BuyItem the copy is true, so restoring is false; during a restore the
        // copy is false, so restoring is true.
        PurchaseSuccessful(!x);

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// A cancellation closes the buy flow without a message. Any other failure appends the reason's
    /// enum name to the message, for example " PaymentDeclined", but only when the customer started
    /// the purchase.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        if (p == PurchaseFailureReason.UserCancelled)
        {
            Debug.Log("Purchase cancelled: " + i.definition.id);
            FinishPurchase();
            return;
        }

        Debug.Log("Purchase failed: " + i.definition.id + ", " + p);

        if (customerRequestedPurchase)
        {
            var fail = " " + p.ToString();
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
                                                            Globals.textManager.GetText("PURCHASE FAILED") + fail,
                                                            Globals.textManager.GetText("OK"),
                                                            string.Empty,
                                                            string.Empty,
                                                            ClosedMessageBox);
        }

        FinishPurchase();


    }

    /// <summary>
    /// Only writes to the log; it does not call FinishPurchase, so the buy flow is not closed here.
    /// </summary>
    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }
}
