/*
 * Adapts a COM signing component, created by CLSID and driven through late-bound InvokeMember
 * calls, to the CommonCA contract. It covers certificate reading, signing, verification, envelope
 * encryption and decryption, and the browser-side script and object markup. CAInit creates the
 * component into signx; CertInit then licenses it and caches the signing certificate in signCert,
 * which the certificate and signing methods read, and CAClose clears both fields. Each COM call
 * sits in a try block that logs and returns an empty string, 0 or a failure code instead of
 * throwing, so callers see failures only through those values. DataVerifyOnServer creates the
 * component itself when none exists, while CheckUserPin and GetDeviceNumWithLic host their own
 * ActiveX controls in a Form that is never shown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Reflection;
using System.IO;
using NorvoBex.THCFCA;
using AxOCXTOCHENLib;
using AxIWEBOALib;
using System.ComponentModel;
using CA_TYPE = NorvoBex.AlvorioCAType.EpCATypes;

namespace NorvoBex.THCFCA
{
    /// <summary>
    /// THCFCA驱动实现类
    /// </summary>
    internal class THCFCAImp : CommonCA
    {
        //THCFCA Key标识ID
        private string[] ProgIDS = new string[] { "", "" };

        //驱动对象
        private object signx;
        //签名证书
        private string signCert;

        /// <summary>
        /// 获取CA证书类型
        /// </summary>
        /// <returns>CA类型标识</returns>
        public override int CAType()
        {
            return (int)CA_TYPE.THCFCA;
        }
        /// <summary>
        /// 初始CA证书环境
        /// </summary>
        /// <param name="CAType">CAType=1(UFIDA)、CAType = 2(THCFCA)</param>
        /// <returns>0为失败；1为成功</returns>
        public override int CAInit(int CAType)
        {
            // Type.GetTypeFromCLSID does not fail for an unregistered CLSID, so a missing
            // component surfaces when Activator.CreateInstance runs; that exception is caught
            // below and turned into 0.
            try
            {
                //动态加载Type类型
                Type signxType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));

                // The instance is kept in signx, and every later late-bound call dispatches on it
                // by method name, so CAInit must run before CertInit and the certificate methods.
                signx = Activator.CreateInstance(signxType);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA驱动初始化异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取控件ProgID标识
        /// </summary>
        /// <returns>CA驱动控件头标识</returns>
        public override string[] GetProgID()
        {
            // Returns the field's own two-element array, so a caller that writes into it changes
            // what later calls see.
            return ProgIDS;
        }

        /// <summary>
        /// 关闭CA环境
        /// </summary>
        public override void CAClose()
        {
            // After this, any method that uses signx throws a NullReferenceException inside its
            // try block and returns its failure value, until CAInit runs again; DataVerifyOnServer
            // is the exception, because it recreates the component.
            signx = null;
            signCert = null;
        }

        /// <summary>
        /// THCFCA证书初始化
        /// </summary>
        /// <param name="CertType">CertType=1(Netca) CertType=2(Cfca) CertType=3(Vallemex)</param>
        /// <param name="szSignCert">签名证书公钥</param>
        /// <param name="szEncCert">加密证书公钥，可为空</param>
        /// <returns>0为失败；1为成功</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Registers the license with the component first and then reads the signing
            // certificate into signCert, which GetCertSN, GetCertUnitName, GetCertValidDate,
            // GetCertDN, GetCertConext and SignData pass back to the component; if signx is null
            // or either call returns null, the exception yields 0 and signCert keeps its previous
            // value.
            try
            {
                //许可证Key
                string strLicneseKey = signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { "THCFCA_LICENSE_KEY_PLACEHOLDER" }).ToString();
                //签名证书
                signCert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA证书初始化异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>证书序列号</returns>
        public override string GetCertSN()
        {
            // Asks the component for one item of signCert, chosen by the Signx_CertInfo value cast
            // to int; a null result makes ToString throw, which is logged and returned as an empty
            // string.
            try
            {
                //序列号
                string rtn = signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, (int)Signx_CertInfo.CertInfo_SerialNumber }).ToString();
                return rtn;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA证书获取序列号异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书使用者信息(单位)
        /// </summary>
        /// <returns>证书使用者单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // The subject text is split on '@' and one field is picked according to the issuer
                // name read on the next line.
                string SubjectDN = signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, (int)Signx_CertInfo.CertInfo_CN }).ToString();
                string Issue = signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString();

                // The issuer comparison is case-insensitive because both sides are upper-cased, so
                // any issuer containing those letters in any case takes the first branch.
                if (Issue.ToUpper().Contains("CFCA"))
                {
                    // Example: a subject of "a@b@c@d" gives "c" here and "b" in the other branch;
                    // a subject with fewer '@'-separated parts than the index needs throws
                    // IndexOutOfRangeException, which the catch turns into an empty string.
                    return SubjectDN.Split('@')[2];
                }
                else
                {
                    return SubjectDN.Split('@')[1];
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>证书有效期</returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Same lookup as GetCertSN with the deadline item; the text is returned exactly as
                // the component formats it.
                string validDate = signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, (int)Signx_CertInfo.CertInfo_DeadLine }).ToString();
                return validDate;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN">在DN域验证中是否需要取得证书的哪部分，在证书驱动中此参数不能为空</param>
        /// <returns>证书颁发者</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Always reads the issuer DN item of the cached signing certificate, whatever
                // value WhichDN holds.
                string rtn = signx.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, signx, new object[] { signCert, (int)Signx_CertInfo.CertInfo_IssueDN }).ToString();
                return rtn;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns>签名证书公钥</returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached field directly, so it is null before a successful CertInit or
                // after CAClose; the try block cannot fail here.
                return signCert;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData">原文</param>
        /// <param name="nDigest">摘要类型默认传1,摘要算法，参数值为1（SHA-1） 或 2（SM3）</param>
        /// <returns>签名结果</returns>
        public override string SignData(string strData, short nDigest)
        {
            // Signs strData with the cached signing certificate through ESSSignData with fixed
            // trailing arguments, so the nDigest argument has no effect on this path; a failure
            // logs the original text and returns an empty string.
            try
            {
                //签名
                string rtn = signx.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, signCert, 0, 1 }).ToString();
                return rtn;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA签名异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 调用CA驱动数据验签方法
        /// </summary>
        /// <param name="strOrgData">验签原文</param>
        /// <param name="strCer">签名证书公钥</param>
        /// <param name="StrDs">签名结果</param>
        /// <param name="nDigest">摘要类型</param>
        /// <param name="strAddress">服务器IP地址</param>
        /// <param name="intPort">服务器端口</param>
        /// <param name="intSerVerify">客户端验签、服务器验签标识,0客户端验签,1服务器验签</param>
        /// <returns>0为验章失败,1为验章成功</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Only the original data and signature value go to ESSVerifyData; Convert.ToBoolean
            // turns the COM result into the "1" or "0" string answer, and a result it cannot
            // convert throws and ends up as "0".
            try
            {
                //验签
                if (Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData, StrDs, 0 })))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA验签异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // An exception counts as a failed check, the same "0" as a false result, so
                // callers cannot tell the two apart from the return value.
                return "0";
            }
        }

        /// <summary>
        /// 通过数据原文、公钥、签名值进行验证
        /// </summary>
        /// <param name="OrgDate">数据原文(Base64编码)</param>
        /// <param name="Cer">验签公钥</param>
        /// <param name="Ds">签名值(Base64编码)</param>
        /// <returns>0为验签成功，1为验签失败</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Uses the reverse convention from DataVerify: "0" means the signature verified, and
            // "1" covers a false result, an empty result and any exception.
            try
            {
                // Lets verification run without CAInit, creating the same COM component on first
                // use and reusing it on later calls.
                if (null == signx)
                {
                    //动态加载Type类型
                    Type signxType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                    // The license is read from the THLicenseKey app setting on every call and
                    // registered before each verification.
                    signx = Activator.CreateInstance(signxType);
                }
                //动态获取AppSettings中的THLicenseKey参数值
                string lisceseKey = ConfigurationManager.AppSettings["THLicenseKey"];
                //将license设置进去
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null, signx, new object[] { lisceseKey });

                //签名值验证
                object rtnSignValue = signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new object[] { OrgDate, Ds, 0 });
                // A null result makes ToString throw, which lands in the catch and gives "1"; an
                // empty string reaches the final return and also gives "1".
                if (!string.IsNullOrEmpty(rtnSignValue.ToString()))
                {
                    // A string result must parse as a Boolean, such as "True" or "False"; any
                    // other text makes Convert.ToBoolean throw, which again gives "1".
                    if (Convert.ToBoolean(rtnSignValue))
                    {
                        return "0";
                    }
                    else
                    {
                        return "1";
                    }
                }
                return "1";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA服务器验签异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                // Only the exception is logged here, not the data, certificate or signature.
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns>加密证书公钥</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate straight from the component; signCert is not
                // involved.
                return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对数据进行加密
        /// </summary>
        /// <param name="strData">数据项</param>
        /// <param name="strCertPath">公钥串路径</param>
        /// <returns>加密组件加密后的结果</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Picks the recipient certificate: a file found at strCertPath selects the
            // soft-certificate branch, otherwise the key's own encryption certificate is used;
            // File.Exists returns false for a null or empty path, so those take the key branch.
            string rtn;
            if (File.Exists(strCertPath))
            {
                this.ShowLog("\tTHCFCA使用软证书加密");
                // Turns PEM text into bare Base64: both armour lines and all CR and LF characters
                // are removed, so "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAA==\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAA==". Reading the file happens before the try,
                // so an I/O error reaches the caller rather than returning an empty string.
                string PubKeyDir = (File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")).Replace("\r\n", "");
                // The CRLF pair is removed first, and these two passes catch lone CR or LF line
                // endings left by files saved with other conventions.
                PubKeyDir = PubKeyDir.Replace("\r", "");
                PubKeyDir = PubKeyDir.Replace("\n", "");
                // The final 0 selects the cipher strength described in the comment above; a
                // failure logs and returns an empty string.
                try
                {
                    //引用证书公钥和解密强度参数进行数据加密 加密强度 0: SM4double 1：3DES
                    rtn = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, PubKeyDir, 0 }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "THCFCA证书公钥加密异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                    rtn = "";
                }
            }
            else
            {
                // Key branch: a signx that is null or a failing component call is caught below and
                // gives an empty string.
                this.ShowLog("\tTHCFCA使用CA锁加密");
                try
                {
                    string cert = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                    // The same envelope call as the file branch, but with the certificate just
                    // read from the key.
                    rtn = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, cert, 0 }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "THCFCA读Key加密异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                    rtn = "";
                }
            }
            // Both branches assign rtn on success and in their catch blocks, so it is always set
            // before this return.
            return rtn;
        }

        /// <summary>
        /// 对数据进行解密
        /// </summary>
        /// <param name="strData">数据项</param>
        /// <returns>组件解密后的结果(已进行Base64解码)</returns>
        public override string GetDecryptSK(string strData)
        {
            // Only the ciphertext and a fixed 0 are passed; the private key used to open the
            // envelope is the one the component has access to, and no certificate argument is
            // given.
            try
            {
                //密文为密钥信封加密的AuthEnvelopedData密钥信封ASN.1结构，此方法为无证编码
                string rtn = signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, 0 }).ToString();
                return rtn;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "THCFCA数据解密异常：" + e.Message + Environment.NewLine + "THCFCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// CA驱动客户端处理方法
        /// </summary>
        /// <returns>JS代码功能实现</returns>
        public override StringBuilder EpClientJS()
        {
            // Builds script text that adds methods to EpCaObj.prototype; the methods call elements
            // with the ids CAx and CFAx emitted by EpClientObj, so the two outputs must be used
            // together on the page.
            StringBuilder sb = new StringBuilder();
            //动态获取AppSettings中的THLicenseKey参数值
            string lisceseKey = ConfigurationManager.AppSettings["THLicenseKey"];
            // A missing or empty THLicenseKey setting falls back to the built-in literal; the
            // chosen value is pasted into single-quoted script literals, so it must not contain a
            // single quote or backslash.
            if (string.IsNullOrEmpty(lisceseKey))
            {
                lisceseKey = "THCFCA_LICENSE_KEY_PLACEHOLDER";
            }
            //初始化Key
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').AddLicense('" + lisceseKey + "');return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each generated method wraps its control calls in try/catch and calls ThrowEx with a
            // user-facing message; the "[PID]" text stays literal in the output and is written
            // into element ids such as "[PID]SN".
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSGetCertItemInfo(this.SignCert(), 5);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Takes the third '@'-separated field of the client certificate name and alerts when
            // that field is empty, in which case the function returns undefined.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN().split('@')[2];$$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Reads the signing certificate and also stores it in the page's PublicKey field;
            // SignCert is reused by ClientSignCertSN and Bfjg.
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Registers the license with CFAx only when the key is neither the string 'null' nor
            // empty, then reads the serial; if that inner block throws, the serial is read once
            // more without a license.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';var licensekey = '" + lisceseKey + "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + lisceseKey + "');rtn = $$('CFAx').ReadSerial(4);}catch(ex){ rtn = $$('CFAx').ReadSerial(4);} $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =$$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Same license-then-retry pattern as DeviceNum, but reading seal information into the
            // QZ field.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + lisceseKey + "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + lisceseKey + "');rtn = $$('CFAx').ReadSealInfo();}catch(ex){ rtn = $$('CFAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Records the original data in the OrgData field, signs with a freshly read signing
            // certificate using the same fixed arguments as the server-side SignData, and stores
            // the result in the DS field.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // The certificate argument is accepted but not passed on, matching the server-side
            // DataVerify call.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Calls InitClientCert first so the license is registered before encrypting to the
            // key's encryption certificate.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ this.InitClientCert();return $$('CAx').ESSEnvelopEncData(OrgData,$$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Registers the license inline before decrypting, and its error message appends the
            // exception's description text.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').AddLicense('" + lisceseKey + "'); var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);  return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Returns an item of the signing certificate using the same item-number call style as
            // ClientSignCertSN.
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertItemInfo(this.SignCert(),1);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // The caller receives the builder itself and can append more script before rendering
            // it.
            return sb;
        }

        /// <summary>
        /// 构建客户端证书对象
        /// </summary>
        /// <returns>HTML对象代码功能实现</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Both objects are zero-sized, so they take no page space; their ids are the names the
            // generated script looks up.
            sb.AppendLine("<object classid='clsid:" + "172D96D5-E22E-4029-81FB-B9294A899AFA" + "' height='0' width='0' id='CFAx'></object>");
            // The same CLSID that CAInit and DataVerifyOnServer instantiate on the server.
            sb.AppendLine("<object classid='clsid:" + "42C168BC-7070-4734-8877-DA5C3447E7E2" + "' width='0' height='0' id='CAx' ></object>");
            return sb;
        }

        /// <summary>
        /// 客户端基础引用JS代码
        /// </summary>
        /// <returns>JS代码</returns>
        public override StringBuilder EpClientJS4JS()
        {
            // This driver has no extra base script, so it returns a new empty builder on each
            // call.
            return new StringBuilder();
        }

        /// <summary>
        /// CA驱动标识
        /// </summary>
        /// <returns>空</returns>
        public override string EpClientAxdName()
        {
            // An empty name; no other client component name is given for this driver.
            return (string.Empty);
        }

        /// <summary>
        /// 检验Key密码
        /// </summary>
        /// <param name="strPwd">Key密码</param>
        /// <returns>1为成功，0为失败，2为异常</returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // The ActiveX control is sited on a new Form between BeginInit and EndInit so it
                // is initialized before CheckUserPin is called.
                AxDocEdit m_axDocEdit = null;
                m_axDocEdit = new AxDocEdit();
                System.Windows.Forms.Form m_form = new System.Windows.Forms.Form();
                ((ISupportInitialize)(m_axDocEdit)).BeginInit();
                m_form.Controls.Add(m_axDocEdit);
                ((ISupportInitialize)(m_axDocEdit)).EndInit();
                // Only a component result of exactly 1 counts as success; every other value gives
                // 0.
                if (m_axDocEdit.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception err)
            {
                this.ShowLog("THCFCA驱动密码校验失败：" + err.Message + Environment.NewLine + "THCFCA错误堆栈为：" + err.StackTrace);
                // Exceptions are reported through ShowLog rather than WriteLog, and return 2 so
                // callers can tell a failure to run from a wrong password.
                return 2;
            }
        }
        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>证书类型1:表示是双证书;2:表示是单数字签名证书</returns>
        public override int GetCerType()
        {
            // Always reports 1, the double-certificate kind in the documented return values.
            return 1;
        }
        /// <summary>
        /// 对象约定字段
        /// </summary>
        /// <returns>对象约定字段</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns three fixed Base64 entries under the keys for original data, public key and
            // signature value; a new dictionary is built on every call, so callers may change it
            // without affecting others.
            var dic = new Dictionary<string, string> { { "数据原文", "MQ==" }, { "数据公钥", "MIIEFzCCAv+gAwIBAgIFEThBgkIwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xNzEyMTQwOTEyMjJaFw0yMjEyMTQwOTEyMjJaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOOTE1MTAwMDAyMDE4MTEzMjhNQOa1i+ivleS8geS4muS4g0AwMDAwMDAwMjCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAL/A//hIfSiN8Z6uWUsopJAbuP4sl4m/4qBQMi2Rq1rOtvuvOmsOLIn4zPvcNZoD2hkmQCQLfIsgh/PXUHQVBfOSNLCedOnnAoOsn8QokMk9+kuwgqGUh/xkdYsdnqD9e5Mb9Y9nZwgPOWP2uZ8TTHvRoyh1qArOuhOMIqOUs38jGwTyf3AjVYgKMEoKQig7+/FVE3SkxZJahJs8D2Ai6FEdEaL8lyyrbeNRKJS0gMlmJg60nWGIu35+1GpRw60d5J+I4ODFMo1mmGIJZceuK+sG3U8f6AYfYFsW+q0CrH/u9S20EmQP1xZerdA5/JiNcHcq/DbqovNeWQ/AJ8JIbG0CAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDExNzExLmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFHcd9GbZNNrh10xse0jPoe4605XsMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEALE1Uy03U5Mj82FK+hZSMXJC4IaJvo9xPlg5qqU8xZRK5FQCrt8DUXkJx4YTN9rSTH/BustFpqvhPCPQVgv/1YB9qe6Es+gTKruRGmigy4SOu444HyY6727+3zSXjy30Q5/jo0GoWB2BkviIfWDtVZRwdBh/n7XIEr1KrvD3PwIFkxvip150WxnxB9SadThhIcn6beYXJGQSlJ0iyZ1bzyVAZHvJ8bJkgQmb6j8zBveO3sukOkvvLSbIrvd57TOeEHm/e4TGwkoM3UDU42PGPfVkYuhkvUhbszPnnqT5rEE0vnWKYCz8XXaT687nXwYLyBOqP8QkKuJqS+Fko+C6shg==" }, { "数据签名值", "MIIFtAYJKoZIhvcNAQcCoIIFpTCCBaECAQExDzANBgkqhkiG9w0BAQUFADATBgkqhkiG9w0BBwGgBgQETVE9PaCCBBswggQXMIIC/6ADAgECAgUROEGCQjANBgkqhkiG9w0BAQUFADAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMB4XDTE3MTIxNDA5MTIyMloXDTIyMTIxNDA5MTIyMlowgYIxCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMQ4wDAYDVQQLEwVVbml0czE5MDcGA1UEAwwwMDQxQE45MTUxMDAwMDIwMTgxMTMyOE1A5rWL6K+V5LyB5Lia5LiDQDAwMDAwMDAyMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAv8D/+Eh9KI3xnq5ZSyikkBu4/iyXib/ioFAyLZGrWs62+686aw4sifjM+9w1mgPaGSZAJAt8iyCH89dQdBUF85I0sJ506ecCg6yfxCiQyT36S7CCoZSH/GR1ix2eoP17kxv1j2dnCA85Y/a5nxNMe9GjKHWoCs66E4wio5SzfyMbBPJ/cCNViAowSgpCKDv78VUTdKTFklqEmzwPYCLoUR0RovyXLKtt41EolLSAyWYmDrSdYYi7fn7UalHDrR3kn4jg4MUyjWaYYgllx64r6wbdTx/oBh9gWxb6rQKsf+71LbQSZA/XFl6t0Dn8mI1wdyr8Nuqi815ZD8AnwkhsbQIDAQABo4HzMIHwMB8GA1UdIwQYMBaAFNHb6YiC5d0aj0yqAIy+fPKrG/bZMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jZmNhLmNvbS5jbi9SU0EvY3JsMTE3MTEuY3JsMAsGA1UdDwQEAwIDyDAdBgNVHQ4EFgQUdx30Ztk02uHXTGx7SM+h7jrTlewwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMA0GCSqGSIb3DQEBBQUAA4IBAQAsTVTLTdTkyPzYUr6FlIxckLghom+j3E+WDmqpTzFlErkVAKu3wNReQnHhhM32tJMf8G6y0Wmq+E8I9BWC//VgH2p7oSz6BMqu5EaaKDLhI67jjgfJjrvbv7fNJePLfRDn+OjQahYHYGS+Ih9YO1VlHB0GH+ftcgSvUqu8Pc/AgWTG+KnXnRbGfEH1Jp1OGEhyfpt5hckZBKUnSLJnVvPJUBke8nxsmSBCZvqPzMG947ey6Q6S+8tJsiu93ntM54Qeb97hMbCSgzdQNTjY8Y99WRi6GS9SFuzM+eepPmsQTS+dYpgLPxddpPrzudfBgvIE6o/xCQq4mpL4WSj4LqyGMYIBVTCCAVECAQEwKjAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExAgUROEGCQjANBgkqhkiG9w0BAQUFADANBgkqhkiG9w0BAQEFAASCAQBRQOY+mueiW+VE6brtmOA3eSAudpewB0XsSdgP+7lkkoz5Yv49zKubsMkxOco6Cwv60uDX/KCCnDLXXoMeYiKOc+2YUc04I04S61sSHvHZU2yR/cvZraS5AFlUmaD/OMP4VwLrtwIwg/75KJ0PAdIJZCbzYhnD6/1p6hHicrLU2CU2egCO0Q+ZkhD0aU1nIXsIwQ3aDes27Mt77IlaUb4lS4YDQUjLXwmBFxu/PZSZwxR5KPg1LOI4XkDw/hu821dEk3dWIKqYbrb8Q4zEIz2WKxytzIa7wwkGArph81fxhBU61VKWa4CAdtsFIIPXYXEaT59zSHxZFirjRrepn+gd" } };
            return dic;
        }
        /// <summary>
        /// 获取设备唯一标识
        /// </summary>
        /// <param name="licence">参数许可证</param>
        /// <returns>设备唯一标识</returns>
        public override string GetDeviceNumWithLic(string licence)
        {
            // Declared outside the try so the finally block can reach it.
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            try
            {
                // The control is hosted in a new Form between BeginInit and EndInit, the same
                // pattern as CheckUserPin, so it is initialized before its methods run.
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
                System.Windows.Forms.Form m_form = new System.Windows.Forms.Form();
                m_form.Controls.Add(axOcxToChen);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
                // The license is registered before reading, in the order the generated DeviceNum
                // script follows.
                axOcxToChen.XSAddAboutLicense(licence);
                string rtn = axOcxToChen.ReadSerial(4);
                // A null or empty serial is normalised to an empty string, the same value returned
                // on an exception.
                if (string.IsNullOrEmpty(rtn))
                {
                    return "";
                }
                return rtn;
            }
            catch (Exception err)
            {
                // Logs through WriteLog with the CABase log level, while CheckUserPin logs through
                // ShowLog.
                this.WriteLog(CABase.LogLevel.Error, "THCFCA驱动获取硬件介质号异常：" + err.Message + Environment.NewLine + "THCFCA错误堆栈为：" + err.StackTrace);
                return "";
            }
            finally
            {
                // Only the local reference is cleared; the control and its Form are not disposed
                // here.
                axOcxToChen = null;
            }
        }
    }
}
