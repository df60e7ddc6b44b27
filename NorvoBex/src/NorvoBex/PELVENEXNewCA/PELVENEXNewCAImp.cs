/*
 * Implements a CommonCA driver in two halves: server-side calls go through the axzSignSealAPI1
 * control taken from a Form1 instance, and browser-side behaviour comes from JavaScript text that
 * this class emits for pages. On the server, the device identifier is read from the control, and
 * the signing and encryption certificates are loaded into fields. The certificate getters read
 * those cached fields, so CertInit has to run before them. Signing and decryption share a cached
 * PIN, which is filled by CheckUserPin, by a registry lookup keyed on the device number, or by a
 * password dialog. Most operations replace the control by building a new Form1, and SignData and
 * DataVerify dispose it and build another one afterwards.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Remoting.Contexts;
using Microsoft.Win32;


namespace NorvoBex.PELVENEXNewCA
{
    class PELVENEXNewCAImp : CommonCA
    {
        /// <summary>
        /// Holds the string last returned by GetUKeyList; it is passed back to the control as the
        /// device argument for certificate reads, PIN checks and signing.
        /// </summary>
        private string strDevNum = "";
        /// <summary>
        /// Signing certificate text cached by CertInit; the serial, unit, validity, issuer and
        /// context getters all read this field, so it stays null until CertInit succeeds.
        /// </summary>
        private string SigCert;
        private string EncCert;
        /// <summary>
        /// PIN cached across calls. It is set by CheckUserPin or GetPinFromUser and reset to null
        /// after a failed verification, so the next operation asks for it again.
        /// </summary>
        private string pin;
        /// <summary>
        /// GetPinFromUser tries the registry lookup only when an executable at this path exists
        /// beside the application.
        /// </summary>
        private string DetectionToolPath = Application.StartupPath + "\\DetectionTool2.exe";
        /// <summary>
        /// Replaced by the control of every new Form1, so any method that builds a Form1 also
        /// changes the control the other methods use.
        /// </summary>
        private AxzSignSealAPILib.AxzSignSealAPI axzSignSealAPI1;
        Form1 frm;
        /// <summary>
        /// GetProgID returns this same two-element array instance, so a caller that changes an
        /// element changes what later callers see.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };
        public override int CAType()
        {
            return 369;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates the hosting form and keeps its control; returns 1 on success and 0 after logging
        /// any exception. CAType is not consulted.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                frm = new Form1();
                axzSignSealAPI1 = frm.axzSignSealAPI1;
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA驱动初始化异常：" + e.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
        }

        /// <summary>
        /// Builds a fresh form and control, reads the device list, then fetches both certificates
        /// for that device into SigCert and EncCert. It returns 1 on success or 0 on any exception.
        /// The parameters are not read: the certificates always come from the device.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                frm = new Form1();
                axzSignSealAPI1 = frm.axzSignSealAPI1;
                strDevNum = axzSignSealAPI1.GetUKeyList();
                this.SigCert = axzSignSealAPI1.GetSignCert(strDevNum);
                this.EncCert = axzSignSealAPI1.GetEncryptCert(strDevNum);
                ShowLog(strDevNum);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA证书初始化异常：" + e.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Reads the serial number from the cached signing certificate; any exception is logged and
        /// yields an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return axzSignSealAPI1.GetCertSN(SigCert);
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA证书获取序列号异常：" + e.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                return axzSignSealAPI1.GetCertSubjectUnit(SigCert);
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return axzSignSealAPI1.getCertNotAfterDate(this.SigCert);
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Always returns the issuer DN of the signing certificate, whatever WhichDN holds;
        /// failures are logged and give an empty string.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return axzSignSealAPI1.GetCertIssuerDN(SigCert);
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the cached signing certificate text as it is, which is null if CertInit has not
        /// yet succeeded.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return this.SigCert;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reloads the control and certificates through CertInit first, so the signature always
        /// uses the device that is plugged in now. It then obtains the PIN if none is cached,
        /// verifies it and signs with algorithm code 1. An empty string means a wrong PIN or an
        /// exception.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            CertInit(1, "", "");
            try
            {
                string retObj = "";
                int nSignAlg = 1;
                if (pin == null)
                {
                    GetPinFromUser();
                }
                // Re-reads the device list after GetPinFromUser, because that call can replace the
                // control through GetDeviceNum.
                strDevNum = axzSignSealAPI1.GetUKeyList();
                if (axzSignSealAPI1.VerifyPIN(strDevNum, pin))
                {
                    retObj = axzSignSealAPI1.SignData(strDevNum, strData, nSignAlg);
                }
                else
                {
                    MessageBox.Show("密码错误");
                    // Clearing the PIN makes the next SignData or GetDecryptSK call prompt again
                    // instead of reusing the rejected value.
                    pin = null;
                }
                return retObj;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA签名异常：" + e.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
            finally
            {
                if (axzSignSealAPI1 != null)
                {
                    axzSignSealAPI1.Dispose();
                }
                frm = new Form1();
                axzSignSealAPI1 = frm.axzSignSealAPI1;
            }
        }
        /// <summary>
        /// Verifies with a newly built control and digest code 1. A control result of 0 maps to "1"
        /// (valid); any other result, or an exception, maps to "0". The remaining parameters are
        /// not used.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                frm = new Form1();
                axzSignSealAPI1 = frm.axzSignSealAPI1;
                int nDigestAlg = 1;
                if (axzSignSealAPI1.VerifySignData(strCer, strOrgData, StrDs, nDigestAlg) == 0)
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
                WriteLog(CABase.LogLevel.Error, "GDSZZQCA验签异常：" + e.Message + Environment.NewLine + "GDSZZQCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
            finally
            {
                if (axzSignSealAPI1 != null)
                {
                    axzSignSealAPI1.Dispose();
                }
                frm = new Form1();
                axzSignSealAPI1 = frm.axzSignSealAPI1;
            }
        }
        /// <summary>
        /// Returns "0" without calling the control.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                return "0";
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDSZZQCA 服务器验签异常：" + e.Message + Environment.NewLine + "GDSZZQCA 错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Returns the encryption certificate cached by CertInit, or null if CertInit has not run.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return this.EncCert;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDSZZQCA 证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "GDSZZQCA 错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Encrypts the UTF-8 bytes of inData, Base64-encoded first, against a certificate from one
        /// of two sources. If a file exists at strCertPath, that PEM file supplies the certificate;
        /// otherwise the cached EncCert does. For example, "ab" becomes the bytes 0x61 0x62 and
        /// then "YWI=" before EncryptData sees it. Failures return an empty string.
        /// </summary>
        public override string GetEncryptSK(string inData, string strCertPath)
        {
            try
            {
                frm = new Form1();
                axzSignSealAPI1 = frm.axzSignSealAPI1;
                string streDataBase64;
                string encybase64;
                if (File.Exists(strCertPath))
                {
                    ShowLog("GDZQCA使用软证书加密");
                    // Strips the PEM header and footer and, in the next steps, every CR and LF,
                    // leaving the bare Base64 body as one line for EncryptData.
                    string Cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    Cert = Cert.Replace("\r", "");
                    Cert = Cert.Replace("\n", "");
                    try
                    {
                        streDataBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(inData));
                        encybase64 = axzSignSealAPI1.EncryptData(streDataBase64, Cert);
                    }
                    catch (Exception e)
                    {
                        WriteLog(CABase.LogLevel.Error, "GDZQCA证书公钥加密异常：" + e.Message + Environment.NewLine + "GDZQCA错误堆栈为：" + e.StackTrace);
                        encybase64 = "";
                    }
                }
                else
                {
                    string streBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(inData));
                    encybase64 = axzSignSealAPI1.EncryptData(streBase64, this.EncCert);
                }
                return encybase64;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA 证书公钥加密异常：" + e.Message + Environment.NewLine + "GDZQCA 错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Reverses GetEncryptSK: DecryptData is expected to return Base64, which is decoded to
        /// bytes and read back as UTF-8. Unlike most methods here, this one does not build a new
        /// form unless GetPinFromUser reaches GetDeviceNum. Invalid Base64 or any control error
        /// gives an empty string.
        /// </summary>
        public override string GetDecryptSK(string decData)
        {
            try
            {
                if (pin == null)
                {
                    GetPinFromUser();
                }

                string deData = axzSignSealAPI1.DecryptData(decData, pin);
                byte[] dataArray = Convert.FromBase64String(deData);
                return System.Text.Encoding.UTF8.GetString(dataArray);
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA 数据解密异常：" + e.Message + Environment.NewLine + "GDZQCA 错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Emits the browser-side EpCaObj methods as JavaScript text. They share page-level
        /// variables (ukey, certificates, serial, end date, issuer, tempPin), so the getter methods
        /// return data only after InitClientCertAsync or a signing call has filled them.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder ret = new StringBuilder();
            string url = "";
            if (HttpContext.Current != null)
            {
                // Builds the address of the password popup page; the id parameter is the current
                // millisecond (0 to 999). Outside an HTTP request the address stays empty.
                url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }


            ret.AppendLine("var ukey = null;var tempPin=null; var signCert = null;var encCert = null;var signVerify=null;var container = null;var isSM2Cert = null; var needSignContent = null;var subjectCN=null;var serialNumber=null; var endDate=null; var issuer=null;var signedValue=null;var imgdata=null;var tempPin=null;var certId=null;var signedValueData=null;");
            ret.AppendLine("EpCaObj.prototype.InitClientCert =function(){return true;}");



            ret.AppendLine("var ukey = null;var tempPin=null; var signCert = null;var encCert = null;var signVerify=null;var container = null;var isSM2Cert = null; var needSignContent = null;var subjectCN=null;var serialNumber=null; var endDate=null; var issuer=null;var signedValue=null;var imgdata=null;var tempPin=null;var certId=null;var signedValueData=null;");
            ret.AppendLine("EpCaObj.prototype.InitClientCert =function(){return true;}");
            // Takes the first certificate from getSignCerts, rejecting the chain when there are
            // none. It parses that certificate, caches its serial, CN, issuer, end date and
            // whether the algorithm name is SM3WithSM2, then calls callback with the object and
            // opens the ukey.
            ret.AppendLine("EpCaObj.prototype.InitClientCertAsync = function (callback) { try{var that=this; getSignCerts().then(function(ukeydata){var certs = ukeydata.certs;  if(certs.length == 0){ return Promise.reject('ukey不存在签名证书。')} var cert = certs[0];signCert = cert.signCert;encCert = cert.encCert;container = cert.container;console.log(ukeydata);ukey = ukeydata.ukey;   return parseCert(signCert).then(function(certDataArray){ var certData = certDataArray[0]; return Promise.resolve({  serialNumber: certData.serialNumber,subject: certData.SubjectDN, subjectCN: certData.SubjectCN, issuer: certData.IssuerDN, endDate: certData.notAfter,  isSM2Cert: \"SM3WithSM2\" === certData.algName }) });  callback(true);}).then(function(data){subjectCN=data.subjectCN; endDate=data.endDate;serialNumber=data.serialNumber;subjectCN=data.subjectCN; issuer=data.issuer;isSM2Cert=data.isSM2Cert; callback(true&&that); return ukey.open();});}catch(ex){ThrowEx('请确保驱动已正确安装!');callback(false);}}");
            // This getter and the ones after it copy cached values into page fields whose ids
            // start with the [PID] placeholder, and return the same values.
            ret.AppendLine("EpCaObj.prototype.SignCert = function() { try{ $$('[PID]PublicKey').value=signCert;return signCert;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            ret.AppendLine("EpCaObj.prototype.EncCert = function() { try{ $$('[PID]EPublicKey').value=encCert; return encCert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            ret.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{$$('[PID]SN').value=serialNumber;  return serialNumber;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Starts an asynchronous certificate read but returns subjectCN synchronously, so the
            // returned value is the one cached before this call; the CN field is updated once the
            // promise settles.
            ret.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ getSignCerts().then(function(ukeydata){var certs = ukeydata.certs;  if(certs.length == 0){ return Promise.reject('ukey不存在签名证书。')} var cert = certs[0];signCert = cert.signCert;encCert = cert.encCert;container = cert.container;console.log(ukeydata);ukey = ukeydata.ukey;   return parseCert(signCert).then(function(certDataArray){ var certData = certDataArray[0]; return Promise.resolve({  serialNumber: certData.serialNumber,subject: certData.SubjectDN, subjectCN: certData.SubjectCN, issuer: certData.IssuerDN, endDate: certData.notAfter,  isSM2Cert: \"SM3WithSM2\" === certData.algName }) });  callback();}).then(function(data){subjectCN=data.subjectCN; endDate=data.endDate;serialNumber=data.serialNumber;issuer=data.issuer;isSM2Cert=data.isSM2Cert;$$('[PID]CN').value=subjectCN; }); return subjectCN; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            ret.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ $$('[PID]DeviceNum').value=ukey.ukeyInfo.ukeySerialNumber; return ukey.ukeyInfo.ukeySerialNumber; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            ret.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = ''; $$('[PID]CK').value=''; return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Joins all seals as "|||n-name@@@image" and drops the leading "|||" with
            // substring(3). Two seals A and B give "1-A@@@imgA|||2-B@@@imgB"; no seals give an
            // empty string.
            ret.AppendLine("EpCaObj.prototype.QianZhangInfo = function (callback) { try{ getUkeySeals().then(function(seals){ var newSeals = ''; for(var i=0;i<seals.length;i++){var sealObj = seals[i];  imgdata = sealObj.imgdata;newSeals += \"|||\" + (i+1) + \"-\" + sealObj.sealName + \"@@@\" + sealObj.imgdata;} imgdata = newSeals.substring(3); $$('[PID]QZ').value=imgdata; callback(imgdata); });}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            ret.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ $$('[PID]YXQ').value=endDate; return endDate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // With no cached tempPin, opens the password page centred on screen and polls every
            // 800 ms until it closes, then reads the PIN. For a 1920x1080 available area this
            // gives left (1920-10-500)/2 = 705 and top (1080-30-300)/2 = 375. Either branch then
            // reloads the first certificate, opens the ukey, verifies the PIN, signs the data as
            // given, writes it to the DS field, hands it to callback and closes the ukey.
            ret.AppendLine("EpCaObj.prototype.SignDataAsync = function(OrgData, callback) { try { if (tempPin == null) { var iWidth = 500; var iHeight = 300; var iTop = (window.screen.availHeight - 30 - iHeight) / 2; var iLeft = (window.screen.availWidth - 10 - iWidth) / 2; var $windowObj = window.open('" + url + "', '弹出窗口', 'width=' + iWidth + ', height=' + iHeight + ',top=' + iTop + ',left=' + iLeft + ',toolbar=no, menubar=no, scrollbars=no, resizable=no,location=no, status=no,alwaysRaised=yes,depended=yes'); var loop = setInterval(function() { if ($windowObj != null && $windowObj.closed) { clearInterval(loop); tempPin = window.returnVaule; if (tempPin == null) { alert('请输入密码！'); } $$('[PID]OrgData').value = OrgData; getSignCerts().then(function(ukeydata) { var certs = ukeydata.certs; if (certs.length == 0) { return Promise.reject('ukey不存在签名证书。')} var cert = certs[0]; signCert = cert.signCert; encCert = cert.encCert; container = cert.container; console.log(ukeydata); ukey = ukeydata.ukey; return parseCert(signCert).then(function(certDataArray) { var certData = certDataArray[0]; return Promise.resolve({ isSM2Cert: 'SM3WithSM2' === certData.algName }) }); callback(); }).then(function(data) { isSM2Cert = data.isSM2Cert; return ukey.open(); callback(); }).then(function() { return ukey.verifypwd(tempPin); }).then(function(result) { if (!result) { return Promise.reject('密码错误。'); } var orgiBase64 = OrgData; needSignContent = orgiBase64; var signedValue = ukeySign(ukey, container, orgiBase64, isSM2Cert); return Promise.resolve(signedValue); }).then(function(signedValue) {$$('[PID]DS').value=signedValue;callback(signedValue);  return signedValue; }).then(function(data) { ukey.close(); if (data.code != 0) { return 'false'; } certId = data.certId; return true; }). catch (function(errMsg) { if (ukey != null) { ukey.close(); } alert(errMsg); }); } }, 800); }else{ $$('[PID]OrgData').value = OrgData;  getSignCerts().then(function(ukeydata) { var certs = ukeydata.certs; if (certs.length == 0) { return Promise.reject('ukey不存在签名证书。') } var cert = certs[0]; signCert = cert.signCert; encCert = cert.encCert; container = cert.container; console.log(ukeydata); ukey = ukeydata.ukey; return parseCert(signCert).then(function(certDataArray) { var certData = certDataArray[0]; return Promise.resolve({ isSM2Cert: 'SM3WithSM2' === certData.algName })   }); callback(); }).then(function(data) { isSM2Cert = data.isSM2Cert; return ukey.open(); callback(); }).then(function() { return ukey.verifypwd(tempPin); }).then(function(result) { if (!result) { return Promise.reject('密码错误。'); } var orgiBase64 = OrgData; needSignContent = orgiBase64; var signedValue = ukeySign(ukey, container, orgiBase64, isSM2Cert); return Promise.resolve(signedValue); }).then(function(signedValue) { $$('[PID]DS').value = signedValue; callback(signedValue); $$('[PID]DS').value = signedValue; return signedValue; }).then(function(data) { ukey.close(); if (data.code != 0) { return 'false'; } certId = data.certId; return true; }). catch(function(errMsg) {  if (ukey != null) {ukey.close();  } alert(errMsg);});}} catch(ex) { ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            ret.AppendLine("EpCaObj.prototype.VerifyDataAsync = function (OrgData, SingCerInfo, SinInfo,callback){try{callback(true) ; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Rejects empty text, Base64-encodes the text with the Base64 helper, then encrypts
            // with the cached or newly entered PIN; errors are shown with alert.
            ret.AppendLine("EpCaObj.prototype.EncryptAsync = function(OrgData, callback) {try {if (tempPin == null) {var iWidth = 500;  var iHeight = 300;var iTop = (window.screen.availHeight - 30 - iHeight) / 2; var iLeft = (window.screen.availWidth - 10 - iWidth) / 2;  var $windowObj = window.open('" + url + "', '弹出窗口', 'width=' + iWidth + ', height=' + iHeight + ',top=' + iTop + ',left=' + iLeft + ',toolbar=no, menubar=no, scrollbars=no, resizable=no,location=no, status=no,alwaysRaised=yes,depended=yes'); var loop = setInterval(function() { if ($windowObj != null && $windowObj.closed) { clearInterval(loop);  tempPin = window.returnVaule; if (tempPin == null) {  alert('请输入密码！'); } else {if (OrgData == \"\") { alert('原文内容不能为空'); return;  }var base64 = new Base64(); OrgData = base64.encode(OrgData); encrypt(tempPin, OrgData).then(function(encData) {callback(encData);}). catch(function(errMsg) {  alert(errMsg); });}  }  }, 800);}else{if (OrgData == \"\") { alert('原文内容不能为空');return; }var base64 = new Base64(); OrgData = base64.encode(OrgData);encrypt(tempPin, OrgData).then(function(encData) { callback(encData);}).catch(function(errMsg) { alert(errMsg); });} } catch(ex) {ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // A string input is decrypted and Base64-decoded into one result. An array input is
            // handed to DecryptAsyncEX after resetting the global arr, and callback receives the
            // collected result array.
            ret.AppendLine("EpCaObj.prototype.DecryptAsync = function(JiaMiData, callback) { try { if (tempPin == null) { var iWidth = 500; var iHeight = 300; var iTop = (window.screen.availHeight - 30 - iHeight) / 2; var iLeft = (window.screen.availWidth - 10 - iWidth) / 2; var $windowObj = window.open('" + url + "', '弹出窗口', 'width=' + iWidth + ', height=' + iHeight + ',top=' + iTop + ',left=' + iLeft + ',toolbar=no, menubar=no, scrollbars=no, resizable=no,location=no,status=no,alwaysRaised=yes,depended=yes'); var loop = setInterval(function() { if ($windowObj != null && $windowObj.closed) { clearInterval(loop); tempPin = window.returnVaule; if (tempPin == null) { alert('请输入密码！'); } else { if (JiaMiData == '') { alert('密文内容不能为空'); return; } if (typeof JiaMiData == \"string\") { decrypt(tempPin, JiaMiData).then(function(ywBase64) { var base64 = new Base64(); callback(base64.decode(ywBase64))  }).catch (function(errMsg) { alert(errMsg); }); }if (JiaMiData instanceof Array) { arr = []; DecryptAsyncEX(0, JiaMiData.length, JiaMiData, function(retarr) { callback(retarr)}); } } } }, 800);  }else { if (typeof JiaMiData == \"string\") { decrypt(tempPin, JiaMiData).then(function(ywBase64) { var base64 = new Base64(); callback(base64.decode(ywBase64)) }).catch(function(errMsg) { alert(errMsg); }); } if (JiaMiData instanceof Array) { arr = []; DecryptAsyncEX(0, JiaMiData.length, JiaMiData, function(retarr) { callback(retarr) }); } }  } catch (ex) { ThrowEx('解密过程出现异常，可能的原因：' + ex.description);}}");
            // Decrypts array elements one at a time by recursing only after each promise resolves,
            // which keeps results in input order. Each element's encryed field becomes {org,
            // result}, where result is true when the decrypted Base64 is non-empty. A rejection
            // stops the chain, and callback is then never called.
            ret.AppendLine("function DecryptAsyncEX(index,max,JiaMiData, callback) {  try {  var rtnDec = false; if (index < max) { decrypt(tempPin, JiaMiData[index].encryed).then(function(ywBase64) { var base64 = new Base64(); if(ywBase64!='')rtnDec =true;var decryptobject = { org: base64.decode(ywBase64),result: rtnDec };arr.push(decryptobject);DecryptAsyncEX(index+1,max,JiaMiData,callback)}).catch(function(errMsg){alert(errMsg);});}else {callback(arr);}}catch (e) {ThrowEx('数据解密出现异常，请检查锁是否插好!');}}");
            ret.AppendLine("EpCaObj.prototype.Bfjg = function () { try{  return issuer; }catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Verifies pwd against the first certificate's ukey; on success caches it as tempPin,
            // so signing, encryption and decryption skip the popup, and reports '1', otherwise
            // '0'.
            ret.AppendLine("EpCaObj.prototype.CheckPinAsync = function (pwd,callback) { try{ ukeydata=null;getSignCerts().then(function(ukeydata) {var certs = ukeydata.certs; if (certs.length == 0) { return Promise.reject('ukey不存在签名证书。')}  var cert = certs[0];  signCert = cert.signCert; encCert = cert.encCert; container = cert.container; console.log(ukeydata); ukey = ukeydata.ukey;  }).then(function(data) { return ukey.open(); }).then(function() { return ukey.verifypwd(pwd); }).then(function(result) {if (!result) { callback('0'); } else {tempPin= pwd; callback('1'); } });  }catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");


            return ret;


        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder ret = new StringBuilder();
            return ret;
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Returns the script tags for the helper libraries under JavaScript/zq that the emitted
        /// EpCaObj code calls. It reads HttpContext.Current directly, so it must run during a
        /// request.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            string applicationPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            script.AppendLine("<script type=\"text/javascript\" src=\"" + applicationPath + "JavaScript/zq/axios.js\"></script>");
            script.AppendLine("<script type=\"text/javascript\" src=\"" + applicationPath + "JavaScript/zq/ukey.js\"></script>");
            script.AppendLine("<script type=\"text/javascript\" src=\"" + applicationPath + "JavaScript/zq/ukey-utils.js\"></script>");
            script.AppendLine("<script type=\"text/javascript\" src=\"" + applicationPath + "JavaScript/zq/base64.js\"></script>");
            script.AppendLine("<script type=\"text/javascript\" src=\"" + applicationPath + "JavaScript/zq/iSealSignPlugin.js\"></script>");
            script.AppendLine("<script type=\"text/javascript\" src=\"" + applicationPath + "JavaScript/zq/promise.min.js\"></script>");
            script.AppendLine("<script type=\"text/javascript\" src=\"" + applicationPath + "JavaScript/zq/crypto-js.js\"></script>");
            return script;
        }
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Verifies strPwd against the current device with a freshly built control. On success the
        /// value is cached as the PIN, so later signing and decryption do not prompt; on failure a
        /// message is shown and the cache is cleared.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                frm = new Form1();
                axzSignSealAPI1 = frm.axzSignSealAPI1;
                strDevNum = axzSignSealAPI1.GetUKeyList();
                if (axzSignSealAPI1.VerifyPIN(strDevNum, strPwd))
                {
                    this.pin = strPwd;
                    return 1;
                }
                MessageBox.Show("密码错误！");
                pin = null;
                return 0;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA pin码校验异常：" + e.Message + Environment.NewLine + "GDZQCA pin码错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Also refreshes the control and strDevNum as a side effect, which matters to GetDecryptSK
        /// when it is reached through GetPinFromUser.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                frm = new Form1();
                axzSignSealAPI1 = frm.axzSignSealAPI1;
                strDevNum = axzSignSealAPI1.GetUKeyList();
                return strDevNum;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "GDZQCA 硬件介质号异常：" + e.Message + Environment.NewLine + "GDZQCA 硬件介质号错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }
        public override bool NeedRootCheck()
        {
            return false;
        }
        public static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";
        /// <summary>
        /// Opens the subkey with write access and returns the named value as text. A missing subkey
        /// gives an empty string. A missing value makes GetValue return null, and the resulting
        /// ToString exception is swallowed, so it also gives an empty string.
        /// </summary>
        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string possibleVal = "";
            RegistryKey rkSoft = root.OpenSubKey(subkey, true);
            if (rkSoft != null)
            {
                try
                {
                    possibleVal = rkSoft.GetValue(name).ToString();
                }
                catch (Exception)
                {

                }
            }
            return possibleVal;
        }
        /// <summary>
        /// Resolves the PIN in order: the cached field, then a stored registry value for the
        /// current device, then a password dialog. The result is stored in the pin field, which is
        /// what SignData and GetDecryptSK actually use. Any exception returns an empty string and
        /// leaves the field as it was.
        /// </summary>
        public string GetPinFromUser()
        {
            try
            {
                if (pin == "" || pin == null)
                {
                    // The registry lookup is attempted only when the detection tool executable
                    // exists; otherwise the dialog is shown directly.
                    if (File.Exists(DetectionToolPath))
                    {
                        string deviceNum = GetDeviceNum();
                        if (deviceNum == null)
                        {
                            return "";
                        }
                        string curPin5 = "";
                        curPin5 = GetUserPin(deviceNum);
                        if (!string.IsNullOrEmpty(curPin5))
                        {
                            pin = curPin5;
                            return pin;
                        }
                    }
                    // The dialog result is cached even when it is empty; an empty pin still passes
                    // the null checks in the callers, but the next GetPinFromUser call prompts
                    // again because it treats "" as missing.
                    frmPassWord frmPassWord1 = new frmPassWord();
                    frmPassWord1.ShowDialog();
                    pin = frmPassWord1.passText;
                }
                return pin;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Looks up a value named after the device number under the current user's key. If one is
        /// found, it is passed to ComFunction.Decrypt3DES with a second argument made of exactly
        /// eight characters of the device number. "AB12" gives "AB120000", and "1234567890" gives
        /// "12345678". Lookup or decryption errors give an empty string.
        /// </summary>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                string str1 = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (str1 != "")
                {
                    return ComFunction.Decrypt3DES(str1, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns a fixed sample of three entries, holding original data, a certificate and a
        /// signature value, all as Base64 text.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>() 
            {
                {"数据原文", "MQ=="},
                {"数据公钥", "MIIE0jCCBDugAwIBAgIIJCY8QMN5TaYwDQYJKoZIhvcNAQEFBQAwezELMAkGA1UEBhMCQ04xEjAQBgNVBAgTCUd1YW5nZG9uZzERMA8GA1UEBxMIU2hlbnpoZW4xJzAlBgNVBAoTHlNoZW5aaGVuIENlcnRpZmljYXRlIEF1dGhvcml0eTENMAsGA1UECxMEc3pjYTENMAsGA1UEAxMEU1pDQTAeFw0xNTA0MDkwNjU1MDNaFw0xNjA0MDgwNjU1MDNaMIGHMQswCQYDVQQGEwJDTjESMBAGA1UECAwJ6LS15bee55yBMRIwEAYDVQQHDAnotLXpmLPluIIxHzAdBgNVBAoMFua1i+aVsOeUqOaKleagh+WNleS9jUMxCzAJBgNVBAsTAlRSMREwDwYDVQQLEwg2MTAxMTItMjEPMA0GA1UEAwwG5byg5LqUMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDMlLpTJZQ1+s/yY+a5B99M5qtT+2EnlBCFnRcTbSkjiknuj0aVqRMueoyA+9hhKmgo5gG+X0c7VHMME+YHkh+AAZzTT6T/vYH/t1XahrMjVfUG8YWjjp/59h5wzVDu8doZbitsCAXRO8kGSv3Nxz+IgD9EdK59kMV3vmelUvkzawIDAQABo4ICUDCCAkwwFgYIKlYLB4PM6gwECgwINjEwMTEyLTIwFAYIKlYLB4PM6gUECAwGR0FKSlpYMCYGCCpWCweDzOoEBBoMGE1qSXdNVEExTVRrMk9EQTNNak00TmpJeTAPBggqVgsHg8zqAwQDDAFSMA8GCCpWCweDzOoCBAMMAVAwCwYDVR0PBAQDAgbAMCAGA1UdDgEB/wQWBBQfnZAYtrxkha6i9q9moP7pywvqnDAiBgNVHSMBAf8EGDAWgBSlBTtINmJynpU8CEr2Qafw4Os+0jCB1QYDVR0gBIHNMIHKMDIGBFUdIAAwKjAoBggrBgEFBQcCARYcaHR0cDovLzE5Mi4xNjguOS4xNDkvY3BzLmh0bTBJBgpggRyCUwEBAQIBMDswOQYIKwYBBQUHAgEWLWh0dHA6Ly93d3cuc3pjYS5jb20uY24vZG93bmZpbGUvY3BzL3lnY3BzLnBkZjBJBgpggRyCUwEBAgIBMDswOQYIKwYBBQUHAgEWLWh0dHA6Ly93d3cuc3pjYS5jb20uY24vZG93bmZpbGUvY3BzL3lnY3BzLnBkZjCBpgYDVR0fBIGeMIGbMHGgb6BthmtsZGFwOi8vc3pjYS5keW5kbnMub3JnL2NuPWNybDkzLE9VPUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDAmoCSgIoYgaHR0cDovL3N6Y2EuZHluZG5zLm9yZy9jcmw5My5jcmwwDQYJKoZIhvcNAQEFBQADgYEAD2IO1nd/1UYc19VGOXnljjupBOm+Z5ejk//JFnxUH1ZaIP700k//J6NbNKdPCk5ReQfq3uNhsL4k/97eMB/91UeReYEz6HCeFPZ3E69XSC1Lwq6YWMfzeETc5uFAETqlc7oGoZoaP3AKuRaGgMjjzzQigDvbosEDvKpBtLn6KhQ="},
                {"数据签名值", "MIIGPAYJKoZIhvcNAQcCoIIGLTCCBikCAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCBNYwggTSMIIEO6ADAgECAggkJjxAw3lNpjANBgkqhkiG9w0BAQUFADB7MQswCQYDVQQGEwJDTjESMBAGA1UECBMJR3Vhbmdkb25nMREwDwYDVQQHEwhTaGVuemhlbjEnMCUGA1UEChMeU2hlblpoZW4gQ2VydGlmaWNhdGUgQXV0aG9yaXR5MQ0wCwYDVQQLEwRzemNhMQ0wCwYDVQQDEwRTWkNBMB4XDTE1MDQwOTA2NTUwM1oXDTE2MDQwODA2NTUwM1owgYcxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnotLXlt57nnIExEjAQBgNVBAcMCei0temYs+W4gjEfMB0GA1UECgwW5rWL5pWw55So5oqV5qCH5Y2V5L2NQzELMAkGA1UECxMCVFIxETAPBgNVBAsTCDYxMDExMi0yMQ8wDQYDVQQDDAblvKDkupQwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAMyUulMllDX6z/Jj5rkH30zmq1P7YSeUEIWdFxNtKSOKSe6PRpWpEy56jID72GEqaCjmAb5fRztUcwwT5geSH4ABnNNPpP+9gf+3VdqGsyNV9QbxhaOOn/n2HnDNUO7x2hluK2wIBdE7yQZK/c3HP4iAP0R0rn2QxXe+Z6VS+TNrAgMBAAGjggJQMIICTDAWBggqVgsHg8zqDAQKDAg2MTAxMTItMjAUBggqVgsHg8zqBQQIDAZHQUpKWlgwJgYIKlYLB4PM6gQEGgwYTWpJd01UQTFNVGsyT0RBM01qTTROakl5MA8GCCpWCweDzOoDBAMMAVIwDwYIKlYLB4PM6gIEAwwBUDALBgNVHQ8EBAMCBsAwIAYDVR0OAQH/BBYEFB+dkBi2vGSFrqL2r2ag/unLC+qcMCIGA1UdIwEB/wQYMBaAFKUFO0g2YnKelTwISvZBp/Dg6z7SMIHVBgNVHSAEgc0wgcowMgYEVR0gADAqMCgGCCsGAQUFBwIBFhxodHRwOi8vMTkyLjE2OC45LjE0OS9jcHMuaHRtMEkGCmCBHIJTAQEBAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMEkGCmCBHIJTAQECAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMIGmBgNVHR8EgZ4wgZswcaBvoG2Ga2xkYXA6Ly9zemNhLmR5bmRucy5vcmcvY249Y3JsOTMsT1U9Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MCagJKAihiBodHRwOi8vc3pjYS5keW5kbnMub3JnL2NybDkzLmNybDANBgkqhkiG9w0BAQUFAAOBgQAPYg7Wd3/VRhzX1UY5eeWOO6kE6b5nl6OT/8kWfFQfVlog/vTST/8no1s0p08KTlF5B+re42GwviT/3t4wH/3VR5F5gTPocJ4U9ncTr1dILUvCrphYx/N4RNzm4UAROqVzugahmho/cAq5FoaAyOPPNCKAO9uiwQO8qkG0ufoqFDGCAS4wggEqAgEBMIGHMHsxCzAJBgNVBAYTAkNOMRIwEAYDVQQIEwlHdWFuZ2RvbmcxETAPBgNVBAcTCFNoZW56aGVuMScwJQYDVQQKEx5TaGVuWmhlbiBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAsTBHN6Y2ExDTALBgNVBAMTBFNaQ0ECCCQmPEDDeU2mMAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYAaZ3glEnc2BDtKejzw6QZKZGHeNe7MePub/EUxXIINp/KUg/l5nHpzHNJLuGyB3VHgILkaQOBOQlnHZSKkfZbAkmUZWnFnfRe5q/HLWkVjRF/DAJU1VnriZ5U5bNEUuChnhxjgUaxBfhptBslcicvvXlp8De98LQm54Mi0Dt801A=="},
                };
            return dic;
        }
    }
}
