// Stand-in for Unity IAP's store controller and extensions (no app store is reachable here): purchases and
// restores answered as StoreStandIn says.
using System;
using System.Linq;

namespace UnityEngine.Purchasing
{
    class StoreStandInController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        public ProductCollection products { get; }

        public StoreStandInController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public T GetExtension<T>() { return (T)(object)this; }

        public void InitiatePurchase(string productId)
        {
            var product = products.all.FirstOrDefault(p => p.definition.id == productId);
            if (product == null)
            {
                Debug.LogWarning("Store: unknown product " + productId);
                return;
            }
            // Unlike a real store, the answer comes at once inside this call; Remove consumes each
            // approval or cancellation, and any unlisted id is declined.
            if (StoreStandIn.approved.Remove(productId))
            {
                Debug.Log("Store: purchase of " + product.definition.storeSpecificId + " approved");
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else if (StoreStandIn.cancelled.Remove(productId))
            {
                Debug.Log("Store: purchase of " + product.definition.storeSpecificId + " cancelled");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
            }
            else
            {
                Debug.Log("Store: purchase of " + product.definition.storeSpecificId + " declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            if (StoreStandIn.FailRestore)
            {
                callback(false);
                return;
            }
            foreach (var product in products.all.Where(p => p.hasReceipt)) listener.ProcessPurchase(new PurchaseEventArgs(product));
            callback(true);
        }

        // The stand-in never defers a purchase, so the listener is never called.
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
    }
}
