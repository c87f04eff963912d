using UnityEngine;

/// <summary>
/// The panel shown at startup; on a first launch it carries the tutorial's touch message.
/// </summary>
public class StartupBehaviour : NorvitiaPanel
{
	public tk2dTextMesh LabelTitle;

	public tk2dTextMesh LabelMessage;

	public tk2dTextMesh LabelTutorial;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainStartup;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}

	/// <summary>
	/// Fills the labels in the current language; the tutorial message stays hidden.
	/// </summary>
	public void Setup()
	{
		SetText(LabelTitle, Globals.GAMENAME);
		SetText(LabelMessage, Globals.textManager.GetText("startup message"));
		LabelTutorial.gameObject.SetActive(false);
	}

	public void ShowTutorialMessage()
	{
		SetText(LabelTutorial, Globals.textManager.GetText("tutorial touch"));
		LabelTutorial.gameObject.SetActive(true);
	}

	void SetText(tk2dTextMesh label, string text)
	{
		label.text = text;
		label.maxChars = text.Length;
		label.Commit();
	}
}
