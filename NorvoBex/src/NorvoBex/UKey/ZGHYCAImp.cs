/*
 * Adapts a hardware-key crypto COM component to the CommonCA contract. CAInit creates the
 * component by CLSID, and every later key operation reaches it through late-bound InvokeMember
 * calls on the shared CryptoAgent field. CertInit sets the CSP name and selects the signing and
 * encryption certificates, caching the results in three fields that SignData, DataVerify,
 * GetEncryptSK and CAClose also read or reset. Failures are logged through ShowLog and returned as
 * empty strings, "0" or 0, except in GetDeviceNum, which rethrows. EpClientObj and EpClientJS emit
 * browser markup and script that repeat the same component calls on the page, and three methods
 * host ActiveX controls inside a Form to check the PIN and read the device serial.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using AxIWEBOALib;
using AxOCXTOCHENLib;

namespace NorvoBex.UKey
{
    /// <summary>
    /// Implements CommonCA for one key type; the instance state is the COM handle and the three
    /// selection fields below, so calls on one instance share one selection state.
    /// </summary>
    class ZGHYCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that writes into it changes
        /// what later callers see.
        /// </summary>
        string[] ProgIDS = {"",""};

        /// <summary>
        /// Late-bound handle to the COM component. It is null until CAInit succeeds and again after
        /// CAClose; in that state every method that calls through it throws NullReferenceException
        /// inside its try and returns its failure value.
        /// </summary>
        object CryptoAgent;
        /// <summary>
        /// True once SelectCertificate has reported success for the signing certificate; SignData
        /// skips reselection while it is set, and DataVerify and CAClose clear it.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Holds the string from the last SelectEncryptCertificate call, or the last envelope
        /// GetEncryptSK built from a certificate file; CertInit treats any non-empty value as the
        /// encryption certificate already being selected.
        /// </summary>
        private string Istrue1 = "";
        /// <summary>
        /// True once SetSM2CSPName has succeeded; while it is true CertInit makes no component
        /// calls and returns 1.
        /// </summary>
        private bool CspName = false;

        public override int CAType()
        {
            return 252;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // The CLSID is the same one EpClientObj writes into the CryptoAgent object tag, so
                // server and page create the same COM class.
                Type widgetType = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                CryptoAgent = Activator.CreateInstance(widgetType);
               
                // Returns 1 on success and 0 after logging when the class is not registered or
                // cannot be created; the CAType argument does not affect which class is created.
                return 1;
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA驱动初始化异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Clearing the handle and all three fields means the next CAInit and CertInit start
            // from scratch, setting the CSP name again and reselecting both certificates.
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
            CspName = false;
        }


        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Certificate selection is nested inside this check, so it only happens in a call
                // that finds CspName false. Once SetSM2CSPName has succeeded, later calls return 1
                // without selecting, even if a selection had failed. If SetSM2CSPName returns
                // false, the selections still run and the next call retries all three steps.
                if (!CspName)
                {
                    // The COM result goes through Convert.ToBoolean, so a result that cannot be
                    // converted throws and the method returns 0.
                    CspName =Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SetSM2CSPName", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CFCA FOR UKEY CSP v1.1.0" }));
                    
                    if (!Istrue)
                    {
                        Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CNAF", "", "" }));
                    }
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        // The returned object is kept as a string; a null return makes ToString
                        // throw, which is logged and yields 0.
                        Istrue1 =CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CNAF", "", "" }).ToString();
                    }
                }
                // CertType, szSignCert and szEncCert are not read; the certificates come only from
                // the fixed selection arguments above.
                return 1;
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA证书初始化异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// 获取证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                    // Reads the serial number of the selected signing certificate. A null result
                    // makes ToString throw, and the catch turns that into an empty string, the
                    // same result as an empty serial.
                    object value = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" });
                    if (!String.IsNullOrEmpty(value.ToString()))
                    {
                        return value.ToString();
                    }
                    else
                    {
                        return "";
                    }
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA证书获取序列号异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                // Takes the segment after the first '@' of the subject CN: for "A@B@C" Split gives
                // ["A","B","C"] and index 1 returns "B". Substring(0) returns that string
                // unchanged. A CN with no '@' throws IndexOutOfRangeException, which is logged and
                // returned as an empty string.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" }).ToString().Split('@')[1].ToString().Substring(0);
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA证书获取单位名称异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取有效日期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                // The expiry value is returned exactly as the component formats it, with no
                // parsing.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeTo" }).ToString();
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA证书获取证书有效期异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Whatever WhichDN holds, the issuer DN of the signing certificate is returned.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA证书获取证书颁发者异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                // Returns the certificate content as the component encodes it; the browser
                // SignCert function reads the same field.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA证书获取签名证书公钥异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对数据签名
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Selects the signing certificate lazily, so signing still selects a certificate
                // when CertInit was skipped or its selection failed; a false result leaves Istrue
                // false and signing is attempted anyway.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CNAF", "", "" }));
                }
                // nDigest is not passed on; the fixed arguments to SignMsgPKCS7 match those in the
                // browser SignData function.
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "", true }).ToString();
                
            }
            catch (Exception err)
            {
                // The original data is included in the log entry when signing fails.
                ShowLog("ZGHYCA签名异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the signature value and the algorithm name go to the component. strOrgData
                // and strCer appear only in the error log, and the digest, address, port and
                // server-verify parameters are not read.
                object jieguo = CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "SM2" });
                // After every verification the cached fields are cleared and CertInit runs again,
                // so the CSP name and both certificates are reselected. CertInit's return value is
                // ignored and does not change the verification result.
                Istrue = false;
                Istrue1 = "";
                CspName = false;
                CertInit(0,"","");
                // A true result maps to "1" and one convertible to false maps to "0"; a result
                // that Convert.ToBoolean rejects lands in the catch and also returns "0".
                if (Convert.ToBoolean(jieguo))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA验签异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 验证服务器签名
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Always reports "0" regardless of input; no server call is made.
            return "0";
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Unlike GetEncryptSK's key branch and GetDecryptSK, this method does not call
                // SelectEncryptCertificate first.
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA证书获取加密证书公钥异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encstr;
            // A path that exists selects the file branch and encrypts to the certificate in that
            // file. A missing, null or empty path falls through to the certificate on the key,
            // since File.Exists returns false for null or empty strings rather than throwing.
            if (File.Exists(strCertPath))
            {
                // Removing the PEM header and footer and then every CR and LF leaves the bare
                // base64 body on one line. The file read sits outside the try, so an unreadable
                // file throws to the caller instead of returning an empty string.
                string certstr = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certstr = certstr.Replace("\r", "");
                certstr = certstr.Replace("\n", "");

                
                try
                {
                    ShowLog("ZGHYCA软证书加密");
                    // The envelope is also stored in Istrue1, which makes it non-empty. A later
                    // CertInit that reaches its selection step then skips SelectEncryptCertificate
                    // until CAClose or DataVerify clears the field.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { certstr, "SM2", strData, "" }).ToString();
                    encstr = Istrue1;

                }
                catch (Exception err)
                {
                    ShowLog("ZGHYCA证书公钥加密异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                    encstr = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("ZGHYCA使用CA锁加密");
                    // Selects the encryption certificate on the key before every encryption; its
                    // return is cached in Istrue1 even if empty, and the envelope call runs
                    // regardless.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CNAF", "", "" }).ToString();
                    encstr = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "" }).ToString();

                }
                catch (Exception err)
                {
                    ShowLog("ZGHYCA读Key加密异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                    encstr = "";
                }
            }

            // Any failure inside either try returns an empty string, so callers cannot tell a
            // failed encryption from an empty result.
            return encstr;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Reselects the encryption certificate on every call before decrypting, so
                // decryption does not depend on the cached fields.
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CNAF", "", "" }).ToString();
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SM2" }).ToString();
                
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA数据解密异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 生成网页端脚本代码
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // The key is spliced into the DeviceNum and QianZhangInfo script as a single-quoted
            // literal. When the setting is missing or empty a fixed literal replaces it, so the
            // script's test against 'null' and '' passes and the license is registered before
            // reading.
            string licensekey = ConfigurationManager.AppSettings["ZGHYCALicenseKey"];
            if (string.IsNullOrEmpty(licensekey))
            {
                licensekey = "YOUR_LICENSE_KEY";
            }
            //初始化网页端公用的变量
            sb.AppendLine("var istrue = false;var istrue1= ''; var SignCertType=''; var EncryCertType=''; var CspName=false;");
            // SM2CSPInit, SignInit and EncryInit mirror CertInit on the page. Each guards on its
            // own page variable, so its component call repeats on each use until it succeeds, and
            // each calls ThrowEx on failure.
            sb.AppendLine("function SM2CSPInit(){if(!CspName){CspName=$$('CryptoAgent').SetSM2CSPName('CFCA FOR UKEY CSP v1.1.0');if(!CspName){ThrowEx('初始化签名证书失败！！');}}}");
            // SignInit does not set the CSP name itself; InitClientCert calls SM2CSPInit before
            // it, while the prototype SignData calls SignInit without SM2CSPInit.
            sb.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('CNAF','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
            // EncryInit tests istrue1 against '' and calls SM2CSPInit itself, so EncCert, Encrypt
            // and Decrypt set the CSP name and select the encryption certificate on first use.
            sb.AppendLine("function EncryInit(){if(istrue1==''){SM2CSPInit();istrue1=$$('CryptoAgent').SelectEncryptCertificate('CNAF','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");

             
            //初始化签名证书（签名前必须先调用初始化方法）
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SM2CSPInit(); SignInit(); return true;  }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            //获取证书序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            //获取证书通用名
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var cn1 = cn.split('@')[1].split('|')[0]; var rtn = cn1.substring(0);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            //获取签名证书公钥
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            //获取加密证书公钥
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent');$$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            //获取设备唯一标识符
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + licensekey + "'); var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            //获取使用者密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            //获取签章信息
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + licensekey + "'); var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            //证书有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeTo');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            //读取指定签章信息
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            //数据签名
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData, '', true);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            //验证签名
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo, 'SM2');}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //数据加密
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'SM4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            //数据解密
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            //获取证书颁发者
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            //校验密码
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Each emitted EpCaObj prototype method wraps component calls in try/catch and reports
            // failures through ThrowEx. Most readers also store their result in page fields whose
            // ids begin with the literal [PID], emitted unchanged here. The script's Encrypt
            // passes 'SM4' where GetEncryptSK's key branch passes an empty string, and
            // CertSubjectKeyID returns '' without calling the component.
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // CFAx and CryptoAgent are the ids the script from EpClientJS looks up; the
            // CryptoAgent tag uses the CLSID that CAInit creates on the server, and both objects
            // are zero-sized.
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx' ></object>");
            sb.AppendLine("<object classid='clsid:111F41A3-6D87-406C-941E-0275B5BFEBB9' height='0' width='0' id='CryptoAgent'></object>");
            return sb;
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
        /// 验证密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns>2检测异常，0校验失败，1成功</returns>
        public override int CheckUserPin(string strPwd)
        {
            // The control is added to a Form between BeginInit and EndInit so the ActiveX control
            // is created and can be called; the form is never shown.
            AxDocEdit axDocEdit1 = null;
            System.Windows.Forms.Form f = null;
            try
            {
                axDocEdit1 = new AxDocEdit();
                f = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
                f.Controls.Add(axDocEdit1);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();
                // Only a return of exactly 1 counts as success; any other value gives 0, and an
                // exception gives 2, matching the documented return codes.
                if (axDocEdit1.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA驱动密码校验失败：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return 2;
            }
            finally
            {
                // Closing the form and disposing the control in finally releases them on every
                // path, including the early returns above.
                if (f != null) f.Close();
                if (axDocEdit1 != null) axDocEdit1.Dispose();
            }
        }




        public override string GetDeviceNumWithLic(string lic)
        {
            // Uses the same hosting pattern as CheckUserPin with a different control. The license
            // is registered before ReadSerial, and a null serial becomes an empty string, as does
            // any exception after logging.
            AxOcxToChen chen = null;
            try
            {
                chen = new AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(chen)).BeginInit();
                System.Windows.Forms.Form f = new System.Windows.Forms.Form();
                f.Controls.Add(chen);
                ((System.ComponentModel.ISupportInitialize)(chen)).EndInit();

                chen.XSAddAboutLicense(lic);
                String ret = chen.ReadSerial(4);
                chen.Dispose();
                if (ret == null) ret = "";
                return ret;
            }
            catch (Exception err)
            {
                ShowLog("ZGHYCA驱动获取硬件介质号异常：" + err.Message + Environment.NewLine + "ZGHYCA错误堆栈为：" + err.StackTrace);
                return "";
            }
        }

        public override string GetDeviceNum()
        {
            // Reads the serial without registering a license. Unlike the other methods, a failure
            // is logged and rethrown, so callers must handle the exception.
            AxOcxToChen chen = null;
            System.Windows.Forms.Form f = null;
            try
            {
                chen = new AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(chen)).BeginInit();
                f = new System.Windows.Forms.Form();
                f.Controls.Add(chen);
                ((System.ComponentModel.ISupportInitialize)(chen)).EndInit();
                String ret = chen.ReadSerial(4);
                chen.Dispose();
                if (ret == null) ret = "";
                return ret;
            }
            catch (Exception err)
            {
                ShowLog("读取硬件介质号异常：" + err.Message + Environment.NewLine + "错误堆栈为：" + err.StackTrace);
                throw err;
            }
            finally
            {
                // The finally block releases the form and control both on success and on the
                // rethrow path.
                if (f != null) f.Close();
                if (chen != null) chen.Dispose();
            }
        }

        public override string CheckCert()
        {
            try
            {
                // Nothing in the try body can throw, so this always returns "1".
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Returns fixed base64 values for an original text, a certificate and a signature
            // under fixed labels; a new dictionary is built on each call, so changes by one caller
            // do not reach another.
            return new System.Collections.Generic.Dictionary<string, string>(){
                {"数据原文","MQ=="},
                {"数据公钥","MIIDTTCCAvGgAwIBAgIIMwAAAwQUdEcwDAYIKoEcz1UBg3UFADBcMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRswGQYDVQQDDBJDRkNBIEFDUyBTTTIgT0NBMzMwHhcNMjAwNTI3MDgyOTA4WhcNMjEwNTI3MDgyOTA4WjB+MQswCQYDVQQGEwJDTjEXMBUGA1UECgwOQ0ZDQSBBQ1MgT0NBMzMxDTALBgNVBAsMBENOQUYxFTATBgNVBAsMDEluZGl2aWR1YWwtMjEwMC4GA1UEAwwnQ05BRkDmtYvor5XlvKDlha1AMDUzMDEwMTE5NjQwNzIzNzQxN0AxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEGUgymIbSEfY5LkJibSPRQEpJaza24Ry5eKvUhFpHHUqjGSdxoj8khKKCRsAVDo7zmTt8N8+bD6dhkwUjszYDPaOCAXcwggFzMGwGCCsGAQUFBwEBBGAwXjAoBggrBgEFBQcwAYYcaHR0cDovL29jc3AuY2ZjYS5jb20uY24vb2NzcDAyBggrBgEFBQcwAoYmaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2EzMy9vY2EzMy5jZXIwHwYDVR0jBBgwFoAUEdAoIZ70cln+ZAjpndukaYQScbwwDAYDVR0TAQH/BAIwADBIBgNVHSAEQTA/MD0GCGCBHIbvKgEEMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDwGA1UdHwQ1MDMwMaAvoC2GK2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vb2NhMzMvU00yL2NybDEzNi5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBTcFgkfIN4uir2cYSgd/qteCIxrrzAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYIKoEcz1UBg3UFAANIADBFAiAqo0nwbSF1FeFciivS0DAnFHQY/p0e3Lsahe6TeiSe8QIhALNQj1ifYjmhm1ei3zvx0lWB6dSQmcUi9Nq0aj+RqDhL"},
                {"数据签名值","MIIEawYKKoEcz1UGAQQCAqCCBFswggRXAgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYEBE1RPT2gggNRMIIDTTCCAvGgAwIBAgIIMwAAAwQUdEcwDAYIKoEcz1UBg3UFADBcMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRswGQYDVQQDDBJDRkNBIEFDUyBTTTIgT0NBMzMwHhcNMjAwNTI3MDgyOTA4WhcNMjEwNTI3MDgyOTA4WjB+MQswCQYDVQQGEwJDTjEXMBUGA1UECgwOQ0ZDQSBBQ1MgT0NBMzMxDTALBgNVBAsMBENOQUYxFTATBgNVBAsMDEluZGl2aWR1YWwtMjEwMC4GA1UEAwwnQ05BRkDmtYvor5XlvKDlha1AMDUzMDEwMTE5NjQwNzIzNzQxN0AxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEGUgymIbSEfY5LkJibSPRQEpJaza24Ry5eKvUhFpHHUqjGSdxoj8khKKCRsAVDo7zmTt8N8+bD6dhkwUjszYDPaOCAXcwggFzMGwGCCsGAQUFBwEBBGAwXjAoBggrBgEFBQcwAYYcaHR0cDovL29jc3AuY2ZjYS5jb20uY24vb2NzcDAyBggrBgEFBQcwAoYmaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2EzMy9vY2EzMy5jZXIwHwYDVR0jBBgwFoAUEdAoIZ70cln+ZAjpndukaYQScbwwDAYDVR0TAQH/BAIwADBIBgNVHSAEQTA/MD0GCGCBHIbvKgEEMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDwGA1UdHwQ1MDMwMaAvoC2GK2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vb2NhMzMvU00yL2NybDEzNi5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBTcFgkfIN4uir2cYSgd/qteCIxrrzAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYIKoEcz1UBg3UFAANIADBFAiAqo0nwbSF1FeFciivS0DAnFHQY/p0e3Lsahe6TeiSe8QIhALNQj1ifYjmhm1ei3zvx0lWB6dSQmcUi9Nq0aj+RqDhLMYHWMIHTAgEBMGgwXDELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEbMBkGA1UEAwwSQ0ZDQSBBQ1MgU00yIE9DQTMzAggzAAADBBR0RzAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEcwRQIgbSE2ekdeoGSyUIInWlitlFYU9T9q47NdphZTBSRIESkCIQChOu9XTO02tB4MqMFEXkDUtVDP6h7ovbqS0K+BjW1YQw=="}
            };
        }

        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
