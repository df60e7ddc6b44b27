/*
 * Adapts a COM certificate library to the NorvoBex.CommonCA contract. It picks a signing
 * certificate and an encryption certificate from one shared CertificateCollectionXClass, signs and
 * verifies PKCS#1 data, seals and opens digital envelopes, and emits browser-side HTML and script
 * for an ActiveX control with the id TANCA. CAInit must run first because it creates the
 * collection that both certificate loaders configure and query, and CAClose drops that collection
 * again. The certificate getters, signing and envelope methods load their certificate lazily on
 * first use, so any of them may open a selection dialog. Each public method catches its own
 * exceptions, logs them, and maps them to "", "1", 0 or 2 depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using CertificateLib;

namespace Certificates.Adapter
{
	internal class CaCertificateProvider3 : NorvoBex.CommonCA
	{
		/// <summary>
		/// Set by LoadSignCertificate and read by every certificate-detail getter and by SignData.
		/// It is null until the first successful load, and CAInit and CAClose reset it to null.
		/// </summary>
		private CertificateXClass signCertificate;

		/// <summary>
		/// Set by LoadEncryptCertificate and used by GetCertEncrypt, GetDecryptSK, and by
		/// GetEncryptSK when no certificate file exists at the given path.
		/// </summary>
		private CertificateXClass encryptCertificate;

		/// <summary>
		/// Both loaders share this object, so each load must set every filter property again rather
		/// than rely on values left by the other loader. The two verify methods create it on demand
		/// when it is null.
		/// </summary>
		private CertificateCollectionXClass certificateCollection;

		/// <summary>
		/// GetProgID returns this same two-element array instance on every call, so a caller that
		/// writes into it changes what later callers see.
		/// </summary>
		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CaCertificateProvider3()
		{
			progIds = new string[] { "", "" };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 200;
		}

		/// <summary>
		/// The authMode argument is not read. Clearing both cached certificates forces the next
		/// getter to reload them from the new collection. Returns 1 when the collection is built
		/// and 0 when its constructor throws, after logging.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int authMode)
		{
			signCertificate = null;
			encryptCertificate = null;
			try
			{
				certificateCollection = new CertificateCollectionXClass();
				return 1;
			}
			catch (System.Exception ex)
			{
				ShowLog("CAInit发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		/// <summary>
		/// After this runs, both loaders throw a NullReferenceException on the null collection, so
		/// the lazy getters return "" until CAInit runs again. Only DataVerify and
		/// DataVerifyOnServer recreate the collection for themselves.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			certificateCollection = null;
			signCertificate = null;
			encryptCertificate = null;
		}

		/// <summary>
		/// Loads matching certificates with the signing filter. With zero matches it returns false
		/// and leaves signCertificate unchanged, which is still null on a first call. With one
		/// match it takes that certificate directly, and with two or more it lets the user pick
		/// through SelectCertificateDialog. There is no try/catch here, so exceptions reach the
		/// handler of whichever method called it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LoadSignCertificate()
		{
			certificateCollection.CryptoInterface = 1;
			certificateCollection.ProviderModuleName = "XSTH XSJIT Security Engine V4.0";
			certificateCollection.Quiet = 1;
			// The key-usage filter is the only setting that differs from LoadEncryptCertificate,
			// which uses 16. The other three properties are set identically in both loaders
			// because the collection is shared.
			certificateCollection.CF_KeyUsage = 32;
			int certCount = certificateCollection.Load();
			if (certCount == 0)
			{
				return false;
			}
			if (1 == certCount)
			{
				signCertificate = (CertificateXClass)certificateCollection.GetAt(0);
			}
			else
			{
				signCertificate = (CertificateXClass)certificateCollection.SelectCertificateDialog();
			}
			return true;
		}

		/// <summary>
		/// Mirrors LoadSignCertificate with key-usage filter 16 and stores the chosen certificate
		/// in encryptCertificate. The same zero, one and many-match rules apply.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LoadEncryptCertificate()
		{
			certificateCollection.CryptoInterface = 1;
			certificateCollection.ProviderModuleName = "XSTH XSJIT Security Engine V4.0";
			certificateCollection.Quiet = 1;
			certificateCollection.CF_KeyUsage = 16;
			int certCount = certificateCollection.Load();
			if (certCount == 0)
			{
				return false;
			}
			if (1 == certCount)
			{
				encryptCertificate = (CertificateXClass)certificateCollection.GetAt(0);
			}
			else
			{
				encryptCertificate = (CertificateXClass)certificateCollection.SelectCertificateDialog();
			}
			return true;
		}

		/// <summary>
		/// The three parameters are not read. Because of the &amp;&amp; short-circuit, encryption
		/// certificates are queried only after a signing certificate was found. If signing succeeds
		/// but encryption finds nothing, the method returns 0 while signCertificate stays set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int mode, string auTH_MODE, string pkCS11_Library)
		{
			try
			{
				if (LoadSignCertificate() && LoadEncryptCertificate())
				{
					return 1;
				}
				return 0;
			}
			catch (System.Exception ex)
			{
				ShowLog("CertInit发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// Loads lazily. If no signing certificate is found, signCertificate stays null,
				// the property access below throws, and the catch returns "". The getters that
				// follow share this pattern.
				if (null == signCertificate)
				{
					LoadSignCertificate();
				}
				return signCertificate.SerialNumber;
			}
			catch (System.Exception ex)
			{
				ShowLog("GetCertSN发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				if (null == signCertificate)
				{
					LoadSignCertificate();
				}
				// Starts from FriendlyName rather than a subject field. The regex takes the text
				// after the first "commonName=", case-insensitively, up to the next comma. For
				// example, "commonName=Unit A,ou=Dept" yields "Unit A". When the key is absent, or
				// no comma follows its value, nothing matches and the whole FriendlyName is
				// returned unchanged.
				string subjectCN = signCertificate.FriendlyName;
				Regex re = new Regex("commonName=(.*?),", RegexOptions.IgnoreCase | RegexOptions.Compiled);
				MatchCollection ms = re.Matches(subjectCN);
				if (ms.Count > 0)
				{
					subjectCN = ms[0].Groups[1].Value;
				}
				return subjectCN;
			}
			catch (System.Exception ex)
			{
				ShowLog("GetCertUnitName发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				if (null == signCertificate)
				{
					LoadSignCertificate();
				}
				// Returns the library's NotAfterSystemTime text as-is, with no parsing or
				// reformatting.
				return signCertificate.NotAfterSystemTime;
			}
			catch (System.Exception ex)
			{
				ShowLog("GetCertValidDate发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string oidPostfixStr)
		{
			try
			{
				if (null == signCertificate)
				{
					LoadSignCertificate();
				}
				return signCertificate.Issuer;
			}
			catch (System.Exception ex)
			{
				ShowLog("GetCertDN发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSubject()
		{
			try
			{
				if (null == signCertificate)
				{
					LoadSignCertificate();
				}
				return signCertificate.OrganizationCode;
			}
			catch (System.Exception ex)
			{
				ShowLog("GetCertSubject发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				if (null == signCertificate)
				{
					LoadSignCertificate();
				}
				// Returns the signing certificate's Content property. GetCertEncrypt returns the
				// same property for the encryption certificate.
				return signCertificate.Content;
			}
			catch (System.Exception ex)
			{
				ShowLog("GetCertSubject发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string csInData, short nDigestType)
		{
			try
			{
				if (null == signCertificate)
				{
					LoadSignCertificate();
				}
				// Produces the PKCS#1 signature of csInData with the signing certificate, which
				// may prompt for a PIN or certificate choice through the library.
				string signedData = signCertificate.PKCS1String(csInData);
				// An empty or null result is normalised to "". LastError is then checked against
				// two specific codes, each showing its own message box. Any other code returns ""
				// silently.
				if (string.IsNullOrEmpty(signedData))
				{
					signedData = "";
					int lastError = signCertificate.LastError;
					if (lastError == 167772184)
					{
						MessageBox.Show("未检测到电子密钥");
					}
					else if (lastError == 167772185)
					{
						MessageBox.Show("未输入PIN码");
					}
				}
				return signedData;
			}
			catch (System.Exception ex)
			{
				// The log entry includes the full source text being signed, not just the
				// exception.
				ShowLog("SignData发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace + Environment.NewLine + "签名原文==》" + csInData);
				return "";
			}
		}

		/// <summary>
		/// "OK" means verified and "1" means not verified or an exception, so callers must compare
		/// against "OK" rather than treat "1" as success. The certificate object is built from
		/// csOriginalText, and PKCS1Verify receives csSignValue and csCertBase64. Only a verify
		/// result whose string form is exactly "1" maps to "OK".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string csCertBase64, string csOriginalText, string csSignValue, short nDigestType, string csSignature_2, short bBase64Decode, short bBase64)
		{
			try
			{
				// Creates the collection when CAInit never ran or CAClose cleared it, so
				// verification works without a loaded token certificate.
				if (null == certificateCollection)
				{
					certificateCollection = new CertificateCollectionXClass();
				}
				CertificateXClass verifyCertificate = (CertificateXClass)(object)certificateCollection.CreateCertificateBase64(csOriginalText);
				return (verifyCertificate.PKCS1Verify((object)csSignValue, (object)csCertBase64).ToString() == "1") ? "OK" : "1";
			}
			catch (System.Exception ex)
			{
				ShowLog("DataVerify发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace + Environment.NewLine + "证书==》" + csCertBase64 + Environment.NewLine + "原文==》" + csOriginalText + Environment.NewLine + "签名值==》" + csSignValue);
				return "1";
			}
		}

		/// <summary>
		/// Uses the same "OK"/"1" convention as DataVerify. Here the certificate is built from
		/// csCertBase64, and PKCS1Verify receives the signature and the original text. Failures are
		/// logged through WriteLog at Error level, without echoing the inputs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string csOriginalText, string csCertBase64, string csSignValue)
		{
			try
			{
				string result = "1";
				if (null == certificateCollection)
				{
					certificateCollection = new CertificateCollectionXClass();
				}
				CertificateXClass verifyCertificate = (CertificateXClass)(object)certificateCollection.CreateCertificateBase64(csCertBase64);
				if (verifyCertificate.PKCS1Verify((object)csSignValue, (object)csOriginalText).ToString() == "1")
				{
					result = "OK";
				}
				return result;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, "DataVerifyOnServer发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return "1";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				if (null == encryptCertificate)
				{
					LoadEncryptCertificate();
				}
				return encryptCertificate.Content;
			}
			catch (System.Exception ex)
			{
				ShowLog("GetCertEncrypt发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Seals csInData in an envelope for one of two certificates. The certificate in the file
		/// at csSK_File is used when that file exists, and otherwise the token's encryption
		/// certificate is used. The two log markers show which branch ran, and any exception in
		/// either branch returns "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string csInData, string csSK_File)
		{
			var result = "";
			if (File.Exists(csSK_File))
			{
				try
				{
					ShowLog("进入1:");
					// Removes the PEM header and footer markers and all spaces so that mostly
					// Base64 text reaches CreateCertificateBase64. Line breaks are not removed
					// here.
					var sEncryptCert = File.ReadAllText(csSK_File).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace(" ", "");

					// Two further fixed text fragments are removed from the file content before
					// parsing.
					sEncryptCert = sEncryptCert.Replace("宋体", "");
					sEncryptCert = sEncryptCert.Replace("等线", "");
					// This branch uses certificateCollection without creating it. Without a prior
					// CAInit the call throws, and the catch returns "".
					CertificateXClass fileCertificate = (CertificateXClass)certificateCollection.CreateCertificateBase64(sEncryptCert);
					result = fileCertificate.EnvSeal(csInData);
				}
				catch (System.Exception ex)
				{
					ShowLog("GetEncryptSK发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
					return "";
				}
			}
			else
			{
				try
				{
					ShowLog("进入2:");
					if (null == encryptCertificate)
					{
						LoadEncryptCertificate();
					}
					result = encryptCertificate.EnvSeal(csInData);
				}
				catch (System.Exception ex)
				{
					ShowLog("GetEncryptSK发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
					return "";
				}
			}
			return result;
		}

		/// <summary>
		/// Opens the envelope with the encryption certificate, then treats the opened text as
		/// Base64 of UTF-8 bytes. For example, "aGk=" decodes to bytes 0x68 0x69, which gives "hi".
		/// An empty open result shows the same two LastError messages as SignData and returns "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string csInData)
		{
			try
			{
				string decryptedSK = "";
				if (null == encryptCertificate)
				{
					LoadEncryptCertificate();
				}
				string strInput = encryptCertificate.EnvOpen(csInData);
				if (string.IsNullOrEmpty(strInput))
				{
					int lastError = encryptCertificate.LastError;
					if (lastError == 167772184)
					{
						MessageBox.Show("未检测到电子密钥");
					}
					else if (lastError == 167772185)
					{
						MessageBox.Show("未输入PIN码");
					}
				}
				else
				{
					// Text that is not valid Base64 makes FromBase64String throw a
					// FormatException, which the catch turns into "".
					byte[] skBytes = Convert.FromBase64String(strInput);
					decryptedSK = Encoding.UTF8.GetString(skBytes);
				}
				return decryptedSK;
			}
			catch (System.Exception ex)
			{
				ShowLog("GetDecryptSK发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Builds an HTML fragment made of the TANCA object tag, jQuery and layer script tags, and
		/// inline JavaScript wrappers around the control. AppSettings["key"] is read once and
		/// spliced verbatim into the script, mostly as the OpenTanCA_Mode argument and once as a
		/// standalone statement. It must therefore be valid JavaScript source, and a missing key
		/// concatenates as empty text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string value = ConfigurationManager.AppSettings["key"];
			// The same object tag appears in EpClientObj, so a change to the CLASSID or the
			// onerror notice must be made in both places.
			script.AppendLine("<OBJECT ID='TANCA' CLASSID='CLSID:F0388364-2C51-432B-B4B3-072D0ED1BCF6' VIEWASTEXT onerror=\"layer.msg('TANCA 控件不存在，请下载并安装')\"></OBJECT>");
			script.AppendLine("<script src=\"../../jquery.js\">");
			script.AppendLine("</script>");
			script.AppendLine("<script src='../../Scripts/layer-v3.0.3/layer/layer.js'></script>");
			script.AppendLine("<script type='text/javascript'>");
			script.AppendLine("	function Trim(str)");
			script.AppendLine("	{");
			script.AppendLine("		return str.replace(/(^\\s*)|(\\s*$)/g, \"\");");
			script.AppendLine("	}");
			script.AppendLine("	function GetClientPointSignatureWithPIN(PIN,source)");
			script.AppendLine("	{");
			// Each wrapper scans every object element and acts only on the one whose id is TANCA.
			// A return inside the each callback leaves only that callback, not the enclosing
			// function.
			script.AppendLine("		$(\"object\").each(function () {");
			script.AppendLine("		      if ($(this).attr(\"id\") == \"TANCA\") {");
			script.AppendLine("					tan.setProperty(\"OpenTanCA_Mode\", "+ value + ");");
			script.AppendLine("					tan.setProperty(\"OpenTanCA_SourceText\", source);");
			// The PIN is assigned only when OpenTanCA_GetPinState reports '0'.
			script.AppendLine("					if(tan.callMethod(\"OpenTanCA_GetPinState\")=='0'){");
			script.AppendLine("					  tan.setProperty(\"OpenTanCA_Password\", PIN);");
			script.AppendLine("					}");
			script.AppendLine("		      }");
			script.AppendLine("			  });");
			script.AppendLine("	}");
			script.AppendLine("	function GetClientPointSignature(strSource,strSign,strCert)");
			script.AppendLine("	{");
			script.AppendLine("		var retStr;");
			script.AppendLine("		" + value);
			script.AppendLine("			  $(\"object\").each(function () {");
			script.AppendLine("			      if ($(this).attr(\"id\") == \"TANCA\") {");
			script.AppendLine("					tan.setProperty(\"OpenTanCA_Mode\", " + value + ");");
			script.AppendLine("					tan.setProperty(\"OpenTanCA_SourceText\", strSource);");
			script.AppendLine("					tan.setProperty(\"OpenTanCA_SignatureValue\", strSign);");
			script.AppendLine("					tan.setProperty(\"OpenTanCA_SignatureCert\", strCert);");
			script.AppendLine("					return;");
			script.AppendLine("			      }");
			script.AppendLine("		  });");
			script.AppendLine("		var strWarn = '未正确安装TANCA控件，无法验证该签章';");
			script.AppendLine("		layer.msg(strWarn);");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function ID_GetClientPointSignature(UserCertSN,CaName,strSource,strSign)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function ID_GetPKCSSignature(strSource)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function ID_GetPKCSSignatureVerify2(strSource,strSign)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function ID_GetPKCSSignatureVerify(strSource,strSign)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function ID_GetPKCSSignatureWithPIN(PIN,source)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetClientCertificateWithPIN()");
			script.AppendLine("	{");
			script.AppendLine("	  $(\"object\").each(function () {");
			script.AppendLine("      if ($(this).attr(\"id\") == \"TANCA\") {");
			script.AppendLine("			tan.setProperty(\"OpenTanCA_Mode\", " + value + ");");
			script.AppendLine("			tan.setProperty('OpenTanCA_CertificateType','1');");
			script.AppendLine("				 return;");
			script.AppendLine("		  }");
			script.AppendLine("	  });");
			script.AppendLine("		var strWarn = '未正确安装TANCA控件，无法读取证书';");
			script.AppendLine("		layer.msg(strWarn);");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetClientCertificateCAWithPIN()");
			script.AppendLine("	{");
			script.AppendLine("	  $(\"object\").each(function () {");
			script.AppendLine("      if ($(this).attr(\"id\") == \"TANCA\") {");
			script.AppendLine("			tan.setProperty(\"OpenTanCA_Mode\", " + value + ");");
			script.AppendLine("			tan.setProperty('OpenTanCA_CertificateType','2');");
			script.AppendLine("				return;");
			script.AppendLine("		  }");
			script.AppendLine("	  });");
			script.AppendLine("		var strWarn = '未正确安装TANCA控件，无法读取证书';");
			script.AppendLine("		layer.msg(strWarn);");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetClientPasswordSignatureWithPIN(UserSN,PIN,strSource)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetAuthToken()");
			script.AppendLine("	{");
			script.AppendLine("		return -1;");
			script.AppendLine("	}");
			script.AppendLine("	function ID_GetEnvSealWithPIN(ID_strOUGUID,ID_strRecipientList,PIN,strSource)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function ID_GetEnvOpenWithPIN(ID_UserCertSN,PIN,ID_Data)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetClientRSAEnvelopeDataByPointWithPIN(oCertBase64,strSource,PIN)");
			script.AppendLine("	{");
			script.AppendLine("	  $(\"object\").each(function () {");
			script.AppendLine("      if ($(this).attr(\"id\") == \"TANCA\") {");
			script.AppendLine("			tan.setProperty(\"OpenTanCA_Mode\", " + value + ");");
			script.AppendLine("			tan.setProperty(\"OpenTanCA_SourceText\", strSource);");
			script.AppendLine("			return;");
			script.AppendLine("		  }");
			script.AppendLine("	  });");
			script.AppendLine("		var strWarn = '未正确安装TANCA控件，无法进行加密';");
			script.AppendLine("		layer.msg(strWarn);");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetClientRSADecDataWithPIN(Data,PIN)");
			script.AppendLine("	{");
			script.AppendLine("	  $(\"object\").each(function () {");
			script.AppendLine("      if ($(this).attr(\"id\") == \"TANCA\") {");
			script.AppendLine("			tan.setProperty(\"OpenTanCA_Mode\", " + value + ");");
			script.AppendLine("			tan.setProperty(\"OpenTanCA_SourceText\", Data);");
			// This return value belongs to the each callback, so it is not what
			// GetClientRSADecDataWithPIN itself returns.
			script.AppendLine("			return tan.callMethod(\"OpenTanCA_EnvelopeOpen\");");
			script.AppendLine("		  }");
			script.AppendLine("	  });");
			script.AppendLine("		var strWarn = '未正确安装TANCA控件，无法进行解密';");
			script.AppendLine("		layer.msg(strWarn);");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetClientPointDigest(sourceText)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetClientMACFile(sFilePath)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetClientMACFileVerify(sFilePath,sSource)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetTimeStampSignWithPIN(SignResq,PIN)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetTimeStampToken(gettst_Digest)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetTimeStampToken(gettst_Digest)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			script.AppendLine("	function GetQianLibraryVison(gettst_Digest)");
			script.AppendLine("	{");
			script.AppendLine("		return '';");
			script.AppendLine("	}");
			// Returns {code:-1} when no TANCA object is found. Otherwise it fills info from the
			// control's certificate properties and sets code to 0. Status is "0" when
			// OpenTanCA_CheckCert returns a truthy value and "-1" otherwise.
			script.AppendLine("	function GetClientDevInfo()");
			script.AppendLine("	{");
			script.AppendLine("		var deviceinfo = {\"code\":-1};");
			script.AppendLine("			  $(\"object\").each(function () {");
			script.AppendLine("			      if ($(this).attr(\"id\") == \"TANCA\") {");
			script.AppendLine("					tanobj = this;");
			script.AppendLine("			      }");
			script.AppendLine("		  });");
			script.AppendLine("		  if (tanobj == undefined) return deviceinfo;");
			script.AppendLine("		  var checkCertObj = tanobj.callMethod('OpenTanCA_CheckCert');");
			script.AppendLine("		  ");
			script.AppendLine("		  var info = {};");
			script.AppendLine("		  info.certSN = tanobj.getProperty(\"OpenTanCA_CertSN\");");
			script.AppendLine("		  info.CaName = tanobj.getProperty(\"OpenTanCA_CertIssuer\");");

			script.AppendLine("		  var orgcode = tanobj.getProperty(\"OpenTanCA_CertSubject\");");

			script.AppendLine("		  info.certUserName = tanobj.getProperty(\"OpenTanCA_CertCommonName\");");
			script.AppendLine("		  info.certValidityNotAfter = tanobj.getProperty(\"OpenTanCA_CertValidityNotBeforeGMT\");");
			script.AppendLine("		  info.certValidityNotBefore = tanobj.getProperty(\"OpenTanCA_CertValidityNotAfterGMT\");");
			script.AppendLine("		  info.isDevImplictCert = tanobj.getProperty(\"OpenTanCA_CertHasHardwareSN\");");
			script.AppendLine("		  info.keyUsage = tanobj.getProperty(\"OpenTanCA_CertKeyUsage\");");
			script.AppendLine("		  info.applicationScope = tanobj.getProperty(\"OpenTanCA_CertApplicationScope\");");
			script.AppendLine("		  info.applicationName = tanobj.getProperty(\"OpenTanCA_CertApplicationName\");");
			script.AppendLine("		  info.usageLable = tanobj.getProperty(\"OpenTanCA_CertUsageLabel\");");
			script.AppendLine("		  info.certType = tanobj.getProperty(\"OpenTanCA_CertificateType\");");
			script.AppendLine("		  info.code = 0;");
			script.AppendLine("		  if (checkCertObj) {");
			script.AppendLine("		      info.status = \"0\";");
			script.AppendLine("		  }");
			script.AppendLine("		  else");
			script.AppendLine("			info.status = \"-1\"");
			script.AppendLine("		  return info;");
			script.AppendLine("	}");
			// Runs once when the script is parsed, and its return value is discarded.
			script.AppendLine("	GetClientDevInfo();");
			script.AppendLine("</script>");

			return script;
		}

		/// <summary>
		/// Emits only the object tag and an empty script block, without jQuery or layer. The
		/// onerror notice therefore depends on layer.js already being loaded on the page.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine("<OBJECT ID='TANCA' CLASSID='CLSID:F0388364-2C51-432B-B4B3-072D0ED1BCF6' VIEWASTEXT onerror=\"layer.msg('TANCA 控件不存在，请下载并安装')\"></OBJECT>");
			script.AppendLine("<script type='text/javascript'>\t" + Environment.NewLine + "</script>");
			return script;
		}

		/// <summary>
		/// Returns an empty builder, so callers append nothing to the page.
		/// </summary>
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
			return "0";
		}

		/// <summary>
		/// Reads a device serial through an ActiveX wrapper. The wrapper is initialised between
		/// BeginInit and EndInit and added to a Form, which gives it a container before any of its
		/// methods are called. An empty or null serial and any exception both return "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNumWithLic(string strKey)
		{
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			try
			{
				axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
				Form form = new Form();
				form.Controls.Add(axOcxToChen);
				((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
				// The license key is registered before ReadSerial runs, so ReadSerial is called
				// only after the key has been supplied.
				axOcxToChen.XSAddAboutLicense(strKey);
				string text = axOcxToChen.ReadSerial(4);
				if (string.IsNullOrEmpty(text))
				{
					return "";
				}
				return text;
			}
			catch (System.Exception ex)
			{
				ShowLog("GetDeviceNumWithLic发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return "";
			}
			finally
			{
				axOcxToChen = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string authMode)
		{
			// Creating the COM object by CLSID happens before the try block. If that creation
			// fails, the exception propagates to the caller instead of producing the value 2.
			object pinValidator = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("77196E36-E54A-48B5-84A1-D32A5CA15140")));
			try
			{
				// Calls the method by name through late binding with authMode as the only
				// argument. A null return makes ToString throw, which the catch maps to 2. The
				// method therefore has three outcomes: 1 when the call returns "1", 0 for any
				// other result, and 2 on exception.
				string pinResult = pinValidator.GetType().InvokeMember("XjitValidatePINS11Pwd", BindingFlags.InvokeMethod, null, pinValidator, new object[]
				{
					authMode
				}).ToString();
				if (pinResult == "1")
				{
					return 1;
				}
				return 0;
			}
			catch (System.Exception ex)
			{
				ShowLog("CheckUserPin发生异常：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
				return 2;
			}
			finally
			{
				pinValidator = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedRootCheck()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Always returns "OK" and performs no certificate check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CheckCert()
		{
			try
			{
				return "OK";
			}
			catch (System.Exception)
			{
				return "1";
			}
		}

		/// <summary>
		/// Builds a new dictionary on each call with three fixed entries, so callers may modify the
		/// result without affecting later calls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add("T_DigestAlg", "SHA256");
			signInfo.Add("T_SignatureAlg", "SHA256WithRSA");
			signInfo.Add("T_SignatureValue", "OCXTOCHEN");
			return signInfo;
		}
	}
}
