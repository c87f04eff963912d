// Stand-in for GoKit's GoEaseType (the real tween plug-in is not available here); tweens here jump to their end.
public enum GoEaseType
{
    SineOut
}
