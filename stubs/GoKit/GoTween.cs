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
        foreach (var p in config.properties) SetMember(p.member, p.end, p.isRelative);
        if (config.onCompleteHandler != null) config.onCompleteHandler(this);
    }

    public void destroy() { finished = true; }

    // A property or field of the target, found by name as GoKit does.
    void SetMember(string member, object end, bool isRelative)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var property = target.GetType().GetProperty(member, flags);
        var field = property == null ? target.GetType().GetField(member, flags) : null;
        object current = property != null ? property.GetValue(target) : field.GetValue(target);
        if (isRelative && end is Vector3 v) end = (Vector3)current + v;
        if (isRelative && end is Color c)
        {
            var from = (Color)current;
            end = new Color(from.r + c.r, from.g + c.g, from.b + c.b, from.a + c.a);
        }
        if (property != null) property.SetValue(target, end);
        else field.SetValue(target, end);
    }
}
