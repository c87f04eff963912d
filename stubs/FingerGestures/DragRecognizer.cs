// Stand-in for FingerGestures' DragRecognizer (the real gesture plug-in is not available here): no recognition.
using UnityEngine;

public class DragRecognizer : MonoBehaviour
{
}
