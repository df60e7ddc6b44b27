// Stands in for the string decoder Resources.ResourceStrings, which is not in the first commit.
// Its callers pass a number that its missing table would turn into text. That text is not
// decoded here and no plain text is put in its place: every call returns a marker naming the
// key, "<hidden N>", so that the calling code compiles and runs.
// Built by ../Resources.ResourceStrings/Resources.ResourceStrings.csproj for NorvoBex (018) alone.
namespace Resources
{
    public static class ResourceStrings
    {
        public static string GetString(int key)
        {
            return "<hidden " + key + ">";
        }

        public static string AuthCode(int key)
        {
            return "<hidden " + key + ">";
        }

        public static string Get(int key)
        {
            return "<hidden " + key + ">";
        }

        public static string PegEaArn7r(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
