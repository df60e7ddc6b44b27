// Stands in for the vendor's signature-verification-server (SVS) client library, whose namespaces
// SvsConnections, SvsServices and SvsResults the drivers import to ask the CA's SVS server for the data
// a signature was made over. The library and its wire protocol can't be had here: a connection keeps
// the server address it is given (the drivers read it from a setting), and the query fails as it does
// on a machine without the vendor's client, so the drivers' own failure path runs. Only the members the
// drivers call.
using System;

namespace SvsConnections
{
    public class SvsConnection
    {
        private SvsConnection(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public string Host { get; private set; }
        public int Port { get; private set; }

        public static SvsConnection Create(string host, int port)
        {
            if (string.IsNullOrEmpty(host))
                throw new ArgumentException("No SVS server host given.", "host");
            return new SvsConnection(host, port);
        }
    }
}

namespace SvsResults
{
    public class SvsDataResult
    {
        /// <summary>Above zero when the server returned the data; zero or below on failure.</summary>
        public int GetResultCode()
        {
            throw new NotSupportedException("The SVS client library is not installed.");
        }

        public byte[] GetData()
        {
            throw new NotSupportedException("The SVS client library is not installed.");
        }
    }
}

namespace SvsServices
{
    public static class SvsVerifier
    {
        private static SvsConnections.SvsConnection connection;

        public static void SetConnection(SvsConnections.SvsConnection value)
        {
            connection = value;
        }

        public static SvsResults.SvsDataResult QuerySignedData(string signedData, string certificate, bool detached)
        {
            if (connection == null)
                throw new InvalidOperationException("No SVS server connection has been set.");
            throw new NotSupportedException("The SVS client library is not installed: cannot query " + connection.Host + ":" + connection.Port + ".");
        }
    }
}
