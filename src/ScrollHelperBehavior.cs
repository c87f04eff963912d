using UnityEngine;

/// <summary>
/// Shows a list's scrollbar for a while after the list moves.
/// </summary>
public class ScrollHelperBehavior : MonoBehaviour
{
	public tk2dUIScrollbar Scrollbar;

	public void FadeInScrollbar(float seconds)
	{
		Scrollbar.gameObject.SetActive(true);
		CancelInvoke("HideScrollbar");
		Invoke("HideScrollbar", seconds);
	}

	void HideScrollbar()
	{
		Scrollbar.gameObject.SetActive(false);
	}
}
