// Stand-in for Unity IAP's GooglePlay (no app store is reachable here): the store's name.
namespace UnityEngine.Purchasing
{
    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }
}
