using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Game-wide state and helpers: the options, the save, the texts, the language and the platform
/// checks.
/// </summary>
public static class Globals
{
	public const string GAMENAME = "Jigsaw Puzzles";

	public enum GAME_LANGUAGE_TYPE
	{
		LANGUAGE_ENGLISH,
		LANGUAGE_DANISH,
		LANGUAGE_DUTCH,
		LANGUAGE_FINNISH,
		LANGUAGE_FRENCH,
		LANGUAGE_GERMAN,
		LANGUAGE_ITALIAN,
		LANGUAGE_NORWEGIAN,
		LANGUAGE_BRAZIL_PORTUGUESE,
		LANGUAGE_RUSSIAN,
		LANGUAGE_AMERICAN_SPANISH,
		LANGUAGE_SWEDISH
	}

	public static Options options = new Options();
	public static Savegame savegame;
	public static TextManager textManager = new TextManager();
	public static Camera CameraGame;
	public static GAME_LANGUAGE_TYPE gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
	public static bool ScheduledCloudLoad;
	public static string GotCrashedCustomPhoto = string.Empty;
	public static List<GuiAnchor> ListGuiAnchor = new List<GuiAnchor>();
	// HD screens load the "-2x" images.
	public static bool Is2x;

	/// <summary>
	/// Base URL of the content server, ending in "/". Defaults to the CONTENT_URL environment
	/// variable.
	/// </summary>
	public static string ContentUrl = Environment.GetEnvironmentVariable("CONTENT_URL") ?? string.Empty;

	public static void Log(object message)
	{
		Debug.Log(message);
	}

	/// <summary>
	/// Today as a number, e.g. 20240131.
	/// </summary>
	public static int GetTodaysDateAsInt()
	{
		DateTime today = DateTime.Today;
		return today.Year * 10000 + today.Month * 100 + today.Day;
	}

	/// <summary>
	/// The inverse of GetTodaysDateAsInt. A number that is no date gives today.
	/// </summary>
	public static DateTime GetIntDateAsDateTime(int date)
	{
		DateTime result;
		if (DateTime.TryParseExact(date.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
		{
			return result;
		}
		return DateTime.Today;
	}

	public static int TryParseInt(string text, int defaultValue)
	{
		int result;
		return int.TryParse(text, out result) ? result : defaultValue;
	}

	public static void SetGameResolutionScale(Camera camera, tk2dCamera tk2dCamera)
	{
		Is2x = camera != null && camera.pixelHeight >= 1200;
	}

	/// <summary>
	/// Sets gameLanguage from options.Language. An empty or unknown name gives English, which is
	/// then stored in the options.
	/// </summary>
	public static void SetGameLanguage()
	{
		gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
		foreach (GAME_LANGUAGE_TYPE language in Enum.GetValues(typeof(GAME_LANGUAGE_TYPE)))
		{
			if (GetLanguageString(language) == options.Language)
			{
				gameLanguage = language;
			}
		}
		options.Language = GetLanguageString();
	}

	/// <summary>
	/// The lower-case name of the current language, e.g. "english" or "brazilportuguese": the text
	/// file's name and the flag sprite's suffix.
	/// </summary>
	public static string GetLanguageString()
	{
		return GetLanguageString(gameLanguage);
	}

	static string GetLanguageString(GAME_LANGUAGE_TYPE language)
	{
		return language.ToString().Substring("LANGUAGE_".Length).Replace("_", string.Empty).ToLower();
	}

	/// <summary>
	/// On PC builds the player clicks, so "tap" reads "click".
	/// </summary>
	public static void ReplacePcBuildText()
	{
		if (IsPcBuild())
		{
			textManager.ReplaceWord("tap", "click");
		}
	}

	/// <summary>
	/// Turns the text meshes showing a text of the previous language into the current one.
	/// </summary>
	public static void UpdateAllLocalizedText()
	{
		foreach (tk2dTextMesh textMesh in UnityEngine.Object.FindObjectsOfType(typeof(tk2dTextMesh)))
		{
			string text = textManager.Translate(textMesh.text);
			if (text != textMesh.text)
			{
				textMesh.text = text;
				textMesh.Commit();
			}
		}
	}

	/// <summary>
	/// The puzzle's time text shows as the options say.
	/// </summary>
	public static void UpdatePuzzleTextManager()
	{
		SceneMain scene = SceneMain.Instance;
		if (scene != null && scene.TextTime != null)
		{
			scene.TextTime.gameObject.SetActive(options.ShowTime);
		}
		if (scene != null && scene.TextTimeShadow != null)
		{
			scene.TextTimeShadow.gameObject.SetActive(options.ShowTime);
		}
	}

	/// <summary>
	/// This version has a "New in this version" message.
	/// </summary>
	public static bool HasUpdateMessage()
	{
		return true;
	}

	public static bool IsPcBuild()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore;
	}

	public static bool IsStandalonePcBuild()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC;
	}

	public static bool IsWeb()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web;
	}

	/// <summary>
	/// Tablets have squarer screens than phones: 4:3 or 3:2 at most.
	/// </summary>
	public static bool IsTablet()
	{
		float shortSide = Mathf.Min(Screen.width, Screen.height);
		return shortSide > 0 && Mathf.Max(Screen.width, Screen.height) / shortSide <= 1.5f;
	}

	public static bool IsLowMemoryDevice()
	{
		return SystemInfo.systemMemorySize < 1024;
	}

	public static Vector3 GetMousePosition(float z = 0f)
	{
		return new Vector3(Input.mousePosition.x, Input.mousePosition.y, z);
	}

	/// <summary>
	/// Resets the item's collider to the size of its sprite (on its object, else the first below it),
	/// so callers may widen it again.
	/// </summary>
	public static void FixColliderBounds(tk2dUIItem item)
	{
		BoxCollider collider = item.GetComponent<BoxCollider>();
		tk2dBaseSprite sprite = item.GetComponentInChildren<tk2dBaseSprite>();
		if (collider != null && sprite != null)
		{
			Vector3 size = sprite.CurrentSprite.GetBounds().size;
			collider.size = new Vector3(size.x, size.y, collider.size.z);
		}
	}

	public static string GetAssetBundleUrlConst()
	{
		return ContentUrl;
	}
}
