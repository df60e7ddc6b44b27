// Stand-in for the vendor library HebcaSvsClient_Jinan (HEBCA's signature-verification-server client,
// Jinan build; can't be had here). The server-verification drivers (CertificateChecks.CertificateChecker,
// SignatureVerification.ServerSignVerifier) import its namespaces HebcaSvsClient_Jinan and
// HebcaSvsClient_Jinan.HebcaSvs but call none of its members (their server calls go through the part's
// own GDCAGMService proxy). A namespace of a referenced assembly exists only through a type in it, so
// each namespace holds one empty marker type and nothing else; nothing here does or answers anything.
namespace HebcaSvsClient_Jinan
{
    public static class HebcaSvsClientLibrary
    {
    }
}

namespace HebcaSvsClient_Jinan.HebcaSvs
{
    public static class HebcaSvsNamespace
    {
    }
}
