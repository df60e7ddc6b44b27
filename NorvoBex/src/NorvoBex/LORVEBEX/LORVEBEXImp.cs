/*
 * Wraps a USB key driver, exposed as an ActiveX control, behind the shared CommonCA contract so
 * the host can read certificates, sign, verify, encrypt and decrypt; it also emits the browser
 * JavaScript that does the same work inside a page. CAInit must run first: it creates the control
 * on a Form that is never shown and opens a session without a PIN. CertInit then caches the
 * signing and encryption certificates that the getters, GetEncryptSK and GetUnitOrgNum read.
 * Signing and decryption go through checkPin, which picks a PIN and verifies it by opening a PIN
 * session. CAClose drops the control and clears every cached certificate and PIN.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;

namespace NorvoBex.LORVEBEX
{
	/// <summary>
	/// Fields at the end of the class hold the per-instance state: the cached certificates, the
	/// device selectors passed with every PIN session, and three PIN strings that checkPin, SetPin
	/// and CAClose share.
	/// </summary>
	internal class LORVEBEXImp : CommonCA
	{
		/// <summary>
		/// Created lazily by CAInit or DataVerify and set to null by CAClose; every member that
		/// uses it without a null check throws NullReferenceException after CAClose, which most of
		/// them catch and turn into an empty or failure result.
		/// </summary>
		private AxSAFEENGINECOMLib.AxSafeEngineCtl axSafeEngineCtl1;

		public override int CAType()
		{
			return 261;
		}

		/// <summary>
		/// Opens a session on the configured device with the given PIN and reports success only
		/// when the control's ErrorCode is 0. The PIN session is left open afterwards, which is
		/// what lets SignData and GetDecryptSK use the key right after checkPin.
		/// </summary>
		public bool VariyPassword(string userpin)
		{
			this.axSafeEngineCtl1.ESE_InitialSession(this.devtype, this.devparam, userpin, 0, 2, "", "");
			bool result;
			if (this.axSafeEngineCtl1.ErrorCode == 0)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Settles which PIN to use, verifies it against the key and leaves this.pin holding a
		/// verified PIN on true or an empty string on false. Order of sources: a non-empty qzpin
		/// from SetPin overwrites the cached pin; if the pin is still empty and the process path
		/// contains DetectionTool2.exe, the copy stored in the registry for this device is used; if
		/// there is still no usable PIN or it fails verification, a frmPassWord dialog asks for
		/// one.
		/// </summary>
		public bool checkPin()
		{
			bool result;
			try
			{
				string value = "";
				if (this.qzpin != "")
				{
					this.pin = this.qzpin;
				}
				// GetUserPin returns an empty string when nothing is stored or reading fails, so
				// this branch can leave pin empty and fall through to the dialog below.
				if (this.pin == "" && Application.ExecutablePath.Contains("DetectionTool2.exe"))
				{
					value = LORVEBEXImp.GetUserPin(this.GetDeviceNum());
					this.pin = value;
				}
				if (this.pin != "" && this.pin != null)
				{
					// A cached PIN that no longer verifies, for example after another key was
					// plugged in, leads to one dialog prompt; the user gets a single try before
					// false is returned.
					if (!this.VariyPassword(this.pin))
					{
						frmPassWord frmPassWord = new frmPassWord();
						frmPassWord.ShowDialog();
						value = frmPassWord.passText;
						// The dialog reports cancellation through its exit field, checked before
						// the text so a cancelled dialog never shows an error box.
						if (frmPassWord.exit == "exit")
						{
							this.pin = "";
							result = false;
						}
						else if (value == "")
						{
							this.pin = "";
							MessageBox.Show("Ukey密码不能为空！");
							result = false;
						}
						else if (this.VariyPassword(value))
						{
							this.pin = value;
							result = true;
						}
						else
						{
							this.pin = "";
							MessageBox.Show("Ukey密码输入错误！");
							result = false;
						}
					}
					else
					{
						result = true;
					}
				}
				else
				{
					// Same dialog handling as the branch above, reached when no PIN was available
					// at all.
					frmPassWord frmPassWord2 = new frmPassWord();
					frmPassWord2.ShowDialog();
					value = frmPassWord2.passText;
					if (frmPassWord2.exit == "exit")
					{
						this.pin = "";
						result = false;
					}
					else if (value == "")
					{
						this.pin = "";
						MessageBox.Show("Ukey密码不能为空！");
						result = false;
					}
					else if (this.VariyPassword(value))
					{
						this.pin = value;
						result = true;
					}
					else
					{
						this.pin = "";
						MessageBox.Show("Ukey密码输入错误！");
						result = false;
					}
				}
			}
			catch (Exception)
			{
				this.pin = "";
				result = false;
			}
			return result;
		}

		public override string[] GetProgID()
		{
			return this.ProgIDS;
		}

		/// <summary>
		/// Returns 1 when a PIN-less session opens (ErrorCode 0) and 0 otherwise or on an
		/// exception, which is logged. The CAType argument is not read.
		/// </summary>
		public override int CAInit(int CAType)
		{
			int result;
			try
			{
				// The seal PIN and its flag are reset on each init, so a SetPin call must come
				// after CAInit to take effect in checkPin.
				this.qzpinflag = "";
				this.qzpin = "";
				// Only when the host executable path contains iWebNet.exe is the cached PIN
				// dropped here; other hosts keep a PIN verified before a re-init.
				if (Application.ExecutablePath.Contains("iWebNet.exe"))
				{
					this.pin = "";
				}
				// The ActiveX control is sited on a new Form between BeginInit and EndInit so it
				// has a container; the Form is never shown. An existing control is reused, so
				// repeated CAInit calls only reopen the session.
				if (this.axSafeEngineCtl1 == null)
				{
					this.axSafeEngineCtl1 = new AxSAFEENGINECOMLib.AxSafeEngineCtl();
					Form form = new Form();
					this.axSafeEngineCtl1.BeginInit();
					form.Controls.Add(this.axSafeEngineCtl1);
					this.axSafeEngineCtl1.EndInit();
				}
				this.axSafeEngineCtl1.ESE_InitialSession(2, "", "", 0, 2, "", "");
				if (this.axSafeEngineCtl1.ErrorCode == 0)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX驱动初始化异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Only drops the reference to the control and clears state; any later call that uses
		/// axSafeEngineCtl1 needs CAInit again, except DataVerify, which recreates the control
		/// itself.
		/// </summary>
		public override void CAClose()
		{
			this.axSafeEngineCtl1 = null;
			this.certBase64 = "";
			this.enccertBase64 = "";
			this.qzpinflag = "";
			this.qzpin = "";
			this.pin = "";
		}

		/// <summary>
		/// Expects ESE_ListCertInPlugDevice(3) to return a JSON array of two objects, each with a
		/// cert member: the first is cached as the signing certificate and the second as the
		/// encryption certificate. CertType and the two string arguments are not read.
		/// </summary>
		public override int CertInit(int CertType, string szSignCert, string szEncCert)
		{
			int result;
			try
			{
				string certList = this.axSafeEngineCtl1.ESE_ListCertInPlugDevice(3);
				// Brackets become spaces rather than being removed, so the string keeps its
				// length. Example: "[{a},{b}]" becomes " {a},{b} ".
				certList = certList.Replace('[', ' ').Replace(']', ' ');
				// Cuts up to the first "},{" and restores the closing brace, giving " {a}" in the
				// example. If the separator is missing, IndexOf returns -1, Substring throws, and
				// the method logs and returns 0.
				string certJson = certList.Substring(0, certList.IndexOf("},{")) + "}";
				JObject certEntry = (JObject)JsonConvert.DeserializeObject(certJson);
				this.certBase64 = certEntry["cert"].ToString();
				// Starts two characters past the separator's index, at the second object's opening
				// brace, and takes the rest minus the first object and two more characters. In the
				// example the length is 9, the first part has 4 characters and the start is 4, so
				// 3 characters are taken: "{b}", leaving out the trailing space.
				certJson = certList.Substring(certList.IndexOf("},{") + 2, certList.Length - certJson.Length - 2);
				certEntry = (JObject)JsonConvert.DeserializeObject(certJson);
				this.enccertBase64 = certEntry["cert"].ToString();
				// ErrorCode is read only after both certificates were parsed, so a parse failure
				// is reported through the exception path first.
				if (this.axSafeEngineCtl1.ErrorCode == 0)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX证书初始化异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Asks the control for certificate detail selector 2 of the cached signing certificate; an
		/// empty certBase64 (CertInit not run) goes to the control as is.
		/// </summary>
		public override string GetCertSN()
		{
			string result;
			try
			{
				result = this.axSafeEngineCtl1.ESE_GetCertDetail(this.certBase64, 2);
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取序列号异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertUnitName()
		{
			string result;
			try
			{
				// Same lookup as GetCertSN with detail selector 17.
				result = this.axSafeEngineCtl1.ESE_GetCertDetail(this.certBase64, 17);
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取单位名称异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertValidDate()
		{
			string result;
			try
			{
				// Keeps the first eight characters of detail selector 12 and inserts dashes after
				// the fourth and sixth. Example: "abcdefgh..." yields "abcd-ef-gh". A value
				// shorter than eight characters makes Substring throw, which is logged and returns
				// an empty string.
				string validDate = this.axSafeEngineCtl1.ESE_GetCertDetail(this.certBase64, 12).Substring(0, 8);
				string year = validDate.Substring(0, 4) + "-";
				string month = validDate.Substring(4, 2) + "-";
				string day = validDate.Substring(6, 2);
				result = year + month + day;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// WhichDN is not read; the result is always detail selector 8 of the signing certificate.
		/// </summary>
		public override string GetCertDN(string WhichDN)
		{
			string result;
			try
			{
				result = this.axSafeEngineCtl1.ESE_GetCertDetail(this.certBase64, 8);
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetPin()
		{
			return this.qzpin + "@@" + this.qzpinflag;
		}

		/// <summary>
		/// Stored values are used by checkPin, where a non-empty pwd replaces the cached PIN, and
		/// are cleared by CAInit and CAClose.
		/// </summary>
		public override void SetPin(string pwd, string flag)
		{
			this.qzpin = pwd;
			this.qzpinflag = flag;
		}

		/// <summary>
		/// Returns the signing certificate cached by CertInit, or an empty string if CertInit has
		/// not run or CAClose cleared it.
		/// </summary>
		public override string GetCertConext()
		{
			string result;
			try
			{
				result = this.certBase64;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns the signature string, or an empty string when checkPin fails or the control
		/// throws. nDigest is not read; the algorithm identifier is fixed.
		/// </summary>
		public override string SignData(string strData, short nDigest)
		{
			string result;
			try
			{
				if (!this.checkPin())
				{
					result = "";
				}
				else
				{
					string signature = this.axSafeEngineCtl1.ESE_SignData(strData, "1.2.156.10197.1.501");
					// Clearing the PIN session and reopening one without a PIN restores the state
					// CAInit set up, so the key is not left unlocked between calls; the next
					// signature goes through checkPin again.
					this.axSafeEngineCtl1.ESE_ClearSession();
					this.axSafeEngineCtl1.ESE_InitialSession(2, "", "", 0, 2, "", "");
					result = signature;
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX签名异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns the string "1" when the control accepts the signature (ErrorCode 0) and "0"
		/// otherwise. Only the data, certificate and signature arguments are used; nDigest,
		/// strAddress, intPort and intSerVerify are not read.
		/// </summary>
		public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
		{
			string result;
			try
			{
				// Verification needs no PIN, so this path builds the control and opens a PIN-less
				// session on its own, letting verification work without CAInit or after CAClose. A
				// failed session open returns "0" at once.
				if (this.axSafeEngineCtl1 == null)
				{
					this.axSafeEngineCtl1 = new AxSAFEENGINECOMLib.AxSafeEngineCtl();
					Form form = new Form();
					this.axSafeEngineCtl1.BeginInit();
					form.Controls.Add(this.axSafeEngineCtl1);
					this.axSafeEngineCtl1.EndInit();
					this.axSafeEngineCtl1.ESE_InitialSession(2, "", "", 0, 2, "", "");
					if (this.axSafeEngineCtl1.ErrorCode != 0)
					{
						return "0";
					}
				}
				this.axSafeEngineCtl1.ESE_VerifySignData(strOrgData, "1.2.156.10197.1.501", StrDs, strCer);
				if (this.axSafeEngineCtl1.ErrorCode == 0)
				{
					result = "1";
				}
				else
				{
					result = "0";
				}
			}
			catch (Exception ex)
			{
				// The log entry includes the original data, certificate and signature, so large
				// inputs produce large log lines.
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX验签异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
				result = "0";
			}
			return result;
		}

		/// <summary>
		/// Posts the certificate, data and signature as a URL-encoded form to the address in the
		/// CAVerifyURL app setting and maps the JSON reply: a code of "0" returns "0", any other
		/// code returns "1". Failures of any kind return "1" as well, including a null reply from
		/// HttpPost, because JObject.Parse(null) throws.
		/// </summary>
		public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
		{
			string result;
			try
			{
				this.caverifyurl = ConfigurationManager.AppSettings["CAVerifyURL"];
				// The app code and password fall back to fixed defaults when the settings are
				// missing or empty; they are not URL-encoded, unlike the three values below.
				this.caverifyappcode = (string.IsNullOrEmpty(ConfigurationManager.AppSettings["CAVerifyappCode"]) ? "YOUR_APP_CODE" : ConfigurationManager.AppSettings["CAVerifyappCode"]);
				this.caverifyapppwd = (string.IsNullOrEmpty(ConfigurationManager.AppSettings["CAVerifyappPwd"]) ? "YOUR_APP_PASSWORD" : ConfigurationManager.AppSettings["CAVerifyappPwd"]);
				// Base64 text can hold '+', '/' and '='; encoding them keeps the form body from
				// being split or altered on those characters.
				Cer = HttpUtility.UrlEncode(Cer, Encoding.UTF8);
				OrgDate = HttpUtility.UrlEncode(OrgDate, Encoding.UTF8);
				Ds = HttpUtility.UrlEncode(Ds, Encoding.UTF8);
				string postDataStr = "appCode=" + this.caverifyappcode + "&appPwd=" + this.caverifyapppwd + "&cert=" + Cer + "&signAlg=SM3withSM2&data=" + OrgDate + "&signData=" + Ds;
				JObject responseJson = JObject.Parse(this.HttpPost(this.caverifyurl, postDataStr, "application/x-www-form-urlencoded;charset=UTF-8"));
				if (responseJson["code"].ToString() == "0")
				{
					result = "0";
				}
				else
				{
					result = "1";
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "RALMEREN服务器验签异常：" + ex.Message + Environment.NewLine + "RALMEREN错误堆栈为：" + ex.StackTrace);
				result = "1";
			}
			return result;
		}

		/// <summary>
		/// Returns the encryption certificate cached by CertInit, or an empty string before
		/// CertInit or after CAClose.
		/// </summary>
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				result = this.enccertBase64;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Creates a digital envelope for strData with the control. When strCertPath names an
		/// existing file, that file's certificate is the recipient; otherwise the encryption
		/// certificate cached from the key is used. No PIN check is made, since only the public
		/// certificate is needed.
		/// </summary>
		public override string GetEncryptSK(string strData, string strCertPath)
		{
			string result = "";
			if (File.Exists(strCertPath))
			{
				try
				{
					this.ShowLog("\tLORVEBEX使用软证书加密");
					// Strips the PEM header and footer and all CR and LF characters, leaving only
					// the base64 body that the control accepts. A file without those markers
					// passes through with just its line breaks removed.
					string certText = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
					certText = certText.Replace("\r", "");
					certText = certText.Replace("\n", "");
					result = this.axSafeEngineCtl1.ESE_Envelope_SM2(strData, "1.2.156.10197.1.104", "1.2.156.10197.1.301.3", certText);
				}
				catch (Exception ex)
				{
					this.WriteLog(CABase.LogLevel.Error, "LORVEBEX证书公钥加密异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				try
				{
					this.ShowLog("\tLORVEBEX使用CA锁加密");
					result = this.axSafeEngineCtl1.ESE_Envelope_SM2(strData, "1.2.156.10197.1.104", "1.2.156.10197.1.301.3", this.enccertBase64);
				}
				catch (Exception ex2)
				{
					this.WriteLog(CABase.LogLevel.Error, "LORVEBEX读Key加密异常：" + ex2.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Opens the envelope with the key after checkPin succeeds; returns an empty string when
		/// checkPin fails or the control throws. The PIN session opened by checkPin stays open
		/// after this call.
		/// </summary>
		public override string GetDecryptSK(string strData)
		{
			string result;
			try
			{
				if (!this.checkPin())
				{
					result = "";
				}
				else
				{
					result = this.axSafeEngineCtl1.ESE_DecodeEnvelope_SM2(strData);
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX数据解密异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Builds the JavaScript the page uses for key operations. Every EpCaObj method branches on
		/// the page-global isIE: 1 when the browser exposes ActiveXObject, which drives the
		/// SafeEngineCtl object emitted by EpClientObj; 2 otherwise, which uses the promise-based
		/// UkJsBridge from the scripts added by EpClientJS4JS. Methods ending in Async call IsIE
		/// themselves except QianZhangInfoAsync; most synchronous ones read isIE as left by an
		/// earlier call such as InitClientCert.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string pwdPageUrl = "";
			// Without a current HTTP request the dialog URL stays empty, so the password windows
			// opened by CheckPin2 and CheckPin4 get an empty address.
			if (HttpContext.Current != null)
			{
				// The current millisecond (0 to 999) is appended as id, so the URL often differs
				// between generated scripts.
				pwdPageUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
			}
			script.AppendLine("var certBase64 = '';var enccertBase64 = '';var pin = '';var device = '';");
			// The page-side devtype 0x10029 is the same number as the devtype field, 65577, and
			// devparam matches the field as well.
			script.AppendLine("var devtype = 0x10029;var devparam = 'usb1';");
			string str2 = "new EpCaObj(false);func({qrstatus: \"02\"});";
			string str3 = "var caobj = new EpCaObj(false); var signeddata = caobj.SignData(org);var signcert = caobj.SignCert();var devicenum =caobj.DeviceNum();var decryptcert = caobj.EncCert();var qrinfo = {certobject:{signcert:signcert ,devicenum:devicenum ,decryptcert:decryptcert },ext:{identytype:\"1\" },signatureobjects:[ {org:org ,signed:signeddata } ]};func({qrstatus: \"02\",qrinfo: qrinfo});";
			string str4 = "var caobj = new EpCaObj(false); var signeddata = caobj.SignData(org);func(signeddata);";
			string str5 = "var caobj = new EpCaObj(true);var rtn = caobj.VerifyData(OrgData, SingCerInfo, SinInfo);if(rtn==1) func(1); else func(0);";
			string str6 = "var caobj = new EpCaObj(false); var encdata = caobj.Encrypt(org);func(encdata);";
			string str7 = "var caobj = new EpCaObj(true); var decryptobjects_ = new Array();var decryptlist ='';if (typeof org == 'string') {decryptlist = caobj.Decrypt(org);decryptobjects_.push(decryptlist);}else{ for(var i=0;i<org.length;i++){decryptlist = caobj.Decrypt(org[i].encryed);var _decryptlist = {result: decryptlist};decryptobjects_.push(_decryptlist);} }   func(decryptobjects_);";
			// Seal lookup through the ActiveX control: read the signing certificate's detail 2,
			// post it to get a random value, unlock the key with the page-global pin, sign that
			// value, restore the PIN-less session, then post the signature to fetch the seal list.
			// The list is flattened as "n-name@@@data" joined by "|||"; two seals A and B give
			// "1-A@@@dataA|||2-B@@@dataB".
			string str8 = "$$('SafeEngineCtl').ESE_InitialSession(2,'', '', 0, 2, '', '');var sInfo =  $$('SafeEngineCtl').ESE_ListCertInPlugDevice(3);var myArr = eval('('+sInfo+')');certBase64 = myArr[0].cert; var signcertSn = $$('SafeEngineCtl').ESE_GetCertDetail(certBase64, 2);$.ajax({async:false,type: 'post',url:'https://203.0.113.10:80/seal-api//v3/open/seal/random',contentType:'application/json',data:JSON.stringify({ \"certSn\":signcertSn }),dataType:'json',success:function(result){var randomId = result.result; $$('SafeEngineCtl').ESE_InitialSession(devtype,devparam, pin, 0, 2, '', '');if($$('SafeEngineCtl').ErrorCode!=0){ pin = '';alert('密码输入错误！');return; } var signeddata = $$('SafeEngineCtl').ESE_SignData(randomId,'1.2.156.10197.1.501'); $$('SafeEngineCtl').ESE_ClearSession();$$('SafeEngineCtl').ESE_InitialSession(2,'', '', 0, 2, '', ''); $.ajax({async:false,type: 'post',url:'https://203.0.113.10:80/seal-api//v3/open/seal/detail',contentType:'application/json',data:JSON.stringify({ \"certSn\":signcertSn,\"sign\":signeddata,\"cert\":certBase64 }),dataType:'json',success:function(result){ var qzxx = '';for(var i=0;i<result.result.length;i++){if(i==0) qzxx = '1-' + result.result[i].sealName + '@@@' + result.result[i].sealData;else qzxx += '|||'+parseInt(i+1)+'-' + result.result[i].sealName + '@@@' + result.result[i].sealData;}func(qzxx);},error:function(err){alert('获取章信息失败！');} });},error:function(err){alert('获取随机数失败！');} });";
			// Same certificate caching as CertInit on the server side, but parsing the array with
			// eval and taking index 0 as the signing and index 1 as the encryption certificate.
			string str9 = " $$('SafeEngineCtl').ESE_InitialSession(2,'', '', 0, 2, '', '');var sInfo =  $$('SafeEngineCtl').ESE_ListCertInPlugDevice(3);var myArr = eval('('+sInfo+')');certBase64 = myArr[0].cert;enccertBase64 = myArr[1].cert; ";
			string str10 = "  var rtn = $$('SafeEngineCtl').ESE_GetCertDetail(certBase64, 2);$$('[PID]SN').value=rtn;return rtn;";
			string str11 = "var rtn = $$('SafeEngineCtl').ESE_GetCertDetail(certBase64, 17);  $$('[PID]CN').value=rtn; return rtn;";
			string str12 = " var rtn = certBase64; $$('[PID]PublicKey').value=rtn; return rtn; ";
			string str13 = " var rtn = enccertBase64; $$('[PID]EPublicKey').value=rtn; return rtn;";
			string str14 = " var rtn = $$('SafeEngineCtl').GetDeviceSerialNumber(devtype,devparam);  $$('[PID]DeviceNum').value=rtn; return rtn; ";
			string str15 = " var rtn = ''; $$('[PID]CK').value=rtn; return rtn;";
			string str16 = " var rtn = $$('SafeEngineCtl').ESE_GetCertDetail(certBase64, 12).substring(0,8);var year = rtn.substring(0,4)+'-';var month = rtn.substring(4,6)+'-';var day = rtn.substring(6,8); rtn = year+month+day; $$('[PID]YXQ').value=rtn; return rtn; ";
			string str17 = "var rtn = ''; $$('[PID]QZ').value=rtn; return rtn;";
			// Tracks the device number: the first call records it, and a different key clears pin
			// so the old PIN is never tried on another device. A cached PIN is tried with
			// CheckPin1 and, on failure, CheckPin2 prompts; if the prompt fails, an empty string
			// is returned before signing.
			string str18 = "$$('[PID]OrgData').value=OrgData; var rtn = '';if(device == ''){device = this.DeviceNum();}else{if(device != this.DeviceNum()){device =this.DeviceNum();pin='';}}if(pin!=null && pin!=''){var flag1 = this.CheckPin1(pin);if(flag1!=1){var f = this.CheckPin2();if(f==0){return '';}} }else{ var f = this.CheckPin2();if(f==0){return '';} } rtn = $$('SafeEngineCtl').ESE_SignData(OrgData,'1.2.156.10197.1.501'); $$('SafeEngineCtl').ESE_ClearSession();$$('SafeEngineCtl').ESE_InitialSession(2,'', '', 0, 2, '', ''); $$('[PID]DS').value=rtn; return rtn; ";
			string str19 = "$$('SafeEngineCtl').ESE_VerifySignData(OrgData, '1.2.156.10197.1.501', SinInfo, SingCerInfo);var rtn = $$('SafeEngineCtl').ErrorCode;if(rtn==0){return true;}else{return false;}";
			string str20 = " var rtn = $$('SafeEngineCtl').ESE_Envelope_SM2(OrgData, '1.2.156.10197.1.104','1.2.156.10197.1.301.3',enccertBase64);$$('SafeEngineCtl').ESE_ClearSession(); return rtn;";
			// Same device and PIN handling as the synchronous sign script, followed by opening the
			// envelope and restoring the PIN-less session.
			string str21 = "var rtn = ''; if(device == ''){device = this.DeviceNum();}else{if(device != this.DeviceNum()){device =this.DeviceNum();pin='';}} if(pin!=null && pin!=''){var flag1 = this.CheckPin1(pin);if(flag1!=1){var f = this.CheckPin2();if(f==0){return '';}} }else{ var f = this.CheckPin2();if(f==0){return '';} } rtn = $$('SafeEngineCtl').ESE_DecodeEnvelope_SM2(JiaMiData);$$('SafeEngineCtl').ESE_ClearSession();$$('SafeEngineCtl').ESE_InitialSession(2,'', '', 0, 2, '', '');return rtn;";
			string str22 = " return  $$('SafeEngineCtl').ESE_GetCertDetail(certBase64, 8);";
			// Caches pwd as the page-global pin only when a session with it opens; otherwise pin
			// is cleared and 0 returned.
			string str23 = "$$('SafeEngineCtl').ESE_InitialSession(devtype,devparam, pwd, 0, 2, '', ''); var rtn = $$('SafeEngineCtl').ErrorCode; if(rtn==0) {pin = pwd;return 1}else{pin = '';return 0;} ";
			script.AppendLine("EpCaObj.prototype.IE_VariyPassword = function(userPin){ $$('SafeEngineCtl').ESE_InitialSession(devtype,devparam, userPin, 0, 2, '', '');if($$('SafeEngineCtl').ErrorCode==0){return 1}else{return 0;}}");
			// Returns 2 for an empty password without touching the key, 1 when IE_VariyPassword
			// accepts it and 0 otherwise, updating pin to match.
			script.AppendLine("EpCaObj.prototype.CheckPin1 = function (pwd) { if(pwd==''){pin = ''; return 2;} var rtn = this.IE_VariyPassword(pwd);if(rtn){pin = pwd; return 1;}else{pin = '';return 0;}}");
			// Prompts in a modal dialog; a dialog closed without a value (undefined) returns 0
			// without an alert, while an empty or rejected password shows the same two messages
			// the desktop checkPin uses.
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.CheckPin2 = function () { var pwd=window.showModalDialog('",
				pwdPageUrl,
				"', null, 'dialogHeight:210px;dialogWidth:400px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(pwd==undefined){return 0;}  var flag = this.CheckPin1(pwd);if(flag==1){ pin = pwd; return 1;}else{pin ='';if(pwd==''){alert('Ukey密码不能为空！');}else{alert('Ukey密码输入错误！');}return 0;} }"
			}));
			script.AppendLine("var sign_oidArray = '';var enc_oidArray = '';");
			// The certificate list from UkJsBridge is read by fixed position: entry 3 supplies the
			// signing certificate and entry 2 the encryption certificate and keySN. The first
			// keySN seen becomes the tracked device. Both certificates are also decoded into
			// sign_oidArray and enc_oidArray, which the non-ActiveX getters read.
			script.AppendLine("function getCert(res){ var list = res.list;keySN = list[2].keySN;if(device == ''){device = keySN;} certBase64 = list[3].cert;enccertBase64 = list[2].cert; var Util = window.SheCaSDK.Util; sign_oidArray = Util.certificateDecoder(list[3].cert, []);enc_oidArray = Util.certificateDecoder(list[2].cert, []);}");
			// An empty or missing signature in the bridge reply clears pin, so the next call
			// prompts again; the reply is still packed into the login object with whatever it
			// holds.
			script.AppendLine("function getLoginJson(org,ress){ if(ress.data.str == ''||ress.data.str == undefined){pin = '';} $$('[PID]OrgData').value=org; var signeddata = ress.data.str;$$('[PID]DS').value=signeddata; var qrinfo = {certobject:{signcert:certBase64 ,devicenum:keySN ,decryptcert:enccertBase64 },ext:{identytype:\"1\" },signatureobjects:[ {org:org ,signed:signeddata } ]}; return qrinfo; }");
			script.AppendLine("function getSign(org,ress){ if(ress.data.str == ''||ress.data.str == undefined){pin = '';} $$('[PID]OrgData').value=org; var signeddata = ress.data.str;$$('[PID]DS').value=signeddata; return signeddata; }");
			// The bridge returns the plaintext as base64; it is decoded and read as UTF-8 text
			// before being handed back.
			script.AppendLine("function getDecrypt(org,ress){ if(ress.data.str == ''||ress.data.str == undefined){pin = '';} var CryptoJS = window.SheCaSDK.CryptoJS; var decryptdata = CryptoJS.enc.Base64.parse(ress.data.str);decryptdata = CryptoJS.enc.Utf8.stringify(decryptdata);return decryptdata; }");
			string str24 = "var UkJsBridge = window.SheCaSDK.UkJsBridge;UkJsBridge.getCertList().then(function(res){ getCert(res);func({qrstatus: \"02\"}); } );";
			// Bridge login: prompts through CheckPin4 when no PIN is cached or the key serial
			// differs from the tracked device, then signs org with the signing certificate's entry
			// and reports the login object to func. With a cached PIN for the same device it signs
			// at once.
			string str25 = "var UkJsBridge = window.SheCaSDK.UkJsBridge;UkJsBridge.getCertList().then(function(res){ getCert(res); if(pin==null || pin=='' || (device != '' && device != keySN)) CheckPin4(function(){  device = keySN;UkJsBridge.sign(org, pin, false, 3, res.list[3].devType, res.list[3].devParam, res.list[3].asymid, res.list[3].usage).then(function (ress) {    var qrinfo =  getLoginJson(org,ress); func({qrstatus: \"02\",qrinfo: qrinfo});}); }); else UkJsBridge.sign(org, pin, false, 3, res.list[3].devType, res.list[3].devParam, res.list[3].asymid, res.list[3].usage).then(function (ress) {    var qrinfo =  getLoginJson(org,ress); func({qrstatus: \"02\",qrinfo: qrinfo});});  });";
			string str26 = "var UkJsBridge = window.SheCaSDK.UkJsBridge;UkJsBridge.getCertList().then(function(res){ getCert(res); if(pin==null || pin=='' || (device != '' && device != keySN)) CheckPin4(function(){  device = keySN;UkJsBridge.sign(org, pin, false, 3, res.list[3].devType, res.list[3].devParam, res.list[3].asymid, res.list[3].usage).then(function (ress) {    var signeddata = getSign(org,ress); func(signeddata);}) }); else UkJsBridge.sign(org, pin, false, 3, res.list[3].devType, res.list[3].devParam, res.list[3].asymid, res.list[3].usage).then(function (ress) {    var signeddata = getSign(org,ress); func(signeddata);})  });";
			string str27 = "var UkJsBridge = window.SheCaSDK.UkJsBridge;UkJsBridge.verifySign({ data: OrgData, isHex: false, algid: 3, cert: SingCerInfo, signdata: SinInfo }).then(function (res)  { if (res.data.ret == 0) func(1); else func(0); });";
			string str28 = "var UkJsBridge = window.SheCaSDK.UkJsBridge;UkJsBridge.getCertList().then(function(res){ getCert(res); UkJsBridge.encodeEnveloper(res.list[2].cert, org).then(function (res)  {   var encdata = res.data.str;func(encdata);})  });";
			// Decrypts one element's encryed member and appends the result to the page-global
			// decryptobjects_ht before calling back, so callers must wait for func before starting
			// the next element.
			script.AppendLine("var decryptobjects_ht;function DecryptOneAsync(res,org,func){ var UkJsBridge = window.SheCaSDK.UkJsBridge;UkJsBridge.decodeEnveloper(res.list[2].asymid, res.list[2].devParam, res.list[2].devType, res.list[2].usage, pin, org.encryed).then(function (ress) {  var decryptdata = getDecrypt(org, ress); var _decryptlist = { result: decryptdata}; decryptobjects_ht.push(_decryptlist); func();})}");
			// A string org is decrypted once and its plaintext passed to func; an array is
			// decrypted one element at a time through tryNextOrg, each step starting only after
			// DecryptOneAsync calls back, so results keep input order. decryptobjects_ht is
			// replaced at the start of each array call.
			string str29 = "var UkJsBridge = window.SheCaSDK.UkJsBridge;UkJsBridge.getCertList().then(function(res){ getCert(res); if(pin==null || pin=='' || (device != '' && device != keySN)) CheckPin4(function(){  device = keySN;if (typeof org == 'string'){UkJsBridge.decodeEnveloper(res.list[2].asymid, res.list[2].devParam, res.list[2].devType, res.list[2].usage, pin, org).then(function (ress) {    var decryptdata = getDecrypt(org,ress);  func(decryptdata);})}else{  decryptobjects_ht = new Array();var len = org.length;function tryNextOrg(i) {if(i >= len) func(decryptobjects_ht);else DecryptOneAsync(res,org[i], function() { tryNextOrg(i + 1);})};tryNextOrg(0);} }); else{ if (typeof org == 'string'){UkJsBridge.decodeEnveloper(res.list[2].asymid, res.list[2].devParam, res.list[2].devType, res.list[2].usage, pin, org).then(function (ress) {    var decryptdata = getDecrypt(org,ress);  func(decryptdata);})}else{  decryptobjects_ht = new Array();var len = org.length;function tryNextOrg(i) {if(i >= len) func(decryptobjects_ht);else DecryptOneAsync(res,org[i], function() { tryNextOrg(i + 1);})};tryNextOrg(0);}}  });";
			// Same seal lookup as the ActiveX version, but the serial comes from the decoded
			// signing certificate and the random value is signed through the bridge with the
			// cached pin, without a prompt.
			string str30 = "var UkJsBridge = window.SheCaSDK.UkJsBridge;UkJsBridge.getCertList().then(function(res){ getCert(res);var signcertSn = sign_oidArray.sn.value;$.ajax({async:false,type: 'post',url:'https://203.0.113.10:80/seal-api//v3/open/seal/random',contentType:'application/json',data:JSON.stringify({ \"certSn\":signcertSn }),dataType:'json',success:function(result){var randomId = result.result;  UkJsBridge.sign(randomId, pin, false, 3, res.list[3].devType, res.list[3].devParam, res.list[3].asymid, res.list[3].usage).then(function(ress) { var signeddata = getSign(randomId,ress);$.ajax({async:false,type: 'post',url:'https://203.0.113.10:80/seal-api//v3/open/seal/detail',contentType:'application/json',data:JSON.stringify({ \"certSn\":signcertSn,\"sign\":signeddata,\"cert\":certBase64 }),dataType:'json',success:function(result){ var qzxx = '';for(var i=0;i<result.result.length;i++){if(i==0) qzxx = '1-' + result.result[i].sealName + '@@@' + result.result[i].sealData;else qzxx += '|||'+parseInt(i+1)+'-' + result.result[i].sealName + '@@@' + result.result[i].sealData;}func(qzxx);},error:function(err){alert('获取章信息失败！');} });})},error:function(err){alert('获取随机数失败！');} }); } );";
			script.AppendLine("var keySN = '';");
			string str31 = "";
			string str32 = " var rtn = sign_oidArray.sn.value;$$('[PID]SN').value=rtn;return rtn;";
			string str33 = " var rtn = sign_oidArray.ownerInfo.value.CN;$$('[PID]CN').value=rtn;return rtn;";
			string str34 = "var rtn = certBase64;$$('[PID]PublicKey').value=rtn;return rtn;";
			string str35 = "var rtn = enccertBase64;$$('[PID]EPublicKey').value=rtn;return rtn;";
			string str36 = "var rtn = keySN;$$('[PID]DeviceNum').value=rtn;return rtn;";
			string str37 = " var rtn = '';$$('[PID]CK').value=rtn;return rtn;";
			string str38 = " var rtn = sign_oidArray.date.value.validEndDate;$$('[PID]YXQ').value=rtn;return rtn;";
			string str39 = "var rtn = ''; $$('[PID]QZ').value=rtn; return rtn;";
			string str40 = "";
			string str41 = "";
			string str42 = "";
			string str43 = "";
			string str44 = " var rtn = sign_oidArray.issueerInfo.value.CN;return rtn;";
			string str45 = "";
			// Returns 1 for any input, so CheckPin3 accepts every non-empty password; the PIN is
			// only used when the bridge signs or decrypts with it.
			script.AppendLine("function HT_VariyPassword(userPin){ return 1;}");
			script.AppendLine("function CheckPin3(pwd) { if(pwd==''){pin = ''; return 2;} var rtn = HT_VariyPassword(pwd);if(rtn){pin = pwd; return 1;}else{pin = '';return 0;}}");
			// Opens the password page in a popup and polls it every 500 ms; once it is closed with
			// a returnValue, the timer stops and the value is checked with CheckPin3. func runs
			// only when a non-empty password was accepted; otherwise pin is cleared and an alert
			// is shown. A popup closed without a returnValue keeps the timer running.
			script.AppendLine("function CheckPin4(func) {var iWidth = 300;var iHeight = 120;var iTop = (window.screen.availHeight - 30 - iHeight) / 2;var iLeft = (window.screen.availWidth - 10 - iWidth) / 2; var winOpen =window.open('" + pwdPageUrl + "', null, 'width = ' + iWidth + ', height = ' + iHeight + ', top = ' + iTop + ', left = ' + iLeft + ', toolbar = no, menubar = no, scrollbars = no, resizable = no, location = no, status = no, alwaysRaised = yes, depended = yes');var LunXunInterval = window.setInterval(function(){ if (winOpen.closed==true && winOpen.returnValue != null) { var pwd = winOpen.returnValue;clearInterval(LunXunInterval);LunXunInterval = null;if(pwd==undefined){return;} var flag = CheckPin3(pwd);if(flag==1){ pin = pwd; }else{pin ='';if(pwd==''){alert('Ukey密码不能为空！');return;}else{alert('Ukey密码输入错误！');return;}} func()} }, 500); }");
			script.AppendLine("var isIE = 0;");
			script.AppendLine("function IsIE() { if (window.ActiveXObject || 'ActiveXObject' in window){return 1;}else{return 2;} }");
			script.AppendLine("EpCaObj.prototype.IsAsync = 1;");
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.qrBind = function (org,func){ isIE = IsIE(); if(isIE == 1){",
				str2,
				"}else if(isIE == 2){",
				str24,
				"} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.InitClientCertAsync = function (org,func){ isIE = IsIE(); if(isIE == 1){",
				str2,
				"}else if(isIE == 2){",
				str24,
				"} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.qrQueryCert = function (org,func){ isIE = IsIE(); if(isIE == 1){",
				str2,
				"}else if(isIE == 2){",
				str24,
				"} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.qrLogin = function (org,func){ isIE = IsIE(); if(isIE == 1){",
				str3,
				"}else if(isIE == 2){",
				str25,
				"} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.SignDataAsync = function (org,func,pwd){ if(pwd!='' && pwd!=null)pin = pwd; isIE = IsIE(); if(isIE == 1){",
				str4,
				"}else if(isIE == 2){",
				str26,
				"} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.VerifyDataAsync = function (OrgData, SingCerInfo, SinInfo,func){ isIE = IsIE(); if(isIE == 1){",
				str5,
				"}else if(isIE == 2){",
				str27,
				"} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.EncryptAsync = function (org,func){ isIE = IsIE(); if(isIE == 1){",
				str6,
				"}else if(isIE == 2){",
				str28,
				"} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.DecryptAsync = function (org,func){ isIE = IsIE(); if(isIE == 1){",
				str7,
				"}else if(isIE == 2){",
				str29,
				"} }"
			}));
			// Unlike the other Async methods this one does not call IsIE, so isIE must already be
			// 1 or 2 from an earlier call; while it is still 0 neither branch runs and func is
			// never called.
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.QianZhangInfoAsync = function (org,func,pwd) { if(pwd!='' && pwd!=null)pin = pwd; if(isIE == 1){",
				str8,
				"}else if(isIE == 2){",
				str30,
				"} }"
			}));
			// For the bridge branch the body is empty and true is still returned, since the bridge
			// certificates are loaded by the Async methods through getCert.
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.InitClientCert = function () {try{ isIE = IsIE(); if(isIE == 1){",
				str9,
				"}else if(isIE == 2){",
				str31,
				"} return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.ClientSignCertSN = function () { try{if(isIE == 1){",
				str10,
				"}else if(isIE == 2){",
				str32,
				"} }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.ClientSignCertCN = function () { try{ if(isIE == 1){",
				str11,
				"}else if(isIE == 2){",
				str33,
				"}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.SignCert = function () { try{ if(isIE == 1){",
				str12,
				"}else if(isIE == 2){",
				str34,
				"} }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.EncCert = function () { try{ if(isIE == 1){",
				str13,
				"}else if(isIE == 2){",
				str35,
				"} }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.DeviceNum = function () { try{ if(isIE == 1){",
				str14,
				"}else if(isIE == 2){",
				str36,
				"}}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(isIE == 1){",
				str15,
				"}else if(isIE == 2){",
				str37,
				"}}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.QianZhangInfo = function () { try{ if(isIE == 1){",
				str17,
				"}else if(isIE == 2){",
				str39,
				"}}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(isIE == 1){",
				str16,
				"}else if(isIE == 2){",
				str38,
				"}}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}"
			}));
			// The bridge branch of SignData is empty, so the function returns undefined when isIE
			// is 2; such pages must use SignDataAsync. The same holds for VerifyData, Encrypt,
			// Decrypt and CheckPin below.
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.SignData = function (OrgData) { try{ if(isIE == 1){",
				str18,
				"}else if(isIE == 2){",
				str40,
				"}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(isIE == 1){",
				str19,
				"}else if(isIE == 2){",
				str41,
				"}} catch(ex) { ThrowEx('验证签名失败！');} }"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.Encrypt = function(OrgData) { try{ if(isIE == 1){",
				str20,
				"}else if(isIE == 2){",
				str42,
				"}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ isIE = IsIE();if(isIE == 1){",
				str21,
				"}else if(isIE == 2){",
				str43,
				"}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.Bfjg = function () { try{ if(isIE == 1){",
				str22,
				"}else if(isIE == 2){",
				str44,
				"}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}"
			}));
			script.AppendLine(string.Concat(new string[]
			{
				"EpCaObj.prototype.CheckPin = function (pwd) { try{isIE = IsIE(); if(isIE == 1){",
				str23,
				"}else if(isIE == 2){",
				str45,
				"}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}"
			}));
			return script;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			// The element id SafeEngineCtl is the one every $$('SafeEngineCtl') call in EpClientJS
			// addresses; width and height 0 keep it invisible.
			script.AppendLine("<object classid='clsid:B48B9648-E9F0-48A3-90A5-8C588CE0898F' height=0 width=0 id='SafeEngineCtl'></object>");
			return script;
		}

		/// <summary>
		/// Must run during an HTTP request, since HttpContext.Current is read without a null check;
		/// both script paths are relative to the application root.
		/// </summary>
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
			string appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
			script.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/browser.min.js\"></script>");
			script.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/SheCa.min.js\"></script>");
			return script;
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			return "2";
		}

		/// <summary>
		/// Checks strPwd on a separate control created just for this call, so the shared control's
		/// session is left as it was. Returns 1 and caches the PIN on success, 0 and clears the
		/// cache on a rejected PIN, and 2 when the control throws.
		/// </summary>
		public override int CheckUserPin(string strPwd)
		{
			int result;
			try
			{
				AxSAFEENGINECOMLib.AxSafeEngineCtl axSafeEngineCtl = new AxSAFEENGINECOMLib.AxSafeEngineCtl();
				Form form = new Form();
				axSafeEngineCtl.BeginInit();
				form.Controls.Add(axSafeEngineCtl);
				axSafeEngineCtl.EndInit();
				axSafeEngineCtl.ESE_InitialSession(this.devtype, this.devparam, strPwd, 0, 2, "", "");
				if (axSafeEngineCtl.ErrorCode == 0)
				{
					this.pin = strPwd;
					result = 1;
				}
				else
				{
					this.pin = "";
					result = 0;
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX驱动密码校验失败：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = 2;
			}
			return result;
		}

		/// <summary>
		/// Uses a control created for this call and opens a PIN-less session on it before asking
		/// for the serial number of the configured device; returns an empty string on any
		/// exception.
		/// </summary>
		public override string GetDeviceNum()
		{
			string result;
			try
			{
				AxSAFEENGINECOMLib.AxSafeEngineCtl axSafeEngineCtl = new AxSAFEENGINECOMLib.AxSafeEngineCtl();
				Form form = new Form();
				axSafeEngineCtl.BeginInit();
				form.Controls.Add(axSafeEngineCtl);
				axSafeEngineCtl.EndInit();
				axSafeEngineCtl.ESE_InitialSession(2, "", "", 0, 2, "", "");
				result = axSafeEngineCtl.GetDeviceSerialNumber(this.devtype, this.devparam);
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "LORVEBEX驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Returns a new dictionary of fixed literal values each call: original data, certificate
		/// and signature. It does not touch the key or the control.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add("数据原文", "MQ==");
			signInfo.Add("数据公钥", "MIIGCDCCBPCgAwIBAgIQZUJvbAmSP1306cidwVLL6jANBgkqhkiG9w0BAQsFADAzMQswCQYDVQQGEwJDTjERMA8GA1UECgwIVW5pVHJ1c3QxETAPBgNVBAMMCFNIRUNBIEcyMB4XDTIwMDgzMTA4MjkxN1oXDTIwMTEzMDE1NTk1OVowgZgxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnkuIrmtbfluIIxEjAQBgNVBAcMCeS4iua1t+W4gjEfMB0GA1UECgwW5rWL6K+V55So5oub5qCH5Luj55CGQjEfMB0GA1UECwwW5rWL6K+V55So5oub5qCH5Luj55CGQjEfMB0GA1UEAwwW5rWL6K+V55So5oub5qCH5Luj55CGQjCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAIIzfXIm753q7h4w0LEmpjRQfn2xTOSLOYhH5NJ6SyV1iSat55QhbwkI200I0wo0IXSNEN8sMeO9GsLJqh8H+FynF4EfxSR675V/sjPd509aMLnqLD0CVIoBcprXAg/d0QgWBX9IrQ9SV8EzhsnV8oR99f9FA8mOGRUx9fyY3uGDBCH5F8e5B0Io+vCb1bDf1kBtVlpe1xstxBeJC3iPJ4BrusGr3x1yhF7TuduWbmlZv/zwyNWYYY/SApCsBIqhaxw7DY0efgniYFBRfsYAUx+27DY8NJ6kpPZAETZDC/mOErZjQtroSfNY74ehaYaRB9lUDqDJzsVGL/J0k9Vrb2ECAwEAAaOCArAwggKsMB8GA1UdIwQYMBaAFFaI3uMYQ4K3cqQm60SpYtCHxKwmMB0GA1UdDgQWBBS0wFj2zJai/o/3/bUEuYSjYmPkrjALBgNVHQ8EBAMCBsAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMEIGA1UdIAQ7MDkwNwYJKoEcAYbvOoEVMCowKAYIKwYBBQUHAgEWHGh0dHA6Ly93d3cuc2hlY2EuY29tL3BvbGljeS8wCQYDVR0TBAIwADB9BggrBgEFBQcBAQRxMG8wOAYIKwYBBQUHMAGGLGh0dHA6Ly9vY3NwMy5zaGVjYS5jb20vb2NzcC9zaGVjYS9zaGVjYS5vY3NwMDMGCCsGAQUFBzAChidodHRwOi8vbGRhcDIuc2hlY2EuY29tL3Jvb3Qvc2hlY2FnMi5kZXIwgeoGA1UdHwSB4jCB3zA8oDqgOIY2aHR0cDovL2xkYXAyLnNoZWNhLmNvbS9DQTIwMDExL1JBMTIwNTAxMDAvQ1JMNjI1MDEuY3JsMIGeoIGboIGYhoGVbGRhcDovL2xkYXAyLnNoZWNhLmNvbTozODkvY249Q1JMNjI1MDEuY3JsLG91PVJBMTIwNTAxMDAsb3U9Q0EyMDAxMSxvdT1jcmwsbz1VbmlUcnVzdD9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Q2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwgYIGBiqBHAHFOAR4MHYwSQYIKoEcAcU4gRAEPWxkYXA6Ly9sZGFwMi5zaGVjYS5jb20vb3U9c2hlY2EgY2VydGlmaWNhdGUgY2hhaW4sbz1zaGVjYS5jb20wEQYIKoEcAcU4gRMEBTY2MDU1MBYGCCqBHAHFOIEUBApKSjYxMDExMi0yMA0GCSqGSIb3DQEBCwUAA4IBAQAQYAxoKS3H2PH+uJ3FmXGIUtwvsqWc7NwAOUd298+OtLBDOeZQKps4q1ypsXcPvapAel9SIfF32PQduYghdLpuk7Ydp2qmStOpYtRFHS8Qht2WnIotg1LTdC6j9JFXO7m12S2Sj1XEN0OdkIfimuj9ku8UFP2f+GfCpJ+5EQeQAuCampHRNWzvAmITSvWo6fGX89/hCGJXVrBmDYYl+BzZg6eXSCX9yePDsIWWtgSmn4bVUljbzpZYtgH65sosRGY+U63TSvfirCHxBc7w0x203mTx6pTiLWPNyIsKKL4wkzlefPr6xCuJ4nc7wMuVREuV+Yqx5ORDtNRUxb1N70Xs");
			signInfo.Add("数据签名值", "eHLciqWNTW5ORVbDhsSjhTgPUcmhhpGo4c9mlTJr1Pgj8IRnoVxULK6IQxw/cK1M/JKJYs+fr4G7AMznFl7Y6U3WhTJ7e2FF220K8wjWCDKz7yB/Huypu5cOnzGCHR8OQGr8rXR6OVxRQkBMM1JQHS8u9sZiOH23Ox7BZKwY/WvKVd00auv24MiTz4Q3cQrpeAcAGNSJArJbs5PGvgHhIkpZ3yGlZerEw6pAzpmC6GxdTe+GgRNSsZ+Zuka9UFX7wTSDbMVTN8QSAPVFl9ZicpMTLzOTIP2/GtUidYNPbqiNyBfMDPqUQH/Ri9NiFe93W4PtNCwJXTPwNwHSseu+rg==");
			return signInfo;
		}

		/// <summary>
		/// Reads the PIN saved for this device under HKEY_CURRENT_USER and decrypts it with 3DES,
		/// keyed by the device number padded with '0' or cut to eight characters: "AB12" gives
		/// "AB120000" and "123456789" gives "12345678". A null device number or a decrypt failure
		/// returns an empty string.
		/// </summary>
		public static string GetUserPin(string deviceNum)
		{
			string result;
			try
			{
				string registryData = LORVEBEXImp.GetRegistryData(Registry.CurrentUser, LORVEBEXImp.REGSOFTKEYNAME, deviceNum);
				if (registryData != "")
				{
					result = ComFunction.Decrypt3DES(registryData, deviceNum.PadRight(8, '0').Substring(0, 8));
				}
				else
				{
					result = "";
				}
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns the named value as text or an empty string. A missing key yields "", and a
		/// missing value makes GetValue return null, whose ToString throws and is swallowed. The
		/// key is opened writable, so the caller needs write access to it even for this read.
		/// </summary>
		public static string GetRegistryData(RegistryKey root, string subkey, string name)
		{
			string result = "";
			RegistryKey registryKey = root.OpenSubKey(subkey, true);
			if (registryKey != null)
			{
				try
				{
					result = registryKey.GetValue(name).ToString();
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Posts postDataStr and returns the response body, or null after logging any failure at
		/// Debug level; callers must handle null. The request times out after 10 seconds.
		/// </summary>
		private string HttpPost(string Url, string postDataStr, string contentType = "")
		{
			string result;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
				request.Method = "POST";
				request.Timeout = 10000;
				// The default content type depends on whether there is a body; a non-empty
				// contentType argument replaces either choice.
				if (string.IsNullOrEmpty(postDataStr))
				{
					request.ContentType = "application/x-www-form-urlencoded";
				}
				else
				{
					request.ContentType = "application/json;charset=UTF-8";
				}
				if (!string.IsNullOrEmpty(contentType))
				{
					request.ContentType = contentType;
				}
				// ContentLength counts UTF-8 bytes, which matches what the StreamWriter below
				// writes, since its default encoding is UTF-8. A null postDataStr makes GetBytes
				// throw, which ends in null.
				request.ContentLength = (long)Encoding.UTF8.GetBytes(postDataStr).Length;
				StreamWriter writer = new StreamWriter(request.GetRequestStream());
				writer.Write(postDataStr);
				writer.Flush();
				writer.Close();
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				// The response's ContentEncoding value is used as the charset name, falling back
				// to UTF-8 when it is empty; a name Encoding.GetEncoding does not know throws and
				// the method returns null.
				string charset = response.ContentEncoding;
				if (charset == null || charset.Length < 1)
				{
					charset = "UTF-8";
				}
				StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(charset));
				result = reader.ReadToEnd();
				reader.Close();
				response.Close();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Debug, ex.ToString());
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Reads the value stored under the given OID in the cached signing certificate. There is
		/// no try block here, so a null control or a control error reaches the caller as an
		/// exception.
		/// </summary>
		public override string GetUnitOrgNum()
		{
			return this.axSafeEngineCtl1.ESE_GetCertInfoByOID(this.certBase64, "1.2.156.112570.11.210");
		}

		/// <summary>
		/// Loaded from configuration on each DataVerifyOnServer call.
		/// </summary>
		private string caverifyurl = "";

		private string caverifyappcode = "";

		private string caverifyapppwd = "";

		/// <summary>
		/// Returned as is by GetProgID: two empty strings.
		/// </summary>
		private string[] ProgIDS = new string[]
		{
			"",
			""
		};

		/// <summary>
		/// Set by CertInit from the first certificate the key lists and cleared by CAClose; every
		/// certificate getter and GetUnitOrgNum read it.
		/// </summary>
		private string certBase64 = "";

		/// <summary>
		/// Set by CertInit from the second listed certificate; GetEncryptSK uses it when no
		/// certificate file is given.
		/// </summary>
		private string enccertBase64 = "";

		/// <summary>
		/// Same number as the 0x10029 written into the page script; passed with devparam to every
		/// PIN session and to GetDeviceSerialNumber.
		/// </summary>
		private int devtype = 65577;

		private string devparam = "usb1";

		/// <summary>
		/// The PIN last verified by checkPin or CheckUserPin; an empty string means checkPin will
		/// have to find or ask for one.
		/// </summary>
		private string pin = "";

		/// <summary>
		/// Seal PIN set through SetPin; when non-empty it overrides pin at the start of each
		/// checkPin.
		/// </summary>
		private string qzpin = "";

		private string qzpinflag = "";

		/// <summary>
		/// Registry path under HKEY_CURRENT_USER where GetUserPin looks for a value named by the
		/// device number.
		/// </summary>
		public static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";
	}
}
