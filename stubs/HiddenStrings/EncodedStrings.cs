// Stands in for the string decoder EncodedStrings, which is not in the first commit (018's
// NorvoBex.HebeiCA.jnHebeiCA calls it; its two renamed twins of CA type 207 hide their strings too).
// Its callers pass a number that its missing table would turn into text. That text is not decoded
// here and no plain text is put in its place: every call returns a marker naming the key,
// "<hidden N>", so that the calling code compiles and runs.
public static class EncodedStrings
{
    public static string Get(int key)
    {
        return "<hidden " + key + ">";
    }
}
