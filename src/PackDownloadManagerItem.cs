/*
 * Carries one pending pack image download: the URL, the pack it belongs to, flags saying which
 * image it is and how to handle it, and callbacks for completion, failure, progress and the
 * received texture. It also keeps retry and progress tracking state.
 */
using UnityEngine;

public class PackDownloadManagerItem {
	/// <summary>
	/// Stays null after construction, because the constructor records only the settings and
	/// callbacks.
	/// </summary>
	public WWW wwwDownload;
	public string url;
	public PackDataBase packDataBase;
	
	public bool isPreview;
	public bool isFeatured;
	public bool isRecommended;
	
	public bool isDownloadOnly;
	public bool isDontProcess;
	
	public System.Action<PackDataBase> onComplete;
	public System.Action onFailed;
	public System.Action<float> onDownloadUpdate;
	
	public System.Action<Texture2D> onGetTexture;
	
	/// <summary>
	/// Both start at zero, since the constructor never sets them.
	/// </summary>
	public int retryCount;
	public float previousProgress;
	
	public bool isCustom;
	
	public PackDownloadManagerItem(string theURL, PackDataBase pdb, bool theIsPreview, bool theIsFeatured, bool theIsRecommended, bool theIsDownloadOnly, bool theIsDontProcess,
		System.Action<PackDataBase> theOnComplete,
		System.Action theOnFailed,
		System.Action<float> theOnDownloadUpdate,
		System.Action<Texture2D> theOnGetTexture,
		bool theIsCustom) {
		url				= theURL;
		packDataBase	= pdb;
		
		isPreview		= theIsPreview;
		isFeatured		= theIsFeatured;
		isRecommended	= theIsRecommended;
		
		isDownloadOnly	= theIsDownloadOnly;
		isDontProcess	= theIsDontProcess;
		
		onComplete		= theOnComplete;
		onFailed		= theOnFailed;
		onDownloadUpdate = theOnDownloadUpdate;
		
		onGetTexture	= theOnGetTexture;
		
		isCustom		= theIsCustom;
	}
}
