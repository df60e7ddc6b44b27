// Written for the build: the three enumerations the driver CertificateBridge42.CertificateAuthorityClient6
// reads its fixed answers from, which no part holds. The values follow from the callers: the factory
// builds this driver for CA type 125 (CAType), CheckUserPin answers 1 for a PIN that passed, and
// GetCerType answers 1 for a single certificate (2 being a double one).
namespace CertificateBridge42
{
    internal enum CaType
    {
        FinanceCA = 125
    }

    internal enum PinStates
    {
        pin_passed = 1
    }

    internal enum CertType
    {
        single_cert = 1
    }
}
