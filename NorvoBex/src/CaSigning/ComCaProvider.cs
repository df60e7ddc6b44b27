/*
 * Puts a COM certificate component, created from a CLSID and driven only through late-bound
 * reflection calls, behind the CommonCA provider interface. CAInit creates the component in the
 * shared comObject field. CertInit then looks up a certificate identifier and stores the
 * certificate text in signCert, and the field getters pass that text back to the component with a
 * numeric selector. SignData, GetEncryptSK and GetDecryptSK first go through EnsureLoggedIn, which
 * asks for a PIN once, caches it in cachedPin, logs in through the component and clears the cache
 * when the component's error property is nonzero. DataVerifyOnServer, GetDeviceNum and
 * CheckUserPin can replace comObject with a new instance, and the EpClient methods build client
 * script text from string table entries.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using System.IO;
using System.Web;
using System.Runtime.InteropServices;
using NorvoBex;

namespace CaSigning
{
    class ComCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound component instance shared by every method. It is null until CAInit,
        /// DataVerifyOnServer, GetDeviceNum or CheckUserPin creates it, and CAClose sets it back to
        /// null.
        /// </summary>
        System.Object comObject;
        /// <summary>
        /// An empty value means no PIN is known, so EnsureLoggedIn will prompt. It is set by the
        /// dialog or by a successful CheckUserPin, and cleared after a failed login or a failed
        /// decryption.
        /// </summary>
        String cachedPin = "";
        /// <summary>
        /// Certificate text returned by the component and filled only by CertInit. The field
        /// getters pass it back unchanged, so it stays empty if CertInit was not called or failed.
        /// </summary>
        String signCert = "";

        /// <summary>
        /// Two empty entries, returned as they are by GetProgID.
        /// </summary>
        private string[] progIds = new string[] { "", "" };

        /// <summary>
        /// Fixed type code for this provider. It does not depend on the component or the
        /// certificate.
        /// </summary>
        public override int CAType()
        {

            return 358;
        }



        public override String[] GetProgID()
        {

            return progIds;
        }

        /// <summary>
        /// Creates the component from a CLSID held in the string table. Returns 1 on success, and 0
        /// after logging the message and stack trace if the GUID or the creation fails. contype is
        /// not read.
        /// </summary>
        public override int CAInit(int contype)
        {
            try
            {
                Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringResolver.vsB5DaRCKrK(4549738)));
                comObject = Activator.CreateInstance(comType);

                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4549814) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                return 0;
            }
        }



        /// <summary>
        /// Only drops the component reference. cachedPin and signCert keep their values, so a later
        /// CAInit reuses the cached PIN.
        /// </summary>
        public override void CAClose()
        {

            comObject = null;
        }



        /// <summary>
        /// Calls a parameterless component method and splits its text with a separator pattern,
        /// ignoring case. The piece at index 1 is taken as the certificate identifier, and a second
        /// method turns it into the certificate text stored in signCert. If the text holds no
        /// separator, the index throws and the method returns 0. A null comObject, meaning CAInit
        /// was not run, also returns 0. None of the three parameters is read.
        /// </summary>
        public override int CertInit(int ContainerType, string Signer, string CertPasswd)
        {
            try
            {

                string certId = System.Text.RegularExpressions.Regex.Split(comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(80230), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { }).ToString(), StringTable.StringResolver.vsB5DaRCKrK(666276), System.Text.RegularExpressions.RegexOptions.IgnoreCase)[1];
                signCert = comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(79866), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certId }).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4549874) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// 取得证书的序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Every field getter calls the same component method with signCert and a selector
                // number that chooses the field. Here the selector is 2. Any failure, including an
                // empty signCert the component rejects, is logged and gives "".
                return comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(79936), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 2 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4549906) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书持有者的单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                // Same lookup as GetCertSN with selector 49.
                return comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(79936), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 49 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4549942) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书的有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                // Same lookup with selector 6. The text is returned as the component formats it.
                return comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(79936), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 6 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4549980) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书信息
        /// </summary>
        public override string GetCertDN(string className)
        {
            try
            {
                // Same lookup with selector 5. className is not read.
                return comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(79936), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 5 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4550020) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Repeats CertInit's two-step lookup, split result at index 1 and then the certificate
        /// call, but returns the text instead of storing it. signCert is therefore left unchanged.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                string certId = System.Text.RegularExpressions.Regex.Split(comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(80230), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { }).ToString(), StringTable.StringResolver.vsB5DaRCKrK(666276), System.Text.RegularExpressions.RegexOptions.IgnoreCase)[1];
                return comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(79866), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certId }).ToString().ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4550060) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 新的对数据签名方法
        /// </summary>
        /// <param name="data">要签名的原文：String</param>
        public override string SignData(string data, short Flag)
        {
            try
            {
                // Signing runs only after a successful login. A rejected or cancelled PIN returns
                // "" without calling the signing method.
                if (!EnsureLoggedIn())
                {
                    return "";
                }


                // Passes the data and an empty second argument, and returns the component's result
                // as text. Flag is not read. On an exception the log entry ends with the data that
                // was to be signed.
                return comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(3098436), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { data, "" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4550102) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace + StringTable.StringResolver.vsB5DaRCKrK(296530) + data);
                return "";
            }
        }

        /// <summary>
        /// Needs a non-null comObject. It has no try block, so a component exception reaches the
        /// caller. GetEncryptSK calls it before its own try blocks, which means such an exception
        /// leaves GetEncryptSK as well.
        /// </summary>
        public bool EnsureLoggedIn()
        {
            if (cachedPin == "")
            {
                // Opens a modal dialog only when no PIN is cached. Whatever it returns, empty
                // included, becomes the cached PIN.
                PasswordPrompt.PasswordDialog passwordDialog = new PasswordPrompt.PasswordDialog();
                passwordDialog.ShowDialog();
                cachedPin = passwordDialog.GetPassword();
            }

            //请PFX证书的私钥密码进行验证
            comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(1298824), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { 36, StringTable.StringResolver.vsB5DaRCKrK(472414), cachedPin, 0, 36, StringTable.StringResolver.vsB5DaRCKrK(472414), "" });
            // The component reports failure through an integer property read after each call, not
            // through exceptions. Zero means success, and the same check follows every operation
            // in this class.
            if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(472426), System.Reflection.BindingFlags.GetProperty, null, comObject, null)) != 0)
            {
                // A failed login shows a message and clears the cache, so the next call prompts
                // again instead of reusing a bad PIN.
                System.Windows.Forms.MessageBox.Show(StringTable.StringResolver.vsB5DaRCKrK(1795750));
                cachedPin = "";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证原文、签名及证书的合法性
        /// </summary>
        /// <param name="strText">待验签原文：String</param>
        /// <param name="strSign">待验证的签名值：String</param>
        /// <param name="strCert">从签名中获取的Base64编码的签名证书公钥：String</param>
        public override string DataVerify(string strText, string strSign, string strCert, short nType, string strSignContext, short nSignType, short nCertType)
        {
            // No login is needed for verification. Only the component's error property decides the
            // result, and nType, strSignContext, nSignType and nCertType are not read.
            try
            {
                // Arguments go in the order text, empty string, certificate, signature, which
                // differs from the parameter order.
                comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(1298864), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { strText, "", strCert, strSign });
                if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(472426), System.Reflection.BindingFlags.GetProperty, null, comObject, null)) != 0)
                {
                    // A nonzero error gives this entry, and the catch block returns the same
                    // entry. A zero error gives the other one.
                    return StringTable.StringResolver.vsB5DaRCKrK(70480);
                }
                else
                {
                    return StringTable.StringResolver.vsB5DaRCKrK(11934);
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4550128) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace + StringTable.StringResolver.vsB5DaRCKrK(296652) + strText + StringTable.StringResolver.vsB5DaRCKrK(296666) + strSign + StringTable.StringResolver.vsB5DaRCKrK(296688) + strCert);
                return StringTable.StringResolver.vsB5DaRCKrK(70480);
            }
        }

        /// <summary>
        /// Reuses an existing comObject, so after CAInit the instance from CAInit's CLSID is used.
        /// Only when the field is null does it create one from a different string table CLSID, and
        /// that instance stays in comObject for later calls.
        /// </summary>
        public override string DataVerifyOnServer(string strText, string strSignContext, string strSign)
        {
            try
            {
                if (comObject == null)
                {
                    Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringResolver.vsB5DaRCKrK(472218)));
                    comObject = Activator.CreateInstance(comType);
                }
                // Logs in with code 2 and empty credentials; no user PIN is used here.
                comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(1298824), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { 2, "", "", 0, 2, "", "" });
                // The signature goes in the third slot and strSignContext in the fourth. This is
                // the opposite arrangement of DataVerify, where the certificate sits in the third
                // slot.
                comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(1298864), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { strText, "", strSign, strSignContext });
                // The mapping is the reverse of DataVerify. Here a nonzero error returns the entry
                // that DataVerify returns on zero, and the catch block returns that same entry.
                if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(472426), System.Reflection.BindingFlags.GetProperty, null, comObject, null)) != 0)
                {
                    return StringTable.StringResolver.vsB5DaRCKrK(11934);
                }
                else
                {
                    return StringTable.StringResolver.vsB5DaRCKrK(70480);
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4550154) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                return StringTable.StringResolver.vsB5DaRCKrK(11934);
            }
        }
        /// <summary>
        /// 获取证书加密证书
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {

                // Fetches a certificate with code 65572 and a string table argument. It needs
                // neither signCert nor a PIN, and returns "" on an exception.
                return comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(3098098), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { 65572, StringTable.StringResolver.vsB5DaRCKrK(472414) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4550186) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                return "";
            }
        }



        public override string GetEncryptSK(string StrPlainText, string StrFilePath)
        {
            // Login is checked before the file is read. The ReadAllText call sits outside the try
            // blocks, so a read failure escapes to the caller.
            if (!EnsureLoggedIn())
            {
                return "";
            }
            string strEncryptSK = "";
            // Chooses the certificate used for encryption. An existing file supplies it as text,
            // and otherwise the component's own certificate is fetched as in GetCertEncrypt.
            if (File.Exists(StrFilePath))
            {
                //用证书加密密钥    
                ShowLog(StringTable.StringResolver.vsB5DaRCKrK(4550228));

                // Strips four fixed substrings from the file text before it becomes the
                // certificate argument of the encryption call.
                string StrEncryptCert = File.ReadAllText(StrFilePath).Replace(StringTable.StringResolver.vsB5DaRCKrK(85724), "").Replace(StringTable.StringResolver.vsB5DaRCKrK(85782), "");

                StrEncryptCert = StrEncryptCert.Replace(StringTable.StringResolver.vsB5DaRCKrK(82296), "");
                StrEncryptCert = StrEncryptCert.Replace(StringTable.StringResolver.vsB5DaRCKrK(82302), "");

                try
                {
                    // Logs in again with code 65572 and the cached PIN. Only the error property
                    // read after the encryption call is checked, and a failure here does not clear
                    // cachedPin.
                    comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(1298824), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { 65572, StringTable.StringResolver.vsB5DaRCKrK(472414), cachedPin, 0, 65572, StringTable.StringResolver.vsB5DaRCKrK(472414), "" });
                    // Plain text goes first, two empty strings follow, and the certificate goes
                    // last.
                    object result = comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(3098642), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { StrPlainText, "", "", StrEncryptCert });
                    if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(472426), System.Reflection.BindingFlags.GetProperty, null, comObject, null)) != 0)
                    {
                        // A nonzero error gives "" without logging. Only exceptions are written to
                        // the log.
                        return "";
                    }
                    strEncryptSK = result.ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4550260) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringResolver.vsB5DaRCKrK(4550294));
                try
                {
                    //获取客户端加密证书                  
                    object objCert = comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(3098098), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { 65572, StringTable.StringResolver.vsB5DaRCKrK(472414) });

                    // Same login as the file branch, with code 65572 and the cached PIN.
                    comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(1298824), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { 65572, StringTable.StringResolver.vsB5DaRCKrK(472414), cachedPin, 0, 65572, StringTable.StringResolver.vsB5DaRCKrK(472414), "" });
                    object result = comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(3098642), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { StrPlainText, "", "", objCert });
                    if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(472426), System.Reflection.BindingFlags.GetProperty, null, comObject, null)) != 0)
                    {
                        return "";
                    }

                    strEncryptSK = result.ToString();

                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4550326) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                    return "";
                }
            }

            return strEncryptSK;
        }

        /// <summary>
        /// Decrypts with the logged-in key. The result is returned as text, and "" is returned on
        /// failure.
        /// </summary>
        public override string GetDecryptSK(string strPlainText)
        {
            try
            {
                if (!EnsureLoggedIn())
                {
                    return "";
                }
                object result = comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(3098788), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { strPlainText });
                if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(472426), System.Reflection.BindingFlags.GetProperty, null, comObject, null)) != 0)
                {
                    // A failed decryption clears the cached PIN, just as a failed login does, so
                    // the next protected call prompts again.
                    cachedPin = "";
                    return "";
                }
                return result.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(4550360) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(4549846) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 生成用于客户端调用的js文件代码
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Builds the client script line by line from fixed string table entries. Only the last
            // line varies, through szUrlRoot.
            StringBuilder strReturn = new StringBuilder();
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(82474));

            String szUrlRoot = "";
            //解决下载js控件行号大于1000，原因可能是.net框架调用later集群导致缓存异常
            if (HttpContext.Current != null)
            {
                // Puts the current millisecond (0–999) between two fixed pieces after the
                // application path. For example, it adds 417 at 12:00:00.417, so most requests get
                // a different URL. Outside a web request szUrlRoot stays "" and the last line is
                // built without it.
                szUrlRoot = HttpContext.Current.Request.ApplicationPath + StringTable.StringResolver.vsB5DaRCKrK(345186) + DateTime.Now.Millisecond.ToString() + StringTable.StringResolver.vsB5DaRCKrK(345226);
            }

            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4550390));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4550572));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4551064));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4551472));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(3100208));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4551874));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4552266));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4552638));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(2716448));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4553036));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4553442));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4554058));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4554446));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(4554648));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(3105532) + szUrlRoot + StringTable.StringResolver.vsB5DaRCKrK(4554914));

            return strReturn;
        }
        /// <summary>
        /// 生成用于客户端调用的js文件_对象标签
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            // Returns a builder holding only a line break.
            StringBuilder strReturn = new StringBuilder();
            strReturn.AppendLine("");
            return strReturn;
        }

        /// <summary>
        /// 生成用于客户端调用的js文件文件中对应的控件名提取
        /// </summary>
        public override String EpClientAxdName()
        {
            // No control name is supplied; callers get an empty string.
            return "";
        }

        /// <summary>
        /// 生成用于客户端调用的js文件
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strReturn = new StringBuilder();
            // Reads HttpContext.Current with no null check, so this must run inside a web request.
            // The url is the application path plus a fixed suffix.
            string url = HttpContext.Current.Request.ApplicationPath + StringTable.StringResolver.vsB5DaRCKrK(390792);

            // Each of the three lines wraps the same url between a common prefix and its own
            // suffix.
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(390798) + url + StringTable.StringResolver.vsB5DaRCKrK(893974));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(390798) + url + StringTable.StringResolver.vsB5DaRCKrK(4555454));
            strReturn.AppendLine(StringTable.StringResolver.vsB5DaRCKrK(390798) + url + StringTable.StringResolver.vsB5DaRCKrK(4555532));

            return strReturn;
        }

        public override string ZhengShuType()
        {
            // Returns a fixed string table entry that does not depend on the component or the
            // certificate.
            return StringTable.StringResolver.vsB5DaRCKrK(70474);
        }

        public override string GetDeviceNum()
        {
            try
            {
                // Always creates a new instance and replaces comObject, dropping any instance from
                // CAInit. signCert and cachedPin are left as they are.
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringResolver.vsB5DaRCKrK(472218)));
                comObject = Activator.CreateInstance(type);
                // Logs in with code 2 and empty credentials. A nonzero error is only logged, and
                // the device query below still runs.
                comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(1298824), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { 2, "", "", 0, 2, "", "" });
                object errorCode = comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(472426), System.Reflection.BindingFlags.GetProperty, null, comObject, null);
                if (Convert.ToInt32(errorCode) != 0)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(3106518) + errorCode.ToString());
                }
                // Queries with code 36 and a string table argument, and returns the text.
                string deviceNum = comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(3106564), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { 36, StringTable.StringResolver.vsB5DaRCKrK(2390186) }).ToString();
                return deviceNum;

            }
            catch (Exception ex)
            {
                // Unlike the other methods, this one rethrows after logging instead of returning a
                // fallback value.
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(3106610) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(3106656) + ex.StackTrace);
                throw ex;
            }
        }
        /// <summary>
        /// 校验口令，成功后缓存
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            // Checks a PIN against a fresh component instance, which replaces comObject. Returns 1
            // on success and caches the PIN, so EnsureLoggedIn then skips the dialog. Returns 0 on
            // a wrong PIN and clears the cache. Returns 2 on an exception and leaves the cache
            // unchanged.
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringResolver.vsB5DaRCKrK(472218)));
                comObject = Activator.CreateInstance(type);
                // Uses the same login call and code 36 as EnsureLoggedIn, but with the given PIN
                // instead of the cached one.
                comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(1298824), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { 36, StringTable.StringResolver.vsB5DaRCKrK(472414), pin, 0, 36, StringTable.StringResolver.vsB5DaRCKrK(472414), "" });
                if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringResolver.vsB5DaRCKrK(472426), System.Reflection.BindingFlags.GetProperty, null, comObject, null)) != 0)
                {
                    cachedPin = "";
                    return 0;
                }
                cachedPin = pin;
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringResolver.vsB5DaRCKrK(3106690) + ex.Message + Environment.NewLine + StringTable.StringResolver.vsB5DaRCKrK(3106724) + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Fixed value. It does not depend on the loaded certificate.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

    }
}
