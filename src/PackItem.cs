/*
 * Single puzzle tile with two delete actions, each confirmed first in a yes/no message box. On
 * confirm, one clears only the item's saved progress. The other also clears and deletes the puzzle
 * itself. Both then rebuild the current group's list. Only vertical drift cancels a tap.
 */
using UnityEngine;

public class PackItem : PackBase
{
	public	tk2dSprite			SpriteStars;

	public	tk2dTextMesh		TextProgress;
	public	tk2dTextMesh		TextProgressShadow;

	public	tk2dTextMesh		LabelHeader;

	public	GameObject			GoButtonDelete;
	public	GameObject			GoButtonDeletePuzzle;

	public override	BASE_TYPE	GetBaseType	()	{	return BASE_TYPE.ITEM;	}

	public override bool GetCheckX				()	{	return false;			}
	public override bool GetCheckY				()	{	return true;			}

	public	void				ButtonDelete			()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(
			MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,
			Globals.textManager.GetText("message delete progress"),
			Globals.textManager.GetText("yes"),
			Globals.textManager.GetText("no"),
			string.Empty,
			MessageBoxDeleteProgressReply
		);
	}

	public	void				ButtonDeletePuzzle			()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(
			MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,
			Globals.textManager.GetText("MESSAGE DELETE PUZZLE"),
			Globals.textManager.GetText("yes"),
			Globals.textManager.GetText("no"),
			string.Empty,
			MessageBoxDeleteCustomReply
		);
	}
	
	public	void				MessageBoxDeleteCustomReply			(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			DeletePuzzle();
			UpdateScreen();
		}
	}

	public	void				MessageBoxDeleteProgressReply			(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			DeleteItem();
			UpdateScreen();
		}
	}

	private	void				DeleteItem					()
	{
		if(ThePackDataBase != null)
		{
			// The cast yields null for non-item data, so such tiles are left untouched.
			PackDataItem item = ThePackDataBase as PackDataItem;

			if(item != null)
			{
				SceneMain.Instance.ThePacksBehaviour.ClearPackDataItemSaveProgress(item.ID);
			}
		}
	}

	private	void				DeletePuzzle			()
	{
		if(ThePackDataBase != null)
		{
			PackDataItem item = ThePackDataBase as PackDataItem;

			if(item != null)
			{
				// Progress is cleared first, then the item's puzzle, then its save, and last the
				// stored puzzle is deleted.
				SceneMain.Instance.ThePacksBehaviour.ClearPackDataItemSaveProgress(item.ID);
				item.ClearPuzzle();
				item.ClearSave();
				item.DeletePuzzle();
			}
		}
	}

	private	void				UpdateScreen				()
	{
		// The stored scroll position is zeroed before the current group's list is rebuilt.
		SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0;
		SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup);
	}
}
