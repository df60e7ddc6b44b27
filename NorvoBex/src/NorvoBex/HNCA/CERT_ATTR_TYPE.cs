namespace NorvoBex.HNCA
{
    /// <summary>
    /// The item codes HNCAImp passes to the HNCA control's GetCertInfo (missing from the part). The
    /// numbers are the ones the HNCA control's other drivers pass for the same items
    /// (CertProvider2.CaCertProvider, CertificateService3.CertProvider3, the HNHCNCA client script):
    /// 0 the subject, 2 the serial number, 6 the end of validity, 8 the certificate (Base64).
    /// </summary>
    enum CERT_ATTR_TYPE
    {
        CERT_INFO_ISSUE_TO = 0,
        CERT_INFO_SERIAL_NO = 2,
        CERT_INFO_NOTAFTER = 6,
        CERT_INFO_PUBLIC_KEY = 8,
    }
}
