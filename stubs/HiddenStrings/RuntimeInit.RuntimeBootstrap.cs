// Stand-in for RuntimeInit.RuntimeBootstrap, the obfuscator's start-up hook that the renamed drivers
// (CertificateBridge2.CaCertClient2) call before they read a hidden string, to prepare the string
// decoder. The decoder and its tables are not in the first commit and are not written (BUILD.md,
// "Hidden strings"): the decoder stand-ins here return a marker for each key and need no
// preparation, so Initialize prepares nothing and returns at once.
namespace RuntimeInit
{
    public static class RuntimeBootstrap
    {
        public static void Initialize()
        {
        }
    }
}
