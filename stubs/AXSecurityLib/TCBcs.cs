// Stand-in for the vendor interop assembly AXSecurityLib (the COM library of the "AXSecurity" USB-key
// control; can't be had here). The drivers (JlCertificateProvider, DORVOVOImp, EVMETROImp,
// CertSignProvider, CertificateBridge25) import its namespace but call none of its members;
// PDFSignCombiner reaches its class TCBcs only by reflection, through Assembly.Load("AXSecurityLib"),
// which finds no such assembly here, as on a machine without the vendor software. The class is here
// only so that the namespace exists; it has no members.
namespace AXSecurityLib
{
    public class TCBcs
    {
    }
}
