/*
 * Group tile where only vertical drift cancels a tap, so a press may slide sideways and still
 * select.
 */
using UnityEngine;

public class PackGroup : PackBase
{
	public	tk2dTextMesh		LabelHeader;

	public	GameObject			GoBanner;
	public	tk2dTextMesh		LabelBanner;
	public	tk2dBaseSprite		SpriteBanner;
	public	GameObject			GoSpriteHidden;

	public override	BASE_TYPE	GetBaseType	()	{	return BASE_TYPE.GROUP;	}

	public override bool GetCheckX				()	{	return false;			}
	public override bool GetCheckY				()	{	return true;			}
}
