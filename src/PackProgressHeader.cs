/*
 * Header of the in-progress list. Its edit button flips an edit flag held on the packs screen. It
 * then shows or hides each item tile's delete button and the delete-all button. Delete-all asks
 * yes or no, then clears saved progress for every item child of the current group and rebuilds the
 * list.
 */
using UnityEngine;

public class PackProgressHeader : NorvitiaMonoBehaviour
{
	public	tk2dTextMesh		LabelHeader;
	public	tk2dTextMesh		LabelButtonEdit;
	public	GameObject			GoButtonDeleteAll;

	public	void				ButtonEdit					()
	{
		// The flag is kept on the packs screen, and SetEditMode reads it back from there.
		SceneMain.Instance.ThePacksBehaviour.progressEditMode = !SceneMain.Instance.ThePacksBehaviour.progressEditMode;
		SetEditMode();
	}

	public	void				SetEditMode					()
	{
		bool state = SceneMain.Instance.ThePacksBehaviour.progressEditMode;

		PackDataGroup group = SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup;

		if(group != null)
		{
			// Children lacking a tile, or whose tile is not a PackItem, are skipped.
			for(int i = 0; i < group.ListChildren.Count; i++)
			{
				if(group.ListChildren[i] != null && group.ListChildren[i].ThePackBase != null)
				{
					PackItem item = group.ListChildren[i].ThePackBase as PackItem;
					
					if(item != null)
					{
						item.GoButtonDelete.SetActive(state);
					}
				}
			}
		}

		// The label reads DONE while editing and EDIT otherwise; maxChars follows the text so it
		// shows whole.
		LabelButtonEdit.text = Globals.textManager.GetText(state ? "DONE" : "EDIT");
		LabelButtonEdit.maxChars = LabelButtonEdit.text.Length;
		LabelButtonEdit.Commit();

		GoButtonDeleteAll.SetActive(state);
	}
	
	public	void				ButtonDeleteAll				()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(
			MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,
			Globals.textManager.GetText("message delete all progress"),
			Globals.textManager.GetText("yes"),
			Globals.textManager.GetText("no"),
			string.Empty,
			MessageBoxDeleteReply
		);
	}

	public	void				MessageBoxDeleteReply		(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			DeleteAll();
			UpdateScreen();
		}
	}

	private	void				DeleteAll					()
	{
		PackDataGroup group = SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup;
		
		if(group != null)
		{
			for(int i = 0; i < group.ListChildren.Count; i++)
			{
				if(group.ListChildren[i] != null)
				{
					// Only item children are cleared; other child types and nulls are skipped, and
					// nothing happens without a current group.
					PackDataItem item = group.ListChildren[i] as PackDataItem;
					
					if(item != null)
					{
						SceneMain.Instance.ThePacksBehaviour.ClearPackDataItemSaveProgress(item.ID);
					}
				}
			}
		}
	}

	private	void				UpdateScreen				()
	{
		// Unlike PackItem's refresh, this one leaves the stored scroll position as it is.
		SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup);
	}
}
