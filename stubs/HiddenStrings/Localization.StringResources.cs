// Stand-in for 029's missing string decoder Localization.StringResources (UpdateCertUnits).
// The decoder and its table are not in the first commit. By the project's rule no hidden string
// is decoded here: each call returns a marker naming its key, such as "<hidden 586>", so the
// callers compile and show which hidden string they would have used. It is built inside
// UpdateCertUnits as an internal class, not in Stubs: DetectionTool2 (016) has its own,
// unrelated Localization.StringResources.
namespace Localization
{
    internal static class StringResources
    {
        public static string GetString(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
