/*
 * Implements the CommonCA certificate-driver contract by late-binding to a COM signing control
 * created from a fixed CLSID, and also emits the matching browser-side object tags and script
 * methods. Two fields carry state between calls: signx holds the control instance and signCert
 * caches the signing certificate text. The expected order is CAInit to create the control, then
 * CertInit to register the license and cache the certificate, and only then the query, sign,
 * encrypt and decrypt methods, which pass signCert back into the control. CAClose clears both
 * fields. Most methods catch every exception, log it through WriteLog and return a neutral value
 * such as 0, "0" or "", while GetDeviceNum rethrows.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace NorvoBex.EVMETRO
{
    /// <summary>
    /// Driver that forwards each CommonCA operation to the COM control through InvokeMember, so
    /// member names and argument lists are checked only at run time.
    /// </summary>
    class EVMETROImp : CommonCA
    {
        //控件ProgID
        private string[] ProgIDS = { "", "" };
        //控件实例
        private object signx;
        //签名证书
        private string signCert;
        //1、获取控件类型
        public override int CAType()
        {
            // Fixed driver type code that evaluates to 152.
            return ((128 + 24));
        }
        //2、初始化控件
        public override int CAInit(int CAType)
        {
            try
            {
                // The class is resolved by CLSID, so the control must be registered on this
                // machine; the same CLSID is used for the 'CAx' tag in EpClientObj and in
                // DataVerifyOnServer. A missing registration makes CreateInstance throw, and the
                // catch reports 0.
                Type FWebObjType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(FWebObjType);
                return 1;
            }
            catch (Exception e)
            {
                // On failure signx keeps whatever value it had before this call.
                WriteLog(CABase.LogLevel.Error, "LZCFCA驱动初始化异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        //3、获取控件ProgID
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        //4、关闭控件，将静态控件实例置空
        public override void CAClose()
        {
            // After this every method that touches signx fails into its catch block until CAInit
            // and CertInit run again.
            signx = null;
            signCert = null;
        }

        //5、验证证书
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The three parameters are not read: a fixed license string is registered first,
                // then the signing certificate is taken from the control itself rather than from
                // szSignCert.
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx,
                            new object[]{"YOUR_LICENSE_KEY"}).ToString();
                // Cached for the later calls; if this read throws, signCert keeps its previous
                // value and the method reports 0.
                signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                return 1;

            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA证书初始化异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        //6、获取证书序列号
        public override string GetCertSN()
        {
            try
            {
                // Requests item 5 of the cached signing certificate and returns it as the control
                // formats it.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx,
                            new object[] { signCert, 5 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA证书获取序列号异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        //7、获取公司名称
        public override string GetCertUnitName()
        {
            try
            {
                // Item 2 of the certificate is split on '@'; the issuer text then picks which
                // field is the unit name.
                string subjectDN = signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx,
                            new object[] { signCert, 2 }).ToString();

                string CANAME = signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString();

                // Example: a subject of "a@b@c" splits into ["a","b","c"]; if the upper-cased
                // issuer contains the marker string the result is "c", otherwise "b". A subject
                // with too few '@' fields throws IndexOutOfRangeException, logged and turned into
                // "".
                if (CANAME.ToUpper().Contains("CFCA"))
                {
                    return subjectDN.Split('@')[2];

                }
                else
                {
                    return subjectDN.Split('@')[1];
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        //8、获取公司证书有效日期
        public override string GetCertValidDate()
        {
            try
            {
                // Item 4 of the cached certificate is returned as raw text, with no date parsing.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx,
                            new object[] { signCert, 4 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        //9、获取证书颁发者信息
        public override string GetCertDN(string WhichDN)
        {
            try
            {

                // Whatever WhichDN holds, item 1 of the cached signing certificate is requested.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx,
                           new object[] { signCert, 1 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                return "";

            }
        }

        //10、获取签名证书
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached text directly; it is null before CertInit and after CAClose.
                return signCert;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        //11、服务器信息签名
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Passes the data, the cached certificate and the trailing flags 0 and 1, the same
                // argument list the client-side SignData script uses; nDigest is not forwarded.
                return signx.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null, signx,
                                new object[] { strData, signCert, 0, 1 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA签名异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        //12、验签
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {

                // Only the original text and the signature reach the control, so strCer, nDigest
                // and the address arguments affect nothing but the error log. The result is
                // converted with Convert.ToBoolean and mapped to "1" for verified and "0"
                // otherwise.
                bool verified = Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx,
                                new object[] { strOrgData, StrDs, 0 }));
                if (verified)
                {
                    return "1";

                }
                else {
                    return "0";
                }

            }
            catch (Exception e)
            {
                // An exception also yields "0", so callers see the same value for a thrown error
                // as for a failed verification.
                WriteLog(CABase.LogLevel.Error, "LZCFCA验签异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);

                return "0";
            }
        }
        //13、认证登录服务器端验签
        /// <summary>
        ///  服务器端验签
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">证书公钥</param>
        /// <param name="Ds">签名值</param>
        /// <returns>0表示验签成功，1表示验签失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Unlike DataVerify, this method uses "0" for success and "1" for failure, as its
            // summary states.
            try
            {
                //初始化控件
                if (signx == null)
                {
                    // Creates the control lazily so server-side verification works without a prior
                    // CAInit; the instance is then kept in signx for later calls.
                    Type FWebObjType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                    signx = Activator.CreateInstance(FWebObjType);
                }
                //读取秘钥
                String license = System.Configuration.ConfigurationManager.AppSettings["GSLZLicenseKey"];
                // The license comes from the GSLZLicenseKey appSetting and is registered on every
                // call; a missing key passes null to AddLicense.
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { license });
                object verifyRs = signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new object[] { OrgDate, Ds, 0 });
                // A null result throws on ToString and lands in the catch as "1"; an empty string
                // returns "1" directly.
                if (!string.IsNullOrEmpty(verifyRs.ToString()))
                {
                    // A text result such as "True" converts to true and returns "0"; text that is
                    // not a boolean throws FormatException, which the catch maps to "1".
                    if (Convert.ToBoolean(verifyRs) == true)
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
                else
                {
                    return "1";
                }

            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA服务器验签异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }
        /*14、获取加密证书*/
        public override string GetCertEncrypt()
        {
            try
            {
                // Read from the control on every call rather than cached, so it reflects the key
                // currently present.
                return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                return "";

            }
        }

        //15、公钥加密
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strRtn;
            // The presence of the file selects the certificate source: a file on disk takes
            // priority over the key's own encryption certificate.
            if (File.Exists(strCertPath))//证书目录里有证书，就用证书加密
            {
                ShowLog("\tLZCFCA使用软证书加密");
                // Strips the PEM header, footer and CRLF pairs to leave only the base64 body, for
                // example "-----BEGIN CERTIFICATE-----\r\nABC\r\nDEF\r\n-----END CERTIFICATE-----"
                // becomes "ABCDEF". This read sits outside the try, so file I/O errors reach the
                // caller.
                string strcert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");//证书
                // Removes lone CR and LF characters left by files that do not use CRLF line
                // endings.
                strcert = strcert.Replace("\r", "");
                strcert = strcert.Replace("\n", "");
                try
                {
                    // Envelope-encrypts strData to the certificate body with flag 0, the same flag
                    // GetDecryptSK uses.
                    strRtn = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, strcert, 0 }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "LZCFCA证书公钥加密异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                    strRtn = "";

                }
            }
            else
            {
                ShowLog("\tLZCFCA使用CA锁加密");
                try
                {
                    // Same certificate source as GetCertEncrypt, read fresh from the key.
                    string strcert = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                    strRtn = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, strcert, 0 }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "LZCFCA读Key加密异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);

                    strRtn = "";
                }
            }
            // Either branch leaves "" here when the control call failed.
            return strRtn;
        }


        /*16、解密*/
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption relies on the key's private material inside the control and takes
                // only the envelope and flag 0.
                return signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, signx,
                    new object[] { strData, 0 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA数据解密异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 17、初始化客户端业务方法
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds methods on EpCaObj.prototype that call the page objects 'CAx' and 'CFAx'
            // written by EpClientObj, through the page's $$ and ThrowEx helpers; the [PID]
            // placeholders are emitted literally.
            StringBuilder JsBuilder = new StringBuilder();
            // The configured license is placed inside the script text used by InitClientCert and
            // Decrypt; a missing appSetting concatenates as an empty string.
            String license = System.Configuration.ConfigurationManager.AppSettings["GSLZLicenseKey"];
            JsBuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').AddLicense('" + license + "');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            JsBuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(this.SignCert(), 5);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // Takes the third '@' field, matching the marker branch of GetCertUnitName; when it is
            // empty the script alerts and returns nothing.
            JsBuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN().split('@')[2];$$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            JsBuilder.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            JsBuilder.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // Reads the serial from 'CFAx' with argument 4, the same call GetDeviceNum makes on
            // the server.
            JsBuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('CFAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            JsBuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            JsBuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =$$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            JsBuilder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            JsBuilder.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            // Writes the original and the signature into the hidden fields and signs with the same
            // arguments as the server-side SignData.
            JsBuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // SingCerInfo is accepted but not passed, mirroring DataVerify on the server.
            JsBuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");

            // Registers the license through InitClientCert before encrypting to the key's
            // encryption certificate.
            JsBuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ this.InitClientCert();return $$('CAx').ESSEnvelopEncData(OrgData,$$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            JsBuilder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + license + "'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);  return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            // Uses the same slot number and provider string as the server-side CheckUserPin.
            JsBuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            JsBuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertItemInfo(this.SignCert(),1);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            return JsBuilder;
        }

        /// <summary>
        /// 18、初始化客户端对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Two zero-size object tags whose ids 'CFAx' and 'CAx' are the names the EpClientJS
            // script looks up.
            StringBuilder JsBuilder = new StringBuilder();
            //加载IE客户端文件
            JsBuilder.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'></object>");
            JsBuilder.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx' ></object>");
            return JsBuilder;
        }

        /// <summary>
        /// 19、初始化4.4js时加载客户端对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder JsBuilder = new StringBuilder();
            // Returns an empty builder, so nothing extra is emitted for this case.
            return JsBuilder;
        }

        /// <summary>
        /// 20、初始化客户端 Axd名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // No Axd name is supplied for this driver.
            return "";
        }

        /// <summary>
        /// 21、检查用户密码
        /// </summary>
        /// <param name="strPwd">用户密码</param>
        /// <returns>0密码校验失败，1密码校验成功，2JS校验失败需要跳转另一个页面进行校验</returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // The ActiveX control is hosted in an in-memory Form; BeginInit, adding it to the
                // form, then EndInit sets it up before CheckUserPin is called.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                axDocEdit.BeginInit();
                frm.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // Only a result of exactly 1 counts as success; every other return value maps to
                // 0.
                if (axDocEdit.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA驱动密码校验失败：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                // Any exception, including a missing control, returns 2 rather than 0.
                return 2;
            }
        }

        /// <summary>
        /// 55、获取CA证书类型
        /// </summary>
        public override int GetCerType()
        {
            // Fixed certificate type code for this driver.
            return 1;
        }

        /// <summary>
        /// 56、单点登录-数据签名返回的信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns three fixed entries on every call, independent of signx and signCert; a new
            // dictionary is built each time so callers may modify it.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIEFzCCAv+gAwIBAgIFETeIYXcwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xNzEyMTMwNzIwMjFaFw0yMjEyMTMwNzIwMjFaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOOTEzMTAxMDkxMzIyMDI1NDRIQOa1i+ivleS8geS4muWNgUAwMDAwMDAwMTCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAJtu5TM2W1DH0ODHN93960SXftOwhCFQ5wRaaM9drjwisa0hKRKJAV7B46YizNik8H+Gu+1upApyFgmclfFKBU8R1GX0uS4wfh+wacXWr13yJw/OG73Lrw0Am3FT4b+HAfwctoYvQVTlFamykqDtApVOQZQQWKSLgSkBiFTxxvSHSVgITkI2a2isyeb2q+rPdAxYFGi7P24kcvmi/kYafplowwHRn/F7XsNhccM3O5uurO+JYiy3hTW7GF+orUjt4SXwLdLB7RXLESuSIWF0m8xVYC4fTzOblPHQytddlN8lfZsgsqi+eZT5sEWlBa2VA1aDEK9xKc8IbWTU3LD2u4MCAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDExNjM4LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFP0rXSvauAfUvI/CR4sjxhpIF37WMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEASiZvAW2Ro4WwS+7QyWgIp+NFsERXG9vGwH8Axg2OlyrIflv6z32JO5fTRPECm961XtckkZrOGIc2C2o/1Uc7EywcdcH8GvZSLyQzcaywln15IbyQxNpqiySbLSDZTukD1I9s53iVnbA479xOXgAQy763RwO4oX7U+XIErVbU0xRegzh0eI5IVI2LP4JPlQqCl+BQjVZCsh57VLjkUByUDiCdNXaR6TNAghJe1m2wdYlO4hV7/4eb00cuJP32vctwPxyoXi6CoSOPZCwfpR26mk3mXvy1pM8SJGFE3NjDkcYvo1mH0i4DLtQkg+g8GWAzWbJOm3ubaL9zYv8Wl4tufQ==");
            dic.Add("数据签名值", "MIIFtAYJKoZIhvcNAQcCoIIFpTCCBaECAQExDzANBgkqhkiG9w0BAQUFADATBgkqhkiG9w0BBwGgBgQETVE9PaCCBBswggQXMIIC/6ADAgECAgURN4hhdzANBgkqhkiG9w0BAQUFADAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMB4XDTE3MTIxMzA3MjAyMVoXDTIyMTIxMzA3MjAyMVowgYIxCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMQ4wDAYDVQQLEwVVbml0czE5MDcGA1UEAwwwMDQxQE45MTMxMDEwOTEzMjIwMjU0NEhA5rWL6K+V5LyB5Lia5Y2BQDAwMDAwMDAxMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAm27lMzZbUMfQ4Mc33f3rRJd+07CEIVDnBFpoz12uPCKxrSEpEokBXsHjpiLM2KTwf4a77W6kCnIWCZyV8UoFTxHUZfS5LjB+H7BpxdavXfInD84bvcuvDQCbcVPhv4cB/By2hi9BVOUVqbKSoO0ClU5BlBBYpIuBKQGIVPHG9IdJWAhOQjZraKzJ5var6s90DFgUaLs/biRy+aL+Rhp+mWjDAdGf8Xtew2Fxwzc7m66s74liLLeFNbsYX6itSO3hJfAt0sHtFcsRK5IhYXSbzFVgLh9PM5uU8dDK112U3yV9myCyqL55lPmwRaUFrZUDVoMQr3EpzwhtZNTcsPa7gwIDAQABo4HzMIHwMB8GA1UdIwQYMBaAFNHb6YiC5d0aj0yqAIy+fPKrG/bZMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jZmNhLmNvbS5jbi9SU0EvY3JsMTE2MzguY3JsMAsGA1UdDwQEAwIDyDAdBgNVHQ4EFgQU/StdK9q4B9S8j8JHiyPGGkgXftYwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMA0GCSqGSIb3DQEBBQUAA4IBAQBKJm8BbZGjhbBL7tDJaAin40WwRFcb28bAfwDGDY6XKsh+W/rPfYk7l9NE8QKb3rVe1ySRms4YhzYLaj/VRzsTLBx1wfwa9lIvJDNxrLCWfXkhvJDE2mqLJJstINlO6QPUj2zneJWdsDjv3E5eABDLvrdHA7ihftT5cgStVtTTFF6DOHR4jkhUjYs/gk+VCoKX4FCNVkKyHntUuORQHJQOIJ01dpHpM0CCEl7WbbB1iU7iFXv/h5vTRy4k/fa9y3A/HKheLoKhI49kLB+lHbqaTeZe/LWkzxIkYUTc2MORxi+jWYfSLgMu1CSD6DwZYDNZsk6be5tov3Ni/xaXi259MYIBVTCCAVECAQEwKjAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExAgURN4hhdzANBgkqhkiG9w0BAQUFADANBgkqhkiG9w0BAQEFAASCAQAkbBGALRaR4yK24H6HV9SpbDrlPZFHw6QyR2shbTwQMMkMfBOLfTBwn1eHAUCYeP1RJYJAeoSheH5AWlkq2J7vieqLHkrDC0CmzmLbv7HBDtDaKVZzJn6KEOhbneXu/ak9FdQz+r51CMmEdTc1jGoysu+YhECctCVMUDIMGZLHAPv9yht9hg2MX7/l9tuH1j2HcSWrdRnmd9sz2BULQ7Yd3HOMy2EMZcJBWyF/5DG98Y9KJE6RjiVkj5lxBmeA6Tdw99J0PS9BDMOf5pGaATqUyAO2tRTNKOKP3odh1jgEqPyVMKG7YKpr+OfOJkkHw15xsgOWIcjFVG1y/0sl19Tt");
            return dic;
        }

        /// <summary>
        /// 57、获取设备唯一标识
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Declared outside the try block.
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                axOcxToChen.BeginInit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                frm.Controls.Add(axOcxToChen);
                axOcxToChen.EndInit();
                // Reads the device serial with argument 4; the control is disposed only on this
                // success path before the value is returned.
                string DeviceNum = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();
                return DeviceNum;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "LZCFCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "LZCFCA错误堆栈为：" + e.StackTrace);
                // Unlike the other methods, a failure here is rethrown to the caller after logging
                // instead of returning a default value.
                throw e;
            }
            finally
            {
            }

        }
    }
}
