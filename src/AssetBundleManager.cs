using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one download per URL until it is unloaded.
/// </summary>
public static class AssetBundleManager
{
	static Dictionary<string, WWW> downloads = new Dictionary<string, WWW>();

	/// <summary>
	/// The download of the URL, or of its cached file when fromCache; one already running is
	/// returned as it is.
	/// </summary>
	public static WWW GetAssetBundle(string url, bool isNetwork, bool isAssetBundle, bool fromCache)
	{
		WWW www;
		if (!downloads.TryGetValue(url, out www))
		{
			www = new WWW(fromCache ? "file://" + PackDownloadManager.GetCachedPath(url) : url);
			downloads[url] = www;
		}
		return www;
	}

	public static bool IsAlreadyLoaded(string url)
	{
		return downloads.ContainsKey(url);
	}

	public static void UnloadAssetBundle(string url)
	{
		WWW www;
		if (downloads.TryGetValue(url, out www))
		{
			www.Dispose();
			downloads.Remove(url);
		}
	}
}
