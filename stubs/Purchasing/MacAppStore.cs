// Stand-in for Unity IAP's MacAppStore (no app store is reachable here): the store's name.
namespace UnityEngine.Purchasing
{
    public static class MacAppStore
    {
        public const string Name = "MacAppStore";
    }
}
