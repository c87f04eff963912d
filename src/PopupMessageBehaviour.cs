using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Short messages with an icon, shown one after another, each for its time.
/// </summary>
public class PopupMessageBehaviour : MonoBehaviour
{
	// Degrees a second a progress icon turns.
	const float ICON_TURN_SPEED = 360.0f;

	public tk2dTextMesh LabelMessage;

	public tk2dBaseSprite SpriteIcon;

	// The first item is the one showing.
	List<PopupMessageItem> queue = new List<PopupMessageItem>();

	float timeLeft;

	public void Show(string message, string icon, bool isProgressBar, bool showOnlyPointer, Goal goal = null, float time = 3.0f)
	{
		queue.Add(new PopupMessageItem(message, icon, isProgressBar, showOnlyPointer, goal, time));
		if (queue.Count == 1)
		{
			ShowFirst();
		}
	}

	void ShowFirst()
	{
		PopupMessageItem item = queue[0];
		LabelMessage.text = item.Message;
		LabelMessage.maxChars = item.Message.Length;
		LabelMessage.Commit();
		SpriteIcon.SetSprite(item.Icon);
		SpriteIcon.transform.localRotation = Quaternion.identity;
		timeLeft = item.TimeShow;
		SceneMain.Instance.TransformPanelPopupMessage.gameObject.SetActive(true);
	}

	void Update()
	{
		if (queue.Count == 0)
		{
			return;
		}

		PopupMessageItem item = queue[0];
		if (item.RotateIcon)
		{
			SpriteIcon.transform.Rotate(-Vector3.forward * ICON_TURN_SPEED * Time.deltaTime);
		}

		timeLeft -= Time.deltaTime;
		// An item that waits for the next message stays past its time until one is queued.
		if (timeLeft > 0 || (item.WaitUntilNextMessage && queue.Count == 1))
		{
			return;
		}

		queue.RemoveAt(0);
		if (queue.Count > 0)
		{
			ShowFirst();
		}
		else
		{
			SceneMain.Instance.TransformPanelPopupMessage.gameObject.SetActive(false);
		}
	}
}
