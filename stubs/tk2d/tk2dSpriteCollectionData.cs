// Stand-in for 2D Toolkit's tk2dSpriteCollectionData (the real plug-in is not available here): one material.
using UnityEngine;

public class tk2dSpriteCollectionData : Object
{
    public Material[] materialInsts = { new Material() };

    public tk2dSpriteCollectionData inst { get { return this; } }
}
