// The maker's start-up hook that drivers call first in
// their constructors, before they set any field (LegacyComCertProvider, AlvorioCAClient); the parts
// do not hold it. Like Bootstrap.NoOpHelper.Initialize it prepares nothing the callers read: the call
// returns at once.
namespace StartupHooks
{
    internal static class DriverStartupHook
    {
        public static void Initialize()
        {
        }
    }
}
