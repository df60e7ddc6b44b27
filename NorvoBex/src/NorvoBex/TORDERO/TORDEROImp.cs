/*
 * Adapts a COM signing component to the CommonCA contract for certificate reading, signing,
 * verification and envelope encryption. It loads the component by class ID and calls it late-bound
 * through reflection. CAInit must create the component first; CertInit then adds the license and
 * caches the signing certificate in signCert, which the certificate queries and SignData pass back
 * to the driver. Server-side failures are logged and turned into 0, 2 or an empty string, while
 * the device-number reads rethrow. The class also writes the browser script and object tags that
 * drive the same component on the client, and it hosts ActiveX controls in hidden forms for the
 * PIN check and serial reads.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.TORDERO
{
    /// <summary>
    /// Each override either forwards to the COM object in signx by method name, returns a fixed
    /// value, or emits client markup; no other state is kept beyond the two fields below.
    /// </summary>
    class TORDEROImp: CommonCA 
    {
        #region --------公用方法

        /// <summary>
        /// Returned as-is by GetProgID, so callers always get a two-element array of empty strings.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        /// <summary>
        /// Holds the late-bound COM instance; it is null before CAInit and after CAClose, and every
        /// driver call reaches it via GetType().InvokeMember.
        /// </summary>
        private object signx;//用于操作数字签名
        /// <summary>
        /// Signing certificate text read from the driver in CertInit; it stays empty until then and
        /// is reset by CAClose.
        /// </summary>
        private string signCert = "";

        /// <summary>
        /// Fixed driver number reported to the framework, as the comment inside says.
        /// </summary>
        public override int CAType()
        {
            //驱动编号,不要改动
            return 182;
        }

        /// <summary>
        /// Creates the COM object from its class ID and returns 1, or logs and returns 0 when
        /// creating the instance throws, for example if the class is not registered.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                //此部分为 中金数安 id=TORDERO
                //驱动类库名称
                Type signxType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                //dll中的类名
                signx = Activator.CreateInstance(signxType);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA驱动初始化异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Hands out the shared field itself, so a caller that writes into the array changes what
        /// later calls see.
        /// </summary>
        public override String[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 关闭CA对象
        /// </summary>
        public override void CAClose()
        {
            // After this, methods that use signx throw a NullReferenceException inside their own
            // try and fall back to their logged empty or zero result; only DataVerifyOnServer
            // recreates the object.
            signCert = "";
            signx = null;
        }

        /// <summary>
        /// Needs CAInit first: with signx null the first call throws and the method returns 0. The
        /// license is added before the certificate is read, and AddLicense's own result is
        /// discarded.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { "LICENSE_KEY_PLACEHOLDER" }).ToString();
                // This cached string is what GetCertConext returns and what the item queries and
                // SignData send back to the driver.
                signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA驱动证书初始化异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Asks the driver for item 5 of the cached signing certificate; any driver error
                // gives an empty string.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new Object[] { signCert, 5 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA驱动获取签名证书序列号异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Picks one '@'-separated field from item 2 of the signing certificate, choosing the
        /// position from the issuer text.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string usingUnitInfo = signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new Object[] { signCert, 2 }).ToString();
                // The issuer is upper-cased before the substring test, so the match ignores case.
                if (signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString().ToUpper().Contains("CFCA"))
                {
                    // With the marker, "a@b@c" yields "c"; a value with fewer than three fields
                    // throws IndexOutOfRangeException, which is logged and returned as "".
                    return usingUnitInfo.Split('@')[2];
                }
                else
                {
                    // Without the marker, "a@b@c" yields "b"; a value with no '@' throws and ends
                    // as "".
                    return usingUnitInfo.Split('@')[1];
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA驱动获取单位名称异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Same query as GetCertSN but for item 4 of the cached certificate.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new Object[] { signCert, 4 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA驱动获取证书有效期异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Always queries item 1 of the cached signing certificate.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new Object[] { signCert, 1 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the cached certificate without calling the driver, so it is empty unless
                // CertInit succeeded.
                return signCert;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Signs with the cached certificate and the fixed arguments 0 and 1, the same
                // values the client-side SignData script passes.
                return signx.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null, signx, new Object[] { strData, signCert, 0, 1 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA驱动签名异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the original data and the signature value reach the driver. Its result goes
                // through Convert.ToBoolean: true gives "1", false gives "0", and a non-boolean
                // result throws and is returned as "" after logging.
                if (Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new Object[] { strOrgData, StrDs, 0 })))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA驱动字符串验签异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }

        /// <summary>
        /// Can run without CAInit or CertInit because it creates the COM object when signx is null
        /// and adds the license itself. Here "0" marks a passed check and "1" a failed or empty
        /// one, the reverse of DataVerify's codes.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                //中金数安
                if (signx == null)
                {
                    //驱动类库名称
                    Type signxType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                    //dll中的类名
                    signx = Activator.CreateInstance(signxType);
                }
                // The license comes from the JLBSLicenseKey app setting; a missing or empty
                // setting falls back to the literal below.
                string key = ConfigurationManager.AppSettings["JLBSLicenseKey"];
                if (string.IsNullOrEmpty(key))
                {
                    key = "LICENSE_KEY_PLACEHOLDER";
                }
                // Added on every call before verifying, since this path may not have been through
                // CertInit.
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[]
                        {
                            key
                        });
                object verifyResult = signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new Object[] { OrgDate , Ds, 0 });
                // An empty driver result counts as failure ("1") without attempting the boolean
                // conversion; a null result makes ToString throw and ends as "".
                if (!String.IsNullOrEmpty(verifyResult.ToString()))
                {
                    if (Convert.ToBoolean(verifyResult))
                    {
                        return "0";
                    }
                    return "1";
                }
                return "1";
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA驱动服务器验签异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate straight from the key each time rather than
                // caching it.
                return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If strCertPath names an existing file, the data is enveloped for that certificate file;
        /// otherwise the encryption certificate on the key is used.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                if (File.Exists(strCertPath))//使用软证书加密
                {
                    ShowLog("\tJLBSCA使用软证书加密");
                    // Removes the PEM header and footer lines and CRLF pairs so that only the
                    // base64 body is passed to the driver.
                    string certBase64 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----","").Replace("-----END CERTIFICATE-----","").Replace("\r\n","");
                    // Lone CR and LF are stripped as well, so files with Unix or old Mac line
                    // endings also become one unbroken base64 string.
                    certBase64 = certBase64.Replace("\r","");
                    certBase64 = certBase64.Replace("\n","");
                    // The flag 0 matches the value used for key-based encryption below and in the
                    // client Encrypt script.
                    return signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new Object[] { strData, certBase64, 0 }).ToString();
                }
                else//使用锁证书加密
                {
                    ShowLog("\tJLBSCA使用CA锁加密");
                    string EncCert = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                    // Key-based path: first fetch the encryption certificate, then envelope the
                    // data for it.
                    return signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new Object[] { strData, EncCert, 0 }).ToString();
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA加密异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decrypts with the private key held by the device; failures, including a missing
                // signx, give "".
                return signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, signx, new Object[] { strData, 0 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA解密异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        #endregion

        #region ---------CA 客户端印章对象
        /// <summary>
        /// Builds script that adds methods to EpCaObj.prototype; they call page objects found by
        /// $$('CAx') and $$('CFAx'), which EpClientObj declares. The license key uses the same
        /// setting and fallback as DataVerifyOnServer and is written into the script text.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strJS = new StringBuilder();
            string key = ConfigurationManager.AppSettings["JLBSLicenseKey"];
            if (string.IsNullOrEmpty(key))
            {
                key = "LICENSE_KEY_PLACEHOLDER";
            }
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () {  $$('CAx').AddLicense('" + key + "');return true;} ");
            // Most getters also copy their result into a page element whose id begins with the
            // [PID] token, and on failure call ThrowEx with a hint to check the key.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(this.SignCert(), 5);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Unlike GetCertUnitName, the client always takes the third '@' field and ignores the
            // issuer; an empty field shows an alert and returns undefined.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN().split('@')[2];$$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The license is added only when the key is not the text 'null' and not empty; if
            // adding it or the first read throws, ReadSerial(4) is tried once more without it.
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';var licensekey = '" + key + "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + key + "');rtn = $$('CFAx').ReadSerial(4);}catch(ex){ rtn = $$('CFAx').ReadSerial(4);} $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =$$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Same license-then-retry pattern as DeviceNum, but it reads the seal information into
            // the QZ element.
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + key + "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + key + "');rtn = $$('CFAx').ReadSealInfo();}catch(ex){ rtn = $$('CFAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original data in the page, then signs it with the certificate read fresh
            // from the key and the same fixed arguments as the server SignData.
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // The certificate argument is accepted but not passed on, mirroring the server
            // DataVerify, which also verifies with only data and signature.
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Calls InitClientCert first so the license is added before enveloping with the key's
            // encryption certificate.
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ this.InitClientCert();return $$('CAx').ESSEnvelopEncData(OrgData,$$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Adds the license itself before decrypting; the error text appends the exception's
            // description.
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + key + "'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);  return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Uses the same fixed arguments as the server-side CheckUserPin, through a page object
            // with id iWebOA.
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('CAx').ESSGetCertItemInfo(this.SignCert(),1);}");

            return strJS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            // The ids here must match the $$('CFAx') and $$('CAx') lookups in EpClientJS; the CAx
            // class ID is the same one CAInit loads on the server.
            script.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx' ></object>");
            script.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx' ></object>");
            return script;
        }
        
        /// <summary>
        /// Returns an empty builder, so no extra script is added by this driver.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();

            return script;
        }

        /// <summary>
        /// Empty name: this driver names no separate ActiveX download.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion

        #region ---------签名客户端 签名客户端调用对象

        /// <summary>
        /// 验证后的印章编号 0:验证失败 1:验证成功 2:验证出现异常
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // The control is placed on an unshown Form between BeginInit and EndInit so that its
            // underlying ActiveX object gets created before CheckUserPin is called.
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            Form form = null;
            try
            {
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                form = new Form();
                axDocEdit.BeginInit();
                form.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // Only a return of exactly 1 gives 1; any other value gives 0, and an exception
                // gives 2.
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
                WriteLog(CABase.LogLevel.Error, "JLBSCA驱动密码校验失败：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every path, so the temporary form is closed and the control disposed
                // whether the check passed, failed or threw.
                if (form != null)
                {
                    form.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
        }

        /// <summary>
        /// Fixed value; the comment inside gives its meaning.
        /// </summary>
        public override int GetCerType()
        {
            //1 双证书，2 单证书
            return 1;
        }

        /// <summary>
        /// Hosts the control on an unshown form, as CheckUserPin does, and reads serial type 4 from
        /// the device.
        /// </summary>
        public override String GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen cfaObj = null;
            Form form = null;
            try
            {
                cfaObj = new AxOCXTOCHENLib.AxOcxToChen();
                cfaObj.BeginInit();
                form = new Form();
                form.Controls.Add(cfaObj);
                cfaObj.EndInit();
                string strRtn = cfaObj.ReadSerial(4);//设备唯一标识
                cfaObj.Dispose();
                // A null serial is turned into an empty string, so a successful read never returns
                // null.
                if (strRtn == null)
                {
                    strRtn = "";
                }
                return strRtn;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA读取硬件介质号异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                // Unlike most methods here, the error is logged and then rethrown instead of being
                // turned into an empty result.
                throw e;
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                }
                cfaObj.Dispose();
            }
        }

        /// <summary>
        /// Same as GetDeviceNum, but the caller's license is added before the read, in the order
        /// the client DeviceNum script uses.
        /// </summary>
        public override String GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen cfaObj = null;
            Form form = null;
            try
            {
                cfaObj = new AxOCXTOCHENLib.AxOcxToChen();
                cfaObj.BeginInit();
                form = new Form();
                form.Controls.Add(cfaObj);
                cfaObj.EndInit();
                cfaObj.XSAddAboutLicense(lic);
                string strRtn = cfaObj.ReadSerial(4);//设备唯一标识
                cfaObj.Dispose();
                if (strRtn == null)
                {
                    strRtn = "";
                }
                return strRtn;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JLBSCA读取硬件介质号异常：" + e.Message + Environment.NewLine + "JLBSCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                }
                cfaObj.Dispose();
            }
        }

        /// <summary>
        /// Returns a fixed sample of original data, certificate and signature value under three
        /// labels, independent of any device or of the COM object.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
                {
                    {"数据原文","MQ=="},
                    {"数据公钥","MIIEFzCCAv+gAwIBAgIFEYZ2Q1AwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA3MTkwODMxMzZaFw0yMzA3MTkwODMxMzZaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBaNjY2NjY2NjY2NjY2NjY2NjY2QOa1i+ivleWNleS9jeWFrUAwMDAwMDAwMzCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAOiEIX+OAbcbiIWV/irWxNj9tzaJY3pQxUrtTohztHk1kGo69FK1C0FTxF82RYAwLV3hCfGpKBj5vqTmc6gt1c+Tt014pUlCXykQKgHoJc37DqHpfpj4AtA64AzJ5TiBwjJDfSyLngGWwnn1BTl7H65OqxUDsXiiDE12BtSBl85pScpMaAqKlaQVV0DdaeHm4/QWz9AWIntDRXOD8/NLpKVrnIIPBF6rLIT4TqIdT+Sq2CIIR3NYYSp0GaX3jbkL5I+2jYSVb3J2weFDV5D8NEgBl/60tyLHM+xz3WNE/QCG3yWzZRryYnvxyna/Qi3Grnrz+27nVZP2n+WPF8Sy8gMCAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDE2MDU3LmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFKkAeGBgOazsgpWp4K4gc24HkScdMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAdOQJmgkAi9KBmTwZKQrIXDVBw1TR994vEzcwOueZAzMOS3NVC1MmTdbYwDboixtQhf4SVhzhB5tvwVURScbjmhKbaHpGOE5kV7tvf56rRpQbWrhhfwXytfnwYNAyzcF6FBos82nfy0YXOWrgpA5Kjt5VkMckBNxFjtv8Kjsi8gB4gmIv4e9DLp7hUdGFXSXUyoIZHJ5OmAdErf7P4AeiBLQopXOrOpOstQnpkYXz5pJeeCbn44OVuT+N89GkY6xxdT0QzrZqs9+Fvb2A0nSZutm73t3MZWEbFw9ZQ/c4y0rAGpyAuiZinC5ezu2r5KxtLjRY/CADT8hNB6VToSFG8A=="},
                    {"数据签名值","MIIFtAYJKoZIhvcNAQcCoIIFpTCCBaECAQExDzANBgkqhkiG9w0BAQUFADATBgkqhkiG9w0BBwGgBgQETVE9PaCCBBswggQXMIIC/6ADAgECAgURhnZDUDANBgkqhkiG9w0BAQUFADAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMB4XDTE4MDcxOTA4MzEzNloXDTIzMDcxOTA4MzEzNlowgYIxCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMQ4wDAYDVQQLEwVVbml0czE5MDcGA1UEAwwwMDQxQFo2NjY2NjY2NjY2NjY2NjY2NjZA5rWL6K+V5Y2V5L2N5YWtQDAwMDAwMDAzMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA6IQhf44BtxuIhZX+KtbE2P23NoljelDFSu1OiHO0eTWQajr0UrULQVPEXzZFgDAtXeEJ8akoGPm+pOZzqC3Vz5O3TXilSUJfKRAqAeglzfsOoel+mPgC0DrgDMnlOIHCMkN9LIueAZbCefUFOXsfrk6rFQOxeKIMTXYG1IGXzmlJykxoCoqVpBVXQN1p4ebj9BbP0BYie0NFc4Pz80ukpWucgg8EXqsshPhOoh1P5KrYIghHc1hhKnQZpfeNuQvkj7aNhJVvcnbB4UNXkPw0SAGX/rS3Iscz7HPdY0T9AIbfJbNlGvJie/HKdr9CLcauevP7budVk/af5Y8XxLLyAwIDAQABo4HzMIHwMB8GA1UdIwQYMBaAFNHb6YiC5d0aj0yqAIy+fPKrG/bZMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jZmNhLmNvbS5jbi9SU0EvY3JsMTYwNTcuY3JsMAsGA1UdDwQEAwIDyDAdBgNVHQ4EFgQUqQB4YGA5rOyClangriBzbgeRJx0wHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMA0GCSqGSIb3DQEBBQUAA4IBAQB05AmaCQCL0oGZPBkpCshcNUHDVNH33i8TNzA655kDMw5Lc1ULUyZN1tjANuiLG1CF/hJWHOEHm2/BVRFJxuOaEptoekY4TmRXu29/nqtGlBtauGF/BfK1+fBg0DLNwXoUGizzad/LRhc5auCkDkqO3lWQxyQE3EWO2/wqOyLyAHiCYi/h70MunuFR0YVdJdTKghkcnk6YB0St/s/gB6IEtCilc6s6k6y1CemRhfPmkl54Jufjg5W5P43z0aRjrHF1PRDOtmqz34W9vYDSdJm62bve3cxlYRsXD1lD9zjLSsAanIC6JmKcLl7O7avkrG0uNFj8IANPyE0HpVOhIUbwMYIBVTCCAVECAQEwKjAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExAgURhnZDUDANBgkqhkiG9w0BAQUFADANBgkqhkiG9w0BAQEFAASCAQDAOZmi0GcniJBY0OMAlF5Hm5sGrN6qJW/zMoTALWqkhSYpqgu16PLXWP/fS+7LnrF4ZUsxWOfVmNovOd0VdrvUC1MRKqFWCBAHASIKdNVEtxZ1Hm015BLCwUoMOHWW3RFi3sbaVfrHdAN6AHQIJ/2larthnZaUzFj2MKrlfJ86WlkC59UfGkhiwaUPA5HCy0IxIt4bB142em9Ub5bUJyY+USZ5NWFbiCtmG/MQIm5DmmymYo3ibowkGdOFFW2+TRTLBkMY7GdCdycNzPgIvHu1SOwZmIDzg3wC1GmcSmpacFA3Pfn0pvFA/FKmR8gGtUHCtv4SkzbY8jDQJuuA430n"}
                };
        }
        /// <summary>
        /// Fixed level value returned without consulting the device.
        /// </summary>
        public override int CheckPinLevel()
        {
            return 9;
        }

        #endregion
    }
}
