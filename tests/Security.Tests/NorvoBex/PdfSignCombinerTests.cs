using System;
using System.Collections.Generic;
using NorvoBex.WebControls;
using Xunit;

namespace Security.Tests.NorvoBex
{
    public class PdfSignCombinerTests
    {
        /// <summary>
        /// Seal merging refuses sign data whose first entry is shorter than 50 characters (logging its
        /// length) and a PDF type it has no merge routine for.
        /// </summary>
        [Fact]
        public void CombinePdfSignRefusesShortSignDataAndAnUnknownType()
        {
            var log = new List<string>();
            var combiner = new PDFSignCombiner();
            combiner.LogInfo += (level, info) => log.Add(level + ":" + info);

            Assert.False(combiner.CombinePDFSign("pdf", "bid.pdf", new List<string> { "short" }));
            Assert.Contains("Info:Done5", log);

            var ex = Assert.Throws<Exception>(() => combiner.CombinePDFSign("nosuchtype", "bid.pdf", new List<string> { new string('A', 60) }));
            Assert.Contains("nosuchtype", ex.Message);
        }
    }
}
