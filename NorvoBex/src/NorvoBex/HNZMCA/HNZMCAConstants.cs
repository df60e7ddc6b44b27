// The result and error codes that HNZMCAImp's server check uses; missing from the parts, written
// from its caller (only the members it uses):
// - AlvorioCAString: DataVerifyOnServer's answers, "0" when the signature verifies and "1" when it
//   does not, as its base HBHRCAImp answers;
// - hbCaErrCode: the results of HBCA's signature-server SDK (SVS_S_SDK_COMLib), 0 for success, as
//   the other HBCA drivers read it;
// - AlvorioOfflineErrType: the error code thrown when the SDK is missing, the 0 that HBCAImp throws
//   for the same missing interop assembly.
namespace NorvoBex.HNZMCA
{
    internal static class AlvorioCAString
    {
        public const string Success = "0";
        public const string Failed = "1";
    }

    internal enum hbCaErrCode
    {
        OKErr = 0
    }

    internal enum AlvorioOfflineErrType
    {
        Error = 0
    }
}
