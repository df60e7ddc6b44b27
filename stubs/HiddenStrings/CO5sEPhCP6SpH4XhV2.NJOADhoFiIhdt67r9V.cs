// Stands in for NJOADhoFiIhdt67r9V of CO5sEPhCP6SpH4XhV2, which is not in the first commit: 026's
// frmHomeTab calls its QOTfcXGzvJMmP() first thing in its constructor, the start-up call of the
// obfuscator's runtime that the hidden-string decoders go with (l2vD8Fitdl8qSVEp19 in the same file).
// Nothing is decoded and nothing is set up here: the call does nothing, so that the calling code
// compiles and runs.
namespace CO5sEPhCP6SpH4XhV2
{
    public static class NJOADhoFiIhdt67r9V
    {
        public static void QOTfcXGzvJMmP()
        {
        }
    }
}
