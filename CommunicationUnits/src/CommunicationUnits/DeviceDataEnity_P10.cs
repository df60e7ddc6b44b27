namespace CommunicationUnits
{
    public class DeviceDataEnity_P10 : DeviceDataEnity
    {
        /// <summary>
        /// Serialized as "p10" through JsonProperty, whatever the property is called.
        /// </summary>
        private string p10_field;

        /// <remarks/>
        [Newtonsoft.Json.JsonProperty("p10")]
        public string Pkcs10Request
        {
            get
            {
                return this.p10_field;
            }
            set
            {
                this.p10_field = value;
            }
        }
    }
}
