// Stands in for ClassUtil, the maker's lookup of named values (GetValue("fjkCAObject"): the class ID
// of a CA's COM object) that ComCertificateProviders/ComCertificateProvider2.cs calls and whose class
// and table are not in the first commit. The value is not given here and no plain text is put in its
// place: GetValue returns a marker naming the key, "<hidden fjkCAObject>", so that the calling code
// compiles and runs (a marker is no class ID, and the driver's own error path runs).
public static class ClassUtil
{
    public static string GetValue(string key)
    {
        return "<hidden " + key + ">";
    }
}
