// Written for the build: the status codes the driver CertificateClient.CertificateAuthorityClient6
// returns from CAInit and CertInit, which no part holds. The values are the driver's own: its
// comments give 1 for success and 0 for failure.
namespace CertificateClient
{
    internal enum CASTATUS_enum
    {
        CA_ERR = 0,
        CA_OK = 1
    }
}
