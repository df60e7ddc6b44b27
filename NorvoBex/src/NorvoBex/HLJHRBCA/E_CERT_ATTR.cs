// The certificate items that HLJHRBCAImp asks the Longmai key plugin for (LM_GetCertInfo); missing
// from the parts, written from its caller: only the items it asks for, with the numbers that the
// standard GM/T 0006 (cryptographic application identifiers, SGD_CERT_*) gives them.
namespace NorvoBex.HLJHRBCA
{
    internal enum E_CERT_ATTR
    {
        SGD_CERT_SERIAL = 0x00000002,
        SGD_CERT_VALID_TIME = 0x00000006,
        SGD_CERT_ISSUER_CN = 0x00000021,
        SGD_CERT_SUBJECT_CN = 0x00000031
    }
}
