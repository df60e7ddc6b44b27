/*
 * Drives a SignX COM component that reads certificates from a key device and signs, verifies,
 * encrypts and decrypts with them. CAInit or CertInit create the COM object once and load its
 * engine; CertInit then lists the device's signing and encryption certificates and keeps one of
 * each in fields. The certificate getters, SignData, DataVerify and the encrypt/decrypt methods
 * read those fields, so they depend on a successful CertInit, and they turn any exception into an
 * empty or "0" result. CAClose drops the object and resets both state flags so the next init
 * starts fresh. EpClientObj, EpClientJS and EpClientJS4JS emit HTML and JavaScript that repeat
 * much of this work in the browser against the same component.
 */
using static NorvoBex.CABase;
using log4net;
using System;
using System.Collections.Generic;
using System.Text;
namespace NorvoBex.ZALLERIO
{
    /// <summary>
    /// Two int flags and four certificate fields form all of the instance's state, so one instance
    /// serves one device session between init and CAClose.
    /// </summary>
    class ZALLERIOImp : CommonCA
    {
        /// <summary>
        /// 状态
        /// </summary>
        private int nowState;
        /// <summary>
        /// 初始化状态
        /// </summary>
        private int insState;
        /// <summary>
        /// Single COM instance shared by every method; it is null until Instantiation runs and
        /// again after CAClose.
        /// </summary>
        SignXLib.SignXObjectClass signx;
        /// <summary>
        /// Signing certificate chosen by GetSCert or CheckUserPin; the serial, subject, issuer,
        /// expiry and content getters, SignData and DataVerify's default all read it.
        /// </summary>
        SignXLib.ICert signCert;
        SignXLib.ICerts signCerts;

        /// <summary>
        /// Encryption certificate chosen by GetECert; GetCertEncrypt and GetDecryptSK read it.
        /// </summary>
        SignXLib.ICert encCert;
        SignXLib.ICerts encCerts;

        public override int CAType()
        {
            return 151;
        }

        /// <summary>
        /// 实体化
        /// </summary>
        public void Instantiation()
        {
            // insState guards against creating a second COM object; CAClose clears it with signx.
            if (insState == 0)
            {
                signx = new SignXLib.SignXObjectClass();
                insState = 1;
            }

        }

        /// <summary>
        /// 加载引擎
        /// </summary>
        public void LoadEngine()
        {
            // nowState makes the engine load happen once per COM object; CAClose resets it.
            if (nowState == 0)
            {
                signx.LoadEngine(SignXLib.PROVIDER_TYPE.HSM_SIGNX_CANTEEN, "", 1);
                nowState = 1;
            }

        }
        /// <summary>
        /// 实例化COM 组件，签名服务器地址初始化-
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // Both steps are guarded by their flags, so calling CAInit after CertInit, or
                // twice, neither creates a second object nor reloads the engine.
                Instantiation();  //实体化
                LoadEngine();     //加载引擎    
                return 1;
            }
            catch (Exception e)
            {
                // A COM failure here is logged and reported as 0 rather than thrown, so callers
                // must check the return value.
                WriteLog((LogLevel.Error), "QHGECA驱动初始化异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only references are dropped here. Resetting insState and nowState together is what
            // lets Instantiation and LoadEngine run again on the next init.
            signx = null;
            insState = 0;
            nowState = 0;
            signCert = null;
            signCerts = null;

            encCert = null;
            encCerts = null;
        }

        /// <summary>
        /// CertType, szSignCert and szEncCert are not used; both certificates come from whatever
        /// the device lists.
        /// </summary>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                Instantiation();  //实体化
                LoadEngine();     //加载引擎   
                // GetSCert and GetECert rethrow, so a failure in either reaches the catch below
                // and yields 0. If the signing list fails, the encryption certificate is not
                // loaded on this call.
                GetSCert();       //加载签名证书
                GetECert();       //加载加密证书
                return 1;
            }
            catch (Exception e)
            {
                WriteLog((LogLevel.Error), "QHGECA证书初始化异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书
        /// </summary>
        public void GetSCert()
        {
            try
            {
                // Filters are cleared first so the Enc filter left by an earlier GetECert does not
                // narrow this list.
                signx.ClearCertFilters(SignXLib.PROVIDER_TYPE.HSM_SIGNX_FUNCTION);
                signx.AddCertFilter("KeyUsage", "Sign", SignXLib.PROVIDER_TYPE.HSM_SIGNX_CANTEEN, SignXLib.ENCODING.ENCODING_BASE64);
                signCerts = signx.ListCerts(SignXLib.PROVIDER_TYPE.HSM_SIGNX_FUNCTION);
                // The collection is indexed from 1, hence i + 1. Each pass overwrites signCert, so
                // the last listed certificate wins: with Count 2, items 1 and 2 are read and
                // signCert ends as item 2. With Count 0 the loop is skipped and signCert keeps its
                // earlier value, which is null after CAClose.
                for (int i = 0; i < signCerts.Count; i++)
                {
                    signCert = (SignXLib.ICert)signCerts[i + 1]; //根据下表获取证书对象
                }
            }
            catch (Exception)
            {
                ShowLog("获取签名证书失败!");
                throw;
            }


        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        public void GetECert()
        {
            try
            {
                signx.ClearCertFilters(SignXLib.PROVIDER_TYPE.HSM_SIGNX_FUNCTION);
                signx.AddCertFilter("KeyUsage", "Enc", SignXLib.PROVIDER_TYPE.HSM_SIGNX_CANTEEN, SignXLib.ENCODING.ENCODING_BASE64);
                encCerts = signx.ListCerts(SignXLib.PROVIDER_TYPE.HSM_SIGNX_FUNCTION);
                // Same 1-based walk as GetSCert; the last certificate matching the Enc filter ends
                // up in encCert.
                for (int i = 0; i < encCerts.Count; i++)
                {
                    encCert = (SignXLib.ICert)encCerts[i + 1]; //根据下表获取证书对象
                }
            }
            catch (Exception e)
            {
                // Failures here are shown and then rethrown, so CertInit returns 0; finding no
                // certificate is not treated as a failure.
                ShowLog("获取加密证书失败!" + e.ToString());
                throw;
            }
        }


        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override String GetCertSN()
        {
            try
            {
                // The serial is lowercased so callers always see it in one letter case.
                string sn = signCert.GetItem("Serial", SignXLib.ENCODING.ENCODING_BASE64).ToLower();
                return sn;
            }
            catch (Exception e)
            {
                WriteLog((LogLevel.Error), "QHGECA证书获取序列号异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书所属单位
        /// </summary>
        /// <returns></returns>
        public override String GetCertUnitName()
        {
            try
            {
                // Only the CN part of the subject is returned, not the full subject DN.
                string name = signCert.GetItem("Subject.CN", SignXLib.ENCODING.ENCODING_HEX);
                return name;
            }
            catch (Exception e)
            {
                WriteLog((LogLevel.Error), "QHGECA证书获取单位名称异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override String GetCertValidDate()
        {
            try
            {
                // The NotAfter value is passed through exactly as the component formats it,
                // without parsing.
                string validDate = signCert.GetItem("NotAfter", SignXLib.ENCODING.ENCODING_BASE64);
                return validDate;
            }
            catch (Exception e)
            {
                WriteLog((LogLevel.Error), "QHGECA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书颁发者全称
        /// </summary>
        /// <returns></returns>
        public override String GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is ignored and the issuer is always returned. Slashes become commas, so
                // for example "C=CN/O=X/CN=Y" comes back as "C=CN,O=X,CN=Y".
                return signCert.GetItem("Issuer", SignXLib.ENCODING.ENCODING_HEX).ToString().Replace("/", ",");
            }
            catch (Exception e)
            {
                WriteLog((LogLevel.Error), "QHGECA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public override String GetCertConext()
        {
            try
            {
                // The same base64 content is what DataVerify falls back to when no certificate is
                // passed.
                string context = signCert.GetContent(SignXLib.CERT_ENCODING.ENCODING_BASE64);
                return context;
            }
            catch (Exception e)
            {
                WriteLog((LogLevel.Error), "QHGECA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 功能：签名
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="nDigest">数字摘要，可选</param>
        /// <returns></returns>
        public override String SignData(string strData, short nDigest)
        {
            try
            {
                // nDigest is not used. The signature is produced by the certificate object, so the
                // private key stays on the device and a PIN may be required.
                string signedStr = signCert.SignData(strData);
                return signedStr;
            }
            catch (Exception e)
            {
                WriteLog((LogLevel.Error), "QHGECA签名异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }


        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <returns></returns>
        public override String DataVerify(string strOrgData, String strCer, String StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // A null or empty strCer falls back to the loaded signing certificate, so the
                // device's own signatures can be checked without passing a certificate; that path
                // needs CertInit to have run.
                string cert = String.IsNullOrEmpty(strCer) ? signCert.GetContent(SignXLib.CERT_ENCODING.ENCODING_BASE64) : strCer;
                // Arguments go in the order signature, certificate, original. The integer result
                // is returned as text; the browser VerifyData treats only 1 as success, and an
                // exception here yields "0".
                int checkResult2 = signx.VerifySignedData(StrDs, cert, strOrgData);
                return checkResult2.ToString();
            }
            catch (Exception e)
            {
                WriteLog((LogLevel.Error), "QHGECA验签异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// No verification is performed; every call returns "0" whatever the inputs.
        /// </summary>
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {

            return "0";
        }

        /// <summary>
        /// 加密用的证书
        /// </summary>
        /// <returns></returns>
        public override String GetCertEncrypt()
        {
            try
            {
                string EnvelopCert = encCert.GetContent(SignXLib.CERT_ENCODING.ENCODING_BASE64);
                return EnvelopCert;
            }
            catch (Exception e)
            {
                WriteLog((LogLevel.Error), "QHGECA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对称密钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            String enData;
            // An existing file at strCertPath is read as a PEM certificate; otherwise the device's
            // encryption certificate is used. A null or missing path goes to the else branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tQHGECA使用软证书加密");
                // The PEM markers, CR, LF and quotes are stripped, leaving the base64 body on one
                // line before it is passed to EncryptMessage.
                string CERT = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                CERT = CERT.Replace("\r", "");
                CERT = CERT.Replace("\n", "");
                CERT = CERT.Replace("\"", "");

                try
                {
                    // SSF33 with hex output; GetDecryptSK reads the same hex form, so data
                    // encrypted here to this device's certificate can be decrypted there.
                    enData = signx.EncryptMessage(strData, CERT, 1, SignXLib.SYM_ALGOR.SGD_SSF33, SignXLib.ENCODING.ENCODING_HEX, 1);
                    return enData;
                }
                catch (Exception e)
                {
                    WriteLog((LogLevel.Error), "QHGECA证书公钥加密异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                    return "";
                }


            }
            else
            {

                ShowLog("\tQHGECA使用CA锁加密");
                // If reading the device certificate fails, GetCertEncrypt logs the error and
                // returns an empty string, which is then passed on to EncryptMessage.
                string CERT = GetCertEncrypt();
                try
                {
                    enData = signx.EncryptMessage(strData, CERT, 1, SignXLib.SYM_ALGOR.SGD_SSF33, SignXLib.ENCODING.ENCODING_HEX, 1);
                    return enData;
                }
                catch (Exception e)
                {
                    WriteLog((LogLevel.Error), "QHGECA读Key加密异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                    return "";
                }

            }

        }

        public override String GetDecryptSK(String strData)
        {
            try
            {
                // Expects the hex text produced by GetEncryptSK. Decryption uses the encryption
                // certificate's key on the device, so only data encrypted to that certificate
                // succeeds; any failure returns an empty string.
                string yuanwen = encCert.DecryptMessage(strData, SignXLib.ENCODING.ENCODING_HEX, 1);
                return yuanwen;
            }
            catch (Exception e)
            {
                WriteLog((LogLevel.Error), "QHGECA数据解密异常：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }




        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The returned script adds methods to EpCaObj.prototype. Each method calls the objects
        /// with ids signx, pExt and pObj that EpClientObj emits, writes its result into a hidden
        /// field whose id begins with [PID], and reports errors through ThrowEx.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // A page-level flag that mirrors the server's nowState, so the browser loads the
            // engine only once per page.
            sb.AppendLine("var nowState = 0; ");  //是否已经初始化
            //检查CA锁是否插入，如果没有返回错误，如果有就初始化组件。
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if(nowState == 0){ $$('signx').LoadEngine(0x01, '', 1);nowState = 1;return true;}else{return true;} }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Here certs(1) takes the first listed certificate, while the server-side loop keeps
            // the last one; the two agree when the device holds a single certificate of each
            // usage.
            sb.AppendLine("EpCaObj.prototype.getFirstSignCert= function () {try{$$('signx').ClearCertFilters(0x00); $$('signx').AddCertFilter('KeyUsage','Sign',0x01, 0x00);var certs = $$('signx').ListCerts(0x00);return certs(1);}catch(ex){ThrowEx('获取签名证书失败!');}}");
            sb.AppendLine("EpCaObj.prototype.getFirstEncCert= function () {this.InitClientCert();try{$$('signx').ClearCertFilters(0x00); $$('signx').AddCertFilter('KeyUsage','Enc',0x01, 0x00);var certs = $$('signx').ListCerts(0x00);return certs(1);}catch(ex){ThrowEx('获取加密证书失败!');}}");
            //提取签名证书的序列号。
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var sc = this.getFirstSignCert(); var rtn = sc.GetItem('Serial'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //提取主体中包含的沟通名。
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var sc = this.getFirstSignCert(); var rtn = sc.GetItem('Subject.CN',0x02); if(rtn){$$('[PID]CN').value=rtn; return rtn;}$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // GetContent(0x00) returns the base64 form, the same encoding the server reads through
            // CERT_ENCODING.ENCODING_BASE64.
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = this.getFirstSignCert().GetContent(0x00); $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //提取加密证书。
            sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{ var rtn = this.getFirstEncCert().GetContent(0x00); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            // Asks the pExt object for the device serial, the same WebGetKeySn call that
            // GetDeviceNum makes on the server.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var sc = this.getFirstEncCert();var rtn = sc.GetExtension('2.5.29.14').replace(/:/g,''); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者秘钥标识符出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // For each signature, or only index xh unless xh is -1, it appends "n-name@@@" and
            // then the processed image value followed by "|||". The last three characters, the
            // final separator, are cut off, but only when the result is longer than 10 characters;
            // otherwise it returns an empty string.
            sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var signCert = this.getFirstSignCert();var rtn = signCert.GetItem('NotAfter'); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //用锁签名并返回
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = this.getFirstSignCert().SignData(OrgData); $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            // Passes the arguments to VerifySignedData as signature, certificate, original, the
            // same order DataVerify uses, and turns the result 1 into true.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySignedData(SinInfo,SingCerInfo,OrgData)==1;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // The certificate is wrapped in an array before it is passed, unlike the server call,
            // which passes a single string.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ this.InitClientCert();var strCertContent = this.getFirstEncCert().GetContent(0x00);var objArray = new Array(); objArray.push(strCertContent); return $$('signx').EncryptMessage(OrgData, objArray, 1, 0x00,0x02,true);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var ec = this.getFirstEncCert(); var rtn = ec.DecryptMessage(JiaMiData,0x02,true);return rtn;}catch(ex){ThrowEx('解密出现异常，请检查锁是否插好!')}}");
            //读出证书颁发者信息
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var sc = this.getFirstSignCert(); var rtn = sc.GetItem('Issuer',0x02);return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // An empty password returns 2 without touching the device, the same value CheckUserPin
            // returns on any error.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ this.InitClientCert(); if(pwd!='') return this.getFirstSignCert().VerifyPIN(pwd);else return 2;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return sb;
        }
        //插入obj和id 
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Four zero-size ActiveX objects; the ids pObj, pExt and signx are used by the script
            // from EpClientJS, while KG is not referenced there.
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            sb.AppendLine("<object classid='CLSID:E321B462-A179-40B4-9233-39341547D123' id='signx' viewastext width='0' height='0'></object>");

            return sb;
        }
        //插入axd
        public override String EpClientAxdName()
        {

            // An empty string means no axd entry is inserted for this CA.
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder srb = new StringBuilder();
            // TrimEnd followed by "/" gives exactly one trailing slash: an application path of "/"
            // becomes "/" and "/app" becomes "/app/". HttpContext.Current must be non-null, so
            // this only works during a web request.
            String Path = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            //插入前端js文件
            srb.AppendLine("<script type=\"text/javascript\" src=\"" + Path + "JavaScript/SignXObject2.js" + "\"></script>");

            return srb;
        }




        public override string ZhengShuType()
        {

            return "2";
        }

        private string[] ProgIDS = {
"", ""
};

        /// <summary>
        /// 根据驱动获取硬件设备号  获取设备序列号
        /// </summary>
        /// <returns></returns>
        public override String GetDeviceNum()
        {
            // Declared outside the try so that finally can dispose it on both success and failure.
            AxiSignaturePortalLib.AxiSignaturePortal signatureportal = null;
            try
            {
                //WebGetKeySn获取设备硬件的唯一标志符
                //实例化
                signatureportal = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(signatureportal)).BeginInit();
                // The control is added to a Form between BeginInit and EndInit so that it has a
                // parent container before WebGetKeySn is called.
                System.Windows.Forms.Form frmParent = new System.Windows.Forms.Form();
                frmParent.Controls.Add(signatureportal);
                ((System.ComponentModel.ISupportInitialize)(signatureportal)).EndInit();
                // Passes false to WebShowInternalMsg before reading the serial.
                signatureportal.WebShowInternalMsg(false);
                return signatureportal.WebGetKeySn();
            }
            catch (Exception ee)
            {
                WriteLog((CABase.LogLevel.Error), "QHGECA驱动获取硬件介质号异常：" + ee.Message + Environment.NewLine + "QHGECA错误堆栈为：" + ee.StackTrace);
                // Unlike most methods here, the error is logged and then rethrown instead of being
                // mapped to a default value.
                throw ee;
            }
            finally
            {
                // The control is disposed whether WebGetKeySn returned or threw.
                if (signatureportal != null)
                {
                    signatureportal.Dispose();
                }
            }


        }
        /// <summary>
        /// 校验CA口令
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(String strPwd)
        {
            try
            {
                Instantiation();  //实体化
                LoadEngine();     //加载引擎   
                // Repeats GetSCert's listing inline, so the last certificate with the Sign filter
                // is used, but failures here return 2 instead of being rethrown.
                signx.ClearCertFilters(SignXLib.PROVIDER_TYPE.HSM_SIGNX_FUNCTION);
                signx.AddCertFilter("KeyUsage", "Sign", SignXLib.PROVIDER_TYPE.HSM_SIGNX_CANTEEN, SignXLib.ENCODING.ENCODING_BASE64);
                signCerts = signx.ListCerts(SignXLib.PROVIDER_TYPE.HSM_SIGNX_FUNCTION);
                for (int i = 0; i < signCerts.Count; i++)
                {
                    signCert = (SignXLib.ICert)signCerts[i + 1]; //根据下表获取证书对象
                }
                // The VerifyPIN result is returned directly. If the list was empty and signCert is
                // still null, the resulting exception maps to 2.
                return signCert.VerifyPIN(strPwd);
            }
            catch (Exception e)
            {
                WriteLog((CABase.LogLevel.Error), "QHGECA驱动密码校验失败：" + e.Message + Environment.NewLine + "QHGECA错误堆栈为：" + e.StackTrace);
                return 2;
            }

        }

        /// <summary>
        /// 所有模式下获取签名证书
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns three fixed base64 values, an original text, a certificate and a signature
            // value, built anew on each call and never read from the device.
            return new Dictionary<string, String>()
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIIFqjCCBJKgAwIBAgIIb0wAngAATgcwDQYJKoZIhvcNAQEFBQAwaTELMAkGA1UEBhMCQ04xPDA6BgNVBAoMM05hdGlvbmFsIEUtR292ZXJubWVudCBOZXR3b3JrIEFkbWluaXN0cmF0aW9uIENlbnRlcjEcMBoGA1UEAwwTQ0VHTiBSU0EgQ2xhc3MgMiBDQTAeFw0xODAxMDgwMjU4MDlaFw0xOTAxMDgwMjU4MDlaMEkxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnpnZLmtbfnnIExJjAkBgNVBAMMHea1t+azsOaWsHVrZXnkuKrkurrlj4zor4HkuaYyMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA22FDfMnO/wfyQ8hzhhEEOJMgHXZDf00Rap4yHroZA7NrL1yhvOkhkIgd/eksdUYPusBWCvKQ4K9TOOTwtVKrgt43fefYaHFeyu0lSkNdqJw1BrYy5bWQOEVaVVbQ2lNeB/CsTIyBW1TgFF8lf1vaNpbLt3mw/EkPc9STAQXDu/9rE4sz5IWTeDhgkI+iegxBW1bK2hWscoN8um4AotcqxXYRv/mHXhtbDNxvXrEEV4CWATC5lTsoi0u3p+ZBlMs0CYDLx1dqGUM46vnETCCpcydONjn6hPvCgKUbqUaByMbvCis5sbGi+CnRm3SkdfWzgPT7mripIdn6DDIcnaN25QIDAQABo4ICdDCCAnAwDAYDVR0TBAUwAwEBADAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDgYDVR0PAQH/BAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDBUBgNVHSAETTBLMEkGCCsGAQUFBwIBMD0wOwYIKwYBBQUHAgEWL2h0dHA6Ly93d3cuc3RhdGVjYS5nb3YuY24vQ29sdW1uL0NvbHVtbl8yNDguaHRtMB8GA1UdIwQYMBaAFPCY9gi7sxiRPzFTO11u+iSpDec8MIHFBgNVHR8Egb0wgbowgbeggbSggbGGga5sZGFwOi8vbGRhcC5zdGF0ZWNhLmNlZ24uY246Mzg5L0NOPUNFR04gUlNBIENsYXNzIDIgQ0EsQ049Q0VHTiBSU0EgQ2xhc3MgMiBDQSwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1zaWNjYT9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwgb8GCCsGAQUFBwEBBIGyMIGvMIGsBggrBgEFBQcwAoaBn2xkYXA6Ly9sZGFwLnN0YXRlY2EuY2Vnbi5jbjozODkvQ049Q0VHTiBSU0EgQ2xhc3MgMiBDQSxDTj1DRUdOIFJTQSBDbGFzcyAyIENBLCBPVT1jQUNlcnRpZmljYXRlcywgbz1zaWNjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAdBgNVHQ4EFgQUDZS0xsoQMaW+SotKiWrnIox0SFswDQYJKoZIhvcNAQEFBQADggEBAMpDU1LQQF7/uI/S6ybn7tKsNQf24TCsfkPeT7T0zgv5FB3dEhvDOIL8H106sva39Qvy8KoP6Tcrq1JLLfKR9llK0Xip9uclrDPw0eBBW+EY/qNNsGMtCc1cwvfvbTE+iXOPbj4gIIm4SYm3FSn6dV7c8iZy0rEDpLL+SLSUY6AA83ukUQ5i7NMD/CND12WvlCyeJWdb48uVV166sRRdBxioS6nCoz/SthzKXZ4L1otPdvVZulbhd4nVJpG0TZGCe2U+N4w5ET64ZbWqTGnyP+mqxZtDEixg1KXZI4BTxFSrCj52IMdc69GZMQD2v0qbAjloyOR4zvgI2ydI/QStG5s="},
                {"数据签名值","e9or5RV+riou3Pw8eRAwy6Tzogd7/Rno0cfBGBiOGkFW9a24KLzGChdsKshhnUQrq77Una1AEmKzpTMUKgpTbLmzQhKkLgrbtxvDChoTxqorhnoB3+Gbb01a7lfaci+tUmhmWeIdK9Oy6nYL9j5AmN8KCzpwvLSXoqNR8JTWZ9gt37xJzGTxYgJ7CswAe67eklhmp602aTvul67XcML9VnYap+5DHAToNCSO/70+v++/NmECPj8OcpA2cvH8ppdipAfhIAH9hYqJYegYLNINpLnIpBd798iyVIgF6cD6L0anf+yV9KIZTEPYxn5ue3F3Mgaa02JwG1UKwShF0arn+g=="}
            };
        }
    }
}
