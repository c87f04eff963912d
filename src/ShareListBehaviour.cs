/*
 * A MAIN-type panel using SceneMain's share panel transform.
 */
using UnityEngine;

public class ShareListBehaviour : NorvitiaPanel
{
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainShare;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}
}
