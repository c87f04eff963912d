using UnityEngine;

public class CreditsBehaviour : NorvitiaPanel
{
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainCredits;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}

	/// <summary>
	/// The promo-code check. Its rule is not known, so it accepts no code.
	/// </summary>
	public bool SjekkTallet2(string code)
	{
		return false;
	}
}
