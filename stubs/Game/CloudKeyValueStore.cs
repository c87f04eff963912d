// Stand-in for the iCloud key-value store (the cloud service is not available here): the keys are
// kept in a file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class CloudKeyValueStore
{
	const string FILE_NAME = "cloud.json";

	static Dictionary<string, string> values;
	static string loadedPath;

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, FILE_NAME); } }

	// Read again when the data folder changes.
	static Dictionary<string, string> Values
	{
		get
		{
			if (loadedPath != FilePath)
			{
				loadedPath = FilePath;
				values = File.Exists(loadedPath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedPath)) : new Dictionary<string, string>();
			}
			return values;
		}
	}

	/// <summary>Null when the key is not stored.</summary>
	public static string GetString(string key)
	{
		string value;
		return Values.TryGetValue(key, out value) ? value : null;
	}

	public static void SetString(string key, string value)
	{
		Values[key] = value;
	}

	/// <summary>Writes the keys to the file.</summary>
	public static void Synchronize()
	{
		Dictionary<string, string> current = Values;
		if (current.Count > 0)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedPath)));
			File.WriteAllText(loadedPath, JsonSerializer.Serialize(current));
		}
	}
}
