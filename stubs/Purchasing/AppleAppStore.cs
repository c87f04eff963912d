// Stand-in for Unity IAP's AppleAppStore (no app store is reachable here): the store's name.
namespace UnityEngine.Purchasing
{
    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }
}
