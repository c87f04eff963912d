// Stand-in for FingerGestures' TapGesture (the real gesture plug-in is not available here): the type only.
public class TapGesture
{
}
