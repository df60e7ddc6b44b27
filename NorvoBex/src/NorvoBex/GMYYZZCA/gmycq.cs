/*
 * Five classes holding only public string fields, with no methods, constructors or checks, so
 * every field stays null until a caller assigns it.
 */
namespace NorvoBex.GMYYZZCA
{
    public class GMCompanyInfo
    {
        public string uscCode;

        public string companyName;

        public string deptCode;

        public string deptName;

        public string deptType;
    }
    public class GMCompanySignInfo
    {
        public string uscCode;
        public string userName;
    }
    /// <summary>
    /// The three fields are independent: nothing here ensures they are set together or agree with
    /// one another.
    /// </summary>
    public class GMVerifyData
    {
        public string plain;
        public string keyId;
        public string signValue;
    }
    public class GMplainInfo
    {
        public string deptCode;
        public string username;
        public string businessData;
    }
    public class GMDecInfo
    {
        public string deptCode;
        public string deptName;
        public string CipherPart;
        public string encPack;
    }
}
