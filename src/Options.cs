/// <summary>
/// The player's settings and progress, with their first-launch values. Savegame stores every
/// public field.
/// </summary>
public class Options
{
	public bool FirstLaunch = true;
	public int InstallDate = Globals.GetTodaysDateAsInt();
	public int LastPlayedDate;
	public int DaysPlayed;
	public string ShownUpdateMessage = string.Empty;
	public string Language = string.Empty;

	public float MusicVolume = 1f;
	public float SoundVolume = 1f;
	public bool ShowTime = true;
	public bool PuzzlePreview = true;
	public bool PieceShadow = true;
	public bool OrganizedScatter;
	public bool LargePuzzleArea;
	public bool UseGameSocial = true;
	public int SortPuzzles;
	public int PieceSet;
	public string Background = "ScBackground-01";

	public bool Notifications = true;
	public int AndroidWeeklyNotificationId = -1;
	public int AndroidWeeklyNotificationId10 = -1;
	public int AndroidWeeklyNotificationId14 = -1;

	// The premium purchase, and any purchase.
	public bool KulKar;
	public bool KulFyr;
	// Bought pack ids, each followed by "|".
	public string BoughtPacks = string.Empty;

	public bool RateShow = true;
	public int RateAskCount;
	public bool DidRate;

	public bool TutorialPuzzleMenuClicked;
	// Puzzle ids with progress, each followed by "|", and the one played last.
	public string InProgress = string.Empty;
	public string PreviousProgress = string.Empty;
	public string CurrentCustomDailys = string.Empty;
}
