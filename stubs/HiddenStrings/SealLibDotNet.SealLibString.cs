// Stands in for SealLibDotNet.SealLibString, a table of named strings (the HEBCA seal library's class
// ID and method names) that HbcaKeyClient/HBCAClientJTJ.cs reads and that is not in the first
// commit. Its text is not given here and no plain text is put in its place: each member returns a
// marker naming it, "<hidden Name>", so that the calling code compiles and runs (a class ID that is a
// marker fails to parse, and the driver's own error path runs).
namespace SealLibDotNet
{
    public static class SealLibString
    {
        public static string NewCA
        {
            get { return "<hidden NewCA>"; }
        }

        public static string Run
        {
            get { return "<hidden Run>"; }
        }

        public static string EXE_2
        {
            get { return "<hidden EXE_2>"; }
        }
    }
}
