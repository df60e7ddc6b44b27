using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Windows.Forms;
using Microsoft.Win32;
using AxIWEBOALib;
using AxZJGGZYPDFSignatureLib;
using EpSignature.epsignature.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorvoBex;
using NorvoBex.ZJCQCA;
using AlvorioServiceSecurity.Util;
using AlvorioServiceSecurity.Auth;
using System.Text.RegularExpressions;
using System.Drawing;
using HSICCERTXLib;
using EpCertToolLib;

namespace CertificateIntegration
{
	internal class CertificateProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Reads two server URLs from appSettings at construction, using keys taken from the string
		/// table. The setters change only this instance, so a caller that fills in a default
		/// affects only its own request.
		/// </summary>
		public class ServerConfig
		{
			public string GetBaseUrl()
			{
				return this.baseUrl;
			}

			public void SetBaseUrl(string e)
			{
				this.baseUrl = e;
			}

			private string baseUrl;

			public string BQUrl
			{
				get
				{
					return this.bqUrl;
				}
				set
				{
					this.bqUrl = value;
				}
			}
		
			private string bqUrl;

			public ServerConfig()
			{
				this.baseUrl = System.Configuration.ConfigurationManager.AppSettings[StringResources.StringTable.GetString(1518458)];
				this.bqUrl = System.Configuration.ConfigurationManager.AppSettings[StringResources.StringTable.GetString(5704826)]; //EpBQ_URL
			}
		}

		/// <summary>
		/// Carries the UniqueCode and SignCertContent values that FetchAuthTicket reads from the
		/// ticket server's response; CheckCert compares the id against ConfigParts[0].
		/// </summary>
		public class AuthTicket
		{
			public string GetTicketId()	//GUID
			{
				return this.ticketId;
			}
			public void SetTicketId(string e)
			{
				this.ticketId = e;
			}
			private string ticketId;
			public string GetTicketKey()	//UserCertContent
			{
				return this.ticketKey;
			}
			public void SetTicketKey(string e)
			{
				this.ticketKey = e;
			}
			private string ticketKey;
		}
    
		/// <summary>
		/// Reports whether the current process is a 32-bit process on 64-bit Windows, which decides
		/// the registry path that RegistrationRecord uses.
		/// </summary>
		public static class Wow64Checker
		{
			[DllImport("Kernel32.dll", EntryPoint = "IsWow64Process", CharSet = CharSet.Auto)]
			private static extern bool IsWow64Process([In] IntPtr processHandle, [Out] out bool isWow64);

			public static bool IsRunningInWow64()
			{
				bool result = false;
				try
				{
					// IsWow64Process returns false when the API call fails, so the && yields true
					// only when the call succeeded and the out flag is set.
					result = (CertificateProvider.Wow64Checker.IsWow64Process(System.Diagnostics.Process.GetCurrentProcess().Handle, out result) && result);
				}
				catch (DllNotFoundException)
				{
					result = false;
				}
				return result;
			}
		}

		/// <summary>
		/// Records a reported certificate as a named value under a fixed HKLM key. IsRegistered
		/// builds the value name and checks for it, and Register writes it, so IsRegistered must
		/// run first: registryValueName stays empty until IsRegistered fills it.
		/// </summary>
		public class RegistrationRecord
		{
			private CertificateProvider provider;
			private string uniqueCode;
			private string certSn;
			private string registryValueName;
			public RegistrationRecord(string uniqueCode, string certSn)
			{
				this.registryValueName = "";
				// This private provider is used only when no serial was passed in, to read the
				// serial from a freshly initialised provider.
				this.provider = new CertificateProvider();
				this.uniqueCode = uniqueCode;
				this.certSn = certSn;
			}

			public static string GetRegistryPath()
			{
				// Under WOW64 the WOW6432Node path is spelled out explicitly. Both branches end in
				// the same subkey.
				return (CertificateProvider.Wow64Checker.IsRunningInWow64() ? @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\AC8C790E-A730-4DD2-8464-95BED3FC5C7B\1.0\" : @"SOFTWARE\Microsoft\Windows\CurrentVersion\AC8C790E-A730-4DD2-8464-95BED3FC5C7B\1.0\");
			}
			public bool IsRegistered()
			{
				// An empty serial triggers a full CAInit and CertInit with the unique code on the
				// private provider. GetCertSN returns an empty string unless that CertInit set an
				// issuer flag, so the serial can still be empty afterwards.
				if (string.IsNullOrEmpty(this.certSn))
				{
					ComFunction.ShowLog(StringResources.StringTable.GetString(5705234));
					this.provider.CAInit(381);
					this.provider.CertInit(1, this.uniqueCode, "");
					this.certSn = this.provider.GetCertSN();
				}
				string[] array = new string[]
				{
					"",
					""
				};
				// Split replaces the two-element default. A code without '@' yields one element,
				// which is fine because only array[0] is read. For example, "A@B" gives ["A","B"],
				// and the value name is the serial, then table string 83624, then "A".
				array = this.uniqueCode.Split(new char[]
				{
					'@'
				});
				try
				{
					if (!string.IsNullOrEmpty(array[0]))
					{
						this.registryValueName = this.certSn + StringResources.StringTable.GetString(83624) + array[0];
						ComFunction.ShowLog(StringResources.StringTable.GetString(5704878) + this.registryValueName);
					}
					else
					{
						ComFunction.ShowLog(StringResources.StringTable.GetString(5704898) + array[0]);
					}
					// OpenSubKey opens read-only and returns null for a missing key, which counts
					// as not registered. Any exception, such as denied access, also gives false.
					using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(CertificateProvider.RegistrationRecord.GetRegistryPath()))
					{
						// Only the presence of the value matters, not its content.
						return registryKey != null && registryKey.GetValue(this.registryValueName) != null;
					}
				}
				catch (Exception)
				{
					return false;
				}
			}

			public void Register()
			{
				// Returns at once and writes on a thread-pool thread, so an IsRegistered call made
				// straight afterwards may still see false.
				ThreadPool.QueueUserWorkItem(new WaitCallback(this.WriteRegistryValue));
			}

			/// <summary>
			/// Failures are swallowed, so a failed write only means the next CheckCert reports the
			/// certificate again.
			/// </summary>
			private void WriteRegistryValue(object state)
			{
				try
				{
					// CreateSubKey opens the key or creates it. Writing under HKLM needs write
					// rights; without them the exception is swallowed.
					using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(CertificateProvider.RegistrationRecord.GetRegistryPath()))
					{
						registryKey.SetValue(this.registryValueName, StringResources.StringTable.GetString(11934));
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// A static lock shared by all instances. ReportCertificate holds it while building its
		/// parameter dictionary and writing its log entries.
		/// </summary>
		private static readonly object SyncRoot;

		/// <summary>
		/// Filled by LoadSignCertificate and read by every signing-side getter.
		/// </summary>
		private EpCertToolLib.CertificateX signCert = null;            //普通证书
		/// <summary>
		/// Filled by LoadEncryptCertificate and used for encryption, decryption and the key id.
		/// </summary>
		private EpCertToolLib.CertificateX encryptCert = null;
		/// <summary>
		/// Created by CAInit, and again by CheckCert or lazily by the verify methods. Both loaders
		/// share it and rewrite its filter.
		/// </summary>
		private EpCertToolLib.CertificateCollectionX certCollection;
		/// <summary>
		/// A COM object created by CLSID in the verify and decrypt paths. Each creation overwrites
		/// the previous instance.
		/// </summary>
		private object comVerifier;
		/// <summary>
		/// Set by CertInit from the signing certificate's issuer and never cleared. Together with
		/// isCfcaCert it gates most certificate getters.
		/// </summary>
		private bool isHuadaCert = false;              //是否是华大证书
		private bool isCfcaCert = false;              //是否是CFCA的CA证书
		/// <summary>
		/// Cached by GetCertSN. CheckCert passes it to RegistrationRecord, which loads the serial
		/// itself while it is still empty.
		/// </summary>
		private string certSerialNumber = "";           //证书序列号
		/// <summary>
		/// CertInit's init string split at '@'. Index 0 is compared with the ticket id and sent as
		/// ClientId; index 1 is sent as DeviceId. The two-element default keeps both indexes valid
		/// until CertInit replaces the array; an init string without '@' leaves one element.
		/// </summary>
		public string[] ConfigParts = new string[]                //unqueCode,CertSN
		{
			"",
			""
		};
		private string[] progIds = new string[]
		{
			"",
			""
		};

		static CertificateProvider()
		{
			SyncRoot = new object();
		}

		public override int CAType()
		{
			return 381;
		}

		/// <summary>
		/// ctrl is ignored. This must run before either loader, because a null collection makes
		/// Load throw, and the loaders turn that into false.
		/// </summary>
		public override int CAInit(int ctrl)
		{
			try
			{
				this.certCollection = new CertificateCollectionXClass();
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog("CA初始化失败!" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				return 0;
			}
		}

		public override string[] GetProgID()
		{
			return this.progIds;
		}
	
		/// <summary>
		/// Only drops the references; the issuer flags and the cached serial survive. Getters
		/// called afterwards fail on the null collection and return empty strings through their
		/// catch blocks.
		/// </summary>
		public override void CAClose()
		{
			this.certCollection = null;
			this.signCert = null;
			this.encryptCert = null;
		}

		public override string GetIssuer()
		{
			// The issuer value serves as a substring filter when loading certificates, falling
			// back to a fixed default.
			string text = ConfigurationManager.AppSettings["issuer"];
			if (string.IsNullOrEmpty(text))
			{
				text = "CN=CFCA";
			}
			return text;
		}

		/// <summary>
		/// Filters the shared collection by key usage 32 and issuer substring, then loads. The code
		/// reads Load's result as a match count: 0 gives false, 1 takes that certificate, and more
		/// opens a selection dialog.
		/// </summary>
		public bool LoadSignCertificate()
		{
			try
			{
				this.certCollection.CryptoInterface = 3;
				this.certCollection.ProviderModuleName = "UniCAR";
				this.certCollection.CF_KeyUsage = 32;
				this.certCollection.CF_Issuer_Contains = this.GetIssuer();
				this.certCollection.CF_KeyUsage = 32;
				this.certCollection.Quiet = 1;
				this.certCollection.DEBUG = 0;
				int num = this.certCollection.Load();
				bool result;
				if (num == 0)
				{
					result = false;
				}
				else
				{
					if (num == 1)
					{
						this.signCert = this.certCollection.GetAt(0);
						this.signCert.Quiet = 1;
						result = true;
					}
					else
					{
						// If the dialog returns no certificate, setting Quiet throws and the catch
						// returns false.
						this.signCert = this.certCollection.SelectCertificateDialog();
						this.signCert.Quiet = 1;
						result = true;
					}
				}
				return result;
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// The encryption twin of LoadSignCertificate, filtering by key usage 16. It rewrites the
		/// same collection's filter, so each loader overrides the other's settings.
		/// </summary>
		public bool LoadEncryptCertificate()
		{
			try
			{
				this.certCollection.CryptoInterface = 3;
				this.certCollection.ProviderModuleName = "UniCAR";
				this.certCollection.CF_KeyUsage = 16;
				this.certCollection.CF_Issuer_Contains = this.GetIssuer();
				this.certCollection.CF_KeyUsage = 16;
				this.certCollection.Quiet = 1;
				this.certCollection.DEBUG = 0;
				int num = this.certCollection.Load();
				bool result;
				if (num == 0)
				{
					result = false;
				}
				else
				{
					if (num == 1)
					{
						this.encryptCert = this.certCollection.GetAt(0);
						this.encryptCert.Quiet = 1;
						result = true;
					}
					else
					{
						this.encryptCert = this.certCollection.SelectCertificateDialog();
						this.encryptCert.Quiet = 1;
						result = true;
					}
				}
				return result;
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// ctrl and password are ignored. The encryption certificate is loaded only if the signing
		/// one was, because &amp;&amp; short-circuits. The result is 1 only when both loaded. A
		/// failed load, including an empty store, leaves the flags unchanged and returns 0.
		/// </summary>
		public override int CertInit(int ctrl, string initStr, string password)
		{
			try
			{
				if (!string.IsNullOrEmpty(initStr))
				{
					this.ConfigParts = initStr.Split(new char[]
					{
						'@'
					});
				}
				else
				{
					ComFunction.ShowLog("初始化参数："+initStr);
				}
				
				if (this.LoadSignCertificate() && this.LoadEncryptCertificate())
				{
					// GetCertDN returns the signing certificate's issuer, so each flag reflects an
					// issuer substring. A repeated CertInit can set a flag but never clears one.
					if (this.GetCertDN("").Contains("华大"))
					{
						this.isHuadaCert = true;
					}
					if (this.GetCertDN("").Contains("CFCA"))
					{
						this.isCfcaCert = true;
					}
					int num;
					num = 1;
					return num;
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("CA初始化失败!" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				return 0;
			}
			return 0;
		}


		/// <summary>
		/// Reloads the signing certificate if it is missing and caches its serial for CheckCert.
		/// Without an issuer flag it returns an empty string.
		/// </summary>
		public override string GetCertSN()
		{
			string result;
			try
			{
				if (this.isHuadaCert || isCfcaCert)
				{
					if (this.signCert == null)
					{
						this.LoadSignCertificate();
					}
					this.certSerialNumber = this.signCert.SerialNumber;
					result = this.signCert.SerialNumber;
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("获取SN失败" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertUnitName()
		{
			string result;
			try
			{
				if (this.isHuadaCert || isCfcaCert)
				{
					if (this.signCert == null)
					{
						this.LoadSignCertificate();
					}
					// FriendlyName serves as the unit name that ReportCertificate sends as
					// UserCompany.
					result = this.signCert.FriendlyName;
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("获取使用者CN失败" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertValidDate()
		{
			string result;
			try
			{
				if (this.isHuadaCert || isCfcaCert)
				{
					if (this.signCert == null)
					{
						this.LoadSignCertificate();
					}
					// Returns the expiry time as the toolkit formats it; this text is sent as
					// SignCertValidTime.
					result = this.signCert.NotAfterSystemTime;
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("获取使用者CN失败" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// container is ignored, and the result is the issuer, not the subject. There is no flag
		/// check, so CertInit can call this before any flag is set.
		/// </summary>
		public override string GetCertDN(string container)
		{
			string result;
			try
			{
				if (this.signCert == null)
				{
					this.LoadSignCertificate();
				}
				result = this.signCert.Issuer;
			}
			catch (Exception ex)
			{
				this.ShowLog("获取使用者CN失败" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Reloads the encryption certificate on every call, with no flag check, so several matches
		/// reopen the dialog each time.
		/// </summary>
		public override string GetCertSKID()
		{
			string result;
			try
			{
				LoadEncryptCertificate();
				result = this.encryptCert.CertSubjectKeyID;
			}
			catch (Exception ex)
			{
				this.ShowLog("签名证书公钥算法标识符失败！" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// GetCertEffectiveDate feeds this content to X509Certificate2 as UTF-8 bytes.
		/// </summary>
		public override string GetCertConext()
		{
			string result;
			try
			{
				if (this.isHuadaCert || isCfcaCert)
				{
					if (this.signCert == null)
					{
						this.LoadSignCertificate();
					}
					result = this.signCert.Content;
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("获取签名证书内容失败" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// signType is ignored. The signing certificate is reloaded on every call, so with several
		/// matching certificates the user picks one for each signature.
		/// </summary>
		public override string SignData(string data, short signType)
		{
			string result;
			try
			{
				if (this.isHuadaCert || isCfcaCert)
				{
					this.LoadSignCertificate();
					result = this.signCert.PKCS1String(data);
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("签名失败" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace + Environment.NewLine + "原文：" + data);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// X509Certificate2 parses the certificate text here only to read its issuer; other issuers
		/// get "False". The toolkit's PKCS#1 check runs first, and the COM package check is the
		/// fallback. The last four parameters are unused. Comparing ToString() with "True" matches
		/// a boxed true bool.
		/// </summary>
		public override string DataVerify(string originData, string certInfo, string signedData, short isbase64, string hashAlgName, short B64sign, short sigalg)
		{
			string text;
			string result;
			try
			{
				X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(certInfo));
				text = x509Certificate.Issuer;
				if (text.Contains("华大") || text.Contains("CFCA"))
				{
					// Created lazily so verification also works on an instance that never ran
					// CAInit.
					if (this.certCollection == null)
					{
						this.certCollection = new CertificateCollectionXClass();
						this.certCollection.Quiet = 1;
					}
					EpCertToolLib.CertificateX verifyCert = this.certCollection.CreateCertificateBase64(certInfo);
					verifyCert.Quiet = 1;
					if ((verifyCert.PKCS1Verify(signedData, originData)).ToString() == "True")
					{
						result = StringResources.StringTable.GetString(11934);
						return result;
					}
					// A new COM instance is created on every fallback and replaces comVerifier.
					Type d = Type.GetTypeFromCLSID(new Guid("DFA5496C-2509-45BF-95C7-FF634582536D"));
					this.comVerifier = Activator.CreateInstance(d);
					if (this.comVerifier.GetType().InvokeMember("VerifyP10AndPKCS1PackageOffLine", BindingFlags.InvokeMethod, null, this.comVerifier, new object[]
					{
						originData,
						signedData,
						certInfo,
						0
					}).ToString() == "True")
					{
						result = StringResources.StringTable.GetString(11934);
						return result;
					}
					result = "False";
					return result;
				}
				else
				{
					result = "False";
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("对数据数字验证失败"+ex.Message+Environment.NewLine+"堆栈信息"+ex.StackTrace+Environment.NewLine+"原文："+originData+Environment.NewLine+"签名证书："+certInfo+Environment.NewLine+"签名值："+signedData);
				result = "False";
				return result;
			}
			return result;
		}

		/// <summary>
		/// Tries up to four checks in order: toolkit PKCS#1; COM VerifyP10, only when the
		/// EsignVerify setting is empty; the COM offline package check; and a detached-signature
		/// check on a second COM class. Issuers without either marker return table string 11934.
		/// </summary>
		public override string DataVerifyOnServer(string originData, string certInfo, string signedData)
		{
			string text;
			string result;
			try
			{
				X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(certInfo));
				text = x509Certificate.Issuer;
				if (text.Contains("华大") || text.Contains("CFCA"))
				{
					if (this.certCollection == null)
					{
						this.certCollection = new CertificateCollectionXClass();
					}
					EpCertToolLib.CertificateX verifyCert = this.certCollection.CreateCertificateBase64(certInfo);
					verifyCert.Quiet = 1;
					if ((verifyCert.PKCS1Verify(signedData, originData)).ToString() == "True")
					{
						result = "True";
						return result;
					}
					if (this.comVerifier == null)
					{
						Type type = Type.GetTypeFromCLSID(new Guid("DFA5496C-2509-45BF-95C7-FF634582536D"));
						this.comVerifier = Activator.CreateInstance(type);
					}
					if (this.comVerifier == null)
					{
						Type d = Type.GetTypeFromCLSID(new Guid("DFA5496C-2509-45BF-95C7-FF634582536D"));
						this.comVerifier = Activator.CreateInstance(d);
					}
					// The TSA setting is passed to SetServerName before any COM check, and it may
					// be null.
					string value = ConfigurationManager.AppSettings["TSA"];
					this.comVerifier.GetType().InvokeMember("SetServerName", BindingFlags.InvokeMethod, null, this.comVerifier, new object[]
					{
						value
					});
					// A non-empty EsignVerify value skips VerifyP10. Otherwise Convert.ToBoolean
					// turns the COM result into a bool.
					if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["EsignVerify"]) &&
						Convert.ToBoolean(this.comVerifier.GetType().InvokeMember("VerifyP10", BindingFlags.InvokeMethod, null, this.comVerifier, new object[]
                        {
                            originData,
                            signedData,
                            0
                        })))
					{
						result = "True";
						return result;
					}
					object obj = this.comVerifier.GetType().InvokeMember("VerifyP10AndPKCS1PackageOffLine", BindingFlags.InvokeMethod, null, this.comVerifier, new object[]
					{
						originData,
						signedData,
						certInfo,
						0
					});
					// The detached-signature check runs only when the package check did not return
					// "True".
					if (string.IsNullOrEmpty(obj.ToString()) || obj.ToString() != "True")
					{
						object obj2 = null;
						obj2 = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("DFA5496C-2509-45BF-95C7-FF634582537D")));
						// originData.Length counts UTF-16 characters and is passed as the data
						// length argument.
						if (obj2.GetType().InvokeMember("VerifyDetachedSign", BindingFlags.InvokeMethod, null, obj2, new object[]
						{
							certInfo,
							originData,
							originData.Length,
							signedData
						}).ToString() != StringResources.StringTable.GetString(11934))
						{
							result = StringResources.StringTable.GetString(11934);
							return result;
						}
					}
					// Reached when the package check returned "True" or the detached-signature
					// result equalled table string 11934.
					result = "True";
					return result;
				}
				result = StringResources.StringTable.GetString(11934);
			}
			catch (Exception ex)
			{
				this.ShowLog("对数据数字验证失败"+ex.Message+Environment.NewLine+"堆栈信息"+ex.StackTrace+Environment.NewLine+"原文："+originData+Environment.NewLine+"签名证书："+certInfo+Environment.NewLine+"签名值："+signedData);
				result = StringResources.StringTable.GetString(11934);
				return result;
			}
			return result;
		}

		/// <summary>
		/// Returns the encryption certificate's content, loading it first if needed. Without an
		/// issuer flag it returns an empty string.
		/// </summary>
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				if (this.isHuadaCert || isCfcaCert)
				{
					if (this.encryptCert == null)
					{
						this.LoadEncryptCertificate();
					}
					result = this.encryptCert.Content;
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("获取加密证书失败" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// When pubpfx names an existing file, its text is stripped of three table strings and the
		/// X509Data tags to leave bare certificate text. The code then checks the issuer and
		/// encrypts with that certificate. Otherwise the local encryption certificate is used, with
		/// no issuer check.
		/// </summary>
		public override string GetEncryptSK(string sourceData, string pubpfx)
		{
			string result;
			if (File.Exists(pubpfx))
			{
				this.ShowLog("1文件存在");
				// File.ReadAllText detects the encoding from a BOM and defaults to UTF-8.
				string text = File.ReadAllText(pubpfx);
				text = text.Replace(StringResources.StringTable.GetString(85544), "");
				text = text.Replace(StringResources.StringTable.GetString(85602), "");
				text = text.Replace(StringResources.StringTable.GetString(77980), "");
				text = text.Replace("<X509Data>", "");
				text = text.Replace("</X509Data>", "");
				try
				{
					X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(text));
					string text2 = x509Certificate.Issuer;
					if (text2.Contains("华大") || text2.Contains("CFCA"))
					{
						this.ShowLog("1文件存在");
						// Uses the shared collection, so CAInit must have run; a null collection
						// ends in the catch with an empty result.
						EpCertToolLib.CertificateX fileCert = this.certCollection.CreateCertificateBase64(text);
						result = fileCert.PublicEncrypt(sourceData);
					}
					else
					{
						result = "";
					}
				}
				catch (Exception ex)
				{
					this.ShowLog("加密证书转换成对象失败" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				try
				{
					this.ShowLog("2-2加载华大CA的证书");
					this.LoadEncryptCertificate();
					result = this.encryptCert.PublicEncrypt(sourceData);
				}
				catch (Exception ex2)
				{
					this.ShowLog("对对称密钥加密失败" + ex2.Message + Environment.NewLine + "堆栈信息" + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Decrypts with the local encryption certificate. An empty result falls back to a COM
		/// object that picks a signing certificate on its own and decrypts with it. Without an
		/// issuer flag the method returns an empty string.
		/// </summary>
		public override string GetDecryptSK(string encryptSK)
		{
			string result;
			try
			{
				string text = "";
				if (this.isHuadaCert || isCfcaCert)
				{
					this.LoadEncryptCertificate();
					text = this.encryptCert.PrivateDecrypt(encryptSK);
					if (string.IsNullOrEmpty(text))
					{
						Type d = Type.GetTypeFromCLSID(new Guid("DFA5496C-2509-45BF-95C7-FF634582536D"));
						this.comVerifier = Activator.CreateInstance(d);
						this.comVerifier.GetType().InvokeMember("SetServerName", BindingFlags.InvokeMethod, null, this.comVerifier, new object[]
						{
							"http://tsa.cfca.com.cn"
						}).ToString();
						this.comVerifier.GetType().InvokeMember("AutoSelectSignCert", BindingFlags.InvokeMethod, null, this.comVerifier, null).ToString();
						text = this.comVerifier.GetType().InvokeMember("PrivateDecrypt", BindingFlags.InvokeMethod, null, this.comVerifier, new object[]
						{
							encryptSK,
							0
						}).ToString();
					}
				}
				else
				{
					text = "";
				}
				result = text;
			}
			catch (Exception ex)
			{
				this.ShowLog("获取解密数据失败" + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Builds page script from string-table fragments, inserting the issuer, EpClientId, the
		/// base URL (or its table default) and the Cloud_IP parts. It throws AlvorioCAException
		/// when EpClientId is missing.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string issuer = this.GetIssuer();
			string text = ConfigurationManager.AppSettings["EpClientId"];
			string value = ConfigurationManager.AppSettings["Cloud_IP"];  //格式是URL@java@.net@cs
			string[] array = new string[]
			{
				"",
				""
			};
			// Cloud_IP, when set, must contain at least one '@', because array[1] is read below.
			// When it is unset, both parts stay empty strings.
			if (!string.IsNullOrEmpty(value))
			{
				array = value.Split(new char[]
				{
					'@'
				});
			}
			string value2 = ConfigurationManager.AppSettings[StringResources.StringTable.GetString(1518458)];
			if (string.IsNullOrEmpty(value2))
			{
				value2 = StringResources.StringTable.GetString(1518474);
			}
			if (string.IsNullOrEmpty(text))
			{
				throw new AlvorioCAException(0, "NorvoBex.js相关appkey和secret没有配置",null);
			}

			stringBuilder.AppendLine(StringResources.StringTable.GetString(1604418));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(997564));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1479068) + issuer + StringResources.StringTable.GetString(1479506));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1480184) + issuer + StringResources.StringTable.GetString(1533890));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1604680));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1605274));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1605700));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1606122));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1606528));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1606940));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1607396));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1607834));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1491130));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1608264) + text + StringResources.StringTable.GetString(1538534));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1608568));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1609066));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1609710));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1610096));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1432582));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1611304));
			stringBuilder.AppendLine(StringResources.StringTable.GetString(1611618) + value2 + StringResources.StringTable.GetString(1525748) + array[0] + StringResources.StringTable.GetString(1526482) + array[1] + StringResources.StringTable.GetString(1526718) + array[1] + StringResources.StringTable.GetString(1527308));
			return stringBuilder;
		}

		
		/// <summary>
		/// Emits four zero-size object tags so the page instantiates the client-side COM controls
		/// by CLSID.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("<object width=0 height=0 ID='EpCert' classid='clsid:2948DD0E-E6AC-4ED0-AC43-78D01AEE77FE'></object>");
			stringBuilder.AppendLine("<object width=0 height=0 ID='EpCloudCert' CLASSID='CLSID:B2662337-BDB9-4CC2-94C8-9846F8E81171'></object>");
			stringBuilder.AppendLine("<object width=0 height=0 ID='EpCloudCollection' CLASSID='CLSID:4B40B510-5E30-43EF-85ED-CC09F5F4B382'></object>");
			stringBuilder.AppendLine("<object width=0 height=0 ID='EpCloudCA' CLASSID='CLSID:A1C6DBE1-F365-462B-8496-8AB04D22CF84'></object>");
			return stringBuilder;
		}

		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Needs HttpContext.Current, so this only works during an ASP.NET request. TrimEnd
			// keeps a root application path "/" from doubling the slash, giving
			// "/EpClientInfo.do".
			string value = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/EpClientInfo.do";
			stringBuilder.AppendLine("var EpClientInfoUrlPath = \"" + value + StringResources.StringTable.GetString(1264508));
			return stringBuilder;
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			return "Cert";
		}

		/// <summary>
		/// Rebuilds the collection, then needs an issuer flag from an earlier CertInit. A ticket id
		/// equal to ConfigParts[0] leads to the registration check and, at most, one report. A
		/// mismatch or a missing flag returns an error text. An empty ConfigParts[0] leaves the
		/// result empty, and exceptions return table string 1511486.
		/// </summary>
		public override string CheckCert()
		{
			try
			{
				string result = "";
				this.certCollection = new CertificateCollectionXClass();
				if (this.isHuadaCert || this.isCfcaCert)
				{
					// A null ticket (server unreachable, bad response or non-zero result) also
					// yields table string 1511486.
					CertificateProvider.AuthTicket ticket = this.FetchAuthTicket();
					if (ticket != null)
					{
						string ticketId = ticket.GetTicketId();
						if (!string.IsNullOrEmpty(this.ConfigParts[0]) && this.ConfigParts[0] == ticketId)
						{
							// The record key is ConfigParts[0], table string 83624, then
							// ConfigParts[1]. IsRegistered later splits that key at '@' and keeps
							// the part before the first '@'.
							CertificateProvider.RegistrationRecord record = new CertificateProvider.RegistrationRecord(this.ConfigParts[0] + StringResources.StringTable.GetString(83624) + this.ConfigParts[1], this.certSerialNumber);
							if (record.IsRegistered())
							{
								ComFunction.ShowLog(StringResources.StringTable.GetString(1511374));
							}
							else if (this.ReportCertificate())
							{
								ComFunction.ShowLog(StringResources.StringTable.GetString(1511386));
								record.Register();
							}
							else
							{
								ComFunction.ShowLog(StringResources.StringTable.GetString(1511430));
							}
							result = StringResources.StringTable.GetString(1511486);
						}
						else if (!string.IsNullOrEmpty(this.ConfigParts[0]) && this.ConfigParts[0] != ticketId)
						{
							// A special table value in ConfigParts[0] yields the same 0x5001 JSON
							// error as a missing issuer flag. Other mismatches get a table-string
							// message that embeds ConfigParts[1].
							if (this.ConfigParts[0] == StringResources.StringTable.GetString(1611910))
							{
								result = "{\"imageUrl\":\"\",\"signInfo\":\"\",\"desc\":\"" + this.ConfigParts[1] + "离线签名失败，不能在线下载离线签名证书\" , \"code\":\"0x5001\",\"randomid\":\"\",\"timestamp\":\"\",\"uniquecode\":\"\",\"cacheData\":\"\",\"msgId\":\"\"}";
							}
							else
							{
								result = StringResources.StringTable.GetString(1612086) + this.ConfigParts[1] + StringResources.StringTable.GetString(1612152);
							}
						}
					}
					else
					{
						result = StringResources.StringTable.GetString(1511486);
					}
				}
				else
				{
					result = "{\"imageUrl\":\"\",\"signInfo\":\"\",\"desc\":\"" + this.ConfigParts[1] + "离线签名失败，不能在线下载离线签名证书\" , \"code\":\"0x5001\",\"randomid\":\"\",\"timestamp\":\"\",\"uniquecode\":\"\",\"cacheData\":\"\",\"msgId\":\"\"}";
				}
				return result;
			}
			catch (Exception)
			{
				return StringResources.StringTable.GetString(1511486);
			}
		}

		/// <summary>
		/// Hosts the ActiveX document control in a form that is never shown, to call its PIN check
		/// with mode 36. A 0 result retries with mode 28, and other results pass through unchanged.
		/// An exception returns 2.
		/// </summary>
		public override int CheckUserPin(string pin)
		{
			AxDocEdit docEdit = null;
			Form form = null;
			try
			{
				docEdit = new AxDocEdit();
				form = new Form();
				((ISupportInitialize)docEdit).BeginInit();
				form.Controls.Add(docEdit);
				((ISupportInitialize)docEdit).EndInit();
				int result = docEdit.CheckUserPin(36, pin, "");
				if (result == 1)
				{
					return 1;
				}
				if (result == 0)
				{
					return docEdit.CheckUserPin(28, pin, "");
				}
				return result;
			}
			catch (Exception)
			{
				return 2;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				if (docEdit != null)
				{
					docEdit.Dispose();
				}
			}
		}

		public override string GetDeviceNum()
		{
			try
			{
				// Unlike most members, this logs and rethrows instead of returning a fallback
				// value.
				return new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringResources.StringTable.GetString(1612218) + ex.Message + Environment.NewLine + StringResources.StringTable.GetString(1612258) + ex.StackTrace);
				throw;
			}
		}

		public override int GetCerType()
		{
			return 1;
		}

		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>()
			{
				{ StringResources.StringTable.GetString(282528), StringResources.StringTable.GetString(282540) },
				{ StringResources.StringTable.GetString(282552), StringResources.StringTable.GetString(1597714) },
				{ StringResources.StringTable.GetString(285376), StringResources.StringTable.GetString(1600462) }
			};
		}

		/// <summary>
		/// Creates a borderless form at (-22000,-22000), off-screen and outside the taskbar, so the
		/// PDF plug-in control can run unseen. cloudParams must split at '@' into at least four
		/// parts. The result is returned only when it contains table string 1512450; otherwise an
		/// empty string comes back.
		/// </summary>
		private string GetCloudStampInfo(string cloudParams)
		{
			Form form = new Form();
			form.FormBorderStyle = FormBorderStyle.None;
			form.Location = new Point(-22000, -22000);
			form.StartPosition = FormStartPosition.Manual;
			form.ShowInTaskbar = false;
			form.Visible = true;
			AxZJGGZYPDFPlugInCtrl plugIn = new AxZJGGZYPDFPlugInCtrl();
			plugIn.Dock = DockStyle.Fill;
			plugIn.Location = new Point(-22000, -22000);
			plugIn.Name = StringResources.StringTable.GetString(1528456);
			form.Controls.Add(plugIn);
			try
			{
				if (string.IsNullOrEmpty(cloudParams) || !cloudParams.Contains(StringResources.StringTable.GetString(83624)))
				{
					ComFunction.ShowLog(StringResources.StringTable.GetString(1528496));
					return "";
				}
				string[] parts = cloudParams.Split(new char[]
				{
					'@'
				});
				// parts[2] builds the service address, and parts[0] and parts[1] are passed into
				// the open-API initialisation string.
				string service = StringResources.StringTable.GetString(1528536) + parts[2] + StringResources.StringTable.GetString(1528554);
				plugIn.Ep_InitOpenApiServer(StringResources.StringTable.GetString(1528578) + service + StringResources.StringTable.GetString(1528610) + parts[0] + StringResources.StringTable.GetString(1528644) + parts[1] + StringResources.StringTable.GetString(1216458));
				// Needs a serial, which GetCertSN only gives after CertInit has set an issuer
				// flag.
				string certSn = this.GetCertSN();
				if (string.IsNullOrEmpty(certSn))
				{
					ComFunction.ShowLog(StringResources.StringTable.GetString(1528686));
					return "";
				}
				// Waits 500 ms after the server initialisation before requesting the stamp.
				Thread.Sleep(500);
				string stampInfo = plugIn.Ep_InitCloudStamp(parts[0], parts[1], parts[2], parts[3], certSn);
				if (stampInfo.Contains(StringResources.StringTable.GetString(1512450)))
				{
					return stampInfo;
				}
				return "";
			}
			catch (Exception)
			{
				return "";
			}
			finally
			{
				// Disposing the form also disposes the plug-in control it contains.
				if (form != null)
				{
					form.Dispose();
				}
			}
		}

		/// <summary>
		/// Gathers the certificate details, then splits the stamp text into seals and each seal
		/// into a "type-name" part and an image. One ZJQZInfo instance is reused, and the
		/// serialize/deserialize round trip stores an independent snapshot for each seal.
		/// </summary>
		public override string GetSealInfo(string cloudParams)
		{
			try
			{
				string issuerDn = this.GetCertDN("");
				// The result is discarded, but the call refreshes the cached certSerialNumber.
				this.GetCertSN();
				string certContent = this.GetCertConext();
				string validDate = this.GetCertValidDate();
				string unitName = this.GetCertUnitName();
				JArray sealArray = new JArray();
				ZJQZInfo sealInfo = new ZJQZInfo();
				sealInfo.certname = unitName;
				sealInfo.signcert = certContent;
				sealInfo.sealtime = validDate;
				string picHeight = "";
				string picWidth = "";
				// Regex.Split treats the separator as a pattern. An empty stamp string gives one
				// empty element; with no '-' in it, Substring throws and the catch returns an
				// empty string.
				string[] seals = Regex.Split(this.GetCloudStampInfo(cloudParams), StringResources.StringTable.GetString(1512434));
				if (seals.Length == 0)
				{
					return "";
				}
				int index = 1;
				foreach (string seal in seals)
				{
					string[] sealParts = Regex.Split(seal, StringResources.StringTable.GetString(1512450));
					// The type and name split at the first '-'. For example, "A-B-C" gives type
					// "A" and name "B-C".
					int dashIndex = sealParts[0].IndexOf('-');
					string sealType = sealParts[0].Substring(0, dashIndex);
					string sealName = sealParts[0].Substring(dashIndex + 1);
					sealInfo.sealimg = sealParts[1];
					sealInfo.sealname = sealName;
					// ToUpper leaves CJK characters unchanged, so this is a plain substring test
					// on the issuer.
					bool isHuadaIssuer = issuerDn.ToUpper().Contains("华大");
					if (isHuadaIssuer && sealType.Equals(StringResources.StringTable.GetString(11934)))
					{
						picHeight = StringResources.StringTable.GetString(1512488);
						picWidth = StringResources.StringTable.GetString(1512488);
					}
					// The width is fixed and the height scales with the image's aspect ratio at a
					// width of 95. For example, a 200×100 image gives 95/200×100 = 47.5, formatted
					// with the table format string.
					if (isHuadaIssuer && (sealType.Equals("Cert") || sealType.Equals(StringResources.StringTable.GetString(730))))
					{
						picWidth = StringResources.StringTable.GetString(1512498);
						Image image = Image.FromStream(new MemoryStream(Base64Util.decode(sealInfo.sealimg)));
						int width = image.Width;
						int height = image.Height;
						picHeight = (95f / width * height).ToString(StringResources.StringTable.GetString(1512506));
					}
					sealInfo.index = index.ToString();
					index++;
					sealInfo.sealtype = sealType;
					// picHeight and picWidth are not reset per seal, so a seal that matches
					// neither branch inherits the previous seal's sizes.
					sealInfo.sealPicH = picHeight;
					sealInfo.sealPicW = picWidth;
					sealArray.Add(JsonConvert.DeserializeObject(JsonConvert.SerializeObject(sealInfo)));
				}
				return sealArray.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringResources.StringTable.GetString(1612286) + ex.Message + Environment.NewLine + "堆栈信息" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Posts a JSON request carrying a header (access key, UTC timestamp, token) and the seal
		/// parameters. On the success code it joins each seal's type, name and image with table
		/// separators. Any failure, including a null response from PostJson, returns an empty
		/// string.
		/// </summary>
		public string GetSealListFromServer(string sealParams)
		{
			try
			{
				ComFunction.ShowLog(StringResources.StringTable.GetString(1516546));
				string sealList = "";
				string accessKey = ConfigurationManager.AppSettings[StringResources.StringTable.GetString(1516570)];
				// The access key and secret key both fall back to the same table string when
				// unset.
				if (string.IsNullOrEmpty(accessKey))
				{
					accessKey = StringResources.StringTable.GetString(1516610);
				}
				string secretKey = ConfigurationManager.AppSettings[StringResources.StringTable.GetString(1516638)];
				if (string.IsNullOrEmpty(secretKey))
				{
					secretKey = StringResources.StringTable.GetString(1516610);
				}
				ComFunction.ShowLog(string.Format(StringResources.StringTable.GetString(1516666), accessKey));
				long timestamp = ComFunction.GetUTCTime();
				// The token is created from an HMAC key pair with a lifetime argument of 120.
				string token = TokenAuth.CreateToken(new Mac(accessKey, Encoding.UTF8.GetBytes(secretKey)), 120L);
				JObject request = new JObject();
				JObject header = new JObject();
				header[StringResources.StringTable.GetString(1516686)] = accessKey;
				header[StringResources.StringTable.GetString(1516714)] = timestamp;
				header[StringResources.StringTable.GetString(1270536)] = token;
				request[StringResources.StringTable.GetString(1516736)] = header;
				JObject parameters = new JObject();
				parameters[StringResources.StringTable.GetString(1271266)] = sealParams;
				request[StringResources.StringTable.GetString(1516748)] = parameters;
				string serverUrl = ConfigurationManager.AppSettings[StringResources.StringTable.GetString(1516764)];
				if (string.IsNullOrEmpty(serverUrl))
				{
					serverUrl = StringResources.StringTable.GetString(1612320);
				}
				ComFunction.ShowLog(string.Format(StringResources.StringTable.GetString(1516900), serverUrl));
				JObject response = JObject.Parse(this.PostJson(serverUrl + StringResources.StringTable.GetString(1516932), request.ToString()));
				string code = response[StringResources.StringTable.GetString(1516968)][StringResources.StringTable.GetString(1216350)].ToString();
				if (code == StringResources.StringTable.GetString(11934))
				{
					string sealsJson = response[StringResources.StringTable.GetString(1516984)][StringResources.StringTable.GetString(1517000)].ToString();
					string sealType = "";
					string sealImage = "";
					string sealName = "";
					JArray seals = JArray.Parse(sealsJson);
					if (seals.Count == 0)
					{
						ComFunction.ShowLog(StringResources.StringTable.GetString(1517022));
						return "";
					}
					for (int i = 0; i < seals.Count; i++)
					{
						sealType = seals[i][StringResources.StringTable.GetString(1009210)].ToString();
						sealName = seals[i][StringResources.StringTable.GetString(1009152)].ToString();
						sealImage = seals[i][StringResources.StringTable.GetString(1517050)].ToString();
						sealList = sealList + sealType + StringResources.StringTable.GetString(69442) + sealName + StringResources.StringTable.GetString(1512450) + sealImage + StringResources.StringTable.GetString(1008746);
					}
					// Removes the last three characters, so the terminator appended after the
					// final seal must be three characters long for the list to end cleanly.
					sealList = sealList.Substring(0, sealList.Length - 3);
				}
				else
				{
					ComFunction.ShowLog(string.Format(StringResources.StringTable.GetString(1517074), code));
					return "";
				}
				return sealList;
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// Posts a UTF-8 JSON body with a 3000 ms timeout and returns the response text, or null on
		/// any failure; callers that parse the result then fail inside their own catch blocks.
		/// </summary>
		private string PostJson(string URL, string body)
        {
            try
            {
                // ServicePointManager is process-wide, so this protocol set applies to every later
                // request in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(URL);
				req.Method = "POST";
                req.Timeout = 3000;
                req.ContentType = "application/json";
                // The content length is the UTF-8 byte count. It matches the stream because a
                // StreamWriter created without an encoding writes UTF-8 without a BOM.
                req.ContentLength = Encoding.UTF8.GetBytes(body).Length;

				using (StreamWriter writer = new StreamWriter(req.GetRequestStream()))
                {
                    writer.Write(body);
                    writer.Flush();
                }
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)req.GetResponse())
                {
					// The Content-Encoding header is used as a charset name, falling back to a
					// table string. An unknown name such as "gzip" makes GetEncoding throw, which
					// leads to null.
					string contentEncoding = httpWebResponse.ContentEncoding;
                    if (contentEncoding == null || contentEncoding.Length< 1)
                    {
                        contentEncoding = StringResources.StringTable.GetString(1008632);
                    }
                    using (StreamReader reader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.GetEncoding(contentEncoding)))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                ComFunction.ShowLog(StringResources.StringTable.GetString(1612436) + ex.ToString());
                return null;
            }
        }

		public override bool NeedRootCheck()
		{
			return false;
		}

		/// <summary>
		/// Posts an empty body to the configured URL, or to a table default followed by the
		/// certificate serial. If OuterRequestResult is 0, it returns a ticket built from
		/// UniqueCode and SignCertContent. Any other result, a missing field or a failed request
		/// gives null after logging.
		/// </summary>
		private CertificateProvider.AuthTicket FetchAuthTicket()
		{
			try
			{
				CertificateProvider.ServerConfig serverConfig = new CertificateProvider.ServerConfig();
				if (string.IsNullOrEmpty(serverConfig.GetBaseUrl()))
				{
					serverConfig.SetBaseUrl(StringResources.StringTable.GetString(1518474) + this.GetCertSN());
				}
			
				ComFunction.ShowLog(string.Format("LearnServiceId_URL:{0}",serverConfig.GetBaseUrl()));

                JObject jObject = JObject.Parse(PostJson(serverConfig.GetBaseUrl(),""));
                if ((int)jObject["OuterRequestResult"] == 0)
				{
					JToken jToken = jObject["OuterRequestResultResponse"];
					string DownSigner = jToken["UniqueCode"]?.ToString();
					string LoginCert = jToken["SignCertContent"]?.ToString(); //UserCertContent
					
					CertificateProvider.AuthTicket result = new CertificateProvider.AuthTicket();
					result.SetTicketId(DownSigner);
					result.SetTicketKey(LoginCert);
					return result;
				}
				return null;
			}
			catch (WebException ex)
			{
				WriteLog(CABase.LogLevel.Error, "找服务器学习网络异常:" + ex.Message);
				return null;
			}
			catch (Exception ex2)
			{
				WriteLog(CABase.LogLevel.Error, "找服务器学习服务器上的信息失败，原因为:" + ex2.Message); //错误码0071
				return null;
			}
		}

		public string GetCertEffectiveDate()
		{
			// Throws when the certificate content is empty, for example before an issuer flag is
			// set; ReportCertificate's catch then returns false.
			X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(this.GetCertConext()));
			// GetEffectiveDateString gives NotBefore in local time, which is reparsed and written
			// in a fixed 24-hour format.
			return DateTime.Parse(x509Certificate.GetEffectiveDateString()).ToString("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// Sends the client, device and certificate details, with an MD5 of their JSON, to the
		/// configured report URL or a fixed default. The result is true only when
		/// OuterRequestValidateResult.ResultCode equals table string 11934. Any other response, a
		/// null response or any exception is logged and returns false.
		/// </summary>
		public bool ReportCertificate()
		{				
			// Copies ConfigParts so later replacement of that array does not change this request.
			// It needs at least two elements for DeviceId.
			string[] array = new string[this.ConfigParts.Length];
			this.ConfigParts.CopyTo(array, 0);

            ServerConfig serverConfig = new ServerConfig();
            if (string.IsNullOrEmpty(serverConfig.BQUrl))
			{
				serverConfig.BQUrl = "https://weberp.cfca.com.cn/bqwebservice/BQWebServiceProvider.aspx";
			}

			ComFunction.ShowLog("cfca教育网服务地址：" + serverConfig.BQUrl);

            // Pauses two seconds before building and sending the report. The calling thread is
            // blocked for the whole pause.
            Thread.Sleep(2000);		
			try
			{
				Dictionary<string, object> parameters;
				lock (SyncRoot)
                {
					parameters = new Dictionary<string, object>()
					{
						{ "ProductId", StringResources.StringTable.GetString(1517996) },
						{ "ClientId", array[0] },
						{ "DeviceId", array[1] },
						{ "UserCompany", this.GetCertUnitName() },
						{ "SignCertSN", this.GetCertSN() },
						{ "SignCertPublicKeyIdentifier", this.GetCertEffectiveDate() },
						{ "SignCertValidTime", this.GetCertValidDate() }
					};
                }

				//post请求body体内容
				string jsonParameters = JsonConvert.SerializeObject(parameters);
				// The digest covers exactly the parameter JSON serialized on the line above; the
				// same dictionary is serialized again inside the envelope.
				string getMD5Hash = this.ComputeMd5Hex(jsonParameters);

				string body = JsonConvert.SerializeObject(new RequestEnvelope<string, RequestBody<string, Dictionary<string, object>>>(StringResources.StringTable.GetString(1518184), new RequestBody<string, Dictionary<string, object>>(getMD5Hash, parameters)));

				lock (SyncRoot)
				{
					ComFunction.ShowLog("<-CheckCertRequest->"+Environment.NewLine+body);
				}
				string text = this.PostJson(serverConfig.BQUrl, body);						
				
				lock (SyncRoot)
                {
                    ComFunction.ShowLog("<-CheckCertResponse->" + Environment.NewLine + text);
                }
                JObject jObject = JObject.Parse(text);
                // The null-conditional operators make a missing field compare as null and fall
                // through to the error branch.
                if (jObject["OuterRequestValidateResult"]?["ResultCode"]?.ToString() == StringResources.StringTable.GetString(11934))
                {
                    return true;
                }
                else
                {
                    var resultContent = jObject["ResultDescription"]?.ToString() ?? "No detailed error message received.";
                    throw new Exception("BQ服务器返回错误:" + resultContent);
                }
            }
			catch (Exception ex)
			{
				lock (SyncRoot)
                {
                    ComFunction.ShowLog("BQ服务器离线授权失败" + ex.Message);
                }
                return false;
			}
		}

		/// <summary>
		/// Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters, two per byte. For
		/// example, "abc" gives 900150983cd24fb0d6963f7d28e17f72.
		/// </summary>
		private string ComputeMd5Hex(string input)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] data = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5Hash.ComputeHash(data);

                StringBuilder hashValue = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    hashValue.Append(hashBytes[i].ToString("x2"));
                }

                return hashValue.ToString();
            }
        }
	}
}
