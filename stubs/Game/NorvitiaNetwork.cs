// Stand-in for the studio's feed server client (NorvitiaNetwork; the server is not reachable here): counts and
// logs what it is asked.
using UnityEngine;

public class NorvitiaNetwork
{
    public static NorvitiaNetwork Instance { get; } = new NorvitiaNetwork();

    public int FeedChecks;

    public void CheckFeed(bool resumed)
    {
        FeedChecks++;
        Debug.Log("Feed checked" + (resumed ? " on resume" : string.Empty));
    }

    public void SetAdCheckUsage(int usage)
    {
        Debug.Log("Feed: ad check usage " + usage);
    }
}
