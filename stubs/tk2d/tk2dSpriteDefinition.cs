// Stand-in for 2D Toolkit's tk2dSpriteDefinition (the real plug-in is not available here): a sprite's name and size.
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name = string.Empty;
    public Vector3 boundsSize;

    public Bounds GetBounds() { return new Bounds { size = boundsSize }; }
}
