/*
 * A background tile on the options screen. It marks itself selected when it matches the saved
 * option, and shows a lock on premium entries while Globals.options.KulKar is false. Short, nearly
 * stationary presses select it. It also builds the relative file path used for downloading and
 * cache checks.
 */
using System.IO;
using UnityEngine;

public class BackgroundItem : MonoBehaviour
{
	public const float MOVE_LENGTH = 10f;

	public string Background = string.Empty;

	public tk2dSlicedSprite SpriteSelected;

	public tk2dSprite SpriteLock;

	public tk2dUIItem uiItem;

	public bool IsDownloadable;

	public bool IsPremium;

	private Vector3 downPosition = Vector3.zero;

	private float downTime;

	private bool didClickThisFrame;

	private bool hasRunInit;

	/// <summary>
	/// Every background except "ScBackground-01" becomes downloadable. hasRunInit lets Start skip
	/// this when Init was called earlier.
	/// </summary>
	public void Init()
	{
		this.hasRunInit = true;
		if (this.Background != "ScBackground-01")
		{
			this.IsDownloadable = true;
		}
	}

	private void Start()
	{
		if (!this.hasRunInit)
		{
			this.Init();
		}
		bool isSelected = Globals.options.Background == this.Background;
		if (isSelected)
		{
			SceneMain.Instance.TheOptionsBehaviour.CurrentBackgroundItem = this;
		}
		this.SpriteSelected.gameObject.SetActive(isSelected);
		this.CheckIsPremium();
	}

	public void CheckIsPremium()
	{
		if (this.SpriteLock != null && this.SpriteLock.gameObject != null && Globals.options != null)
		{
			if (this.IsPremium)
			{
				// The lock shows only when KulKar is false.
				this.SpriteLock.gameObject.SetActive((!Globals.options.KulKar) ? true : false);
			}
			else
			{
				this.SpriteLock.gameObject.SetActive(false);
			}
		}
	}

	private void OnEnable()
	{
		this.uiItem.OnDownUIItem += this.OnDown;
		this.uiItem.OnReleaseUIItem += this.OnRelease;
		this.uiItem.OnClickUIItem += this.OnClick;
		this.CheckIsPremium();
	}

	private void OnDisable()
	{
		this.uiItem.OnDownUIItem -= this.OnDown;
		this.uiItem.OnReleaseUIItem -= this.OnRelease;
		this.uiItem.OnClickUIItem -= this.OnClick;
	}

	private void OnDown(tk2dUIItem theUIItem)
	{
		this.didClickThisFrame = false;
		this.downPosition = Globals.GetMousePosition();
		this.downTime = Time.time;
	}

	private void OnRelease(tk2dUIItem theUIItem)
	{
		// A release within 0.5 s of the press counts as a click unless OnClick already ran since
		// the press. For example, down at 3.0 and release at 3.4 qualifies.
		if (!this.didClickThisFrame && Time.time - this.downTime < 0.5f)
		{
			this.OnClick(theUIItem);
		}
	}

	private void OnClick(tk2dUIItem theUIItem)
	{
		Vector3 moved = Globals.GetMousePosition() - this.downPosition;
		// This converts camera units to pixels. For example, a pixelHeight of 1080 over an extents
		// height of 108 gives 10, so each axis must move less than 100 px.
		float pixelsPerUnit = SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
		if (Mathf.Abs(moved.x) < MOVE_LENGTH * pixelsPerUnit && Mathf.Abs(moved.y) < MOVE_LENGTH * pixelsPerUnit && (tk2dUIScrollableArea.ActiveSwipeList == null || tk2dUIScrollableArea.ActiveSwipeList == SceneMain.Instance.TheOptionsBehaviour.ScrollableAreaBackground))
		{
			SceneMain.Instance.TheOptionsBehaviour.SelectedBackground(this);
		}
		// This is set even when the press was rejected, so OnRelease cannot repeat it.
		this.didClickThisFrame = true;
	}

	public string GetFilePath()
	{
		// For example, "ScBackground-01" with Is2x gives "backgrounds/scbackground-01-2x.jpg".
		return "backgrounds/" + this.Background.ToLower() + (Globals.Is2x ? "-2x" : string.Empty) + ".jpg";
	}

	public bool IsFileCached()
	{
		return File.Exists(PackDownloadManager.GetCachedPath(this.GetFilePath()));
	}
}
