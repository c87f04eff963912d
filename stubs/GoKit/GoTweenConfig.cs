// Stand-in for GoKit's GoTweenConfig (the real tween plug-in is not available here): end values, delay, callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    internal readonly List<(string member, object end)> properties = new List<(string, object)>();
    internal float delay;
    internal Action<AbstractGoTween> onCompleteHandler;

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        properties.Add((propertyName, endValue));
        return this;
    }

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(("localPosition", endValue));
        return this;
    }

    public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
    // Tweens jump to their end value, so the ease does not matter.
    public GoTweenConfig setEaseType(GoEaseType type) { return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> handler) { onCompleteHandler = handler; return this; }
}
