/*
 * Runs a first-in, first-out queue of texture download requests through three slots, which are
 * advanced in turn on every frame. Each slot takes the next request and resolves it from a file
 * cache under persistentDataPath, then from a bundled Resources text asset, and otherwise from a
 * fresh AssetBundleManager download. Finished textures are checked for size, their bytes are
 * cached, and they are handed to the pack data and the request's callbacks. Failed downloads go
 * back to the tail of the queue until their retry count passes MAX_RETRIES. The component survives
 * scene loads, and subclasses that override Update must call base.Update.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class PackDownloadManager : MonoBehaviour
{
  /// <summary>
  /// An item is dropped after its fourth failure, since the check is retryCount &gt; MAX_RETRIES.
  /// </summary>
  public const int MAX_RETRIES = 3;
  /// <summary>
  /// Used both as the count of completions before a memory cleanup and as the minimum texture side
  /// in pixels.
  /// </summary>
  public const int CLEAN_MEMORY = 100;

  /// <summary>
  /// Each slot holds at most one item at a time.
  /// </summary>
  PackDownloadManagerItem thread1;
  PackDownloadManagerItem thread2;
  PackDownloadManagerItem thread3;

  /// <summary>
  /// The last item whose texture became TextureMain; that texture is cleared when the next main
  /// texture arrives, so only one is kept.
  /// </summary>
  PackDownloadManagerItem previousItem;

  int cleanMemoryCounter = 0;

  /// <summary>
  /// Requests waiting for a free slot; items that are in a slot are not in this list.
  /// </summary>
  public List<PackDownloadManagerItem> listDownloads = new List<PackDownloadManagerItem>();

  public void DownloadItem(string URL, PackDataBase pdb, bool isPreview, 
    bool isFeatured, bool isRecommended, bool isDownloadOnly, bool isDontProcess = false, Action<PackDataBase> onComplete = null, Action onFailed = null,
    Action<float> onDownloadUpdate = null, Action<Texture2D> onGetTexture = null, bool isCustom = false)
  {
    if (string.IsNullOrEmpty(URL))
      return;

    // A URL already in a slot or in the queue is ignored, along with the callbacks passed with it.
    if (FindPackDownloadManagerItem(URL) == null)
    {
      listDownloads.Add(new PackDownloadManagerItem(URL, pdb, isPreview, isFeatured, isRecommended, isDownloadOnly, isDontProcess, onComplete, onFailed, onDownloadUpdate, onGetTexture, isCustom));
    }
  }

  void Awake()
  {
    DontDestroyOnLoad(gameObject);
  }

  public virtual void Update()
  {
    if(listDownloads.Count == 0 && thread1 == null && thread2 == null && thread3 == null)
      return;

    UpdateItem(ref thread1);
    UpdateItem(ref thread2);
    UpdateItem(ref thread3);
  }

  /// <summary>
  /// Takes a slot by ref so it can be filled, advanced or cleared in place. Any exception empties
  /// the slot and calls that item's onFailed.
  /// </summary>
  void UpdateItem(ref PackDownloadManagerItem currentItem)
  {
    try
    {
      // An empty slot, or an item left with no download handle, gets the next queued request.
      if (currentItem == null || currentItem.wwwDownload == null)
      {
        if (listDownloads.Count != 0)
        {
          currentItem = listDownloads[0];
          listDownloads.Remove(currentItem);

          if (currentItem != null)
          {
            // Only these go ahead: plain main requests, featured items whose pack object is
            // active, download-only previews, custom items, previews of active packs at a load
            // position, and the preview or featured image of the current pack. All others are
            // dropped.
            if ((!currentItem.isPreview && !currentItem.isFeatured) || (
                 currentItem.isFeatured && currentItem.packDataBase.ThePackBase.gameObject.activeInHierarchy) ||
                (currentItem.isPreview && currentItem.isDownloadOnly) || 
                 currentItem.isCustom ||
                (currentItem.isPreview && currentItem.packDataBase.ThePackBase.gameObject.activeInHierarchy && 
                 SceneMain.Instance.ThePacksBehaviour.CheckLoadTexturePosition(currentItem.packDataBase.ThePackBase.trans.position)) ||
                ((currentItem.isPreview || currentItem.isFeatured) && currentItem.packDataBase == SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem)
              )
            {
              string filePath = GetCachedPath(currentItem.url);
              if (IsCached(filePath))
              {
                // A cached file goes through AssetBundleManager and finishes in the isDone branch
                // on a later frame. A download-only item needs nothing more, so it completes at
                // once.
                if(!currentItem.isDownloadOnly)
                  currentItem.wwwDownload = AssetBundleManager.GetAssetBundle(currentItem.url, false, false, true);
                else
                {
                  if (currentItem.onComplete != null)
                    currentItem.onComplete(currentItem.packDataBase);

                  currentItem = null;
                }
              }
              else
              {
                // If texture is local
                Texture2D t = null;
                // Looks for a TextAsset at the lowercased, base-stripped URL with its image
                // extension replaced by ".jpg".
                TextAsset ta = Resources.Load(GetResourcePath(currentItem.url) + ".jpg", typeof(TextAsset)) as TextAsset;
                if (ta != null)
                {
                  // The 1x1 size is only a start; LoadImage resizes the texture to the image.
                  t = new Texture2D(1, 1, TextureFormat.RGB24, false);
                  t.LoadImage(ta.bytes);

                  ta = null;
                }

                if (t != null)
                {
                  if (currentItem.onGetTexture != null)
                    currentItem.onGetTexture(t);
                  if (!currentItem.isDownloadOnly && !currentItem.isDontProcess)
                    ProcessTexture(t, currentItem);

                  if (currentItem.onComplete != null)
                    currentItem.onComplete(currentItem.packDataBase);

                  currentItem = null;
                }
                else
                {
                  // Neither cached nor bundled, so start a download.
                  currentItem.wwwDownload = AssetBundleManager.GetAssetBundle(currentItem.url, true, false, false);
                }
              }
            }
            else
            {
              // A rejected item resets its pack's waiting state and releases any preview load that
              // is being tracked for it.
              if (currentItem != null && currentItem.packDataBase != null)
              {
                currentItem.packDataBase.ThePackBase.ResetWaiting();
                TexturePreviewLoad tpl = SceneMain.Instance.ThePacksBehaviour.FindTexturePreviewLoadItem(currentItem.packDataBase);
                if (tpl != null)
                  SceneMain.Instance.ThePacksBehaviour.UnloadTexturePreviewLoad(tpl);

                tpl = null;
              }

              currentItem = null;
            }
          }
        }
      }
      else
      {
        // Is It Unloaded ?
        if (!AssetBundleManager.IsAlreadyLoaded(currentItem.url))
        {
          // The bundle manager no longer holds this URL, so the item is abandoned without
          // onComplete or onFailed.
          currentItem.wwwDownload = null;
          currentItem = null;
        }
        else if (!string.IsNullOrEmpty(currentItem.wwwDownload.error))
        {
          FailedItem(ref currentItem);
        }
        else if (currentItem.wwwDownload.isDone)
        {
          if (currentItem.onDownloadUpdate != null)
            currentItem.onDownloadUpdate(1f);

          Texture2D t = null;
          // Only main images use the readable texture; every other kind gets the non-readable one.
          if(currentItem.isFeatured || currentItem.isPreview || currentItem.isRecommended || currentItem.isDownloadOnly || currentItem.isDontProcess)
            t = currentItem.wwwDownload.textureNonReadable;
          else
            t = currentItem.wwwDownload.texture;

          if (!CheckTexture(t, ref currentItem))
          {
            FailedItem(ref currentItem);
          }
          else
          {
            string filePath = GetCachedPath(currentItem.url);
            // The bytes are written to the cache only once; write errors are ignored and the
            // texture is still used.
            if (!IsCached(filePath))
            {
              try
              {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllBytes(filePath, currentItem.wwwDownload.bytes);
              }
              catch (Exception e)
              {
              }
            }

            if (currentItem.onGetTexture != null)
              currentItem.onGetTexture(t);
            if (!currentItem.isDownloadOnly && !currentItem.isDontProcess)
              ProcessTexture(t, currentItem);

            t = null;
            // Unloaded after the texture is taken and before onComplete runs.
            AssetBundleManager.UnloadAssetBundle(currentItem.url);
            currentItem.wwwDownload = null;

            if (currentItem.onComplete != null)
              currentItem.onComplete(currentItem.packDataBase);

            currentItem = null;

            /// Extra preserve more performance while loop and downloading big files 
            // block process each 100 items
            if (listDownloads.Count >= 20)
              cleanMemoryCounter++;
            // If the queue stays at 20 or more for 100 completions, unused assets are unloaded and
            // the GC runs; low-memory devices do this after every item.
            if(Globals.IsLowMemoryDevice() || cleanMemoryCounter >= CLEAN_MEMORY)
            {
              Resources.UnloadUnusedAssets();
              System.GC.Collect();
              cleanMemoryCounter = 0;
            }
          }
        }
        else
        {
          // Progress is reported only when the value changes.
          if((currentItem.onDownloadUpdate != null) && (currentItem.wwwDownload.progress != currentItem.previousProgress))
          {
            currentItem.previousProgress = currentItem.wwwDownload.progress;
            currentItem.onDownloadUpdate(currentItem.previousProgress);
          }
        }
      }
    }
    catch(Exception e)
    {
      // Clears the slot before calling onFailed, so the item is not retried.
      if(currentItem != null)
      {
        PackDownloadManagerItem failedItem = currentItem;
        currentItem.wwwDownload = null;
        currentItem = null;
        if (failedItem.onFailed != null)
          failedItem.onFailed();
      }
    }
  }

  /// <summary>
  /// Frees the download and counts a failure. On the fourth failure onFailed runs; before that the
  /// item goes to the tail of the queue, so other requests run first.
  /// </summary>
  void FailedItem(ref PackDownloadManagerItem currentItem)
  {
    AssetBundleManager.UnloadAssetBundle(currentItem.url);
    currentItem.wwwDownload = null;
    currentItem.retryCount++;

    if (currentItem.retryCount > MAX_RETRIES)
    {
      if(currentItem.onFailed != null)
        currentItem.onFailed();

      currentItem = null;
    }
    else
    {
      listDownloads.Add(currentItem);
      if (currentItem.wwwDownload != null)
          currentItem.wwwDownload.Dispose();
      currentItem.wwwDownload = null;
      currentItem = null;
    }

    if(Globals.IsLowMemoryDevice())
    {
      Resources.UnloadUnusedAssets();
      System.GC.Collect();
    }
  }

  /// <summary>
  /// Items marked don't-process skip the size checks. All others need both sides to be at least 100
  /// px, and main images must also pass CheckMainTextureSize.
  /// </summary>
  bool CheckTexture(Texture2D t, ref PackDownloadManagerItem currentItem)
  {
    if (t == null)
      return false;

    if (currentItem == null)
      return false;

    if (currentItem.isDontProcess)
      return true;

    if (t.width < CLEAN_MEMORY || t.height < CLEAN_MEMORY) // minimum for some tests
      return false;

    if (!currentItem.isFeatured && !currentItem.isPreview && !currentItem.isRecommended && !CheckMainTextureSize(t))
      return false;

    return true;
  }

  /// <summary>
  /// Accepts only exact 600x600 or 1200x1200; a 600x1200 image fails.
  /// </summary>
  public static bool CheckMainTextureSize(Texture2D t)
  {
    if (t == null)
      return false;

    if ((t.width != 600 || t.height != 600) && 
        (t.width != 1200 || t.height != 1200) )
      return false;

    return true;
  }

  /// <summary>
  /// Picks the target by flag in this order: featured, preview, recommended, then main. The texture
  /// is named after the pack ID.
  /// </summary>
  void ProcessTexture(Texture2D t, PackDownloadManagerItem currentItem)
  {
    if (t != null && currentItem.packDataBase != null)
    {
      if (currentItem.isFeatured)
      {
        currentItem.packDataBase.TextureFeatured = t;
        currentItem.packDataBase.TextureFeatured.name = currentItem.packDataBase.ID;
        if(currentItem.packDataBase.ThePackBaseFeatured != null)
          currentItem.packDataBase.ThePackBaseFeatured.SetTexturePreview(true);
      }
      else if (currentItem.isPreview)
      {
        currentItem.packDataBase.TexturePreview = t;
        currentItem.packDataBase.TexturePreview.name = currentItem.packDataBase.ID;
        if(currentItem.packDataBase.ThePackBase != null)
          currentItem.packDataBase.ThePackBase.SetTexturePreview();
      }
      else if (currentItem.isRecommended)
      {
        currentItem.packDataBase.TextureRecommended = t;
        currentItem.packDataBase.TextureRecommended.name = currentItem.packDataBase.ID;
      }
      else
      {
        if (previousItem != null && previousItem.packDataBase != null)
          previousItem.packDataBase.TextureMain = null;

        previousItem = currentItem;

        currentItem.packDataBase.TextureMain = t;
        currentItem.packDataBase.TextureMain.name = currentItem.packDataBase.ID;
      }
    }
  }

  /// <summary>
  /// Strips the asset bundle base URL and maps image extensions to ".bin"; base+"packs/a.jpg"
  /// becomes persistentDataPath/packs/a.bin. Replace matches anywhere in the string, not only at
  /// the end.
  /// </summary>
  public static string GetCachedPath(string URL)
  {
    return Application.persistentDataPath + "/" + URL.Replace(Globals.GetAssetBundleUrlConst(), string.Empty).Replace(".jpg", ".bin").Replace(".jpeg", ".bin").Replace(".png", ".bin");
  }

  /// <summary>
  /// Any exception from the file check is treated as not cached.
  /// </summary>
  public static bool IsCached(string path)
  {
    if (string.IsNullOrEmpty(path))
      return false;

    try
    {
      return File.Exists(path);
    }
    catch (Exception e)
    {
    }

    return false;
  }

  /// <summary>
  /// Errors are swallowed; a file that is missing is not an error.
  /// </summary>
  public static void DeleteCachedFile(string path)
  {
    try
    {
      if (File.Exists(path))
        File.Delete(path);
    }
    catch (Exception e)
    {
    }
  }

  /// <summary>
  /// Deletes the whole tree; errors are swallowed.
  /// </summary>
  public static void DeleteCachedFolder(string path)
  {
    try
    {
      if (Directory.Exists(path))
        Directory.Delete(path, true);
    }
    catch (Exception e)
    {
    }
  }

  /// <summary>
  /// Errors while creating the folder are swallowed.
  /// </summary>
  public static void CreateCustomFolder()
  {
    try
    {
      if (!Directory.Exists(NorvitiaImagePicker.GetCustomFolder()))
      {
        Directory.CreateDirectory(NorvitiaImagePicker.GetCustomFolder());
      }
    }
    catch (Exception e)
    {
    }
  }

  /// <summary>
  /// Lowercases the URL first, so the base URL is only stripped when it matches the lowercased
  /// text.
  /// </summary>
  string GetResourcePath(string URL)
  {
    return URL.ToLower().Replace(Globals.GetAssetBundleUrlConst(), string.Empty).Replace(".jpg", string.Empty).Replace(".jpeg", string.Empty).Replace(".png", string.Empty);
  }

  /// <summary>
  /// Checks the three slots, then scans the queue in order, and returns the first item with the
  /// same URL.
  /// </summary>
  PackDownloadManagerItem FindPackDownloadManagerItem(string URL)
  {
    if (thread1 != null && thread1.url == URL)
      return thread1;
    else if (thread2 != null && thread2.url == URL)
      return thread2;
    else if (thread3 != null && thread3.url == URL)
      return thread3;
    else
    {
      for (int i = 0; i < listDownloads.Count; i++)
      {
        PackDownloadManagerItem currentDownload = listDownloads[i];
        if (currentDownload != null && currentDownload.url == URL)
          return currentDownload;
      }
    }

    return null;
  }
}
