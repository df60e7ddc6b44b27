// Stands in for the string decoder Y06ZukjDxyiDQNNJxLn.StringTable, which is not in the first commit.
// Its callers pass a number that its missing table would turn into text. That text is not
// decoded here and no plain text is put in its place: every call returns a marker naming the
// key, "<hidden N>", so that the calling code compiles and runs.
namespace Y06ZukjDxyiDQNNJxLn
{
    public static class StringTable
    {
        public static string o7oUlc1uaB(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
