// The maker's start-up hook that
// CertificateCaClient2.CaCertProvider calls first in its constructor; the parts do not hold it. Like
// Bootstrap.NoOpHelper.Initialize it prepares nothing the caller reads: the call returns at once.
namespace Bootstrap
{
    internal static class RuntimeInitializer
    {
        public static void Initialize()
        {
        }
    }
}
