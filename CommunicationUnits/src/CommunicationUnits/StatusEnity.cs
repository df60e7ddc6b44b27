using UpdateCertUnits;

namespace CommunicationUnits
{
    /// <summary>
    /// Code-and-text status that fills the R slot of ResultEnity, like PayStatusEnity, which uses
    /// paystatus instead of code.
    /// </summary>
    public  class StatusEnity:IStatus
        
    {
        private string code_field;

		private string text_field;

		/// <remarks/>
		public string code {
			get {
				return this.code_field;
			}
			set {
				this.code_field = value;
			}
		}

		/// <remarks/>
		public string text {
			get {
				return this.text_field;
			}
			set {
				this.text_field = value;
			}
		}
    }
}
