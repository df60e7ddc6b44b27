using System;

namespace NorvoBex
{
    /// <summary>
    /// A failure of the CA library in making a bid file (written for the build: 024's GenTouBiaoFile
    /// throws it when the key's CA can't make the encrypted file, and passes one on as it is; the
    /// first commit holds no copy).
    /// </summary>
    public class NorvoBexException : Exception
    {
        public NorvoBexException(string message)
            : base(message)
        {
        }
    }
}
