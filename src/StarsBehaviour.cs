using UnityEngine;

/// <summary>
/// The stars shown over a finished puzzle for a moment.
/// </summary>
public class StarsBehaviour : MonoBehaviour
{
	const float SHOW_TIME = 2.0f;

	public void Show(bool playSound)
	{
		SceneMain.Instance.TransformPanelStars.gameObject.SetActive(true);
		if (playSound)
		{
			SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundStar);
		}

		CancelInvoke();
		Invoke("Hide", SHOW_TIME);
	}

	void Hide()
	{
		SceneMain.Instance.TransformPanelStars.gameObject.SetActive(false);
	}
}
