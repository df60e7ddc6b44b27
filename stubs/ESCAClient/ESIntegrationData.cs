// Stands in for the vendor's unified CA access library "ESCAClient" (namespace ESCAClient.CAInterface),
// which can't be had here. Only what the drivers use: the CA-type numbers of ESIntegrationData,
// with the values the maker's own CA list (NorvoBex.SoftAppLogin) gives the same CA.
namespace ESCAClient.CAInterface
{
    public static class ESIntegrationData
    {
        public enum ENUM_CATYPE
        {
            /// <summary>The PFX key through the key DLL (SDZBNCA, 161 in SoftAppLogin).</summary>
            MINOTIXKeyDllPFX = 161
        }
    }
}
