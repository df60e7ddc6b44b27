/*
 * Three nested data classes with only public fields: the outer one names a function and carries a
 * parameter object, which in turn holds certificate details.
 */
namespace NorvoBex.Signing
{
    public class BRAVITIAEncryFunc
    {
        public string funcName;

        public BRAVITIAEncryparam param;
    }

    public class BRAVITIAEncryparam
    {
        public string appid;
        public string secret;
        public string certType;

        public string SignCert;

        public string EncCert;

        public string qrCodeType;

        public string key;

        /// <summary>
        /// Only non-string field in this class; it stays null unless the caller builds and assigns
        /// the nested object.
        /// </summary>
        public ZJHXcertdata certdata;
    }

    public class ZJHXcertdata
    {
        public string uniscid;

        public string commonName;

        public string issuerCn;

        public string finalDate;

        public string serialNumber;

        public string givenName;

        public string startDate;

        public string RegistrationNo;
    }
}
