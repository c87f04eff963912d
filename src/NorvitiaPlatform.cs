using UnityEngine;

/// <summary>
/// Which store build this is. The scene's object sets it on Awake and starts the store.
/// </summary>
public class NorvitiaPlatform : MonoBehaviour
{
	public enum PlatformType
	{
		PC,
		Web,
		GooglePlay,
		Amazon,
		AppStore,
		MacAppStore
	}

	public static PlatformType platformType = PlatformType.GooglePlay;

	// Set in the scene.
	public PlatformType Platform = PlatformType.GooglePlay;

	void Awake()
	{
		platformType = Platform;
	}

	void Start()
	{
		NorvitiaIapSystem.Instance.Setup(this);
	}
}
