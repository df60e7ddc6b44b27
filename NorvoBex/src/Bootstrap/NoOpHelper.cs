// The maker's start-up hooks that drivers and the bid-file signer call before they set their
// fields (NoOpHelper.Initialize in constructors, WarmupTrigger.Touch on construction). The parts
// do not hold them. As their names say, they prepare nothing the callers read: each call returns
// at once.
namespace Bootstrap
{
    internal static class NoOpHelper
    {
        public static void Initialize()
        {
        }
    }

    internal static class WarmupTrigger
    {
        public static void Touch()
        {
        }
    }
}
