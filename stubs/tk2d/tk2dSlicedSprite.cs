// Stand-in for 2D Toolkit's tk2dSlicedSprite (the real plug-in is not available here): a sprite with a size.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions = new Vector2(50f, 50f);
}
