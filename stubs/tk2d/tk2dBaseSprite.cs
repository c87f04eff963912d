// Stand-in for 2D Toolkit's tk2dBaseSprite (the real plug-in is not available here): a named sprite, nothing drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public tk2dSpriteDefinition CurrentSprite = new tk2dSpriteDefinition();
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    // A new definition, so copies made by Instantiate keep their own sprite.
    public void SetSprite(string name)
    {
        CurrentSprite = new tk2dSpriteDefinition { name = name, boundsSize = CurrentSprite.boundsSize };
    }
}
