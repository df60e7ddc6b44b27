/*
 * Adapts a certificate driver to the CommonCA contract: most server-side members return fixed
 * values, and the certificate work runs in the browser. EpClientJS emits a script that first finds
 * a local HTTPS service on the loopback address. The script then posts encode64-wrapped XML
 * requests to that service to enumerate certificates, read their details, sign and verify. It
 * caches the signing and encryption certificates in script globals, and EpClientJS4JS emits the
 * library script tags loaded alongside. On the server, DataVerify passes the data, certificate and
 * signature to DataVerifyOnServer. That method checks the signature through a lazily created
 * certificate collection, and DataVerify reports its answer in inverted form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Web;
using System.Configuration;
namespace NorvoBex.DORROVIK
{
    /// <summary>
    /// 陕西住房公积金证书驱动
    /// </summary>
    class DORROVIKImp : CommonCA
    {
        #region "陕西住房公积金"
        /// <summary>
        /// Created on the first DataVerifyOnServer call and kept for every later one, so each
        /// verification parses its certificate through the same collection.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass CertificateCollectionX;
        private CertificateLib.CertificateXClass SignCer;
        /// <summary>
        /// GetProgID hands out this same array instance, so an entry changed by one caller is seen
        /// by every later caller.
        /// </summary>
        string[] ProgIDS = { "", "" };
        public override int CAType()
        {
            return 355;
        }
        public override string GetIssuer()
        {
            return "";
        }
        /// <summary>
        /// Accepts any CAType and reports 1; 0 is returned only if an exception is thrown, after
        /// its message and stack trace are logged.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK驱动初始化异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                return 0;
            }

        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override void CAClose()
        {
        }


        public bool InitSignCer()
        {
            return true;
        }

        public bool InitEncCer()
        {
            return true;
        }

        /// <summary>
        /// Reports 1 for any CertType and certificate strings; the certificates themselves are
        /// loaded in the browser by InitSignCer and InitEncCer from EpClientJS.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK证书初始化异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Returns an empty string; in the browser the serial number is read by ClientSignCertSN
        /// from the serialnumber element of the certificate detail.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK证书获取序列号异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns an empty string; the generated script's ClientSignCertCN reads friendlyname from
        /// the certificate detail in the browser.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK证书获取单位名称异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns an empty string; CertYouXiaoQi in the generated script reads notaftersystemtime
        /// from the signing certificate detail.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK证书获取证书有效期异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns an empty string for any WhichDN; the issuer is read in the browser by Bfjg.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertSubject()
        {
            return "";
        }

        public override string GetCertConext()
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns an empty string for any strData and nDigest; page signatures are produced by the
        /// browser's SignData, which posts the data and signing certificate to the local service.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK签名异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }



        /// <summary>
        /// Only strOrgData, strCer and StrDs reach the check. DataVerifyOnServer catches its own
        /// exceptions and answers "1", which this method turns into "0"; this catch handles
        /// anything thrown outside that call.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // DataVerifyOnServer answers "0" for a good signature; DataVerify answers "1".
                return DataVerifyOnServer(strOrgData, strCer, StrDs) == "0" ? "1" : "0";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK验签异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// rtn starts as "1" and becomes "0" only when PKCS1Verify on the certificate parsed from
        /// Cer yields 0 for Ds over OrgDate; any other result leaves "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                var rtn = "1";
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                // The direct cast throws InvalidCastException if the collection returns another
                // type, and that lands in the catch below as "1".
                CertificateLib.CertificateXClass verifyCer = (CertificateLib.CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                // The result is compared through ToString, so the test is on its text form "0"
                // whatever numeric type PKCS1Verify returns.
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0") rtn = "0";
                return rtn;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK服务器验签异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                // Errors, such as an unparsable certificate, give "1", the same answer as a
                // signature that does not verify.
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns an empty string; the encryption certificate is obtained in the browser
                // by EncCert.
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                return "";
            }
        }



        /// <summary>
        /// 证书公钥加密
        /// </summary>
        /// <param name="strData">加密数据</param>
        /// <param name="strCertPath">空</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                // Returns an empty string whatever strData and strCertPath hold.
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK证书公钥加密异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Returns an empty string whatever strData holds.
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DORROVIK数据解密异常：" + e.Message + Environment.NewLine + "DORROVIK错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 执行JS获取必须内容
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Each AppendLine adds one complete JavaScript statement or function, so the result
            // can be emitted as a single script; the EpCaObj.prototype lines at the end need
            // EpCaObj to exist before this script runs.
            StringBuilder sb = new StringBuilder();

            //客户端操作
            var szKeyCode = ConfigurationManager.AppSettings["SCLicenseKey"];
            // 是否为空：
            bool is_szKeyCode_null = string.IsNullOrEmpty(szKeyCode);
            // Script-wide state: XS_CheckService sets LocalServiceUrl, and every request function
            // returns early while it is null. SignCer and EncCer hold certificates from
            // getCertificate, the two Detail variables cache certificate details, and SUCCESS_CODE
            // '0' is the errorcode every response handler compares against.
            sb.AppendLine("var SignCer=null; var EncCer=null;var LocalServiceUrl=null; var SUCCESS_CODE = '0';var SignCerDetail=null;var EncCerDetail=null;let qs = Qs;");
            // load sends operatortype 1 with CF_KeyUsage and the module named in
            // providermodulename, using empty subject, issuer and PIN filters. It only logs the
            // count returned in data and returns nothing; InitSignCer and InitEncCer call it
            // immediately before getCertificate.
            sb.AppendLine("function load(CF_KeyUsage) {" +
                "if (LocalServiceUrl == null){console.log('本地服务异常');return ;} " +
                "let reqinfo = '<reqinfo><operatortype>1</operatortype>" +
                "<cf_keyusage>' + CF_KeyUsage + '</cf_keyusage>" +
                "<cf_subject_contains></cf_subject_contains>" +
                "<cf_issuer_contains></cf_issuer_contains>" +
                "<cryptointerface>1</cryptointerface>" +
                "<providermodulename>SKF_APP_XS.dll</providermodulename>" +
                "<userpin></userpin></reqinfo>';" +
                "let callback = function(respXml) {" +
                "respXml = decode64(respXml);" +
                "if ('' == respXml){console.log('响应为空');return;}" +
                "let xmlStrDoc = parseXml(respXml); " +
                "let errorcode = $(xmlStrDoc).find('errorcode').text();" +
                "if (SUCCESS_CODE == errorcode){" +
                "let data =$(xmlStrDoc).find('data').text();" +
                "console.log('加载成功。枚举到' + data + '张证书'); "+
                "}else{" +
                "console.log('加载失败。错误码：' + errorcode);return ;" +
                "}" +
                "};" +
                "EXE_PostData(reqinfo, callback);" +
                "}");
            // getCertificate always requests certindex 0. Because EXE_PostData is synchronous, the
            // callback's return value becomes this function's result: the data text, or '' on a
            // non-zero errorcode.
            sb.AppendLine("function getCertificate() {" +
                "if (LocalServiceUrl == null){console.log('本地服务异常');return '';}" +
                "let reqinfo = '<reqinfo><operatortype>3</operatortype><certindex>0</certindex></reqinfo>';" +
                "let callback = function(respXml) {" +
                "respXml = decode64(respXml);" +
                "xmlStrDoc = parseXml(respXml);" +
                "let errorcode = $(xmlStrDoc).find('errorcode').text();" +
                "if (SUCCESS_CODE == errorcode){" +
                "let certificate = $(xmlStrDoc).find('data').text(); " + 
                " return certificate;"+
                "}else{" +
                "console.log('获取证书失败。错误码：' + errorcode);return '';" +
                "}" +
                "};" +
               "let data= EXE_PostData(reqinfo, callback);" +
               "return data;" +
                "}");
            // The detail is decoded twice, once as the whole response as in every handler and
            // again for the data field, so the caller receives XML text. An empty Cer returns ''
            // without a request.
            sb.AppendLine("function getCertificateDetail(Cer) {" +
                "if (LocalServiceUrl == null){ console.log('本地服务异常');return '';}" +
                "let certificate = Cer;" +
                "if (certificate == null || certificate == ''){" +
                "console.log('证书不能为空');return '';" +
                "}" +
                "let reqinfo = '<reqinfo><operatortype>5</operatortype><cert>' + certificate + '</cert></reqinfo>';" +
                "let callback = function(respXml) {" +
                "respXml = decode64(respXml);" +
                "let xmlStrDoc = parseXml(respXml);" +
                "let errorcode = $(xmlStrDoc).find('errorcode').text();" +
                "if (SUCCESS_CODE == errorcode){" +
                "let certificateDetailBase64 = $(xmlStrDoc).find('data').text();" +
                "return  decode64(certificateDetailBase64);" +
                "}else{" +
                "console.log('获取证书详情失败。错误码：' + errorcode);return '';" +
                "}" +
                "};" +
                "let data=  EXE_PostData(reqinfo, callback);return data;" +
                "}");
            // plain and signCert are spliced into the request text as they are, between the
            // srcdata and cert tags. A missing plain or certificate returns '' without contacting
            // the service, and a failed errorcode also gives ''.
            sb.AppendLine("function PKCS1String(plain,signCert) {" +
                "if (LocalServiceUrl == null){alert('本地服务异常');return;}" +
                "if (plain == null || plain == ''){console.log('签名原文不能为空');return '';}" +
                "if (signCert == null || signCert ==''){console.log('签名证书不能为空');return '';}" +
                "let reqinfo = '<reqinfo><operatortype>6</operatortype><srcdata>' + plain + '</srcdata><cert>' + signCert + '</cert></reqinfo>';" +
                "let callback = function(respXml) {" +
                "respXml = decode64(respXml);" +
                "let xmlStrDoc = parseXml(respXml);" +
                "let errorcode = $(xmlStrDoc).find('errorcode').text();" +
                "if (SUCCESS_CODE == errorcode){" +
                "let signdata = $(xmlStrDoc).find('data').text();" +
                "return signdata;" +
                "}else{" +
                "console.log('签名失败。错误码：' + errorcode);return '';" +
                "}" +
                "};" +
                "let data=EXE_PostData(reqinfo, callback); return data;" +
                "}");
            // Answers true only for errorcode '0', and false for any other code or an empty
            // signdata. An empty certificate returns undefined, and a failed request returns the
            // '' that EXE_PostData starts with.
            sb.AppendLine("function PKCS1Verify(plain,signdata,signcert) {" +
                "if (LocalServiceUrl == null){console.log('本地服务异常');return false;}" +
                "if (signcert == null || signcert == ''){console.log('签名证书不能为空');return;}" +
                "if (signdata == null || signdata == ''){console.log('签名值不能为空');return false;}" +
                "let reqinfo = '<reqinfo><operatortype>7</operatortype>" +
                "<srcdata>' + plain + '</srcdata>" +
                "<signdata>' + signdata + '</signdata>"  + 
                "<cert>' + signcert + '</cert></reqinfo>';" +
                "let callback = function(respXml) {" +
                "respXml = decode64(respXml);" +
                "let xmlStrDoc = parseXml(respXml);" +
                "let errorcode = $(xmlStrDoc).find('errorcode').text();" +
                "if (SUCCESS_CODE == errorcode){" +
                "console.log('签名有效');return true;" +
                "}else{" +
                "console.log('签名无效。错误码：' + errorcode);return false;" +
                "}" +
                "};" +
                "let data=EXE_PostData(reqinfo, callback);" +
                "return data;" +
                "}");
            // Queries the device identifier with operatortype 11 and returns the data text, or ''
            // on a non-zero errorcode; it alerts rather than logs when no local service was found.
            sb.AppendLine("function GetUsbkeyNum() { if (LocalServiceUrl == null) { alert('本地服务异常'); return; } let reqinfo = '<reqinfo><operatortype>11</operatortype></reqinfo>'; let callback = function(respXml) { respXml = decode64(respXml);" +
                "let xmlStrDoc = parseXml(respXml); let errorcode = $(xmlStrDoc).find('errorcode').text(); if (SUCCESS_CODE == errorcode) { let usbkeynum = $(xmlStrDoc).find('data').text();return usbkeynum;" + 
                "} else { console.log('获取失败。错误码：' + errorcode); return '';}};let data=EXE_PostData(reqinfo, callback); return data;}");
            // Every request is encoded with encode64 and sent as the form field params to
            // LocalServiceUrl + '/xscertificate_ls'. async: false makes $.ajax finish before
            // returning, so data already holds the callback's result; an asynchronous call would
            // return '' before success ran. On an HTTP error the error is only logged and '' is
            // returned.
            sb.AppendLine("function EXE_PostData(reqinfo, callback) {" +
                "let data='';" +
                "reqinfo = encode64(reqinfo);" +
                "let params = {\"params\": reqinfo};" +
                "$.ajax({" +
                "async: false, " +
                "type: 'Post'," +
                "url: LocalServiceUrl + '/xscertificate_ls'," +
                "data: qs.stringify(params)," +
                "contentType: 'application/x-www-form-urlencoded'," +
                "dataType: 'text'," +
                "success: function(response) {" +
                "console.log(response);" +
                "data= callback(response); " +
                "},error: function(err) {" +
                "console.log(err);" +
                "}" +
                "}); return data;}");
            // Synchronous GET with a 3000 ms timeout; returns the response text, or null on error
            // or timeout, which XS_CheckService treats as no service on that port.
            sb.AppendLine("function EXE_GetData(serverUrl)" +
                "{var result = null;" +
                "$.ajax({" +
                "type: 'GET'," +
                "url: serverUrl," +
                "timeout: 3000," +
                "dataType: 'text'," +
                "async: false," +
                "success: function(resp) " +
                "{result = resp;}," +
                "error: function(e) {" +
                "console.log(e);}" +
                "});return result}");
            sb.AppendLine("function XS_CheckService(){let baseUrl='https://127.0.0.1:2251';let data=EXE_GetData(baseUrl+'/helloservice');if(data=='helloxs'){LocalServiceUrl=baseUrl;console.log('本地服务正常');return true;}else{baseUrl='https://127.0.0.1:3353';data=EXE_GetData(baseUrl+'/helloservice');if(data=='helloxs'){LocalServiceUrl=baseUrl;console.log('本地服务正常');return true;}else{baseUrl='https://127.0.0.1:4478';data=EXE_GetData(baseUrl+'/helloservice');if(data=='helloxs'){LocalServiceUrl=baseUrl;console.log('本地服务正常');return true;}else{baseUrl='https://127.0.0.1:5581';data=EXE_GetData(baseUrl+'/helloservice');if(data=='helloxs'){LocalServiceUrl=baseUrl;console.log('本地服务正常');return true;}else{baseUrl='https://127.0.0.1:5997';data=EXE_GetData(baseUrl+'/helloservice');if(data=='helloxs'){LocalServiceUrl=baseUrl;console.log('本地服务正常');return true;}else{console.log('检测本地服务失败。请检查控件包是否安装');return false;}}}}}}");
            // Loads the signing certificate with load(32) followed by getCertificate, then fetches
            // its detail. The regex removes each stretch from a tag made only of digits, slashes
            // and dots to the next such tag, e.g. '<1.2>x</1.2>'. XML element names cannot start
            // with a digit, so removing these pairs keeps them from breaking parseXml. InitEncCer
            // on the next line does the same with load(16) for the encryption certificate.
            sb.AppendLine("function InitSignCer(){load(32);SignCer=getCertificate();let detail=getCertificateDetail(SignCer); var reger=new RegExp('<[\\\\d/.]*?>[\\\\s\\\\S]*?<[\\\\d/.]*?>','gm'); SignCerDetail = detail.replace(reger, '');}");
            sb.AppendLine("function InitEncCer(){load(16);EncCer=getCertificate();let detail=getCertificateDetail(EncCer); var reger=new RegExp('<[\\\\d/.]*?>[\\\\s\\\\S]*?<[\\\\d/.]*?>','gm'); EncCerDetail = detail.replace(reger, '');}");
            // Uses DOMParser where the browser has it and falls back to the ActiveX
            // Microsoft.XMLDOM object otherwise; callers search either result with jQuery find.
            sb.AppendLine("function parseXml(xmlString) {let xmlStrDoc = null;if (window.DOMParser){ parser = new DOMParser();xmlStrDoc = parser.parseFromString(xmlString, 'text/xml');}else{ xmlStrDoc = new ActiveXObject('Microsoft.XMLDOM');xmlStrDoc.async = 'false';xmlStrDoc.loadXML(xmlString);}return xmlStrDoc;}");
            // Must succeed before the other EpCaObj methods do anything, because it is what sets
            // LocalServiceUrl; it returns false when no port answered and turns an exception into
            // ThrowEx.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ if(XS_CheckService()){ return true;} return false; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Calls InitSignCer only while SignCerDetail is still empty, so the device is read
            // once per page and later calls reuse the cached detail; the value is also written
            // into the page field '[PID]SN'.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if(!SignCerDetail){InitSignCer();} let xmlStrDoc = parseXml(SignCerDetail);var rtn = $(xmlStrDoc).find('serialnumber').text();$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The replace drops a trailing '(digits)' and an optional '_digits' after it, keeping
            // what came before: 'Name(123)_1' becomes 'Name', while a name without parenthesised
            // digits is left unchanged.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(!SignCerDetail){InitSignCer();} let xmlStrDoc = parseXml(SignCerDetail);var rtn = $(xmlStrDoc).find('friendlyname').text(); rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // SignCer is cached like the detail, so a certificate changed on the device after the
            // first call is not picked up until the page reloads.
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(!SignCer){InitSignCer();} var rtn = SignCer;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{if(!EncCer){InitEncCer();} var rtn = EncCer; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Unlike the certificate readers, this asks the service again on every call.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = GetUsbkeyNum(); $$('[PID]DeviceNum').value=rtn;return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // The original text is written to '[PID]OrgData' before signing and the signature to
            // '[PID]DS' after, so a failed signature leaves '' in DS beside the original.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; if(!SignCer){InitSignCer();} var rtn = PKCS1String(OrgData,SignCer);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Arguments are reordered for PKCS1Verify: SinInfo is the signature and SingCerInfo
            // the certificate. An empty certificate or signature returns false without a request.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return PKCS1Verify(OrgData,SinInfo,SingCerInfo); }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Reads certsubjectkeyid from the encryption certificate detail, not the signing one,
            // loading it through InitEncCer when needed.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ if(!EncCerDetail){InitEncCer();} let xmlStrDoc = parseXml(EncCerDetail);var rtn = $(xmlStrDoc).find('certsubjectkeyid').text(); $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Returns the issuer from the signing certificate detail without writing it to any
            // page field.
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(!SignCerDetail){InitSignCer();} let xmlStrDoc = parseXml(SignCerDetail);var rtn = $(xmlStrDoc).find('issuer').text(); return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ if(!SignCerDetail){InitSignCer();} let xmlStrDoc = parseXml(SignCerDetail);var rtn = $(xmlStrDoc).find('notaftersystemtime').text(); $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Always writes and returns an empty string, whatever xh is.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn ='';$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            return sb;
        }

        /// <summary>
        /// 执行JS获取必须内容-专用于++
        /// 注意，必须在JS内重命名Ep_CA 和 EpCaObj
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Returns an empty builder, so nothing extra is emitted for this driver.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// 获取最终的JS引用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // ApplicationPath is trimmed and given one slash, so '/' stays '/' and '/app' becomes
            // '/app/', with no double slash before 'JavaScript/'.
            var path = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/"; //应用程序路径

            StringBuilder sb = new StringBuilder();
            // The tags are emitted in this order, with jQuery before qs.js and base64.js. The
            // EpClientJS functions call $, Qs, encode64 and decode64, which must be defined by the
            // time they run.
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/axios.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/polyfill.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/jquery-3.1.1.min.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/qs.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/base64.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/xml2json.min.js\"></script>");
            return sb;
        }
        /// <summary>
        /// 证书驱动产生的AXD的名称
        /// </summary>
        /// <returns>axd对应的文件名称</returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 证书类型 用于Web传参数
        /// </summary>
        /// <returns>“2”:CA证书， “3”:TSS证书</returns>
        public override string ZhengShuType()
        {
            return "2";
        }
        #endregion
        #region 华表CA 新接口

        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Returns an empty string; the browser's DeviceNum obtains the identifier through
            // GetUsbkeyNum.
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, ";获取硬件介质号异常：" + e.Message + Environment.NewLine + ";错误堆栈为：" + e.StackTrace);
                return "";
            }
            finally
            {
            }
        }



        /// <summary>
        /// 验证客户端密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 1 whatever strPwd holds; the generated requests send an empty userpin.
            return 1;
        }
        /// <summary>
        /// 是否需要证书链Root证书是否存在判断
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>1为软证书，2为设备证书</returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 证书检测，用于检测判断加载的证书是否有效
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            // Returns "1" without inspecting any certificate.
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
        /// Supplies a fixed sample of original data, signing certificate and signature value under
        /// Chinese keys, matching the three inputs DataVerify takes; a new dictionary is built on
        /// every call, so a caller may change it freely.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() { { "数据原文", "MQ==" }, { "数据公钥", "MIID3zCCA4SgAwIBAgIUTB2wCPiVCKggmZLGb0WoH93wZu8wDAYIKoEcz1UBg3UFADCBgzELMAkGA1UEBhMCQ04xQDA+BgNVBAoMN1NpY2h1YW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkgTWFuYWdlbWVudCBDZW50ZXIxHzAdBgNVBAsMFlNNMiBDZXJ0aWZpY2F0ZSBTeXN0ZW0xETAPBgNVBAMMCFNDRUdCIENBMB4XDTE4MDQxMDA5MzcyMFoXDTE5MDQxMDA5MzcyMFowggEFMQswCQYDVQQGEwJDTjFAMD4GA1UECgw3U2ljaHVhbiBEaWdpdGFsIENlcnRpZmljYXRlIEF1dGhvcml0eSBNYW5hZ2VtZW50IENlbnRlcjEVMBMGA1UECwwMU0NFR0IgQ0EgU00yMRAwDgYDVQQLDAdQTjpTQ0NBMRswGQYDVQQLDBJJRDM6T3JnYW5pemF0aW9uYWwxDzANBgNVBAsMBk5PLjM6MTEgMB4GA1UECwwXTk8uMTozMTUxMDQwMTIzNDU2NzA5NlExGzAZBgNVBAQMEjMxNTEwNDAxMjM0NTY3MDk2UTEeMBwGA1UEAwwV5LyB5LiaMDk25rWL6K+V6K+B5LmmMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEjH/8YpCE5Ml5WS1qDphmKLRDY8lD94oejNeSDVs4olVOywrNoQRLWNH0WBU/Q3cPzS0n2XWLWbmeX2VNiphsnaOCAU0wggFJMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMEkGCCsGAQUFBwEBBD0wOzA5BggrBgEFBQcwAoYtaHR0cDovL3RvcGNhLnNjY2EuY29tLmNuL2NhY2VydC9zY2VnYl9zbTIuY3J0MGUGA1UdHwReMFwwWqBYoFaGVGh0dHA6Ly90b3BjYS5zY2NhLmNvbS5jbi9wdWJsaWMvaXRydXNjcmw/Q0E9NzRFRDk0M0Y1QjY4QTlFNEREQUFFQzQ0RTI3MEFDN0MyNzYwNTZGQzAfBgNVHSMEGDAWgBRjCRy3YI0WOn3f5PrAVYjMI9x9uzAdBgNVHQ4EFgQUW63faSiDFLklci9MJaiFrzpsuW0wPQYDVR0gBDYwNDAyBgYqgRyG8AYwKDAmBggrBgEFBQcCARYaaHR0cDovL3d3dy5zY2NhLmNvbS5jbi9jcHMwDAYIKoEcz1UBg3UFAANHADBEAiBte+BkXDxFo2mM2YdD3MeLYMnID5tUm/Mmd5V1vkwtOAIgVIT03kfWYIgoIkA5+J9Q5XHQZGn5aC4x0pX1NzjwNDI=" }, { "数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADROjDwC2hRa9s6GpeUkx2sR5pEwlUhCsPk1wCsvWZo1gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAPJ+dOBb4Hjo3+mxVDPa0VEmVnRxRaF0lmnP/LQf5K8U=" } };
        }
        #endregion
    }

}
