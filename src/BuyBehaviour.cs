using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Buy behaviour.  Handles purchases.
/// </summary>
public class BuyBehaviour : NorvitiaMonoBehaviour 
{

    public const string ID_PREMIUM = "premium";                 // Pack ID for premium membersip.

    public bool attemptingPurchase    = false;                  // If we are attempting a purchase.
    public string purchasingId        = string.Empty;           // ID of the pack being purchased.

    
    // Waiting

    // The "waiting" panel is a big overlay that prevents any other buttons from being clicked, and displays a rotating item with a text.

	public GameObject                           PanelWaiting;           // Waiting Panel.
	public tk2dTextMesh                         LabelWaiting;           // Waiting Text.
	public tk2dBaseSprite                       SpriteWaiting;          // Waiting Image.
	public Transform                            TransformSpriteWaiting; // Waiting Transform
	public bool                                 RotatingWaiting;        // If is rotating
	
    /// <summary>
    /// Starts the waiting sequence.
    /// </summary>
    /// <param name="message">Message.</param>
	public void StartWaiting(string message)
	{		
		LabelWaiting.text = message;
		// maxChars is sized to this message so the whole text fits. Commit then rebuilds the mesh
		// with the new text.
		LabelWaiting.maxChars = LabelWaiting.text.Length;
		LabelWaiting.Commit();
		
		TransformSpriteWaiting.localRotation = Quaternion.identity;
		RotatingWaiting = true;
		
		PanelWaiting.SetActive(true);
	}

    /// <summary>
    /// Hides the waiting item.
    /// </summary>
	public void StopWaiting()
	{
		PanelWaiting.SetActive(false);
		RotatingWaiting = false;
	}
	
    /// <summary>
    /// Buys an item.
    /// </summary>
    /// <param name="id">Pack ID to buy.</param>
    public void BuyItem( string id )
	{
        // The offline check runs before the flag is set, so an offline tap leaves no pending
        // purchase and no overlay.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("internet unavailable"), Globals.textManager.GetText("OK"), string.Empty, string.Empty, null, false);
            return;
        }

		// Further taps are ignored while a purchase is pending. Only FinishThePurchase clears this
		// flag, so it must run on every store outcome or buying stays blocked.
		if( attemptingPurchase == false )
		{
			Globals.Log("Attempting purchase.");
            							
			attemptingPurchase = true;
			purchasingId = id;

			StartWaiting( Globals.textManager.GetText( "please wait" ) );

            NorvitiaIapSystem.Instance.BuyItem(id);
		}				
	}
	
    /// <summary>
    /// Purchased a pack. Perform required operations.
    /// </summary>
    /// <param name="pdg">The PackDataGroup of the bought pack.</param>
	public void PurchasedPack(PackDataGroup pdg)
	{
        // Without options nothing is granted, saved or hidden.
        if (Globals.options == null)
            return;

        if (pdg != null)
        {
            if (pdg.ID == ID_PREMIUM)
            {
                Globals.options.KulKar = true;
            }

            Globals.options.KulFyr = true;
            // BoughtPacks is a '|'-separated list that always ends in '|', e.g. "premium|" then
            // "premium|p2|". A repeated ID is appended again and counted again below.
            Globals.options.BoughtPacks += pdg.ID + "|";

            pdg.IsBought = true;
            pdg.IsNew = true;
            pdg.IsShown = true;
            // The bought pack is then dropped from the featured and recommended lists and its
            // textures are released.
            pdg.MarkGroup = string.Empty;

            if (SceneMain.Instance.ThePacksBehaviour != null)
            {
                SceneMain.Instance.ThePacksBehaviour.UpdateAvailablePacks();
                SceneMain.Instance.ThePacksBehaviour.ListFeaturedPackData.Remove(pdg);
                SceneMain.Instance.ThePacksBehaviour.ListRecommendedPackData.Remove(pdg);
            }

            pdg.TextureFeatured = null;
            pdg.TextureRecommended = null;

            // Once no recommended packs remain, the finished menu loses its recommended item.
            if (SceneMain.Instance.ThePacksBehaviour != null && SceneMain.Instance.TheFinishedMenuBehaviour != null && (SceneMain.Instance.ThePacksBehaviour.ListRecommendedPackData.Count == 0))
            {
                SceneMain.Instance.TheFinishedMenuBehaviour.CurrentItemRecommended = null;
            }
        }

        if (NorvitiaNetwork.Instance != null)
        {
            NorvitiaNetwork.Instance.SetAdCheckUsage(0);
        }

		if ( Globals.options != null )
		{
            // A paying player is never asked to rate again.
            Globals.options.RateShow = false;
            Globals.options.RateAskCount = 0;
            Globals.options.DidRate = true;
		}
		
		// The save game is written first, then PlayerPrefs is flushed so the changed options
		// persist.
		if (Globals.savegame != null)
			Globals.savegame.Save(false);
						
		PlayerPrefs.Save(); // Extra safety on PlayerPrefs changed.
		
		if ( NorvitiaAdSystem.Instance != null )
			NorvitiaAdSystem.Instance.HideBannerAd();
	}
	
    /// <summary>
    /// Grants the purchased pack and, unless restoring, thanks the player, downloads the pack and logs analytics events.
    /// </summary>
    /// <param name="restoring">If it was restoring a purchase.</param>
	public void PurchaseWasSuccessful( bool restoring )
	{
        PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList(purchasingId);
        // The pack is granted both when buying and when restoring. Only a fresh purchase thanks
        // the player, downloads and logs events.
        PurchasedPack(pdg);

	    if( restoring == false )
	    {

            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("thanks for your purchase"), Globals.textManager.GetText("ok"), string.Empty, string.Empty, MessageBoxPurchasedReply, false);
            SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundStar,false);
           

            if (pdg != null)
            {                
                SceneMain.Instance.TheAutoDownloadManager.DownloadAllItems(pdg, true, OnCompletedDownloadPuzzles);
            }

            // Analytics
            string[] split = Globals.options.BoughtPacks.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            int eventNum = -1;
            // GetUpperBound(0) is the entry count minus one, so a first bought pack logs "Bought
            // Pack #1", a third logs "#3", and a fourth or later pack, or an empty list, logs no
            // numbered event.
            if (split.GetUpperBound(0) == 0)
                eventNum = 1;
            if (split.GetUpperBound(0) == 1)
                eventNum = 2;
            if (split.GetUpperBound(0) == 2)
                eventNum = 3;

            if (eventNum != -1)
                SceneMain.Instance.AnalyticsLogEventWithParameters("Bought Pack #" + eventNum, new Dictionary<string, object>() { { "Pack", purchasingId } });

            SceneMain.Instance.AnalyticsLogEvent("Purchased Pack", purchasingId);

            // Any analytics error is swallowed so it cannot break the purchase flow.
            try
            {
                // Whole days between install date and today, e.g. installed 3 days ago gives 3.
                SceneMain.Instance.AnalyticsLogEventWithParameters("Purchase Done After Days", new Dictionary<string, object>() { { "Days", Globals.GetIntDateAsDateTime(Globals.GetTodaysDateAsInt()).Subtract(Globals.GetIntDateAsDateTime(Globals.options.InstallDate)).Days } });
            }
            catch (System.Exception)
            {
            }   
        }
    }

    /// <summary>
    /// Executes after packs are downloaded. Cleans up memory.
    /// </summary>
    private void OnCompletedDownloadPuzzles()
    {
        // Frees memory left over after the pack's puzzles are downloaded.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Finish the purchase and notify all systems.
    /// </summary>
    public void FinishThePurchase()
    {
        StopWaiting();
        attemptingPurchase = false;
    }

    /// <summary>
    /// Called when the player presses the OK button on the Thank You after a purchase.
    /// </summary>
    /// <param name="result">Result.</param>
    public void MessageBoxPurchasedReply(MessageBoxBehaviour.MSGBOX_RESULT result)
    {
        SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
        SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
        // ButtonPuzzles is called a second time only if the packs panel is still not active after
        // the first call.
        SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles();
        if (!SceneMain.Instance.ThePacksBehaviour.IsActive)
            SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles();

        // Reports the closed thank-you box to the IAP system as confirmed, whatever result was
        // passed in.
        NorvitiaIapSystem.Instance.ClosedMessageBox(MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM);
        
    }
			
	// --------------------------------------------------
    // Unity Base Functions
	// --------------------------------------------------
	void Update()
	{
		if( RotatingWaiting )
		if( TransformSpriteWaiting != null )
		{
			// -forward * 360 * deltaTime turns the sprite one full clockwise turn per second at
			// any frame rate.
			TransformSpriteWaiting.Rotate( -Vector3.forward*360*Time.deltaTime );
		}
	}	
	
}
