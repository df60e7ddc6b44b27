namespace NorvoBex.THCFCA
{
    // Written for the build: the item numbers that THCFCAImp hands the signing control's
    // ESSGetCertItemInfo; no part holds the enum. The numbers are those the NETCA_JG driver passes the
    // same call for the same items (1 issuer, 2 holder's name, 4 expiry, 5 serial number).
    public enum Signx_CertInfo
    {
        CertInfo_IssueDN = 1,
        CertInfo_CN = 2,
        CertInfo_DeadLine = 4,
        CertInfo_SerialNumber = 5
    }
}
