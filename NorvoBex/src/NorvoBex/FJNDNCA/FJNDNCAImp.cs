/*
 * Wraps a late-bound COM security control, created from a fixed CLSID, so that the CommonCA
 * interface can read certificates, sign, verify, make and open envelopes and check PINs against a
 * hardware key. Nearly every operation first calls KS_SetProv with the provider, algorithm and
 * container path fields, then calls one KS_ method and turns its result into a string. CAInit must
 * run before the certificate and crypto methods, because they all use the shared TCSafeTool
 * instance. CheckUserPin and GetDeviceNum can create a temporary instance and restore the previous
 * reference afterwards. EpClientJS and EpClientObj emit browser script and object tags that make
 * the same calls from the page.
 */
using NorvoBex;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.FJNDNCA
{
	/// <summary>
	/// Every call into the control goes through Type.InvokeMember with BindingFlags.InvokeMethod,
	/// so method names and argument counts are checked only at run time; a wrong name or argument
	/// list surfaces as an exception inside the caller's catch block.
	/// </summary>
	class FJNDNCAImp : CommonCA
	{
		#region 相关参数
		/// <summary>
		/// GetProgID returns this same array instance, so a caller that changes its elements
		/// changes what later calls return.
		/// </summary>
		string[] ProgIDS = { "HWPOSTIL.HWPostilCtrl.1", "SecCtrl.CACtrlCom.1" };
		/// <summary>
		/// Set by CAInit and cleared by CAClose; while it is null, any method that calls
		/// InvokeMember on it throws NullReferenceException, which that method's catch block turns
		/// into its failure value.
		/// </summary>
		Object TCSafeTool = null;

		/// <summary>
		/// Passed to KS_SetProv together with ks_alg and ks_path before each control call;
		/// EpClientJS writes the same three values into the page script, so a change here must be
		/// made there as well.
		/// </summary>
		string ks_provider = "SKF&mtoken_gm3000.dll";       //扩展接口
		string ks_path = @"C:\CONT\?";                      //容器路径

		int ks_alg = 0;		                              //所用密钥加密算法

		#endregion
		public override int CAType()
        {
			return 205;
		}

		public override string[] GetProgID()
        {
			return ProgIDS;
		}
		
		public override int CAInit(int CAType)
        {
			try
            {
				// Type.GetTypeFromCLSID does not check that the class is registered; a missing
				// registration only shows up when CreateInstance throws, which lands in the catch
				// block and returns 0.
				Type thisType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
				// The instance is created only once, so repeated CAInit calls reuse the existing
				// control and keep its state.
				if (TCSafeTool == null)
                {
					TCSafeTool = Activator.CreateInstance(thisType);
				}

				return 1;
			}
			catch (Exception ex)
            {
				ShowLog("FJNDNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return 0;
			}
		}
		
		public override void CAClose()
        {
			TCSafeTool = null;
		}

		public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
			try
            {
				// No certificate is loaded here and the arguments are not read; the key is
				// accessed later, on each call, through GetCert.
				return 1;
			}
			catch (Exception ex)
            {
				ShowLog("FJNDNCA证书初始化异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return 0;
			}
		}
		
		/// <summary>
		/// Binds the provider before reading, so the result does not depend on which call last used
		/// the control. The COM result is converted with ToString, so a null return throws and is
		/// handled by the public caller's catch.
		/// </summary>
		private string GetCert(int type)
        {
			TCSafeTool.GetType().InvokeMember("KS_SetProv",
								BindingFlags.InvokeMethod,
								null, TCSafeTool,
								new object[] { ks_provider, ks_alg, ks_path });
			Object GetCertCerti = TCSafeTool.GetType().InvokeMember("KS_GetCert",
								BindingFlags.InvokeMethod, null,
								TCSafeTool, new object[] { type });
			return GetCertCerti.ToString();
		}

		/// <summary>
		/// Asks the control for a single field of a certificate string by numeric item code; as in
		/// GetCert, the provider is bound again first.
		/// </summary>
		private string GetCertInfo(string cert, int item)
		{
			TCSafeTool.GetType().InvokeMember("KS_SetProv",
								BindingFlags.InvokeMethod,
								null, TCSafeTool,
								new object[] { ks_provider, ks_alg, ks_path });
			Object GetCertCerti = TCSafeTool.GetType().InvokeMember("KS_GetCertInfo",
								BindingFlags.InvokeMethod, null,
								TCSafeTool, new object[] { cert,item });
			return GetCertCerti.ToString();
		}
		
		public override string GetCertSN()
        {
			try
            {
				Object Cert = GetCert(2);
				// Stops on an empty certificate so that GetCertInfo is never called with an empty
				// string; the other getters below skip this check.
				if (Cert.ToString() == "")
                {
					return "";
				}
				return GetCertInfo(Cert.ToString(), 2);
			}
			catch (Exception ex)
            {
				ShowLog("FJNDNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		
		public override string GetCertUnitName()
        {
			try
            {
				Object cert = GetCert(2);
				return GetCertInfo(cert.ToString(), 17); ;
			}
			catch (Exception ex)
            {
				ShowLog("FJNDNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		
		public override string GetCertValidDate()
        {
			try
            {
				Object cert = GetCert(2);
				// Keeps the first six characters, reads them as two-digit year, month and day, and
				// prefixes "20". For a value of the form YYMMDD..., tt becomes 20YYMMDD and the
				// result is 20YY-MM-DD. If fewer than six characters come back, Substring throws
				// and the method returns "".
				string t = GetCertInfo(cert.ToString(), 12).Substring(0, 6);
				string tt = "20" + t;
				return tt.Substring(0, 4) + "-" + tt.Substring(4, 2) + "-" + tt.Substring(6, 2);
			}
			catch (Exception ex)
            {
				ShowLog("FJNDNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		
		public override string GetCertDN(string WhichDN)
        {
			try
            {
				Object cert = GetCert(2);
				return GetCertInfo(cert.ToString(), 20);
			}
			catch (Exception ex)
            {
				ShowLog("FJNDNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertConext()
        {
			try
            {
				return GetCert(2);
			}
			catch (Exception ex)
            {
				ShowLog("FJNDNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		
		/// <summary>
		/// Registry location under HKEY_CURRENT_USER where GetUserPin looks up a stored value whose
		/// name is the device serial number.
		/// </summary>
		public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
		/// <summary>
		/// Returns "" when no value is stored or when decryption fails. The 3DES key is the device
		/// number padded or cut to exactly 8 characters: "ABC" becomes "ABC00000", and "ABCDEFGHIJ"
		/// becomes "ABCDEFGH".
		/// </summary>
		public static string GetUserPin(string deviceNum) {
			try {
				string pwd = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
				if (pwd != "") {
					return ComFunction.Decrypt3DES(pwd, deviceNum.PadRight(8, '0').Substring(0, 8));
				}
				return "";
			} catch (Exception) {
				return "";
			}
		}

		public static string GetRegistryData(RegistryKey root, string subkey, string name) {
			string registData = "";
			// The subkey is opened with write access although it is only read. A missing subkey
			// gives null, and the method returns the empty default.
			RegistryKey rk = root.OpenSubKey(subkey, true);
			if (rk != null) {
				try {
					// GetValue returns null for a missing value name, so ToString throws; the
					// empty catch swallows that and the method returns "".
					registData = rk.GetValue(name).ToString();//.GetValue(name)可能报错
				} catch (Exception) {
				}
			}
			return registData;
		}

		public override string SignData(string strData, short nDigest)
        {
			try
            {
				// The stored PIN is read and submitted only when DetectionTool2.exe is next to the
				// application; otherwise signing goes ahead with whatever PIN state the key
				// already has.
				if (System.IO.File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))
                {
					TCSafeTool.GetType().InvokeMember("KS_SetProv",
									BindingFlags.InvokeMethod,
									null, TCSafeTool,
									new object[] { ks_provider, ks_alg, ks_path });
					// The device serial number is the registry value name and also the source of
					// the decryption key in GetUserPin.
					Object deviceNum = TCSafeTool.GetType().InvokeMember("KS_GetParam",
										BindingFlags.InvokeMethod, null,
										TCSafeTool, new object[] { "device_sn" });
					string pwd = GetUserPin(deviceNum.ToString());
					TCSafeTool.GetType().InvokeMember("KS_VerifyPin",
									BindingFlags.InvokeMethod,
									null, TCSafeTool,
									new object[] { pwd }).ToString();
				}
				// The provider is bound again after the PIN step, so signing runs with the same
				// provider, algorithm and container whichever branch was taken.
				TCSafeTool.GetType().InvokeMember("KS_SetProv",
								BindingFlags.InvokeMethod,
								null, TCSafeTool,
								new object[] { ks_provider, ks_alg, ks_path });
				Object SignCerti = TCSafeTool.GetType().InvokeMember("KS_SignData", BindingFlags.InvokeMethod, null,
								TCSafeTool, new object[] { strData, 0 });
				return SignCerti.ToString();
			}
			catch (Exception ex)
            {
				// The signed text is added to the log, so the full input data appears in the log
				// output.
				ShowLog("FJNDNCA签名异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
				return "";
			}
		}
		
		public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress,
			short intPort, short intSerVerify)
        {
			try
            {
				TCSafeTool.GetType().InvokeMember("KS_SetProv",
								BindingFlags.InvokeMethod,
								null, TCSafeTool,
								new object[] { ks_provider, ks_alg, ks_path });
				Object VerityS = TCSafeTool.GetType().InvokeMember("KS_VerifySignData", BindingFlags.InvokeMethod, null,
								TCSafeTool, new object[] { strOrgData, StrDs, strCer, 0 });
				// The control reports success as "0", and this method maps that to "1". Any other
				// result, and any exception, gives "0", so callers must test for "1".
				if (VerityS.ToString() == "0")
					return "1";
				else
					return "0";
            }
            catch (Exception ex)
            {
				WriteLog(LogLevel.Error, "FJNDNCA验签异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
				return "0";
			}
		}
		
		public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
			// No server call is made; the result is always "0", the same value DataVerify returns
			// for a failed check.
			return "0";
		}

		public override string GetCertEncrypt()
        {
			try
            {
				return GetCert(1);
			}
			catch (Exception ex)
            {
				WriteLog(LogLevel.Error, "FJNDNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		
		public override string GetEncryptSK(string strData, string strCertPath)
		{
			string result;
			// Chooses between two sources for the encryption certificate: a certificate file at
			// strCertPath, or certificate type 1 read from the key.
			if (File.Exists(strCertPath))
			{
				ShowLog("\tFJNDNCA使用软证书加密");
				// Removes the PEM header and footer lines and then every CR and LF, leaving only
				// the base64 body as one line for KS_MakeEnvelope.
				string strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
				strCert = strCert.Replace("\r", "");
				strCert = strCert.Replace("\n", "");
				try
				{
					TCSafeTool.GetType().InvokeMember("KS_SetProv",
									BindingFlags.InvokeMethod,
									null, TCSafeTool,
									new object[] { ks_provider, ks_alg, ks_path });
					Object EncryEnvelop = TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope", BindingFlags.InvokeMethod, null,
									TCSafeTool, new object[] { strData, strCert});
					result = EncryEnvelop.ToString();
				}
				catch (Exception ex)
				{
					WriteLog(LogLevel.Error, "FJNDNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				ShowLog("\tFJNDNCA使用CA锁加密");
				try
				{
					// KS_SetProv is not called directly on this path because GetCert already binds
					// the provider before it reads the certificate.
					string strCert = GetCert(1).ToString();
                    Object EncryEnvelop = TCSafeTool.GetType().InvokeMember("KS_MakeEnvelope", BindingFlags.InvokeMethod, null,
                                    TCSafeTool, new object[] { strData, strCert });
                    result = EncryEnvelop.ToString();
				}
				catch (Exception ex)
				{
					WriteLog(LogLevel.Error, "FJNDNCA读Key加密异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
					result = "";
				}
			}
			return result;
		}

		public override string GetDecryptSK(string strData) {
			try {
				TCSafeTool.GetType().InvokeMember("KS_SetProv",
								BindingFlags.InvokeMethod,
								null, TCSafeTool,
								new object[] { ks_provider, ks_alg, ks_path });
				// Works on the envelope string as given, with no reformatting; an exception or an
				// empty control result reaches the caller as "".
				Object DncrySvs = TCSafeTool.GetType().InvokeMember("KS_OpenEnvelope", BindingFlags.InvokeMethod, null,
								TCSafeTool, new object[] { strData });
				return DncrySvs.ToString();
			} catch (Exception ex) {
				WriteLog(LogLevel.Error, "FJNDNCA数据解密异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Produces page script that repeats the C# logic on the client. In this C# literal each
		/// backslash is doubled, so the page gets the JS literal 'C:\\CONT\\?', which evaluates to
		/// C:\CONT\?, the same value as ks_path.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder DriverJS = new StringBuilder();
			DriverJS.AppendLine("var ks_provider = 'SKF&mtoken_gm3000.dll'; var ks_path = 'C:\\\\CONT\\\\?';var ks_alg = 0;  ");

			// Unlike the C# helpers, these script helpers check the KS_SetProv return code and
			// KS_GetLastErrorCode, and show the control's error message in an alert.
			DriverJS.AppendLine("function GetCert(type) { var result ='';var lRet = $$('TCSafeTool').KS_SetProv(ks_provider, ks_alg,ks_path); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCert(type); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){alert($$('TCSafeTool').KS_GetLastErrorMsg());} return result; }");
			DriverJS.AppendLine("function GetCertInfo(cert, item){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv(ks_provider, ks_alg,ks_path); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_GetCertInfo(cert, item); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result;}");
			DriverJS.AppendLine("function XASignData(indata, hashAlg){ var result = ''; var lRet = $$('TCSafeTool').KS_SetProv(ks_provider, ks_alg,ks_path); if(lRet!=0) { alert($$('TCSafeTool').KS_GetLastErrorMsg()); return result;} result = $$('TCSafeTool').KS_SignData(indata, hashAlg); if($$('TCSafeTool').KS_GetLastErrorCode() != 0){ alert($$('TCSafeTool').KS_GetLastErrorMsg()); } return result; }");
			DriverJS.AppendLine("function XAVerifySignData(indata, signdata, cert, hashAlg){var lRet = $$('TCSafeTool').KS_SetProv(ks_provider, ks_alg,ks_path);var lRet = $$('TCSafeTool').KS_VerifySignData(indata, signdata, cert, hashAlg); return lRet; }");

			DriverJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each prototype method writes its result into a page element whose id starts with the
            // [PID] prefix and also returns it. Errors are turned into ThrowEx with a message
            // asking the user to check the key.
            DriverJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 2);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            DriverJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{  var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 17);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            DriverJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = GetCert(2); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            DriverJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = GetCert(1); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            DriverJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('TCSafeTool').KS_SetProv(ks_provider, ks_alg,ks_path); var rtn = $$('TCSafeTool').KS_GetParam('device_sn'); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            DriverJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var signCert = GetCert(1); var rtn = GetCertInfo(signCert, 25);$$('[PID]CK').value=rtn;return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            DriverJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,''); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Uses the same date logic as GetCertValidDate: the first six characters get a "20"
            // prefix and are split into year, month and day.
            DriverJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var signCert = GetCert(2); var rtn = GetCertInfo(signCert, 12).substring(0,6); var ret1= '20'+ rtn; var ret2=ret1.substring(0,4)+'-'+ret1.substring(4,6)+'-'+ret1.substring(6,8); $$('[PID]YXQ').value=ret2; return ret2;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            DriverJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            DriverJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = XASignData(OrgData, 0); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Returns true only when the control returns 0, which matches the "0" to "1" mapping
            // in DataVerify.
            DriverJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return XAVerifySignData(OrgData, SinInfo, SingCerInfo, 0)== 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");

            DriverJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var bstrBase64Cert = GetCert(1);return $$('TCSafeTool').KS_MakeEnvelope(OrgData, bstrBase64Cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            DriverJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').KS_SetProv(ks_provider, ks_alg,ks_path); var jiedata = $$('TCSafeTool').KS_OpenEnvelope(JiaMiData); if(jiedata==''){alert('解密失败！！！'); return '';} else return jiedata; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            DriverJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{  var signCert = GetCert(2); return GetCertInfo(signCert, 20);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Return codes differ from CheckUserPin: here an empty PIN gives 2 and a mismatch 0,
            // while the C# method gives 0 for an empty PIN and 2 for an exception.
            DriverJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} $$('TCSafeTool').KS_SetProv(ks_provider, ks_alg,ks_path); var ret = $$('TCSafeTool').KS_VerifyPin(pwd);if(ret==0){return 1;}else{return 0;} }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return DriverJS;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder driverObj = new StringBuilder();
			// The object id TCSafeTool matches the $$('TCSafeTool') lookups in EpClientJS, and the
			// CLSID matches the one used in CAInit. DJAx is the object used by QianZhangInfo.
			driverObj.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' height='0' width='0' id='TCSafeTool'></object>");
			driverObj.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
			return driverObj;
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

		public override int CheckUserPin(string strPwd)
        {
			// The current reference is saved and put back in finally, so a control created here
			// only for this check is dropped and CAInit state is left as it was.
			object previous = TCSafeTool;
			try
			{
				if (TCSafeTool == null)
				{
					Type thisType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
					TCSafeTool = Activator.CreateInstance(thisType);

				}
				// The empty-PIN check runs after the control is created, so if creation fails with
				// an empty PIN the method returns 2, not 0.
				if(string.IsNullOrEmpty(strPwd))
				{
					return 0;
				}
				TCSafeTool.GetType().InvokeMember("KS_SetProv",
									BindingFlags.InvokeMethod,
									null, TCSafeTool,
									new object[] { ks_provider, ks_alg, ks_path });
				Object VerifyPin = TCSafeTool.GetType().InvokeMember("KS_VerifyPin",
									BindingFlags.InvokeMethod, null,
									TCSafeTool, new object[] { strPwd });
				// The control returns "0" for a correct PIN, which gives 1. Any other value gives
				// 0, and an exception gives 2.
				if (VerifyPin.ToString() == "0")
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
				ShowLog("FJNDNCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return 2;
			}
            finally
            {
				TCSafeTool = previous;
            }
		}

		public override int GetCerType() { return 1; }
		
		
		public override Dictionary<string, string> T_SignInfo()
        {
			// Builds a new dictionary on every call, with three fixed base64 entries labelled
			// original data, certificate public key and signature value.
			Dictionary<string, string> dic = new Dictionary<string, string>
			{

			    { "数据原文", "MQ==" },
				{
					"数据公钥",
					"MIIFojCCBIqgAwIBAgIQUAsgCpTED1L8lo0Enu/E9jANBgkqhkiG9w0BAQsFADAzMQswCQYDVQQGEwJDTjERMA8GA1UECgwIVW5pVHJ1c3QxETAPBgNVBAMMCFNIRUNBIEcyMB4XDTE5MDEyODA3MjAyM1oXDTE5MDQyODE1NTk1OVowJDELMAkGA1UEBhMCQ04xFTATBgNVBAMMDOS4quS6uua1i+ivlTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBANrGivotzNpMTGq9NNhY4IzMXqypIV+DvVYPdrLqITDi+T3qEFA+bVXBjhZqIY7zd1EHL6WW+odwxwOISRKtYf0lYI8ScICqKQvSQzeaAImTGSRyXl6bjyUGJPLAh4ZuPRGwBT2+KjpLd83nFZZLF0PbBd8L+7+P7LFSiVHMXkfncmLESjJtLGXcdm+TgbGOO4Yu++QH2dr/6uDgStlDP7GxB5RM3McJM7JxrsWFaYC2slhs22mIXBKn9U8QloFbLw0NZ253JqTV/fM+YTeQV3qaVZ8UxNrYyLlgz2Nz/Z/B8vdL/P2SPNlxJjzLEyJyvTT9sh768xNPWcNt+UedLR8CAwEAAaOCAr8wggK7MB8GA1UdIwQYMBaAFFaI3uMYQ4K3cqQm60SpYtCHxKwmMB0GA1UdDgQWBBQBQD+p/6PdZzgj4XayzrFERtQPsTALBgNVHQ8EBAMCBsAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMEEGA1UdIAQ6MDgwNgYIKoEcAcU4gRUwKjAoBggrBgEFBQcCARYcaHR0cDovL3d3dy5zaGVjYS5jb20vcG9saWN5LzAJBgNVHRMEAjAAMH0GCCsGAQUFBwEBBHEwbzA4BggrBgEFBQcwAYYsaHR0cDovL29jc3AzLnNoZWNhLmNvbS9vY3NwL3NoZWNhL3NoZWNhLm9jc3AwMwYIKwYBBQUHMAKGJ2h0dHA6Ly9sZGFwMi5zaGVjYS5jb20vcm9vdC9zaGVjYWcyLmRlcjCB3gYDVR0fBIHWMIHTMIGYoIGVoIGShoGPbGRhcDovL2xkYXAyLnNoZWNhLmNvbTozODkvY249Q1JMMTI0LmNybCxvdT1SQTkwMzEsb3U9Q0EyMDAxMSxvdT1jcmwsbz1VbmlUcnVzdD9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Q2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwNqA0oDKGMGh0dHA6Ly9sZGFwMi5zaGVjYS5jb20vQ0EyMDAxMS9SQTkwMzEvQ1JMMTI0LmNybDCBngYGKoEcAcU4BIGTMIGQMEkGCCqBHAHFOIEQBD1sZGFwOi8vbGRhcDIuc2hlY2EuY29tL291PXNoZWNhIGNlcnRpZmljYXRlIGNoYWluLG89c2hlY2EuY29tMBEGCCqBHAHFOIETBAU2NTc5OTAXBggqgRwBxTiBFAQLMTIzNDU2Nzg5MFgwFwYIKoEcAcU4gScECzEyMzQ1Njc4OTBYMA0GCSqGSIb3DQEBCwUAA4IBAQCuchKy7B2VEmGkVfzqWA2nnJmsChti+nSc61KxFCHJeyr0mo1GmTWCDRR5NKFmUqd5wDC85GUV2QVdjpRO4in3JB5UZ704YygeF2BY1wuQQ/f8toCxsWd5OszqqM9TkSG7m1Db0vgQ1BEj+FxJeuOhs4J/zZVTRFnrVxUyhPDq5QHuTujX+b56NXMHjLc5ZHLplRWpIJ1LSIxygRAFs+EyIpI+jQaMeEGlWtOS696fPxXKjMIbZQNJL/3uF0/XGvh1udQOTMukJMMj4kYvij5kBYLSqAX3x29kfb39vdigSmliEwAeAp6xQBb46eZXe/oE/iZhnLv3jDErDjidGUku"
				},

				{
					"数据签名值",
					"U/ZS0icO8/7mS3hFLjxuuxkJ99L7fafCqp4UZFVwkD8jVsXQJk3hIQkYWYm5wo6/ynceU6wr6qiXuZRieht8NrMIfXLZXTnWHxQtuWyMkMvawuhsTt4gpXmugx+dM3XNgFbQMta5DmZXk3gPs3R3ZtKYzef/Jb4olDe86p5DKOKPJYkCn+DZummMp4QSN3zkSj9Y3JqJNdRUd59Zlb6BZGTEAoBuz2OGfmjhaEIaTu0LnHz+6xlJrQH4+uZodezStw+PV1ZQMta7iX7y/R6mMWuCJYDmbb0mQYXxMfMDaJ4y6SNHitsPzSfKRw7QqMqeNKqJogq24rWSzHzOEXYY5Q=="
				}
			};
			return dic;
		}

		public override string GetDeviceNum()
		{
			// Same save-and-restore pattern as CheckUserPin, so reading the device number never
			// leaves a new control in TCSafeTool.
			object previous = TCSafeTool;
			try
			{
				if (TCSafeTool == null)
				{
					Type thisType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
					TCSafeTool = Activator.CreateInstance(thisType);
				}
				TCSafeTool.GetType().InvokeMember("KS_SetProv", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { ks_provider, ks_alg, ks_path });
				// Uses the same device_sn parameter that SignData uses to look up the stored PIN.
				Object deviceNum = TCSafeTool.GetType().InvokeMember("KS_GetParam", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { "device_sn" });
				return deviceNum.ToString();
			}
			catch (Exception ex)
            {
				ShowLog("FJNDNCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "FJNDNCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
			finally
            {
				TCSafeTool = previous;
            }
		}
		public override bool NeedRootCheck()
		{
			return false;
		}
	}
}
