/*
 * Featured-group tile. Drift on either axis cancels a tap. Once a preview is set, it fills the
 * header and price labels and their shadows from the group data.
 */
using UnityEngine;

public class PackFeaturedGroup : PackBase
{
	public	tk2dTextMesh		LabelHeader;
	public	tk2dTextMesh		LabelHeaderShadow;
	public	tk2dTextMesh		LabelPrice;
	public	tk2dTextMesh		LabelPriceShadow;

	public override	BASE_TYPE	GetBaseType	()	{	return BASE_TYPE.FEATURED_GROUP;	}

	public override bool GetCheckX				()	{	return true;						}
	public override bool GetCheckY				()	{	return true;						}

	public override void OnSetTexturePreview	()
	{
		LabelHeader.text = ((PackDataGroup)ThePackDataBase).FeatureHeader;
		// maxChars follows each text's length so the mesh shows it whole; the price stays blank
		// when the group hides it.
		LabelHeader.maxChars = LabelHeader.text.Length;
		LabelHeader.Commit();

		LabelHeaderShadow.text = LabelHeader.text;
		LabelHeaderShadow.maxChars = LabelHeaderShadow.text.Length;
		LabelHeaderShadow.Commit();

		LabelPrice.text = ((PackDataGroup)ThePackDataBase).ShowPrice ? ((PackDataGroup)ThePackDataBase).Price : string.Empty;
		LabelPrice.maxChars = LabelPrice.text.Length;
		LabelPrice.Commit();

		LabelPriceShadow.text = LabelPrice.text;
		LabelPriceShadow.maxChars = LabelPriceShadow.text.Length;
		LabelPriceShadow.Commit();

		LabelHeader.gameObject.SetActive(true);
		LabelPrice.gameObject.SetActive(true);
	}
}
