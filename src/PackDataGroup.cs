/*
 * Describes a pack group that owns child pack entries and registers its code and number IDs in
 * shared registries on PacksBehaviour, logging malformed or duplicate IDs as it does. It builds
 * image URLs and stores its bought, new and shown flags as a semicolon string under a key derived
 * from its ID. Load reads that string back through SetSaveString, and Save writes what
 * GetSaveString returns, so both must use the same key form.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class PackDataGroup : PackDataBase {
	public const string MARK_FREE = "free";
	public const string MARK_NEW = "new";
	public const string MARK_SALE = "sale";
	public const string MARK_HOT = "hot";
	public const string MARK_HIDDEN = "hidden";
	
	public enum GROUP_TYPE {
		NORMAL,
		SHOP,
		DAILY,
		PROGRESS,
		CUSTOM_PHOTO,
		MANAGE,
		CUSTOM_PHOTO_ADD
	}
	
	public GROUP_TYPE GroupType;
	
	public bool IsFeatured;
	public bool IsRecommended;
	
	public bool IsBought;
	public bool IsNew;
	public string Price = string.Empty;
	public List<PackDataBase> ListChildren = new List<PackDataBase>();
	
	public string MarkGroup = string.Empty;
	
	public string CodeID = string.Empty;
	public int NumID = -1;
	
	public string SalePercentage = string.Empty;
	public bool ShowPrice = true;
	
	public bool IsShown = true;
	
	public PackDataGroup() {
		
	}
	
	/// <summary>
	/// Generated items come first, named from the group ID plus a three-digit one-based index, so
	/// ID "animals" with addNumItems 2 yields "animals-001" and "animals-002". Explicit children
	/// follow in argument order, and every child gets this group as Parent.
	/// </summary>
	public PackDataGroup(string theID, string theCodeID, int theNumID, string thePrice, int addNumItems, bool setIsNew, params PackDataBase[] theListChildren) {
		ID			= theID;
		CodeID		= theCodeID;
		NumID		= theNumID;
		
		Price		= thePrice;
		IsNew		= setIsNew;
		
		if (addNumItems > 0) {
			for (int a = 0; a < addNumItems; a++) {
				PackDataItem newPackDataItem = new PackDataItem(string.Format("{0}-{1:000}", theID, a + 1));
				newPackDataItem.Parent = this;
				ListChildren.Add(newPackDataItem);
			}
		}
		
		if (theListChildren != null && theListChildren.Length > 0) {
			for (int a = 0; a < theListChildren.Length; a++) {
				theListChildren[a].Parent = this;
				ListChildren.Add(theListChildren[a]);
			}
		}
		
		if (!string.IsNullOrEmpty(theCodeID)) {
			// A code ID containing any digit is logged as an error unless it is one of a fixed set
			// of exact values, and those same values are also exempt from both duplicate checks
			// below.
			if (theCodeID.IndexOfAny(new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'}) != -1 &&
				theCodeID != "10" &&
				theCodeID != "20" &&
				theCodeID != "50" &&
				theCodeID != "30" &&
				theCodeID != "40" &&
				theCodeID != "60" &&
				theCodeID != "11") {
				Globals.Log("ERROR: ID can't contain number: " + theCodeID + " (" + theID + ")");
			}
			
			// Registered codes are kept as one string with each code prefixed by '|'. A code seen
			// before is only logged, never re-added; a new code is appended.
			if (PacksBehaviour.CODE_IDS.Contains("|" + theCodeID)) {
				if (theCodeID != "10" &&
					theCodeID != "20" &&
					theCodeID != "50" &&
					theCodeID != "30" &&
					theCodeID != "40" &&
					theCodeID != "60" &&
					theCodeID != "11") {
					Globals.Log("ERROR: Duplicate Code ID: " + theCodeID + " (" + theID + ")");
				}
			} else {
				PacksBehaviour.CODE_IDS += "|" + theCodeID;
			}
		}
		
		if (theNumID != -1) {
			// NUM_IDS starts as a single '|' and each new number is appended followed by '|', so 7
			// then 12 gives "|7|12|". Wrapping the searched number in pipes therefore matches
			// whole entries only.
			if (string.IsNullOrEmpty(PacksBehaviour.NUM_IDS)) {
				PacksBehaviour.NUM_IDS = "|";
			}
			
			if (PacksBehaviour.NUM_IDS.Contains("|" + theNumID + "|")) {
				if (theCodeID != "10" &&
					theCodeID != "20" &&
					theCodeID != "50" &&
					theCodeID != "30" &&
					theCodeID != "40" &&
					theCodeID != "60" &&
					theCodeID != "11") {
					Globals.Log("ERROR: Duplicate Num ID: " + theNumID + " (" + theID + ")");
				}
			} else {
				PacksBehaviour.NUM_IDS += "" + theNumID + "|";
			}
		}
	}
	
	/// <summary>
	/// Daily groups point at the current daily item's image regardless of the flags. Other groups
	/// choose the featured or preview image from isFeatured, and both add "-2x" before ".jpg" when
	/// Globals.Is2x is set.
	/// </summary>
	public override string GetDownloadUrl(bool isPreview, bool isFeatured) {
		string imageName	= isFeatured ? "featured" : "preview";
		if (GroupType == GROUP_TYPE.DAILY) {
			return Globals.GetAssetBundleUrlConst() + "puzzles/daily/" + SceneMain.Instance.ThePacksBehaviour.DailyPackDataItem.ID + (Globals.Is2x ? "-2x" : string.Empty) + ".jpg";
		} else {
			return Globals.GetAssetBundleUrlConst() + "puzzles/" + ID + "/" + imageName + (Globals.Is2x ? "-2x" : string.Empty) + ".jpg";
		}
	}
	
	/// <summary>
	/// With checkIcloud, the iCloud value is applied first and its IsBought remembered, then the
	/// local value overwrites all flags, so a purchase seen in either copy survives. For example,
	/// iCloud "1;0;1" and local "0;1;1" give bought, new and shown.
	/// </summary>
	public void Load(bool checkIcloud) {
		// Slashes in the ID become dashes so this key matches the "s.g." key Save writes.
		string group_id			= ID.Replace("/", "-");
		
		string loadValue_iCloud	= Globals.savegame.save.GetString("s.g." + group_id, string.Empty, checkIcloud, true, true);
		
		bool loadValueExist	= false;
		if (checkIcloud) {
			SetSaveString(loadValue_iCloud);
			loadValueExist	= IsBought;
			
			string loadValue_Local = Globals.savegame.save.GetString("s.g." + group_id, string.Empty, false, true, false);
			
			SetSaveString(loadValue_Local);
			
			if (loadValueExist) {
				IsBought		= true;
			}
		} else {
			SetSaveString(loadValue_iCloud);
		}
	}
	
	public void Save() {
		string group_id	= ID.Replace("/", "-");
		
		Globals.savegame.save.SetString("s.g." + group_id, GetSaveString(), true);
	}
	
	/// <summary>
	/// Produces "bought;new;shown" with 1 or 0 for each flag, in the order SetSaveString reads
	/// them.
	/// </summary>
	public string GetSaveString() {
		return string.Format("{0};{1};{2}",
			IsBought ? 1 : 0,
			IsNew ? 1 : 0,
			IsShown ? 1 : 0
		);
	}
	
	/// <summary>
	/// Empty input leaves every flag untouched, and missing trailing fields keep their current
	/// values. Fields are parsed with a fallback of 0 for bought and new and 1 for shown, and only
	/// the value 1 sets a flag.
	/// </summary>
	public void SetSaveString(string theValue) {
		if (string.IsNullOrEmpty(theValue)) {
			return;
		}
		string[] variables = theValue.Split(new string[] {";"}, System.StringSplitOptions.None);
		if (variables.GetUpperBound(0) >= 0) {
			IsBought	= Globals.TryParseInt(variables[0], 0) == 1;
		}
		if (variables.GetUpperBound(0) >= 1) {
			IsNew		= Globals.TryParseInt(variables[1], 0) == 1;
		}
		if (variables.GetUpperBound(0) >= 2) {
			IsShown		= Globals.TryParseInt(variables[2], 1) == 1;
		}
	}
	
	public void DeleteFolder() {
		// Removes the cached "puzzles/<ID>/" folder, the same path layout the non-daily download
		// URL uses.
		PackDownloadManager.DeleteCachedFolder(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/", ID)));
	}
}
