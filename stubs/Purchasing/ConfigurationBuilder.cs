// Stand-in for Unity IAP's ConfigurationBuilder (no app store is reachable here): the products to offer.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        internal readonly List<(string id, IDs storeIDs)> products = new List<(string, IDs)>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add((id, storeIDs));
            return this;
        }
    }
}
