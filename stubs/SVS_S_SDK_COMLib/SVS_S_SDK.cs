// Stands in for the interop assembly "SVS_S_SDK_COMLib" of HBCA's signature/timestamp server client
// SDK (CSVS_S_SDK), which the IXTANOR driver sets up with the address of its signature (DSS) and
// timestamp (TSS) servers (vendor, can't be had here). Only the member the driver calls: it keeps the
// server's address and opens no connection.
using System.Runtime.InteropServices;

namespace SVS_S_SDK_COMLib
{
    [ComImport]
    [Guid("2C6B9E4A-5D3F-4E71-9A82-7B1C0D2E3F51")]
    [CoClass(typeof(CSVS_S_SDKClass))]
    public interface CSVS_S_SDK
    {
        int SOF_SetServerInfo(string address, int port, string url, int timeout);
    }

    public class CSVS_S_SDKClass : CSVS_S_SDK
    {
        public string Address { get; private set; }
        public int Port { get; private set; }
        public string Url { get; private set; }
        public int Timeout { get; private set; }

        /// <summary>Keeps the server's address: 0, or -1 when the address, port or timeout is not usable.</summary>
        public int SOF_SetServerInfo(string address, int port, string url, int timeout)
        {
            if (string.IsNullOrEmpty(address) || port <= 0 || port > 65535 || timeout < 0)
                return -1;
            Address = address;
            Port = port;
            Url = url;
            Timeout = timeout;
            return 0;
        }
    }
}
