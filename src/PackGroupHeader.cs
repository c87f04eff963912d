/*
 * Header of a group page whose buy button opens a web page on web builds. Elsewhere it starts a
 * purchase by the group's ID, and does nothing if no group is set.
 */
using System;
using UnityEngine;

public class PackGroupHeader : NorvitiaMonoBehaviour
{
	public	tk2dTextMesh		LabelHeader;
	public	tk2dTextMesh		LabelDescription;
	public	tk2dTextMesh		LabelButtonBuy;
	public	GameObject			GoButtonBuy;

	[HideInInspector]
	public	PackDataGroup		ThePackDataGroup;

	public	void				ButtonBuy				()
	{
		if(Globals.IsWeb())
		{
			Application.OpenURL("http://www.gamestudio.example/jigsawpuzzleepic/?" + NorvitiaPlatform.platformType.ToString().ToLower());
		}
		else
		{
			if(ThePackDataGroup != null)
			{
				SceneMain.Instance.TheBuyBehaviour.BuyItem(ThePackDataGroup.ID);
			}
		}
	}
}
