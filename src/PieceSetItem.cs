/*
 * At Start the tile shows its selection sprite only if its PieceSet equals the saved option, and
 * if so registers itself as the options' current item; while enabled, its clicks go to the options
 * behaviour's SelectedPieceSet.
 */
using UnityEngine;

/// <summary>
/// A piece set's tile in Options; a click selects it.
/// </summary>
public class PieceSetItem : MonoBehaviour
{
	public int PieceSet;

	public tk2dSlicedSprite SpriteSelected;

	public tk2dUIItem uiItem;

	void Start()
	{
		bool selected = Globals.options.PieceSet == PieceSet;
		if (selected)
		{
			SceneMain.Instance.TheOptionsBehaviour.CurrentPieceSetItem = this;
		}
		SpriteSelected.gameObject.SetActive(selected);
	}

	void OnEnable()
	{
		uiItem.OnClickUIItem += OnClick;
	}

	void OnDisable()
	{
		uiItem.OnClickUIItem -= OnClick;
	}

	void OnClick(tk2dUIItem theUIItem)
	{
		SceneMain.Instance.TheOptionsBehaviour.SelectedPieceSet(this);
	}
}
