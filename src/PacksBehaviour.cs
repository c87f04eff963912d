using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The puzzle list panel: the catalog of packs, the lists shown as tiles, preview loading and the start of a puzzle.
/// </summary>
public class PacksBehaviour : NorvitiaPanel
{
	/// <summary>
	/// Code and number ids of the packs made so far ("|a|b", "|1|2|"); PackDataGroup logs duplicates.
	/// </summary>
	public	static	string	CODE_IDS	= string.Empty;
	public	static	string	NUM_IDS		= string.Empty;

	/// <summary>
	/// A free pack kept hidden until the player has rated the game.
	/// </summary>
	public	const	string	RATE_PACK_ID	= "horizons";

	const	float	HEADER_HEIGHT	= 100.0f;
	const	float	TILE_HEIGHT		= 140.0f;
	const	float	FEATURED_HEIGHT	= 220.0f;

	public	Transform				TransformList;
	public	tk2dUIScrollableArea	ScrollableArea;

	// Inactive templates in the scene; the tiles are clones of them.
	public	PackGroup				TemplatePackGroup;
	public	PackItem				TemplatePackItem;
	public	PackFeaturedGroup		TemplatePackFeaturedGroup;
	public	PackHeader				TemplatePackHeader;
	public	PackGroupHeader			TemplatePackGroupHeader;
	public	PackProgressHeader		TemplatePackProgressHeader;

	public	PackDownloadManager		ThePackDownloadManager;

	[HideInInspector] public	List<PackDataGroup>	ListPackData				= new List<PackDataGroup>();
	[HideInInspector] public	List<PackDataGroup>	ListAvailablePackData		= new List<PackDataGroup>();
	[HideInInspector] public	List<PackDataGroup>	ListFeaturedPackData		= new List<PackDataGroup>();
	[HideInInspector] public	List<PackDataGroup>	ListRecommendedPackData		= new List<PackDataGroup>();

	[HideInInspector] public	PackDataGroup		ShopPackDataGroup;
	[HideInInspector] public	PackDataGroup		ProgressPackDataGroup;
	[HideInInspector] public	PackDataGroup		CustomPhotoPackDataGroup;
	[HideInInspector] public	PackDataItem		DailyPackDataItem;

	// The list shown (null: the top list) and the puzzle chosen.
	[HideInInspector] public	PackDataGroup		CurrentPackDataGroup;
	[HideInInspector] public	PackDataItem		CurrentPackDataItem;

	[HideInInspector] public	bool				progressEditMode;

	PackDataGroup					dailyPackDataGroup;
	List<DailyCustomItem>			listDailyCustom				= new List<DailyCustomItem>();
	List<TexturePreviewLoad>		listTexturePreviewLoad		= new List<TexturePreviewLoad>();
	List<GameObject>				listTiles					= new List<GameObject>();
	float							listLength;

	/// <summary>
	/// The list's scroll (0 top .. 1 bottom), kept by the scrollable area.
	/// </summary>
	public float lastScrollPosition
	{
		get { return ScrollableArea != null ? ScrollableArea.Value : 0.0f; }
		set { if (ScrollableArea != null) ScrollableArea.Value = value; }
	}

	public override Transform GetPanelTransform()		{ return SceneMain.Instance.TransformPanelMainPacks; }
	public override PANEL_TYPE GetPanelType()			{ return PANEL_TYPE.MAIN; }

	// However the panel opens, it shows no shop mark until GameMenuBehaviour.ButtonShop sets one.
	public override void OnShow()						{ SceneMain.Instance.TheGameMenuBehaviour.ClearShowingShop(); }

	public void CreatePacks()
	{
		CODE_IDS = string.Empty;
		NUM_IDS = string.Empty;
		ListPackData.Clear();

		// Free packs: no store product has their ids.
		AddPack("landscapes", "land", 1, string.Empty, 4).IsBought = true;
		AddPack("farmanimals", "anim", 2, string.Empty, 3).IsBought = true;
		AddPack("cities", "city", 3, string.Empty, 3).IsBought = true;
		PackDataGroup ratePack = AddPack(RATE_PACK_ID, "sun", 4, string.Empty, 3);
		ratePack.IsBought = true;
		ratePack.IsShown = false;

		// Shop packs: their ids are the store's products.
		AddPack("famouslandmarks", "fame", 5, "$1.99", 4).IsFeatured = true;
		PackDataGroup pack = AddPack("wildlife2", "wild", 6, "$1.99", 4);
		pack.IsFeatured = true;
		pack.IsRecommended = true;
		pack = AddPack("zen", "zen", 7, "$0.99", 3);
		pack.IsRecommended = true;
		pack.MarkGroup = PackDataGroup.MARK_SALE;
		AddPack(BuyBehaviour.ID_PREMIUM, "prem", 8, "$4.99", 0).IsFeatured = true;

		ShopPackDataGroup = new PackDataGroup() { ID = "shop", GroupType = PackDataGroup.GROUP_TYPE.SHOP, IsBought = true };
		ProgressPackDataGroup = new PackDataGroup() { ID = "inprogress", GroupType = PackDataGroup.GROUP_TYPE.PROGRESS, IsBought = true };
		CustomPhotoPackDataGroup = new PackDataGroup() { ID = "customphotos", GroupType = PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO, IsBought = true };
	}

	PackDataGroup AddPack(string id, string codeId, int numId, string price, int numItems)
	{
		PackDataGroup pack = new PackDataGroup(id, codeId, numId, price, numItems, false);
		ListPackData.Add(pack);
		return pack;
	}

	/// <summary>
	/// Available: shown packs that are free or bought (A-Z by id when sorted so); the shop, featured and
	/// recommended lists: shown packs not bought.
	/// </summary>
	public void UpdateAvailablePacks()
	{
		ListAvailablePackData.Clear();
		ListFeaturedPackData.Clear();
		ListRecommendedPackData.Clear();
		ShopPackDataGroup.ListChildren.Clear();

		foreach (PackDataGroup pack in ListPackData)
		{
			if (!pack.IsShown)
				continue;

			// A bought pack without puzzles (premium) is no list.
			if (pack.IsBought)
			{
				if (pack.ListChildren.Count > 0)
					ListAvailablePackData.Add(pack);
				continue;
			}

			ShopPackDataGroup.ListChildren.Add(pack);
			if (pack.IsFeatured)
				ListFeaturedPackData.Add(pack);
			if (pack.IsRecommended)
				ListRecommendedPackData.Add(pack);
		}

		if (Globals.options.SortPuzzles == 1)
			ListAvailablePackData.Sort((a, b) => string.CompareOrdinal(a.ID, b.ID));
	}

	/// <summary>
	/// On a first launch every shop pack is new, so none is marked so.
	/// </summary>
	public void RemoveShopNewMarks()
	{
		foreach (PackDataGroup pack in ListPackData)
		{
			if (pack.IsBought)
				continue;

			pack.IsNew = false;
			if (pack.MarkGroup == PackDataGroup.MARK_NEW)
				pack.MarkGroup = string.Empty;
		}
	}

	/// <summary>
	/// Shows the rate pack once the player has rated (justRated: the player rated now).
	/// </summary>
	public void AddRatePack(bool justRated)
	{
		if (justRated)
			Globals.options.DidRate = true;

		PackDataGroup pack = FindItemInAnyPackDataGroupList(RATE_PACK_ID);
		if (pack != null && Globals.options.DidRate && !pack.IsShown)
		{
			pack.IsShown = true;
			pack.IsNew = true;
			UpdateAvailablePacks();
		}
	}

	public PackDataGroup FindItemInAnyPackDataGroupList(string id)
	{
		return ListPackData.Find(pack => pack.ID == id);
	}

	public PackDataBase FindItemInPackDataBaseList(List<PackDataBase> list, string id)
	{
		return list.Find(pdb => pdb != null && pdb.ID == id);
	}

	/// <summary>
	/// Every puzzle: those of the packs, the custom photos and today's daily.
	/// </summary>
	IEnumerable<PackDataItem> AllItems()
	{
		List<PackDataGroup> groups = new List<PackDataGroup>(ListPackData) { CustomPhotoPackDataGroup, dailyPackDataGroup };
		foreach (PackDataGroup group in groups)
		{
			if (group == null)
				continue;
			foreach (PackDataBase child in group.ListChildren)
			{
				if (child is PackDataItem)
					yield return (PackDataItem)child;
			}
		}
	}

	PackDataItem FindItem(string id)
	{
		foreach (PackDataItem item in AllItems())
		{
			if (item.ID == id)
				return item;
		}
		return null;
	}

	static bool IsInProgress(string id)
	{
		return ("|" + Globals.options.InProgress).Contains("|" + id + "|");
	}

	/// <summary>
	/// The progress list holds the puzzles of options.InProgress ("id|id|").
	/// </summary>
	public void UpdateProgressGroup()
	{
		ProgressPackDataGroup.ListChildren.Clear();
		foreach (string id in Globals.options.InProgress.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
		{
			PackDataItem item = FindItem(id);
			if (item != null && !ProgressPackDataGroup.ListChildren.Contains(item))
				ProgressPackDataGroup.ListChildren.Add(item);
		}
	}

	/// <summary>
	/// One puzzle per image file of the custom folder ("(id).jpg"; "(id)-preview.jpg" is its preview).
	/// </summary>
	public void UpdateCustomPhotoGroup()
	{
		List<PackDataBase> previous = new List<PackDataBase>(CustomPhotoPackDataGroup.ListChildren);
		CustomPhotoPackDataGroup.ListChildren.Clear();

		try
		{
			string[] files = Directory.GetFiles(NorvitiaImagePicker.GetCustomFolder(), "*.jpg");
			Array.Sort(files, string.CompareOrdinal);
			foreach (string file in files)
			{
				string id = Path.GetFileNameWithoutExtension(file);
				if (id.EndsWith("-preview"))
					continue;

				PackDataBase item = FindItemInPackDataBaseList(previous, id) ?? new PackDataItem(id);
				item.Parent = CustomPhotoPackDataGroup;
				CustomPhotoPackDataGroup.ListChildren.Add(item);
			}
		}
		catch (Exception)
		{
			// No custom folder yet: no custom photos.
		}
	}

	/// <summary>
	/// Reads the dailies text, a line "yyyyMMdd;description" per daily puzzle.
	/// </summary>
	public void ProcessTextFileDaily(string text)
	{
		listDailyCustom.Clear();
		if (!string.IsNullOrEmpty(text))
		{
			foreach (string line in text.Split('\n'))
			{
				string[] parts = line.Trim().Split(';');
				if (parts.Length >= 2 && parts[0].Length == 8)
					listDailyCustom.Add(new DailyCustomItem(parts[0], parts[1]));
			}
		}

		UpdateDailyItem();
	}

	/// <summary>
	/// Today's daily puzzle (its id is the date) in the daily group, or none when the dailies list no puzzle today.
	/// </summary>
	public void UpdateDailyItem()
	{
		string today = Globals.GetTodaysDateAsInt().ToString();
		DailyCustomItem daily = listDailyCustom.Find(d => d.Date == today);

		if (daily == null)
		{
			DailyPackDataItem = null;
			dailyPackDataGroup = null;
		}
		else if (DailyPackDataItem == null || DailyPackDataItem.ID != today)
		{
			dailyPackDataGroup = new PackDataGroup() { ID = "daily", GroupType = PackDataGroup.GROUP_TYPE.DAILY, IsBought = true, FeatureHeader = daily.Description };
			DailyPackDataItem = new PackDataItem(today) { Parent = dailyPackDataGroup };
			dailyPackDataGroup.ListChildren.Add(DailyPackDataItem);
		}
	}

	/// <summary>
	/// Deletes the cached daily images of days before today (their names start with the date).
	/// </summary>
	public void CleanDailyPuzzles()
	{
		int today = Globals.GetTodaysDateAsInt();
		try
		{
			foreach (string file in Directory.GetFiles(PackDownloadManager.GetCachedPath(Globals.GetAssetBundleUrlConst() + "puzzles/daily/")))
			{
				string name = Path.GetFileName(file);
				if (name.Length >= 8 && Globals.TryParseInt(name.Substring(0, 8), today) < today)
					PackDownloadManager.DeleteCachedFile(file);
			}
		}
		catch (Exception)
		{
			// No daily image cached yet.
		}
	}

	/// <summary>
	/// Shows a list as tiles: null the top list (featured banners, the daily, the available packs, custom
	/// photos, the shop and the puzzles in progress); a group its header and its children.
	/// </summary>
	public void ShowList(PackDataGroup group)
	{
		float scroll = lastScrollPosition;

		foreach (GameObject tile in listTiles)
		{
			tile.SetActive(false);
			Destroy(tile);
		}
		listTiles.Clear();
		listLength = 0.0f;

		CurrentPackDataGroup = group;

		if (group == null)
		{
			UpdateAvailablePacks();
			UpdateProgressGroup();
			UpdateCustomPhotoGroup();

			foreach (PackDataGroup pack in ListFeaturedPackData)
			{
				PackFeaturedGroup featured = AddTile(TemplatePackFeaturedGroup, FEATURED_HEIGHT, "featured-" + pack.ID);
				pack.FeatureHeader = GetName(pack);
				// The download manager checks ThePackBase for featured images too.
				Link(featured, pack);
				pack.ThePackBaseFeatured = featured;
			}

			if (DailyPackDataItem != null)
			{
				PackGroup daily = AddGroupTile(dailyPackDataGroup);
				if (!string.IsNullOrEmpty(dailyPackDataGroup.FeatureHeader))
					SetLabel(daily.LabelHeader, dailyPackDataGroup.FeatureHeader);
			}

			foreach (PackDataGroup pack in ListAvailablePackData)
				AddGroupTile(pack);

			if (CustomPhotoPackDataGroup.ListChildren.Count > 0)
				AddGroupTile(CustomPhotoPackDataGroup);

			AddGroupTile(ShopPackDataGroup);

			if (ProgressPackDataGroup.ListChildren.Count > 0)
				AddGroupTile(ProgressPackDataGroup);
		}
		else
		{
			if (group == ShopPackDataGroup)
				UpdateAvailablePacks();
			if (group == ProgressPackDataGroup)
				UpdateProgressGroup();
			if (group == CustomPhotoPackDataGroup)
				UpdateCustomPhotoGroup();

			string count = group.ListChildren.Count + " " + GetText("puzzles");
			PackProgressHeader progressHeader = null;

			if (group.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
			{
				progressHeader = AddTile(TemplatePackProgressHeader, HEADER_HEIGHT, "header");
				SetLabel(progressHeader.LabelHeader, GetName(group));
			}
			else if (!group.IsBought)
			{
				PackGroupHeader header = AddTile(TemplatePackGroupHeader, HEADER_HEIGHT, "header");
				header.ThePackDataGroup = group;
				SetLabel(header.LabelHeader, GetName(group));
				SetLabel(header.LabelDescription, count);
				SetLabel(header.LabelButtonBuy, group.ShowPrice && !string.IsNullOrEmpty(group.Price) ? group.Price : GetText("buy"));
				header.GoButtonBuy.SetActive(true);
			}
			else
			{
				PackHeader header = AddTile(TemplatePackHeader, HEADER_HEIGHT, "header");
				SetLabel(header.LabelHeader, GetName(group));
				SetLabel(header.LabelProgress, group == ShopPackDataGroup ? string.Empty : count);
			}

			foreach (PackDataBase child in group.ListChildren)
			{
				if (child is PackDataGroup)
					AddGroupTile((PackDataGroup)child);
				else
					AddItemTile(child as PackDataItem);
			}

			if (progressHeader != null)
				progressHeader.SetEditMode();
		}

		if (ScrollableArea != null)
		{
			ScrollableArea.ContentLength = listLength;
			ScrollableArea.Value = scroll;
		}
	}

	/// <summary>
	/// A clone of an inactive template, named after its data, made active below the tiles before it.
	/// </summary>
	T AddTile<T>(T template, float height, string tileName) where T : Component
	{
		T tile = (T)Instantiate(template, TransformList);
		tile.name = tileName;
		tile.transform.localPosition = new Vector3(0.0f, -listLength, template.transform.localPosition.z);
		tile.gameObject.SetActive(true);
		listTiles.Add(tile.gameObject);
		listLength += height;
		return tile;
	}

	static void Link(PackBase tile, PackDataBase pdb)
	{
		tile.ThePackDataBase = pdb;
		pdb.ThePackBase = tile;
	}

	PackGroup AddGroupTile(PackDataGroup pack)
	{
		PackGroup tile = AddTile(TemplatePackGroup, TILE_HEIGHT, pack.ID);
		Link(tile, pack);
		SetLabel(tile.LabelHeader, GetName(pack));

		string mark = pack.IsNew ? PackDataGroup.MARK_NEW : pack.MarkGroup;
		tile.GoBanner.SetActive(!string.IsNullOrEmpty(mark));
		if (!string.IsNullOrEmpty(mark))
			SetLabel(tile.LabelBanner, GetText(mark));
		return tile;
	}

	void AddItemTile(PackDataItem item)
	{
		if (item == null)
			return;

		PackItem tile = AddTile(TemplatePackItem, TILE_HEIGHT, item.ID);
		Link(tile, item);
		bool inProgress = IsInProgress(item.ID);
		SetLabel(tile.LabelHeader, item.ID);
		SetLabel(tile.TextProgress, inProgress ? GetText("inprogress") : string.Empty);
		SetLabel(tile.TextProgressShadow, tile.TextProgress.text);
		tile.GoButtonDelete.SetActive(inProgress);
		tile.GoButtonDeletePuzzle.SetActive(item.IsCustom);
	}

	static string GetText(string key)
	{
		return Globals.textManager.GetText(key);
	}

	static string GetName(PackDataGroup pack)
	{
		return GetText(pack.ID);
	}

	static void SetLabel(tk2dTextMesh label, string text)
	{
		if (label == null)
			return;
		label.text = text;
		label.maxChars = text.Length;
		label.Commit();
	}

	/// <summary>
	/// A group tile opens its list; a puzzle of a free or bought pack starts.
	/// </summary>
	public void ClickedPackBase(PackBase tile)
	{
		PackDataGroup group = tile.ThePackDataBase as PackDataGroup;
		if (group != null)
		{
			group.IsNew = false;
			progressEditMode = false;
			lastScrollPosition = 0.0f;
			ShowList(group);
			return;
		}

		PackDataItem item = tile.ThePackDataBase as PackDataItem;
		PackDataGroup pack = item == null ? null : item.Parent as PackDataGroup;
		// A puzzle of a pack not bought does not start: its header's Buy buys the pack.
		if (pack == null || !pack.IsBought)
			return;

		CurrentPackDataItem = item;
		DownloadTextureMain();
		StartGame(false);
	}

	/// <summary>
	/// From a list back to the top list; from the top list the panel closes.
	/// </summary>
	public void ButtonGoBack()
	{
		if (CurrentPackDataGroup != null)
		{
			lastScrollPosition = 0.0f;
			ShowList(null);
			SceneMain.Instance.TheGameMenuBehaviour.ClearShowingShop();
		}
		else if (PanelState == PANEL_STATE.SHOWING)
		{
			Activate();
		}
	}

	/// <summary>
	/// True when the position is inside the camera's visible area.
	/// </summary>
	public bool CheckLoadTexturePosition(Vector3 position)
	{
		Rect extents = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
		return position.x >= extents.x && position.x <= extents.x + extents.width &&
			position.y >= extents.y && position.y <= extents.y + extents.height;
	}

	/// <summary>
	/// Requests a tile's preview (or featured image) once; the tile spins until it arrives. A failed one is asked
	/// again when the list is shown again.
	/// </summary>
	public void LoadTexturePreview(PackDataBase pdb, bool isFeatured, Action onFailed, Action<float> onUpdate)
	{
		if (pdb == null || FindTexturePreviewLoadItem(pdb) != null)
			return;

		PackBase tile = isFeatured ? pdb.ThePackBaseFeatured : pdb.ThePackBase;

		// Already loaded (a list shown again): set at once.
		if ((isFeatured ? pdb.TextureFeatured : pdb.TexturePreview) != null)
		{
			if (tile != null)
				tile.SetTexturePreview(isFeatured);
			return;
		}

		listTexturePreviewLoad.Add(new TexturePreviewLoad() { packDataBase = pdb });
		if (tile != null)
			tile.StartWaitingForTexture();

		ThePackDownloadManager.DownloadItem(pdb.GetDownloadUrl(true, isFeatured), pdb, !isFeatured, isFeatured, false, false, false,
			loaded => UnloadTexturePreviewLoad(FindTexturePreviewLoadItem(loaded)),
			() => { UnloadTexturePreviewLoad(FindTexturePreviewLoadItem(pdb)); if (onFailed != null) onFailed(); }, onUpdate);
	}

	public TexturePreviewLoad FindTexturePreviewLoadItem(PackDataBase pdb)
	{
		return listTexturePreviewLoad.Find(load => load.packDataBase == pdb);
	}

	public void UnloadTexturePreviewLoad(TexturePreviewLoad load)
	{
		listTexturePreviewLoad.Remove(load);
	}

	/// <summary>
	/// The chosen puzzle's preview arrived: the puzzle's small preview shows it.
	/// </summary>
	public void SetPreviewTexture()
	{
		Transform preview = SceneMain.Instance.ThePuzzle.TransformSmallPreview;
		MeshRenderer meshRenderer = preview != null ? preview.GetComponent<MeshRenderer>() : null;
		if (meshRenderer != null && meshRenderer.material != null && CurrentPackDataItem != null)
			meshRenderer.material.mainTexture = CurrentPackDataItem.TexturePreview;
	}

	public void OnFailedDownloadTexturePreview()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, GetText("download failed"), GetText("OK"));
	}

	/// <summary>
	/// Requests the chosen puzzle's image unless it is here.
	/// </summary>
	public void DownloadTextureMain()
	{
		PackDataItem item = CurrentPackDataItem;
		if (item != null && item.TextureMain == null)
		{
			ThePackDownloadManager.DownloadItem(item.GetDownloadUrl(false, false), item, false, false, false, false, false,
				null, OnFailedDownloadTexturePreview, null, null, item.IsCustom);
		}
	}

	/// <summary>
	/// Starts the chosen puzzle and records it as in progress; the lists close and the puzzle menu button shows.
	/// </summary>
	public void StartGame(bool resume)
	{
		if (CurrentPackDataItem == null)
			return;

		string id = CurrentPackDataItem.ID;
		SceneMain.Instance.ThePuzzle.StartPuzzle(CurrentPackDataItem, resume);

		Globals.options.PreviousProgress = id;
		if (!IsInProgress(id))
			Globals.options.InProgress += id + "|";

		if (PanelState == PANEL_STATE.SHOWING)
			Activate();
		if (SceneMain.Instance.TheGameMenuBehaviour.PanelState == PANEL_STATE.SHOWING)
			SceneMain.Instance.TheGameMenuBehaviour.Activate();

		SceneMain.Instance.GoButtonPuzzleMenu.SetActive(true);
	}

	/// <summary>
	/// Forgets a puzzle's progress: its "id|" in InProgress, PreviousProgress when it is that puzzle, its save.
	/// </summary>
	public void ClearPackDataItemSaveProgress(string id)
	{
		Globals.options.InProgress = ("|" + Globals.options.InProgress).Replace("|" + id + "|", "|").Substring(1);
		if (Globals.options.PreviousProgress == id)
			Globals.options.PreviousProgress = string.Empty;

		PackDataItem item = FindItem(id);
		if (item != null)
			item.ClearSave();
	}

	/// <summary>
	/// Forgets the progress of every puzzle.
	/// </summary>
	public void ClearPuzzles()
	{
		foreach (PackDataItem item in AllItems())
			item.ClearSave();

		Globals.options.InProgress = string.Empty;
		Globals.options.PreviousProgress = string.Empty;
	}
}
