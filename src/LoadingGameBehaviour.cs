/*
 * A MAIN-type panel placed at SceneMain's loading-game panel transform.
 */
using UnityEngine;

public class LoadingGameBehaviour : NorvitiaPanel
{
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainLoadingGame;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}
}
