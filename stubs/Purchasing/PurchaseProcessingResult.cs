// Stand-in for Unity IAP's PurchaseProcessingResult (no app store is reachable here).
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete
    }
}
