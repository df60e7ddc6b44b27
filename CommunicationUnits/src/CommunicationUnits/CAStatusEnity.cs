namespace CommunicationUnits
{
    /// <summary>
    /// Plain string holder with no checks, so null and empty values are kept as given. No
    /// JsonProperty attributes are set, so under Newtonsoft defaults renaming a property renames
    /// its JSON field.
    /// </summary>
    public class CAStatusEnity
    {
        private string status_field;

        private string logs_field;

        private string deviceNum_field;

        private string signatureCert_field;

        /// <remarks/>
        public string status
        {
            get
            {
                return this.status_field;
            }
            set
            {
                this.status_field = value;
            }
        }

        /// <remarks/>
        public string logs
        {
            get
            {
                return this.logs_field;
            }
            set
            {
                this.logs_field = value;
            }
        }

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
    }
}
