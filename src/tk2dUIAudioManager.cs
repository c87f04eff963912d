using UnityEngine;

/// <summary>
/// Audio manager for 2D toolkit UI. It uses this to play UI sound events.
/// This is a simple singleton.
/// </summary>
[AddComponentMenu("2D Toolkit/UI/Core/tk2dUIAudioManager")]
public class tk2dUIAudioManager : MonoBehaviour
{
    static tk2dUIAudioManager instance;
    public AudioSource audioSrc;
    public static tk2dUIAudioManager Instance 
    {
        get
        {
            // FindObjectOfType runs only while no instance is cached; if none exists in the scene,
            // a new GameObject is created so callers never get null.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(tk2dUIAudioManager)) as tk2dUIAudioManager;
                if (instance == null)
                {
                    GameObject uiAudioMgr = new GameObject("tk2dUIAudioManager");
                    instance = uiAudioMgr.AddComponent<tk2dUIAudioManager>();
                }
            }
            return instance;
        }
    }

    void Awake() 
    {
        // The first manager to wake becomes the instance; a later duplicate removes only its
        // component, not its GameObject.
        if (instance == null) {
            instance = this;
        }
        else if (instance != this) {
            Destroy(this);
            return;
        }

        // Setup is skipped for a destroyed duplicate because of the early return above.
        Setup();
    }

    /// <summary>
    /// Sets up the required audio sources
    /// </summary>
    void Setup() 
    {
        // check gameObject for audio source
        // If one exists, use that
        // otherwise create one
        if (audioSrc == null)
        {
            audioSrc = gameObject.GetComponent<AudioSource>();
        }

        // A created AudioSource gets playOnAwake turned off so it stays silent until Play is
        // called.
        if (audioSrc == null)
        {
            audioSrc = gameObject.AddComponent<AudioSource>();
            audioSrc.playOnAwake = false;
        }
    }

    /// <summary>
    /// Plays a specified clip
    /// </summary>
    /// <param name = "clip">
    /// The <see cref="AudioClip"/> clip to be played
    /// </param>
    public void Play(AudioClip clip)
    {
        // The clip is scaled by the global listener volume, which applies on top of the listener's
        // own volume.
        audioSrc.PlayOneShot(clip, AudioListener.volume);
    }
}
