/*
 * Wraps a COM signing control, created from a fixed CLSID and held in one late-bound field, behind
 * the CommonCA overrides for certificate lookup, signing, verification and envelope encryption.
 * CAInit must run before most members, because every other call goes through the signx field by
 * reflection, and apart from CAInit only DataVerifyOnServer creates the control when it is null.
 * Certificate queries drive the control in one order: set the dialog mode, set a selection mode of
 * 0 or 1, call selectcert, then read GetCurrentUsedCertInfo with a numeric selector. Most failures
 * are caught, logged with message and stack, and turned into an empty string or a status code
 * instead of being thrown. EpClientObj and EpClientJS emit the page-side object tags and script
 * that repeat these call sequences against a control with the same CLSID in the browser.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.ZZCA
{
    /// <summary>
    /// The control keeps state between calls, but each getter sets both modes and calls selectcert
    /// itself before reading, so none of them depends on a selection made by an earlier call.
    /// </summary>
    class ZZCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array, so a caller that writes into the returned array
        /// changes what later calls return.
        /// </summary>
        string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "SIGNX.SignXCtrl.1" };//控件初始化对象
        /// <summary>
        /// Late-bound COM instance that is null before CAInit and after CAClose. A call through it
        /// in that window throws NullReferenceException, which each method's catch logs and turns
        /// into its failure value.
        /// </summary>
        object signx = null;

        /// <summary>
        /// Fixed identifier for this implementation; CAInit does not compare its CAType argument
        /// with it.
        /// </summary>
        public override int CAType()
        {
            return 96;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Activates the control from its CLSID and reports 1 on success. GetTypeFromCLSID returns
        /// a type even for an unregistered class, so a missing registration surfaces in
        /// CreateInstance and is logged and reported as 0. The CAType argument is ignored.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type signxType = Type.GetTypeFromCLSID(new Guid("7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1"));
                signx = Activator.CreateInstance(signxType);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZZCA驱动初始化异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the reference; the runtime releases the COM object when its wrapper is
        /// collected. Until CAInit runs again, every member except DataVerifyOnServer fails through
        /// the null field.
        /// </summary>
        public override void CAClose()
        {
            signx = null;
        }

        /// <summary>
        /// Sets the selection dialog mode to 1 before a selection. Errors only show a message
        /// through ShowLog and are not rethrown, so the caller carries on with whatever dialog mode
        /// the control already had.
        /// </summary>
        public void InitDialogMode()
        {
            try
            {
                signx.GetType().InvokeMember("SetSelectCertDialogMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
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
                WriteLog(LogLevel.Error, "ZZCA证书初始化异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Selects with mode 0 and returns the control's info for selector 4 as text. An empty
        /// result means an exception was logged, not necessarily that the value itself was empty.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // The result of selectcert is ignored here, so a non-zero selection result still
                // goes on to GetCurrentUsedCertInfo. SignData is the only method that tests that
                // result.
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 0 });
                signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 4 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZZCA证书获取序列号异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same sequence as GetCertSN with selection mode 0, differing only in reading selector 8.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 0 });
                signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 8 }).ToString(); 
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZZCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unlike the serial and unit-name getters, this selects with mode 1, the mode
        /// GetCertEncrypt and the lock branch of GetEncryptSK also use, and reads selector 6.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
                signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 6 }).ToString(); 
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZZCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns one fixed issuer string whatever WhichDN holds and without calling the control,
        /// so it works even before CAInit. The page-side Bfjg function returns the same text.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "CN = CEGN_OCA O = SIC S = BeiJing C = CN";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZZCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads selector 9 after a mode-0 selection. GetCertEncrypt reads the same selector after
        /// a mode-1 selection, so the selection mode alone decides which of the two values comes
        /// back.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 0 });
                signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 9 }).ToString(); 
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZZCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs strData with a certificate chosen in mode 0 and returns GetSignResult as text.
        /// Both control calls report success as the string "0"; any other value shows a message and
        /// returns empty. nDigest is not used, and "1" is always passed as the second argument of
        /// sign.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Sets the dialog mode directly, not through InitDialogMode. A failure here
                // therefore reaches the outer catch and aborts signing, instead of only showing a
                // message.
                signx.GetType().InvokeMember("SetSelectCertDialogMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
                signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 0 });

                // The return value is compared as text. A null return would throw in ToString and
                // end in the catch with an empty result.
                if (signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString() == "0")
                {
                    if (signx.GetType().InvokeMember("sign", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, "1" }).ToString() == "0")
                    {
                        return signx.GetType().InvokeMember("GetSignResult", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString();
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
                // The log entry carries the whole original data, so its size grows with the input.
                WriteLog(LogLevel.Error, "ZZCA签名异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Returns "1" when VerifySign reports "0", and "0" for any other code or on exception. The
        /// control takes the signature before the certificate, the reverse of this method's
        /// parameter order. nDigest, strAddress, intPort and intSerVerify are not passed on.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (signx.GetType().InvokeMember("VerifySign", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData, StrDs, strCer, "1", "0" }).ToString() == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZZCA验签异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0"; ;
            }
        }

        /// <summary>
        /// Uses the opposite convention to DataVerify: "0" means the control reported success, and
        /// "1" means any other code or an exception. Callers must not read the two methods' results
        /// alike. It creates the control when signx is null, and that instance stays set for later
        /// calls until CAClose.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (signx == null)
                {
                    Type signxType = Type.GetTypeFromCLSID(new Guid("7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1"));
                    signx = Activator.CreateInstance(signxType);
                }
                if (signx.GetType().InvokeMember("VerifySign", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { OrgDate, Ds, Cer, "1", "0" }).ToString() == "0")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZZCA服务器验签异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Mode-1 selection followed by selector 9; this is the same value the lock branch of
        /// GetEncryptSK feeds to SealEnvelope.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                InitDialogMode();
                signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
                signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
                return signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 9 }).ToString(); 
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZZCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Seals strData for one of two certificate sources: the certificate file at strCertPath
        /// when it exists, otherwise a certificate chosen through the control in mode 1. Both
        /// branches pass base64 certificate text and "1" to SealEnvelope, and read
        /// GetSealEnvelopeData only when SealEnvelope returns "0".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string EnvelopCertInfo = "";
            // A null or empty path makes File.Exists return false, which selects the control
            // branch. The file read below sits outside the try, so an unreadable file throws to
            // the caller.
            if (System.IO.File.Exists(strCertPath) == true)
            {
                ShowLog("\tZZCA使用软证书加密");
                // Strips the PEM armor and line breaks so only the base64 body is sent. For
                // example, '-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAQAB\r\n-----END
                // CERTIFICATE-----' becomes 'MIIBAQAB'. Spaces and tabs are kept.
                EnvelopCertInfo = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                EnvelopCertInfo = EnvelopCertInfo.Replace("\r", "");
                EnvelopCertInfo = EnvelopCertInfo.Replace("\n", "");
                try
                {
                    if (signx.GetType().InvokeMember("SealEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, EnvelopCertInfo, "1" }).ToString() == "0")
                    {
                        return signx.GetType().InvokeMember("GetSealEnvelopeData", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString();
                    }
                    else
                    {
                        ShowLog("加密失败！");
                        return "";
                    }
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "ZZCA证书公钥加密异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tZZCA使用CA锁加密");
                try
                {
                    // Same selection sequence as GetCertEncrypt, written inline so a failure is
                    // logged under this branch's message.
                    signx.GetType().InvokeMember("SetSelectCertDialogMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
                    signx.GetType().InvokeMember("SetSelectCertMode", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 1 });
                    signx.GetType().InvokeMember("selectcert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null);
                    EnvelopCertInfo = signx.GetType().InvokeMember("GetCurrentUsedCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 9 }).ToString(); 

                    // Empty certificate text stops before SealEnvelope and is reported as an
                    // encryption failure.
                    if (EnvelopCertInfo != "")
                    {
                        if (signx.GetType().InvokeMember("SealEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, EnvelopCertInfo, "1" }).ToString() == "0")
                        {
                            return signx.GetType().InvokeMember("GetSealEnvelopeData", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString();
                        }
                        else
                        {
                            ShowLog("加密失败！");
                            return "";
                        }
                    }
                    else
                    {
                        ShowLog("加密失败！");
                        return "";
                    }
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "ZZCA读Key加密异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Runs no certificate selection before OpenEnvelope. It returns GetEnvelopeData(0) only
        /// when the code is "0"; any other code returns empty with no message. The page-side
        /// Decrypt instead raises the code.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                string re = signx.GetType().InvokeMember("OpenEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData }).ToString();
                if (re == "0")
                {
                    return signx.GetType().InvokeMember("GetEnvelopeData", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { 0 }).ToString(); 
                }
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "ZZCA数据解密异常：" + e.Message + Environment.NewLine + "ZZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the page script that attaches CA functions to EpCaObj.prototype. Each function
        /// calls the signx and DJAx objects emitted by EpClientObj with the same sequences and
        /// selectors as the C# methods. With UseCustomLayOut the functions only return values.
        /// Otherwise each reader also writes its result into an element whose id is written as
        /// '[PID]' plus a suffix such as SN, CN or DS.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            if (UseCustomLayOut)
            {
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // InitDialogMode is defined as a global function, not on the prototype, and the
                // reader functions call it before selecting.
                js.AppendLine("function InitDialogMode(){try{ $$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(4); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(8); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo =function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'')}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(6); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Mirrors SignData, but after alerting on a non-zero selectcert or sign result it
                // returns undefined, not an empty string.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0);if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,'1')){return document.getElementById('signx').GetSignResult()}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Returns a boolean, unlike the string codes of DataVerify and DataVerifyOnServer.
                // As in the C# call, the signature is passed before the certificate.
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // A non-zero OpenEnvelope code is thrown as an Error and caught at once, so
                // ThrowEx reports the code through ex.description.
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = CEGN_OCA O = SIC S = BeiJing C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(30, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                js.AppendLine("function InitDialogMode(){try{ $$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(4); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(8); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn = $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn= $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert(); var rtn = $$('signx').GetCurrentUsedCertInfo(6); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Stores the input in '[PID]OrgData' before signing. It then writes the signature,
                // or an empty string after an alerted failure, into '[PID]DS', so the form holds
                // both after any non-throwing call.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(0); var rtn = '';if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,'1')){ rtn = document.getElementById('signx').GetSignResult(); }else{alert('签名失败！')}}else{alert('签名失败！')} $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('signx').SetSelectCertDialogMode(1);$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = CEGN_OCA O = SIC S = BeiJing C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(30, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            return js;
        }

        /// <summary>
        /// Emits three zero-size object tags. The signx tag uses the CLSID that CAInit activates,
        /// and the ids signx and DJAx are the names the generated script looks up through $$.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            html.AppendLine("<object classid='CLSID:7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1' id='signx' viewastext width='0' height='0'></object>");
            html.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            return html;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns 2 for any strPwd without calling the control. The page-side CheckPin goes to the
        /// iWebOA object instead.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

    }

}
