// Stand-in for Unity IAP's PurchaseFailureReason (no app store is reachable here).
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        UserCancelled,
        PaymentDeclined
    }
}
