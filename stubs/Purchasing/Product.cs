// Stand-in for Unity IAP's Product (no app store is reachable here): price and receipt come only from a test's StoreStandIn calls.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public ProductDefinition definition { get; }

        internal Product(ProductDefinition definition) { this.definition = definition; }

        public ProductMetadata metadata { get { return new ProductMetadata(StoreStandIn.PriceOf(definition.id)); } }
        public string receipt { get { return StoreStandIn.ReceiptOf(definition.id); } }
        public bool hasReceipt { get { return receipt != null; } }
    }
}
