// Stand-in for RemoteSign (a vendor client of a remote signing and sealing server, which can't be
// had here): only what 018's PDFSignCombiner calls. There is no such server behind it, so the
// client it hands out says so when asked to sign.
using System;

namespace RemoteSign
{
    public interface IRemoteSign
    {
        byte[] TextSignAndSealOnServer(string userName, string fileName, byte[] fileBytes, string signPersonInfo);
    }

    public static class RemoteSignFactory
    {
        public static IRemoteSign CreateInstance()
        {
            return new NoServer();
        }

        private sealed class NoServer : IRemoteSign
        {
            public byte[] TextSignAndSealOnServer(string userName, string fileName, byte[] fileBytes, string signPersonInfo)
            {
                throw new NotSupportedException("The RemoteSign client is not installed: " + fileName + " can't be signed on the server.");
            }
        }
    }
}
