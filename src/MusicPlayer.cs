using UnityEngine;

/// <summary>
/// Plays the music on its object's audio source.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
	public void UpdateVolume()
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source != null)
		{
			source.volume = Globals.options.MusicVolume;
		}
	}
}
