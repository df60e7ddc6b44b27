/*
 * Declares field-only data classes with no behavior, used as request and parameter payloads.
 * BRAVITIAEncryFunc nests BRAVITIAEncryparam, which nests ZJHXcertdata. BRAVITIASignReq nests
 * reqData, and BRAVITIADecReq carries its body as a Newtonsoft JSON array.
 */
namespace NorvoBex.ZJHXCA
{
    public class BRAVITIAReq
    {
        public string appid;
        public string time;
        public string hashdata;
        public string type;
        public string reqdata;
        public string certSn;
    }

    public class BRAVITIAGetData
    {
        public string appid;
        public string time;
        public string hashdata;
        public string uuid;
    }


    public class reqData
    {
        /// <summary>
        /// The casing here is hashData, while the outer classes use hashdata, so any mapping by
        /// member name treats them as distinct keys.
        /// </summary>
        public string hashData;
        public string toBeSign;
    }
    /// <summary>
    /// Signing request. Unlike BRAVITIAReq, reqData here is a structured object and not a string.
    /// </summary>
    public class BRAVITIASignReq
    {
        public string appid;
        public string time;
        public string hashdata;
        public string type;
        public string certSn;
        /// <summary>
        /// The field shares its name with its type and stays null until it is assigned.
        /// </summary>
        public reqData reqData;
    }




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
        /// Nested certificate details, null unless set.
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
        public string zch;

    }

    public class BRAVITIADecReq
    {
        public string appid;
        public string time;
        public string hashdata;
        public string type;
        /// <summary>
        /// Holds arbitrary JSON items in order, unlike the string or object request bodies of the
        /// other request classes.
        /// </summary>
        public Newtonsoft.Json.Linq.JArray reqData;
    }
}
