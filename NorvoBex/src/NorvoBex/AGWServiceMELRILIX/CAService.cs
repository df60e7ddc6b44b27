using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace NorvoBex.AGWServiceMELRILIX
{
    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class CertOIDReq
    {
        private string certField;

        private string oidField;

        [XmlElement(IsNullable = true)]
        public string cert
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return certField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                certField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string oid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return oidField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                oidField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [XmlType(Namespace = "http://service.agw/xsd")]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class CertOIDResp
    {
        private string oidValueB64Field;

        private int resultField;

        private bool resultFieldSpecified;

        [XmlElement(IsNullable = true)]
        public string oidValueB64
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return oidValueB64Field;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                oidValueB64Field = value;
            }
        }

        public int result
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultField = value;
            }
        }

        [XmlIgnore]
        public bool resultSpecified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultFieldSpecified;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultFieldSpecified = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class FingerprintItem
    {
        private byte[] dataField;

        private string typeField;

        [XmlElement(DataType = "base64Binary", IsNullable = true)]
        public byte[] data
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return dataField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                dataField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return typeField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                typeField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [Serializable]
    public class ArrayIBESignReq
    {
        private string appIDField;

        private FingerprintItem[] fpItemsField;

        private int isTimeAttachedField;

        private bool isTimeAttachedFieldSpecified;

        private string operIDField;

        private byte[] orgDataField;

        private string userInfoField;

        [XmlElement(IsNullable = true)]
        public string appID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return appIDField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                appIDField = value;
            }
        }

        [XmlElement("fpItems", IsNullable = true)]
        public FingerprintItem[] fpItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return fpItemsField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                fpItemsField = value;
            }
        }

        public int isTimeAttached
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isTimeAttachedField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isTimeAttachedField = value;
            }
        }

        [XmlIgnore]
        public bool isTimeAttachedSpecified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isTimeAttachedFieldSpecified;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isTimeAttachedFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string operID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return operIDField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                operIDField = value;
            }
        }

        [XmlElement(DataType = "base64Binary", IsNullable = true)]
        public byte[] orgData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return orgDataField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                orgDataField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string userInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return userInfoField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                userInfoField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class IBESignResp
    {
        private int resultField;

        private bool resultFieldSpecified;

        private string serialNoField;

        private string signValueField;

        private string timeStringField;

        public int result
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultField = value;
            }
        }

        [XmlIgnore]
        public bool resultSpecified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultFieldSpecified;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string serialNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return serialNoField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                serialNoField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string signValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return signValueField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                signValueField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string timeString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return timeStringField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                timeStringField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class P1SignReq
    {
        private string appIDField;

        private string operIDField;

        private string orgDataField;

        private string sigCertField;

        [XmlElement(IsNullable = true)]
        public string appID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return appIDField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                appIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string operID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return operIDField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                operIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string orgData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return orgDataField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                orgDataField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string sigCert
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return sigCertField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                sigCertField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [Serializable]
    public class P1SignResp
    {
        private int resultField;

        private bool resultFieldSpecified;

        private string signedDataField;

        public int result
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultField = value;
            }
        }

        [XmlIgnore]
        public bool resultSpecified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultFieldSpecified;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string signedData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return signedDataField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                signedDataField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DebuggerStepThrough]
    [Serializable]
    public class P7SignReq
    {
        private string appIDField;

        private string operIDField;

        private string orgDataField;

        private string sigCertField;

        [XmlElement(IsNullable = true)]
        public string appID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return appIDField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                appIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string operID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return operIDField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                operIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string orgData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return orgDataField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                orgDataField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string sigCert
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return sigCertField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                sigCertField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [Serializable]
    public class P7SignResp
    {
        private int resultField;

        private bool resultFieldSpecified;

        private string signedDataField;

        public int result
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultField = value;
            }
        }

        [XmlIgnore]
        public bool resultSpecified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultFieldSpecified;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string signedData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return signedDataField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                signedDataField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [Serializable]
    public class P7VerifyReq
    {
        private string appIDField;

        private string operIDField;

        private string sigCertField;

        private string signedDataField;

        [XmlElement(IsNullable = true)]
        public string appID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return appIDField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                appIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string operID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return operIDField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                operIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string sigCert
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return sigCertField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                sigCertField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string signedData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return signedDataField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                signedDataField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [Serializable]
    public class P7VerifyResp
    {
        private string orgDataField;

        private int resultField;

        private bool resultFieldSpecified;

        [XmlElement(IsNullable = true)]
        public string orgData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return orgDataField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                orgDataField = value;
            }
        }

        public int result
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultField = value;
            }
        }

        [XmlIgnore]
        public bool resultSpecified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultFieldSpecified;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultFieldSpecified = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [Serializable]
    public class VeStampReq
    {
        private string appIDField;

        private string operIDField;

        private string orgDataField;

        private string sealDataField;

        private string tsaCertField;

        [XmlElement(IsNullable = true)]
        public string appID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return appIDField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                appIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string operID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return operIDField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                operIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string orgData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return orgDataField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                orgDataField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string sealData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return sealDataField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                sealDataField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string tsaCert
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tsaCertField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tsaCertField = value;
            }
        }
    }

    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [XmlType(Namespace = "http://service.agw/xsd")]
    [Serializable]
    public class VeStampResp
    {
        private int resultField;

        private bool resultFieldSpecified;

        private string sealStampDateField;

        public int result
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultField = value;
            }
        }

        [XmlIgnore]
        public bool resultSpecified
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resultFieldSpecified;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resultFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string sealStampDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return sealStampDateField;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                sealStampDateField = value;
            }
        }
    }
}
