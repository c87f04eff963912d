/*
 * Queues download requests on the inherited queue, either for every child of a pack group with
 * their previews or for a plain list of URLs. It then slides a progress panel in and moves its
 * scrollbar each frame by how many queued items the download slots have taken. When the queue is
 * empty, the panel slides back out and the stored callback runs once. Starting a new batch
 * replaces the callback and the item count of any batch still running.
 */
using UnityEngine;
using System;

public class AutoDownloadManager : PackDownloadManager
{
  public tk2dUIScrollbar Scrollbar;

  PackDataGroup ThePackDataGroup;

  int previousProgress;

  bool isRunning;

  int numItems;

  Action onComplete;

  /// <summary>
  /// A null group is ignored: no callback is stored, so a pending onComplete from an earlier batch
  /// still fires.
  /// </summary>
  public void DownloadAllItems(PackDataGroup pdg, bool showPopup, Action theOnComplete)
  {
    if(pdg == null)
      return;

    onComplete = theOnComplete;

    ThePackDataGroup = pdg;

    numItems = ThePackDataGroup.ListChildren.Count;

    // Queues the group's own preview first, then each child's main image and preview.
    DownloadSingleItemPreview(pdg);

    for(int i = 0; i < numItems; i++)
    {
      DownloadSingleItem(ThePackDataGroup.ListChildren[i]);
      DownloadSingleItemPreview(ThePackDataGroup.ListChildren[i]);
    }

    // Recount from the real queue, because DownloadItem skips empty and already known URLs; if 2
    // of 11 requests were skipped, the bar's total becomes 9. The count also includes anything
    // already waiting in the queue.
    numItems = listDownloads.Count;

    isRunning = true;

    ShowPopup();

    if(showPopup)
      SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("MESSAGE DOWNLOADING PACK"), "progress", true, false);
  }

  public void DownloadSingleItem(PackDataBase pdi)
  {
    DownloadItem(pdi.GetDownloadUrl(), pdi, false, false, false, true, false, null);
  }

  public void DownloadSingleItemPreview(PackDataBase pdi)
  {
    DownloadItem(pdi.GetDownloadUrl(true), pdi, true, false, false, true, false, null);
  }

  public void DownloadAllUrls(string[] urls, Action theOnComplete)
  {
    if(urls == null)
      return;

    onComplete = theOnComplete;

    numItems = urls.Length;

    for(int i = 0; i < numItems; i++)
    {
      DownloadItem(urls[i], null, false, false, false, true, false, null);
    }

    numItems = listDownloads.Count;

    isRunning = true;

    ShowPopup();
  }

  public override void Update()
  {
    base.Update();
    UpdateProgressBar();
  }

  public void ShowPopup()
  {
    // Target keeps the panel's current depth, with x and y at zero.
    Vector3 newPosition = new Vector3(0f, 0f, SceneMain.Instance.TransformPanelAutoProgress.localPosition.z);
    // Jump to the hidden position first so the tween always slides in from there.
    SceneMain.Instance.TransformPanelAutoProgress.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);
    SceneMain.Instance.TransformPanelAutoProgress.gameObject.SetActive(true);
    Go.to(SceneMain.Instance.TransformPanelAutoProgress, 1f, new GoTweenConfig().localPosition(newPosition).setEaseType(GoEaseType.SineOut));
  }

  public void HidePopup()
  {
    Vector3 newPosition = SceneMain.POSITION_TOP_SMALL_PANEL_HIDE;
    newPosition.z = SceneMain.Instance.TransformPanelAutoProgress.localPosition.z;
    Go.to(SceneMain.Instance.TransformPanelAutoProgress, 1f, new GoTweenConfig().localPosition(newPosition).setEaseType(GoEaseType.SineOut).onComplete(OnCompleteHide));
  }

  void OnCompleteHide(AbstractGoTween tween)
  {
    SceneMain.Instance.TransformPanelAutoProgress.gameObject.SetActive(false);
  }

  void UpdateProgressBar()
  {
    if(!isRunning)
      return;

    // An item counts as done once a slot takes it off the queue, even while it is still
    // downloading; with numItems 8 and 2 left, progress is 6/8*100 = 75.
    int progress = (int) ((float) (numItems - listDownloads.Count) / numItems * 100f);

    if(previousProgress != progress)
    {
      previousProgress = progress;
      Scrollbar.Value = previousProgress / 100f;
    }

    // Completion fires when the queue is empty, so up to three items may still be downloading in
    // the slots.
    if(isRunning && listDownloads.Count == 0)
    {
      isRunning = false;
      HidePopup();
      if(onComplete != null)
        onComplete();
    }
  }
}
