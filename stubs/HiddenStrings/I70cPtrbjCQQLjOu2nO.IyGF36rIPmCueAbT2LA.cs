// Stands in for the string decoder I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA, which is not in the first commit.
// Its callers pass a number that its missing table would turn into text. That text is not
// decoded here and no plain text is put in its place: every call returns a marker naming the
// key, "<hidden N>", so that the calling code compiles and runs.
namespace I70cPtrbjCQQLjOu2nO
{
    public static class IyGF36rIPmCueAbT2LA
    {
        public static string yLYBDxJR3d(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
