// Stand-in for Unity IAP's IStoreController (no app store is reachable here).
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }
}
