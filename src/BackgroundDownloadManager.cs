/*
 * Fetches a background image from the asset bundle URL plus the item's file path via the inherited
 * DownloadItem. A received texture goes to the options screen for selection, and a failure shows a
 * three-second popup.
 */
using UnityEngine;

public class BackgroundDownloadManager : PackDownloadManager
{
	public void DownloadBackground(BackgroundItem background)
	{
		// A null item returns without starting a download or showing any popup.
		if (background == null)
		{
			return;
		}
		DownloadItem(Globals.GetAssetBundleUrlConst() + background.GetFilePath(), null, false, false, false, false, true, null, OnFailed, null, OnGetTexture, false);
	}

	public void OnFailed()
	{
		SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("background failed", string.Empty), "cross", false, false, null, 3f);
	}

	public void OnGetTexture(Texture2D t)
	{
		SceneMain.Instance.TheOptionsBehaviour.SelectLoadedBackground(t);
	}
}
