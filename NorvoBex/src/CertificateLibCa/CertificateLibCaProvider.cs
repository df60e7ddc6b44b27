/*
 * Loads a signing certificate and an encryption certificate through a certificate collection
 * component, then uses them to sign, verify, seal and open data and to report fields of the
 * signing certificate. The shared collection ccert is created by CAInit and must exist before the
 * load methods, the PIN checks or file-based sealing run; only the two verify methods create it
 * themselves when it is null. Signing and opening depend on a PIN held in CValue, which may be
 * filled from a registry value decrypted with a device serial and is then confirmed or replaced
 * through a dialog by EnsureUserPin. The class also emits the HTML script and object tags for the
 * client page and fixed settings requested by the base class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using CertificateLib;

namespace CertificateLibCa
{
    class CertificateLibCaProvider : NorvoBex.CommonCA
    {
        #region 成员函数定义区
        /// <summary>
        /// Signing certificate picked by LoadSignCert; the getters below load it on demand when it
        /// is null.
        /// </summary>
        private CertificateLib.CertificateXClass cert = null;
        /// <summary>
        /// Encryption certificate picked by LoadEncryptCert; it is used to seal and open envelopes
        /// and to report its base64 content.
        /// </summary>
        private CertificateLib.CertificateXClass psignByDecrypt = null;
        /// <summary>
        /// Shared collection used to load and create certificates and as the target of the
        /// late-bound CheckPassWord call. Each load method sets its filter properties on this same
        /// object before calling Load, so whichever load ran last leaves its settings in place.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass ccert = null;
        /// <summary>
        /// Current user PIN. An empty string means no confirmed PIN, and SignData and GetDecryptSK
        /// then return "" without touching a certificate.
        /// </summary>
        private string CValue = "";
        private string[] ProgIDs = { "", "" };//可选
        #endregion
        #region 成员函数实现区
        #region 实现父类中的抽象方法（必须）
        public override int CAType()
        {
            return 272;
        }

        /// <summary>
        /// Creates the collection and returns 1, or logs and returns 0 if construction throws. The
        /// issign argument is not read.
        /// </summary>
        public override int CAInit(int issign)
        {
            try
            {
                ccert = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("调用控件初始化失败。" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDs;
        }

        /// <summary>
        /// Drops both certificates and the collection and clears the PIN. Loading, PIN checks and
        /// file-based sealing need CAInit to run again after this.
        /// </summary>
        public override void CAClose()
        {
            ccert = null;
            cert = null;
            psignByDecrypt = null;
            CValue = "";
        }

        /// <summary>
        /// Loads certificates with key-usage filter 32 and interface setting 2, and retries with
        /// interface setting 1 when nothing matches. One match is taken directly; several matches
        /// open a selection dialog. Example: if the first Load returns 0 and the retry returns 3,
        /// the user picks from the dialog. No match or any exception gives false.
        /// </summary>
        public bool LoadSignCert()
        {
            try
            {
                //开打签名证书
                ccert.CryptoInterface = 2;
                ccert.ProviderModuleName = "";
                ccert.Quiet = 1;
                ccert.CF_KeyUsage = 32;
                // Load returns the number of certificates that match the current filter settings,
                // and GetAt and the dialog choose from that result.
                int certCount = ccert.Load();
                if (certCount == 0)
                {
                    ccert.CryptoInterface = 1;
                    ccert.ProviderModuleName = "";
                    ccert.Quiet = 1;
                    ccert.CF_KeyUsage = 32;
                    certCount = ccert.Load();
                }
                if (certCount == 0)
                {
                    return false;
                }
                else if (certCount == 1)
                {
                    cert = (CertificateLib.CertificateXClass)ccert.GetAt(0);
                    return true;
                }
                else
                {
                    cert = (CertificateLib.CertificateXClass)ccert.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowLog("打开证书失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);

                return false;
            }

        }
        /// <summary>
        /// Same two-step load as LoadSignCert but with key-usage filter 16, and the result is
        /// stored in psignByDecrypt instead of cert.
        /// </summary>
        public bool LoadEncryptCert()
        {
            try
            {
                ccert.CryptoInterface = 2;
                ccert.ProviderModuleName = "";
                ccert.Quiet = 1;
                ccert.CF_KeyUsage = 16;
                int certCount = ccert.Load();
                if (certCount == 0)
                {
                    ccert.CryptoInterface = 1;
                    ccert.ProviderModuleName = "";
                    ccert.Quiet = 1;
                    ccert.CF_KeyUsage = 16;
                    certCount = ccert.Load();
                }
                if (certCount == 0)
                {
                    return false;
                }
                else if (certCount == 1)
                {
                    psignByDecrypt = (CertificateLib.CertificateXClass)ccert.GetAt(0);
                    return true;
                }
                else
                {
                    psignByDecrypt = (CertificateLib.CertificateXClass)ccert.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowLog("打开证书失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Succeeds only when both certificates load. Because &amp;&amp; short-circuits, the
        /// encryption certificate is not loaded when the signing load fails. None of the three
        /// arguments is read.
        /// </summary>
        public override int CertInit(int issign, string tag1, string tag2)
        {
            try
            {
                if (LoadSignCert() && LoadEncryptCert())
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
                ShowLog("初始化证书失败"+ex.Message+Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {

                // If the certificate is still null after the load attempt, reading the property
                // throws, and the catch logs and returns "". The getters below follow the same
                // pattern.
                if (cert == null)
                    LoadSignCert();
                return cert.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书序列号失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (cert == null)
                    LoadSignCert();
                // The friendly name is cut at the first '#', since the lazy group stops at the
                // first match: "Unit A#123#x" gives "Unit A". A name without '#' is returned
                // whole.
                string unitName = cert.FriendlyName;
                System.Text.RegularExpressions.Regex regexp = new System.Text.RegularExpressions.Regex("(.*?)#", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                System.Text.RegularExpressions.MatchCollection mc = regexp.Matches(unitName);
                if (mc.Count > 0)
                {
                    unitName = mc[0].Groups[1].Value;
                }
                return unitName;
            }
            catch (Exception ex)
            {
                ShowLog("获取单位名称失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (cert == null)
                    LoadSignCert();
                return cert.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效期失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The issuer is returned whatever value tag has.
        /// </summary>
        public override string GetCertDN(string tag)
        {
            try
            {
                if (cert == null)
                    LoadSignCert();
                return cert.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书申请单位失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns the certificate's organization code property.
        /// </summary>
        public override string GetCertSubject()
        {
            try
            {
                if (cert == null)
                    LoadSignCert();
                return cert.OrganizationCode;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书版本失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (cert == null)
                    LoadSignCert();
                return cert.Content;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书base64内容失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Only when config[sec].com exists in the startup folder does this decrypt the
        /// registry-stored PIN for the device serial and copy it into CValue. Otherwise it returns
        /// "" and leaves CValue as it was.
        /// </summary>
        public string GetStoredUserPin()
        {
            string sDeviceNum = GetDeviceNum();
            string keypin = "";
            if (System.IO.File.Exists(Application.StartupPath + "\\config[sec].com"))
            {
                keypin = DecryptStoredPin(sDeviceNum);
                CValue = keypin;
            }
            return keypin;
        }

        /// <summary>
        /// If CValue is set and CheckPassWord accepts it, nothing changes. Otherwise the PIN dialog
        /// is shown once and the entered value is checked: a match is stored in CValue, and
        /// anything else clears CValue and shows an error message. Callers test CValue for ""
        /// afterwards to decide whether to go on.
        /// </summary>
        public void EnsureUserPin()
        {
            string strPin = "";

            if (CValue != "" && CValue != null)
            {
                // CheckPassWord is invoked by reflection on the collection, and its result is
                // compared as the string "1".
                if (ccert.GetType().InvokeMember("CheckPassWord", System.Reflection.BindingFlags.InvokeMethod, null, ccert, new object[] { CValue }).ToString() != "1")
                {
                    PinDialogs.PinDialog SM = new PinDialogs.PinDialog();
                    SM.ShowDialog();
                    strPin = SM.InputUserKey();
                    // Clearing CValue here does not end the method. The check below still runs and
                    // sets the final value.
                    if (SM.exit == "1") CValue = "";

                    // An empty entry only shows a prompt. The empty string is still passed to
                    // CheckPassWord below, which decides the outcome.
                    if (strPin == "")
                    {
                        CValue = "";
                        MessageBox.Show("请输入证书用户口令");
                    }

                    if (ccert.GetType().InvokeMember("CheckPassWord", System.Reflection.BindingFlags.InvokeMethod, null, ccert, new object[] { strPin }).ToString() == "1")
                    {
                        CValue = strPin;
                    }
                    else
                    {
                        CValue = "";
                        MessageBox.Show("证书用户口令错误");
                    }
                }
            }
            else
            {
                // No PIN is held, so the same dialog-and-check sequence runs without a first
                // check.
                PinDialogs.PinDialog SM = new PinDialogs.PinDialog();
                SM.ShowDialog();
                strPin = SM.InputUserKey();
                if (SM.exit == "1") CValue = "";

                if (strPin == "")
                {
                    CValue = "";
                    MessageBox.Show("请输入证书用户口令");
                }

                if (ccert.GetType().InvokeMember("CheckPassWord", System.Reflection.BindingFlags.InvokeMethod, null, ccert, new object[] { strPin }).ToString() == "1")
                {
                    CValue = strPin;
                }
                else
                {
                    CValue = "";
                    MessageBox.Show("证书用户口令错误");
                   
                }
            }

        }

        /// <summary>
        /// When the marker file exists, the PIN is first taken from the registry using the device
        /// serial read with the license value. EnsureUserPin then confirms it or prompts for it,
        /// and an empty result stops with "". The signing certificate is reloaded on every call,
        /// which can open the selection dialog again, before the PIN is set and the PKCS#1
        /// signature string is produced. The repeat argument is not read.
        /// </summary>
        public override string SignData(string originInfo, short repeat)
        {
          
            string keypin = "";
            try
            {
                if (System.IO.File.Exists(Application.StartupPath + "\\config[sec].com"))
                {
                    keypin = DecryptStoredPin(GetDeviceNumWithLic("YOUR_LICENSE_SN"));
                    CValue = keypin;
                }
                EnsureUserPin();
                if (CValue == "")
                    return "";
                LoadSignCert();
                cert.UserPIN = CValue;
                string strSign= cert.PKCS1String(originInfo);
                
                return strSign;
            }
            catch (Exception ex)
            {
                // The log message includes the data that was to be signed.
                ShowLog("证书进行签名失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace + "待签名数据：" + originInfo);
                return "";
            }

            
        }

        /// <summary>
        /// Builds a certificate from the base64 text in CertList and checks the PKCS#1 signature of
        /// originInfo. It returns "0" when PKCS1Verify reports 1, and "1" on mismatch or on any
        /// exception. The remaining arguments are not read. DataVerifyOnServer uses the opposite
        /// codes.
        /// </summary>
        public override string DataVerify(string signValue, string CertList, string originInfo, short RootCert, string cadate, short repeat, short Device)
        {
            try
            {
                if (ccert == null)
                    ccert = new CertificateLib.CertificateCollectionXClass();
                CertificateLib.CertificateXClass verifyCert = (CertificateLib.CertificateXClass)ccert.CreateCertificateBase64(CertList);
                if (verifyCert.PKCS1Verify(originInfo, signValue).ToString() == "1")
                {

                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                // The log message includes the signature, the certificate text and the original
                // data.
                ShowLog("验签失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace + "签名数据：" + signValue + "证书：" + CertList + "原文：" + originInfo);
                return "1";
            }


        }

        /// <summary>
        /// Same check as DataVerify, but it returns "1" for a valid signature and "0" otherwise.
        /// Errors go to WriteLog at error level instead of ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string signValue, string CertList, string originInfo)
        {
            try
            {
                if (ccert == null)
                {
                    ccert = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCert = (CertificateLib.CertificateXClass)ccert.CreateCertificateBase64(CertList);
                if (verifyCert.PKCS1Verify(originInfo, signValue).ToString() == "1")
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
                WriteLog(NorvoBex.CABase.LogLevel.Error,"服务器端验签失败"+ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return "0";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {

                // The encryption certificate is loaded on demand. If it stays null, the property
                // access throws and "" is returned.
                if (psignByDecrypt == null)
                    LoadEncryptCert();
                return psignByDecrypt.Content;
            }
            catch (Exception ex)
            {
                ShowLog("获取加密证书base64内容失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If strPubCert names an existing file, that file's certificate seals origin. Otherwise
        /// the encryption certificate loaded from the collection is used. Either branch returns ""
        /// on exception.
        /// </summary>
        public override string GetEncryptSK(string origin, string strPubCert)
        {

            string outData = "";
            if (System.IO.File.Exists(strPubCert))
            {
                
                try
                {
                    ShowLog("进入加密");
                    // The PEM header and footer are removed and "\r\n" is stripped first, then
                    // lone "\n" and "\r", so text with any line-ending style becomes one bare
                    // base64 string.
                    string strCert = System.IO.File.ReadAllText(strPubCert).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    strCert = strCert.Replace("\n", "");
                    strCert = strCert.Replace("\r", "");
                    // This uses ccert without a null check, so CAInit must have run before the
                    // file branch.
                    CertificateLib.CertificateXClass fileCert = (CertificateLib.CertificateXClass)ccert.CreateCertificateBase64(strCert);
                    outData = fileCert.EnvSeal(origin);
                }

                catch (Exception ex)
                {
                    ShowLog("获取信封数据失败01" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("进入加密02");
                    LoadEncryptCert();
                   

                    outData = psignByDecrypt.EnvSeal(origin);
                }
                catch (Exception ex)
                {
                    ShowLog("获取信封数据失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                    return "";
                }
            }

            return outData;

        }

        /// <summary>
        /// Confirms the PIN through EnsureUserPin only, without the registry lookup that SignData
        /// does, then reloads the encryption certificate and opens the envelope. The EnvOpen result
        /// is treated as base64 and decoded as UTF-8, so "aGk=" becomes "hi". Failures return "".
        /// </summary>
        public override string GetDecryptSK(string outSK)
        {
            try
            {
                EnsureUserPin();
                if (CValue == "")
                    return "";
                LoadEncryptCert();
                psignByDecrypt.UserPIN = CValue;
                byte[] bKeyData = Convert.FromBase64String(psignByDecrypt.EnvOpen(outSK));
                return System.Text.Encoding.UTF8.GetString(bKeyData);
            }
            catch (Exception ex)
            {
                ShowLog("获取原文失败" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return "";
            }
        }

        //获取验证控件
        public override StringBuilder EpClientJS()
        {
            // The ServiceUrl app setting supplies the host used in both codebase URLs, with a
            // fallback when it is missing or empty.
            StringBuilder sb = new StringBuilder();
            string path = System.Configuration.ConfigurationManager.AppSettings["ServiceUrl"];
            if (string.IsNullOrEmpty(path)) path = "YOUR_LICENSE_SN";
            string version = "";
            if (System.Web.HttpContext.Current != null)
            {
                // Millisecond ranges from 0 to 999, so the query value looks like "/app?t=417" and
                // changes between requests. Outside an HTTP request, version stays "".
                version = System.Web.HttpContext.Current.Request.ApplicationPath + "?t=" + System.DateTime.Now.Millisecond.ToString();
            }
            sb.AppendLine("<script type=\"text/javascript\" src=\"/NorvoBex/JS/jquery.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"/NorvoBex/JS/iSignCtrl.js\"></script>");

            sb.AppendLine("<script type=\"text/javascript\" src=\"/NorvoBex/JS/489209b1-4f5b-457f-bba7-8dd546a31c5c.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"/NorvoBex/JS/unitescert.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"/NorvoBex/JS/base64.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"/NorvoBex/JS/Address.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"/NorvoBex/JS/svsclient.js\"></script>"); 
            sb.AppendLine("<script type=\"text/javascript\" src=\"/NorvoBex/JS/clientside.js?version=" + version + "\"></script>");
            sb.AppendLine("<OBJECT id=\"HBCASVSUNIT1\" classid=\"clsid:A94F3ACF-17D2-4cc6-868F-715D9A350983\" width=\"0\" height=\"0\" codebase=\"https://" + path + "/download/hebca.CAB#Version=9,20,0,1\"></OBJECT>");
            sb.AppendLine("<OBJECT ID=\"iSignatureHTML1\" WIDTH=0 HEIGHT=0 CLASSID=\"CLSID:A749FE48-EE55-4E39-9A43-F000ACC17E73\" CODEBASE=\"https://" + path + "/download/iSignatureHTML.cab#Version=3,2,0,4\"></OBJECT>");
            return sb;
        }

        //获取证书验证控件对象
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object id=\"WebAddress1\" classid=\"Address.dll#Address.WebAddress\" width=\"0\" height=\"0\"></object>");
            sb.AppendLine("<object id=\"EOSClass1\" classid=\"FinalInterface.dll#TaxSecurityTools.Access\" width=\"0\" height=\"0\"></object>");
            return sb;
        }

        //获取js验证对象
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        //获取Axd名称
        public override string EpClientAxdName()
        {
            return "";
        }

        //获取证书类型
        public override string ZhengShuType()
        {
            return "Internal";
        }

        public override string GetDeviceNum()
        {
            // The ActiveX control is added to a new Form between BeginInit and EndInit so that it
            // is set up before ReadSerial is called with argument 4.
            AxOCXTOCHENLib.AxOcxToChen DataForm = new AxOCXTOCHENLib.AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(DataForm)).BeginInit();
            Form frm = new Form();
            frm.Controls.Add(DataForm);
            ((System.ComponentModel.ISupportInitialize)(DataForm)).EndInit();
            try
            {
                String DeviceNum = "";
                DeviceNum = DataForm.ReadSerial(4);
                DataForm.Dispose();
                // A null or empty serial becomes "". Exceptions are logged and also give "", so
                // callers cannot tell the two cases apart.
                if (!string.IsNullOrEmpty(DeviceNum))
                {
                    return DeviceNum;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("获取设备ID异常！" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return "";
            }
            finally
            {
                DataForm = null;
            }
        }

        /// <summary>
        /// Same hosting as GetDeviceNum, but the license value is registered before the serial is
        /// read. A null serial becomes "". An exception is logged at error level and then rethrown,
        /// so SignData's catch handles it.
        /// </summary>
        public override string GetDeviceNumWithLic(string licsn)
        {
            AxOCXTOCHENLib.AxOcxToChen DataForm = null;
            try
            {
                DataForm = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(DataForm)).BeginInit();
                Form frm = new Form();
                frm.Controls.Add(DataForm);
                ((System.ComponentModel.ISupportInitialize)(DataForm)).EndInit();


                DataForm.XSAddAboutLicense(licsn);
                String DeviceNum = "";
                //key支持为空
                DeviceNum = DataForm.ReadSerial(4);
                DataForm.Dispose();
                if (DeviceNum == null)
                {
                    DeviceNum = "";
                }
                return DeviceNum;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,"获取盾ID异常！" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Creates a COM object from the fixed CLSID and calls CheckPassWord on it. The result is 1
        /// for accepted, 0 for rejected, and 2 when the call throws. Object creation sits outside
        /// the try, so a failure there reaches the caller.
        /// </summary>
        public override int CheckUserPin(string strPin)
        {
            object oskf = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{78BABC75-6DB6-4C87-A9B5-E8BF64E17D7F}")));
            try
            {
                if (oskf.GetType().InvokeMember("CheckPassWord", System.Reflection.BindingFlags.InvokeMethod, null, oskf, new object[] { strPin }).ToString() == "1")
                {
                    return 1;
                }
                else { return 0; }
            }
            catch(Exception ex)
            {
                ShowLog("验证密码出现异常。" + ex.Message + Environment.NewLine + "堆栈跟踪：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                oskf = null;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                // Nothing here can throw, so "0" is returned every time.
                return "0";

            }
            catch (Exception)
            {
                return "1";
            }
        }

        /// <summary>
        /// Supplies the PEM header and footer lines and a certificate type value for callers to
        /// use.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("HeaderData", "-----BEGIN CERTIFICATE-----\r\n");  //证书信息头
            dic.Add("TailData", "-----END CERTIFICATE-----\r\n");      //证书信息尾
            dic.Add("CerType", "800151");          //为空数值表示不检验证书算法类型
            return dic;
        }
        #endregion
        #endregion
        /// <summary>
        /// Registry subkey under the current user where stored PINs are kept as values named by
        /// device serial.
        /// </summary>
        public static string RegistryPath = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";
        /// <summary>
        /// Reads the value named by the serial. If it is non-empty, it is decrypted with Triple DES
        /// using a key made from the serial, padded on the right with '0' to 8 characters and then
        /// cut to 8: "A1B2" gives "A1B20000", and "0123456789" gives "01234567". A missing value or
        /// any exception gives "".
        /// </summary>
        public static string DecryptStoredPin(string sUSBID)
        {
            try
            {
                string storedValue = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, RegistryPath, sUSBID);
                if (storedValue != "")
                {

                    return NorvoBex.ComFunction.Decrypt3DES(storedValue, sUSBID.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }




        public static string ReadRegistryValue(Microsoft.Win32.RegistryKey parentKey, string subKeyPath, string valueName)
        {
            string value = "";
            // The subkey is opened with write access, and a missing subkey leaves the result "".
            Microsoft.Win32.RegistryKey subKey = parentKey.OpenSubKey(subKeyPath, true);

            if (subKey != null)
            {
                try
                {
                    // A missing value makes GetValue return null, so ToString throws and the empty
                    // catch leaves the result "".
                    value = subKey.GetValue(valueName).ToString();
                }
                catch (Exception) { }
            }
            return value;
        }
    }
}
