/*
 * Declares plain data holders made of public string fields, apart from four fields that nest
 * another holder or a JArray. None has constructors, logic or validation, so every field starts
 * null and any nested object must be created by the caller. BRAVITIASignReq nests reqData, and
 * BRAVITIAEncryFunc nests BRAVITIAEncryparam, which in turn nests ZJHXcertdata. These are public
 * fields rather than properties, and Newtonsoft's serializer picks up public fields by default.
 */
using Newtonsoft.Json.Linq;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace NorvoBex.CYRAZO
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

    public class ZJHXQZReq
    {
        public string appid;
        public string time;
        public string hashdata;
        public string cert;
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
        public string hashData;
        public string toBeSign;
    }

    public class BRAVITIASignReq
    {
        public string appid;
        public string time;
        public string hashdata;
        public string type;
        public string certSn;
        /// <summary>
        /// Nested object, unlike BRAVITIAReq whose reqdata is a single string.
        /// </summary>
        public NorvoBex.CYRAZO.reqData reqData;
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
        /// Stays null unless assigned, so code reading its fields must check for null first.
        /// </summary>
        public NorvoBex.CYRAZO.ZJHXcertdata certdata;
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
        /// Typed as a Newtonsoft JArray rather than a typed list, so each element is an untyped
        /// JToken that readers must cast or inspect.
        /// </summary>
        public JArray reqData;
    }
}
