/*
 * Wraps a COM signing component, created by CLSID, behind the CommonCA contract: certificate
 * queries, signing, verification, envelope encryption and decryption, plus browser script and
 * object tags that drive the same controls on the client. Calls reach the component through
 * late-bound InvokeMember on the one instance held in signx. The expected order is CAInit to
 * create it, then CertInit to load the license and cache the signing certificate in signCert, then
 * the query, sign and crypto methods that read both fields; CAClose drops them. Most methods log
 * failures through WriteLog and return "", "0", 0 or 2, while the device-number methods rethrow.
 * PIN checks and device-number reads host separate ActiveX wrappers on a new Form instead of using
 * signx.
 */
#pragma warning disable 612,618
#pragma warning disable 0109

using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Reflection;
using System.IO;
using static NorvoBex.CABase;
using System.Windows.Forms;


namespace NorvoBex.ELSANEX
{
    /// <summary>
    /// Every override reads or writes the two fields below, so one instance carries the state of
    /// one certificate session between calls.
    /// </summary>
    class ELSANEXImp : CommonCA
    {
        /// <summary>
        /// Created by CAInit, or lazily by DataVerifyOnServer when still null. Every other method
        /// invokes members on it directly, so while it is null they throw NullReferenceException
        /// inside their try blocks and return their failure value.
        /// </summary>
        private object signx; //guid obj instance
        /// <summary>
        /// Signing certificate text returned by ESSSignCert in CertInit. GetCertSN,
        /// GetCertUnitName, GetCertValidDate, GetCertDN and SignData pass it back to the component,
        /// and GetCertConext returns it as is.
        /// </summary>
        private string signCert; // SignCert

        /// <summary>
        /// Two empty entries; GetProgID returns this same array instance, so a caller that writes
        /// into it changes what later callers see.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };

        public ELSANEXImp()
        {
        }
        /// <summary>
        /// Fixed type code reported to callers of CommonCA; GetCerType reports a separate value.
        /// </summary>
        public override int CAType() {
            return 154;
        }

        #region init init CA，CryptoCom

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <param name="CAType">证书类型</param>
        /// <returns>成功：1，失败：0</returns>
        public override int CAInit(int CAType) {
            // The CAType argument is not read; every call creates a new component instance and
            // replaces any earlier one in signx.
            try {
                // GetTypeFromCLSID does not check registration; if the class is not registered,
                // the CreateInstance call below throws, the catch logs it, and the result is 0.
                Type signxType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(signxType);
                return 1;
            } catch (Exception ex) {
                // Stack trace text is appended to the message so the log alone locates the failing
                // COM call.
                WriteLog(LogLevel.Error, "JQCFCA驱动初始化异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        #endregion

        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy.
            return ProgIDS;
        }

        /// <summary>
        /// CA关闭
        /// </summary>
        public override void CAClose() {
            // After this, methods using signx fail into their catch blocks until CAInit runs
            // again; DataVerifyOnServer re-creates the instance on its own.
            signx = null;
            signCert = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">证书类型 0：LDAP 1：OCSP</param>
        /// <param name="szSignCert">服务器地址（LDAP或OCSP）</param>
        /// <param name="szEncCert">服务器端口</param>
        /// <returns>成功：1，失败：0</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert) {
            // Requires CAInit first. The license must be added before ESSSignCert is called,
            // because the component is invoked in that order here; the ToString on AddLicense's
            // result throws if it returns null, which is also treated as failure. CertType,
            // szSignCert and szEncCert are not read.
            try {
                // 加载许可
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { "LICENSE_KEY_PLACEHOLDER" }).ToString();

                // 读取客户端签名证书
                signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                // Reached only when both calls succeed, so a 1 here means signCert now holds the
                // certificate text the later queries need.
                return 1;
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA证书初始化异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }



        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>返回证书序列号</returns>
        public override string GetCertSN() {
            try {
                // Asks the component for item index 5 of the cached certificate; with signCert
                // null after CAClose, the component receives null and any resulting exception
                // yields "".
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 5 }).ToString();
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取使用者信息
        /// </summary>
        /// <returns>使用者(签名证书)用户名</returns>
        public override string GetCertUnitName() {
            try {
                // Item index 2 is expected to be several parts joined by '@'; the issuer decides
                // below which part is the unit name.
                string strSignerCN = signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 2 }).ToString();
                // ToUpper makes the marker match case-insensitive; the issuer is read from the
                // component's current certificate, not from signCert.
                string cerOrg = signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString();
                if (cerOrg.ToUpper().Contains("CFCA")) {
                    // For example, "x@y@z" splits into ["x","y","z"]: this branch returns "z" and
                    // the else branch returns "y". A value with too few '@' parts throws
                    // IndexOutOfRangeException, which the catch turns into "".
                    return strSignerCN.Split('@')[2];
                } else {
                    return strSignerCN.Split('@')[1];
                }
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>返回证书有效期</returns>
        public override string GetCertValidDate() {
            try {
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 4 }).ToString();
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取颁发者信息
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns>使用者颁发者DN项</returns>
        public override string GetCertDN(string WhichDN) {
            try {
                // The WhichDN argument is not read; the item index is fixed at 1.
                return signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, 1 }).ToString();
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取使用者证书公钥
        /// </summary>
        /// <returns>使用者(签名证书)公钥</returns>
        public override string GetCertConext() {
            try {
                // Returns the cached field without a component call; it is null before CertInit
                // and after CAClose.
                return signCert;
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名函数
        /// </summary>
        /// <param name="strData">签名原文（签名原文需要为base64编码）</param>
        /// <param name="nDigest">签名方式 默认：1（SGD_SHA1）</param>
        /// <returns>签名返回的签名值</returns>
        public override string SignData(string strData, short nDigest) {
            try {
                // strData is passed unchanged, so it must already be in the form the component
                // expects; the trailing 0 and 1 are fixed and the nDigest argument is not read.
                return signx.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, signCert, 0, 1 }).ToString();
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA签名异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="strOrgData">验签原文（验签原文需要为base64编码）</param>
        /// <param name="strCer">验签公钥（验签公钥需要为base64编码）</param>
        /// <param name="StrDs">验签签名值（验签签名值需要为base64编码）</param>
        /// <param name="nDigest">验签方式 默认：1（SGD_SHA1）</param>
        /// <param name="strAddress">验证类型  已废弃</param>
        /// <param name="intPort">验证端口  已废弃</param>
        /// <param name="intSerVerify">验证类型  已废弃</param>
        /// <returns>0：验签失败 1：验签成功</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify) {
            try {
                // Verifies with only the original data and signature value; strCer, nDigest and
                // the server parameters are not passed on. Convert.ToBoolean accepts a bool or a
                // "True"/"False" string; any other result throws and the catch returns "0".
                bool isOK = Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData, StrDs, 0 }));
                if (isOK) {
                    return "1";
                } else {
                    return "0";
                }
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA验签异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace + "验签原文："+strOrgData+"验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        //服务器验证
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds) {
            try {
                // Can run without CAInit: the component is created here when missing, so
                // server-side verification needs no prior session setup.
                if (signx == null) {
                    Type signxType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                    signx = Activator.CreateInstance(signxType);
                }
                // The license comes from the GSJQLicenseKey app setting; if the key is absent the
                // lookup yields null, which is passed to AddLicense unchanged.
                string lic = ConfigurationManager.AppSettings["GSJQLicenseKey"];
                // 加载许可
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { lic });
                //验签
                object result = signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new object[] { OrgDate, Ds, 0 });
                // Note the convention in this method: "0" means the signature verified and "1"
                // means it did not, the reverse of DataVerify. An empty result counts as a failure
                // before Convert.ToBoolean is tried, and a null result throws in ToString and also
                // returns "1" through the catch.
                if (!string.IsNullOrEmpty(result.ToString())) {
                    if (Convert.ToBoolean(result)) {
                        return "0"; //通過
                    } else {
                        return "1";
                    }
                } else {
                    return "1";
                }
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA服务器验签异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns>加密证书公钥</returns>
        public override string GetCertEncrypt() {
            try {
                return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 待加密对称密钥数据的证书加密  strCertPath：服务端加密证书可为空
        /// </summary>
        /// <param name="strData">待加密的对称密钥(Base64)</param>
        /// <param name="strCertPath">对方加密证书路径</param>
        /// <returns>加密后的数据(Base64)</returns>
        public override string GetEncryptSK(string strData, string strCertPath) {
            string EncryptResult;
            // File.Exists returns false for null, empty or missing paths, so any of those selects
            // the key-device branch below.
            if (File.Exists(strCertPath)) {
                ShowLog("\tJQCFCA使用软证书加密");
                // Strips the PEM header and footer lines, leaving the base64 body the component
                // takes as a certificate string.
                string certContext = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                // CRLF pairs were removed above; these two passes clear lone CR or LF characters,
                // so files with any line-ending style yield a single unbroken base64 line.
                certContext = certContext.Replace("\r", "");
                certContext = certContext.Replace("\n", "");
                try {
                    EncryptResult = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, certContext, 0 }).ToString();
                } catch (Exception ex) {
                    WriteLog(LogLevel.Error, "JQCFCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                    EncryptResult = "";
                }
            } else {
                ShowLog("\tJQCFCA使用CA锁加密");
                try {
                    // Reads the encryption certificate from the device on each call rather than
                    // caching it like signCert.
                    string encCert = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                    EncryptResult = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, encCert, 0 }).ToString();
                } catch (Exception ex) {
                    WriteLog(LogLevel.Error, "JQCFCA读Key加密异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                    EncryptResult = "";
                }
            }
            // Empty string when either branch failed; a read error in the file branch happens
            // outside the inner try and propagates to the caller.
            return EncryptResult;
        }

        /// <summary>
        /// 解密（必须要访问ca锁）
        /// </summary>
        /// <param name="strData">加密数据</param>
        /// <returns>返回加密的密钥</returns>
        public override string GetDecryptSK(string strData) {
            try {
                // Needs the device, because the envelope is opened with the private key held
                // there; the 0 mirrors the flag used by ESSEnvelopEncData.
                return signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, 0 }).ToString();
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA数据解密异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #region 绑定客户端密码控件
        /// <summary>
        /// 客户端js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds script that attaches methods to EpCaObj.prototype; $$('CAx') and $$('CFAx')
            // refer to the object tags with those ids emitted by EpClientObj, so both outputs must
            // be placed on the same page.
            StringBuilder sbJS = new StringBuilder();
            string lic = ConfigurationManager.AppSettings["GSJQLicenseKey"];
            // An empty or missing setting falls back to the built-in literal, which is then
            // embedded inside single-quoted script strings.
            if (String.IsNullOrEmpty(lic))
            {
                lic = "LICENSE_KEY_PLACEHOLDER";
            }
            //通用
            sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').AddLicense('" + lic + "');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");//初始化
            // Calls this.SignCert(), which also writes the certificate into the [PID]PublicKey
            // element as a side effect before the serial number is read.
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(this.SignCert(), 5);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//证书序列号
            // Always takes '@' part index 2, whereas GetCertUnitName on the server chooses part 1
            // or 2 by issuer.
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN().split('@')[2];$$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//使用者
            // Each accessor stores its result into an element whose id starts with the literal
            // [PID] token, emitted exactly as written here.
            sbJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");//签名证书
            sbJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");//加密证书
            //通用
            sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var licensekey = '" + lic + "';$$('CFAx').XSAddAboutLicense(licensekey);var rtn = $$('CFAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//设备唯一标识符
            // Like the other accessors, a failure is routed to ThrowEx with a message asking the
            // user to check the key device.
            sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");//客户端使用者密钥标识符
            sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =$$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");//证书有效期
            // Device reads on CFAx add the license right before use, since AddLicense on CAx does
            // not cover that second control.
            sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var licensekey = '" + lic + "';$$('CFAx').XSAddAboutLicense(licensekey); var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");//所有签章信息,相当于读取签章表签章
            sbJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");//读取指定签章信息,相当于读取签章表签章

            // Uses the same fixed arguments 0 and 1 as the server SignData, so client and server
            // signatures are produced alike.
            sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");//签名
            // SingCerInfo is accepted but not passed, matching the server DataVerify call with
            // original, signature and flag 0.
            sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");//验签
            // Calls InitClientCert first so the license is loaded even if the page never called
            // it.
            sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ this.InitClientCert();return $$('CAx').ESSEnvelopEncData(OrgData,$$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");//加密
            // Decryption re-adds the license inline and reports ex.description, which the script
            // engine supplies for COM errors.
            sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + lic + "'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);  return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");//解密
            // Uses the same provider name and the first argument 19 as the server CheckUserPin,
            // through an iWebOA object not emitted by EpClientObj.
            sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");//验证密码
            sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertItemInfo(this.SignCert(),1);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");//客户端证书颁发者
            // The returned builder is new on each call, so callers may append to it freely.
            return sbJS;
        }
        /// <summary>
        /// 客户端控件对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj() {
            StringBuilder c = new StringBuilder();
            // Zero-sized objects load the controls invisibly; the ids must stay CFAx and CAx for
            // the script from EpClientJS to find them.
            c.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'></object>");
            //通用
            c.AppendLine("<object classid='clsid:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx' ></object>");
            // The CAx class id matches the CLSID that CAInit and DataVerifyOnServer create on the
            // server.
            return c;
        }
        /// <summary>
        /// 客户端js（JS调用）
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS() {
            StringBuilder sbJS = new StringBuilder();
            // Returns an empty builder; callers get no extra script from this method.
            return sbJS;
        }
        /// <summary>
        /// clsid
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName() {
            // Empty string; the class ids are emitted directly by EpClientObj instead.
            return "";
        }
        #endregion

        #region 验证密码

        // 密码验证
        /// <summary>
        /// 客户端密码验证
        /// </summary>
        /// <param name="strPwd">密码</param>
        /// <returns>0：验证失败  1：验证成功 2 程序异常</returns>
        public override int CheckUserPin(string strPwd) {
            try {
                // Created per call and hosted on a new Form; the BeginInit/Add/EndInit sequence
                // lets the wrapper create its underlying control before use.
                AxIWEBOALib.AxDocEdit iWebOA = new AxIWEBOALib.AxDocEdit();
                Form f = new Form();
                ((System.ComponentModel.ISupportInitialize)(iWebOA)).BeginInit();
                // Adding the control to a form before EndInit gives it a parent, which the ActiveX
                // wrapper needs before its methods can be invoked.
                f.Controls.Add(iWebOA);
                ((System.ComponentModel.ISupportInitialize)(iWebOA)).EndInit();

                // Any return value other than 1, including error codes from the control, is
                // reported as 0.
                if (iWebOA.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider") == 1) {
                    return 1;
                } else {
                    return 0;
                }
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                // The value 2 separates an exception from a wrong PIN, which returns 0.
                return 2;
            }
        }

        #endregion

        public override int GetCerType()
        {
            // Fixed value unrelated to the CAType code above.
            return 1;
        }
        public override Dictionary<string, string> T_SignInfo() {
            // Returns a new dictionary on each call with three fixed base64 entries labelled
            // original data, public key and signature value, so callers can modify it without
            // affecting later calls.
            return new Dictionary<string, string>() {
                    {"数据原文","MQ=="},
                    {"数据公钥","MIIEFzCCAv+gAwIBAgIFEThBgkIwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xNzEyMTQwOTEyMjJaFw0yMjEyMTQwOTEyMjJaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOOTE1MTAwMDAyMDE4MTEzMjhNQOa1i+ivleS8geS4muS4g0AwMDAwMDAwMjCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAL/A//hIfSiN8Z6uWUsopJAbuP4sl4m/4qBQMi2Rq1rOtvuvOmsOLIn4zPvcNZoD2hkmQCQLfIsgh/PXUHQVBfOSNLCedOnnAoOsn8QokMk9+kuwgqGUh/xkdYsdnqD9e5Mb9Y9nZwgPOWP2uZ8TTHvRoyh1qArOuhOMIqOUs38jGwTyf3AjVYgKMEoKQig7+/FVE3SkxZJahJs8D2Ai6FEdEaL8lyyrbeNRKJS0gMlmJg60nWGIu35+1GpRw60d5J+I4ODFMo1mmGIJZceuK+sG3U8f6AYfYFsW+q0CrH/u9S20EmQP1xZerdA5/JiNcHcq/DbqovNeWQ/AJ8JIbG0CAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDExNzExLmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFHcd9GbZNNrh10xse0jPoe4605XsMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEALE1Uy03U5Mj82FK+hZSMXJC4IaJvo9xPlg5qqU8xZRK5FQCrt8DUXkJx4YTN9rSTH/BustFpqvhPCPQVgv/1YB9qe6Es+gTKruRGmigy4SOu444HyY6727+3zSXjy30Q5/jo0GoWB2BkviIfWDtVZRwdBh/n7XIEr1KrvD3PwIFkxvip150WxnxB9SadThhIcn6beYXJGQSlJ0iyZ1bzyVAZHvJ8bJkgQmb6j8zBveO3sukOkvvLSbIrvd57TOeEHm/e4TGwkoM3UDU42PGPfVkYuhkvUhbszPnnqT5rEE0vnWKYCz8XXaT687nXwYLyBOqP8QkKuJqS+Fko+C6shg=="},
                    {"数据签名值","MIIFtAYJKoZIhvcNAQcCoIIFpTCCBaECAQExDzANBgkqhkiG9w0BAQUFADATBgkqhkiG9w0BBwGgBgQETVE9PaCCBBswggQXMIIC/6ADAgECAgUROEGCQjANBgkqhkiG9w0BAQUFADAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMB4XDTE3MTIxNDA5MTIyMloXDTIyMTIxNDA5MTIyMlowgYIxCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMQ4wDAYDVQQLEwVVbml0czE5MDcGA1UEAwwwMDQxQE45MTUxMDAwMDIwMTgxMTMyOE1A5rWL6K+V5LyB5Lia5LiDQDAwMDAwMDAyMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAv8D/+Eh9KI3xnq5ZSyikkBu4/iyXib/ioFAyLZGrWs62+686aw4sifjM+9w1mgPaGSZAJAt8iyCH89dQdBUF85I0sJ506ecCg6yfxCiQyT36S7CCoZSH/GR1ix2eoP17kxv1j2dnCA85Y/a5nxNMe9GjKHWoCs66E4wio5SzfyMbBPJ/cCNViAowSgpCKDv78VUTdKTFklqEmzwPYCLoUR0RovyXLKtt41EolLSAyWYmDrSdYYi7fn7UalHDrR3kn4jg4MUyjWaYYgllx64r6wbdTx/oBh9gWxb6rQKsf+71LbQSZA/XFl6t0Dn8mI1wdyr8Nuqi815ZD8AnwkhsbQIDAQABo4HzMIHwMB8GA1UdIwQYMBaAFNHb6YiC5d0aj0yqAIy+fPKrG/bZMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jZmNhLmNvbS5jbi9SU0EvY3JsMTE3MTEuY3JsMAsGA1UdDwQEAwIDyDAdBgNVHQ4EFgQUdx30Ztk02uHXTGx7SM+h7jrTlewwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMA0GCSqGSIb3DQEBBQUAA4IBAQAsTVTLTdTkyPzYUr6FlIxckLghom+j3E+WDmqpTzFlErkVAKu3wNReQnHhhM32tJMf8G6y0Wmq+E8I9BWC//VgH2p7oSz6BMqu5EaaKDLhI67jjgfJjrvbv7fNJePLfRDn+OjQahYHYGS+Ih9YO1VlHB0GH+ftcgSvUqu8Pc/AgWTG+KnXnRbGfEH1Jp1OGEhyfpt5hckZBKUnSLJnVvPJUBke8nxsmSBCZvqPzMG947ey6Q6S+8tJsiu93ntM54Qeb97hMbCSgzdQNTjY8Y99WRi6GS9SFuzM+eepPmsQTS+dYpgLPxddpPrzudfBgvIE6o/xCQq4mpL4WSj4LqyGMYIBVTCCAVECAQEwKjAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExAgUROEGCQjANBgkqhkiG9w0BAQUFADANBgkqhkiG9w0BAQEFAASCAQBRQOY+mueiW+VE6brtmOA3eSAudpewB0XsSdgP+7lkkoz5Yv49zKubsMkxOco6Cwv60uDX/KCCnDLXXoMeYiKOc+2YUc04I04S61sSHvHZU2yR/cvZraS5AFlUmaD/OMP4VwLrtwIwg/75KJ0PAdIJZCbzYhnD6/1p6hHicrLU2CU2egCO0Q+ZkhD0aU1nIXsIwQ3aDes27Mt77IlaUb4lS4YDQUjLXwmBFxu/PZSZwxR5KPg1LOI4XkDw/hu821dEk3dWIKqYbrb8Q4zEIz2WKxytzIa7wwkGArph81fxhBU61VKWa4CAdtsFIIPXYXEaT59zSHxZFirjRrepn+gd"}
                };
        }

        /// <summary>
        /// 获取设备DeviceNum
        /// </summary>
        /// <returns>设备介质号</returns>
        public override string GetDeviceNum() {
            // Declared outside the try so it stays visible in both blocks.
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = null;
            try {
                axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                // Same hosting pattern as CheckUserPin; the form is not shown.
                Form f = new Form();
                f.Controls.Add(axOcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();
                // Reads with argument 4, the same value the client DeviceNum script passes; no
                // license is added first, unlike GetDeviceNumWithLic.
                string strSequence = axOcxToChen1.ReadSerial(4);
                // Disposed only on success; when ReadSerial throws, control goes to the catch.
                axOcxToChen1.Dispose();
                return strSequence;
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                // Unlike the other methods, failures are logged and then rethrown, so callers must
                // handle the exception.
                throw ex;
            }
        }

        /// <summary>
        /// Same read as GetDeviceNum, but adds the given license to the control first, mirroring
        /// the client DeviceNum script.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic) {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = null;
            try {
                axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).BeginInit();
                Form f = new Form();
                f.Controls.Add(axOcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen1)).EndInit();
                // Must come after EndInit, because the control has to exist before it accepts the
                // license.
                axOcxToChen1.XSAddAboutLicense(lic);
                string res = axOcxToChen1.ReadSerial(4);
                axOcxToChen1.Dispose();
                // A null serial is turned into "" so callers get a string; exceptions are still
                // rethrown below.
                if (res == null) {
                    res = "";
                }
                return res;
            } catch (Exception ex) {
                WriteLog(LogLevel.Error, "JQCFCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "JQCFCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
        }
    }
}
