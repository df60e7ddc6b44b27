// Stands in for SignedMessage of the interop assembly "AXSecurityLib" (the Jilin CA's AXSecurity
// signing library; vendor, can't be had here), which the JL drivers (NorvoBex.DORVOVO.DORVOVOImp,
// CertificateAdapters4.JlCertificateProvider) call in DataVerifyOnServer to open a client's PKCS#7
// signed message: VerifyString checks the Base64 message, then SignerCertificate and SignedContent
// give the signer's certificate and the signed text. The check is made for real with the framework's
// SignedCms: the signature always; the signer's certificate chain too when CheckedCertificates is set.
// A detached message is checked against the text given as VerifyString's second argument (Default
// code page, as the drivers read the content back).
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace AXSecurityLib
{
    public class SignedMessage
    {
        /// <summary>Whether the message holds the signature only (the content then comes from the caller).</summary>
        public bool Detached { get; set; }

        /// <summary>Whether the signer's certificate chain is checked as well as the signature.</summary>
        public bool CheckedCertificates { get; set; }

        /// <summary>The signer's certificate of the last message that verified; null before.</summary>
        public X509Certificate2 SignerCertificate { get; private set; }

        /// <summary>The signed content of the last message that verified; null before.</summary>
        public byte[] SignedContent { get; private set; }

        /// <summary>
        /// Verifies a Base64 PKCS#7 signed message; true when it verifies. A message that can't be
        /// read, or whose signature (or chain, when asked) does not verify, answers false.
        /// </summary>
        public bool VerifyString(string signedMessage, string content)
        {
            SignerCertificate = null;
            SignedContent = null;
            try
            {
                SignedCms cms = Detached
                    ? new SignedCms(new ContentInfo(Encoding.Default.GetBytes(content ?? "")), true)
                    : new SignedCms();
                cms.Decode(Convert.FromBase64String(signedMessage ?? ""));
                cms.CheckSignature(!CheckedCertificates);
                SignerCertificate = cms.SignerInfos[0].Certificate;
                SignedContent = cms.ContentInfo.Content;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
