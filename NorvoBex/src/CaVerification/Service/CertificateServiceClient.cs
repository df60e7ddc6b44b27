/*
 * Wraps the SELLELIXService web service with a 5000 ms timeout, and each method forwards its
 * arguments to the matching service call and returns its string result unchanged.
 */
using System.Windows.Forms;

namespace CaVerification.Service {
	class CertificateServiceClient {
		NorvoBex.SELLELIXService.WebService service = null;

		public CertificateServiceClient() {
			service = new NorvoBex.SELLELIXService.WebService();
			service.Timeout = 5000;
		}

		public string CheckCertificate(string certificate) {
			string result = null;
			result = service.CheckCert(certificate);
			return result;
		}
		public string VerifyData(string content, string signature, string certificate) {
			string result = null;
			result = service.Verify(content, signature, certificate);
			return result;
		}
	}
}
