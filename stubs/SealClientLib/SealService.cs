// Stand-in for SealClientLib.SealService, the client library of a vendor's seal service (can't be
// had here). The seal controls write its licence key into their page script for the vendor
// control's Login; the vendor's key is not in the parts and no key is made: it is empty, so the
// control's Login grants nothing.
namespace SealClientLib
{
    public static class SealService
    {
        public const string LICENSE_KEY = "";
    }
}
