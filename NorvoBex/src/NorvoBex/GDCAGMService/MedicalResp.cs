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
    public class MedicalResp
    {
        private string certIdField;

        private string hospitalIdField;

        private string patientNameField;

        private string runningNumberField;

        private string signDataField;

        private string timeField;

        private string timeStampField;

        [XmlElement(IsNullable = true)]
        public string certId
        {
            get
            {
                return certIdField;
            }
            set
            {
                certIdField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string hospitalId
        {
            get
            {
                return hospitalIdField;
            }
            set
            {
                hospitalIdField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string patientName
        {
            get
            {
                return patientNameField;
            }
            set
            {
                patientNameField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string runningNumber
        {
            get
            {
                return runningNumberField;
            }
            set
            {
                runningNumberField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string signData
        {
            get
            {
                return signDataField;
            }
            set
            {
                signDataField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string time
        {
            get
            {
                return timeField;
            }
            set
            {
                timeField = value;
            }
        }

        [XmlElement(IsNullable = true)]
        public string timeStamp
        {
            get
            {
                return timeStampField;
            }
            set
            {
                timeStampField = value;
            }
        }
    }
}
