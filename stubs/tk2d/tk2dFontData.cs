// Stand-in for 2D Toolkit's tk2dFontData (the real plug-in is not available here): a font asset, no glyphs.
public class tk2dFontData : UnityEngine.Object
{
}
