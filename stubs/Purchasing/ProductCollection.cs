// Stand-in for Unity IAP's ProductCollection (no app store is reachable here).
namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(Product[] all) { this.all = all; }
    }
}
