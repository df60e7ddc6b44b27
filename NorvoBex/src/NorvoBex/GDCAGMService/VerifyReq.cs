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
    public class VerifyReq
    {
        private string appIDField;

        private string hospitalIdField;

        private string operIDField;

        private byte[] orgDataField;

        private string patientNameField;

        private string runningNumberField;

        private string sigAlgorithmField;

        private string signedDataField;

        private string signerCertField;

        private int verifyTypeField;

        private bool verifyTypeSpecifiedField;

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
        public string sigAlgorithm
        {
            get
            {
                return sigAlgorithmField;
            }
            set
            {
                sigAlgorithmField = value;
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

        [XmlElement(IsNullable = true)]
        public string signerCert
        {
            get
            {
                return signerCertField;
            }
            set
            {
                signerCertField = value;
            }
        }

        public int verifyType
        {
            get
            {
                return verifyTypeField;
            }
            set
            {
                verifyTypeField = value;
            }
        }

        [XmlIgnore]
        public bool verifyTypeSpecified
        {
            get
            {
                return verifyTypeSpecifiedField;
            }
            set
            {
                verifyTypeSpecifiedField = value;
            }
        }
    }
}
