// Stand-in for 2D Toolkit's tk2dUIScrollbar (the real plug-in is not available here): a value 0..1 and its event.
using System;
using UnityEngine;

public class tk2dUIScrollbar : MonoBehaviour
{
    public float WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 0.1f;
    public event Action<tk2dUIScrollbar> OnScroll;
    [SerializeField] float percent;

    public float Value
    {
        get { return percent; }
        set
        {
            value = Mathf.Clamp01(value);
            if (value == percent) return;
            percent = value;
            if (OnScroll != null) OnScroll(this);
        }
    }
}
