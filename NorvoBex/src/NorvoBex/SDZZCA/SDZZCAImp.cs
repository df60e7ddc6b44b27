/*
 * Supplies the key-specific parts that a CA adapter built on GALNEVOImp must provide: a numeric
 * type, two COM ProgIDs, the object tags and client script a page embeds, a fixed certificate type
 * code and fixed sample signature data. The script from EpClientJS defines GetCertID, which fills
 * a page-level clientID from the CASecurityClient object's user list. The EpCaObj prototype
 * methods then pass that clientID back to the same object to export certificates, sign, encrypt
 * and decrypt, so InitClientCert has to run before most of them. Those scripts look up the
 * elements whose ids EpClientObj writes, CASecurityClient and Ax, so a page needs both outputs. On
 * the server side, GetDecryptSK opens an envelope through the inherited g_clsGALNEVO object and
 * ClientID, and turns any failure into a log entry and an empty string.
 */
using System;
using NorvoBex.GALNEVO;

namespace NorvoBex.SDZZCA
{
    /// <summary>
    /// Adapter for the SDZZCA key, reported as CA type 65. It builds on GALNEVOImp and overrides the
    /// script, the object tags, envelope decryption and the sample signature data.
    /// </summary>
    internal class SDZZCAImp : GALNEVOImp
    {
        public override int CAType() { return 65; }
        /// <summary>
        /// Returns the field array itself rather than a copy, so a caller that writes into the
        /// result changes what later calls see.
        /// </summary>
        public override string[] GetProgID() { return this.ProgIDS; }
        /// <summary>
        /// C# runs this initializer before the GALNEVOImp constructor, so a virtual GetProgID call
        /// made during base construction already sees both entries, in this order.
        /// </summary>
        private string[] ProgIDS = { "Foxit.FoxitReaderSDKCtrl.3", "SDCASecurityClient.CASecurityClient.1" };
        /// <summary>
        /// 获取SDZZCA解密密钥
        /// </summary>
        /// <returns>解密密钥</returns>
        public override string GetDecryptSK(string strData)
        {
            // Any exception from the reflection call lands in the catch below. This includes a
            // missing member and a failure inside the COM method, which InvokeMember wraps in a
            // TargetInvocationException.
            try
            {
                // This is a late-bound call on g_clsGALNEVO with ClientID and the envelope data.
                // The result is converted with ToString, so a null return would throw here and be
                // logged like any other failure.
                return g_clsGALNEVO.GetType().InvokeMember("SOF_DecodeP7EnvelopedData",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    g_clsGALNEVO,
                    new object[2] { ClientID, strData }).ToString();
            }
            catch (Exception e)
            {
                // Writes the message and the stack trace into one entry through the inherited
                // ShowLog.
                ShowLog("SDZZCA数据解密异常：" + e.Message + Environment.NewLine + "SDZZCA错误堆栈为：" + e.StackTrace);
                // An empty string stands for failure, so a successful decode that yields empty
                // text looks the same to callers.
                return "";
            }
        }

        /// <summary>
        /// Builds the script as one function or statement per appended line. The two branches
        /// define the same EpCaObj methods. Only the custom-layout branch declares clientID, and
        /// only the other branch copies results into page fields.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder returnSB = new System.Text.StringBuilder();

            // UseCustomLayOut is inherited. When it is set, the functions only return their values
            // and write nothing into the page.
            if (UseCustomLayOut)
            {
                // Starts empty so that Decrypt's clientID=='' test calls GetCertID until an ID has
                // been read.
                returnSB.AppendLine("var clientID='';");

                //定义函数,读取客户端锁信息
                returnSB.AppendLine("function GetCertID() {" +
                    "try{" +
                    "var userlist=$$('CASecurityClient').SOF_GetUserList();" +
                    "var temp=userlist.indexOf('&&&');" +
                    "if(temp>0){" +
                    "var list=userlist.split('&&&');" +
                    "for(var x=0;x<list.length;x++){" +
                    "if(list[x]==list[x+1]){" +
                    "clientID=list[x];" +
                    "break" +
                    "}" +
                    "}" +
                    "}else{" +
                    "clientID=$$('CASecurityClient').SOF_GetUserList()" +
                    "}" +
                    "}catch(ex){ThrowEx('读取锁信息出错！');}}");

                // Always returns true, because a failure inside GetCertID is reported through
                // ThrowEx rather than through the return value.
                returnSB.AppendLine("EpCaObj.prototype.InitClientCert = function () { GetCertID();return true;}");

                // Exports the signing certificate for clientID and reads one field from it by a
                // numeric selector. CertSubjectKeyID, CertYouXiaoQi and Bfjg follow the same
                // pattern with other selectors.
                returnSB.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {" +
                    "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);" +
                    "var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));" +
                    "return keyCertSerial;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                // Reads the user info directly by clientID, without exporting a certificate first.
                returnSB.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {" +
                       "try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));" +
                       "return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.SignCert = function () {" +
                      "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);" +
                      "return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                // Exports the exchange certificate, the same one Encrypt below seals data to.
                // Decrypt opens envelopes with the same clientID.
                returnSB.AppendLine("EpCaObj.prototype.EncCert = function () {" +
                      "try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);" +
                      "return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                // Calls ReadSerial on the element with id Ax rather than on CASecurityClient, so
                // it does not use clientID. QianZhangInfo reads from the same element.
                returnSB.AppendLine("EpCaObj.prototype.DeviceNum = function () {" +
                      "try{return $$('Ax').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {" +
                      "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);" +
                      "var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));" +
                      "return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {" +
                      "try{ return $$('Ax').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {" +
                      "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);" +
                      "var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));" +
                      "return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");



                // Signs OrgData exactly as passed in, using clientID. SignFile below passes a file
                // hash to the same call, so a file signature covers that hash.
                returnSB.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {" +
                      "try{ var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData); return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                // Takes the certificate as an argument instead of reading it from the key, so it
                // does not use clientID, and its error text does not ask about the key.
                returnSB.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
                      "try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                // The hash comes from the element with id iWebOA, and that hash string is what
                // gets signed.
                returnSB.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {" +
                      "try{var hashValue = $$('iWebOA').HashFile(FilePath);" +
                      "var signValue=$$('CASecurityClient').SOF_SignData(clientID,hashValue);" +
                      "return signValue;}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");

                // Hashes the file again with the same iWebOA call and verifies against that hash,
                // matching how SignFile produced its value.
                returnSB.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {" +
                      "try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,$$('iWebOA').HashFile(FilePath),SinInfo); return flag;}" +
                      "catch(ex){ThrowEx('文件验签出现异常!');}}");

                // Seals OrgData to the exchange certificate of the current clientID and returns
                // the envelope text.
                returnSB.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {" +
                      "try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);" +
                      "var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);" +
                      "return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

                // This is the only prototype method that calls GetCertID itself when clientID is
                // empty, so it can run without InitClientCert. Its error text appends
                // ex.description from the caught error.
                returnSB.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){" +
                      "try{ if(clientID==''){GetCertID();};" +
                      "var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData(clientID,JiaMiData);return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                // Has no try/catch, so an error from the object reaches the caller directly
                // instead of going through ThrowEx.
                returnSB.AppendLine("EpCaObj.prototype.Bfjg = function () { " +
                       "var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);" +
                       "var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));" +
                       "return issuerDN;}");


                // Passes the entered pin to the iWebOA element with a fixed numeric argument and a
                // fixed provider name, and returns its result unchanged.
                returnSB.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {" +
                        "return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}");
            }
            else
            {
                //定义函数,读取客户端锁信息
                returnSB.AppendLine("function GetCertID() {" +
                    "try{" +
                    "var userlist=$$('CASecurityClient').SOF_GetUserList();" +
                    "var temp=userlist.indexOf('&&&');" +
                    "if(temp>0){" +
                    "var list=userlist.split('&&&');" +
                    "for(var x=0;x<list.length;x++){" +
                    "if(list[x]==list[x+1]){" +
                    "clientID=list[x];" +
                    "break" +
                    "}" +
                    "}" +
                    "}else{" +
                    "clientID=$$('CASecurityClient').SOF_GetUserList()" +
                    "}" +
                    "}catch(ex){ThrowEx('读取锁信息出错！');}}");

                // Unlike the custom branch, no clientID declaration precedes these functions here,
                // so GetCertID's assignment is what gives clientID a value.
                returnSB.AppendLine("EpCaObj.prototype.InitClientCert = function () { GetCertID();return true;}");

                // Makes the same call as the custom branch, then stores the serial in the element
                // whose id is the literal '[PID]SN' before returning it. The getters below follow
                // this store-then-return pattern, each with its own id suffix.
                returnSB.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {" +
                    "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);" +
                    "var keyCertSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000002'));" +
                    "var rtn= keyCertSerial;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {" +
                       "try{ var userid=$$('CASecurityClient').SOF_GetUserInfo(clientID,parseInt('1'));" +
                       "$$('[PID]CN').value=userid; return userid;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.SignCert = function () {" +
                      "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);" +
                      "$$('[PID]PublicKey').value=signcertview; return signcertview;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.EncCert = function () {" +
                      "try{ var encertview=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);" +
                      "$$('[PID]EPublicKey').value=encertview;return encertview;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

                // The value still comes from the Ax element, and only its copy into
                // '[PID]DeviceNum' differs from the custom branch.
                returnSB.AppendLine("EpCaObj.prototype.DeviceNum = function () {" +
                      "try{var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {" +
                      "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);" +
                      "var userSerial=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000025'));" +
                      "$$('[PID]CK').value=userSerial;return userSerial;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {" +
                      "try{ var rtn= $$('Ax').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {" +
                      "try{ var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);" +
                      "var validate=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000012'));" +
                      "$$('[PID]YXQ').value=validate; return validate;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");



                // Stores the original data in '[PID]OrgData' before signing and the signature in
                // '[PID]DS' afterwards, so the page holds both values.
                returnSB.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {" +
                      "try{ $$('[PID]OrgData').value=OrgData;var signValue=$$('CASecurityClient').SOF_SignData(clientID,OrgData);$$('[PID]DS').value=signValue;return signValue;}" +
                      "catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

                // From here to the end of the branch, the methods write no page fields and match
                // the custom branch.
                returnSB.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
                      "try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);return flag;}catch(ex){ThrowEx('数据验签出现异常!');}}");

                returnSB.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {" +
                      "try{var hashValue = $$('iWebOA').HashFile(FilePath);" +
                      "var signValue=$$('CASecurityClient').SOF_SignData(clientID,hashValue);" +
                      "return signValue;}" +
                      "catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");

                returnSB.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {" +
                      "try{ var flag=$$('CASecurityClient').SOF_VerifySignedData(SingCerInfo,$$('iWebOA').HashFile(FilePath),SinInfo); " +
                      "return flag;}catch(ex){ThrowEx('文件验签出现异常!');}}");

                returnSB.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {" +
                      "try{ var encert=$$('CASecurityClient').SOF_ExportExChangeUserCert(clientID);" +
                      "var cipherText=$$('CASecurityClient').SOF_EncodeP7EnvelopedData(encert,OrgData);" +
                      "return cipherText;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

                // Calls GetCertID when clientID is empty, as in the custom branch.
                returnSB.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){" +
                      "try{ if(clientID==''){GetCertID();};" +
                      "var res=$$('CASecurityClient').SOF_DecodeP7EnvelopedData(clientID,JiaMiData);return res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                returnSB.AppendLine("EpCaObj.prototype.Bfjg = function () { " +
                       "var signcertview=$$('CASecurityClient').SOF_ExportUserCert(clientID);" +
                       "var issuerDN=$$('CASecurityClient').SOF_GetCertInfo(signcertview,parseInt('0x00000020'));" +
                       "return issuerDN;}");


                returnSB.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {" +
                        "return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}");
            }

            // Returns the builder itself, so a caller can append more script to it.
            return returnSB;
        }

        /// <summary>
        /// Emits the two object tags whose ids the script looks up; the first is 1 by 1 in size and
        /// the second 0 by 0.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder returnSB = new System.Text.StringBuilder();
            returnSB.AppendLine("<object classid='clsid:F8119DB1-73CB-49F7-8559-2B5EDD869D2A' width='1' height='1' id='CASecurityClient'></object>");
            returnSB.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax' ></object>");
            return returnSB;
        }

        public override string EpClientAxdName()
        {
            // Returns an empty name for every instance of this adapter.
            return "";
        }

        /// <summary>
        /// Returns the certificate type code as the string "2", not as a number.
        /// </summary>
        public override string ZhengShuType() { return "2"; }

        /// <summary>
        /// Returns an empty builder, so a caller that appends it adds no script for this key.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder returnSB = new System.Text.StringBuilder();

            return returnSB;
        }

        /// <summary>
        /// Ignores strPwd and always returns 2. Pages check the pin through the script's CheckPin.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        /// <summary>
        /// Builds a new dictionary on every call with three fixed Base64 entries, keyed by Chinese
        /// labels for the original text, the certificate and the signature value. Each key is added
        /// once, so Add never meets a duplicate here.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            System.Collections.Generic.Dictionary<string, string> d = new System.Collections.Generic.Dictionary<string, string>();
            d.Add("数据原文", "MQ==");
            d.Add("数据公钥", "MIIDTDCCArWgAwIBAgIQUW/v6cNp/6V7v1L2FcABVDANBgkqhkiG9w0BAQUFADAfMQswCQYDVQQGEwJDTjEQMA4GA1UEAxMHR09MRCBDQTAeFw0xNzA2MTEwODMwMjVaFw0xODA2MTEwODMwMjVaMG8xCzAJBgNVBAYTAkNOMQswCQYDVQQIEwJTRDESMBAGA1UEBxMJemFvemh1YW5nMRUwEwYDVQQKHgxno16EUWxRcY1EbpAxEzARBgNVBAsTCkEwMDAwMDAwMDQxEzARBgNVBAMeCmejXoRPAU4aVtswgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBANiqsVugnq1SDqFzXlz+ZbhR/HgJjXFIKzPlod2prCpHSXXN8wUWdgFNWPNxKWd3WIEAhDDqR6RlIMp3HzdAcV3QDIjGKoeim9Sq/Ay3UOlOUgaPJCa4AyZmNth921ClXwH+MCsPOFdxbx+2RS2y4OeIHplYwndEbsQl5x4R8EtXAgMBAAGjggE3MIIBMzAfBgNVHSMEGDAWgBQ6XqvCdMz8SQyh9Sq1amwY9SZUDTAdBgNVHQ4EFgQUiE5sXTs+xRDMCJRjRspY6JTwtlowCwYDVR0PBAQDAgeAMAwGA1UdEwQFMAMBAQAwgdUGA1UdHwSBzTCByjBHoEWgQ6RBMD8xCzAJBgNVBAYTAkNOMRAwDgYDVQQDEwdHT0xEIENBMQwwCgYDVQQLEwNDUkwxEDAOBgNVBAMTB2NybDVfMTEwf6B9oHuGeWxkYXA6Ly8yMjEuMjE0LjUuODA6MzkwL0NOPWNybDVfMTEsT1U9Q1JMLENOPUdPTEQgQ0EsQz1DTj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwDQYJKoZIhvcNAQEFBQADgYEAA7zVORyipQGOZegHp5bmNgn3lrhXO8AHtFVO2N608N7OS2+gevxipc7TnjR3mcSKJIDo7dVBBWQACFvuAGMDfmVori96FdJfi+c4fcxWWi0gCu9UidfBynjZ9pq1wCDdXvfzOljKnTLm2xfR1bzJJgDj6C1qHBn9rZl65vfGnP4=");
            d.Add("数据签名值", "ZodVm+biTBGNCQMcxx+DiWkLYgaeQ2sY/zKhP1cCIq2ELmiN7J3cBw+9VilOaQ9NLoGQuNYv7ci35M6jc9BwYz58XBY8SW0ytvHzrpTg9wOh2DnviFqzYePzRqcVhn5D+m2Rcjsa+TDBHGSUSekIGl51EpdP7SvMVkwDQlT/kps=");
            return d;
        }
    }
}
