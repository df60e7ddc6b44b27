/*
 * Wraps two certificate back ends behind the NorvoBex CommonCA contract: an EpCertToolLib
 * certificate collection filtered by issuer, and a COM control created by CLSID and driven by
 * late-bound InvokeMember calls with a handle from OpenCF. CAInit must run first because it
 * creates both the collection and the control that later calls use. CertInit, SignData,
 * CheckUserPin, GetDeviceNum and the encryption path choose the back end by trying to load a
 * signing certificate and record the choice in useCertificateStore, which every getter then reads.
 * The encryption and decryption paths share a chunk separator, and the class also emits
 * client-side script that creates the browser ActiveX controls.
 */
using NorvoBex;
using LicenseDialog = PinDialogs.PinDialog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace CertificateAdapters
{
	/// <summary>
	/// Most overrides catch every exception, log it and return "" or 0; GetDeviceNum and
	/// GetDeviceNumWithLic instead log and rethrow.
	/// </summary>
	class CertificateProvider2 : NorvoBex.CommonCA
	{
		/// <summary>
		/// Handle returned by the control's OpenCF; every later control call that works on the
		/// device passes it back as the first argument.
		/// </summary>
		private string cfHandle = "";

		/// <summary>
		/// Late-bound COM object created in CAInit; it is only reached through reflection, so a
		/// misspelled member name fails at run time, not at compile time.
		/// </summary>
		private Object cfControl;

		/// <summary>
		/// Signing certificate text read from the control in control mode; EnsureSignCertContent
		/// refills it when it is empty.
		/// </summary>
		private string signCertContent = "";

		/// <summary>
		/// Encryption certificate text read once in CertInit; unlike the signing content it is not
		/// refilled on demand.
		/// </summary>
		private string encryptCertContent = "";

		/// <summary>
		/// Set by the constructor and returned as is by GetProgID.
		/// </summary>
		private string[] progIds = null;

		/// <summary>
		/// Signing certificate chosen from the collection in store mode; it stays null when nothing
		/// matched.
		/// </summary>
		private EpCertToolLib.CertificateX signCertificate = null;

		/// <summary>
		/// Encryption certificate chosen from the collection in store mode.
		/// </summary>
		private EpCertToolLib.CertificateX encryptCertificate = null;

		/// <summary>
		/// Shared by both Load methods, which overwrite its filter properties before each Load;
		/// SignData, CheckUserPin and the device-number methods replace it with a new instance.
		/// </summary>
		private EpCertToolLib.CertificateCollectionX certificateCollection = null;

		/// <summary>
		/// True selects the certificate store back end, false the control; later calls keep
		/// whatever value the last chooser left.
		/// </summary>
		private bool useCertificateStore = false;

		public override Int32 CAType()
		{
			return 210;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		/// <summary>
		/// Loads certificates matching the configured issuer and a key-usage value of 32; no match
		/// or an exception gives false and leaves signCertificate as it was, so callers test the
		/// field rather than the return value.
		/// </summary>
		public bool LoadSignCertificate()
		{
			try
			{
				certificateCollection.Quiet = 1;
				certificateCollection.CryptoInterface = 3;
				certificateCollection.ProviderModuleName = "wxkc3r6nbc";
				certificateCollection.CF_KeyUsage = 32;
				certificateCollection.CF_Issuer_Contains = GetIssuer();
				// The result is read as a match count: 0 means none, 1 takes the only certificate,
				// and any other value opens a selection dialog.
				Int32 result = certificateCollection.Load();
				if (result == 0)
				{
					return false;
				}
				else if (result == 1)
				{
					signCertificate = certificateCollection.GetAt(0);
					signCertificate.Quiet = 1;
					return true;
				}
				else
				{
					signCertificate = certificateCollection.SelectCertificateDialog();
					signCertificate.Quiet = 1;
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Mirrors LoadSignCertificate but filters with a key-usage value of 16 and fills
		/// encryptCertificate.
		/// </summary>
		public bool LoadEncryptCertificate()
		{
			try
			{
				certificateCollection.Quiet = 1;
				certificateCollection.CryptoInterface = 3;
				certificateCollection.ProviderModuleName = "wxkc3r6nbc";
				certificateCollection.CF_KeyUsage = 16;
				certificateCollection.CF_Issuer_Contains = GetIssuer();
				Int32 result = certificateCollection.Load();
				if (result == 0)
				{
					return false;
				}
				else if (result == 1)
				{
					encryptCertificate = certificateCollection.GetAt(0);
					encryptCertificate.Quiet = 1;
					return true;
				}
				else
				{
					encryptCertificate = certificateCollection.SelectCertificateDialog();
					encryptCertificate.Quiet = 1;
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the SecCardIssuer app setting, or "" when it is missing or empty, and both Load
		/// methods use it as the issuer-contains filter.
		/// </summary>
		public override string GetIssuer()
		{
			string value = ConfigurationManager.AppSettings["SecCardIssuer"];
			if (string.IsNullOrEmpty(value))
			{
				value = "";
			}

			return value;
		}

		/// <summary>
		/// Returns 1 when both COM objects are created and 0 after logging the failure; on failure
		/// the fields keep their previous values.
		/// </summary>
		public override int CAInit(int nCFMNumber)
		{
			try
			{
				certificateCollection = new EpCertToolLib.CertificateCollectionXClass();
				Type authControlType = Type.GetTypeFromCLSID(System.Guid.Parse("9418568A-1201-4443-9F7A-268BF5CD081D"));
				cfControl = Activator.CreateInstance(authControlType);
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "初始化Java证书失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Drops all COM references, so CAInit has to run again before any other call.
		/// </summary>
		public override void CAClose()
		{
			cfControl = null;
			certificateCollection = null;
			signCertificate = null;
			encryptCertificate = null;
		}

		/// <summary>
		/// Store mode wins when a signing certificate loads; otherwise the control is opened and
		/// both certificates are read, with a selector of 1 for the signing one and 0 for the
		/// encryption one. Returns 1 on success, and 0 when OpenCF gives an empty handle or an
		/// exception is thrown.
		/// </summary>
		public override int CertInit(int nCFMNumber, string nCFMPassword, string nCFPassword)
		{
			try
			{
				LoadSignCertificate();
				// A failed load leaves the field unchanged, so a signing certificate kept from an
				// earlier call also selects store mode here.
				if (signCertificate != null)
				{
					LoadEncryptCertificate();
					useCertificateStore = true;
					return 1;
				}

				useCertificateStore = false;
				cfHandle = cfControl.GetType().InvokeMember("OpenCF", BindingFlags.InvokeMethod, null, cfControl,
					null).ToString();
				if (string.IsNullOrEmpty(cfHandle))
				{
					return 0;
				}
				signCertContent = cfControl.GetType().InvokeMember("ReadCertEx", BindingFlags.InvokeMethod, null, cfControl,
					new object[] { cfHandle, 1 }).ToString();
				encryptCertContent = cfControl.GetType().InvokeMember("ReadCertEx", BindingFlags.InvokeMethod, null, cfControl,
					new object[] { cfHandle, 0 }).ToString();
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "初始化Java证书失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Takes the current signing content. When it is empty, the method reads it again through
		/// the control into signCertContent, and it returns false only if the text is still empty.
		/// </summary>
		private bool EnsureSignCertContent(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				s = signCertContent = cfControl.GetType().InvokeMember("ReadCertEx", BindingFlags.InvokeMethod, null, cfControl,
					new object[] { cfHandle, 1 }).ToString();

				if (string.IsNullOrEmpty(s))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Store mode reads the serial from the certificate object. Control mode asks
		/// GetCertBaseInfoEx for field selector 2 of the signing content, and both modes give "" on
		/// failure.
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				if (useCertificateStore)
				{
					if (signCertificate == null)
					{
						LoadSignCertificate();
					}
					return signCertificate.SerialNumber;
				}
				else
				{
					if (EnsureSignCertContent(signCertContent))
					{
						return cfControl.GetType().
											InvokeMember("GetCertBaseInfoEx", BindingFlags.InvokeMethod, null, cfControl,
											new object[] { signCertContent, 2 }).ToString();
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "获取证书序列号失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Same pattern as GetCertSN with selector 49; store mode returns the certificate's
		/// FriendlyName.
		/// </summary>
		public override string GetCertUnitName()
		{
			try
			{
				if (useCertificateStore)
				{
					if (signCertificate == null)
					{
						LoadSignCertificate();
					}
					return signCertificate.FriendlyName;
				}
				else
				{
					if (EnsureSignCertContent(signCertContent))
					{
						return cfControl.GetType().
											InvokeMember("GetCertBaseInfoEx", BindingFlags.InvokeMethod, null, cfControl,
											new object[] { signCertContent, 49 }).ToString();
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "获取使用者信息失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Same pattern with selector 6; store mode returns NotAfterSystemTime as the library
		/// formats it.
		/// </summary>
		public override string GetCertValidDate()
		{
			try
			{
				if (useCertificateStore)
				{
					if (signCertificate == null)
					{
						LoadSignCertificate();
					}
					return signCertificate.NotAfterSystemTime;
				}
				else
				{
					if (EnsureSignCertContent(signCertContent))
					{
						return cfControl.GetType().
											InvokeMember("GetCertBaseInfoEx", BindingFlags.InvokeMethod, null, cfControl,
											new object[] { signCertContent, 6 }).ToString();
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "获取证书有效期失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Same pattern with selector 33; pKeyType is not read, and store mode returns the Issuer
		/// property.
		/// </summary>
		public override string GetCertDN(string pKeyType)
		{
			try
			{
				if (useCertificateStore)
				{
					if (signCertificate == null)
					{
						LoadSignCertificate();
					}
					return signCertificate.Issuer;
				}
				else
				{
					if (EnsureSignCertContent(signCertContent))
					{
						return cfControl.GetType().
											InvokeMember("GetCertBaseInfoEx", BindingFlags.InvokeMethod, null, cfControl,
											new object[] { signCertContent, 33 }).ToString();
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "获取颁发者信息失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Uses the encryption certificate, not the signing one; control mode passes
		/// encryptCertContent straight to GetCertBaseInfoEx with selector 49153, without a refill
		/// step, and failures go to ShowLog rather than WriteLog.
		/// </summary>
		public override string GetCertSKID()
		{
			try
			{
				if (useCertificateStore)
				{
					if (encryptCertificate == null)
					{
						LoadEncryptCertificate();
					}
					return encryptCertificate.CertSubjectKeyID;
				}
				else
				{
					return cfControl.GetType().
										InvokeMember("GetCertBaseInfoEx", BindingFlags.InvokeMethod, null, cfControl,
										new object[] { encryptCertContent, 49153 }).ToString();
				}
			}
			catch (Exception ex)
			{
				ShowLog("获取证书SKID失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns the signing certificate text: the Content property in store mode, or the cached
		/// or re-read control text.
		/// </summary>
		public override string GetCertConext()
		{
			try
			{
				if (useCertificateStore)
				{
					if (signCertificate == null)
					{
						LoadSignCertificate();
					}
					return signCertificate.Content;
				}
				else
				{
					if (EnsureSignCertContent(signCertContent))
					{
						return signCertContent;
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "获取证书详情失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Chooses the back end again on every call by replacing the collection and reloading;
		/// store mode returns PKCS1String of the data, and control mode first unlocks the device
		/// and then calls P7SignDataByUser. nSignMehod is not read.
		/// </summary>
		public override string SignData(string strData, short nSignMehod)
		{
			try
			{
				certificateCollection = new EpCertToolLib.CertificateCollectionXClass();
				LoadSignCertificate();
				// The flag is only set to true here, so a false value is never restored by this
				// method.
				if (signCertificate != null)
				{
					LoadEncryptCertificate();
					useCertificateStore = true;
				}
				if (useCertificateStore)
				{
					if (signCertificate == null)
					{
						LoadSignCertificate();
					}
					return signCertificate.PKCS1String(strData);
				}
				// An unlock refusal gives "" without an exception, so nothing is logged for it.
				if (EnsureCfUnlocked())
				{
					return cfControl.GetType().
										InvokeMember("P7SignDataByUser", BindingFlags.InvokeMethod, null, cfControl,
										new string[] { cfHandle, strData }).ToString();
				}

				return "";
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "签名值计算失败：" + ex.Message + Environment.NewLine +
					"详细信息：" + ex.StackTrace + "  原文： " + strData);
				return "";
			}
		}

		/// <summary>
		/// Returns true when IsCFOpend reports the device open. Otherwise it shows a modal PIN
		/// dialog and allows one verification attempt; any answer other than "1" shows an error box
		/// and returns false.
		/// </summary>
		private bool EnsureCfUnlocked()
		{
			if (Convert.ToBoolean(cfControl.GetType().InvokeMember("IsCFOpend", BindingFlags.InvokeMethod, null, cfControl,
					new string[] { cfHandle })))
			{
				return true;
			}

			LicenseDialog passwordDialog = new LicenseDialog();
			passwordDialog.ShowDialog();
			String password = passwordDialog.GetPassword();
			if (cfControl.GetType().InvokeMember("VerfiyCFPassWord", BindingFlags.InvokeMethod, null, cfControl,
						new string[] { cfHandle, password }).ToString() == "1")
			{
				return true;
			}

			MessageBox.Show("CF口令错误！");
			return false;
		}

		/// <summary>
		/// Returns "0" for a valid signature and "1" for an invalid one or any exception.
		/// base64String is the signer certificate, parsed here only to read its issuer, and
		/// nHashMethod, strHexSN, nVerifySNType and nRealtime are not read.
		/// </summary>
		public override string DataVerify(string oriData, string base64String, string strSignValue,
			short nHashMethod, string strHexSN, short nVerifySNType, short nRealtime)
		{
			try
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(base64String));

				// Issuers containing this text are verified with PKCS1Verify in the certificate
				// library; every other certificate goes to the control's VerifySignBy.
				if (x509Certificate.Issuer.Contains("BGCA"))
				{
					if (certificateCollection == null)
					{
						// The collection is only needed as a factory for CreateCertificateBase64,
						// so one is created when CAInit has not run.
						certificateCollection = new EpCertToolLib.CertificateCollectionXClass();
					}
					EpCertToolLib.CertificateX verifyCertificate = certificateCollection.CreateCertificateBase64(base64String);
					if (verifyCertificate.PKCS1Verify(strSignValue, oriData).ToString() == "1")
					{
						return "0";
					}
					else
					{
						return "1";
					}
				}
				else
				{
					if (cfControl.GetType().InvokeMember("VerifySignBy", BindingFlags.InvokeMethod, null, cfControl,
							new string[] { base64String, oriData, strSignValue }).ToString() == "1")
					{
						return "0";
					}
					else
					{
						return "1";
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "签名验证失败：" + ex.Message + Environment.NewLine +
					"详细信息：" + ex.StackTrace + Environment.NewLine + "         OriData:" + oriData
					+ Environment.NewLine + "         Cert:" + base64String +
					Environment.NewLine + "         SingValue:" + strSignValue);
				return "1";
			}
		}

		/// <summary>
		/// Always reports "1", which in DataVerify's convention is the failure value.
		/// </summary>
		public override string DataVerifyOnServer(string oriData, string base64String, string strSignValue)
		{
			return "1";
		}

		/// <summary>
		/// Store mode returns the encryption certificate's Content; control mode reads it again
		/// with selector 0.
		/// </summary>
		public override string GetCertEncrypt()
		{
			try
			{
				if (useCertificateStore)
				{
					if (encryptCertificate == null)
					{
						LoadEncryptCertificate();
					}
					return encryptCertificate.Content;
				}
				else
				{
					return cfControl.GetType().
										InvokeMember("ReadCertEx", BindingFlags.InvokeMethod, null, cfControl,
										new object[] { cfHandle, 0 }).ToString();
				}
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "获取证书加密证书失败：" + ex.Message + Environment.NewLine +
					"详细信息：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Two sources of the public key: a certificate file at strSavePath, or the current back
		/// end. In control mode the data is split into 200-character chunks that are encrypted one
		/// by one and joined with the same nine-ampersand separator that GetDecryptSK splits on;
		/// store mode encrypts the whole string in one call.
		/// </summary>
		public override string GetEncryptSK(string strData, string strSavePath)
		{
			string result = "";
			if (File.Exists(strSavePath))
			{
				ShowLog("证书文件存在");
				//使用文件中证书进行加密
				string pubKey = File.ReadAllText(strSavePath).Replace("-----BEGIN CERTIFICATE-----", "").
					Replace("-----END CERTIFICATE-----", "");
				pubKey = pubKey.Replace("\r", "");
				pubKey = pubKey.Replace("\n", "");
				System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(pubKey));
				if (x509Certificate.Issuer.Contains("BGCA"))
				{
					// This assignment persists, so the file's issuer switches later calls of this
					// instance into store mode as well.
					useCertificateStore = true;
				}
				try
				{
					if (useCertificateStore)
					{
						pubKey = pubKey.Replace("\r", "");
						pubKey = pubKey.Replace("\n", "");
						EpCertToolLib.CertificateX fileCertificate = certificateCollection.CreateCertificateBase64(pubKey);
						result = fileCertificate.PublicEncrypt(strData);
						return result;
					}

					List<string> stringList = new List<string>();
					if (strData.Length > 200)
					{
						string tempStr = "";
						int nIndex = 0;
						// Example: 450 characters gives 450/200 = 2 full chunks (0-199, 200-399),
						// and nIndex ends at 2; 400 < 450 then adds the last 50 characters, while
						// exactly 400 characters adds no remainder.
						for (; nIndex < strData.Length / 200; nIndex++)
						{
							tempStr = strData.Substring(nIndex * 200, 200);
							stringList.Add(tempStr);
						}
						if (nIndex * 200 < strData.Length)
						{
							tempStr = strData.Substring(nIndex * 200, strData.Length - nIndex * 200);
							stringList.Add(tempStr);
						}
					}
					else
					{
						// Strings of 200 characters or fewer, including "", stay as a single
						// chunk.
						stringList.Add(strData);
					}

					foreach (string str in stringList)
					{
						// In this file branch the control gets the chunk and the certificate text,
						// not the device handle.
						result += cfControl.GetType().InvokeMember("EDPublickEncryByCert", BindingFlags.InvokeMethod, null, cfControl,
							new string[] { str, pubKey }).ToString() + "&&&&&&&&&";
					}
					// Removes the separator added after the last chunk; the list always holds at
					// least one entry, so the result is never shorter than the separator.
					result = result.Substring(0, result.Length - "&&&&&&&&&".Length);
					return result;
				}
				catch (Exception ex)
				{
					WriteLog(LogLevel.Error, "公钥加密错误：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
					return "";
				}
				finally
				{
					// Runs on every exit from the file branch, including the early returns.
					File.Delete(Application.StartupPath + "\\temp.cer");
				}
			}

			ShowLog("证书文件不存在");
			try
			{
				// Without a file, the key comes from the encryption certificate in store mode, or
				// from the device through the handle, a chunk and the value 0 in control mode.
				LoadEncryptCertificate();
				if (encryptCertificate != null)
				{
					LoadEncryptCertificate();
					useCertificateStore = true;
				}
				if (useCertificateStore)
				{
					result = encryptCertificate.PublicEncrypt(strData);
				}
				else
				{
					List<string> stringList = new List<string>();
					if (strData.Length > 200)
					{
						string tempStr = "";
						int nIndex = 0;
						for (; nIndex < strData.Length / 200; nIndex++)
						{
							tempStr = strData.Substring(nIndex * 200, 200);
							stringList.Add(tempStr);
						}
						if (nIndex * 200 < strData.Length)
						{
							tempStr = strData.Substring(nIndex * 200, strData.Length - nIndex * 200);
							stringList.Add(tempStr);
						}
					}
					else
					{
						stringList.Add(strData);
					}

					foreach (string str in stringList)
					{
						result += cfControl.GetType().InvokeMember("EDPublickEncryByCert", BindingFlags.InvokeMethod, null, cfControl,
							new object[] { cfHandle, str, 0 }).ToString() + "&&&&&&&&&";
					}
					result = result.Substring(0, result.Length - "&&&&&&&&&".Length);
				}
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "公钥加密错误：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Store mode reloads the encryption certificate and decrypts the whole string. Control
		/// mode unlocks the device, splits on the nine-ampersand separator, decrypts each chunk and
		/// concatenates the plain text in order.
		/// </summary>
		public override string GetDecryptSK(string strData)
		{
			string result = "";
			string strTempResult = "";
			try
			{
				if (useCertificateStore)
				{
					LoadEncryptCertificate();
					result = encryptCertificate.PrivateDecrypt(strData);
					return result;
				}
				if (EnsureCfUnlocked())
				{
					foreach (var tempData in strData.Split(new[] { "&&&&&&&&&" }, StringSplitOptions.None))
					{
						result = cfControl.GetType().InvokeMember("EDPrivateKeyDecry", BindingFlags.InvokeMethod, null, cfControl,
							new object[] { cfHandle, tempData, 0 }).ToString();
						strTempResult += result;
					}
					return strTempResult;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "私钥解密错误：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Builds browser script that creates each client ActiveX object inside its own try/catch,
		/// so a missing control leaves only its variable unset. It also embeds the license from
		/// SecCardLisence and a temporary page path.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			string htmlBlockContent = "";
			string licenseInformation = ConfigurationManager.AppSettings["SecCardLisence"];
			if (string.IsNullOrEmpty(licenseInformation))
			{
				licenseInformation = "";
			}
			string signatureRenderControlSN = ConfigurationManager.AppSettings["SignatureRenderControlSN"];
			if (string.IsNullOrEmpty(signatureRenderControlSN))
			{
				// This value is spliced into the script without quotes as the ActiveX constructor
				// argument, so "{}" is used when the setting is absent.
				signatureRenderControlSN = "{}";
			}
			if (HttpContext.Current != null)
			{
				// Example: ApplicationPath "/app" at millisecond 37 gives "/app/temp37.htm", and
				// "/" trims to "" to give "/temp37.htm". Outside an HTTP request the path stays
				// "".
				htmlBlockContent = HttpContext.Current.Request.ApplicationPath.TrimEnd('/')
					+ "/temp" + System.DateTime.Now.Millisecond.ToString() + ".htm";
			}
			StringBuilder buff = new StringBuilder();

			// Stays empty, so it adds nothing to the ProgIDs it is spliced into.
			string strAlvorioClientJS = "";
			buff.AppendLine("try {");
			buff.AppendLine("    var _AlvorioSignAuthLogin=new ActiveXObject(\".AlvorioSignAuthLogin\");");
			buff.AppendLine("} catch(e) {\r\n}\r\ntry {\r\n    var _AlvorioSignWebOffice=new ActiveXObject(\"" + strAlvorioClientJS + ".AlvorioSignWebOffice\");");
			buff.AppendLine("} catch(e) {\r\n}\r\ntry {\r\n    var _AlvorioSignPicture=new ActiveXObject(\"" + strAlvorioClientJS + ".AlvorioSignPicture\");");
			buff.AppendLine("} catch(e) {\r\n}");
			buff.AppendLine("try {\r\n    var _AlvorioSignForm=new ActiveXObject(\".AlvorioSignForm\");\r\n} catch(e) {\r\n}");
			buff.AppendLine("try {\r\n    var _AlvorioSignDecrypt=new ActiveXObject(\".AlvorioSignDecrypt\");\r\n} catch(e) {\r\n}");
			buff.AppendLine("try {\r\n    var _AlvorioVedioRecord=new ActiveXObject(\".AlvorioVedioRecord\");\r\n} catch(e) {\r\n}");
			buff.AppendLine("try {\r\n    var _AlvorioCertOperation=new ActiveXObject(\".AlvorioCertOperation\");\r\n} catch(e) {\r\n}");
			buff.AppendLine("try {\r\n    var _AlvorioReadSeal=new ActiveXObject(\".AlvorioReadSeal\");\r\n} catch(e) {\r\n}");
			buff.AppendLine("try {\r\n    var _SignatureClient=new ActiveXObject(\".SignatureClient\");\r\n} catch(e) {\r\n}");
			buff.AppendLine("try {\r\n    var _AlvorioPrintSetup=new ActiveXObject(\".AlvorioPrintSetup\");\r\n} catch(e) {\r\n}");
			buff.AppendLine("var _SecCardLicense=\"" + licenseInformation + "\";");
			buff.AppendLine("try {\r\n    var _AlvorioUtil=new ActiveXObject(\".AlvorioUtil\");\r\n} catch(e) {\r\n}");
			buff.AppendLine("try {\r\n    var _SignatureRenderControl=new ActiveXObject(" + signatureRenderControlSN + ");\r\n    _SignatureRenderControl.XSAddAboutLicense(\"" + licenseInformation + "\");\r\n} catch(e) {\r\n}");
			buff.AppendLine("try {\r\n    var _AlvorioCrossPage=new ActiveXObject(\".AlvorioCrossPage\");\r\n} catch(e) {\r\n}");
			buff.AppendLine("try {");
			buff.AppendLine("    var _SignatureRender=new ActiveXObject(\".SignatureRender\");");
			buff.AppendLine("} catch(e) {");
			buff.AppendLine("}");
			buff.AppendLine("var TijiaoHtmlBlock=\"" + htmlBlockContent + "\";");

			return buff;
		}

		/// <summary>
		/// Emits a script object whose function shows an alert when any of thirteen control
		/// variables from EpClientJS is null, asking the user to check antivirus interference
		/// during installation and to restart; _SignatureRenderControl is not among those checked.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder buff = new StringBuilder();
			buff.AppendLine("this.f4e4ad4c7c96400da2fd12c449b8d213cb={");
			buff.AppendLine("YZNQ4J7ANOUPl:function(){");
			buff.AppendLine("if(_AlvorioSignAuthLogin==null||_AlvorioSignWebOffice==null||_AlvorioSignPicture==null||_AlvorioSignForm==null||_AlvorioSignDecrypt==null||_AlvorioVedioRecord==null||_AlvorioCertOperation==null||_AlvorioReadSeal==null||_SignatureClient==null||_AlvorioPrintSetup==null||_AlvorioUtil==null||_AlvorioCrossPage==null||_SignatureRender==null){");
			buff.AppendLine("alert('控件无法使用，请确认安装时杀毒软件是否暂停，安装完毕后请重启');}");
			buff.AppendLine("}};");

			return buff;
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
		/// Needs a live HttpContext, which is not checked here; "/app" becomes "appPath =
		/// '/app/';".
		/// </summary>
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder buff = new StringBuilder();
			string appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
			buff.AppendLine("appPath = '" + appPath + "';");
			return buff;
		}

		/// <summary>
		/// Control mode opens a fresh control instance instead of cfControl and returns 1 only when
		/// VerfiyCFPassWord answers "1", otherwise 0. Store mode asks a hosted AxDocEdit and passes
		/// its code through, uses 2 for an exception inside that block, and 0 for any outer
		/// failure.
		/// </summary>
		public override Int32 CheckUserPin(string userPin)
		{
			object cfObject;
			string handle;
			Int32 result;
			try
			{
				certificateCollection = new EpCertToolLib.CertificateCollectionXClass();
				LoadSignCertificate();
				if (signCertificate == null)
				{
					cfObject = Activator.CreateInstance(Type.GetTypeFromCLSID(System.Guid.Parse("9418568A-1201-4443-9F7A-268BF5CD081D")));
					handle = cfObject.GetType().InvokeMember("OpenCF", BindingFlags.InvokeMethod, null, cfObject, null).ToString();
					if (string.IsNullOrEmpty(handle))
					{
						result = 0;
					}
					else if (cfObject.GetType().InvokeMember("VerfiyCFPassWord", BindingFlags.InvokeMethod, null, cfObject, new string[] { handle, userPin }).ToString().Equals("1"))
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
				}
				else
				{
					AxIWEBOALib.AxDocEdit docEdit = null;
					Form hostForm = null;
					useCertificateStore = true;
					try
					{
						docEdit = new AxIWEBOALib.AxDocEdit();
						hostForm = new Form();
						((System.ComponentModel.ISupportInitialize)(docEdit)).BeginInit();
						hostForm.Controls.Add(docEdit);
						((System.ComponentModel.ISupportInitialize)(docEdit)).EndInit();
						Int32 pinResult = docEdit.CheckUserPin(28, userPin, "");
						if (pinResult == 1)
						{
							result = 1;
						}
						else
						{
							result = pinResult;
						}
					}
					catch (Exception ex)
					{
						WriteLog(LogLevel.Error, "校验重要信息失败：" + ex.Message + Environment.NewLine +
							"详细信息：" + ex.StackTrace);
						result = 2;
					}
					finally
					{
						// The form and control are released on every outcome; the method's result
						// is already set by then.
						if (hostForm != null)
						{
							hostForm.Close();
						}
						if (docEdit != null)
						{
							docEdit.Dispose();
						}
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "校验重要信息失败：" + ex.Message + Environment.NewLine +
					"详细信息：" + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Without a signing certificate, reads the device serial through a hosted AxOcxToChen
		/// licensed from SecCardLisence; with one, it asks the store-side CertX object for device
		/// serial 0. Errors on the first path are logged and rethrown to the caller.
		/// </summary>
		public override string GetDeviceNum()
		{
			try
			{
				certificateCollection = new EpCertToolLib.CertificateCollectionXClass();
				LoadSignCertificate();
				if (signCertificate == null)
				{
					useCertificateStore = false;
					string licenseInformation = ConfigurationManager.AppSettings["SecCardLisence"];

					if (string.IsNullOrEmpty(licenseInformation))
					{
						licenseInformation = "";
					}

					AxOCXTOCHENLib.AxOcxToChen ax_DEV = null;
					try
					{
						// Same hidden-form hosting as CheckUserPin; the license must be applied
						// before ReadSerial(4).
						ax_DEV = new AxOCXTOCHENLib.AxOcxToChen();
						((System.ComponentModel.ISupportInitialize)(ax_DEV)).BeginInit();
						Form _form = new Form();
						_form.Controls.Add(ax_DEV);
						((System.ComponentModel.ISupportInitialize)(ax_DEV)).EndInit();
						ax_DEV.XSAddAboutLicense(licenseInformation);

						string result = ax_DEV.ReadSerial(4);
						if (string.IsNullOrEmpty(result))
						{
							return "";
						}
						else
						{
							return result;
						}
					}
					catch (Exception ex)
					{
						WriteLog(LogLevel.Error, "获取硬件加密锁编号失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
						throw ex;
					}
					finally
					{
						if (ax_DEV != null)
						{
							ax_DEV.Dispose();
						}
					}
				}

				useCertificateStore = true;
				try
				{
					// Failures on this path return "" instead of throwing.
					HSICCERTXLib.CertX axC = new HSICCERTXLib.CertXClass();
					return axC.Alvorio_GetDevSN(0).ToString();
				}
				catch (Exception ex)
				{
					WriteLog(LogLevel.Error,
						"校验重要信息失败：" + ex.Message + Environment.NewLine +
						"详细信息：" + ex.StackTrace);
					return "";
				}
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "获取硬件加密锁编号失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				throw ex;
			}
		}

		/// <summary>
		/// Same as GetDeviceNum but with the caller's license; its store branch does not change
		/// useCertificateStore.
		/// </summary>
		public override string GetDeviceNumWithLic(string license)
		{
			try
			{
				certificateCollection = new EpCertToolLib.CertificateCollectionXClass();
				LoadSignCertificate();
				if (signCertificate == null)
				{
					useCertificateStore = false;
					AxOCXTOCHENLib.AxOcxToChen ax_DEV = null;
					try
					{
						ax_DEV = new AxOCXTOCHENLib.AxOcxToChen();
						((System.ComponentModel.ISupportInitialize)(ax_DEV)).BeginInit();
						Form _form = new Form();
						_form.Controls.Add(ax_DEV);
						((System.ComponentModel.ISupportInitialize)(ax_DEV)).EndInit();
						ax_DEV.XSAddAboutLicense(license);

						string result = ax_DEV.ReadSerial(4);
						if (string.IsNullOrEmpty(result))
						{
							return "";
						}
						else
						{
							return result;
						}
					}
					catch (Exception ex)
					{
						WriteLog(LogLevel.Error, "获取硬件加密锁编号失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
						throw ex;
					}
					finally
					{
						if (ax_DEV != null)
						{
							ax_DEV.Dispose();
						}
					}
				}
				else
				{
					try
					{
						HSICCERTXLib.CertX axC = new HSICCERTXLib.CertXClass();
						return axC.Alvorio_GetDevSN(0).ToString();
					}
					catch (Exception ex)
					{
						WriteLog(LogLevel.Error,
							"获取硬件加密锁编号失败：" + ex.Message + Environment.NewLine +
							"详细信息：" + ex.StackTrace);
						return "";
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "获取硬件加密锁编号失败：" + ex.Message + Environment.NewLine + "详细信息：" + ex.StackTrace);
				throw ex;
			}
		}

		public override int GetCerType()
		{
			return 2;
		}

		/// <summary>
		/// A fresh dictionary of three fixed timestamp display settings on each call, so callers
		/// may change it.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			result.Add("T_SIGNTIMESTAMP", "3");
			result.Add("T_SIGNTIMESTAMPDESP", "签章时间 ");
			result.Add("T_FORMATDESP", "exp_tsp_cn_utf8");

			return result;
		}

		public override bool IsCheckOverdue()
		{
			return true;
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		/// <summary>
		/// Re-sets the empty content fields and fills the ProgID list returned by GetProgID; the
		/// COM objects are only created later in CAInit.
		/// </summary>
		public CertificateProvider2()
		{
			cfHandle = "";
			signCertContent = "";
			encryptCertContent = "";
			progIds = new string[] { "YJea8dvdGy2O6wSeEIR", "wyn-eZZGU2KZHZmUAi0=" };
		}
	}
}
