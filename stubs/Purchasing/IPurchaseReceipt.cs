// Stand-in for Unity IAP's IPurchaseReceipt (no app store is reachable here).
namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
    }
}
