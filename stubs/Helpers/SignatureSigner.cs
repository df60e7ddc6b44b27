// Stand-in for the SNCA (ncsaca) USB-key SDK of Helpers.CertificateHelper under the name
// SignatureSigner, by which the CAType 139 driver CertificateAuthority.CaProvider reads the signer's
// certificate for a DN (vendor, can't be had here). Its one member is CertificateHelper.GetContext,
// as CertificateNativeBridge's renamed GetContext is.
namespace Helpers
{
    public class SignatureSigner : CertificateHelper
    {
        public SignatureSigner(bool showDialogs) : base(showDialogs)
        {
        }

        /// <summary>The certificate for a DN (GetContext); null without a key.</summary>
        public string Dyo2TV8ARb(string certDN) { return GetContext(certDN); }
    }
}
