// Stand-in for Unity IAP's CrossPlatformValidator (no store key is here): it refuses every receipt.
namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("The receipt can't be checked: no store key is here.");
        }
    }
}
