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
    public class QuerySignProofReq
    {
        private string beginTimeField;

        private string certIdField;

        private string endTimeField;

        private string hospitalIdField;

        private string patientNameField;

        private string runningNumberField;

        [XmlElement(IsNullable = true)]
        public string beginTime
        {
            get
            {
                return beginTimeField;
            }
            set
            {
                beginTimeField = value;
            }
        }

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
        public string endTime
        {
            get
            {
                return endTimeField;
            }
            set
            {
                endTimeField = value;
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
    }
}
