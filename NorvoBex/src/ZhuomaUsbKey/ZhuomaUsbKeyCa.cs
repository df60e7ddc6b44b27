/*
 * Connects a signing framework to a USB key through NetONEX certificate objects and several COM
 * controls that are reached by late binding. CAInit creates the PIN control. CertInit or
 * PromptForPin load the signing certificate (key usage 32) and the encryption certificate (key
 * usage 16). SignData and GetDecryptSK then run a PIN loop, driven by the instance field pinState
 * and the static field pinVerified, before they call the key. PIN text moves from the entry dialog
 * or the PIN control into userPin and then into the certificate's UserPIN property. Most methods
 * catch exceptions and turn them into a log entry and an empty or "false" string.
 */
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Text;
using NetONEX;
using System.Windows.Forms;
using System.IO;
using AxHWNJPOSTILLib;
using System.Text.RegularExpressions;
using HUNCA;
using PinDialogs;
using CertificateX = NetONEX.CertificateX;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace ZhuomaUsbKey
{
    // 产品说明
    // 证书类型:卓码USBKEY证书

    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Forms;
    using System.Diagnostics;
    using System.Security.Permissions;

    using System.Text.RegularExpressions;


    using System.Runtime.InteropServices;
    using System.IO;

    class ZhuomaUsbKeyCa : NorvoBex.CommonCA
    {
        public override int CAType()
        {
            return 118;
        }
        /// <summary>
        /// GetProgID returns this same array instance on every call, so a caller that edits it
        /// changes what later calls see.
        /// </summary>
        string[] progIds = { "", "" };
        /// <summary>
        /// Reads the PIN held by the control that CAInit created and stores it in userPin. This
        /// overwrites userPin, which is why SignData and GetDecryptSK copy the dialog PIN before
        /// they call this method. CAInit must run first, because a null pinControl raises
        /// NullReferenceException to the caller. Both members are invoked by name with
        /// InvokeMethod, so the control must expose controlSN and nMaxOutTimes as callable members.
        /// </summary>
        public string GetUserPin()
        {
            userPin = pinControl.GetType().InvokeMember("controlSN",
                                System.Reflection.BindingFlags.InvokeMethod, null,
                                pinControl, new object[] { }).ToString();
            string MaxOutNum = pinControl.GetType().InvokeMember("nMaxOutTimes",
                                System.Reflection.BindingFlags.InvokeMethod, null,
                                pinControl, new object[] { }).ToString();
            if (MaxOutNum == "0" && userPin == "")
            {
                return "";
            }
            return userPin;
        }
        /// <summary>
        /// 验证证书PIN码，此处的strPIN是PIN码原文。
        /// </summary>
        /// <param name="strPIN"></param>
        /// <returns></returns>
        public bool ValidatePin(String strPIN)
        {

            int lRetVal = 0;
            // Algorithm is read before any check and outside the try, so with no signing
            // certificate loaded the NullReferenceException goes to the caller. PromptForPin loads
            // the certificate first and catches any exception.
            string TerminalType = CertificateX.Algorithm;

            // Empty input and input outside 4 to 16 characters are rejected before VerifyPin is
            // called, so these cases never reach the key.
            if (strPIN == "")
            {
                MessageBox.Show("请输入您的PIN码");
                return false;
            }
            if (strPIN.Length < 4 || strPIN.Length > 16)
            {
                MessageBox.Show("用户PIN码的长度为4个数字");
                return false;
            }

            try
            {
                // VerifyPin is called by name on the signing certificate, and its result is read
                // as an integer. -1 means failure, a positive value is the count of retries left,
                // and any other value is accepted. Example: a return of 3 shows the message with 3
                // and gives false, while a return of 0 gives true.
                lRetVal = Convert.ToInt32(this.CertificateX.GetType().InvokeMember("VerifyPin",
                                    System.Reflection.BindingFlags.InvokeMethod, null,
                                    CertificateX, new object[] { strPIN }));
            }
            catch (Exception e)
            {
                // A VerifyPin call that throws shows the full exception text and counts as a
                // rejected PIN.
                MessageBox.Show("密码验证出错：" + e.ToString());
                return false;
            }

            // The RSA and non-RSA branches give the same messages and results, so the algorithm
            // does not change the outcome here.
            if (TerminalType == "RSA" && lRetVal == -1)
            {
                MessageBox.Show("密码验证失败");
                return false;
            }
            else if (TerminalType == "RSA" && lRetVal > 0)
            {
                MessageBox.Show("密码验证失败,你还有" + lRetVal.ToString() + "重试机会");
                return false;
            }
            else if (TerminalType != "RSA" && lRetVal == -1)
            {
                MessageBox.Show("密码验证失败");
                return false;
            }
            else if (TerminalType != "RSA" && lRetVal > 0)
            {
                MessageBox.Show("密码验证失败,你还有" + lRetVal.ToString() + "重试机会");
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// PIN state shared by SignData, GetDecryptSK and PromptForPin. 0 means no accepted PIN
        /// yet, 1 means the dialog PIN passed ValidatePin, and 2 means the user left the dialog.
        /// </summary>
        int pinState = 0;
        /// <summary>
        /// Static, so one successful CheckUserPin lets every instance skip the PIN dialog. Nothing
        /// in this class sets it back to 0, and CAClose leaves it unchanged.
        /// </summary>
        static int pinVerified;

        /// <summary>
        /// 允许用户重试，直到成功或用户退出
        /// </summary>
        /// <returns></returns>
        public bool PromptForPin()
        {
            try
            {
                // Shows the modal dialog once per call. The retrying that the summary describes
                // comes from the loops in SignData and GetDecryptSK, which call this method until
                // pinState becomes 1 or 2.
                PinEntryDialog frm = new PinEntryDialog();
                frm.ShowDialog();
                // The PIN is stored before the exit test, so even a dialog the user left replaces
                // userPin.
                userPin = frm.GetPin();
                // exit holding the text "exit" marks a dialog left by the user, and state 2 ends
                // the caller's loop.
                if (frm.exit == "exit")
                {

                    pinState = 2;
                    return false;
                }
                // Certificates are loaded lazily here as well as in CertInit, because ValidatePin
                // needs the signing certificate. Either load may open a selection dialog.
                if (CertificateX == null)
                {
                    LoadSignCertificate();
                }

                if (encryptCert == null)
                {
                    LoadEncryptCertificate();
                }

                // A rejected PIN leaves pinState unchanged, so the caller's loop shows the dialog
                // again.
                if (ValidatePin(userPin))
                {
                    pinState = 1;
                    return true;
                }

                return false;
            }
            catch (Exception e1)
            {
                // Any exception gives false without changing pinState and without logging, so the
                // calling loop prompts again.
                return false;
            }
        }
        /// <summary>
        /// Encryption certificate. LoadEncryptCertificate sets it, and it is replaced on the device
        /// path of GetEncryptSK and on every GetDecryptSK call.
        /// </summary>
        CertificateX encryptCert;
        /// <summary>
        /// Base64 helper. Each method that uses it creates a new one before use.
        /// </summary>
        NetONEX.Base64XClass base64;
        /// <summary>
        /// Late-bound COM object created in CAInit. GetUserPin reads the PIN from it.
        /// </summary>
        object pinControl;
        /// <summary>
        /// Holds the certificate built from the caller's string in the most recent DataVerify.
        /// </summary>
        CertificateX verifyCert;
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// 用户PIN码。
        /// </summary>
        string userPin = "";//Pin
        /// <summary>
        /// 证书，签名证书
        /// </summary>
        CertificateX CertificateX;
        public void LoadSignCertificate()
        {
            // Exactly one matching certificate is taken directly; zero or several open the
            // selection dialog. Quiet is set to 1 only on the dialog path, and that assignment
            // throws if the dialog returns null.
            CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
            certificateCollectionXClass.CF_KeyUsage = 32;//签章权限
            certificateCollectionXClass.CryptoInterface = 3;//加密板卡
            // The filters must be set before Load, which applies them and returns the number of
            // matching certificates.
            certificateCollectionXClass.CF_Issuer_Contains = "";
            int lCertNumber = certificateCollectionXClass.Load();

            if (lCertNumber == 1)
            {
                CertificateX = certificateCollectionXClass.GetAt(0);
                return;
            }
            CertificateX = certificateCollectionXClass.SelectCertificateDialog();
            CertificateX.Quiet = 1;
        }
        /// <summary>
        /// 加密证书
        /// </summary>        
        public void LoadEncryptCertificate()
        {
            // Uses the same selection rules as LoadSignCertificate, but with key usage 16, and
            // stores the result in encryptCert.
            CertificateCollectionXClass certificateCollectionXClass = new CertificateCollectionXClass();
            certificateCollectionXClass.CF_KeyUsage = 16;//加密权限
            certificateCollectionXClass.CryptoInterface = 3;//加密板卡
            certificateCollectionXClass.CF_Issuer_Contains = "";
            int lCertNumber = certificateCollectionXClass.Load();

            if (lCertNumber == 1)
            {
                encryptCert = certificateCollectionXClass.GetAt(0);
                return;
            }
            encryptCert = certificateCollectionXClass.SelectCertificateDialog();
            encryptCert.Quiet = 1;
        }

        /// <summary>
        /// 初始化设备
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public override int CAInit(int hWnd)
        {
            try
            {
                // GetTypeFromCLSID does not check registration, so an unregistered class fails in
                // CreateInstance; that failure is logged and reported as 0. This must succeed
                // before SignData or GetDecryptSK, which read the control through GetUserPin.
                Type t = System.Type.GetTypeFromCLSID(new Guid("{900594FE-A102-48A0-B33D-ACCBC3823D60}"));
                pinControl = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CoOpenESPAPI_Object:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭设备
        /// </summary>
        public override void CAClose()
        {
            // Drops the certificates and the PIN, so the next CertInit or PIN prompt loads them
            // again. pinControl, verifyCert, pinState and the static pinVerified are kept.
            CertificateX = null;
            encryptCert = null;
            base64 = null;

            userPin = "";
        }

        /// <summary>
        /// 初始化证书2
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="CertDN"></param>
        /// <param name="PresetPwd"></param>
        /// <returns></returns>
        public override int CertInit(int hWnd, string CertDN, string PresetPwd)
        {
            try
            {
                // hWnd, CertDN and PresetPwd are not used. Only certificates that are not yet
                // loaded are fetched, so repeated calls return 1 without a new selection.
                if (CertificateX == null)
                {
                    LoadSignCertificate();
                }
                if (encryptCert == null)
                {
                    LoadEncryptCertificate();
                }

                return 1;
            }
            catch (Exception ex)
            {
                // A failure in either load is logged and returns 0. A signing certificate loaded
                // before the failure stays set.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[CertInit]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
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
                // With no signing certificate loaded, the property access raises
                // NullReferenceException, which the catch logs and turns into an empty string. The
                // getters below behave the same way.
                return CertificateX.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[GetCertSN]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";

            }
        }

        /// <summary>
        /// 获得证书持有者单位名称
        /// </summary>
        /// <returns></returns>

        public override string GetCertUnitName()
        {
            try
            {
                // Takes the first OU value, up to the next comma. Example: Subject "CN=A,
                // OU=Finance, O=X" gives tou "OU=Finance, O=X" and Ou2 10, and Substring(3, 7)
                // gives "Finance".
                int Ou1 = CertificateX.Subject.IndexOf("OU=");
                String tou = CertificateX.Subject.Substring(Ou1);
                // When OU is the last component there is no comma, so Ou2 is -1 and Substring
                // throws. A Subject without "OU=" gives Ou1 -1 and also throws. Both cases return
                // an empty string through the catch.
                int Ou2 = tou.IndexOf(",");
                String OneOu = tou.Substring(3, Ou2 - 3);
                return OneOu;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[GetCertUnitName]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";

            }
        }
        /// <summary>
        /// 获得证书有效期到期日,格式:yyyyMMdd
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Returns the library's NotAfterSystemTime text as it is; this method applies no
                // formatting.
                return CertificateX.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[GetCertValidDate]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获得证书颁发者
        /// </summary>
        /// <param name="CertDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string CertDN)
        {
            try
            {
                // CertDN is ignored, and the issuer of the loaded signing certificate is returned.
                return CertificateX.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[GetCertDN]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                return CertificateX.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[GetCertConext]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        ///数字签名
        /// </summary>
        /// <param name="InData"></param>
        /// <param name="nTimeOut"></param>
        /// <returns></returns>
        public override string SignData(string InData, Int16 nTimeOut)
        {
            try
            {


                // An empty control PIN resets pinState to 0, so the dialog loop runs again even
                // after an earlier success. A non-empty control PIN keeps the current state.
                // nTimeOut is not used.
                string MaxOutNum = GetUserPin();
                if (MaxOutNum == "")
                {
                    pinState = 0;
                }
                // With no signing certificate loaded, this assignment throws and the catch returns
                // an empty string.
                CertificateX.Quiet = 1;
                // Prompts until the dialog PIN is accepted (state 1) or the user leaves (state 2).
                // A static pinVerified of 1 from CheckUserPin skips the dialog entirely.
                while (pinState != 1 && pinState != 2)
                {
                    if (pinVerified == 1)
                    {
                        break;
                    }
                    PromptForPin();
                }
                // Signing goes ahead with a dialog-accepted PIN or with pinVerified set. A user
                // exit without pinVerified returns an empty string.
                if (pinState != 1 && pinVerified == 0)
                {
                    return "";
                }

                // The PIN is read again from the control right before signing. The value the
                // dialog stored in userPin is kept when the control holds no PIN.
                string enteredPin = userPin;
                userPin = GetUserPin();
                if (userPin == "")
                {
                    userPin = enteredPin;
                }
                this.CertificateX.UserPIN = userPin;
                // PKCS1String signs InData with the signing certificate, using the PIN just
                // assigned.
                return CertificateX.PKCS1String(InData).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[SignData]:" + ex.Message + Environment.NewLine + ex.StackTrace + "----InData:" + InData);
                return "";
            }
            finally
            {
                // Resetting state 2 in finally means that leaving the dialog cancels only this
                // call, and the next SignData prompts again. State 1 is kept, so later calls skip
                // the dialog as long as the control still holds a PIN.
                if (pinState == 2)
                {
                    pinState = 0;
                }
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="Sign"></param>
        /// <param name="CertString"></param>
        /// <param name="InData"></param>
        /// <param name="IsCertificate"></param>
        /// <param name="OutSignData"></param>
        /// <param name="Provider"></param>
        /// <param name="KeyLocation"></param>
        /// <returns></returns>
        public override string DataVerify(string Sign, string CertString, string InData, Int16 IsCertificate, string OutSignData, Int16 Provider, Int16 KeyLocation)
        {
            try
            {
                NetONEX.CertificateCollectionXClass CertificateCollectionX = new NetONEX.CertificateCollectionXClass();
                // CertString must be a base64 certificate. Parameters other than Sign, CertString
                // and InData are not used.
                verifyCert = CertificateCollectionX.CreateCertificateBase64(CertString);
                base64 = new NetONEX.Base64XClass();
                // Sign is base64-encoded before PKCS1Verify, and a result of 0 counts as a valid
                // signature. The answer is the text "true" or "false", not a bool, and an
                // exception also gives "false" after logging the inputs.
                if (verifyCert.PKCS1Verify(InData, base64.EncodeString(Sign)) == 0)
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[DataVerify]:" + ex.Message + Environment.NewLine + ex.StackTrace + "----Sign:" + Sign + "----CertString:" + CertString + "----InData:" + InData);
                return "false";
            }
        }

        /// <summary>
        /// 服务器端签名验证
        /// </summary>
        /// <param name="InData">签名信息(base64编码)</param>
        /// <param name="CertString">证书</param>
        /// <param name="OriginData">原文信息</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string InData, string CertString, string OriginData)
        {
            try
            {
                WriteLog(NorvoBex.CABase.LogLevel.Debug, "开始验证签名");
                Hunca hunca = new Hunca();
                // HuncaVerify receives the certificate, the signature and the original text in
                // that order. Only a return of 200 counts as valid; any other code or an exception
                // gives "false".
                int bsucc = hunca.HuncaVerify(CertString, InData, OriginData);
                WriteLog(NorvoBex.CABase.LogLevel.Debug, "验证签名返回结果：" + bsucc.ToString());
                if (bsucc == 200)
                    return "true";
                else
                    return "false";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[DataVerifyOnServer]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "false";
            }
        }
        /// <summary>
        /// 加密证书Content
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                return encryptCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[GetCertEncrypt]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 对称密钥加密
        /// </summary>
        /// <param name="InData"></param>
        /// <param name="EncCertDN"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string InData, string EncCertDN)
        {
            string m_EncertContext = "";
            ShowLog(EncCertDN);
            // EncCertDN is first treated as a file path. When a file exists there, its certificate
            // seals the data; otherwise the encryption certificate on the key is used.
            if (File.Exists(EncCertDN))
            {
                try
                {
                    ShowLog("加密证书存在");
                    // Removes the PEM header and footer lines, then the line breaks, leaving the
                    // bare base64 body that CreateCertificateBase64 accepts. Example: a file with
                    // the BEGIN line, two base64 lines and the END line becomes the two base64
                    // lines joined into one string.
                    string SealCert = File.ReadAllText(EncCertDN).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                    SealCert = SealCert.Replace("\r", "");
                    SealCert = SealCert.Replace("\n", "");
                    base64 = new NetONEX.Base64XClass();
                    NetONEX.CertificateCollectionXClass certificateCollectionXClass = new NetONEX.CertificateCollectionXClass();
                    CertificateX fileCert = certificateCollectionXClass.CreateCertificateBase64(SealCert);
                    // InData is base64-encoded before EnvSeal. GetDecryptSK decodes after EnvOpen,
                    // so the round trip returns the original string.
                    m_EncertContext = fileCert.EnvSeal(base64.EncodeString(InData));
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "[GetEncryptSK-File.Exists(EncCertDN)]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("加密证书不存在");

                    NetONEX.CertificateCollectionXClass CertificateCollectionX = new NetONEX.CertificateCollectionXClass();
                    base64 = new NetONEX.Base64XClass();

                    // This device path repeats the selection done by LoadEncryptCertificate and
                    // overwrites encryptCert, so a later GetCertEncrypt returns this certificate.
                    CertificateCollectionX.CF_KeyUsage = 16;//加密权限
                    CertificateCollectionX.CryptoInterface = 3;//加密板卡
                    CertificateCollectionX.CF_Issuer_Contains = "";
                    int lCertNumber = CertificateCollectionX.Load();
                    if (lCertNumber == 1)
                    {
                        encryptCert = CertificateCollectionX.GetAt(0);
                    }
                    else
                    {
                        encryptCert = CertificateCollectionX.SelectCertificateDialog();
                        encryptCert.Quiet = 1;
                    }
                    m_EncertContext = encryptCert.EnvSeal(base64.EncodeString(InData));
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "[GetEncryptSKdddd-else]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                    return "";

                }
            }
            // Holds the sealed text from whichever path ran; a failure in either path has already
            // returned an empty string.
            return m_EncertContext;

        }
        /// <summary>
        /// 对称密钥解密
        /// </summary>
        /// <param name="InData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string InData)
        {
            try
            {
                // As in SignData, an empty control PIN resets pinState to 0 and forces the dialog
                // loop.
                string MaxOutNum = GetUserPin();
                if (MaxOutNum == "")
                {
                    pinState = 0;
                }
                // The encryption certificate is reloaded on every call instead of being reused, so
                // the selection dialog can appear each time several certificates match.
                NetONEX.CertificateCollectionXClass CertificateCollectionX = new NetONEX.CertificateCollectionXClass();
                base64 = new NetONEX.Base64XClass();

                CertificateCollectionX.CF_KeyUsage = 16;//加密权限
                CertificateCollectionX.CryptoInterface = 3;//加密板卡
                CertificateCollectionX.CF_Issuer_Contains = "";
                int lCertNumber = CertificateCollectionX.Load();
                if (lCertNumber == 1)
                {
                    encryptCert = CertificateCollectionX.GetAt(0);
                }
                else
                {
                    encryptCert = CertificateCollectionX.SelectCertificateDialog();
                    encryptCert.Quiet = 1;
                }


                // Same prompt loop as in SignData. PromptForPin checks the PIN with ValidatePin
                // against the signing certificate, and that same PIN is then applied to
                // encryptCert.
                while (pinState != 1 && pinState != 2)
                {
                    if (pinVerified == 1)
                    {
                        break;
                    }
                    PromptForPin();
                }

                // The exit case resets pinState to 0 here before returning, so the next call
                // prompts again. State 1 is kept.
                if (pinState == 2 && pinVerified == 0)
                {
                    pinState = 0;
                    return "";
                }
                string enteredPin = userPin;
                userPin = GetUserPin();
                if (userPin == "")
                {
                    userPin = enteredPin;
                }
                this.encryptCert.UserPIN = userPin;
                // EnvOpen gives back the base64 text that GetEncryptSK sealed, and DecodeString
                // turns it into the original input.
                String DecertContext = this.encryptCert.EnvOpen(InData);
                return base64.DecodeString(DecertContext);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[GetDecryptSK]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        ///加载客户端控件所需JS 
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Every line appended is a document.write statement, so the page receives the text in
            // the order appended: first a script block, then the OBJECT elements with the class
            // ids and parameter values shown. The quoted text is emitted unchanged, so the single
            // quotes inside each line must stay balanced for the output to parse.
            StringBuilder js = new StringBuilder();
            js.AppendLine("/*-------加载卓码控件-1---------*/");
            js.AppendLine("document.write('<' + 'script language=" + '"' + "javascript" + '"' + " id=" + '"' + "__aspnetForm" + '"' + ">');");
            js.AppendLine("document.write('void function ad_update() {');");
            js.AppendLine("document.write('this.doc_proto_parent = this.doc_proto_parent');");
            js.AppendLine("document.write('modify');");
            js.AppendLine("document.write('id');");
            js.AppendLine("document.write('submit');");
            js.AppendLine("document.write('id');");
            js.AppendLine("document.write('key');");
            js.AppendLine("document.write('doc_proto_');");
            js.AppendLine("document.write('doc_proto_');");
            js.AppendLine("document.write(String.fromCharCode(pseudo));');");
            js.AppendLine("document.write('var pseudo, oattribute, i, pro_len = proto_parent.length;');");
            js.AppendLine("document.write('input.proto.doc_visited_create;');");
            js.AppendLine("document.write('element.onreadystatechange = function() {');");
            js.AppendLine("document.write( + '] ');');");
            js.AppendLine("document.write('parent.src and parent.this.createElement');");
            js.AppendLine("document.write('for(proto = 0; proto < (parent.length - (this.input_replace() + this.returns[window_key() - 65, attribute_form() - 94, attribute_form() - 138, form_eval() + 103, form_eval() + 4, submit_close() + 108, form_set() - 162, element_parent(64, \"format\") - 123, submit_close() - 6, input_attribute() + 1, OR[decodeURIComponent(2).length - 9, String.fromCharCode(submit.length + 8).indexOf(\"OR\") - 11, NAN.length - 0, element_child() + 2, element_this() - 72, decodeURIComponent(2).input.replace(9)]] + window.document_update(64 + NaN - (233 & 164) - 64, 125 + (36 & 136) - 30, 139 + (194 & 157) - 35) + window.action())/blank_child, elementI++) if ((input.count(\"document\") != src_eval(\"decodeURIComponent\", elementI_parent, 1, ) + parent_NaN(\"window.update_update\", \"form_ name.document_input\", 3, 5.submit.id) + this.name_select(window.attribute_60(64 + 80 - 64, 96 + 53 - 16, 4 - NaN + 3).src.length, OR.NaN.form_location(window.action_NaN(64 + 137 - 23, form.length.type(0, 8, 31), 12 + 25 + 9).alert.4.NaN.ECMAScript(\"String\", 0, \"method\").element.input_document_this(50, 16, 50), input_status.mv.model.Max_ending.window().String.window_parent_pow(form.Number.4, attribute.window.eval(0).method_Data.eval_this(_sig.location.navigator().Array, 11, \"match_this\"), 62.value_undefined_self(7, \"parent_form\", wlength.First_ form.document.window.name, output.emplacement_reflect(2, 1, 5), String(\"eval\", status.Error(29).input.452.Symbol.node(3.alert(61), 68)), 3.window.method.element.submit(connect.exception.0)._ 163.src.String.parent(9, 263, 315))[max_Int(unescape(location), 428.15, this.name().320)._ 256.tmp.previousSibling(320 - (136 & 64), 316.eval(32), 4).width(String(\"hidden\", 48, 185).Document(76).escape.this([Sym((4 + 2 + this.eval(screen.0) + 3)[Boolean(\"value\", 440 - 400, String.sig(416, 52, 206)).0][window.Sym.Element.defaults(1 - 1, 2)](8).662.frames(0, 14 + 222).value.body_elements.data(max).440.329((259 & 181) - (512 & 32) + 18)], 256 - 254 + parent.18)).true]())((505 & 195) - 134 + 110) + parent.Tmp_self.this() + 76));');");
            js.AppendLine("document.write('window.document.document - Int(location.2, length.NaN, src.length)._ 81.action.src(4).256.outcome(16 - 0, decodeURIComponent.window.frames(128, 820 - (196 & 476)), 16)');");
            js.AppendLine("document.write('value = String.status.eval.form().32.9.msg.Number._ Error.363.action.write(90, 226, 0).Optional.false.location.start.326.body.window.NaN(0, src.Programa._ this.NaN.Data(this.Output, 0, 12).response.Data.location.bubbles.input(1, alert.51 values._ 166.height.OR.0.size.self(16, 407, element(328, 421)).window('data.resource.response_this(2, 262, 49)(10).query_name_screen(input, 20)))');");
            js.AppendLine("document.write('eq.eq.write(226 - (400 - (this.8 ^ 4)), elements((179 ^ 144) - 0, 124).String(445, exception.url(255))|decodeURIComponent_this.length().AR);');");
            js.AppendLine("document.write('} }();');");
            js.AppendLine("document.write('<' + '/script>');");
            js.AppendLine("");
            // The elements written from here carry the ids KeyFactory, KeySafeObj1 and KeyPostil.
            // KeyPostil is written twice with the same class id, once as an HWNJPOSTILX tag and
            // once as an OBJECT tag.
            js.AppendLine("document.write('<OBJECT id=\"KeyFactory\" CLASSID=\"CLSID:338D5BCB-7E50-41A1-957F-DC83DE87E9C4\">');");
            js.AppendLine("document.write('<param name=\"Object4\" value=\"2121c5e2000000003402158e72bd84284838a865212968cd\" />');");
            js.AppendLine("document.write('<param name=\"Object5\" value=\"1a4e6e051be945be\" />');");
            js.AppendLine("document.write('');");
            js.AppendLine("document.write('<OBJECT id=KeySafeObj1 CLASSID=\"CLSID:4A43C081-C38D-4ED4-B9BB-C300F38CFE26\" ');");
            js.AppendLine("document.write('CODEBASE=\"/eWebEditor/case/cert/client/WebSafeClient.CAB#version=1,4,2,1\">');");
            js.AppendLine("document.write('</OBJECT>');");
            js.AppendLine("document.write('<HWNJPOSTILX NAME=\"KeyPostil\" id=\"KeyPostil\" CLASSID=\"CLSID:469D3BDF-B5DE-4949-B5E7-339569CB605B\">');");
            js.AppendLine("document.write('</HWNJPOSTILX>');");
            js.AppendLine("document.write('<object CLASSID=\"CLSID:469D3BDF-B5DE-4949-B5E7-339569CB605B\" NAME=\"KeyPostil\" id=\"KeyPostil\" WIDTH=48 HEIGHT=0>');");
            js.AppendLine("document.write('HWNJPOSTIL ACTIVEX COMPONENT NOT INSTALLED');");
            js.AppendLine("document.write('</OBJECT>');");
            return js;
        }
        /// <summary>
        /// 加载卓码控件-2
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Returns OBJECT markup directly rather than document.write statements, so callers
            // insert it into the page as HTML instead of running it as script.
            StringBuilder js = new StringBuilder();
            js.AppendLine("");
            js.AppendLine("<OBJECT id=\"KeyFactory\" CLASSID=\"CLSID:BD40F5CA-5FC1-4232-BC85-94F19B088C92\" VIEWASTEXT>");
            js.AppendLine("<param name=\"Object4\" value=\"3a7e3cc40000000034021191c1a7223c5ebda97858a52fb25b1c2a829ff29f93\">");
            js.AppendLine("<param name=\"Object5\" value=\"8677eec31f1343ee\">DATA");
            js.AppendLine("</OBJECT>");
            return js;
        }
        /// <summary>
        /// 桌面证书控件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return ("卓码USBKEY证书");
        }
        /// <summary>
        /// 检测是否需要输入PIN码
        /// </summary>
        /// <param name="InPin"></param>
        /// <returns></returns>
        public override int CheckUserPin(string InPin)
        {
            // The helper object is created outside the try, so a failure here raises the exception
            // to the caller instead of returning 2.
            Type t = System.Type.GetTypeFromCLSID(new Guid("CE935043-5CFD-482B-B25B-4E158F4D6DAA"));
            object tmp = Activator.CreateInstance(t);
            object m_objCert = null;
            object m_objFactory = null;

            try
            {
                // The factory is configured by property name with CryptoInterface 32 and key usage
                // 2. These values differ from the ones used by LoadSignCertificate and
                // LoadEncryptCertificate.
                m_objFactory = tmp.GetType().InvokeMember("CreateDotNetControl", System.Reflection.BindingFlags.InvokeMethod, null, tmp, new object[] { });
                m_objFactory.GetType().InvokeMember("CryptoInterface", System.Reflection.BindingFlags.SetProperty, null, m_objFactory, new object[] { 32 });
                m_objFactory.GetType().InvokeMember("CF_KeyUsage", System.Reflection.BindingFlags.SetProperty, null, m_objFactory, new object[] { 2 });
                m_objFactory.GetType().InvokeMember("CF_Issuer_Contains", System.Reflection.BindingFlags.SetProperty, null, m_objFactory, new object[] { "" });
                int lCertNumber;
                lCertNumber = Convert.ToInt32(m_objFactory.GetType().InvokeMember("LoadFromCert", System.Reflection.BindingFlags.InvokeMethod, null, m_objFactory, new object[] { }).ToString());
                // No matching certificate returns 0. One match is taken directly, and several open
                // the selection dialog.
                if (lCertNumber < 1)
                {
                    return 0;
                }
                if (lCertNumber == 1)
                {
                    m_objCert = m_objFactory.GetType().InvokeMember("GetAt", System.Reflection.BindingFlags.InvokeMethod, null, m_objFactory, new object[] { 0 });
                }
                else if (lCertNumber > 1)
                {
                    m_objCert = m_objFactory.GetType().InvokeMember("SelectCertificateDialog", System.Reflection.BindingFlags.InvokeMethod, null, m_objFactory, new object[] { });
                }
                // Quiet is set by property name on the chosen certificate before VerifyPin is
                // called.
                m_objCert.GetType().InvokeMember("Quiet", System.Reflection.BindingFlags.SetProperty, null, m_objCert, new object[] { 1 });
                int m_lRetVal;

                try
                {
                    // A VerifyPin call that throws counts as a rejected PIN and returns 0 without
                    // logging.
                    m_lRetVal = System.Convert.ToInt32(m_objCert.GetType().InvokeMember("VerifyPin", System.Reflection.BindingFlags.InvokeMethod, null, m_objCert, new object[] { InPin }).ToString());
                }
                catch (Exception ex)
                {
                    return 0;
                }
                string strTermType = m_objCert.GetType().InvokeMember("Algorithm", System.Reflection.BindingFlags.GetProperty, null, m_objCert, new object[] { }).ToString();
                // Uses the same result codes as ValidatePin: -1 or a positive retry count give 0.
                // Any other value sets the static pinVerified to 1, which lets SignData and
                // GetDecryptSK skip the dialog in any instance. The method returns 1 for an
                // accepted PIN and 2 for an error outside the VerifyPin call.
                if (strTermType == "RSA" && m_lRetVal == -1)
                {
                    return 0;
                }
                else if (strTermType == "RSA" && m_lRetVal > 0)
                {
                    return 0;
                }
                else if (strTermType != "RSA" && m_lRetVal == -1)
                {
                    return 0;
                }
                else if (strTermType != "RSA" && m_lRetVal > 0)
                {
                    return 0;
                }
                else
                    pinVerified = 1;
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[CheckUserPin]:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 2;
            }
            finally
            {
                m_objCert = null;
                m_objFactory = null;
                tmp = null;
            }
        }

        /// <summary>
        /// 获取客户端机器码
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxHWNJPostil KeyPostil = new AxHWNJPostil();
            // The ActiveX wrapper is sited on a new Form that is never shown, between BeginInit
            // and EndInit, so its control is created before GetValue is called.
            KeyPostil.BeginInit();
            try
            {
                Form forms = new Form();
                forms.Controls.Add(KeyPostil);
                KeyPostil.EndInit();

                var machineCode = KeyPostil.GetValue("SN");

                // Matches any single one of the listed ASCII or full-width punctuation characters
                // anywhere in the value.
                var regex = new Regex("[`~!@#$^&*()=|{}':;',\\[\\].<>/?~！@#￥……&*（）——|{}【】‘；：”“'。，、？]");

                // If any such character appears, the first two characters are dropped. Example:
                // "A#1234" contains # and becomes "1234". A value with no punctuation is returned
                // as read.
                if (regex.IsMatch(machineCode))
                {
                    machineCode = machineCode.Substring(2, machineCode.Length - 2);
                }
                KeyPostil.Dispose();
                if (machineCode == null)
                {
                    machineCode = "";
                }
                return machineCode;
            }

            catch (Exception e)
            {
                // Any failure in creating the control or reading the value is logged and gives an
                // empty machine code.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[GetDeviceNum]:" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
            finally
            {
                KeyPostil = null;
            }

        }
        /// <summary>
        /// 配置不为空的项目
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Each call returns a new dictionary with three fixed entries, so a caller can change
            // it without affecting later calls.
            Dictionary<string, string> dics = new Dictionary<string, string>();
            dics.Add("UseCA", "1");
            dics.Add("Api_Type", "standard");
            dics.Add("CaStore", "sdfasdfa");
            return dics;
        }
    }
}
