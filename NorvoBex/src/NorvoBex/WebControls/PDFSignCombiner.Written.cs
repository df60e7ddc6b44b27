// Written for the build: a member of PDFSignCombiner that its pieces use but none declares.
namespace NorvoBex.WebControls
{
    public partial class PDFSignCombiner
    {
        /// <summary>The late-bound KingGrid COM object of SignWithComObject2 (created, used and dropped there).</summary>
        private object kingGridObject;
    }
}
