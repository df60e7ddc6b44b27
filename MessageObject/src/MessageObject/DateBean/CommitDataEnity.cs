/*
 * Defines plain data containers with no logic of their own. Detail holds boolean flags, Custom
 * holds string values, and CommitDataEnity bundles one Control, one Machine, one Detail and one
 * Custom. Values go in only through property setters and come out through getters.
 * CommitDataEnity's constructor creates all four parts, so a caller can write
 * entity.Detail.RegCheck = true or entity.Custom.area = "x" right away without building the parts
 * first.
 */
namespace MessageObject.DateBean
{
    /// <summary>
    /// Every member is an auto-implemented bool, so a new Detail has all flags false. Nothing in
    /// the class sets, derives or links them to each other. A flag stays false until a caller
    /// assigns it, so false cannot tell "checked and failed" apart from "never set".
    /// </summary>
    public class Detail
    {
        public bool RegCheck
        {
            get;
            set;
        }

        public bool SSLCheck
        {
            get;
            set;
        }
        public bool TimeCheck
        {
            get;
            set;
        }
        public bool CheckAddWebSite
        {
            get;
            set;
        }
        public bool WebSafeSet
        {
            get;
            set;
        }
        public bool CheckDeviceNum
        {
            get;
            set;
        }
        public bool CheckVideoExist
        {
            get;
            set;
        }

        public bool CheckAudioExist
        {
            get;
            set;
        }

        public bool CheckIEVersion
        {
            get;
            set;
        }

        public bool CheckNetSpeed
        {
            get;
            set;
        }

        public bool CheckSignnatureControl
        {
            get;
            set;
        }

        public bool CheckDecryptControl
        {
            get;
            set;
        }

        public bool CheckKeyControl
        {
            get;
            set;
        }
        public bool CheckRootControl
        {
            get;
            set;
        }
        public bool CheckUnitInit
        {
            get;
            set;
        }

        public bool CheckInitCheck
        {
            get;
            set;
        }

        public bool CheckSignData
        {
            get;
            set;
        }

        public bool CheckEncrypt
        {
            get;
            set;
        }

        public bool CheckCertValidDate
        {
            get;
            set;
        }

        public bool SignatureCheck
        {
            get;
            set;
        }

        public bool CoreDllCheck
        {
            get;
            set;
        }

        public bool FIPSCheck
        {
            get;
            set;
        }

        public bool WordSaveAsPdfCheck
        {
            get;
            set;
        }

        public bool CommonFontCheck
        {
            get;
            set;
        }

        public bool CheckCAProjectNum
        {
            get;
            set;
        }
        public bool CheckTimeEnvironment
        {
            get;
            set;
        }
        public bool CheckCardVersion
        {
            get;
            set;
        }
        public bool CheckSysVersion
        {
            get;
            set;
        }
        public bool CheckHKWS
        {
            get;
            set;
        }
        public bool CheckEpdriver
        {
            get;
            set;
        }
        public bool CheckPhysicalMemory
        {
            get;
            set;
        }
        public bool CheckFlashDrive
        {
            get;
            set;
        }
        public bool MobileCertCA
        {
            get;
            set;
        }
        public bool MobileCertCheck
        {
            get;
            set;
        }
        public bool MobileCertValidDate
        {
            get;
            set;
        }
        /// <summary>
        /// The _alvelio variants are separate flags from CheckIEVersion and CheckSysVersion. Setting
        /// one never updates the other.
        /// </summary>
        public bool CheckIEVersion_alvelio
        {
            get;
            set;
        }
        public bool CheckSysVersion_alvelio
        {
            get;
            set;
        }
        /// <summary>
        /// ENDTHREAD is stored like any other flag. Nothing in this class reads it or acts on it,
        /// so any effect depends on code that inspects the property.
        /// </summary>
        public bool ENDTHREAD
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Custom's members are string auto-properties that start as null. No parsing, trimming or
    /// format check is done, so lastCheckTime is whatever text was stored, not a date value. A
    /// reader must handle null as well as empty strings.
    /// </summary>
    public class Custom
    {
        public string area
        {
            get;
            set;
        }
        public string version
        {
            get;
            set;
        }

        public string epcaVersion
        {
            get;
            set;
        }
        public string lastCheckTime
        {
            get;
            set;
        }

        public string dogNum
        {
            get;
            set;
        }
        public string PRODUCT_NAME_EN
        {
            get;
            set;
        }
    }


    /// <summary>
    /// Exposes its four parts through properties with ordinary backing fields. The getters return
    /// the stored reference itself, so changes made through entity.Detail alter the object this
    /// instance holds.
    /// </summary>
    public class CommitDataEnity
    {
        private Control _Control;
        public Control Control
        {
            get { return _Control; }
            // The setter accepts any value, including null. After a caller replaces a part with
            // null, code such as entity.Control.X throws NullReferenceException, so non-null is
            // guaranteed only until a setter is used.
            set { _Control = value; }
        }

        private Machine _Machine;
        public Machine Machine
        {
            get { return _Machine; }
            set { _Machine = value; }
        }

        private Detail _Detail;
        public Detail Detail
        {
            get { return _Detail; }
            set { _Detail = value; }
        }

        private Custom _Custom;
        public Custom Custom
        {
            get { return _Custom; }
            set { _Custom = value; }
        }
        /// <summary>
        /// Each part is built with its parameterless constructor in field order. A fresh instance
        /// therefore has non-null parts, a Detail with every flag false and a Custom whose strings
        /// are all null.
        /// </summary>
        public CommitDataEnity()
        {
            _Control = new Control();
            _Machine = new Machine();
            _Detail = new Detail();
            _Custom = new Custom();
        }
    }
}
