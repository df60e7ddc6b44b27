// Stands in for SCCA's open-platform client SDK (Scca.Api), which the drivers call to have SCCA's
// verification service check a PKCS#7 signature (vendor, can't be had here; its request signing and
// wire format are not in the parts). The SDK is not installed on this machine: Execute sends
// nothing and answers with an error response saying so, and the drivers' own fallbacks (a local
// check of the signature) run. Only the types and members the drivers call.
using Scca.Api.Request;
using Scca.Api.Response;

namespace Scca.Api
{
    public interface ISccaClient
    {
        T Execute<T>(ISccaRequest<T> request) where T : SccaResponse, new();
    }

    public class DefaultSccaClient : ISccaClient
    {
        public DefaultSccaClient(string serverUrl, string appKey, string secret)
        {
            ServerUrl = serverUrl;
            AppKey = appKey;
            Secret = secret;
        }

        public string ServerUrl { get; private set; }
        public string AppKey { get; private set; }
        public string Secret { get; private set; }

        /// <summary>The SDK is not installed: an error response (IsError, code -1), nothing sent.</summary>
        public T Execute<T>(ISccaRequest<T> request) where T : SccaResponse, new()
        {
            T response = new T();
            response.IsError = true;
            response.code = -1;
            response.message = "Scca.Api: the SCCA client SDK is not installed; " + request.GetType().Name + " was not sent to " + ServerUrl;
            return response;
        }
    }
}

namespace Scca.Api.Request
{
    /// <summary>A request whose answer is a TResponse.</summary>
    public interface ISccaRequest<TResponse> where TResponse : SccaResponse
    {
    }

    /// <summary>Verify a PKCS#7 signature (signedData, Base64) of toSign.</summary>
    public class SccaUapVerifypkcs7Request : ISccaRequest<SccaUapVerifypkcs7Response>
    {
        public string toSign { get; set; }
        public string signedData { get; set; }
    }
}

namespace Scca.Api.Response
{
    public abstract class SccaResponse
    {
        public bool IsError { get; set; }
        /// <summary>The service's result code (501: the certificate has expired).</summary>
        public int code { get; set; }
        public string message { get; set; }
    }

    public class SccaUapVerifypkcs7Response : SccaResponse
    {
    }
}
