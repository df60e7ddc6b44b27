/*
 * Checks signed data for CA type 212 in two stages and returns the outcome as the string "true" or
 * "false". DataVerifyOnServer loads a type by reflection from an assembly in the application's bin
 * or startup folder. It builds a client from the configured host and port and has it check the
 * certificate. It then calls VerifyByCom, which sets the connection fields before SignDataByCom
 * opens a fresh COM object with them. Exceptions in either stage are logged at debug level and
 * turned into a string result.
 */
using System;
using System.Reflection;
using System.Configuration;
using System.Windows.Forms;

namespace CaVerification.Com {
	class ComVerifier : CaVerification.CaVerifier {
		/// <summary>
		/// Connection settings that SignDataByCom passes to the COM Open call; they persist across
		/// calls, and serverPort starts at 0.
		/// </summary>
		string serverAddress = "";
		string extraParameter = "";
		int serverPort;

		public override int CAType() {
			return 212;
		}

		/// <summary>
		/// An address or parameter that is null or empty leaves the stored value as it is. Port is
		/// always written, because an int's string form is never empty.
		/// </summary>
		private void SetConnection(string address, int port, string parameter) {
			if (address != null && !address.Equals("")) {
				this.serverAddress = address;
			}
			if (!port.ToString().Equals("")) {
				this.serverPort = port;
			}
			if (parameter != null && !parameter.Equals("")) {
				this.extraParameter = parameter;
			}
		}
		
		/// <summary>
		/// A new COM instance is created and opened on each call, so SetConnection must run first
		/// for Open to get the intended settings. A null result from SignDataEx makes ToString
		/// throw, and the caller catches that.
		/// </summary>
		private string SignDataByCom(string data, string certificate, string signature, int flags) {
			object comObject;
			comObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("25F36F76-C03E-4CB5-B247-986EAE08EA02")));
			object result = comObject.GetType().InvokeMember("Open", BindingFlags.InvokeMethod, null, comObject, new Object[] { serverAddress, serverPort, extraParameter });
			result = comObject.GetType().InvokeMember("SignDataEx", BindingFlags.InvokeMethod, null, comObject, new Object[] { data, certificate, signature, flags });
			return result.ToString();
		}
		
		/// <summary>
		/// Maps a COM result of "true" to "false" and any other result, or any exception, to
		/// "true". Passing port 0 overwrites serverPort, while the empty parameter keeps the stored
		/// extraParameter.
		/// </summary>
		private string VerifyByCom(string content, string signature, string certificate) {
			try {
				SetConnection("rbqT4dUbadK9aZwaDvV", 0, "");
				string result = SignDataByCom(content, certificate, signature, 0);
				return result == "true" ? "false" : "true";
			} catch (Exception ex) {
				WriteLog(NorvoBex.CABase.LogLevel.DEBUG, "vDXJ9D9v1O3Qp9DAlqB" + ex.Message + Environment.NewLine + "X22c1Q7FUQt2X6sO6CD" + ex.StackTrace);
				return "true";
			}
		}
		
		private Type LoadSecurityType() {
			// Under a web request the assembly is looked for in the site's bin folder; otherwise
			// it is looked for in the WinForms startup directory.
			string path = System.Web.HttpContext.Current != null ? System.Web.HttpContext.Current.Server.MapPath("~\\bin") : Application.StartupPath;
			Assembly assembly;
			try {
				assembly = Assembly.LoadFile(path + @"\UYsdB3xzoX5jsWvstR5");
			} catch {
				throw new Exception("RF5PVB4Wd7ckX8kyV42");
			}

			Type typeObject = assembly.GetType("EKFdvpG1ZVfSJV1Y7Uq.tpHZWhKa6PsnV9qp6vF");
			if (typeObject == null) {
				throw new Exception("aWG8Du7QmOAbtDuUXwP");
			}
			return typeObject;
		}

		public override string DataVerifyOnServer(string verifyContent, string signData, string certCer) {
			try {
				Type typeObject = LoadSecurityType();
				// The setting must read "host:port", for example "server:50010". A missing key or
				// missing colon throws, and a non-numeric port makes Convert.ToInt32 throw; the
				// outer catch turns each into "false".
				string strServerName = ConfigurationManager.AppSettings["RainBowCAServerNameAndPort"].Split(':')[0];
				string port = ConfigurationManager.AppSettings["RainBowCAServerNameAndPort"].Split(':')[1];
				object securityFactory = "";
				try {
					securityFactory = Activator.CreateInstance(typeObject);
				} catch (Exception) {
					throw new Exception("HH75RIjMUmEDv5SElyp");
				}
				MethodInfo methodInfo = typeObject.GetMethod("NewInstance");
				if (methodInfo == null) {
					throw new Exception("Q0dUsj07qXnNFlxm7Ue");
				}
				// NewInstance returns the object that takes the server address and port and later
				// runs CheckCert.
				object objjzcAxdsecurity = methodInfo.Invoke(securityFactory, new Object[0]);
				PropertyInfo prInfo = objjzcAxdsecurity.GetType().GetProperty("ServerIP");
				prInfo.SetValue(objjzcAxdsecurity, strServerName, null);
				PropertyInfo prInfo2 = objjzcAxdsecurity.GetType().GetProperty("ServerPort");
				prInfo2.SetValue(objjzcAxdsecurity, Convert.ToInt32(port), null);

				MethodInfo method2 = typeObject.GetMethod("GetAxDSecurity");
				if (method2 == null) {
					throw new Exception("cKMObrqbPA9iv1iEs7g");
				}
				// GetAxDSecurity is called on the same factory, and the method below is invoked on
				// its result with the content.
				object objAxDSecurity = method2.Invoke(securityFactory, new Object[0]);

				MethodInfo methOInfo = objAxDSecurity.GetType().GetMethod("Vus0KncnqsAJCQLmdP9");
				object certInfo = methOInfo.Invoke(objAxDSecurity, new Object[] { verifyContent });
				string.Format("ChkOoNd", certInfo.ToString().Replace("gzTC0P6nuoGQb7eI5NL", "EheD0LQnwd5GnF5d"));
				MethodInfo mTOInfo1 = objjzcAxdsecurity.GetType().GetMethod("CheckCert");
				if (mTOInfo1 == null) {
					throw new Exception("WPxEDnMpB4OI7KefScp");
				}
				object iretCertStatus = mTOInfo1.Invoke(objjzcAxdsecurity, new Object[] { certCer });
				// A status of 200 selects the first branch; any other value goes to the else
				// branch.
				int certStatus = Convert.ToInt32(iretCertStatus);
				if (certStatus == 200) {
					// Turns a "false" from VerifyByCom into "true" and anything else into "false".
					return VerifyByCom(verifyContent, signData, certCer) == "false" ? "true" : "false";
				} else {
					if (VerifyByCom(verifyContent, signData, certCer) == "false") {
						return "true";
					} else {
						return "false";
					}
				}
			} catch (Exception ex) {
				// Any failure in loading, configuration or reflection calls ends here as "false".
				WriteLog(NorvoBex.CABase.LogLevel.DEBUG, "WTXiNajikY1HhwJ2Oo1" + ex.Message + Environment.NewLine + "VgloRns93YqrU8UJUJl" + ex.StackTrace);
				return "false";
			}
		}
	}
}
