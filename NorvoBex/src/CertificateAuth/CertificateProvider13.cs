/*
 * Wraps a COM certificate-collection library to give the CommonCA contract a hardware-token back
 * end. It loads a signing and an encryption certificate, each filtered by key usage and by the
 * configured issuer, and uses them to read certificate fields, sign, verify, and encrypt or
 * decrypt session keys. CAInit creates the shared collection that both load methods configure, and
 * CertInit loads both certificates. Most getters load the signing certificate only if none is
 * cached, and CAClose drops all three references. Most methods catch errors, log them, and return
 * "", 0 or a fixed string-table value; the script builders, device queries and PIN check use the
 * string table or separate COM objects.
 */
using AxIWEBOALib;
using EpCertToolLib;
using NorvoBex;
using HSICCERTXLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using CaContracts;

namespace CertificateAuth
{
	internal class CertificateProvider13 : NorvoBex.CommonCA
	{
		/// <summary>
		/// Certificate used for reading fields and for signing; getters fill it on first use, and
		/// CAClose clears it.
		/// </summary>
		private CertificateX signCert;

		/// <summary>
		/// Certificate used for session-key encryption and decryption; several methods reload it on
		/// every call.
		/// </summary>
		private CertificateX encryptCert;

		/// <summary>
		/// Collection shared by both load methods and the verify methods. Each load rewrites its
		/// filter properties, so the last load's settings stay on it.
		/// </summary>
		private CertificateCollectionX certCollection;

		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateProvider13()
		{
			// Two empty entries are returned as-is by GetProgID.
			progIds = new string[] { "", "" };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 326;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int certStorageType)
		{
			try
			{
				// Both load methods use this collection directly. If it was never created, the
				// property writes throw, the exception is caught, and the load reports false.
				certCollection = new CertificateCollectionXClass();
				return 1;
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			certCollection = null;
			signCert = null;
			encryptCert = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetIssuer()
		{
			// A missing or empty setting falls back to "CA". The value becomes a substring filter
			// on the certificate issuer and is also inserted into the EpClientJS script.
			string issuer = ConfigurationManager.AppSettings["AlvorioCaIssuer"];
			if (string.IsNullOrEmpty(issuer))
			{
				issuer = "CA";
			}
			return issuer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LoadSignCertificate()
		{
			try
			{
				ICertificateCollectionX collection = certCollection;
				collection.Quiet = 1;
				collection.CryptoInterface = 3;
				collection.ProviderModuleName = "NTHardSDF3.dll";
				// Key usage filter. It is the only filter setting that differs from
				// LoadEncryptCertificate, which uses 16.
				collection.CF_KeyUsage = 32;
				collection.CF_Issuer_Contains = GetIssuer();
				// A Load result of 1 takes entry 0 without asking, and 0 reports failure. Any
				// other result lets the user pick through SelectCertificateDialog.
				switch (collection.Load())
				{
				case 1:
					signCert = collection.GetAt(0);
					// The chosen certificate is set quiet as well, not just the collection.
					signCert.Quiet = 1;
					break;
				case 0:
					return false;
				default:
					signCert = collection.SelectCertificateDialog();
					signCert.Quiet = 1;
					break;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LoadEncryptCertificate()
		{
			try
			{
				ICertificateCollectionX collection = certCollection;
				collection.Quiet = 1;
				collection.CryptoInterface = 3;
				collection.ProviderModuleName = "NTHardSDF3.dll";
				// Same steps as LoadSignCertificate except for this key usage value, and the
				// result goes to encryptCert.
				collection.CF_KeyUsage = 16;
				collection.CF_Issuer_Contains = GetIssuer();
				switch (collection.Load())
				{
				case 1:
					encryptCert = collection.GetAt(0);
					encryptCert.Quiet = 1;
					break;
				case 0:
					return false;
				default:
					encryptCert = collection.SelectCertificateDialog();
					encryptCert.Quiet = 1;
					break;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int cs, string pass, string path)
		{
			try
			{
				// Short-circuit: if the signing load fails, the encryption load is not attempted
				// and 0 is returned.
				if (LoadSignCertificate() && LoadEncryptCertificate())
				{
					return 1;
				}
				return 0;
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// The load result is ignored. If loading fails, signCert stays null, the property
				// read throws, and the catch returns "". The same pattern repeats in the getters
				// below.
				if (signCert == null)
				{
					LoadSignCertificate();
				}
				return signCert.SerialNumber;
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				if (signCert == null)
				{
					LoadSignCertificate();
				}
				return signCert.FriendlyName;
			}
			catch (Exception e)
			{
				WriteLog(CABase.LogLevel.Error, "异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				if (signCert == null)
				{
					LoadSignCertificate();
				}
				return signCert.NotAfterSystemTime;
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string cert)
		{
			try
			{
				if (signCert == null)
				{
					LoadSignCertificate();
				}
				return signCert.Issuer;
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSubject()
		{
			try
			{
				// The certificate content from GetCertConext is turned into UTF-8 bytes and
				// parsed. An empty content string makes construction throw, so the result becomes
				// "".
				X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
				return x509Certificate.Subject.ToString();
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				if (signCert == null)
				{
					LoadSignCertificate();
				}
				return signCert.Content;
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string cltRands, short signType)
		{
			try
			{
				if (signCert == null)
				{
					LoadSignCertificate();
				}
				// Signs the caller's string with PKCS1String on the signing certificate; signType
				// plays no part.
				return signCert.PKCS1String(cltRands);
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace + "   Rands: " + cltRands);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string rands, string cltCertBase64, string signData, short certform, string cert, short flag, short certId)
		{
			try
			{
				// Creates the collection on demand, so verification works without CAInit or after
				// CAClose.
				if (certCollection == null)
				{
					certCollection = new CertificateCollectionXClass();
				}
				ICertificateCollectionX collection = certCollection;
				CertificateX peerCert = collection.CreateCertificateBase64(cltCertBase64);
				// The verify result is compared as text with table string 69826. A match returns
				// table string 11324; a mismatch or an exception returns 69826.
				if (peerCert.PKCS1Verify(signData, rands).ToString() == StringTable.StringTable.GetString2(69826))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace + "   Rands: " + rands + "     certPem:" + cltCertBase64 + "     signData" + signData);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string certPem, string signData, string passMsg)
		{
			try
			{
				if (certCollection == null)
				{
					certCollection = new CertificateCollectionXClass();
				}
				ICertificateCollectionX collection = certCollection;
				// Callers pass (original data, certificate, signature), in that order, whatever the parameter names say.
				CertificateX peerCert = collection.CreateCertificateBase64(signData);
				// The mapping is the reverse of DataVerify. A match with 69826 returns 69826,
				// while a mismatch or an exception returns 11324.
				if (peerCert.PKCS1Verify(passMsg, certPem).ToString() == StringTable.StringTable.GetString2(69826))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace + "   Rands: " + certPem + "     certPem:" + signData + "     signData" + passMsg);
				return StringTable.StringTable.GetString2(11324);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				if (encryptCert == null)
				{
					LoadEncryptCertificate();
				}
				return encryptCert.Content;
			}
			catch (Exception e)
			{
				ShowLog("异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string sessionKey, string certPath)
		{
			string result;
			// If the file exists, the certificate text comes from it. Otherwise the token's
			// encryption certificate is reloaded and used. Each path catches its own errors and
			// yields "".
			if (File.Exists(certPath))
			{
				try
				{
					ShowLog("[ encryptSK ]:-- 读取配置文件");
					// Five string-table fragments are stripped from the file text, and what
					// remains is passed to CreateCertificateBase64. This path uses certCollection
					// as it stands, without the on-demand creation the verify methods do.
					string certPem = File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "")
						.Replace(StringTable.StringTable.GetString2(77326), "");
					certPem = certPem.Replace(StringTable.StringTable.GetString2(80340), "");
					certPem = certPem.Replace(StringTable.StringTable.GetString2(80346), "");
					CertificateX fileCert = certCollection.CreateCertificateBase64(certPem);
					result = fileCert.PublicEncrypt(sessionKey);
				}
				catch (Exception e)
				{
					ShowLog("[ encryptSK ]: 异常信息 : " + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
					result = "";
				}
			}
			else
			{
				try
				{
					ShowLog("[ encryptSK ]:-- 不需要读取配置文件");
					// Reloads on every call, unlike the getters. If the load fails, encryptCert
					// keeps any earlier certificate or stays null, and a null value makes
					// PublicEncrypt throw into the catch.
					LoadEncryptCertificate();
					result = encryptCert.PublicEncrypt(sessionKey);
				}
				catch (Exception e2)
				{
					ShowLog("[ encryptSK ]: 异常信息 : " + e2.Message + Environment.NewLine + "堆栈：" + e2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encMsg)
		{
			try
			{
				// Reloads before each decryption. PrivateDecrypt needs the token-held encryption
				// certificate rather than a certificate from a file.
				LoadEncryptCertificate();
				return encryptCert.PrivateDecrypt(encMsg);
			}
			catch (Exception e)
			{
				ShowLog("[ decrypt ]: 异常信息 : " + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string issuer = GetIssuer();
			// A separate setting with the same "CA" fallback. It is inserted once, while the
			// issuer from GetIssuer is inserted twice.
			string ctrlAxIssuer = ConfigurationManager.AppSettings["AlvorioCaIssuer4CtrlAx"];
			if (string.IsNullOrEmpty(ctrlAxIssuer))
			{
				ctrlAxIssuer = "CA";
			}
			// The lines are emitted in this fixed order, one AppendLine each. Reordering them
			// changes the generated script text.
			script.AppendLine(StringTable.StringTable.GetString2(1342782));
			script.AppendLine(StringTable.StringTable.GetString2(846156));
			script.AppendLine(StringTable.StringTable.GetString2(1342926) + issuer + StringTable.StringTable.GetString2(1343364));
			script.AppendLine(StringTable.StringTable.GetString2(1344042) + issuer + StringTable.StringTable.GetString2(1344478));
			script.AppendLine(StringTable.StringTable.GetString2(1345148));
			script.AppendLine(StringTable.StringTable.GetString2(1345434));
			script.AppendLine(StringTable.StringTable.GetString2(1345784));
			script.AppendLine(StringTable.StringTable.GetString2(1346122));
			script.AppendLine(StringTable.StringTable.GetString2(1346454));
			script.AppendLine(StringTable.StringTable.GetString2(1346788));
			script.AppendLine(StringTable.StringTable.GetString2(1347168));
			script.AppendLine(StringTable.StringTable.GetString2(1347530));
			script.AppendLine(StringTable.StringTable.GetString2(1534276) + ctrlAxIssuer + StringTable.StringTable.GetString2(1551588));
			script.AppendLine(StringTable.StringTable.GetString2(1348160));
			script.AppendLine(StringTable.StringTable.GetString2(1348578));
			script.AppendLine(StringTable.StringTable.GetString2(1349220));
			script.AppendLine(StringTable.StringTable.GetString2(2574838));
			script.AppendLine(StringTable.StringTable.GetString2(1035426));
			script.AppendLine(StringTable.StringTable.GetString2(1233652));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			// Four fixed string-table lines with no configured values inserted.
			script.AppendLine(StringTable.StringTable.GetString2(1350012));
			script.AppendLine(StringTable.StringTable.GetString2(1038612));
			script.AppendLine(StringTable.StringTable.GetString2(1536564));
			script.AppendLine(StringTable.StringTable.GetString2(2575220));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return "pcsc";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string userPin)
		{
			AxDocEdit axDocEdit = null;
			Form form = null;
			try
			{
				// Follows the designer pattern: BeginInit, then adding the control to a Form, then
				// EndInit, so the hosted control is created before CheckUserPin is called on it.
				axDocEdit = new AxDocEdit();
				form = new Form();
				axDocEdit.BeginInit();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();
				int pinCheckResult = axDocEdit.CheckUserPin(100, userPin, "");
				// Results of 1 and any other value reach the caller unchanged. Only an exception
				// turns into 2.
				if (pinCheckResult == 1)
				{
					return 1;
				}
				return pinCheckResult;
			}
			catch (Exception e)
			{
				WriteLog(CABase.LogLevel.Error, "GetDeviceNum=================>\r\n异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return 2;
			}
			finally
			{
				// Runs on every path, including the early return, so the form is closed and the
				// control disposed after each check.
				if (form != null)
				{
					form.Close();
				}
				if (axDocEdit != null)
				{
					axDocEdit.Dispose();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			try
			{
				// Uses a new COM object on each call and converts its result with ToString. The
				// log text below says GetDeviceNum in all three device methods.
				CertXClass certX = new CertXClass();
				return certX.Alvorio_GetDevSN(0).ToString();
			}
			catch (Exception e)
			{
				WriteLog(CABase.LogLevel.Error, "GetDeviceNum=================>\r\n异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNumWithLic(string lic)
		{
			try
			{
				// Same call and result as GetDeviceNum; lic is not passed on.
				CertXClass certX = new CertXClass();
				return certX.Alvorio_GetDevSN(0).ToString();
			}
			catch (Exception e)
			{
				WriteLog(CABase.LogLevel.Error, "GetDeviceNum=================>\r\n异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDevCompany()
		{
			try
			{
				CertXClass certX = new CertXClass();
				return certX.Alvorio_GetDevCompany(0).ToString();
			}
			catch (Exception e)
			{
				WriteLog(CABase.LogLevel.Error, "GetDeviceNum=================>\r\n异常：" + e.Message + Environment.NewLine + "堆栈：" + e.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CheckCert()
		{
			// A fixed table string, returned without inspecting any certificate.
			return StringTable.StringTable.GetString2(11324);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedRootCheck()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Three fixed key/value pairs from the string table. Add would throw if two keys came
			// out equal.
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
			signInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1350574));
			signInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1353322));
			return signInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSKID()
		{
			// No try here, but LoadEncryptCertificate catches its own errors. The null check
			// covers the case where no encryption certificate has ever loaded.
			LoadEncryptCertificate();
			return encryptCert == null ? "" : encryptCert.CertSubjectKeyID;
		}
	}
}
