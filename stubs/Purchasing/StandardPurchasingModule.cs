// Stand-in for Unity IAP's StandardPurchasingModule (no app store is reachable here): the store is StoreStandIn.
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }
}
