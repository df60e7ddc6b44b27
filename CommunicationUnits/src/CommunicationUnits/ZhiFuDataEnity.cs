namespace CommunicationUnits
{
    /// <summary>
    /// Adds renewal duration, payway code and end time to the device fields. All are strings, so no
    /// range or format is checked here.
    /// </summary>
    public class ZhiFuDataEnity : DeviceDataEnity
    {
        private string renewalDuration_field;

        private string paywaycode_field;

        private string endtime_field;

        /// <remarks/>
        public string renewalDuration
        {
            get
            {
                return this.renewalDuration_field;
            }
            set
            {
                this.renewalDuration_field = value;
            }
        }

        /// <remarks/>
        public string paywaycode
        {
            get
            {
                return this.paywaycode_field;
            }
            set
            {
                this.paywaycode_field = value;
            }
        }

        /// <remarks/>
        public string endtime
        {
            get
            {
                return this.endtime_field;
            }
            set
            {
                this.endtime_field = value;
            }
        }
    }
}
