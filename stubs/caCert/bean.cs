// Stand-in for the namespace caCert.bean of the vendor's certificate SDK, which is not served here.
// 019's PDFShowHelper names the namespace in a using directive and calls none of its members, so it
// holds one type only.
namespace caCert.bean
{
    /// <summary>A certificate as the vendor SDK hands it over: its Base64 DER text.</summary>
    public class Cert
    {
        public string cer { get; set; }
    }
}
