namespace NorvoBex.AGWServiceMELRILIX
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [DebuggerStepThrough, DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.7.3056.0"), Serializable, XmlType(Namespace="http://service.agw/xsd")]
    public class HashResp
    {
        private string hashDataField;
        private int resultField;
        private bool resultSpecifiedField;

        [XmlElement(IsNullable=true)]
        public string hashData { [MethodImpl(MethodImplOptions.NoInlining)] get { return hashDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { hashDataField = value; } }

        public int result { [MethodImpl(MethodImplOptions.NoInlining)] get { return resultField; } [MethodImpl(MethodImplOptions.NoInlining)] set { resultField = value; } }

        [XmlIgnore]
        public bool resultSpecified { [MethodImpl(MethodImplOptions.NoInlining)] get { return resultSpecifiedField; } [MethodImpl(MethodImplOptions.NoInlining)] set { resultSpecifiedField = value; } }
    }

    [DesignerCategory("code"), XmlType(Namespace="http://service.agw/xsd"), Serializable, DebuggerStepThrough, GeneratedCode("System.Xml", "4.7.3056.0")]
    public class HashReq
    {
        private string appIDField;
        private string hashAlgoField;
        private string operIDField;
        private string orgDateField;

        [XmlElement(IsNullable=true)]
        public string appID { [MethodImpl(MethodImplOptions.NoInlining)] get { return appIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { appIDField = value; } }

        [XmlElement(IsNullable=true)]
        public string hashAlgo { [MethodImpl(MethodImplOptions.NoInlining)] get { return hashAlgoField; } [MethodImpl(MethodImplOptions.NoInlining)] set { hashAlgoField = value; } }

        [XmlElement(IsNullable=true)]
        public string operID { [MethodImpl(MethodImplOptions.NoInlining)] get { return operIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { operIDField = value; } }

        [XmlElement(IsNullable=true)]
        public string orgDate { [MethodImpl(MethodImplOptions.NoInlining)] get { return orgDateField; } [MethodImpl(MethodImplOptions.NoInlining)] set { orgDateField = value; } }
    }

    [Serializable, DebuggerStepThrough, GeneratedCode("System.Xml", "4.7.3056.0"), DesignerCategory("code"), XmlType(Namespace="http://service.agw/xsd")]
    public class CertUniqueIDResp
    {
        private int resultField;
        private bool resultSpecifiedField;
        private string uniqueIDField;

        [XmlElement(IsNullable=true)]
        public string uniqueID { [MethodImpl(MethodImplOptions.NoInlining)] get { return uniqueIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { uniqueIDField = value; } }

        public int result { [MethodImpl(MethodImplOptions.NoInlining)] get { return resultField; } [MethodImpl(MethodImplOptions.NoInlining)] set { resultField = value; } }

        [XmlIgnore]
        public bool resultSpecified { [MethodImpl(MethodImplOptions.NoInlining)] get { return resultSpecifiedField; } [MethodImpl(MethodImplOptions.NoInlining)] set { resultSpecifiedField = value; } }
    }

    [Serializable, XmlType(Namespace="http://service.agw/xsd"), DebuggerStepThrough, GeneratedCode("System.Xml", "4.7.3056.0"), DesignerCategory("code")]
    public class CertUniqueIDReq
    {
        private string certField;

        [XmlElement(IsNullable=true)]
        public string cert { [MethodImpl(MethodImplOptions.NoInlining)] get { return certField; } [MethodImpl(MethodImplOptions.NoInlining)] set { certField = value; } }
    }

    [Serializable, DebuggerStepThrough, XmlType(Namespace="http://service.agw/xsd"), GeneratedCode("System.Xml", "4.7.3056.0"), DesignerCategory("code")]
    public class P1VerifyBytesReq
    {
        private string appIDField;
        private string operIDField;
        private byte[] orgDataField;
        private string sigCertField;
        private string signedDataField;

        [XmlElement(IsNullable=true)]
        public string appID { [MethodImpl(MethodImplOptions.NoInlining)] get { return appIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { appIDField = value; } }

        [XmlElement(IsNullable=true)]
        public string operID { [MethodImpl(MethodImplOptions.NoInlining)] get { return operIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { operIDField = value; } }

        [XmlElement(DataType="base64Binary", IsNullable=true)]
        public byte[] orgData { [MethodImpl(MethodImplOptions.NoInlining)] get { return orgDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { orgDataField = value; } }

        [XmlElement(IsNullable=true)]
        public string sigCert { [MethodImpl(MethodImplOptions.NoInlining)] get { return sigCertField; } [MethodImpl(MethodImplOptions.NoInlining)] set { sigCertField = value; } }

        [XmlElement(IsNullable=true)]
        public string signedData { [MethodImpl(MethodImplOptions.NoInlining)] get { return signedDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { signedDataField = value; } }
    }

    [GeneratedCode("System.Xml", "4.7.3056.0"), Serializable, XmlType(Namespace="http://service.agw/xsd"), DebuggerStepThrough, DesignerCategory("code")]
    public class SeEnvelopeResp
    {
        private int resultField;
        private bool resultSpecifiedField;
        private string sealDataField;

        [XmlElement(IsNullable=true)]
        public string sealData { [MethodImpl(MethodImplOptions.NoInlining)] get { return sealDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { sealDataField = value; } }

        public int result { [MethodImpl(MethodImplOptions.NoInlining)] get { return resultField; } [MethodImpl(MethodImplOptions.NoInlining)] set { resultField = value; } }

        [XmlIgnore]
        public bool resultSpecified { [MethodImpl(MethodImplOptions.NoInlining)] get { return resultSpecifiedField; } [MethodImpl(MethodImplOptions.NoInlining)] set { resultSpecifiedField = value; } }
    }

    [DebuggerStepThrough, Serializable, XmlType(Namespace="http://service.agw/xsd"), DesignerCategory("code"), GeneratedCode("System.Xml", "4.7.3056.0")]
    public class SeEnvelopeReq
    {
        private string appIDField;
        private string encCertField;
        private string operIDField;
        private string orgDataField;

        [XmlElement(IsNullable=true)]
        public string appID { [MethodImpl(MethodImplOptions.NoInlining)] get { return appIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { appIDField = value; } }

        [XmlElement(IsNullable=true)]
        public string encCert { [MethodImpl(MethodImplOptions.NoInlining)] get { return encCertField; } [MethodImpl(MethodImplOptions.NoInlining)] set { encCertField = value; } }

        [XmlElement(IsNullable=true)]
        public string operID { [MethodImpl(MethodImplOptions.NoInlining)] get { return operIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { operIDField = value; } }

        [XmlElement(IsNullable=true)]
        public string orgData { [MethodImpl(MethodImplOptions.NoInlining)] get { return orgDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { orgDataField = value; } }
    }

    [DebuggerStepThrough, DesignerCategory("code"), Serializable, XmlType(Namespace="http://service.agw/xsd"), GeneratedCode("System.Xml", "4.7.3056.0")]
    public class OpEnvelopeResp
    {
        private string orgDataField;
        private int resultField;
        private bool resultSpecifiedField;

        [XmlElement(IsNullable=true)]
        public string orgData { [MethodImpl(MethodImplOptions.NoInlining)] get { return orgDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { orgDataField = value; } }

        public int result { [MethodImpl(MethodImplOptions.NoInlining)] get { return resultField; } [MethodImpl(MethodImplOptions.NoInlining)] set { resultField = value; } }

        [XmlIgnore]
        public bool resultSpecified { [MethodImpl(MethodImplOptions.NoInlining)] get { return resultSpecifiedField; } [MethodImpl(MethodImplOptions.NoInlining)] set { resultSpecifiedField = value; } }
    }

    [DebuggerStepThrough, Serializable, XmlType(Namespace="http://service.agw/xsd"), GeneratedCode("System.Xml", "4.7.3056.0"), DesignerCategory("code")]
    public class OpEnvelopeReq
    {
        private string appIDField;
        private string operIDField;
        private string sealDataField;

        [XmlElement(IsNullable=true)]
        public string appID { [MethodImpl(MethodImplOptions.NoInlining)] get { return appIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { appIDField = value; } }

        [XmlElement(IsNullable=true)]
        public string operID { [MethodImpl(MethodImplOptions.NoInlining)] get { return operIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { operIDField = value; } }

        [XmlElement(IsNullable=true)]
        public string sealData { [MethodImpl(MethodImplOptions.NoInlining)] get { return sealDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { sealDataField = value; } }
    }

    [Serializable, GeneratedCode("System.Xml", "4.7.3056.0"), DebuggerStepThrough, XmlType(Namespace="http://service.agw/xsd"), DesignerCategory("code")]
    public class P1VerifyBySNReq
    {
        private string appIDField;
        private string operIDField;
        private byte[] orgDataField;
        private string sigCertSNField;
        private string signedDataField;

        [XmlElement(IsNullable=true)]
        public string appID { [MethodImpl(MethodImplOptions.NoInlining)] get { return appIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { appIDField = value; } }

        [XmlElement(IsNullable=true)]
        public string operID { [MethodImpl(MethodImplOptions.NoInlining)] get { return operIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { operIDField = value; } }

        [XmlElement(DataType="base64Binary", IsNullable=true)]
        public byte[] orgData { [MethodImpl(MethodImplOptions.NoInlining)] get { return orgDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { orgDataField = value; } }

        [XmlElement(IsNullable=true)]
        public string sigCertSN { [MethodImpl(MethodImplOptions.NoInlining)] get { return sigCertSNField; } [MethodImpl(MethodImplOptions.NoInlining)] set { sigCertSNField = value; } }

        [XmlElement(IsNullable=true)]
        public string signedData { [MethodImpl(MethodImplOptions.NoInlining)] get { return signedDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { signedDataField = value; } }
    }

    [Serializable, GeneratedCode("System.Xml", "4.7.3056.0"), DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://service.agw/xsd")]
    public class P1SignBytesReq
    {
        private string appIDField;
        private string operIDField;
        private byte[] orgDataField;
        private string sigCertField;

        [XmlElement(IsNullable=true)]
        public string appID { [MethodImpl(MethodImplOptions.NoInlining)] get { return appIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { appIDField = value; } }

        [XmlElement(IsNullable=true)]
        public string operID { [MethodImpl(MethodImplOptions.NoInlining)] get { return operIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { operIDField = value; } }

        [XmlElement(DataType="base64Binary", IsNullable=true)]
        public byte[] orgData { [MethodImpl(MethodImplOptions.NoInlining)] get { return orgDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { orgDataField = value; } }

        [XmlElement(IsNullable=true)]
        public string sigCert { [MethodImpl(MethodImplOptions.NoInlining)] get { return sigCertField; } [MethodImpl(MethodImplOptions.NoInlining)] set { sigCertField = value; } }
    }

    [Serializable, DesignerCategory("code"), XmlType(Namespace="http://service.agw/xsd"), GeneratedCode("System.Xml", "4.7.3056.0"), DebuggerStepThrough]
    public class IBEVerifyResp
    {
        private int resultField;
        private bool resultSpecifiedField;

        public int result { [MethodImpl(MethodImplOptions.NoInlining)] get { return resultField; } [MethodImpl(MethodImplOptions.NoInlining)] set { resultField = value; } }

        [XmlIgnore]
        public bool resultSpecified { [MethodImpl(MethodImplOptions.NoInlining)] get { return resultSpecifiedField; } [MethodImpl(MethodImplOptions.NoInlining)] set { resultSpecifiedField = value; } }
    }

    [DebuggerStepThrough, GeneratedCode("System.Xml", "4.7.3056.0"), DesignerCategory("code"), Serializable, XmlType(Namespace="http://service.agw/xsd")]
    public class ArrayIBEVerifyReq
    {
        private string appIDField;
        private FingerprintItem[] fpItemsField;
        private string operIDField;
        private byte[] orgDataField;
        private string signValueField;
        private string timeStringField;

        [XmlElement(IsNullable=true)]
        public string appID { [MethodImpl(MethodImplOptions.NoInlining)] get { return appIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { appIDField = value; } }

        [XmlElement("fpItems", IsNullable=true)]
        public FingerprintItem[] fpItems { [MethodImpl(MethodImplOptions.NoInlining)] get { return fpItemsField; } [MethodImpl(MethodImplOptions.NoInlining)] set { fpItemsField = value; } }

        [XmlElement(IsNullable=true)]
        public string operID { [MethodImpl(MethodImplOptions.NoInlining)] get { return operIDField; } [MethodImpl(MethodImplOptions.NoInlining)] set { operIDField = value; } }

        [XmlElement(DataType="base64Binary", IsNullable=true)]
        public byte[] orgData { [MethodImpl(MethodImplOptions.NoInlining)] get { return orgDataField; } [MethodImpl(MethodImplOptions.NoInlining)] set { orgDataField = value; } }

        [XmlElement(IsNullable=true)]
        public string signValue { [MethodImpl(MethodImplOptions.NoInlining)] get { return signValueField; } [MethodImpl(MethodImplOptions.NoInlining)] set { signValueField = value; } }

        [XmlElement(IsNullable=true)]
        public string timeString { [MethodImpl(MethodImplOptions.NoInlining)] get { return timeStringField; } [MethodImpl(MethodImplOptions.NoInlining)] set { timeStringField = value; } }
    }
}
