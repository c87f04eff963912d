// Stand-in for 2D Toolkit's tk2dUIToggleControl (the real plug-in is not available here): a checkbox state.
using UnityEngine;

public class tk2dUIToggleControl : MonoBehaviour
{
    public bool IsOn;
}
