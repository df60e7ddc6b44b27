/*
 * Connects a USB-key certificate library to the NorvoBex.CommonCA contract. It finds a certificate
 * on the inserted key, exposes that certificate's fields, signs data, wraps and unwraps secret
 * text with the key's store, checks PINs and asks a remote gateway to verify signatures. Most
 * operations first enumerate the key store and then pick a certificate: by usage 1 on the sign
 * path and usage 2 on the encrypt path, or through a selection dialog when more than two
 * certificates exist. They then read from the shared currentCert and keyStore fields, so whichever
 * selection ran last decides what later reads see. The PIN is cached in a field and comes either
 * from an encrypted registry value named after the device number or from a dialog. Failures are
 * mostly logged and turned into empty strings or status codes instead of being thrown.
 */
using CaContracts;
using NorvoBex;
using JHKeyLib;
using Microsoft.Win32;
using PinDialogs;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows.Forms;


namespace KeyAuthProvider
{
	
	internal class CaKeyProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Two empty strings set by the constructor; GetProgID hands out this same array instance,
		/// so a caller that writes into it changes what later calls return.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Cached PIN; an empty string means none has been obtained yet, which makes GetPin2 fetch
		/// one. CAClose resets it to empty.
		/// </summary>
		private string pin;

		/// <summary>
		/// The shared manager that InitSignCert, InitEncryptCert and the certificate getters
		/// enumerate and select through.
		/// </summary>
		private KeyManager keyManager;

		/// <summary>
		/// Key store bound to the selected certificate index; SignData and GetDecryptSK set the
		/// work PIN on it and then use it.
		/// </summary>
		private KeyStore keyStore;

		/// <summary>
		/// Holds whichever certificate the last InitSignCert or InitEncryptCert loaded, so its
		/// contents depend on which of them ran most recently.
		/// </summary>
		private Cert currentCert;

		/// <summary>
		/// Registry subkey under the current user that DecryptStoredPin reads the encrypted PIN
		/// from. It is filled once by the static constructor.
		/// </summary>
		public static string RegistryPath;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CaKeyProvider()
		{
			// The PIN starts empty, so the first GetPin2 call always goes looking for one.
			progIds = new string[] { "", "" };
			pin = "";
			keyManager = new KeyManagerClass();
			keyStore = new KeyStoreClass();
			currentCert = new CertClass();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static CaKeyProvider()
		{
			RegistryPath = global::StringTable.StringTable.GetString2(370302);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 173;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int flag)
		{
			int result;
			try
			{
				// Sign selection runs first and encrypt selection second, so after CAInit
				// currentCert holds the encryption-path certificate. With more than two
				// certificates, the user sees two selection dialogs in a row.
				InitSignCert();
				InitEncryptCert();
				result = 1;
			}
			catch (Exception ex)
			{
				// Both Init methods catch and log their own exceptions, so failures inside them
				// never reach this catch, and CAInit still returns 1 when no certificate was
				// found.
				WriteLog(CABase.LogLevel.Error, "CAInit" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// After this runs, keyManager, keyStore and currentCert are null. Methods that use
			// them then raise a null reference; those with a try block log it and return their
			// failure value, while GetCerType throws to the caller.
			pin = "";
			keyManager = null;
			keyStore = null;
			currentCert = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int flag, string value1, string value2)
		{
			int result;
			try
			{
				result = 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "CertInit" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitSignCert()
		{
			try
			{
				IKeyManager manager = this.keyManager;
				int certCount = manager.GetCertCount();
				// With three or more certificates, the user picks one in a dialog and it is copied
				// into currentCert. With zero, one or two, the loop below chooses automatically.
				if (certCount > 2)
				{
					manager.ShowCertsDlg(3, 1);
					manager.GetSelectedCert(this.currentCert);
				}
				else
				{
					// Each certificate is loaded into currentCert in turn until one has usage 1,
					// and the key store is then bound to that index. For example, with two
					// certificates of usage 2 and 1, index 1 is bound. If none matches,
					// currentCert keeps the last one loaded and keyStore is left as it was.
					for (int i = 0; i < certCount; i++)
					{
						this.currentCert.SetCert(manager.GetCert(i));
						if (this.currentCert.CertUsage == 1)
						{
							manager.InitKeyStoreByIndex(i, this.keyStore);
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The error is only logged, so callers such as GetCertSN go on and read whatever
				// currentCert holds.
				WriteLog(CABase.LogLevel.Error, "InitSignInfo:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitEncryptCert()
		{
			try
			{
				IKeyManager manager = this.keyManager;
				int certCount = manager.GetCertCount();
				// Same selection flow as InitSignCert, but it passes 2 to the dialog and looks for
				// usage 2.
				if (certCount > 2)
				{
					manager.ShowCertsDlg(3, 2);
					manager.GetSelectedCert(this.currentCert);
				}
				else
				{
					for (int i = 0; i < certCount; i++)
					{
						this.currentCert.SetCert(manager.GetCert(i));
						if (this.currentCert.CertUsage == 2)
						{
							manager.InitKeyStoreByIndex(i, this.keyStore);
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "InitEncryptInfo:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string certSN;
			try
			{
				// Each getter enumerates on the shared manager and then reruns sign selection
				// before reading, so the value reflects the key present at the time of the call
				// and may show a dialog again.
				this.keyManager.EnumKeyStore();
				this.InitSignCert();
				// If enumeration or selection fails without throwing, this reads the serial number
				// of whatever certificate currentCert last held.
				certSN = this.currentCert.CertSN;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "GetCertSN:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				certSN = "";
			}
			return certSN;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			string certCN;
			try
			{
				this.keyManager.EnumKeyStore();
				this.InitSignCert();
				certCN = this.currentCert.CertCN;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "GetCertUnitName:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				certCN = "";
			}
			return certCN;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string certNotAfter;
			try
			{
				this.keyManager.EnumKeyStore();
				this.InitSignCert();
				certNotAfter = this.currentCert.CertNotAfter;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "GetCertValidDate:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				certNotAfter = "";
			}
			return certNotAfter;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			string certIssuerSubject;
			try
			{
				this.keyManager.EnumKeyStore();
				this.InitSignCert();
				certIssuerSubject = this.currentCert.CertIssuerSubject;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "GetCertDN:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				certIssuerSubject = "";
			}
			return certIssuerSubject;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			string body;
			try
			{
				this.keyManager.EnumKeyStore();
				this.InitSignCert();
				body = this.currentCert.Body;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "GetCertConext:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				body = "";
			}
			return body;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ReadRegistryValue(RegistryKey root, string subKey, string valueName)
		{
			string result = "";
			// Opens the subkey with write access even though it only reads. A missing subkey
			// leaves the result as an empty string.
			RegistryKey registryKey = root.OpenSubKey(subKey, true);
			if (registryKey != null)
			{
				try
				{
					// A missing value makes GetValue return null, and the ToString call then
					// throws; the empty catch turns this into an empty result.
					result = registryKey.GetValue(valueName).ToString();
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetPin2()
		{
			string result;
			try
			{
				// A PIN cached by an earlier call is reused, so the registry and the dialog are
				// consulted only once per instance until CAClose.
				if (pin == "")
				{
					// The device number is used as the registry value name and as the source of
					// the decryption key in DecryptStoredPin.
					string deviceNum = GetDeviceNum();
					if (deviceNum == null)
					{
						result = "";
						return result;
					}
					string savedPin = "";
					// Only the existence of this file in the application directory is checked, and
					// its contents are not read. When it exists, the stored PIN is tried first.
					if (File.Exists(Application.StartupPath + "\\BJKey.ini"))
					{
						savedPin = DecryptStoredPin(deviceNum);
						pin = savedPin;
					}
					// An empty stored PIN, whether the file is absent or decryption gave nothing,
					// falls back to a modal dialog. Whatever the dialog returns, even empty,
					// becomes the cached PIN.
					if (savedPin == "")
					{
						PinDialog pinDialog = new PinDialog();
						pinDialog.ShowDialog();
						pin = pinDialog.GetPin();
					}
				}
				result = pin;
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DecryptStoredPin(string deviceNum)
		{
			string result;
			try
			{
				// An absent subkey or value gives an empty string here, and no decryption is
				// attempted.
				string encryptedPin = ReadRegistryValue(Registry.CurrentUser, RegistryPath, deviceNum);
				if (encryptedPin != "")
				{
					// The key string is the device number padded on the right with '0' and cut to
					// 8 characters. For example, "AB12" becomes "AB120000", and "ABCDEFGHIJ"
					// becomes "ABCDEFGH".
					result = ComFunction.Decrypt3DES(encryptedPin, deviceNum.PadRight(8, '0').Substring(0, 8));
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string plainText, short flag)
		{
			string signData;
			try
			{
				// The order matters: select the signing certificate and bind keyStore, obtain the
				// PIN, set it on the store, and only then sign and read the result.
				this.keyManager.EnumKeyStore();
				this.InitSignCert();
				this.pin = this.GetPin2();
				// The PIN comes from the cache, the registry or the dialog through GetPin2; an
				// empty PIN is still passed on.
				this.keyStore.SetWorkPin(this.pin);
				this.keyStore.SignWithOpt(plainText, 0, "");
				signData = this.keyStore.GetSignData();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "SignData:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "plainText:" + plainText);
				signData = "";
			}
			return signData;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signData, string cert, short mode, string extra, short option1, short option2)
		{
			string result;
			try
			{
				result = "-1";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "DataVerify:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "data:" + data + Environment.NewLine + "signData:" + signData + Environment.NewLine + "cert:" + cert);
				result = "1";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string certBody, string signData)
		{
			string result;
			try
			{
				new KeyManagerClass().EnumKeyStore();
				string serviceAddr = "";
				// The service address comes from the AlvorioServiceAddr app setting when it is
				// present, and otherwise from a built-in default.
				if (ConfigurationManager.AppSettings["AlvorioServiceAddr"] != null)
				{
					serviceAddr = ConfigurationManager.AppSettings["AlvorioServiceAddr"];
				}
				else
				{
					serviceAddr = "http://verify.example:8080/service/gateoper.jsp";
				}
				Cert cert = new CertClass();
				// The supplied certificate body is loaded into a fresh Cert, not into currentCert.
				// A non-zero return means it could not be parsed, and the method shows a message
				// and returns "-1". The next check also returns "-1", with a no-permission
				// message, when IsValidCert is anything other than 1.
				if (cert.SetCert(certBody) != 0)
				{
					this.ShowLog("本地初始化证书信息失败");
					result = "-1";
				}
				else if (1 != cert.IsValidCert)
				{
					this.ShowLog("非当前登录用户，没有权限！");
					result = "-1";
				}
				else
				{
					int verifyResult = 1;
					GateOper gateOper = new GateOperClass();
					// The gateway gets a timeout of 5 and the resolved address before the
					// verification request is sent.
					gateOper.SetTimeout(5);
					gateOper.SetURL(serviceAddr);
					verifyResult = gateOper.ReqVerifySign(data, signData, certBody);
					// A return of 0 means the gateway accepted the signature and gives "1". Any
					// other value gives "-1" and a message that includes the gateway's last error
					// text and asks the user to insert the correct key.
					if (verifyResult != 0)
					{
						string message = "验证失败：" + gateOper.GetLastErrText() + "，您上传的证书和本地证书可能不一致，请插入正确的U盾";
						this.ShowLog(message);
						result = "-1";
					}
					else
					{
						result = "1";
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "VerifySign:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				result = "-1";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ToHex(string text)
		{
			StringBuilder hex = new StringBuilder();
			// Every UTF-8 byte becomes "%" followed by two lowercase hex digits. For example, "A"
			// gives "%41", a newline gives "%0a", and "é" (bytes C3 A9) gives "%c3%a9". An empty
			// string gives an empty result.
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			for (int i = 0; i < bytes.Length; i++)
			{
				hex.Append("%" + Convert.ToString(bytes[i], 16).PadLeft(2, '0'));
			}
			return hex.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string body;
			try
			{
				this.keyManager.EnumKeyStore();
				this.InitEncryptCert();
				body = this.currentCert.Body;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "GetCertEncrypt:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				body = "";
			}
			return body;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string filePath)
		{
			string result = "";
			// The data is encoded with the system default encoding and then Base64, and
			// GetDecryptSK reverses exactly these two steps. This runs outside the try blocks, so
			// a null data argument throws to the caller instead of returning an empty string.
			result = Convert.ToBase64String(Encoding.Default.GetBytes(data), Base64FormattingOptions.None);
			string encryptedSK;
			// When filePath names an existing file, that file's cleaned text is what gets
			// encrypted. Otherwise the encryption certificate's own Base64 body is used.
			if (File.Exists(filePath))
			{
				try
				{
					this.ShowLog("重新生成密钥");
					string certXml = File.ReadAllText(filePath);
					// Each XML declaration variant is removed only when it is followed by exactly
					// CR LF, so a declaration that ends in a bare LF stays in the text.
					certXml = certXml.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n", "");
					certXml = certXml.Replace("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n", "");
					certXml = certXml.Replace("<?xml version=\"1.0\" standalone=\"yes\"?>\r\n", "");
					// Two xmlns:option namespace attributes are removed from anywhere in the text.
					certXml = certXml.Replace("xmlns:option=\"http://www.pki.example/schemas/1.0/\"", "");
					certXml = certXml.Replace("xmlns:option=\"http://www.bjca.org.cn/schemas/1.0/\"", "");
					EFileClass eFileClass = new EFileClass();
					KeyManagerClass keyManagerClass = new KeyManagerClass();
					// A separate manager is enumerated and binds the shared keyStore. This branch
					// does not run InitEncryptCert first, unlike the other branch.
					keyManagerClass.EnumKeyStore();
					keyManagerClass.InitKeyStore(this.keyStore);
					// The Base64 data opens the stream in mode 1, the key store is attached, the
					// text is encrypted, and ComposeEFile returns the combined output.
					eFileClass.OpenStream(result, 1);
					eFileClass.SetKeyStore(this.keyStore);
					eFileClass.Enc(certXml, "");
					encryptedSK = eFileClass.ComposeEFile();
				}
				catch (Exception ex)
				{
					WriteLog(CABase.LogLevel.Error, "Exception:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
					encryptedSK = "";
				}
			}
			else
			{
				try
				{
					this.ShowLog("重新生成密钥");
					EFileClass eFileClass = new EFileClass();
					KeyManagerClass keyManagerClass = new KeyManagerClass();
					keyManagerClass.EnumKeyStore();
					// Encrypt selection runs before InitKeyStore so that GetCertBase64 reads the
					// store bound for this call.
					this.InitEncryptCert();
					keyManagerClass.InitKeyStore(this.keyStore);
					string certBase = this.keyStore.GetCertBase64();
					eFileClass.OpenStream(result, 1);
					eFileClass.SetKeyStore(this.keyStore);
					eFileClass.Enc(certBase, "");
					encryptedSK = eFileClass.ComposeEFile();
				}
				catch (Exception ex)
				{
					WriteLog(CABase.LogLevel.Error, "Exception:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
					encryptedSK = "";
				}
			}
			return encryptedSK;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedRootCheck()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedData)
		{
			string decryptedSK;
			try
			{
				// Reverses GetEncryptSK. The encryption certificate is selected and unlocked with
				// the PIN before the input is opened in mode 0 and decrypted.
				EFileClass eFileClass = new EFileClass();
				new KeyManagerClass().EnumKeyStore();
				this.InitEncryptCert();
				this.pin = this.GetPin2();
				this.keyStore.SetWorkPin(this.pin);
				eFileClass.OpenStream(encryptedData, 0);
				eFileClass.Dec(this.keyStore);
				// The recovered content is expected to be Base64. If it is not, FromBase64String
				// throws and the catch returns an empty string.
				byte[] bytes = Convert.FromBase64String(eFileClass.GetSourceEFile());
				// This must use the same default encoding as GetEncryptSK so the original text
				// comes back unchanged.
				decryptedSK = Encoding.Default.GetString(bytes);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "Exception:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				decryptedSK = "";
			}
			return decryptedSK;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// Dereferences HttpContext.Current, so this must run inside an ASP.NET request;
			// outside one it throws a null reference, because this method has no try block.
			string randomIndexUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/covert/randomIndex" + DateTime.Now.Millisecond.ToString() + ".jsp";
			// Each generated function returns "1|serial|payload" on success or "-1|message" on
			// failure. They call setCAInfo and the cert object and use BCSignObject, which
			// EpClientObj emits.
			script.AppendLine("function GetSign()	{");
			script.AppendLine("var retStr = '';");
			script.AppendLine("try{");
			script.AppendLine("setCAInfo();");
			script.AppendLine("\tvar certSN = cert.getCertSN();");
			script.AppendLine("var oDiv = document.getElementById(\"_jsxml\");");
			script.AppendLine("var  encData=BCSignObject.EncryptDecodedData(oDiv.innerText);");
			script.AppendLine("if((encData.length>0)&&(encData!='error!'))");
			script.AppendLine("	{");
			script.AppendLine("		retStr = '1' + '|' + certSN + '|' + encData;");
			script.AppendLine("	}");
			script.AppendLine("	else");
			script.AppendLine("	{");
			script.AppendLine("		retStr ='-1|获取密电失败';");
			script.AppendLine("	}");
			script.AppendLine("}");
			script.AppendLine("catch(e)");
			script.AppendLine("{");
			script.AppendLine("retStr = '-1|' + e.description;");
			script.AppendLine("}");
			script.AppendLine("return retStr;");
			script.AppendLine("}");
			script.AppendLine("function GetSignV2(path)	{");
			script.AppendLine("var retStr = '';");
			script.AppendLine("try{");
			script.AppendLine("setCAInfo();");
			// The random challenge is fetched with a synchronous jQuery request, so retStr is set
			// before the function returns.
			script.AppendLine("$.ajax({ url: path + \"/convert/FWrandom.jsp?ran=2\", async: false, success: function (randomStr) {");
			script.AppendLine("var encrypStr = BCSignObject.EncryptDecodedData(randomStr);");
			script.AppendLine("if((encrypStr.length>0)&&(encrypStr!='error!'))");
			script.AppendLine("	{");
			script.AppendLine("		retStr = '1|' + certSN + '|' + encrypStr;");
			script.AppendLine("	}");
			script.AppendLine("	else");
			script.AppendLine("	{");
			script.AppendLine("		retStr ='-1|获取密电失败';");
			script.AppendLine("	}");
			script.AppendLine("}});");
			script.AppendLine("}");
			script.AppendLine("catch(e)");
			script.AppendLine("{");
			script.AppendLine("retStr = '-1|客户端未安装或插入U盾！';");
			script.AppendLine("}");
			script.AppendLine("return retStr;");
			script.AppendLine("}");
			// Signs a server-fetched random string. authKeyV2 below generates the same script
			// text.
			script.AppendLine("function authKey(path) {");
			script.AppendLine("var retStr;");
			script.AppendLine("try{");
			script.AppendLine("setCAInfo();");
			script.AppendLine("var signStr;");
			script.AppendLine("$.ajax({ url: path + \"/convert/FWrandom.jsp?ran=2\", async: false, success: function (randomStr) {");
			script.AppendLine("signStr = BCSignObject.SignedData(randomStr);");
			script.AppendLine("if(signStr.length > 0){");
			script.AppendLine("retStr = \"1|\" + cert.getCertSN() + \"|\" + signStr;");
			script.AppendLine("}");
			// This check runs after the success branch, so an 'error!' result first counts as a
			// non-empty signature and is then replaced by the failure message.
			script.AppendLine("if(signStr == 'error!'){");
			script.AppendLine("retStr = \"-1|验签失败\";");
			script.AppendLine("}");
			script.AppendLine("else if(signStr.length == 0){");
			script.AppendLine("retStr = \"-1|获取签名失败\";");
			script.AppendLine("}");
			script.AppendLine("}});");
			script.AppendLine("}catch(e){");
			script.AppendLine("retStr = '-1|' + e.description;");
			script.AppendLine("}");
			script.AppendLine("return retStr;");
			script.AppendLine("}");
			script.AppendLine("function authKeyV2(path) {");
			script.AppendLine("var retStr;");
			script.AppendLine("try{");
			script.AppendLine("setCAInfo();");
			script.AppendLine("var signStr;");
			script.AppendLine("$.ajax({ url: path + \"/convert/FWrandom.jsp?ran=2\", async: false, success: function (randomStr) {");
			script.AppendLine("signStr = BCSignObject.SignedData(randomStr);");
			script.AppendLine("if(signStr.length > 0){");
			script.AppendLine("retStr = \"1|\" + cert.getCertSN() + \"|\" + signStr;");
			script.AppendLine("}");
			script.AppendLine("if(signStr == 'error!'){");
			script.AppendLine("retStr = \"-1|验签失败\";");
			script.AppendLine("}");
			script.AppendLine("else if(signStr.length == 0){");
			script.AppendLine("retStr = \"-1|获取签名失败\";");
			script.AppendLine("}");
			script.AppendLine("}});");
			script.AppendLine("}catch(e){");
			script.AppendLine("retStr = '-1|' + e.description;");
			script.AppendLine("}");
			script.AppendLine("return retStr;");
			script.AppendLine("}");
			script.AppendLine("function RefreshSignForPDF(path)	{");
			script.AppendLine("var retStr = '';");
			script.AppendLine("try{");
			script.AppendLine("setCAInfo();");
			script.AppendLine("$.ajax({ url: path + \"/convert/FWrandom.jsp?ran=2\", async: false, success: function (randomStr) {");
			script.AppendLine("var signedData = BCSignObject.SignedData(randomStr);");
			script.AppendLine("if((signedData.length>0)&&(signedData!='error!'))");
			script.AppendLine("	{");
			script.AppendLine("		retStr = '1' + '|' + cert.getCertSN() + '|' + signedData;");
			script.AppendLine("	}");
			script.AppendLine("	else");
			script.AppendLine("	{");
			script.AppendLine("		retStr ='-1|刷新签名失败';");
			script.AppendLine("	}");
			script.AppendLine("}});");
			script.AppendLine("}");
			script.AppendLine("catch(e)");
			script.AppendLine("{");
			script.AppendLine("retStr = '-1|' + e.description;");
			script.AppendLine("}");
			script.AppendLine("return retStr;");
			script.AppendLine("}");
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			// Embeds a zero-size object under the ID BCSignObject; the script from EpClientJS
			// calls it by that ID.
			html.AppendLine("<OBJECT ID=\"BCSignObject\" CLASSID=\"CLSID:3A47699B-ABDB-46D9-9E76-F08ADF626A02\" Width=\"0\" Height=\"0\" ></OBJECT>");
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return "6";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			string uniqueId;
			try
			{
				// Uses its own local manager, store and certificate, so the shared fields and the
				// cached selection stay untouched.
				KeyManager keyManager = new KeyManagerClass();
				KeyStore keyStore = new KeyStoreClass();
				keyManager.EnumKeyStore();
				Cert cert = new CertClass();
				int certCount = keyManager.GetCertCount();
				if (certCount > 2)
				{
					keyManager.ShowCertsDlg(3, 1);
					keyManager.GetSelectedCert(cert);
				}
				else
				{
					// With no certificates it returns an empty string right away; the count of
					// zero is never passed to the loop.
					if (certCount == 0)
					{
						uniqueId = "";
						return uniqueId;
					}
					for (int i = 0; i < certCount; i++)
					{
						cert.SetCert(keyManager.GetCert(i));
						if (cert.CertUsage == 1)
						{
							keyManager.InitKeyStoreByIndex(i, keyStore);
							break;
						}
					}
				}
				// Reads the unique ID of the chosen certificate. If no certificate among one or
				// two has usage 1, this is the ID of the last one loaded.
				uniqueId = cert.GetUniqueId();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "GetDeviceNum:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				uniqueId = "";
			}
			return uniqueId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string userPin)
		{
			int result;
			try
			{
				KeyManager keyManager = new KeyManagerClass();
				KeyStore keyStore = new KeyStoreClass();
				keyManager.EnumKeyStore();
				Cert cert = new CertClass();
				int certCount = keyManager.GetCertCount();
				if (certCount > 2)
				{
					keyManager.ShowCertsDlg(3, 1);
					keyManager.GetSelectedCert(cert);
				}
				else
				{
					if (certCount == 0)
					{
						this.ShowLog("请检查USBKey并确保控件或者USBKey驱动正常安装");
						result = 0;
						return result;
					}
					for (int i = 0; i < certCount; i++)
					{
						cert.SetCert(keyManager.GetCert(i));
						if (cert.CertUsage == 1)
						{
							keyManager.InitKeyStoreByIndex(i, keyStore);
							break;
						}
					}
				}
				// Returns 1 when the store accepts the PIN, which SetWorkPin signals with 0, and 0
				// when the PIN is rejected or no certificate exists. The PIN is checked but not
				// stored in the pin field.
				if (keyStore.SetWorkPin(userPin) == 0)
				{
					result = 1;
				}
				else
				{
					this.ShowLog("请检查USBKey并确保控件或者USBKey驱动正常安装");
					result = 0;
				}
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "CheckUserPin:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
				// An exception is reported as 2, which is separate from the rejection code 0.
				result = 2;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			// Does no enumeration or selection, so it reports the type of whichever certificate
			// the last Init call left in currentCert.
			return this.currentCert.CertType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Builds a new dictionary with fixed sample values on each call, so callers can change
			// it freely. The keys are notesign, dataxml and dataxmlsign.
			return new Dictionary<string, string>
			{
				{
					"notesign",
					"682b2141da5e3cb92f2f11df12244bdb130d74d93c7733f4bd51bf4a54f478aa"
				},
				{
					"dataxml",
					"<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<root>\r\n<行号>12</行号>\r\n<合同编码>1234556</合同编码>\r\n<单价>120.12</单价>\r\n<数量>89</数量>\r\n<价格>3</价格>\r\n<品名>11111</品名>\r\n</root>"
				},
				{
					"dataxmlsign",
					"MIIYjgYJKoZIhvcNAQcCoIIYfzCCGHsCAQExGDAWBgoqgRyG9zABAQIBAwEBMQgwBgYCKgMEAQEwXwYKKoEchvcwAQECAzFROE9OIHwTBiM8cm9vdD4gfBMTIDx122GQzE4gfBMTIDw5Nz3dLol85WuGPC9yb290PiB8EyAxMGNlZWE3NDdjZjRmNjdlMDM3NDEyMTATDzIwMTUwMjA5MTcwOTM5WqCCE+EwggZ6MIIGHaADAgECAggQAAAAAAy/FDANBgkqhkiG9w0BAQUFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MSAwHgYDVQQDDBdDRkNBIEFDUzIwMCBPQ0EyMSDlhbExMB4XDTE0MTIwOTE1NTU1OFoXDTE2MTIwOTE1NTU1OA8yMTE0MTIwOTE1NTU1OFowJjERMA8GA1UEChQI5Zub5YWxMTExETAPBgNVBAsUCFRlc3RaWDAyMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAoxLzSVYIj6IhvnLWAvA1cCNT0GG6GcpxEk3OwqYugkZ/gHS48WXPM9rVlkPSoBaWBmVvziMA0IhWAVhIiU/kLATjBRJ+gv90FdmynQplsfli6FKx93FXgrcfNJHaeUlgTmsh5J56nn8pJr1bc6mZatOJtz3uhRZWuWEThueFoQIPdLuHutZRbwP5bo2AL/5u0qGRSEp/mBfpE4JEfH6gcioI3STnL3olZitSjFKMy/1Bqt4FNypj1PxXBpvQBtm0X5jrnN9vfGPectg/T7rBJ29qCieEKh0wTlOQ6nhCCFmS5ViFVoU3NR0g/1AhSUrhao7KYA57r1Hu4x2skiv7wwIDAQABo4IEtTCCBLEwHwYDVR0jBBgwFoAUG/h2XBfnoNVwMkntCEqRLoB5/TEwDAYDVR0TBAUwAwEB/zAOBgNVHQ8BAf8EBAMCBsAwFgYDVR0gAQEABAwwCjAIBgYqgyASAQMwZQYJYIZIAYb4QgINMFgwVgYIKwYBBQUHAgEWSmh0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTUuaHRtPx2AxvHMD3pv1Y64kHnh45104tSLwoTMiEq5hppD+TEwgZYGCGCBWgoKDAIgkYYwIaIfoB2kGzAZMRcwFQYDVQQDDA7ov5jmnInor4HkuaYyMBOgEaAPgQ0wMDAwMTExMXg0N3k0YTKgIAYHKYF7AQECAQOgFQwTMTEwOTEwMjQxMDAxMDgwOTcwMDAwGgYHKoMGgxwBAQMEDwwNeGdteTAwMTU5MDYwMjQwg7PBATCCAvIGA1UdCQSCAukwggLlMAkGCCqDGgyaRQEBMGkGCCsGAQUFBwEBBF0wWzAqBggrBgEFBQcwAYYeaHR0cDovL29jc3AuY2ZjYS5jb20uY24vYWNzMjAwMC8wLQYIKwYBBQUHMAKGIWh0dHA6Ly9vY3NwLmNmY2EuY29tLmNuL2FjczIwMDAvYWNzMjAwMjBbBgNVHR8EVDBSMCOgIaAfhh1odHRwOi8vbGRhcDEuY2ZjYS5jb20uY24vYWNzMjAwMDArBgNVHRAEJDAigA8yMDE0MTIwOTE1NTU1OFqBDzIwMTYxMjA5MTU1NTU4WjAfBgNVHSMEGDAWgBQlyC0A1C5EaiLuP0uMd4lr/o2nJzAdBgNVHQ4EFgQUmWw7mPSoJmclJiS90YgzLVUiuggwggE4BgNVHSAEggEvMIIBKzCCASkGByqDHA2CzmEBMIIBGDCBzQYIKwYBBQUHAgIwgcAagb1eWI7XR2VybWFuVHJ1c3TkvqHnlLXlrZDorqTor4HmnI3liqHns7vnu5/kvb/nlKjnu5/kuIDnvZHnu5zkv6Hku7vlj4rkv6Hmga/mnI3liqHns7vnu5/lkIzml7bkvb/nlKjjgIHnlLXlrZDorqTor4Hor4TkvLDku6Dns7vnu5/jgIHnlLXlrZDnrb7nu5/kuK7nlKjkvdzmlrnms5XlvovnrYnor4HmioDmnK/mlK/mjIHvvIzlhbfkvZPkv6Hmga/lj4LojIPor6Xlh4blhoznmoTmnInlhbPpg6jpl6jigJzkv6Hmga/lj4LogIPigJ3jgIJGOTLpnpPkv6HmgaflrqHlrqTkv6HnlaznrqjnkIbkuK3lv4PvvIhodHRwOi8vd3d3LmNmY2EuY29tLmNu77yJIAYIKwYBBQUHAQMEFDASMAgGBiqBGgECATAGAYEaAQIBMB0GA1UlJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAY63io9kT3+nnBkKmH2CT0svj/6Q9ZGRj4tAo9YyJTm81wdIGnzo/FQ5ObtEJl4OQ7a4JKtuv0T+09a6nqBWNobzdByRhBpFrfsq7XFuAIJ4Z8eEG2MK29fJCZEg+5Uh/f6EMRS5ufSbU6no6MW1r9jv2y4YFBvOD2dS/2rasr25gaOQyRRXaBX51kHnNo2weJYH/anrGwKnl63ZdhEAFk3RQ04fifbUJvHRqaU8LRBV0va0AKRVQ/ErkOkDNdAj115dp52LkefKJbP9QU8rjZzGwd1MCt8YQDSrF549RQntLALszgdkJnq01Si1XHz31zf3zu09g28NhC2Ku2QiAUzGCBJgwggSUAgEBMGUwWzELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEgMB4GA1UEAwwXQ0ZDQSBBQ1MyMDAgT0NBMiDlhbECCBAAAAAADL8UMAwGCCqDHAEBBQUAMCMCEQCiBSfyIj29hL9Ndtq51eV5GA8yMDE1MDIwOTE3MjAxNFqgWjA4BgkqhkiG9w0BCQQxKwQp64Sm5oNP5LTLPuaFsXfI5Dqc6muO8Ix7V+WVjj5TYs590S5jCbxiMB4GBiqDHAIBAQIEFBMSeG1sbnoxNDcyODkzMjIwYkw2MGACAQEGCioDHIbvMgECAQIwTTAQBggqgR6G7zIBBAEEAjAwBAD4m6dyV+s7t56AKNPVIJOaozs34jaU27P/Jw+5VBw3ZLQtf2GU76gFTct1jQZGOm7DfuMxTmugggN/MIIDezCCA3cwggLfoAMCAQICBgEyWTmIsTANBgkqhkiG9w0BAQUFADBlMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MSAwHgYDVQQDDBdDRkNBIEFDUzIwMCBPQ0EyMSDlhbEwHhcNMTQxMjIzMDk1NTU4WhcNMTcxMjIzMDk1NTU4WjBpMQswCQYDVQQGEwJDTjEZMBcGA1UEChQQ5Lit5Zu96L+Q6YCa6IKh6IKhMQ4wDAYDVQQKFAVzeXN0ZDEPMA0GA1UEChQGc2VydmljZTEYMBYGA1UEAwwPb2Nzcy5jZmNhLmNvbS5jbjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAo6TIPUfHFJaGS8zEyKpVH5+7F9CJPhMdcCbzvUB/j2JmRBoDdsK6jSjxCX1k4c7JeGytN4qPMPURogdDJuMZaSlgWh+8KHbDYGpC+L6WVR1iXoKMpAyb5wDPJuLv0+QCuTrlRWX7CmSzQDMBJ7ZNhBlI1kt2bhj4ADTFevU+XxcCAwEAAaOCAQwwggEIMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgXgMBYGA1UdIAQPMA0wCwYJKoMajIpFAQlAMIGfBgNVHSMEgZcwgZSAFCXILQDULkRqIu4/S4x3iWv+jacnoWmkZzBlMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MSAwHgYDVQQDDBdDRkNBIEFDUzIwMCBPQ0EyMSDlhbGCCCsGAQUFBwEDMB8GA1UdEQQYMBaBFHBtaXo5NzFAYW91Y2hhbmcuY29tMA0GCSqGSIb3DQEBBQUAA4IBAQBu+8ncZIEEwnDa2Ig3CQB7UGStid/2P3yu6lmW1xhIS61mxmFk5Z7qvMk8KRYciZOsfUNeHh9D6vhKTreJWLTAGoPU9lfrbAFmz31wT2V5oWTVG3PYvxmYjknrIN8wpkActaCfFBQWLB/OguqHtEfAR+1s6oSYaWF1j6gCln2K9Jlffw/blkbp7CU3YOVVIVVDesSqKHMu8YPUlbcCZdmr+EGus0y0Zf/2p0xBsji9Z8fRbEgBLQ9cyaciT8/lAEE7fsc9suCvOo9BIRCUJeDxvaZvgzRwrUptnFOGDIyAQAjaCDblEpblzIgAG7e8ahPIXnqp6L2LF5zbZNYjnhWTMYICJTCCAiECAQEwazBlMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MSAwHgYDVQQDDBdDRkNBIEFDUzIwMCBPQ0EyMSDlhbECBgEyWTmIsTAJBgUrDgMCGgUAMA0GCSqGSIb3DQEBAQUABIGAJSFpuNjs4MeLr+NS2olJoRaMk12r4SvbPh+nwlZQzjhBQRq6CL/oLVTKZzz5fEzlhPcIbExoMe0iHLucwNLMkeLTJRZMmskJyhqnOeiVWBkt/BbxM5+0mMKCgHiTxNngY8giHkubSnSsk/SBmdUWLvp/b22C//LRggOTSJ2BMyk="
				}
			};
		}
	}
}
