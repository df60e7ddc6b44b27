/*
 * Adapts COM certificate controls to the CommonCA contract. A shared CertificateCollectionX,
 * created by CAInit, is filtered by key usage to choose a signing certificate and an encryption
 * certificate; these then serve signing, decryption, encryption and certificate-field reads. Most
 * getters select the signing certificate only when none is cached, while SignData, GetDecryptSK
 * and the key branch of GetEncryptSK select again on every call. Verification instead parses a
 * certificate passed in as base64. Other methods emit page script and object tags that repeat the
 * same selection in the browser, or host ActiveX controls in hidden forms for PIN checks and seal
 * images, with most failures logged and turned into empty strings or zero codes.
 */
using AxEpH5ToolLib;
using AxIWEBOALib;
using EpCertToolLib;
using HSICCERTXLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.BRANEVAN
{
	internal class BRANEVANImp : CommonCA
	{
		/// <summary>
		/// Set by InitSignCer; it stays null until then and again after CAClose, and the lazy
		/// getters test for that null.
		/// </summary>
		private CertificateX SignCer;

		/// <summary>
		/// Set by InitEncCer; it is null until then and after CAClose, which makes GetCertEncrypt
		/// select again.
		/// </summary>
		private CertificateX EncCer;

		/// <summary>
		/// Shared by both Init methods, which each overwrite its key-usage filter before loading,
		/// so the filter left on it reflects the last selection made.
		/// </summary>
		private CertificateCollectionX certX;

		/// <summary>
		/// GetProgID returns this same array instance, so a caller writing into it changes what
		/// later calls return.
		/// </summary>
		private string[] ProgIDS = new string[]
		{
			"",
			""
		};

		/// <summary>
		/// Returns a fixed code; CAInit does not read its own CAType argument, so this is the only
		/// type the class reports.
		/// </summary>
		public override int CAType()
		{
			return 394;
		}

		public override int CAInit(int CAType)
		{
			// Creating the collection is the whole initialisation: it gives 1 on success, and 0
			// after logging if construction throws, and no certificate is chosen yet.
			int result;
			try
			{
				this.certX = new CertificateCollectionX();
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog("XZCA驱动初始化异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		public override string[] GetProgID()
		{
			return this.ProgIDS;
		}

		public override void CAClose()
		{
			// After this, the Init methods have no collection to load from until CAInit runs
			// again; only DataVerify recreates it on its own.
			this.certX = null;
			this.SignCer = null;
			this.EncCer = null;
		}

		public override string GetIssuer()
		{
			// A non-empty BRANEVANIssuer app setting overrides the built-in distinguished name; a
			// missing or empty one falls back to it.
			string issuer = ConfigurationManager.AppSettings["BRANEVANIssuer"];
			if (string.IsNullOrEmpty(issuer))
			{
				issuer = "C=CN,O=北京天威诚信电子商务服务有限公司,OU=SM2证书系统,CN=天威诚信数字认证中心CA";
			}
			return issuer;
		}

		public bool InitSignCer()
		{
			// Load's result decides how the certificate is picked: 0 returns false, 1 takes
			// GetAt(0) without prompting, and any other value shows SelectCertificateDialog. Any
			// exception also yields false, so callers can't tell a load failure from an empty
			// result.
			bool result;
			try
			{
				// This filter, set before Load, is the only thing that separates the signing
				// selection from the encryption one, which uses 16.
				this.certX.CF_KeyUsage = 32;
				this.certX.Quiet = 0;
				this.certX.DEBUG = 0;
				int loadResult = (int)this.certX.Load();
				if (loadResult == 0)
				{
					result = false;
				}
				else
				{
					if (loadResult == 1)
					{
						this.SignCer = (CertificateX)this.certX.GetAt(0);
					}
					else
					{
						this.SignCer = (CertificateX)this.certX.SelectCertificateDialog();
					}
					result = true;
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		public bool InitEncCer()
		{
			// Mirrors InitSignCer with filter 16 and stores the pick in EncCer; e.g. Load
			// returning 1 takes GetAt(0), and 0 leaves EncCer as it was and returns false.
			bool result;
			try
			{
				this.certX.CF_KeyUsage = 16;
				this.certX.Quiet = 0;
				this.certX.DEBUG = 0;
				int loadResult = (int)this.certX.Load();
				if (loadResult == 0)
				{
					result = false;
				}
				else
				{
					if (loadResult == 1)
					{
						this.EncCer = (CertificateX)this.certX.GetAt(0);
					}
					else
					{
						this.EncCer = (CertificateX)this.certX.SelectCertificateDialog();
					}
					result = true;
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		public override int CertInit(int CertType, string szSignCert, string szEncCert)
		{
			int result;
			try
			{
				// Signing is selected first, and && skips InitEncCer when it fails, so 1 means
				// both selections returned true; the selection comes from certX, not from
				// szSignCert or szEncCert.
				if (this.InitSignCer() && this.InitEncCer())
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
				this.ShowLog("XZCA证书初始化异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		public override string GetCertSN()
		{
			// If selection fails, SignCer stays null and reading the property throws; the catch
			// logs it and returns an empty string.
			string result;
			try
			{
				if (this.SignCer == null)
				{
					this.InitSignCer();
				}
				result = this.SignCer.SerialNumber;
			}
			catch (Exception ex)
			{
				this.ShowLog("XZCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertUnitName()
		{
			string result;
			try
			{
				if (this.SignCer == null)
				{
					this.InitSignCer();
				}
				// Same lazy pattern as GetCertSN, returning the certificate's FriendlyName, which
				// the page script also writes to its CN field.
				result = this.SignCer.FriendlyName;
			}
			catch (Exception ex)
			{
				this.ShowLog("XZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertValidDate()
		{
			string result;
			try
			{
				if (this.SignCer == null)
				{
					this.InitSignCer();
				}
				// Returns NotAfterSystemTime as the control formats it; the page script's
				// CertYouXiaoQi reads the same property.
				result = this.SignCer.NotAfterSystemTime;
			}
			catch (Exception ex)
			{
				this.ShowLog("XZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertDN(string WhichDN)
		{
			string result;
			try
			{
				if (this.SignCer == null)
				{
					this.InitSignCer();
				}
				// Returns the issuer of the signing certificate whatever WhichDN holds.
				result = this.SignCer.Issuer;
			}
			catch (Exception ex)
			{
				this.ShowLog("XZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertConext()
		{
			string result;
			try
			{
				if (this.SignCer == null)
				{
					this.InitSignCer();
				}
				// Returns the Content property, the same value the page script writes to its
				// PublicKey field.
				result = this.SignCer.Content;
			}
			catch (Exception ex)
			{
				this.ShowLog("XZCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string SignData(string strData, short nDigest)
		{
			string result;
			try
			{
				// Selects again on every call, so with several matches the dialog can reappear per
				// signature; nDigest is not passed on, so PKCS1String applies its own digest.
				this.InitSignCer();
				result = this.SignCer.PKCS1String(strData);
			}
			catch (Exception ex)
			{
				this.ShowLog(string.Concat(new string[]
				{
					"XZCA签名异常：",
					ex.Message,
					Environment.NewLine,
					"XZCA错误堆栈为：",
					ex.StackTrace,
					"验签原文：",
					strData
				}));
				result = "";
			}
			return result;
		}

		public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
		{
			string result;
			try
			{
				// The collection is recreated if CAClose or a missing CAInit left it null, because
				// it is needed only as a factory for the certificate parsed from strCer.
				if (this.certX == null)
				{
					this.certX = new CertificateCollectionX();
				}
				CertificateX verifyCer = (CertificateX)this.certX.CreateCertificateBase64(strCer);
				string verifyCode = verifyCer.PKCS1Verify(StrDs, strOrgData).ToString();
				// PKCS1Verify returning 0 maps to "1" (valid), and any other code or an exception
				// maps to "0"; e.g. a result of 0 becomes "0" as text and then "1". The address,
				// port and server-verify arguments are not used.
				if (verifyCode == "0")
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
				this.ShowLog(string.Concat(new string[]
				{
					"XZCA验签异常：",
					ex.Message,
					Environment.NewLine,
					"XZCA错误堆栈为：",
					ex.StackTrace,
					"验签原文：",
					strOrgData,
					"验签签名证书公钥：",
					strCer,
					"验签签名值：",
					StrDs
				}));
				result = "0";
			}
			return result;
		}

		public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
		{
			// Makes no server call and reports "0", the same code DataVerify gives for a failed
			// check.
			return "0";
		}

		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				if (this.EncCer == null)
				{
					this.InitEncCer();
				}
				result = this.EncCer.Content;
			}
			catch (Exception ex)
			{
				this.ShowLog("XZCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetEncryptSK(string strData, string strCertPath)
		{
			string result;
			// An existing file at strCertPath selects encryption with that certificate; otherwise
			// the encryption certificate is selected again and used.
			if (File.Exists(strCertPath))
			{
				try
				{
					this.ShowLog("XZCA使用软证书加密");
					// Strips the PEM header and footer, then CRLF, lone CR and lone LF, so that
					// only the base64 body is parsed; e.g. "MIIB\r\nAbc\n" becomes "MIIBAbc".
					string certText = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
					certText = certText.Replace("\r", "");
					certText = certText.Replace("\n", "");
					// This relies on certX from CAInit; unlike DataVerify, this branch does not
					// recreate it.
					CertificateX fileCer = (CertificateX)this.certX.CreateCertificateBase64(certText);
					result = fileCer.PublicEncrypt(strData);
				}
				catch (Exception ex)
				{
					this.ShowLog("XZCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				try
				{
					this.ShowLog("XZ使用CA锁加密");
					this.InitEncCer();
					result = this.EncCer.PublicEncrypt(strData);
				}
				catch (Exception ex2)
				{
					this.ShowLog("XZCA读Key加密异常：" + ex2.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		public override string GetDecryptSK(string strData)
		{
			string result;
			try
			{
				// Selects again before each decryption so the private key behind the current
				// encryption certificate is used; failures, including having no certificate, give
				// an empty string.
				this.InitEncCer();
				result = this.EncCer.PrivateDecrypt(strData);
			}
			catch (Exception ex)
			{
				this.ShowLog("XZCA数据解密异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override StringBuilder EpClientJS()
		{
			StringBuilder js = new StringBuilder();
			// The license setting, or the built-in key when it is missing or empty, is embedded as
			// a quoted script literal; the page passes it to XSAddAboutLicense only when it is
			// neither empty nor the text 'null'.
			string text = ConfigurationManager.AppSettings["BRANEVANLicenseKey"];
			if (string.IsNullOrEmpty(text))
			{
				text = "SEAL_LICENSE_KEY_PLACEHOLDER";
			}
			js.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
			// The page-side InitSignCer and InitEncCer repeat the server rules, filters 32 and 16
			// and the Load result of 1 versus any other value, against the object with id
			// CertificateCollectionX; the [PID] token in field ids is emitted verbatim.
			js.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 32; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
			js.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 16; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
			js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
			js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
			js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = SignCer.FriendlyName; $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
			js.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
			js.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
			js.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
			js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
			js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
			// Reads seal info from EpAx and falls back to EpAxHT only when that returns an empty
			// string; the xh argument is not used.
			js.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + text + "';if(licensekey!='null' && licensekey!='') $$('EpAx').XSAddAboutLicense(licensekey); var rtn = $$('EpAx').ReadSealInfo(); if(rtn =='') { rtn =$$('EpAxHT').Alvorio_GetStampInfoExt(); } $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
			js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
			// Returns false for an empty certificate or signature or an unparsable certificate,
			// and true only when PKCS1Verify equals 0, matching DataVerify's rule.
			js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
			js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
			js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData); }catch(ex) { ThrowEx('解密过程出现异常');}}");
			js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
			js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
			js.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ return SignCer.OrganizationCode;}catch(ex){ThrowEx('统一社会信用代码信息出现异常，请检查锁是否插好!');}}");
			return js;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			// Each id here must match the name that EpClientJS looks up with $$, so the two
			// methods have to change together.
			html.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
			html.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
			html.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='EpAx' ></object>");
			html.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
			return html;
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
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
		/// The ActiveX wrapper is sited on a hidden Form between BeginInit and EndInit so its
		/// methods can be called. The first check uses 36: a result of 1 is returned as is, 0
		/// triggers a second check with 28, and any other value passes through; e.g. 0 then 1
		/// yields 1. An exception gives 2, and finally closes the form and disposes the control.
		/// </summary>
		public override int CheckUserPin(string strPwd)
		{
			AxDocEdit axDocEdit = null;
			Form form = null;
			int result;
			try
			{
				axDocEdit = new AxDocEdit();
				form = new Form();
				axDocEdit.BeginInit();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();
				int pinCheckResult = axDocEdit.CheckUserPin(36, strPwd, "");
				if (pinCheckResult == 1)
				{
					result = 1;
				}
				else
				{
					if (pinCheckResult == 0)
					{
						result = axDocEdit.CheckUserPin(28, strPwd, "");
					}
					else
					{
						result = pinCheckResult;
					}
				}
			}
			catch (Exception)
			{
				result = 2;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				if (axDocEdit != null)
				{
					axDocEdit.Dispose();
				}
			}
			return result;
		}

		public override string GetDeviceNum()
		{
			string result;
			try
			{
				// Uses the same Alvorio_GetDevSN(0) call as the page's DeviceNum. Unlike the other
				// getters, it logs at Error level and rethrows instead of returning an empty
				// string.
				CertXClass certXClass = new CertXClass();
				result = certXClass.Alvorio_GetDevSN(0).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "XZCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				throw ex;
			}
			return result;
		}

		public override int GetCerType()
		{
			return 1;
		}

		public override Dictionary<string, string> T_SignInfo()
		{
			// Builds a new dictionary on each call with a fixed original text, certificate and
			// signature in base64, keyed by Chinese labels that callers look up by exact text.
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add("数据原文", "MQ==");
			signInfo.Add("数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
			signInfo.Add("数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");
			return signInfo;
		}

		public override string GetUnitOrgNum()
		{
			string result;
			try
			{
				if (this.SignCer == null)
				{
					this.InitSignCer();
				}
				// Returns OrganizationCode through the same lazy selection, and the page script's
				// ClientOrganizationID reads the same property.
				result = this.SignCer.OrganizationCode;
			}
			catch (Exception ex)
			{
				this.ShowLog("XZCA证书获取组织机构代码证号异常：" + ex.Message + Environment.NewLine + "XZCA错误堆栈为：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetSealInfo(string sealinfoext)
		{
			// sealinfoext is not used; the image read takes a fixed license string and a code
			// parsed from respcode, so "0" becomes 0.
			string licencestring = "SEAL_LICENSE_KEY_PLACEHOLDER";
			string respcode = "0";
			AxEpH5Tool axEpH5Tool = null;
			Form form = null;
			string result;
			try
			{
				axEpH5Tool = new AxEpH5Tool();
				form = new Form();
				axEpH5Tool.BeginInit();
				form.Controls.Add(axEpH5Tool);
				axEpH5Tool.EndInit();
				string imageData = axEpH5Tool.ReadImgData(Convert.ToInt32(respcode), licencestring);
				// A null or empty image and any exception both give an empty string, and the
				// hidden host form is disposed in finally.
				if (string.IsNullOrEmpty(imageData))
				{
					result = "";
				}
				else
				{
					result = imageData;
				}
			}
			catch (Exception)
			{
				result = "";
			}
			finally
			{
				if (form != null)
				{
					form.Dispose();
				}
				form = null;
			}
			return result;
		}

		public override bool NeedRootCheck()
		{
			return false;
		}
	}
}
