// Stands in for "HSICCERT2Lib", a second interop name of the key SDK's device object CertX (see
// HSICCERTXLib.cs and SoftwareKey.cs), under which one driver reads the key's serial number.
namespace HSICCERT2Lib
{
    public class CertXClass : HSICCERTXLib.CertXClass
    {
    }
}
