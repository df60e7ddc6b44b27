/*
 * Wraps an ActiveX certificate control behind the CommonCA contract so the host can sign, verify,
 * encrypt, decrypt and read certificate fields. CAInit takes the control from a new form instance;
 * CheckUserPin and GetDeviceNum also create it lazily. Each operation first selects either the
 * signing ("SC") or encryption ("EC") certificate, then calls the control. Exceptions are logged
 * and turned into empty strings or fixed codes. A second group of methods emits browser-side
 * JavaScript and object tags that repeat the same selection and calls against page elements, so
 * server and browser read certificate fields the same way.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing.Printing;
using System.IO;
using System.Management;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.HNHCCA
{
    class HNHCCAImp : CommonCA
    {
        /// <summary>
        /// CAInit sets this and CAClose clears it. Only CheckUserPin and GetDeviceNum recreate it.
        /// After a failed CAInit or after CAClose, the other methods throw on the null reference,
        /// and their catch blocks turn that into "" or "0".
        /// </summary>
        public AxHncaCtrlLibN.AxHncaCtrl axHncaCtrl;
        /// <summary>
        /// GetProgID returns this array as is, so it holds the single ProgID of the control.
        /// </summary>
        private string[] ProgIDS =
        {
            "HNCACTRL.HncaCtrlCtrl.1"
        };
        
        #region 基础方法

        public override int CAType()
        {
            // Fixed code for this driver. The CAType argument passed to CAInit is not consulted
            // anywhere in this class.
            return 179;
        }

        public override String[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Creating the form is what hosts the control. Only its control reference is kept;
                // the form itself is neither shown nor stored. The method returns 1 on success and
                // 0 if construction throws.
                HNNCA.Form1 form = new HNNCA.Form1();

                axHncaCtrl = form.axHncaCtrl;

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only drops the reference; no method is called on the control.
            axHncaCtrl = null;
        }

        public string InitSCert()
        {
            // Selects the signing certificate by type "SC", the fixed issuer DN and the algorithm
            // "SM2", so the GetCertInfo or SM2Sign that follows acts on it. Callers ignore the
            // returned text.
            axHncaCtrl.SetCertChooseType(1);
            return axHncaCtrl.SetCertEx("SC", "", "", "", "CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN", "", "SM2").ToString();
        }

        public string InitECert()
        {
            // Same as InitSCert but with type "EC". The encryption, decryption and encryption-key
            // reads call this before touching the control.
            axHncaCtrl.SetCertChooseType(1);
            return axHncaCtrl.SetCertEx("EC", "", "", "", "CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN", "", "SM2").ToString();
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Accepts any arguments and always returns 1; the certificates passed in are not
                // stored or checked.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA证书初始化异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                InitSCert();

                // Info index 2 of the signing certificate is returned as the serial number. Any
                // control error gives "".
                return axHncaCtrl.GetCertInfo(2, "");
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {try
            {
                InitSCert();

                // Reads info index 0 (the DN string) and returns the text between the first "O="
                // and the next comma. For example, "CN=abc,O=Unit A,L=X" gives IndexOf 7,
                // remainder "Unit A,L=X", trimmed to "Unit A". With no "O=" the result is "". With
                // "O=" as the last component, the whole remainder is returned.
                string strCertDN = axHncaCtrl.GetCertInfo(0, "");
                string strCN;
                int iCNIndex = strCertDN.IndexOf("O=");
                strCN = iCNIndex == -1 ? "" : strCertDN.Substring(iCNIndex + 2);
                int indexComma = strCN.IndexOf(",");
                if (indexComma != -1)
                {
                    strCN = strCN.Substring(0, indexComma);
                }

                return strCN;
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                InitSCert();
                // Returns the raw index-6 text. The browser version of this read (CertYouXiaoQi)
                // reformats the date, but this one does not.
                return axHncaCtrl.GetCertInfo(6, "");
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN has no effect. Info index 1 is read from whatever certificate the
                // control currently has selected.
                return axHncaCtrl.GetCertInfo(1, "");
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                InitSCert();
                // Index 8 after the SC selection yields the signing certificate's content.
                // GetCertEncrypt uses the same index after the EC selection instead.
                return axHncaCtrl.GetCertInfo(8, "");
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        public override string SignData(string strData, short nDigest)
        {
            try
            {
                InitSCert();
                // Signs strData with SM2 using an empty first argument; nDigest is not used. The
                // control's return value is converted with ToString.
                return axHncaCtrl.SM2Sign("", strData).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA签名异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The control reports a valid signature as 0, which maps to "1". Any other code,
                // or an exception, maps to "0". The address, port and server-verify arguments are
                // not used.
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
                ShowLog("HNHCCA验签异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        
        /// <summary>
        /// Posts a form-encoded body and returns the integer the server writes back, or -1 on any
        /// failure. Uri.EscapeDataString turns the certificate, signature and source data into
        /// ASCII percent-escapes, so szEncoding only affects the bytes of ASCII text. appcode is
        /// inserted without escaping.
        /// </summary>
        private int doPostEx(string szURL, string appcode, string sourcedata, string signdata, string signcert, string szEncoding) {
            try {
                HttpWebRequest lrequest = (HttpWebRequest)HttpWebRequest.Create(szURL);

                lrequest.Method = "POST";
                // The timeout is 5000 milliseconds. Expiry throws a WebException, which ends up as
                // -1.
                lrequest.Timeout = 5000;

                lrequest.ContentType = "application/x-www-form-urlencoded; charset=utf-8";

                string szBody = string.Format("signcert={0}&signdata={1}&sourcedata={2}&appcode={3}", Uri.EscapeDataString(signcert), Uri.EscapeDataString(signdata), Uri.EscapeDataString(sourcedata), appcode);

                byte[] btBody = Encoding.GetEncoding(szEncoding).GetBytes(szBody);

                // ContentLength must equal the encoded byte count, not the string length, or the
                // request body is cut short or rejected.
                lrequest.ContentLength = btBody.Length;

                Stream newStream = lrequest.GetRequestStream();

                newStream.Write(btBody, 0, btBody.Length);

                // The request stream is closed before GetResponse so the whole body has been sent.
                newStream.Close();

                using (HttpWebResponse lresponse = (HttpWebResponse)lrequest.GetResponse())
                using (StreamReader stream = new StreamReader(lresponse.GetResponseStream()))
                {
                    // The entire response body must parse as an integer. Text such as "OK" throws
                    // a FormatException, which is caught below and gives -1.
                    return int.Parse(stream.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNHCCA服务器验签异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return -1;
            }
        }
        
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string appcode = "1101";

                // AppSettings returns null when the key is missing. null is not equal to "", so
                // nothing is logged, and HttpWebRequest.Create then throws inside doPostEx, which
                // returns -1. An empty setting is logged but still posted, and also fails with -1.
                string szURL = ConfigurationManager.AppSettings["CAVerifyURL"];

                if (szURL == "")
                {
                    WriteLog(LogLevel.Error, "请配置验签地址！");
                }
                string szEncoding = "GBK";
                // A negative result from doPostEx, including every request failure, returns "1".
                // Zero or any positive server value returns "0". An exception in this method
                // returns "1".
                if (doPostEx(szURL, appcode, OrgDate, Ds, Cer, szEncoding) < 0) {
                    return "1";
                } else {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNHCCA服务器验签异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }


        public override string GetCertEncrypt()
        {
            try
            {
                InitECert();
                // Index 8 read after the EC selection gives the encryption certificate's content.
                // GetEncryptSK's hardware branch does the same read.
                return axHncaCtrl.GetCertInfo(8, "");
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string returnValue;

            // An existing file at strCertPath selects software-certificate encryption. Any other
            // path, including null or empty, falls through to the certificate on the key.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tHNHCCA使用软证书加密");

                // Strips the PEM armour and line breaks to leave one base64 line for the envelope
                // call. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAA==\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAA==". File reading sits outside the try, so I/O
                // errors reach the caller.
                String lFileCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                lFileCert = lFileCert.Replace("\r", "");
                lFileCert = lFileCert.Replace("\n", "");

                try
                {
                    returnValue = axHncaCtrl.GMSM2EncryptEnvelop(strData, lFileCert);
                }
                catch (Exception ex)
                {
                    ShowLog("HNHCCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                    returnValue = "";
                }
            }
            else
            {
                ShowLog("\tHNHCCA使用CA锁加密");
                try
                {
                    // Encrypts to the encryption certificate read from the key, as the browser
                    // Encrypt function does. Failures log and return "".
                    InitECert();
                    string strEncCert = axHncaCtrl.GetCertInfo(8, "");
                    string strEnc = axHncaCtrl.GMSM2EncryptEnvelop(strData, strEncCert);
                    ShowLog("enc = " + strEnc);
                    returnValue = strEnc;
                }
                catch (Exception ex)
                {
                    ShowLog("HNHCCA读Key加密异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                    returnValue = "";
                }
            }
            return returnValue;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                InitECert();
                // Decryption uses the EC selection, so it needs the key that matches the
                // encryption certificate used by GetEncryptSK.
                string decdata = axHncaCtrl.GMSM2DecryptEnvelop(strData);
                return decdata;
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA数据解密异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion


        #region web方法
        /// <summary>
        /// Builds script that defines EpCaObj prototype methods mirroring the server methods above.
        /// Each one calls the page element SignOcx (or CFAx for seal data) and usually also stores
        /// the result in an element whose id starts with the literal text "[PID]". Errors go to
        /// ThrowEx with a message.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder lsb = new StringBuilder();

            string licensekey = ConfigurationManager.AppSettings["HCLicenseKey"];
            // A missing or empty setting becomes the text "null". The emitted QianZhangInfo
            // compares against both 'null' and '' and skips XSAddAboutLicense in either case.
            if (string.IsNullOrEmpty(licensekey))
            {
                licensekey = "null";
            }
            
            lsb.AppendLine("EpCaObj.prototype.InitClientCert = function () { return true;}");
            lsb.AppendLine("function InitSCert(){$$('SignOcx').SetCertChooseType(1);$$('SignOcx').SetCertEx('SC','','','','CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN','','SM2');}");
            lsb.AppendLine("function InitECert(){$$('SignOcx').SetCertChooseType(1);$$('SignOcx').SetCertEx('EC','','','','CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN','','SM2');}");
            lsb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{InitSCert(); var rtn = $$('SignOcx').GetCertInfo(2,'');$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Same "O=" extraction as GetCertUnitName, so server and browser return identical unit
            // names for the same DN.
            lsb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{InitSCert(); var CertDN,String_CN,Index_CN,Index_Comma;CertDN = $$('SignOcx').GetCertInfo(0, '');Index_CN = CertDN.indexOf('O=');String_CN = Index_CN == -1 ? '' : CertDN.substring(Index_CN+2);Index_Comma = String_CN.indexOf(',');if(Index_Comma != -1)String_CN = String_CN.substring(0,Index_Comma);$$('[PID]CN').value=String_CN; return String_CN;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            lsb.AppendLine("EpCaObj.prototype.SignCert = function () {try{InitSCert();  var rtn = $$('SignOcx').getCertInfo(8,'');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            lsb.AppendLine("EpCaObj.prototype.EncCert = function () {try{InitECert(); var rtn = $$('SignOcx').getCertInfo(8,'');$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            lsb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ InitSCert(); var rtn = $$('SignOcx').getCertInfo(9,'');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            lsb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var DC=$$('SignOcx').getCertInfo(8,'');  var rtn = $$('iWebOA').HashString(DC); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            lsb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense(licensekey); var rtn = $$('CFAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            lsb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Turns a date like "2019年01月04日" into "2019-01-04". Each replace call affects only
            // the first occurrence of its character.
            lsb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('SignOcx').getCertInfo(6,'').replace('年', '-').replace('月', '-').replace('日', '');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            lsb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{InitSCert();$$('[PID]OrgData').value=OrgData;var rtn = $$('SignOcx').SM2Sign('',OrgData) ;$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            lsb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ $$('SignOcx').getCertInfo(8,'');if($$('SignOcx').SM2Verify(SinInfo,OrgData,SingCerInfo) == 0){return true;}else{return false;}}catch(ex) { ThrowEx('验证签名失败！');}}");
            lsb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{return $$('SignOcx').AttachSign('',$$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
            // A return of 0 from VerifyAttachedSign means the attached signature is valid. The
            // first non-empty GetData value is then compared with the file's hash. An empty value
            // breaks the loop, so the function returns undefined rather than false.
            lsb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ if ($$('SignOcx').VerifyAttachedSign(SinInfo) == 0){while(true){var bDate=$$('SignOcx').GetData();if(bDate==null || bDate=='')break;else return (bDate==$$('iWebOA').HashFile(FilePath));}}else{return false;}}catch(ex){ThrowEx('文件验签出现异常!');}}");
            lsb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitECert(); var enc = $$('SignOcx').getCertInfo(8,''); return $$('SignOcx').GMSM2EncryptEnvelop(OrgData,enc);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            lsb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{InitECert();var rtn =  $$('SignOcx').GMSM2DecryptEnvelop(JiaMiData);if(rtn==''){alert('解密失败！！！');} else return rtn;}catch(ex){ThrowEx('解密过程出现异常，错误码：'+ex.description)}}");
            // Mirrors CheckUserPin: the password is checked against the encryption certificate's
            // DN, and 0 from CheckUkey maps to 1.
            lsb.AppendLine("EpCaObj.prototype.CheckPin=function(pwd){InitECert();var strDN = $$('SignOcx').GetCertInfo(0,'');var rtn = $$('SignOcx').CheckUkey(pwd,strDN);if(rtn == 0){ return 1;}else{return 0;}}");
            lsb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('SignOcx').GetCertInfo(1, '');}");

            return lsb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder lsb = new StringBuilder();

            // Zero-size object tags whose ids SignOcx and CFAx are the names the script from
            // EpClientJS looks up with $$.
            lsb.AppendLine("<object classid='clsid:990ac2e1-4439-436a-823a-f96855361cb3' height='0' width='0' id='SignOcx' ></object>");
            lsb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'></object>");
            return lsb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // No extra script is supplied for this driver; EpClientAxdName likewise returns "".
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Creates the control the same way CAInit does, so this method works even when
                // CAInit was never called or after CAClose.
                if (axHncaCtrl == null)
                {
                    HNNCA.Form1 form = new HNNCA.Form1();
                    axHncaCtrl = form.axHncaCtrl;
                }
                axHncaCtrl.SetCertChooseType(1);
                axHncaCtrl.SetCertEx("EC", "", "", "", "CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN", "", "SM2");
                string strDN = axHncaCtrl.GetCertInfo(0, "");
                // Returns three states: 1 when CheckUkey returns 0, 0 for any other code, and 2
                // when an exception is thrown.
                if (axHncaCtrl.CheckUkey(strPwd, strDN) == 0)
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string GetDeviceNum()
        {
            try
            {
                if (axHncaCtrl == null)
                {
                    HNNCA.Form1 form = new HNNCA.Form1();
                    axHncaCtrl = form.axHncaCtrl;
                }
                axHncaCtrl.SetCertChooseType(1);
                // Index 9 is read with the signing certificate selected, matching the browser
                // DeviceNum function.
                axHncaCtrl.SetCertEx("SC", "", "", "", "CN=HNCA,O=HeNan Certificate Authority,L=ZhengZhou,S=HeNan,C=CN", "", "SM2");
                String retStr = axHncaCtrl.GetCertInfo(9, "").ToString();
                if (retStr == null)
                {
                    return "";
                }
                return retStr;
            }
            catch (Exception ex)
            {
                ShowLog("HNHCCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HNHCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override bool NeedRootCheck()
        {
            // False here means no root-certificate check is requested for this driver.
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary on each call with three fixed base64 values, labelled
            // original data, public key and signature value.
            return new Dictionary<string, string> {
                { "数据原文", "MQ==" },
            { "数据公钥", "MIIC2jCCAn6gAwIBAgIQXLTUqvLNVDgGsz/Ab5OOFTAMBggqgRzPVQGDdQUAMGYxCzAJBgNVBAYTAkNOMQ4wDAYDVQQIDAVIZU5hbjESMBAGA1UEBwwJWmhlbmdaaG91MSQwIgYDVQQKDBtIZU5hbiBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAMMBEhOQ0EwHhcNMTgwNzI2MDE0NDE1WhcNMTkwMTA0MDc1NzEzWjBjMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5rKz5Y2XMQ8wDQYDVQQHDAbpg5Hlt54xHzAdBgNVBAoMFua1i+aVsOeUqOaKleagh+WNleS9jUMxETAPBgNVBAMMCDIyMDEwNS0zMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAE0VzhrG9T/WNnsflD9MYEZELh2Kb2DID73POrh6WKMhvptSyEb2CdvidGtJ+FyqUNKfOtmgiUXPq8M1vMYvgm2KOCAQ0wggEJMIG5BgNVHR8EgbEwga4wNaAzoDGkLzAtMQswCQYDVQQGEwJDTjEMMAoGA1UECwwDQ1JMMRAwDgYDVQQDDAdjcmw1MTUxMHWgc6Bxhm9sZGFwOi8vMjE4LjI4LjE2LjEwMTozODcvQ049Y3JsNTE1MSxPVT1DUkwsQz1DTj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwHQYDVR0OBBYEFG3lT0q+Ns2Ki5ktBAgF1AK4b17rMB8GA1UdIwQYMBaAFIXpIkKOYhnbBJYDEjHcEZDfDsa1MAsGA1UdDwQEAwIGwDAMBggqgRzPVQGDdQUAA0gAMEUCIQD7NMUC+8d+gZkLGj7E8+d5ipsIFFUovQ7mBR1qT441+gIgQTyli6okz6be+JGYXDmmNgZlKWEPiP+Qj6LLWSjl6C8=" },
                { "数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAtddW3HePJgrY4Vv/j7wKVP92w32TdydZ8iu8AEgnuuwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAw1c5ZXZwRh3MGbuYGu/qnTE9IAAYVLlOHWm42rft7oY=" }
        };
        }
        #endregion
    }
}
