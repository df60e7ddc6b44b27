/*
 * Adapts an ActiveX certificate control to the CommonCA driver interface. CAInit builds a Form1
 * only to get its hosted control, and the instance methods then drive that control for certificate
 * reads, SM2 signing and verification, and envelope encryption and decryption. Before reading,
 * signing or encrypting, most methods select the signing ('SC') or encryption ('EC') certificate
 * through InitSCert or InitECert, so CAInit must run first and CAClose ends use. Failures are
 * mostly logged through WriteLog and turned into an empty string or 0, while server-side
 * verification throws AlvorioCAException. EpClientJS and EpClientObj emit page script and object
 * tags that make the same control calls in the browser.
 */
using System;
using System.Text;
using System.Reflection;
using System.Configuration;
using System.Net;
using System.IO;

namespace NorvoBex.HNNCA
{
    class HNNCAImp : CommonCA
    {
        /// <summary>
        /// Set by CAInit and cleared by CAClose; every method that calls the control needs it to be
        /// non-null, otherwise the resulting NullReferenceException lands in that method's catch or
        /// reaches the caller.
        /// </summary>
        public AxHncaCtrlLibN.AxHncaCtrl axHncaCtrl;

        public override int CAType()
        {
            return 132;
        }
        /// <summary>
        /// GetProgID hands out this same array instance each time, so a caller that changes an
        /// element changes it for later callers too.
        /// </summary>
        private string[] ProgIDS = new string[] { "HNCACTRL.HncaCtrlCtrl.1" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// The form is neither shown nor stored; only the control reference it created is kept. The
        /// CAType argument is ignored, and 1 means success while 0 means the form could not be
        /// built and the exception was logged.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Form1 frm = new Form1();
                axHncaCtrl = frm.axHncaCtrl;
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "HNNCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            
        }
        /// <summary>
        /// Drops the control reference only; later calls on this instance fail until CAInit runs
        /// again.
        /// </summary>
        public override void CAClose()
        {
            axHncaCtrl = null;
        }

       /// <summary>
       /// Selects the 'SC' SM2 certificate with choose type 1 and returns the SetCertEx result as
       /// text. Callers invoke it right before GetCertInfo or SM2Sign so those calls act on that
       /// selection.
       /// </summary>
       public string InitSCert()
       {
           axHncaCtrl.SetCertChooseType(1);
           string sts=axHncaCtrl.SetCertEx("SC", "", "", "", "", "", "SM2").ToString(); 
           return sts; 
           
       }
       /// <summary>
       /// Same as InitSCert but selects 'EC', the certificate used by GetCertEncrypt and the
       /// hardware branch of GetEncryptSK.
       /// </summary>
       public string InitECert()
       {
           axHncaCtrl.SetCertChooseType(1);
           string sts = axHncaCtrl.SetCertEx("EC", "", "", "", "", "", "SM2").ToString();
           return sts; 
       }
        #region 证书
        /// <summary>
        /// No setup happens here: the arguments are ignored and 1 is returned, and certificate
        /// selection is instead done on each call through InitSCert or InitECert.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "HNNCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Selects the 'SC' certificate, then returns info item 2 from it; any failure is logged
        /// and yields an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                
                this.InitSCert();
                return axHncaCtrl.GetCertInfo(2,"").ToString();

            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "HNNCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            // The selection runs before the try, so an exception from it reaches the caller
            // instead of being logged.
            this.InitSCert();

            try
            {
                // Cuts the text between the first "OU=" and the first ",O=" out of info item 0.
                // Example: "CN=x,OU=Dept,O=Org" gives start 5+3=8 and length 12-8=4, so "Dept". If
                // ",O=" is missing or comes before that start, the length is negative, Substring
                // throws and "" is returned; if "OU=" is missing, the start becomes -1+3=2.
                String tm = (axHncaCtrl.GetCertInfo(0, "").ToString());
                return tm.Substring(tm.IndexOf("OU=") + 3, tm.IndexOf(",O=") - (tm.IndexOf("OU=") + 3));
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "HNNCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Selects the 'SC' certificate and returns info item 6 as the control formats it, without
        /// parsing.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                this.InitSCert();
                return axHncaCtrl.GetCertInfo(6, "").ToString();
                
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "HNNCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not used, and no certificate is selected first; info item 1 is read from
        /// whatever selection the control holds at the time.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return axHncaCtrl.GetCertInfo(1, "").ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "HNNCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns info item 8 of the 'SC' certificate; GetCertEncrypt reads the same item after
        /// selecting 'EC'.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                this.InitSCert();
                return axHncaCtrl.GetCertInfo(8, "").ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "HNNCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion


        /// <summary>
        /// Signs with the 'SC' certificate; nDigest is not used and the first SM2Sign argument is
        /// passed as an empty string. On failure the log entry includes the original data and "" is
        /// returned.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {

                this.InitSCert();

                return axHncaCtrl.SM2Sign("", strData).ToString();


               
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "HNNCA签名异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only the original data, certificate and signature reach SM2Verify; the other parameters
        /// are not used. Note the reversed mapping: a control result of 0 becomes "1", any other
        /// result becomes "0", and an exception also becomes "0".
        /// </summary>
        public override string DataVerify(String strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            
            try
            {
                if (axHncaCtrl.SM2Verify(StrDs, strOrgData, strCer) == 0)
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
                this.WriteLog(LogLevel.Error, "HNNCA验签异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";

            }
        }

        #region 服务端证书验签
        /// <summary>
        /// 调用服务端验签
        /// </summary>
        /// <param name="szURL">服务端地址</param>
        /// <param name="appcode">服务端参数</param>
        /// <param name="sourcedata">原文</param>
        /// <param name="signdata">签名值</param>
        /// <param name="signcert">签名证书</param>
        /// <param name="szEncoding">编码格式</param>
        /// <returns></returns>
        public static int doPostEx(string szURL, string appcode, string sourcedata, string signdata, string signcert, string szEncoding)
        {
            // Only signcert, signdata and sourcedata are URL-escaped; appcode goes into the body
            // exactly as given.
            try
            {
                // Posts a form-encoded body and parses the whole response body as an integer; any
                // failure, including a non-numeric reply or the 5000 ms timeout, is rethrown as
                // AlvorioCAException.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(szURL);
                request.Method = "POST";
                request.Timeout = 5000;
                request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";

                string postData = string.Format("signcert={0}&signdata={1}&sourcedata={2}&appcode={3}", new object[]{
                    Uri.EscapeDataString(signcert),
                    Uri.EscapeDataString(signdata),
                    Uri.EscapeDataString(sourcedata),
                    appcode});
                // szEncoding must be an encoding name known to Encoding.GetEncoding, otherwise the
                // exception is wrapped by the catch below.
                byte[] bytes = Encoding.GetEncoding(szEncoding).GetBytes(postData);
                // ContentLength must be set before the request stream is opened, and it counts
                // encoded bytes, not characters.
                request.ContentLength = (long)bytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                // Closing the stream finishes the body; GetResponse then sends the request and
                // waits for the reply.
                requestStream.Close();
                //----Response
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                using (StreamReader responseReader = new StreamReader(response.GetResponseStream()))
                {
                    return int.Parse(responseReader.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                throw new AlvorioCAException(0, ex.ToString(), null);
            }
        }

        /// <summary>
        /// Returns "0" when the server replies 0 and "1" for any other integer; errors from
        /// doPostEx arrive as AlvorioCAException and pass through, since only the two catch clauses
        /// below rewrite exceptions.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                String szURL = "";
                String appcode = "";
                String szEncoding = "";
                if (System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"] != null)
                {
                    // The setting is split on '@' into URL, appcode and encoding name, in the form
                    // "<url>@<code>@<encoding>". With fewer than three parts the indexing throws
                    // IndexOutOfRangeException, which neither catch clause handles, so it reaches
                    // the caller.
                    String[] temp = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"].Split('@');
                    szURL = temp[0].ToString();
                    appcode = temp[1].ToString();
                    szEncoding = temp[2].ToString();
                }
                else
                {
                    // A missing setting is reported through AlvorioCAException instead of a return
                    // value.
                    throw new AlvorioCAException(0, "配置文件中CAVerifyURL未做配置，请仔细查阅部署要求或咨询CA岗位!", null);
                }
                if (doPostEx(szURL, appcode, OrgDate, Ds, Cer, szEncoding) == 0)
                    return "0";
                else
                    return "1";
            }
			catch (TargetInvocationException ex)
            {
                throw new AlvorioCAException(0, "服务器上尚未安装好驱动，找不到所需的COM组件。" + ex.InnerException.Message, null);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new AlvorioCAException(0, "服务器上尚未安装好驱动，找不到所需的COM组件。" + ex.InnerException.Message, null);
            }
            
        }
        #endregion
        #region 签名解签
        /// <summary>
        /// Selects the 'EC' certificate and returns its info item 8, the value GetEncryptSK also
        /// uses as the recipient when no certificate file is given.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                InitECert();
                return axHncaCtrl.GetCertInfo(8, "").ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "HNNCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the recipient certificate by whether strCertPath names an existing file: the
        /// file branch uses that certificate, the other branch reads the 'EC' certificate from the
        /// control. In both branches a failure is logged and "" is returned.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string data;
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tHNNCA使用软证书加密");
                

                // Reduces a PEM file to its bare Base64 body: the BEGIN and END marker lines are
                // removed, then CR and LF, so the encoding call gets one unbroken string.
                String temp = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                temp = temp.Replace("\r", "");
                temp = temp.Replace("\n", "");
                try
                {
                    data = axHncaCtrl.GMSM2EncryptEnvelop(strData, temp).ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "HNNCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                    data = "";
                }
            }
            else
            {
                ShowLog("\tHNNCA使用CA锁加密");
                try
                {
                    // Selecting 'EC' first makes GetCertInfo(8) return the encryption certificate
                    // instead of the signing one.
                    InitECert();
                    String tmpCert= axHncaCtrl.GetCertInfo(8, "").ToString();
                    data = axHncaCtrl.GMSM2EncryptEnvelop(strData, tmpCert).ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "HNNCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                    data = "";
                }
            }
            return data;


        }
        /// <summary>
        /// Opens an envelope made by GMSM2EncryptEnvelop; no certificate is selected here, and any
        /// failure is logged and turns into "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return axHncaCtrl.GMSM2DecryptEnvelop(strData);

            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "HNNCA数据解密异常：" + ex.Message + System.Environment.NewLine + "HNNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion
        /// <summary>
        /// Builds the client script that defines EpCaObj methods on the page. When UseCustomLayOut
        /// is true, the readers only return their values; otherwise most of them also write the
        /// result into a page field whose id is the literal '[PID]' followed by a suffix such as
        /// SN, CN or DS. Both variants call the elements 'SignOcx' and 'pObj' that EpClientObj
        /// emits.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            if (UseCustomLayOut)
            {
                #region 前台js

                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;}");
                js.AppendLine("function InitSCert(){$$('SignOcx').SetCertChooseType(1);$$('SignOcx').SetCertEx('SC','','','','','','SM2');}");
                js.AppendLine("function InitECert(){$$('SignOcx').SetCertChooseType(1);$$('SignOcx').SetCertEx('EC','','','','','','SM2');}");

                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert(); return $$('SignOcx').GetCertInfo(2,''); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Repeats the server's OU=/,O= cut in script, so a subject without these markers
                // gives an unexpected substring instead of an exception.
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert(); var unitName=$$('SignOcx').getCertInfo(0,''); return unitName.substring(unitName.indexOf('OU=') + 3,unitName.indexOf(',O='));}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();  return $$('SignOcx').getCertInfo(8,'');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert(); return $$('SignOcx').getCertInfo(8,'');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{InitSCert(); return $$('SignOcx').getCertInfo(9,'');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // In this variant the key identifier is always an empty string, while the other
                // variant hashes info item 8.
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{  return $$('pObj').ReadSignature(); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // String replace in script swaps only the first match of each character, turning
                // "X年Y月Z日" into "X-Y-Z".
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('SignOcx').getCertInfo(6,'').replace('年', '-').replace('月', '-').replace('日', '');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{InitSCert();return $$('SignOcx').SM2Sign('',OrgData) ;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Same reversed mapping as DataVerify: a control result of 0 means the signature
                // is valid. The getCertInfo(8) call before it has its result discarded.
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('SignOcx').getCertInfo(8,'');if($$('SignOcx').SM2Verify(SinInfo,OrgData,SingCerInfo) == 0){return true;}else{return false;}}catch(ex) { ThrowEx('验证签名失败！');}}");

                js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{return $$('SignOcx').AttachSign('',$$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                // Verifies an attached signature, then compares the first non-empty GetData result
                // with the file's hash; an empty first result ends the loop and the function
                // returns undefined.
                js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ if ($$('SignOcx').VerifyAttachedSign(SinInfo) == 0){while(true){var bDate=$$('SignOcx').GetData();if(bDate==null || bDate=='')break;else return (bDate==$$('iWebOA').HashFile(FilePath));}}else{return false;}}catch(ex){ThrowEx('文件验签出现异常!');}}");

                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitECert(); var enc = $$('SignOcx').getCertInfo(8,''); return $$('SignOcx').GMSM2EncryptEnvelop(OrgData,enc);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // An empty decryption result shows an alert and returns undefined rather than a
                // value.
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn =  $$('SignOcx').GMSM2DecryptEnvelop(JiaMiData);if(rtn==''){alert('解密失败！！！');} else return rtn;}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");
                
                // Selects 'EC', passes its subject (item 0) together with the PIN to CheckUkey,
                // and maps a control result of 0 to 1 and any other result to 0; this function has
                // no try, so a control error propagates to the page.
                js.AppendLine("EpCaObj.prototype.CheckPin=function(pwd){InitECert();var strDN = $$('SignOcx').GetCertInfo(0,'');var rtn = $$('SignOcx').CheckUkey(pwd,strDN);if(rtn == 0){ return 1;}else{return 0;}}");

                js.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('SignOcx').GetCertInfo(1, '');}");
                #endregion
            }
            else
            {
                #region 前台js

                js.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;}");
                js.AppendLine("function InitSCert(){$$('SignOcx').SetCertChooseType(1);$$('SignOcx').SetCertEx('SC','','','','','','SM2');}");
                js.AppendLine("function InitECert(){$$('SignOcx').SetCertChooseType(1);$$('SignOcx').SetCertEx('EC','','','','','','SM2');}");

                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert(); var rtn = $$('SignOcx').GetCertInfo(2,'');$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert(); var unitName=$$('SignOcx').getCertInfo(0,''); var rtn = unitName.substring(unitName.indexOf('OU=') + 3,unitName.indexOf(',O='));$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();  var rtn = $$('SignOcx').getCertInfo(8,'');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert(); var rtn = $$('SignOcx').getCertInfo(8,'');$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ InitSCert(); var rtn = $$('SignOcx').getCertInfo(9,'');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Unlike the custom-layout variant, the key identifier here is a hash of info item
                // 8, taken without selecting a certificate first.
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var DC=$$('SignOcx').getCertInfo(8,'');  var rtn = $$('iWebOA').HashString(DC); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('pObj').ReadSignature();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('SignOcx').getCertInfo(6,'').replace('年', '-').replace('月', '-').replace('日', '');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // Stores the original data in the '[PID]OrgData' field before signing, and the
                // signature in '[PID]DS' after.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{InitSCert();$$('[PID]OrgData').value=OrgData;var rtn = $$('SignOcx').SM2Sign('',OrgData) ;$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('SignOcx').getCertInfo(8,'');if($$('SignOcx').SM2Verify(SinInfo,OrgData,SingCerInfo) == 0){return true;}else{return false;}}catch(ex) { ThrowEx('验证签名失败！');}}");

                js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{return $$('SignOcx').AttachSign('',$$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ if ($$('SignOcx').VerifyAttachedSign(SinInfo) == 0){while(true){var bDate=$$('SignOcx').GetData();if(bDate==null || bDate=='')break;else return (bDate==$$('iWebOA').HashFile(FilePath));}}else{return false;}}catch(ex){ThrowEx('文件验签出现异常!');}}");

                js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitECert(); var enc = $$('SignOcx').getCertInfo(8,''); return $$('SignOcx').GMSM2EncryptEnvelop(OrgData,enc);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn =  $$('SignOcx').GMSM2DecryptEnvelop(JiaMiData);if(rtn==''){alert('解密失败！！！');} else return rtn;}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");

                js.AppendLine("EpCaObj.prototype.CheckPin=function(pwd){InitECert();var strDN = $$('SignOcx').GetCertInfo(0,'');var rtn = $$('SignOcx').CheckUkey(pwd,strDN);if(rtn == 0){ return 1;}else{return 0;}}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('SignOcx').GetCertInfo(1, '');}");

                #endregion
            }
            return js;
        }
        /// <summary>
        /// Emits two zero-sized object tags whose ids, 'SignOcx' and 'pObj', are the names the
        /// script from EpClientJS looks up.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            //文档红章使用到的签名插件
            StringBuilder html = new StringBuilder();

            html.AppendLine("<object classid='clsid:990ac2e1-4439-436a-823a-f96855361cb3' height='0' width='0' id='SignOcx' ></object>");
            html.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='pObj' ></object>");
            return html;
        }
        /// <summary>
        /// This driver adds no extra script here; an empty builder is returned.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            return js;
        }
        /// <summary>
        /// Returns an empty name; no further client component name is given for this driver.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Fixed value "2" for this driver, independent of any certificate read.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// The PIN is not checked on the server; the constant 2 is returned for any input, and PIN
        /// checking is done only by the CheckPin script function.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        /// <summary>
        /// Fixed value 1, independent of the selected certificate.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
