// Stand-in for the app stores behind Unity IAP (none is reachable here): it answers unpaid; only a test's own
// call approves a purchase or gives a price or a receipt.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class StoreStandIn
    {
        public static string StoreName = GooglePlay.Name;
        public static bool FailRestore;
        internal static readonly List<string> approved = new List<string>();
        internal static readonly List<string> cancelled = new List<string>();
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        static readonly Dictionary<string, string> receipts = new Dictionary<string, string>();

        public static void Approve(string id) { approved.Add(id); }
        public static void CancelNext(string id) { cancelled.Add(id); }
        public static void SetPrice(string id, string price) { prices[id] = price; }
        public static void SetReceipt(string id, string receipt) { receipts[id] = receipt; }

        internal static string PriceOf(string id) { return prices.TryGetValue(id, out var p) ? p : string.Empty; }
        internal static string ReceiptOf(string id) { return receipts.TryGetValue(id, out var r) ? r : null; }

        public static void Reset()
        {
            StoreName = GooglePlay.Name;
            FailRestore = false;
            approved.Clear();
            cancelled.Clear();
            prices.Clear();
            receipts.Clear();
        }
    }
}
