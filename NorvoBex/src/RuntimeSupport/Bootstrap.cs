// The maker's start-up hook that a driver calls first in its initialisation method
// (RuntimeSupport.Bootstrap.Initialize); the parts do not hold it. Like Bootstrap.NoOpHelper it
// prepares nothing the caller reads: the call returns at once.
namespace RuntimeSupport
{
    internal static class Bootstrap
    {
        public static void Initialize()
        {
        }
    }
}
