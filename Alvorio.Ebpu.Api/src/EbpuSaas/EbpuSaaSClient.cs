using System;
using System.Configuration;
using System.Net;

namespace Alvorio.Ebpu.Api.EbpuSaas
{
    /// <summary>
    /// Client of the maker's EbpuSaaS service. The service's address is the appSettings key
    /// "EbpuSaaSUrl"; without it no call is made and the call throws.
    /// </summary>
    public class EbpuSaaSClient
    {
        /// <summary>
        /// Asks the service which address this machine reaches it from. The answer's body is the
        /// address; the header carries the HTTP status code ("200" on success).
        /// </summary>
        public EbpuSaaSObject getIPAddress()
        {
            string url = ConfigurationManager.AppSettings["EbpuSaaSUrl"];
            if (string.IsNullOrEmpty(url))
            {
                throw new InvalidOperationException("EbpuSaaSUrl is not set");
            }
            using (WebClient client = new WebClient())
            {
                try
                {
                    string body = client.DownloadString(url.TrimEnd('/') + "/getIPAddress");
                    return new EbpuSaaSObject("200", body.Trim());
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse response)
                {
                    return new EbpuSaaSObject(((int)response.StatusCode).ToString(), "");
                }
            }
        }
    }

    public class EbpuSaaSObject
    {
        private readonly EbpuSaaSHeader header;
        private readonly IDPIPAddressResultObject ipAddress;

        public EbpuSaaSObject(string code, string address)
        {
            header = new EbpuSaaSHeader(code);
            ipAddress = new IDPIPAddressResultObject(address);
        }

        public EbpuSaaSHeader getHeader()
        {
            return header;
        }

        public IDPIPAddressResultObject getIDPIPAddressResultObject()
        {
            return ipAddress;
        }
    }

    public class EbpuSaaSHeader
    {
        private readonly string code;

        public EbpuSaaSHeader(string code)
        {
            this.code = code;
        }

        public string getCode()
        {
            return code;
        }
    }

    public class IDPIPAddressResultObject
    {
        private readonly string address;

        public IDPIPAddressResultObject(string address)
        {
            this.address = address;
        }

        public string getIPAddress()
        {
            return address;
        }
    }
}
