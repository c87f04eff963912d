/*
 * A MAIN-type panel whose transform is SceneMain's help panel.
 */
using UnityEngine;

public class HelpBehaviour : NorvitiaPanel
{
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainHelp;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}
}
