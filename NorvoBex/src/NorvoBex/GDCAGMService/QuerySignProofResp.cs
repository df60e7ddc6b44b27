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
    public class QuerySignProofResp
    {
        private int countField;

        private bool countSpecifiedField;

        private MedicalResp[] medicalRespField;

        private int resultField;

        private bool resultSpecifiedField;

        public int count
        {
            get
            {
                return countField;
            }
            set
            {
                countField = value;
            }
        }

        [XmlIgnore]
        public bool countSpecified
        {
            get
            {
                return countSpecifiedField;
            }
            set
            {
                countSpecifiedField = value;
            }
        }

        [XmlElement("medicalResp", IsNullable = true)]
        public MedicalResp[] medicalResp
        {
            get
            {
                return medicalRespField;
            }
            set
            {
                medicalRespField = value;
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
