using UnityEngine;

/// <summary>
/// The side menu: Puzzles, Shop, Options and Close. A button is marked while its panel shows.
/// </summary>
public class GameMenuBehaviour : NorvitiaPanel
{
	public tk2dBaseSprite SpriteButtonPuzzles;

	public tk2dBaseSprite SpriteButtonShop;

	public tk2dBaseSprite SpriteButtonOptions;

	// The packs panel serves both Puzzles and Shop; this says which list it was opened with.
	bool showingShop;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelBarGameMenu;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.BAR;
	}

	public override void OnShow()
	{
		UpdateButtons();
	}

	public override void OnHide()
	{
		UpdateButtons();
	}

	public void ButtonPuzzles()
	{
		PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
		showingShop = false;
		packs.Activate();
		if (packs.IsActive)
		{
			packs.ShowList(packs.CurrentPackDataGroup);
		}
		UpdateButtons();
	}

	public void ButtonShop()
	{
		PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
		if (packs.IsActive && showingShop)
		{
			packs.Activate();
		}
		else
		{
			if (packs.IsActive == false)
			{
				packs.Activate();
			}
			showingShop = true;
			packs.ShowList(packs.ShopPackDataGroup);
		}
		UpdateButtons();
	}

	public void ButtonOptions()
	{
		SceneMain.Instance.TheOptionsBehaviour.Activate();
		UpdateButtons();
	}

	/// <summary>
	/// Closes the main panel showing and this menu.
	/// </summary>
	public void ButtonClose()
	{
		if (SceneMain.Instance.CurrentMainPanel != null)
		{
			SceneMain.Instance.CurrentMainPanel.Activate();
		}
		if (IsActive)
		{
			Activate();
		}
		UpdateButtons();
	}

	/// <summary>
	/// The packs panel went back to its top list or opened from elsewhere: it no longer shows the shop.
	/// </summary>
	public void ClearShowingShop()
	{
		showingShop = false;
		UpdateButtons();
	}

	public void CheckActiveButton(tk2dBaseSprite sprite, NorvitiaPanel panel)
	{
		if (sprite != null)
		{
			sprite.SetSprite(panel != null && panel.IsActive ? "button-active" : "button");
		}
	}

	void UpdateButtons()
	{
		PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
		CheckActiveButton(SpriteButtonPuzzles, showingShop ? null : packs);
		CheckActiveButton(SpriteButtonShop, showingShop ? packs : null);
		CheckActiveButton(SpriteButtonOptions, SceneMain.Instance.TheOptionsBehaviour);
	}
}
