/*
 * Bridges a certificate-provider base class to a QR-code login and a COM security engine.
 * ProcessTBFileRequest runs the QR dialog and fills the signing and encryption certificates and
 * session fields. The certificate getters, DataVerify and GetEncryptSK then read that shared
 * state. CertInit and DataVerifyOnServer load engine settings from app configuration, and
 * PostRequest sends the server-side verification request. CAInit and CAClose only clear the two
 * certificates.
 */
using NorvoBex;
using NorvoBex.TBFile;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using QrCodeLogin;
using static NorvoBex.CABase;

namespace CaClientBridge3
{
	internal class CaCertificateProvider3 : CertificateAdapter2.CaCertificateProvider3
	{
		/// <summary>
		/// Endpoint that PostRequest posts to, read from the GMEngineUrl setting.
		/// </summary>
		private string engineUrl;

		private string certType;

		/// <summary>
		/// Sent as the containerName parameter in DataVerifyOnServer; it falls back to a fixed
		/// default when DecryptPwd is unset.
		/// </summary>
		private string containerPassword;

		/// <summary>
		/// Set only in ProcessTBFileRequest; GetCertSN, GetCertValidDate, GetCertDN and
		/// GetCertConext read it without a null check, so they need a completed QR login first.
		/// </summary>
		private X509Certificate2 signCert;

		private X509Certificate2 encryptCert;

		private string deviceNumber;

		private string appId;

		private string appSecret;

		private string serviceUrl;

		/// <summary>
		/// Created lazily by GetEncryptSK and reused on later calls.
		/// </summary>
		private AxSAFEENGINECOMLib.AxSafeEngineCtl safeEngine;

		private string[] progIds;

		public CaCertificateProvider3()
		{
			engineUrl = "";
			certType = "";
			containerPassword = "";
			deviceNumber = "";
			appId = "";
			appSecret = "";
			// Format pattern; ProcessTBFileRequest replaces the placeholder on its first
			// successful call, and later calls find no placeholder and leave it unchanged.
			serviceUrl = "{0}";
			progIds = new string[2] { "", "" };
		}

		public override int CAType()
		{
			return 310;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		public override int CAInit(int deviceType)
		{
			signCert = null;
			encryptCert = null;
			return 1;
		}

		public override void CAClose()
		{
			signCert = null;
			encryptCert = null;
		}

		/// <summary>
		/// The parameters are ignored; only the three settings are loaded, with RSA and a fixed
		/// password as defaults when a setting is missing or empty.
		/// </summary>
		public override int CertInit(int cno, string passwd, string subject)
		{
			engineUrl = ConfigurationManager.AppSettings["GMEngineUrl"];
			certType = ((string.IsNullOrEmpty(ConfigurationManager.AppSettings["YsbspCertType"])) ? "RSA" : ConfigurationManager.AppSettings["YsbspCertType"]);
			containerPassword = ((string.IsNullOrEmpty(ConfigurationManager.AppSettings["DecryptPwd"])) ? "11111111" : ConfigurationManager.AppSettings["DecryptPwd"]);
			return 1;
		}

		public override string GetCertSN()
		{
			return signCert.SerialNumber.ToLower();
		}

		/// <summary>
		/// Takes the text after the first "CN=" up to the next comma or the end. For example,
		/// "CN=Alpha, O=Beta" gives cnIndex 0 and commaIndex 8, so Substring(3, 5) returns "Alpha".
		/// </summary>
		public override string GetCertUnitName()
		{
			if (signCert == null)
			{
				return "";
			}
			string subject = signCert.Subject;
			int cnIndex = subject.IndexOf("CN=");
			int commaIndex = subject.IndexOf(',', cnIndex);
			if (commaIndex < 0)
			{
				commaIndex = subject.Length;
			}
			return subject.Substring(cnIndex + 3, commaIndex - cnIndex - 3);
		}

		public override string GetCertValidDate()
		{
			return signCert.NotAfter.ToString("yyyy-MM-dd");
		}

		public override string GetCertDN(string CompressType)
		{
			return signCert.Issuer;
		}

		public override string GetCertConext()
		{
			return Convert.ToBase64String(signCert.Export(X509ContentType.Cert));
		}

		/// <summary>
		/// The result is whatever ComFunction.HashString returns; nSignType is not used, and any
		/// exception is logged with the input text and turns into an empty string.
		/// </summary>
		public override string SignData(string strSignText, short nSignType)
		{
			string result = "";
			try
			{
				result = ComFunction.HashString(strSignText);
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "【SignData】失败：" + ex.Message + Environment.NewLine + "【StackTrace】：" + ex.StackTrace + "【Data】：" + strSignText);
				return "";
			}
			return result;
		}

		/// <summary>
		/// Both Base64 decodes run outside any try, so malformed input throws to the caller instead
		/// of returning "F".
		/// </summary>
		public override string DataVerify(string strSignText, string strSignValue, string strCert, short verifyType, string strUniqueId, short hashAlgoType, short signAlgoType)
		{
			if (ComFunction.VerifySignature(Convert.FromBase64String(strSignValue), Encoding.UTF8.GetBytes(strSignText), Convert.FromBase64String(strCert), "").IsGood)
			{
				return "T";
			}
			return "F";
		}

		/// <summary>
		/// Re-reads the same settings as CertInit, so it does not depend on CertInit having run.
		/// Every failure, including a null reply from PostRequest that makes JObject.Parse throw,
		/// ends in the catch and returns "F".
		/// </summary>
		public override string DataVerifyOnServer(string strSignText, string strSignValue, string strCert)
		{
			try
			{
				engineUrl = ConfigurationManager.AppSettings["GMEngineUrl"];
				certType = ((string.IsNullOrEmpty(ConfigurationManager.AppSettings["YsbspCertType"])) ? "RSA" : ConfigurationManager.AppSettings["YsbspCertType"]);
				containerPassword = ((string.IsNullOrEmpty(ConfigurationManager.AppSettings["DecryptPwd"])) ? "11111111" : ConfigurationManager.AppSettings["DecryptPwd"]);
				// The values are URL-encoded because they are concatenated into a form-encoded
				// body.
				strSignValue = HttpUtility.UrlEncode(strSignValue, Encoding.UTF8);
				strSignText = HttpUtility.UrlEncode(strSignText, Encoding.UTF8);
				strCert = HttpUtility.UrlEncode(strCert, Encoding.UTF8);
				string requestUri = "/ebus/bsp/web/sdk/verify/?itemType=" + certType + "&containerName=" + containerPassword + "&cert=" + strSignValue + "&plainText=" + strSignText + "&signature=" + strCert;
				// Only an explicit "F" code means failure; any other code value returns "T".
				if (JObject.Parse(PostRequest(engineUrl, requestUri, "application/x-www-form-urlencoded"))["code"].ToString() == "F")
				{
					return "F";
				}
				return "T";
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "【DataVerifyOnServer】失败：" + ex.Message + Environment.NewLine + "【StackTrace】：" + ex.StackTrace);
				return "F";
			}
		}

		public override string GetCertEncrypt()
		{
			return Convert.ToBase64String(encryptCert.Export(X509ContentType.Cert));
		}

		/// <summary>
		/// Returns an empty string when the engine session fails to start or enveloping throws.
		/// </summary>
		public override string GetEncryptSK(string DataNeedEncrypt, string PublicKey)
		{
			string result = "";
			if (safeEngine == null)
			{
				safeEngine = new AxSAFEENGINECOMLib.AxSafeEngineCtl();
				Form hostForm = new Form();
				((System.ComponentModel.ISupportInitialize)safeEngine).BeginInit();
				hostForm.Controls.Add(safeEngine);
				((System.ComponentModel.ISupportInitialize)safeEngine).EndInit();
			}
			// The session is initialised on every call, even when the control already exists.
			safeEngine.ESE_InitialSession(2, "", "", 0, 2, "", "");
			if (safeEngine.ErrorCode == 0)
			{
				if (File.Exists(PublicKey))
				{
					try
					{
						ShowLog("从公钥文件读取");
						// When PublicKey is an existing file, it is read as a PEM certificate. The
						// armor lines and line breaks are removed so that only the Base64 body
						// reaches the engine.
						string certText = File.ReadAllText(PublicKey).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
						certText = certText.Replace("\r", "");
						certText = certText.Replace("\n", "");
						result = safeEngine.ESE_Envelope_SM2(DataNeedEncrypt, "", "rbga17289", certText);
					}
					catch (Exception ex)
					{
						WriteLog(LogLevel.Error, "【GetEncryptSK】从公钥文件读取失败" + ex.Message + Environment.NewLine + "【StackTrace】：" + ex.StackTrace);
						return "";
					}
				}
				else
				{
					try
					{
						ShowLog("从服务器端读取公钥");
						// Otherwise the encryption certificate from the QR login is used, so
						// encryptCert must already be set.
						string certEncrypt = GetCertEncrypt();
						result = safeEngine.ESE_Envelope_SM2(DataNeedEncrypt, "", "rbga17289", certEncrypt);
					}
					catch (Exception ex2)
					{
						WriteLog(LogLevel.Error, "【GetEncryptSK】从服务器端读取公钥失败：" + ex2.Message + Environment.NewLine + "【StackTrace】：" + ex2.StackTrace);
						return "";
					}
				}
			}
			else
			{
				WriteLog(LogLevel.Error, "【GetEncryptSK】安全引擎初始化失败" + safeEngine.ErrorCode);
			}
			return result;
		}

		public override string GetDecryptSK(string EnveData)
		{
			return "";
		}

		/// <summary>
		/// caName starts from the CAName setting or a built-in label. An ExtInfo entry named CAName
		/// overrides it, and an EngineURL entry supplies the engine URL.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder js = new StringBuilder();
			string caName = ConfigurationManager.AppSettings["CAName"];
			if (string.IsNullOrEmpty(caName))
			{
				caName = "CFCA-CA签章";
			}
			string engineUrlSetting = "";
			if (ExtInfo != null)
			{
				foreach (string key in ExtInfo.Keys)
				{
					if (key == "EngineURL")
					{
						engineUrlSetting = ExtInfo[key].ToString();
					}
					else if (key == "TimeStampURL")
					{
						ExtInfo[key].ToString();
					}
					else if (key == "CAName")
					{
						caName = ExtInfo[key].ToString();
					}
				}
			}
			// With a custom layout, no configuration script is emitted and the builder comes back
			// empty.
			if (!UseCustomLayOut)
			{
				js.AppendLine("oSignAgent.Property(\"SITypePrior\", \"P7Attach\");");
				js.AppendLine("oSignAgent.Property(\"EngineURL\", \"" + engineUrlSetting + "\"); oSignAgent.Property(\"TimeStampURL\", \"" + caName + "\");");
				js.AppendLine("oSignAgent.Property(\"HashAlgorithm\",\"SHA-256\");");
				js.AppendLine("oSignAgent.Property(\"SignMethod\", \"Seal\");");
				js.AppendLine("oSignAgent.Property(\"Language\",\"CN\");");
				js.AppendLine("oSignAgent.Property(\"onlineValidateMode\", \"DISABLED\");");
			}
			return js;
		}

		public override StringBuilder EpClientObj()
		{
			// The id oSignAgent is the object that the EpClientJS script configures.
			StringBuilder html = new StringBuilder();
			html.AppendLine("<OBJECT id=oSignAgent classid='clsid:568BE076-D9B1-493F-9255-4BE749B8835F'>");
			return html;
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		/// <summary>
		/// Returns Good when the dialog closes with OK, even if no certificate object came back,
		/// and returns null on any other dialog result. Exceptions become an error message.
		/// </summary>
		public override ResultMessage ProcessTBFileRequest(TBFileCAContext tbfileCAContext)
		{
			try
			{
				using QrLoginForm qrLoginForm = new QrLoginForm();
				qrLoginForm.FormBorderStyle = FormBorderStyle.None;
				Dictionary<string, string> qrExt = new Dictionary<string, string>();
				// The ext map replaces any existing qrinfo.ext before the context is handed to the
				// form.
				qrExt.Add("WebServiceUrl", "/services/UnifiedServiceWithZYDH");
				tbfileCAContext.body.qrinfo.ext = qrExt;
				qrLoginForm.StartPosition = FormStartPosition.CenterParent;
				qrLoginForm.SetCaContext(tbfileCAContext);
				if (qrLoginForm.ShowDialog() == DialogResult.OK)
				{
					if (tbfileCAContext.body != null && tbfileCAContext.body.qrinfo != null && tbfileCAContext.body.qrinfo.certobject != null)
					{
						// The certificate text is passed to the X509Certificate2 constructor as
						// UTF-8 bytes.
						signCert = new X509Certificate2(Encoding.UTF8.GetBytes(tbfileCAContext.body.qrinfo.certobject.signcert));
						encryptCert = new X509Certificate2(Encoding.UTF8.GetBytes(tbfileCAContext.body.qrinfo.certobject.decryptcert));
						deviceNumber = tbfileCAContext.body.qrinfo.certobject.devicenum;
						appId = tbfileCAContext.AppId;
						appSecret = tbfileCAContext.AppSecret;
						serviceUrl = string.Format(serviceUrl, tbfileCAContext.mp_serverurl);
					}
					return ResultMessage.Good;
				}
				return null;
			}
			catch (Exception ex)
			{
				return ResultMessage.Error("", ex.Message);
			}
		}

		/// <summary>
		/// Returns the response body, or null after logging when anything fails, including timeouts
		/// past 10 seconds.
		/// </summary>
		private string PostRequest(string url, string param, string contentType = "")
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Method = "POST";
				request.Timeout = 10000;
				// An empty param selects form encoding and anything else selects JSON. A non-empty
				// contentType argument then overrides either choice.
				if (string.IsNullOrEmpty(param))
				{
					request.ContentType = "application/x-www-form-urlencoded";
				}
				else
				{
					request.ContentType = "application/json";
				}
				if (!string.IsNullOrEmpty(contentType))
				{
					request.ContentType = contentType;
				}
				request.ContentLength = Encoding.UTF8.GetBytes(param).Length;
				StreamWriter requestWriter = new StreamWriter(request.GetRequestStream());
				requestWriter.Write(param);
				requestWriter.Flush();
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				string encodingName = response.ContentEncoding;
				// A missing response encoding falls back to UTF-8 for reading the body.
				if (encodingName == null || encodingName.Length < 1)
				{
					encodingName = "UTF-8";
				}
				StreamReader responseReader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encodingName));
				string result = responseReader.ReadToEnd();
				responseReader.Close();
				return result;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Debug, ex.ToString());
				return null;
			}
		}
	}
}
