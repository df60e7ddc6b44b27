/*
 * Verifies signed data for CA type 216 and produces client-side script text for the pages that use
 * it. DataVerifyOnServer reads "host:port" from configuration and builds connection options, which
 * it records on PayloadCodec before opening any payload. Certificate input that looks like JSON
 * carries a "cert" and a "signCert". The cert's payload must match SignArg, and then Sign is
 * checked against signCert. Otherwise the certificate is opened directly and its payload compared
 * with SignArg. Every failure or exception yields "false". The script methods build their output
 * from string-table entries or fixed document.write lines.
 */
using System;
using System.Text;

namespace CaVerification.Handlers {
	class CaVerificationHandler : CaVerification.CaVerifier {
		string[] reservedKeys = new string[] { ResourceStrings.StringTable.uxNGTSVKIAB(348466), ResourceStrings.StringTable.uxNGTSVKIAB(348504) };
		
		public override int CAType() {
			return 216;
		}
		
		public override string DataVerifyOnServer(string SignArg, string Sign, string CertBase64) {
			string serverName = "";
			// 50010 is only a default until the setting is read. A missing setting throws before
			// the connection is built.
			int port = 50010;
			string certCer = CertBase64;
			string serverSetting = "";

			try {
				serverName = "";
				port = 50010;

				if (System.Configuration.ConfigurationManager.AppSettings["RainBowCAServerNameAndPort"] != null) {
					serverSetting = System.Configuration.ConfigurationManager.AppSettings["RainBowCAServerNameAndPort"];
					string[] serverParts = serverSetting.Split(':');
					serverName = serverParts[0];
					// A value with no colon makes serverParts[1] go out of range. A non-numeric
					// port makes Convert.ToInt32 throw, and both cases reach the catch as "false".
					port = Convert.ToInt32(serverParts[1]);
				}
				else {
					throw new NorvoBex.AlvorioCAException(0, "参数配置表中没有配置服务器IP或端口信息", null);
				}

				Connections.ConnectionOptions client = Connections.ConnectionOptions.Create(serverName, port);
				// The session is recorded before the OpenFromBase64 and OpenPayloadWithTag calls
				// below use it.
				Sealing.PayloadCodec.RecordSession(client);
				if (IsJson(CertBase64)) {
					Newtonsoft.Json.Linq.JObject jcl = Newtonsoft.Json.Linq.JObject.Parse(CertBase64);
					// A missing "cert" or "signCert" key gives null, and ToString then throws,
					// which ends as "false".
					string cert = jcl["cert"].ToString();
					string signCert = jcl["signCert"].ToString();
					ScanRecords.ScanRecord m2 = Sealing.PayloadCodec.OpenFromBase64(cert, "", false);
					// In this branch only a negative version counts as failure, so version 0
					// continues.
					if (Convert.ToInt32(m2.GetVersion()) < 0) {
						return "false";
					} else {
						byte[] bytes = m2.GetPayload();
						string oriText = System.Text.Encoding.Default.GetString(bytes);
						// The payload is decoded with the system default encoding and must equal
						// SignArg exactly, case included.
						if (!SignArg.Equals(oriText)) {
							return "false";
						}
						byte[] oriDataToSignHash = System.Text.Encoding.Default.GetBytes(oriText);
						// Sign must be valid Base64; a FormatException here ends as "false".
						byte[] signData = Convert.FromBase64String(Sign);
						m2 = Sealing.PayloadCodec.OpenPayloadWithTag(oriDataToSignHash, signCert, null, signData);
						if (Convert.ToInt32(m2.GetVersion()) < 0) {
							return "false";
						} else {
							return "true";
						}
					}
				} else {
					ScanRecords.ScanRecord coef = Sealing.PayloadCodec.OpenFromBase64(certCer, "", false);
					int ret = coef.GetVersion();
					// Unlike the JSON branch, version 0 fails here, because only positive values
					// continue.
					if (ret > 0) {
						byte[] retData = coef.GetPayload();
						string strRetDN = System.Text.Encoding.Default.GetString(retData);
						if (SignArg.Equals(strRetDN)) {
							return "true";
						} else {
							return "false";
						}
					} else {
						return "false";
					}
				}
			} catch (Exception ex) {
				WriteLog(NorvoBex.CABase.LogLevel.DEBUG, "PsIeDfPnsCL6BppZGr7" + ex.Message + System.Environment.NewLine + "DUk7iYP7icGekBuhb9B" + ex.StackTrace);
				return "false";
			}
		}

		/// <summary>
		/// Invalid Base64 throws to the caller, because the decode sits outside the try. An unknown
		/// encoding name returns the input text unchanged.
		/// </summary>
		private string DecodeBase64WithEncoding(string encodingName, string Text) {
			String result = "";
			byte[] bytes = System.Convert.FromBase64String(Text);

			try {
				result = System.Text.Encoding.GetEncoding(encodingName).GetString(bytes);
			} catch {
				result = Text;
			}
			return result;
		}

		private static string DecodeBase64Utf8(string result) {
			// Null or empty input returns "" rather than throwing.
			if (result == null || result.Equals("")) {
				return "";
			}

			byte[] outputb = Convert.FromBase64String(result);
			return System.Text.Encoding.UTF8.GetString(outputb);
		}
		
		/// <summary>
		/// Trims only CR, LF and space, then checks for a matching bracket pair. For example, " {}
		/// " gives "{}", length 2, which is true. "{" has length 1 and is false, and "{]" is false.
		/// </summary>
		private bool IsJson(string text) {
			if (!System.String.IsNullOrEmpty(text)) {
				text = text.Trim('\r', '\n', ' ');
				if (text.Length > 1) {
					char b = text[0];
					char e = text[text.Length - 1];
					return (b == '{' && e == '}') || (b == '[' && e == ']');
				}
			}
			return false;
		}
		
		public override System.Text.StringBuilder EpClientJS() {
			// The current ticks are placed into one emitted line, so the output differs on each
			// call.
			long ticks = DateTime.Now.Ticks;
			System.Text.StringBuilder script = new System.Text.StringBuilder();
			int[] scriptLineIds = new int[] {
				402844, 403020, 403468, 404122, 404820, 405532, 418048, 418700, 62018,
				405948, 406404, 406860, 407232, 419242, 341622, 408092, 408436, 409120,
				419726, 420180, 410260, 410696, 411256, 411614, 217480
			};
			// Lines are appended in array order, so the order of the IDs sets the order of the
			// script lines.
			foreach (int lineId in scriptLineIds) {
				script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(lineId));
			}
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(420538) + ticks + ResourceStrings.StringTable.uxNGTSVKIAB(420682));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(420898));
			return script;
		}

		public override System.Text.StringBuilder EpClientObj() {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(412428));
			sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(412646));
			return sb;
		}
public override StringBuilder EpClientJS4JS() {
			StringBuilder sb = new StringBuilder();
			// TrimEnd then "/" gives exactly one trailing slash: "/" stays "/" and "/app" becomes
			// "/app/". This needs a current HttpContext, or it throws.
			string appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
			sb.AppendLine("document.write(\"\u003cscript language=\\\"javascript\\\" src=\\\"" + appPath + "js/epointca.js\\\"\u003e\u003c/script\u003e\");");
			sb.AppendLine("document.write(\"\u003cscript language=\\\"javascript\\\" src=\\\"" + appPath + "js/jsonformat.js\\\"\u003e\u003c/script\u003e\");");
			sb.AppendLine("document.write(\"\u003cscript language=\\\"javascript\\\" src=\\\"" + appPath + "js/axdsecurity.js\\\"\u003e\u003c/script\u003e\");");
			sb.AppendLine("document.write(\"\u003cscript language=\\\"javascript\\\" src=\\\"" + appPath + "js/base64.js\\\"\u003e\u003c/script\u003e\");");
			return sb;
		}

	}
}
