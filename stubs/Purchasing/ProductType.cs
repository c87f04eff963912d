// Stand-in for Unity IAP's ProductType (no app store is reachable here).
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }
}
