/*
 * Wraps a COM crypto component, created from a fixed CLSID, behind the CommonCA overrides so
 * callers can select the signing and encryption certificates on a key, read certificate fields,
 * sign, verify, encrypt and decrypt. Every operation goes through late-bound InvokeMember calls on
 * the shared CryptoAgent object, and two flags record whether each certificate has already been
 * selected so that selection succeeds at most once per created object. Only CAInit and
 * DataVerifyOnServer create CryptoAgent, so CAInit must run before the other calls into it, and
 * CAClose drops it and clears both flags. Most failures are logged with message and stack and
 * turned into an empty string, "0" or 0. EpClientJS and EpClientObj emit browser script and object
 * tags that repeat the same select-then-call pattern against the page's ActiveX objects.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Windows.Forms;
using NorvoBex;


namespace NorvoBex.ZTCA
{
	internal class ZTCAImp : CommonCA
	{
		/// <summary>
		/// GetProgID returns this same array instance rather than a copy, so a caller that writes
		/// into it changes what later calls return.
		/// </summary>
		private string[] ProgIDS = new[] { "", "" };
		/// <summary>
		/// Late-bound COM instance shared by every crypto call; while it is null, member access
		/// throws inside each method's try block and the method falls back to its error result.
		/// </summary>
		private Object CryptoAgent;
		/// <summary>
		/// Set once SelectSignCert has returned true; SignInit skips the COM call while it is set.
		/// </summary>
		private bool istrue = false;
		/// <summary>
		/// Same role as istrue, for SelectEncryptCert and EncryInit.
		/// </summary>
		private bool istrue1 = false;

		public override int CAType()
		{
			return 211;
		}

		public override string[] GetProgID()
		{
			return ProgIDS;
		}


		/// <summary>
		/// Creates the component from its CLSID and returns 1, or logs and returns 0 when the class
		/// cannot be resolved or instantiated.
		/// </summary>
		public override int CAInit(int CAType)
		{
			try
			{
				Type CryptoAgentType = Type.GetTypeFromCLSID(new Guid("6C26A850-5C6B-4DB6-80CD-175BC1457997")); //get the type for CryptoAgent;
				CryptoAgent = Activator.CreateInstance(CryptoAgentType);
				// A new COM object has selected nothing yet, so both flags are cleared to force
				// SignInit and EncryInit to select again.
				istrue = false;
				istrue1 = false;
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA驱动初始化异常：" + ex.Message+System.Environment.NewLine+"ZTCA错误堆栈为："+ex.StackTrace);
				return 0;
			}
		}

		public override void CAClose()
		{
			CryptoAgent = null;
			istrue = false;
			istrue1 = false;
		}


		/// <summary>
		/// Succeeds only when the signing certificate can be selected; returns 1 for success and 0
		/// for a false result or an exception.
		/// </summary>
		public override int CertInit(int CertType, string szSignCert, string szEncCert)
		{
			try
			{
				//验证ca锁是否有效
				if (SignInit())
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
				return 0;
			}
		}


		/// <summary>
		/// Asks the component to pick a signing certificate filtered by the fixed issuer name, with
		/// the other three arguments empty. A true result is cached in istrue; a false result
		/// (Convert.ToBoolean maps null to false) or an exception returns false and leaves the flag
		/// unset, so the next call tries again.
		/// </summary>
		private bool SignInit()
		{
			try
			{
				if (!istrue)
				{
					istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectSignCert",
					System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
					new object[]{
						""
							,"China Financial Certification Authority"
							,""
							,""
					}));
				}
				return istrue;
			}
			catch (Exception)
			{
				return false;
			}

		}

		/// <summary>
		/// Mirror of SignInit for the encryption certificate, cached in istrue1.
		/// </summary>
		private bool EncryInit()
		{
			try
			{

				if (!istrue1)
				{
					istrue1 = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectEncryptCert",
					System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
					new object[]{
						""
							,"China Financial Certification Authority"
							,""
							,""
					}));
				}
				return istrue1;
			}
			catch (Exception)
			{
				return false;
			}

		}

		/// <summary>
		/// Reads the SerialNumber field of the currently selected signing certificate; this method
		/// does not select one itself, so CertInit or SignData normally runs first.
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertUnitName()
		{
			try
			{
				// SubjectCN is split on '@' and the second piece is returned, e.g. "a@Unit@b"
				// gives "Unit"; a value without '@' makes index 1 throw, and the catch returns "".
				return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" }).ToString().Split(new[] { '@' })[1];
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns the CertTimeOut field exactly as the component formats it.
		/// </summary>
		public override string GetCertValidDate()
		{
			try
			{
				return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeOut" }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}


		/// <summary>
		/// Whatever WhichDN holds, the IssuerDN field of the signing certificate is what gets
		/// returned.
		/// </summary>
		public override string GetCertDN(string WhichDN)
		{
			try
			{
				return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns the CertContent field of the signing certificate, the same value the client
		/// script stores in its PublicKey element.
		/// </summary>
		public override string GetCertConext()
		{
			try
			{
				return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Selects the signing certificate if needed, then signs strData as PKCS#1 with the digest
		/// name fixed to "SHA-1".
		/// </summary>
		public override string SignData(string strData, short nDigest)
		{

			try
			{
				if (!istrue)
				{
					SignInit();
				}
				return CryptoAgent.GetType().InvokeMember("SignMsgPKCS1", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1" }).ToString();
			}
			catch (Exception ex)
			{
				// The log line appends the original data so a failed signature can be traced to
				// its input.
				ShowLog("ZTCA签名异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
				return "";
			}
		}

		/// <summary>
		/// Passes signature, "RSA", original data, "SHA-1" and certificate to the component in that
		/// order; returns "1" when it reports a valid signature and "0" when it does not or throws.
		/// No certificate selection is needed because the certificate comes in as an argument.
		/// </summary>
		public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
		{
			try
			{
				if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS1", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "RSA", strOrgData, "SHA-1", strCer })))
				{
					return "1";
				}
				return "0";
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA验签异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
				return "0";
			}
		}

		/// <summary>
		/// 服务器验签
		/// </summary>
		/// <param name="OrgDate"></param>
		/// <param name="Cer"></param>
		/// <param name="Ds"></param>
		/// <returns></returns>
		public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
		{
			try
			{
				// Creates the component on demand so server-side verification works even when
				// CAInit has never run.
				if (CryptoAgent == null)
				{
					Type CryptoAgentType = Type.GetTypeFromCLSID(new Guid("6C26A850-5C6B-4DB6-80CD-175BC1457997")); //get the type for CryptoAgent;
					CryptoAgent = Activator.CreateInstance(CryptoAgentType);
				}
				// Result codes here are the reverse of DataVerify: "0" means the signature
				// verified, "1" means it failed or an exception occurred.
				if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS1", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Ds, "RSA", OrgDate, "SHA-1", Cer })))
				{
					return "0";
				}
				return "1";
			}
			catch (Exception ex)
			{

				// Logged through WriteLog at error level, not ShowLog, and the inputs are left out
				// of the message.
				WriteLog(CABase.LogLevel.Error, "ZTCA服务器验签异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);

				return "1";
			}
		}

		/// <summary>
		/// Selects the encryption certificate if needed and returns its CertContent field.
		/// </summary>
		public override string GetCertEncrypt()
		{
			try
			{
				if (!istrue1)
				{
					EncryInit();
				}
				return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Encrypts strData into a CMS envelope with "3DES". When strCertPath names an existing
		/// file, that PEM certificate becomes the recipient via SetEncryptCert; otherwise the
		/// encryption certificate selected on the key is used. File.Exists returns false for null
		/// or empty paths, so those take the key path; any failure yields "".
		/// </summary>
		public override string GetEncryptSK(string strData, string strCertPath)
		{
			string strEncrypt;
			if (System.IO.File.Exists(strCertPath))
			{
				//软证书加密
				ShowLog("\tZTCA使用软证书加密");
				// Header and footer lines are cut out and the line breaks removed in the next two
				// steps, leaving one base64 string, e.g. "ABCD\r\nEFGH" becomes "ABCDEFGH".
				string CertKey = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
				CertKey = CertKey.Replace("\r", "");
				CertKey = CertKey.Replace("\n", "");
				try
				{
					if (!istrue1)
					{
						EncryInit();
					}
					CryptoAgent.GetType().InvokeMember("SetEncryptCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { CertKey });
					// SetEncryptCert runs before EncryptMsgCMSEnvelope so the envelope is built
					// for the certificate read from the file.
					strEncrypt = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "3DES" }).ToString();
				}
				catch (Exception ex)
				{
					ShowLog("ZTCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
					strEncrypt = "";
				}

			}
			else
			{
				//ca锁加密
				ShowLog("\tZTCA使用CA锁加密");
				try
				{
					if (!istrue1)
					{
						EncryInit();
					}
					// Here the recipient is whatever certificate EncryInit selected.
					strEncrypt = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "3DES" }).ToString();
				}
				catch (Exception ex)
				{
					ShowLog("ZTCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
					strEncrypt = "";
				}

			}

			return strEncrypt;
		}

		/// <summary>
		/// Selects the encryption certificate if needed, then opens the envelope with
		/// decryptMsgCMSEnvelope and an empty second argument; errors yield "".
		/// </summary>
		public override string GetDecryptSK(string strData)
		{
			try
			{
				if (!istrue1)
				{
					EncryInit();
				}
				return CryptoAgent.GetType().InvokeMember("decryptMsgCMSEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "" }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA数据解密异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}


		/// <summary>
		/// Builds the browser script. Each EpCaObj method calls the page's CryptoAgent or JSAx
		/// object through $$ and writes the result into an element whose id keeps the literal [PID]
		/// prefix. Script errors are reported through ThrowEx with a message.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder sb = new StringBuilder();
			// The license key is taken from appSettings under strZTLicenseKey.
			string licensekey = ConfigurationManager.AppSettings["strZTLicenseKey"];
			// A missing or empty setting falls back to the fixed literal below, so the emitted
			// script never carries an empty key from this branch.
			if (string.IsNullOrEmpty(licensekey))
			{
				licensekey = @"YOUR_ZT_LICENSE_KEY";
			}

			// Script-side copies of istrue and istrue1; the emitted SignInit and EncryInit cache
			// selection in them just as the server-side methods do.
			sb.AppendLine("var istrue =false;var istrue1=false;");
			sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectSignCert('','China Financial Certification Authority','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}return istrue;}");
			sb.AppendLine("function EncryInit(){if(!istrue1){istrue1=$$('CryptoAgent').SelectEncryptCert('','China Financial Certification Authority','','');if(!istrue1){ThrowEx('初始化加密证书失败！！');}}return istrue1;}");

			// InitClientCert clears both script flags first, so every call forces a fresh
			// signing-certificate selection.
			sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ istrue =false; istrue1=false;if(SignInit())return true; return false;}catch(ex){ThrowEx('系统未检测到数字证书，请检查CA锁是否插好，请确认已正确安装驱动并使用IE浏览器!');}}");

			sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

			// Same '@' split as GetCertUnitName, taking the second piece of SubjectCN.
			sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');cn= cn.split('@')[1]; $$('[PID]CN').value=cn;return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

			sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn;return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");

			sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn ='';if(!istrue1)EncryInit(); rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

			// The key is embedded between single quotes and registered with JSAx only when it is
			// neither empty nor the text 'null'; ReadSerial(4) then supplies the device number.
			sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='')$$('JSAx').XSAddAboutLicense(licensekey); var rtn3 =$$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

			// The variable rtn is declared twice in this function.
			sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn ='';if(!istrue1)EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('SubjectKeyId'); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");


			sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey); var rtn = $$('JSAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

			sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn;return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

			// The xh argument is not passed on; the seal info is read the same way as in
			// QianZhangInfo.
			sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense(licensekey);var rtn = $$('JSAx').ReadSealInfo();return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

			// SignInit is called on every signature, but the script flag makes selection run only
			// once while it stays true.
			sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS1(OrgData, 'SHA-1');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

			sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS1(SinInfo, 'RSA', OrgData,'SHA-1',SingCerInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");

			sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ if(!istrue1)EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelope(OrgData,'3DES');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

			// EncryInit is called without the outer flag check used elsewhere; EncryInit checks
			// istrue1 itself, so the result is the same.
			sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{EncryInit(); var rtn = $$('CryptoAgent').decryptMsgCMSEnvelope(JiaMiData, '');return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

			sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

			// Same arguments as the server-side CheckUserPin, called on the page element iWebOA.
			sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

			return sb;
		}

		/// <summary>
		/// Emits two zero-size object tags whose ids, CryptoAgent and JSAx, are the ones the script
		/// from EpClientJS looks up; the first uses the same CLSID that CAInit instantiates.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("<object classid='clsid:6C26A850-5C6B-4DB6-80CD-175BC1457997' width='0' height='0' id='CryptoAgent' ></object>");
			sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
			return sb;
		}
		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			return "2";
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}
		/// <summary>
		/// Hosts the PIN-check control on a Form that is never shown, adding it between BeginInit
		/// and EndInit before calling CheckUserPin. Returns 1 when the control reports 1, 0 for any
		/// other result and 2 on an exception; the finally block closes the form and disposes the
		/// control in every case.
		/// </summary>
		public override int CheckUserPin(string strPwd)
		{
			AxIWEBOALib.AxDocEdit dooc = null;
			Form readForm = null;
			try
			{
				dooc = new AxIWEBOALib.AxDocEdit();
				readForm = new Form();
				((System.ComponentModel.ISupportInitialize)(dooc)).BeginInit();
				readForm.Controls.Add(dooc);
				((System.ComponentModel.ISupportInitialize)(dooc)).EndInit();
				if (dooc.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0") == 1)
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
				return 2;
			}
			finally
			{
				if (readForm != null)
				{
					readForm.Close();
				}
				if (dooc != null)
				{
					dooc.Dispose();
				}
			}

		}

		/// <summary>
		/// Hosts the control the same way, registers the given license, then reads the device
		/// number with ReadSerial(4). Unlike the other methods, an exception is logged and then
		/// rethrown to the caller.
		/// </summary>
		public override string GetDeviceNumWithLic(string licence)
		{
			AxOCXTOCHENLib.AxOcxToChen ax = null;
			try
			{
				ax = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
				Form readForm = new Form();
				readForm.Controls.Add(ax);
				((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
				ax.XSAddAboutLicense(licence);
				string deviceNum = ax.ReadSerial(4);
				// Normalizes a null serial to "", so callers only need to test for the empty
				// string.
				if (string.IsNullOrEmpty(deviceNum))
				{
					return "";
				}
				return deviceNum;
			}
			catch (Exception ex)
			{
				ShowLog("ZTCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "ZTCA错误堆栈为：" + ex.StackTrace);
				throw ex;
			}
			finally
			{
				if (ax != null)
				{
					ax.Dispose();
				}
			}


		}

		public override int GetCerType()
		{
			return 1;
		}

		#region CA证书信息接口
		/// <summary>
		/// 获取测试数据检测签名信息
		/// </summary>
		/// <returns></returns>
		public override Dictionary<string, string> T_SignInfo()
		{
			// Returns three fixed entries keyed by label: original data, certificate and signature
			// value, for a test signature check.
			return new Dictionary<string, string>
			{
				{"数据原文","MQ=="},
				{"数据公钥","MIICnDCCAj+gAwIBAgIFEFmZeFAwDAYIKoEcz1UBg3UFADAlMQswCQYDVQQGEwJDTjEWMBQGA1UECgwNQ0ZDQSBTTTIgT0NBMTAeFw0xNjEwMjYwNzQxMTJaFw0xNzEwMjYwNzQxMTJaMHsxCzAJBgNVBAYTAkNOMRIwEAYDVQQKDAlDRkNBIE9DQTExETAPBgNVBAsMCExvY2FsIFJBMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMSowKAYDVQQDDCEwNTFA5rWL6K+VM0BaOTEzNTA4NDY5NzUzOTU2ODBBQDEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAT+LW+8VDqJPcKTSG3ozpOZuRyRIgs8EfD/wcJx7pZ9lHMX6D1cO5tPGWPqYDcdvWMONyRCehlgiWHBGOn7ChCfo4IBAjCB/zAfBgNVHSMEGDAWgBRck1ggWiRzVhAbZFAQ7OmnygdBETBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMAwGA1UdEwEB/wQCMAAwNgYDVR0fBC8wLTAroCmgJ4YlaHR0cDovL2NybC5jZmNhLmNvbS5jbi9TTTIvY3JsMzgzLmNybDAOBgNVHQ8BAf8EBAMCBsAwHQYDVR0OBBYEFCwGUiCc4CZcQR4vTCMCQ30Bm57/MB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDAMBggqgRzPVQGDdQUAA0kAMEYCIQDN4BvgtQBIa6z+AB5nHVWMqXKRIs9U/gunNs+aEVS7GgIhAMObThPuP+t7C4517n2jjvZ7F3VN+Q5fgeIzQcs+BOwR"},
				{"数据签名值","MIIDeQYKKoEcz1UGAQQCAqCCA2kwggNlAgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIICoDCCApwwggI/oAMCAQICBRBZmXhQMAwGCCqBHM9VAYN1BQAwJTELMAkGA1UEBhMCQ04xFjAUBgNVBAoMDUNGQ0EgU00yIE9DQTEwHhcNMTYxMDI2MDc0MTEyWhcNMTcxMDI2MDc0MTEyWjB7MQswCQYDVQQGEwJDTjESMBAGA1UECgwJQ0ZDQSBPQ0ExMREwDwYDVQQLDAhMb2NhbCBSQTEZMBcGA1UECwwQT3JnYW5pemF0aW9uYWwtMjEqMCgGA1UEAwwhMDUxQOa1i+ivlTNAWjkxMzUwODQ2OTc1Mzk1NjgwQUAxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAE/i1vvFQ6iT3Ck0ht6M6TmbkckSILPBHw/8HCce6WfZRzF+g9XDubTxlj6mA3Hb1jDjckQnoZYIlhwRjp+woQn6OCAQIwgf8wHwYDVR0jBBgwFoAUXJNYIFokc1YQG2RQEOzpp8oHQREwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTAMBgNVHRMBAf8EAjAAMDYGA1UdHwQvMC0wK6ApoCeGJWh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vU00yL2NybDM4My5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBQsBlIgnOAmXEEeL0wjAkN9AZue/zAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYIKoEcz1UBg3UFAANJADBGAiEAzeAb4LUASGus/gAeZx1VjKlykSLPVP4LpzbPmhFUuxoCIQDDm04T7j/rewuOde59o472exd1TfkOX4HiM0HLPgTsETGBnTCBmgIBATAuMCUxCzAJBgNVBAYTAkNOMRYwFAYDVQQKDA1DRkNBIFNNMiBPQ0ExAgUQWZl4UDAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEgwRgIhALidTWBXS9BvY6300Q5Xx2a1s9h59CjoTq1Wpy8grxVkAiEA9kOJJXrirAHeGzowFwVvC8n3xIX2qDORkNMvX3g+KLc="}
			};
		}
		#endregion
	}

}
