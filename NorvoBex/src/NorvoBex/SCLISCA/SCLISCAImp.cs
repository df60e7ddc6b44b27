using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
namespace NorvoBex.SCLISCA
{
    /// <summary>
    /// Adapts a COM signing component to the CommonCA contract by calling all of its members
    /// late-bound through InvokeMember. The expected call order is CAInit (creates signx), then
    /// CertInit (license, module list, cached signature certificate), then the certificate query
    /// methods. Only DataVerifyOnServer creates the component itself and can run without that
    /// order.
    /// </summary>
    class SCLISCAImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID, so every caller receives this same array instance and a
        /// change made by one caller is seen by the next.
        /// </summary>
        string[] ProgIDS = { "", "" };

        /// <summary>
        /// Late-bound COM instance, null until CAInit or DataVerifyOnServer creates it and cleared
        /// again by CAClose. Other methods do not recreate it, so after CAClose their calls throw
        /// NullReferenceException, which each catch block logs and turns into its failure value.
        /// </summary>
        object signx;
        /// <summary>
        /// Certificate string from ESSSignCert, captured once in CertInit and passed to
        /// ESSGetCertItemInfo by the query methods. Null before CertInit and after CAClose.
        /// </summary>
        string signCert;

        public override int CAType()
        {
            return 147;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID appears in DataVerifyOnServer and in the CAx object tag of
                // EpClientObj, so all three must change together.
                Type t = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                // Throws when the class is not registered on the machine; the catch below reports
                // that to the caller as 0.
                signx = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override void CAClose()
        {
            // After this only DataVerifyOnServer recreates signx; every other member depends on
            // CAInit being called again.
            signx = null;
            signCert = null;
        }
        /// <summary>
        /// The parameters are not forwarded to the component. Success depends only on GetCAModule
        /// returning a non-empty string, so an empty signCert still yields 1.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The ToString result is discarded, but a null return from AddLicense would still
                // throw here and end in the catch with 0.
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { "YOUR_SCLIS_LICENSE_KEY" }).ToString();
                string module = signx.GetType().InvokeMember("GetCAModule", BindingFlags.InvokeMethod, null, signx, new object[] { "http://203.0.113.10:9890/calist/sm2calist" }).ToString();
                // Read after license and module setup, the same sequence the client script follows
                // (InitClientCert, then SignCert).
                signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                if (!string.IsNullOrEmpty(module))
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA证书初始化异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
         
        }

        public override string GetCertSN()
        {
            try
            {
                // Passes the cached certificate with item index 5; any component exception becomes
                // an empty string.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 5 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // The component returns an '@'-separated string, and the unit name is taken from
                // one of its fields.
                string temp = signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 2 }).ToString();
                // The issuer comes from a separate no-argument call, not from signCert. When it
                // contains the marker, field 2 is used, otherwise field 1: for "a@b@c" that gives
                // "c" or "b". Too few fields throws IndexOutOfRangeException, which returns "".
                if (signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString().ToUpper().Contains("CFCA"))
                    return temp.Split('@')[2];
                else
                    return temp.Split('@')[1];
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Same lookup as GetCertSN but with item index 4.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 4 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Always requests item index 1; WhichDN is not sent to the component, so every
                // value of it gives the same result.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 1 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the value cached by CertInit without calling the component; null if
                // CertInit has not run or CAClose cleared it.
                return signCert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Re-reads the signature certificate instead of using signCert, so a device
                // swapped after CertInit signs with its own certificate.
                string strCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                // Arguments mirror the browser SignData in EpClientJS: data, certificate, 0, 1.
                return signx.GetType().InvokeMember("ESSSignDataEx", BindingFlags.InvokeMethod, null, signx, new object[] { strData, strCert, 0, 1 }).ToString();
            }
            catch (Exception ex)
            {
                // The original data is written into the error log along with the stack trace.
                WriteLog(LogLevel.Error, "SCLISCA签名异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {

                // The component takes data, signature, certificate, which is not this method's
                // parameter order. Convert.ToString turns a null result into "", which maps to "0"
                // rather than throwing. A component "0" is reported as "1" (valid).
                if (Convert.ToString(signx.GetType().InvokeMember("ESSVerifyDataEx", BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData, StrDs, strCer, 0 })) == "0")
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                // Logs data, certificate and signature so a failed verification can be reproduced.
                WriteLog(LogLevel.Error, "SCLISCA验签异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }

        }
        /// <summary>
        /// 服务端验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Lazy creation lets server-side verification work without CAInit and after
                // CAClose.
                if (signx == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                    signx = Activator.CreateInstance(t);
                }
                // The license comes from the SCLISLicenseKey appSetting, with the placeholder used
                // when it is missing or empty.
                string license = System.Configuration.ConfigurationManager.AppSettings["SCLISLicenseKey"];
                if (string.IsNullOrEmpty(license))
                    license = "YOUR_SCLIS_LICENSE_KEY";
                // License and module setup run on every call because this path cannot rely on
                // CertInit having run.
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { license });
                signx.GetType().InvokeMember("GetCAModule", BindingFlags.InvokeMethod, null, signx, new object[] { "http://203.0.113.10:9890/calist/sm2calist" });
                // Return codes here are "0" when the component returns "0", and "1" for any other
                // string, an empty result or an exception. That is the reverse of DataVerify,
                // where "1" means valid.
                object temp = signx.GetType().InvokeMember("ESSVerifyDataEx", BindingFlags.InvokeMethod, null, signx, new object[] { OrgDate, Ds, Cer, 0 });
                // A null result makes ToString throw, and the catch then returns "1".
                if (!string.IsNullOrEmpty(temp.ToString()))
                {
                    if (temp.ToString() == "0")
                        return "0";
                    else
                        return "1";
                }
                else
                    return "1";

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA服务器验签异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }

        }
        public override string GetCertEncrypt()
        {
            try
            {
                // Read from the device on every call; the encryption certificate is never cached.
                return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string temReturn;
            // File.Exists returns false for null, empty or invalid paths, so those fall through to
            // the device certificate branch.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSCLISCA使用软证书加密");
                // Removes the PEM markers and line breaks to leave only the base64 body. For
                // example, "-----BEGIN CERTIFICATE-----\r\nABC\r\nDEF\r\n-----END
                // CERTIFICATE-----" becomes "ABCDEF". ReadAllText sits outside the try, so a read
                // error reaches the caller.
                string strkey = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                // Removing lone "\r" and then "\n" after "\r\n" handles files with any of the
                // three line-ending styles.
                strkey = strkey.Replace("\r", "");
                strkey = strkey.Replace("\n", "");
                try
                {
                    temReturn = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, strkey, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCLISCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                    temReturn = "";
                }
            }
            else
            {
                ShowLog("\tSCLISCA使用CA锁加密");
                try
                {
                    string keyEncCer = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                    // Two component calls: fetch the device's encryption certificate, then
                    // envelope the data to it.
                    temReturn = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, keyEncCer, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCLISCA读Key加密异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                    temReturn = "";
                }
            }
            // An empty string means encryption failed in either branch.
            return temReturn;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // No certificate is passed, so the component chooses the decryption key from its
                // current device state.
                return signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA数据解密异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        //计算客户端的js
        public override StringBuilder EpClientJS()
        {
            // The script adds methods to EpCaObj.prototype and expects the page to define EpCaObj,
            // $$ and ThrowEx. It also needs elements with ids CAx and CFAx (emitted by
            // EpClientObj) and iWebOA (used by CheckPin, not emitted there).
            StringBuilder js = new StringBuilder();
            // The license is placed inside single-quoted script literals, so it must contain no
            // single quote or backslash.
            string license = System.Configuration.ConfigurationManager.AppSettings["SCLISLicenseKey"];
            if (string.IsNullOrEmpty(license))
                license = "YOUR_SCLIS_LICENSE_KEY";
            // "[PID]" in the element ids is emitted verbatim; this method does not replace it.
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').AddLicense('" + license + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/sm2calist');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(this.SignCert(), 5);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Always takes field 2 of the '@' string, whereas GetCertUnitName chooses field 1 or 2
            // from the issuer.
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN().split('@')[2];$$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('CAx').ESSDeviceNum(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =$$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original data and the signature in hidden fields as well as returning the
            // signature.
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignDataEx(OrgData, this.SignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false for an empty certificate or signature without calling the component.
            // Comparing with 0 matches the "0 means valid" rule in DataVerify.
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return $$('CAx').ESSVerifyDataEx(OrgData, SinInfo,SingCerInfo, 0) == 0 ;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Calls InitClientCert first so encryption works without prior setup; Decrypt inlines
            // the same license and module calls.
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ this.InitClientCert();return $$('CAx').ESSEnvelopEncData(OrgData, this.EncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            js.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + license + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/sm2calist'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);  return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{  return $$('CAx').ESSGetCertItemInfo(this.SignCert(),1);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Same arguments as the server-side CheckUserPin below.
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return js;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder js = new StringBuilder();
            // CFAx is the id the QianZhangInfo and ReadQianZhangInfo script methods address; CAx
            // uses the CLSID from CAInit.
            js.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'></object>");
            js.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            return js;
        }
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this type contributes no extra script.
            StringBuilder js = new StringBuilder();
            return js;
        }
        public override string EpClientAxdName()
        {
            // An empty name is returned.
            return "";
        }

        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen odKey = null;
            try
            {
                // The ActiveX wrapper is created between BeginInit and EndInit and added to a
                // Form's Controls before EndInit, the usual WinForms pattern for hosting such
                // controls.
                odKey = new AxOCXTOCHENLib.AxOcxToChen();
                System.ComponentModel.ISupportInitialize initializer = odKey;
                initializer.BeginInit();
                Form frm = new Form();
                frm.Controls.Add(odKey);
                initializer.EndInit();
                string serial = odKey.ReadSerial(4);
                // Disposed only after a successful read; on an exception control goes straight to
                // the catch.
                odKey.Dispose();
                return serial;
            }catch(Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                // Unlike the other members, the failure is rethrown to the caller after logging
                // rather than mapped to a return value.
                throw ex;
            }
            finally
            { }

        }

        public override int CheckUserPin(string strPwd)
        {

            try
            {
                AxIWEBOALib.AxDocEdit iwebOA = new AxIWEBOALib.AxDocEdit();
                Form frm = new Form();
                System.ComponentModel.ISupportInitialize initializer = iwebOA;
                initializer.BeginInit();
                frm.Controls.Add(iwebOA);
                initializer.EndInit();
                // Uses the same arguments as the browser CheckPin in EpClientJS.
                if (iwebOA.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider") == 1)
                {
                    // 1 means the control accepted the PIN; any other control result maps to 0.
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch(Exception ex)
            {
                WriteLog(LogLevel.Error, "SCLISCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SCLISCA错误堆栈为：" + ex.StackTrace);
                // 2 separates a hosting or call failure from a rejected PIN (0).
                return 2;
            }
        }

        public override int GetCerType()
        {
            // A fixed value is returned.
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built per call, so callers may change it freely. The keys name
            // the original data, the public certificate and the signature value, all held as
            // constant base64 text.
            Dictionary<string, string> rtnDic = new Dictionary<string, string>();
            rtnDic.Add("数据原文", "MQ==");
            rtnDic.Add("数据公钥", "MIICsTCCAlagAwIBAgIFESQ5OWUwDAYIKoEcz1UBg3UFADAlMQswCQYDVQQGEwJDTjEWMBQGA1UECgwNQ0ZDQSBTTTIgT0NBMTAeFw0xNzEwMTgwNjI0MDNaFw0yMjEwMTgwNjI0MDNaMIGPMQswCQYDVQQGEwJjbjESMBAGA1UECgwJQ0ZDQSBPQ0ExMRQwEgYDVQQLDAtzaGFyZXN1bnNtMjEbMBkGA1UECwwSQnVzaW5lc3MgQ3VzdG9tZXJzMTkwNwYDVQQDDDAwNDFAMDUxMjUwMTE5NzIwMzAzNTE3MkDmtYvor5XkuKrkurrkuIlAMDAwMDAwMDEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATdU1QHJWOqhfonEhHnmi37TLWZI4zuaaQFpBhfiTqsHLccM9cenhxCMI8WX3lslYTghoGuz3v+KF8U9BIlXGYao4IBBDCCAQAwHwYDVR0jBBgwFoAUXJNYIFokc1YQG2RQEOzpp8oHQREwDAYDVR0TAQH/BAIwADBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDcGA1UdHwQwMC4wLKAqoCiGJmh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vU00yL2NybDExNjAuY3JsMA4GA1UdDwEB/wQEAwIGwDAdBgNVHQ4EFgQUhTLaWSFguqblOce7Hn4x2qnW6jgwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAwGCCqBHM9VAYN1BQADRwAwRAIgJ/AkCcMEtn8v3DM2mdzcHS4AnJ5Oi8mLn6CdPArXk/wCIBDQDictr9OIEiOa+D1ZyK/9lZlv2diMLY8gh9fwLrkU");
            rtnDic.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAABvsJOYDi43ZTT45NV5gGaqRb8KTG+pnOfNNHpSeHCa5wAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAcHX/M6aQ8KhQVOjBgGwzF0eV8mUb7xLaCS3FRMa1x4E=");
            return rtnDic;
        }

    }
}
