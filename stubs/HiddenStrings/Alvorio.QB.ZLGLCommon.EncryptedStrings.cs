// Stands in for the string decoder EncryptedStrings of Alvorio.QB.ZLGLCommon, which is not in the first
// commit. Its callers pass a number that its missing table would turn into text. That text is not decoded
// here and no plain text is put in its place: every call returns a marker naming the key, "<hidden N>", so
// that the calling code compiles and runs.
namespace Alvorio.QB.ZLGLCommon
{
    public static class EncryptedStrings
    {
        public static string Get(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
