// Stand-in for Unity IAP's AmazonApps (no app store is reachable here): the store's name.
namespace UnityEngine.Purchasing
{
    public static class AmazonApps
    {
        public const string Name = "AmazonApps";
    }
}
