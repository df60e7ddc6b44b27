/*
 * Adapts a device-based certificate cryptography driver to the CommonCA contract, reaching its COM
 * objects mostly through late-bound InvokeMember calls and partly through the NetcaPkiLib interop
 * types. CAInit creates the shared utility object in NETUtilObj. CertInit then loads the signing
 * and encryption certificates into signCert and enCert, which the getters, SignData and device-key
 * encryption read. These must run in that order, or the getters fall back to empty strings.
 * Verification and decryption need only NETUtilObj, and DataVerifyOnServer creates it itself when
 * it is missing. The EpClient methods emit HTML and script that repeat the same signing, verifying
 * and encrypting steps in the browser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using NETCA;
using NetcaPkiLib;

namespace NorvoBex.NETNGDCA
{
    /// <summary>
    /// Most driver calls are wrapped in try/catch: failures are logged through ShowLog or WriteLog
    /// and turned into a fallback result ("", "0", 0 or 2) instead of being thrown, so callers must
    /// check return values.
    /// </summary>
    class NETNGDCAImp : CommonCA
    {
        /// <summary>
        /// Filter expressions handed to GetUserCert in CertInit. EpClientJS writes the same two
        /// expressions into the page script, so an edit here must be repeated there to keep the
        /// server and the browser picking the same certificates.
        /// </summary>
        private string sigfilter = "InValidity='True'&&CertType='Signature'&&(IssuerCN~'NETCA')";
        private string encfilter = "InValidity='True'&&CertType='Encrypt'&&(IssuerCN~'NETCA')";
        /// <summary>
        /// Late-bound utility object used by nearly every method. It is null until CAInit succeeds
        /// and again after CAClose; in that state its calls throw inside each try and yield the
        /// method's fallback value.
        /// </summary>
        private object NETUtilObj = null;
        /// <summary>
        /// These start as empty strings rather than null. A property read through reflection before
        /// CertInit therefore targets System.String, fails with a missing-member exception, is
        /// caught, and returns "".
        /// </summary>
        private object signCert = "";
        private object enCert = "";
        /// <summary>
        /// Two empty entries. GetProgID hands out this same array instance, so a caller writing
        /// into it changes later results.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        public override int CAType()
        {
            return 301;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 after creating the shared utility object and 0 when creation fails; calling it
        /// again replaces the previous object.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // The class is resolved by CLSID at run time, and Activator.CreateInstance throws
                // if it is not registered, so the catch below returns 0. The same CLSID appears in
                // DataVerifyOnServer and in the first object tag of EpClientObj.
                Type tContercCrypto = Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED"));
                NETUtilObj = Activator.CreateInstance(tContercCrypto);

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("NETNGDCA驱动初始化异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Drops only the utility reference; signCert and enCert keep the certificate objects
            // from CertInit.
            NETUtilObj = null;
        }

        /// <summary>
        /// Returns 1 when both certificates were fetched and 0 otherwise. It relies on NETUtilObj
        /// from CAInit; if that is null, the first GetUserCert call throws and 0 comes back.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Interop object separate from the late-bound NETUtilObj, used here only for the
                // device-set call and the monitoring service.
                Utilities utilObj = new UtilitiesClass();
                utilObj.CreateDeviceSetObject();//手动触发安装CSP

                // A failure to start monitoring is swallowed, so certificate loading still
                // proceeds and the return value is unaffected.
                try
                {
                    //添加该服务可实现密码缓存机制，详情见开发指南
                    utilObj.MonitorDevice(3);
                }
                catch (Exception) { }

                // Cleared first so that if a GetUserCert call throws, the field it would have set
                // stays an empty string, and later getters return "" instead of a certificate from
                // an earlier CertInit. If only the encryption lookup fails, signCert is kept,
                // enCert stays empty, and 0 is returned.
                signCert = "";
                enCert = "";

                // The numeric first argument and the filter together pick the certificate. The
                // pairings 2 with sigfilter and 1 with encfilter are repeated in the client
                // script.
                signCert = NETUtilObj.GetType().InvokeMember("GetUserCert", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { 2, sigfilter });
                enCert = NETUtilObj.GetType().InvokeMember("GetUserCert", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { 1, encfilter });

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("NETNGDCA证书初始化异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads SerialNumber from the signing certificate by reflection and converts it with
        /// ToString; any failure, including a missing CertInit, returns "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return signCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, signCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("NETNGDCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's SubjectCN, the same value CheckCert compares against
        /// SubjectO.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                return signCert.GetType().InvokeMember("SubjectCN", BindingFlags.GetProperty, null, signCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("NETNGDCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取证书有效期
        public override string GetCertValidDate()
        {
            try
            {
                // GetStringInfo with selector 31 returns a digit string whose first eight
                // characters are split 4-2-2 with hyphens; for example "12345678..." gives
                // "1234-56-78". A string shorter than eight characters makes Substring throw,
                // which is caught and returns "".
                object temp = signCert.GetType().InvokeMember("GetStringInfo", BindingFlags.InvokeMethod, null, signCert, new object[] { 31 });
                return temp.ToString().Substring(0, 4) + "-" + temp.ToString().Substring(4, 2) + "-" + temp.ToString().Substring(6, 2);
            }
            catch (Exception ex)
            {
                ShowLog("NETNGDCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取证书颁发的DN
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns the signing certificate's issuer string; GetCerType searches this text
                // to choose between 1 and 2.
                return signCert.GetType().InvokeMember("issuer", BindingFlags.GetProperty, null, signCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("NETNGDCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取签名证书公钥
        public override string GetCertConext()
        {
            try
            {
                // Calls Encode(3) on the signing certificate object; the client SignCert script
                // makes the same call on the certificate it reads.
                return signCert.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, signCert, new object[] { 3 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("NETNGDCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //签名
        //strData 要签名的字符串
        public override string SignData(string strData, short nDigest)
        {
            // Builds a signature over the UTF-8 bytes of strData with the signing certificate from
            // CertInit and returns it as Base64, or "" on any failure.
            try
            {
                object signedData = NETUtilObj.GetType().InvokeMember("CreateSignedDataObject", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { });
                // The signing algorithm code follows the certificate's key algorithm: a
                // PublicKeyAlgorithm that reads as "1" selects code 4, and any other value selects
                // 25. The client SignData script applies the same mapping, so a change must be
                // made in both places.
                string algo = signCert.GetType().InvokeMember("PublicKeyAlgorithm", BindingFlags.GetProperty, null, signCert, null).ToString();
                int signAlgo = 0;
                if (algo == "1")
                {
                    signAlgo = 4;
                }
                else
                {
                    signAlgo = 25;
                }
                // Code page 65001 is UTF-8. DataVerify and DataVerifyOnServer encode the original
                // text the same way, and a different encoding on either side would make
                // verification fail.
                object encode = NETUtilObj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { strData, 65001 });
                // The signer certificate and Detached = 0 are set before Sign is called. The
                // verifiers ask IsDetachedSign and handle either form.
                signedData.GetType().InvokeMember("SetSignCertificate", BindingFlags.InvokeMethod, null, signedData, new object[] { signCert, "", true });
                signedData.GetType().InvokeMember("Detached", BindingFlags.SetProperty, null, signedData, new object[] { 0 });
                signedData.GetType().InvokeMember("SetSignAlgorithm", BindingFlags.InvokeMethod, null, signedData, new object[] { 1, signAlgo });
                object signdata = signedData.GetType().InvokeMember("Sign", BindingFlags.InvokeMethod, null, signedData, new object[] { encode, 1 });
                // Base64Encode flag 0 must match the Base64Decode flag 0 used by the verifiers;
                // the encryption path uses flag 1 at both of its ends instead.
                return NETUtilObj.GetType().InvokeMember("Base64Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { signdata, 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("NETNGDCA签名异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        //验签
        //strOrgData 要验签的字符串
        //strDs 签名值
        //nDigest 摘要算法
        //strCer 签名证书公钥
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Returns "1" only when the signature checks out cryptographically against strOrgData
            // and the inherited IsSignedBy also accepts StrDs with strCer. Any other outcome, or
            // an exception, gives "0". It needs NETUtilObj from CAInit but not CertInit.
            try
            {
                // The original text is encoded as UTF-8 and the signature decoded with flag 0,
                // mirroring SignData, so a signature made there round-trips here.
                object orgiindata = NETUtilObj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { strOrgData, 65001 });
                object sigdata = NETUtilObj.GetType().InvokeMember("Base64Decode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { StrDs, 0 });
                object signedData = NETUtilObj.GetType().InvokeMember("CreateSignedDataObject", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { });
                // SetVerifyValidity(false) is applied before any verify call on this object; the
                // client VerifyData script does the same.
                signedData.GetType().InvokeMember("SetVerifyValidity", BindingFlags.InvokeMethod, null, signedData, new object[] { false });
                // A detached signature is checked directly against the original bytes. An attached
                // one is verified to recover its content, which ByteArrayCompare then matches
                // against the original. The COM result is compared by its text, so it must render
                // as "True".
                string isDetached = signedData.GetType().InvokeMember("IsDetachedSign", BindingFlags.InvokeMethod, null, signedData, new object[] { sigdata }).ToString();
                object ret = false;
                if (isDetached == "True")
                {
                    //脱离验证  
                    ret = signedData.GetType().InvokeMember("DetachedVerify", BindingFlags.InvokeMethod, null, signedData, new object[] { orgiindata, sigdata, false });
                }
                else
                {
                    //解出原文在验证
                    object clear = signedData.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, signedData, new object[] { sigdata, false });
                    ret = NETUtilObj.GetType().InvokeMember("ByteArrayCompare", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { orgiindata, clear });
                }
                // The cryptographic result arrives as a boxed value and is tested by its text
                // "True". Because && short-circuits, IsSignedBy runs only when that test passes.
                if (ret.ToString().Equals("True") && IsSignedBy(StrDs, strCer))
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
                ShowLog("NETNGDCA验签异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        //服务器端验签方法
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Lazily creates the same utility object CAInit would, so this method works
                // without CAInit; the object is then kept in NETUtilObj for later calls.
                if (NETUtilObj == null)
                {
                    Type tContercCrypto = Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED"));
                    NETUtilObj = Activator.CreateInstance(tContercCrypto);
                }
                // Same steps as DataVerify: UTF-8 encoding of the original and flag 0 Base64
                // decoding of the signature.
                object orgiindata = NETUtilObj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { OrgDate, 65001 });
                object sigdata = NETUtilObj.GetType().InvokeMember("Base64Decode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { Ds, 0 });
                object signedData = NETUtilObj.GetType().InvokeMember("CreateSignedDataObject", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { });
                signedData.GetType().InvokeMember("SetVerifyValidity", BindingFlags.InvokeMethod, null, signedData, new object[] { false });
                string isDetached = signedData.GetType().InvokeMember("IsDetachedSign", BindingFlags.InvokeMethod, null, signedData, new object[] { sigdata }).ToString();
                object ret = false;
                if (isDetached == "True")
                {
                    //脱离验证  
                    ret = signedData.GetType().InvokeMember("DetachedVerify", BindingFlags.InvokeMethod, null, signedData, new object[] { orgiindata, sigdata, false });
                }
                else
                {
                    //解出原文在验证
                    object clear = signedData.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, signedData, new object[] { sigdata, false });
                    ret = NETUtilObj.GetType().InvokeMember("ByteArrayCompare", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { orgiindata, clear });
                }
                // The return codes are the reverse of DataVerify's: "0" here means both checks
                // passed, and "1" means failure, including the exception path below. ret is reused
                // to hold the string result.
                if (ret.ToString().Equals("True") && IsSignedBy(Ds, Cer))
                {
                    ret = "0";
                }
                else
                {
                    ret = "1";
                }
                return ret.ToString();
            }
            catch (Exception ex)
            {
                // Logged with WriteLog at error level, whereas the client-facing methods use
                // ShowLog.
                WriteLog(LogLevel.Error, "NETNGDCA服务器验签异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Same Encode(3) call as GetCertConext, but on the encryption certificate; returns
                // "" if CertInit did not load it.
                return enCert.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, enCert, new object[] { 3 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("NETNGDCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //加密
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            String certenEncode;
            String encStr;
            // When a file exists at strCertPath, its certificate is the encryption target.
            // Otherwise, including a null or empty path for which File.Exists returns false, the
            // enCert from CertInit is used. Either branch returns Base64 text, or "" on failure.
            // The file is read outside the try blocks, so an I/O error there reaches the caller.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tNETNGDCA使用软证书加密");
                certenEncode = System.IO.File.ReadAllText(strCertPath);
                // Removes the PEM header and footer lines and all CR and LF characters, leaving
                // one unbroken Base64 string for Decode. Other whitespace, such as spaces or tabs,
                // is kept.
                certenEncode = certenEncode.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certenEncode = certenEncode.Replace("\r", "");
                certenEncode = certenEncode.Replace("\n", "");
                try
                {
                    object cert = NETUtilObj.GetType().InvokeMember("CreateCertificateObject", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { });
                    cert.GetType().InvokeMember("Decode", BindingFlags.InvokeMethod, null, cert, new object[] { certenEncode });
                    object plaindata = NETUtilObj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { strData, 65001 });
                    // The plaintext is UTF-8 encoded and enveloped to the certificate, and the
                    // result is Base64-encoded with flag 1, which GetDecryptSK matches when
                    // decoding.
                    object encData = NETUtilObj.GetType().InvokeMember("EnvelopedDataEncrypt", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { cert, plaindata });
                    encStr = NETUtilObj.GetType().InvokeMember("Base64Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { encData, 1 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("NETNGDCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                    encStr = "";
                }
            }
            else
            {
                ShowLog("\tNETNGDCA使用CA锁加密");
                try
                {
                    object plaindata = NETUtilObj.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { strData, 65001 });
                    // Uses the enCert object loaded by CertInit, so CertInit must have succeeded
                    // first.
                    object encData = NETUtilObj.GetType().InvokeMember("EnvelopedDataEncrypt", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { enCert, plaindata });
                    encStr = NETUtilObj.GetType().InvokeMember("Base64Encode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { encData, 1 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("NETNGDCA读Key加密异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                    encStr = "";
                }
            }
            return encStr;
        }

        //解密
        public override string GetDecryptSK(string strData)
        {
            // Decryption does not use enCert. A fresh certificate object selects an encryption
            // certificate from the device using the JSON parameters and filter below. That
            // certificate is registered as the decryption certificate before EnvelopedDataDecrypt
            // runs, an order that must be kept. The output is decoded as UTF-8, matching how
            // GetEncryptSK encoded the plaintext.
            try
            {
                // Flag 1 matches the Base64Encode flag used in GetEncryptSK.
                object encdata = NETUtilObj.GetType().InvokeMember("Base64Decode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { strData, 1 });
                object cert = NETUtilObj.GetType().InvokeMember("CreateCertificateObject", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { });
                string par1 = "{\"UIFlag\":\"default\", \"Type\":\"encrypt\" , \"Method\":\"device\", \"Value\":\"any\"}";
                // This filter lacks the InValidity term present in encfilter, so a certificate
                // that fails that term can still be selected for decrypting.
                string certfilter = "CertType='Encrypt'&&(IssuerCN~'NETCA')";
                cert.GetType().InvokeMember("Select", BindingFlags.InvokeMethod, null, cert, new object[] { par1, certfilter });
                NETUtilObj.GetType().InvokeMember("EnvelopedDataSetDecryptCert", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { cert });
                object plaindata = NETUtilObj.GetType().InvokeMember("EnvelopedDataDecrypt", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { encdata });
                return NETUtilObj.GetType().InvokeMember("Decode", BindingFlags.InvokeMethod, null, NETUtilObj, new object[] { plaindata, 65001 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("NETNGDCA数据解密异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns a fresh script block on each call. Every function reaches the driver through
        /// $$('cryptoUtilObj'), the object tag emitted by EpClientObj, so both must be on the page.
        /// Most prototype methods fetch certificates anew on each call instead of using the
        /// page-level signCert and enCert. They write their result into an element whose id is
        /// built from the literal [PID] token.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            // ischeckpin starts the device monitoring service and tolerates one specific error
            // number; any other error is raised through ThrowEx. It runs at the start of
            // InitClientCert, SignData, Decrypt and CheckPin.
            sb.AppendLine("function ischeckpin() {" +
                           "try {$$('cryptoUtilObj').MonitorDevice(); }" +
                           "catch (ex) { if (ex.number != -2147044358) {ThrowEx('密码缓存机制异常!');}}}");

            // InitSignCer fetches the signing certificate only while the page-level signCert is
            // null, so later calls reuse it. QianZhangInfo depends on it, and InitClientCert
            // resets signCert to null to force a new lookup.
            sb.AppendLine("function InitSignCer() { try {if (signCert == null) signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); } catch (ex) { ThrowEx('初始化签名证书选择模式失败！'); } }");


            // These globals are declared after the functions that use them, which works because
            // the functions read them only when called. The filter strings must stay identical to
            // sigfilter and encfilter in this class.
            sb.AppendLine("var signCert = null; var enCert = null; var sigfilter = \"InValidity='True'&&CertType='Signature'&&(IssuerCN~'NETCA')\"; var encfilter = \"InValidity='True'&&CertType='Encrypt'&&(IssuerCN~'NETCA')\";var requestIdIndex = 0;");

            #region 组件文件中的实现方法

            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ ischeckpin();signCert = null;enCert = null;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function (){ try { var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.SerialNumber;$$('[PID]SN').value=rtn; return rtn; } catch (ex) { ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!'); } }");

            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try {var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter);var rtn = signCert.SubjectCN; $$('[PID]CN').value=rtn;return rtn; } catch (ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!'); }}");

            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try { var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.Encode(3);$$('[PID]PublicKey').value=rtn;  return rtn; } catch (ex) { ThrowEx('读取证书编码出现异常，请检查锁是否插好!'); } }");

            sb.AppendLine("EpCaObj.prototype.EncCert = function (){try {var enCert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var rtn = enCert.Encode(3); $$('[PID]EPublicKey').value=rtn; return rtn; } catch (ex) {ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');} }");

            // Reads the serial number of the first device (Item(1)), or "" when none is present.
            // When a fixed suffix appears after position 0, the last seven characters are trimmed;
            // GetDeviceNum does the equivalent trim with EndsWith.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try { var rtn =''; var deviceSet = $$('cryptoUtilObj').CreateDeviceSetObject(); deviceSet.GetAllDevice(-1, 0);if (deviceSet.Count > 0) { var deviceObj = deviceSet.Item(1);rtn = deviceObj.SerialNumber;} if(rtn.indexOf('::NETCA')>0){rtn = rtn.substr(0,rtn.length-7);} $$('[PID]DeviceNum').value=rtn;return rtn; }catch (ex) { ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!'); } }");

            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try {var cert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var oidValue = cert.GetExtension('2.5.29.14');var rtn = $$('cryptoUtilObj').BinaryToHex(oidValue, false).substr(4); $$('[PID]CK').value=rtn;return rtn; } catch (ex) {ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!'); } }");

            // Depends on the PDF reader script that EpClientJS4JS includes, and calls InitSignCer
            // first so that signCert is set.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{InitSignCer(); var rtn = NetcaPDFReader.AX.GetAllSealData(signCert.Encode(3)); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            // Builds year, month and day from GetStringInfo(31) with ' - ' separators and then
            // strips all whitespace, giving the same 1234-56-78 shape as GetCertValidDate.
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try {var oCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter);var endTime = oCert.GetStringInfo(31); var certInfo = endTime.substring(0, 4); certInfo += ' - '; certInfo += endTime.substring(4, 6);certInfo += ' - '; certInfo += endTime.substring(6, 8); var rtn = certInfo; rtn = rtn.replace(/\\s*/g,''); $$('[PID]YXQ').value=rtn; return rtn } catch (ex) {ThrowEx('读取有效期信息出现异常，请检查锁是否插好!'); } }");

            // Mirrors the server SignData, with the same algorithm mapping, UTF-8 encoding,
            // Detached = 0 and Base64 flag 0, so the browser and the server produce signatures in
            // the same form.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try { ischeckpin();$$('[PID]OrgData').value=OrgData;var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var signDataObj = $$('cryptoUtilObj').CreateSignedDataObject(); var publicAlgo = signCert.PublicKeyAlgorithm; var signAlgo = 0; if (publicAlgo == 1) { signAlgo = 4; }else{ signAlgo = 25; }var utf8Content = $$('cryptoUtilObj').Encode(OrgData, 65001);var rv = signDataObj.SetSignCertificate(signCert,'', true);signDataObj.Detached = 0;rv =signDataObj.SetSignAlgorithm(1, signAlgo);var signContent = signDataObj.Sign(utf8Content, 1);var rtn = $$('cryptoUtilObj').Base64Encode(signContent, 0);$$('[PID]DS').value=rtn; return rtn;}catch (ex) {ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Performs the cryptographic checks of DataVerify without the IsSignedBy step,
            // returning the driver's result rather than "1" or "0".
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try {var oData = $$('cryptoUtilObj').Encode(OrgData, 65001);var signValue= $$('cryptoUtilObj').Base64Decode(SinInfo, 0);var signDataObj=$$('cryptoUtilObj').CreateSignedDataObject();var rv =signDataObj.SetVerifyValidity(false);var isDetach =signDataObj.IsDetachedSign(signValue);var ret=false; if(isDetach==true){ret= signDataObj.DetachedVerify(oData,signValue,false);}else{var clear = signDataObj.Verify(signValue,false);ret=$$('cryptoUtilObj').ByteArrayCompare(oData,clear);}return ret}catch (ex) { ThrowEx('数据验签出现异常!'); } }");

            // Encrypts to the encryption certificate read from the device, using the same UTF-8
            // encoding and Base64 flag 1 as GetEncryptSK.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try {var enCert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var oData = $$('cryptoUtilObj').Encode(OrgData, 65001);var oEncryStr = $$('cryptoUtilObj').EnvelopedDataEncrypt(enCert, oData);var result = $$('cryptoUtilObj').Base64Encode(oEncryStr, 1); return result; } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); } }");

            // Follows the same selection, registration and decode order as GetDecryptSK; the error
            // message appends ex.description.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ischeckpin();var oData = $$('cryptoUtilObj').Base64Decode(JiaMiData, 1); var cert = $$('cryptoUtilObj').CreateCertificateObject(); var par1 = '{\"UIFlag\":\"default\", \"Type\":\"encrypt\" , \"Method\":\"device\", \"Value\":\"any\"}'; var certfilter =\"CertType='Encrypt'&&(IssuerCN~'NETCA')\"; cert.Select(par1, certfilter); var rv = $$('cryptoUtilObj').EnvelopedDataSetDecryptCert(cert); var oContent = $$('cryptoUtilObj').EnvelopedDataDecrypt(oData); var strContent = $$('cryptoUtilObj').Decode(oContent, 65001); return strContent; } catch (ex) { ThrowEx('解密过程出现异常，可能的原因：' + ex.description); } }");

            // Returns the signing certificate's issuer, as GetCertDN does on the server.
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.issuer; return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Returns 0 when no device is present, 1 when VerifyPwd on the first device succeeds,
            // and 0 otherwise. Unlike CheckUserPin it has no separate error code; errors go to
            // ThrowEx.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ ischeckpin();var rtn=0;var deviceSet=$$('cryptoUtilObj').CreateDeviceSetObject();deviceSet.GetAllDevice(-1,0);if(deviceSet.Count==0){return 0;}var deviceObj=deviceSet.Item(1);rtn=deviceObj.VerifyPwd(pwd);if(rtn == true) return 1;else{return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            #endregion

            return sb;
        }

        /// <summary>
        /// ApplicationPath is trimmed of a trailing slash and one slash is added back, so "/" stays
        /// "/" and "/app" becomes "/app/". HttpContext.Current must be set, so this only works
        /// during a web request.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            var appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/NetcaPDFReader.js\"></script>");
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            // This CLSID is the one CAInit instantiates, and its id cryptoUtilObj is what every
            // function in EpClientJS looks up. The other two tags are zero-sized objects with ids
            // pObj and pExt.
            sb.AppendLine("<object classid='CLSID:FD4D8357-45B2-4321-B4B9-E722E98549ED' " +
                "height='0' width='0' id='cryptoUtilObj'></object>");

            sb.AppendLine("<object classid='clsid:16650C25-F55E-40E7-9786-CFF7727509D8' " +
                   "width='0' height='0' id='pObj' ></object>");

            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' " +
                   "width='0' height='0' id='pExt'></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        //获取证书类型
        public override string ZhengShuType()
        {
            return ("2");
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call with three fixed Base64 entries: original data,
            // certificate and signature value. Add throws on a repeated key, so the three labels
            // must stay distinct.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("数据原文", "MQ==");
            signInfo.Add("数据公钥", "MIIDMjCCAtegAwIBAgILEP/Y4c//J+fkn4UwCgYIKoEcz1UBg3UwQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0EwHhcNMTcwOTE0MDkwNjUzWhcNMTgwOTE0MDkwNjUzWjBiMQswCQYDVQQGEwJDTjEQMA4GA1UECAwHSmlhbmdzdTEPMA0GA1UEBwwG6IuP5beeMQ8wDQYDVQQDDAblkajmtpsxHzAdBgkqhkiG9w0BCQEWEDYxNzg4NjM5NUBxcS5jb20wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQl+bB6MMrr5CI8LU6yg+jaCMMRNQiqFTOXduK+fk4uiDGQi3XRsNXdIz5/pzy5AuvHEPPAMVLWv5BvQKBwUS9jo4IBkTCCAY0wHwYDVR0jBBgwFoAU8dT3Qw0CDaC9wFGkcHgEA/u5R0UwHQYDVR0OBBYEFO0rGakyFi7l0RM58oLrJO1F0L5BMFcGA1UdIARQME4wTAYKKwYBBAGBkkgBCjA+MDwGCCsGAQUFBwIBFjBodHRwOi8vd3d3LmNuY2EubmV0L2NzL2tub3dsZWRnZS93aGl0ZXBhcGVyL2Nwcy8wGwYDVR0RBBQwEoEQNjE3ODg2Mzk1QHFxLmNvbTA4BgNVHR8EMTAvMC2gK6AphidodHRwOi8vY3JsLmNuY2EubmV0L2NybC9ORVRDQS1TTTJDQS5jcmwwRQYIKwYBBQUHAQEEOTA3MDUGCCsGAQUFBzABhilodHRwOi8vb2NzcC5jbmNhLm5ldC9vY3NwY29uc29sZS9jaGVjay5kbzAMBgNVHRMBAf8EAjAAMA4GA1UdDwEB/wQEAwIGwDA2BgsrBgEEAYGSSAEMCwQnDCUxMDAwMUAwMDA2U0YxTXpJd05UZ3lNVGsyTlRBM01qTXdNamN5MAoGCCqBHM9VAYN1A0kAMEYCIQCY/l1e9pc2+8XPJOW67xPeEUuDTqToFsR01gTvWKRWrwIhAMTuH+69boD2OPdKaqp1xinCH0MJ843QUFzzNkgnohOr");
            signInfo.Add("数据签名值", "MIII8QYJKoZIhvcNAQcCoIII4jCCCN4CAQExDDAKBggqgRzPVQGDETATBgkqhkiG9w0BBwGgBgQETVE9PaCCB4gwggGzMIIBV6ADAgECAghp4v7AFwrGezAMBggqgRzPVQGDdQUAMC4xCzAJBgNVBAYTAkNOMQ4wDAYDVQQKDAVOUkNBQzEPMA0GA1UEAwwGUk9PVENBMB4XDTEyMDcxNDAzMTE1OVoXDTQyMDcwNzAzMTE1OVowLjELMAkGA1UEBhMCQ04xDjAMBgNVBAoMBU5SQ0FDMQ8wDQYDVQQDDAZST09UQ0EwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQw8JxrqmaBxyGxN/ZScF4v2u2nifD6K2TUrOuZueqjTmVTCTCVYr7g4iu0V0CqdFNXtD2/WG2S/jZOwi63N3Xbo10wWzAfBgNVHSMEGDAWgBRMMrGX2TMbxKYFwcbli2Jb8Jd2WDAMBgNVHRMEBTADAQH/MAsGA1UdDwQEAwIBBjAdBgNVHQ4EFgQUTDKxl9kzG8SmBcHG5YtiW/CXdlgwDAYIKoEcz1UBg3UFAANIADBFAiAbVtIt45enegHwftvndb4Io4+XY+SeZYSr+UyG2fbkeQIhANocOBbFYW2cKsGMfXr9bcTOfv9T9WOjnEikOiJWGwvCMIIClzCCAjugAwIBAgIQZqGvi0uql2umXSAwhCm8jjAMBggqgRzPVQGDdQUAMC4xCzAJBgNVBAYTAkNOMQ4wDAYDVQQKDAVOUkNBQzEPMA0GA1UEAwwGUk9PVENBMB4XDTEzMDcyNzEwMjgyN1oXDTMzMDcyMjEwMjgyN1owQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0EwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAARRsd8Yum6kIsUFPCRUaHVmbEt3OglJpE6uM9bBB0diiKZPRdwblo6Oj4MWnefuueeA3yMC521zCkeukkqPN/S0o4IBIjCCAR4wHwYDVR0jBBgwFoAUTDKxl9kzG8SmBcHG5YtiW/CXdlgwDwYDVR0TAQH/BAUwAwEB/zCBugYDVR0fBIGyMIGvMEGgP6A9pDswOTELMAkGA1UEBhMCQ04xDjAMBgNVBAoMBU5SQ0FDMQwwCgYDVQQLDANBUkwxDDAKBgNVBAMMA2FybDAqoCigJoYkaHR0cDovL3d3dy5yb290Y2EuZ292LmNuL2FybC9hcmwuY3JsMD6gPKA6hjhsZGFwOi8vbGRhcC5yb290Y2EuZ292LmNuOjM4OS9DTj1hcmwsT1U9QVJMLE89TlJDQUMsQz1DTjAOBgNVHQ8BAf8EBAMCAQYwHQYDVR0OBBYEFPHU90MNAg2gvcBRpHB4BAP7uUdFMAwGCCqBHM9VAYN1BQADSAAwRQIgY2cfrI01PuFetNjHKiywS7c42sUcnmnnqfAGxHxoqUECIQDdCPY93Rc/sNjwAEejSU2PKpS6r4Xg8CmnCOSvetKatjCCAzIwggLXoAMCAQICCxD/2OHP/yfn5J+FMAoGCCqBHM9VAYN1MEMxCzAJBgNVBAYTAkNOMSQwIgYDVQQKDBtORVRDQSBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDjAMBgNVBAMMBU5FVENBMB4XDTE3MDkxNDA5MDY1M1oXDTE4MDkxNDA5MDY1M1owYjELMAkGA1UEBhMCQ04xEDAOBgNVBAgMB0ppYW5nc3UxDzANBgNVBAcMBuiLj+W3njEPMA0GA1UEAwwG5ZGo5rabMR8wHQYJKoZIhvcNAQkBFhA2MTc4ODYzOTVAcXEuY29tMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEJfmwejDK6+QiPC1OsoPo2gjDETUIqhUzl3bivn5OLogxkIt10bDV3SM+f6c8uQLrxxDzwDFS1r+Qb0CgcFEvY6OCAZEwggGNMB8GA1UdIwQYMBaAFPHU90MNAg2gvcBRpHB4BAP7uUdFMB0GA1UdDgQWBBTtKxmpMhYu5dETOfKC6yTtRdC+QTBXBgNVHSAEUDBOMEwGCisGAQQBgZJIAQowPjA8BggrBgEFBQcCARYwaHR0cDovL3d3dy5jbmNhLm5ldC9jcy9rbm93bGVkZ2Uvd2hpdGVwYXBlci9jcHMvMBsGA1UdEQQUMBKBEDYxNzg4NjM5NUBxcS5jb20wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jbmNhLm5ldC9jcmwvTkVUQ0EtU00yQ0EuY3JsMEUGCCsGAQUFBwEBBDkwNzA1BggrBgEFBQcwAYYpaHR0cDovL29jc3AuY25jYS5uZXQvb2NzcGNvbnNvbGUvY2hlY2suZG8wDAYDVR0TAQH/BAIwADAOBgNVHQ8BAf8EBAMCBsAwNgYLKwYBBAGBkkgBDAsEJwwlMTAwMDFAMDAwNlNGMU16SXdOVGd5TVRrMk5UQTNNak13TWpjeTAKBggqgRzPVQGDdQNJADBGAiEAmP5dXvaXNvvFzyTluu8T3hFLg06k6BbEdNYE71ikVq8CIQDE7h/uvW6A9jj3SmqqdcYpwh9DCfON0FBc8zZIJ6ITqzGCASgwggEkAgEBMFIwQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0ECCxD/2OHP/yfn5J+FMAoGCCqBHM9VAYMRoGkwGAYJKoZIhvcNAQkDMQsGCSqGSIb3DQEHATAcBgkqhkiG9w0BCQUxDxcNMTcxMTE1MDkxMTUzWjAvBgkqhkiG9w0BCQQxIgQgVtkU3OTXlBXfHfnyCQ8131Aq1SCDWigy2161WzdmobgwCgYIKoEcz1UBg3UESDBGAiEA1UGYKLH8+0ervmDojRhR7kDx5YNcKI6geXQGFb8XJMkCIQCN32q5vD3RDbWiIVVQh0SqOQjLM72Ajlq14PwwJqhc3A==");
            return signInfo;
        }

        //密码验证
        public override int CheckUserPin(string strPwd)
        {
            // Result codes: 1 when the first device accepts strPwd, 0 when it rejects it, and 2
            // when no device is found or any call in the second try throws. The interop objects
            // are created outside the try blocks, so a failure there reaches the caller.
            Utilities utilObj = new UtilitiesClass();
            DeviceSet deviceSet = utilObj.CreateDeviceSetObject();
            try
            {
                //添加该服务可实现密码缓存机制，详情见开发指南
                utilObj.MonitorDevice(3);
            }
            catch (Exception) { }
            

            try
            {
                // GetAllDevice fills the set before Count is read. An empty set is turned into an
                // exception so that it takes the logged return-2 path.
                deviceSet.GetAllDevice(-1, 0);
                if (deviceSet.Count == 0)
                {
                    throw new Exception("读取设备失败！");
                }
                
                // Index 1 selects the first device, matching Item(1) in the client CheckPin
                // script.
                if (deviceSet[1].VerifyPwd(strPwd, 1) == true)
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
                WriteLog(LogLevel.Error, "NETNGDCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                deviceSet = null;
                utilObj = null;
            }
        }

        //获取硬件介质号
        public override string GetDeviceNum()
        {
            string deviceNum = "";
            try
            {
                // getKeySerial returns an ArrayList; a null list leaves deviceNum empty. Each
                // entry's text is appended with no separator, and null entries add nothing, so
                // entries "A1" and "B2" give "A1B2".
                ArrayList deviceList = global::NETCA.NetcaPKI.getKeySerial();
                if (deviceList != null)
                {
                    foreach (var item in deviceList)
                    {
                        deviceNum += item != null ? item.ToString() : null;
                    }
                    //GetKeySerial获取设备后返回的结果中最后会带上NETCA, 需要截取
                    if (deviceNum.EndsWith("::NETCA"))
                    {
                        // Seven is the length of the suffix tested above, so exactly that suffix
                        // is cut.
                        deviceNum = deviceNum.Substring(0, deviceNum.Length - 7);
                    }
                }
                return deviceNum;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "NETNGDCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "NETNGDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //检查证书类型
        public override string CheckCert()
        {
            try
            {
                // Returns "1" only when the signing certificate's SubjectO is non-empty and equal
                // to SubjectCN, and "0" otherwise. For example, SubjectO "X" with SubjectCN "X"
                // gives "1", while an empty SubjectO gives "0" even if SubjectCN is also empty. It
                // reads signCert, so CertInit must have run.
                string subjectOrg = signCert.GetType().InvokeMember("SubjectO", BindingFlags.GetProperty, null, signCert, null).ToString();
                string subjectCN = signCert.GetType().InvokeMember("SubjectCN", BindingFlags.GetProperty, null, signCert, null).ToString();
                if (!string.IsNullOrEmpty(subjectOrg))
                {
                    if (subjectOrg == subjectCN)
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "NETNGDCA驱动获取证书类型报错：" + ex.Message + Environment.NewLine + "获取证书类型报错：" + ex.StackTrace);
                return "NETNGDCA驱动获取证书类型报错：" + ex.Message + Environment.NewLine + "获取证书类型报错：" + ex.StackTrace;
            }
        }

        //返回2为新证书，1为老证书
        public  override int GetCerType()
        {
            // Spaces are removed from the issuer string before the substring test, so both "O =
            // CN" and "O=CN" match and yield 1. An issuer without that text, or the "" from a
            // failed GetCertDN, yields 2.
            if (GetCertDN("").Replace(" ", "").Contains("O=CN"))
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }
    }
}
