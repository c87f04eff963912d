/*
 * Starts the Unity Analytics SDK when Unity calls Start on this component.
 */
using System;
using UnityEngine;

public class NorvitiaUnityAnalytics : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

        // Any exception from StartSDK is caught and discarded, so Start never throws.
        try
        {
            UnityEngine.Cloud.Analytics.UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_APP_ID");
        }
        catch (Exception)
        {
        }
    }

}
