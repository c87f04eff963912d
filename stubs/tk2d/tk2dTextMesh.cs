// Stand-in for 2D Toolkit's tk2dTextMesh (the real plug-in is not available here): a text label, nothing drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text = string.Empty;
    public int maxChars = 16;

    // The real one rebuilds its mesh here; there is no mesh to build.
    public void Commit() { }
}
