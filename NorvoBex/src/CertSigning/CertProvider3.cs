/*
 * Supplies a certificate provider for the CommonCA base class that gets the user's certificate,
 * signatures and key material by showing QR codes for a phone to scan, with no local device.
 * RequestQrCode asks the server for a QR image and code. ShowQrAndWait then shows that image in a
 * dialog on its own thread and blocks in PollQrResult until the server reports the scan. The scan
 * result fills certBase64, unitName, certExtInfo and certSerial, or updateResult when signing. The
 * certificate getters start this login flow lazily while certBase64 is empty, so their first call
 * can block on the user. Key encryption and decryption reuse the same dialog and waitingForScan
 * flag but talk to a hosted control instead of the server.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Configuration;
using CaContracts;
using QrCodeViewer3;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using ContentEvents3;
using System.Web;
using AxphEncAndDecAtvLib;
using EpSignature.epsignature.utils;
using NorvoBex;



namespace CertSigning
{
	internal class CertProvider3 : NorvoBex.CommonCA
	{
		public override int CAType()
		{
			return 318;
		}

		public override int CheckPinLevel()
		{
			return 1;
		}

		public override string[] GetProgID()
		{
			return this.progIds;
		}

		/// <summary>
		/// Loads the fixed SDK settings and clears cached certificate data, returning 1, or 0 after
		/// logging if an assignment throws. qrCode, certSerial and updateResult keep their earlier
		/// values.
		/// </summary>
		public override int CAInit(int flag)
		{
			int result;
			try
			{
				this.sdkParam1 = "<SDK_PARAM_1>";
				this.sdkParam2 = "<SDK_PARAM_2>";
				this.sdkParam3 = "<SDK_PARAM_3>";
				this.expId = "<EXP_ID>";
				this.skfCode = "<SKF_CODE>";
				this.expPassword = "<EXP_PASSWORD>";
				this.certExtInfo = "";
				this.reservedValue1 = "";
				this.certBase64 = "";
				this.reservedValue2 = "";
				this.qrImageData = "";
				this.unitName = "";
				result = 1;
			}
			catch (Exception ex)
			{
				base.ShowLog("发生异常:"+ex.Message+Environment.NewLine+"Exception"+ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Drops only deviceHandle. The cached certificate fields stay filled, so later getters
		/// return them without showing a new QR code.
		/// </summary>
		public override void CAClose()
		{
			this.deviceHandle = null;
		}

		public override string GetDeviceNum()
		{
			return "";
		}

		/// <summary>
		/// Ignores pin and certName and runs the login QR flow. Success is judged only by whether
		/// polling filled certBase64, because ShowQrAndWait discards PollQrResult's return value.
		/// </summary>
		public override int CertInit(int flag, string pin, string certName)
		{
			int result;
			try
			{
				if (this.RequestQrCode("login", ""))
				{
					// Cleared first so that a certificate from an earlier login cannot make a
					// cancelled or failed scan look successful.
					this.certBase64 = "";
					this.ShowQrAndWait("login");
					result = string.IsNullOrEmpty(this.certBase64) ? 0 : 1;
				}
				else
				{
					result = 0;
				}
			}
			catch (Exception ex)
			{
				base.ShowLog("证书初始化发生异常:"+ex.Message+Environment.NewLine+"Exception"+ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// The mode picks the endpoint: "login" posts to LoginPath, and "updatepwd" posts to
		/// SignPath with the data to sign as clientId and certExtInfo as type. For any other mode
		/// url stays empty, and SendRequest turns the resulting exception into its error text.
		/// </summary>
		private bool RequestQrCode(string mode = "login", string clientData = "")
		{
			string url = "";
			string password = "";
			if ("login".Equals(mode))
			{
				url = this.BaseUrl + CertProvider3.LoginPath;
			}
			else if ("updatepwd".Equals(mode))
			{
				url = string.Concat(new string[]
				{
					this.BaseUrl,
					CertProvider3.SignPath,
					"?clientId=",
					HttpUtility.UrlEncode(clientData),
					"&type=",
					this.certExtInfo,
					"&pwd=",
					HttpUtility.UrlEncode(password)
				});
			}
			Dictionary<string, string> headers = this.BuildRequestHeaders();
			string response = CertProvider3.SendRequest(url, headers, null, "POST");
			// SendRequest returns error text rather than an empty string when a request fails.
			// That text then fails to parse below, and the exception reaches the caller's catch
			// block.
			if (string.IsNullOrEmpty(response))
			{
				return false;
			}
			JObject responseObject = (JObject)JsonConvert.DeserializeObject(response);
			// The server signals success with result "1". A response without a result key throws
			// here instead of returning false.
			if (!"1".Equals(responseObject["result"].ToString()))
			{
				return false;
			}
			// With two keys, GetJsonValue reads data.img and data.code. The image is what
			// ShowQrDialog displays, and the code identifies this scan when polling.
			this.qrImageData = this.GetJsonValue(response, "data", "img", "", "", "");
			this.qrCode = this.GetJsonValue(response, "data", "code", "", "", "");
			return true;
		}

		/// <summary>
		/// Polls every 2 seconds. Result "1" with resultCode "0" means the scan finished, and true
		/// is returned even if the data payload is missing. Result "1" with resultCode "2" means
		/// still waiting, and the loop continues only while waitingForScan is true. Any other
		/// answer, an empty response or an exception returns false. The finally block aborts
		/// qrThread on every exit path.
		/// </summary>
		private bool PollQrResult(string mode = "login")
		{
			try
			{
				string url = "";
				if ("login".Equals(mode))
				{
					url = this.BaseUrl + CertProvider3.LoginPollPath;
				}
				else if ("updatepwd".Equals(mode))
				{
					url = this.BaseUrl + CertProvider3.SignPollPath;
				}
				Dictionary<string, string> headers = this.BuildRequestHeaders();
				for (;;)
				{
					Thread.Sleep(2000);
					// The request URL is BaseUrl, then the mode's poll path, then VerifyPath, then
					// qrCode, concatenated as they stand with no separators.
					string response = CertProvider3.SendRequest(url + CertProvider3.VerifyPath + this.qrCode, headers, null, "POST");
					if (string.IsNullOrEmpty(response))
					{
						return false;
					}
					Dictionary<string, object> responseData = JsonConvert.DeserializeObject<Dictionary<string, object>>(response);
					if ("1".Equals(responseData["result"].ToString()))
					{
						if ("0".Equals(responseData["resultCode"].ToString()))
						{
							// Closes the QR form as soon as the server reports completion, before
							// the payload is parsed.
							this.CloseQrDialog();
							if (responseData.ContainsKey("data") && !string.IsNullOrEmpty(responseData["data"].ToString()))
							{
								Dictionary<string, object> data = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseData["data"].ToString());
								if (data.ContainsKey("userInfo") && !string.IsNullOrEmpty(data["userInfo"].ToString()))
								{
									// In updatepwd mode the userInfo text is kept raw as JSON.
									// SignData later reads its p7 field.
									if (mode.Equals("updatepwd"))
									{
										this.updateResult = data["userInfo"].ToString();
										return true;
									}
									Dictionary<string, object> userData = JsonConvert.DeserializeObject<Dictionary<string, object>>(data["userInfo"].ToString());
									if (userData.ContainsKey("userdn") && !string.IsNullOrEmpty(userData["userdn"].ToString()))
									{
										// userdn carries the base64 certificate. Other methods
										// treat a non-empty certBase64 as meaning the user is
										// logged in.
										this.certBase64 = userData["userdn"].ToString();
										CertUtils.readBase64Cer(this.certBase64).NotAfter.ToString("yyyy-MM-dd HH:mm:ss");
										// accessToken is itself JSON text. unitName comes from its
										// userInfo field and certExtInfo from its extInfo field. A
										// missing accessToken or md5 key throws, so the method
										// returns false with certBase64 already set.
										this.unitName = this.GetJsonValue(data["accessToken"].ToString(), "userInfo", "", "", "", "");
										this.certExtInfo = this.GetJsonValue(data["accessToken"].ToString(), "extInfo", "", "", "", "");
										this.certSerial = userData["md5"].ToString();
									}
								}
							}
							return true;
						}
						if ("2".Equals(responseData["resultCode"].ToString()) && this.waitingForScan)
						{
							continue;
						}
					}
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				this.qrThread.Abort();
			}
		}

		/// <summary>
		/// Sets waitingForScan before polling starts so the resultCode "2" branch keeps looping. It
		/// then waits in 500 ms steps until any earlier dialog has closed, so only one QR form
		/// exists at a time, and starts the dialog thread. The caller stays blocked until
		/// PollQrResult returns.
		/// </summary>
		private void ShowQrAndWait(string mode = "login")
		{
			this.waitingForScan = true;
			do
			{
				Thread.Sleep(500);
			}
			while (this.qrDialogOpen);
			this.qrPrompt = "请扫码登录EpointCert";
			this.qrThread = new Thread(new ThreadStart(this.ShowQrDialog));
			this.qrThread.Start();
			if (mode.Equals("updatepwd"))
			{
				this.qrPrompt = "请扫码修改密码";
			}
			this.PollQrResult(mode);
		}

		/// <summary>
		/// Setting DialogResult to Cancel ends the modal ShowDialog in ShowQrDialog, and that
		/// method then clears waitingForScan. Any exception is swallowed, including the one thrown
		/// when qrForm is still null.
		/// </summary>
		private void CloseQrDialog()
		{
			try
			{
				this.qrDialogOpen = false;
				this.qrForm.DialogResult = DialogResult.Cancel;
				this.qrThread.Abort();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs on qrThread, where ShowDialog blocks until the form closes, and passes the prompt
		/// to the form through Tag. The finally block resets qrDialogOpen even when the thread is
		/// aborted, which lets ShowQrAndWait's wait loop end.
		/// </summary>
		private void ShowQrDialog()
		{
			this.qrForm = new QrCodeForm(this.qrImageData);
			qrForm.Tag = this.qrPrompt;

			this.qrDialogOpen = true;
			try
			{
				if (this.qrForm.ShowDialog() == DialogResult.Cancel)
				{
					// A cancel, from the user or from CloseQrDialog, clears waitingForScan, which
					// stops the polling loops at their next check.
					this.waitingForScan = false;
				}
			}
			finally
			{
				this.qrDialogOpen = false;
			}
		}

		/// <summary>
		/// Clears waitingForScan in the same way a cancel does, in the shape of a FormClosed
		/// handler.
		/// </summary>
		private void OnQrFormClosed(object sender, FormClosedEventArgs e)
		{
			this.waitingForScan = false;
		}

		/// <summary>
		/// Builds the authentication headers for each request. The timestamp is in milliseconds
		/// since the Unix epoch in UTC, the nonce is a random non-negative int, and the signature
		/// is the lowercase SHA-1 hex of "nonce,secret,timestamp,appId," including the trailing
		/// comma. For example, nonce "42", AppSecret "s", timestamp "1000" and AppId "a" hash the
		/// text "42,s,1000,a,".
		/// </summary>
		public Dictionary<string, string> BuildRequestHeaders()
		{
			DateTime now = DateTime.Now;
			TimeSpan sinceEpoch = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
			string timestamp = Convert.ToInt64(sinceEpoch.TotalMilliseconds).ToString();
			byte[] nonceBytes = new byte[4];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(nonceBytes);
			}
			// Masking with int.MaxValue clears the sign bit, so the bytes for -5 (0xFFFFFFFB)
			// become 2147483643.
			string nonce = (BitConverter.ToInt32(nonceBytes, 0) & int.MaxValue).ToString();
			return new Dictionary<string, string>
			{
				{
					"clientId",
					this.AppId
				},
				{
					"timestamp",
					timestamp
				},
				{
					"nonce",
					nonce
				},
				{
					"appCode",
					this.ClientKey
				},
				{
					"signature",
					CertProvider3.ComputeSha1Hex(nonce + "," + this.AppSecret + "," + timestamp + "," + this.AppId + ",", Encoding.UTF8, "x2")
				}
			};
		}

		/// <summary>
		/// With format "x2" each of SHA-1's 20 bytes becomes two lowercase hex digits, giving 40
		/// characters. On error the method returns a message in place of the hash.
		/// </summary>
		public static string ComputeSha1Hex(string input, Encoding encoding, string format = "x2")
		{
			string result;
			try
			{
				byte[] inputBytes = encoding.GetBytes(input);
				byte[] hash = SHA1.Create().ComputeHash(inputBytes);
				StringBuilder hex = new StringBuilder();
				foreach (byte hashByte in hash)
				{
					hex.Append(hashByte.ToString(format));
				}
				result = hex.ToString();
			}
			catch (Exception ex)
			{
				result = "加密出现错误" + ex.Message;
			}
			return result;
		}

		/// <summary>
		/// Sets fixed headers first and then the caller's headers. It writes a body only when one
		/// is given, and in this class only DataVerify sends one. Any exception comes back as a
		/// message string, never null or empty.
		/// </summary>
		private static string SendRequest(string url, Dictionary<string, string> headers, string body, string method = "POST")
		{
			string result;
			try
			{
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
				webRequest.Method = method;
				webRequest.ContentType = "application/json;charset=utf-8";
				if (method.ToLower() == "get")
				{
					webRequest.ContentType = "application/x-www-form-urlencoded";
				}
				webRequest.Proxy = null;
				webRequest.UserAgent = "AlvorioCert";
				webRequest.Headers.Add("Authorization", "Basic");
				webRequest.Headers.Add("Accept-Language", "zh-CN,zh;q=0.8,en-US;q=0.5,en;q=0.3");
				webRequest.Accept = "application/json, text/javascript, */*";
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> header in headers)
					{
						webRequest.Headers.Add(header.Key, header.Value);
					}
				}
				if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					// ServicePointManager settings are static, so this validation callback and
					// these protocol settings apply to every later request in the process, not
					// just this one.
					ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertProvider3.ValidateServerCertificate);
					webRequest.ProtocolVersion = HttpVersion.Version10;
					ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;
					ServicePointManager.CheckCertificateRevocationList = true;
					ServicePointManager.DefaultConnectionLimit = 100;
					ServicePointManager.Expect100Continue = true;
					// This assignment replaces the Ssl3 value set a few lines above, so TLS 1.0,
					// 1.1 and 1.2 are the protocols in effect.
					ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
				}
				else
				{
					ServicePointManager.ServerCertificateValidationCallback = ((object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) => errors == SslPolicyErrors.None);
					ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
				}
				if (!string.IsNullOrEmpty(body))
				{
					using (StreamWriter requestWriter = new StreamWriter(webRequest.GetRequestStream()))
					{
						requestWriter.Write(body);
						requestWriter.Flush();
						requestWriter.Close();
					}
				}
				using (StreamReader responseReader = new StreamReader(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream()))
				{
					result = responseReader.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				result = "请求发生异常：" + ex.Message + "，请确认ClientID、ClientSecret是否正确，以及请求网络是否正常。";
			}
			return result;
		}

		/// <summary>
		/// Accepts the server certificate only when no SSL policy errors were reported.
		/// </summary>
		private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			return errors == SslPolicyErrors.None;
		}

		/// <summary>
		/// Chooses the depth from which keys are non-empty. With key2 empty it reads one level,
		/// with key3 set it reads three, with key4 set (after key3 is empty) it reads four, and
		/// otherwise it reads two. For example, (r, "data", "img") returns r.data.img. A missing
		/// path throws a NullReferenceException.
		/// </summary>
		private string GetJsonValue(string json, string key, string key2 = "", string key3 = "", string key4 = "", string key5 = "")
		{
			JObject jsonObject = JObject.Parse(json);
			string result;
			if (string.IsNullOrEmpty(key2))
			{
				result = jsonObject[key].ToString();
			}
			else if (!string.IsNullOrEmpty(key3))
			{
				result = jsonObject[key][key2][key3].ToString();
			}
			else if (!string.IsNullOrEmpty(key4))
			{
				result = jsonObject[key][key2][key3][key4].ToString();
			}
			else
			{
				result = jsonObject[key][key2].ToString();
			}
			return result;
		}

		/// <summary>
		/// Logs in through the QR flow if no certificate is cached, then returns certSerial, which
		/// is the md5 value from the server. It is empty if the login did not fill it.
		/// </summary>
		public override string GetCertSN()
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certBase64))
				{
					if (!this.RequestQrCode("login", ""))
					{
						result = "";
						return result;
					}
					this.ShowQrAndWait("login");
				}
				string serial = this.certSerial;
				base.ShowLog("证书序列号:"+serial);
				result = serial;
			}
			catch (Exception ex)
			{
				base.ShowLog("获取证书序列号异常:"+ex.Message +Environment.NewLine+"Exception"+ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns a cached unitName at once. Without one it logs in only when certBase64 is empty,
		/// so a certificate cached with an empty unitName yields "" with no prompt.
		/// </summary>
		public override string GetCertUnitName()
		{
			string result;
			if (!string.IsNullOrEmpty(this.unitName))
			{
				result = this.unitName;
			}
			else
			{
				try
				{
					if (string.IsNullOrEmpty(this.certBase64))
					{
						if (!this.RequestQrCode("login", ""))
						{
							result = "";
							return result;
						}
						this.ShowQrAndWait("login");
					}
					result = this.unitName;
				}
				catch (Exception ex)
				{
					base.ShowLog("获取证书用户项异常:"+ex.Message +Environment.NewLine+"Exception"+ex.StackTrace);
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the certificate's NOTAFTER field through the base class, after a lazy login if
		/// needed.
		/// </summary>
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certBase64))
				{
					if (!this.RequestQrCode("login", ""))
					{
						result = "";
						return result;
					}
					this.ShowQrAndWait("login");
				}
				result = base.GetCertContent(this.certBase64, AlvorioCAType.X509Struct.NOTAFTER);
			}
			catch (Exception ex)
			{
				base.ShowLog("获取证书有效期异常:"+ex.Message +Environment.NewLine+"Exception"+ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertDN(string item)
		{
			return "";
		}

		/// <summary>
		/// Returns the base64 certificate text captured at login.
		/// </summary>
		public override string GetCertConext()
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certBase64))
				{
					if (!this.RequestQrCode("login", ""))
					{
						result = "";
						return result;
					}
					this.ShowQrAndWait("login");
				}
				result = this.certBase64;
			}
			catch (Exception ex)
			{
				base.ShowLog("获取证书内容错误:"+ex.Message +Environment.NewLine+"Exception"+ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The signature is made on the phone. The data travels in the updatepwd QR request, and
		/// the result is the p7 field of the returned userInfo JSON. flag is not read.
		/// </summary>
		public override string SignData(string data, short flag)
		{
			string result;
			try
			{
				// When login gave no extInfo, it is taken from the certificate extension with this
				// OID, read as UTF-8 text. The loop does not break, so the last matching extension
				// wins.
				if (string.IsNullOrEmpty(this.certExtInfo) && !string.IsNullOrEmpty(this.certBase64))
				{
					X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(this.certBase64));
					X509ExtensionEnumerator enumerator = x509Certificate.Extensions.GetEnumerator();
					while (enumerator.MoveNext())
					{
						X509Extension extension = enumerator.Current;
						if (extension.Oid.Value == "1.2.156.10197.1.25")
						{
							this.certExtInfo = Encoding.UTF8.GetString(extension.RawData);
						}
					}
				}
				if (this.RequestQrCode("updatepwd", data))
				{
					// Cleared so that a result from an earlier signing cannot be returned after a
					// cancelled scan.
					this.updateResult = "";
					this.ShowQrAndWait("updatepwd");
					if (!string.IsNullOrEmpty(this.updateResult))
					{
						return this.GetJsonValue(this.updateResult, "p7", "", "", "", "");
					}
					return "";
				}
				result = "";
			}
			catch (Exception ex)
			{
				base.ShowLog("签名发生异常:"+ex.Message +Environment.NewLine+"Exception"+ex.StackTrace+Environment.NewLine+"sign:"+data);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Posts the JSON {type, cert: signature, data} to BaseUrl plus VerifyPath. It returns "1"
		/// only when data.valid's text is exactly "true", and otherwise "0". Error responses are
		/// thrown, logged along with the inputs, and reported as "0".
		/// </summary>
		public override string DataVerify(string data, string signature, string baseCert, short flag, string type, short option1, short option2)
		{
			string result;
			try
			{
				string valid = "0";
				Dictionary<string, object> requestBody = new Dictionary<string, object>();
				string url = this.BaseUrl + CertProvider3.VerifyPath;
				requestBody["type"] = type;
				requestBody["cert"] = signature;
				requestBody["data"] = data;
				Dictionary<string, string> headers = this.BuildRequestHeaders();
				string response = CertProvider3.SendRequest(url, headers, JsonConvert.SerializeObject(requestBody), "POST");
				if (string.IsNullOrEmpty(response))
				{
					throw new Exception("验证请求返回空！");
				}
				Dictionary<string, object> responseData = JsonConvert.DeserializeObject<Dictionary<string, object>>(response);
				if (!"1".Equals(responseData["result"].ToString()))
				{
					throw new Exception(responseData["message"].ToString());
				}
				if (responseData.ContainsKey("data") && !string.IsNullOrEmpty(responseData["data"].ToString()))
				{
					Dictionary<string, object> resultData = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseData["data"].ToString());
					if (resultData.ContainsKey("valid") && !string.IsNullOrEmpty(resultData["valid"].ToString()))
					{
						if ("true".Equals(resultData["valid"].ToString()))
						{
							valid = "1";
						}
					}
				}
				result = valid;
			}
			catch (Exception ex)
			{
				base.ShowLog(string.Concat(new string[]
				{
					"验签发生异常:",
					ex.Message,
					Environment.NewLine,
					"Exception",
					ex.StackTrace,
					Environment.NewLine,
					"data:",
					data,
					Environment.NewLine,
					"p7:",
					signature,
					Environment.NewLine,
					"baseCert:",
					baseCert
				}));
				result = "0";
			}
			return result;
		}

		public override string DataVerifyOnServer(string data, string signature, string baseCert)
		{
			string result;
			try
			{
				result = "0";
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "验签发生异常:"+ex.Message+Environment.NewLine+"Exception"+ex.StackTrace);
				result = "0";
			}
			return result;
		}

		/// <summary>
		/// Returns the same certificate as GetCertConext, since no separate encryption certificate
		/// is held.
		/// </summary>
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certBase64))
				{
					if (!this.RequestQrCode("login", ""))
					{
						result = "";
						return result;
					}
					this.ShowQrAndWait("login");
				}
				result = this.certBase64;
			}
			catch (Exception ex)
			{
				base.ShowLog("获取加密证书发生异常:"+ex.Message+Environment.NewLine+"Exception"+ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Places the control in a Form's control collection between BeginInit and EndInit before
		/// calling it. It gets a QR image and code from SOF_GetQR, and proceeds only if the first
		/// SOF_GetEncKeyResult call returns 0. It then shows the dialog and polls every 200 ms
		/// until outData is non-empty or the user cancels, so a cancel returns "".
		/// </summary>
		public override string GetEncryptSK(string data, string cert)
		{
			string keyType = "1";
			string outData = "";
			AxphEncAndDecAtv encDecControl = null;
			Form form = null;
			base.ShowLog("进入GetEncryptSK");
			string result;
			try
			{
				encDecControl = new AxphEncAndDecAtv();
				Form hostForm = new Form();
				((ISupportInitialize)encDecControl).BeginInit();
				hostForm.Controls.Add(encDecControl);
				((ISupportInitialize)encDecControl).EndInit();
				int qrResult = encDecControl.SOF_GetQR(this.expId, this.skfCode, keyType, this.unitName, this.certExtInfo, 3301, 1, data, this.expPassword, 16443);
				if (qrResult == 0)
				{
					this.qrImageData = encDecControl.outImageData;
					this.qrCode = encDecControl.outData;
				}
				else
				{
					base.ShowLog("SOF_GetQR ret=" + qrResult.ToString());
					result = "";
					return result;
				}
				this.qrPrompt = "请扫描二维码进行下一步操作";
				int keyResult = encDecControl.SOF_GetEncKeyResult(this.expId, this.skfCode, keyType, this.qrCode, data, this.expPassword, 16443);
				if (keyResult == 0)
				{
					this.qrThread = new Thread(new ThreadStart(this.ShowQrDialog));
					this.qrThread.Start();
					// Set after the dialog thread starts. A cancel in ShowQrDialog clears the flag
					// and ends the loop below.
					this.waitingForScan = true;
					outData = encDecControl.outData;
					do
					{
						keyResult = encDecControl.SOF_GetEncKeyResult(this.expId, this.skfCode, keyType, this.qrCode, data, this.expPassword, 16443);
						outData = encDecControl.outData;
						Thread.Sleep(200);
					}
					while (string.IsNullOrEmpty(outData) && this.waitingForScan);
					// Aborting the dialog thread removes the QR form once a result has arrived or
					// the wait has ended.
					this.qrThread.Abort();
					return outData;
				}
				base.ShowLog("SOF_GetEncKeyResult ret=" + keyResult.ToString());
				result = "";
			}
			catch (Exception ex)
			{
				base.ShowLog("获取加密的SK发生异常:"+ex.Message+Environment.NewLine+"Exception"+ex.StackTrace);
				result = "";
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				if (encDecControl != null)
				{
					encDecControl.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Works like GetEncryptSK but first requires unitName, logging in if it is empty. It
		/// passes an empty key type and a different operation number to SOF_GetQR and polls
		/// SOF_GetDecKeyResult.
		/// </summary>
		public override string GetDecryptSK(string data)
		{
			string outData = "";
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.unitName))
				{
					if (!this.RequestQrCode("login", ""))
					{
						result = "";
						return result;
					}
					this.ShowQrAndWait("login");
				}
				AxphEncAndDecAtv encDecControl = new AxphEncAndDecAtv();
				Form form = new Form();
				((ISupportInitialize)encDecControl).BeginInit();
				form.Controls.Add(encDecControl);
				((ISupportInitialize)encDecControl).EndInit();
				int qrResult = encDecControl.SOF_GetQR(this.expId, this.skfCode, "", this.unitName, this.certExtInfo, 3302, 1, data, this.expPassword, 16443);
				if (qrResult == 0)
				{
					this.qrImageData = encDecControl.outImageData;
					this.qrCode = encDecControl.outData;
				}
				else
				{
					base.ShowLog("SOF_GetQR ret=" + qrResult.ToString());
					result = "";
					return result;
				}
				this.qrPrompt = "请扫描二维码进行下一步操作";
				int keyResult = encDecControl.SOF_GetDecKeyResult(this.expId, this.skfCode, this.qrCode, data, this.expPassword, 16443);
				if (keyResult == 0)
				{
					this.qrThread = new Thread(new ThreadStart(this.ShowQrDialog));
					this.qrThread.Start();
					this.waitingForScan = true;
					outData = encDecControl.outData;
					do
					{
						keyResult = encDecControl.SOF_GetDecKeyResult(this.expId, this.skfCode, this.qrCode, data, this.expPassword, 16443);
						outData = encDecControl.outData;
						Thread.Sleep(200);
					}
					while (string.IsNullOrEmpty(outData) && this.waitingForScan);
					this.qrThread.Abort();
					result = outData;
				}
				else
				{
					base.ShowLog("SOF_GetDecKeyResult ret=" + keyResult.ToString());
					result = "";
				}
			}
			catch (Exception ex)
			{
				base.ShowLog("获取解密SK发生异常:"+ex.Message +Environment.NewLine+"Exception"+ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Overrides the SDK settings with the ExpID, SKFCode and ExpPass app settings, which are
		/// null when those keys are absent. It emits the object-tag script only when
		/// UseCustomLayOut is false and otherwise returns an empty builder.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			this.expId = ConfigurationManager.AppSettings["ExpID"];
			this.skfCode = ConfigurationManager.AppSettings["SKFCode"];
			this.expPassword = ConfigurationManager.AppSettings["ExpPass"];
			StringBuilder script = new StringBuilder();
			string.IsNullOrEmpty(ConfigurationManager.AppSettings["UseLibQRCode"]);
			string certSN = "";
			if (base.ExtInfo != null)
			{
				foreach (string key in base.ExtInfo.Keys)
				{
					if (key == "certSN")
					{
						certSN = base.ExtInfo[key].ToString();
					}
					else if (key == "useType")
					{
						base.ExtInfo[key].ToString();
					}
				}
			}
			if (!base.UseCustomLayOut)
			{
				script.AppendLine("<script type=\"text/javascript\" language=\"JScript\">");
				script.AppendLine("var output=document.getElementById('norvoBex_JS');");
				script.AppendLine("output.innerText='<object id=axph classid=\"clsid:DDDDDEE5-DB91-424F-A211-E783DB2565BA\" codebase=\"SKFAPIAtv4.cab#version=9,1,4,3\" VIEWASTEXT></object>'+");
				// certSN from ExtInfo becomes the first part of the plugin version, so "5"
				// produces "version=5,0,0,1".
				script.AppendLine("    '<object id=EpClient classid=\"clsid:68FF50D0-C947-41C0-ACD4-25ED8308F79D\" codebase=\"AlvorioCertPlugin.cab#version=" + certSN + ",0,0,1\" VIEWASTEXT></object>';");
				script.AppendLine("</script>");
			}
			return script;
		}

		public override StringBuilder EpClientObj()
		{
			return new StringBuilder();
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			return "alvorioSDKCert";
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		public override int CheckUserPin(string pin)
		{
			return 1;
		}

		public override int GetCerType()
		{
			return 1;
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		/// <summary>
		/// Fixed algorithm identifiers, returned unchanged for every call.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{
					"SignType",
					"B401"
				},
				{
					"EncType",
					"B301"
				},
				{
					"HashAlgorithm",
					"1.2.156.10197.1.401"
				}
			};
		}

		public override bool IsNeedCheckCertEncrypt()
		{
			return false;
		}

		/// <summary>
		/// lastEventValue is static, so all instances share the last value received.
		/// </summary>
		public void SetLastEventValue(string value)
		{
			CertProvider3.lastEventValue = value;
		}

		/// <summary>
		/// The cast yields null for any other EventArgs type, and GetContent then throws a
		/// NullReferenceException.
		/// </summary>
		internal void OnSignEventReceived(object sender, EventArgs e)
		{
			ContentEventArgs contentArgs = e as ContentEventArgs;
			this.SetLastEventValue(contentArgs.GetContent());
		}

		public override bool IsNeedCheckGetCertSN()
		{
			return false;
		}

		/// <summary>
		/// Sets the server endpoint and credentials. The SDK fields stay empty until CAInit or
		/// EpClientJS fills them.
		/// </summary>
		public CertProvider3()
		{
			this.progIds = new string[]
			{
				"Alvorio_WebPCSign_NetPKI_zypsjdsc"
			};
			this.BaseUrl = "http://sdkcert.vendor.example/cert";
			this.AppId = "<APP_ID>";
			this.AppSecret = "<APP_SECRET>";
			this.ClientKey = "<APP_CODE>";
			this.sdkParam1 = "";
			this.sdkParam2 = "";
			this.sdkParam3 = "";
			this.expId = "";
			this.skfCode = "";
			this.expPassword = "";
			this.certExtInfo = "";
			this.reservedValue1 = "";
			this.certBase64 = "";
			this.reservedValue2 = "";
			this.qrImageData = "";
			this.qrCode = "";
			this.unitName = "";
			this.updateResult = "";
			this.certSerial = "";
			this.qrPrompt = "请使用手机签署";
		}

		/// <summary>
		/// These paths are appended to BaseUrl exactly as written, including any trailing spaces.
		/// </summary>
		static CertProvider3()
		{
			LoginPath = "?act=of-genMobileCodeQR ";
			LoginPollPath = "?act=of-genLoginQR ";
			SignPath = "/of-genMobileCodeQR ";
			SignPollPath = "?act=of-genUpdatePasswdQR";
			VerifyPath = "?act=of-verify";

			CertProvider3.lastEventValue = "";
		}

		/// <summary>
		/// Returned as-is by GetProgID.
		/// </summary>
		private string[] progIds;

		public static string LoginPath;

		public static string LoginPollPath;

		public static string SignPath;

		public static string SignPollPath;

		public static string VerifyPath;

		public string BaseUrl;
		public string AppId;
		public string AppSecret;

		public string ClientKey;

		private string sdkParam1;

		private string sdkParam2;

		private string sdkParam3;

		private string expId;

		private string skfCode;

		private string expPassword;

		/// <summary>
		/// Set by the dialog thread while the QR form is shown and read by ShowQrAndWait before it
		/// opens a new one.
		/// </summary>
		private bool qrDialogOpen;

		private object deviceHandle;

		private string certExtInfo;

		private string reservedValue1;

		/// <summary>
		/// Whether this is empty decides if the certificate getters start a QR login.
		/// </summary>
		private string certBase64;

		private string reservedValue2;

		/// <summary>
		/// Base64 QR image shown by ShowQrDialog, filled from the server or from the hosted
		/// control.
		/// </summary>
		private string qrImageData;

		/// <summary>
		/// Identifies the current scan. It is appended to the poll URL or passed back to the
		/// control.
		/// </summary>
		private string qrCode;

		private static string lastEventValue;

		private string unitName;

		/// <summary>
		/// Raw userInfo JSON from a signing scan, read by SignData for p7.
		/// </summary>
		private string updateResult;

		private string certSerial;

		private string qrPrompt;

		private X509Certificate2 certificate;

		/// <summary>
		/// Runs ShowQrDialog. It is replaced for each dialog and aborted when a wait ends.
		/// </summary>
		private Thread qrThread;

		/// <summary>
		/// Shared between the dialog thread and the polling loops. It is true while a scan is
		/// awaited and cleared when the dialog is cancelled.
		/// </summary>
		private bool waitingForScan;

		private QrCodeForm qrForm;
	}
}
