using System;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Merging a page's PDFs failed (written for the build: 027's ZDYZiLiaoInfo throws it with the
    /// merger's message; the first commit holds no copy).
    /// </summary>
    public class AlvorioMergePDFException : Exception
    {
        public AlvorioMergePDFException(string message)
            : base(message)
        {
        }
    }
}
