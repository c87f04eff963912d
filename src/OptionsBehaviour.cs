/*
 * Runs an options panel. Awake removes rows that do not apply to the platform. OnShow copies saved
 * values into the sliders, toggles and labels and stacks the visible rows. OnHide writes the
 * toggles back to Globals.options and saves. The volume sliders write through live, through scroll
 * handlers attached in OnEnable and removed in OnDisable. The language and sort buttons step
 * through fixed cycles and refresh the localized text. Background choice branches on premium
 * status, cache and network state. StartLoadingBackground records DownloadingBackgroundItem, and
 * SelectLoadedBackground later applies a texture to that item, so the two must run in that order.
 */
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OptionsBehaviour : NorvitiaPanel
{
	/// <summary>
	/// Subtracted from the game camera's screen height to get the visible length of the scroll area
	/// in OnShow.
	/// </summary>
	public const float LIST_OFFSET = 6f;

	/// <summary>
	/// Vertical spacing between stacked rows, and each visible row's share of the scroll content
	/// length.
	/// </summary>
	public const float ITEM_HEIGHT = 76f;

	/// <summary>
	/// Its value becomes MusicVolume through MusicOnScroll, with values below 0.05 stored as 0.
	/// </summary>
	public tk2dUIScrollbar ScollBarMusic;

	public tk2dUIScrollbar ScollBarSound;

	public tk2dTextMesh LabelButtonLanguage;

	public tk2dTextMesh LabelButtonSort;

	public tk2dUIScrollbar Scrollbar;

	public tk2dUIScrollableArea ScrollableArea;

	public tk2dUIScrollableArea ScrollableAreaPieceSet;

	public tk2dUIScrollableArea ScrollableAreaBackground;

	public Transform TransformContents;

	public GameObject GoItemFullscreen;

	public GameObject GoItemRestorePurchases;

	public GameObject GoItemGameCenter;

	public ScrollHelperBehavior ScrollHelper;

	public tk2dBaseSprite SpriteFlag;

	public tk2dUIItem ItemCheckboxFullscreen;

	public BoxCollider ColliderCheckboxFullscreen;

	public tk2dUIToggleControl ToggleFullscreen;

	public tk2dUIItem ItemCheckboxGameCenter;

	public BoxCollider ColliderCheckboxGameCenter;

	public tk2dUIToggleControl ToggleGameCenter;

	public tk2dUIItem ItemCheckboxPuzzlePreview;

	public BoxCollider ColliderCheckboxPuzzlePreview;

	public tk2dUIToggleControl TogglePuzzlePreview;

	public tk2dUIItem ItemCheckboxPieceShadow;

	public BoxCollider ColliderCheckboxPieceShadow;

	public tk2dUIToggleControl TogglePieceShadow;

	public tk2dUIItem ItemCheckboxTime;

	public BoxCollider ColliderCheckboxTime;

	public tk2dUIToggleControl ToggleTime;

	public tk2dUIItem ItemCheckboxNotifications;

	public BoxCollider ColliderCheckboxNotifications;

	public tk2dUIToggleControl ToggleNotifications;

	public tk2dUIItem ItemCheckboxOrganizedScatter;

	public BoxCollider ColliderCheckboxOrganizedScatter;

	public tk2dUIToggleControl ToggleOrganizedScatter;

	public tk2dUIItem ItemCheckboxLargePuzzleArea;

	public BoxCollider ColliderCheckboxLargePuzzleArea;

	public tk2dUIToggleControl ToggleLargePuzzleArea;

	/// <summary>
	/// Searched case-insensitively by FindBackgroundItem.
	/// </summary>
	public List<BackgroundItem> ListBackgroundItems;

	/// <summary>
	/// Kept so its selection sprite can be switched off when another piece set is chosen.
	/// </summary>
	public PieceSetItem CurrentPieceSetItem;

	public BackgroundItem CurrentBackgroundItem;

	/// <summary>
	/// Held while the mobile-data confirmation box is open; MessageBoxBackgroundReply loads this
	/// item on Yes.
	/// </summary>
	public BackgroundItem AskBackgroundItem;

	/// <summary>
	/// Set by StartLoadingBackground and promoted to CurrentBackgroundItem in
	/// SelectLoadedBackground.
	/// </summary>
	public BackgroundItem DownloadingBackgroundItem;

	/// <summary>
	/// Set only on the paths that show a downloading popup, so SelectLoadedBackground shows the
	/// finished popup only after those; directly loaded backgrounds skip it.
	/// </summary>
	private bool IsDownloadingBackground;

	/// <summary>
	/// Once a change is confirmed, later language presses on this component skip the confirmation
	/// box.
	/// </summary>
	private bool askedChangeLanguage;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainOptions;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}

	/// <summary>
	/// Rows that do not apply are destroyed and their fields nulled, and later methods test these
	/// fields for null to decide whether to touch the row's toggle or collider.
	/// </summary>
	private void Awake()
	{
		if (!Globals.IsStandalonePcBuild())
		{
			UnityEngine.Object.DestroyImmediate(GoItemFullscreen);
			GoItemFullscreen = null;
		}
		if (!KxGameSocial.Instance.HasGameCenter())
		{
			UnityEngine.Object.DestroyImmediate(GoItemGameCenter);
			GoItemGameCenter = null;
		}
		// The restore-purchases row survives only on AppStore, MacAppStore and PC.
		if (NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.AppStore && NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.MacAppStore && NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.PC)
		{
			UnityEngine.Object.DestroyImmediate(GoItemRestorePurchases);
			GoItemRestorePurchases = null;
		}
	}

	public override void OnShow()
	{
		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(value: false);
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(value: true);
		// The back bar is hidden above, so no back handler is left active while this panel shows.
		SceneMain.Instance.OnPanelBarBackClicked = null;
		tk2dUIScrollableArea.ActiveSwipeList = null;
		ScollBarMusic.Value = Globals.options.MusicVolume;
		ScollBarSound.Value = Globals.options.SoundVolume;
		LabelButtonLanguage.text = Globals.textManager.GetText("LANGUAGENAME");
		LabelButtonLanguage.Commit();
		SpriteFlag.SetSprite("flag-" + Globals.options.Language);
		ToggleTime.IsOn = Globals.options.ShowTime;
		TogglePuzzlePreview.IsOn = Globals.options.PuzzlePreview;
		TogglePieceShadow.IsOn = Globals.options.PieceShadow;
		ToggleNotifications.IsOn = Globals.options.Notifications;
		ToggleOrganizedScatter.IsOn = Globals.options.OrganizedScatter;
		ToggleLargePuzzleArea.IsOn = Globals.options.LargePuzzleArea;
		// The fullscreen toggle mirrors the real screen mode, not a saved option.
		if (GoItemFullscreen != null)
		{
			ToggleFullscreen.IsOn = Screen.fullScreen;
		}
		if (GoItemGameCenter != null)
		{
			ToggleGameCenter.IsOn = Globals.options.UseGameSocial;
		}
		SetSortText();
		// Collider sizes are computed now and computed again 0.25 s later by the delayed Invoke.
		UpdateUiElements();
		Invoke("UpdateUiElements", 0.25f);
		float offsetY = 0f;
		int itemCount = 0;
		List<Transform> list = new List<Transform>();
		// Rows are gathered and sorted by object name, so on-screen order follows the names rather
		// than the hierarchy order.
		foreach (Transform transformContent in TransformContents)
		{
			if (transformContent != null)
			{
				list.Add(transformContent);
			}
		}
		list.Sort((Transform x, Transform y) => x.name.CompareTo(y.name));
		for (int i = 0; i < list.Count; i++)
		{
			Transform transform = list[i];
			// Inactive rows, including ones switched off elsewhere, take no slot, so the remaining
			// rows close up.
			if (transform != null && transform.gameObject.activeSelf)
			{
				transform.localPosition = new Vector3(0f, offsetY, 0f);
				// Rows stack downward from y = 0, one ITEM_HEIGHT apart.
				offsetY -= ITEM_HEIGHT;
				itemCount++;
			}
		}
		// The content length covers the visible rows plus 96 units; for example, 10 visible rows
		// give 10 × 76 + 96 = 856.
		ScrollableArea.ContentLength = ITEM_HEIGHT * itemCount + 96f;
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - LIST_OFFSET;
		// Ties the mouse-wheel step to the content length: with 856 units, one step moves 35 / 856
		// ≈ 0.041 of the range.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 35f / ScrollableArea.ContentLength;
		ScrollHelper.FadeInScrollbar(1.5f);
	}

	public override void OnHide()
	{
		// Toggle states are copied into the options and then saved with a backup, so the save
		// holds the final values.
		Globals.options.ShowTime = ToggleTime.IsOn;
		Globals.options.PuzzlePreview = TogglePuzzlePreview.IsOn;
		Globals.options.PieceShadow = TogglePieceShadow.IsOn;
		Globals.options.Notifications = ToggleNotifications.IsOn;
		Globals.options.OrganizedScatter = ToggleOrganizedScatter.IsOn;
		Globals.options.LargePuzzleArea = ToggleLargePuzzleArea.IsOn;
		if (GoItemGameCenter != null)
		{
			Globals.options.UseGameSocial = ToggleGameCenter.IsOn;
		}
		Globals.savegame.Save(withBackup: true);
		// Turning notifications off cancels all pending Android notifications on every hide.
		if (!Globals.options.Notifications)
		{
			EtceteraAndroid.cancelAllNotifications();
		}
		SceneMain.Instance.TextTime.gameObject.SetActive(Globals.options.ShowTime);
		SceneMain.Instance.ThePuzzle.SetPieceShadowState(setState: false);
		SceneMain.Instance.ThePuzzle.SetPuzzlePreviewState(setState: false);
		SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonOptions, this);
	}

	private void OnEnable()
	{
		ScollBarMusic.OnScroll += MusicOnScroll;
		ScollBarSound.OnScroll += SoundOnScroll;
	}

	private void OnDisable()
	{
		ScollBarMusic.OnScroll -= MusicOnScroll;
		ScollBarSound.OnScroll -= SoundOnScroll;
	}

	private void OnScroll()
	{
		ScrollHelper.FadeInScrollbar(1.5f);
	}

	/// <summary>
	/// Stores the new state, then builds the piece shadow only when a puzzle is being played and
	/// its shadow has not been created yet. The puzzle object is activated first if it is inactive.
	/// </summary>
	private void OnTogglePieceShadow()
	{
		Globals.options.PieceShadow = TogglePieceShadow.IsOn;
		if (SceneMain.Instance.ThePuzzle.PuzzleState == Puzzle.PUZZLE_STATE.PLAYING && !SceneMain.Instance.ThePuzzle.createdShadow)
		{
			if (!SceneMain.Instance.ThePuzzle.gameObject.activeInHierarchy)
			{
				SceneMain.Instance.ThePuzzle.gameObject.SetActive(value: true);
			}
			SceneMain.Instance.ThePuzzle.CreatePieceShadow();
		}
		ClickedCheckbox();
	}

	/// <summary>
	/// For each checkbox, FixColliderBounds runs first and the collider is then widened by 70 units
	/// and set to 75 high and 0.02 deep; a width of 200 becomes 270. The fullscreen and Game Center
	/// boxes are handled only when Awake kept their rows.
	/// </summary>
	private void UpdateUiElements()
	{
		float extraWidth = 70f;
		float y = 75f;
		float z = 0.02f;
		if (GoItemFullscreen != null)
		{
			Globals.FixColliderBounds(ItemCheckboxFullscreen);
			ColliderCheckboxFullscreen.size = new Vector3(ColliderCheckboxFullscreen.size.x + extraWidth, y, z);
		}
		if (GoItemGameCenter != null)
		{
			Globals.FixColliderBounds(ItemCheckboxGameCenter);
			ColliderCheckboxGameCenter.size = new Vector3(ColliderCheckboxGameCenter.size.x + extraWidth, y, z);
		}
		Globals.FixColliderBounds(ItemCheckboxPuzzlePreview);
		ColliderCheckboxPuzzlePreview.size = new Vector3(ColliderCheckboxPuzzlePreview.size.x + extraWidth, y, z);
		Globals.FixColliderBounds(ItemCheckboxPieceShadow);
		ColliderCheckboxPieceShadow.size = new Vector3(ColliderCheckboxPieceShadow.size.x + extraWidth, y, z);
		Globals.FixColliderBounds(ItemCheckboxTime);
		ColliderCheckboxTime.size = new Vector3(ColliderCheckboxTime.size.x + extraWidth, y, z);
		Globals.FixColliderBounds(ItemCheckboxNotifications);
		ColliderCheckboxNotifications.size = new Vector3(ColliderCheckboxNotifications.size.x + extraWidth, y, z);
		Globals.FixColliderBounds(ItemCheckboxOrganizedScatter);
		ColliderCheckboxOrganizedScatter.size = new Vector3(ColliderCheckboxOrganizedScatter.size.x + extraWidth, y, z);
		Globals.FixColliderBounds(ItemCheckboxLargePuzzleArea);
		ColliderCheckboxLargePuzzleArea.size = new Vector3(ColliderCheckboxLargePuzzleArea.size.x + extraWidth, y, z);
	}

	private void MusicOnScroll(tk2dUIScrollbar scrollbar)
	{
		// Values below 0.05 snap to 0, so 0.03 stores 0 while 0.05 stays 0.05; the music player
		// then reads the stored volume.
		Globals.options.MusicVolume = scrollbar.Value < 0.05f ? 0f : scrollbar.Value;
		SceneMain.Instance.TheMusicPlayer.UpdateVolume();
	}

	private void SoundOnScroll(tk2dUIScrollbar scrollbar)
	{
		Globals.options.SoundVolume = scrollbar.Value < 0.05f ? 0f : scrollbar.Value;
		// The UI audio source takes the saved value, so the bottom of the bar is silent here too.
		tk2dUIAudioManager.Instance.audioSrc.volume = Globals.options.SoundVolume;
	}

	public void ClickedCheckbox()
	{
		SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundPlacedPiece);
	}

	/// <summary>
	/// Flips the real screen mode and measures the colliders again 3 s later.
	/// </summary>
	public void CheckedFullscreen()
	{
		ClickedCheckbox();
		Screen.fullScreen = !Screen.fullScreen;
		Invoke("UpdateUiElements", 3f);
	}

	public void CheckedPuzzleArea()
	{
		ClickedCheckbox();
		// The area size change is not applied to the current puzzle, and the message tells the
		// player to start a new one.
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Start a new puzzle to see puzzle area size changes.", Globals.textManager.GetText("OK"));
	}

	/// <summary>
	/// The first press asks for confirmation; a Yes reply sets askedChangeLanguage and changes
	/// language, and any other reply does nothing. Once confirmed, later presses change the
	/// language at once.
	/// </summary>
	public void ButtonLanguage()
	{
		if (!askedChangeLanguage)
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("CHANGE LANGUAGE"), Globals.textManager.GetText("Yes"), Globals.textManager.GetText("No"), string.Empty, MessageBoxChangeLanguageReply);
		}
		else
		{
			ChangeLanguage();
		}
	}

	public void ButtonSort()
	{
		ChangeSort();
	}

	/// <summary>
	/// Swaps 0 and 1. Any other value is left as it is, and SetSortText then shows an empty label.
	/// </summary>
	public void ChangeSort()
	{
		switch (Globals.options.SortPuzzles)
		{
		case 0:
			Globals.options.SortPuzzles = 1;
			break;
		case 1:
			Globals.options.SortPuzzles = 0;
			break;
		}
		SetSortText();
	}

	public void SetSortText()
	{
		string sortText = string.Empty;
		// Only 0 and 1 map to text; any other value leaves the label empty.
		switch (Globals.options.SortPuzzles)
		{
		case 0:
			sortText = Globals.textManager.GetText("OPTION SORT STANDARD");
			break;
		case 1:
			sortText = Globals.textManager.GetText("OPTION SORT AZ");
			break;
		}
		LabelButtonSort.text = sortText;
		LabelButtonSort.Commit();
	}

	public void MessageBoxChangeLanguageReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			askedChangeLanguage = true;
			ChangeLanguage();
		}
	}

	/// <summary>
	/// Moves one step along a fixed cycle: Danish, Dutch, English, Finnish, French, German,
	/// Italian, Norwegian, Brazilian Portuguese, Russian, American Spanish, Swedish, then back to
	/// Danish. A language not in the switch moves to English.
	/// </summary>
	public void ChangeLanguage()
	{
		Globals.GAME_LANGUAGE_TYPE newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
		switch (Globals.gameLanguage)
		{
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH:
			newLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH;
			break;
		}
		Globals.gameLanguage = newLanguage;
		// The options string comes from Globals after the change and also names the flag sprite,
		// for example "flag-" plus that string.
		Globals.options.Language = Globals.GetLanguageString();
		SpriteFlag.SetSprite("flag-" + Globals.options.Language);
		UpdateLanguage();
		SetSortText();
	}

	/// <summary>
	/// Runs in order: set the language, refresh the text manager, and only then fetch the label
	/// text and update all localized text. It then handles the window resize and measures the
	/// colliders again, since label widths change with the text.
	/// </summary>
	public void UpdateLanguage()
	{
		Globals.SetGameLanguage();
		Globals.textManager.Refresh();
		Globals.ReplacePcBuildText();
		LabelButtonLanguage.text = Globals.textManager.GetText("LANGUAGENAME");
		LabelButtonLanguage.Commit();
		Globals.UpdateAllLocalizedText();
		SceneMain.Instance.ResizedWindow();
		UpdateUiElements();
	}

	private void ButtonCredits()
	{
		SceneMain.Instance.TheCreditsBehaviour.Activate();
	}

	private void ButtonHelp()
	{
		SceneMain.Instance.TheHelpBehaviour.Activate();
	}

	private void ButtonMoreGames()
	{
		SceneMain.Instance.TheShareListBehaviour.Activate();
	}

	private void ButtonResetPuzzles()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("RESET PUZZLES MESSAGE"), Globals.textManager.GetText("Yes"), Globals.textManager.GetText("No"), string.Empty, MessageBoxResetPuzzlesReply);
	}

	/// <summary>
	/// Starts a download for each shown pack group, passing OnCompletedDownloadPuzzles as the
	/// completion callback. One progress popup is shown however many groups start, even none.
	/// </summary>
	private void ButtonDownloadPuzzles()
	{
		foreach (PackDataGroup item in SceneMain.Instance.ThePacksBehaviour.ListAvailablePackData)
		{
			if (item != null && item.IsShown)
			{
				SceneMain.Instance.TheAutoDownloadManager.DownloadAllItems(item, showPopup: false, OnCompletedDownloadPuzzles);
			}
		}
		SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("MESSAGE DOWNLOADING PACK"), "progress", isProgressBar: true, showOnlyPointer: false, null, 3f);
	}

	/// <summary>
	/// Frees unused assets and forces a collection when the download manager calls this back.
	/// </summary>
	private void OnCompletedDownloadPuzzles()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	public void MessageBoxResetPuzzlesReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		// Puzzles are cleared and saved only on confirmation.
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			SceneMain.Instance.ThePacksBehaviour.ClearPuzzles();
			Globals.savegame.Save(withBackup: true);
		}
	}

	public void ButtonRestorePurchases()
	{
		NorvitiaIapSystem.Instance.RestoreItems();
		SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("PROGRESS RESTORING"), "progress", isProgressBar: true, showOnlyPointer: false, null, 3f);
	}

	/// <summary>
	/// Reads the message box text input, lowercases it and strips all spaces. If either check
	/// accepts it, a thank-you box is shown, the current pack selection is cleared and the puzzle
	/// menu is opened. Any other confirmed text shows the invalid-code box, and a non-confirm reply
	/// does nothing.
	/// </summary>
	private void skrivInnTallDesktop(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result != MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			return;
		}
		string myString = SceneMain.Instance.TheMessageBoxBehaviour.TextInput.Text.ToLower().Replace(" ", string.Empty)
			.Trim();
		if (SjekkTekstenV2(myString) || SjekkTekstenV1(myString))
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("THANKS FOR YOUR PURCHASE"), Globals.textManager.GetText("OK"));
			SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
			SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
			SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles();
			// If the first ButtonPuzzles call left the packs panel inactive, it is called again.
			if (!SceneMain.Instance.ThePacksBehaviour.IsActive)
			{
				SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles();
			}
		}
		else
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("PROMO CODE INVALID"), Globals.textManager.GetText("OK"));
		}
	}

	/// <summary>
	/// Reads letters as bijective base 26 (A = 1 … Z = 26) and then subtracts 1: "A" gives 0, "Z"
	/// gives 25, and "AA" gives (1 × 26 + 1) − 1 = 26. Non-letters add their character code minus
	/// 64. Long inputs wrap in unchecked int arithmetic.
	/// </summary>
	private int alpha2num(string input)
	{
		string upper = input.ToUpper();
		int length = upper.Length;
		int result = 0;
		for (int i = 0; i < length; i++)
		{
			result = result * 26 + upper[i] - 64;
		}
		return result - 1;
	}

	/// <summary>
	/// The inverse of alpha2num: 0 gives "A", 25 gives "Z", and 26 gives "A" then 26 / 26 − 1 = 0,
	/// which gives "A", so "AA". A negative n returns an empty string.
	/// </summary>
	private string num2alpha(long n)
	{
		string letters = string.Empty;
		for (long value = n; value >= 0; value = value / 26 - 1)
		{
			letters = (char)(value % 26 + 65) + letters;
		}
		return letters;
	}

	/// <summary>
	/// Tests bit n of value; for 5 (binary 101), n = 2 is true and n = 1 is false.
	/// </summary>
	private bool checkBit(int value, int n)
	{
		return ((uint)value & (uint)(1 << n)) != 0;
	}

	private bool SjekkTekstenV1(string tekst)
	{
		return false;
	}

	private bool SjekkTekstenV2(string tekst)
	{
		// Passes the trimmed text to the credits behaviour's check.
		return SceneMain.Instance.TheCreditsBehaviour.SjekkTallet2(tekst.Trim());
	}

	/// <summary>
	/// Choosing the set already selected does nothing; otherwise the selection marker moves and the
	/// options store the new set.
	/// </summary>
	public void SelectedPieceSet(PieceSetItem pieceSet)
	{
		if (CurrentPieceSetItem != pieceSet)
		{
			if (CurrentPieceSetItem != null)
			{
				CurrentPieceSetItem.SpriteSelected.gameObject.SetActive(value: false);
			}
			CurrentPieceSetItem = pieceSet;
			CurrentPieceSetItem.SpriteSelected.gameObject.SetActive(value: true);
			Globals.options.PieceSet = pieceSet.PieceSet;
		}
	}

	public void MessageBoxBackgroundPremiumReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		// On confirmation, opens the shop at the top of the list found by looking up "premium"
		// across the pack groups.
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonShop();
			SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
			SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList("premium"));
		}
	}

	public void MessageBoxBackgroundReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			// Loads the item that was held while the mobile-data question was open. The popup here
			// is created with showOnlyPointer true.
			IsDownloadingBackground = true;
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("background downloading"), "progress", isProgressBar: true, showOnlyPointer: true, null, 3f);
			StartLoadingBackground(AskBackgroundItem);
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
		}
	}

	/// <summary>
	/// Checks in order: the same background closes the menu; a premium one without KulKar shows a
	/// box whose reply can lead to the shop; a downloadable one not yet cached depends on the
	/// network; anything else loads at once with no popup.
	/// </summary>
	public void SelectedBackground(BackgroundItem background)
	{
		if (CurrentBackgroundItem == background)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
		}
		else if (background.IsPremium && !Globals.options.KulKar)
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("background premium"), Globals.textManager.GetText("OK"), string.Empty, string.Empty, MessageBoxBackgroundPremiumReply);
		}
		else if (background.IsDownloadable && !background.IsFileCached())
		{
			// No connection shows a message, a local network downloads at once, and carrier data
			// asks first. Other reachability values do nothing.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("background no internet"), Globals.textManager.GetText("OK"));
			}
			else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
			{
				IsDownloadingBackground = true;
				SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("background downloading"), "progress", isProgressBar: true, showOnlyPointer: false, null, 3f);
				StartLoadingBackground(background);
				SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
			}
			else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
			{
				AskBackgroundItem = background;
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("background ask download"), Globals.textManager.GetText("Yes"), Globals.textManager.GetText("No"), string.Empty, MessageBoxBackgroundReply);
			}
		}
		else
		{
			StartLoadingBackground(background);
		}
	}

	/// <summary>
	/// DownloadingBackgroundItem must be set before the request, because SelectLoadedBackground
	/// reads it to know which item the texture belongs to.
	/// </summary>
	public void StartLoadingBackground(BackgroundItem background)
	{
		DownloadingBackgroundItem = background;
		SceneMain.Instance.TheBackgroundDownloadManager.DownloadBackground(background);
	}

	/// <summary>
	/// Moves the selection marker to the item being loaded, stores its name in the options and puts
	/// the texture on the first background material. If the back bar is showing with a handler, the
	/// handler runs, and an open game menu is closed.
	/// </summary>
	public void SelectLoadedBackground(Texture2D t)
	{
		if (IsDownloadingBackground)
		{
			IsDownloadingBackground = false;
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("background finished"), "check", isProgressBar: false, showOnlyPointer: false, null, 3f);
		}
		if (CurrentBackgroundItem != null)
		{
			CurrentBackgroundItem.SpriteSelected.gameObject.SetActive(value: false);
		}
		CurrentBackgroundItem = DownloadingBackgroundItem;
		CurrentBackgroundItem.SpriteSelected.gameObject.SetActive(value: true);
		Globals.options.Background = CurrentBackgroundItem.Background;
		SceneMain.Instance.ScDataBackground.inst.materialInsts[0].mainTexture = t;
		if (SceneMain.Instance.TransformPanelBarBackMenu.gameObject.activeSelf && SceneMain.Instance.OnPanelBarBackClicked != null)
		{
			SceneMain.Instance.OnPanelBarBackClicked();
		}
		if (SceneMain.Instance.TheGameMenuBehaviour.PanelState == PANEL_STATE.SHOWING)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
		}
	}

	/// <summary>
	/// Linear search ignoring case, so "Wood" matches "wood"; returns null when nothing matches.
	/// </summary>
	public BackgroundItem FindBackgroundItem(string background)
	{
		for (int i = 0; i < ListBackgroundItems.Count; i++)
		{
			BackgroundItem backgroundItem = ListBackgroundItems[i];
			if (backgroundItem.Background.ToLower() == background.ToLower())
			{
				return backgroundItem;
			}
		}
		return null;
	}
}
