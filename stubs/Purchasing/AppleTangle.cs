// Stand-in for Unity IAP's generated AppleTangle key file: it holds no key.
namespace UnityEngine.Purchasing.Security
{
    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
