// Stand-in for the game's full-screen ad (NorvitiaAdInterstitial; no ad network is reachable here).
using UnityEngine;

public class NorvitiaAdInterstitial : MonoBehaviour
{
}
