// Stand-in for Unity IAP's IAPSecurityException (no app store is reachable here).
namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : System.Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }
}
