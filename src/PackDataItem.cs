using System;
using System.IO;
using UnityEngine;

/// <summary>
/// One puzzle of a pack: the addresses of its images and its saved progress.
/// </summary>
public class PackDataItem : PackDataBase
{
	public PackDataItem(string theID)
	{
		ID = theID;
	}

	/// <summary>
	/// A custom photo's puzzle belongs to the custom photo group; its images are files in the custom folder.
	/// </summary>
	public bool IsCustom
	{
		get
		{
			PackDataGroup group = Parent as PackDataGroup;
			return group != null && group.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO;
		}
	}

	/// <summary>
	/// PlayerPrefs key of the puzzle's saved progress.
	/// </summary>
	public string SaveKey
	{
		get { return "s.p." + ID.Replace("/", "-"); }
	}

	/// <summary>
	/// "puzzles/(pack)/(id).jpg", or "(id)-preview.jpg" for the preview, "-2x" before ".jpg" on HD screens.
	/// A custom photo gives its file; its preview file when there is one.
	/// </summary>
	public override string GetDownloadUrl(bool isPreview = false, bool isFeatured = false)
	{
		if (IsCustom)
		{
			string preview = GetCustomPath("-preview");
			return "file://" + (isPreview && File.Exists(preview) ? preview : GetCustomPath(string.Empty));
		}

		return Globals.GetAssetBundleUrlConst() + "puzzles/" + Parent.ID + "/" + ID + (isPreview ? "-preview" : string.Empty) + (Globals.Is2x ? "-2x" : string.Empty) + ".jpg";
	}

	string GetCustomPath(string suffix)
	{
		return Path.Combine(NorvitiaImagePicker.GetCustomFolder(), ID + suffix + ".jpg");
	}

	/// <summary>
	/// Releases the puzzle's image.
	/// </summary>
	public void ClearPuzzle()
	{
		TextureMain = null;
	}

	public void ClearSave()
	{
		PlayerPrefs.DeleteKey(SaveKey);
	}

	/// <summary>
	/// Removes a custom photo's files and takes it out of its group; other puzzles are kept.
	/// </summary>
	public void DeletePuzzle()
	{
		if (!IsCustom)
			return;

		try
		{
			File.Delete(GetCustomPath(string.Empty));
			File.Delete(GetCustomPath("-preview"));
		}
		catch (Exception)
		{
		}

		((PackDataGroup)Parent).ListChildren.Remove(this);
	}
}
