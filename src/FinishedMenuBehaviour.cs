using UnityEngine;

/// <summary>
/// The menu shown when a puzzle is finished; it carries a recommended pack.
/// </summary>
public class FinishedMenuBehaviour : NorvitiaPanel
{
	public PackDataGroup CurrentItemRecommended;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelBarFinishedMenu;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.EXTRA_BAR;
	}

	public void Show(bool[] newStars, bool isTutorial)
	{
		// The tutorial puzzle recommends nothing; otherwise the first recommended pack.
		PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
		CurrentItemRecommended = null;
		if (isTutorial == false && packs.ListRecommendedPackData.Count > 0)
		{
			CurrentItemRecommended = packs.ListRecommendedPackData[0];
		}

		if (PanelState == PANEL_STATE.HIDING)
		{
			Activate();
		}
	}
}
