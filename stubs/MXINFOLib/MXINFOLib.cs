// Stand-in for the vendor interop assembly MXINFOLib (a CA vendor's COM library; can't be had here).
// CertificateBridge25.ComCertificateProvider imports the namespace but calls none of its members (it
// reaches its COM object late-bound, through a CLSID). A namespace of a referenced assembly exists
// only through a type in it, so it holds one empty marker type and nothing else.
namespace MXINFOLib
{
    public static class MXINFOLibrary
    {
    }
}
