/*
 * Connects a certificate device to the CommonCA interface through the NetcaPkiLib and NETCA
 * libraries. CAInit creates a late-bound COM utility object, and CertInit finds the signing and
 * encryption certificates on the device and caches them. The remaining methods use that cached
 * state to read certificate fields, sign, verify, envelope-encrypt and decrypt. Because the
 * utility object and both certificates are instance fields, CAInit and CertInit must succeed
 * before the methods that read them; otherwise those methods end in their catch blocks and return
 * empty strings or failure codes. A separate group of methods emits HTML and JavaScript that
 * repeat the same certificate queries inside the browser page.
 */
using NETCA;
using System;
using System.Runtime.InteropServices;
namespace NorvoBex.QUADELIA
{
    /// <summary>
    /// Each override either works through the state set up by CAInit and CertInit or returns fixed
    /// values and page markup. Most errors are logged and turned into return values rather than
    /// rethrown.
    /// </summary>
    class NETNGDYGCAImp : CommonCA
    {
        /// <summary>
        /// Condition string passed with selectType to NetcaPKI.getX509Certificate in CertInit to
        /// pick the signing certificate. The JavaScript in EpClientJS sends the same InValidity and
        /// CertType terms for its own lookups.
        /// </summary>
        private string sigfilter = "InValidity='True' && CertType='Signature'";
        /// <summary>
        /// Same form as sigfilter, but matching CertType 'Encrypt'; CertInit uses it to fill
        /// enCert.
        /// </summary>
        private string encfilter = "InValidity='True' && CertType='Encrypt'";
        /// <summary>
        /// Source type shared by both getX509Certificate calls in CertInit; the generated
        /// JavaScript passes the same "Device" value as its selectType.
        /// </summary>
        private string selectType = "Device";
        /// <summary>
        /// Created from a CLSID in CAInit, or lazily in DataVerifyOnServer. Every call on it goes
        /// through InvokeMember, so a misspelled member name only fails at run time, inside the
        /// caller's try block. CAClose sets it back to null.
        /// </summary>
        private object NETUtilObj;
        /// <summary>
        /// Null until CertInit succeeds, and cleared at the start of each CertInit. It is read by
        /// the field getters, GetCertConext and SignData.
        /// </summary>
        private NetcaPkiLib.Certificate signCert; //签名证书
        /// <summary>
        /// Filled by CertInit, which accepts a null result here. It is read by GetCertEncrypt and
        /// by the device branch of GetEncryptSK.
        /// </summary>
        private NetcaPkiLib.Certificate enCert;//加密证书

        /// <summary>
        /// Returned by GetProgID as this same array instance, so a caller that changes an element
        /// changes it here too.
        /// </summary>
        private string[] ProgIDS = { "", "" };

        
        /// <summary>
        /// The platform loads this native library on the first call to the import below. If it
        /// cannot be found on the DLL search path, that call throws DllNotFoundException.
        /// </summary>
        private const string Device_ShareInfo_Dll_Name = "NETCA_Device_ShareInfo.dll";
        /// <summary>
        /// Calling convention used by the import below; it has to match how the native function is
        /// exported.
        /// </summary>
        private const CallingConvention callingConvention = CallingConvention.StdCall;

        /// <summary>
        /// The int result is handed back unchanged by the public wrapper SetUseSDKDevicesStatus.
        /// </summary>
        [DllImport(Device_ShareInfo_Dll_Name, CallingConvention = callingConvention)]
        private static extern int NetcaDeviceShareInfoSetUseSDKDevicesStatus(int bUse);

        /// <summary>
        /// Returns a constant identifier for this implementation.
        /// </summary>
        public override int CAType()
        {
            return 347;
        }

        /// <summary>
        /// Static, so it can be called without an instance. The methods in this class that touch
        /// the device or a certificate call it with 1 before doing anything else.
        /// </summary>
        public static int SetUseSDKDevicesStatus(int bUse)
        {
            return NetcaDeviceShareInfoSetUseSDKDevicesStatus(bUse);
        }

        /// <summary>
        /// Hands out the two empty entries held in ProgIDS.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        #region 基本方法
        /// <summary>
        /// Turns on the SDK device setting and then creates the COM utility object. Returns 1 on
        /// success; returns 0 after logging if either step throws, for example when
        /// Activator.CreateInstance cannot create the COM class.
        /// </summary>
        public override int CAInit(int CAType)
        {

            try
            {
                // The native status is ignored here, so only an exception, such as the DLL failing
                // to load, makes CAInit return 0.
                SetUseSDKDevicesStatus(1);
                Type tp = Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED"));
                // SignData, DataVerify and the file branch of GetEncryptSK use this object without
                // checking it. Without a successful CAInit they hit a NullReferenceException
                // inside their try blocks and return their failure values.
                NETUtilObj = Activator.CreateInstance(tp);
                return 1;
            }
            catch (Exception exp)
            {
                ShowLog("NETNGDCA驱动初始化异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭CA
        /// </summary>
        public override void CAClose()
        {
            // Only the utility reference is dropped; signCert and enCert keep their values. Calls
            // that need the object fail until CAInit runs again, except DataVerifyOnServer, which
            // recreates it.
            NETUtilObj = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            // Looks up both certificates on the device and caches them in signCert and enCert.
            // Returns 1 once the lookups and logging finish, and 0 after logging if anything
            // throws.
            try
            {
                // The native status is only written to the log, never checked.
                int CArtn = SetUseSDKDevicesStatus(1);
                ShowLog("NETNGDCA驱动初始化CArtn：" + CArtn);
                // Creates a device set and starts monitoring before the certificate queries. The
                // return values of both calls are discarded.
                NetcaPkiLib.Utilities utilities = new NetcaPkiLib.Utilities();
                utilities.CreateDeviceSetObject();
                // Any exception from MonitorDevice(3) is swallowed, so certificate lookup still
                // runs when monitoring cannot start.
                try
                {
                    utilities.MonitorDevice(3);
                }
                catch (Exception)
                {

                }
                // Both fields are cleared first, so a lookup that throws leaves them null instead
                // of keeping certificates from an earlier CertInit.
                signCert = null;
                enCert = null;
                ShowLog("NETNGDCA驱动初始化sigfilter：" + sigfilter);
                // Both certificates come from the same selectType and differ only in their filter
                // strings.
                signCert = NetcaPKI.getX509Certificate(selectType, sigfilter);
                enCert = NetcaPKI.getX509Certificate(selectType, encfilter);
                ShowLog("NETNGDCA驱动初始化aaaasignCert：");
                // If no signing certificate was returned and signCert is null, this ToString call
                // throws and the method returns 0. The next line uses ?., so a missing encryption
                // certificate still lets CertInit return 1.
                ShowLog("NETNGDCA驱动初始化aaaasignCert：" + signCert.ToString());
                ShowLog("NETNGDCA驱动初始化结束bbbenCert：" + enCert?.ToString());
                return 1;
            }
            catch (Exception exp)
            {
                ShowLog("NETNGDCA证书初始化异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取主题项里的序列号
        /// </summary>
        public override string GetCertSN()
        {
            // Reads the SerialNumber property of the cached signing certificate by reflection and
            // returns its string form. If signCert is null or the property is missing, the
            // exception is logged and "" is returned.
            try
            {
                SetUseSDKDevicesStatus(1);
                string _SerialNumber = signCert.GetType().InvokeMember("SerialNumber",
                System.Reflection.BindingFlags.GetProperty,
                null,
                signCert,
                null).ToString();
                return _SerialNumber;
            }
            catch (Exception exp)
            {
                ShowLog("NETNGDCA证书获取序列号异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取主题项CN属性
        /// </summary>
        public override string GetCertUnitName()
        {
            // Same reflective pattern as GetCertSN but reads SubjectCN; any failure returns "".
            try
            {
                SetUseSDKDevicesStatus(1);
                string _subject = signCert.GetType().InvokeMember("SubjectCN",
                System.Reflection.BindingFlags.GetProperty,
                null,
                signCert,
                null).ToString();
                return _subject;
            }
            catch (Exception exp)
            {
                ShowLog("NETNGDCA证书获取单位名称异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            // Asks the signing certificate for GetStringInfo(31) and reshapes the start of the
            // result into a hyphenated form.
            try
            {
                ShowLog("获取有效期初始化开始111：");
                SetUseSDKDevicesStatus(1);
                ShowLog("获取有效期初始化结束111：");
                object timeInfo = signCert.GetType().InvokeMember(
 "GetStringInfo",
System.Reflection.BindingFlags.InvokeMethod,
null,
signCert,
new object[] { 31 });
                ShowLog("获取有效期初始化结束111timeInfo==：" + timeInfo);
               // Takes the first eight characters in groups of 4, 2 and 2 joined by hyphens, so
               // "12345678" becomes "1234-56-78" and anything after the eighth character is
               // dropped. A shorter result, or a null one, throws here and the catch returns "".
               return timeInfo.ToString().Substring(0,4) + "-" + timeInfo.ToString().Substring(4, 2) + "-" + timeInfo.ToString().Substring(6, 2);
               
            }
            catch (Exception exp)
            {
                ShowLog("NETNGDCA证书获取证书有效期异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return ""; ;
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        public override string GetCertDN(String WhichDN)
        {
            // Returns the string form of the signing certificate's issuer property read by
            // reflection, or "" if signCert is null or the read fails.
            try
            {
                SetUseSDKDevicesStatus(1);
                string _issuer = signCert.GetType().InvokeMember("issuer",
                System.Reflection.BindingFlags.GetProperty,
                null,
                signCert,
                null).ToString();
                return _issuer;
            }
            catch (Exception exp)
            {
                ShowLog("NETNGDCA证书获取证书颁发者异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        public override string GetCertConext()
        {
            // Returns signCert.Encode(3) as a string. GetCertEncrypt makes the same call on
            // enCert, so both methods return their certificates in the same encoding.
            try
            {
                SetUseSDKDevicesStatus(1);
                string signPublicCert = signCert.GetType().InvokeMember("Encode",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                signCert,
                new object[] { 3 }).ToString();
                return signPublicCert;
            }
            catch (Exception exp)
            {
                ShowLog("NETNGDCA证书获取签名证书公钥异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 业务数据签名
        /// </summary>
        public override string SignData(String strData, Int16 nDigest)
        {
            // Creates a signed-data object from the utility object and configures it with the
            // cached signing certificate and an algorithm chosen from the key type. It then signs
            // the encoded text and returns the result as Base64. Any failure, including a missing
            // CAInit or CertInit, is logged together with the original text and "" is returned.
            try
            {
                // Native status again ignored; only exceptions from the steps below change the
                // result.
                SetUseSDKDevicesStatus(1);
                //创建签名对象
                object signdataobj = NETUtilObj.GetType().InvokeMember("CreateSignedDataObject",
                 System.Reflection.BindingFlags.InvokeMethod,
                 null,
                 NETUtilObj,
                 new object[] { });
                //获取签名证书信息
                string keytype = signCert.GetType().InvokeMember("PublicKeyAlgorithm",
                System.Reflection.BindingFlags.GetProperty,
                null,
                signCert,
                null).ToString();
                // The algorithm code depends only on the string form of PublicKeyAlgorithm. A
                // value of "1" sets 4; every other value, including an unexpected one, sets 25.
                // For example, a key type read as "1" leads to SetSignAlgorithm(1, 4).
                int signalgo = 0;
                if (keytype == "1")//RSA
                {
                    signalgo = 4;
                }
                else
                {
                    signalgo = 25;
                }
                //将原文Edode成d数组
                object SrcEncode = NETUtilObj.GetType().InvokeMember("Encode",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                NETUtilObj,
                new object[] { strData, 65001 });
                //设置签名证书
                signdataobj.GetType().InvokeMember("SetSignCertificate",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                signdataobj,
                new object[] { signCert, "", true });
                //值为0表示签名附加原文，即正常签名，为1表示带签名原文
                signdataobj.GetType().InvokeMember("Detached",
                System.Reflection.BindingFlags.SetProperty,
                null,
                signdataobj,
                new object[] { 0 });
                //设置签算法名
                signdataobj.GetType().InvokeMember("SetSignAlgorithm",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                signdataobj,
                new object[] { 1, signalgo });
                //进行签名运算
                object DerSignData = signdataobj.GetType().InvokeMember("Sign",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                signdataobj,
                new object[] { SrcEncode, 1 });
                //进行base64编码
                string signData = NETUtilObj.GetType().InvokeMember("Base64Encode",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                NETUtilObj,
                new object[] { DerSignData, 0 }).ToString();
                // The result is the Base64 text of what Sign returned. DataVerify decodes it with
                // Base64Decode using the same 0 flag.
                return signData;
            }
            catch (Exception exp)
            {
                ShowLog("NETNGDCA签名异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数据验签
        /// </summary>
        public override string DataVerify(String strOrgData, String strCer,
String StrDs, Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify)
        {
            // Encodes the original text and decodes the Base64 signature. It then checks the
            // signature with a fresh signed-data object after SetVerifyValidity(false). Returns
            // "1" only when that check passes and IsSignedBy(StrDs, strCer) also returns true;
            // every other outcome, exceptions included, returns "0".
            try
            {
                SetUseSDKDevicesStatus(1);
                // The text is encoded with the same arguments as in SignData, so the byte
                // comparison in the attached case can match what was signed.
                object OrigData = NETUtilObj.GetType().InvokeMember("Encode",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    NETUtilObj,
                    new object[] { strOrgData, 65001 });
                //解码签名值
                object DerSignData = NETUtilObj.GetType().InvokeMember("Base64Decode",
               System.Reflection.BindingFlags.InvokeMethod,
               null,
               NETUtilObj,
               new object[] { StrDs, 0 });
                //创建验签对象
                object verifySignObj = NETUtilObj.GetType().InvokeMember("CreateSignedDataObject",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                NETUtilObj,
                new object[] { });
                //设置时间验证标志
                verifySignObj.GetType().InvokeMember("SetVerifyValidity",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                verifySignObj,
                new object[] { false });

                // The late-bound result is compared through its string form. A boxed bool prints
                // as "True" or "False", so only a true result takes the detached branch.
                string detachType = verifySignObj.GetType().InvokeMember("IsDetachedSign",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                verifySignObj,
                new object[] { DerSignData }).ToString();
                // Starts as false; both branches below replace it with the library's result.
                object VerifyDataFlag = false;
                if (detachType == "True")
                {
                    // For a detached signature the original bytes are supplied separately and
                    // DetachedVerify's result is used directly. Otherwise, the content extracted
                    // by Verify is compared byte for byte with the encoded original.
                    VerifyDataFlag = verifySignObj.GetType().InvokeMember("DetachedVerify",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                verifySignObj,
                new object[] { OrigData, DerSignData, false });
                }
                else
                {
                    //验证签名
                    object EncodeSrcOut = verifySignObj.GetType().InvokeMember("Verify",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    verifySignObj,
                    new object[] { DerSignData, false });

                    //值对比
                    VerifyDataFlag = NETUtilObj.GetType().InvokeMember("ByteArrayCompare",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    NETUtilObj,
                    new object[] { OrigData, EncodeSrcOut });
                }
                // Both tests are required. For example, if the signature checks out but IsSignedBy
                // returns false for strCer, the result is still "0".
                if ((VerifyDataFlag.ToString()).Equals("True") && IsSignedBy(StrDs, strCer))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception exp)
            {
                // The log line carries the original text, the certificate and the signature value,
                // so failed verifications can be reproduced from the log.
                ShowLog("NETNGDCA验签异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// about验证签名数据
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, String Cer, String Ds)
        {
            // Runs the same steps as DataVerify but with opposite result codes. It returns "0"
            // when both tests pass, "1" when either fails, and "1" when an exception occurs.
            try
            {
                SetUseSDKDevicesStatus(1);
                // Lets this method work without a prior CAInit; the object it creates stays in
                // NETUtilObj for later calls.
                if (NETUtilObj == null)
                {
                    Type tp = Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED"));
                    NETUtilObj = Activator.CreateInstance(tp);
                }
                // From here the encoding, decoding and detached-or-attached branching match
                // DataVerify step for step.
                object OrigData = NETUtilObj.GetType().InvokeMember("Encode",
                   System.Reflection.BindingFlags.InvokeMethod,
                   null,
                   NETUtilObj,
                   new object[] { OrgDate, 65001 });
                //解码签名值
                object DerSignData = NETUtilObj.GetType().InvokeMember("Base64Decode",
               System.Reflection.BindingFlags.InvokeMethod,
               null,
               NETUtilObj,
               new object[] { Ds, 0 });
                //创建验签对象
                object verifySignObj = NETUtilObj.GetType().InvokeMember("CreateSignedDataObject",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                NETUtilObj,
                new object[] { });
                //设置时间验证标志
                verifySignObj.GetType().InvokeMember("SetVerifyValidity",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                verifySignObj,
                new object[] { false });

                string detachType = verifySignObj.GetType().InvokeMember("IsDetachedSign",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                verifySignObj,
                new object[] { DerSignData }).ToString();
                object VerifyDataFlag = false;
                if (detachType == "True")
                {
                    VerifyDataFlag = verifySignObj.GetType().InvokeMember("DetachedVerify",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                verifySignObj,
                new object[] { OrigData, DerSignData, false });
                }
                else
                {
                    //验证签名
                    object EncodeSrcOut = verifySignObj.GetType().InvokeMember("Verify",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    verifySignObj,
                    new object[] { DerSignData, false });

                    //值对比
                    VerifyDataFlag = NETUtilObj.GetType().InvokeMember("ByteArrayCompare",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    NETUtilObj,
                    new object[] { OrigData, EncodeSrcOut });
                }
                // Example: a signature that verifies and passes IsSignedBy(Ds, Cer) yields "0"; a
                // failure of either test yields "1".
                if ((VerifyDataFlag.ToString()).Equals("True") && IsSignedBy(Ds, Cer))
                {
                    VerifyDataFlag = "0";
                }
                else
                {
                    VerifyDataFlag = "1";
                }
                // VerifyDataFlag now holds the string "0" or "1", so ToString returns it
                // unchanged.
                return VerifyDataFlag.ToString();
            }
            catch (Exception exp)
            {
                // Logged with WriteLog at Error level; the other verify path uses ShowLog.
                WriteLog(CABase.LogLevel.Error, "NETNGDCA服务器验签异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                // An exception gives the same code as a failed check.
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        public override string GetCertEncrypt()
        {
            // Returns enCert.Encode(3) as a string. If CertInit found no encryption certificate,
            // enCert is null and the method logs and returns "".
            try
            {
                SetUseSDKDevicesStatus(1);
                string encryPublicCert = enCert.GetType().InvokeMember("Encode",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                enCert,
                new object[] { 3 }).ToString();
                return encryPublicCert;
            }
            catch (Exception exp)
            {
                ShowLog("NETNGDCA证书获取加密证书公钥异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }


        /// <summary>
        ///  对称密钥加密、并用strCertPath路径下的证书加密该对称密钥
        /// </summary>
        public override string GetEncryptSK(String strData, String strCertPath)
        {
            // This call sits outside both try blocks below, so an exception from the native
            // library reaches the caller.
            SetUseSDKDevicesStatus(1);
            // A path naming an existing file envelopes the data for the certificate in that file
            // through the COM utility object. Any other path envelopes it for the device's enCert
            // through NetcaPKI. A null or empty path makes File.Exists false and selects the
            // device branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tNETNGDCA使用软证书加密");
                // Removes the PEM header and footer lines, then every CR and LF, leaving the
                // Base64 body for Decode. A file with a BEGIN line, two Base64 lines and an END
                // line becomes one continuous Base64 string. ReadAllText is outside the try, so a
                // read error reaches the caller.
                string strCertContent = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCertContent = strCertContent.Replace("\r", "");
                strCertContent = strCertContent.Replace("\n", "");
                try
                {
                    // Creates a certificate object from the file contents, encodes the text, calls
                    // EnvelopedDataEncrypt and Base64-encodes the result with flag 1, where
                    // SignData passes 0. This branch needs NETUtilObj from CAInit.
                    object En_certObj = NETUtilObj.GetType().InvokeMember("CreateCertificateObject",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    NETUtilObj,
                    new object[] { });
                    //解码证书
                    En_certObj.GetType().InvokeMember("Decode",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    En_certObj,
                    new object[] { strCertContent });
                    //将原文Edode成d数组
                    object SrcEncode = NETUtilObj.GetType().InvokeMember("Encode",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    NETUtilObj,
                    new object[] { strData, 65001 });
                    //加密数据
                    object dataOutEncrypt = NETUtilObj.GetType().InvokeMember("EnvelopedDataEncrypt",
                   System.Reflection.BindingFlags.InvokeMethod,
                   null,
                   NETUtilObj,
                   new object[] { En_certObj, SrcEncode });
                    //输出加密数据
                    string encodedData = NETUtilObj.GetType().InvokeMember("Base64Encode",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null,
                    NETUtilObj,
                    new object[] { dataOutEncrypt, 1 }).ToString();
                    // Returns the Base64 envelope; any failure in the steps above returns "" after
                    // logging.
                    return encodedData;
                }
                catch (Exception exp)
                {
                    ShowLog("NETNGDCA证书公钥加密异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                    return "";
                }
            }
            else
            {
                // Device branch: converts the text with NetcaPKI.convertByte and envelopes it for
                // enCert. It therefore depends on CertInit having found an encryption certificate.
                ShowLog("\tNETNGDCA使用CA锁加密");
                try
                {
                    //将原文Edode成d数组
                    byte[] srcBytes = NetcaPKI.convertByte(strData);
                    //加密数据
                    string encodedData = NetcaPKI.envelopedData(enCert, srcBytes);
                    // Returns the string produced by NetcaPKI.envelopedData as is; failures return
                    // "".
                    return encodedData;
                }
                catch (Exception exp)
                {
                    ShowLog("NETNGDCA读Key加密异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        public override string GetDecryptSK(String strData)
        {
            // Decrypts strData with NetcaPKI.developedData and turns the resulting bytes into a
            // string with NetcaPKI.convertString. Any failure is logged and "" is returned.
            try
            {
                SetUseSDKDevicesStatus(1);
                //解密
                string strSKOut = NetcaPKI.convertString(NetcaPKI.developedData(strData));
                return strSKOut;


            }
            catch (Exception exp)
            {
                ShowLog("NETNGDCA数据解密异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }
        #endregion
        #region js方法
        /// <summary>
        /// 初始化网证通客户端证书驱动
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Builds JavaScript text that defines shared state, helper functions and
            // EpCaObj.prototype methods for the page. The certificate methods only return data
            // after InitClientCertAsync has run its callback.
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            // Shared page state: epcertinfo holds certificate fields filled asynchronously,
            // tempPin keeps a password accepted by CheckPinAsync, and decryptobjects_ht is
            // declared here.
            s.AppendLine("var epcertinfo = {}; var tempPin = '';var decryptobjects_ht= [];");
            // qrQueryCert first enables SKF devices. It then reads attribute 42 of the signing
            // certificate using the same condition as sigfilter, stores the fields through
            // successSignCallBack, and continues to getEncCert, which finally calls the caller's
            // callback. A rejection from useSKFDevices is caught with an empty handler, so the
            // callback is never called.
            s.AppendLine("EpCaObj.prototype.qrQueryCert = function (callback) { var params = {use: 1};NetcaPKI.useSKFDevices(params).Then(function (res) {var certEncode = null; var selectType = \"Device\"; var selectCondition = \"InValidity = 'True' && CertType = 'Signature'\"; var attId = 42; params = { cert: { \"encode\": certEncode, \"type\": selectType, \"condition\": selectCondition }, id: attId }; NetcaPKI.getCertStringAttribute(params).Then(function (res) { successSignCallBack(res); getEncCert(callback); }).Catch(function (res) { ThrowEx(res.msg); });}).Catch(function (res) { }); }");
            // Copies response fields into the names getCertField reads; setting ClientSignCertSN
            // here is what makes getCertField start returning values.
            s.AppendLine("function successSignCallBack(res) { epcertinfo.SignCert = res.certCode; epcertinfo.ClientSignCertSN = res.serialNumber; epcertinfo.ClientSignCertCN = res.subjectO; epcertinfo.Bfjg = res.issuerCN; epcertinfo.CertYouXiaoQi = res.validToDate; epcertinfo.DeviceNum = res.value; }");
            // Keeps the last encryption result in epcertinfo.encryptValue.
            s.AppendLine("function SuccessPublicKeyEncryptFileCallBack(res) { epcertinfo.encryptValue = res.encryptValue; }");
            // Keeps the last decryption result, before text conversion, in epcertinfo.clearValue.
            s.AppendLine("function SuccessPrivateKeyDecryptCallBack(res) { epcertinfo.clearValue = res.clearValue; }");
            // Reads attribute 66 of the encryption certificate, fills EncCert and
            // CertSubjectKeyID, and only then calls the callback passed down from qrQueryCert.
            s.AppendLine("function getEncCert(callback) { var certEncode = null; var selectType = \"Device\"; var selectCondition = \"InValidity = 'True' && CertType = 'Encrypt'\"; var attId = 66; var params = { cert: { \"encode\": certEncode, \"type\": selectType, \"condition\": selectCondition }, id: attId }; NetcaPKI.getCertStringAttribute(params).Then(function (res) { successEncCallBack(res); callback(); }).Catch(function (res) { ThrowEx(res.msg); }); }");
            s.AppendLine("function successEncCallBack(res) { epcertinfo.EncCert = res.certCode; epcertinfo.CertSubjectKeyID = res.value; }");
            // Before the signing certificate has been read, this logs an error and returns
            // undefined; the getters below then write undefined into the page or throw.
            s.AppendLine("EpCaObj.prototype.getCertField = function (name) { if (!epcertinfo.ClientSignCertSN) { console.error(\"暂未获取到证书信息\"); return } return epcertinfo[name]; }");
            // Always returns true; the real loading happens in InitClientCertAsync.
            s.AppendLine("EpCaObj.prototype.InitClientCert = function () { try { return true; } catch (ex) { ThrowEx('请确保驱动已正确安装!'); } }");
            // Delegates to qrQueryCert; errors from the later asynchronous steps are not caught
            // here but by their own Catch handlers.
            s.AppendLine("EpCaObj.prototype.InitClientCertAsync = function (callback) { try { this.qrQueryCert(callback); } catch (ex) { ThrowEx('请确保驱动已正确安装!'); } }");
            // The getters here and below follow one pattern: read a field through getCertField,
            // copy it into the page element whose id contains [PID] plus a suffix, and return it.
            s.AppendLine("EpCaObj.prototype.SignCert = function () { try { var rtn = this.getCertField(\"SignCert\"); $$('[PID]PublicKey').value=rtn;return rtn; } catch (ex) { ThrowEx('读取签名信息出现异常，请检查锁是否插好!'); } }");
            s.AppendLine("EpCaObj.prototype.EncCert = function () { try { var rtn = this.getCertField(\"EncCert\"); $$('[PID]EPublicKey').value=rtn;return rtn; } catch (ex) { ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!'); } }");
            s.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try { var rtn = this.getCertField(\"ClientSignCertSN\"); $$('[PID]SN').value=rtn; return rtn; } catch (ex) { ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!'); } }");
            s.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try { var rtn = this.getCertField(\"ClientSignCertCN\"); $$('[PID]CN').value=rtn;return rtn; } catch (ex) { ThrowEx('读取使用者信息出现异常，请检查锁是否插好!'); } }");
            // The value is lower-cased both for the page field and for the return value. An
            // undefined field makes toLowerCase throw, and ThrowEx is called.
            s.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try { var rtn = this.getCertField(\"CertSubjectKeyID\");$$('[PID]CK').value=rtn.toLowerCase(); return rtn.toLowerCase(); } catch (ex) { ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!'); } }");
            s.AppendLine("EpCaObj.prototype.Bfjg = function () { try { var rtn = this.getCertField(\"Bfjg\"); return rtn; } catch (ex) { ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!'); } }");
            // Reformats the first eight characters the same way GetCertValidDate does on the
            // server: "12345678" becomes "1234-56-78".
            s.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try { var rtn = this.getCertField(\"CertYouXiaoQi\"); var yxqrtn = rtn.substring(0, 4) + '-' + rtn.substring(4, 6) + '-' + rtn.substring(6, 8);$$('[PID]YXQ').value=yxqrtn; return yxqrtn; } catch (ex) { ThrowEx('读取有效期信息出现异常，请检查锁是否插好!'); } }");
            s.AppendLine("EpCaObj.prototype.DeviceNum = function () { try { var rtn = this.getCertField(\"DeviceNum\"); $$('[PID]DeviceNum').value=rtn;return rtn; } catch (ex) { ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!'); } }");
            // An empty password calls back with 2 without contacting the device. An accepted
            // password is stored in tempPin and calls back with 1; a rejected one calls back with
            // 0.
            s.AppendLine("EpCaObj.prototype.CheckPinAsync = function (pwd, callback) { if (pwd == '') return callback(2); var _pwd = pwd; var params = { pwd: _pwd, cert: { \"encode\": '' }, sn: '', type: '' }; NetcaPKI.verifyKeyPwd(params).Then(function (res) { if (res.result == 1) { tempPin = pwd; callback(1); } else { callback(0); } }).Catch(function (res) { ThrowEx('密码缓存异常，请检查锁是否插好!' + res.msg); }); }");
            // Fire-and-forget wrapper; the signature only reaches the console log and the page
            // field set in doSignDataAsync.
            s.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { $$('[PID]OrgData').value=OrgData;this.SignDataAsync(OrgData, function (r) { console.log(\"signed = \" + r) }); }");
            // Calls verifyKeyPwd first only when tempPin is undefined; otherwise it signs straight
            // away. A failed password check raises ThrowEx instead of calling back.
            s.AppendLine("EpCaObj.prototype.SignDataAsync = function (OrgData, callback) { $$('[PID]OrgData').value=OrgData;if (tempPin == undefined) { var params = { pwd: undefined, cert: { \"encode\": '' }, sn: '', type: '' }; NetcaPKI.verifyKeyPwd(params).Then(function (res) { if (res.result == 1) { doSignDataAsync(OrgData, callback); } else { ThrowEx('密码错误'); } }).Catch(function (res) { ThrowEx('密码缓存异常，请检查锁是否插好!' + res.msg); }); } else { doSignDataAsync(OrgData, callback); } }");
            // Converts the text to Base64 of its UTF-8 bytes and signs it with the device's
            // signing certificate, with detached 0 and includeCertOption 2. It writes signValue to
            // the DS field and passes it to the callback.
            s.AppendLine("function doSignDataAsync(OrgData, callback) { var certEncode = ''; var selectType = 'Device'; var selectCondition = \"InValidity = 'True' && CertType = 'Signature'\"; var origindata = utf8_to_b64(OrgData); var signAlgo = 25; var params = { cert: { \"encode\": certEncode, \"type\": selectType, \"condition\": selectCondition }, data: { text: origindata }, useSubjectKeyId: '0',useQ7: false,detached: parseInt(0),tsaURL: '', includeCertOption: parseInt(2)}; NetcaPKI.signedDataSign(params).Then(function (res) { var rtn = res.signValue; $$('[PID]DS').value=rtn;callback(rtn); }).Catch(function (res) { ThrowEx('数据签名出现异常' + res.msg); }); }");
            // Sends only the signed data with verifyLevel 1. Any resolved promise calls back with
            // 1, and a rejection raises ThrowEx.
            s.AppendLine("EpCaObj.prototype.VerifyDataAsync = function (OrgData, SingCerInfo, SingData, callback) { var params = { verifyLevel: parseInt(1), signedData: SingData }; NetcaPKI.signedDataVerify(params).Then(function (res) { callback(1); }).Catch(function (res) { ThrowEx('数据验签出现异常' + res.msg); }); }");
            s.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SingData) { this.VerifyDataAsync(OrgData, SingCerInfo, SingData, function (r) { console.log(\"verifydata = \" + r) }); }");
            // Fetches the seal image for the encryption certificate's encoding and returns it
            // after a fixed label and the separator "@@@". It also writes the result into the QZ
            // field.
            s.AppendLine("EpCaObj.prototype.QianZhangInfo = function (callback) { var certEncode = this.getCertField(\"EncCert\"); var params = { cert: { \"encode\": certEncode } }; NetcaPKI.GetNetcaSealImage(params).Then(function (res) { var rtn = '1 - 公章@@@' + res.sealImageBase64;$$('[PID]QZ').value=rtn; callback(rtn); }).Catch(function (res) { ThrowEx('读取设备签章信息出现异常：' + res.msg); }); }");
            s.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { this.EncryptAsync(OrgData, function (r) { console.log(\"encrypt = \" + r) }); }");
            // Selects the certificate by CertType 'Encrypt' alone, without the InValidity term
            // used in getEncCert. It envelopes the Base64 text with useQ7 set and records
            // encryptValue before calling back.
            s.AppendLine("EpCaObj.prototype.EncryptAsync = function (OrgData, callback) { var selectType = 'Device'; var selectCondition = \"CertType = 'Encrypt'\"; var origindata = utf8_to_b64(OrgData); var params = { cert: { \"encode\": '',\"type\": selectType, \"condition\": selectCondition },algo: 0, data: { text: origindata },useQ7: true }; NetcaPKI.envelopedDataEncrypt(params).Then(function (res) { SuccessPublicKeyEncryptFileCallBack(res); var rtn = res.encryptValue; callback(rtn); }).Catch(function (res) { ThrowEx('加密出现异常，请检查锁是否插好!' + res.msg); }); }");
            s.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { this.DecryptAsync(JiaMiData, function (r) { console.log(\"encrypt = \" + r) }); }");
            // Decrypts the envelope, records the raw clearValue, and calls back with it converted
            // by b64_to_utf8.
            s.AppendLine("EpCaObj.prototype.DecryptAsync = function (JiaMiData, callback) {  var params = { \"encData\": JiaMiData, \"savefileName\": null }; NetcaPKI.envelopedDataDecrypt(params).Then(function (res) { SuccessPrivateKeyDecryptCallBack(res); var rtn = b64_to_utf8(res.clearValue); callback(rtn); }).Catch(function (res) { ThrowEx('解密过程出现异常，可能的原因：' + res.msg); }); }");
            // Like CheckPinAsync but with no empty-password shortcut and no caching: it calls back
            // with 1 or 0 only.
            s.AppendLine("EpCaObj.prototype.CheckPin = function (pwd,callback) { var params = { \"pwd\": pwd,cert: { \"encode\": '' },sn: '', type: '' }; NetcaPKI.verifyKeyPwd(params).Then(function (res) { var rtn = 1; if (res.result == 1) {rtn=1;}else{rtn=0;} callback(rtn); }).Catch(function (res) { ThrowEx('密码校验出现异常，请检查锁是否插好!' + res.msg); });}");
            // Always returns an empty string.
            s.AppendLine("EpCaObj.prototype.GetCertDerPublickey = function (sInData) { try { return ''; } catch (ex) { return ''; } }");
            // encodeURIComponent followed by unescape turns each UTF-8 byte into one character,
            // which btoa can encode. For example, "é" becomes "%C3%A9", then two characters, then
            // "w6k=".
            s.AppendLine("function utf8_to_b64(str) { return window.btoa(unescape(encodeURIComponent(str))); }");
            // Replaces every colon in the MAC text with a hyphen, so "aa:bb" becomes "aa-bb".
            s.AppendLine("EpCaObj.prototype.GetMac = function (callback) { var params = {};NetcaPKI.hardDeviceInformation(params).Then(function (res) { var rtn = res.mac.replace(new RegExp(\":\",\"gm\"),\"-\"); callback(rtn); }).Catch(function (res) { ThrowEx('获取mac地址出现异常，可能的原因：' + res.msg); }); }");
            // Takes the IPV4 entry of the first adapter only; a missing adapter list causes an
            // error inside the Then handler.
            s.AppendLine("EpCaObj.prototype.GetIPV4 = function (callback) { var params = {};NetcaPKI.networkInformation(params).Then(function (res) { var rtn = res.AdaptorInfo[0][\"IPV4\"]; callback(rtn); }).Catch(function (res) { ThrowEx('获取mac地址出现异常，可能的原因：' + res.msg); }); }");
            // Reads a string extension identified by a fixed OID with type 3. It passes the cached
            // encryption certificate encoding together with a signature-certificate condition.
            s.AppendLine("EpCaObj.prototype.GetCerID = function (callback) { var certEncode = this.getCertField(\"EncCert\");var selectType = \"Device\"; var selectCondition = \"CertType = 'Signature' && InValidity = 'True'\"; var params = { cert: { \"encode\": certEncode, \"type\": selectType, \"condition\": selectCondition }, oidstr: '1.3.6.1.4.1.18760.41.1',type: 3 };NetcaPKI.getCertStringExtensionValue(params).Then(function (res) { var rtn = res.extensionValue; callback(rtn); }).Catch(function (res) { ThrowEx('获取证书扩展项出现异常，可能的原因：' + res.msg); }); }");
            // Returns the builder so the caller can embed or extend the script.
            return s;
        }

        /// <summary>
        /// 初始化网证通客户端证书驱动
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder r = new System.Text.StringBuilder();
            // TrimEnd plus "/" gives exactly one trailing slash: an application path of "/"
            // becomes "/", and "/app" becomes "/app/". HttpContext.Current must be non-null, so
            // this only works while handling a web request.
            string path = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            // Four script references are emitted in this order, each resolved under the
            // application path.
            r.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/netca.base.1.1.0.js\"></script>");
            r.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/netca.multica.1.1.0.js\"></script>");
            r.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/netca.seal.1.1.1.js\"></script>");
            r.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/netcauserinfo.js\"></script>");
            return r;
        }

        /// <summary>
        /// 初始化网证通客户端证书OBJ
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            // Emits three zero-sized object elements. The first uses the same CLSID that CAInit
            // creates on the server, and cryptoUtilObj is its page id.
            s.AppendLine("<object classid='CLSID:FD4D8357-45B2-4321-B4B9-E722E98549ED' height='0' width='0' id='cryptoUtilObj'></object>");
            s.AppendLine("<object classid='clsid:16650C25-F55E-40E7-9786-CFF7727509D8' width='0' height='0' id='pObj' ></object>");
            s.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return s;
        }
        /// <summary>
        /// 初始化网证通客户端Axd驱动名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns an empty name.
            return "";
        }
        #endregion

        public override string ZhengShuType()
        {
            // Returns the constant string "2".
            return "2";
        }
        
        /// <summary>
        /// 校验锁密码 
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(String strPwd)
        {
            // Both objects are created before the try, so an exception from either call reaches
            // the caller instead of becoming 2.
            NetcaPkiLib.Utilities objUtilities = new NetcaPkiLib.Utilities();
            NetcaPkiLib.DeviceSet objDeviceSet = objUtilities.CreateDeviceSetObject();
            try
            {
                SetUseSDKDevicesStatus(1);
                try
                {
                    // Monitoring errors are swallowed so the device enumeration below still runs.
                    objUtilities.MonitorDevice(3);
                }
                catch (System.Exception)
                {
                }
                // Loads the device list. An empty list throws inside the try, so the method logs
                // it and returns 2.
                objDeviceSet.GetAllDevice(-1, 0);
                if (objDeviceSet.Count == 0)
                {
                    throw new Exception("读取设备失败！");
                }
                // Only the device at index 1 is checked. A correct password gives 1, a rejected
                // one gives 0, and any exception gives 2.
                if ((objDeviceSet[1].VerifyPwd(strPwd, 1)))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception exp)
            {
                WriteLog(CABase.LogLevel.Error, "NETNGDCA驱动密码校验失败：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return 2;
            }
            finally
            {
                // Clears the local references whether the check returns normally or through the
                // catch.
                objDeviceSet = null;
                objUtilities = null;
            }
        }
        /// <summary>
        /// 获取设备唯一标识
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Starts empty, so a null result, or an array whose entries add up to nothing, returns
            // "".
            String deviceNum = "";
            try
            {
                ShowLog("GetDeviceNum初始化开始222：");
                SetUseSDKDevicesStatus(1);
                ShowLog("GetDeviceNum初始化结束222：");
               var serialarry = NetcaPKI.getKeySerial();
                if (serialarry==null)
                {
                    return "";
                }
                // Concatenates all entries with no separator: entries "AB" and "CD" give "ABCD".
                foreach (var serialarr in serialarry)
                {
                    deviceNum += serialarr;
                }
                // Removes the seven-character suffix "::NETCA" only when it ends the whole string:
                // "ABCD::NETCA" becomes "ABCD".
                if (deviceNum.EndsWith("::NETCA"))
                {
                    deviceNum = deviceNum.Substring(0, deviceNum.Length - 7);
                }


                ShowLog("GetDeviceNum初始化结束222deviceNumdeviceNumdeviceNum===："+ deviceNum);
                return deviceNum;
            }
            catch (Exception exp)
            {
                // Failures are logged at Error level and return "".
                WriteLog(CABase.LogLevel.Error, "NETNGDCA驱动获取硬件介质号异常：" + exp.Message + System.Environment.NewLine + "NETNGDCA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取CA类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Returns the constant 1.
            return 1;
        }

        /// <summary>
        /// Returns fixed sample data: an original value in Base64, a certificate, and a signed-data
        /// value under three keys. A new dictionary is built on each call, so caller changes do not
        /// carry over.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            System.Collections.Generic.Dictionary<string, string> dataInfo = new System.Collections.Generic.Dictionary<string, string>()
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIIDMjCCAtegAwIBAgILEP/Y4c//J+fkn4UwCgYIKoEcz1UBg3UwQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0EwHhcNMTcwOTE0MDkwNjUzWhcNMTgwOTE0MDkwNjUzWjBiMQswCQYDVQQGEwJDTjEQMA4GA1UECAwHSmlhbmdzdTEPMA0GA1UEBwwG6IuP5beeMQ8wDQYDVQQDDAblkajmtpsxHzAdBgkqhkiG9w0BCQEWEDYxNzg4NjM5NUBxcS5jb20wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQl+bB6MMrr5CI8LU6yg+jaCMMRNQiqFTOXduK+fk4uiDGQi3XRsNXdIz5/pzy5AuvHEPPAMVLWv5BvQKBwUS9jo4IBkTCCAY0wHwYDVR0jBBgwFoAU8dT3Qw0CDaC9wFGkcHgEA/u5R0UwHQYDVR0OBBYEFO0rGakyFi7l0RM58oLrJO1F0L5BMFcGA1UdIARQME4wTAYKKwYBBAGBkkgBCjA+MDwGCCsGAQUFBwIBFjBodHRwOi8vd3d3LmNuY2EubmV0L2NzL2tub3dsZWRnZS93aGl0ZXBhcGVyL2Nwcy8wGwYDVR0RBBQwEoEQNjE3ODg2Mzk1QHFxLmNvbTA4BgNVHR8EMTAvMC2gK6AphidodHRwOi8vY3JsLmNuY2EubmV0L2NybC9ORVRDQS1TTTJDQS5jcmwwRQYIKwYBBQUHAQEEOTA3MDUGCCsGAQUFBzABhilodHRwOi8vb2NzcC5jbmNhLm5ldC9vY3NwY29uc29sZS9jaGVjay5kbzAMBgNVHRMBAf8EAjAAMA4GA1UdDwEB/wQEAwIGwDA2BgsrBgEEAYGSSAEMCwQnDCUxMDAwMUAwMDA2U0YxTXpJd05UZ3lNVGsyTlRBM01qTXdNamN5MAoGCCqBHM9VAYN1A0kAMEYCIQCY/l1e9pc2+8XPJOW67xPeEUuDTqToFsR01gTvWKRWrwIhAMTuH+69boD2OPdKaqp1xinCH0MJ843QUFzzNkgnohOr"},
                {"数据签名值","MIII8QYJKoZIhvcNAQcCoIII4jCCCN4CAQExDDAKBggqgRzPVQGDETATBgkqhkiG9w0BBwGgBgQETVE9PaCCB4gwggGzMIIBV6ADAgECAghp4v7AFwrGezAMBggqgRzPVQGDdQUAMC4xCzAJBgNVBAYTAkNOMQ4wDAYDVQQKDAVOUkNBQzEPMA0GA1UEAwwGUk9PVENBMB4XDTEyMDcxNDAzMTE1OVoXDTQyMDcwNzAzMTE1OVowLjELMAkGA1UEBhMCQ04xDjAMBgNVBAoMBU5SQ0FDMQ8wDQYDVQQDDAZST09UQ0EwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQw8JxrqmaBxyGxN/ZScF4v2u2nifD6K2TUrOuZueqjTmVTCTCVYr7g4iu0V0CqdFNXtD2/WG2S/jZOwi63N3Xbo10wWzAfBgNVHSMEGDAWgBRMMrGX2TMbxKYFwcbli2Jb8Jd2WDAMBgNVHRMEBTADAQH/MAsGA1UdDwQEAwIBBjAdBgNVHQ4EFgQUTDKxl9kzG8SmBcHG5YtiW/CXdlgwDAYIKoEcz1UBg3UFAANIADBFAiAbVtIt45enegHwftvndb4Io4+XY+SeZYSr+UyG2fbkeQIhANocOBbFYW2cKsGMfXr9bcTOfv9T9WOjnEikOiJWGwvCMIIClzCCAjugAwIBAgIQZqGvi0uql2umXSAwhCm8jjAMBggqgRzPVQGDdQUAMC4xCzAJBgNVBAYTAkNOMQ4wDAYDVQQKDAVOUkNBQzEPMA0GA1UEAwwGUk9PVENBMB4XDTEzMDcyNzEwMjgyN1oXDTMzMDcyMjEwMjgyN1owQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0EwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAARRsd8Yum6kIsUFPCRUaHVmbEt3OglJpE6uM9bBB0diiKZPRdwblo6Oj4MWnefuueeA3yMC521zCkeukkqPN/S0o4IBIjCCAR4wHwYDVR0jBBgwFoAUTDKxl9kzG8SmBcHG5YtiW/CXdlgwDwYDVR0TAQH/BAUwAwEB/zCBugYDVR0fBIGyMIGvMEGgP6A9pDswOTELMAkGA1UEBhMCQ04xDjAMBgNVBAoMBU5SQ0FDMQwwCgYDVQQLDANBUkwxDDAKBgNVBAMMA2FybDAqoCigJoYkaHR0cDovL3d3dy5yb290Y2EuZ292LmNuL2FybC9hcmwuY3JsMD6gPKA6hjhsZGFwOi8vbGRhcC5yb290Y2EuZ292LmNuOjM4OS9DTj1hcmwsT1U9QVJMLE89TlJDQUMsQz1DTjAOBgNVHQ8BAf8EBAMCAQYwHQYDVR0OBBYEFPHU90MNAg2gvcBRpHB4BAP7uUdFMAwGCCqBHM9VAYN1BQADSAAwRQIgY2cfrI01PuFetNjHKiywS7c42sUcnmnnqfAGxHxoqUECIQDdCPY93Rc/sNjwAEejSU2PKpS6r4Xg8CmnCOSvetKatjCCAzIwggLXoAMCAQICCxD/2OHP/yfn5J+FMAoGCCqBHM9VAYN1MEMxCzAJBgNVBAYTAkNOMSQwIgYDVQQKDBtORVRDQSBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDjAMBgNVBAMMBU5FVENBMB4XDTE3MDkxNDA5MDY1M1oXDTE4MDkxNDA5MDY1M1owYjELMAkGA1UEBhMCQ04xEDAOBgNVBAgMB0ppYW5nc3UxDzANBgNVBAcMBuiLj+W3njEPMA0GA1UEAwwG5ZGo5rabMR8wHQYJKoZIhvcNAQkBFhA2MTc4ODYzOTVAcXEuY29tMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEJfmwejDK6+QiPC1OsoPo2gjDETUIqhUzl3bivn5OLogxkIt10bDV3SM+f6c8uQLrxxDzwDFS1r+Qb0CgcFEvY6OCAZEwggGNMB8GA1UdIwQYMBaAFPHU90MNAg2gvcBRpHB4BAP7uUdFMB0GA1UdDgQWBBTtKxmpMhYu5dETOfKC6yTtRdC+QTBXBgNVHSAEUDBOMEwGCisGAQQBgZJIAQowPjA8BggrBgEFBQcCARYwaHR0cDovL3d3dy5jbmNhLm5ldC9jcy9rbm93bGVkZ2Uvd2hpdGVwYXBlci9jcHMvMBsGA1UdEQQUMBKBEDYxNzg4NjM5NUBxcS5jb20wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jbmNhLm5ldC9jcmwvTkVUQ0EtU00yQ0EuY3JsMEUGCCsGAQUFBwEBBDkwNzA1BggrBgEFBQcwAYYpaHR0cDovL29jc3AuY25jYS5uZXQvb2NzcGNvbnNvbGUvY2hlY2suZG8wDAYDVR0TAQH/BAIwADAOBgNVHQ8BAf8EBAMCBsAwNgYLKwYBBAGBkkgBDAsEJwwlMTAwMDFAMDAwNlNGMU16SXdOVGd5TVRrMk5UQTNNak13TWpjeTAKBggqgRzPVQGDdQNJADBGAiEAmP5dXvaXNvvFzyTluu8T3hFLg06k6BbEdNYE71ikVq8CIQDE7h/uvW6A9jj3SmqqdcYpwh9DCfON0FBc8zZIJ6ITqzGCASgwggEkAgEBMFIwQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0ECCxD/2OHP/yfn5J+FMAoGCCqBHM9VAYMRoGkwGAYJKoZIhvcNAQkDMQsGCSqGSIb3DQEHATAcBgkqhkiG9w0BCQUxDxcNMTcxMTE1MDkxMTUzWjAvBgkqhkiG9w0BCQQxIgQgVtkU3OTXlBXfHfnyCQ8131Aq1SCDWigy2161WzdmobgwCgYIKoEcz1UBg3UESDBGAiEA1UGYKLH8+0ervmDojRhR7kDx5YNcKI6geXQGFb8XJMkCIQCN32q5vD3RDbWiIVVQh0SqOQjLM72Ajlq14PwwJqhc3A=="},
            };
            return dataInfo;
        }
    }
}
