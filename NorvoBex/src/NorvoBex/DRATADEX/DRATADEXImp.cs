/*
 * Drives a USB-key certificate device through the NetONEX COM library. It finds a signing and an
 * encryption certificate on the key, reads their fields, signs, verifies, envelope-encrypts and
 * decrypts strings, and emits the object tags and JavaScript a browser page needs for the same
 * work. CAInit (which creates the password-control COM object) and CertInit (which loads both
 * certificates) are meant to run before the getters and crypto methods; those methods catch their
 * own exceptions, log them and return an empty string or a failure code. PIN handling rests on
 * shared state: the instance field check records whether the PIN dialog verified (1) or was
 * cancelled (2), the static flag is set by a successful CheckUserPin and lets every instance skip
 * the dialog, and pin holds the last PIN from the dialog or the password control.
 */
using HUNCA;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Windows.Forms;

namespace NorvoBex.DRATADEX
{
    /// <summary>
    /// CA证书驱动
    /// </summary>
    internal class DRATADEXImp : CYRATOR.CYRATORImp
    {

        /// <summary>
        /// Signing and encryption certificates from the key. Both are null until SignCertInit and
        /// EncryCertInit (called from CertInit or checkPin) fill them, and CAClose clears them
        /// again. GetDecryptSK and the key branch of GetEncryptSK replace Encrycrtx with a freshly
        /// loaded certificate on each call.
        /// </summary>
        private NetONEX.CertificateX Signcrtx = null, Encrycrtx = null;
        /// <summary>
        /// Base64 helper. Each method that needs it recreates it and stores it here instead of in a
        /// local, so the field always holds the instance from the latest such call.
        /// </summary>
        private NetONEX.Base64XClass b64x = null;
        /// <summary>
        /// Late-bound COM object created in CAInit from a fixed CLSID. HuncaGetBuffer calls
        /// GetGolBuffer and GetErrorReport on it by reflection, so CAInit must have run before any
        /// PIN lookup.
        /// </summary>
        private object IGetBuffer = null; //新增密码控件
        /// <summary>
        /// GetProgID returns this same array instance each time, so a change a caller makes to it
        /// persists for later callers.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// 运行检查pin码
        /// </summary>
        private int check = 0; //2 取消
        /// <summary>
        /// Static, so one value is shared by every instance in the process. Only a successful
        /// CheckUserPin sets it to 1, and nothing here clears it. While it is 1, the PIN loops in
        /// SignData and GetDecryptSK exit without showing the dialog, and those methods go on to
        /// use whatever is in pin.
        /// </summary>
        private static int flag = 0; //服务端密码缓存

        /// <summary>
        /// 设置厂商编号
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 118;
        }
        //获取密码控件中的密码（每次调用只能获取一次，只有调用VerifyPin时，才会检测新密码并保存）
        private string pin = ""; //密码
        /// <summary>
        /// Reads the PIN held by the password control through late-bound calls and writes it into
        /// the pin field every time, even when it is empty. Callers that must keep an earlier PIN
        /// copy the field before calling, as SignData and GetDecryptSK do. If CAInit has not
        /// created IGetBuffer, the GetType call on null throws.
        /// </summary>
        public string HuncaGetBuffer()
        {
            pin = IGetBuffer.GetType().InvokeMember("GetGolBuffer", System.Reflection.BindingFlags.InvokeMethod,
                null, IGetBuffer, new object[] { }).ToString();
            // An empty string therefore means the control has no new PIN to give, and callers
            // treat "" as the signal to keep the cached value.
            if (IGetBuffer.GetType().InvokeMember("GetErrorReport", System.Reflection.BindingFlags.InvokeMethod,
                null, IGetBuffer, new object[] { }).ToString() == "0" && pin == "")
                return "";
            return pin;
        }

        /// <summary>
        /// 验证密码
        /// </summary>
        /// <param name="userpin">key密码</param>
        /// <returns>布尔值,false表示密码不正确或过长，true表示验证成功</returns>
        public bool HuncaVariyPassword(string userpin)
        {
            int pinRes = 0;
            // Algorithm is read before the input checks, outside the try block, so Signcrtx must
            // already be loaded even to reject an empty PIN; checkPin loads the certificates
            // before calling here for this reason.
            string algo = this.Signcrtx.Algorithm;

            // Input is rejected before the device is touched: an empty PIN, or one shorter than 4
            // or longer than 16 characters, gets a message box and false, so no retry on the key
            // is used up.
            if (userpin == "")
            {
                MessageBox.Show("EP_Error:Ukey密码不能为空，请重新输入！");
                return false;
            }
            else if (userpin.Length < 4 || userpin.Length > 16)
            {
                MessageBox.Show("EP_Error:密码在4~16长度之间，请重新输入！");
                return false;
            }
            try
            {
                // VerifyPin is invoked by reflection, so a control without that method ends in the
                // catch below and reports the control version. The checks that follow treat only
                // -1 and positive results as failures.
                pinRes = Convert.ToInt32(this.Signcrtx.GetType().InvokeMember("VerifyPin",
                System.Reflection.BindingFlags.InvokeMethod, null, this.Signcrtx, new object[] { userpin }));
            }
            catch (Exception e)
            {
                MessageBox.Show("EP_Error:控件版本版本过低，请更新驱动！" + e.ToString());
                return false;
            }
            // The meaning of -1 depends on the key algorithm: for RSA it is shown as a wrong PIN
            // with a hint to check the remaining tries, otherwise as a locked key. A positive
            // value is the number of retries left for either algorithm; for example 3 produces the
            // message that 3 tries remain.
            if ((algo == "RSA") && (pinRes == -1))
            {
                MessageBox.Show("EP_Error:UKey密码不正确，请输入正确的密码！可使用客户端验证密码功能获取Ukey剩余次数！");
                return false;
            }
            else if ((algo == "RSA") && (pinRes > 0))
            {
                MessageBox.Show("EP_Error:UKey密码不正确，请输入正确的密码,还剩" + pinRes.ToString() + "次重试机会！");
                return false;
            }
            else if ((algo != "RSA") && (pinRes == -1))
            {
                MessageBox.Show("EP_Error:UKey密码已经被锁死，请联系管理员进行解锁操作");
                return false;
            }
            else if ((algo != "RSA") && (pinRes > 0))
            {
                MessageBox.Show("EP_Error:UKey密码不正确，请输入正确的密码,还剩" + pinRes.ToString() + "次重试机会！");
                return false;
            }

            // Reached for 0 and for any value below -1, which count as a verified PIN.
            return true;
        }

        /// <summary>
        /// 输入PIN码
        /// </summary>
        public bool checkPin()
        {
            try
            {
                frmPassWord f = new frmPassWord();
                f.ShowDialog();
                // The dialog text is stored in pin before the cancel test, so a cancelled dialog
                // still overwrites the field.
                pin = f.passText;
                if (f.exit == "exit")
                {
                    check = 2;
                    return false;
                }

                // The certificates are loaded here because HuncaVariyPassword reads
                // Signcrtx.Algorithm and would fail on null.
                if (this.Signcrtx == null)
                {
                    SignCertInit();
                }
                if (this.Encrycrtx == null)
                {
                    EncryCertInit();
                }

                if (HuncaVariyPassword(pin))
                {
                    check = 1;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        //====================================================================

        /// <summary>
        /// 客户端的控件ProgID
        /// 用于服务器端生成客户端的JS,9个以内
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // The same two-element array is handed out on every call.
            return ProgIDS;
        }

        /// <summary>
        /// 初始化签名证书,获取证书的种类，选择证书
        /// </summary>
        public void SignCertInit()
        {
            // Builds a NetONEX collection filtered by key usage 0x20, crypto interface 3 and a
            // fixed issuer substring. EncryCertInit and the key branches of GetEncryptSK and
            // GetDecryptSK use the same filter, but with key usage 0x10.
            NetONEX.CertificateCollectionX colx = new NetONEX.CertificateCollectionXClass();
            colx.CF_KeyUsage = 0X20;
            colx.CryptoInterface = 3;
            colx.CF_Issuer_Contains = "湖南";
            // Load returns the number of matching certificates. Exactly one is taken without
            // asking; any other count, including zero, opens the selection dialog. Quiet is set to
            // 1 only on the certificate the dialog returns.
            int max = colx.Load();
            if (max == 1)
            {
                Signcrtx = colx.GetAt(0);
            }
            else
            {
                Signcrtx = colx.SelectCertificateDialog();
                Signcrtx.Quiet = 1;
            }
        }

        /// <summary>
        /// 初始化加密证书,获取证书的种类，选择证书
        /// </summary>
        public void EncryCertInit()
        {
            // Same lookup as SignCertInit with key usage 0x10, storing the result in Encrycrtx.
            NetONEX.CertificateCollectionX colx = new NetONEX.CertificateCollectionXClass();
            colx.CF_KeyUsage = 0X10;
            colx.CryptoInterface = 3;
            colx.CF_Issuer_Contains = "湖南";
            int max = colx.Load();
            if (max == 1)
            {
                Encrycrtx = colx.GetAt(0);
            }
            else
            {
                Encrycrtx = colx.SelectCertificateDialog();
                Encrycrtx.Quiet = 1;
            }
        }

        /// <summary>
        /// 初始化CA证书
        /// </summary>
        /// <param name="CAType">CA证书类型，未使用，驱动自行判断</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // Only creates the password-control object here; the certificates are loaded later by
            // CertInit. Returns 1 on success, or 0 after logging if creating the object throws.
            try
            {
                //密码控件
                 Type t = Type.GetTypeFromCLSID(new Guid("EA40E81A-7930-42AE-A2AB-53E335D76557"));
                 IGetBuffer = Activator.CreateInstance(t);

                return 1;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA驱动初始化异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭CA证书
        /// </summary>
        public override void CAClose()
        {
            // Drops the certificates, the helper and the PIN. check and the static flag keep their
            // values, so a PIN verified before closing still lets SignData skip the dialog after
            // the driver is reopened.
            Signcrtx = null;
            Encrycrtx = null;
            b64x = null;
            pin = "";
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // CertType and both certificate strings are ignored. Each certificate is looked up on
            // the key only when it is not already loaded, so repeated calls reuse the first
            // selection. Returns 1, or 0 after logging an exception.
            try
            {
                if (this.Signcrtx == null)
                {
                    SignCertInit();
                }
                if (this.Encrycrtx == null)
                {
                    EncryCertInit();
                }
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA证书初始化异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书的SN号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Before CertInit has set Signcrtx, the property access throws
                // NullReferenceException; the catch turns that into a logged empty string, and the
                // other getters below behave the same way.
                return this.Signcrtx.SerialNumber;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA证书获取序列号异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                int lastonenum;
                int onenum;
                string fromG, gValue;
                string unitName;
                // Takes the text between the first "G=" in the subject and the next comma. For
                // example, "CN=X, G=ACME Ltd, C=CN" gives fromG "G=ACME Ltd, C=CN" with the comma
                // at index 10, so Substring(2, 8) returns "ACME Ltd".
                lastonenum = this.Signcrtx.Subject.IndexOf("G=");
                fromG = this.Signcrtx.Subject.Substring(lastonenum);
                onenum = fromG.IndexOf(",");
                // If G= is the last attribute, IndexOf(",") returns -1 and the length is negative;
                // the same happens when G= is missing entirely. Either way Substring throws and
                // the method returns "" after logging.
                gValue = fromG.Substring(2, onenum - 2);
                unitName = gValue;
                return unitName;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA证书获取单位名称异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名证书的有效期
        /// </summary>
        /// <returns>2020-12-31 00:00:00</returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Passes the signing certificate's expiry text through unchanged.
                return this.Signcrtx.NotAfterSystemTime;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA证书获取证书有效期异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书的颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is ignored; the issuer of the signing certificate is returned whatever
                // is asked for.
                return this.Signcrtx.Issuer;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA证书获取证书颁发者异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the signing certificate's Content as the control provides it;
                // GetCertEncrypt does the same for the encryption certificate.
                return this.Signcrtx.Content;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA证书获取签名证书公钥异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对字符串进行签名，返回base64编码的结果
        /// </summary>
        /// <param name="strData">待签名字符串</param>
        /// <param name="nDigest">未使用</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // An empty read from the password control resets check to 0, which forces the
                // dialog loop below unless flag is already set.
                if (HuncaGetBuffer() == "")
                    check = 0;
                Signcrtx.Quiet = 1;
                // Calls checkPin until a PIN verifies or the dialog is cancelled. When
                // CheckUserPin has succeeded (flag == 1), the loop exits without showing any
                // dialog.
                while (check != 1 && check != 2)//1代表成功，2代表取消
                {
                    if (flag == 1) break;
                    checkPin();
                }
                // Signing goes ahead when either the dialog verified a PIN or CheckUserPin
                // succeeded. A cancel while flag is 0 returns empty.
                if (check != 1 && flag == 0)
                    return "";
                //获取缓存pwd
                string cachedPin = pin;
                // HuncaGetBuffer overwrites pin, so the value saved just before is put back when
                // the control has nothing new. The resulting PIN is assigned to UserPIN, and the
                // PKCS#1 signature string is returned.
                if (HuncaGetBuffer() == "")
                    pin = cachedPin;
                Signcrtx.UserPIN = pin;
                //电子签名
                return Signcrtx.PKCS1String(strData).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA签名异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
            finally
            {
                // Setting a cancel back to 0 in finally makes the next call prompt again. A
                // verified state (1) is kept, so later signatures need no dialog.
                if (check == 2)
                    check = 0;
            }
        }

        /// <summary>
        /// 临时证书
        /// </summary>
        NetONEX.CertificateX Signcrtx_temp = null;
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData">验签原文</param>
        /// <param name="strCer">验签的 证书</param>
        /// <param name="StrDs">验签值Base64</param>
        /// <param name="nDigest">未使用</param>
        /// <param name="strAddress">未使用</param>
        /// <param name="intPort">未使用</param>
        /// <param name="intSerVerify">未使用</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                NetONEX.CertificateCollectionX colx = new NetONEX.CertificateCollectionXClass();
                // Builds the signer certificate from the Base64 text in strCer and checks the
                // signature against the Base64 encoding of strOrgData, so callers pass the
                // original text, not its Base64. A PKCS1Verify result of 0 maps to "1"; any other
                // result, or an exception, gives "0".
                Signcrtx_temp = colx.CreateCertificateBase64(strCer);
                b64x = new NetONEX.Base64XClass();
                if (Signcrtx_temp.PKCS1Verify(StrDs, b64x.EncodeString(strOrgData)) == 0)
                    return "1";
                else return "0";

            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA验签异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器端验证客户端签名的接口
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                this.WriteLog(CABase.LogLevel.Debug, "DRATADEX 服务器验签开始");
                Hunca hunca = new Hunca();
                // Verification is handed to Hunca.HuncaVerify. A result of 200 maps to "0", and
                // any other result or an exception maps to "1", the opposite string convention to
                // DataVerify.
                int result = hunca.HuncaVerify(Cer, OrgDate, Ds);
                this.WriteLog(CABase.LogLevel.Debug, "DRATADEX 服务器验签返回值为：" + result.ToString());
                if (result == 200)
                    return "0";

                return "1";

            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "DRATADEX 服务器验签失败，异常为：" + ex.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Empty after logging when Encrycrtx has not been loaded yet.
                return this.Encrycrtx.Content;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA证书获取加密证书公钥异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 用公钥加密字符串
        /// </summary>
        /// <param name="strData">待加密字符串，结果返回为该字符串的Base64格式(覆盖此参数方式返回值)</param>
        /// <param name="strCertPath">软证书路径，不存在时读Key加密</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string outstr = "";
            // A file that exists at strCertPath selects the file certificate. Any other value,
            // including null or a missing path, for which File.Exists returns false, falls through
            // to the encryption certificate on the key.
            ShowLog(strCertPath);
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tHNZZCA使用软证书加密");
                    // The PEM header, footer and line breaks are stripped to leave bare Base64.
                    // For example, "-----BEGIN CERTIFICATE-----\r\nMIIB...\r\n-----END
                    // CERTIFICATE-----" becomes "MIIB...".
                    string signStr = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    // Carriage returns and line feeds are removed separately, so files with CRLF
                    // and with LF line endings both yield one Base64 line.
                    signStr = signStr.Replace("\r", "");
                    signStr = signStr.Replace("\n", "");
                    b64x = new NetONEX.Base64XClass();
                    //加密证书
                    NetONEX.CertificateCollectionX colx = new NetONEX.CertificateCollectionXClass();
                    // The certificate is built from text alone, so no key or PIN is involved. The
                    // data is Base64-encoded before EnvSeal, and GetDecryptSK reverses this with
                    // DecodeString.
                    NetONEX.CertificateX fileCrtx = colx.CreateCertificateBase64(signStr);
                    //加密证书
                    outstr = fileCrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "HNZZCA证书公钥加密异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tHNZZCA使用CA锁加密");
                    NetONEX.CertificateCollectionX colx = new NetONEX.CertificateCollectionXClass();
                    b64x = new NetONEX.Base64XClass();
                    colx.CF_KeyUsage = 0X10;
                    colx.CryptoInterface = 3;
                    colx.CF_Issuer_Contains = "湖南";
                    // Repeats the EncryCertInit lookup inline and replaces Encrycrtx, so a later
                    // GetCertEncrypt returns this newly chosen certificate. Sealing sets no PIN
                    // here.
                    int max = colx.Load();
                    if (max == 1)
                    {
                        Encrycrtx = colx.GetAt(0);
                    }
                    else
                    {
                        Encrycrtx = colx.SelectCertificateDialog();
                        Encrycrtx.Quiet = 1;
                    }
                    outstr = Encrycrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "HNZZCA读Key加密异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            // Both branches return "" on an exception, so an empty result does not show which
            // source failed.
            return outstr;
        }

        /// <summary>
        /// 使用私钥解密字符串
        /// </summary>
        /// <param name="strData">待解密的Base64字符串</param>
        /// <returns>解密完成的字符串，可能有乱码(解密失败返回的值为空)</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Uses the same PIN state handling as SignData, but reloads the encryption
                // certificate on every call, possibly through the selection dialog, before the PIN
                // loop runs.
                if (HuncaGetBuffer() == "")
                    check = 0;
                NetONEX.CertificateCollectionX colx = new NetONEX.CertificateCollectionXClass();
                b64x = new NetONEX.Base64XClass();
                //加密证书
                colx.CF_KeyUsage = 0X10;
                colx.CryptoInterface = 3;
                colx.CF_Issuer_Contains = "湖南";
                int max = colx.Load();
                if (max == 1)
                {
                    Encrycrtx = colx.GetAt(0);
                }
                else
                {
                    Encrycrtx = colx.SelectCertificateDialog();
                    Encrycrtx.Quiet = 1;
                }
                while (check != 1 && check != 2)//1代表成功，2代表取消
                {
                    if (flag == 1) break;
                    checkPin();
                }
                // Unlike SignData, only a cancelled dialog returns early here, and check is reset
                // inline because there is no finally. With flag set, the method continues even
                // though check was never 1.
                if (check == 2 && flag == 0)
                {
                    check = 0;
                    return "";
                }
                string cachedPin = pin;
                if (HuncaGetBuffer() == "")
                    pin = cachedPin;
                Encrycrtx.UserPIN = pin;
                // EnvOpen yields the Base64 of the plaintext, and DecodeString turns it back into
                // text, undoing the EncodeString applied before EnvSeal in GetEncryptSK.
                string strData1 = Encrycrtx.EnvOpen(strData);
                return b64x.DecodeString(strData1);
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA数据解密异常：" + e.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 生产客户端业务所需，初始化Js
        /// 该JS用于：JS印章（若有印章操作才能返回非 "" 值）、客户端解密加密、客户端数字证书相关接口
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Builds browser-side JavaScript as text, one function per line. The functions are
            // attached to EpCaObj.prototype, rely on the page's $$ lookup and ThrowEx, and address
            // the object ids emitted by EpClientObj: netonex, DJAx and IGetBuffer.
            System.Text.StringBuilder clientXmlHttp = new System.Text.StringBuilder();
            // Script-level globals shared by all the generated functions. SignCertInit and
            // EncryCertInit fill Signcrtx and Encrycrtx, and most other functions expect those to
            // be set.
            clientXmlHttp.AppendLine("var Signcrtx = null; var Encrycrtx= null;var colx=''; var b64x ='';var obj ='';var id = '';var info = ''; ");
            // Appends " GMT" to the given time string and formats the result as the browser's
            // local date and time.
            clientXmlHttp.AppendLine(@"function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");
            // Unlike the C# lookup, the script sets OEM = 2 instead of CryptoInterface, alerts and
            // returns false when no certificate matches, and sets Quiet on both the single-match
            // path and the dialog path.
            clientXmlHttp.AppendLine(@"EpCaObj.prototype.SignCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.OEM = 2; colx.CF_Issuer_Contains = '湖南'; var max = colx.Load(); if (max < 1) {  alert(""对不起，未能获取到数字证书！""); return false; } else if(max==1) {  Signcrtx = colx.GetAt(0); } else Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet  = 1;return true;}");
            clientXmlHttp.AppendLine(@"EpCaObj.prototype.EncryCertInit =function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.OEM = 2; colx.CF_Issuer_Contains = '湖南'; var max = colx.Load(); if (max < 1) {  alert(""对不起，未能获取到数字证书！""); return false; } else if(max==1) {  Encrycrtx = colx.GetAt(0); } else Encrycrtx = colx.SelectCertificateDialog();Encrycrtx.Quiet = 1;return true;}");
            // Prepares b64x and a signing-usage collection for VerifyData; the result of load() is
            // not used.
            clientXmlHttp.AppendLine("EpCaObj.prototype.SignInit = function (){ b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }");
            // Stops at the first failed lookup, so Encrycrtx is loaded only when a signing
            // certificate was found.
            clientXmlHttp.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  var rtn = false ;rtn = this.SignCertInit(); if(!rtn) return false; rtn = this.EncryCertInit(); if(!rtn) return false; return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            clientXmlHttp.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = Signcrtx.SerialNumber;$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
            // Takes the text after the last "G=" up to the next ", " and alerts when it is empty.
            // This can differ from GetCertUnitName, which uses the first "G=" and a bare comma.
            clientXmlHttp.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var numb = Signcrtx.Subject.lastIndexOf('G='); var str1 = Signcrtx.Subject.substring(numb); var numb1 = str1.indexOf(', ');var rtn = str1.substring(2, numb1); $$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"获取单位名称失败！\");  return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
            clientXmlHttp.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = Signcrtx.Content; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
            clientXmlHttp.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = Encrycrtx.Content;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
            // Same rule as GetDeviceNum: two leading ASCII letters are dropped, so "AB12345"
            // becomes "12345", while a value starting with a digit is kept whole.
            clientXmlHttp.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER'); var rtn1 = ''; if(rtn.match(/^([a-z]|[A-Z]){2}/)!=null){ rtn1 = rtn.substring(2);}else{ rtn1 = rtn;} $$('[PID]DeviceNum').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
            clientXmlHttp.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = Encrycrtx.GetExtensionString(\"2.5.29.14\", 0).replace(new RegExp(' ','g'),''); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
            clientXmlHttp.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,''); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
            clientXmlHttp.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  var rtn = Signcrtx.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Sets UserPIN from the password control only when that PIN is non-empty; otherwise
            // UserPIN is left as it was, for example the value stored by CheckPin.
            clientXmlHttp.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{$$('[PID]OrgData').value=OrgData; var Pin = this.HuncaGetBuffer();if(Pin !='')Signcrtx.UserPIN = Pin; var rtn = Signcrtx.PKCS1String(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            // Mirrors DataVerify, returning true when PKCS1Verify gives 0 for the Base64 of the
            // original text.
            clientXmlHttp.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var Signcrtx_temp = colx.CreateCertificateBase64(SingCerInfo); return Signcrtx_temp.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
            // Re-creates the encryption certificate from its own Base64 Content and replaces the
            // global Encrycrtx with that copy before sealing.
            clientXmlHttp.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ this.EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Decodes only when EnvOpen returned a non-empty string; otherwise it returns ''.
            clientXmlHttp.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load();var Pin = this.HuncaGetBuffer();if(Pin !='') Encrycrtx.UserPIN = Pin; var cipherData = Encrycrtx.EnvOpen(JiaMiData);var rtn =''; if (cipherData.length!=0) rtn = b64x.DecodeString(cipherData);return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            clientXmlHttp.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Loads both certificates and, when the PIN verifies, stores it as UserPIN on both
            // certificates and returns 1; otherwise it returns 0.
            clientXmlHttp.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ this.InitClientCert(); var rtn = this.HuncaVariyPassword(Signcrtx,pwd); if(rtn) {Signcrtx.UserPIN = pwd;Encrycrtx.UserPIN = pwd;return 1};return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            clientXmlHttp.AppendLine("EpCaObj.prototype.HuncaGetBuffer = function (){ var userPin; userPin = $$('IGetBuffer').GetGolBuffer(); var rtn = $$('IGetBuffer').GetErrorReport(); if(rtn == 0 && userPin =='' ){return ''; }  return userPin; }");
            // Script version of HuncaVariyPassword. It also treats null as empty, sets Quiet
            // before VerifyPin, and reads Algorithm only after VerifyPin has run.
            clientXmlHttp.AppendLine("EpCaObj.prototype.HuncaVariyPassword = function(gc,userPin){var pinRes,algo;if(userPin == null || userPin == ''){alert('Ukey密码不能为空，请重新输入！');return false;}if(userPin.length <4 || userPin.length>16){alert('密码在4~16长度之间，请重新输入！'); return false; }gc.Quiet = 1;try{pinRes = gc.VerifyPin(userPin);}catch (e){alert('控件版本版本过低，请更新驱动!'); return false;}algo = gc.Algorithm;  if (algo == 'RSA' && pinRes == -1) {alert('UKey密码不正确，请输入正确的密码！可使用客户端验证密码功能获取Ukey剩余次数！');return false;}if (algo == 'RSA' && pinRes > 0) {alert('UKey密码不正确，请输入正确的密码,还剩' + pinRes + '次重试机会！');return false;}if (algo != 'RSA' && pinRes == -1) {alert('UKey密码已经被锁死，请联系管理员进行解锁操作');return false;}if (algo != 'RSA' && pinRes > 0) {alert('UKey密码不正确，请输入正确的密码,还剩" + @"' + pinRes + '次重试机会！'); return false; }return true;}");
            return clientXmlHttp;
        }

        /// <summary>
        /// 生产客户端业务所需，初始化Obj
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder clientObj = new System.Text.StringBuilder();
            // Three zero-size object tags whose ids are the names the generated script looks up
            // with $$. The first and third CLSIDs are the same ones CheckUserPin and CAInit create
            // on the .NET side.
            clientObj.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            clientObj.AppendLine("<object classid='clsid:EC31B0F3-9A21-4859-ABA9-11A35EFE6379' height='0' width='0' id='DJAx'></object>");
            clientObj.AppendLine("<object classid='clsid:EA40E81A-7930-42AE-A2AB-53E335D76557' height='0' width='0' id='IGetBuffer'></object>");
            return clientObj;
        }

        /// <summary>
        /// 生成服务器端验证输入PIN的页面
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // No server-side PIN page is produced; callers receive an empty name.
            return "";
        }

        /// <summary>
        /// 针对使用系统的类型(如单位数字证书还是个人数字证书),2企业，33个人
        /// 1：单位证书 2：个人证书 33：内部人员证书
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Returns "2" no matter which certificate is loaded.
            return "2";
        }

        /// <summary>
        /// Checks strPwd against a freshly loaded signing certificate using only late-bound calls
        /// on a new COM instance, without touching Signcrtx. Returns 1 and sets the static flag on
        /// success, 0 when no certificate matches or the PIN is rejected, and 2 after logging any
        /// other exception. The PIN itself is not stored, so later signing still takes UserPIN from
        /// pin or the password control.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            // Created outside the try, so if creating the COM object throws, the exception reaches
            // the caller instead of producing 2.
            object hcclass = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("EC336339-69E2-411A-8DE3-7FF7798F8307")));
            object cls = null;
            object certCollection = null;
            try
            {
                certCollection = hcclass.GetType().InvokeMember("CreateCertificateCollectionXInstance", System.Reflection.BindingFlags.InvokeMethod,
                      null, hcclass, new object[] { });
                certCollection.GetType().InvokeMember("CF_KeyUsage", System.Reflection.BindingFlags.SetProperty,
                null, certCollection, new object[] { 32 });
                certCollection.GetType().InvokeMember("OEM", System.Reflection.BindingFlags.SetProperty,
                   null, certCollection, new object[] { 2 });
                certCollection.GetType().InvokeMember("CF_Issuer_Contains", System.Reflection.BindingFlags.SetProperty,
                null, certCollection, new object[] { "湖南" });
                // Load's result is turned into a string and then parsed. Fewer than one match
                // returns 0 without any dialog, unlike SignCertInit.
                int max = Convert.ToInt32(certCollection.GetType().InvokeMember("Load", System.Reflection.BindingFlags.InvokeMethod,
                null, certCollection, new object[] { }).ToString());
                if (max < 1)
                {
                    return 0;
                }
                if (max == 1)
                {
                    cls = certCollection.GetType().InvokeMember("GetAt", System.Reflection.BindingFlags.InvokeMethod,
                        null, certCollection, new object[] { 0 });
                }
                else
                {
                    cls = certCollection.GetType().InvokeMember("SelectCertificateDialog", System.Reflection.BindingFlags.InvokeMethod,
                    null, certCollection, new object[] { });
                }
                cls.GetType().InvokeMember("Quiet", System.Reflection.BindingFlags.SetProperty,
                null, cls, new object[] { 1 });
                int pinRes;
                try
                {
                    // Any exception from VerifyPin, including a control that lacks the method,
                    // counts as a rejected PIN (0) rather than an error (2).
                    pinRes = Convert.ToInt32(cls.GetType().InvokeMember("VerifyPin",
                    System.Reflection.BindingFlags.InvokeMethod, null, cls, new object[] { strPwd }).ToString());
                }
                catch (Exception)
                {
                    return 0;
                }
                string algo = cls.GetType().InvokeMember("Algorithm",
                System.Reflection.BindingFlags.GetProperty, null, cls, new object[] { }).ToString();
                // Every failing VerifyPin result returns 0 without a message; only
                // HuncaVariyPassword tells locked keys and retry counts apart for the user.
                if ((algo == "RSA") && (pinRes == -1))
                {
                    return 0;
                }
                else if ((algo == "RSA") && (pinRes > 0))
                {
                    return 0;
                }
                else if ((algo != "RSA") && (pinRes == -1))
                {
                    return 0;
                }
                else if ((algo != "RSA") && (pinRes > 0))
                {
                    return 0;
                }
                // From here on, the PIN loops in SignData and GetDecryptSK on every instance skip
                // the dialog.
                flag = 1;
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Clearing the locals only drops the references; the COM objects are not released
                // explicitly.
                cls = null;
                certCollection = null;
                hcclass = null;
            }
        }
        public override string GetDeviceNum()
        {
            // Hosts the ActiveX control on a new Form that is never shown, between BeginInit and
            // EndInit, and then reads the key serial number with the GET_KEY_SERIALNUMBER request.
            AxHWNJPOSTILLib.AxHWNJPostil a;
            a = new AxHWNJPOSTILLib.AxHWNJPostil();
            ((System.ComponentModel.ISupportInitialize)(a)).BeginInit();
            try
            {
                System.Windows.Forms.Form axformX = new System.Windows.Forms.Form();
                axformX.Controls.Add(a);
                ((System.ComponentModel.ISupportInitialize)(a)).EndInit();
                String devicenum = a.GetValue("GET_KEY_SERIALNUMBER");
                // Drops two leading ASCII letters, so "AB123456" becomes "123456"; a value that
                // starts with a digit is returned unchanged.
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"^([a-z]|[A-Z]){2}");
                if (r.IsMatch(devicenum))
                    devicenum = devicenum.Substring(2, devicenum.Length - 2);
                a.Dispose();
                if (null == devicenum)
                    devicenum = "";
                return devicenum;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "HNZZCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "HNZZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                a = null;
            }
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary on each call, holding three fixed Base64 values under the
            // keys for the original data, the certificate and the signature value.
            Dictionary<string, string> tempzskey = new Dictionary<string, string>();
            tempzskey["数据原文"] = "MQ==";
            tempzskey["数据公钥"] = "MIIEmjCCBD2gAwIBAgIIaeIAOQAClKowDAYIKoEcz1UBg3UFADCBkjELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCea5luWNl+ecgTESMBAGA1UEBwwJ6ZW/5rKZ5biCMTYwNAYDVQQKDC3muZbljZfnnIHmlbDlrZforqTor4HmnI3liqHkuK3lv4PmnInpmZDlhazlj7gxDjAMBgNVBAsMBUhVTkNBMRMwEQYDVQQDDApIVU5BTkNBU00yMB4XDTE3MDIwNzE2MDAwMFoXDTE4MDIwODE1NTk1OVowgbsxETAPBgNVBAEMCDMyMDU4Mi0xMRswGQYDVQQMDBI5MTQzMDAwMDE4Mzc2MzIwMDExCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmuZbljZfnnIExDzANBgNVBAoMBua1i+ivlTEPMA0GA1UECwwG5rWL6K+VMR8wHQYDVQQqDBbmtYvor5XnlKjmi5vmoIfku6PnkIZBMSUwIwYDVQQDDBzmtYvor5XnlKjmi5vmoIfku6PnkIZBMzM3NDM5MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEQfDsgm5kz6m06zudrwyDmP40WL+1SGBhCCOOSNtJ/WuI9e5krmxWM/m8G3uX+fID7BP0LZLgW4peBi/QjwW2lKOCAk4wggJKMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDARBglghkgBhvhCAQEEBAMCAIAwEgYGKoEcCwcDBAgzMjA1ODItMTAfBgNVHSMEGDAWgBQURKJyObq6dUjvB3QA3TUH16eDaTCB4AYDVR0fBIHYMIHVMIHSoIHPoIHMhoGWbGRhcDovLzYxLjE4Ny4xMTUuMTcyOjM4OS9DTj1IVU5BTkNBU00yLENOPUhVTkFOQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89SFVOQ0E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50hjFsZGFwOi8vNjEuMTg3LjExNS4xNzI6Mzg5L2Rvd25sb2FkL0hVTkFOQ0FTTTIuY3JsMIHDBggrBgEFBQcBAQSBtjCBszCBlAYIKwYBBQUHMAKGgYdsZGFwOi8vNjEuMTg3LjExNS4xNzI6Mzg5L0NOPUhVTkFOQ0FTTTIsQ049SFVOQU5DQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89SFVOQ0E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwGgYIKwYBBQUHMAKGDkhVTkFOQ0FTTTIuY2VyMB0GA1UdDgQWBBTTNCB3CeoBhvqftuwUEUaiVZ8Y7zAMBggqgRzPVQGDdQUAA0kAMEYCIQCOulAs+M+mPWUP8yl/VQyzlByDlgDCZy/QPJeP9qgcBQIhAOf6XU7l0xtAWde//BT7w9OAs9gDpRglHf3mdZwaODF4";
            tempzskey["数据签名值"] = "MEUCIHnp1aptJzApmPXHDimeKHAl+CgZnYE7r++G45PTrgeZAiEAh+t88fDLQYi2LclKfuKIboLlln+3kDov1Dpj2Dy9KWk=";
            return tempzskey;
        }
    }
}
