// Stand-in for CodeDefine of Hbca_InteropServices, the interop assembly of the HBCA certificate
// component (vendor, can't be had here): the two result strings the component's calls answer and
// the driver CertSigning.CertificateCaPlugin compares with and hands on. No part holds their
// values; the plainest pair of flag strings is used ("0" for FAIL_STR, "1" for SUCCESS_STR).
namespace Hbca_InteropServices
{
    public static class CodeDefine
    {
        public const string FAIL_STR = "0";
        public const string SUCCESS_STR = "1";
    }
}
