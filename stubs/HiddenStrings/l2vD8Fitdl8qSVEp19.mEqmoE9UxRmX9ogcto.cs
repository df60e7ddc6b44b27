// Stands in for the string decoder mEqmoE9UxRmX9ogcto of l2vD8Fitdl8qSVEp19, which is not in the first
// commit (026's frmHomeTab calls it). Its callers pass a number that its missing table would turn into
// text. That text is not decoded here and no plain text is put in its place: every call returns a marker
// naming the key, "<hidden N>", so that the calling code compiles and runs.
namespace l2vD8Fitdl8qSVEp19
{
    public static class mEqmoE9UxRmX9ogcto
    {
        public static string qZdWvqGMnV(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
