// The maker's start-up hook that
// CaClients.CaClientNextGenFramework calls in its constructor; the parts do not hold it. Like
// Bootstrap.NoOpHelper.Initialize it prepares nothing the caller reads: the call returns at once.
namespace StartupHooks
{
    internal static class ClientFrameworkStartupHook
    {
        public static void Initialize()
        {
        }
    }
}
