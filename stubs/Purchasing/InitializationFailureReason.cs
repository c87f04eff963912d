// Stand-in for Unity IAP's InitializationFailureReason (no app store is reachable here).
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }
}
