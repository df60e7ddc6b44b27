/*
 * Wraps an ActiveX certificate component for one CA driver, which finds the signing and encryption
 * certificates on a key device, signs, verifies, seals and opens envelopes, and produces the
 * browser script and object tags that repeat the same steps on the client. One shared
 * CertificateCollectionX is created by CAInit and reused by both certificate loaders, the
 * verifiers and the soft-certificate encryption path. SignCer and EncCer are filled on first use:
 * each getter calls its loader when the field is null. CheckUserPin stores a verified PIN in
 * pwdstr, which SignData checks again before signing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Web;
using AxOCXTOCHENLib;
using CertificateLib;
using static NorvoBex.CABase;

namespace NorvoBex.XSBZBDCA;

/// <summary>
/// Each override returns this driver's values to the CommonCA callers. Errors are mostly logged and
/// turned into empty or "0" results instead of being thrown.
/// </summary>
internal class XSBZBDCAImp : CommonCA
{
	/// <summary>
	/// Signing certificate chosen by InitSignCer. It is null until the first load and after
	/// CAClose.
	/// </summary>
	private CertificateXClass SignCer;

	/// <summary>
	/// Encryption certificate chosen by InitEncCer, with the same lifetime as SignCer.
	/// </summary>
	private CertificateXClass EncCer;

	/// <summary>
	/// Shared collection object. Each loader rewrites its provider and filter properties before
	/// calling Load, so the most recent loader's settings stay on it.
	/// </summary>
	private CertificateCollectionXClass CertificateCollectionX;

	/// <summary>
	/// Set again on every DataVerifyOnServer_CFCA call. Only the latest instance is kept.
	/// </summary>
	private object g_clsCFVerify;

	/// <summary>
	/// PIN accepted by CheckUserPin. Both loaders reset it to "", so a loader run after
	/// CheckUserPin discards the cached PIN.
	/// </summary>
	private string pwdstr = "";

	/// <summary>
	/// Two empty entries. GetProgID hands out this array itself, not a copy.
	/// </summary>
	private string[] ProgIDS = new string[2] { "", "" };

	/// <summary>
	/// Fixed type code reported for this driver.
	/// </summary>
	public override int CAType()
	{
		return 240;
	}

	/// <summary>
	/// A non-empty XSBZBDCAIssuer app setting replaces the built-in list. The loaders pass the
	/// result as CF_Issuer_Contains, and EpClientJS embeds it in the client script.
	/// </summary>
	public override string GetIssuer()
	{
		string issuer = ConfigurationManager.AppSettings["XSBZBDCAIssuer"];
		if (string.IsNullOrEmpty(issuer))
		{
			// Pipe-separated issuer names. Most names appear twice, once with spaces around '='
			// and once without.
			issuer = "C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA|C=CN, O=CFCA OCA1|C=CN, O=China Financial Certification Authority, CN=CFCA ACS OCA31|C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31|C=CN, O=CFCA SM2 OCA1|C=CN, O=CFCA Operation CA2|C = CN, O = CFCA OCA1|C = CN, O = China Financial Certification Authority, CN = CFCA ACS OCA31|C = CN, O = China Financial Certification Authority, CN = CFCA ACS SM2 OCA31|C = CN, O = CFCA SM2 OCA1|C = CN, O = CFCA Operation CA2";
		}
		return issuer;
	}

	/// <summary>
	/// Fixed PIN level reported for this driver.
	/// </summary>
	public override int CheckPinLevel()
	{
		return 1;
	}

	/// <summary>
	/// Clears any previously chosen certificates and creates the shared collection. Returns 1 on
	/// success and 0 after logging a COM creation failure.
	/// </summary>
	public override int CAInit(int CAType)
	{
		SignCer = null;
		EncCer = null;
		try
		{
			CertificateCollectionX = new CertificateCollectionXClass();
			return 1;
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA驱动初始化异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return 0;
		}
	}

	/// <summary>
	/// Returns the ProgIDS field, which holds two empty strings.
	/// </summary>
	public override string[] GetProgID()
	{
		return ProgIDS;
	}

	/// <summary>
	/// Drops all three COM references. After this, the loaders would fail until CAInit runs again,
	/// because they dereference CertificateCollectionX.
	/// </summary>
	public override void CAClose()
	{
		CertificateCollectionX = null;
		SignCer = null;
		EncCer = null;
	}

	/// <summary>
	/// First loads from SKF_APP_XS.dll with key-usage filter 32 and the issuer filter. If that
	/// finds nothing, or the chosen certificate's upper-cased issuer lacks "CFCA", it reloads from
	/// SCCA_SCCD_GT.dll with the same filters still set. Exactly one match is taken directly; more
	/// than one opens the selection dialog. Returns false only when the second provider finds zero
	/// certificates.
	/// </summary>
	public bool InitSignCer()
	{
		pwdstr = "";
		CertificateCollectionX.CryptoInterface = 3;
		CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
		CertificateCollectionX.Quiet = 1;
		// Key usage 32 (0x20) is the signing filter. InitEncCer uses 16 (0x10), matching the
		// values in the generated script.
		CertificateCollectionX.CF_KeyUsage = 32;
		CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
		int certCount = CertificateCollectionX.Load();
		// Zero from the first provider: only the second provider is tried, and its certificate is
		// accepted without an issuer check.
		if (certCount == 0)
		{
			CertificateCollectionX.ProviderModuleName = "SCCA_SCCD_GT.dll";
			certCount = CertificateCollectionX.Load();
			if (certCount == 0)
			{
				return false;
			}
			if (certCount == 1)
			{
				SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
			}
			else
			{
				SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
			}
			return true;
		}
		// One match: the certificate is kept only if its issuer contains "CFCA". For example, an
		// issuer of "C=CN, O=CFCA OCA1" stops here, while a non-CFCA issuer falls through to the
		// second provider.
		if (certCount == 1)
		{
			SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
			if (!SignCer.Issuer.ToUpper().Contains("CFCA"))
			{
				CertificateCollectionX.ProviderModuleName = "SCCA_SCCD_GT.dll";
				certCount = CertificateCollectionX.Load();
				if (certCount == 0)
				{
					return false;
				}
				if (certCount == 1)
				{
					SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
				}
				else
				{
					SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
				}
			}
			return true;
		}
		// Several matches: the user picks one, and the same CFCA test decides whether to switch
		// providers.
		SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
		if (!SignCer.Issuer.ToUpper().Contains("CFCA"))
		{
			CertificateCollectionX.ProviderModuleName = "SCCA_SCCD_GT.dll";
			certCount = CertificateCollectionX.Load();
			if (certCount == 0)
			{
				return false;
			}
			if (certCount == 1)
			{
				SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
			}
			else
			{
				SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
			}
		}
		return true;
	}

	/// <summary>
	/// Same provider fallback and CFCA check as InitSignCer, but with key-usage filter 16, and the
	/// result goes into EncCer.
	/// </summary>
	public bool InitEncCer()
	{
		pwdstr = "";
		CertificateCollectionX.CryptoInterface = 3;
		CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
		CertificateCollectionX.Quiet = 1;
		CertificateCollectionX.CF_KeyUsage = 16;
		CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
		int certCount = CertificateCollectionX.Load();
		if (certCount == 0)
		{
			CertificateCollectionX.ProviderModuleName = "SCCA_SCCD_GT.dll";
			certCount = CertificateCollectionX.Load();
			if (certCount == 0)
			{
				return false;
			}
			if (certCount == 1)
			{
				EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
			}
			else
			{
				EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
			}
			return true;
		}
		if (certCount == 1)
		{
			EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
			if (!EncCer.Issuer.ToUpper().Contains("CFCA"))
			{
				CertificateCollectionX.ProviderModuleName = "SCCA_SCCD_GT.dll";
				certCount = CertificateCollectionX.Load();
				if (certCount == 0)
				{
					return false;
				}
				if (certCount == 1)
				{
					EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
				}
				else
				{
					EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
				}
			}
			return true;
		}
		EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
		if (!EncCer.Issuer.ToUpper().Contains("CFCA"))
		{
			CertificateCollectionX.ProviderModuleName = "SCCA_SCCD_GT.dll";
			certCount = CertificateCollectionX.Load();
			if (certCount == 0)
			{
				return false;
			}
			if (certCount == 1)
			{
				EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
			}
			else
			{
				EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
			}
		}
		return true;
	}

	/// <summary>
	/// The certificate arguments are not read. Both certificates come from the device.
	/// </summary>
	public override int CertInit(int CertType, string szSignCert, string szEncCert)
	{
		try
		{
			// Short-circuit: the encryption certificate is not loaded when signing fails. Because
			// the loaders run in this order, the collection ends up configured for encryption.
			if (InitSignCer() && InitEncCer())
			{
				return 1;
			}
			return 0;
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA证书初始化异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return 0;
		}
	}

	/// <summary>
	/// If loading leaves SignCer null, the property access throws, and the catch returns "".
	/// </summary>
	public override string GetCertSN()
	{
		try
		{
			if (SignCer == null)
			{
				InitSignCer();
			}
			return SignCer.SerialNumber;
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA证书获取序列号异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return "";
		}
	}

	public override string GetCertUnitName()
	{
		try
		{
			if (SignCer == null)
			{
				InitSignCer();
			}
			string friendlyName = SignCer.FriendlyName;
			// Keeps the text before the last "(digits)" group. For example, "Acme Co(0123)"
			// becomes "Acme Co". A name without such a group is returned unchanged.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(.+)(\\(\\d+\\))", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
			System.Text.RegularExpressions.MatchCollection matchCollection = regex.Matches(friendlyName);
			if (matchCollection.Count > 0)
			{
				friendlyName = matchCollection[0].Groups[1].Value;
			}
			return friendlyName;
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return "";
		}
	}

	public override string GetCertValidDate()
	{
		try
		{
			if (SignCer == null)
			{
				InitSignCer();
			}
			return SignCer.NotAfterSystemTime;
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return "";
		}
	}

	/// <summary>
	/// Returns the signing certificate's Issuer string.
	/// </summary>
	public override string GetCertDN(string WhichDN)
	{
		try
		{
			if (SignCer == null)
			{
				InitSignCer();
			}
			return SignCer.Issuer;
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return "";
		}
	}

	/// <summary>
	/// This getter has no try block. A null SignCer after loading yields "" rather than an
	/// exception.
	/// </summary>
	public override string GetCertSubject()
	{
		if (SignCer == null)
		{
			InitSignCer();
		}
		return SignCer == null ? "" : SignCer.OrganizationCode;
	}

	/// <summary>
	/// Content of the signing certificate, as returned by the component.
	/// </summary>
	public override string GetCertConext()
	{
		try
		{
			if (SignCer == null)
			{
				InitSignCer();
			}
			return SignCer.Content;
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return "";
		}
	}

	/// <summary>
	/// Loads SignCer if needed. That load resets pwdstr, so the cached PIN is then skipped.
	/// </summary>
	public override string SignData(string strData, short nDigest)
	{
		try
		{
			if (SignCer == null)
			{
				InitSignCer();
			}
			// VerifyUserPin is called by late binding. Any result other than "0" drops the cached
			// PIN, but signing still proceeds.
			if (!string.IsNullOrEmpty(pwdstr) && CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", System.Reflection.BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[1] { pwdstr }).ToString() != "0")
			{
				pwdstr = "";
			}
			// A PKCS#1 signature from the component. The nDigest argument is not passed.
			return SignCer.PKCS1String(strData);
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA签名异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return "";
		}
	}

	/// <summary>
	/// Returns "1" when PKCS1Verify reports 0, and "0" otherwise or on any exception. Creates the
	/// collection if CAInit has not run.
	/// </summary>
	public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
	{
		try
		{
			if (CertificateCollectionX == null)
			{
				CertificateCollectionX = new CertificateCollectionXClass();
			}
			CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
			if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
			{
				return "1";
			}
			return "0";
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA验签异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return "0";
		}
	}

	/// <summary>
	/// Uses the opposite convention from DataVerify: "0" means verified and "1" means rejected. An
	/// exception also yields "1".
	/// </summary>
	public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
	{
		try
		{
			string verifyResult = "1";
			if (CertificateCollectionX == null)
			{
				CertificateCollectionX = new CertificateCollectionXClass();
			}
			CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
			// Local success ends the check. Only a local failure is sent on to the second
			// verifier.
			if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
			{
				verifyResult = "0";
			}
			else
			{
				verifyResult = DataVerifyOnServer_CFCA(OrgDate, Cer, Ds);
			}
			return verifyResult;
		}
		catch (Exception ex)
		{
			WriteLog(LogLevel.Error, "标准版多CA服务器验签异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return "1";
		}
	}

	/// <summary>
	/// Creates the COM class by CLSID and calls its seven-argument DataVerify with the same
	/// parameter order as this class's DataVerify. A reply of "1" maps to "0" and anything else to
	/// "1", matching DataVerifyOnServer's convention.
	/// </summary>
	public string DataVerifyOnServer_CFCA(string OrgDate, string Cer, string Ds)
	{
		Type cfVerifyType = Type.GetTypeFromCLSID(new Guid("1251A5BD-8972-47E8-8BBC-78C70EAF12A6"));
		g_clsCFVerify = Activator.CreateInstance(cfVerifyType);
		string verifyResult = g_clsCFVerify.GetType().InvokeMember("DataVerify", System.Reflection.BindingFlags.InvokeMethod, null, g_clsCFVerify, new object[7] { OrgDate, Cer, Ds, (short)0, "", (short)0, (short)1 }).ToString();
		if (verifyResult != null && Convert.ToString(verifyResult) == "1")
		{
			return "0";
		}
		return "1";
	}

	/// <summary>
	/// Content of the encryption certificate, loading it first if needed.
	/// </summary>
	public override string GetCertEncrypt()
	{
		try
		{
			if (EncCer == null)
			{
				InitEncCer();
			}
			return EncCer.Content;
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return "";
		}
	}

	/// <summary>
	/// If strCertPath names an existing file, that certificate seals the data. Otherwise the
	/// device's encryption certificate does. Either failure returns "".
	/// </summary>
	public override string GetEncryptSK(string strData, string strCertPath)
	{
		string envelope = "";
		if (File.Exists(strCertPath))
		{
			try
			{
				ShowLog("\t标准版多CA使用软证书加密");
				// Strips the PEM markers and every line break so CreateCertificateBase64 receives
				// bare base64. "\r\n" is removed first, then any lone "\r" or "\n".
				string certText = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
					.Replace("\r\n", "");
				certText = certText.Replace("\r", "");
				certText = certText.Replace("\n", "");
				// Uses the shared collection, so CAInit must have run.
				CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(certText);
				envelope = fileCer.EnvSeal(strData);
			}
			catch (Exception ex)
			{
				ShowLog("标准版多CA证书公钥加密异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
				return "";
			}
			return envelope;
		}
		try
		{
			ShowLog("\t标准版多CA使用CA锁加密");
			if (EncCer == null)
			{
				InitEncCer();
			}
			envelope = EncCer.EnvSeal(strData);
		}
		catch (Exception ex2)
		{
			ShowLog("标准版多CA读Key加密异常：" + ex2.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex2.StackTrace);
			return "";
		}
		return envelope;
	}

	/// <summary>
	/// Expects EnvOpen to return base64, which is decoded to UTF-8 text. An empty result returns
	/// "". Invalid base64 throws FormatException, which is logged and yields "".
	/// </summary>
	public override string GetDecryptSK(string strData)
	{
		try
		{
			string result = "";
			if (EncCer == null)
			{
				InitEncCer();
			}
			string plainBase64 = EncCer.EnvOpen(strData);
			if (string.IsNullOrEmpty(plainBase64))
			{
				return "";
			}
			byte[] plainBytes = Convert.FromBase64String(plainBase64);
			result = Encoding.UTF8.GetString(plainBytes);
			return result;
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA数据解密异常：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return "";
		}
	}

	/// <summary>
	/// Builds the client-side script, with the issuer list, the PIN page URL and the licence key
	/// inserted as single-quoted string literals. The $$ lookups refer to the element ids emitted
	/// by EpClientObj.
	/// </summary>
	public override StringBuilder EpClientJS()
	{
		StringBuilder script = new StringBuilder();
		string pwdPageUrl = "";
		string issuer = GetIssuer();
		if (HttpContext.Current != null)
		{
			// Application path plus the PIN page. The id is the current millisecond (0–999), so
			// the URL changes between renders. Without an HTTP context the URL stays "".
			pwdPageUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond;
		}
		// Falls back to a fixed text when the XSBZBDCALicenseKey setting is empty.
		string text2 = ConfigurationManager.AppSettings["XSBZBDCALicenseKey"];
		if (string.IsNullOrEmpty(text2))
		{
			text2 = "YOUR_LICENSE_KEY";
		}
		script.AppendLine("var SignCer=null; var EncCer=null;var strPin='';var tempCertSN='';");
		// Base64 decoder used by Decrypt. It returns '' when the input length is not a multiple of
		// 4 or contains a character outside the base64 alphabet.
		script.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
		// Client version of the provider fallback. It switches providers when nothing loads or the
		// issuer lacks 'CFCA'. Unlike the server, indexOf here is case-sensitive.
		script.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '3';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "';$$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(rtn==0||SignCer.Issuer.indexOf('CFCA')<0)ReInitSignCer();}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
		script.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '3';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "';$$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(rtn==0||EncCer.Issuer.indexOf('CFCA')<0)ReInitEncCer();}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
		// Retry with the second provider. No further issuer check follows.
		script.AppendLine("function ReInitSignCer(){ $$('CertificateCollectionX').ProviderModuleName = 'SCCA_SCCD_GT.dll';$$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').CF_KeyUsage = 0x20; $$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "'; var rtn = $$('CertificateCollectionX').Load();if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);}else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}");
		script.AppendLine("function ReInitEncCer(){  $$('CertificateCollectionX').ProviderModuleName = 'SCCA_SCCD_GT.dll';$$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3;$$('CertificateCollectionX').CF_KeyUsage = 0x10; $$('CertificateCollectionX').CF_Issuer_Contains = '" + issuer + "'; var rtn = $$('CertificateCollectionX').Load();if(rtn == 1){ EncCer  = $$('CertificateCollectionX').GetAt(0);}else{  EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}");
		// Clears the cached PIN whenever the signing certificate's serial number differs from the
		// last one seen, so a PIN is never reused across devices.
		script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  InitSignCer();var rtnSN=SignCer.SerialNumber;if(tempCertSN==''||tempCertSN!=rtnSN) strPin = '';tempCertSN=rtnSN; InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
		script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
		// Also strips an optional "_digits" suffix. "Acme(12)_3" becomes "Acme", the same as the
		// server's group-1 result.
		script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
		script.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
		script.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
		script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + text2 + "';try{$$('OcxToChen').XSAddAboutLicense(licensekey);}catch(e){} var QZInfo =$$('OcxToChen').ReadSerial(4); $$('[PID]DeviceNum').value=QZInfo; return QZInfo;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
		script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
		script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
		script.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ try{$$('OcxToChen').XSAddAboutLicense('" + text2 + "');}catch(e){}var rtn = $$('OcxToChen').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
		// Prompts for the PIN through the modal page only when none is cached. A VerifyUserPin
		// result of 1 clears the PIN and returns ''. An empty signature triggers a LastError check
		// before the result is stored.
		script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var url='" + pwdPageUrl + "'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin!=undefined){var setres = $$('CertificateCollectionX').VerifyUserPin(strPin);if(setres == 1&&strPin!=undefined) {strPin='';alert('密码错误');return '';}}var rtn = SignCer.PKCS1String(OrgData);if(rtn==''){var msg = SignCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名异常，请安装最新版驱动程序后再次进行相关操作!');}}");
		script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
		script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
		// Opens the envelope on the device and base64-decodes it. If EnvOpen returns nothing, the
		// DeCryptOCX control's GetDeCryptSK is tried.
		script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();var url='" + pwdPageUrl + "'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin!=undefined){var setres = $$('CertificateCollectionX').VerifyUserPin(strPin);if(setres == 1&&strPin!=undefined) {strPin='';alert('密码错误');return '';}}rtn = EncCer.EnvOpen(JiaMiData); if(rtn){rtn = decode64(rtn); return rtn;}else{var msg = EncCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}} catch(ex){ThrowEx('解密异常，请安装最新版驱动程序后再次进行相关操作！');}}");
		script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
		// Returns 2 for an empty PIN, 1 and caches the PIN when VerifyUserPin returns 0, and 0
		// otherwise. These codes mirror CheckUserPin.
		script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;}try{ rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);if(rtn==0){strPin = pwd;return 1;}else{ strPin = '';return 0;}}catch(ex){ThrowEx('密码缓存异常，请安装最新版驱动程序后再次进行相关操作!');}}");
		return script;
	}

	/// <summary>
	/// Zero-sized object tags. Their ids are the names EpClientJS looks up, and the first classid
	/// matches the CLSID used by CheckUserPin.
	/// </summary>
	public override StringBuilder EpClientObj()
	{
		StringBuilder script = new StringBuilder();
		script.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB554570' width='0' height='0' id='CertificateCollectionX'></object>");
		script.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'></object>");
		script.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='OcxToChen'></object>");
		return script;
	}

	/// <summary>
	/// This driver emits no extra script here.
	/// </summary>
	public override StringBuilder EpClientJS4JS()
	{
		return new StringBuilder();
	}

	public override string EpClientAxdName()
	{
		return "";
	}

	/// <summary>
	/// Fixed certificate-type code "2".
	/// </summary>
	public override string ZhengShuType()
	{
		return "2";
	}

	/// <summary>
	/// Hosts the control in a hidden Form between BeginInit and EndInit so the ActiveX control is
	/// created, then reads serial 4. A null serial becomes "". The licence argument is not used.
	/// </summary>
	public override string GetDeviceNumWithLic(string licence)
	{
		AxOcxToChen axOcxToChen = null;
		System.Windows.Forms.Form form = null;
		try
		{
			axOcxToChen = new AxOcxToChen();
			axOcxToChen.BeginInit();
			form = new System.Windows.Forms.Form();
			form.Controls.Add(axOcxToChen);
			axOcxToChen.EndInit();
			string serialNumber = axOcxToChen.ReadSerial(4);
			axOcxToChen.Dispose();
			if (serialNumber == null)
			{
				serialNumber = "";
			}
			return serialNumber;
		}
		catch (Exception ex)
		{
			ShowLog("CFCA获取介质号异常：" + ex.Message + Environment.NewLine + "CFCA错误堆栈为：" + ex.StackTrace);
			// The error is logged and then rethrown. The finally block still closes the form and
			// disposes the control.
			throw ex;
		}
		finally
		{
			form?.Close();
			axOcxToChen?.Dispose();
		}
	}

	/// <summary>
	/// Uses a new collection instance from the same CLSID instead of the shared field. Returns 1
	/// and caches the PIN when VerifyUserPin returns "0", 0 for any other result, and 2 if the call
	/// throws.
	/// </summary>
	public override int CheckUserPin(string strPwd)
	{
		object certCollection = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570")));
		try
		{
			if (certCollection.GetType().InvokeMember("VerifyUserPin", System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[1] { strPwd }).ToString() == "0")
			{
				pwdstr = strPwd;
				return 1;
			}
			return 0;
		}
		catch (Exception ex)
		{
			ShowLog("标准版多CA驱动密码校验失败：" + ex.Message + Environment.NewLine + "标准版多CA错误堆栈为：" + ex.StackTrace);
			return 2;
		}
		finally
		{
			certCollection = null;
		}
	}

	/// <summary>
	/// Root-certificate checking is not requested for this driver.
	/// </summary>
	public override bool NeedRootCheck()
	{
		return false;
	}

	public override int GetCerType()
	{
		return 1;
	}

	/// <summary>
	/// The body cannot throw, so this always returns "1".
	/// </summary>
	public override string CheckCert()
	{
		try
		{
			return "1";
		}
		catch (Exception)
		{
			return "0";
		}
	}

	/// <summary>
	/// Each call builds a new dictionary with three fixed base64 values for original data,
	/// certificate and signature, in that order.
	/// </summary>
	public override Dictionary<string, string> T_SignInfo()
	{
		return new Dictionary<string, string>
		{
			{ "数据原文", "MQ==" },
			{ "数据公钥", "MIIEFzCCAv+gAwIBAgIFEWgpZiAwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA0MjQwMjUyMDVaFw0yMzA0MjQwMjUyMDVaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOMTIzNDU2Nzg5MDEyMzQ1Njc4QOa1i+ivleWNleS9jeS6jEAwMDAwMDA0NTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAM0QB2/aEsw+K97XDC2w/qdHw8WoomPP+X3VP1u/GiTaW7FRt12h6Bp0Yg0ans+UDvaAFDCM9CwgOmLMUGiQE6A8TLor4wHEwimfD+Gg/U97ZJ6VIeC4VX01L8tItOOheLvZbgdhbhqwdI+1ikp8HYHNEdHBwrNsSQESQ5BbjUgRSoqAepih31+kQmZ0Lucc7Z65SjKaA4ZE82PW9StVbzhP3/2F3mzeYyPFsmGnpTtODzbUgrN1ssKnO0cYJHF6AQ2eFD0+tfEt0HE0getrXHy5CRZh2Vf7nZHArEWJpSXCtS+AhbUIM9v5kvp+FTkag6GA96jVlFZR0WsKlbm6wQECAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDE0NDA3LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFCv6bzLp8FW5vLNdoFS/YhKwcPTAMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAPAsN3eomrLuyfZdF6+DlC0ZZQmPas1HG97lOINzXigTtGDPv3vIBi6/xYu6AJfQBqJ1lu4NwZ8LinjK5qpfWiMAarAFdeNCToRic6j9hNc+qPFDC4YttVsb+Nno19Bj8ifcFx++d7po+HpycXRpN253rpKDYqI/w1Tu10/taaIus5BavFyTWGJwh2e4sXQqg0SYuiSIvo7tT6H2Xs/ZtRD+lmaM/4XUBXXTbtnkrH4WbxhadGqYgvi6lN0dOPf0eA2VIRLNeo9C9WJUuzCFoJZMG9mz70VnAYRQL/zO4+FpdQRiQZrUQ31xb9sFaLPZN2aO4jZ2mEwwtx3Xuwo/tow==" },
			{ "数据签名值", "pcD70/Qce0PYaJWtmhosFu0kt3STD8LLeo5Rw8R+Ap59sKYJpDD2Qi0fK0+atrm6Es7G90BrtSUvNT/BfRH0LxxH+J07VdiIFvf4rRbW0+95+saYH2GS2GXqxKmOyBvyT+CBLj+wv4UGfZvuPam3IPbyrNkC0Q683NAu3nQ9rw2fV9EPkQA1v7V4+ebNuozzgUYyGNfTF1p/WjCjVLuKL5634GG2UtdkNrbAvCKDaiehyij7YYA+SzII6b7KrNaRgcsE/OzUCHBgSiXAIydT7hH6LKilaG7hyaOPwMR+l4Wwgtu95SO8SGrBAuk8EtMz50icVnBVNLn/DguW6YnpMw==" }
		};
	}
}
