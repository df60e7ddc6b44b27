// The maker's start-up hook (under the obfuscated names its callers use) that drivers call first in
// their constructors, before they set any field (LegacyComCertProvider, AlvorioCAClient); the parts
// do not hold it. Like Bootstrap.NoOpHelper.Initialize it prepares nothing the callers read: the call
// returns at once.
namespace JYGQJZruQb9ny6vXoPJ
{
    internal static class tuc56crWesH8Ed7GZeQ
    {
        public static void Jh1DH6Mzy4pBj()
        {
        }
    }
}
