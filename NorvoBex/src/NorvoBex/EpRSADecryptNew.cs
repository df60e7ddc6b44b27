using EpCertToolLib;

namespace NorvoBex
{
    /// <summary>
    /// The maker's RSA encrypt/decrypt helpers on the key's certificate, missing from the parts:
    /// TORVEREXImp imports them with "using static" and calls them as extension methods on its
    /// encryption certificate. Encryption uses the certificate's public key, decryption the key's
    /// private key, each through the certificate object itself; errors reach the caller as thrown.
    /// </summary>
    public static class EpRSADecryptNew
    {
        /// <summary>Encrypts the text with the certificate's public key (Base64 result).</summary>
        public static string PublicEncryptExt(this ICertificateX cert, string data)
        {
            return cert.PublicEncrypt(data);
        }

        /// <summary>Decrypts the Base64 text with the key's private key.</summary>
        public static string PrivateDecryptExt(this ICertificateX cert, string data)
        {
            return cert.PrivateDecrypt(data);
        }
    }
}
