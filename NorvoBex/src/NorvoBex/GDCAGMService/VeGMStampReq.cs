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
    [XmlType(Namespace = "http://gm.service.agw/xsd")]
    public class VeGMStampReq
    {
        private string appIDField;
        private string operIDField;
        private byte[] orgDataField;
        private string sealDataField;
        private string tsaCertField;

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
        [XmlElement(DataType = "base64Binary", IsNullable = true)]
        public byte[] orgData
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
        public string sealData
        {
            get
            {
                return sealDataField;
            }
            set
            {
                sealDataField = value;
            }
        }
        [XmlElement(IsNullable = true)]
        public string tsaCert
        {
            get
            {
                return tsaCertField;
            }
            set
            {
                tsaCertField = value;
            }
        }
    }
}
