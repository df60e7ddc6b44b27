// The maker's EpSignature (utils.SignUtil): the digest of a request that drivers sign for their CA's
// web service (018's CertificateAuthorityClient6: degist(bytes, "SHA256")); the algorithms are those
// of PDFMergeUtil.degist4PDFSign.
namespace EpSignature.epsignature.utils
{
    public static class SignUtil
    {
        public static byte[] degist(byte[] data, string algorithm)
        {
            return PDFMergeUtil.degist4PDFSign(data, algorithm);
        }
    }
}
