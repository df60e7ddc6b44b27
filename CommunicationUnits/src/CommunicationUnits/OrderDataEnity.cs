namespace CommunicationUnits
{
    /// <summary>
    /// Not derived from DeviceDataEnity: it holds only the order number and payway code. With no
    /// JsonProperty set, the JSON names follow the property names.
    /// </summary>
    public class OrderDataEnity
    {
        private string merchantorderno_field;
        private string paywaycode_field;
        /// <remarks/>
        public string merchantorderno
        {
            get
            {
                return this.merchantorderno_field;
            }
            set
            {
                this.merchantorderno_field = value;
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
    }
}
