/*
 * Abstract base for pack entries. It holds the loaded textures, the pack views, a parent link and
 * an ID, and subclasses must build their image download URL.
 */
using UnityEngine;

public abstract class PackDataBase {
	
	public Texture2D TextureMain;
	public Texture2D TexturePreview;
	public Texture2D TextureFeatured;
	public Texture2D TextureRecommended;
	
	public PackBase ThePackBase;
	public PackBase ThePackBaseFeatured;
	
	public PackDataBase Parent;
	
	public string ID					= string.Empty;
	public string FeatureHeader			= string.Empty;
	
	public abstract string GetDownloadUrl(bool isPreview = false, bool isFeatured = false);
}
