// Stands in for Aspose.Words (a paid Word-document library, not served): only what 015's result views and
// 021's check windows call, License.SetLicense. It grants nothing: whatever file is named, the library stays
// unlicensed (IsLicensed false), so the callers go on as with an unlicensed library.
namespace Aspose.Words
{
    public class License
    {
        /// <summary>Whether a licence was applied: never.</summary>
        public bool IsLicensed
        {
            get { return false; }
        }

        /// <summary>Takes the name of a licence file; no licence is read or applied.</summary>
        public void SetLicense(string licenseName)
        {
        }
    }
}

namespace Aspose.Words.Tables
{
    /// <summary>
    /// The library's table namespace: 015 and 021 import it but call nothing of it, so this empty type
    /// only lets the namespace exist.
    /// </summary>
    internal static class TablesNamespace
    {
    }
}
