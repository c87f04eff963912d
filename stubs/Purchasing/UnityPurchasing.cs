// Stand-in for Unity IAP's UnityPurchasing (no app store is reachable here): initializes at once against StoreStandIn.
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(p => new Product(new ProductDefinition(p.id, p.storeIDs.For(StoreStandIn.StoreName, p.id)))).ToArray();
            Debug.Log("Store: initialized on " + StoreStandIn.StoreName + " with " + products.Length + " products");
            var store = new StoreStandInController(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }
    }
}
