/*
 * Adapts a COM cryptographic control to the CommonCA interface. CAInit creates the control by
 * CLSID, and every later call reaches it through late-bound reflection on the shared CryptoAgent
 * field. The certificate queries, signing, verifying, envelope encryption and decryption each wrap
 * one or two control calls in a try block. On an exception they log it and return an empty string,
 * "0" or "1" instead of throwing. The Istrue and Istrue1 flags record successful selection of the
 * signing and encryption certificates, so reselection is skipped until CAClose clears them along
 * with the control. EpClientObj and EpClientJS emit the object tags and script that drive the same
 * control from the browser page.
 */
using System.Collections.Generic;
using System.Text;

namespace NorvoBex.GGFWCA
{
    /// <summary>
    /// Every control call goes through InvokeMember with BindingFlags.InvokeMethod, so method names
    /// and argument counts are only checked at run time, and a mismatch surfaces as an exception
    /// caught by the surrounding try block.
    /// </summary>
    class GGFWCAImp : CommonCA
    {
        /// <summary>
        /// Null until CAInit succeeds and again after CAClose. While null, each method's call
        /// throws inside its try block and the method returns its fallback value;
        /// DataVerifyOnServer is the one method that creates the control itself.
        /// </summary>
        object CryptoAgent;//定义控件对象
        /// <summary>
        /// Once SelectSignCert reports success this stays true, so CertInit and SignData skip
        /// selecting the signing certificate until CAClose resets it.
        /// </summary>
        bool Istrue;//定义签名初始化是否成功标识
        /// <summary>
        /// Set only by CertInit. GetEncryptSK selects the encryption certificate again on every
        /// key-based call without consulting or updating this flag.
        /// </summary>
        bool Istrue1;//定义加密初始化是否成功标识
        /// <summary>
        /// GetProgID hands out this same array instance, so every caller shares the one two-element
        /// array.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        public override int CAType()
        {
            return 90;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// The CAType argument is not consulted. The result is 1 when the COM class registered
        /// under this CLSID can be instantiated; a creation failure is logged and yields 0, leaving
        /// CryptoAgent unchanged.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                System.Type typerCryptoAgent = System.Type.GetTypeFromCLSID(new System.Guid("59311870-843D-402E-AFE0-318E95C48B72"));//读取类型
                CryptoAgent = System.Activator.CreateInstance(typerCryptoAgent);//创建对象
                return 1;
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA驱动初始化异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// After this, every control call fails until CAInit runs again, and the next CertInit or
        /// SignData has to select certificates afresh.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;//清空控件
            Istrue = false;
            Istrue1 = false;
        }
        /// <summary>
        /// The parameters are not passed on. The control selects its signing certificate and then
        /// its encryption certificate, using empty filter strings and a fixed provider name. The
        /// result is 1 only when the signing selection has succeeded. A failed encryption selection
        /// does not change the return value and is retried on the next call.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (!Istrue)
                {
                    // Convert.ToBoolean turns the control's returned object into the flag; an
                    // exception here skips the encryption selection as well and returns 0.
                    Istrue = System.Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectSignCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "", "CFCA FOR UKEY CSP v1.1.0" }));
                }
                if (!Istrue1)
                {
                    Istrue1 = System.Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "", "CFCA FOR UKEY CSP v1.1.0" }));
                }                               
                return Istrue ? 1 : 0;
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA证书初始化异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Reads the serial number from the signing certificate the control currently holds and
        /// returns the control's text as is.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {                
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA证书获取序列号异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
            
        }
        /// <summary>
        /// Derives the unit name from the signing certificate's SubjectDN. Which layout is parsed
        /// depends on the issuer text. Any index or parse failure is caught, logged and returned as
        /// an empty string.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string strTest = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
                // ToUpper makes the marker test case-insensitive, and a match anywhere in the
                // issuer DN counts.
                if (strTest.ToUpper().Contains("BJCA"))
                {
                    string strSubjectDN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectDN" }).ToString();
                    // Takes the value of the first comma-separated RDN, e.g. "CN=Alpha Co,O=X"
                    // splits to "CN=Alpha Co" and then to "Alpha Co". A first RDN without '='
                    // throws and ends in the catch.
                    return strSubjectDN.Split(',')[0].Split('=')[1].ToString();
                   
                }
                else
                {
                    string strSubjectDN = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectDN" }).ToString();
                    string[] strArr = strSubjectDN.Split('@');
                    return strArr[1].Split('|')[0].ToString();
                    
                }
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA证书获取单位名称异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// The validity value comes back as the control's raw text and is not parsed or checked
        /// here.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeOut" }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA证书获取证书有效期异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Always returns the signing certificate's issuer DN as the control formats it.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA证书获取证书颁发者异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the encoded signing certificate content from the control; the log text calls it
        /// the signing public key.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA证书获取签名证书公钥异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Selects the signing certificate only if no earlier selection succeeded. This call passes
        /// empty strings for all four arguments, not the provider name that CertInit uses. It then
        /// signs with a fixed "SHA-1" argument and false as the third argument. On failure the log
        /// includes the original text and the result is "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {           
            try
            {
                if (!Istrue)
                {
                    Istrue = System.Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectSignCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "", "" }));
                }
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", false }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA签名异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace + "签名原文："+strData);
                return "";
            }
        }
        /// <summary>
        /// The control receives only StrDs and strOrgData, as a detached PKCS#7 check of the
        /// signature against the original text. It returns "1" for a valid signature, and "0" both
        /// for an invalid one and for any exception.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs,
            short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                bool verified = System.Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, strOrgData }));//验签
                if (verified)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }

            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA验签异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥："+strCer+"验签签名值："+StrDs);
                return "0";
            }
        }
        /// <summary>
        /// When CryptoAgent is null, the control is created here and kept in the shared field, so
        /// this works before CAInit or after CAClose. A valid signature yields "0"; an invalid one
        /// or any exception yields "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (CryptoAgent == null)
                {
                    System.Type typerCryptoAgent = System.Type.GetTypeFromCLSID(new System.Guid("59311870-843D-402E-AFE0-318E95C48B72"));//类实例化
                    CryptoAgent = System.Activator.CreateInstance(typerCryptoAgent);//创建一个已命名的类型的实例
                }
                bool verified = System.Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Ds, OrgDate }));//验签
                if (verified)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA服务器验签异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Returns the content of whichever encryption certificate the control has selected, for
        /// example one selected by CertInit.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA证书获取加密证书公钥异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds a CMS envelope of strData with a "3DES" argument. If strCertPath names an
        /// existing file, the recipient certificate is read from that file. Otherwise the recipient
        /// is the encryption certificate on the hardware key. Control failures in either branch are
        /// logged and yield "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strReturn;
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tGGFWCA使用软证书加密");
                string strSerial = System.IO.File.ReadAllText(strCertPath);
                // Stripping the PEM header and footer lines and every CR and LF leaves one
                // continuous base64 body. For example, a three-line PEM file becomes just the text
                // of its middle line, which is the form passed to SetEncryptCert.
                strSerial = strSerial.Replace("-----BEGIN CERTIFICATE-----", "");
                strSerial = strSerial.Replace("-----END CERTIFICATE-----", "");
                strSerial = strSerial.Replace("\r", "");
                strSerial = strSerial.Replace("\n", "");
                try
                {
                    // Sets the recipient certificate on the control and discards the call's
                    // result. It must come before EncryptMsgCMSEnvelope, which uses that
                    // recipient.
                    CryptoAgent.GetType().InvokeMember("SetEncryptCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strSerial }).ToString();
                    strReturn = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "3DES" }).ToString();
                }
                catch (System.Exception e)
                {
                    WriteLog(LogLevel.Error, "GGFWCA证书公钥加密异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                    strReturn = "";
                }
            }
            else
            {
                ShowLog("\tGGFWCA使用CA锁加密");
                try
                {
                    // Reselects the key's encryption certificate on every call and ignores the
                    // selection result. A failed selection shows up only if the envelope call then
                    // throws.
                    CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "", "CFCA FOR UKEY CSP v1.1.0" });
                    strReturn = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "3DES" }).ToString();
                }
                catch (System.Exception e)
                {
                    WriteLog(LogLevel.Error, "GGFWCA读Key加密异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                    strReturn = "";
                }

            }
            return strReturn;
        }
        /// <summary>
        /// Opens the envelope with the control's private key, naming the same fixed provider as the
        /// certificate selections. It returns the control's text, or "" when the call throws.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelope", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "CFCA FOR UKEY CSP v1.1.0" }).ToString();
            }
            catch (System.Exception e)
            {
                WriteLog(LogLevel.Error, "GGFWCA数据解密异常：" + e.Message + "" + System.Environment.NewLine + "GGFWCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        //插件js方法
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)//如果不是默认的JS。防止产生预料之外的bug
            {
                // These page-level flags play the role of Istrue and Istrue1 in the browser.
                // SignInit and EncryInit select a certificate once and call ThrowEx when the
                // control reports failure.
                sb.AppendLine("var istrue =false;var istrue1=false;");
                sb.AppendLine("function SignInit(){if(!istrue){ istrue=$$('CryptoAgent').SelectSignCert('','','','CFCA FOR UKEY CSP v1.1.0');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(!istrue1){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','','CFCA FOR UKEY CSP v1.1.0');if(!istrue1){ThrowEx('初始化加密证书失败！！');}}}");
                // Any error during selection is replaced by one fixed message about the browser
                // and driver, so the SignInit failure text is not what the user sees.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");//初始化证书
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//获取证书序列号
                // Mirrors GetCertUnitName's two SubjectDN layouts. However, lastIndexOf(...) > 0
                // ignores the marker when it sits at index 0, where the server-side Contains test
                // would match.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var DN = $$('CryptoAgent').GetSignCertInfo('IssuerDN'); var rtn ='';if(DN.toUpperCase().lastIndexOf('BJCA')>0) { rtn = $$('CryptoAgent').GetSignCertInfo('SubjectDN'); var cn = rtn.split(',')[0].split('=')[1]; return cn;} else{ rtn = $$('CryptoAgent').GetSignCertInfo('SubjectDN'); var cn1 = rtn.split('@')[1].split('|')[0]; return cn1;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//获取使用者名称/获取单位名称
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {  try{ return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");//获取签名证书。
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ EncryInit(); return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");//获取加密证书。
                // DeviceNum and QianZhangInfo call the second object, id 'Ax', emitted by
                // EpClientObj, not CryptoAgent.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try { return  $$('Ax').GetKeyID(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//获取设备唯一标识符
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");//获取使用者密钥标识
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return $$('Ax').GetSignImage(3); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");//获取签章信息
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return $$('CryptoAgent').GetSignCertInfo('CertTimeOut');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");//获取证书有效期。
                // Selects the signing certificate on every call without checking istrue, then
                // signs with the same "SHA-1" and false arguments as the server-side SignData.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('CryptoAgent').SelectSignCert('','','','CFCA FOR UKEY CSP v1.1.0'); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");//签名
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, OrgData); }catch(ex) { ThrowEx('验证签名失败！');}}");//验签.第二个参数不使用
                
                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try { EncryInit(); return $$('CryptoAgent').EncryptMsgCMSEnvelope(OrgData, \"3DES\"); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");//加密接口
                // Unlike GetDecryptSK, the script passes an empty provider argument to
                // DecryptMsgCMSEnvelope.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { return $$('CryptoAgent').DecryptMsgCMSEnvelope(JiaMiData, ''); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");//私钥解密接口

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // This function has no try block, so a control error propagates to whatever script
                // called it.
                sb.AppendLine("EpCaObj.prototype.CertDN = function () { return $$('CryptoAgent').getSubjectDN();}");
                // Returns 1 for any pwd without contacting the control.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{  return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                // This branch defines the same EpCaObj API. Each getter also stores its result in
                // the page element whose id is the literal [PID] token followed by a suffix (SN,
                // CN, PublicKey, EPublicKey, DeviceNum, CK, QZ, YXQ), so those values sit in form
                // fields as well as being returned.
                sb.AppendLine("var istrue =false;var istrue1=false;");
                sb.AppendLine("function SignInit(){if(!istrue){ istrue=$$('CryptoAgent').SelectSignCert('','','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                sb.AppendLine("function EncryInit(){if(!istrue1){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','','');if(!istrue1){ThrowEx('初始化加密证书失败！！');}}}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");//初始化证书
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value = rtn ;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//获取证书序列号
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var DN = $$('CryptoAgent').GetSignCertInfo('IssuerDN'); var rtn =''; var cn=''; if(DN.toUpperCase().lastIndexOf('BJCA')>0){ rtn = $$('CryptoAgent').GetSignCertInfo('SubjectDN'); cn = rtn.split(',')[0].split('=')[1]; } else { rtn = $$('CryptoAgent').GetSignCertInfo('SubjectDN'); cn = rtn.split('@')[1].split('|')[0]; } $$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//获取使用者名称/获取单位名称
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {  try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent'); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");//获取签名证书。
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ EncryInit(); var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");//获取加密证书。
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try { var rtn = $$('Ax').GetKeyID(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//获取设备唯一标识符
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");//获取使用者密钥标识
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('Ax').GetSignImage(3); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");//获取签章信息
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut'); $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");//获取证书有效期。
                // Selects the signing certificate unconditionally and then also runs SignInit. It
                // stores the original text in the OrgData field before signing and the signature
                // in the DS field afterwards.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('CryptoAgent').SelectSignCert('','','','CFCA FOR UKEY CSP v1.1.0'); $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");//签名
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, OrgData); }catch(ex) { ThrowEx('验证签名失败！');}}");//验签.第二个参数不使用

                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try { EncryInit(); return $$('CryptoAgent').EncryptMsgCMSEnvelope(OrgData, \"3DES\"); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");//加密接口
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { return $$('CryptoAgent').DecryptMsgCMSEnvelope(JiaMiData, ''); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");//私钥解密接口

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertDN = function () { return $$('CryptoAgent').getSubjectDN();}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{  return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            return sb;
        }
        //插件Obj方法
        public override StringBuilder EpClientObj()
        {
            // The ids given here, 'CryptoAgent' and 'Ax', are the names the EpClientJS script
            // looks up with $$, so both outputs are meant to be on the same page.
            StringBuilder sb = new StringBuilder();
            // Uses the same CLSID that CAInit and DataVerifyOnServer instantiate on the server,
            // and has zero size so it does not show on the page.
            sb.AppendLine("<object classid='clsid:59311870-843D-402E-AFE0-318E95C48B72' width='0' height='0' id='CryptoAgent' ></object>");
            sb.AppendLine("<object classid='clsid:43082EBE-9478-445E-BF83-2727A10738D3' width='0' height='0' id='Ax' ></object>");
            return sb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Returns a new dictionary of fixed base64 sample values on each call. The keys are labels
        /// for the original data, the certificate (public key) and the signature value; the entries
        /// are supplied as given, not computed here.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() { { "数据原文", "MQ=="},{ "数据公钥", "MIIC5TCCAomgAwIBAgIFIDJDWIcwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMTAeFw0xODA2MjkwOTI0MzNaFw0yMzA2MjkwOTI0MzNaMIGFMQswCQYDVQQGEwJDTjEaMBgGA1UECgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMS8wLQYDVQQDDCYwNTFA5rWL6K+V55So5oqV5qCH5Y2V5L2NRkA3MjEwMTExLVhAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABBkUR7WM+pqxJ62rfiyRPm1rPLv8TjBpNl2UBgi/YFrwE++H9b7Wmy+F0LENDIJeefwUgnFWu9rdsmzxnoK29VmjggELMIIBBzAfBgNVHSMEGDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcwNTAzoDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTAyNzEuY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUfmLCU86jikTdptP0IT6XL9Gg764wHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSAAwRQIhAObqfIYYDGeAJTmKc+EbLLC2ecI+EujUA15cB9qOitYMAiBu99SpivK7msKoxR/2F1i0BNoaMa8ZG5WTXBWhEKEUIw==" }, { "数据签名值", "MIID9wYKKoEcz1UGAQQCAqCCA+cwggPjAgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIIC6TCCAuUwggKJoAMCAQICBSAyQ1iHMAwGCCqBHM9VAYN1BQAwWzELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEaMBgGA1UEAwwRQ0ZDQSBDUyBTTTIgT0NBMTEwHhcNMTgwNjI5MDkyNDMzWhcNMjMwNjI5MDkyNDMzWjCBhTELMAkGA1UEBhMCQ04xGjAYBgNVBAoMEUNGQ0EgQ1MgU00yIE9DQTExMQ4wDAYDVQQLDAVaWkpYVzEZMBcGA1UECwwQT3JnYW5pemF0aW9uYWwtMjEvMC0GA1UEAwwmMDUxQOa1i+ivleeUqOaKleagh+WNleS9jUZANzIxMDExMS1YQDEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQZFEe1jPqasSetq34skT5tazy7/E4waTZdlAYIv2Ba8BPvh/W+1psvhdCxDQyCXnn8FIJxVrva3bJs8Z6CtvVZo4IBCzCCAQcwHwYDVR0jBBgwFoAUQsohiY+iOp1LFBg9pMzoUIhw4hEwDAYDVR0TAQH/BAIwADBIBgNVHSAEQTA/MD0GCGCBHIbvKgECMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMD4GA1UdHwQ3MDUwM6AxoC+GLWh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vb2NhMTEvU00yL2NybDEwMjcxLmNybDAOBgNVHQ8BAf8EBAMCBsAwHQYDVR0OBBYEFH5iwlPOo4pE3abT9CE+ly/RoO+uMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDAMBggqgRzPVQGDdQUAA0gAMEUCIQDm6nyGGAxngCU5inPhGyywtnnCPhLo1ANeXAfajorWDAIgbvfUqYryu5rCqMUf9hdYtATaGjGvGRuVk1wVoRChFCMxgdIwgc8CAQEwZDBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMQIFIDJDWIcwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARHMEUCIQDKbALDO26tQlMcfCtptV/bS9R7hlClQQZ6UivCIinosQIgGGK8ZQ9wsm3/jzlEDg0GthmwdItiy2YrYofMov9dn2Y=" } };
        }
    }
}
