// Stand-in for 2D Toolkit's tk2dUIItem (the real plug-in is not available here): the host's taps raise its events.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action<tk2dUIItem> OnReleaseUIItem;
    public event Action<tk2dUIItem> OnClickUIItem;

    public void SimulateDown() { if (OnDownUIItem != null) OnDownUIItem(this); }
    public void SimulateClick() { if (OnClickUIItem != null) OnClickUIItem(this); }
    public void SimulateRelease() { if (OnReleaseUIItem != null) OnReleaseUIItem(this); }
}
