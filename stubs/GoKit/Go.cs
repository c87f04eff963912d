// Stand-in for GoKit's Go (the real tween plug-in is not available here): starts tweens, which a hidden runner
// object advances each frame by Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
    static readonly List<GoTween> tweens = new List<GoTween>();
    static Runner runner;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        // Made when first needed, and again after it was destroyed (a new scene in the tests).
        if (runner == null)
        {
            var go = new GameObject("GoKit");
            runner = go.AddComponent<Runner>();
            Object.DontDestroyOnLoad(go);
        }
        var tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        return tween;
    }

    class Runner : MonoBehaviour
    {
        void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                // A tween whose target was destroyed is dropped, as GoKit does.
                if (!tween.finished && !(tween.target is Object o && o == null)) tween.Advance(Time.deltaTime);
                else tween.finished = true;
            }
            tweens.RemoveAll(t => t.finished);
        }
    }
}
