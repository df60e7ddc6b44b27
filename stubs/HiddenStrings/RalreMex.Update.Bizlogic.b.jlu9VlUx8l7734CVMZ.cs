// Stands in for the string decoder b.jlu9VlUx8l7734CVMZ of RalreMex.Update.Bizlogic (009's Crypt, Http,
// Log2, Trip3DES), which is not in the first commit. Its callers pass a number that its missing table
// would turn into text. That text is not decoded here and no plain text is put in its place: every call
// returns a marker naming the key, "<hidden N>", so that the calling code compiles and runs.
namespace RalreMex.Update.Bizlogic.b
{
    public static class jlu9VlUx8l7734CVMZ
    {
        public static string ZZjUuhaX4(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
