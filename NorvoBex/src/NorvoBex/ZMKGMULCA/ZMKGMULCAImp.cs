/*
 * Wraps a hardware-key certificate driver, reached through COM late binding, behind the CommonCA
 * contract, and generates browser-side script and markup for the same key. Server-side calls share
 * one control instance in SecCtrl. InitFunc recreates that instance and selects the provider.
 * CertInit must run first so that signCert and enccert hold the certificates that the info,
 * signing and envelope methods rely on. Verification creates a separate COM object on each call.
 * The JavaScript from EpClientJS talks to a local key agent over chained asynchronous requests and
 * stores what it reads in a shared epcertinfo object.
 */
using System;
using System.IO;
using System.Text;
using NorvoBex;
using System.Reflection;
using System.Runtime.InteropServices;

namespace NorvoBex.ZMKGMULCA
{
	#region ZMKGMULCAImp CA操作实现类
	/// <summary>
	/// Every driver call goes through Type.InvokeMember on a COM object created from a CLSID, so a
	/// misspelled member name or a wrong argument count only fails at run time. Each public method
	/// catches that failure and maps it to its own empty or zero result.
	/// </summary>
	internal class ZMKGMULCAImp: CommonCA
	{
		// 驱动COM服务器的编程标识
		private string[] ProgIDS = new string[] {"", ""};
		/// <summary>
		/// Holds the driver control from CAInit, or the newer one from the most recent InitFunc
		/// call. It is null before CAInit and after CAClose, and a call through it then throws and
		/// ends up in that method's catch.
		/// </summary>
		private object SecCtrl; //证书控件对象
		private string signCert = "";//签名证书
        private string enccert = "";//加密证书
        /// <summary>
        /// Starts at -1 and is overwritten by the last-error query after each GetCertInfo or
        /// SignData call. Both methods treat any nonzero value as failure.
        /// </summary>
        private int ErrorCode = (int)-1;

        public override int CAType()
		{
            return 350;
		}

		//////////////////////////////////////////////////////////////////////////
		//得到控件登记表编程标识列表
		public override string[] GetProgID()
		{
			return ProgIDS;
		}

		/// <summary>
		/// Returns 1 when the control could be created and 0 otherwise, with the exception logged.
		/// The CAType argument does not change what is created.
		/// </summary>
		public override int CAInit(int CAType)
		{
            try
            {
                //创建驱动服务类实例
                Type secCtrlType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                SecCtrl = Activator.CreateInstance(secCtrlType);

                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZMKGMULCA驱动初始化异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        } //连接 {CA接口初始化}

        /// <summary>
        /// Only drops the reference. Methods that later call SecCtrl without going through InitFunc
        /// first throw and return their failure value, as GetDecryptSK's comment notes.
        /// </summary>
        public override void CAClose()
		{
		    SecCtrl = null;
        }

		/// <summary>
		/// Returns 1 only when InitFunc succeeds. A failed provider setup returns 0 without a log
		/// entry, while an exception from the certificate reads returns 0 and is logged. Argument
		/// "2" selects the signing certificate and "1" the encryption certificate, and both are
		/// cached for the getters below. The CertType, szSignCert and szEncCert arguments do not
		/// affect the result.
		/// </summary>
		public override int CertInit(int CertType,string szSignCert, string szEncCert)
		{
			try
			{
				if (this.InitFunc())
				{
					//得到签名证书
					signCert = SecCtrl.GetType().InvokeMember("KS_GetCert",BindingFlags.InvokeMethod, null ,SecCtrl,new object[] {"2"}).ToString(); 
					//得到加密证书
                    enccert = SecCtrl.GetType().InvokeMember("KS_GetCert", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { "1" }).ToString(); 
					return 1;
				}
				return 0;
			}
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZMKGMULCA证书初始化异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace); 
                return 0;
			}
        }

        /// <summary>
        /// Builds a fresh control on every call, replacing whatever SecCtrl held, and then selects
        /// the provider. Only the literal string "0" from KS_SetProv counts as success, and any
        /// exception also yields false, so callers see no difference between a missing driver and a
        /// rejected provider.
        /// </summary>
        private bool InitFunc()
        {
            try
            {
                //创建驱动服务类实例
                Type secCtrlType = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A"));
                SecCtrl = Activator.CreateInstance(secCtrlType);

                if (SecCtrl.GetType().InvokeMember("KS_SetProv",
                      BindingFlags.InvokeMethod, null, SecCtrl, new object[] {"SKF_SHECA&EsecuKey_KGM_API_sheca.dll", "0", "C:\\CONT?"}).ToString() !=
                    "0")
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

		//得到证书SN
		public override string GetCertSN()
		{
			try
			{
				// Item 2 is asked of the cached signing certificate. If CertInit has not run,
				// signCert is still empty and the driver decides what an empty certificate
				// returns.
				return this.GetCertInfo(signCert,2);
			}
			catch(Exception e)
			{
				WriteLog(LogLevel.Error,"ZMKGMULCA证书获取序列号异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return "";
			}	
		}

        /// <summary>
        /// Reads one field, then asks the control for its last error code. A nonzero code, or any
        /// exception, yields "". An exception here includes a null SecCtrl or a code outside the
        /// Int16 range, where Convert.ToInt16 throws. Because of this catch the callers' own catch
        /// blocks are only reached if something outside this method throws.
        /// </summary>
        private string GetCertInfo(string cert,int item)
		{
			try
			{
                string result = SecCtrl.GetType().InvokeMember("KS_GetCertInfo", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { cert, item }).ToString();
                this.ErrorCode = Convert.ToInt16(SecCtrl.GetType().InvokeMember("KS_GetLastErrorCode", BindingFlags.InvokeMethod, null, SecCtrl, null));
                if (this.ErrorCode != 0)
                {
                    return "";
                }
                return result;
			}
			catch(Exception)
			{
				return "";
			}
		}
        //得到证书单位名称
        public override string GetCertUnitName()
		{
			try
			{
                // Item 17 of the signing certificate is returned as is, or "" on any failure
                // inside GetCertInfo.
                return this.GetCertInfo(signCert, 17);
			}
			catch(Exception e)
			{
				WriteLog(LogLevel.Error,"ZMKGMULCA证书获取单位名称异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return "";
			}	
		}

		//得到签名证书截至日期
		public override string GetCertValidDate()
		{
			try
            {
                // Item 12 is expected to begin with at least ten digits,
                // year-month-day-hour-minute with a two-digit year. A shorter value makes
                // Substring throw, which is logged and turns into "".
                string strDate = GetCertInfo(signCert, 12);
				if(!string.IsNullOrEmpty(strDate))
                {
                    // The century comes from the first two digits of the current year. For
                    // example, "2512310930" read in a year starting with "20" becomes
                    // 2025年12月31日09时30分. An empty result from GetCertInfo skips this and is
                    // returned empty.
                    strDate = DateTime.Now.Year.ToString().Substring(0, 2) + strDate.Substring(0, 2) + "年" + strDate.Substring(2, 2) + "月" + strDate.Substring(4, 2) + "日" + strDate.Substring(6, 2) + "时" + strDate.Substring(8, 2) + "分";
				}
				return strDate;
			}
			catch(Exception e)
			{
				WriteLog(LogLevel.Error,"ZMKGMULCA证书获取证书有效期异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return "";
			}	
		}

		//得到证书颁发者
		public override string GetCertDN(string WhichDN)
		{ 
			try
			{
                // Item 20 is read regardless of the WhichDN argument.
                return this.GetCertInfo(signCert, 20);
			}
			catch(Exception e)
			{
				WriteLog(LogLevel.Error,"ZMKGMULCA证书获取证书颁发者异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return "";
			}	
		}

		//得到签名证书信息
		public override string GetCertConext()
		{
            try
            {
                // Returns the certificate cached by CertInit, which stays "" until CertInit has
                // succeeded.
                return signCert;
            }
            catch(Exception e)
			{
				WriteLog(LogLevel.Error,"ZMKGMULCA证书获取签名证书公钥异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return "";
			}
		}

		public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The nDigest argument is not passed on; the driver always gets the literal 6. The
                // result is trusted only if the last-error query afterwards reports 0, and
                // otherwise "" is returned.
                string result = SecCtrl.GetType().InvokeMember("KS_SignData",BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData, 6 }).ToString();
                this.ErrorCode = Convert.ToInt16(SecCtrl.GetType().InvokeMember("KS_GetLastErrorCode", BindingFlags.InvokeMethod, null, SecCtrl, null));
                if (this.ErrorCode != 0)
                {

                    return "";
                }
                return result;
            }
            catch (Exception ex)
            {
                // The logged message includes the full original data, so anything passed to
                // SignData can end up in the log.
                WriteLog(LogLevel.Error,"ZMKGMULCA签名异常：" + ex.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// A new verification control is created and given a fresh session on every call,
        /// independent of SecCtrl and CertInit. Returns "1" when its ErrorCode property reads 0
        /// after ESE_VerifySignData, and "0" when it is nonzero or anything throws.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest,  string strAddress, short intPort, short intSerVerify)
		{
			try
            {
                Type verifyComType = Type.GetTypeFromCLSID(new Guid("B48B9648-E9F0-48A3-90A5-8C588CE0898F"));
                object verifyCOM = Activator.CreateInstance(verifyComType);
                verifyCOM.GetType().InvokeMember("ESE_InitialSession", BindingFlags.InvokeMethod, null, verifyCOM, new object[] { 2, "", "", 0, 2, "", "" });
                verifyCOM.GetType().InvokeMember("ESE_VerifySignData", BindingFlags.InvokeMethod, null, verifyCOM, new object[] { strOrgData, "", StrDs, strCer });
                int rvalue = Convert.ToInt32(verifyCOM.GetType().InvokeMember("ErrorCode",BindingFlags.GetProperty, null, verifyCOM, null));
				if(rvalue != 0)
				{
					return "0";
				}
				return "1";
			}
			catch(Exception e)
			{
				WriteLog(LogLevel.Error,"ZMKGMULCA验签异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// Runs the same COM verification as DataVerify but with the opposite encoding. It returns
        /// "0" when ErrorCode is 0 and "1" for a nonzero code or an exception, so callers of the
        /// two methods must read the results differently.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                Type verifyComType = Type.GetTypeFromCLSID(new Guid("B48B9648-E9F0-48A3-90A5-8C588CE0898F"));
                object verifyCOM = Activator.CreateInstance(verifyComType);

                verifyCOM.GetType().InvokeMember("ESE_InitialSession", BindingFlags.InvokeMethod, null, verifyCOM,new object[] { 2, "", "", 0, 2, "", "" });
                verifyCOM.GetType().InvokeMember("ESE_VerifySignData", BindingFlags.InvokeMethod, null, verifyCOM, new object[] { OrgDate, "", Ds, Cer });
                int rvalue = Convert.ToInt32(verifyCOM.GetType().InvokeMember("ErrorCode",BindingFlags.GetProperty, null, verifyCOM, null));

                return  rvalue != 0 ? "1": "0";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error,"ZMKGMULCA服务器验签异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

		//得到加密证书信息
		public override string GetCertEncrypt()
		{
            try
            {
                // Returns the encryption certificate cached by CertInit, or "" before it has run.
                return enccert;
            }
            catch(Exception e)
			{
				WriteLog(LogLevel.Error,"ZMKGMULCA证书获取加密证书公钥异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return "";
			}
		}

		/// <summary>
		/// Returns "" when InitFunc fails. If strCertPath names an existing file, that file is
		/// treated as a PEM certificate. Otherwise the envelope is made with the enccert cached by
		/// CertInit, which is only filled after a successful CertInit.
		/// </summary>
		public override string GetEncryptSK(string strData, string strCertPath)
		{
			string result = "";
            string straa;
			if (this.InitFunc())
			{
				if (File.Exists(strCertPath))
				{
					ShowLog("\tZMKGMULCA使用软证书加密");
					// The BEGIN/END markers and all CR and LF characters are removed, leaving the
					// base64 body on one line for KS_MakeEnvelope. Reading the file happens
					// outside the try, so an I/O error propagates to the caller instead of
					// returning "".
					straa = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
					straa = straa.Replace("\r", "");
                    straa = straa.Replace("\n", "");
                    try
					{
                        // The envelope result is returned without the last-error check that
                        // SignData and GetCertInfo perform.
                        result = SecCtrl.GetType().InvokeMember("KS_MakeEnvelope", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData, straa }).ToString();
                        return result;
					}
					catch(Exception e)
					{
						WriteLog(LogLevel.Error,"ZMKGMULCA证书公钥加密异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);//加密失败
                        return "";
					}
                }
				else
				{
					ShowLog("\tZMKGMULCA使用CA锁加密");
					try
					{
                        result = SecCtrl.GetType().InvokeMember("KS_MakeEnvelope", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData, enccert }).ToString();
                        return result;
					}
					catch(Exception e)
                    {
                        WriteLog(LogLevel.Error,"ZMKGMULCA读Key加密异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                        return "";
					}
				}
				
			}
			return result;
        }

		public override string GetDecryptSK(string strData)
		{
			try
			{
                // This relies on SecCtrl staying alive since CertInit. It throws, and so returns
                // "", after CAClose has set SecCtrl to null.
                return SecCtrl.GetType().InvokeMember("KS_OpenEnvelope", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strData }).ToString();
            }
            catch(Exception e)
            {
                WriteLog(LogLevel.Error,"ZMKGMULCA数据解密异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /*------------------------------------------------------------------*/
        //以下为基于html,JS使用CA锁的功能
        public override StringBuilder EpClientJS()
        {
            // The generated script relies on a few things defined elsewhere on the page: the
            // EpCaObj constructor, jQuery's $.ajax, $$, ThrowEx, the certificate decoder and the
            // <object> elements from EpClientObj. It only defines functions, so nothing runs until
            // page code calls them.
            StringBuilder strB = new StringBuilder();
            string pwdPage="";
            if(System.Web.HttpContext.Current!=null)
            {
                // The millisecond suffix, a value from 0 to 999, varies the password page URL
                // between requests. Without an HTTP context pwdPage stays "", and the password
                // window then opens an empty URL.
                pwdPage=System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
            }
            // These script globals are shared by all the generated functions below: pin is set
            // after a successful PIN check, epcertinfo collects the device number, certificates
            // and decoded fields, and wd holds the password window.
            strB.AppendLine("var signCert =\"\";var enccert=\"\";var pin='';var epcertinfo = {};var wd;");
			strB.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;}");

            // Only the synchronous part of qrQueryCert is inside this try; errors thrown later in
            // the request callbacks do not reach ThrowEx.
            strB.AppendLine("EpCaObj.prototype.InitClientCertAsync = function (callback) { try { this.qrQueryCert(callback); } catch (ex) { ThrowEx('请确保驱动已正确安装!'); } }");
            // Request type 100 lists the keys, and the first entry's keySN becomes DeviceNum. On
            // code 0 it starts the certificate chain. On a nonzero code or a request error,
            // callback is never called.
            strB.AppendLine("EpCaObj.prototype.qrQueryCert = function (callback) {" +
                "$.ajax({" +
                "url: \"http://127.0.0.1:18455/uk/action\"," +
                "dataType: \"json\"," +
                "async: \"false\"," +
                "type: \"post\"," +
                "data: { type: 100 }," +
                "success: function (data)" +
                "{" +
                "if(data.code===0)" +
                "{let list = JSON.parse(data.data);console.log('data',list);" +
                "epcertinfo.DeviceNum = list[0].keySN; " +
                " getCert1(2,2,callback);  " +
                "}" +
                "}," +
                "error:function(error){" +
                "   console.log('读取证书序列号信息出现异常，请检查锁是否插好!');" +
                "}" +
                "})}");

            // Like qrQueryCert, this only refreshes DeviceNum and then calls callback directly,
            // without reading any certificates. CheckPin uses it.
            strB.AppendLine("EpCaObj.prototype.qrQueryCert2 = function (callback) {" +
                "$.ajax({" +
                "url: \"http://127.0.0.1:18455/uk/action\"," +
                "dataType: \"json\"," +
                "async: \"false\"," +
                "type: \"post\"," +
                "data: { type: 100 }," +
                "success: function (data)" +
                "{" +
                "if(data.code===0)" +
                "{" +
                "let list = JSON.parse(data.data);console.log('data',list);epcertinfo.DeviceNum = list[0].keySN;" +
                "callback(); " +
                "}" +
                "}," +
                "error:function(error){" +
                "   console.log('读取证书序列号信息出现异常，请检查锁是否插好!');" +
                "}" +
                "})}");

            // The first of four type-200 reads, chained strictly in order: (2,2) into SignCert1,
            // (2,1) into EncCert1, (1,2) into SignCert2 and (1,1) into EncCert2. A nonzero code
            // stores '' and still moves on, but a request error stops the chain, so callback never
            // runs.
            strB.AppendLine("function getCert1(asymid,usage,callback) { $.ajax({" +
                "url: \"http://127.0.0.1:18455/uk/action\"," +
                "dataType: \"json\"," +
                "async: \"false\"," +
                "type: \"post\"," +
                "data: { type:200, asymid:asymid, usage:usage, keySN:epcertinfo.DeviceNum }," +
                "success: function (data)" +
                "{" +
                "if(data.code===0)" +
                "{" +
                "epcertinfo.SignCert1 = data.data; " +
                "  }else{epcertinfo.SignCert1 = '';" +
                "}" +
                "getCert2(2,1,callback);" +
                "" +
                "}," +
                "error:function(error){" +
                "   console.log('');" +
                "}" +
                "})}");
            strB.AppendLine("function getCert2(asymid,usage,callback) { $.ajax({" +
                "url: \"http://127.0.0.1:18455/uk/action\"," +
                "dataType: \"json\"," +
                "async: \"false\"," +
                "type: \"post\"," +
                "data: { type:200, asymid:asymid, usage:usage, keySN:epcertinfo.DeviceNum }," +
                "success: function (data)" +
                "{" +
                "if(data.code===0)" +
                "{" +
                "epcertinfo.EncCert1 = data.data; " +
                "  }else{epcertinfo.EncCert1 = '';" +
                "}" +
                "getCert3(1,2,callback);" +
                "" +
                "}," +
                "error:function(error){" +
                "   console.log('');" +
                "}" +
                "})}");
            strB.AppendLine("function getCert3(asymid,usage,callback) { $.ajax({" +
                "url: \"http://127.0.0.1:18455/uk/action\"," +
                "dataType: \"json\"," +
                "async: \"false\"," +
                "type: \"post\"," +
                "data: { type:200, asymid:asymid, usage:usage, keySN:epcertinfo.DeviceNum }," +
                "success: function (data)" +
                "{" +
                "if(data.code===0)" +
                "{" +
                "epcertinfo.SignCert2 = data.data; " +
                " }else{epcertinfo.SignCert2 = '';" +
                "}" +
                "getCert4(1,1,callback);" +
                "" +
                "}," +
                "error:function(error){" +
                "   console.log('');" +
                "}" +
                "})}");
            // After the fourth read, SignCert takes SignCert1 unless it is '', in which case it
            // falls back to SignCert2. EncCert follows the same rule, so the first pair of reads
            // has priority.
            strB.AppendLine("function getCert4(asymid,usage,callback) { $.ajax({" +
                "url: \"http://127.0.0.1:18455/uk/action\"," +
                "dataType: \"json\"," +
                "async: \"false\"," +
                "type: \"post\"," +
                "data: { type:200, asymid:asymid, usage:usage, keySN:epcertinfo.DeviceNum }," +
                "success: function (data)" +
                "{" +
                "if(data.code===0)" +
                "{" +
                "epcertinfo.EncCert2 = data.data; " +
                "  }else{epcertinfo.EncCert2 = '';} " +
                " if(epcertinfo.SignCert1==''){epcertinfo.SignCert=epcertinfo.SignCert2} else{epcertinfo.SignCert=epcertinfo.SignCert1}if(epcertinfo.EncCert1==''){epcertinfo.EncCert=epcertinfo.EncCert2} else{epcertinfo.EncCert=epcertinfo.EncCert1} getSignInfo(callback);" +
                "}," +
                "error:function(error){" +
                "   console.log('');" +
                "}" +
                "})}");
            // Decodes the chosen signing certificate into the CN, serial, end date and issuer
            // fields that the getters below read. This is the final step that calls the caller's
            // callback.
            strB.AppendLine("function getSignInfo(callback) {var oidArray=window.SheCaSDK.Util.certificateDecoder(epcertinfo.SignCert,[]); epcertinfo.ClientSignCertCN=oidArray.ownerInfo.value.CN;epcertinfo.ClientSignCertSN=oidArray.sn.value;epcertinfo.YouXiaoQi=oidArray.date.value.validEndDate;epcertinfo.Bfjg=oidArray.issueerInfo.value;callback();}");
            
			// The getters below only read epcertinfo, so they return undefined until
			// InitClientCertAsync's chain has completed.
			strB.AppendLine("EpCaObj.prototype.getCertField = function (name) { return epcertinfo[name]; }");
			strB.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {var rtn = this.getCertField(\"ClientSignCertSN\"); $$('[PID]SN').value=rtn; return rtn;}");
			strB.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = this.getCertField(\"ClientSignCertCN\"); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strB.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn = this.getCertField(\"SignCert\");  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strB.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn = this.getCertField(\"EncCert\");  $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Serials longer than 16 characters keep only their last 16. For example, a
            // 20-character keySN keeps characters 5 to 20.
            strB.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = this.getCertField(\"DeviceNum\");  " +
                "if(rtn.length>16){rtn=rtn.substring(rtn.length-16,rtn.length);}" +
                "$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strB.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // First asks the DJAx control for the seal image, and if that call throws, falls back
            // to a page-level GetValueEx.
            strB.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{var rtn='';try{rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');}catch(ex){rtn=GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'','','','','');}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            strB.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =epcertinfo.YouXiaoQi;$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Refreshes the key, opens the password page and polls every 500 ms until that window
            // closes. The password is read from window.returnVaule, spelled as written, so the
            // page must set that exact name. winTimer is a global, so two overlapping requests
            // share it.
            strB.AppendLine("EpCaObj.prototype.SignDataAsync = function (OrgData,callback) {this.qrQueryCert(function () {wd = window.open('"+pwdPage+"',null,'height=130,width=230,  Left=300px,Top=20px, menubar=no,titlebar=no,scrollbar=no,toolbar=no, status=no,location=no');   if (wd)   wd.focus(); var args=[];args.push(OrgData);args.push(callback); winTimer=window.setInterval(function(){wisclosed.apply(this, args);},500);  });}");
            // The PIN is verified with type 101 and asymid 1 and is cached in pin only on success,
            // before signing continues. An empty password ends with an alert and the callback is
            // not called.
            strB.AppendLine("function wisclosed(OrgData,callback) {if(wd.closed){ var ret=window.returnVaule;window.clearInterval(winTimer); if (ret == '' || ret == null || ret == 'undefined') {alert('请输入密码');} else {" +
                "$.ajax({" +
                "url: \"http://127.0.0.1:18455/uk/action\"," +
                "dataType: \"json\"," +
                "async: \"false\"," +
                "type: \"post\"," +
                "data: {type: 101,keySN: epcertinfo.DeviceNum,pin: ret,asymid: 1}," +
                "success: function(data) {if (data.code === 0) {pin = ret;SignDataAsync2(OrgData,callback);} else {ThrowEx('密码输入错误!');}},error: function(error) {console.log('');}})}}}");

            // Type 300 signs with asymid 2 using the cached pin. On code 0 the signature and
            // original data are written to the DS and OrgData fields before callback receives the
            // signature. Any other code produces no callback.
            strB.AppendLine("function SignDataAsync2(OrgData,callback) {try{ $.ajax({" +
                "url: \"http://127.0.0.1:18455/uk/action\"," +
                "dataType: \"json\"," +
                "async: \"false\"," +
                "type: \"post\"," +
                "data: { type: 300,keySN:epcertinfo.DeviceNum,pin:pin,asymid:2,raw:OrgData }," +
                "success: function (res)" +
                "{" +
                "if(res.code===0)" +
                "{ var rtn =res.data;$$('[PID]DS').value=rtn;$$('[PID]OrgData').value=OrgData; callback(rtn);" +
                " }" +
                "}," +
                "error:function(error){" +
                "   console.log('');" +
                "}" +
                "})}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Verification goes to the local agent with type 301 and reports 1 or 0 through
            // callback. On a request error the callback is not called.
            strB.AppendLine("EpCaObj.prototype.VerifyDataAsync = function (OrgData, SingCerInfo, SinInfo,callback) {try{$.ajax({url:\"http://127.0.0.1:18455/uk/action\",dataType:\"json\",async:\"false\",type:\"post\",data:{type:301,cert:SingCerInfo,asymid:2,raw:OrgData,signData:SinInfo},success:function(data){if(data.code===0){callback(1);}else{callback(0);}},error:function(error){console.log(error);}}) }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Refreshes the key first so that epcertinfo.EncCert is current, then encrypts with
            // type 302. callback receives the result, or '' for a nonzero code.
            strB.AppendLine("EpCaObj.prototype.EncryptAsync = function (OrgData,callback) {try{this.qrQueryCert(function () { let query6={type:302,cert:epcertinfo.EncCert,raw:OrgData };console.log('query6===');console.log(query6);$.ajax({url:\"http://127.0.0.1:18455/uk/action\",dataType:\"json\",async:\"false\",type:\"post\",data:query6,success:function(data){if(data.code===0){callback(data.data);}else{callback('');}},error:function(error){console.log(error);}}) });}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            strB.AppendLine("EpCaObj.prototype.DecryptAsync = function (JiaMiData,callback) {this.qrQueryCert(function () {wd = window.open('" + pwdPage + "',null,'height=130,width=230,  Left=300px,Top=20px, menubar=no,titlebar=no,scrollbar=no,toolbar=no, status=no,location=no');   if (wd)   wd.focus(); var args=[];args.push(JiaMiData);args.push(callback); winTimer=window.setInterval(function(){decclosed.apply(this, args);},500);  });}");
            // The decrypted data comes back base64-encoded and is turned back into a UTF-8 string.
            // This request uses the boolean async:false, unlike the string "false" used elsewhere.
            strB.AppendLine("function decclosed(JiaMiData,callback) {if(wd.closed){ var ret=window.returnVaule;window.clearInterval(winTimer); if (ret == '' || ret == null || ret == 'undefined') {alert('请输入密码');} else {let query7={type:303,keySN:epcertinfo.DeviceNum,pin:ret,raw:JiaMiData};console.log('query7===');console.log(query7);$.ajax({url:\"http://127.0.0.1:18455/uk/action\",dataType:\"json\",async:false,type:\"post\",data:query7,success:function(data){if(data.code===0){var rtn=window.SheCaSDK.CryptoJS.enc.Base64.parse(data.data);rtn=window.SheCaSDK.CryptoJS.enc.Utf8.stringify(rtn);callback(rtn);}else{ThrowEx('密码输入错误!');callback('');}},error:function(error){console.log(error);}})}}}");
            // The decoded issuer object is flattened to only its C, O and CN parts.
            strB.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn = this.getCertField(\"Bfjg\");return 'C='+rtn.C+',O='+rtn.O+',CN='+rtn.CN;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // A successful check caches pwd in pin, which SignDataAsync2 then uses, and reports 1.
            // Any nonzero code reports 0.
            strB.AppendLine("EpCaObj.prototype.CheckPin =function(pwd,callback) { try{this.qrQueryCert2(function () {$.ajax({url: \"http://127.0.0.1:18455/uk/action\",dataType: \"json\",async: \"false\",type: \"post\",data: { type:101, keySN:epcertinfo.DeviceNum, pin:pwd, asymid:1 }," +
                "success: function (data)" +
                "{" +
                "if(data.code===0)" +
                "{" +
                "pin =pwd;callback(1);   }else{callback(0);}},error:function(error){console.log('');}}) });}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Unlike GetCertValidDate on the server, this always prefixes '20' to the two-digit
            // year.
            strB.AppendLine("function FomateDate(time) { try{ var rtn = '20'+time.substring(0,2)+'年'+ time.substring(2,4)+'月'+ time.substring(4,6)+'日'+time.substring(6,8)+'时'+time.substring(8,10)+'分';return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Client-side counterparts of InitFunc, GetCertInfo and KS_GetCert. They use the same
            // provider string and call the SecCtrl <object> element directly, so they only work
            // where EpClientObj's markup has loaded that control.
            strB.AppendLine("function InitAl(){ try{ var lRet = $$('SecCtrl').KS_SetProv(\"SKF_SHECA&EsecuKey_KGM_API_sheca.dll\", \"0\", \"C:\\\\CONT?\" );if(lRet == 0){return true;}return false ;}catch(ex){ThrowEx('初始化证书异常!');}}");
            strB.AppendLine("function GetCertInfo(item){ try{  var Ret = $$('SecCtrl').KS_GetCertInfo(signCert,item); if($$('SecCtrl').KS_GetLastErrorCode() != 0){return \"\";} return Ret;}catch(ex){ThrowEx('获取证书信息异常!');}}");
            strB.AppendLine("function GetCert(type){ try{  var Ret = $$('SecCtrl').KS_GetCert(type); if($$('SecCtrl').KS_GetLastErrorCode() != 0){return \"\";} return Ret;}catch(ex){ThrowEx('获取证书信息异常!');}}");

            strB.AppendLine("var url = \"localagent.example\"; var port; var certreq; var isInit = false; ");
            // Probes three consecutive ports, starting at 21345, with synchronous posts and keeps
            // the first one that answers. Once port is set, later calls skip the probing.
            strB.AppendLine("function init(){ if(!port){ var startport = 21345; for(var p = startport; p < startport + 3; p++){ $.ajax({ async: false, url: \"http://localagent.example:\" + p, type: \"post\", contentType: \"application/json\", dateType: \"json\", success: function(result){ port = p; }, error: function(result){ } }); if(port) break; }}}");
            // The synchronous request means the callback has already run when sendReq returns,
            // which the hardware getters rely on.
            strB.AppendLine("function sendReq(body,callback){ $.ajax({ url: \"http://localagent.example:\" + port, type: \"post\", contentType: \"application/json\", dateType: \"text\", async: false, data: JSON.stringify(body), success: function(result){ callback(result); }, error: function(result){}});}");

            strB.AppendLine("var compinfo;");
            strB.AppendLine("function gethardware(){init(); var body = {\"body\":{\"qrinfo\":{\"qrcodetype\":\"GetCompInfo\"}}}; sendReq(body, ciCallback); }");
            strB.AppendLine("function ciCallback(result){ compinfo = JSON.parse(result); }");

            // Each hardware getter queries the agent again and reads one field from the parsed ext
            // object. compinfo is only replaced when the request succeeds.
            strB.AppendLine("EpCaObj.prototype.MacAddress = function(type){ gethardware(); return compinfo.body.qrinfo.ext['macaddress']; }");
            strB.AppendLine("EpCaObj.prototype.IP = function(){ gethardware(); return compinfo.body.qrinfo.ext['ip']; }");
            strB.AppendLine("EpCaObj.prototype.HostName = function(){ gethardware(); return compinfo.body.qrinfo.ext['pcname']; }");
            strB.AppendLine("EpCaObj.prototype.HardID = function(){ gethardware(); return compinfo.body.qrinfo.ext['hdserial']; }");
            
            return strB;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder strB = new StringBuilder();
            // The ids SecCtrl and DJAx are the names the generated script looks up with $$, so
            // they must not change independently of EpClientJS.
            strB.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B6A' width='0' height='0' id='SecCtrl' ></object>");
            strB.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' width='0' height='0' id='DJAx' ></object>");
            return strB;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strB = new StringBuilder();
            // Unlike EpClientJS, this reads HttpContext.Current without a null check, so it throws
            // outside a web request.
            string appPath=System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            strB.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/bootstrap.min.js\"></script>");
            strB.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/browser.min.js\"></script>");
            // jQuery must load before jquery.cookie.js and before any code that uses the generated
            // $.ajax calls.
            strB.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/jquery-3.4.1.min.js\"></script>");
            strB.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/SheCa.min.js\"></script>");
            strB.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/aip_server.js\"></script>");
            strB.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/common.js\"></script>");
            strB.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/nativeAjaxpost.js\"></script>");
            strB.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "UI/jquery.cookie.js\"></script>");
            return strB;
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns 1 when provider setup succeeds and KS_VerifyPin returns "0". It returns 0 when
        /// setup fails or the PIN is rejected, since &amp;&amp; skips the PIN call after a failed
        /// setup, and 2 on any exception.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                if (this.InitFunc()&&SecCtrl.GetType().InvokeMember("KS_VerifyPin", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { strPwd }).ToString().Equals("0")) 
                {
                    return 1;
                }
                return 0;
            }
            catch 
            {
                return 2;
            }
        }

        public override string GetDeviceNum()
        {
            try
            {
                string rst = "";
                if (this.InitFunc())
                {
                    // Asks the freshly initialized control for its device_sn parameter. When
                    // InitFunc fails, rst stays "" and that is returned without logging.
                    rst = SecCtrl.GetType().InvokeMember("KS_GetParam", BindingFlags.InvokeMethod, null, SecCtrl, new object[] { "device_sn" }).ToString();
                }
                return rst;
            }
            catch(Exception e)
            {
                WriteLog(LogLevel.Error,"ZMKGMULCA读取硬件介质号异常：" + e.Message + System.Environment.NewLine + "ZMKGMULCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }
    }
    #endregion
}
