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
    public class EncryptResp
    {
        private string encryptedDataField;

        private int resultField;

        private bool resultSpecifiedField;

        [XmlElement(IsNullable = true)]
        public string encryptedData
        {
            get
            {
                return encryptedDataField;
            }
            set
            {
                encryptedDataField = value;
            }
        }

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
}
