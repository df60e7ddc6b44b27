/*
 * Wraps a late-bound COM crypto agent, created from a fixed CLSID, behind the CommonCA driver
 * contract, for a certificate on a key device. CAInit must run first to create the agent. CertInit
 * and the signing and encryption methods then select certificates on it, and two fields remember
 * those selections until CAClose or the next CAInit clears them. All agent calls go through
 * reflection InvokeMember, and most failures are logged and turned into 0, "0" or "". The class
 * also emits matching browser-side HTML object tags and JavaScript that drive the same agent on
 * the client, plus WinForms-hosted ActiveX helpers for PIN checks and device serial reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;
using System.Configuration;

namespace NorvoBex.PELVARIA
{
    /// <summary>
    /// Driver with CA type code 209. Every member overrides CommonCA, so callers reach it only
    /// through that base type.
    /// </summary>
    class PELVARIAImp:CommonCA
    {
        /// <summary>
        /// Two empty ProgIDs, handed out by GetProgID as the same array instance each time.
        /// </summary>
        private string[] ProgIDS = new string[]{"",""};

        /// <summary>
        /// True once SelectCertificate has reported a signing certificate as selected. It lets
        /// CertInit and SignData skip reselecting while the value stays true.
        /// </summary>
        private bool Istrue = false;

        /// <summary>
        /// Text result of the last encryption-certificate selection. An empty string means none is
        /// cached, which makes CertInit select again.
        /// </summary>
        private string Istrue1 = "";

        /// <summary>
        /// The COM agent instance. It is null before CAInit succeeds and after CAClose, and then
        /// every reflection call below throws NullReferenceException, which each method's catch
        /// turns into its failure value.
        /// </summary>
        private object CryptoAgent = null;
        public override int CAType()
        {
            return 209;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 when the agent is created and 0 when creation fails.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // Clears both cached selections first, so a re-init never reuses a selection made
                // on a previous agent instance.
                this.Istrue = false;
                Istrue1 = "";
                // GetTypeFromCLSID itself does not fail for an unregistered CLSID. The failure
                // surfaces in CreateInstance below as a COM exception, which lands in the catch
                // and yields 0.
                Type ctn = Type.GetTypeFromCLSID(new Guid("88BE7301-91C1-4DD7-9705-44C782273E07"));
                
                CryptoAgent = Activator.CreateInstance(ctn);
                return 1;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "PELVARIA驱动初始化异常：" + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the agent and both cached selections. Later calls fail through the null agent
        /// until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            this.Istrue = false;
            Istrue1 = "";
        }

        /// <summary>
        /// Selects the signing and encryption certificates on the device. Only the signing
        /// selection decides the result: 1 if selected, 0 otherwise or on any exception.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The CSP list is set on every call, before either selection, because both
                // selections below depend on it.
                CryptoAgent.GetType().InvokeMember("SetSM2CSPList", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CFCA FOR UKEY CSP v1.1.0" });
                if (!Istrue)
                {
                    // Selection runs only while no signing certificate is cached. After one
                    // success, later calls return 1 without asking the device again.
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }

                if (string.IsNullOrEmpty(Istrue1))
                {
                    // Cached separately from Istrue. GetEncryptSK and GetDecryptSK overwrite
                    // Istrue1 too, so a non-empty value left by them also skips this step.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                return Istrue ? 1 : 0;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "PELVARIA证书初始化异常：" + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads the signing certificate's serial number. A null result makes ToString throw, so it
        /// comes back as "" through the catch, the same as an empty serial.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                Object ret = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" });

                if (!string.IsNullOrEmpty(ret.ToString()))
                {

                    return ret.ToString();

                }
                else
                {
                    return "";
                }

            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "PELVARIA获取序列号异常：" + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Extracts the unit name from the signing certificate's subject CN.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                Object ret = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" });

                // Takes the text between the first '@' and the next '|'. For "A@Unit|B@C",
                // Split('@') gives ["A","Unit|B","C"], index 1 is "Unit|B", and its first '|'
                // piece is "Unit". A CN with no '@' throws IndexOutOfRangeException and returns
                // "".
                return ret.ToString().Split('@')[1].Split('|')[0].ToString();



            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "PELVARIA获取单位名称异常：" + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the agent's CertTimeOut text for the signing certificate unchanged. It is not
        /// parsed as a date here.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {

                Object ret = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeOut" });


                return ret.ToString();

            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "PELVARIA获取有效期异常：" + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's issuer DN string as the agent formats it.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {


                Object ret = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" });

                return ret.ToString();

            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "PELVARIA获取证书颁发者异常：" + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate content as the agent renders it. EpClientJS's SignCert
        /// reads the same field on the client.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                Object ret = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" });

                return ret.ToString();
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "PELVARIA获取签名证书异常：" + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Produces an attached PKCS#7 signature string through the agent, or "" on any exception.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Selects the signing certificate lazily, so SignData works even when CertInit was
                // never called after CAInit.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }


                // The digest name and the third argument are fixed here. The client-side SignData
                // in EpClientJS passes the same values, so both sides produce signatures in the
                // same form.
                Object ret = CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", true });

                return ret.ToString();
            }
            catch (Exception ex)
            {

                // On failure the log entry also carries the original data that was being signed.
                WriteLog(LogLevel.Error, "PELVARIA签名异常："
                    + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为：" + ex.StackTrace
                    + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies an attached PKCS#7 signature and returns "1" or "0" as a string. An exception
        /// also returns "0", so callers cannot tell a bad signature from a failed call.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {

                // Only StrDs is passed, because an attached signature carries its own content and
                // signer certificate. strOrgData and strCer appear only in the error log.
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "SM2" }))
)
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

                WriteLog(LogLevel.Error, "PELVARIA验签异常："
                    + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为："
                    + ex.StackTrace
                    + "验签原文：" + strOrgData
                    + "验签签名证书公钥：" + strCer
                    + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Always answers "0", whatever the input.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Returns the encryption certificate content, or "" on failure. Unlike CertInit, it does
        /// not select a certificate first.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                Object ret = CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" });

                return ret.ToString();
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "PELVARIA证书获取加密证书公钥异常："
                    + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为："
                    + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Envelope-encrypts strData for either a certificate file or the device's encryption
        /// certificate, and returns the envelope or "" on failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string ret = "";
            // A path that does not exist, including a null or empty one, falls through to the
            // device branch.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tPELVARIA使用软证书加密");
                // Strips the PEM header and footer and then all CR and LF characters, leaving one
                // base64 line. The file read sits outside the try, so an I/O failure reaches the
                // caller instead of returning "".
                string Cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                Cert = Cert.Replace("\r", "");
                Cert = Cert.Replace("\n", "");
                try
                {
                    // Selecting from the file overwrites Istrue1. A later CertInit therefore sees
                    // a non-empty value and does not reselect from the device.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate_ByCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Cert, "SM2" }).ToString();
                    ret = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {

                    WriteLog(LogLevel.Error, "PELVARIA证书公钥加密异常："
                        + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为："
                        + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("\tPELVARIA使用CA锁加密");
                try
                {
                    // Always reselects from the device, even when Istrue1 already holds a value.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                    ret = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {

                    WriteLog(LogLevel.Error, "PELVARIA读Key加密异常："
                        + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为："
                        + ex.StackTrace);
                    return "";
                }



            }


            // Reached only when the chosen branch's try completed, so ret holds the envelope the
            // agent returned.
            return ret;
        }

        /// <summary>
        /// Decrypts an envelope with the device's encryption certificate, reselecting it on every
        /// call and overwriting Istrue1, and returns "" on failure.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                Object ret = CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SM2" });

                return ret.ToString();
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "PELVARIA数据解密异常："
                    + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为："
                    + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client-side JavaScript that mirrors this class's server methods against the
        /// page's CryptoAgent and Ax objects. Each method writes its result into a [PID]-prefixed
        /// field, returns it, and reports failures through ThrowEx.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Read from appSettings. A missing key concatenates as an empty string, which the
            // emitted JavaScript treats like 'null' and so skips the license call.
            string SDYTLicenseKey = System.Configuration.ConfigurationManager.AppSettings.Get("SDYTLicenseKey");
            // Page-level flags that play the part of Istrue and Istrue1 in the browser.
            sb.AppendLine("var istrue = false;var istrue1= '';");
            // Mirrors CertInit's signing half: set the CSP list, select once, and throw if the
            // selection is falsy.
            sb.AppendLine("function SignInit(){if(!istrue){$$('CryptoAgent').SetSM2CSPList('CFCA FOR UKEY CSP v1.1.0');istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
            // Mirrors CertInit's encryption half, where an empty selection string means failure.
            sb.AppendLine("function EncryInit(){if(istrue1==''){$$('CryptoAgent').SetSM2CSPList('CFCA FOR UKEY CSP v1.1.0');istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");

            // Any exception from either init is replaced by one generic message, so the specific
            // init failure text is lost.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();EncryInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");


            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Same '@' and '|' extraction as GetCertUnitName, so the server and the client derive
            // the same unit name.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var cn1 = cn.split('@')[1].split('|')[0]; var rtn = cn1;$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // Registers the license only when it is neither the text 'null' nor empty, then reads
            // serial 4 as GetDeviceNum does.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var licensekey = '" + SDYTLicenseKey + "';if(licensekey!='null' && licensekey!='') $$('Ax').XSAddAboutLicense(licensekey); var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = $$('CryptoAgent').GetEncryptCertInfo('SubjectKeyID'); $$('[PID]CK').value=rtn ;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var licensekey = '" + SDYTLicenseKey + "';if(licensekey!='null' && licensekey!='') $$('Ax').XSAddAboutLicense(licensekey); var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            // Stores the original text in [PID]OrgData before signing, with the same arguments as
            // the server's SignData.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', true); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Only SinInfo reaches the agent, matching DataVerify. OrgData and SingCerInfo do not
            // affect the result.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{SignInit();return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo,'SM2' );}catch(ex){ThrowEx('数据验签出现异常!');}}");

            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

                 
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // An empty password returns 2 without touching the device, the same code CheckUserPin
            // uses for a failed check.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");



            return sb;
        }

        /// <summary>
        /// Emits zero-size object tags. Their ids must match the names used in EpClientJS, and the
        /// CryptoAgent CLSID is the same one CAInit creates.
        /// </summary>
        public override StringBuilder EpClientObj()
        {

            StringBuilder ret = new StringBuilder();
            ret.AppendLine("<object classid='clsid:88BE7301-91C1-4DD7-9705-44C782273E07' width='0' height='0' id='CryptoAgent' ></object>");
            ret.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax' ></object>");
            return ret;

        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            return sb;
        }



        /// <summary>
        /// Fixed driver-type answers: certificate type "2", cert type 1, and no root check.
        /// </summary>
        public override string  ZhengShuType()
        {
            return "2";
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }



        /// <summary>
        /// Checks the PIN through an ActiveX control. It returns 1 when the control reports 1, 0
        /// for any other value, and 2 when an exception occurs.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axDocEdit1 = null;
            System.Windows.Forms.Form FormInit = null;
            try
            {
                // The control is added to a Form between BeginInit and EndInit, which lets
                // WinForms create the ActiveX instance before its methods are called.
                axDocEdit1 = new AxIWEBOALib.AxDocEdit();
                FormInit = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
                FormInit.Controls.Add(axDocEdit1);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();
                // Slot 4 and the CSP name are the same values the client-side CheckPin passes.
                if (axDocEdit1.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0") == 1)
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
                WriteLog(LogLevel.Error, "PELVARIA密码校验异常："
                   + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为："
                   + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Closes the host form and disposes the control on every path, including after a
                // return inside the try.
                if (FormInit != null)
                {
                    FormInit.Close();
                }
                if (axDocEdit1 != null)
                {
                    axDocEdit1.Dispose();
                }
                axDocEdit1 = null;
            }
        }

        /// <summary>
        /// Always reports "1". The catch can never be reached because the try only returns a
        /// constant.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Reads device serial 4 through a form-hosted ActiveX control and turns a null result into
        /// "". Unlike most methods here, it logs and then rethrows failures.
        /// </summary>
        public override string GetDeviceNum()
        {

            AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = null;
            System.Windows.Forms.Form FormInit = null;
            try
            {
                axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                FormInit = new System.Windows.Forms.Form();
                FormInit.Controls.Add(axOcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();


                // Slot 4 is also what the client-side DeviceNum reads.
                string ret =axOcxToChen1.ReadSerial(4);
                // The control is disposed here and again in finally. A second Dispose on a
                // WinForms control has no further effect.
                axOcxToChen1.Dispose();
                if (ret == null)
                {
                    ret = "";
                }
                return ret;
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "PELVARIA读取硬件介质号异常："
                    + ex.Message + Environment.NewLine + "PELVARIA错误堆栈为："
                    + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (FormInit!=null)
                {
                    FormInit.Close();
                }
                if (axOcxToChen1 != null)
                {
                    axOcxToChen1.Dispose();
                }
                axOcxToChen1 = null;
            }
        }

       

        /// <summary>
        /// Same read as GetDeviceNum, except the supplied license is registered before ReadSerial.
        /// Failures are rethrown without logging.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {

            AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = null;
            try
            {
                axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();

                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                System.Windows.Forms.Form FormInit = new System.Windows.Forms.Form();
                FormInit.Controls.Add(axOcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();
                // The license must be registered before ReadSerial, matching the order used in the
                // client-side DeviceNum.
                axOcxToChen1.XSAddAboutLicense(lic);
                string ret = axOcxToChen1.ReadSerial(4);
                axOcxToChen1.Dispose();
                axOcxToChen1 = null;
                if (ret == null)
                {
                    ret = "";
                }
                return ret;
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                
            }
        }

        /// <summary>
        /// Returns a fixed sample with three labelled entries: original data, certificate public
        /// key, and signature value. The same three values are built anew on every call.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIDBzCCAqqgAwIBAgIFIDR2lAMwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMTAeFw0xODExMjcwNzE5MTBaFw0xOTExMjcwNzE5MTBaMIGmMQswCQYDVQQGEwJDTjEaMBgGA1UECgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMVAwTgYDVQQDDEcwNTFATua1i+aVsOeUqOaKleagh+WNleS9jUV8WOWogea1t+WFrOWFsei1hOa6kHxVNzEwMDIwMTR8R0A3MjEwMTExLTVAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABFOxZViMmTR5gaRendI/s+4gE5I/1EUZCMe9la632fEtgY8v27/fFCJWtMdSsDIaFVe7KV++jUnLc9tt0uO3nc2jggELMIIBBzAfBgNVHSMEGDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcwNTAzoDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTExNjguY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUFD2cBbxPlWGv2hmIcmNQmCjqt0AwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSQAwRgIhAOQpv/fPh7TtKWqZy2uRcvDA64fjAdDVrb6vGpnGssWXAiEAnszW6P5dHObGnJRA0hZlbwM1QSlhvTQyrNr3RS60UaU=");
            dic.Add("数据签名值", "MIIEIQYKKoEcz1UGAQQCAqCCBBEwggQNAgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYEBE1RPT2gggMLMIIDBzCCAqqgAwIBAgIFIDR2lAMwDAYIKoEcz1UBg3UFADBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMTAeFw0xODExMjcwNzE5MTBaFw0xOTExMjcwNzE5MTBaMIGmMQswCQYDVQQGEwJDTjEaMBgGA1UECgwRQ0ZDQSBDUyBTTTIgT0NBMTExDjAMBgNVBAsMBVpaSlhXMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMVAwTgYDVQQDDEcwNTFATua1i+aVsOeUqOaKleagh+WNleS9jUV8WOWogea1t+WFrOWFsei1hOa6kHxVNzEwMDIwMTR8R0A3MjEwMTExLTVAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABFOxZViMmTR5gaRendI/s+4gE5I/1EUZCMe9la632fEtgY8v27/fFCJWtMdSsDIaFVe7KV++jUnLc9tt0uO3nc2jggELMIIBBzAfBgNVHSMEGDAWgBRCyiGJj6I6nUsUGD2kzOhQiHDiETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQIwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wPgYDVR0fBDcwNTAzoDGgL4YtaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2ExMS9TTTIvY3JsMTExNjguY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUFD2cBbxPlWGv2hmIcmNQmCjqt0AwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADSQAwRgIhAOQpv/fPh7TtKWqZy2uRcvDA64fjAdDVrb6vGpnGssWXAiEAnszW6P5dHObGnJRA0hZlbwM1QSlhvTQyrNr3RS60UaUxgdIwgc8CAQEwZDBbMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRowGAYDVQQDDBFDRkNBIENTIFNNMiBPQ0ExMQIFIDR2lAMwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARHMEUCIQDleRmI27FzZdZ4Zk5XiLkdqbwG+1+YBNtgUxPBB/mq9wIgRtmYClVbQ0xD5HW6D1n9rmGvoPzv7AXU+i8A/pZhlZU=");

            return dic;
        }
    }
}
