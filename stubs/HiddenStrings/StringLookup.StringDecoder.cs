// Stands in for the string decoder StringLookup.StringDecoder (SignCheckApp's Labels and Messages),
// which is not in the first commit. Its callers pass a number that its missing table would turn
// into text. That text is not decoded here and no plain text is put in its place: every call
// returns a marker naming the key, "<hidden N>", so that the calling code compiles and runs.
// It is built inside SignCheckApp (012) as an internal class, not in Stubs: a namespace named
// StringLookup beside every project would hide the class ResourceStrings.StringLookup that other
// parts call by its short name.
namespace StringLookup
{
    internal static class StringDecoder
    {
        public static string Decode(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
