// Stand-in for 2D Toolkit's tk2dUIScrollableArea (the real plug-in is not available here): lengths and a value 0..1.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    // The list being swiped now (the studio's addition), null when none.
    public static tk2dUIScrollableArea ActiveSwipeList;

    public float ContentLength;
    public float VisibleAreaLength;
    [SerializeField] float percent;

    public float Value { get { return percent; } set { percent = Mathf.Clamp01(value); } }
}
