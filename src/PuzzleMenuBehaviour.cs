using UnityEngine;

/// <summary>
/// The menu shown during play (the pause menu).
/// </summary>
public class PuzzleMenuBehaviour : NorvitiaPanel
{
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelBarPuzzleMenu;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.BAR;
	}

	/// <summary>
	/// Pauses by opening this menu, or resumes by closing it.
	/// </summary>
	public void ButtonPause()
	{
		Activate();
	}
}
