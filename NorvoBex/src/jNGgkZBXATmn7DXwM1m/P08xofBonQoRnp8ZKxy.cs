// The maker's start-up hook (under the obfuscated names its caller uses) that
// CaClients.CaClientNextGenFramework calls in its constructor; the parts do not hold it. Like
// Bootstrap.NoOpHelper.Initialize it prepares nothing the caller reads: the call returns at once.
namespace jNGgkZBXATmn7DXwM1m
{
    internal static class P08xofBonQoRnp8ZKxy
    {
        public static void HEApBuez7TfXU()
        {
        }
    }
}
