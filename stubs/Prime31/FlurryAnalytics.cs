// Stand-in for Prime31's FlurryAnalytics (the real analytics plug-in is not available here): prints each event.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static void logEvent(string eventName, Dictionary<string, string> parameters)
        {
            Debug.Log("Flurry: " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
        }
    }
}
