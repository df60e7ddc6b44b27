/*
 * Implements a signing-device driver around one late-bound COM object kept in signx. CAInit
 * creates that object from a fixed CLSID and CAClose drops it. The methods that talk to the device
 * reach it only by reflection, calling members by name. Certificate reads repeat one sequence: set
 * the dialog mode to 1, set the select mode to 0 or 1, call selectcert, then read
 * GetCurrentUsedCertInfo with a numeric selector. Most methods catch, log and return an empty
 * string or a code instead of throwing. EpClientJS and EpClientObj emit the page-side equivalent,
 * which drives the same calls from script.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace NorvoBex.CEGN_OCA
{
    /// <summary>
    /// Each override either returns a constant or forwards to the COM object through
    /// Type.InvokeMember. That goes through IDispatch late binding, so a misspelt member name only
    /// fails at run time, inside the caller's try.
    /// </summary>
    class CEGN_OCAImp : CommonCA
    {
        /// <summary>
        /// Holds the COM instance shared by every device call. It is null before CAInit, after a
        /// failed CAInit and after CAClose. Any call on it in that state throws
        /// NullReferenceException, which the surrounding catch logs.
        /// </summary>
        object signx;
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into the returned
        /// array changes what later calls see.
        /// </summary>
        private string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3" ,"SIGNX.SignXCtrl.1"};
        /// <summary>
        /// Fixed identifier for this driver; the value 18 is returned unconditionally.
        /// </summary>
        public override int CAType()
        {
            return 18;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Returns 1 once the object exists and 0 if creation throws. The CAType argument is not
        /// consulted.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID returns a COM wrapper type even when nothing is registered
                // under the CLSID. A missing registration therefore surfaces as an exception from
                // CreateInstance on the next line, which the catch turns into 0.
                Type signxType = Type.GetTypeFromCLSID(new Guid("7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1"));
                // Overwrites any earlier instance, so calling CAInit twice simply replaces signx.
                signx = Activator.CreateInstance(signxType);
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA驱动初始化异常：" + e.Message + System.Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Only releases the reference. A later device call needs CAInit again, apart from
        /// DataVerifyOnServer, which recreates the object itself.
        /// </summary>
        public override void CAClose()
        {
            signx = null;
        }
        /// <summary>
        /// Sets dialog mode 1 before a certificate is selected. Its own catch means a failure here
        /// is only logged, and the caller goes on to its next InvokeMember, which then fails and is
        /// logged in turn.
        /// </summary>
        public void InitDialogMode()
        {
            try
            {
                signx.GetType().InvokeMember("SetSelectCertDialogMode",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { 1 });
            }
            catch (Exception)
            {
                ShowLog("初始化证书选择模式失败！");
            }
        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA证书初始化异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Selects with mode 0 and returns the string the object yields for selector 4. If the
        /// object returns null, ToString throws and the method returns "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Must run before selectcert, because the dialog mode is read when the selection
                // is made. This order is repeated in every certificate reader below.
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { 0 });
                signx.GetType().InvokeMember("selectcert",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { });
                // The result is converted with ToString, so a numeric or other non-string return
                // still comes back as text.
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo",
               BindingFlags.InvokeMethod, null, signx,
               new object[] { 4 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA证书获取序列号异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same sequence as GetCertSN with select mode 0, but it reads selector 8.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { 0 });
                signx.GetType().InvokeMember("selectcert",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { });
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo",
               BindingFlags.InvokeMethod, null, signx,
               new object[] { 8 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Differs from the mode-0 readers: it selects with mode 1 before reading selector 6. The
        /// page script's CertYouXiaoQi uses the same mode and selector.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { 1 });
                signx.GetType().InvokeMember("selectcert",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { });
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo",
               BindingFlags.InvokeMethod, null, signx,
               new object[] { 6 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns a constant string without touching signx, so it works even before CAInit. The
        /// page script's Bfjg function returns the same literal.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "CN = CEGN_OCA O = SIC S = BeiJing C = CN";
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads selector 9 under select mode 0. GetCertEncrypt reads the same selector under mode
        /// 1, so the select mode alone decides which certificate's value comes back.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { 0 });
                signx.GetType().InvokeMember("selectcert",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { });
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo",
               BindingFlags.InvokeMethod, null, signx,
               new object[] { 9 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signature text or "". Both selectcert and sign must report "0" for
        /// GetSignResult to be read; any other return logs and yields "". The nDigest argument is
        /// not passed to the object.
        /// </summary>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                // Sets the dialog mode inline rather than through InitDialogMode. A failure here
                // therefore falls straight into this method's catch and is not logged separately.
                signx.GetType().InvokeMember("SetSelectCertDialogMode",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { 1 });
                signx.GetType().InvokeMember("SetSelectCertMode",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { 0 });
                // Compares the ToString of the return with "0", so an integer 0 and a string "0"
                // both count as success.
                if ("0" == signx.GetType().InvokeMember("selectcert",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { }).ToString())
                {
                    // The second argument is always "1"; the data is passed through unchanged.
                    if ("0" == signx.GetType().InvokeMember("sign",
                        BindingFlags.InvokeMethod, null, signx,
                        new object[] { strData, "1" }).ToString())
                    {
                        return signx.GetType().InvokeMember("GetSignResult",
                         BindingFlags.InvokeMethod, null, signx,
                         new object[] { }).ToString();
                    }
                    else
                    {
                        ShowLog("签名失败！");
                        return "";
                    }
                }
                else
                {
                    ShowLog("签名失败！");
                    return "";
                }
            }
            catch (Exception e)
            {
                // The log line includes the full original data, so large inputs produce large log
                // entries.
                ShowLog("CEGN_OCA签名异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Returns "1" when VerifySign reports "0", and "0" otherwise or on exception. The object
        /// takes the signature before the certificate, which reverses this method's parameter
        /// order.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {

                if ("0" == signx.GetType().InvokeMember("VerifySign", BindingFlags.InvokeMethod, null, signx,
                  new object[] { strOrgData, StrDs, strCer, "1", "0" }).ToString())
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA验签异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Uses the reverse result convention of DataVerify. Here "0" means verified, and "1" means
        /// rejected or failed. Callers must not treat the two methods' results interchangeably.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Lazily creates the COM object with the same CLSID as CAInit. Unlike every other
                // device method, this one can run without a prior CAInit.
                if (signx == null)
                {
                    Type signxType = Type.GetTypeFromCLSID(new Guid("7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1"));
                    signx = Activator.CreateInstance(signxType);
                }
                if ("0" == signx.GetType().InvokeMember("VerifySign", BindingFlags.InvokeMethod, null, signx,
                  new object[] { OrgDate, Ds, Cer, "1", "0" }).ToString())
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception e)
            {
                // Logs through WriteLog at error level instead of ShowLog, and still returns "1",
                // the failure value for this method.
                WriteLog(CABase.LogLevel.Error, "CEGN_OCA服务器验签异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Selects with mode 1 and reads selector 9. The page script's EncCert uses the same pair.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { 1 });
                signx.GetType().InvokeMember("selectcert",
                BindingFlags.InvokeMethod, null, signx,
                new object[] { });
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo",
               BindingFlags.InvokeMethod, null, signx,
               new object[] { 9 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses its source by whether strCertPath names an existing file. If it does, the file's
        /// certificate text is used. Otherwise a certificate is selected with mode 1 and its
        /// selector-9 value is used. Both paths then seal strData and post-process the result the
        /// same way.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string EData = "";
            // File.Exists returns false for null, empty or unreadable paths, so any of those falls
            // through to the device branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tCEGN_OCA使用软证书加密");
                // Strips the PEM header and footer markers, leaving only the body between them.
                // ReadAllText sits outside the try, so a read failure propagates to the caller
                // rather than being logged.
                string Path = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                //去掉换行符
                Path = Path.Replace("\r", "");
                // After this, the certificate body is a single line with no CR or LF. For example,
                // "AB\r\nCD\r\n" becomes "ABCD".
                Path = Path.Replace("\n", "");
                try
                {
                    // Only a "0" return leads to GetSealEnvelopeData. Any other return leaves
                    // EData empty, and the method ends up returning "".
                    if ("0" == signx.GetType().InvokeMember("SealEnvelope",BindingFlags.InvokeMethod, null, signx,
                        new object[] { strData, Path, "1" }).ToString())
                    {
                        // GetSealEnvelopeData is invoked with a null argument array, which
                        // InvokeMember treats as no arguments.
                        EData = signx.GetType().InvokeMember("GetSealEnvelopeData",
                         BindingFlags.InvokeMethod, null, signx, null).ToString();
                    }
                }
                catch (Exception e)
                {
                    ShowLog("CEGN_OCA证书公钥加密异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tCEGN_OCA使用CA锁加密");
                try
                {
                    // This branch repeats the mode-1 selection sequence inline rather than calling
                    // GetCertEncrypt, so its failures are logged under this method's message.
                    signx.GetType().InvokeMember("SetSelectCertDialogMode",
                    BindingFlags.InvokeMethod, null, signx,
                    new object[] { 1 });
                    signx.GetType().InvokeMember("SetSelectCertMode",
                    BindingFlags.InvokeMethod, null, signx,
                    new object[] { 1 });
                    signx.GetType().InvokeMember("selectcert",
                    BindingFlags.InvokeMethod, null, signx,
                   new object[] { });
                    string Pathx = signx.GetType().InvokeMember("GetCurrentUsedCertInfo",
                   BindingFlags.InvokeMethod, null, signx,
                   new object[] { 9 }).ToString();
                    // An empty certificate value skips sealing, so EData stays "" and the method
                    // returns "".
                    if ("" != Pathx)
                    {
                        if ("0" == signx.GetType().InvokeMember("SealEnvelope",
                        BindingFlags.InvokeMethod, null, signx,
                        new object[] { strData, Pathx, "1" }).ToString())
                        {
                            EData = signx.GetType().InvokeMember("GetSealEnvelopeData",
                             BindingFlags.InvokeMethod, null, signx, null).ToString();
                        }
                    }
                }
                catch (Exception e)
                {
                    ShowLog("CEGN_OCA读Key加密异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            // EData is already a string; this just copies it into cipher for the trimming below.
            string cipher = EData.ToString();
            if (cipher.Length > 0)
            {
                // Drops exactly one trailing character whatever it is, and skips this step for
                // empty text so Substring never gets a negative length.
                cipher = cipher.Substring(0, cipher.Length - 1);//去掉最后加密出来的一个带\0的回车符
            }
            // Removes every trailing '=' after the last character is dropped. For example,
            // "QUI=\n" (5 characters) becomes "QUI=" and then "QUI". Callers get text without its
            // '=' padding.
            return cipher.TrimEnd('=');
        }

        /// <summary>
        /// Opens the envelope and returns GetEnvelopeData(0) when OpenEnvelope reports "0". Any
        /// other code returns "", so the code itself is not passed back to the caller.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string n = signx.GetType().InvokeMember("OpenEnvelope",
                      BindingFlags.InvokeMethod, null, signx,
                      new object[] { strData }).ToString();
                if ("0" == n)
                {
                    return signx.GetType().InvokeMember("GetEnvelopeData",
                         BindingFlags.InvokeMethod, null, signx,
                         new object[] { 0 }).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA数据解密异常：" + e.Message + Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds the page script that defines EpCaObj.prototype methods and a global
        /// InitDialogMode. The script calls the same member names and selectors as the server-side
        /// methods, against page elements with ids 'signx', 'Ax' and 'iWebOA'.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            // Both branches define the same functions. Only the non-custom branch also copies each
            // result into a page field whose id starts with the literal '[PID]' text, so both the
            // return value and the field change.
            if (this.UseCustomLayOut)
            {
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                js.AppendLine("function InitDialogMode(){try{ $$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
                // These three readers use select mode 0 with selectors 4, 8 and 9, matching
                // GetCertSN, GetCertUnitName and GetCertConext.
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(4); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(8); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                // DeviceNum and QianZhangInfo call the 'Ax' element, which EpClientObj emits as
                // its first object tag, not the 'signx' object.
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(6); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Mirrors SignData. It shows an alert and returns undefined on either non-zero
                // step, and only exceptions go to ThrowEx.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0);if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,'1')){return document.getElementById('signx').GetSignResult()}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Returns a boolean that is true when VerifySign yields 0, unlike DataVerify's
                // "1"/"0" strings. The argument order matches the server-side call.
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Follows the device branch of GetEncryptSK, but returns the sealed data without
                // the trailing-character and '=' trimming done on the server.
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // A non-zero OpenEnvelope code is thrown as an Error, so ThrowEx receives the code
                // in ex.description.
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = CEGN_OCA O = SIC S = BeiJing C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Calls CheckUserPin with the same arguments as the server-side CheckUserPin, 2,
                // the password and an empty string.
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(2, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                js.AppendLine("function InitDialogMode(){try{ $$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
                // Same calls as the custom-layout version, plus the assignment into the '[PID]SN'
                // field before returning.
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(4); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(8); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert(); var rtn = $$('signx').GetCurrentUsedCertInfo(6); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The original data is stored in '[PID]OrgData' before signing. '[PID]DS' is
                // written with '' if either step fails, so the field is cleared rather than left
                // stale.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0); var rtn = '';if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,'1')){ rtn = document.getElementById('signx').GetSignResult(); }else{alert('签名失败！')}}else{alert('签名失败！')} $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = CEGN_OCA O = SIC S = BeiJing C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(2, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }

            return js;
        }
        /// <summary>
        /// Emits two zero-size object tags. The one with id 'signx' uses the same CLSID that CAInit
        /// instantiates on the server, and the script's 'Ax' calls need the other tag.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            sb.AppendLine("<object classid='CLSID:7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1' id='signx' viewastext width='0' height='0'></object>");
            return sb;
        }
        /// <summary>
        /// Returns an empty name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// Returns the constant "2" unconditionally.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Three results: 1 when the control reports 1, 0 for any other reply, and 2 when creating
        /// or calling the control throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                AxIWEBOALib.AxDocEdit axIwebOA = new AxIWEBOALib.AxDocEdit();
                // The ActiveX control is placed on a new Form. BeginInit and EndInit bracket its
                // addition to the form's controls so the hosted control is initialised before
                // CheckUserPin is called on it.
                System.Windows.Forms.Form formX = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axIwebOA)).BeginInit();
                formX.Controls.Add(axIwebOA);
                ((System.ComponentModel.ISupportInitialize)(axIwebOA)).EndInit();
                // The first argument is always 2 and the third is always "", the same values the
                // page script passes.
                if (axIwebOA.CheckUserPin(2, strPwd, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                ShowLog("CEGN_OCA驱动密码校验失败：" + e.Message + System.Environment.NewLine + "CEGN_OCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// Returns 1 unconditionally.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Builds a new dictionary on each call with three fixed entries. Callers get an
        /// independent copy, so changes they make do not affect later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() { { "数据原文", "MQ==" }, { "数据公钥", "MIIE+DCCA+CgAwIBAgIIaQkApAAF7TgwDQYJKoZIhvcNAQEFBQAwYjELMAkGA1UEBhMCQ04xDzANBgNVBAgMBuWuieW+vTESMBAGA1UEBwwJ5ZCI6IKl5biCMQ0wCwYDVQQKDARBSENBMQ0wCwYDVQQLDARBSENBMRAwDgYDVQQDDAdBSENBUlNBMB4XDTE2MDkxMjE2MDAwMFoXDTE3MDkyODE1NTk1OVowajELMAkGA1UEBhMCQ04xDzANBgNVBAgMBuWuieW+vTEPMA0GA1UEBwwG5ZCI6IKlMQ0wCwYDVQQKDARhaGNhMQ0wCwYDVQQLDARhaGNhMRswGQYDVQQDDBJhaGNhdGVzdDIwMTYwOTEzLTQwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAKtOqDM8m9vgNAmpbUzBj+TLDqYSOexWWeX/2ddWEB48fTuP73o5FMT//ZNAU33UDkaGNZSWlX1V0MCNwhmHo06tQpr0a+jtJhgAnEjNPZ3L1yL1t5yOqQnrDKOZ+Zzs0Dl3KEJtQYI8Va3qmnstwHuNlkNOXuJ0JP9nJ9E66yYlAgMBAAGjggIsMIICKDAMBgNVHRMEBTADAQEAMBMGA1UdJQQMMAoGCCsGAQUFBwMCMAsGA1UdDwQEAwIAwDARBglghkgBhvhCAQEEBAMCAIAwHwYDVR0jBBgwFoAU/eQyp/UIyCEkkzOfLko7u1rxZ9swgcsGA1UdHwSBwzCBwDCBvaCBuqCBt4aBj2xkYXA6Ly8yMjAuMTc4LjEwMi4zMDozODkvQ049QUhDQVJTQSxDTj1BSENBUlNBLCBPVT1DUkxEaXN0cmlidXRlUG9pbnRzLCBvPWFoY2E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50hiNodHRwOi8vd3d3LmFoZWNhLmNuL2NybC9BSENBUlNBLmNybDCB1AYIKwYBBQUHAQEEgccwgcQwgY0GCCsGAQUFBzAChoGAbGRhcDovLzIyMC4xNzguMTAyLjMwOjM4OS9DTj1BSENBUlNBLENOPUFIQ0FSU0EsIE9VPWNBQ2VydGlmaWNhdGVzLCBvPWFoY2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwMgYIKwYBBQUHMAKGJmh0dHA6Ly93d3cuYWhlY2EuY24vY2FjZXJ0L0FIQ0FSU0EuY2VyMB0GA1UdDgQWBBS16n6MchmnHbuI89ZY7GbgAyWcxTANBgkqhkiG9w0BAQUFAAOCAQEAlsDKI5tqxzgkkrd+Tr25yzOY9sN3uM7CbuRN40FtKKGNu4NaD9GSBhB8sJ2AabIu6AfnqgTEpNiw6C/JRywWS2uVU4ajJLtSf7VKa2m1YvfQAI/hjr7YTjap5xHZ3VPFZXrHXb09zd/0TYLrJSRDJKrqMn+Q7oAnKBc4R+C31G+mBpRwnrAhmEYzFC9ZAD7QqhgR1XEqtIGXVFwVqWgF/KlwsieBFrMs4YTe5H1O/KDmZ1bZGCyW2UZsylZQU2ZUWqtQ77LIPkoRQWslsTRvZBXnT8Z4lHHZGfCKRm0lbCWLY+TDYsZ4E/UwuBoYtjwX++1XyswrlM2qqwAPTOJqqg=="}, { "数据签名值", "eP4KMfuqF6FwyLKayqn39okgpqWuHLQUe3EUk2duCAO+qu6EwIpeC9AeM905g+z4w8oTaq8AMku4b64juOdSbw7JFo4g0aYj5/+wVoj31JFBxuZbviiRHiaBw0l9QZDgK+75pLAAz+mqYJxd0Tto4i4V5ZifoEUQcTG8EtE9glY=" } };
        }
    }
}
