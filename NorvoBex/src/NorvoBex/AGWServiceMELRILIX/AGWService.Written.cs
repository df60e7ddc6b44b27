// Written for the build: the CA gateway's (AGW, http://service.agw) request and answer types that
// the proxies of this service (AGWService.cs, AGWServiceFS's and this folder's completed-event
// arguments) name and that no part holds. Only the members the callers set or read: CkCertReq's
// and P1VerifyReq's fields, which the drivers fill in, and P1VerifyResp.result, which they check;
// the other types carry no member that any caller uses.
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NorvoBex.AGWServiceMELRILIX
{
    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class TimeResp
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class CertResp
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class CkCertReq
    {
        private string appIDField;
        private string certField;
        private string operIDField;

        [XmlElement(IsNullable = true)]
        public string appID
        {
            get
            {
                return appIDField;
            }
            set
            {
                appIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string cert
        {
            get
            {
                return certField;
            }
            set
            {
                certField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string operID
        {
            get
            {
                return operIDField;
            }
            set
            {
                operIDField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class CkCertResp
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class P1VerifyReq
    {
        private string appIDField;
        private string operIDField;
        private string orgDataField;
        private string sigCertField;
        private string signedDataField;

        [XmlElement(IsNullable = true)]
        public string appID
        {
            get
            {
                return appIDField;
            }
            set
            {
                appIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string operID
        {
            get
            {
                return operIDField;
            }
            set
            {
                operIDField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string orgData
        {
            get
            {
                return orgDataField;
            }
            set
            {
                orgDataField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string sigCert
        {
            get
            {
                return sigCertField;
            }
            set
            {
                sigCertField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string signedData
        {
            get
            {
                return signedDataField;
            }
            set
            {
                signedDataField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class P1VerifyResp
    {
        private int resultField;
        private bool resultSpecifiedField;

        public int result
        {
            get
            {
                return resultField;
            }
            set
            {
                resultField = value;
            }
        }

        [XmlIgnore]
        public bool resultSpecified
        {
            get
            {
                return resultSpecifiedField;
            }
            set
            {
                resultSpecifiedField = value;
            }
        }
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class RandReq
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class RandResp
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class SeStampReq
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class SeStampResp
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class UserCertResp
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class SymmDecReq
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class SymmDecResp
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class SymmEncReq
    {
    }

    [XmlType(Namespace = "http://service.agw/xsd")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.7.3056.0")]
    [DesignerCategory("code")]
    [Serializable]
    public class SymmEncResp
    {
    }
}
