// Stand-in for the vendor interop assembly AnyPDFActiveXLib (the COM library of the AnyPDF seal
// ActiveX control, whose Windows Forms wrapper stands in stubs/AxAnyPDFActiveXLib; can't be had
// here). CertificateBridge25.ComCertificateProvider imports the namespace but calls none of its
// members. A namespace of a referenced assembly exists only through a type in it, so it holds one
// empty marker type and nothing else.
namespace AnyPDFActiveXLib
{
    public static class AnyPDFActiveXLibrary
    {
    }
}
