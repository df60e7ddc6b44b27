/*
 * Adapts a COM signing component, created from a fixed CLSID and driven entirely through
 * late-bound reflection calls, together with a device/PKI library, to the CommonCA provider
 * contract. The contract covers setup, reading fields of the signing certificate, signing,
 * signature and chain verification, wrapping and unwrapping session keys, PIN checks, and emitting
 * browser-side markup. CAInit must run first because most methods call through bceObject. CertInit
 * then fills signCert and encryptCert, which the certificate getters, SignData and GetEncryptSK
 * read. Most methods catch every exception, log it and return a sentinel ("", 0, 2 or "-65000")
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Web;
using System.Diagnostics;
using System.IO;
using System.Collections;

namespace CertificateBridge46
{
    /// <summary>
    /// Until CertInit succeeds, signCert and encryptCert are empty strings. Reflection calls on
    /// them then look for members on System.String, which throws, so the getters return "" rather
    /// than failing with a null reference.
    /// </summary>
    class NetcaCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// COM instance created by CAInit and cleared by CAClose; nearly every operation invokes
        /// members on it by name. DataVerifyOnServer recreates it when null. Other methods hit a
        /// NullReferenceException, which their catch turns into a failure value.
        /// </summary>
        private object bceObject;
        /// <summary>
        /// Looked up from the string table by numeric id and passed as the CSP name to
        /// X509CertOfCspIndex in CertInit.
        /// </summary>
        private string signCspName;
        private string encryptCspName;

        /// <summary>
        /// Late-bound certificate object for index 2 of the signing CSP; read by GetCertSN,
        /// GetCertUnitName, GetCertValidDate, GetCertDN, GetCertConext and SignData.
        /// </summary>
        private object signCert;
        /// <summary>
        /// Late-bound certificate object for index 1 of the encryption CSP; read by GetCertEncrypt
        /// and by the fallback path of GetEncryptSK.
        /// </summary>
        private object encryptCert;

        /// <summary>
        /// Always two empty entries; GetProgID hands this same array out.
        /// </summary>
        private string[] progIds;

        public NetcaCertificateProvider()
        {
            signCspName = StringTable.StringTable.GetString2(612750);
            encryptCspName = StringTable.StringTable.GetString2(612872);
            signCert = "";
            encryptCert = "";
            progIds = new string[] { "", "" };
        }

        public override int CAType()
        {
            return 48;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// 初始化，只调用一次
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public override int CAInit(int d)
        {
            try
            {
                // The COM class is resolved by CLSID at run time, so no interop assembly is
                // referenced. If the class is not registered, CreateInstance throws and the method
                // logs and returns 0.
                Type oType = Type.GetTypeFromCLSID(new Guid("ED7207F9-8622-41E4-AF85-75D1CA1E3540"));
                bceObject = Activator.CreateInstance(oType);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:CAInit()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return 0;
            }

        }

        public override void CAClose()
        {
            // After this, calls that use bceObject fail and return their failure values until
            // CAInit runs again. DataVerifyOnServer is the one exception, since it recreates the
            // object itself.
            bceObject = null;
        }

        public override int CertInit(int index, string pwd, string signCertDN)
        {
            try
            {
                NetcaPkiLib.Utilities netCase = new NetcaPkiLib.Utilities();
                NetcaPkiLib.DeviceSet deviceSet = netCase.CreateDeviceSetObject();
                try
                {
                    // Errors from device monitoring are swallowed so that the certificate lookup
                    // below still runs.
                    netCase.MonitorDevice(3);
                }
                catch (Exception e4)
                { }

                // Both fields are reset before the lookups. If the first lookup throws, neither
                // keeps a certificate from an earlier call. If only the second throws, signCert is
                // set and encryptCert stays "".
                signCert = "";
                encryptCert = "";

                // Index 2 with the signing CSP name gives the signing certificate, and index 1
                // with the encryption CSP name gives the encryption certificate. The method
                // returns 1 only when both calls succeed.
                signCert = bceObject.GetType().InvokeMember("X509CertOfCspIndex", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { 2, signCspName });
                encryptCert = bceObject.GetType().InvokeMember("X509CertOfCspIndex", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { 1, encryptCspName });
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:CertInit()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // The property is read by name and converted with ToString. A null result makes
                // ToString throw, which lands in the catch and yields "".
                return signCert.GetType().InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, signCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:GetCertSN()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Returns the subject organization field of the signing certificate, or "" on any
                // failure.
                return signCert.GetType().InvokeMember("Subject_O", System.Reflection.BindingFlags.GetProperty, null, signCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:GetCertUnitName()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // The result of ValidDateTo(31) is treated as a string starting with eight digits.
                // Characters 0–3, 4–5 and 6–7 are joined with hyphens, so "abcdefgh…" becomes
                // "abcd-ef-gh". A result shorter than eight characters makes Substring throw, and
                // the method returns "".
                object validDate = signCert.GetType().InvokeMember("ValidDateTo", System.Reflection.BindingFlags.InvokeMethod, null, signCert, new object[] { 31 });
                return validDate.ToString().Substring(0, 4) + "-" +
                                    validDate.ToString().Substring(4, 2) + "-" +
                                    validDate.ToString().Substring(6, 2);
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:GetCertValidDate()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string index)
        {
            try
            {
                // Whatever index is passed, this returns the subject common name of the signing
                // certificate.
                return signCert.GetType().InvokeMember("Subject_CN", System.Reflection.BindingFlags.GetProperty, null, signCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:GetCertDN()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the string that X509PersonalID2(3) gives for the signing certificate;
                // GetCertEncrypt makes the same call on the encryption certificate.
                return signCert.GetType().InvokeMember("X509PersonalID2", System.Reflection.BindingFlags.InvokeMethod, null, signCert, new object[] { 3 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:GetCertConext()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string text, short b_INTMethod)
        {
            //打开算法库
            try
            {
                // A fresh helper object is created for each call, so no hashing state carries over
                // between signatures.
                object DataHasher1 = bceObject.GetType().InvokeMember("CreateObject", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { });
                string qmStr = signCert.GetType().InvokeMember("ValidType", System.Reflection.BindingFlags.GetProperty, null, signCert, null).ToString();

                int hashType = 0;
                // The signing certificate's ValidType chooses the hash method code passed to
                // SetHashMethod: "SM2" maps to 4, and any other value, including an empty one,
                // maps to 25.
                if (qmStr == "SM2")
                {
                    hashType = 4;
                }
                else
                {
                    hashType = 25;
                }
                //编码
                object buffer = bceObject.GetType().InvokeMember("EncodeString", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { text, 65001 });
                //计算摘要
                DataHasher1.GetType().InvokeMember("AddData2", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] { signCert, "", true });
                // HMType and the hash method are both set on the helper before HashBuffer runs, so
                // the digest uses the algorithm chosen above.
                DataHasher1.GetType().InvokeMember("HMType", System.Reflection.BindingFlags.SetProperty, null, DataHasher1, new object[] { 0 });
                DataHasher1.GetType().InvokeMember("SetHashMethod", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] { 1, hashType });
                // The digest then goes to SignMessage with flag 0, whose string result is
                // returned. Any failure along the way logs the input text and returns "".
                object strHashBuffer = DataHasher1.GetType().InvokeMember("HashBuffer", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] { buffer, 1 });//最后的1表示返回的摘要内容是base64编码的

                //数字签名
                return bceObject.GetType().InvokeMember("SignMessage", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { strHashBuffer, 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:SignData()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace + System.Environment.NewLine + "ex.source=" + text);
                return "";
            }
        }

        /// <summary>
        /// Returns "0" when the signature checks out and "-65000" otherwise. An exception in any
        /// step also gives "-65000", so callers cannot tell a bad signature from an error.
        /// </summary>
        public override string DataVerify(string srcData, string cert, string sign, short Encode, string pubKey, short MHashMethod, short qmType)
        {
            try
            {
                // Code page 65001 is UTF-8, so the text is hashed as its UTF-8 bytes. The signer
                // must encode it the same way, as SignData does.
                object textBuffer = bceObject.GetType().InvokeMember("EncodeString", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { srcData, 65001 });
                // The signature arrives as base64 and is decoded before it is inspected or
                // verified.
                object Tbase64 = bceObject.GetType().InvokeMember("DecodeBase64String", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { sign, 0 });
                object DataHasher1 = bceObject.GetType().InvokeMember("CreateObject", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { });
                DataHasher1.GetType().InvokeMember("SetIncludingHashData", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] { false });
                // IsBCECert is applied to the decoded signature, and its result is compared
                // through ToString. A boolean true ("True") selects detached signed-data
                // verification. Any other result builds a key from the cert string and uses
                // ECCVerify.
                string qmStr = DataHasher1.GetType().InvokeMember("IsBCECert", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] { Tbase64 }).ToString();
                object signSTra = false;
                if (qmStr == "True")
                {
                    signSTra = DataHasher1.GetType().InvokeMember("VerifyDetachedSignedData", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] {
                        textBuffer, Tbase64, false });
                }
                else
                {
                    object tangBCEUtil = DataHasher1.GetType().InvokeMember("X509PublicKeyBCEString2CryptoKey", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] {
                        cert, false});
                    signSTra = bceObject.GetType().InvokeMember("ECCVerify", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] {
                        textBuffer, Tbase64, tangBCEUtil});
                }
                // The verifier returns a boxed value, so it is compared by its text. Only a result
                // whose ToString is exactly "True" counts as success.
                if (signSTra.ToString().Equals("True"))
                {
                    return "0";
                }
                return "-65000";

            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:DataVerify()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace + System.Environment.NewLine + "ex.source1=" + srcData + System.Environment.NewLine + "ex.source2=" + cert + System.Environment.NewLine + "ex.source3=" + sign);
                return "-65000";
            }
        }

        /// <summary>
        /// Returns "verify|a|b": the signature result ("0" or "-65000") followed by the first two
        /// values from the chain check. Any exception, including a missing setting, returns plain
        /// "-65000" with no separators.
        /// </summary>
        public override string DataVerifyOnServer(string text, string cer, string sign)
        {
            try
            {
                object textBuffer1, Tbase64, DataHasher1, verifyResult;
                string qmStr, tangFile1;
                NetcaPkiLib.Certificate oCert;
                int[] ranges;
                // Unlike the other methods, this one can run without CAInit; it creates the COM
                // object on demand and keeps it in the field.
                if (bceObject == null)
                {
                    Type oType = Type.GetTypeFromCLSID(new Guid("ED7207F9-8622-41E4-AF85-75D1CA1E3540"));
                    bceObject = Activator.CreateInstance(oType);
                }

                // The signature check is the same as in DataVerify, but its result is kept as text
                // so the chain-check results can be appended.
                textBuffer1 = bceObject.GetType().InvokeMember("EncodeString", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { text, 65001 });
                Tbase64 = bceObject.GetType().InvokeMember("DecodeBase64String", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { sign, 0 });
                DataHasher1 = bceObject.GetType().InvokeMember("CreateObject", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] { });
                DataHasher1.GetType().InvokeMember("SetIncludingHashData", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] { false });
                qmStr = DataHasher1.GetType().InvokeMember("IsBCECert", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] { Tbase64 }).ToString();
                verifyResult = false;
                if (qmStr == "True")
                {
                    verifyResult = DataHasher1.GetType().InvokeMember("VerifyDetachedSignedData", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] {
                        textBuffer1, Tbase64, false });
                }
                else
                {
                    object tangBCEUtil = DataHasher1.GetType().InvokeMember("X509PublicKeyBCEString2CryptoKey", System.Reflection.BindingFlags.InvokeMethod, null, DataHasher1, new object[] {
                        cer, false});
                    verifyResult = bceObject.GetType().InvokeMember("ECCVerify", System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] {
                        textBuffer1, Tbase64, tangBCEUtil});
                }
                if (verifyResult.ToString().Equals("True"))
                {
                    verifyResult = "0";
                }
                else
                {
                    verifyResult = "-65000";
                }
                tangFile1 = "";
                // VERIFY_ROOTCER must be present, or the method throws and returns "-65000". The
                // value "IGNORE" skips the chain check and appends fixed ones, for example "0|1|1"
                // for a good signature.
                if (System.Configuration.ConfigurationManager.AppSettings["VERIFY_ROOTCER"] != null)
                {
                    tangFile1 = System.Configuration.ConfigurationManager.AppSettings["VERIFY_ROOTCER"];
                    if (tangFile1.Equals("IGNORE"))
                    {
                        return verifyResult.ToString() + "|1|1";
                    }
                }
                else
                {
                    throw new Exception("没有配置VERIFY_ROOTCER参数");
                }
                // The root certificate is read from a fixed file under the application's startup
                // folder. The PEM header and footer lines and CR characters are removed, leaving
                // the base64 body on one line.
                string containHash1 = System.IO.File.ReadAllText(System.Windows.Forms.Application.StartupPath + "\\others\\CA_ROOT_CER\\certroot.txt").Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                containHash1 = containHash1.Replace("\r\n", "");
                containHash1 = containHash1.Replace("\r", "");
                //生成X509证书对象

                oCert = NETCA.NetcaPKI.getX509Certificate(cer);
                NETCA.NetcaPKI.getX509Certificate(containHash1);

                //校验证书链是否有效
                NorvoBex.NETCA.CertAuthClient oLocalClient = new NorvoBex.NETCA.CertAuthClient();
                // CheckCert receives the parsed certificate, the configured setting value and the
                // root certificate text. Only the first two elements of its result are used, so an
                // array shorter than two throws and gives "-65000".
                ranges = oLocalClient.CheckCert(oCert, tangFile1, containHash1);
                WriteLog(NorvoBex.CABase.LogLevel.Info, "返回的值"+ranges[0].ToString());
                WriteLog(NorvoBex.CABase.LogLevel.Info, "返回的值1" + ranges[1].ToString());
                // For example, a valid signature with check values 1 and 0 produces "0|1|0".
                return verifyResult.ToString() + "|" + ranges[0].ToString() + "|" + ranges[1].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "验证错误原因:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return "-65000";
            }
        }

        /// <summary>
        /// 获取加解密证书的DN
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the X509PersonalID2(3) string of the encryption certificate, or "" if
                // CertInit has not filled it.
                return encryptCert.GetType().InvokeMember("X509PersonalID2", System.Reflection.BindingFlags.InvokeMethod, null, encryptCert, new object[] { 3 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:GetCertEncrypt()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 方法 GetEncryptSK(string signData, string certPath)
        /// 加解密DES私钥获取
        /// 返回加密后DES私钥的Base64编码
        /// 入口参数：signData => 随机会话密钥
        /// 入口参数：certPath => 加密证书路径
        /// 返回值："加密后DES私钥的Base64编码"或""
        /// </summary>
        /// <param name="signData"></param>
        /// <param name="certPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string signData, string certPath)
        {
            //1.会话密钥sessionkey base64 编码
            //2.得到加密证书的base64 编码
            //3.先传入通讯报文中的会话密钥，用接收方的公钥加密报文",这样接收方就能收到通讯报文了
            string strCer;
            object test1;
            object test2;
            string returnB64;
            // File.Exists is false for a null, empty or missing path, so those cases use the
            // encryption certificate from CertInit instead of a file.
            if (System.IO.File.Exists(certPath))
            {
                ShowLog("GetEncryptSK: Cer从路径获取");
                // This read is outside the try block, so an I/O error here propagates to the
                // caller instead of returning "".
                strCer = System.IO.File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCer = strCer.Replace("\r\n", "");
                strCer = strCer.Replace("\r", "");
                try
                {
                    test1 = bceObject.GetType().InvokeMember("CreateObject",
                        System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] {});
                    // The stripped base64 certificate body is loaded into a new helper object,
                    // which then stands in for the certificate when the key is encrypted.
                    test1.GetType().InvokeMember("LoadCer_64", System.Reflection.BindingFlags.InvokeMethod, null,
                        test1, new object[] {strCer});
                    // The session key is encoded as UTF-8 bytes; GetDecryptSK decodes with the
                    // same code page, so the text round-trips.
                    test2 = bceObject.GetType().InvokeMember("EncodeString", System.Reflection.BindingFlags.InvokeMethod,
                        null, bceObject, new object[] {signData, 65001});
                    object tmpKey = bceObject.GetType().InvokeMember("GetEncryptSessionKey", System.Reflection.BindingFlags.InvokeMethod,
                        null, bceObject, new object[] {test1, test2});
                    // The encrypted key is returned as base64 using flag 1, the same flag
                    // GetDecryptSK passes when decoding.
                    returnB64 = bceObject.GetType().InvokeMember("EncodeBase64String",
                        System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] {tmpKey, 1}).ToString();
                    return returnB64;
                }
                catch (Exception ex)
                {
                    ShowLog("HmCaAPI:GetEncryptSK读取证书失败异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                    return "";
                }
            }
            ShowLog("GetEncryptSK: Cer从加密证书对象获取");
            try
            {
                // This path needs CertInit to have filled encryptCert. Otherwise the call fails
                // and the method returns "".
                test1 = bceObject.GetType().InvokeMember("EncodeString", System.Reflection.BindingFlags.InvokeMethod,
                    null, bceObject, new object[] {signData, 65001});
                test2 = bceObject.GetType().InvokeMember("GetEncryptSessionKey", System.Reflection.BindingFlags.InvokeMethod,
                    null, bceObject, new object[] {encryptCert, test1});
                returnB64 = bceObject.GetType().InvokeMember("EncodeBase64String",
                    System.Reflection.BindingFlags.InvokeMethod, null, bceObject, new object[] {test2, 1}).ToString();
                return returnB64;
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:GetEncryptSK早加密证书初始化获取对象读取异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 函数 GetDecryptSK(string deSignData)
        /// 加解密DES私钥解密
        /// 返回解密后的DES私钥
        /// 入口参数: 加密后DES密钥的Base64编码
        /// 返回值: 解密后的DES私钥
        /// </summary>
        /// <param name="deSignData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string deSignData)
        {
            try
            {
                // The flag 1 matches the one GetEncryptSK uses when it produces the base64 text.
                object test1 = bceObject.GetType().InvokeMember("DecodeBase64String", System.Reflection.BindingFlags.InvokeMethod, null,
                    bceObject, new object[] {deSignData, 1});
                object test2 = bceObject.GetType().InvokeMember("CreateObject", System.Reflection.BindingFlags.InvokeMethod, null,
                    bceObject, new object[] {});
                string key = "YOUR_DES_KEY";
                string encoder = "YOUR_DES_IV";
                // The symmetric key and IV strings initialize the helper, which must then be
                // registered on bceObject with SetSvrSimDes. The registration has to happen before
                // SvrGetSessionKeyA, which decrypts with it.
                test2.GetType().InvokeMember("InitSimDes", System.Reflection.BindingFlags.InvokeMethod, null,
                    test2, new object[] {key, encoder});
                bceObject.GetType().InvokeMember("SetSvrSimDes", System.Reflection.BindingFlags.InvokeMethod, null,
                    bceObject, new object[] {test2});
                object test4 = bceObject.GetType().InvokeMember("SvrGetSessionKeyA", System.Reflection.BindingFlags.InvokeMethod, null,
                    bceObject, new object[] {test1});
                // The decrypted bytes are turned back into text as UTF-8. Any failure returns "".
                return bceObject.GetType().InvokeMember("DecodeString", System.Reflection.BindingFlags.InvokeMethod, null, 
                    bceObject, new object[] {test4, 65001}).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HmCaAPI:GetDecryptSK()异常:" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            // Emits four hidden ActiveX object tags; the first uses the same CLSID that CAInit
            // instantiates. Each tag carries fallback text that the browser shows when the control
            // cannot load. EpClientObj looks up three of these ids by getElementById.
            StringBuilder tangSB_Tmp = new StringBuilder();
            tangSB_Tmp.AppendLine("    <object id=\"BCE1\"  classid=\"clsid:ED7207F9-8622-41E4-AF85-75D1CA1E3540\"");
            tangSB_Tmp.AppendLine("                Style=\"Display:NONE\"");
            tangSB_Tmp.AppendLine("                VIEWASTEXT>");
            tangSB_Tmp.AppendLine("        <FONT COLOR=\"#FF0000\">BCEAx.dll加载失败！请检查是否已经安装正确的CA控件。</FONT>");
            tangSB_Tmp.AppendLine("    </object>");
            tangSB_Tmp.AppendLine("");

            tangSB_Tmp.AppendLine("    <object id=\"DataHasher1\" classid=\"clsid:FF450CC3-2CD6-42B7-9C98-319842AEA396\"");
            tangSB_Tmp.AppendLine("                Style=\"Display:NONE\"");
            tangSB_Tmp.AppendLine("                VIEWASTEXT>");
            tangSB_Tmp.AppendLine("        <FONT COLOR=\"#FF0000\">BJCADataHasher.dll加载失败！请检查是否已经安装正确的CA控件。</FONT>");
            tangSB_Tmp.AppendLine("    </object>");
            tangSB_Tmp.AppendLine("");

            tangSB_Tmp.AppendLine("    <object id=\"certManager\" classid=\"clsid:69C80DB3-2293-4609-8380-8812B95DD7D6\"");
            tangSB_Tmp.AppendLine("                Style=\"Display:NONE\"");
            tangSB_Tmp.AppendLine("                VIEWASTEXT>");
            tangSB_Tmp.AppendLine("        <FONT COLOR=\"#FF0000\">BJCACertManager.dll加载失败！请检查是否已经安装正确的CA控件。</FONT>");
            tangSB_Tmp.AppendLine("    </object>");
            tangSB_Tmp.AppendLine("");

            tangSB_Tmp.AppendLine("    <object id=\"signer1\" classid=\"clsid:34E72384-F17E-4563-9333-CC7AE8546DA0\"");
            tangSB_Tmp.AppendLine("                Style=\"Display:NONE\"");
            tangSB_Tmp.AppendLine("                VIEWASTEXT>");
            tangSB_Tmp.AppendLine("        <FONT COLOR=\"#FF0000\">BJCASelfSigner.dll加载失败！请检查是否已经安装正确的CA控件。</FONT>");
            tangSB_Tmp.AppendLine("    </object>");
            tangSB_Tmp.AppendLine("");
            return tangSB_Tmp;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder tangSB_Tmp = new StringBuilder();
            // The trailing slash is trimmed so that both a root application ("/") and a virtual
            // directory ("/app") give a single slash before "common". This needs a current HTTP
            // request; outside one, HttpContext.Current is null and the call throws.
            string tangAppPath_Tmp = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/common/download/EpClient.exe";
            // Emits one script statement that passes the download path, quoted, to check4beijing.
            tangSB_Tmp.AppendLine("check4beijing(\"" + tangAppPath_Tmp + "\");");
            return tangSB_Tmp;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder tangSB_Tmp = new StringBuilder();
            // Binds script variables to the object tags produced by EpClientJS, so that markup
            // must be on the page first.
            tangSB_Tmp.AppendLine("DataHasher1 = document.getElementById(\"DataHasher1\");");
            tangSB_Tmp.AppendLine("certManager = document.getElementById(\"certManager\");");
            tangSB_Tmp.AppendLine("signer1 = document.getElementById(\"signer1\");");
            return tangSB_Tmp;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "bjca";
        }

        /// <summary>
        /// Returns 1 when the PIN matches, 0 when it does not, and 2 on any error, including when
        /// no device is found.
        /// </summary>
        public override int CheckUserPin(string p)
        {
            NetcaPkiLib.Utilities netCase = new NetcaPkiLib.Utilities();
            NetcaPkiLib.DeviceSet deviceSet = netCase.CreateDeviceSetObject();
            try
            {
                try
                {
                    // Errors from device monitoring are ignored so that enumeration still runs.
                    netCase.MonitorDevice(3);
                }
                catch (Exception e4)
                { }
                // Enumerates the devices into deviceSet; the count checked next depends on this
                // call.
                deviceSet.GetAllDevice(-1, 0);
                // An empty set throws and maps to 2. Otherwise only the device at indexer position
                // 1 verifies the PIN, with level 1 for the user certificate.
                if (deviceSet.Count == 0)
                {
                    throw new Exception("没有找到证书");
                }
                /*
                         *  levelIndex：操作证书等级:
                        1：用户证书；
                        2：根证书；
                        3：CA证书
                         */
                if (deviceSet[1].VerifyPwd(p, 1) == true)//验证字符串编码问题
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CheckUserPin()" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return 2;
            }
            finally
            {
                deviceSet = null;
                netCase = null;
            }
        }

        public override string GetDeviceNum()
        {
            string devNo = "";
            try
            {
                // A null list gives "". Otherwise every serial's text is concatenated in order
                // with no separator, and null entries add nothing.
                ArrayList keySerials = NETCA.NetcaPKI.getKeySerial();
                if( keySerials != null)
                {
                    foreach(object keySerial in keySerials)
                    {
                        devNo = devNo + (keySerial != null ? keySerial.ToString() : null);
                    }
                }     
                else
                {
                    return "";
                }

                // When the joined text ends with "680000", the last seven characters are dropped.
                // A serial of exactly six characters would throw here, and the method would return
                // "".
                if (devNo.EndsWith("680000"))
                {
                    devNo = devNo.Substring(0, devNo.Length - 7);
                };
                return devNo;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetDeviceNum()" + ex.Message + System.Environment.NewLine + "ExceptionStackTrace:" + ex.StackTrace);
                return "";
            }
        }



        public override int GetCerType()
        {
            return 1;
        }


        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call with three keys whose values come from the
            // string table by numeric id.
            return new Dictionary<string, string>()
            {
                { "trustSigner", StringTable.StringTable.GetString2(122920) }
        ,       { "gzwebsignType", StringTable.StringTable.GetString2(604430) },
                { "isEncryptSign", StringTable.StringTable.GetString2(606626) }
            };
        }
    }
}
