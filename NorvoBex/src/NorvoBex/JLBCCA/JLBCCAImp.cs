/*
 * Wraps one late-bound COM signing component behind the CommonCA contract, calling its methods by
 * name through reflection for certificate reads, signing, verification and envelope encryption and
 * decryption. CAInit must run first to create the component, and CertInit must follow to register
 * a license key and cache the signing certificate that most later calls pass back in. Failures are
 * logged and turned into 0 or empty results, with some exceptions noted below. Separate members
 * emit browser script and object tags that drive the same component on the client. Other members
 * host ActiveX controls in hidden forms to check a PIN or read a device serial.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Reflection;
using System.IO;

namespace NorvoBex.JLBCCA
{
    /// <summary>
    /// Every COM call goes through signx.GetType().InvokeMember with a method name string, so a
    /// misspelled name or wrong argument count only shows up at run time, as an exception that the
    /// surrounding catch logs and converts to a failure value.
    /// </summary>
    class JLBCCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that writes into it changes
        /// what later callers see.
        /// </summary>
        private string[] ProgIDS = new string[2] { "", "" };
        /// <summary>
        /// Null until CAInit succeeds, null again after CAClose; DataVerifyOnServer is the only
        /// method that creates it on its own when it is missing.
        /// </summary>
        private Object signx;
        /// <summary>
        /// Base64 signing certificate text cached by CertInit and fed to ESSGetCertItemInfo and
        /// ESSSignData, so those calls depend on CertInit having run after CAInit.
        /// </summary>
        private string signCert;

        #region 公共方法实现
        /// <summary>
        /// Fixed type code, returned unchanged; the CAType argument of CAInit is not compared with
        /// it.
        /// </summary>
        public override int CAType()
        {
            return 176;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID appears in the CAx object tag from EpClientObj, so server and
                // browser drive the same component class.
                Type Typesignx = System.Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                // If the class is not registered, GetTypeFromCLSID still returns a type but
                // CreateInstance throws, which lands in the catch and returns 0.
                signx = Activator.CreateInstance(Typesignx);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA驱动初始化异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// After this, every method that touches signx throws a NullReferenceException internally
        /// and returns its failure value until CAInit and CertInit run again.
        /// </summary>
        public override void CAClose()
        {
            signx = null;
            signCert = null;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The license must be registered before ESSSignCert is called; the returned value
                // is converted to text but not checked, so a rejected license only surfaces when a
                // later call fails. If signx is null here the method returns 0.
                object license = signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { "YOUR_JLBC_LICENSE_KEY" }).ToString();
                signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA驱动证书初始化异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Item selector 5 is passed with the cached certificate; each GetCert* method
                // differs only in this selector.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 5 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA驱动获取签名证书序列号异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // The item text is expected to be '@'-separated; which segment holds the unit name
                // depends on the issuer check below.
                string certinfo = signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 2 }).ToString();
                string issue = signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString();
                // The issuer is upper-cased first, so the match against the literal is
                // case-insensitive.
                if (issue.ToUpper().Contains("CFCA"))
                {
                    // For "a@b@c" index 2 gives "c"; a string with fewer than three segments
                    // throws IndexOutOfRangeException, which the catch turns into "".
                    return certinfo.Split('@')[2];
                }
                else
                {
                    // For "a@b@c" index 1 gives "b"; text with no '@' throws and yields "".
                    return certinfo.Split('@')[1];
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA驱动获取单位名称异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 4 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA驱动获取证书有效期异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Always reads item selector 1, whatever WhichDN holds.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 1 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns null, not "", when CertInit has not run or CAClose has cleared the
                // field.
                return signCert;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Signs with the cached certificate and the fixed trailing arguments 0 and 1; on
                // exception the log line includes the original data.
                return signx.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, signCert, 0, 1 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA驱动签名异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Convert.ToBoolean returns false for a null result, parses "True"/"False" text
                // case-insensitively, and throws FormatException for any other text, which the
                // catch turns into "". Result convention here is "1" when the signature is valid,
                // "0" when not.
                if (Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData, StrDs, 0 })))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA驱动字符串验签异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Lazy creation lets server-side verification work without a prior CAInit, and the
                // created object stays in signx for later calls.
                if (signx == null)
                {
                    Type Typesignx = System.Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                    signx = Activator.CreateInstance(Typesignx);
                }
                // The license key comes from the JLBCLicenseKey app setting; a missing or empty
                // setting falls back to the built-in literal, the same rule EpClientJS uses.
                string szkey = ConfigurationManager.AppSettings["JLBCLicenseKey"];
                if (string.IsNullOrEmpty(szkey))
                {
                    szkey = "YOUR_JLBC_LICENSE_KEY";
                }
                object license = signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { szkey });
                // Only the original data and the signature are passed; the Cer argument plays no
                // part in the check.
                object VerifyReulst = signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new object[] { OrgDate, Ds, 0 });
                // A null result makes ToString throw, giving ""; an empty result counts as a
                // failed verification.
                if (!string.IsNullOrEmpty(VerifyReulst.ToString()))
                {
                    if (Convert.ToBoolean(VerifyReulst))
                    {
                        // The convention is the reverse of DataVerify: here "0" means verified and
                        // "1" means not verified, while "" means an exception occurred.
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
                WriteLog(LogLevel.Error, "JLBCCA驱动服务器验签异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate from the component on each call; nothing is
                // cached for it.
                return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the recipient certificate by whether strCertPath names an existing file;
        /// File.Exists returns false for null or empty paths, so those fall through to the
        /// certificate on the device.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string Result = "";
            if (File.Exists(strCertPath) == true)
            {
                try
                {
                    ShowLog("\tJLBCCA使用软证书加密");
                    // Strips the PEM header and footer lines and Windows line breaks, leaving bare
                    // base64 for ESSEnvelopEncData; for example "-----BEGIN
                    // CERTIFICATE-----\r\nAB\r\nCD\r\n-----END CERTIFICATE-----" becomes "ABCD".
                    string CertBase64String = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    // These two extra passes remove lone CR or LF characters that the CRLF replace
                    // above does not catch, such as in files saved with Unix line endings.
                    CertBase64String = CertBase64String.Replace("\r", "");
                    CertBase64String = CertBase64String.Replace("\n", "");
                    Result = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, CertBase64String, 0 }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "JLBCCA证书公钥加密异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tJLBCCA使用CA锁加密");
                    // Same envelope call as the file branch, but the certificate text is taken
                    // from the inserted device.
                    string CertBase64String = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                    Result = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, CertBase64String, 0 }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "JLBCCA读Key加密异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            return Result;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decrypts with the device key; the result is converted to text with no further
                // check, and any exception yields "".
                return signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, 0 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA解密异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        #endregion
        #region 前端方式实现
        #region 前端驱动JS和对象

        /// <summary>
        /// Builds client-side script that adds methods to EpCaObj.prototype, each calling the
        /// object tags emitted by EpClientObj through $$ and writing results into elements whose
        /// ids start with the literal token [PID].
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder StrJs = new StringBuilder();
            // The key is spliced into single-quoted script literals, so the generated script
            // carries whatever text the setting holds.
            string szkey = ConfigurationManager.AppSettings["JLBCLicenseKey"];
            if (string.IsNullOrEmpty(szkey))
            {
                szkey = "YOUR_JLBC_LICENSE_KEY";
            }
            //初始化签名证书
            StrJs.AppendLine("EpCaObj.prototype.InitClientCert = function () {  $$('CAx').AddLicense('" + szkey + "');return true;} ");
            //获得签名证书序列号
            StrJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(this.SignCert(), 5);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //获得使用者信息CN
            StrJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN().split('@')[2];$$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //签名证书
            StrJs.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //加密证书
            StrJs.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //锁唯一标志
            StrJs.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';var licensekey = '" + szkey + "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + szkey + "');rtn = $$('CFAx').ReadSerial(4);}catch(ex){ rtn = $$('CFAx').ReadSerial(4);} $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //使用者密钥KEYID
            StrJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //证书有效期
            StrJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =$$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //============扩展功能==============
            //签章信息
            StrJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + szkey + "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + szkey + "');rtn = $$('CFAx').ReadSealInfo();}catch(ex){ rtn = $$('CFAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Passes xh straight to ReadInfoByType; unlike the other readers it writes no result
            // element.
            StrJs.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            //============核心功能==============
            //数据签名
            StrJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //数据验签
            StrJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            //数据加密
            StrJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ this.InitClientCert();return $$('CAx').ESSEnvelopEncData(OrgData,$$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //数据解密
            StrJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + szkey + "'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);  return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            //======================================附加方法验证密码======================================
            //CheckPin
            StrJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}");
            // Reads item selector 1 of the signing certificate, matching the selector GetCertDN
            // uses on the server.
            StrJs.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CAx').ESSGetCertItemInfo(this.SignCert(),1);}");
            // The caller receives the builder itself and may append further script to it.
            return StrJs;
        }

        /// <summary>
        /// The ids CFAx and CAx are the names the generated script looks up; zero width and height
        /// keep the controls invisible on the page.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder StrObj = new StringBuilder();
            StrObj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx' ></object>");
            StrObj.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx' ></object>");
            return StrObj;
        }

        /// <summary>
        /// No script-only variant is produced; the result is an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion
        #region 后端驱动方法

        /// <summary>
        /// The ActiveX control must sit in a container form between BeginInit and EndInit before
        /// its methods can run, which is why a throwaway Form is created here.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit DocEdit1 = null;
            System.Windows.Forms.Form fm = null;
            int re = 0;
            try
            {
                DocEdit1 = new AxIWEBOALib.AxDocEdit();
                fm = new System.Windows.Forms.Form();

                ((System.ComponentModel.ISupportInitialize)(DocEdit1)).BeginInit();
                fm.Controls.Add(DocEdit1);
                ((System.ComponentModel.ISupportInitialize)(DocEdit1)).EndInit();

                // Provider number 19 and the provider name are the same values the browser
                // CheckPin script passes.
                re = DocEdit1.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider");
                // Any value other than 1 maps to 0, and an exception maps to 2, so callers see
                // three outcomes: 1 accepted, 0 rejected, 2 error.
                if (re == 1)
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
                WriteLog(LogLevel.Error, "JLBCCA驱动密码校验失败：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every path, including the early returns, so the form is closed and the
                // control disposed whether or not the check succeeded.
                if (fm != null)
                {
                    fm.Close();
                }
                if (DocEdit1 != null)
                {
                    DocEdit1.Dispose();
                }
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Unlike most members, failures here are logged and then rethrown, so callers must handle
        /// exceptions rather than an empty result.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen OcxToChen = null;
            System.Windows.Forms.Form fm = null;
            try
            {
                OcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(OcxToChen)).BeginInit();
                fm = new System.Windows.Forms.Form();
                fm.Controls.Add(OcxToChen);
                ((System.ComponentModel.ISupportInitialize)(OcxToChen)).EndInit();

                // Serial selector 4 matches the ReadSerial(4) call in the DeviceNum script; a null
                // result becomes "".
                string result = OcxToChen.ReadSerial(4);
                OcxToChen.Dispose();
                if (result == null)
                {
                    result = "";
                }
                return result;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA读取硬件介质号异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
                if (fm != null)
                {
                    fm.Close();
                }
                if (OcxToChen != null)
                {
                    OcxToChen.Dispose();
                }
            }
        }

        /// <summary>
        /// Same flow as GetDeviceNum, except that the supplied license is registered on the control
        /// before the serial is read; exceptions are again rethrown.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen OcxToChen = null;
            System.Windows.Forms.Form fm = null;
            try
            {
                OcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(OcxToChen)).BeginInit();
                fm = new System.Windows.Forms.Form();
                fm.Controls.Add(OcxToChen);
                ((System.ComponentModel.ISupportInitialize)(OcxToChen)).EndInit();
                // Unlike the DeviceNum script, there is no retry without the license when this
                // call fails; the exception goes straight to the catch.
                OcxToChen.XSAddAboutLicense(lic);
                string result = OcxToChen.ReadSerial(4);
                OcxToChen.Dispose();
                if (result == null)
                {
                    result = "";
                }
                return result;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLBCCA读取硬件介质号异常：" + e.Message + Environment.NewLine + "JLBCCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
                if (fm != null)
                {
                    fm.Close();
                }
                if (OcxToChen != null)
                {
                    OcxToChen.Dispose();
                }
            }
        }

        /// <summary>
        /// 客户端参数
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns three fixed entries keyed by original data, public certificate and signature
            // value; nothing is read from the device or from signx.
            Dictionary<string, string> SignInfo = new Dictionary<string, string>();
            SignInfo.Add("数据原文", "MQ==");
            SignInfo.Add("数据公钥", "MIIEFzCCAv+gAwIBAgIFEWMYEVkwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA0MDIwMzI3MDlaFw0yMzA0MDIwMzI3MDlaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOMTIzNDU2Nzg5MDEyMzQ1Njc4QOa1i+ivleS8geS4muWbm0AwMDAwMDAwNjCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBALRbOLlVAU3okC4SYINMLO2l5y78uK0R8w4sLAYkIsTN3tb2Qfqt75+jrGHTxjCvR03yZ0z0pnPvfY+GYr1lB1cLuOFQm1c3A/Op9Hpj+pxScXyS+A2tSWDueg2xqeMZYPNa3GwjT6NMtRbCA66pUkZfcWm0a5Cxe4oSihy6h3QO1edi/O8kiS3fjLStLi1VhowlwFC2kcM752mf0a50fWkPz2B8RLPGU8kG30eIPVH8sgu84BB5m93UbyksCq+UHNP5TGmiw1JNDQlbTIsgctvFK5zVKFLH9AqsizcamMP1I0ptb0pl49LO8swUEhW2v+1cnO23M4wnttwkdJt/3ikCAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDEzOTUyLmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFBfGpF/I4t0B/RmcK30oBexMfKrfMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAj5xUK9ZVhPhtouaVkMmTlbB4Q/t85NmJTAuovYoKLPjQb4VSzpTNwFgdoEmigNtMKh+UFYweq4re6zgtQA/9pGvE2vXMkYVoYI/JR9kq9YzAQgfhV9G6pZuHe4Anjtxm1Bsx6KI9CLE8zb/6bHMMuNkbu5EWLz8/CeC4+HxuXiUHD08cmqGkIsQYCR16Bt/gtKgRIt1zo1zkeGVRFJ6q/b95bTV1iHJyftHgfc0Iqq+AmUNxWJzt3tdztwcLaQXpOo+rydRoYv/h6U1eLnmm0owshd1Y5k1vCzB6YT1PUrYtlaZdLC7P20sfk47U7gGpIPc7cF06HNhRz6Vu9PUKpg==");
            SignInfo.Add("数据签名值", "MIIFtAYJKoZIhvcNAQcCoIIFpTCCBaECAQExDzANBgkqhkiG9w0BAQUFADATBgkqhkiG9w0BBwGgBgQETVE9PaCCBBswggQXMIIC/6ADAgECAgURYxgRWTANBgkqhkiG9w0BAQUFADAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMB4XDTE4MDQwMjAzMjcwOVoXDTIzMDQwMjAzMjcwOVowgYIxCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMQ4wDAYDVQQLEwVVbml0czE5MDcGA1UEAwwwMDQxQE4xMjM0NTY3ODkwMTIzNDU2NzhA5rWL6K+V5LyB5Lia5ZubQDAwMDAwMDA2MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAtFs4uVUBTeiQLhJgg0ws7aXnLvy4rRHzDiwsBiQixM3e1vZB+q3vn6OsYdPGMK9HTfJnTPSmc+99j4ZivWUHVwu44VCbVzcD86n0emP6nFJxfJL4Da1JYO56DbGp4xlg81rcbCNPo0y1FsIDrqlSRl9xabRrkLF7ihKKHLqHdA7V52L87ySJLd+MtK0uLVWGjCXAULaRwzvnaZ/RrnR9aQ/PYHxEs8ZTyQbfR4g9UfyyC7zgEHmb3dRvKSwKr5Qc0/lMaaLDUk0NCVtMiyBy28UrnNUoUsf0CqyLNxqYw/UjSm1vSmXj0s7yzBQSFba/7Vyc7bczjCe23CR0m3/eKQIDAQABo4HzMIHwMB8GA1UdIwQYMBaAFNHb6YiC5d0aj0yqAIy+fPKrG/bZMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jZmNhLmNvbS5jbi9SU0EvY3JsMTM5NTIuY3JsMAsGA1UdDwQEAwIDyDAdBgNVHQ4EFgQUF8akX8ji3QH9GZwrfSgF7Ex8qt8wHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMA0GCSqGSIb3DQEBBQUAA4IBAQCPnFQr1lWE+G2i5pWQyZOVsHhD+3zk2YlMC6i9igos+NBvhVLOlM3AWB2gSaKA20wqH5QVjB6rit7rOC1AD/2ka8Ta9cyRhWhgj8lH2Sr1jMBCB+FX0bqlm4d7gCeO3GbUGzHooj0IsTzNv/pscwy42Ru7kRYvPz8J4Lj4fG5eJQcPTxyaoaQixBgJHXoG3+C0qBEi3XOjXOR4ZVEUnqr9v3ltNXWIcnJ+0eB9zQiqr4CZQ3FYnO3e13O3BwtpBek6j6vJ1Ghi/+HpTV4ueabSjCyF3VjmTW8LMHphPU9Sti2Vpl0sLs/bSx+TjtTuAakg9ztwXToc2FHPpW709QqmMYIBVTCCAVECAQEwKjAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExAgURYxgRWTANBgkqhkiG9w0BAQUFADANBgkqhkiG9w0BAQEFAASCAQA2ACPKOFBcSNoZmfOezl241RHHW7vrJWIk0dbiktT60nNpNnUAKiLv7ZKLZ1uS+9ajp04N7bRoM0hpKZzjRb7HTR2Ev5w5L8ukVasHnf74wqPPKV5Y/+PmFpEYh4KaXZqfDs5c9+LQ//GyV/ZZtSIZHr3qF+tpjM48gWu1WimxYFlwxA+DqZUzzL4bJrAdoNqi7AXaF7uJFD2wPLHsPWweLH9jKkQxq+TQ/TFo8vnrjF4FPP4CMfCi+TyIi3v+TDajbCzP8VF7GBx/qDeWlwSCXOdNISTNGKNiOFc7vQlleOlcSefQz/jdUw1ManzZhLJ+dNhx2QN78DIuKLtM4uwp");
            return SignInfo;
        }
        #endregion
        #endregion
        #region 集团限制

        /// <summary>
        /// Fixed level, returned unchanged.
        /// </summary>
        public override int CheckPinLevel()
        {
            return 9;
        }
        #endregion
    }
}
