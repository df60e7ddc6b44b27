/*
 * Wraps a COM certificate component behind the NorvoBex.CommonCA overrides, creating it from its
 * CLSID and calling every member late-bound through Type.InvokeMember. CAInit creates the kit
 * object (certKit) and sets its DllName, and CertInit then asks that kit for a controller
 * (safeCtrler), which SignData and the expiry check use. Certificate queries and session-key
 * encryption and decryption each fetch a fresh certificate object from certKit with GetCert.
 * CAInit must therefore run before the other methods, or they fail inside their try blocks.
 * Exceptions are caught per method, written to ShowLog with message and stack, and turned into 0,
 * "" or "0".
 */
using System;
using EpSignature;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Web;
using System.Security.Cryptography;

namespace CaProviders
{
	internal class HebcaCertProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Kit object created by CAInit, CheckUserPin or GetDeviceNum, whichever ran last; null
		/// before any of them and after CAClose.
		/// </summary>
		object certKit;
		/// <summary>
		/// Controller obtained from certKit by CertInit; SignData and CheckExpiredLogin depend on
		/// it, so it is null until CertInit succeeds.
		/// </summary>
		object safeCtrler;
		string[] progIds;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public HebcaCertProvider()
		{
			// The same two-element array instance is handed out by every GetProgID call, so a
			// caller that writes into it changes what later calls see.
			progIds = new string[] { "", "" };
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Fixed value that does not depend on whether CAInit or CertInit has run.
			return 66;
		} 
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int flag)
		{
			try
			{
				// If the CLSID is not registered, Activator.CreateInstance throws a COMException,
				// which the catch logs before returning 0.
				Type t = Type.GetTypeFromCLSID(new Guid("3B5705BE-BEEB-49CA-8F1E-CC2556DBDC27"));
				certKit = Activator.CreateInstance(t);
                // DllName is set before any other call on the kit; CheckUserPin and GetDeviceNum
                // set the same name after recreating it.
                t.InvokeMember("DllName", System.Reflection.BindingFlags.SetProperty, null, certKit, new object[] { "Skf_Interface_CSP1.dll" });
				return 1;
			}
			catch (System.Exception ex)
			{
                ShowLog("PSC 组件初始化失败，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
				return 0;
            }

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void CheckExpiredLogin()
		{
			try
			{
				// The m_IfExpired property is read and converted to bool, and OpenLogin is invoked
				// only when it is true; errors are logged and swallowed, so CertInit still reports
				// 1.
				if (Convert.ToBoolean(safeCtrler.GetType().InvokeMember("m_IfExpired", System.Reflection.BindingFlags.GetProperty, null, safeCtrler, new object[] { })))
				{
                    safeCtrler.GetType().InvokeMember("OpenLogin", System.Reflection.BindingFlags.InvokeMethod, null, safeCtrler, new object[] { });
				}
			}
			catch (System.Exception ex) 
			{
                ShowLog("证书签发服务站APC请求匹配证书错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only the references are dropped; afterwards certificate, signing and key methods
			// fail into their catch blocks until CAInit and CertInit run again, while CheckUserPin
			// and GetDeviceNum recreate certKit themselves.
			safeCtrler = null;
			certKit = null;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int flag, string param1, string param2)
		{
		    try
			{
                // Needs certKit from CAInit: with certKit null this throws NullReferenceException
                // and returns 0. Each call replaces any earlier controller.
                safeCtrler = certKit.GetType().InvokeMember("CreateSafeCtrler", System.Reflection.BindingFlags.InvokeMethod, null, certKit, new object[] { });               
				// When a file exists at StartupPath with the file name appended, the expiry check
				// is skipped; otherwise CheckExpiredLogin may open the login. Both paths return 1
				// once the controller exists.
				if(System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "WS1SG03.ini"))
                {
					return 1;
				}

				CheckExpiredLogin();


				return 1;
			}
			catch (System.Exception ex)
			{
                ShowLog("PSC 初始化 EPass 组件对象错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
				return 0;
            }
		}

		/// <summary>
		/// 得到证书序列号。
		/// </summary>
		/// <returns>证书序列号，失败时返回空字符串。</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
            try
            {
                // GetCert is called with index 0, the same pattern every certificate query here
                // uses; a null result makes the following call throw, which the catch turns into
                // "".
                object cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, new object[] { 0 });
                return cert.GetType().InvokeMember("GetSerialNumber", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { }).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("证书序列号匹配错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
            try
            {
                object cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, new object[] { 0 });

				// Returns whatever the component gives for property index 0, converted with
				// ToString.
				return cert.GetType().InvokeMember("GetProperty", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { 0 }).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("获取证书持有者单位名称错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
		}

		/// <summary>
		/// 获得当前校验的证书的有效期。
		/// </summary>
		/// <returns> 返回当前校验的证书的有效期。</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
            try
            {
                object cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, new object[] { 0 });
                // GetValidNotAfter is read as a property (GetProperty binding), not invoked as a
                // method, so only the end of the validity period comes back, in the component's
                // own string form.
                return cert.GetType().InvokeMember("GetValidNotAfter", System.Reflection.BindingFlags.GetProperty, null, cert, new object[] { }).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("获取证书有效期错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field)
		{
            try
            {
                object cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, new object[] { 0 });
                // Returns the whole subject DN string produced by GetSubjectDN.
                return cert.GetType().InvokeMember("GetSubjectDN", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { }).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("获取证书 DN 错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
            try
            {
                object cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, new object[] { 0 });
                // Export output of certificate 0; GetCertEncrypt performs the identical call
                // sequence and so returns the same string.
                return cert.GetType().InvokeMember("Export", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { }).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("获取证书信息错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
		}

		/// <summary>
		/// 使用证书对摘要值进行签名操作
		/// </summary>
		/// <param name="data">摘要值，不能为空（NULL）</param>
		/// <param name="hashType"> 摘要类型，目前只支持 1 </param>
		/// <returns>如果成功，则返回签名结果数据；如果失败，则返回空字符串。</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignData(string data, short hashType)
		{
            try
            {
                // Uses the controller from CertInit, so a call before CertInit logs and returns
                // "". The component receives the constant 1 as hash type, the only value the
                // summary allows.
                return safeCtrler.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, safeCtrler, new object[] { data, 1 }).ToString();
            }
            catch (System.Exception ex)
            {
                // The digest input is appended to the log after the stack trace, so failed
                // signings can be matched to their input.
                ShowLog("获取签名值错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace + "" + data);
                return "";
            }
		}

		/// <summary>
        /// 验证摘要值的签名数据。
		/// </summary>
		/// <param name="data">摘要值，不能为空 ( NULL )。</param>
        /// <param name="signature">签名结果数据</param>
        /// <param name="cert">证书数据</param>
        /// <param name="signatureLength">签名数据长度</param>
        /// <param name="certData">证书数据缓冲区</param>
        /// <param name="certLength">缓冲区长度</param>
        /// <param name="certType">缓冲区类型</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signature, string cert, short signatureLength, string certData, short certLength, short certType)
		{
			try
			{

				// A fresh controller is created for each call instead of reusing safeCtrler, so
				// verification needs only CAInit, not CertInit.
				object ctrler = certKit.GetType().InvokeMember("CreateSafeCtrler", System.Reflection.BindingFlags.InvokeMethod, null, certKit, new object[] { });
                // The component reports a bad signature only by throwing: a normal return yields
                // "1" and any exception yields "0".
                ctrler.GetType().InvokeMember("VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, ctrler, new object[] { data, cert, 1 });
                return "1";

			}
			catch (System.Exception ex)
			{
                ShowLog("校验签名错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace + "" + data + Environment.NewLine + signature + Environment.NewLine + cert);
				return "0";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string signature, string cert)
		{

			try
			{
				// The data is encoded as ASCII before the server check, so any non-ASCII character
				// reaches the verifier as '?'. A VerifyCertSign result of 0 maps to "0" and any
				// other value to "1".
				if (SvsManager.VerifyCertSign(System.Text.Encoding.ASCII.GetBytes(data), signature, cert) == 0)
				{
					return "0";
				}
                return "1";
            }
			catch (System.Exception e)
			{
                // Logged through WriteLog at Error level instead of ShowLog.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "服务器证书验证签名出错了......." + e.Message + Environment.NewLine + "Stack:" + e.StackTrace);
                return "1";
			}
		}
		 
		/// <summary>
		/// 获取当前签名证书的加密证书数据。
		/// </summary>
		/// <returns> 证书数据。</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
                // Same GetCert(0) and Export sequence as GetCertConext.
                object cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, new object[] { 0 });
                
				return cert.GetType().InvokeMember("Export", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { }).ToString();
            }
			catch (System.Exception ex)
			{
                ShowLog("获取签名证书的公钥错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
			}
		}

		/// <summary> 
		/// 得到加密获取的密钥对。
		/// </summary>
		/// <param name="sessionKey">密钥数据（应用服务器自动生成或计算获得）。</param>
        /// <param name="certFile">用于加密的公钥证书文件路径</param>
        /// <returns>返回加密后的密钥，返回空字符串（""）为失败。</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sessionKey, string certFile)
		{
            // With an existing file, its PEM text is loaded into a certificate object; otherwise
            // the current certificate is exported and loaded back. Example: file text "-----BEGIN
            // CERTIFICATE-----\r\nAAAA\r\nBBBB\r\n-----END CERTIFICATE-----" becomes "AAAABBBB"
            // after the markers, CR and LF are stripped.
            if (System.IO.File.Exists(certFile))
            {
                ShowLog("文件存在");
                try
                {
					var certText = System.IO.File.ReadAllText(certFile).Replace("-----BEGIN CERTIFICATE-----","").Replace("-----END CERTIFICATE-----","");
					certText = certText.Replace("\r","");
					certText = certText.Replace("\n","");
					var cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, null);
					// SetCertBase64Content replaces the certificate object's content with the
					// stripped text, so GetEncryptSessionKey encrypts sessionKey for the
					// certificate from the file.
					cert.GetType().InvokeMember("SetCertBase64Content", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] {certText});
                    // sessionKey is passed together with the constant 0, and the component's
                    // result is returned through ToString.
                    return cert.GetType().InvokeMember("GetEncryptSessionKey", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { sessionKey, 0 }).ToString();
                }
                catch (System.Exception e)
                {
                    ShowLog("加密sk报错啦" + e.Message + Environment.NewLine + "Stack:" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("文件不存在");
                try
                {
                    // Exports the current certificate, then loads that text into a second object
                    // from GetCert, so the session key is encrypted for the device's own
                    // certificate.
                    object exported = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, null);
                    exported = exported.GetType().InvokeMember("Export", System.Reflection.BindingFlags.InvokeMethod, null, exported, null);
					object cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, null);
                    cert.GetType().InvokeMember("SetCertBase64Content", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { exported.ToString() });
                    return cert.GetType().InvokeMember("GetEncryptSessionKey", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { sessionKey, 0 }).ToString();
                }
                catch (System.Exception e)
                {
                    ShowLog("加密sk报错啦" + e.Message + Environment.NewLine + "Stack:" + e.StackTrace);
                    return "";
                }
            }
		}

		/// <summary>
		/// 解密获取的密钥对。
		/// </summary>
		/// <param name="encryptedKey">要解密的密钥对。</param>
		/// <returns>返回解密后的密钥，返回空字符串为失败。</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
            try
            {
                var cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, null);
				
                // Decryption goes through a certificate object from the kit, so it needs CAInit;
                // any failure returns "".
                return cert.GetType().InvokeMember("GetDecryptSessionKey", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { encryptedKey }).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("解密SK错误:=" + ex.Message + "\r\n" + "\r\n" + "Stack:" + ex.StackTrace);
                return "";
            }
		}

        /// <summary>
        /// 网页js中签名算法调用客户端签名接口
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds a VBScript block for the web page. The DLL name comes from the HBDllName app
            // setting and falls back to the same name CAInit uses when the setting is missing or
            // empty.
            StringBuilder sb = new StringBuilder();
            string dllName = System.Configuration.ConfigurationManager.AppSettings["HBDllName"];
            if (string.IsNullOrEmpty(dllName))
            {
                dllName = "Skf_Interface_CSP1.dll";
            }

            sb.AppendLine("	  <script type=\"text/vbscript\">");
            sb.AppendLine("" + dllName + "");
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendLine("");
            sb.AppendLine("");
            // EpPluginSign signs in the browser by calling SignData(input,1) on realCertobj when
            // that is an object, the same hash-type constant SignData uses here. An empty result
            // is reported through hb_Diagnostics with Err.description.
            sb.AppendLine("	    Function EpPluginSign(input)\r\n" +
                "            hb_Diagnostics \"开始签名，签名摘要为:\" & input\r\n" +
                "            If IsObject(realCertobj) = True then\r\n" +
                "        		hb_DoSign=realCertobj.SignData(input,1)\r\n" +
                "    			if hb_DoSign=\"\" then\r\n" +
                "					hb_Diagnostics Err.description\r\n" +
                "				else\r\n" +
                "                	EpPluginSign = hb_DoSign\r\n" +
                "            	end if\r\n" +
                "        	else \r\n" +
                "                EpPluginSign = N\r\n" +
                "    			hb_Diagnostics Err.description\r\n" +
                "        	end if\r\n" +
                "            hb_Diagnostics \"签名成功，签名值为:\" & EpPluginSign\r\n" +
                "     End Function");
            sb.AppendLine("" + dllName + "");
            sb.AppendLine("" + dllName + "");
            sb.AppendLine("" + dllName + "");
            sb.AppendLine("" + dllName + "");
            sb.AppendLine("        '******************河北CA签名验章系统vbs实现开始*//");
            sb.AppendLine("    </script>");
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Three zero-size iframes with empty src and ids hb1 to hb3; they are returned as
            // markup only.
            sb.AppendLine("    <iframe id=\"hb1\" src=\"\" width=\"0\" height=\"0\"></iframe>");
            sb.AppendLine("    <iframe id=\"hb2\" src=\"\" width=\"0\" height=\"0\"></iframe>");
            sb.AppendLine("    <iframe id=\"hb3\" src=\"\" width=\"0\" height=\"0\"></iframe>");
            return sb;
        }

        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so a caller appending it adds nothing to the page.
            StringBuilder sb = new StringBuilder();
            
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Empty string returned unconditionally.
            return "";
        }

		/// <summary>
		/// 获取证书类型
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			// Fixed display name, independent of any component state.
			return "河北CA";
		}

			/// <summary>
		/// 校验口令
		/// </summary>
		/// <param name="pin"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			try
			{
				// Recreates certKit exactly as CAInit does, replacing any kit already in use, then
				// calls SetPin on certificate 0.
				Type t = Type.GetTypeFromCLSID(new Guid("3B5705BE-BEEB-49CA-8F1E-CC2556DBDC27"));
				certKit = Activator.CreateInstance(t);
                t.InvokeMember("DllName", System.Reflection.BindingFlags.SetProperty, null, certKit, new object[] { "Skf_Interface_CSP1.dll" });
				object cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, new object[] { 0 });
				cert.GetType().InvokeMember("SetPin", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { pin });
		
				// Returns 1 whenever SetPin does not throw, so a rejected PIN only yields 0 if the
				// component raises an exception for it.
				return 1;

			}
			catch (System.Exception ex)
			{
                ShowLog("校验印章口令错误，" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
				return 0;
            
			}

		}


        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType() {
            // Constant 1 returned regardless of the certificate present.
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo() {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // A new dictionary is built on every call, so a caller may modify it without affecting
            // later results.
            dic["C"] = "CN";
            dic["O"] = "hebca";
            dic["Validity"] = "6个月";
            return dic;
        }

        #region 获取网证设备序列号
        /// <summary>
        /// 获取网证设备序列号
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // Like CheckUserPin, this recreates certKit, replacing the kit other methods use,
                // so it also works before CAInit.
                Type t = Type.GetTypeFromCLSID(new Guid("3B5705BE-BEEB-49CA-8F1E-CC2556DBDC27"));
                certKit = Activator.CreateInstance(t);
                t.InvokeMember("DllName", System.Reflection.BindingFlags.SetProperty, null, certKit, new object[] { "Skf_Interface_CSP1.dll" });
                object cert = certKit.GetType().InvokeMember("GetCert", System.Reflection.BindingFlags.InvokeMethod, null, certKit, new object[] { 0 });

                // Reads the same GetSerialNumber value that GetCertSN returns, taken from
                // certificate index 0.
                object serialNumber = cert.GetType().InvokeMember("GetSerialNumber", System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[] { });

                // A null from the COM call is turned into "" here instead of failing in ToString.
                if (serialNumber == null) {
                    return "";
                }
                return serialNumber.ToString();


            }
            catch(Exception ex)
            {
                ShowLog("获取证书序列号错误" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";

            }
        }
        #endregion


    }
}
