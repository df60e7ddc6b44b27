// Stand-in for com.kinggrid.pdf.KGPdfHummerUtils, KingGrid's PDF engine (a vendor library that
// can't be had here). The merge it offers can't run without it, and it says so.
using System;
using System.IO;

namespace com.kinggrid.pdf
{
    public static class KGPdfHummerUtils
    {
        public static void MergeMultiPdf(string xml, Stream output)
        {
            throw new NotSupportedException("KingGrid's KGPdfHummerUtils engine is not installed: the merge can't run.");
        }
    }
}
