// Stand-in for 2D Toolkit's tk2dUIManager (the real plug-in is not available here).
public static class tk2dUIManager
{
    // The studio's check; its rule is not known, so nothing is checked.
    public static void KxCheckForModification() { }
}
