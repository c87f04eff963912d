// Stand-in for the game's banner ad (NorvitiaAdBanner; no ad network is reachable here): logs a click.
using UnityEngine;

public class NorvitiaAdBanner : MonoBehaviour
{
    public void ButtonClickedAd() { Debug.Log("Ads: banner clicked"); }
}
