/*
 * Wraps a COM token-signing control behind the CommonCA contract. CAInit creates the shared
 * control and checks its version. Most token operations then follow the same sequence: Initialize
 * with InitSignParam, SetCertChooseType(1), SetCert for the signing ("SC") or encryption ("EC")
 * certificate through a pipe-separated issuer filter, the operation itself, and Finalize in a
 * finally block. Some operations instead create their own instance by CLSID and call members
 * through reflection. Certificate fields and the user PIN are cached in instance strings, where an
 * empty string means "not loaded yet". The class also emits the browser-side script and object
 * tags, which repeat the same token flow in the page.
 */
using System;
using System.Linq;
using System.Text;

namespace NorvoBex.ALMEVIK
{
    /// <summary>
    /// CommonCA implementation for one token driver; every member that touches JITDSignOcx assumes
    /// CAInit has already assigned it, except CheckCert, which creates it when it is null.
    /// </summary>
    class ALMEVIKImp : CommonCA
    {

        /// <summary>
        /// Shared control instance, created by CAInit (or by CheckCert when null) and set to null
        /// by CAClose. Each operation opens and closes its own Initialize/Finalize session on it
        /// instead of keeping one open.
        /// </summary>
        private JITComVCTKExLib.JITVCTKExClass JITDSignOcx;

 
        /// <summary>
        /// Returned as-is by GetProgID; both entries are empty strings.
        /// </summary>
        private string[] ProgIDS = { "","" };

      
        /// <summary>
        /// Configuration XML passed to Initialize on every control instance in this class,
        /// including the late-bound ones. It lists one SKF library entry; the dllname attribute is
        /// kept exactly as written. The client-side InitParam in EpClientJS lists two library
        /// entries.
        /// </summary>
        private string InitSignParam = "<?xml version=\"1.0\" encoding=\"utf-8\"?><authinfo><liblist><lib type=\"SKF\" version=\"1.1\" dllname=\"U0tGQVBJMjAwNTIuZGxs\" ><algid val=\"SHA1\" sm2_hashalg=\"sm3\"/></lib></liblist></authinfo>";

        public override int CAType()
        {
            return 168;
        }

        /// <summary>
        ///  获取控件ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 初始化驱动
        /// </summary>
        /// <param name="CAType">证书类型：1证84书 2国密证书</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // A fresh control is created on every call, replacing any instance already held.
                JITDSignOcx = new JITComVCTKExLib.JITVCTKExClass();
                // The version string is parsed with System.Version, so a value that is not dotted
                // numeric makes the constructor throw, and the catch below returns 0.
                string strVerifyRet = this.JITDSignOcx.JITGetVersion().ToString();
                Version curVersion = new Version(strVerifyRet);
                Version targetVersion = new Version("2.1.10.7");
                if (curVersion >= targetVersion)
                {
                    return 1;
                }
                else
                {
                    // Shows a blocking message box with the detected version and reports failure.
                    // JITDSignOcx stays assigned, so later calls can still use the older control.
                    System.Windows.Forms.MessageBox.Show("检测到您安装的江西CA控件版本较老，为避免影响后续开标解密，请重装驱动后重新尝试制作标书！当前版本为："+ strVerifyRet);
                    return 0;
                }
            }
            catch (Exception e)
            {
                // Any failure while creating the control or reading its version is logged and
                // reported as 0 rather than rethrown.
                this.WriteLog(LogLevel.Error, "JXNNCA驱动初始化异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Cached PIN. An empty string means none is known. SignData and GetDecryptSK reset it to
        /// empty when the control rejects it, so GetPinFromUser asks again on its next call.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Cache fields filled by CertInit/JXCACertInit or lazily by their getters; each getter
        /// reloads only while its field is null or empty.
        /// </summary>
        string certName = "";
        string certSN = "";
        string certValidDate = "";
        string certDN = "";
        string certConext = "";
        string certEncrypt = "";
        /// <summary>
        /// Only drops the control reference. The cached certificate fields and the PIN keep their
        /// values, so getters return the old data after a new CAInit.
        /// </summary>
        public override void CAClose()
        {
            JITDSignOcx = null;
        }



        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="CertType">1证84书 2国密证书</param>
        /// <param name="szSignCert">遗留参数，传null或""</param>
        /// <param name="szEncCert">遗留参数，传null或""</param>
        /// <returns></returns>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            // The szSignCert and szEncCert parameters, and CertType, are not used. The certificate
            // is always chosen by the issuer filter passed to SetCert.
            try
            {
                JITDSignOcx.Initialize(InitSignParam);
                JITDSignOcx.SetCertChooseType(1);
                // SetCert is treated as failed when its result converts to true (non-zero), so a
                // zero return means a matching certificate was selected.
                if (Convert.ToBoolean(JITDSignOcx.SetCert("SC", "", "", "",
                    "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                    "")))
                {
                    return 0;
                }
                // getCertUnitName reads from the control, so it must run here, after SetCert and
                // before the Finalize in the finally block.
                certName = getCertUnitName();
                // The serial number is stored lower-cased; GetCertSN lower-cases it the same way
                // when it loads it lazily.
                certSN = JITDSignOcx.GetCertInfo("SC", 2, "").ToLower();
                certValidDate = JITDSignOcx.GetCertInfo("SC", 6, "");
                certDN = JITDSignOcx.GetCertInfo("SC", 1, "");
                certConext = JITDSignOcx.GetCertInfo("SC", 8, "");
                // The result of selecting the encryption certificate is not checked. certEncrypt
                // is read whatever SetCert returned.
                JITDSignOcx.SetCert("EC", "", "", "",
                   "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                   "");
                certEncrypt = JITDSignOcx.GetCertInfo("EC", 8, "");
                return 1;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "JXNNCA驱动证书初始化异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
            finally
            {
                // Runs on every exit path, including the early return 0 when no signing
                // certificate matched.
                JITDSignOcx.Finalize();
            }
        }

        /// <summary>
        /// Same sequence as CertInit plus a ShowLog line. GetCertUnitName and GetCertDN call it
        /// when their own field is empty, and it refills all cached certificate fields, not just
        /// the one asked for.
        /// </summary>
        private int JXCACertInit()
        {
            try
            {
                ShowLog("证书初始化");
                JITDSignOcx.Initialize(InitSignParam);
                JITDSignOcx.SetCertChooseType(1);
                if (Convert.ToBoolean(JITDSignOcx.SetCert("SC", "", "", "",
                    "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                    "")))
                {
                    return 0;
                }
                certName = getCertUnitName();
                certSN = JITDSignOcx.GetCertInfo("SC", 2, "").ToLower();
                certValidDate = JITDSignOcx.GetCertInfo("SC", 6, "");
                certDN = JITDSignOcx.GetCertInfo("SC", 1, "");
                certConext = JITDSignOcx.GetCertInfo("SC", 8, "");
                JITDSignOcx.SetCert("EC", "", "", "",
                   "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                   "");
                certEncrypt = JITDSignOcx.GetCertInfo("EC", 8, "");
                return 1;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "JXNNCA驱动证书初始化异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
            finally
            {
                JITDSignOcx.Finalize();
            }
        }
        /// <summary>
        /// 获得证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Loads from the token only while the cache is empty. An exception leaves certSN
                // empty and returns "", so the next call tries again.
                if (string.IsNullOrEmpty(certSN))
                {
                    JITDSignOcx.Initialize(InitSignParam);
                    JITDSignOcx.SetCertChooseType(1);
                    // The result of SetCert is ignored here; if no certificate is selected,
                    // GetCertInfo decides what comes back or throws into the catch.
                    JITDSignOcx.SetCert("SC", "", "", "",
                    "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                    "");
                    certSN = JITDSignOcx.GetCertInfo("SC", 2, "").ToLower();
                }
                return certSN;
            }
            catch
            {
                return "";
            }
            finally
            {
                // Finalize runs even when the cached value is returned and Initialize was not
                // called in this call.
                JITDSignOcx.Finalize();
            }

        }
        /// <summary>
        /// Extracts the holder's unit from the subject string read with index 0. Example: "CN=User
        /// A, O=Unit B, C=CN" has "O=", so the start is IndexOf("O=") + 2 and the text up to the
        /// next comma gives "Unit B". Without "O=", the same is done after "CN=", so "CN=User A,
        /// C=CN" gives "User A".
        /// </summary>
        string getCertUnitName()
        {
            string result;
            try
            {
                object issueName = JITDSignOcx.GetCertInfo("SC", 0, "");// 证书主题项
                if (issueName.ToString().Contains("O="))
                {
                    int issueNamebegin = issueName.ToString().IndexOf("O=") + 2;
                    result = issueName.ToString().Substring(issueNamebegin).Split(',')[0];
                }
                else
                {
                    int issueNamebegin = issueName.ToString().IndexOf("CN=") + 3;
                    result = issueName.ToString().Substring(issueNamebegin).Split(',')[0];
                }
            }
            catch (Exception ex)
            {
                // A failed read is logged and yields an empty name, which GetCertUnitName then
                // caches as empty and so retries next time.
                WriteLog(LogLevel.Error, "JXNNCA驱动获取证书单位名称异常：" + ex.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + ex.StackTrace);
                result = "";
            }
            return result;
        }
        /// <summary>
        /// 证书认证单位
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            // When the name is empty this reloads every cached field through JXCACertInit; if that
            // fails, certName stays empty and the method returns "".
            if (string.IsNullOrEmpty(certName))
            {
                JXCACertInit();
            }
            // Logs the name at Info level on every call, including calls served from the cache.
            WriteLog(LogLevel.Info, "JXNNCA驱动获取certName：" + certName);
            return certName;
        }


        /// <summary>
        /// 得到证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // No try/finally here, so exceptions from the control reach the caller and no Finalize
            // follows. The value is lower-cased on this path but not when CertInit loads it, so
            // its case depends on which path filled the cache.
            if (string.IsNullOrEmpty(certValidDate))
            {
                JITDSignOcx.Initialize(InitSignParam);
                JITDSignOcx.SetCertChooseType(1);
                JITDSignOcx.SetCert("SC", "", "", "",
                   "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                   "");
                certValidDate = JITDSignOcx.GetCertInfo("SC", 6, "").ToLower();
            }
            return certValidDate;
        }


        /// <summary>
        /// 得到证书DN
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            // WhichDN is ignored; every caller gets the same cached subject value read with index
            // 1.
            if (string.IsNullOrEmpty(certDN))
            {
                JXCACertInit();
            }
            return certDN;
        }


        /// <summary>
        /// 证书Der信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Lazy load of the value read with index 8 from the signing certificate, the same
                // value CertInit stores in certConext.
                if (string.IsNullOrEmpty(certConext))
                {
                    JITDSignOcx.Initialize(InitSignParam);
                    JITDSignOcx.SetCertChooseType(1);
                    JITDSignOcx.SetCert("SC", "", "", "",
                   "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                   "");
                    certConext = JITDSignOcx.GetCertInfo("SC", 8, "");
                }
                return certConext;
            }
            catch
            {
                return "";
            }
            finally
            {
                JITDSignOcx.Finalize();
            }
        }
        /// <summary>
        /// Registry subkey under HKEY_CURRENT_USER that GetUserPin searches for a value named after
        /// the device number.
        /// </summary>
        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        /// <summary>
        /// Returns "" when the subkey does not exist or the named value is missing. A missing value
        /// makes GetValue return null and ToString throw, which the empty catch absorbs. The subkey
        /// is opened writable, and that call sits outside the try.
        /// </summary>
        public static string GetRegistryData(Microsoft.Win32.RegistryKey root, string subkey, string name)
        {
            string textResult = "";
            Microsoft.Win32.RegistryKey keyPointer = root.OpenSubKey(subkey, true);
            if (keyPointer != null)
            {
                try
                {
                    textResult = keyPointer.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return textResult;
        }

        public string GetPinFromUser()
        {
            try
            {
                // Once a non-empty PIN is cached it is returned without any lookup or prompt.
                if (pin == "")
                {
                    string pin1 = "";
                    // The registry lookup is tried only when DetectionTool2.exe sits in the
                    // application's startup folder; otherwise the method goes straight to the
                    // password dialog.
                    if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + @"\DetectionTool2.exe"))
                    {
                        // GetDeviceNum logs and rethrows on failure; the outer catch turns that
                        // into an empty result, and no dialog is shown.
                        string deviceNum = GetDeviceNum();
                        if (deviceNum == null) { return ""; }
                        pin1 = GetUserPin(deviceNum);
                        pin = pin1;
                    }
                    // Falls back to the dialog when there was no registry PIN. If the user leaves
                    // it empty, pin stays "" and the next call prompts again.
                    if (pin1 == "")
                    {
                        NorvoBex.frmPassWord pass = new NorvoBex.frmPassWord();
                        pass.ShowDialog();
                        pin = pass.passText;
                    }

                }
                return pin;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the stored PIN for a device and decrypts it. Returns "" when nothing is stored or
        /// when any step throws.
        /// </summary>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                string encryptedPin = GetRegistryData(Microsoft.Win32.Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (encryptedPin != "")
                {
                    // The key is the device number padded with '0' to at least 8 characters and
                    // cut to 8. For example, "A12" becomes "A1200000", and "0123456789AB" becomes
                    // "01234567".
                    return ComFunction.Decrypt3DES(encryptedPin, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch
            {
                return "";
            }

        }
        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="nDigest">算法类型</param>
        /// <returns>返回签名后的结果</returns>
        public override string SignData(string strData, short nDigest)
        {
            // nDigest is not used; the algorithm is whatever the control applies for the selected
            // certificate and InitSignParam.
            try
            {
                JITDSignOcx.Initialize(InitSignParam);
                JITDSignOcx.SetCertChooseType(1);
                JITDSignOcx.SetCert("SC", "", "", "",
                    "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                    "");
                // The cached PIN is applied only when it is non-empty and not the literal text
                // "undefined".
                if (pin != "" && pin != "undefined")
                {
                    long setres = JITDSignOcx.SetPinCode(pin);
                    // A rejected PIN clears the cache, but signing still continues without a PIN
                    // having been accepted.
                    if (setres.ToString() != "0")
                    {
                        pin = "";
                    }
                }
                // The signature is returned as a detached signature string. On any exception the
                // method logs the original data and returns "".
                return JITDSignOcx.DetachSignStr("", strData).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JXNNCA签名异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
            finally
            {
                JITDSignOcx.Finalize();
            }
        }

        /// <summary>
        /// 验签（不涉及到对签名证书的验签)
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs,
            short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Only StrDs and strOrgData are used; the certificate, digest, address, port and
            // server-verify arguments are ignored. The method returns "1" for valid, "0" for
            // invalid, and "" when an exception occurs.
            try
            {
                JITDSignOcx.Initialize(InitSignParam);
                // A result of 0 from the shared control means the signature verified.
                uint verifyRet = JITDSignOcx.VerifyDetachedSignStr(StrDs, strOrgData);
                if (verifyRet.ToString() == "0")
                {
                    return "1";
                }
                else
                {
                    //可能服务器未插锁，只能在客户端先插锁验签
                    Type deviceCtrlType = Type.GetTypeFromCLSID(new Guid("B0EF56AD-D711-412D-BE74-A751595F3633"));
                    // The fallback check runs on a separate late-bound instance of the same CLSID.
                    // That instance is initialised but not finalised here; the finally block
                    // finalises only the shared control.
                    Object InDeviceCtrlSimple = Activator.CreateInstance(deviceCtrlType);
                    InDeviceCtrlSimple.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, new object[] { InitSignParam });
                    string retss = InDeviceCtrlSimple.GetType().InvokeMember("JITGVerifyDetachedSignStr", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, new string[] { StrDs, strOrgData }).ToString();
                    // The fallback's result is compared as text, so only a call returning 0 counts
                    // as valid.
                    if (retss == "0")
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JXNNCA验签异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
            finally
            {
                JITDSignOcx.Finalize();
            }
        }
        /// <summary>
        /// The arguments are ignored; the result depends only on the isNeedDataVerify setting. Any
        /// non-empty value gives "0", and a missing or empty value gives "1". An Info line is
        /// written on every call.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            
            WriteLog(LogLevel.Info, "---------当前正在进行net验签，请尽快切换为JAVA验签-----------");
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["isNeedDataVerify"]))
            {
                return "0";
            }
            else
            {
                return "1";
            }
        }

        /// <summary>
        ///  获得加密证书的信息中的序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy load of the value read with index 8 from the encryption ("EC") certificate.
                // An exception leaves the cache empty and returns "".
                if (string.IsNullOrEmpty(certEncrypt))
                {
                    JITDSignOcx.Initialize(InitSignParam);
                    JITDSignOcx.SetCertChooseType(1);
                    JITDSignOcx.SetCert("EC", "", "", "",
                        "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                        "");
                    certEncrypt = JITDSignOcx.GetCertInfo("EC", 8, "");
                }
                return certEncrypt;
            }
            catch
            {
                return "";
            }
            finally
            {
                JITDSignOcx.Finalize();
            }
        }

        /// <summary>
        /// 获取处理好的strParam
        /// </summary>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Builds a digital envelope around strData. When strCertPath names an existing file,
            // the recipient certificate comes from that file; otherwise the encryption certificate
            // on the token is used. Both paths return "" on failure.
            string encType = "0";
            // Default symmetric algorithm name passed to the envelope call; it is replaced only
            // when the recipient key is RSA.
            string strParam = "sm4-ecb";
            string EncUserInfo = "";
            string flag = "0";
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tJXNNCA使用软证书加密");
                try
                {
                    Type deviceCtrlType = Type.GetTypeFromCLSID(new Guid("B0EF56AD-D711-412D-BE74-A751595F3633"));
                    Object InDeviceCtrlSimple = Activator.CreateInstance(deviceCtrlType);
                    InDeviceCtrlSimple.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, new object[] { InitSignParam });
                    // Strips the PEM markers and, below, all CR and LF characters, leaving the
                    // Base64 body on one line. That same text is passed on as the recipient
                    // certificate argument.
                    string strRecipientCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    strRecipientCert = strRecipientCert.Replace("\r", "");
                    strRecipientCert = strRecipientCert.Replace("\n", "");
                    System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(strRecipientCert));
                    string enUsType = cert.PublicKey.Oid.FriendlyName.ToString();
                    // The public key's OID friendly name is compared case-insensitively with
                    // "RSA". Any other key type, including one whose name is not RSA, keeps the
                    // default algorithm.
                    if ("RSA".Equals(enUsType.ToUpper()))
                    {
                        strParam = "des-ede3-cbc";
                    }
                    // Argument order for the late-bound envelope call: recipient certificate text,
                    // data, encType "0", algorithm name, empty EncUserInfo, flag "0". This branch
                    // has no Finalize for the late-bound instance.
                    return InDeviceCtrlSimple.GetType().InvokeMember("JITGP7EnvelopeStr", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, new string[] { strRecipientCert, strData, encType, strParam, EncUserInfo, flag }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "JXNNCA证书公钥加密异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tJXNNCA使用CA锁加密");
                try
                {
                    JITDSignOcx.Initialize(InitSignParam);
                    JITDSignOcx.SetCertChooseType(1);
                    // As elsewhere, a non-zero SetCert result means no encryption certificate
                    // matched, and "" is returned before any encryption.
                    if (Convert.ToBoolean(JITDSignOcx.SetCert("EC", "", "", "",
                        "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                        "")))
                    {
                        return "";
                    }
                    return JITDSignOcx.EncryptEnvelopStr("", strData);
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "JXNNCA读Key加密异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
                finally
                {
                    // Belongs only to the token branch; the file branch never opens a session on
                    // the shared control.
                    JITDSignOcx.Finalize();
                }
            }
        }
        /// <summary>
        /// 获得解密密钥密文
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                JITDSignOcx.Initialize(InitSignParam);
                JITDSignOcx.SetCertChooseType(1);
                // The signing certificate is selected with an empty issuer filter here, unlike the
                // other token operations.
                JITDSignOcx.SetCert("SC", "", "", "", "", "");
                if (pin != "" && pin != "undefined")
                {
                    // Same PIN handling as SignData: a rejected PIN clears the cache, and
                    // decryption is still attempted.
                    long setres = JITDSignOcx.SetPinCode(pin);
                    if (setres.ToString() != "0")
                    {
                        pin = "";
                    }
                }
                // A result of 0 means the envelope opened. The plaintext is then fetched with
                // GetData; any other result gives "".
                if (JITDSignOcx.DecryptEnvelop(strData).ToString() == "0")
                {
                    return JITDSignOcx.GetData().ToString();
                }
                return "";
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "JXNNCA驱动解密数据异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
            finally
            {
                JITDSignOcx.Finalize();
            }
        }
        /// <summary>
        /// 获得需要加载JS 字符串
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            // Password-dialog URL for the generated script. Its id parameter is the current
            // millisecond (0–999), so the URL differs across most requests. HttpContext.Current is
            // null outside an ASP.NET request, so this method needs a live request.
            string pwdUrl = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id="
                + System.DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            // Page-level globals shared by the generated functions. InitClientCert fills the
            // certificate fields and devicenumht; strPin caches the PIN between SignData, Decrypt
            // and CheckPin.
            js.AppendLine("var strPin='';var JITCertSN='';var JITCertYXQ='';var JITCertName='';var devicenumht='';var isInitFinish=false;var certbfjg='';");
            // The client-side equivalent of InitSignParam with a second library entry. Quotes are
            // escaped twice, once for the C# literal and once for the JavaScript string.
            js.AppendLine("var InitParam = \"<?xml version=\\\"1.0\\\" encoding=\\\"utf-8\\\"?>\\<authinfo><liblist>\\<lib type=\\\"SKF\\\" version=\\\"1.1\\\" dllname=\\\"U0tGQVBJMjAwNTIuZGxs\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib>\\<lib type=\\\"SKF\\\" version=\\\"1.1\\\" dllname=\\\"U0tGX0FQUC5kbGw\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib>\\</liblist></authinfo>\";");
            // InitClientCert retries Initialize once if the first call returns null. It treats a
            // truthy SetCert result as failure, as the C# side does, and its filter lists one more
            // issuer than the C# filters. When a different serial number appears, strPin is
            // cleared so a PIN cached for another token is not reused.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var initJit = $$('JITDSignOcx').Initialize(InitParam); if(initJit==null)$$('JITDSignOcx').Initialize(InitParam);devicenumht=GetDeivenumByJIT();$$('JITDSignOcx').SetCertChooseType(1); if($$('JITDSignOcx').SetCert('SC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=HUNANCASM2, OU=HUNCA, O=湖南省数字认证服务中心有限公司, L=长沙市, S=湖南省, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '')){return false;}else{certbfjg=$$('JITDSignOcx').getCertInfo('SC', 1, '');var rtnSN = $$('JITDSignOcx').getCertInfo('SC', 2, '').toLowerCase();JITCertYXQ= $$('JITDSignOcx').getCertInfo('SC', 6, '');JITCertName=$$('JITDSignOcx').getCertInfo('SC', 0, '');if(JITCertSN!=rtnSN)strPin='';JITCertSN=rtnSN;isInitFinish=true;return true;} }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Returns the serial cached by InitClientCert rather than reading the token. It writes
            // the value into the element whose id starts with the literal [PID] text.
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtnSN =JITCertSN; $$('[PID]SN').value = rtnSN;$$('JITDSignOcx').Finalize(); return rtnSN;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Chooses the unit name from the subject. If the subject contains "OU=GGZY", it uses
            // "O=" when present, else "CN=". Otherwise it uses "CN=" when the subject contains
            // "GTZY!FR个人" or "管理员", and "O=" in every other case.
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var OrgDN = this.GetOrgDN();var DN = '';if (OrgDN.indexOf('OU=GGZY') >= 0) {if (OrgDN.indexOf('O=') >= 0) {DN = this.GetValue(OrgDN, 'O=','');}else {DN = this.GetValue(OrgDN, 'CN=', '');}}else {if (OrgDN.indexOf('GTZY!FR个人') >= 0) {DN = this.GetValue(OrgDN, 'CN=', '');}else {if (OrgDN.indexOf('管理员') >= 0) {DN = this.GetValue(OrgDN, 'CN=', '');}else {DN = this.GetValue(OrgDN, 'O=', '');}}}$$('[PID]CN').value = DN;$$('JITDSignOcx').Finalize(); return DN;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Counterpart of ClientSignCertCN that picks the other DN item for each case. Its
            // Exclude argument skips OU entries whose value contains GGZY or GTZY, so the first
            // remaining OU is used.
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN2 =function () {try{var OrgDN = this.GetOrgDN();var OU = '';if (OrgDN.indexOf('OU=GGZY') >= 0) {if (OrgDN.indexOf('O=') >= 0) {OU = this.GetValue(OrgDN, 'CN=','');}else {OU = this.GetValue(OrgDN, 'OU=', 'GGZY');}}else {if (OrgDN.indexOf('GTZY!FR个人') >= 0) {OU = this.GetValue(OrgDN, 'OU=', 'GTZY');}else {if (OrgDN.indexOf('管理员') >= 0) {OU = this.GetValue(OrgDN, 'OU=', 'GTZY');}else {OU = this.GetValue(OrgDN, 'CN=','');}}}$$('[PID]CN').value = OU;$$('JITDSignOcx').Finalize(); return OU;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Reads the value at index 8 of the signing certificate into the PublicKey field. It
            // writes an empty value when SetCert fails.
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{var eng = $$('JITDSignOcx');eng.Initialize(InitParam);$$('JITDSignOcx').SetCertChooseType(1);if(!eng.SetCert('SC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=HUNANCASM2, OU=HUNCA, O=湖南省数字认证服务中心有限公司, L=长沙市, S=湖南省, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '')){ var rtn = eng.getCertInfo('SC', 8, '');$$('[PID]PublicKey').value=rtn;$$('JITDSignOcx').Finalize(); return rtn;}else{ $$('[PID]PublicKey').value= '';$$('JITDSignOcx').Finalize(); return '';}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function () {try{$$('JITDSignOcx').Initialize(InitParam);$$('JITDSignOcx').SetCertChooseType(1); if(!$$('JITDSignOcx').SetCert('EC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=HUNANCASM2, OU=HUNCA, O=湖南省数字认证服务中心有限公司, L=长沙市, S=湖南省, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '')){ var rtn = $$('JITDSignOcx').getCertInfo('EC', 8, '');$$('[PID]EPublicKey').value=rtn; $$('JITDSignOcx').Finalize(); return rtn ;}else{ $$('[PID]EPublicKey').value='';$$('JITDSignOcx').Finalize();  return '';}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Uses the device number found during InitClientCert and asks the pExt object only
            // when that one is empty.
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ $$('JITDSignOcx').Finalize();if(!devicenumht){devicenumht = $$('pExt').WebGetKeySn();}$$('[PID]DeviceNum').value=devicenumht;$$('JITDSignOcx').Finalize(); return devicenumht;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always stores and returns an empty key identifier.
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn ='';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // The seal data comes from the KG_HADR_FACE object, not from the signing control.
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{$$('JITDSignOcx').Finalize();var rtn = '';rtn = $$('KG_HADR_FACE').ReadSignature();$$('[PID]QZ').value=rtn;$$('JITDSignOcx').Finalize(); return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn = JITCertYXQ;$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Prompts for the PIN through a modal dialog only when strPin is empty or undefined.
            // Unlike the C# SignData, a rejected PIN stops here with an alert and an empty return
            // instead of signing.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { $$('[PID]OrgData').value=OrgData; $$('JITDSignOcx').Initialize(InitParam);$$('JITDSignOcx').SetCertChooseType(1); var eng;try{eng = $$('JITDSignOcx');eng.SetCert('SC','','','','CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=HUNANCASM2, OU=HUNCA, O=湖南省数字认证服务中心有限公司, L=长沙市, S=湖南省, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', ''); var url='" + pwdUrl + "'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');}if(strPin!=undefined){var setres = eng.SetPinCode(strPin); if(setres != 0) {strPin='';alert('密码错误');return '';}}var rtns = eng.DetachSignStr('', OrgData);$$('[PID]DS').value=rtns; return rtns;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // The loose comparison with '0' accepts either the number 0 or the string "0" as
            // success.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('JITDSignOcx').Initialize(InitParam); return $$('JITDSignOcx').VerifyDetachedSignStr(SinInfo,OrgData) == '0';}catch(ex){ThrowEx('数据验签出现异常!');}}");
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { $$('JITDSignOcx').Initialize(InitParam); $$('JITDSignOcx').SetCertChooseType(1); var eng; try{ eng = $$('JITDSignOcx');eng.SetCert('EC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=HUNANCASM2, OU=HUNCA, O=湖南省数字认证服务中心有限公司, L=长沙市, S=湖南省, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', ''); var rtn = eng.EncryptEnvelopStr('',OrgData); eng.Finalize(); return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // SetSeekFlag(1) is called before DecryptEnvelop. On a non-zero result the control's
            // error code and message are shown and '' is returned.
            js.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){ try{ $$('JITDSignOcx').Initialize(InitParam);$$('JITDSignOcx').SetCertChooseType(1);$$('JITDSignOcx').SetCert('SC', '', '', '', '', '');var url='" + pwdUrl + "'; if(strPin==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(strPin!=undefined){var setres = $$('JITDSignOcx').SetPinCode(strPin);if(setres != 0) {strPin='';alert('密码错误');return '';}} $$('JITDSignOcx').SetSeekFlag(1);var rtn=$$('JITDSignOcx').DecryptEnvelop(JiaMiData); if(rtn==0){return $$('JITDSignOcx').getData();}else{var lErrorCode = $$('JITDSignOcx').GetErrorCode();alert('江西CA错误码：'+lErrorCode+$$('JITDSignOcx').GetErrorMessage(lErrorCode));return '';}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.deSCription)}}");
            // Takes the PIN as an argument instead of using strPin, and works on the encryption
            // certificate. A failed decrypt is thrown and reported through ThrowEx.
            js.AppendLine("EpCaObj.prototype.Decrypt1 = function(JiaMiData,pwd){ try{ $$('JITDSignOcx').Initialize(InitParam); $$('JITDSignOcx').SetCertChooseType(1);$$('JITDSignOcx').SetCert('EC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=HUNANCASM2, OU=HUNCA, O=湖南省数字认证服务中心有限公司, L=长沙市, S=湖南省, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', ''); var setres = $$('JITDSignOcx').SetPinCode(pwd); if(setres != 0) {strPin='';alert('密码错误');return '';}var rtn=$$('JITDSignOcx').DecryptEnvelop(JiaMiData); if(rtn==0){return $$('JITDSignOcx').getData();}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.deSCription)}}");
            // Returns the issuer value cached by InitClientCert when present; otherwise it reads
            // index 1 of the signing certificate directly.
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(!certbfjg){var eng = $$('JITDSignOcx');eng.Initialize(InitParam);$$('JITDSignOcx').SetCertChooseType(1);if(!eng.SetCert('SC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=HUNANCASM2, OU=HUNCA, O=湖南省数字认证服务中心有限公司, L=长沙市, S=湖南省, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '')){return eng.getCertInfo('SC', 1, '');}else {return '';}}return certbfjg;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 2 for an empty password without touching the token, 1 when SetPinCode
            // accepts it (and caches it in strPin), and 0 after clearing strPin.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd =='') return 2;$$('JITDSignOcx').Initialize(InitParam);$$('JITDSignOcx').SetCertChooseType(1);$$('JITDSignOcx').SetCert('SC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=HUNANCASM2, OU=HUNCA, O=湖南省数字认证服务中心有限公司, L=长沙市, S=湖南省, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '');var res = $$('JITDSignOcx').SetPinCode(pwd);if(res==0){strPin = pwd;return 1;}else{strPin=''; return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Splits the subject on ", " and returns the text after '=' of the first OU entry
            // containing GGZY, or GTZY when the subject has no "OU=GGZY". It returns '' when no
            // entry matches.
            js.AppendLine("EpCaObj.prototype.GetCertOU = function () {try{  var OrgDN = this.GetOrgDN();var OU = '';if (OrgDN.indexOf('OU=GGZY') >= 0) {var strs = new Array();strs = OrgDN.split(', ');for (i = 0; i < strs.length ; i++) {if (strs[i].toUpperCase().indexOf('OU=') >= 0 && strs[i].toUpperCase().indexOf('GGZY') >= 0) {OU = strs[i].split('=')[1];break;} }}else {var strs = new Array();strs = OrgDN.split(', ');for (i = 0; i < strs.length ; i++) {if (strs[i].toUpperCase().indexOf('OU=') >= 0 && strs[i].toUpperCase().indexOf('GTZY') >= 0) {OU = strs[i].split('=')[1]; break;}}}return OU;}catch(ex){ThrowEx('读取证书OU信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.GetOrgDN = function () {return JITCertName;}");
            // The Item match is case-insensitive, but split('=')[1] keeps only the text up to a
            // second '=', if one exists. Entries whose value contains Exclude are skipped, and an
            // alert is shown when nothing matches.
            js.AppendLine("EpCaObj.prototype.GetValue = function (OrgDN, Item,Exclude) {var strs= new Array(); strs=OrgDN.split(', '); for (i = 0; i < strs.length ; i++) {if (strs[i].toUpperCase().indexOf(Item) >= 0) {var rtn = strs[i].split('=')[1];if (Exclude != '' && rtn.indexOf(Exclude) >= 0) {continue;}return rtn;} }alert('证书格式不正确！！'); return '';}");
            // Same JSON parsing as the C# GetDeviceNum: the SerialNumber of the first array
            // element. Any failure gives ''.
            js.AppendLine("function GetDeivenumByJIT(){try{var rtn = $$('JITDSignOcx').GetKeyDevInfo();return JSON.parse(rtn)[0].SerialNumber;}catch(ex){return '';}}");
            return js;
        }
        /// <summary>
        /// 获得需要加载控件信息
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // The ids in these tags must match the $$() lookups in EpClientJS. The first CLSID is
            // also the one the C# code binds to late, and the zero size keeps the objects
            // invisible.
            StringBuilder js = new StringBuilder();
            js.AppendLine("<object classid='clsid:B0EF56AD-D711-412D-BE74-A751595F3633' width='0' height='0' id='JITDSignOcx' ></object>");
            js.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE' ></object>");
            js.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return js;
        }

        /// <summary>
        ///  获得Axd名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书平台类型 1颁发水印 2检索水印
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 检测驱动的脚本
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 校验证书密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Uses its own late-bound instance, so the check does not depend on CAInit or on a
                // session of the shared control.
                Type deviceCtrlType = Type.GetTypeFromCLSID(new Guid("B0EF56AD-D711-412D-BE74-A751595F3633"));
                Object InDeviceCtrlSimple = Activator.CreateInstance(deviceCtrlType);
                InDeviceCtrlSimple.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, new object[] { InitSignParam });
                // The clear flag is set and ClearPinCode is called before JITVerifyPinCode, so the
                // check runs with the supplied strPwd after clearing the control's PIN.
                InDeviceCtrlSimple.GetType().InvokeMember("SetClearPinCodeFlag", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, new object[] { 1 });
                InDeviceCtrlSimple.GetType().InvokeMember("ClearPinCode", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, null);
                string verifyRet = InDeviceCtrlSimple.GetType().InvokeMember("JITVerifyPinCode", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, new string[] { strPwd }).ToString();
                // A result of "0" means the password matched (1); any other result gives 0, and an
                // exception gives 2.
                if (verifyRet.Equals("0"))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JXNNCA校验密码异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 返回1 是84证书
        /// 返回2 是国密证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            //电子签章不能验证84证书
            return 1;
        }

        /// <summary>
        /// 获取CA锁介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Reads the first device's SerialNumber from the JSON array returned by
                // GetKeyDevInfo. An empty array or a missing property throws into the catch.
                Type deviceCtrlType = Type.GetTypeFromCLSID(new Guid("B0EF56AD-D711-412D-BE74-A751595F3633"));
                Object InDeviceCtrlSimple = Activator.CreateInstance(deviceCtrlType);
                InDeviceCtrlSimple.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, new object[] { InitSignParam });
                string deviceinfo = InDeviceCtrlSimple.GetType().InvokeMember("GetKeyDevInfo", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, null).ToString();
                Newtonsoft.Json.Linq.JArray jsonARRAY = Newtonsoft.Json.Linq.JArray.Parse(deviceinfo);
                string result = Newtonsoft.Json.Linq.JObject.Parse(jsonARRAY[0].ToString())["SerialNumber"].ToString();
                InDeviceCtrlSimple.GetType().InvokeMember("Finalize", System.Reflection.BindingFlags.InvokeMethod, null, InDeviceCtrlSimple, null);
                return result;
            }
            catch (Exception e)
            {
                // Failures are logged and rethrown, so callers must catch them; GetPinFromUser
                // does so through its own catch.
                WriteLog(LogLevel.Error, "JXNNCA驱动获取硬件介质号异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
        }


        public override string CheckCert()
        {
            try
            {
                // Apart from CAInit, this is the only place that creates the control, so it also
                // works after CAClose.
                if (this.JITDSignOcx == null)
                {
                    JITDSignOcx = new JITComVCTKExLib.JITVCTKExClass();
                }
                JITDSignOcx.Initialize(InitSignParam);
                JITDSignOcx.SetCertChooseType(1);
                // The SetCert result is converted but not checked; the subject is read whether or
                // not a certificate was selected.
                Convert.ToBoolean(JITDSignOcx.SetCert("SC", "", "", "",
                    "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=HUNANCASM2, OU=HUNCA, O=湖南省数字认证服务中心有限公司, L=长沙市, S=湖南省, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                    ""));
                string recInfo = JITDSignOcx.GetCertInfo("SC", 0, "");
                // When the CAarea setting equals "SR", subjects containing "OU=SRYGCG" also pass.
                // Otherwise only the "OU=GGZY" and "GTZY!FR" markers return "1".
                if (System.Configuration.ConfigurationManager.AppSettings["CAarea"] == "SR")
                {
                    if (recInfo.Contains("OU=GGZY") || recInfo.Contains("GTZY!FR") || recInfo.Contains("OU=SRYGCG"))
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    if (recInfo.Contains("OU=GGZY") || recInfo.Contains("GTZY!FR"))
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
            }
            catch (Exception)
            {
                return "0";
            }
            finally
            {
                JITDSignOcx.Finalize();
            }
        }

        /// <summary>
        /// Returns true only when a signing certificate is selected and its subject has no "O="
        /// item. A failed selection or an exception gives false.
        /// </summary>
        public override bool IsPersionalKey()
        {
            try
            {

                JITDSignOcx.Initialize(InitSignParam);
                JITDSignOcx.SetCertChooseType(1);
                if (Convert.ToBoolean(JITDSignOcx.SetCert("SC", "", "", "",
                    "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=HUNANCASM2, OU=HUNCA, O=湖南省数字认证服务中心有限公司, L=长沙市, S=湖南省, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN|CN = JXCA_TEST, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN",
                    "")))
                {
                    return false;
                }
                if (!JITDSignOcx.GetCertInfo("SC", 0, "").ToString().Contains("O="))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "JXNNCA驱动判断是否为个人证书：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace);
                return false;
            }
            finally
            {
                JITDSignOcx.Finalize();
            }
        }

        /// <summary>
        /// 是否需要根证书检测
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Always reports that no root certificate check is needed, whatever certificate is on
            // the token.
            return false;
        }
    }
}
