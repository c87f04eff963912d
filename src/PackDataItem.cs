using System.IO;
using UnityEngine;

// One puzzle of a pack: the addresses of its images and its saved progress.
public class PackDataItem : PackDataBase {
	
	public PackDataItem(string theID) {
		ID = theID;
	}
	
	// A custom photo's puzzle belongs to the custom photo group; its images are files in the custom folder.
	public bool IsCustom {
		get {
			PackDataGroup group = Parent as PackDataGroup;
			return group != null && group.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO;
		}
	}
	
	// PlayerPrefs key of the puzzle's saved progress.
	public string SaveKey {
		get { return "s.p." + ID.Replace("/", "-"); }
	}
	
	// "puzzles/(pack)/(id).jpg", or "(id)-preview.jpg" for the preview, "-2x" before ".jpg" on HD screens.
	// A custom photo gives its file; its preview file when there is one.
	public override string GetDownloadUrl(bool isPreview = false, bool isFeatured = false) {
		if (IsCustom) {
			string preview = GetCustomPath("-preview");
			return "file://" + (isPreview && File.Exists(preview) ? preview : GetCustomPath(string.Empty));
		}
		
		return Globals.GetAssetBundleUrlConst() + "puzzles/" + Parent.ID + "/" + ID + (isPreview ? "-preview" : string.Empty) + (Globals.Is2x ? "-2x" : string.Empty) + ".jpg";
	}
	
	string GetCustomPath(string suffix) {
		return Path.Combine(NorvitiaImagePicker.GetCustomFolder(), ID + suffix + ".jpg");
	}
	
	// Releases the puzzle's image.
	public void ClearPuzzle() {
		TextureMain = null;
	}
	
	public void ClearSave() {
		PlayerPrefs.DeleteKey(SaveKey);
	}
	
	// Removes a custom photo's files, with the copies the download manager cached of them, and takes it out of
	// its group; other puzzles are kept.
	public void DeletePuzzle() {
		if (!IsCustom) {
			return;
		}
		
		foreach (string file in new string[] { GetCustomPath(string.Empty), GetCustomPath("-preview") }) {
			PackDownloadManager.DeleteCachedFile(file);
			PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath("file://" + file));
		}
		
		((PackDataGroup)Parent).ListChildren.Remove(this);
	}
}
