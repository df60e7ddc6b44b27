namespace CommunicationUnits
{
    /// <summary>
    /// Base of DeviceDataEnity_P10 and ZhiFuDataEnity, so any field change here reaches both.
    /// </summary>
    public class DeviceDataEnity
    {
        private string deviceNum_field;

        private string signatureCert_field;

        private string dogNum_field;

        private string encryptionCert_field;
        /// <summary>
        /// Serialized as "dn" through the JsonProperty on DistinguishedName. Renaming that property
        /// keeps the JSON name, while renaming any other property here changes its JSON name.
        /// </summary>
        private string dn_field;
        /// <remarks/>
        public string deviceNum
        {
            get
            {
                return this.deviceNum_field;
            }
            set
            {
                this.deviceNum_field = value;
            }
        }

        /// <remarks/>
        public string signatureCert
        {
            get
            {
                return this.signatureCert_field;
            }
            set
            {
                this.signatureCert_field = value;
            }
        }

        /// <remarks/>
        public string dogNum
        {
            get
            {
                return this.dogNum_field;
            }
            set
            {
                this.dogNum_field = value;
            }
        }

        /// <remarks/>
        public string encryptionCert
        {
            get
            {
                return this.encryptionCert_field;
            }
            set
            {
                this.encryptionCert_field = value;
            }
        }
        /// <remarks/>
        [Newtonsoft.Json.JsonProperty("dn")]
        public string DistinguishedName
        {
            get
            {
                return this.dn_field;
            }
            set
            {
                this.dn_field = value;
            }
        }
    }
}
