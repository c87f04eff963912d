// Stand-in for Unity IAP's ProductMetadata (no app store is reachable here).
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public string localizedPriceString { get; }

        internal ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
    }
}
