// Stands in for the string decoder Localization.StringTable, which is not in the first commit.
// Its callers pass a number that its missing table would turn into text. That text is not
// decoded here and no plain text is put in its place: every call returns a marker naming the
// key, "<hidden N>", so that the calling code compiles and runs.
namespace Localization
{
    public static class StringTable
    {
        public static string Get(int key)
        {
            return "<hidden " + key + ">";
        }

        public static string GetString(int key)
        {
            return "<hidden " + key + ">";
        }

        public static string YmrNjh9vkR9(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
