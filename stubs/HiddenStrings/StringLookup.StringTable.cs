// Stands in for the string decoder StringLookup.StringTable, which is not in the first commit.
// Its callers pass a number that its missing table would turn into text. That text is not
// decoded here and no plain text is put in its place: every call returns a marker naming the
// key, "<hidden N>", so that the calling code compiles and runs.
namespace StringLookup
{
    public static class StringTable
    {
        public static string GetString2(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
