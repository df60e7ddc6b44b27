/*
 * Adapts a COM signing component, created from a CLSID, to the CommonCA contract. CAInit creates
 * the shared COM instance and CertInit extracts the certificate identifier that later certificate,
 * signing, encryption and decryption calls pass back to it. Every component call is late-bound
 * through InvokeMember with member names taken from StringTable entries, and most failures are
 * logged and turned into 0, "" or a fixed failure string instead of being thrown. SignData and
 * GetDecryptSK share one PIN step: a PIN may be restored from the registry through GetDeviceNum
 * and GetSavedPin, is checked by the component, and is otherwise asked for in a dialog and kept in
 * cachedPin. The call order is CAInit, then CertInit, then the other calls; CheckUserPin and
 * GetDeviceNum create their own COM instance and also overwrite certId.
 */
using System;
using System.IO;

using System.Management;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Windows.Forms;
using NorvoBex;


namespace CertificateClient15
{
    class CaComponent : NorvoBex.CommonCA
    {

        /// <summary>
        /// Holds the COM instance created by CAInit until CAClose drops it. While it is null, any
        /// method that calls through it throws NullReferenceException inside its own try and ends
        /// in that method's catch.
        /// </summary>
        private object comObject = null;

        /// <summary>
        /// Last PIN the component accepted. SignData and GetDecryptSK reuse it to skip the dialog,
        /// and reset it to "" whenever the user cancels, enters nothing or a check fails.
        /// </summary>
        private string cachedPin = "";

        /// <summary>
        /// Identifier cut from the component's certificate listing, and the first argument of most
        /// component calls. It stays "" until CertInit, CheckUserPin or GetDeviceNum sets it, and
        /// each of those overwrites it.
        /// </summary>
        private string certId = "";

        /// <summary>
        /// GetProgID returns this same array instance, so a caller that changes an element changes
        /// what later callers receive.
        /// </summary>
        private string[] progIds = new string[] { "", "" };

        /// <summary>
        /// Registry path under the current user's hive where GetSavedPin looks up stored PINs.
        /// </summary>
        public static string RegistryKeyPath;

        /// <summary>
        /// Runs once before the first use of the type, so RegistryKeyPath is set before any static
        /// or instance member can read it.
        /// </summary>
        static CaComponent()
        {
            RegistryKeyPath = StringTable.StringTable.GetString2(370302);
        }

        public CaComponent()
        {
        }

        #region 必须实现的方法


        /// <summary>
        /// 获取类型,
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Constant that depends on no state, so the framework may call it before CAInit.
            return 208;
        }

        /// <summary>
        /// 初始化,创建签名组件对象
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int initType)
        {
            try
            {

                // The CLSID text comes from the string table. If that class is not registered on
                // the machine, CreateInstance throws, the catch logs the message and stack trace,
                // and 0 is returned with comObject left unchanged.
                Type t = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1365288)));
                this.comObject = Activator.CreateInstance(t);
                // 1 reports success and 0 reports failure. Callers are expected to check this
                // before CertInit.
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365364) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取卡印章标识关键字
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// 客户端程序关闭资源
        /// </summary>
        public override void CAClose()
        {
            this.comObject = null;
        }

        /// <summary>
        /// 获取有效证书
        /// </summary>
        /// <param name="manualselect"></param>
        /// <returns></returns>
        public override int CertInit(int manualselect, string selectKey, string selectValue)
        {
            try
            {
                // A first call with no arguments whose result is discarded. It always runs before
                // the listing call on the next line.
                object val = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1365424),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[0]);
                string s = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79576),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[0]).ToString();

                // Keeps the text from two characters past the start of the marker to the end. For
                // a 10-character listing with the marker at index 3, this is Substring(5, 5),
                // covering characters 5 to 9. If the marker is absent, IndexOf gives -1 and the
                // result is everything except the first character.
                this.certId = s.Substring(s.IndexOf(StringTable.StringTable.GetString2(450390)) + 2, s.Length - s.IndexOf(StringTable.StringTable.GetString2(450390)) - 2);
                return 1;
            }
            catch (Exception e)
            {
               WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365452) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return 0;
            }

        }


        /// <summary>
        /// 获取证书唯一序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Fetches the certificate for certId through the same member GetCertConext uses.
                // The next call then picks a field from it by numeric selector, here 2.
                // GetCertUnitName, GetCertValidDate and GetCertDN follow the same two-step pattern
                // with selectors 7, 6 and 5.
                string baseCert = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[] { certId }).ToString();
                object s = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[] { baseCert, 2 });
                return s.ToString();
            }
            catch (Exception e) {
                // Errors come back as "", so callers cannot tell a failure apart from an empty
                // serial number.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365484) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获取证书使用者
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                string baseCert = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[] { certId }).ToString();
                string certinfo = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[] { baseCert, 7 }).ToString();
                // Drops everything before the marker plus three characters from its start. With
                // the marker at index 4 in a 20-character field, this is Substring(7, 13). If the
                // marker is missing, the first two characters are dropped.
                certinfo = certinfo.Substring(certinfo.IndexOf(StringTable.StringTable.GetString2(501734)) + 3, certinfo.Length - certinfo.IndexOf(StringTable.StringTable.GetString2(501734)) - 3);
                return certinfo;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365520) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                string baseCert = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[] { certId }).ToString();
                string certinfo = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[] { baseCert, 6 }).ToString();
                // Same cut as in GetCertUnitName but skipping nine characters from the marker's
                // start. A missing marker makes the start 8, and a field shorter than 8 characters
                // throws, which the catch turns into "".
                certinfo = certinfo.Substring(certinfo.IndexOf(StringTable.StringTable.GetString2(1365558)) + 9, certinfo.Length - certinfo.IndexOf(StringTable.StringTable.GetString2(1365558)) - 9);
                return certinfo;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365580) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书主题
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string item)
        {
            try
            {
                string baseCert = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[] { certId }).ToString();
                // Selector 5 is returned as the component gives it, with no trimming. The item
                // argument plays no part in the call.
                object certinfo = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[] { baseCert, 5 });
                return certinfo.ToString();

            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365620) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书内容
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the certificate text for certId. The Get* field readers above pass this
                // same text back to the component.
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[] { certId }).ToString();
            }
            catch (Exception e)
            {
               WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365660) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 签章
        /// </summary>
        /// <param name="inStr"></param>
        /// <returns></returns>
        public override string SignData(string inStr, Int16 manualselect)
        {
            try
            {

                string strGetPin = "";
                // If a file named by a string-table entry exists in the application's startup
                // folder, the PIN stored for this device replaces cachedPin, becoming "" when
                // nothing is stored. GetDeviceNum also rewrites certId as a side effect.
                if (System.IO.File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(210056)))
                {
                    strGetPin = GetSavedPin(this.GetDeviceNum());
                    this.cachedPin = strGetPin;
                }
                // A non-empty cached PIN is checked first, and the dialog appears only when the
                // component rejects it.
                if (this.cachedPin != "" && this.cachedPin != null)
                {
                    //验证PIN，
                    if (this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79692),
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, this.comObject, new object[] { certId, this.cachedPin }).ToString() != StringTable.StringTable.GetString2(591690))
                    {
                        //显示输入PIN对话框
                        PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
                        pinDialog.ShowDialog();
                        strGetPin = pinDialog.GetPin();
                        // The dialog's exit field matching this string-table value means the user
                        // cancelled, so the method quietly returns "" with no message box.
                        if (pinDialog.exit == StringTable.StringTable.GetString2(93762))
                        {
                            this.cachedPin = "";
                            return "";
                        }
                        // An empty PIN from the dialog is treated as a failure: the cache is
                        // cleared and a message is shown.
                        if (strGetPin == "")
                        {
                            this.cachedPin = "";
                            MessageBox.Show(StringTable.StringTable.GetString2(1365702));
                            return "";
                        }
                        //验证
                        if (this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79692),
                            System.Reflection.BindingFlags.InvokeMethod,
                            null, this.comObject, new object[] {
                certId,
                strGetPin}).ToString() == StringTable.StringTable.GetString2(591690))
                        {
                            // The accepted PIN is cached, so the next SignData or GetDecryptSK
                            // skips the dialog, unless a saved-PIN file forces a registry reload.
                            this.cachedPin = strGetPin;
                        }
                        else
                        {
                            this.cachedPin = "";
                            // A rejected PIN clears the cache, so the next call goes straight to
                            // the dialog.
                            MessageBox.Show(StringTable.StringTable.GetString2(1365728));

                            return "";
                        }
                    }
                }
                else
                {
                    //显示输入PIN对话框
                    PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
                    // No usable cached PIN, so the user must enter one. Cancel, empty input and
                    // rejection are handled exactly as in the branch above.
                    pinDialog.ShowDialog();
                    strGetPin = pinDialog.GetPin();
                    if (pinDialog.exit == StringTable.StringTable.GetString2(93762))
                    {
                        this.cachedPin = "";
                        return "";
                    }
                    if (strGetPin == "")
                    {
                        this.cachedPin = "";
                        MessageBox.Show(StringTable.StringTable.GetString2(1365702));
                        return "";
                    }
                    //验证
                    if (this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79692),
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, this.comObject, new object[] {
                certId,
                strGetPin}).ToString() == StringTable.StringTable.GetString2(591690))
                    {
                        // After a PIN is accepted in either branch, control falls through to the
                        // signing call, which passes certId and inStr and returns the component's
                        // reply as text.
                        this.cachedPin = strGetPin;
                    }
                    else
                    {
                        this.cachedPin = "";
                        MessageBox.Show(StringTable.StringTable.GetString2(1365728));

                        return "";
                    }

                }

                //进行签章  

                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject,new object[] { certId, inStr }).ToString();

            }
            catch (Exception e)
            {
                // Logs the input text after a string-table label together with the error, then
                // returns "" just as for cancellation or a rejected PIN.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365754) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace+ StringTable.StringTable.GetString2(94638)+inStr);
                return "";
            }
        }

        /// <summary>
        /// 原文P1验证签名值
        /// </summary>
        /// <param name="strInData"></param>
        /// <param name="strCert"></param>
        /// <param name="strSignature"></param>
        /// <returns>0或1，错误：0、成功：1</returns>
        public override string DataVerify(string strInData, string strCert, string strSignature, Int16 dataType, string extra, Int16 signType,
                    Int16 origSigDatatype)
        {
            try
            {
                // Hands the certificate, the original data and the signature to the component,
                // then compares the reply with the same success marker used for PIN checks. The
                // dataType, extra, signType and origSigDatatype arguments are not passed on.
                if (this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(80142),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[]
                    {
                strCert,
                strInData, strSignature
                    }).ToString() == StringTable.StringTable.GetString2(591690))
                {
                    // Returns string-table entries rather than numbers. The catch returns the same
                    // failure entry, so a caller sees an exception and a failed verification
                    // alike.
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }

            }
            catch (Exception e)
            {
               WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365780) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace+StringTable.StringTable.GetString2(94760)+strInData+StringTable.StringTable.GetString2(94774)+strCert+StringTable.StringTable.GetString2(94796)+strSignature);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 原文P1验证签名值（调用服务器端）
        /// </summary>
        /// <param name="strInData"></param>
        /// <param name="strCert"></param>
        /// <param name="strSignature"></param>
        /// <returns>0或1，错误：0、成功：1</returns>
        public override string DataVerifyOnServer(string strInData, string strCert, string strSignature)
        {
            // Fixed identifiers from the string table. The application one and the operator one
            // taken from slId fill the verify request.
            string ztId = StringTable.StringTable.GetString2(1365806);
            string yhId = StringTable.StringTable.GetString2(1365826);
            string slId = StringTable.StringTable.GetString2(856074);
            try
            {
                NorvoBex.AGWServiceMELRILIX.AGWService s = new NorvoBex.AGWServiceMELRILIX.AGWService();
                // Five-second limit on the web call. A timeout throws and ends in the catch, which
                // returns the failure entry.
                s.Timeout = 5000;
                // Service address read from the application's config file under a string-table
                // key.
                s.Url = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1365848)];

                NorvoBex.AGWServiceMELRILIX.CkCertReq ckCertReq = new NorvoBex.AGWServiceMELRILIX.CkCertReq();
                ckCertReq.appID = ztId;
                ckCertReq.operID = yhId;
                ckCertReq.cert = strCert;

                // The verify request carries the original data, the signer certificate and the
                // signature, with the same meaning as the arguments of DataVerify.
                NorvoBex.AGWServiceMELRILIX.P1VerifyReq verifyReq = new NorvoBex.AGWServiceMELRILIX.P1VerifyReq();

                verifyReq.appID = ztId;
                verifyReq.operID = slId;
                verifyReq.orgData = strInData;
                verifyReq.sigCert = strCert;
                verifyReq.signedData = strSignature;
                var t = s.WS_P1Verify(verifyReq);
                // Any non-zero result from the service counts as success, and only 0 maps to the
                // failure entry.
                if (t.result != 0)
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }


            }
            catch (Exception e)
            {
                // The server path is logged and handled like DataVerify's catch, so callers get
                // the same failure entry in either path.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365882) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return StringTable.StringTable.GetString2(69826);
            }
        }


        /// <summary>
        /// 加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the encryption certificate for certId. GetEncryptSK's fallback branch
                // uses the same member.
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[] { certId }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365914) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密秘钥
        /// </summary>
        /// <param name="data">加密的数据</param>
        /// <param name="encryptCertPath">加密证书路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string data, string encryptCertPath)
        {
            string s3;
            // A certificate file at encryptCertPath takes precedence over the one in the token.
            if (System.IO.File.Exists(encryptCertPath))
            {//证书文件存在,用的是文件里的证书

                this.ShowLog(StringTable.StringTable.GetString2(1365956));
                // Reads the whole file and removes five string-table substrings before passing the
                // text to the component. This read sits outside any try, so an I/O exception
                // reaches the caller instead of becoming "".
                s3 = System.IO.File.ReadAllText(encryptCertPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
                s3 = s3.Replace(StringTable.StringTable.GetString2(80340), "");
                s3 = s3.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // Encrypts data with the certificate text through the component, and the reply
                    // replaces s3.
                    s3 = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), System.Reflection.BindingFlags.InvokeMethod,
                        null, this.comObject, new object[] {
                s3,
                data}).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1365988) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + ex.StackTrace);
                    s3 = "";
                }
            }
            else
            {
                // With no file, the token's encryption certificate for certId is fetched and then
                // used for the same encryption call as the file branch.
                this.ShowLog(StringTable.StringTable.GetString2(1366022));
                try
                {
                    string s22 = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), System.Reflection.BindingFlags.InvokeMethod,
                        null, this.comObject, new object[] { certId }).ToString();

                    s3 = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), System.Reflection.BindingFlags.InvokeMethod,
                        null, this.comObject, new object[] {
                s22,
                data}).ToString();
                }
                catch (Exception e23)
                {
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1366054) + e23.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e23.StackTrace);
                    s3 = "";
                }

            }
            // Either branch leaves s3 as "" when the component call throws. No PIN is needed on
            // this path, unlike GetDecryptSK.
            return s3;
        }


        /// <summary>
        /// 解密秘钥
        /// </summary>
        /// <param name="data">加密的数据</param>
        /// <returns></returns>
        public override string GetDecryptSK(string data)
        {

            try
            {
                // Runs the same PIN step as SignData, with the same registry reload, dialog,
                // cancel, empty and rejection handling, before any decryption is attempted.
                string strGetPin = "";
                if (System.IO.File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(210056)))
                {
                    strGetPin = GetSavedPin(this.GetDeviceNum());
                    this.cachedPin = strGetPin;
                }
                // A cached PIN is tried first, and the dialog appears only when the component
                // rejects it.
                if (this.cachedPin != "" && this.cachedPin != null)
                {
                    //验证PIN，
                    if (this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79692),
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, this.comObject, new object[] { certId, this.cachedPin }).ToString() != StringTable.StringTable.GetString2(591690))
                    {
                        //显示输入PIN对话框
                        PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
                        pinDialog.ShowDialog();
                        strGetPin = pinDialog.GetPin();
                        // Cancellation returns "" and clears the cache without a message.
                        if (pinDialog.exit == StringTable.StringTable.GetString2(93762))
                        {
                            this.cachedPin = "";
                            return "";
                        }
                        if (strGetPin == "")
                        {
                            this.cachedPin = "";
                            MessageBox.Show(StringTable.StringTable.GetString2(1365702));
                            return "";
                        }
                        //验证
                        if (this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79692),
                            System.Reflection.BindingFlags.InvokeMethod,
                            null, this.comObject, new object[] {
                certId,
                strGetPin}).ToString() == StringTable.StringTable.GetString2(591690))
                        {
                            // Stores the accepted PIN for the next call.
                            this.cachedPin = strGetPin;
                        }
                        else
                        {
                            this.cachedPin = "";
                            MessageBox.Show(StringTable.StringTable.GetString2(1365728));

                            return "";
                        }
                    }
                }
                else
                {
                    //显示输入PIN对话框
                    PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
                    // The dialog path runs when no PIN was cached or restored.
                    pinDialog.ShowDialog();
                    strGetPin = pinDialog.GetPin();
                    if (pinDialog.exit == StringTable.StringTable.GetString2(93762))
                    {
                        this.cachedPin = "";
                        return "";
                    }
                    if (strGetPin == "")
                    {
                        this.cachedPin = "";
                        MessageBox.Show(StringTable.StringTable.GetString2(1365702));
                        return "";
                    }
                    //验证
                    if (this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79692),
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, this.comObject, new object[] {
                certId,
                strGetPin}).ToString() == StringTable.StringTable.GetString2(591690))
                    {
                        // Caches the PIN, then falls through to the decryption call.
                        this.cachedPin = strGetPin;
                    }
                    else
                    {
                        this.cachedPin = "";
                        MessageBox.Show(StringTable.StringTable.GetString2(1365728));

                        return "";
                    }

                }


                // Decrypts data with the key for certId, the same identifier the PIN was just
                // checked against.
                return this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79020), System.Reflection.BindingFlags.InvokeMethod,
                    null, this.comObject, new object[] {certId,data }).ToString();
            }
            catch (Exception e)
            {
                // Any exception, including a null comObject, ends here and returns "", just as
                // cancellation or a wrong PIN does.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1366088) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 返回客户端js
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string jsGetCAPath = "";
            // HttpContext.Current exists only inside an ASP.NET request. Outside one, jsGetCAPath
            // stays "" and the script line that embeds it gets an empty path.
            if (System.Web.HttpContext.Current != null)
            {
                // Places the current millisecond (0 to 999) between two string-table pieces after
                // the application path, so the text changes from one call to the next.
                jsGetCAPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(1366118);
            }
            // If the setting is missing, this is null, and string concatenation turns null into
            // empty text in the line that embeds it.
            string ZJF_App_id = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1366170)];

            // Script lines are appended in a fixed order, each followed by a newline, and the
            // order is preserved in the output.
            sb.AppendLine(StringTable.StringTable.GetString2(1366202));
            sb.AppendLine(StringTable.StringTable.GetString2(1366322));
            sb.AppendLine(StringTable.StringTable.GetString2(1366610));
            sb.AppendLine(StringTable.StringTable.GetString2(1366864));

            sb.AppendLine(StringTable.StringTable.GetString2(1367366));
            sb.AppendLine(StringTable.StringTable.GetString2(1367988));
            sb.AppendLine(StringTable.StringTable.GetString2(1368414));
            sb.AppendLine(StringTable.StringTable.GetString2(1368864));
            sb.AppendLine(StringTable.StringTable.GetString2(1369314));
            sb.AppendLine(StringTable.StringTable.GetString2(1369990));

            // Embeds the configured application id twice in one line.
            sb.AppendLine(StringTable.StringTable.GetString2(1370616) + ZJF_App_id + StringTable.StringTable.GetString2(1370788) + ZJF_App_id + StringTable.StringTable.GetString2(1370950));
            sb.AppendLine(StringTable.StringTable.GetString2(1371302));
            sb.AppendLine(StringTable.StringTable.GetString2(1372178));

            sb.AppendLine(StringTable.StringTable.GetString2(1372580));

            sb.AppendLine(StringTable.StringTable.GetString2(1373024));
            sb.AppendLine(StringTable.StringTable.GetString2(1374584));
            sb.AppendLine(StringTable.StringTable.GetString2(1375096));

            // Embeds the path built above, possibly "".
            sb.AppendLine(StringTable.StringTable.GetString2(1375470) + jsGetCAPath + StringTable.StringTable.GetString2(1375584));

            sb.AppendLine(StringTable.StringTable.GetString2(1376204));

            return sb;
        }


        /// <summary>
        /// 返回客户端obj
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Two fixed lines that do not depend on state or configuration.
            sb.AppendLine(StringTable.StringTable.GetString2(1376606));
            sb.AppendLine(StringTable.StringTable.GetString2(1376820));
            return sb;
        }

        /// <summary>
        /// 返回客户端js,在JS页面方法里的
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {

            // This implementation contributes no in-page script, so an empty builder is returned.
            return new System.Text.StringBuilder();
        }


        /// <summary>
        /// 返回客户端axdname
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {

            // An empty name is returned for this component.
            return "";
        }

        /// <summary>
        /// 验证PIN码
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string pin)
        {
            // Creates its own COM instance rather than using comObject, so it works without
            // CAInit. It still overwrites certId with what the token currently lists.
            Type t = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1365288)));
            object loXTSignCom = Activator.CreateInstance(t);
            try
            {
                // Repeats CertInit's two calls on this private instance, so certId is extracted
                // the same way.
                object val = loXTSignCom.GetType().InvokeMember(StringTable.StringTable.GetString2(1365424),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, loXTSignCom, new object[0]);
                string s = loXTSignCom.GetType().InvokeMember(StringTable.StringTable.GetString2(79576),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, loXTSignCom, new object[0]).ToString();

                this.certId = s.Substring(s.IndexOf(StringTable.StringTable.GetString2(450390)) + 2,
                    s.Length - s.IndexOf(StringTable.StringTable.GetString2(450390)) - 2);


                // Checks the given PIN against the freshly extracted certId and the success
                // marker. cachedPin is not touched.
                if (loXTSignCom.GetType().InvokeMember(StringTable.StringTable.GetString2(79692),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, loXTSignCom, new object[] { certId, pin }).ToString() == StringTable.StringTable.GetString2(591690))
                {
                    // 1 means the PIN was accepted, 0 means it was rejected, and 2 comes from the
                    // catch when the check could not run.
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                // Reported through ShowLog rather than WriteLog, unlike the other component
                // errors.
                ShowLog(StringTable.StringTable.GetString2(1377032) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return 2;
            }
            finally
            {
                // Only drops this method's reference. The runtime releases the COM object when it
                // collects the wrapper.
                loXTSignCom = null;
            }
        }

        /// <summary>
        /// 硬介质,0软介质，1硬介质
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            //1-硬介质证书 0-软介质证书
            return 1;
        }

        /// <summary>
        /// 印章验证点击“验证印章”按钮需要提取的属性，键值对，key是属性名称，value是属性值，代码会把这些属性画成印章结果界面。
        /// </summary>
        /// <returns></returns>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Three fixed name and value pairs from the string table, used to draw the seal
            // verification result.
            Dictionary<string, string> dic = new Dictionary<string, string>() ;
            dic.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            dic.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1377066));
            dic.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1378910));

            return dic;
        }

        /// <summary>
        /// 设备编码
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {

            // Like CheckUserPin, this runs on a private COM instance and overwrites certId.
            // SignData and GetDecryptSK call it when a saved-PIN file exists, so certId is
            // refreshed before their PIN check.
            Type t = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1365288)));
            object loXTSignCom = Activator.CreateInstance(t);

            try
            {

                object val = loXTSignCom.GetType().InvokeMember(StringTable.StringTable.GetString2(1365424),
                   System.Reflection.BindingFlags.InvokeMethod,
                   null, loXTSignCom, new object[0]);

                string s = loXTSignCom.GetType().InvokeMember(StringTable.StringTable.GetString2(79576),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, loXTSignCom, new object[0]).ToString();

                this.certId = s.Substring(s.IndexOf(StringTable.StringTable.GetString2(450390)) + 2,
                    s.Length - s.IndexOf(StringTable.StringTable.GetString2(450390)) - 2);

                // Asks the component for a value for certId with the fixed selector 520. The reply
                // becomes the device number.
                string devicenum = loXTSignCom.GetType().InvokeMember(StringTable.StringTable.GetString2(1265880),
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, loXTSignCom, new object[] {
                    certId,
                    520                }).ToString();
                // A null reply would already have thrown in ToString above and returned "" from
                // the catch, so this check only separates empty from non-empty text.
                if (!String.IsNullOrEmpty(devicenum))
                {
                    return devicenum;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                // Any failure yields "". GetSavedPin then looks up the value named "" under the
                // registry path.
                ShowLog(StringTable.StringTable.GetString2(1379106) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(1365396) + e.StackTrace);
                return "";
            }
            finally
            {
                loXTSignCom = null;
            }
        
        
        }

        /// <summary>
        /// 是否需要根检查，true则框架会检查手机root。
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {

            // Returning false means the framework skips its root check.
            return false;
        }

        #endregion

        #region 业务功能函数


        /// <summary>
        /// The device number is both the registry value name and the 3DES key source, padded with
        /// '0' to eight characters and cut to eight. For example, "AB12" gives the key "AB120000"
        /// and "123456789" gives "12345678". A null argument, a missing value or a failed
        /// decryption all return "".
        /// </summary>
        public static string GetSavedPin(string PassWord)
        {
            try
            {
                string str = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, RegistryKeyPath, PassWord);
                // An empty stored value skips decryption and returns "".
                if (str != "")
                {
                    return ComFunction.Decrypt3DES(str, PassWord.PadRight(8, '0').Substring(0, 8));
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

        /// <summary>
        /// 根据获取注册表的键值
        /// </summary>
        /// <param name="hk">主键,如Microsoft.Win32.Registry.LocalMachine</param>
        /// <param name="stRegPath">注册表路径,如"SOFTWARE\\\\MySoft\\\\Core\\\\User\\"</param>
        /// <param name="stRegKeyName">注册表键名</param>
        /// <returns>返回注册表键的键值</returns>
        public static string ReadRegistryValue(Microsoft.Win32.RegistryKey hk, string stRegPath, string stRegKeyName)
        {
            string str = "";
            // Opens the subkey with write access. A missing subkey leaves the result as "".
            Microsoft.Win32.RegistryKey key = hk.OpenSubKey(stRegPath, true);
            if (key != null)
            {
                try
                {
                    // A missing value name makes GetValue return null, so ToString throws, the
                    // empty catch swallows it, and "" is returned.
                    str = key.GetValue(stRegKeyName).ToString();
                }
                catch (Exception)
                {
                }
            }
            return str;
        }



        #endregion



    }

}
