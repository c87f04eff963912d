// Stand-in for the game's ad service (NorvitiaAdSystem; no ad network is reachable here): logs what it is asked
// and whether the banner shows.
using UnityEngine;

public class NorvitiaAdSystem : MonoBehaviour
{
    static NorvitiaAdSystem instance;
    public static NorvitiaAdSystem Instance { get { return instance; } }

    public bool BannerShowing;

    void Awake() { instance = this; }

    public void ShowBannerAd(bool show, bool atTop)
    {
        BannerShowing = show;
        Debug.Log("Ads: banner " + (show ? "shown" : "hidden") + (atTop ? " at top" : string.Empty));
    }

    public void HideBannerAd()
    {
        BannerShowing = false;
        Debug.Log("Ads: banner hidden");
    }

    public void PreloadInterstitial() { Debug.Log("Ads: interstitial preloaded"); }
}
