/*
 * Wraps a COM cryptography component, reached by late binding, in the CommonCA contract, and
 * generates the browser script and markup that drive the same component on the client. CAInit
 * creates the object from a CLSID into CryptoAgent. Most other server-side methods call members on
 * it by name through reflection and turn any exception into a logged error and an empty string or
 * failure code. Istrue and Istrue1 cache the signing and encryption certificate selections so that
 * CertInit and SignData select only once, until CAClose clears them. CheckUserPin and GetDeviceNum
 * instead host ActiveX wrappers in a Form for a single call.
 */
using System;
using System.Text;
using System.Web;
using System.IO;
using System.Runtime.InteropServices;
using AxIWEBOALib;
using AxiSignaturePortalLib;
using System.Windows.Forms;
using System.Windows;
using System.ComponentModel;

namespace NorvoBex.SYROLIA
{
    class SYROLIAImp : CommonCA
    {
        /// <summary>
        /// Both entries are empty strings; GetProgID hands out this same array instance, so a
        /// caller that writes into it changes what later calls return.
        /// </summary>
        private string[] ProgIDS = { "", ""};
        
        /// <summary>
        /// Null before CAInit and after CAClose; the reflection calls below dereference it, so
        /// calling them without CAInit ends in their catch blocks; only DataVerifyOnServer
        /// recreates it on demand.
        /// </summary>
        private object CryptoAgent;
        /// <summary>
        /// Cached result of SelectCertificate; once true, CertInit and SignData skip selecting
        /// again until CAClose resets it.
        /// </summary>
        private bool Istrue;
        /// <summary>
        /// Text returned by the component's encryption-certificate selection; CertInit treats empty
        /// as "not selected yet", while GetEncryptSK and GetDecryptSK overwrite it on every call.
        /// </summary>
        private string Istrue1 = "";
        /// <summary>
        /// Filled in DataVerify from the selected signing certificate's CertType and passed as the
        /// second argument to verification.
        /// </summary>
        private string SignCertType = "";

        public override int CAType()
        {
            return 78;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The CAType argument is not read; returns 1 once the object exists and 0 if activation
        /// from the CLSID throws, after logging the message and stack.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try {
                Type MyType = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                CryptoAgent = Activator.CreateInstance(MyType);
                return 1;
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA驱动初始化异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }           
        }

        /// <summary>
        /// Clearing both caches makes the next CertInit or SignData run certificate selection again
        /// on whatever object CAInit creates next.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        /// <summary>
        /// Each selection runs only while its cache is unset, so a second call after success makes
        /// no component calls at all and returns 1; the result depends on the signing selection
        /// alone, and the certificate arguments are not consulted.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try {
                if (!Istrue) {
                    // Convert.ToBoolean accepts a boolean, a number or a "True"/"False" string;
                    // any other return throws FormatException and the method returns 0.
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                            new object[] { "日照公共资源", "", "" }));
                }
                if (string.IsNullOrEmpty(Istrue1)) {
                    // A null return from the component makes ToString throw, so the method returns
                    // 0 even though Istrue may already have been set to true above.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                            new object[] { "日照公共资源", "", "" })
                            .ToString();
                }
                return Istrue ? 1 : 0;
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA证书初始化异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try {
                // Reads from whichever signing certificate the component currently has selected;
                // any failure yields an empty string.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                                new object[] { "SerialNumber" })
                                .ToString();
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try {
                // Parses SubjectCN: for "a@Xunit|b" the text after the first '@' is "Xunit|b", the
                // part before '|' is "Xunit", and dropping its first character gives "unit"; a
                // value without '@', or an empty middle piece, throws and returns "".
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                            new object[] { "SubjectCN" })
                            .ToString().Split(new char[] { '@' })[1].Split(new char[] { '|' })[0].ToString().Substring(1);
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try {
                // The expiry value is returned exactly as the component formats it; no date
                // parsing happens here.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                            new object[] { "CertTimeOut" })
                            .ToString();
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try {
                // Always returns the signing certificate's IssuerDN, whatever WhichDN is passed.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                                new object[] { "IssuerDN" })
                                .ToString();
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try {
                // Returns the component's text form of the signing certificate, which the browser
                // script stores as the public key field.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                                new object[] { "CertContent" })
                                .ToString();
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try {
                // Selects with three empty arguments rather than the filter CertInit uses; the
                // result is cached but not checked, so signing is still attempted when selection
                // returns false.
                if (!Istrue) {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate",
                                System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                                new object[] { "", "", "" }));
                }
                // Signs with the fixed digest name "SHA-1" and a true third argument; nDigest is
                // not consulted, and any component error returns "".
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7",
                                System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                                new object[] { strData, "SHA-1", true })
                                .ToString();
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA签名异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try {
                // Verification needs the CertType of the currently selected signing certificate,
                // so if no certificate is available this read throws and the result is "0".
                SignCertType = CryptoAgent.GetType().InvokeMember("GetSignCertInfo",
                                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                                            new object[] { "CertType" })
                                            .ToString();
                // Only the signature value StrDs is handed to the component; the result is "1"
                // when it reports success and "0" otherwise.
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached",
                                         System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                                         new object[] { StrDs, SignCertType }))) {
                    return "1";
                }
                return "0";
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA验签异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace 
                                                + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try {
                // The only method that creates CryptoAgent itself, so it can run without a prior
                // CAInit.
                if (CryptoAgent == null) {
                    Type MyType = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                    CryptoAgent = Activator.CreateInstance(MyType);
                }
                // Passes the fixed type "RSA" instead of reading it from a certificate; returns
                // "0" when the component reports success, and "1" when it reports failure or
                // throws.
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached",
                                         System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                                         new object[] { Ds, "RSA" }))) {
                    return "0";
                }  
                return "1";
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA服务器验签异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);                                
                return "1";
            }
        }        
        
        public override string GetCertEncrypt()
        {
            try {
                // Makes no selection call itself; it reads whatever encryption certificate an
                // earlier CertInit, GetEncryptSK or GetDecryptSK left selected.
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo",
                                System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                                new object[] { "CertContent" })
                                .ToString();
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string certBase64Str;
            string retContent;

            // A missing, null or empty path all take the device branch below.
            if (File.Exists(strCertPath)) {
                ShowLog("\tRZCA使用软证书加密");

                // For "-----BEGIN CERTIFICATE-----\r\nMIIB..\r\n-----END CERTIFICATE-----\r\n" the
                // markers and line breaks are removed, leaving "MIIB.."; spaces and tabs are kept.
                // The read happens outside the try, so an I/O error reaches the caller instead of
                // returning "".
                certBase64Str = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certBase64Str = certBase64Str.Replace("\r", "");
                certBase64Str = certBase64Str.Replace("\n", "");

                try {
                    // Selecting by certificate content replaces the cached selection, so a later
                    // CertInit sees a non-empty Istrue1 and will not select from the device again.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate_ByCert",
                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                            new object[] { certBase64Str, "RSA" })
                            .ToString();

                    // Encrypts to the certificate just selected, with the fixed argument "RC4"; an
                    // exception in either call returns "".
                    retContent = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx",
                            System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                            new object[] { strData, "RC4" })
                            .ToString();
                } catch (Exception ex) {
                    WriteLog(CABase.LogLevel.Error, "RZCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                    retContent = "";
                }
            } else {
                ShowLog("\tRZCA使用CA锁加密");
                try {                    
                    // Selects from the device on every call, regardless of the cache, so
                    // encryption always targets the certificate the component picks now.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                        System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                        new object[] { "日照公共资源", "", "" })
                        .ToString();

                    retContent = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx",
                        System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                        new object[] { strData, "RC4" })
                        .ToString();
                } catch(Exception ex) {
                    WriteLog(CABase.LogLevel.Error, "RZCA读Key加密异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                    retContent = "";
                }
            }
            return retContent;
        }

        public override string GetDecryptSK(string strData)
        {
            try {
                // Selection is repeated before each decryption, so it works without a prior
                // CertInit as long as the component can find the certificate.
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate",
                    System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                    new object[] { "日照公共资源", "", "" })
                    .ToString();

                // Decrypts with the fixed argument "RSA"; any failure in selection or decryption
                // returns "".
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx",
                        System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent,
                        new object[] { strData, "RSA" })
                        .ToString();
            } catch (Exception ex) {
                WriteLog(CABase.LogLevel.Error, "RZCA数据解密异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);    
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            // Builds page script in which each EpCaObj method calls the objects declared by
            // EpClientObj by element id and writes its result into a "[PID]"-prefixed field; the
            // prefix is emitted literally and not substituted here.
            StringBuilder retSb = new StringBuilder();
            
            // Page-level flags play the same role as Istrue and Istrue1: SignInit and EncryInit
            // select once per page and raise an error through ThrowEx if selection fails.
            retSb.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType='';");
            retSb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('日照公共资源','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
            retSb.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('日照公共资源','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
            retSb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            retSb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Uses the same '@' and '|' parsing as GetCertUnitName, so the browser and server
            // derive the same unit name.
            retSb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var cn1 = cn.split('@')[1].split('|')[0]; var rtn = cn1.substring(1);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            retSb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            retSb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            retSb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always clears the CK field and returns an empty string.
            retSb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Passing -1 makes ReadSealInfo collect every seal, while ReadQianZhangInfo passes one
            // zero-based index.
            retSb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn= ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            retSb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            retSb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            retSb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            retSb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ SignCertType =$$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, SignCertType);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            retSb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ SignInit();return $$('CryptoAgent').SignFilePKCS7Detached(FilePath, 'SHA-1');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            retSb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ SignCertType =$$('CryptoAgent').GetSignCertInfo('CertType'); return $$('CryptoAgent').VerifyFileSignaturePKCS7Detached(SignInfo, SignCertType ,FilePath);}catch(ex){ThrowEx('文件验签出现异常!');}}");
            retSb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            retSb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn= $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData,'RSA'); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            retSb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Seals are read only when LoadSignature(true) returns a falsy value. Each chosen seal
            // adds "(i+1)-name@@@" plus its re-encoded image (first 65 characters skipped) and
            // "|||". Two seals A and B give "1-A@@@p|||2-B@@@q" once the trailing "|||" is cut,
            // which happens only when the text exceeds 10 characters; otherwise the result is ''.
            retSb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            // Uses the same fixed slot number and provider string as the server-side CheckUserPin.
            retSb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return retSb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder retSb = new StringBuilder();

            // The ids CryptoAgent, pObj and pExt are the names EpClientJS looks up, and this first
            // classid matches the one CAInit activates on the server.
            retSb.AppendLine("<object classid='clsid:88BE7301-91C1-4DD7-9705-44C782273E07' width='0' height='0' id='CryptoAgent' ></object>");
            retSb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            retSb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");

            return retSb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder retSb = new StringBuilder();
            return retSb;
        }
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// 缓存PIN
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // The ActiveX wrapper must be placed in a Form between BeginInit and EndInit before
            // its methods can be called.
            AxDocEdit odocEdit = null;
            Form form = null;
            try
            {
                odocEdit = new AxDocEdit();
                form = new Form();
                ((ISupportInitialize)(odocEdit)).BeginInit();
                form.Controls.Add(odocEdit);
                ((ISupportInitialize)(odocEdit)).EndInit();
                // The result is 1 only when the control returns 1 and 0 for any other value; an
                // exception gives 2, so callers can tell a rejected PIN from a failed check.
                int result = odocEdit.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0");
                if (result == 1)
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
                WriteLog(CABase.LogLevel.Error, "RZCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every path, including the early returns, so the hosting form is closed
                // and the control disposed even after a successful check.
                if(form != null)
                {
                    form.Close();
                }                
                if(odocEdit != null)
                    odocEdit.Dispose();
            }
        }
        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        public override string GetDeviceNum()
        {
            AxiSignaturePortal axClient = null;
            try
            {
                // Like CheckUserPin, the wrapper is hosted in a Form between BeginInit and EndInit
                // before use.
                axClient = new AxiSignaturePortal();
                ((ISupportInitialize)(axClient)).BeginInit();
                Form Ocx = new Form();
                Ocx.Controls.Add(axClient);
                ((ISupportInitialize)(axClient)).EndInit();
                // Called with false before the key serial is read.
                axClient.WebShowInternalMsg(false);
                string devNum = axClient.WebGetKeySn();
                // A null or empty serial is returned as "", so callers only ever see a string.
                if (string.IsNullOrEmpty(devNum))
                {
                    return "";
                }
                else
                {
                    return devNum;
                }
            }
            catch (Exception ex)
            {
                // Unlike most methods here, the error is logged and then rethrown to the caller
                // rather than turned into an empty value.
                WriteLog(CABase.LogLevel.Error, "RZCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "RZCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                // Disposes the control on both the return and the rethrow path.
                if(axClient != null)
                    axClient.Dispose();
            }
        }

        /// <summary>
        /// 获取证书类型1 软证书 2　CA证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
