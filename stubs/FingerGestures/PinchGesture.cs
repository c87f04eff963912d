// Stand-in for FingerGestures' PinchGesture (the real gesture plug-in is not available here): the type only.
public class PinchGesture
{
}
