// Stand-in for Unity IAP's IExtensionProvider (no app store is reachable here).
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }
}
