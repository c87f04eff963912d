using System.IO;
using UnityEngine;

/// <summary>
/// Picks the player's own photos for custom puzzles; they are kept in the custom folder.
/// </summary>
public class NorvitiaImagePicker : MonoBehaviour
{
	public static string GetCustomFolder()
	{
		return Application.persistentDataPath + "/custom/";
	}

	/// <summary>
	/// Makes sure the custom folder exists before a photo is picked.
	/// </summary>
	public void Setup()
	{
		Directory.CreateDirectory(GetCustomFolder());
	}
}
