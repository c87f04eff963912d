using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Saves and loads the options, field by field, and the state of every pack through the
/// key-value store.
/// </summary>
public class Savegame
{
	const string OPTION_PREFIX = "o.";

	public SaveStore save = new SaveStore();

	/// <summary>
	/// A cloud load takes the cloud's values first and the device's where the cloud has none.
	/// </summary>
	public void Load(bool cloud)
	{
		foreach (FieldInfo field in typeof(Options).GetFields())
		{
			string value = save.GetString(OPTION_PREFIX + field.Name, null, cloud, true, cloud);
			if (value == null)
			{
				continue;
			}
			try
			{
				field.SetValue(Globals.options, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
			}
			catch (Exception)
			{
				// A value that does not parse keeps the current one.
			}
		}

		if (SceneMain.Instance != null && SceneMain.Instance.ThePacksBehaviour != null)
		{
			foreach (PackDataGroup pack in SceneMain.Instance.ThePacksBehaviour.ListPackData)
			{
				pack.Load(cloud);
			}
		}
	}

	/// <summary>
	/// withBackup also copies the options to the cloud store. Packs always go to both.
	/// </summary>
	public void Save(bool withBackup)
	{
		foreach (FieldInfo field in typeof(Options).GetFields())
		{
			save.SetString(OPTION_PREFIX + field.Name, Convert.ToString(field.GetValue(Globals.options), CultureInfo.InvariantCulture), withBackup);
		}

		if (SceneMain.Instance != null && SceneMain.Instance.ThePacksBehaviour != null)
		{
			foreach (PackDataGroup pack in SceneMain.Instance.ThePacksBehaviour.ListPackData)
			{
				pack.Save();
			}
		}

		PlayerPrefs.Save();
		CloudKeyValueStore.Synchronize();
	}
}
