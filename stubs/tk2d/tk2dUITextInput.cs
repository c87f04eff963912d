// Stand-in for 2D Toolkit's tk2dUITextInput (the real plug-in is not available here): the typed text.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
    public string Text = string.Empty;
}
