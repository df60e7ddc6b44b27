// Stand-in for SealServiceClientLib (a vendor client of a seal-merging server, which can't be had
// here): only what 018's PDFSignCombiner calls. There is no such client installed, so asking its
// factory for one says so.
using System;

namespace SealServiceClientLib
{
    public interface ISealServiceClient
    {
        byte[] CallServiceMergeSeal(string serverUrl, byte[] pdf, string sealData, int timeout);
    }

    public static class SealServiceClientFactory
    {
        public static ISealServiceClient Instance
        {
            get { throw new NotSupportedException("SealServiceClientLib is not installed: no seal-merging client."); }
        }
    }
}
