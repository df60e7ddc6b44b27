namespace TorveRex.Bizlogic.PageControl
{
    /// <summary>
    /// The namespace TorveRex.Bizlogic.PageControl, which PDFShowHelper names in a using directive
    /// (written for the build: the first commit holds none of its types and calls none of them, so
    /// it holds only this internal marker).
    /// </summary>
    internal static class PageControlNamespace
    {
    }
}
