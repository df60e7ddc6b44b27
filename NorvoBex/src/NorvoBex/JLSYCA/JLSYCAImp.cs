/*
 * Wraps a COM signing component and two ActiveX controls behind the CommonCA operations, so
 * callers can sign, verify, encrypt, decrypt and read certificate fields through one interface.
 * CAInit creates the COM object and keeps it in signx. CertInit then registers a license and
 * caches the signing certificate in signCert, which the certificate, signing and verification
 * methods read. CAClose clears both fields. DataVerifyOnServer can create and license the object
 * on its own. The EpClient methods only build browser markup and script text that call the same
 * COM members by element id.
 */
using System;
using AxIWEBOALib;
using System.Windows.Forms;
using System.Configuration;
using System.IO;
using System.Text;
using NorvoBex.JLSYCA;
using AxOCXTOCHENLib;
using System.Collections.Generic;

namespace NorvoBex.JLSYCA
{
    class JLSYCAImp:CommonCA
    {
        private String[] ProgIDS = new String[] { "", "" };

        /// <summary>
        /// Holds the COM object that every InvokeMember call here goes through; null until CAInit
        /// succeeds, and null again after CAClose, in which case those calls throw inside their try
        /// blocks and the method returns its failure value.
        /// </summary>
        private Object signx;
        /// <summary>
        /// Signing certificate text returned by the component during CertInit; GetCertSN,
        /// GetCertUnitName, GetCertValidDate, GetCertDN and SignData pass it back to the component,
        /// so CertInit must run before them.
        /// </summary>
        private String signCert;

        public override int CAType()
        {
            // Fixed identifier returned regardless of initialization state; it does not depend on
            // the CAType argument passed to CAInit.
            return 169;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // The class id is the same one EpClientObj writes into the CAx object tag, so
                // server-side and browser-side calls reach the same component; calling CAInit
                // again replaces any earlier instance.
                Type typeOfEssobj = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(typeOfEssobj);
                return 1;
            }
            catch (Exception e)
            {
                // Any failure to resolve or create the class is logged here and reported as 0
                // rather than thrown.
                WriteLog(LogLevel.Error, "JLSYCA驱动初始化异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override String[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls see.
            return ProgIDS;
        }
        //关闭Cainit初始化变量
        public override void CAClose()
        {
            // Clearing signCert as well means a later CertInit is needed before certificate reads
            // or signing give real values.
            signx = null;
            signCert = null;
        }
        //初始化证书用到那些变
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                // The license is added on every CertInit call, before ESSSignCert, using the
                // literal in this line rather than the JLSYLicenseKey setting that
                // DataVerifyOnServer and EpClientJS read.
                signx.GetType().InvokeMember("AddLicense",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] {
                "YOUR_JLSY_LICENSE_KEY"
                    }
                ).ToString();
                // ToString on the result throws if the component returns null, which sends control
                // to the catch and yields 0, leaving signCert at its previous value.
                signCert = signx.GetType().InvokeMember("ESSSignCert",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, null
                    ).ToString();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA驱动证书初始化异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override String GetCertSN()
        {
            try
            {
                // Asks the component for item selector 5 of the cached signing certificate; if
                // CertInit has not run, signCert is null and the result depends on the component.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 5 }
                    ).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA驱动获取签名证书序列号异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override String GetCertUnitName()
        {
            try
            {
                // Item selector 2 gives an '@'-separated string from which one segment is picked
                // below.
                String subject = signx.GetType().InvokeMember("ESSGetCertItemInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 2 }
                    ).ToString();
                // The issuer is requested from the component directly, not derived from signCert,
                // and only used to choose which subject segment to return.
                String issuer = signx.GetType().InvokeMember("ESSGetCertIssuer",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, null
                    ).ToString();
                // The comparison is case-insensitive because both sides are upper-cased, so a
                // mixed-case issuer containing the marker takes the same branch.
                if (issuer.ToUpper().Contains("CFCA"))
                {
                    // For a subject "a@b@c" the split gives ["a","b","c"], so this branch returns
                    // "c" and the other returns "b"; a subject with too few '@' segments throws
                    // IndexOutOfRangeException, which the catch turns into an empty string.
                    return subject.Split('@')[2];
                }
                return subject.Split('@')[1];
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA驱动获取单位名称异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override String GetCertValidDate()
        {
            try
            {
                // Same lookup as GetCertSN with item selector 4; the returned text is passed
                // through unparsed.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 4 }
                    ).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA驱动获取证书有效期异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override String GetCertDN(String WhichDN)
        {
            try
            {
                // Uses item selector 1 of the cached certificate; the WhichDN argument does not
                // influence the call.
                String issuer = signx.GetType().InvokeMember("ESSGetCertItemInfo",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 1 }
                     ).ToString();
                return issuer;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override String GetCertConext()
        {
            try
            {
                // Returns the cached text as is, which is null before CertInit or after CAClose.
                return signCert;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override String SignData(String strData, short nDigest)
        {
            try
            {
                // Signs with the cached certificate and fixed trailing arguments 0 and 1; the
                // nDigest argument does not reach the component.
                return signx.GetType().InvokeMember("ESSSignData",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, signCert, 0, 1 }
                    ).ToString();
            }
            catch (Exception e)
            {
                // The original data is appended to the log entry so a failed signature can be
                // reproduced from the log.
                WriteLog(LogLevel.Error, "JLSYCA签名异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace
                    + "签名原文：" + strData);
                return "";
            }
        }

        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Verification passes only the original data and the signature value to the
                // component; Convert.ToBoolean turns its result into "1" for true and "0" for
                // false, and any exception, including an unconvertible result, gives an empty
                // string.
                if (Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData, StrDs, 0 }
                    )))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA验签异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace
                    + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }

        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            try
            {
                // Creating the object here when signx is null lets server verification work
                // without a prior CAInit; the created instance stays in signx for later calls.
                if (signx == null)
                {
                    Type typeOfEssobj = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                    signx = Activator.CreateInstance(typeOfEssobj);
                }
                // A missing or empty JLSYLicenseKey setting falls back to the literal below, so
                // AddLicense always receives a non-empty key.
                var jlsyKey = ConfigurationManager.AppSettings["JLSYLicenseKey"];
                if (string.IsNullOrEmpty(jlsyKey))
                {
                    jlsyKey = "YOUR_JLSY_LICENSE_KEY";
                }
                // The license is added before every verification, so this method does not depend
                // on CertInit having run.
                signx.GetType().InvokeMember("AddLicense",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] {
                        jlsyKey
                    }
                );
                var result = signx.GetType().InvokeMember("ESSVerifyData",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { OrgDate, Ds, 0 }
                    );
                // Result codes here are "0" when the component result converts to true, "1" when
                // it converts to false or its text is empty, and an empty string when anything
                // throws; a null result throws on ToString and lands in the catch.
                if (!String.IsNullOrEmpty(result.ToString()))
                {
                    if (Convert.ToBoolean(result) == true)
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
                WriteLog(LogLevel.Error, "JLSYCA驱动服务器验签异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override String GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate from the component on each call; nothing is
                // cached.
                return signx.GetType().InvokeMember("ESSEncCert",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, null
                    ).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override String GetEncryptSK(String strData, String strCertPath)
        {
            // File.Exists returns false for a null, empty or missing path, so those cases fall
            // through to encrypting with the certificate read from the device.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tJLSYCA使用软证书加密");
                // The file read and text clean-up run outside the try, so an unreadable file
                // throws to the caller instead of returning an empty string.
                var certPath = System.IO.File.ReadAllText(strCertPath);
                // Strips the PEM markers and line breaks so the component receives bare base64 on
                // one line; "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----"
                // becomes "MIIB". CRLF pairs go first, then any lone CR or LF left over.
                certPath = certPath.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                certPath = certPath.Replace("\r", "");
                certPath = certPath.Replace("\n", "");
                try {
                    return signx.GetType().InvokeMember("ESSEnvelopEncData",
                        System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, certPath, 0 }
                        ).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "JLSYCA证书公钥加密异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tJLSYCA使用CA锁加密");
                try
                {
                    // Fetches the device's encryption certificate and wraps the data with it in
                    // one try, so a failure at either step logs and returns an empty string.
                    String strCert = signx.GetType().InvokeMember("ESSEncCert",
                        System.Reflection.BindingFlags.InvokeMethod, null, signx, null
                        ).ToString();
                    return signx.GetType().InvokeMember("ESSEnvelopEncData",
                        System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, strCert, 0 }
                        ).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "JLSYCA读Key加密异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
        }

        public override String GetDecryptSK(String strData)
        {
            try
            {
                // Decryption passes only the data and a fixed 0; the key is whatever the component
                // holds, with no certificate argument.
                return signx.GetType().InvokeMember("ESSEnvelopDecData",
                    System.Reflection.BindingFlags.InvokeMethod, null, signx, new object[] { strData, 0 }
                    ).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA解密异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // The fallback literal below differs from the one DataVerifyOnServer uses, so client
            // and server can run with different keys when the setting is absent.
            var jlsyKey = ConfigurationManager.AppSettings["JLSYLicenseKey"];
            if (string.IsNullOrEmpty(jlsyKey))
            {
                jlsyKey = "YOUR_JLSY_CLIENT_LICENSE_KEY";
            }

            // Each line defines one method on EpCaObj.prototype that calls the CAx or CFAx element
            // written by EpClientObj; the license key is inserted verbatim between single quotes,
            // so it must not contain a single quote or backslash to keep the script valid.
            script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').AddLicense('" + jlsyKey + "');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(this.SignCert(), 5);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The client always takes segment 2 of the '@'-split name, while GetCertUnitName picks
            // segment 1 or 2 depending on the issuer.
            script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN().split('@')[2];$$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");           
            script.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The CFAx license is added only when the inserted key text is neither 'null' nor
            // empty, then the device serial is read with selector 4, matching GetDeviceNumWithLic
            // on the server side.
            script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var licensekey = '" + jlsyKey + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + jlsyKey + "');var rtn = $$('CFAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =$$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + jlsyKey + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + jlsyKey + "'); var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The client signs with the same fixed trailing arguments 0 and 1 as SignData,
            // fetching the signing certificate fresh from CAx instead of using a cached copy.
            script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypt calls InitClientCert first so the license is added before ESSEnvelopEncData;
            // Decrypt adds it inline instead.
            script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ this.InitClientCert();return $$('CAx').ESSEnvelopEncData(OrgData,$$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + jlsyKey + "'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);  return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertItemInfo(this.SignCert(),1);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Uses the same selector 19 and provider name as the server-side CheckUserPin, but
            // through the iWebOA element, which EpClientObj does not write.
            script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            
            return script;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // The zero-size object tags give the script its CAx and CFAx ids; CAx carries the same
            // class id as CAInit.
            script.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx' ></object>");
            script.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx' ></object>");
            return script;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder on every call, so callers appending to it affect nothing
            // shared.
            StringBuilder script = new StringBuilder();
            return script;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override int CheckUserPin(String strPwd)
        {
            AxDocEdit docEdit = null;
            Form form = null;
            try
            {
                // The ActiveX control is placed in a form that is never shown, inside BeginInit
                // and EndInit, so it is initialized before CheckUserPin is called on it.
                docEdit = new AxDocEdit();
                form = new Form();
                (docEdit as System.ComponentModel.ISupportInitialize).BeginInit();
                form.Controls.Add(docEdit);
                (docEdit as System.ComponentModel.ISupportInitialize).EndInit();
                // Returns 1 only when the control reports exactly 1, 0 for any other answer, and 2
                // when anything throws, letting callers tell a wrong PIN from a failure.
                if (1 == docEdit.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider"))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA驱动密码校验失败：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally {
                if (form != null)
                {
                    // The form is closed and the control disposed on every path, including the
                    // early returns above.
                    form.Close();
                }
                // If the AxDocEdit constructor throws, docEdit is still null at this point.
                if (docEdit != null)
                {
                    docEdit.Dispose();
                }
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override String GetDeviceNum()
        {
            AxOcxToChen ocxToChen = null;
            Form form = null;
            try
            {
                // Hosts the device-reading control in a form that is never shown, the same way
                // CheckUserPin hosts its control.
                ocxToChen = new AxOcxToChen();
                (ocxToChen as System.ComponentModel.ISupportInitialize).BeginInit();
                form = new Form();
                form.Controls.Add(ocxToChen);
                (ocxToChen as System.ComponentModel.ISupportInitialize).EndInit();
                // Selector 4 is the same value the browser script's DeviceNum method passes to
                // ReadSerial.
                var deviceNum = ocxToChen.ReadSerial(4);
                ocxToChen.Dispose();
                // A null serial is returned as an empty string, so callers get null only from the
                // throw below.
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA读取硬件介质号异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                // Unlike most methods here, errors are logged and then rethrown, so callers must
                // handle the exception themselves.
                throw e;
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                }
                if (ocxToChen != null)
                {
                    ocxToChen.Dispose();
                }
            }
        }

        public override String GetDeviceNumWithLic(String lic)
        {
            AxOcxToChen ocxToChen = null;
            Form form = null;
            try
            {
                ocxToChen = new AxOcxToChen();
                (ocxToChen as System.ComponentModel.ISupportInitialize).BeginInit();
                form = new Form();
                form.Controls.Add(ocxToChen);
                (ocxToChen as System.ComponentModel.ISupportInitialize).EndInit();
                // Adds the caller-supplied license to the control before reading the serial;
                // otherwise the steps and error handling match GetDeviceNum.
                ocxToChen.XSAddAboutLicense(lic);
                var deviceNum = ocxToChen.ReadSerial(4);
                ocxToChen.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "JLSYCA读取硬件介质号异常：" + e.Message + Environment.NewLine + "JLSYCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                }
                if (ocxToChen != null)
                {
                    ocxToChen.Dispose();
                }
            }
        }

        public override Dictionary<String, String> T_SignInfo()
        {
            // Builds a new dictionary with the same three fixed base64 values on each call, so
            // callers may change their copy without affecting later calls.
            var res = new Dictionary<String, String>();
            res["数据原文"] = "MQ==";
            res["数据公钥"] = "MIIEFzCCAv+gAwIBAgIFEWgpcgAwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA0MjQwMjU0MjhaFw0yMzA0MjQwMjU0MjhaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOMTIzNDU2Nzg5MDEyMzQ1Njc4QOa1i+ivleWNleS9jeS4iUAwMDAwMDAzNzCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAJc0djBTofZ4+p4ceyvSgoTY3+LsMTwMO6d2IdtGO5XgyLYM7MZjFBuudAXKzOjghhAXA0VsM/NXUnSTMAce2aq9AqZDvLTJbxd3fUaBMKLl1o814dFtghyp6Jju3DEuNEPhjLk3Zr7I9XRCS7FMqN2GwMOScqmjAuZjLNEgVXC9kMN24sQUaALLmz+yTqmdZuJzieAXHMANn4/+4dk4UEAO+JF4VENIaQnuKUXiBXHfm7CzPd9oUlgpCMevNBguWUO4nK9mkl1UH0Ds8kiwn9QNyfuasCjBNOyNV8nUkfKixC5kcfeheqCb2pvwOZUV+hbqUlJUkK1pgic9p4BIYAkCAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDE0NDA3LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFAiz/Ruwv+lQS3mOaTwvVPfORE2NMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAWqeKJrP388G03icVA8JUC/biugmOF/N2BpeRwo2mxPjhGTvMg9gnltxC2vYzM/BF9SOqRkDnVNknvJK6/+mGJPKfuHRWd0gkhYHMwKltG3cLheV3L12jsrWT81obv2GiTg6AXurx6BXJWdLzOQg9wFBqkXwc34vvEbEy95SPhOGJzMp4qp6OwYUu+Xzld2Rj3DA408D0+IUDNRbglfJVxIKuzqMBvJh2s2rbZCT++NEoVmurm6fdTqgdlnBigpCnU21YxGXn5aJG7Cx5/KB1rzc99+KysXJ6idP832WSsKLufDKAdWtrP+nqTPFPtOR1WzoNPSu6m5QKdpj5hLW0yw==";
            res["数据签名值"] = "MIIFtAYJKoZIhvcNAQcCoIIFpTCCBaECAQExDzANBgkqhkiG9w0BAQUFADATBgkqhkiG9w0BBwGgBgQETVE9PaCCBBswggQXMIIC/6ADAgECAgURaClyADANBgkqhkiG9w0BAQUFADAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMB4XDTE4MDQyNDAyNTQyOFoXDTIzMDQyNDAyNTQyOFowgYIxCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMQ4wDAYDVQQLEwVVbml0czE5MDcGA1UEAwwwMDQxQE4xMjM0NTY3ODkwMTIzNDU2NzhA5rWL6K+V5Y2V5L2N5LiJQDAwMDAwMDM3MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAlzR2MFOh9nj6nhx7K9KChNjf4uwxPAw7p3Yh20Y7leDItgzsxmMUG650BcrM6OCGEBcDRWwz81dSdJMwBx7Zqr0CpkO8tMlvF3d9RoEwouXWjzXh0W2CHKnomO7cMS40Q+GMuTdmvsj1dEJLsUyo3YbAw5JyqaMC5mMs0SBVcL2Qw3bixBRoAsubP7JOqZ1m4nOJ4BccwA2fj/7h2ThQQA74kXhUQ0hpCe4pReIFcd+bsLM932hSWCkIx680GC5ZQ7icr2aSXVQfQOzySLCf1A3J+5qwKME07I1XydSR8qLELmRx96F6oJvam/A5lRX6FupSUlSQrWmCJz2ngEhgCQIDAQABo4HzMIHwMB8GA1UdIwQYMBaAFNHb6YiC5d0aj0yqAIy+fPKrG/bZMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jZmNhLmNvbS5jbi9SU0EvY3JsMTQ0MDcuY3JsMAsGA1UdDwQEAwIDyDAdBgNVHQ4EFgQUCLP9G7C/6VBLeY5pPC9U985ETY0wHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMA0GCSqGSIb3DQEBBQUAA4IBAQBap4oms/fzwbTeJxUDwlQL9uK6CY4X83YGl5HCjabE+OEZO8yD2CeW3ELa9jMz8EX1I6pGQOdU2Se8krr/6YYk8p+4dFZ3SCSFgczAqW0bdwuF5XcvXaOytZPzWhu/YaJODoBe6vHoFclZ0vM5CD3AUGqRfBzfi+8RsTL3lI+E4YnMyniqno7BhS75fOV3ZGPcMDjTwPT4hQM1FuCV8lXEgq7OowG8mHazattkJP740ShWa6ubp91OqB2WcGKCkKdTbVjEZeflokbsLHn8oHWvNz334rKxcnqJ0/zfZZKwou58MoB1a2s/6epM8U+05HVbOg09K7qblAp2mPmEtbTLMYIBVTCCAVECAQEwKjAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExAgURaClyADANBgkqhkiG9w0BAQUFADANBgkqhkiG9w0BAQEFAASCAQCONhq21X++3jJHzssvurW7O4Mggzh9aaPgt2HJJbLnfcrSzXZc9HgaRnaAz0fCdTudYs/gQVyrdEq1s/7cKEUBc5ryXpzZQHrCIjz1Uzyq9EpWRN//CnZB0sRSr50J7bpUHD3eUnJQYNmnywnlb2XN4//Y/iUdOGPEqRlwxINfnosY5w0OzPF0+OOHtTJifLip2b6vJx9iGyFrUdCfDJ9eTCk4exCV0TwKxQv/vssnQXNfIqCJqOxFi0kIU4M0Z1BH3vNM9zuiNpQYwQQ055+yoRWWHtZrs/fH5VYJJ+eLcEi7hhTVDCtwtO97u8VtZGzxrs3haqNJ5bZ8sygUYQGt";
            return res;
        }

        public override int CheckPinLevel()
        {
            // Fixed value returned without consulting the device or any field.
            return 9;
        }
    }
}
