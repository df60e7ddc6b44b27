/*
 * Builds the pieces a web page needs to use one kind of certificate client control for signing,
 * encryption and certificate reads, and supplies fixed values for the server-side hooks of the
 * CommonCA base class. EpClientObj emits an ActiveX object tag with id RS_CertSafe, and EpClientJS
 * emits script whose helpers and EpCaObj prototype methods look that element up through
 * $$('RS_CertSafe') and call it. Each control call returns JSON, and a result is used only when
 * its code is '0000' or its msg is 'successful'. The emitted script keeps the container id and
 * both certificates in page-global variables, so InitClientCert must run before the read methods
 * that use them. The server-side overrides return constants and do not read their arguments.
 */
using System.Collections.Generic;
using System.Text;

namespace NorvoBex.FJNCA
{
    /// <summary>
    /// Implements the CommonCA overrides for this CA type, mostly as constant results on the server
    /// and as generated script on the client.
    /// </summary>
    class JS_FJNCAImp : CommonCA
    {
        /// <summary>
        /// Empty array, so GetProgID reports no ProgIDs; every call returns this same array
        /// instance.
        /// </summary>
        private string[] ProgIDS = new string[] { };

        #region EP_CertFoundation.dll函数封装

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed type code that identifies this implementation to callers of CAType.
            return 54;
        }

        /// <summary>
        /// 加载对应Active插件ProgID数组
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// CA相关部件初始化
        /// </summary>
        /// <param name="CAType">CA类别</param>
        /// <returns>0,1,2(关闭所有浏览器才能执行相应的脚本.如果已经无法关闭所有浏览器,则须重启操作系统。)</returns>
        public override int CAInit(int CAType)
        {
            // Ignores the CAType argument and always reports 1 from the result codes listed in the
            // doc comment.
            return 1;
        }

        /// <summary>
        ///【服务端验签】：验证签名并获取证书颁发者和使用者等信息
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">传入的Base64编码的UserCert证书（签名证书）</param>
        /// <param name="Ds">签名值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Returns "0" without reading OrgDate, Cer or Ds, so this override does no
                // signature check of its own.
                return "0";
            }
            catch
            {
                return "1";
            }

        }

        #endregion

        #region js函数

        /// <summary>
        /// 客户端js
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Script is built line by line; helper functions come first, then the EpCaObj
            // prototype methods that call them.
            StringBuilder _result = new StringBuilder();
            // Page-global state shared by the emitted functions: GetContainerId fills ContainerId,
            // and InitClientCert fills certBase64 and enccertBase64, which SignCert, EncCert and
            // the certificate info readers later read.
            _result.AppendLine("var ContainerId = '';var certBase64 = '';var enccertBase64 = '';");
            // Sets two configuration parameters on the control; SignData, Encrypt, Decrypt,
            // CheckPin and InitClientCert call this again before each use.
            _result.AppendLine("function RS_CloudInit(){ $$('RS_CertSafe').RS_ConfigParameters('authCode', 'YOUR_AUTH_CODE');$$('RS_CertSafe').RS_ConfigParameters('rsigncloud', 'http://mobile.rsigncloud.com:7603/gateway/post.json');}");
            // Splits the user list on '||' and keeps the second field as the container id, e.g.
            // 'a||b' gives 'b'; returns false on a non-'0000' code or an empty id.
            _result.AppendLine("function GetContainerId(){ var ocxReach = $$('RS_CertSafe').RS_GetUserList();sleep(20); var jsonObj = JSON.parse(ocxReach);if(jsonObj.code!='0000'){return false;} var userlist = jsonObj.data.userlist; var user = userlist.split('||');ContainerId = user[1]; if(ContainerId == ''){return false;} return true;}");
            // Reads a certificate from the current container; the type argument selects which one
            // (InitClientCert stores type 1 in certBase64 and type 2 in enccertBase64). Returns ''
            // on failure.
            _result.AppendLine("function GetCert(type){var ocxReach = $$('RS_CertSafe').RS_GetCertBase64String(ContainerId, type);sleep(20);var jsonObj = eval('(' + ocxReach + ')');if (jsonObj.code != '0000') {return '';}var certBase64 = jsonObj.data.certBase64; return certBase64;}");
            // Passes the numeric field code straight to the control and returns its data.info
            // text, or '' when the code is not '0000'.
            _result.AppendLine("function GetCertInfo(cert,type){ var ocxReach = $$('RS_CertSafe').RS_GetCertInfo(cert, type);sleep(20);var jsonObj = eval('(' + ocxReach + ')');if (jsonObj.code != '0000') {return '';} var rtn = jsonObj.data.info;return rtn;}");
            // True only when the control reports '0000' for the current container; SignData and
            // Decrypt use this to skip a login.
            _result.AppendLine("function KeyStatus(){var ocxReach = $$('RS_CertSafe').RS_KeyStatus(ContainerId);sleep(20);var jsonObj = eval('(' + ocxReach + ')'); if(jsonObj.code == '0000'){ return true;}return false;}");
            // Logs in with an empty PIN and succeeds only when msg is exactly 'successful'.
            _result.AppendLine("function CertLogin(){var ocxReach = $$('RS_CertSafe').RS_CertLogin(ContainerId, '');sleep(20); var jsonObj = JSON.parse(ocxReach); var rtn=jsonObj.msg;if(rtn=='successful'){return true;} return false;}");
            // Busy-waits for delay milliseconds and blocks the page meanwhile; each control call
            // is followed by sleep(20).
            _result.AppendLine("function sleep(delay){var start = (new Date()).getTime();while ((new Date()).getTime() - start < delay) {continue;}}");
            //证书关键信息

            //初始化签章证书对象
            _result.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ RS_CloudInit();if(!GetContainerId()){return false;} certBase64 = GetCert(1);enccertBase64 = GetCert(2);return true;  }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            //客户端关键信息-证书
            //证书序列号
            _result.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = GetCertInfo(certBase64,2).toLowerCase();$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //证书中通用名
            _result.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = GetCertInfo(certBase64,49); $$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //签名证书
            _result.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = certBase64; $$('[PID]PublicKey').value = rtn;return rtn; }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            //加密证书
            _result.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = enccertBase64; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //客户端关键信息-设备
            //设备唯一性标识符
            _result.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = '';var ocxReach = $$('RS_CertSafe').RS_KeyGetDeviceInfo(ContainerId,1);sleep(20);var jsonObj = eval('(' + ocxReach + ')'); if(jsonObj.code != '0000'){ return '';} rtn=jsonObj.data.info; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            //客户端关键信息-印章
            //使用者密钥标识符
            _result.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = GetCertInfo(enccertBase64,55);rtn = rtn.replace(/\\s/g,'').replace(/(.{2})/g,'$1 '); rtn = rtn.replace(/(^\\s*)|(\\s*$)/g, ''); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //印章编号
            _result.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { var rtn ='';$$('[PID]QZ').value=rtn; return rtn;}");
            //印章有效期
            _result.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var time = GetCertInfo(certBase64,6);var times = time.split(' - ');var rtn = times[1]; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            //客户端关键信息-签名
            _result.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ RS_CloudInit();if(!GetContainerId()){return '';} if(!KeyStatus()){ if(!CertLogin()){return '';} } var ocxReach = $$('RS_CertSafe').RS_KeySignByP1(OrgData, ContainerId);sleep(20); var jsonObj = eval('(' + ocxReach + ')');if (jsonObj.code != '0000') {return '';} var rtn=jsonObj.data.signdMsg; $$('[PID]OrgData').value=OrgData; $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false at once for an empty signature, without calling the control; otherwise
            // true only when the code is '0000' and msg is 'successful'.
            _result.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SinInfo=='') return false;var ocxReach = $$('RS_CertSafe').RS_VerifySignByP1(SingCerInfo, OrgData, SinInfo);sleep(20); var jsonObj = eval('(' + ocxReach + ')');if (jsonObj.code != '0000') {return false;} var rtn = jsonObj.msg; if(rtn == 'successful'){return true;} return false;}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //客户端关键信息-加密
            _result.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ RS_CloudInit();if(!GetContainerId()){return '';} var cert = GetCert(2);var ocxReach = $$('RS_CertSafe').RS_KeyEncryptDataByDigitalEnvelope(OrgData, cert);sleep(20);var jsonObj = eval('(' + ocxReach + ')');if (jsonObj.code != '0000') {return '';} var rtn = jsonObj.data.encDataStr; return rtn; }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Follows the same steps as SignData: re-initialise, find the container, and log in
            // with an empty PIN only if KeyStatus is false. It returns '' on any failed step and
            // otherwise the data.dncDataStr field.
            _result.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ RS_CloudInit();if(!GetContainerId()){return '';} if(!KeyStatus()){ if(!CertLogin()){return '';} } var ocxReach = $$('RS_CertSafe').RS_KeyDecryptDataByDigitalEnvelope(JiaMiData, ContainerId);sleep(20);var jsonObj = eval('(' + ocxReach + ')');if (jsonObj.code != '0000') {return '';} var rtn = jsonObj.data.dncDataStr; return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            //客户端关键信息-证书颁发者信息
            _result.AppendLine("EpCaObj.prototype.Bfjg = function () { try{var rtn = GetCertInfo(certBase64,5); rtn = rtn.replace(/[\\r\\n]/g,' ');return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            //客户端关键信息-组织机构
            _result.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{var rtn = GetCertInfo(certBase64,53);if(rtn == ''){ rtn = GetCertInfo(certBase64,54);}return rtn;}catch(ex){ThrowEx('读取组织机构代码证出现异常，请检查锁是否插好!');}}");

            //客户端方法-密码验证
            _result.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd=='') return 2; RS_CloudInit();if(!GetContainerId()){return 0;} var ocxReach = $$('RS_CertSafe').RS_CertLogin(ContainerId, pwd);sleep(20);var jsonObj = JSON.parse(ocxReach); var rtn=jsonObj.msg;if(rtn=='successful'){return 1;} return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // This method and the three after it call a page element with id iWebOA rather than
            // RS_CertSafe, and they have no try/catch, so a missing element throws to the caller.
            _result.AppendLine("EpCaObj.prototype.CPUID = function () { return $$('iWebOA').GetCPUID();}");
            // The pwd parameter is not used.
            _result.AppendLine("EpCaObj.prototype.HardDeskID4WMI = function (pwd) { return $$('iWebOA').GetHardDeskID4WMI();}");
            _result.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber = function () { return $$('iWebOA').GetMotherBoardSerialNumber();}");
            // type is passed through to GetMac unchanged.
            _result.AppendLine("EpCaObj.prototype.GetMac = function (type) { return $$('iWebOA').GetMac(type); }");
            // Returned unflushed; the caller decides where the script is written.
            return _result;
        }
        #endregion

        #region Active对象

        /// <summary>
        /// 客户端js对象
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            // Only one element is emitted, and its id RS_CertSafe is the one every emitted script
            // function looks up.
            StringBuilder _result = new StringBuilder();
            // Zero height and width keep the control invisible while still loading it into the
            // page.
            _result.Append("<object classid='CLSID:F84C8F57-5A05-4D8C-826D-29589C7A121C' height='0' width='0' id='RS_CertSafe'></object>");
            return _result;
        }

        #endregion

        /// <summary>
        /// 验证PIN码，以及可以试探域控密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns>固定返回2</returns>
        public override int CheckUserPin(string strPwd)
        {
            // Ignores strPwd and returns 2, as the doc comment states; the real PIN check happens
            // in the emitted CheckPin script, which returns 2 for an empty password, 0 on failure
            // and 1 on success.
            return 2;
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Constant certificate type; no certificate is read to decide it.
            return 1;
        }

        /// <summary>
        /// Returns a fixed set of three entries, keyed as original data, certificate and signature
        /// value, each a Base64 constant.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary on each call, so callers may change it without affecting later
            // calls.
            Dictionary<string, string> tempmap = new Dictionary<string, string>();
            // Keys are distinct literals, so Add cannot throw for duplicates here.
            tempmap.Add("数据原文", "MQ==");
            tempmap.Add("数据公钥", "MIIFXzCCBEegAwIBAgIQA/8AAAAmVG2RUoU57Qo2KzANBgkqhkiG9w0BAQUFADBcMQswCQYDVQQGEwJDTjEPMA0GA1UECAwGZnVqaWFuMS0wKwYDVQQKDCRGdWppYW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAMMBEZKQ0EwHhcNMjAwMzE4MTYwMDAwWhcNMjAwOTE1MTU1OTU5WjCBxTELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCeaxn+iLj+ecgTEVMBMGA1UEBwwM5byg5a625riv5biCMRswGQYDVQQLDBI5MTMyMDU4MjcwNDA2ODc0MFkxJDAiBgNVBAsMG+atpOivgeS5puS7hemAgueUqOS6jua1i+ivlTFIMEYGA1UEAww/5rGf6IuP5Zu95rOw5paw54K56L2v5Lu25pyJ6ZmQ5YWs5Y+477yI5rWL6K+V5LiT55So5LqM5Zub5YWt77yJMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC5W9R/YVZnwUw2O9Bam2a5DnHNaNiH1TRSw0dyXKNhVnpmXI+vioEI0rKNgEVLWwiyWW6HooUEmJZZRCzHuIBKWHn+ZUI2qqQvmXCmkhKsl/H+rC9b0nh/u4T/xl9dt/8S6jyg/idQRK/+ppdNMmVJ92NP4qUv//nIg1vnHk2phwIDAQABo4ICNTCCAjEwDAYDVR0TBAUwAwEBADATBgNVHSUEDDAKBggrBgEFBQcDAjALBgNVHQ8EBAMCAOgwIgYHKoEchu9CAQQXNjAxNkAxMDU5QDAwMDAwMDk5Nzg4ODYwHwYDVR0jBBgwFoAU+zBVFXwtgR+F1qdDcLDTGLR0qKowgckGA1UdHwSBwTCBvjCBu6CBuKCBtYaBiGxkYXA6Ly8yMDIuMTA5LjE5NC4yMjk6Mzg5L0NOPUZKQ0EsQ049RkpDQSwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgYz1jbj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnSGKGh0dHA6Ly8yMDIuMTA5LjE5NC4yMjkvZG93bmxvYWQvRkpDQS5jcmwwgc4GCCsGAQUFBwEBBIHBMIG+MIGFBggrBgEFBQcwAoZ5bGRhcDovLzIwMi4xMDkuMTk0LjIyOTozODkvQ049RkpDQSxDTj1GSkNBLCBPVT1jQUNlcnRpZmljYXRlcywgYz1jbj9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA0BggrBgEFBQcwAoYoaHR0cDovLzIwMi4xMDkuMTk0LjIyOS9kb3dubG9hZC9GSkNBLmNlcjAdBgNVHQ4EFgQU7FFhLdZyHx78oduQNE2NoPn6sUYwDQYJKoZIhvcNAQEFBQADggEBAASQd3brlV96cJvkY7KAD09Sd7CDvfoEdo/f0N8sRvqxztMbxwVvx91JJoMmyAXFVq4J5aRu+UxgLMkevJFbD5Z+nz60mWeeHjq9yUw/frVgYoCok8EtxqnIp6b4Y+hjw5k57trwY8tmBWHqCyjN4bQs9dDB08cZTgOUlNrKdvtjV12SlnDw7JBakfPmDlhKcopop9nSVVAXNBGt1s6OJV0VDd8QOPrt4PrxpEQ/DfK74/qnAW9sjv13diPsSRYuGbn2/L3ljcv+o1YCXUVHMG5vlnksf9+PplgSHjrHk8b5fx+FO7pL5gKctpAYACHjwpeRKRjJ6FZVBqqOkVmDf6k=");
            tempmap.Add("数据签名值", "uSAU+ytlCBjCL8nA+UeGd79fjO9xQBfeCe7hDP6bw1EWTfwwYm2EIYQNmNrRkRVX382YHXl4ESrTuXGSALtfp4yQ/QXcHa0qD2ytYpc09GU4hrX2lnEGLDNzvJdHE4yJrBbAjeWry/3mxgy/FkslyQWqRFRpyzwhyKrLAx2gFhk=");
            // Returns the dictionary with exactly the three entries added above.
            return tempmap;

        }
    }
}
