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
    public class VeStampResp
    {
        private int resultField;
        private bool resultSpecifiedField;
        private string sealStampDateField;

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
        [XmlElement(IsNullable = true)]
        public string sealStampDate
        {
            get
            {
                return sealStampDateField;
            }
            set
            {
                sealStampDateField = value;
            }
        }
    }
}
