using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NorvoBex.GDCAGMService
{
    [GeneratedCode("System.Xml", "4.8.3752.0")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [Serializable]
    [XmlType(Namespace = "http://service.agw/xsd")]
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
}
