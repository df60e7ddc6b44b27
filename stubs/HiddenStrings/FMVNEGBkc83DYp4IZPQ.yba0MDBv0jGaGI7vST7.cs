// Stands in for the string decoder FMVNEGBkc83DYp4IZPQ.yba0MDBv0jGaGI7vST7, which is not in the first
// commit (CaClients.CaClientNextGenFramework imports it with "using static" and calls KKE4GYhvsBR).
// Its callers pass a number that its missing table would turn into text. That text is not
// decoded here and no plain text is put in its place: every call returns a marker naming the
// key, "<hidden N>", so that the calling code compiles and runs.
namespace FMVNEGBkc83DYp4IZPQ
{
    public static class yba0MDBv0jGaGI7vST7
    {
        public static string KKE4GYhvsBR(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
