/*
 * Adapts a COM certificate component to the CommonCA contract. It loads a signing certificate and
 * an encryption certificate from one shared collection object, reads certificate fields, signs and
 * verifies PKCS#1 data, and seals or opens envelopes. CAInit must run first because it creates the
 * collection that InitSignCer and InitEncCer configure and load. CertInit then fills both
 * certificate fields, and each getter loads its certificate on demand while the field is still
 * null. Most failures are logged and returned as an empty string, "0" or 0. The class also emits
 * browser script and object tags that repeat the same loading logic in the page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Configuration;
using CertificateLib;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Web;
using System.Reflection;
namespace NorvoBex.XJGZCA
{
	/// <summary>
	/// XJGZCA驱动适配程序
	/// </summary>
	class XJGZCAImp : CommonCA
	{
		/// <summary>
		/// Returned as-is by GetProgID: two empty entries.
		/// </summary>
		private string[] ProgIDS = { "", "" };
		/// <summary>
		/// Filled by InitSignCer and cleared by CAInit and CAClose; every signing, serial, name,
		/// validity, issuer and content query reads it.
		/// </summary>
		private CertificateXClass SignCer;
		/// <summary>
		/// Filled by InitEncCer and cleared by CAInit and CAClose; GetCertEncrypt, GetDecryptSK and
		/// the key branch of GetEncryptSK read it.
		/// </summary>
		private CertificateXClass EncCer;
		/// <summary>
		/// InitSignCer and InitEncCer overwrite its filter properties before each Load, so a load
		/// only sees the settings of the call that made it. CAInit creates it, and either verify
		/// method creates it when it is null.
		/// </summary>
		private CertificateCollectionXClass CertificateCollectionX = null;
		#region CA驱动加载、卸载函数
		/*******************************************************************
         * CA驱动自描述处理
         * ****************************************************************/
		public override int CAType()
		{
			//CA驱动数据库对应值
			return 420;
		}
		/// <summary>
		/// Both certificates are reset before the collection is rebuilt, so certificates from an
		/// earlier session are not reused. Returns 1 when the COM object is created and 0 when
		/// creation throws.
		/// </summary>
		public override int CAInit(int CAType)
		{
			SignCer = null;
			EncCer = null;
			try
			{
				//调用CA厂商驱动初始化函数，执行CA的初始化工作
				CertificateCollectionX = new CertificateCollectionXClass();
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA驱动初始化异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
				return 0;
			}
		}
		public override string[] GetProgID()
		{
			return ProgIDS;
		}
		/// <summary>
		/// After this the loaders need CAInit, or a verify call, to create the collection again
		/// before they can run.
		/// </summary>
		public override void CAClose()
		{
			//调用CA厂商驱动关闭函数
			CertificateCollectionX = null; ;
			SignCer = null;
			EncCer = null;
		}
		#endregion
		#region 签章SDK函数
		#region 证书初始化
		/**********************证书初始化*******************/
		public bool InitSignCer()
		{
			CertificateCollectionX.CryptoInterface = 1; // crptointerface 为1，表示SKF，为2，CSP
			CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll"; // 如果是SKF接口的话

			CertificateCollectionX.Quiet = 1; // 不显示窗口
			// This key-usage value is the only setting that differs from InitEncCer, which uses
			// 0x10, so the two loaders pick different certificates from the same collection.
			CertificateCollectionX.CF_KeyUsage = 0x20;
			// Load result 0 returns false and leaves SignCer unchanged. Result 1 takes the single
			// entry at index 0. Any other value opens the selection dialog and returns true
			// whatever the dialog returns.
			int rtn = CertificateCollectionX.Load();
			if (rtn == 0)
			{
				return false;
			}
			else if (rtn == 1)
			{
				SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
				return true;
			}
			else
			{
				//选择证书
				SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
				return true;
			}
		}
		/// <summary>
		/// Same steps as InitSignCer with key usage 0x10, storing the result in EncCer.
		/// </summary>
		public bool InitEncCer()
		{
			CertificateCollectionX.CryptoInterface = 1; // crptointerface 为1，表示SKF，为2，CSP
			CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll"; // 如果是SKF接口的话

			CertificateCollectionX.Quiet = 1; // 不显示窗口
			CertificateCollectionX.CF_KeyUsage = 0x10;
			int rtn = CertificateCollectionX.Load();
			if (rtn == 0)
			{
				return false;
			}
			else if (rtn == 1)
			{
				EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
				return true;
			}
			else
			{
				//选择证书
				EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
				return true;
			}
		}
		/// <summary>
		/// The &amp;&amp; short-circuits, so InitEncCer runs only when InitSignCer returned true.
		/// The result is 1 only when both loaders succeed; an exception from either is logged and
		/// gives 0.
		/// </summary>
		public override int CertInit(int CertType, string szSignCert, string szEncCert)
		{
			try
			{
				if (InitSignCer() && InitEncCer())
				{
					return 1;
				}
				else
				{
					return 0;
				}

			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA证书初始化异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
				return 0;
			}
		}
		#endregion
		#region 证书相关操作
		public override string GetCertSN()
		{
			try
			{
				// If InitSignCer returns false, SignCer stays null, the property access below
				// throws, and the catch turns that into "".
				if (SignCer == null)
				{
					InitSignCer();
				}
				return SignCer.SerialNumber;
			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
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
				string szTemp = SignCer.FriendlyName;
				// Strips a parenthesised number from the friendly name. "Acme Ltd(12345)" gives
				// group 1 "Acme Ltd". Because (.+) is greedy, "A(1)(2)" gives "A(1)". A name with
				// no such number is returned unchanged.
				Regex r = new Regex(@"(.+)(\(\d+\))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
				MatchCollection mc = r.Matches(szTemp);
				if (mc.Count > 0)
					szTemp = mc[0].Groups[1].Value;
				return szTemp;
			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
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
				// The expiry text is passed on exactly as the component formats it.
				return SignCer.NotAfterSystemTime;
			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		public override string GetCertDN(string WhichDN)
		{
			try
			{
				if (SignCer == null)
				{
					InitSignCer();
				}
				// Returns the issuer of the signing certificate.
				return SignCer.Issuer;
			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		/// <summary>
		/// Unlike its neighbours this method has no try block, so an exception from InitSignCer
		/// reaches the caller. A certificate that stays null gives "" instead of an exception.
		/// </summary>
		public override string GetCertSubject()
		{
			if (SignCer == null)
			{
				InitSignCer();
			}
			return SignCer == null ? "" : SignCer.OrganizationCode;
		}
		public override string GetCertConext()
		{
			try
			{
				if (SignCer == null)
				{
					InitSignCer();
				}
				// Returns the signing certificate content, not the encryption one.
				return SignCer.Content;
			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		#endregion
		#region 数据原文签名操作
		/// <summary>
		/// P1签名函数
		/// </summary>
		/// <param name="strData">要签名的原文</param>
		/// <param name="nDigest">无效参数</param>
		/// <returns>返回源数据的P1签名</returns>
		public override string SignData(string strData, short nDigest)
		{
			try
			{
				if (SignCer == null)
				{
					InitSignCer();
				}
				// Signs with the hardware signing certificate; any failure, including a failed
				// load, returns "".
				return SignCer.PKCS1String(strData);
			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA签名异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// P1验签函数
		/// </summary>
		/// <param name="strOrgData">源数据</param>
		/// <param name="strCer">证书</param>
		/// <param name="StrDs">P1签名</param>
		/// <param name="nDigest">无效参数</param>
		/// <param name="strAddress"></param>
		/// <param name="intPort"></param>
		/// <param name="intSerVerify"></param>
		/// <returns></returns>
		public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
		{
			// Creating the collection here lets verification work without CAInit or an inserted
			// key, since only the supplied base64 certificate is used.
			try
			{
				if (CertificateCollectionX == null)
				{
					CertificateCollectionX = new CertificateCollectionXClass();
				}
				CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
				// A PKCS1Verify result whose text is "0" counts as verified and returns "1". Any
				// other result, or an exception, returns "0".
				if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
				{
					return "1";
				}
				else
				{
					return "0";
				}


			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA验签异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
				return "0";
			}
		}
		/// <summary>
		/// The result encoding is the reverse of DataVerify: "0" when PKCS1Verify yields "0", and
		/// "1" otherwise and on exception. Errors go to WriteLog at Error level instead of ShowLog.
		/// </summary>
		public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
		{
			try
			{
				string szData = "1";
				if (CertificateCollectionX == null)
				{
					CertificateCollectionX = new CertificateCollectionXClass();
				}
				CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
				if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
				{
					szData = "0";
				}
				return szData;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "XJGZCA服务器验签异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
				return "1";
			}
		}
		#endregion
		#region 数据原文加密解密操作
		public override string GetCertEncrypt()
		{
			try
			{
				if (EncCer == null)
				{
					InitEncCer();
				}
				// Returns the encryption certificate content, which the page sends as its
				// encryption public key.
				return EncCer.Content;
			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		public override string GetEncryptSK(string strData, string strCertPath)
		{
			//CAImp直接调用XJGZCA的功能函数以实现加密操作；
			string strResult = "";
			// An existing file path selects the certificate-file branch; any other value,
			// including null or "", falls through to the key-held EncCer.
			if (System.IO.File.Exists(strCertPath))
			{
				//采用软证书机制
				try
				{
					ShowLog("\tXJGZCA使用软证书加密");
					// Removes the PEM header and footer and the CRLF pairs so that only the base64
					// body reaches CreateCertificateBase64.
					string strCerInfo = System.IO.File.ReadAllText(strCertPath)
						.Replace("-----BEGIN CERTIFICATE-----", "")
						.Replace("-----END CERTIFICATE-----", "")
						.Replace("\r\n", "");

					// Catches lone CR or LF left by files that use other line endings.
					strCerInfo = strCerInfo.Replace("\r", "");
					strCerInfo = strCerInfo.Replace("\n", "");
					// Uses the shared collection as a certificate factory, so this branch needs
					// the collection created by CAInit or a verify call.
					CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCerInfo);
					strResult = fileCer.EnvSeal(strData);
				}
				catch (Exception ex)
				{
					ShowLog("XJGZCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
					// Both branches return "" straight from their catch, so strResult is only
					// returned after a successful seal.
					return "";
				}
			}
			else
			{

				//采用CA锁机制
				try
				{
					ShowLog("\tXJGZCA使用CA锁加密");
					if (EncCer == null)
					{
						InitEncCer();
					}
					strResult = EncCer.EnvSeal(strData);

				}
				catch (Exception ex)
				{
					ShowLog("XJGZCA读Key加密异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
					return "";
				}
			}
			return strResult;
		}

		public override string GetDecryptSK(string strData)
		{
			try
			{
				// 解密操作
				string strResult = "";
				if (EncCer == null)
				{
					InitEncCer();
				}
				// EnvOpen yields base64 text. An empty or null result returns "" before decoding.
				// Otherwise the bytes are read as UTF-8, so "aGk=" gives bytes 0x68 0x69 and the
				// text "hi".
				string szData = EncCer.EnvOpen(strData);
				if (string.IsNullOrEmpty(szData))
				{
					return "";
				}
				byte[] ResultArray = Convert.FromBase64String(szData);
				strResult = System.Text.Encoding.UTF8.GetString(ResultArray);
				return strResult;
			}
			catch (Exception ex)
			{
				ShowLog("XJGZCA数据解密异常：" + ex.Message + Environment.NewLine + "XJGZCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		#endregion
		#endregion
		#region 根据CA类型不同获草相关客户端控件代码
		/// <summary>
		/// Builds script that runs in the browser. It relies on $$, ThrowEx and EpCaObj being
		/// defined where the script runs, and uses [PID] as a literal prefix in element ids. Each
		/// prototype method also writes its result into a page field.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder sb = new StringBuilder();
			// The configured license key is used, or a fixed literal when the setting is missing
			// or empty. The value is placed inside two single-quoted script strings, in DeviceNum
			// and QianZhangInfo.
			string key = ConfigurationManager.AppSettings["LANVALIXLicenseKey"];
			if (string.IsNullOrEmpty(key))
			{
				key = "LICENSE_KEY_PLACEHOLDER";
			}
			#region JS 函数
			// Page-side counterparts of the SignCer and EncCer fields, filled by the script's own
			// InitSignCer and InitEncCer.
			sb.AppendLine("var SignCer=null; var EncCer=null;");
			// Returns '' when the input length is not a multiple of 4 or it holds a character
			// outside the alphabet. For "aGk=" the indices 26,6,36,64 give chr1=(26<<2)|(6>>4)=104
			// 'h' and chr2=((6&15)<<4)|(36>>2)=105 'i', and index 64 skips chr3. It gives one
			// character per byte without UTF-8 decoding, unlike GetDecryptSK.
			sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
			// Unlike the server loader, a Load result of 0 also opens the selection dialog,
			// because only 1 takes index 0.
			sb.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
			sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
			//初始化证书
			sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
			//返回证书序列号
			sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
			//返回证书单位名
			sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
			//返回签名证书公钥
			sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
			//返回加密证书公钥
			sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
			//采集设备唯一号
			sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + key + "';if(licensekey!='null' && licensekey!='')$$('OcxToChen').XSAddAboutLicense(licensekey); var QZInfo =$$('OcxToChen').ReadSerial(4); $$('[PID]DeviceNum').value=QZInfo; return QZInfo;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
			//返回加密证书使用者密钥标识符
			sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
			//返回签名证书有效期
			sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
			//返回签章信息
			sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ $$('OcxToChen').XSAddAboutLicense('" + key + "');var rtn = $$('OcxToChen').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
			//数据签名
			sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rtn = SignCer.PKCS1String(OrgData);if(rtn==''){var msg = SignCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
			//数据验签
			sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
			//数据加密
			sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
			//数据解密
			sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return rtn;}else{var msg = EncCer.LastError;if(msg==167772184){alert('密码错误!');}if(msg==167772185){alert('密码已锁死!');}return '';}} catch(ex){ThrowEx('解密过程出现异常');}}");
			//返回CA颁发者
			sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
			//密码校验
			sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;} var rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);if(rtn==0){return 1;}else{ return 0;}}");
			#endregion
			// The builder is returned unfinished, so callers can append to it or wrap it.
			return sb;
		}
		public override StringBuilder EpClientObj()
		{
			StringBuilder sb = new StringBuilder();
			// These ids are the names the generated script looks up. The first CLSID is the same
			// one CheckUserPin activates.
			sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB554570' width='0' height='0' id='CertificateCollectionX'></object>");
			sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='OcxToChen'></object>");
			return sb;
		}
		/// <summary>
		/// No extra script is emitted for this CA type.
		/// </summary>
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder sb = new StringBuilder();

			return sb;
		}
		/// <summary>
		/// An empty name means no download package is named.
		/// </summary>
		public override string EpClientAxdName()
		{
			return "";
		}
		#region 艾默生(MSR)SC520,用于获取硬件介质号的方法
		/// <summary>
		/// 获取硬件介质号
		/// </summary>
		/// <param name="licence">驱动使用授权码</param>
		/// <returns></returns>
		public override string GetDeviceNumWithLic(string licence)
		{
			// The control is added to a Form between BeginInit and EndInit so that it is sited
			// before its methods are called. The license is applied before ReadSerial(4), matching
			// the DeviceNum script. A null or empty serial, or any exception, returns "".
			AxOCXTOCHENLib.AxOcxToChen OCXTOCHENClient = null;
			try
			{
				OCXTOCHENClient = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)(OCXTOCHENClient)).BeginInit();
				System.Windows.Forms.Form frmTest = new System.Windows.Forms.Form();
				frmTest.Controls.Add(OCXTOCHENClient);
				((System.ComponentModel.ISupportInitialize)(OCXTOCHENClient)).EndInit();
				OCXTOCHENClient.XSAddAboutLicense(licence);
				string Serial = OCXTOCHENClient.ReadSerial(4);
				if (string.IsNullOrEmpty(Serial))
				{
					return "";
				}
				return Serial;
			}
			catch (Exception ex)
			{
				ShowLog("MSRSCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
			finally
			{
				OCXTOCHENClient = null;
			}
		}
		#endregion
		#endregion
		/// <summary>
		/// 校验PIN码
		/// </summary>
		/// <param name="strPwd"></param>
		/// <returns></returns>
		public override int CheckUserPin(string strPwd)
		{
			// Activation happens outside the try, so a failure to create the COM object reaches
			// the caller instead of returning 2.
			object OcxTochenClient = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB554570")));
			try
			{
				// Late-bound call: "0" returns 1, any other result returns 0, and an exception
				// during the call returns 2. The page-side CheckPin returns 2 for an empty
				// password instead.
				if (OcxTochenClient.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, OcxTochenClient, new object[] { strPwd }).ToString() == "0")
				{

					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				ShowLog("MSRSCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "MSRSCA错误堆栈为：" + ex.StackTrace);
				return 2;
			}
			finally
			{
				OcxTochenClient = null;
			}
		}

        public override bool NeedRootCheck()
        {
            // Root-certificate checking is not requested for this CA type.
            return false;
        }

        /// <summary>
        /// Always reports certificate type 1.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                // Always reports success; the catch cannot be reached by this return.
                return "1";//成功返回1，失败返回0
            }
            catch (Exception) {
                return "0";//成功返回1，失败返回0
            }
        }
        /// <summary>
        /// Returns a fixed three-entry dictionary of base64 literals: source data, certificate and
        /// signature value. No device or certificate is read.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add("数据原文", "MQ==");
            info.Add("数据公钥", "MIIEJDCCAwygAwIBAgIFETkRZYUwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xNzEyMTkwODQ1NDhaFw0yMjEyMTkwODQ1NDhaMIGPMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMTkwNwYDVQQDDDAwNDFAMDUxMjUwMTE5NzIwMzAzNTE3MkDmtYvor5XkuKrkurrkuIlAMDAwMDAwMDMwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQC7M4IJ+v/Ttw7eaDQDUhifKdhiHhPkCrBJOtQlLsUrbUf4TZBjPT4pQoQmE+VgtQysOZeWQv6mWyDVHq+rCzUO3s6T6aQu5HL/yg3/eAG8/gKnuRr/e1rdUnJ7L44mxfX6Jzr/8QkuhFnQxxLMOgPvuMhgzo9d+gqeUEsloscxdaUU4EL7glu270aefPlYqUwgrtQUSZiHDVHO/aMzYWQBQJtoZndj+UeOmIT+S0bOepMuhSgr/Yw5gaBycQLBAbfzV8DvL9v4uIjLc+Ghxww8e6uPhOaoPuySXadeDbg6wTU6rnWpGKMO2gZGqMY/TrghBFTWruBejci7TCfayJodAgMBAAGjgfMwgfAwHwYDVR0jBBgwFoAU0dvpiILl3RqPTKoAjL588qsb9tkwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTA4BgNVHR8EMTAvMC2gK6AphidodHRwOi8vY3JsLmNmY2EuY29tLmNuL1JTQS9jcmwxMTc2OS5jcmwwCwYDVR0PBAQDAgPIMB0GA1UdDgQWBBSviwFXOY5+xqFpilEnCC5BZZjlCTAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDQYJKoZIhvcNAQEFBQADggEBAEY3dDdaAvkTiItB7su8dOWg5ISJbT/I7Al3o/5MMbfUVizTSK/Inp2Z93hi2TM0fzWU3/mAtJkC2gwjyPkIxpfbEYX66CQcXGqU8crsPDdiUuAhqNhgqT7X7NI61OGew3DZIQvPxudUu6mfNzxPOXWdaDR0hIa7N2Lr3ekMWqoWCWrkcw5zBdOe4A1eYpDngrw+hleRPCzmjVc2tPMsa7ZHtpGfRRdBOPcarOoDdYrBbaAiil0znv7rFuqrHl6gtfvuz44bXCAVZbiLfex+vTpTwMMl+WAYcOdbT9BOjxCuxWXwjMCsEhPRcgsfp839JgeEYsBGE35iPqJlbhrDIAY=");
            info.Add("数据签名值", "MIIF5QYJKoZIhvcNAQcCoIIF1jCCBdICAQExDzANBgkqhkiG9w0BAQUFADA3BgkqhkiG9w0BBwGgKgQoMjlDQUU3NDA1NjFGMDJFRkVGNEQwNUFBNTFGNEEwMkRERjIzNjZGRKCCBCgwggQkMIIDDKADAgECAgURORFlhTANBgkqhkiG9w0BAQUFADAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMB4XDTE3MTIxOTA4NDU0OFoXDTIyMTIxOTA4NDU0OFowgY8xCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMRswGQYDVQQLExJCdXNpbmVzcyBDdXN0b21lcnMxOTA3BgNVBAMMMDA0MUAwNTEyNTAxMTk3MjAzMDM1MTcyQOa1i+ivleS4quS6uuS4iUAwMDAwMDAwMzCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBALszggn6/9O3Dt5oNANSGJ8p2GIeE+QKsEk61CUuxSttR/hNkGM9PilChCYT5WC1DKw5l5ZC/qZbINUer6sLNQ7ezpPppC7kcv/KDf94Abz+Aqe5Gv97Wt1ScnsvjibF9fonOv/xCS6EWdDHEsw6A++4yGDOj136Cp5QSyWixzF1pRTgQvuCW7bvRp58+VipTCCu1BRJmIcNUc79ozNhZAFAm2hmd2P5R46YhP5LRs56ky6FKCv9jDmBoHJxAsEBt/NXwO8v2/i4iMtz4aHHDDx7q4+E5qg+7JJdp14NuDrBNTqudakYow7aBkaoxj9OuCEEVNau4F6NyLtMJ9rImh0CAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDExNzY5LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFK+LAVc5jn7GoWmKUScILkFlmOUJMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEARjd0N1oC+ROIi0Huy7x05aDkhIltP8jsCXej/kwxt9RWLNNIr8ienZn3eGLZMzR/NZTf+YC0mQLaDCPI+QjGl9sRhfroJBxcapTxyuw8N2JS4CGo2GCpPtfs0jrU4Z7DcNkhC8/G51S7qZ83PE85dZ1oNHSEhrs3Yuvd6QxaqhYJauRzDnMF057gDV5ikOeCvD6GV5E8LOaNVza08yxrtke2kZ9FF0E49xqs6gN1isFtoCKKXTOe/usW6qseXqC1++7PjhtcIBVluIt97H69OlPAwyX5YBhw51tP0E6PEK7FZfCMwKwSE9FyCx+nzf0mB4RiwEYTfmI+omVuGsMgBjGCAVUwggFRAgEBMCowITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMQIFETkRZYUwDQYJKoZIhvcNAQEFBQAwDQYJKoZIhvcNAQEBBQAEggEAfmP0hw8SaYYIX708k9JZsyrYBrG7yge2CvHih0z+v0EZomuJTJ6wpbp75LNqG46EkKrgz2V9GOyntHPARCdP/6MkwPFxw3NGwptV/1qulk5k9b8w6qi1CDuqyO9p96vVAwh8ZhiQP9nMQISZXuBI11XpXRyuuwEEXQIViQW9RnEznM0zXcMkVctg/XUkwjmHeFRBsIA52+JNpfQtFS54e8kNLijiZNKse+xSXWEYzjzVf6c7r++k890L7jWQIcuddhgFZkMmicayiRfObXfVfX8Wo7CRtprYPJbIyPttPmdIJWhjL49Tj5CapjTcKFG8b+AUdH4ATuoX3OAKPwCXGA==");
            return info;
        }
    }
}
