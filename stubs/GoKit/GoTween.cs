// Stand-in for GoKit's GoTween (the real tween plug-in is not available here): sets its end values once
// delay + duration have passed, then calls onComplete.
using System.Reflection;
using UnityEngine;

public class GoTween : AbstractGoTween
{
    public readonly object target;
    readonly float duration;
    readonly GoTweenConfig config;
    float elapsed;
    internal bool finished;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
    }

    internal void Advance(float deltaTime)
    {
        elapsed += deltaTime;
        if (elapsed >= config.delay + duration) complete();
    }

    public void complete()
    {
        if (finished) return;
        finished = true;
        foreach (var p in config.properties) SetMember(p.member, p.end);
        if (config.onCompleteHandler != null) config.onCompleteHandler(this);
    }

    public void destroy() { finished = true; }

    // A property or field of the target, found by name as GoKit does.
    void SetMember(string member, object end)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var property = target.GetType().GetProperty(member, flags);
        if (property != null) property.SetValue(target, end);
        else target.GetType().GetField(member, flags).SetValue(target, end);
    }
}
