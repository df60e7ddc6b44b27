/*
 * Wraps a COM certificate component, created from a CLSID and driven only through late-bound
 * InvokeMember calls, behind the NorvoBex.CommonCA contract. CAInit must run first, because every
 * member that touches certObject needs the instance it creates. CertInit then logs in once and
 * caches the signing-certificate value, device info and envelope info in fields that later calls
 * reuse or refresh. The certificate getters call GetSignCertInfo with different selector strings,
 * while signing, verification and SM4 key handling call their own COM methods. Most failures are
 * caught, written through ShowLog with a numbered tag and the stack trace, and turned into 0, 2,
 * an empty string or a fixed mismatch message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace CertificateBridge18 {
    internal class CertificateProvider13 : NorvoBex.CommonCA {
		
		/// <summary>
		/// GetProgID returns this array itself, so callers receive the same two-element instance
		/// each time.
		/// </summary>
		string[] DeviceId = new string[] { "", "" };
		
		/// <summary>
		/// Holds the COM instance from CAInit until CAClose clears it. Every member that calls into
		/// it does so inside a try block, so a call before CAInit ends in that member's catch path
		/// and its failure value.
		/// </summary>
		object certObject;
				
		//判断是否已经登录
		bool isLogin = false;
		
		//证书签名值
		string certBase64Sign = "";
		
		/// <summary>
		/// Filled by CertInit only while it is empty, overwritten by GetEncryptSK and GetDecryptSK,
		/// and reset by CAClose so the next CertInit reads it again.
		/// </summary>
		string deviceInfo = "";		
		
		/// <summary>
		/// Envelope info for selector "3". CertInit sets it, and GetDecryptSK refreshes it before
		/// passing it to SM4DecryptData as the second argument.
		/// </summary>
		string srcData = "";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType() {
            return 199;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID() {
           return DeviceId;
        }

        /// <summary>
        /// Creates the COM instance from the CLSID string and returns 1 on success. Any exception
        /// while building the Guid, resolving the type or creating the instance is logged and
        /// returns 0, leaving certObject unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int objType) {
			try {
				Type certObjectType = Type.GetTypeFromCLSID(new Guid("52202()58{7()A-507A7()725E5A67CF8A"));
				certObject = Activator.CreateInstance(certObjectType);
				return 1;
			} catch (Exception ex) {	
				ShowLog("东方通115-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
				return 0;
			}
        }

        /// <summary>
        /// Drops the COM reference and resets the login flag and device info, so the next CertInit
        /// after a new CAInit logs in again. certBase64Sign and srcData keep their last values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose() {
			certObject = null;
			isLogin = false;
			deviceInfo = "";
        }

        /// <summary>
        /// Steps run in this order: InitCert, Login only if not yet logged in, cache the selector
        /// "3" sign info, fetch device info only when it is empty, then read the envelope info.
        /// timeout, password and configName are not used. The result reflects only isLogin, so it
        /// is 1 if this or an earlier call logged in. An exception returns 0 but keeps any isLogin
        /// value already set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int timeout, string password, string configName) {
            try {	
				certObject.GetType().InvokeMember("InitCert", BindingFlags.InvokeMethod, null, certObject, new object[] { "1" });
				
				if(!isLogin)
				{
					// Login's return value goes through Convert.ToBoolean. A false result leaves
					// isLogin false, so the next CertInit or SignData tries again.
					isLogin = Convert.ToBoolean(certObject.GetType().InvokeMember("Login", BindingFlags.InvokeMethod, null, certObject, new object[] { "", "", "" }));
				} 
				certBase64Sign = certObject.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "3" }).ToString();
				if(String.IsNullOrEmpty(deviceInfo))
				{
					deviceInfo = certObject.GetType().InvokeMember("GetDeviceInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "", "", "" }).ToString();
				} 
				srcData = certObject.GetType().InvokeMember("GetEnvelopeCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "3" }).ToString();
				return isLogin ? 1 : 0;
            } catch (Exception ex) {			
				ShowLog("东方通160-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads selector "2" and maps an empty result to "". A null result makes ToString throw,
        /// which the catch turns into "" as well.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN() {
            try {				
				object mess = certObject.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "2" });
				if(!String.IsNullOrEmpty(mess.ToString())) {
					return mess.ToString();
				}
				else {
					return "";
				}		
            } catch (Exception ex) {
				ShowLog("东方通174-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads selector "4" and keeps the text between the first '@' and the next '|'. For
        /// example, "x@Unit A|y" yields "Unit A". Text with no '@' makes the [1] index throw, so
        /// the method logs and returns "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName() {
            try {
				return certObject.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "4" }).ToString().Split('@')[1].Split('|')[0].ToString();
            } catch (Exception ex) {
				ShowLog("东方通185-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the selector "6" value exactly as the component gives it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate() {
            try {
				return certObject.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "6" }).ToString();
            } catch (Exception ex) {
				ShowLog("东方通195-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// cerBase64 is ignored, so the result always comes from the current device certificate
        /// through selector "1".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string cerBase64) {
            try {
				return certObject.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "1" }).ToString();
			} catch (Exception ex) {
				ShowLog("东方通206-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
				return "";
			}
        }

        /// <summary>
        /// Returns the selector "5" sign info unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext() {
			try {
				return certObject.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "5" }).ToString();
			} catch (Exception ex) {
				ShowLog("东方通217-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
				return "";
			}
        }

        /// <summary>
        /// Logs in first if needed, then calls SignPKCS7 with InData, "3" and true; ShowPwd is not
        /// used. Signing is attempted even when Login returns false. A failure logs InData with the
        /// exception and returns "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string InData, short ShowPwd) {
            try {
				if(!isLogin)
				{
					isLogin = Convert.ToBoolean(certObject.GetType().InvokeMember("Login", BindingFlags.InvokeMethod, null, certObject, new object[] { "", "", "" }));
				} 
							
				return certObject.GetType().InvokeMember("SignPKCS7", BindingFlags.InvokeMethod, null, certObject, new object[] { InData, "3", true }).ToString();
            } catch (Exception ex) {				
				ShowLog("东方通236-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace + " " + "InData: " + InData);
                return "";
            }
        }

        /// <summary>
        /// The key algorithm comes from a certificate built from the UTF-8 bytes of signValue. Only
        /// certBase64 and the algorithm name reach VerifyPKCS7Data. A true result gives "ok", while
        /// a false result or any exception gives the mismatch message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string signValue, string certBase64, short dataType, string ConText, short SignType, short Alom) {
			try {
				System.Security.Cryptography.X509Certificates.X509Certificate2 cert1 = new System.Security.Cryptography.X509Certificates.X509Certificate2();
                byte[] by = System.Text.Encoding.UTF8.GetBytes(signValue);
				cert1.Import(by); 
				cert1.GetKeyAlgorithm();
                string algorihtmOID = cert1.GetKeyAlgorithm(); 
                // The SM2 OID maps to "SM2", and every other OID maps to "RSA".
                if(algorihtmOID == "1.2.156.10197.1.301")  //表示SM2
				{
					algorihtmOID = "SM2";
				} else {
					algorihtmOID = "RSA";
				} 
				if(Convert.ToBoolean(certObject.GetType().InvokeMember("VerifyPKCS7Data", BindingFlags.InvokeMethod, null, certObject, new object[] { certBase64, algorihtmOID }))) {
					return "ok";
				} else {
					return "签名值与验证签名值不一致";
				}		
			} catch (Exception ex) {
				ShowLog("东方通260-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace + " " + "data: " + data + "signValue: " + signValue + " " + "certBase64: "  + certBase64);
				return "签名值与验证签名值不一致";
			}            
        }
		
		/// <summary>
		/// Always returns the mismatch message, so server-side verification never reports success
		/// through this provider.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string signValue, string ConText) {
            return "签名值与验证签名值不一致";
        }

        /// <summary>
        /// Returns the envelope-certificate info for selector "5".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt() {
			try {
				return certObject.GetType().InvokeMember("GetEnvelopeCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "5" }).ToString();
			} catch (Exception ex) {
                ShowLog("东方通275-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Takes one of two paths, depending on whether skpath names an existing file. With a file,
        /// it strips the PEM text to bare base64, finds SM2 or RSA as DataVerify does and calls
        /// EnvelopeEncrypt. Without a file, it refreshes device info. Both paths then SM4-encrypt
        /// InData with a fixed string-table value and return that result, or "" on failure.
        /// File.ReadAllText sits outside the try block, so its exceptions reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string InData, string skpath) {
			string certEncBase64;
			byte[] certByte;
			string algorihtmOID;
			string m_EncSM4Key;
			if (File.Exists(skpath)) {
                ShowLog("存在文件");
                // The header and footer markers are removed first, then CR and LF. For example,
                // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nQQ==\r\n-----END CERTIFICATE-----"
                // becomes "MIIBQQ==".
                certEncBase64 = File.ReadAllText(skpath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
				//替换BEGIN和END
                certEncBase64 = certEncBase64.Replace("\r", "");
                certEncBase64 = certEncBase64.Replace("\n", "");
				try {   
					System.Security.Cryptography.X509Certificates.X509Certificate2 cert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2();
					certByte = System.Text.Encoding.UTF8.GetBytes(certEncBase64);        
					cert2.Import(certByte);         
					cert2.GetKeyAlgorithm();                  
					algorihtmOID = cert2.GetKeyAlgorithm(); 
					if(algorihtmOID == "1.2.156.10197.1.301")  //表示SM2
					{
						algorihtmOID = "SM2";
					} else {
						algorihtmOID = "RSA";
					} 
					// The EnvelopeEncrypt result replaces deviceInfo, the same field that CertInit
					// fills from GetDeviceInfo.
					deviceInfo = certObject.GetType().InvokeMember("EnvelopeEncrypt", BindingFlags.InvokeMethod, null, certObject, new object[] { certEncBase64, algorihtmOID }).ToString();
					m_EncSM4Key = certObject.GetType().InvokeMember("SM4EncryptData", BindingFlags.InvokeMethod, null, certObject, new object[] { InData, StringTable.StringTable.GetString2(95072) }).ToString();
				} catch (Exception ex) {     
					ShowLog("东方通314-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);						
					m_EncSM4Key = "";
				}
			} else {
                ShowLog("不存在文件");
				try {
					deviceInfo = certObject.GetType().InvokeMember("GetDeviceInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "", "", "" }).ToString();
					m_EncSM4Key = certObject.GetType().InvokeMember("SM4EncryptData", BindingFlags.InvokeMethod, null, certObject, new object[] { InData, StringTable.StringTable.GetString2(95072) }).ToString();
				} catch (Exception ex) {	
					ShowLog("东方通325-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
					m_EncSM4Key = "";
				}
			}
			return m_EncSM4Key;
        }

        /// <summary>
        /// Refreshes device info and then srcData before decrypting. This order means
        /// SM4DecryptData always gets the current envelope info as its second argument rather than
        /// a value cached by CertInit. Any failure logs and returns "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string InData) {
				try { 
					deviceInfo = certObject.GetType().InvokeMember("GetDeviceInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "", "", "" }).ToString();
					srcData = certObject.GetType().InvokeMember("GetEnvelopeCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "3" }).ToString(); 
					return certObject.GetType().InvokeMember("SM4DecryptData", BindingFlags.InvokeMethod, null, certObject, new object[] { InData, srcData }).ToString();
				} catch (Exception ex) {
					ShowLog("东方通358-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);						                              
					return "";
				}
        }

        /// <summary>
        /// Builds the client script from string-table lines, inserting the TrustedKey app setting
        /// twice between fixed fragments. If the setting is missing, value is null and each
        /// concatenation simply inserts nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS() {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(2298284));
            string value = System.Configuration.ConfigurationManager.AppSettings["TrustedKey"];
            script.AppendLine(StringTable.StringTable.GetString2(1553086));
            script.AppendLine(StringTable.StringTable.GetString2(1553456));
            script.AppendLine(StringTable.StringTable.GetString2(2298474));
            script.AppendLine(StringTable.StringTable.GetString2(96216));
            script.AppendLine(StringTable.StringTable.GetString2(2298748));
            script.AppendLine(StringTable.StringTable.GetString2(97148));
            script.AppendLine(StringTable.StringTable.GetString2(1430446));
            script.AppendLine(StringTable.StringTable.GetString2(349376) + value + StringTable.StringTable.GetString2(1949978));
            script.AppendLine(StringTable.StringTable.GetString2(1554224));
            script.AppendLine(StringTable.StringTable.GetString2(1358264) + value + StringTable.StringTable.GetString2(1950396));
            script.AppendLine(StringTable.StringTable.GetString2(98936));
            script.AppendLine(StringTable.StringTable.GetString2(99612));
            script.AppendLine(StringTable.StringTable.GetString2(2299252));
            script.AppendLine(StringTable.StringTable.GetString2(101508));
            script.AppendLine(StringTable.StringTable.GetString2(2299832));
            script.AppendLine(StringTable.StringTable.GetString2(102236));
            script.AppendLine(StringTable.StringTable.GetString2(1555308));
            return script;
        }

        /// <summary>
        /// Emits a param element with an empty value followed by the end marker comment that closes
        /// the client block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj() {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            script.AppendLine("<param name=\"TokenCode\" value=\"\">");
            script.AppendLine("<!--{end}EPOINTCAGETCERTINFO-->");
            return script;
        }

        /// <summary>
        /// No control name is supplied, and EpClientJS4JS below likewise returns an empty builder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName() {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS() {
            return new System.Text.StringBuilder();
        }

        /// <summary>
        /// Fixed provider display name, the same label used in every log tag in this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType() {
            return "东方通";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptDataOnServer(string aaData) {
            return "";
        }

        /// <summary>
        /// Reports that no root-certificate check is needed for this provider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck() {
            return false;
        }

        /// <summary>
        /// The ActiveX control is added to a new Form between BeginInit and EndInit so it finishes
        /// initializing with a parent before use. The control's result 1 maps to 1, and any other
        /// value maps to 0. An exception returns 2, which lets callers tell a wrong PIN apart from
        /// a failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string Pin) { 
            try {
                AxIWEBOALib.AxDocEdit axDocEditApp = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEditApp)).BeginInit();
                frm.Controls.Add(axDocEditApp);
                ((System.ComponentModel.ISupportInitialize)(axDocEditApp)).EndInit();
				if (axDocEditApp.CheckUserPin(4, Pin, "")==1) {
					return 1;
				} else {
					return 0;
				}
			} catch (Exception ex) {				
				ShowLog("东方通496-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
				return 2;
			}
		}

        /// <summary>
        /// Hosts the control in a form the same way and reads the serial with argument 4, mapping
        /// null to "". The finally block closes the form and disposes the control on both the
        /// success path and the exception path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum() {
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			System.Windows.Forms.Form frm = null;
			try {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
				frm = new System.Windows.Forms.Form();				
				frm.Controls.Add(axOcxToChen);
				((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
				
				string DeviceNumber = axOcxToChen.ReadSerial(4);
				axOcxToChen.Dispose();
				if(DeviceNumber == null)
				{
					DeviceNumber = "";
				} 
				return DeviceNumber;
			} catch (Exception ex) {					
                ShowLog("东方通530-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
				return "";
			} finally {
                if (frm != null)
                {
                    frm.Close();
                }
                if (axOcxToChen != null)
                {
                    axOcxToChen.Dispose();
                }
			}
        }

        /// <summary>
        /// Works like GetDeviceNum, but first registers LicCon through XSAddAboutLicense before
        /// reading the serial. Null maps to "", and an exception is logged and returns "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string LicCon) {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null; 
			try {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
				System.Windows.Forms.Form frm = new System.Windows.Forms.Form();					
				frm.Controls.Add(axOcxToChen);
				((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
				axOcxToChen.XSAddAboutLicense(LicCon);
				
				string DeviceNumber = axOcxToChen.ReadSerial(4);
				axOcxToChen.Dispose();
				if(DeviceNumber == null)
				{
					DeviceNumber = "";
				} 
				return DeviceNumber;
			} catch (Exception ex) {			
				ShowLog("东方通530-----------" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
				return "";
			}
        }

        /// <summary>
        /// Always returns "ok".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert() {
			try {
				return "ok";
			} catch (System.Exception) {
                return "签名值与验证签名值不一致";
            }
        }

        /// <summary>
        /// Fixed certificate type code reported to callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType() {
            return 1;
        }

        /// <summary>
        /// Returns a new dictionary on each call with three fixed entries, so callers may change it
        /// without affecting later calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo() {
            return new Dictionary<string, string>()
            {
                {"CertThumbprint", "-5198-2()-41;-53()3-793137"},
                {"Subject", "GxXVqFsyPWky"},
                {"UserPass",""}
            };
        }
    }
}
