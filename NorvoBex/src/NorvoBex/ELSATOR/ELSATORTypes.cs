// Written for the build: the constants ELSATORImp names but no part holds. Mark is the certificate
// policy mark the driver hands to the SDK's SOF_SetCertAppPolicy and compares itself as the strings
// "SIGN" and "ENCRYPT" (GetUserData; the page script uses the same words). ECertType is the
// certificate type GetCerType reports; ELSATOR's renamed twin (ComSign.ComSignCA, CA type
// 97 as well) returns 1 there.
namespace NorvoBex.ELSATOR
{
    internal static class Mark
    {
        public const string SIGN = "SIGN";

        public const string ENCRYPT = "ENCRYPT";
    }

    internal enum ECertType
    {
        RT_PERSONAL_SIGN = 1
    }
}
