// Stand-in for the game's Game Center sign-in (KxGameSocial; no game service is reachable here).
public class KxGameSocial
{
    public static KxGameSocial Instance { get; } = new KxGameSocial();

    public bool HasGameCenter()
    {
        return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.AppStore
            || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore;
    }
}
