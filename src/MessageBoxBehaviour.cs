using System;
using UnityEngine;

/// <summary>
/// A modal box with a message and one (OK) or two (YES_NO) buttons; the answer goes to the
/// callback given to Show.
/// </summary>
public class MessageBoxBehaviour : MonoBehaviour
{
	public enum MSGBOX_TYPE { OK, YES_NO }

	public enum MSGBOX_RESULT { CONFIRM, CANCEL }

	// A long message is drawn at this scale so it fits the box.
	const float LONG_MESSAGE_SCALE = 0.75f;

	public tk2dTextMesh LabelMessage;

	public tk2dTextMesh LabelButtonConfirm;

	public tk2dTextMesh LabelButtonCancel;

	public GameObject GoButtonCancel;

	public tk2dUITextInput TextInput;

	MSGBOX_TYPE type;

	Action<MSGBOX_RESULT> callback;

	bool isActive;

	public bool IsActive
	{
		get { return isActive; }
	}

	/// <summary>
	/// thirdText is taken for the callers' sake: no box type has a third button.
	/// </summary>
	public void Show(MSGBOX_TYPE type, string text, string confirmText, string cancelText = "", string thirdText = "", Action<MSGBOX_RESULT> callback = null, bool isLongMessage = false)
	{
		this.type = type;
		this.callback = callback;

		SetText(LabelMessage, text);
		float scale = isLongMessage ? LONG_MESSAGE_SCALE : 1.0f;
		LabelMessage.transform.localScale = new Vector3(scale, scale, 1.0f);
		SetText(LabelButtonConfirm, confirmText);
		SetText(LabelButtonCancel, cancelText);
		GoButtonCancel.SetActive(type == MSGBOX_TYPE.YES_NO);

		isActive = true;
		SceneMain.Instance.TransformPanelMessageBox.gameObject.SetActive(true);
	}

	public void ButtonConfirm()
	{
		Answer(MSGBOX_RESULT.CONFIRM);
	}

	public void ButtonCancel()
	{
		Answer(MSGBOX_RESULT.CANCEL);
	}

	/// <summary>
	/// The back key: No on a question, OK on a message.
	/// </summary>
	public void ButtonBack()
	{
		Answer(type == MSGBOX_TYPE.YES_NO ? MSGBOX_RESULT.CANCEL : MSGBOX_RESULT.CONFIRM);
	}

	void Answer(MSGBOX_RESULT result)
	{
		// The box is hidden before the callback, which may show a new box.
		Action<MSGBOX_RESULT> answer = callback;
		callback = null;
		isActive = false;
		SceneMain.Instance.TransformPanelMessageBox.gameObject.SetActive(false);

		if (answer != null)
		{
			answer(result);
		}
	}

	void SetText(tk2dTextMesh label, string text)
	{
		label.text = text;
		label.maxChars = text.Length;
		label.Commit();
	}
}
