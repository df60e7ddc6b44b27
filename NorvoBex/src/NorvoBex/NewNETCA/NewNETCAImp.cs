/*
 * Implements a NETCA certificate driver behind the CommonCA base class, reaching the NETCA COM
 * utility objects through late-bound reflection calls. CAInit creates the utility objects, then
 * CertInit loads a signing certificate and an encryption certificate into fields. The signing,
 * verification, encryption and certificate-query methods all read those fields, so they need
 * CAInit and CertInit to have run; DataVerifyOnServer creates its utility object itself when it is
 * missing. Most failures are logged and turned into an empty string, "0", "1" or 2, not rethrown.
 * Separately, the EpClient methods build browser script and object tags that repeat the same NETCA
 * operations on the client side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Web;
using NetcaPkiLib;
using NETCA;

namespace NorvoBex.NewNETCA
{
    /// <summary>
    /// Most members override CommonCA. Certificate state lives in signCert and enCert; NETUtilObj
    /// carries out every encode, sign, verify and envelope operation.
    /// </summary>
    class NewNETCAImp : CommonCA
    {
        // 软加密证书过滤条件
        private string sigfilter = "InValidity='True'&&CertType='Signature'&&(IssuerCN~'NETCA')";
        /// <summary>
        /// Both filters match only certificates whose issuer CN contains NETCA and whose InValidity
        /// flag is 'True'. They differ only in CertType, Signature or Encrypt. EpClientJS emits the
        /// same two strings as JavaScript variables, so a change here should also be made there.
        /// </summary>
        private string encfilter = "InValidity='True'&&CertType='Encrypt'&&(IssuerCN~'NETCA')";
        /// <summary>
        /// GetProgID returns this array unchanged: two empty strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        private object NETUtilObj;
        /// <summary>
        /// Starts out as an empty string, not a certificate. If CertInit has not replaced it, the
        /// late-bound property calls on it throw, and each getter returns "" through its catch
        /// block.
        /// </summary>
        private object signCert = "";
        private object enCert = "";
        private object NETCOMNCertAppHelper;

        /// <summary>
        /// Fixed type code for this driver. No other code in this file reads it.
        /// </summary>
        public override int CAType()
        {
            return 245;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates both COM objects from their CLSIDs. It returns 1 only when both are created. Any
        /// failure, such as an unregistered class, is logged and returns 0, and an object created
        /// before the failure stays assigned. The CertInit, signing and encryption methods use
        /// NETUtilObj without checking it for null.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type _type;
                _type = Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED")); //NET工具类对象
                NETUtilObj = Activator.CreateInstance(_type);

                Type _type1;
                _type1 = Type.GetTypeFromCLSID(new Guid("9E2CA004-BB25-478D-B223-3B1F978953DE")); //NET工具类对象
                NETCOMNCertAppHelper = Activator.CreateInstance(_type1);
                return 1;
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA驱动初始化异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops both COM references. After this, any method that uses NETUtilObj fails into its
        /// catch path, except DataVerifyOnServer, which creates the object again.
        /// </summary>
        public override void CAClose()
        {
            NETUtilObj = null;
            NETCOMNCertAppHelper = null;
        }

        /// <summary>
        /// Loads the current signing and encryption certificates from the device. Call it after
        /// CAInit; if NETUtilObj is null, the reflection call throws and the method returns 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                #region 打开Netca的windows单线程同步机制
                // The device set object is created only as part of this setup; the method does not
                // use its return value.
                NetcaPkiLib.Utilities objUT = new UtilitiesClass();
                objUT.CreateDeviceSetObject();
                try
                {
                    // Errors from MonitorDevice are swallowed, so the certificate lookup below
                    // still runs when this step fails.
                    objUT.MonitorDevice(3);
                }
                catch (Exception)
                {
                }
                #endregion

                // The fields are reset before the lookups. If the first lookup throws, neither
                // field keeps a certificate from an earlier call.
                signCert = "";
                enCert = "";
                // GetUserCert takes 2 with sigfilter and 1 with encfilter. The browser script uses
                // the same argument pairs, so changing one side alone makes the two sides pick
                // different certificates.
                signCert = NETUtilObj.GetType().InvokeMember("GetUserCert", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { 2, sigfilter });
                enCert = NETUtilObj.GetType().InvokeMember("GetUserCert", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { 1, encfilter });

                return 1;
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA证书初始化异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Reads the SerialNumber property of the certificate from CertInit and returns it
                // as a string. It returns "" if no certificate was loaded.
                return signCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, signCert, null).ToString();
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return "";
            }		
        }

        /// <summary>
        /// 取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Returns the SubjectCN of the signing certificate, not a separate organisation
                // field.
                return signCert.GetType().InvokeMember("SubjectCN", BindingFlags.GetProperty, null, signCert, null).ToString();
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return "";
            }	
        }

        /// <summary>
        /// 取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // GetStringInfo(31) returns a string that starts with digits. The code splits its
                // first eight characters into 4, 2 and 2. For example, "12345678..." becomes
                // "1234-56-78". A result shorter than eight characters makes Substring throw, and
                // the method returns "".
                Object stringInfo = signCert.GetType().InvokeMember("GetStringInfo", BindingFlags.InvokeMethod, null, signCert, new Object[] { 31 });
                return stringInfo.ToString().Substring(0, 4) + "-" + stringInfo.ToString().Substring(4, 2) + "-" + stringInfo.ToString().Substring(6, 2);
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return "";
            }	
        }

        /// <summary>
        /// 取证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is ignored. Every call returns the issuer property of the signing
                // certificate.
                return signCert.GetType().InvokeMember("issuer", BindingFlags.GetProperty, null, signCert, null).ToString();
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return "";
            }	
        }

        /// <summary>
        /// 取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the signing certificate's Encode(3) output as a string. GetCertEncrypt
                // uses the same call on the encryption certificate, and the browser SignCert
                // function also uses Encode(3).
                return signCert.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, signCert, new Object[] { 3 }).ToString();
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签数字签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            // Builds an attached signature: Detached is set to 0, so the signed content goes
            // inside the result. The result is Base64 text. nDigest is not read; the algorithm
            // depends only on the certificate's public key type.
            try
            {
                // 创建签名对象
                Object objSignData = NETUtilObj.GetType().InvokeMember("CreateSignedDataObject", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { });
                // 获取签名用公钥算法
                string rsaOrSm2 = signCert.GetType().InvokeMember("PublicKeyAlgorithm", BindingFlags.GetProperty, null, signCert, null).ToString();
                int i = 0;
                if (rsaOrSm2 == "1")
                    i = 4; // RSA 算法
                else
                    i = 25; // SM2 算法
                // 0xfde9 is 65001, the UTF-8 code page that the other methods pass in decimal.
                // Signer and verifier must encode the text the same way, or verification fails.
                Object contentArray = NETUtilObj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { strData, 0xfde9 });
                objSignData.GetType().InvokeMember("SetSignCertificate", BindingFlags.InvokeMethod, null, objSignData, new Object[] { signCert, "", true });
                objSignData.GetType().InvokeMember("Detached", BindingFlags.SetProperty, null, objSignData, new Object[] { 0 });
                objSignData.GetType().InvokeMember("SetSignAlgorithm", BindingFlags.InvokeMethod, null, objSignData, new Object[] { 1, i });
                // Base64Encode uses flag 0 here, and DataVerify decodes with flag 0. The envelope
                // methods use flag 1 on both sides. Keep each pair matched.
                Object rtn = objSignData.GetType().InvokeMember("Sign", BindingFlags.InvokeMethod, null, objSignData, new Object[] { contentArray, 1 });
                return NETUtilObj.GetType().InvokeMember("Base64Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { rtn, 0 }).ToString();
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA签名异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace+"签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数字签名验证
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Returns "1" only when the signature checks out and IsSignedBy(StrDs, strCer) also
            // succeeds. Any other outcome or exception returns "0". nDigest, strAddress, intPort
            // and intSerVerify are not read.
            try
            {
                // The original text is re-encoded as UTF-8 so its bytes match what SignData
                // signed.
                Object contentArray = NETUtilObj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { strOrgData, 0xfde9 });
                Object dsArray = NETUtilObj.GetType().InvokeMember("Base64Decode", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { StrDs, 0 });
                Object objSignDataVerify = NETUtilObj.GetType().InvokeMember("CreateSignedDataObject", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { });

                //打开证书时不验证证书链和证书可用性
                objSignDataVerify.GetType().InvokeMember("SetVerifyValidity", BindingFlags.InvokeMethod, null, objSignDataVerify, new Object[] { false });

                // The boolean result is converted to text, and the code tests for "True". A
                // detached signature is checked against the separately supplied content.
                String isDetach = objSignDataVerify.GetType().InvokeMember("IsDetachedSign", BindingFlags.InvokeMethod, null, objSignDataVerify, new Object[] { dsArray }).ToString();
                Object rtn = false;
                if (isDetach == "True")
                    rtn = objSignDataVerify.GetType().InvokeMember("DetachedVerify", BindingFlags.InvokeMethod, null, objSignDataVerify, new Object[] { contentArray, dsArray, false });
                else
                {
                    // For an attached signature, Verify returns the embedded content.
                    // ByteArrayCompare then requires it to equal the supplied original text byte
                    // for byte.
                    Object verifyResult = objSignDataVerify.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, objSignDataVerify, new Object[] { dsArray, false });
                    rtn = NETUtilObj.GetType().InvokeMember("ByteArrayCompare", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { contentArray, verifyResult });
                }
                // Both conditions must hold. If the cryptographic check returns "True" but
                // IsSignedBy fails, the result is "0".
                if (rtn.ToString().Equals("True") && IsSignedBy(StrDs, strCer))
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA验签异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace+"验签原文："+ strOrgData + "验签签名证书公钥："+ strCer + "验签签名值："+ StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Uses the same checks as DataVerify but inverts the result codes: "0" means verified,
            // and "1" means failed or an exception occurred. Callers of the two methods must read
            // the codes differently.
            try
            {
                // Creates the utility object if it is missing. This lets the method run before
                // CAInit or after CAClose, and the object stays in the field for later calls.
                if (this.NETUtilObj == null)
                {
                    Type _type;
                    //加载NET 加解密控件
                    _type = Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED")); //NET工具类对象
                    this.NETUtilObj = Activator.CreateInstance(_type);
                }
                Object contentArray = this.NETUtilObj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, this.NETUtilObj, new Object[] { OrgDate, 0xfde9 });
                Object dsArray = this.NETUtilObj.GetType().InvokeMember("Base64Decode", BindingFlags.InvokeMethod, null, this.NETUtilObj, new Object[] { Ds, 0 });
                Object objSignDataVerify = this.NETUtilObj.GetType().InvokeMember("CreateSignedDataObject", BindingFlags.InvokeMethod, null, this.NETUtilObj, new Object[] { });

                //打开证书时不验证证书链和证书可用性
                objSignDataVerify.GetType().InvokeMember("SetVerifyValidity", BindingFlags.InvokeMethod, null, objSignDataVerify, new Object[] { false });

                String isDetach = objSignDataVerify.GetType().InvokeMember("IsDetachedSign", BindingFlags.InvokeMethod, null, objSignDataVerify, new Object[] { dsArray }).ToString();

                Object rtn = false;
                if (isDetach == "True")
                    rtn = objSignDataVerify.GetType().InvokeMember("DetachedVerify", BindingFlags.InvokeMethod, null, objSignDataVerify, new Object[] { contentArray, dsArray, false });
                else
                {
                    Object verifyResult = objSignDataVerify.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, objSignDataVerify, new Object[] { dsArray, false });
                    rtn = this.NETUtilObj.GetType().InvokeMember("ByteArrayCompare", BindingFlags.InvokeMethod, null, this.NETUtilObj, new Object[] { contentArray, verifyResult });
                }
                // A success here returns "0", which matches the inverted convention stated above.
                if (rtn.ToString().Equals("True") && IsSignedBy(Ds, Cer))
                    return "0";
                else
                    return "1";
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                WriteLog(LogLevel.Error, "NewNETCA服务器验签异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the encryption certificate's Encode(3) output, or "" when CertInit did
                // not load an encryption certificate.
                return enCert.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, enCert, new Object[] { 3 }).ToString();
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 以舍此权限加密数据
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Chooses the recipient certificate. If strCertPath names an existing file, that
            // file's certificate is used; otherwise the enCert loaded by CertInit is used. Either
            // way, the output is an enveloped, Base64-encoded UTF-8 payload that GetDecryptSK can
            // open.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tNewNETCA使用软证书加密");
                // Strips the PEM armour lines and all CR and LF characters, so Decode receives one
                // Base64 string. A read failure here is outside the try block, so the exception
                // goes to the caller.
                String strCerContent = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCerContent = strCerContent.Replace("\r", "");
                strCerContent = strCerContent.Replace("\n", "");
                try
                {
                    Object cert = NETUtilObj.GetType().InvokeMember("CreateCertificateObject", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { });
                    cert.GetType().InvokeMember("Decode", BindingFlags.InvokeMethod, null, cert, new Object[] { strCerContent });
                    Object contentArray = NETUtilObj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { strData, 65001 });
                    // Uses the certificate parsed from the file, not the one from the device.
                    Object rtn = NETUtilObj.GetType().InvokeMember("EnvelopedDataEncrypt", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { cert, contentArray });
                    // Uses Base64 flag 1, which GetDecryptSK passes back to Base64Decode.
                    return NETUtilObj.GetType().InvokeMember("Base64Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { rtn, 1 }).ToString();
                }
                catch (Exception ex)
                {
                    // 写错误日志，显示友好提示
                    ShowLog("NewNETCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tNewNETCA使用CA锁加密");
                try
                {
                    Object contentArray = NETUtilObj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { strData, 65001 });
                    // If CertInit never ran, enCert is still an empty string. The envelope call
                    // then fails, and the method returns "".
                    Object rtn = NETUtilObj.GetType().InvokeMember("EnvelopedDataEncrypt", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { enCert, contentArray });
                    return NETUtilObj.GetType().InvokeMember("Base64Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { rtn, 1 }).ToString();
                }
                catch (Exception ex)
                {
                    // 写错误日志，显示友好提示
                    ShowLog("NewNETCA读Key加密异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 以此权限解密数据
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Reverses GetEncryptSK: it decodes Base64 with flag 1, opens the envelope with a
            // certificate chosen on the device, and decodes the bytes as UTF-8 text.
            try
            {
                Object contentArray = NETUtilObj.GetType().InvokeMember("Base64Decode", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { strData, 1 });
                Object cert = NETUtilObj.GetType().InvokeMember("CreateCertificateObject", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { });
                string pfx1 = "{\"UIFlag\":\"default\", \"Type\":\"encrypt\" , \"Method\":\"device\", \"Value\":\"any\"}";
                // This filter lacks the InValidity condition in encfilter. Select can therefore
                // match an encryption certificate that the CertInit lookup would skip.
                string pfx2 = "CertType='Encrypt'&&(IssuerCN~'NETCA')";
                cert.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, cert, new Object[] { pfx1, pfx2 });
                // The decrypt certificate must be set on NETUtilObj before EnvelopedDataDecrypt
                // runs, so these two calls must stay in this order.
                NETUtilObj.GetType().InvokeMember("EnvelopedDataSetDecryptCert", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { cert });
                Object rtn = NETUtilObj.GetType().InvokeMember("EnvelopedDataDecrypt", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { contentArray });
                return NETUtilObj.GetType().InvokeMember("Decode", BindingFlags.InvokeMethod, null, NETUtilObj, new Object[] { rtn, 65001 }).ToString();
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                ShowLog("NewNETCA数据解密异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// JS文件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds the browser-side script. It uses the element ids 'cryptoUtilObj' and 'pObj'
            // from EpClientObj, and the NetcaPDFReader script that EpClientJS4JS adds. Most
            // functions write their result into an element whose id contains the literal text
            // "[PID]", then return it.
            StringBuilder oJsCode = new StringBuilder();
            // ischeckpin ignores one specific error number from MonitorDevice and turns every
            // other error into a ThrowEx call.
            oJsCode.AppendLine("function ischeckpin() {" +
                        "try {" +
                           "$$('cryptoUtilObj').MonitorDevice(); " +
                       "}" +
                       "catch (ex) { " +
                           "if (ex.number != -2147044358) {" +
                               "ThrowEx('密码缓存机制异常!');" +
                           "}" +
                       "}" +
                  "}");
            // These filter strings must equal sigfilter and encfilter in the C# class, so that
            // both sides select the same certificates.
            oJsCode.AppendLine("var signCert = null;var enCert = null;var sigfilter = \"InValidity='True'&&CertType='Signature'&&(IssuerCN~'NETCA')\";var encfilter = \"InValidity='True'&&CertType='Encrypt'&&(IssuerCN~'NETCA')\";");
            oJsCode.AppendLine("EpCaObj.prototype.InitClientCert = function () {try{ischeckpin();signCert = null; enCert = null;return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            oJsCode.AppendLine("EpCaObj.prototype.ClientSignCertSN =function () {try{var signCert=$$('cryptoUtilObj').GetUserCert(2,sigfilter);var rtn = signCert.SerialNumber;$$('[PID]SN').value=rtn;return rtn;}catch (ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            oJsCode.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try {var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter);var rtn = signCert.SubjectCN; $$('[PID]CN').value=rtn;return rtn; } catch (ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!'); }}");
            oJsCode.AppendLine("EpCaObj.prototype.SignCert = function () { try { var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.Encode(3);$$('[PID]PublicKey').value=rtn;  return rtn; } catch (ex) { ThrowEx('读取证书编码出现异常，请检查锁是否插好!'); } }");
            oJsCode.AppendLine("EpCaObj.prototype.EncCert = function (){try {var enCert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var rtn = enCert.Encode(3); $$('[PID]EPublicKey').value=rtn; return rtn; } catch (ex) {ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');} }");
            // Unlike GetDeviceNum, this strips the last seven characters whenever '::NETCA'
            // appears after position 0, not only when it ends the string. It reads only the first
            // device in the set.
            oJsCode.AppendLine("EpCaObj.prototype.DeviceNum = function () {try { var rtn ='';var deviceSet = $$('cryptoUtilObj').CreateDeviceSetObject(); deviceSet.GetAllDevice(-1, 0);if (deviceSet.Count > 0) { var deviceObj = deviceSet.Item(1);rtn= deviceObj.SerialNumber;} if(rtn.indexOf('::NETCA')>0){rtn = rtn.substr(0,rtn.length-7);} $$('[PID]DeviceNum').value=rtn; return rtn; }catch (ex) { ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!'); } }");
            oJsCode.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try {var cert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var oidValue = cert.GetExtension('2.5.29.14');var rtn = $$('cryptoUtilObj').BinaryToHex(oidValue, false).substr(4); $$('[PID]CK').value=rtn; return rtn; } catch (ex) {ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!'); } }");
            oJsCode.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = NetcaPDFReader.AX.GetAllSealData(''); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Builds the date with " - " (spaces around the hyphen). GetCertValidDate uses "-"
            // with no spaces, so the two results differ as text.
            oJsCode.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try {var oCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter);var endTime = oCert.GetStringInfo(31); var certInfo = endTime.substring(0, 4); certInfo += \" - \"; certInfo += endTime.substring(4, 6);certInfo += \" - \"; certInfo += endTime.substring(6, 8); var rtn = certInfo; $$('[PID]YXQ').value=rtn; return rtn } catch (ex) {ThrowEx('读取有效期信息出现异常，请检查锁是否插好!'); } }");
            oJsCode.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{  return \"\"; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Repeats the server SignData steps: the same algorithm choice, UTF-8 encoding,
            // attached mode, Sign(…, 1) and Base64 flag 0. Signatures made here therefore pass
            // DataVerify.
            oJsCode.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try { ischeckpin();$$('[PID]OrgData').value=OrgData;var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var signDataObj = $$('cryptoUtilObj').CreateSignedDataObject(); var publicAlgo = signCert.PublicKeyAlgorithm; var signAlgo = 0; if (publicAlgo == 1) { signAlgo = 4; }else{ signAlgo = 25; }var utf8Content = $$('cryptoUtilObj').Encode(OrgData, 65001);var rv = signDataObj.SetSignCertificate(signCert,'', true);signDataObj.Detached = 0;rv =signDataObj.SetSignAlgorithm(1, signAlgo);var signContent = signDataObj.Sign(utf8Content, 1);var rtn = $$('cryptoUtilObj').Base64Encode(signContent, 0);$$('[PID]DS').value=rtn; return rtn;}catch (ex) {ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns the cryptographic result only. It has no counterpart to the IsSignedBy check
            // done on the server.
            oJsCode.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try {var oData = $$('cryptoUtilObj').Encode(OrgData, 65001);var signValue= $$('cryptoUtilObj').Base64Decode(SinInfo, 0);var signDataObj=$$('cryptoUtilObj').CreateSignedDataObject();var rv =signDataObj.SetVerifyValidity(false);var isDetach =signDataObj.IsDetachedSign(signValue);var ret=false; if(isDetach==true){ret= signDataObj.DetachedVerify(oData,signValue,false);}else{var clear = signDataObj.Verify(signValue,false);ret=$$('cryptoUtilObj').ByteArrayCompare(oData,clear);}return ret}catch (ex) { ThrowEx('数据验签出现异常!'); } }");
            oJsCode.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try {var enCert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var oData = $$('cryptoUtilObj').Encode(OrgData, 65001);var oEncryStr = $$('cryptoUtilObj').EnvelopedDataEncrypt(enCert, oData);var result = $$('cryptoUtilObj').Base64Encode(oEncryStr, 1); return result; } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); } }");
            oJsCode.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ischeckpin();var oData = $$('cryptoUtilObj').Base64Decode(JiaMiData, 1); var cert = $$('cryptoUtilObj').CreateCertificateObject(); var par1 = '{\"UIFlag\":\"default\", \"Type\":\"encrypt\" , \"Method\":\"device\", \"Value\":\"any\"}'; var certfilter =\"CertType='Encrypt'&&(IssuerCN~'NETCA')\"; cert.Select(par1, certfilter); var rv = $$('cryptoUtilObj').EnvelopedDataSetDecryptCert(cert); var oContent = $$('cryptoUtilObj').EnvelopedDataDecrypt(oData); var strContent = $$('cryptoUtilObj').Decode(oContent, 65001); return strContent; } catch (ex) { ThrowEx('解密过程出现异常，可能的原因：' + ex.description); } }");
            // Returns entries shaped "index-name@@@data", joined by '|||'. The final '|||' is
            // removed, and the result is '' when LoadSignature returns true or when the assembled
            // text is ten characters or fewer. An xh of -1 selects every seal; any other value
            // selects only the seal at that zero-based index.
            oJsCode.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            oJsCode.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.issuer; return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 0 when no device is present. Otherwise it returns VerifyPwd on the first
            // device, called with the password alone. The server-side CheckUserPin passes an extra
            // argument.
            oJsCode.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ ischeckpin();var rtn=0;var deviceSet=$$('cryptoUtilObj').CreateDeviceSetObject();deviceSet.GetAllDevice(-1,0);if(deviceSet.Count==0){return rtn;}var deviceObj=deviceSet.Item(1);rtn=deviceObj.VerifyPwd(pwd);return rtn;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return oJsCode;
        }

        /// <summary>
        /// export方法你的封装
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder oJsCode = new StringBuilder();
            // Needs a live HTTP request, because HttpContext.Current must not be null. For
            // example, ApplicationPath "/" becomes "/", and "/app" becomes "/app/".
            string appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            oJsCode.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/NetcaPDFReader.js\"></script>");
            return oJsCode;
        }

        /// <summary>
        /// 客户端OBJECT
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder oJsCode = new StringBuilder();
            // The id 'cryptoUtilObj' is the name every generated script function uses to find this
            // object. Its CLSID matches the utility class that CAInit creates on the server.
            oJsCode.AppendLine("<object classid='CLSID:FD4D8357-45B2-4321-B4B9-E722E98549ED' height='0' width='0' id='cryptoUtilObj'></object>");  
            // ReadSealInfo looks up this object as 'pObj'. All three objects are zero-sized, so
            // they are not visible.
            oJsCode.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>"); 
            oJsCode.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");  
            return oJsCode;
        }

        /// <summary>
        /// 取ActiveX下载项名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns an empty download name for every call.
            return "";
        }

        /// <summary>
        /// 证书类型： 1：Tsp证书。2：华宇证书。 3：卓宇证书。 4：信安世纪证书 。5：格尔证书1.0 。6：格尔证书3.0 。7 EJT证书2.1
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Always returns "2"; nothing else in the class changes it.
            return "2";
        }

        /// <summary>
        /// 验证用户密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 1 when the password matches, 0 when it does not, and 2 on any exception,
            // including the case where no device is found. These objects are created outside the
            // try block, so an exception from creating them goes to the caller.
            NetcaPkiLib.Utilities objUT = new NetcaPkiLib.UtilitiesClass();
            DeviceSet pDevSet = objUT.CreateDeviceSetObject();

            try
            {

                #region 打开Netca的windows单线程同步机制
                try
                {
                    // As in CertInit, errors from MonitorDevice are ignored.
                    objUT.MonitorDevice(3);
                }
                catch (Exception)
                {
                }
                #endregion
                pDevSet.GetAllDevice(-1, 0);
                if (pDevSet.Count == 0)
                {
                    throw new Exception("读取设备失败！");
                }
                // Checks only the device at index 1, after the zero-count guard above. The browser
                // CheckPin uses Item(1) on its device set as well.
                if (pDevSet[1].VerifyPwd(strPwd, 1))
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                WriteLog(LogLevel.Error, "NewNETCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                pDevSet = null;
                objUT = null;
            }
        }

        /// <summary>
        /// 硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Joins every serial returned by getKeySerial into one string with no separator; null
            // entries count as empty. For example, "ABC123::NETCA" becomes "ABC123", because
            // "::NETCA" is seven characters long. A null list or an exception returns "".
            string DeviceNum = "";
            try
            {
                ArrayList sn = NetcaPKI.getKeySerial();
                if (sn != null)
                {
                    foreach (object i in sn)
                    {
                        DeviceNum += i == null ? "" : i.ToString();
                    }
                }
                else
                    return "";

                if (DeviceNum.EndsWith("::NETCA"))
                    DeviceNum = DeviceNum.Substring(0, DeviceNum.Length-7);

                return DeviceNum;
            }
            catch (Exception ex)
            {
                // 写错误日志，显示友好提示
                WriteLog(LogLevel.Error, "NewNETCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "NewNETCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取证书类别
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // netca一证多书，是单证
            return 1;
        }

        /// <summary>
        /// 获取证书签名信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary on each call with three fixed Base64 entries: original
            // text, certificate and signature value. Nothing in it depends on the device or on the
            // loaded certificates.
            Dictionary<string, string> result = new Dictionary<string, string>();
            result.Add("数据原文", "MQ==");
            result.Add("数据公钥", "MIIDMjCCAtegAwIBAgILEP/Y4c//J+fkn4UwCgYIKoEcz1UBg3UwQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0EwHhcNMTcwOTE0MDkwNjUzWhcNMTgwOTE0MDkwNjUzWjBiMQswCQYDVQQGEwJDTjEQMA4GA1UECAwHSmlhbmdzdTEPMA0GA1UEBwwG6IuP5beeMQ8wDQYDVQQDDAblkajmtpsxHzAdBgkqhkiG9w0BCQEWEDYxNzg4NjM5NUBxcS5jb20wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQl+bB6MMrr5CI8LU6yg+jaCMMRNQiqFTOXduK+fk4uiDGQi3XRsNXdIz5/pzy5AuvHEPPAMVLWv5BvQKBwUS9jo4IBkTCCAY0wHwYDVR0jBBgwFoAU8dT3Qw0CDaC9wFGkcHgEA/u5R0UwHQYDVR0OBBYEFO0rGakyFi7l0RM58oLrJO1F0L5BMFcGA1UdIARQME4wTAYKKwYBBAGBkkgBCjA+MDwGCCsGAQUFBwIBFjBodHRwOi8vd3d3LmNuY2EubmV0L2NzL2tub3dsZWRnZS93aGl0ZXBhcGVyL2Nwcy8wGwYDVR0RBBQwEoEQNjE3ODg2Mzk1QHFxLmNvbTA4BgNVHR8EMTAvMC2gK6AphidodHRwOi8vY3JsLmNuY2EubmV0L2NybC9ORVRDQS1TTTJDQS5jcmwwRQYIKwYBBQUHAQEEOTA3MDUGCCsGAQUFBzABhilodHRwOi8vb2NzcC5jbmNhLm5ldC9vY3NwY29uc29sZS9jaGVjay5kbzAMBgNVHRMBAf8EAjAAMA4GA1UdDwEB/wQEAwIGwDA2BgsrBgEEAYGSSAEMCwQnDCUxMDAwMUAwMDA2U0YxTXpJd05UZ3lNVGsyTlRBM01qTXdNamN5MAoGCCqBHM9VAYN1A0kAMEYCIQCY/l1e9pc2+8XPJOW67xPeEUuDTqToFsR01gTvWKRWrwIhAMTuH+69boD2OPdKaqp1xinCH0MJ843QUFzzNkgnohOr");
            result.Add("数据签名值", "MIII8QYJKoZIhvcNAQcCoIII4jCCCN4CAQExDDAKBggqgRzPVQGDETATBgkqhkiG9w0BBwGgBgQETVE9PaCCB4gwggGzMIIBV6ADAgECAghp4v7AFwrGezAMBggqgRzPVQGDdQUAMC4xCzAJBgNVBAYTAkNOMQ4wDAYDVQQKDAVOUkNBQzEPMA0GA1UEAwwGUk9PVENBMB4XDTEyMDcxNDAzMTE1OVoXDTQyMDcwNzAzMTE1OVowLjELMAkGA1UEBhMCQ04xDjAMBgNVBAoMBU5SQ0FDMQ8wDQYDVQQDDAZST09UQ0EwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQw8JxrqmaBxyGxN/ZScF4v2u2nifD6K2TUrOuZueqjTmVTCTCVYr7g4iu0V0CqdFNXtD2/WG2S/jZOwi63N3Xbo10wWzAfBgNVHSMEGDAWgBRMMrGX2TMbxKYFwcbli2Jb8Jd2WDAMBgNVHRMEBTADAQH/MAsGA1UdDwQEAwIBBjAdBgNVHQ4EFgQUTDKxl9kzG8SmBcHG5YtiW/CXdlgwDAYIKoEcz1UBg3UFAANIADBFAiAbVtIt45enegHwftvndb4Io4+XY+SeZYSr+UyG2fbkeQIhANocOBbFYW2cKsGMfXr9bcTOfv9T9WOjnEikOiJWGwvCMIIClzCCAjugAwIBAgIQZqGvi0uql2umXSAwhCm8jjAMBggqgRzPVQGDdQUAMC4xCzAJBgNVBAYTAkNOMQ4wDAYDVQQKDAVOUkNBQzEPMA0GA1UEAwwGUk9PVENBMB4XDTEzMDcyNzEwMjgyN1oXDTMzMDcyMjEwMjgyN1owQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0EwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAARRsd8Yum6kIsUFPCRUaHVmbEt3OglJpE6uM9bBB0diiKZPRdwblo6Oj4MWnefuueeA3yMC521zCkeukkqPN/S0o4IBIjCCAR4wHwYDVR0jBBgwFoAUTDKxl9kzG8SmBcHG5YtiW/CXdlgwDwYDVR0TAQH/BAUwAwEB/zCBugYDVR0fBIGyMIGvMEGgP6A9pDswOTELMAkGA1UEBhMCQ04xDjAMBgNVBAoMBU5SQ0FDMQwwCgYDVQQLDANBUkwxDDAKBgNVBAMMA2FybDAqoCigJoYkaHR0cDovL3d3dy5yb290Y2EuZ292LmNuL2FybC9hcmwuY3JsMD6gPKA6hjhsZGFwOi8vbGRhcC5yb290Y2EuZ292LmNuOjM4OS9DTj1hcmwsT1U9QVJMLE89TlJDQUMsQz1DTjAOBgNVHQ8BAf8EBAMCAQYwHQYDVR0OBBYEFPHU90MNAg2gvcBRpHB4BAP7uUdFMAwGCCqBHM9VAYN1BQADSAAwRQIgY2cfrI01PuFetNjHKiywS7c42sUcnmnnqfAGxHxoqUECIQDdCPY93Rc/sNjwAEejSU2PKpS6r4Xg8CmnCOSvetKatjCCAzIwggLXoAMCAQICCxD/2OHP/yfn5J+FMAoGCCqBHM9VAYN1MEMxCzAJBgNVBAYTAkNOMSQwIgYDVQQKDBtORVRDQSBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDjAMBgNVBAMMBU5FVENBMB4XDTE3MDkxNDA5MDY1M1oXDTE4MDkxNDA5MDY1M1owYjELMAkGA1UEBhMCQ04xEDAOBgNVBAgMB0ppYW5nc3UxDzANBgNVBAcMBuiLj+W3njEPMA0GA1UEAwwG5ZGo5rabMR8wHQYJKoZIhvcNAQkBFhA2MTc4ODYzOTVAcXEuY29tMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEJfmwejDK6+QiPC1OsoPo2gjDETUIqhUzl3bivn5OLogxkIt10bDV3SM+f6c8uQLrxxDzwDFS1r+Qb0CgcFEvY6OCAZEwggGNMB8GA1UdIwQYMBaAFPHU90MNAg2gvcBRpHB4BAP7uUdFMB0GA1UdDgQWBBTtKxmpMhYu5dETOfKC6yTtRdC+QTBXBgNVHSAEUDBOMEwGCisGAQQBgZJIAQowPjA8BggrBgEFBQcCARYwaHR0cDovL3d3dy5jbmNhLm5ldC9jcy9rbm93bGVkZ2Uvd2hpdGVwYXBlci9jcHMvMBsGA1UdEQQUMBKBEDYxNzg4NjM5NUBxcS5jb20wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jbmNhLm5ldC9jcmwvTkVUQ0EtU00yQ0EuY3JsMEUGCCsGAQUFBwEBBDkwNzA1BggrBgEFBQcwAYYpaHR0cDovL29jc3AuY25jYS5uZXQvb2NzcGNvbnNvbGUvY2hlY2suZG8wDAYDVR0TAQH/BAIwADAOBgNVHQ8BAf8EBAMCBsAwNgYLKwYBBAGBkkgBDAsEJwwlMTAwMDFAMDAwNlNGMU16SXdOVGd5TVRrMk5UQTNNak13TWpjeTAKBggqgRzPVQGDdQNJADBGAiEAmP5dXvaXNvvFzyTluu8T3hFLg06k6BbEdNYE71ikVq8CIQDE7h/uvW6A9jj3SmqqdcYpwh9DCfON0FBc8zZIJ6ITqzGCASgwggEkAgEBMFIwQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0ECCxD/2OHP/yfn5J+FMAoGCCqBHM9VAYMRoGkwGAYJKoZIhvcNAQkDMQsGCSqGSIb3DQEHATAcBgkqhkiG9w0BCQUxDxcNMTcxMTE1MDkxMTUzWjAvBgkqhkiG9w0BCQQxIgQgVtkU3OTXlBXfHfnyCQ8131Aq1SCDWigy2161WzdmobgwCgYIKoEcz1UBg3UESDBGAiEA1UGYKLH8+0ervmDojRhR7kDx5YNcKI6geXQGFb8XJMkCIQCN32q5vD3RDbWiIVVQh0SqOQjLM72Ajlq14PwwJqhc3A==");
            return result;
        }
    }
}
