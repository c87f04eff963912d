// Stand-in for FingerGestures' DragGesture (the real gesture plug-in is not available here): the type only.
public class DragGesture
{
}
