// Stand-in for 2D Toolkit's tk2dCamera (the real plug-in is not available here): the extents are set by the host.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public Rect ScreenExtents;
    public tk2dCameraResolutionOverride[] resolutionOverride = { new tk2dCameraResolutionOverride() };
}
