/*
 * Wraps a COM signing component for a USB key behind the NorvoBex.CommonCA interface, so the host
 * can read certificate details, sign, verify and wrap symmetric keys through it. CAInit creates
 * the COM object once and keeps it in signObject. Every device method then reaches it through
 * late-bound InvokeMember calls, running InitDevice with the stored device name, type and config
 * before its own call. Each method catches its own failures, logs them, and returns an empty
 * string, "400" or a numeric code. CheckUserPin and GetDeviceNum can create a temporary instance
 * but put the prior signObject back when done, and the class also builds client-side script text
 * for the hosting web page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NorvoBex;
using CaContracts;

namespace CertAgent
{
    class CertAgentClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM object created by CAInit. It is null before init and after CAClose, and
        /// then device methods fail inside their try blocks and return their error value.
        /// </summary>
        private object signObject;
        /// <summary>
        /// Two ProgIDs, filled from the string table in the constructor and handed out by
        /// GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Device name, type and config are passed as the three InitDevice arguments before every
        /// device call in this class.
        /// </summary>
        private string deviceName;
        private string deviceConfig;
        private int deviceType;
        /// <summary>
        /// Subkey path under HKEY_CURRENT_USER where ReadRegistrySecret looks up stored PIN values;
        /// set in the static constructor.
        /// </summary>
        public static string registrySubKey;
        #region NorvoBex.CABase 成员定义
        
        /// <summary>
        /// 获取设备类型标识
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            //# 注册标识号
            return 205;
        }

        /// <summary>
        /// 获取版本标识
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the array itself, so a caller that changes an element changes what later
            // calls see.
            return progIds;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="preSlotId"></param>
        /// <returns></returns>
        public override int CAInit(int preSlotId)
        {
            try
            {
                // The CLSID lookup runs on every call, but an instance is created only when none
                // exists yet, so repeated init keeps the same COM object.
                Type comType = Type.GetTypeFromCLSID(new Guid("EC159AB2-A3FE-4879-A715-821FC311C0E3"));
                if (signObject == null)
                {
                    signObject = Activator.CreateInstance(comType);
                }

                // 1 tells the host the component is ready; the catch returns 0 when it could not
                // be created.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("组件加载出错:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference; device calls fail until CAInit runs again.
            signObject = null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="p_cert"></param>
        /// <param name="iVerify"></param>
        /// <param name="sContainerName"></param>
        /// <returns></returns>
        public override int CertInit(int p_cert, string iVerify, string sContainerName)
        {
            try
            {
                // No per-certificate setup happens here; each device operation runs InitDevice
                // itself.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("初始化证书失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="lType"></param>
        /// <returns></returns>
        private string GetUserCert(int lType)
        {
            // InitDevice runs before the certificate read. The getUserCert result is converted
            // with ToString, which throws on a null reply, and the caller's catch handles that.
            signObject.GetType().InvokeMember("InitDevice", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { deviceName, deviceType, deviceConfig });
            return signObject.GetType().InvokeMember("getUserCert", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { lType }).ToString();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="certB64"></param>
        /// <param name="propertyIndex"></param>
        /// <returns></returns>
        private string ReadCertDetail(string certB64, int propertyIndex)
        {
            // Runs InitDevice again, then asks GetCertInfoSM1 for one numbered property of the
            // given base64 certificate; each caller picks the index.
            signObject.GetType().InvokeMember("InitDevice", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { deviceName, deviceType, deviceConfig });
            return signObject.GetType().InvokeMember("GetCertInfoSM1", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { certB64, propertyIndex }).ToString();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Type 2 is the certificate type read by every detail method and by GetCertConext;
                // only the encryption methods use type 1.
                object cert = GetUserCert(2);
                // This is the only detail method that checks for an empty certificate, returning
                // "" without a second COM call.
                if (cert.ToString() != "")
                {
                    return ReadCertDetail(cert.ToString(), 2);
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("获取证书序列号失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                object cert = GetUserCert(2);
                // Index 17 is requested with no empty-certificate check, so an empty cert goes
                // straight to GetCertInfoSM1.
                return ReadCertDetail(cert.ToString(), 17);
            }
            catch (Exception ex)
            {
                ShowLog("获取证书拥有者单位失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                object cert = GetUserCert(2);
                //正常的格式为<Y><Z> YY年MM月DD日hh时mm分ss秒>z     <"Z">   <协调世界时(GMT)>
                string sTmp = ReadCertDetail(cert.ToString(), 12).Substring(0, 6);
                // The first six characters of property 12 are read as yyMMdd and prefixed with
                // "20", so "yyMMdd…" becomes "20yyMMdd" and then "20yy-MM-dd". The century is
                // fixed, and a reply shorter than six characters makes Substring throw, so the
                // method returns "".
                string sTmp1 = "20" + sTmp;
                return sTmp1.Substring(0, 4) + "-" + sTmp1.Substring(4, 2) + "-" + sTmp1.Substring(6, 2);
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效期失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        public override string GetCertDN(string cert)
        {
            try
            {
                object userCert = GetUserCert(2);
                // Reads property 20 of the key's own type-2 certificate, not of a certificate
                // passed in.
                return ReadCertDetail(userCert.ToString(), 20);
            }
            catch (Exception ex)
            {
                ShowLog("获取证书DN失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the raw base64 certificate text from the device.
                return GetUserCert(2);
            }
            catch (Exception ex)
            {
                ShowLog("获取证书DN失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 从注册表中获取保存的pin
        /// </summary>
        /// <returns></returns>
        public static string ReadRegistrySecret(string tag)
        {
            try
            {
                // The tag is both the registry value name and, below, the source of the decryption
                // key string.
                string encrypted = ReadRegistryString(Microsoft.Win32.Registry.CurrentUser, registrySubKey, tag);
                if (encrypted != "")
                {
                    // The second argument is the tag padded with '0' to at least eight characters
                    // and then cut to exactly eight. For example, tag "AB12" gives "AB120000", and
                    // a ten-character tag keeps only its first eight.
                    return ComFunction.Decrypt3DES(encrypted, tag.PadRight(8, '0').Substring(0, 8));
                }
                // A missing or empty value yields "", and so does any failure to read or decrypt.
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 返回注册表中保存的信息
        /// </summary>
        /// <param name="HKEY"></param>
        /// <param name="Path"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public static string ReadRegistryString(Microsoft.Win32.RegistryKey HKEY, string Path, string Key)
        {
            string Result = "";
            // Opens the subkey writable (second argument true). A missing subkey gives null and
            // Result stays "".
            Microsoft.Win32.RegistryKey Root = HKEY.OpenSubKey(Path, true);
            if (Root != null)
            {
                try
                {
                    // GetValue returns null for a missing value, so ToString throws and the catch
                    // leaves Result as "".
                    Result = Root.GetValue(Key).ToString();
                }
                catch (Exception)
                { }
            }

            return Result;
        }

        /// <summary>
        /// 对数据进行签名
        /// </summary>
        /// <param name="unSignData"></param>
        /// <param name="iAlog"></param>
        /// <returns></returns>
        public override string SignData(string unSignData, short iAlog)
        {
            try
            {
                string pin = "";

                // A temppin.txt file in the startup folder turns on the stored-PIN path. Only its
                // existence is checked; its contents are not read.
                if (File.Exists((Application.StartupPath + @"\temppin.txt")))
                {
                    signObject.GetType().InvokeMember("InitDevice", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { deviceName, deviceType, deviceConfig });
                    // The device's "Guid" tag names the registry value that holds its encrypted
                    // PIN, which ReadRegistrySecret decrypts. An empty result is still passed to
                    // setUserPin.
                    pin = ReadRegistrySecret(signObject.GetType().InvokeMember("GetTag", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { "Guid" }).ToString());
                    signObject.GetType().InvokeMember("setUserPin", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { pin }).ToString();
                }

                // The device is initialized again before signing, whether or not the PIN step ran.
                signObject.GetType().InvokeMember("InitDevice", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { deviceName, deviceType, deviceConfig });
                // Signs with SignDataSM1 using a fixed second argument of 0, and returns the reply
                // string as the signature.
                return signObject.GetType().InvokeMember("SignDataSM1", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { unSignData, 0 }).ToString();

            }
            catch (Exception ex)
            {
                // The log entry appends the unsigned data after the dashes, and "" is returned as
                // the failure value.
                ShowLog("signdata:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace + "-------------" + unSignData);
                return "";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="oldChsData"></param>
        /// <param name="newChsData"></param>
        /// <param name="signedData"></param>
        /// <param name="certType"></param>
        /// <param name="reserve1"></param>
        /// <param name="reserve2"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public override string DataVerify(string oldChsData, string newChsData, string signedData, short certType, string reserve1, short reserve2, short flags)
        {
            try
            {
                signObject.GetType().InvokeMember("InitDevice", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { deviceName, deviceType, deviceConfig });
                // verifyData receives the original data, then the signature, then the new data.
                // "0000" is returned only for a "400" reply; anything else maps to "400".
                if (signObject.GetType().InvokeMember("verifyData", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { oldChsData, signedData, newChsData, 0 }).ToString() == "400")
                {
                    return "0000";
                }
                else
                {
                    return "400";
                }
            }
            catch (Exception ex)
            {
                // Failures log all three inputs and return "400", the same value as a non-matching
                // reply.
                WriteLog(CABase.LogLevel.Error, "验证数据签名函数调用失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace + " 欲验证的数据:" + oldChsData + " newChsData:" + newChsData + " 数字签名:" + signedData);
                return "400";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="CHSData"></param>
        /// <param name="newChsData"></param>
        /// <param name="cert"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string CHSData, string newChsData, string cert)
        {
            // Returns "400" for every input without contacting the device.
            return "400";
        }

        /// <summary>
        /// 获取用于数据加密的证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Type 1 is the certificate type this class uses for encryption.
                return GetUserCert(1);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "获取加密证书失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="symmetricKey"></param>
        /// <param name="certPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string symmetricKey, string certPath)
        {
            string certText;
            // If certPath names an existing file, that file's PEM text is used; otherwise the
            // key's own type-1 certificate is read from the device.
            if (File.Exists(certPath))
            {
                ShowLog("通过String加密对称密钥");
                // Removing the PEM header, footer and line breaks leaves one unbroken base64
                // string for EncodedBySM2.
                certText = File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----","").Replace("-----END CERTIFICATE-----","");
                certText = certText.Replace("\r", "");
                certText = certText.Replace("\n", "");
                try
                {
                    signObject.GetType().InvokeMember("InitDevice", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { deviceName, deviceType, deviceConfig });
                    return signObject.GetType().InvokeMember("EncodedBySM2", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { symmetricKey, certText }).ToString();
                }
                catch (Exception ex1)
                {
                    WriteLog(CABase.LogLevel.Error, "获取加密对称密钥失败:" + ex1.Message + Environment.NewLine + "堆栈信息:" + ex1.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("通过Base64加密对称密钥");
                try
                {
                    // GetUserCert runs InitDevice itself, so there is no separate init call before
                    // EncodedBySM2 on this path.
                    string CertBase64 = GetUserCert(1).ToString();
                    return signObject.GetType().InvokeMember("EncodedBySM2", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { symmetricKey, CertBase64 }).ToString();
                }
                catch (Exception ex1)
                {
                    WriteLog(CABase.LogLevel.Error, "获取加密对称密钥失败:" + ex1.Message + Environment.NewLine + "堆栈信息:" + ex1.StackTrace);
                    return "";
                }
            }

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="eDate"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string eDate)
        {
            try
            {
                signObject.GetType().InvokeMember("InitDevice", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { deviceName, deviceType, deviceConfig });
                // DecodedBySM2 receives the encrypted key text and its reply is returned; ""
                // signals failure.
                return signObject.GetType().InvokeMember("DecodedBySM2", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { eDate }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "解密对称密钥失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Builds browser script text. The generated code expects an eWebSignObj object and a $
            // function to exist on the page.
            System.Text.StringBuilder script = new System.Text.StringBuilder();

            // If the first eWebSignObj property checked here is already set, the script returns it
            // without touching any control.
            script.AppendLine("\tif(eWebSignObj.BgZLOdbFwpAWTy9d){");
            script.AppendLine("\t\treturn eWebSignObj.BgZLOdbFwpAWTy9d;");
            script.AppendLine("\t}");
            script.AppendLine("");
            // When this flag is set, the script inserts the setup ActiveX object and then takes
            // either an install path or a direct sign path.
            script.AppendLine("    if(eWebSignObj.eiWIAFnDMa){");
            script.AppendLine("        var _atI = 0;");
            // _uoz calls setup with the value of the __ERROR_CORRECTION__ field and then calls
            // GetSign on the setup control.
            script.AppendLine("        function _uoz(){");
            script.AppendLine("            var _lbW  = document.getElementById('_ctl_alvorio_ca_webSetup');");
            script.AppendLine("            _lbW.setup($('#__ERROR_CORRECTION__').val());");
            script.AppendLine("            _lbW.GetSign();");
            script.AppendLine("        }");
            script.AppendLine("");
            script.AppendLine("        function _oZ6Zpa(){");
            // _oZ6Zpa polls every 500 ms until the other control's SocketPort reports typeof
            // "unknown", then stops polling and runs _uoz.
            script.AppendLine("            var _uf = setInterval(function(){");
            script.AppendLine("                var _lbW  = document.getElementById('__ctl_alvorio_ca_nsasafe_axactivex');");
            script.AppendLine("                if(typeof (_lbW.SocketPort) == \"unknown\"){");
            script.AppendLine("                    window.clearInterval(_uf);");
            script.AppendLine("                    _uoz();");
            script.AppendLine("                }");
            script.AppendLine("            },500);");
            // install1 is attempted while the counter is below 2; after that, window.nodll is set
            // to 2 and polling stops.
            script.AppendLine("            if(parseInt(_atI) < 2){");
            script.AppendLine("                _atI = parseInt(_atI) + 1;");
            script.AppendLine("                try{");
            script.AppendLine("                    document.getElementById('_ctl_alvorio_ca_webSetup').install1();");
            script.AppendLine("                }catch(e){}");
            script.AppendLine("            }else{");
            script.AppendLine("                window.nodll = 2;");
            script.AppendLine("                window.clearInterval(_uf);");
            script.AppendLine("                return '';");
            script.AppendLine("            }");
            script.AppendLine("        }");
            script.AppendLine("");
            script.AppendLine("        var _ihgyb0 = 'E6674A27-4E23-4757-A870-51388E081524';");
            script.AppendLine("        var _ub1           = document.createElement('object');");
            script.AppendLine("        _ub1.id            = '_ctl_alvorio_ca_webSetup';");
            script.AppendLine("        _ub1.classid       = 'CLSID:' + _ihgyb0;");
            script.AppendLine("        document.body.appendChild(_ub1);");
            script.AppendLine("");
            // Checks the new object up to 2000 times. Finding a Version on it sets window.nonssl
            // to false and ends the loop; otherwise window.nonssl keeps whatever the page set.
            script.AppendLine("        for (var _vE=0;_vE<2000;_vE++)");
            script.AppendLine("        {");
            script.AppendLine("            var _d4AZVtLKMEa = document.getElementById('_ctl_alvorio_ca_webSetup');");
            script.AppendLine("            if(_d4AZVtLKMEa.object)");
            script.AppendLine("            {");
            script.AppendLine("                var _UXLfLbefvwlzIbR = _d4AZVtLKMEa.object;");
            script.AppendLine("                if(_UXLfLbefvwlzIbR.Version)");
            script.AppendLine("                {");
            script.AppendLine("                   window.nonssl = false; break;");
            script.AppendLine("                }");
            script.AppendLine("            }");
            script.AppendLine("        }");
            // A true window.nonssl sends the script down the install path; otherwise it signs
            // directly.
            script.AppendLine("        if(window.nonssl){  //nonssl before");
            script.AppendLine("            _oZ6Zpa();");
            script.AppendLine("        }else{");
            script.AppendLine("            _uoz();");
            script.AppendLine("        }");
            // Without the flag, setup and GetSignX are called on the other control instead.
            script.AppendLine("    }else{");
            script.AppendLine("        _8XxtaddfzH");
            script.AppendLine("            document.getElementById('_ctl_alvorio_ca_nsasafe_axactivex').setup($('#__ERROR_CORRECTION__').val());");
            script.AppendLine("        _l6");
            script.AppendLine("            document.getElementById('_ctl_alvorio_ca_nsasafe_axactivex').GetSignX();");
            script.AppendLine("    }");
            script.AppendLine("    ");
            // Update is emitted as an empty function.
            script.AppendLine("    function Update(data){");
            script.AppendLine("        ");
            script.AppendLine("    }");

            return script;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();

            // Emitted only when the flag is set, this resets SocketPort on the setup control to 0.
            script.AppendLine("if(eWebSignObj.eiWIAFnDMa){");
            script.AppendLine("    _ctl_alvorio_ca_webSetup.SocketPort = 0;");
            script.AppendLine("}");

            return script;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // No extra script is needed here, so an empty builder is returned.
            return new System.Text.StringBuilder();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }


        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "HEB";
        }
        #endregion

        /// <summary>
        /// 验证pin码的有效性
        /// </summary>
        /// <param name="pin"></param>
        /// <returns></returns>
        public override int CheckUserPin(string pin)
        {
            // Saved so the finally block can restore it. An instance created below lives only for
            // this call, and a null signObject is null again afterwards.
            object previous = signObject;
            try
            {
                if (signObject == null)
                {
                    Type comType = Type.GetTypeFromCLSID(new Guid("EC159AB2-A3FE-4879-A715-821FC311C0E3"));
                    signObject = Activator.CreateInstance(comType);
                }
                // A null or empty PIN returns 0 without reaching the device, though a COM object
                // may already have been created above.
                if (string.IsNullOrEmpty(pin))
                {
                    return 0;
                }
                signObject.GetType().InvokeMember("InitDevice", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { deviceName, deviceType, deviceConfig });
                // setUserPin returning "400" counts as a correct PIN (1); any other reply gives 0,
                // and an exception gives 2.
                if (signObject.GetType().InvokeMember("setUserPin", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { pin.ToString() }).ToString() == "400")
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
                ShowLog("验证pin是否正确时出错:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return 2;
            }
            finally
            {
                signObject = previous;
            }
        }

        /// <summary>
        /// 获取当前证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// UI显示信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed text pairs the host shows in its UI, keyed by fixed names.
            return new Dictionary<string, string>
			{
				{
					"T_SignInfoTitle",
					"数字电子印章类型"
				},
				{
					"T_SignInfoMessage",
					"国密-Usb-KEY"
				},
				{
					"T_SignInfoUrlInfo",
					"http://www.alvorio.com.cn"
				}
			};
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Uses the same save-and-restore as CheckUserPin, so the number can be read before
            // CAInit without leaving an instance behind.
            object previous = signObject;
            try
            {
                if (signObject == null)
                {
                    Type comType = Type.GetTypeFromCLSID(new Guid("EC159AB2-A3FE-4879-A715-821FC311C0E3"));
                    signObject = Activator.CreateInstance(comType);
                }
                signObject.GetType().InvokeMember("InitDevice", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { deviceName, deviceType, deviceConfig });
                // Returns the device's "Guid" tag, the same value SignData uses as the registry
                // value name for the stored PIN.
                return signObject.GetType().InvokeMember("GetTag", System.Reflection.BindingFlags.InvokeMethod, null, signObject, new object[] { "Guid" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("读取设备序列号失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return "";
            }
            finally
            {
                signObject = previous;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }

        public CertAgentClient()
        {
            // The ProgIDs, device name and device config all come from the string table by numeric
            // id.
            progIds = new string[] { StringTable.StringTable.GetString2(277736), StringTable.StringTable.GetString2(2237708) };
            deviceName = StringTable.StringTable.GetString2(2404580);
            deviceConfig = StringTable.StringTable.GetString2(209634);
        }

        static CertAgentClient()
        {
            // This path is relative to HKEY_CURRENT_USER, which is where ReadRegistrySecret opens
            // it.
            registrySubKey = "Software\\HEB_GM_XS_AX_Driver";
        }
    }
}
