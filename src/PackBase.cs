/*
 * Base for a touchable pack tile in a scrolling list. A short press that barely moves is passed to
 * the packs screen as a selection. The tile requests its own preview texture once the packs screen
 * accepts its position. While loading it shows a spinner, a failure marker or a download bar.
 * Subclasses choose which drag axes cancel a tap and may react after a preview is set.
 */
using System;
using UnityEngine;

public abstract class PackBase : NorvitiaMonoBehaviour
{
	public enum BASE_TYPE
	{
		ITEM,
		GROUP,
		FEATURED_GROUP
	}

	public	abstract	BASE_TYPE	GetBaseType	();
	/// <summary>
	/// Allowed drift in camera units before a press counts as a drag; OnClick scales it to pixels.
	/// </summary>
	public	const		float		MOVE_LENGTH	= 20.0f;

	public	GameObject			GoDownload;
	public	tk2dSlicedSprite	SpriteDownloadProgress;
	public	tk2dSlicedSprite	SpriteDownloadBackground;

	public	GameObject			SpriteBlack;
	public	GameObject			SpriteBorder;
	public	GameObject			SpriteFailed;
	public	MeshRenderer		SpritePreview;
	public	tk2dUIItem			UiItem;
	public	Transform			TransformWaiting;

	public	PackDataBase		ThePackDataBase					= null;
	private	Vector3				downPosition					= Vector3.zero;

	/// <summary>
	/// -1 means nothing has been drawn yet, so a first report of 0 still differs and gets drawn.
	/// </summary>
	private	float				lastDownloadProgress			= -1.0f;

	public	bool				hasSetMaterial					= false;

	private	float				downTime						= 0.0f;
	
	private	bool				didClickThisFrame				= false;

	public	abstract	bool	GetCheckX	();
	public	abstract	bool	GetCheckY	();

	public	virtual		void	OnSetTexturePreview()	{}

	/// <summary>
	/// Handlers are added on enable and removed on disable, so a hidden tile gets no input and
	/// re-enabling does not subscribe twice.
	/// </summary>
	void OnEnable()
	{
		UiItem.OnDownUIItem += OnDown;
		UiItem.OnReleaseUIItem += OnRelease;
		UiItem.OnClickUIItem += OnClick;
	}
	
	void OnDisable()
	{
		UiItem.OnDownUIItem -= OnDown;
		UiItem.OnReleaseUIItem -= OnRelease;
		UiItem.OnClickUIItem -= OnClick;
	}
	
	void OnDown(tk2dUIItem theUIItem)
	{
		didClickThisFrame = false;
		downPosition = Globals.GetMousePosition();
		downTime = Time.time;
	}

	/// <summary>
	/// Fallback tap: if no click event came since the press and it lasted under half a second, the
	/// click test runs here.
	/// </summary>
	void OnRelease(tk2dUIItem theUIItem)
	{
		if(!didClickThisFrame && Time.time - downTime < 0.5f)
		{
			OnClick(theUIItem);
		}
	}
	
	void OnClick(tk2dUIItem theUIItem)
	{
		Vector3 diff = Globals.GetMousePosition() - downPosition;

		// Pixels per camera unit: a 1536-pixel-high view showing 768 units gives 2, so the drift
		// limit becomes 40 pixels.
		float ratio = SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;

		if(!GetCheckX() || (GetCheckX() && Math.Abs(diff.x) < MOVE_LENGTH * ratio))
		{
			if(!GetCheckY() || (GetCheckY() && Math.Abs(diff.y) < MOVE_LENGTH * ratio))
			{
				SceneMain.Instance.ThePacksBehaviour.ClickedPackBase(this);
			}
		}
		
		// Set even when the press was a drag, so the release that follows does not test the tap
		// again.
		didClickThisFrame = true;
	}

	private	void	OnFailedDownloadTexturePreview	()
	{
		TransformWaiting.gameObject.SetActive(false);
		SpriteFailed.SetActive(true);

		if(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem == ThePackDataBase)
		{
			SceneMain.Instance.ThePacksBehaviour.OnFailedDownloadTexturePreview();
		}
	}

	public	void	StartWaitingForTexture	()
	{
		SpriteBlack.gameObject.SetActive(true);
		SpritePreview.gameObject.SetActive(false);
		TransformWaiting.gameObject.SetActive(true);

		rotateWaiting = true;
	}

	public	void	ResetWaiting	()
	{
		rotateWaiting = false;
		TransformWaiting.gameObject.SetActive(false);
		SpriteFailed.SetActive(false);
	}

	public	void	SetTexturePreview	(bool isFeatured = false)
	{
		if(ThePackDataBase != null && SpritePreview.material != null && gameObject.activeInHierarchy)
		{
			if((!isFeatured && ThePackDataBase.TexturePreview != null) || (isFeatured && ThePackDataBase.TextureFeatured != null))
			{
				SpritePreview.material.mainTexture = isFeatured ? ThePackDataBase.TextureFeatured : ThePackDataBase.TexturePreview;
				// Featured art is stretched to 60 wide, while other previews stay square at 25.6.
				SpritePreview.transform.localScale = new Vector3(isFeatured ? 60.0f : 25.6f, 25.6f, 25.6f);
				SpritePreview.gameObject.SetActive(true);
				SpriteBlack.gameObject.SetActive(false);
			}
		}

		// The spinner stops even when no texture was applied, for example when the tile is
		// inactive or the texture is null.
		rotateWaiting = false;
		TransformWaiting.gameObject.SetActive(false);

		if(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem == ThePackDataBase)
		{
			SceneMain.Instance.ThePacksBehaviour.SetPreviewTexture();
		}

		OnSetTexturePreview();
	}

	private bool			rotateWaiting				= false;

	private void	Update ()
	{
		if(rotateWaiting && TransformWaiting != null)
		{
			TransformWaiting.Rotate(-Vector3.forward * 360.0f * Time.deltaTime);
		}

		bool isFeatured	= GetBaseType() == BASE_TYPE.FEATURED_GROUP;

		// A request is made each frame until a texture is set, but only while no spinner runs and
		// the packs screen accepts the tile's position.
		if(!rotateWaiting && ThePackDataBase != null && SpritePreview.material.mainTexture == null &&
		   SceneMain.Instance.ThePacksBehaviour.CheckLoadTexturePosition(trans.position))
		{
			SceneMain.Instance.ThePacksBehaviour.LoadTexturePreview(ThePackDataBase, isFeatured, OnFailedDownloadTexturePreview, OnUpdateDownloadStatus);
		}
	}

	private void	OnUpdateDownloadStatus(float percentage)
	{
		if(percentage >= 1)
		{
			if(GoDownload != null)
			{
				GoDownload.SetActive(false);
				lastDownloadProgress = -1.0f;
			}
		}
		else if(lastDownloadProgress != percentage && GoDownload != null && SpriteDownloadProgress != null && SpriteDownloadBackground != null)
		{
			lastDownloadProgress = percentage;
			// The percentage is a fraction: with a 100-wide background, 0.25 gives a bar 25 wide
			// and 5 high.
			SpriteDownloadProgress.dimensions	= new Vector2(SpriteDownloadBackground.dimensions.x * percentage, 5.0f);
			GoDownload.SetActive(true);
		}
	}
}
