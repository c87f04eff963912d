using UnityEngine;

/// <summary>
/// The game's sound clips and a few audio sources on this object, used in turn so sounds can
/// overlap.
/// </summary>
public class SoundCore : MonoBehaviour
{
	const int NUM_SOURCES = 4;

	public AudioClip SoundPlacedPiece;
	public AudioClip SoundStar;

	AudioSource[] sources;
	int nextSource;

	public AudioSource GetNextAudioSource()
	{
		if (sources == null)
		{
			sources = new AudioSource[NUM_SOURCES];
			for (int i = 0; i < NUM_SOURCES; i++)
			{
				sources[i] = gameObject.AddComponent<AudioSource>();
				sources[i].playOnAwake = false;
			}
		}
		AudioSource source = sources[nextSource];
		nextSource = (nextSource + 1) % NUM_SOURCES;
		return source;
	}

	public void PlaySound(AudioSource source)
	{
		source.volume = Globals.options.SoundVolume;
		source.Play();
	}
}
