using UpdateCertUnits;

namespace CommunicationUnits
{
    /// <summary>
    /// Implementing ICustom lets this fill the T slot of ResultEnity&lt;T, R&gt;. The renewed
    /// encryption private key is held as a plain string, so any copy of this object carries it.
    /// </summary>
    public class CertStatusCustomEnity : ICustom
    {
        private string status_field;

		private string renewalSignatureCert_field;

		private string renewalEncryptionCert_field;

		private string renewalEncryptionPrivateKey_field;

		/// <remarks/>
		public string status {
			get {
				return this.status_field;
			}
			set {
				this.status_field = value;
			}
		}

		/// <remarks/>
		public string renewalSignatureCert {
			get {
				return this.renewalSignatureCert_field;
			}
			set {
				this.renewalSignatureCert_field = value;
			}
		}

		/// <remarks/>
		public string renewalEncryptionCert {
			get {
				return this.renewalEncryptionCert_field;
			}
			set {
				this.renewalEncryptionCert_field = value;
			}
		}

		/// <remarks/>
		public string renewalEncryptionPrivateKey {
			get {
				return this.renewalEncryptionPrivateKey_field;
			}
			set {
				this.renewalEncryptionPrivateKey_field = value;
			}
		}
    }
}
