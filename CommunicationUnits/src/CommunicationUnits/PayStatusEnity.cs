using UpdateCertUnits;

namespace CommunicationUnits
{
    /// <summary>
    /// Implementing IStatus lets this fill the R slot of either ResultEnity form.
    /// </summary>
    public class PayStatusEnity : IStatus
    {
        private string paystatus_field;

		private string text_field;

		/// <remarks/>
		public string paystatus {
			get {
				return this.paystatus_field;
			}
			set {
				this.paystatus_field = value;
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
