namespace IPCCheckServer
{
    /// <summary>
    /// The two certificates that DoJob.GetCertInfo reports, by name, in rtnExtends: the signing
    /// (mobile) certificate and the encryption certificate. Missing from the parts.
    /// </summary>
    public enum CertType
    {
        MobileCert,
        WGCert
    }
}
