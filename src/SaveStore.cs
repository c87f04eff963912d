using UnityEngine;

/// <summary>
/// Key-value store of the save: the device's PlayerPrefs and, when asked, the cloud store.
/// </summary>
public class SaveStore
{
	/// <summary>
	/// Looks in the cloud (checkIcloud) and on the device (checkLocal), the cloud first when
	/// icloudFirst; defaultValue when neither has the key.
	/// </summary>
	public string GetString(string key, string defaultValue, bool checkIcloud, bool checkLocal, bool icloudFirst)
	{
		string cloud = checkIcloud ? CloudKeyValueStore.GetString(key) : null;
		string local = checkLocal && PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
		string value = icloudFirst ? (cloud ?? local) : (local ?? cloud);
		return value ?? defaultValue;
	}

	public void SetString(string key, string value, bool toCloud)
	{
		PlayerPrefs.SetString(key, value);
		if (toCloud)
		{
			CloudKeyValueStore.SetString(key, value);
		}
	}
}
