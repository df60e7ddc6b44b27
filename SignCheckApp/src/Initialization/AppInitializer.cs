// Initialization.AppInitializer, defined nowhere in the parts: Startup and the two resource
// classes call Initialize() before anything else, as a protected build's start-up hook does. The
// hook's own work is not in the parts; the shortest that the callers need is a call that returns.
namespace Initialization
{
    internal static class AppInitializer
    {
        public static void Initialize()
        {
        }
    }
}
