/*
 * Wraps a COM signing component that is created from its CLSID and driven only through late-bound
 * InvokeMember calls by method name, behind the CommonCA overrides for reading certificates,
 * signing, verifying and envelope encryption. The instance lives in signx and the signing
 * certificate text in signCert. CAInit has to run before the other component calls, and CertInit
 * before any call that passes signCert; CAClose clears both. Nearly every method catches
 * exceptions, logs them and returns an empty string or 0, so a missing component or a null field
 * shows up as an empty result rather than a throw. Other methods emit browser script and object
 * tags that call the same component methods on the client, and two ActiveX controls hosted in a
 * Form that is never shown check the PIN and read a device serial.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;

namespace NorvoBex.JLSPCFCA
{
    class JLSPCFCAImp : CommonCA
    {
        /// <summary>
        /// COM instance that every late-bound call goes through. It is created in CAInit, or lazily
        /// in DataVerifyOnServer, and set to null by CAClose. While it is null, signx.GetType()
        /// throws NullReferenceException, which the catch blocks turn into a logged empty result.
        /// </summary>
        private object signx;

        /// <summary>
        /// Signing certificate text as returned by ESSSignCert in CertInit. It is passed back to
        /// ESSGetCertItemInfo and ESSSignData, and GetCertConext returns it as is. It stays null
        /// until CertInit succeeds.
        /// </summary>
        private string signCert;

        /// <summary>
        /// Holds two empty entries. GetProgID hands out this same array instance, so a caller that
        /// writes into it changes what later callers see.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// Returns a fixed value that does not depend on device or component state, like GetCerType
        /// and CheckPinLevel.
        /// </summary>
        public override int CAType()
        {
            return 166;
        }

        /// <summary>
        /// Resolves the COM type from its CLSID and instantiates it. Returns 1 on success. When the
        /// class is not registered or creation fails, it logs the exception and returns 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                
                System.Type proType;
                // Same CLSID as the CAx object tag that EpClientObj writes for the browser, so the
                // server and the page drive the same component class.
                proType = System.Type.GetTypeFromCLSID(new System.Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = System.Activator.CreateInstance(proType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA驱动初始化异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// After this, every call that dereferences signx fails into its catch block until CAInit
        /// runs again; only DataVerifyOnServer recreates the instance by itself.
        /// </summary>
        public override void CAClose()
        {
            signx = null;
            signCert = null;
        }

        /// <summary>
        /// Registers a fixed license string with the component, then asks it for the signing
        /// certificate and caches the text in signCert. CAInit must run first. Returns 1 on success
        /// and 0, with a log entry, on any failure, including ESSSignCert returning null, because
        /// ToString() on null throws.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                signx.GetType().InvokeMember("AddLicense", System.Reflection.BindingFlags.InvokeMethod, null, signx, new string[] { "YOUR_LICENSE_KEY" }).ToString();
                signCert = signx.GetType().InvokeMember("ESSSignCert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA驱动证书初始化异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            
        }

        /// <summary>
        /// Asks ESSGetCertItemInfo for item 5 of the cached signing certificate, the same index the
        /// browser script's ClientSignCertSN passes. Any exception, for example from a null signx
        /// or a null reply, yields an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 5 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA驱动获取签名证书序列号异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The item-2 text is split on '@' and one field is chosen by issuer. When the upper-cased
        /// ESSGetCertIssuer result contains CFCA the third field is returned, otherwise the second.
        /// For example "x@y@z" gives "z" under such an issuer and "y" otherwise. Text with too few
        /// fields throws IndexOutOfRangeException, which ends in an empty string.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string certItemInfo = signx.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 2 }).ToString();
                // ESSGetCertIssuer gets no arguments, so it is not handed signCert the way the
                // item lookup above is.
                if (signx.GetType().InvokeMember("ESSGetCertIssuer", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString().ToUpper().Contains("CFCA"))
                {
                    return certItemInfo.Split('@')[2];
                }
                return certItemInfo.Split('@')[1];
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA驱动获取单位名称异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same lookup as GetCertSN but with item index 4; the component's text is returned
        /// unparsed.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 4 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA驱动获取证书有效期异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace); 
                return "";
            }
        }

        /// <summary>
        /// Returns item 1 of the signing certificate, the same lookup the browser script's Bfjg
        /// performs.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 1 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the text cached by CertInit without touching the component; it is null
                // before CertInit and after CAClose.
                return signCert;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Signs through ESSSignData using the cached certificate and the trailing
                // arguments 0 and 1, matching the browser SignData script. The result is the
                // component's signature text. On failure the original data is written into the log
                // and an empty string is returned.
                return signx.GetType().InvokeMember("ESSSignData", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, signCert, 0, 1 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA驱动签名异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 服务器验签(弃用)
        /// </summary>
        /// <param name="strOrgData">验签数据原文</param>
        /// <param name="strCer">签名证书公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // ESSVerifyData receives the original text, the signature value and 0, and its
                // reply goes through Convert.ToBoolean. True yields "1" and false yields "0". A
                // reply that cannot be converted throws and ends as an empty string.
                if (Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData, StrDs, 0 })))//返值成功布尔值true，失败为false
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
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA驱动字符串验签异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }


        }

        /// <summary>
        /// 服务端验签
        /// </summary>
        /// <param name="OrgDate">验签数据原文</param>
        /// <param name="Cer">签名证书公钥</param>
        /// <param name="Ds">签名值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the component when CAInit never ran or CAClose cleared it, so this
                // method works on its own; the new instance stays in signx for later calls.
                if (signx == null)
                {
                    System.Type proType;
                    proType = System.Type.GetTypeFromCLSID(new System.Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                    signx = System.Activator.CreateInstance(proType);
                }
                // The license comes from the BRASABEXLicenseKey app setting and falls back to the
                // placeholder when it is missing or empty, the same rule EpClientJS uses for the
                // browser script.
                string licKey = System.Configuration.ConfigurationManager.AppSettings["BRASABEXLicenseKey"];
                if (string.IsNullOrEmpty(licKey))
                {
                    licKey = "YOUR_LICENSE_KEY";
                }
                // The license is registered on every call before verifying, whether or not the
                // instance was just created.
                signx.GetType().InvokeMember("AddLicense", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { licKey });
                object objIssucceed = signx.GetType().InvokeMember("ESSVerifyData", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { OrgDate, Ds, 0 });
                // ToString() on a null reply throws and lands in the catch. The empty check keeps
                // Convert.ToBoolean from being handed an empty string, which it would reject with
                // FormatException.
                if (!string.IsNullOrEmpty(objIssucceed.ToString()))
                {
                    if (Convert.ToBoolean(objIssucceed))//返值成功布尔值true，失败为false，则报验证失败请联系管理员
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
            catch (Exception ex)
            {
                // An empty string here, unlike the "0" and "1" codes above, marks an exception
                // rather than a verification outcome.
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA驱动服务器验签异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate with the same ESSEncCert call that GetEncryptSK
                // uses when no certificate file is given.
                return signx.GetType().InvokeMember("ESSEncCert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath">为空，使用CA加密,不为空使用证书绝对路径，使用本地加密</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string envelope;
            try
            {
                // File.Exists returns false for a null, empty or nonexistent path, so any such
                // strCertPath falls through to the certificate held by the component.
                if (System.IO.File.Exists(strCertPath))
                {
                    ShowLog(@"	JLSPCFCA使用软证书加密");
                    // Turns a PEM file into bare Base64 by removing the BEGIN and END markers and
                    // then CRLF, lone CR and lone LF. For example, a body of "ABCD\r\nEFGH\n"
                    // between the markers becomes "ABCDEFGH". Removing "\r\n" first and then each
                    // character alone covers files with any mix of line endings.
                    string cer = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    cer = cer.Replace("\r", "");
                    cer = cer.Replace("\n", "");
                    envelope = signx.GetType().InvokeMember("ESSEnvelopEncData", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, cer, 0 }).ToString();
                }
                else
                {
                    ShowLog(@"	JLSPCFCA使用CA锁加密");
                    string enCert = signx.GetType().InvokeMember("ESSEncCert", System.Reflection.BindingFlags.InvokeMethod, null, signx, null).ToString();
                    // Same envelope call as the file branch, with the text from ESSEncCert in
                    // place of the file contents and the same trailing 0.
                    envelope = signx.GetType().InvokeMember("ESSEnvelopEncData", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, enCert, 0 }).ToString();
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA加密异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                envelope = "";
            }
            // A single return after the try keeps both branches and the failure case, which sets
            // an empty envelope, on one path.
            return envelope;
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
                // Opens an envelope made by ESSEnvelopEncData in GetEncryptSK, passing 0 as the
                // trailing argument again. Any exception gives an empty string.
                return signx.GetType().InvokeMember("ESSEnvelopDecData", System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA解密异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The script text is rebuilt on every call, so a change to the BRASABEXLicenseKey setting is
        /// picked up by the next page that requests it.
        /// </summary>
        public override StringBuilder EpClientJS()
        {

            // Each line adds one function to EpCaObj.prototype that calls the CAx or CFAx object
            // written by EpClientObj. Many of them also store the result in a page element whose
            // id carries the [PID] token. Each function's catch hands a message for the user to
            // ThrowEx.
            StringBuilder sb = new StringBuilder();
            string licKey = System.Configuration.ConfigurationManager.AppSettings["BRASABEXLicenseKey"];
            if (string.IsNullOrEmpty(licKey))
            {
                licKey = "YOUR_LICENSE_KEY";
            }

            // The setting's value is inlined into the script text, so the browser registers the
            // same license the server uses in DataVerifyOnServer.
            sb.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').AddLicense('" + licKey + @"');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(this.SignCert(), 5);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The browser always takes the third '@' field of ESSClientSignCertCN, while
            // GetCertUnitName on the server picks the second or third field by issuer. An empty
            // result raises an alert and the function returns undefined.
            sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN().split('@')[2];$$('[PID]CN').value=rtn; if (rtn.length==0) alert(""单位名称获取失败""); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The license is registered only when the inlined key is neither empty nor the text
            // 'null'. If registering or the first read throws, ReadSerial(4) is tried once more
            // without a license. GetDeviceNumWithLic and GetDeviceNum are the server-side
            // counterparts of the two reads.
            sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';var licensekey = '" + licKey + @"';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + licKey + @"');rtn = $$('CFAx').ReadSerial(4);}catch(ex){ rtn = $$('CFAx').ReadSerial(4);} $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =$$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Same license-then-retry pattern as DeviceNum, reading seal information instead of
            // the serial.
            sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + licKey + @"';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + licKey + @"');rtn = $$('CFAx').ReadSealInfo();}catch(ex){ rtn = $$('CFAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Reads the signing certificate afresh with ESSSignCert instead of calling SignCert(),
            // so signing does not update the [PID]PublicKey element.
            sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Calls InitClientCert first so the license is registered even if the page never did
            // so; Decrypt gets the same effect by calling AddLicense inline.
            sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ this.InitClientCert();return $$('CAx').ESSEnvelopEncData(OrgData,$$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            sb.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + licKey + @"'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);  return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertItemInfo(this.SignCert(),1);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return sb;


        }

        /// <summary>
        /// Emits two zero-size object tags. Their ids, CFAx and CAx, are the names the EpClientJS
        /// script looks up, and the CAx CLSID is the class CAInit creates on the server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx' ></object>");
            sb.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx' ></object>");
            return sb;

        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // Nothing is emitted for this variant; callers get an empty builder.
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 校验密码
        /// </summary>
        /// <param name="strPwd">密码</param>
        /// <returns>0 失败 1 成功 2 方法执行报错</returns>
        public override int CheckUserPin(string strPwd)
        {
            // Hosts the control in a Form that is never shown, with BeginInit and EndInit around
            // adding it, so the control is initialised and parented before CheckUserPin is called.
            // Only a return of exactly 1 counts as success, any other value gives 0, and an
            // exception gives 2.
            AxIWEBOALib.AxDocEdit axIWebOAX = null;
            Form formax = null;
            try
            {
                axIWebOAX = new AxIWEBOALib.AxDocEdit();
                formax = new Form();
                ((System.ComponentModel.ISupportInitialize)(axIWebOAX)).BeginInit();
                formax.Controls.Add(axIWebOAX);
                ((System.ComponentModel.ISupportInitialize)(axIWebOAX)).EndInit();
                // Passes the same slot number and provider name as the browser CheckPin script.
                if (axIWebOAX.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider") == 1)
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
                ShowLog("JLSPCFCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The finally block runs on every exit, including the early returns, so the form
                // and the control are released after each check.
                if (formax != null)
                {
                    formax.Close();
                }
                if (axIWebOAX != null)
                {
                    axIWebOAX.Dispose();
                }
            }

        }

        public override int GetCerType()
        {
            return 1;
        }


        /// <summary>
        /// 读取设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Hosts the control in an unshown Form as CheckUserPin does, reads ReadSerial(4)
            // without registering a license, and maps a null result to an empty string. Unlike
            // most methods here, failures are logged and then rethrown to the caller.
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            Form formax = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
                formax = new Form();
                formax.Controls.Add(axOcxToChen);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
                string sqlData = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();
                return sqlData == null ? "" : sqlData;
            }
            catch (Exception ex)
            {
                ShowLog("JLSPCFCA读取硬件介质号异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (formax != null)
                {
                    formax.Close();
                }
                axOcxToChen.Dispose();
            }

        }

        /// <summary>
        /// Works like GetDeviceNum, except that it first registers the given license with the
        /// control and logs errors through WriteLog instead of ShowLog.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            Form formax = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
                formax = new Form();
                formax.Controls.Add(axOcxToChen);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
                axOcxToChen.XSAddAboutLicense(lic);

                string sqlData = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();
                return sqlData == null ? "" : sqlData;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "JLSPCFCA读取硬件介质号异常：" + ex.Message + Environment.NewLine + "JLSPCFCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (formax != null)
                {
                    formax.Close();
                }
                axOcxToChen.Dispose();
            }


        }
        //驱动信息
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, holding three fixed Base64 values under the
            // labels for original data, certificate and signature value. Nothing here reads the
            // device or signx.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIEFzCCAv+gAwIBAgIFEWMYEVkwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA0MDIwMzI3MDlaFw0yMzA0MDIwMzI3MDlaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOMTIzNDU2Nzg5MDEyMzQ1Njc4QOa1i+ivleS8geS4muWbm0AwMDAwMDAwNjCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBALRbOLlVAU3okC4SYINMLO2l5y78uK0R8w4sLAYkIsTN3tb2Qfqt75+jrGHTxjCvR03yZ0z0pnPvfY+GYr1lB1cLuOFQm1c3A/Op9Hpj+pxScXyS+A2tSWDueg2xqeMZYPNa3GwjT6NMtRbCA66pUkZfcWm0a5Cxe4oSihy6h3QO1edi/O8kiS3fjLStLi1VhowlwFC2kcM752mf0a50fWkPz2B8RLPGU8kG30eIPVH8sgu84BB5m93UbyksCq+UHNP5TGmiw1JNDQlbTIsgctvFK5zVKFLH9AqsizcamMP1I0ptb0pl49LO8swUEhW2v+1cnO23M4wnttwkdJt/3ikCAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDEzOTUyLmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFBfGpF/I4t0B/RmcK30oBexMfKrfMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAj5xUK9ZVhPhtouaVkMmTlbB4Q/t85NmJTAuovYoKLPjQb4VSzpTNwFgdoEmigNtMKh+UFYweq4re6zgtQA/9pGvE2vXMkYVoYI/JR9kq9YzAQgfhV9G6pZuHe4Anjtxm1Bsx6KI9CLE8zb/6bHMMuNkbu5EWLz8/CeC4+HxuXiUHD08cmqGkIsQYCR16Bt/gtKgRIt1zo1zkeGVRFJ6q/b95bTV1iHJyftHgfc0Iqq+AmUNxWJzt3tdztwcLaQXpOo+rydRoYv/h6U1eLnmm0owshd1Y5k1vCzB6YT1PUrYtlaZdLC7P20sfk47U7gGpIPc7cF06HNhRz6Vu9PUKpg==");
            dic.Add("数据签名值", "MIIFtAYJKoZIhvcNAQcCoIIFpTCCBaECAQExDzANBgkqhkiG9w0BAQUFADATBgkqhkiG9w0BBwGgBgQETVE9PaCCBBswggQXMIIC/6ADAgECAgURYxgRWTANBgkqhkiG9w0BAQUFADAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMB4XDTE4MDQwMjAzMjcwOVoXDTIzMDQwMjAzMjcwOVowgYIxCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMQ4wDAYDVQQLEwVVbml0czE5MDcGA1UEAwwwMDQxQE4xMjM0NTY3ODkwMTIzNDU2NzhA5rWL6K+V5LyB5Lia5ZubQDAwMDAwMDA2MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAtFs4uVUBTeiQLhJgg0ws7aXnLvy4rRHzDiwsBiQixM3e1vZB+q3vn6OsYdPGMK9HTfJnTPSmc+99j4ZivWUHVwu44VCbVzcD86n0emP6nFJxfJL4Da1JYO56DbGp4xlg81rcbCNPo0y1FsIDrqlSRl9xabRrkLF7ihKKHLqHdA7V52L87ySJLd+MtK0uLVWGjCXAULaRwzvnaZ/RrnR9aQ/PYHxEs8ZTyQbfR4g9UfyyC7zgEHmb3dRvKSwKr5Qc0/lMaaLDUk0NCVtMiyBy28UrnNUoUsf0CqyLNxqYw/UjSm1vSmXj0s7yzBQSFba/7Vyc7bczjCe23CR0m3/eKQIDAQABo4HzMIHwMB8GA1UdIwQYMBaAFNHb6YiC5d0aj0yqAIy+fPKrG/bZMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jZmNhLmNvbS5jbi9SU0EvY3JsMTM5NTIuY3JsMAsGA1UdDwQEAwIDyDAdBgNVHQ4EFgQUF8akX8ji3QH9GZwrfSgF7Ex8qt8wHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMA0GCSqGSIb3DQEBBQUAA4IBAQCPnFQr1lWE+G2i5pWQyZOVsHhD+3zk2YlMC6i9igos+NBvhVLOlM3AWB2gSaKA20wqH5QVjB6rit7rOC1AD/2ka8Ta9cyRhWhgj8lH2Sr1jMBCB+FX0bqlm4d7gCeO3GbUGzHooj0IsTzNv/pscwy42Ru7kRYvPz8J4Lj4fG5eJQcPTxyaoaQixBgJHXoG3+C0qBEi3XOjXOR4ZVEUnqr9v3ltNXWIcnJ+0eB9zQiqr4CZQ3FYnO3e13O3BwtpBek6j6vJ1Ghi/+HpTV4ueabSjCyF3VjmTW8LMHphPU9Sti2Vpl0sLs/bSx+TjtTuAakg9ztwXToc2FHPpW709QqmMYIBVTCCAVECAQEwKjAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExAgURYxgRWTANBgkqhkiG9w0BAQUFADANBgkqhkiG9w0BAQEFAASCAQA2ACPKOFBcSNoZmfOezl241RHHW7vrJWIk0dbiktT60nNpNnUAKiLv7ZKLZ1uS+9ajp04N7bRoM0hpKZzjRb7HTR2Ev5w5L8ukVasHnf74wqPPKV5Y/+PmFpEYh4KaXZqfDs5c9+LQ//GyV/ZZtSIZHr3qF+tpjM48gWu1WimxYFlwxA+DqZUzzL4bJrAdoNqi7AXaF7uJFD2wPLHsPWweLH9jKkQxq+TQ/TFo8vnrjF4FPP4CMfCi+TyIi3v+TDajbCzP8VF7GBx/qDeWlwSCXOdNISTNGKNiOFc7vQlleOlcSefQz/jdUw1ManzZhLJ+dNhx2QN78DIuKLtM4uwp");
            return dic;
        }

        public override int CheckPinLevel()
        {
            // Constant, like CAType and GetCerType.
            return 9;
        }
    }
}
