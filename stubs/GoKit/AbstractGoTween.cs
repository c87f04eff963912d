// Stand-in for GoKit's AbstractGoTween (the real tween plug-in is not available here): what onComplete is given.
public abstract class AbstractGoTween
{
}
