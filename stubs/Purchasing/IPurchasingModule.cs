// Stand-in for Unity IAP's IPurchasingModule (no app store is reachable here).
namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}
