/*
 * Wraps a late-bound certificate-key COM component behind the CommonCA interface. One COM object,
 * created from a fixed CLSID, serves login, certificate reads, PKCS#7 signing and verification,
 * and envelope encryption, and every call on it is made by name through reflection. Login and
 * Login2 (re)initialise the device session that the reads depend on. A PIN is cached in the pin
 * field, filled from the registry or a dialog, until a failed login clears it. The same operations
 * are also emitted as browser JavaScript plus an object tag for a page-side control.
 * CreateLastTBFile and CreateLastTBFileNoEnCryt build a bid XML file from the key's certificates,
 * a signature and the source file; the first also encrypts the content under a derived 3DES key
 * and proves the result by decrypting and verifying it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Web;
using System.Windows.Forms;

namespace NorvoBex.GDNCA
{
    /// <summary>
    /// Per-instance state is the COM object and the cached PIN, while the login flag below is
    /// static and so shared by every instance of this class.
    /// </summary>
    class GDNCAImp : CommonCA
    {
        /// <summary>
        /// Holds two entries, the second empty. GetProgID hands back this same array reference
        /// rather than a copy.
        /// </summary>
        string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "" };
        /// <summary>
        /// An empty string means no PIN is known yet. Login fills it through GetPinFromUser,
        /// CheckUserPin sets it directly, and a rejected login resets it to empty so the next login
        /// asks again.
        /// </summary>
        private string pin = "";
        public override int CAType()
        {
            // Fixed code identifying this implementation to CAType callers; it never depends on
            // the inserted key.
            return 172;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Null until CAInit, CheckUserPin or GetDeviceNum creates it, and null again after
        /// CAClose. The reading and crypto methods call through it without a null check, so with no
        /// object they fall into their catch blocks and return their failure value.
        /// </summary>
        object GDCACom;
        /// <summary>
        /// 初始化证书应用环境
        /// </summary>
        /// <param name="CAType">指定CA类型应用模式</param>
        /// <returns>返回处理结果</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Type.GetTypeFromCLSID yields a type even for an unregistered CLSID. A missing
                // registration therefore surfaces as an exception from CreateInstance, which the
                // catch turns into the return value 0.
                Type MyType = Type.GetTypeFromCLSID(new Guid("FD65BEA2-28A2-4BBD-86A0-18752BB826CD"));
                GDCACom = Activator.CreateInstance(MyType);
                // Success is 1 whatever CAType value was passed; the argument does not affect
                // which object is created.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA驱动初始化异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭证书设备环境
        /// </summary>
        public override void CAClose()
        {
            // Also resets the static flag, so the next Login on any instance takes the full
            // re-initialisation path. The cached pin is not cleared, so a later login on this
            // instance reuses it.
            GDCACom = null;
            flag = 0;
        }
        /// <summary>
        /// 打开驱动后初始化证书
        /// </summary>
        /// <param name="CertType">签名类型</param>
        /// <param name="szSignCert">PP8模式下表示PIN码,PP7模式下表示签名证书</param>
        /// <param name="szEncCert">PP8模式下设置为null,PP7模式下应为加密证书</param>
        /// <returns>返回有效天数,返回0表示失败,返回-1表示已过期</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Login may prompt for a PIN. If it fails, control skips all classification and
                // reaches the final return of 1.
                if (Login(0))
                {
                    // When DetectionTool2.exe sits in the application's startup folder, a
                    // successful login returns 1 at once and the certificate is never inspected.
                    if (File.Exists(Application.StartupPath + "\\DetectionTool2.exe") == true)
                    {
                        return 1;
                    }
                    // Device types 29, 10 and 2 map straight to 5 before any certificate data is
                    // read.
                    Object deviceType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
                    if (Convert.ToInt32(deviceType) == 29 || Convert.ToInt32(deviceType) == 10 || Convert.ToInt32(deviceType) == 2)
                    { //移动key
                        return 5;
                    }
                    // Reads the signing-certificate label (mode 7) as text; this value is the
                    // input to every OID and info query that follows.
                    object info_labSig = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    "LAB_USERCERT_SIG",
                    7});
                    // The component reports failures through GetError rather than exceptions, so
                    // each step is followed by a GetError check, and any nonzero code abandons
                    // classification with 1.
                    if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError",
                              System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null)) != 0)
                    {//读取出错
                        return 1;
                    }
                    object objAuthorityKeyIdentifier =
                       GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] {
                    info_labSig,
                    2,
                    "2.5.29.35",
                    0});
                    if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError",
                              System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null)) != 0)
                    {//读取出错
                        return 1;
                    }
                    object objAuthorityKeyIdentifierBase64Encode =
                        GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 
                    objAuthorityKeyIdentifier});
                    ShowLog(objAuthorityKeyIdentifierBase64Encode.ToString());
                    if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError",
                              System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null)) != 0)
                    {//读取出错
                        return 1;
                    }
                    // The two identifiers in this test share one rule, which is decided only by
                    // GetError after the two OID lookups; the returned values are not used. Lookup
                    // 1 failing gives 4; lookup 1 succeeding and lookup 2 failing gives 2; both
                    // succeeding gives 3. These cases cover every combination, so this branch
                    // always returns.
                    if (objAuthorityKeyIdentifierBase64Encode.ToString().Equals("MBaAFHdDCRA/Pz/STHsHPz9URg==") || objAuthorityKeyIdentifierBase64Encode.ToString().Equals("MBaAFJVNEx9rIT9vFhKKZT9WCxFrPw=="))
                    {
                        // 根据报文头分析是否存在企业信息信息 如果不存在再 查询0.6.3.1040.50
                        object ouValue = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labSig,
                    2,
                    "0.6.3.1040.39",
                    0 });
                        int ouportion = Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError",
                              System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null));
                        // 标准中个人证书不区分OU，个人证书标识在OID：0.6.3.1040.50读取
                        object ouPersonValue = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labSig,
                    2,
                    "0.6.3.1040.50",
                    0 });
                        int ouPersonportion = Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError",
                              System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null));

                        if (ouportion != 0)
                        {
                            //个人用户
                            return 4;
                        }

                        if (ouportion == 0 && ouPersonportion != 0)
                        {
                            //企业用户
                            return 2;
                        }

                        if (ouportion == 0 && ouPersonportion == 0)
                        {
                            return 3;
                        }
                    }
                    // The certificate info text (mode 7) is split on commas. With six or more
                    // fields, field index 3 is compared with a fixed organisation string that
                    // includes a leading space: equal gives 4, anything else gives 3. With five
                    // fields or fewer the result is 2. For example, "a, b, c, d" has four fields
                    // and yields 2.
                    if (objAuthorityKeyIdentifierBase64Encode.ToString().Equals("MBaAFC0JQ4L5SldqP7B197Or1PncwW8="))
                    {
                        // 根据证书信息中的个性化信息判断 单位证书还是个人证书
                        object ouValue = GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labSig,
                    7});
                        string[] allValue = ouValue.ToString().Split(new char[] { ',' });
                        if (allValue.Length > 5)//证书标识个性化信息
                        {
                            if (allValue[3] == " O=广州公共资源交易中心")
                            {
                                return 4;
                            }
                            else
                            {
                                return 3;
                            }
                        }
                        else
                        {
                            return 2;
                        }
                    }
                }
                // Reached when the login fails or when the authority key identifier matches none
                // of the three known values.
                return 1;
            }
            catch (Exception ex)
            {
                // An exception yields 0, which callers can tell apart from the 1 used for read
                // failures and unknown issuers.
                WriteLog(LogLevel.Error, "GDNCA证书初始化异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Ensures an open, PIN-authenticated session and reports success as a bool. The type
        /// argument does not enter the logic.
        /// </summary>
        public bool Login(int type)
        {
            // The fast path needs the static flag to be 1 and GDCA_isLogin(2) to return 0. Because
            // && short-circuits, the component is not even queried while flag is anything else.
            if (flag == 1 && Convert.ToInt32(GDCACom.GetType().InvokeMember("GDCA_isLogin", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 })) == 0)
            {
                return true;
            }
            // Any previous session is finalised before detecting and re-initialising the device,
            // so the steps below always start from a closed state.
            GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
            object keyType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
            // A negative device type means no device was found. The method logs, returns false,
            // and attempts no initialisation.
            if (Convert.ToInt32(keyType) < 0)
            {
                ShowLog("请检查锁是否插好!");
                return false;
            }
            GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { keyType });
            GDCACom.GetType().InvokeMember("GDCA_Initialize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
            // Initialize signals failure only through GetError. On failure the session is
            // finalised again so it is not left half open.
            if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError",
                          System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null)) != 0)
            {
                GDCACom.GetType().InvokeMember("GDCA_Finalize",
                        System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
                return false;
            }
            // A PIN is fetched only when none is cached. GetPinFromUser may call GetDeviceNum,
            // whose Login2 can finalise and re-initialise the session again before the login call
            // below.
            if (pin == "")
            {
                pin = GetPinFromUser();
            }
            object loginResult = GDCACom.GetType().InvokeMember("GDCA_Login", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2, pin });
            // The result is compared as text, so a boxed numeric 0 and the string "0" both count
            // as success.
            if (loginResult.ToString() == "0")
            {
                return true;
            }
            // A rejected PIN finalises the session and clears the cache, so the next Login goes
            // back through the registry and dialog instead of retrying the same PIN.
            GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
            pin = "";
            ShowLog("密码错误！");
            return false;
        }
        
        /// <summary>
        /// Reads the serial number from the signing certificate without logging in, so it depends
        /// on a session opened by an earlier Login or Login2.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object info_labSig = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                "LAB_USERCERT_SIG",
                7});
                object ret = GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labSig,
                    3});//  GDCA_GetCertificateInfo(" (strLabelInfo)", 3)获取证书序列号, GDCA_GetCertificateInfo(" (strLabelInfo)", 7)获取证书全部信息
                return ret.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA信任服务号读取异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        
        public override string GetCertUnitName()
        {
            try
            {
                object info_labSig = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                "LAB_USERCERT_SIG",
                7});
                object ret = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labSig,
                    1,
                    "2.5.4.10",
                    0 });//read org name from signcert  
                string retStr = ret.ToString();
                // The marker test is case-insensitive because the text is upper-cased first. The
                // result is then the third '@'-separated field, so "x@y@Name" yields "Name". A
                // value with fewer than three fields raises IndexOutOfRangeException, and the
                // method returns "".
                if (retStr.ToUpper().Contains("CFCA"))
                { //兼容老证书  如果是cfca又没有取到OU把所有放到一个下面 进行特殊处理
                    retStr = retStr.Split('@')[2];
                }
                return retStr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA读取单位名称异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        
        public override string GetCertValidDate()
        {
            try
            {
                // Validity is read from the encryption certificate (label mode 8), not the signing
                // one, using info code 6.
                object info_labEnc = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                "LAB_USERCERT_ENC",
                8});
                object ouValue = GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labEnc,
                    6});
                // Takes the nine characters at indexes 14 to 22 and rebuilds them as the first
                // five, a hyphen, the next two, a hyphen and the last two. For example,
                // "abcdefghi" becomes "abcde-fg-hi". A shorter info string throws
                // ArgumentOutOfRangeException, and the method returns "".
                string EndTime= ouValue.ToString().Substring(14, 9);
                return EndTime.Substring(0, 5) + "-" + EndTime.Substring(5, 2) + "-" + EndTime.Substring(7, 2);
               
               
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA读取有效期异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        
        public override string GetCertDN(string WhichDN)
        {
            // Returns the same fixed issuer DN whatever WhichDN asks for. The script function Bfjg
            // returns the identical text.
            return "C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority";
        }
      
        public override string GetCertConext()
        {
            try
            {
                // The signing label text itself is the certificate content. CreateLastTBFile
                // writes it as TBRPublicKey and later uses it as the verifying certificate.
                object info_labSig = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                "LAB_USERCERT_SIG",
                7});
                object ret = info_labSig;
                return ret.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA读取签名证书内容异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The component Base64-encodes the data before Pkcs7Sign. The signature call takes
                // the label name, mode 4, the certificate text and the encoded data; nDigest does
                // not enter the call. On an exception the log includes the original data and the
                // method returns "".
                object info_labSig = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                "LAB_USERCERT_SIG",
                7});
                object base64encode = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    strData});
                object ret = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Sign", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    "LAB_USERCERT_SIG",
                    4,
                    info_labSig,
                    base64encode});
                return ret.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA数据签名异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Verification returns the signed content, which is Base64-decoded and compared
                // exactly (ordinal, case-sensitive) with strOrgData. The result is "1" on a match,
                // "0" on a mismatch and "" on an exception. The address, port and server-verify
                // arguments are not used.
                object ret = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Verify", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    strCer,
                    StrDs});//  
                object retbase64 = GDCACom.GetType().InvokeMember("GDCA_Base64Decode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    ret});//  
                if (retbase64.ToString().Equals(strOrgData))
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA数据验签异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }
        
        /// <summary>
        /// Encryption-certificate label text (mode 8). CreateLastTBFile writes it as
        /// TBREncryptPublicKey and compares it with CertContent.txt when that file exists.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                object retstr = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    "LAB_USERCERT_ENC",
                    8});//读取证书加密公钥
                return retstr.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA读取加密证书异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                string retstr;
                // File.Exists returns false for null and for empty paths. CreateLastTBFile relies
                // on this when it passes "" or null to force sealing with the key's own
                // certificate.
                if (File.Exists(strCertPath))
                {
                    ShowLog("\tGDNCA使用软证书加密");
                    //使用招标人证书加密
                    string sCert = File.ReadAllText(strCertPath);
                    // Strips the PEM armour lines and all CR/LF characters. A file containing
                    // "-----BEGIN CERTIFICATE-----\r\nMIIB...\r\n-----END CERTIFICATE-----" leaves
                    // just "MIIB...", the bare Base64 body that the component takes as a
                    // certificate.
                    sCert = sCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    sCert = sCert.Replace("\r", "");
                    sCert = sCert.Replace("\n", "");
                    // Both branches Base64-encode the data and seal it with mode 101; only the
                    // recipient certificate differs.
                    object base64encode = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                        strData});//  Base64Encode(text);
                    retstr = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                        sCert,
                        101,
                        base64encode}).ToString();
                }
                else
                {
                    // Sealing to the key's own encryption certificate means the envelope can be
                    // opened through GetDecryptSK on that same key.
                    ShowLog("\tGDNCA使用CA锁加密");
                    object info_labEnc = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
            "LAB_USERCERT_ENC",
            8});
                    object base64encode = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                        strData});//  Base64Encode(text);
                    retstr = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                        info_labEnc,
                        101,
                        base64encode}).ToString();
                }
                
                return retstr;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA数据加密异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Opens the envelope with the encryption label, mode 5, and returns the
                // component's text as is, with no Base64 decode. CreateLastTBFile compares this
                // result directly with the value it passed to GetEncryptSK.
                object retstr = GDCACom.GetType().InvokeMember("GDCA_OpenPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    "LAB_USERCERT_ENC",
                    5,
                    strData});//  OpenPkcs7Envelope(lab, 5, base64encode);
                return retstr.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA数据解密异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 产生浏览器控件的JavaScript调用语句，用于避免在IE6中会有"请点击解除锁定"的问题
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Each emitted line defines one EpCaObj method that mirrors a C# method here. All of
            // them reach the control through $$('GDCACom'), the id written by EpClientObj.
            StringBuilder retStr = new StringBuilder();
            string pwdUrl = "";
            // The password page URL exists only inside a web request; otherwise it stays "" and
            // the script's Login opens a dialog on an empty URL. Appending the current millisecond
            // (0–999) makes successive URLs differ.
            if (HttpContext.Current != null)
            {
                pwdUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/')
                + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString()
                + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            // EpCaObj 相关函数实现
            retStr.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return this.Login(0); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            // Unlike the C# Login, the script keeps no flag and caches no PIN: it re-initialises
            // whenever the session is not logged in or type is 1, and then always asks the dialog
            // for the PIN.
            retStr.AppendLine("EpCaObj.prototype.Login = function (type) {"
                    + "if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false;} var pin=window.showModalDialog('" + pwdUrl + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");

            // Because the second test is 1==1, the condition is always true, so Login2 always
            // finalises, re-initialises and asks for a PIN, using the dialog page path the caller
            // supplies.
            retStr.AppendLine("EpCaObj.prototype.Login2 = function (path) {"
                        + "if($$('GDCACom').GDCA_isLogin(2)!=0 || 1==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}var pin=window.showModalDialog(path, null, 'dialogWidth:300px;dialogHeight:70px;help:no;unadorned:no;resizable:no;status:no');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");

            // Each reader stores its result in a page element whose id begins with the literal
            // text [PID] as emitted here, then returns the value.
            retStr.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // Unlike GetCertUnitName, this marker test is case-sensitive and uses indexOf(...)>0,
            // so a marker at position 0 does not trigger the '@' split.
            retStr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0);if(rtn.indexOf('CFCA')>0) rtn = rtn.split('@')[2]; $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            retStr.AppendLine("EpCaObj.prototype.SignCert = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");

            retStr.AppendLine("EpCaObj.prototype.EncCert = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // DeviceNum, QianZhangInfo and ReadQianZhangInfo return empty strings without touching
            // the control.
            retStr.AppendLine("EpCaObj.prototype.DeviceNum = function () {try { var rtn = ''; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            // Info code 8 is read from the encryption certificate label.
            retStr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
     
            retStr.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ''; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            // Same extraction as GetCertValidDate: JavaScript substring(14, 23) takes the same
            // nine characters, and substring(7) takes the remaining two.
            retStr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { this.Login(0); try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn = endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            retStr.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            // Saves the original data and the resulting signature into page fields, using the same
            // Pkcs7Sign arguments as the C# SignData.
            retStr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  this.Login(0); try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData)); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Returns a boolean comparison result instead of the "1"/"0" strings used by
            // DataVerify.
            retStr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");

            // The script offers only the key-certificate path; there is no soft-certificate option
            // as in GetEncryptSK.
            retStr.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try {return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            // An empty decryption result triggers a forced Login(1) and one retry. The second
            // result is returned whether or not it is empty.
            retStr.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { var res = $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);if(res == '') {this.Login(1); res = $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);if(res == '');}return res;} catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");

            retStr.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) { this.Login(0); try{ return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);}catch(ex){ThrowEx('解密出现异常，请检查锁是否插好!');}}");

            // Checks the PIN indirectly by signing '111' through SignData, which logs in first. A
            // non-empty signature gives 1, anything else gives 2, and pwd is not used.
            retStr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var res = this.SignData('111');if(res) return 1;else return 2;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            retStr.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return retStr;
        }
        /// <summary>
        /// 产生插入浏览器控件SCRIPT语句
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder retStr = new StringBuilder();
            // Uses the same CLSID as CAInit, at zero size. The id must stay 'GDCACom' for the
            // script functions to find it.
            retStr.AppendLine("<object classid='clsid:FD65BEA2-28A2-4BBD-86A0-18752BB826CD' height='0' width='0'"
                    + " id='GDCACom'></object>");
            return retStr;
        }

        /// <summary>
        /// 产生活动 AXDName
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override String ZhengShuType()
        {
            return "2";
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so no extra script is produced for this key type.
            StringBuilder retStr = new StringBuilder();
            return retStr;
        }

        /// <summary>
        /// The password is cached before logging in, so Login uses it instead of prompting unless
        /// strPwd is empty. Results are 1 for an accepted PIN, 0 for a rejected one and 2 for an
        /// exception.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            pin = strPwd;
            if (GDCACom == null)
            {
                Type MyType = Type.GetTypeFromCLSID(new Guid("FD65BEA2-28A2-4BBD-86A0-18752BB826CD"));
                GDCACom = Activator.CreateInstance(MyType);
            }
            try
            {
                // A rejected PIN is cleared inside Login, so the password passed here is not kept
                // after a failure.
                if (Login(0))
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
                WriteLog(LogLevel.Error, "GDNCA驱动密码校验失败：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Creates the COM object on demand, opens a session without a PIN through Login2, then
        /// derives the identifier from the certificate. Every failure is reported as "".
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                if (GDCACom == null)
                {
                    Type MyType = Type.GetTypeFromCLSID(new Guid("FD65BEA2-28A2-4BBD-86A0-18752BB826CD"));
                    GDCACom = Activator.CreateInstance(MyType);
                }
                if (!Login2())
                {
                    return "";
                }

                return GetGDCAServiceId();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA读取介质号异常：" + ex.Message + Environment.NewLine
                        + "GDNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Opens a device session without PIN authentication and leaves an already logged-in
        /// session untouched. It sets neither the flag nor pin, so a following Login still performs
        /// its own checks.
        /// </summary>
        public bool Login2()
        {
            if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GDCA_isLogin", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 })) != 0)
            {
                GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
                object deviceType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
                if (Convert.ToInt32(deviceType) < 0)
                {
                    ShowLog("请检查锁是否插好!");
                    return false;
                }
                GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { deviceType });
                GDCACom.GetType().InvokeMember("GDCA_Initialize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
                if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError",
                              System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null)) != 0)
                {
                    GDCACom.GetType().InvokeMember("GDCA_Finalize",
                            System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Static, so shared across instances. CAClose resets it to 0, and Login's fast path is
        /// taken only while it is 1.
        /// </summary>
        static int flag = 0;
        /// <summary>
        /// 读注册表信息
        /// </summary>
        public static string GetRegistryData(Microsoft.Win32.RegistryKey root, string subkey, string name)
        {
            // Opens the subkey writable. An exception from opening is not caught here and reaches
            // the caller, which GetUserPin catches.
            string registData = "";
            Microsoft.Win32.RegistryKey aimKey = root.OpenSubKey(subkey, true);
            if (aimKey != null)
            {
                try
                {
                    // A missing value makes GetValue return null, so ToString throws. The
                    // exception is swallowed and "" is returned, the same as for a missing key.
                    registData = aimKey.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return registData;
        }

        /// <summary>
        /// Resolves the PIN in this order: the cached field, then the registry (only when
        /// DetectionTool2.exe exists), then a password dialog. Calling GetDeviceNum first also
        /// opens the device session as a side effect.
        /// </summary>
        public string GetPinFromUser()
        {
            try
            {
                if (pin == "")
                {
                    string DeviceNum = GetDeviceNum(); //获取设备唯一标识符
                    // GetDeviceNum reports its own failures as "", which passes this test. The
                    // registry lookup then runs with that empty value name.
                    if (DeviceNum == null)
                    {
                        return "";
                    }
                    string userPin = "";
                    if (File.Exists(Application.StartupPath + "\\DetectionTool2.exe") == true)
                    {
                        userPin = GetUserPin(DeviceNum); //从注册表中取密码
                        pin = userPin;
                    }
                    if (pin == "")
                    {
                        frmPassWord frmInstance = new frmPassWord();
                        frmInstance.ShowDialog();
                        // Whatever the dialog leaves in passText, empty included, becomes the
                        // cached PIN that Login sends.
                        pin = frmInstance.passText;
                    }
                }
                return pin;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Registry path under HKEY_CURRENT_USER where encrypted PINs are kept, one value per
        /// device, named by the device number.
        /// </summary>
        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                // The 3DES key is the device number right-padded with '0' to at least eight
                // characters and cut to eight. "AB12" becomes "AB120000", and "123456789" becomes
                // "12345678". An empty registry value means no stored PIN, and any failure also
                // gives "".
                string userPin = GetRegistryData(Microsoft.Win32.Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (userPin != "")
                {
                    //registry data is encrypted
                    return (ComFunction.Decrypt3DES(userPin, deviceNum.PadRight(8, '0').Substring(0, 8)));
                }
                else
                {
                    //registry data is not found,无密码
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns a fixed triple of original data, certificate and signature value, all as literal
        /// Base64 strings keyed by Chinese labels.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() {
                {"数据原文","MQ=="}
                ,{"数据公钥","MIIEjzCCA3egAwIBAgIQY2tk9ESmEw9VysA4hQcOUjANBgkqhkiG9w0BAQUFADB7MQswCQYDVQQGEwJDTjEkMCIGA1UEChMbTkVUQ0EgQ2VydGlmaWNhdGUgQXV0aG9yaXR5MR8wHQYDVQQLExZPcmdhbml6YXRpb24gQ2xhc3NBIENBMSUwIwYDVQQDExxORVRDQSBPcmdhbml6YXRpb24gQ2xhc3NBIENBMB4XDTE4MDIwODA4NDAwMFoXDTIxMDExMjAyMjMwM1owgYcxCzAJBgNVBAYTAkNOMRIwEAYDVQQIEwlHdWFuZ2RvbmcxFzAVBgNVBAceDmc6Z4RtS4vVU1VPTQAzMS8wLQYDVQQKHiZef13eUWxRcY1EbpBOpGYTTi1fw3z7ft+P0IQlkOj/CGWwcLn/CTEaMBgGCSqGSIb3DQEJARYLenNAY25jYS5uZXQwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAMPao+PxM/2tb7Te7zN+FKhj/mysTpL/xiJJrCbGM6XdDtQh318QuG/21KSKiDtqtNQuLChtNcsyC4X5hECGuV9wQ5e7XAD4AW7fbgD0ORJwnHjH0sf8f54lF0f7ZFmzGUcsckvxM0AG6FrKg9zGTpLKAY+1jQuzQiz+SHmdVjDxAgMBAAGjggGEMIIBgDAfBgNVHSMEGDAWgBQtCUOC+UpXaoQmsHX3s6vU+dzBbzAdBgNVHQ4EFgQU85FTxDRutmnzU3A+4AqQNEuQ2OowVwYDVR0gBFAwTjBMBgorBgEEAYGSSAEKMD4wPAYIKwYBBQUHAgEWMGh0dHA6Ly93d3cuY25jYS5uZXQvY3Mva25vd2xlZGdlL3doaXRlcGFwZXIvY3BzLzAMBgNVHRMBAf8EAjAAMA4GA1UdDwEB/wQEAwIGwDBBBgNVHR8EOjA4MDagNKAyhjBodHRwOi8vY2xhc3NhY2ExLmNuY2EubmV0L2NybC9Pcmdhbml6YXRpb25DQS5jcmwwLgYLKwYBBAGBkkgBDAsEHwwdMTAwMDZAMDAwNlpaMU1EZzRNakUyTWpRdE13PT0wVAYLKwYBBAGBkkgBDAEERTBDMB8wBwYFKw4DAhoEFJSlPxDUHmKuGSZ1QwZ3qAiiUNfAMCAwDAYIKoZIhvcNAgUFAAQQS9njt1Mny9sdRSu7xu1PXDANBgkqhkiG9w0BAQUFAAOCAQEATIvkd9/GF9BY0tVCB/3X+cjsQS752mq0fFtpjrQRgDJHkAj0FO1DbYRY4uJiLetPIFC9Eiam6/YRUk+HRK9kVufikL24FNuzQewwhUDgrTiS5fNv9vnGczk8pu5Dcni9mvwX2h7nfg3bnY8H1j9LuVgFp9CzwbYHk4dhQzM5tPQXftVf56StXCLSTRZpQi8yLzK2Owz1U2TCLq5g4eljuFHSjOgEvENGme+jhvGTeHcN/ge0L3zvwy7/piCbHafZDRoS9v3iCkgPCs27IyMaq85SQXSoriY50vfLSgn5Luga1Ev+On2mN5Dn/wPa6oBj5DRBnYkVFta1H1SzmKhTaA=="}
                ,{"数据签名值","MIIGFQYJKoZIhvcNAQcCoIIGBjCCBgICAQExDzANBgkqhkiG9w0BAQUFADAXBgkqhkiG9w0BBwGgCgQIVFZFOVBRPT2gggSTMIIEjzCCA3egAwIBAgIQY2tk9ESmEw9VysA4hQcOUjANBgkqhkiG9w0BAQUFADB7MQswCQYDVQQGEwJDTjEkMCIGA1UEChMbTkVUQ0EgQ2VydGlmaWNhdGUgQXV0aG9yaXR5MR8wHQYDVQQLExZPcmdhbml6YXRpb24gQ2xhc3NBIENBMSUwIwYDVQQDExxORVRDQSBPcmdhbml6YXRpb24gQ2xhc3NBIENBMB4XDTE4MDIwODA4NDAwMFoXDTIxMDExMjAyMjMwM1owgYcxCzAJBgNVBAYTAkNOMRIwEAYDVQQIEwlHdWFuZ2RvbmcxFzAVBgNVBAceDmc6Z4RtS4vVU1VPTQAzMS8wLQYDVQQKHiZef13eUWxRcY1EbpBOpGYTTi1fw3z7ft+P0IQlkOj/CGWwcLn/CTEaMBgGCSqGSIb3DQEJARYLenNAY25jYS5uZXQwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAMPao+PxM/2tb7Te7zN+FKhj/mysTpL/xiJJrCbGM6XdDtQh318QuG/21KSKiDtqtNQuLChtNcsyC4X5hECGuV9wQ5e7XAD4AW7fbgD0ORJwnHjH0sf8f54lF0f7ZFmzGUcsckvxM0AG6FrKg9zGTpLKAY+1jQuzQiz+SHmdVjDxAgMBAAGjggGEMIIBgDAfBgNVHSMEGDAWgBQtCUOC+UpXaoQmsHX3s6vU+dzBbzAdBgNVHQ4EFgQU85FTxDRutmnzU3A+4AqQNEuQ2OowVwYDVR0gBFAwTjBMBgorBgEEAYGSSAEKMD4wPAYIKwYBBQUHAgEWMGh0dHA6Ly93d3cuY25jYS5uZXQvY3Mva25vd2xlZGdlL3doaXRlcGFwZXIvY3BzLzAMBgNVHRMBAf8EAjAAMA4GA1UdDwEB/wQEAwIGwDBBBgNVHR8EOjA4MDagNKAyhjBodHRwOi8vY2xhc3NhY2ExLmNuY2EubmV0L2NybC9Pcmdhbml6YXRpb25DQS5jcmwwLgYLKwYBBAGBkkgBDAsEHwwdMTAwMDZAMDAwNlpaMU1EZzRNakUyTWpRdE13PT0wVAYLKwYBBAGBkkgBDAEERTBDMB8wBwYFKw4DAhoEFJSlPxDUHmKuGSZ1QwZ3qAiiUNfAMCAwDAYIKoZIhvcNAgUFAAQQS9njt1Mny9sdRSu7xu1PXDANBgkqhkiG9w0BAQUFAAOCAQEATIvkd9/GF9BY0tVCB/3X+cjsQS752mq0fFtpjrQRgDJHkAj0FO1DbYRY4uJiLetPIFC9Eiam6/YRUk+HRK9kVufikL24FNuzQewwhUDgrTiS5fNv9vnGczk8pu5Dcni9mvwX2h7nfg3bnY8H1j9LuVgFp9CzwbYHk4dhQzM5tPQXftVf56StXCLSTRZpQi8yLzK2Owz1U2TCLq5g4eljuFHSjOgEvENGme+jhvGTeHcN/ge0L3zvwy7/piCbHafZDRoS9v3iCkgPCs27IyMaq85SQXSoriY50vfLSgn5Luga1Ev+On2mN5Dn/wPa6oBj5DRBnYkVFta1H1SzmKhTaDGCATowggE2AgEBMIGPMHsxCzAJBgNVBAYTAkNOMSQwIgYDVQQKExtORVRDQSBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxHzAdBgNVBAsTFk9yZ2FuaXphdGlvbiBDbGFzc0EgQ0ExJTAjBgNVBAMTHE5FVENBIE9yZ2FuaXphdGlvbiBDbGFzc0EgQ0ECEGNrZPREphMPVcrAOIUHDlIwDQYJKoZIhvcNAQEFBQAwDQYJKoZIhvcNAQEBBQAEgYB5e2N3NLmTC/v92JRlAEI6XihNDvgUb+NJgmpW5ls7JNqp5YoWxXIn9kifeDBI+Epm14CpvoiQIBFsBHhGQGjtVidkPIqOTEIW/a72Eh9pVq61LqMlmo6cEORxkYoceW4oDCTc2DdwrBZao2GWiTD4IgeVW1LorfLS532T5Vq5Kw=="}};
        }

        /// <summary>
        /// Fixed answers for this key type, independent of the inserted key.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        /// <summary>
        /// 创建投标文件（该投标文件是在投标截止时被打开）
        /// </summary>
        /// <param name="strOrgFilePath">企业猪标文件（该文件个9.5版本时经过解密了的）</param>
        /// <param name="strTBFilePath">生成企业投标文件</param>
        /// <param name="strCertPath">招标人证书</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="TBFileGuid">投标文件编号</param>
        /// <param name="FileGLGuid">文件创建环节的编号</param>
        /// <param name="strBiaoDuanNo">标段号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <param name="strVersion">专用版本号，作为加密后生成效验码的关键码</param>
        /// <param name="FileType">文件类型（01-投标文件 02-投标保证金 03-电子签名文件）</param>
        /// <param name="strSoftVersion">软件版号</param>
        /// <returns></returns>
        public override string CreateLastTBFileNoEnCryt(string strOrgFilePath, string strTBFilePath, string strCertPath, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, 
            string strBiaoDuanName, string strVersion, string FileType, string strSoftVersion)
        {
            // Builds the bid XML with the source file only Base64-encoded, not encrypted, and with
            // an empty DigitalEnvelope. It omits the two extra hash elements that CreateLastTBFile
            // writes and skips the post-write verification.
            try
            {
                string strlog = string.Format("准备打开要创建的投标文件");
                ShowLog(strlog);

                //生成的效验文件
                string strIndexFilePath = strTBFilePath + ".tmp";
                // FileMode.Create overwrites an existing bid file or .tmp index file. The index
                // file collects exactly the Cryptograph text so it can be hashed into Ehash.
                FileStream iFsTB = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);
                FileStream iFsIndex = File.Open(strIndexFilePath, FileMode.Create, FileAccess.Write);

                ShowLog("准备写入头部");
                WriteFileStr(iFsTB, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(iFsTB, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");

                WriteXMLNode(iFsTB, "UseZBFileGuid", TBFileGuid);
                WriteXMLNode(iFsTB, "FileGLGuid", FileGLGuid);

                ShowLog("准备写入Key标识");
                // An empty key identifier closes both streams and returns "0" before any content
                // is copied.
                string keyid = GetGDCAServiceId();
                if (keyid == "")
                {
                    ShowLog("*****生成投标文件失败*****");
                    iFsTB.Close();
                    iFsIndex.Close();
                    return "0";
                }
                WriteXMLNode(iFsTB, "KeyServiceId", keyid);
                WriteXMLNode(iFsTB, "UserIdentifier", GetCertSN());
                
                strlog = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(strlog);
                WriteFileStr(iFsTB, "<Cryptograph>");

                
                // Reads 768 bytes at a time. Because 768 is a multiple of 3, each full chunk
                // encodes to exactly 1024 Base64 characters with no '=' padding, which fits the
                // 1200-byte output buffer and lets the chunks join into one continuous Base64
                // text.
                byte[] sBlockTB = new byte[777];
                byte[] sBase64TB = new byte[1200];
                int n = 0;
                int nTotal = 0;
                long lLength = (new FileInfo(strOrgFilePath)).Length;
                FileStream iFsOrgTB = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                // The loop stops when a read returns 0 or the byte count reaches the file length.
                // An empty source file breaks on the first read and leaves Cryptograph empty.
                do
                {
                    n = iFsOrgTB.Read(sBlockTB, 0, 768);
                    if (n == 0)
                        break;

                    nTotal += n;
                    n = ComFunction.Base64Enc(sBlockTB, sBase64TB, n);
                    iFsTB.Write(sBase64TB, 0, n);

                    // The same encoded bytes go to the index file, so the Ehash computed later
                    // covers exactly what sits between the Cryptograph tags.
                    iFsIndex.Write(sBase64TB, 0, n);
                }
                while (nTotal < lLength);
                iFsOrgTB.Close();
                iFsIndex.Close();

                WriteFileStr(iFsTB, "</Cryptograph>\r\n");

                strlog = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(strlog);
                // The signature is taken over the original source file, not over its encoded form.
                string strTBSignData = SignFile(strOrgFilePath, nDigest);
                WriteXMLNode(iFsTB, "TBFileDigitalSignal", strTBSignData);

                //取招标人证书内容
                string strCertTBContent = ComFunction.GetCertContent(strCertPath);
                WriteXMLNode(iFsTB, "ZBREncryptPublicKey", strCertTBContent);

                //取sk的加密内容
                string strEncryptSK = GetCertEncrypt();
                WriteXMLNode(iFsTB, "TBREncryptPublicKey", strEncryptSK);

                string strSignCertContent = GetCertConext();
                WriteXMLNode(iFsTB, "TBRPublicKey", strSignCertContent);

                // Nothing is encrypted here, so there is no session key to wrap and the envelope
                // element is written empty.
                WriteXMLNode(iFsTB, "DigitalEnvelope", "");

                WriteXMLNode(iFsTB, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(iFsTB, "BiaoDuanName", strBiaoDuanName);

                string sUnitName = GetCertUnitName();
                WriteXMLNode(iFsTB, "UnitName", sUnitName);
                //取出创建时间
                string sCreateData = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(iFsTB, "CreateData", sCreateData);


                //计算MachineKey的散列值
                strlog = GetCurrentMachineKey();
                WriteXMLNode(iFsTB, "MachineKey", strlog);
                // The hash input is the timestamp text followed directly by the machine key, with
                // no separator.
                strlog = sCreateData + strlog;
                strlog = ComFunction.HashString(strlog);
                WriteXMLNode(iFsTB, "MachineKeyHash", strlog);

                //计算版本号的散列值
                WriteXMLNode(iFsTB, "Version", strVersion);
                strlog = sCreateData + strVersion;
                strlog = ComFunction.HashString(strlog);
                WriteXMLNode(iFsTB, "VersionHash", strlog);

                //计算效验码
                string strIndex = ComFunction.HashFile(strIndexFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(strIndexFilePath);
                WriteXMLNode(iFsTB, "Ehash", strIndex);

                WriteXMLNode(iFsTB, "SoftName", "belrevio");

                // Joins Ehash, the signature, the section number, the section name and the unit
                // name with "_", appends a fixed suffix, and encrypts the result with a fixed key
                // string. For example, the parts E, S, 01, N and U give "E_S_01_N_U_" followed by
                // the suffix.
                string strToCheckIndex = strIndex + "_" + strTBSignData + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_"
                    + sUnitName + "_AlvorioSoft+888";
                string strCheckIndex = EncryptStr("AlvorioSoft+888", strToCheckIndex);
                WriteXMLNode(iFsTB, "CheckNo", strCheckIndex);

                WriteXMLNode(iFsTB, "FileType", FileType);

                WriteXMLNode(iFsTB, "SoftVersion", strSoftVersion);
                // The input order is timestamp, then file type, then software version. FileType
                // "01" with version "v" hashes the timestamp text followed by "01v".
                strlog = sCreateData + FileType + strSoftVersion;
                strlog = ComFunction.HashString(strlog);
                WriteXMLNode(iFsTB, "SoftVersionHash", strlog);

                WriteFileStr(iFsTB, "</TBFile>");

                iFsTB.Flush();
                iFsTB.Close();

                ShowLog("加密后投标文件已生成");
                return "1";
            }
            catch (System.Exception exc)
            {
                // Any exception is logged with its stack, and the method then returns "0".
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + exc.StackTrace + exc.ToString());
            }

            return "0";
        }

        /// <summary>
        /// 创建投标文件（该投标文件是在投标截止时被打开）
        /// </summary>
        /// <param name="strOrgFilePath">企业猪标文件（该文件个9.5版本时经过解密了的）</param>
        /// <param name="strTBFilePath">生成企业投标文件</param>
        /// <param name="strCertPath">招标人证书</param>
        /// <param name="intCryptType">加密方式：0、不加密代表已经使用CA进行了加密,１、采用本人CA加密,-1、采用招标人加密,2、先招标人加密然后本人加密</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="TBFileGuid">投标文件编号</param>
        /// <param name="FileGLGuid">文件创建环节的编号</param>
        /// <param name="strBiaoDuanNo">标段号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <param name="strVersion">专用版本号，作为加密后生成效验码的关键码</param>
        /// <param name="strSoftVersion">软件版号</param>
        /// <param name="strFileType">文件类型（01-投标文件 02-投标保证金 03-电子签名文件）</param>
        /// <returns></returns>
        [Obsolete("代码清洗")]
        public override string CreateLastTBFile(string strOrgFilePath, string strTBFilePath, string strCertPath,
            int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, 
            string strVersion, string strSoftVersion, string strFileType)
        {
            // Creates a random 128-character session key, wraps it according to intCryptType, and
            // 3DES-encrypts the source file into the Cryptograph element. After writing, it checks
            // the certificates and decrypts and verifies its own output; only a fully verified
            // file gives "1".
            try
            {
                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");

                ShowLog("准备判断文件是否有效");
                // Missing input or output paths fail with "0" before any key or file work.
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strTBFilePath))
                {
                    return "0";
                }

                ShowLog("准备判断nDigest是否有效");
                // Only digest codes 0 and 1 are accepted.
                if (nDigest < 0 || nDigest > 1)
                {
                    return "0";
                }

                ShowLog("准备生成原始SK");
                string strlog;
                // Four GUIDs in default format are 36 characters each, or 32 after removing
                // hyphens, so the key is 4 × 32 = 128 hexadecimal characters. That exactly fills
                // the 128-byte hash buffer below.
                string strOrigSK = Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "")
                    + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "");
                
                ShowLog("准备生成加密后SK");
                string strEncryptSK = "";
                intCryptType = (short)intCryptType;
                // -1 wraps the key for the certificate file, 0 hands off to the unencrypted
                // builder before the key is used, 1 wraps it for this key, and 2 wraps it twice.
                // Any other value leaves the envelope empty, and the check below returns "0".
                if (intCryptType == -1)
                {
                    ShowLog("采用招标人证书1重加密");
                    strEncryptSK = GetEncryptSK(strOrigSK, strCertPath);
                }
                else if(intCryptType == 0)
                {
                    return CreateLastTBFileNoEnCryt(strOrgFilePath, strTBFilePath, strCertPath, nDigest, TBFileGuid, FileGLGuid,
                         strBiaoDuanNo, strBiaoDuanName, strVersion, strFileType, strSoftVersion);
                }
                else if (intCryptType == 1)
                {
                    ShowLog("采用投标人锁1重加密");
                    strEncryptSK = GetEncryptSK(strOrigSK, "");
                    ShowLog("准备进行对一次加密SK后的数据进行解密");
                    // A round trip through this key must give back the original session key before
                    // anything is written.
                    if (GetDecryptSK(strEncryptSK) != strOrigSK)
                    {
                        ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                        return "0";
                    }
                }
                else if (intCryptType == 2)
                {
                    ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
                    // The first layer uses the certificate file and the second uses this key,
                    // because File.Exists(null) is false. Only the outer layer is opened here, so
                    // its result must equal the kept first-layer text.
                    string strlayout1 = strEncryptSK = GetEncryptSK(strOrigSK, strCertPath);
                    strEncryptSK = GetEncryptSK(strEncryptSK, null);;
                    if (GetDecryptSK(strEncryptSK) != strlayout1)
                    {
                        ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                        return "0";
                    }
                }
                if (string.IsNullOrEmpty(strEncryptSK))
                {
                    ShowLog("if ((strEncryptSK == NULL) || (strlen(strEncryptSK) == 0))");
                    return "0";
                }

                strlog = string.Format("准备打开要创建的投标文件");
                ShowLog(strlog);

                strlog = string.Format("准备打开要创建的投标文件");
                ShowLog(strlog);
                // An existing output file is deleted first, and a failed delete returns "0" before
                // any stream is opened.
                if (File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (System.Exception exc)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + exc.Message);
                        return "0";
                    }
                }
                //生成的效验文件
                string strIndexFilePath = strTBFilePath + ".tmp";
                FileStream iFsTB = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);
                FileStream iFsIndex = File.Open(strIndexFilePath, FileMode.Create, FileAccess.Write);

                ShowLog("准备写入头部");
                WriteFileStr(iFsTB, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(iFsTB, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");

                WriteXMLNode(iFsTB, "UseZBFileGuid", TBFileGuid);
                WriteXMLNode(iFsTB, "FileGLGuid", FileGLGuid);

                ShowLog("准备写入Key标识");
                string keyid = GetGDCAServiceId();
                if (keyid == "")
                {
                    ShowLog("*****生成投标文件失败*****");
                    iFsTB.Close();
                    iFsIndex.Close();
                    return "0";
                }
                WriteXMLNode(iFsTB, "KeyServiceId", keyid);
                WriteXMLNode(iFsTB, "UserIdentifier", GetCertSN());


                strlog = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(strlog);
                WriteFileStr(iFsTB, "<Cryptograph>");

                IntPtr phCSP = System.IntPtr.Zero;
                ShowLog("准备连接缺省的CSP");
                // Each CryptAcquireContext variant is tried only when the previous one failed. The
                // order is the default keyset, a new keyset, the machine keyset, a verify-only
                // context, and finally a verify-only DH provider.
                if (!(CommonCA.CryptAcquireContext(ref phCSP, null, null,
                CommonCA.PROV_RSA_SCHANNEL, 0)))
                {
                    if (!(CommonCA.CryptAcquireContext(
                    ref phCSP, null, null, CommonCA.PROV_RSA_SCHANNEL, CommonCA.CRYPT_NEWKEYSET)))
                    {
                        if (!(CommonCA.CryptAcquireContext(
                            ref phCSP, null, null, CommonCA.PROV_RSA_SCHANNEL, CommonCA.CRYPT_MACHINE_KEYSET)))
                        {
                            if (!(CommonCA.CryptAcquireContext(
                            ref phCSP, null, null, CommonCA.PROV_RSA_SCHANNEL, CommonCA.CRYPT_VERIFYCONTEXT)))
                            {
                                CommonCA.CryptAcquireContext(ref phCSP,
                                null, null, CommonCA.PROV_DH_SCHANNEL, CommonCA.CRYPT_VERIFYCONTEXT);
                            }
                        }
                    }
                }
                ShowLog("准备从散列表派生密钥");
                IntPtr hHash = System.IntPtr.Zero;
                IntPtr hKey = System.IntPtr.Zero;
                // The 3DES key is derived from a SHA-1 hash of the 128-byte buffer. DecryptFile
                // receives the same plain key later, so it must derive the identical key to read
                // the file back.
                CommonCA.CryptCreateHash(phCSP, CommonCA.CALG_SHA1, 0, 0, ref hHash);
                byte[] buffer = new byte[128];

                // Each hexadecimal character is ASCII, so the byte cast loses nothing, and 128
                // characters never run past the 128-byte buffer.
                for (int i = 0; i < strOrigSK.Length; i++)
                {
                    buffer[i] = (byte)strOrigSK[i];
                }
                CommonCA.CryptHashData(hHash, buffer, (uint)(buffer.Length), 0);
                CommonCA.CryptDeriveKey(phCSP, CommonCA.CALG_3DES, hHash,
                0, ref hKey);
                CommonCA.CryptDestroyHash(hHash);
                // If no key was derived, AbandonTBFile receives the provider, both streams and
                // both paths, and its return value becomes the result.
                if (hKey == System.IntPtr.Zero)
                {
                    return AbandonTBFile(phCSP, iFsTB, iFsIndex, strIndexFilePath, strTBFilePath, "0");
                }

                // The encryption buffer holds 777 bytes, but reads take only 768, which leaves
                // room for 3DES final-block padding. A 768-byte final chunk grows to 776, because
                // the block size is 8 and a full block of padding is added.
                int blockLen = 777;
                byte[] sBlockTB = new byte[blockLen];

                byte[] sBase64TB = new byte[1200];
                int n = 0;
                int nTotal = 0;
                long lLength = (new FileInfo(strOrgFilePath)).Length;
                FileStream iFsOrgTB = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                do
                {
                    n = iFsOrgTB.Read(sBlockTB, 0, 768);
                    if (n == 0)
                        break;

                    nTotal += n;
                    // Only the chunk that reaches the file length is encrypted with final set to
                    // true, so padding is added once at the end. For a 2000-byte file the reads
                    // are 768, 768 and 464 bytes. The first two stay 768 bytes, the last becomes
                    // 472 because 464 is a multiple of 8 and gains a full padding block, and it
                    // encodes to 632 Base64 characters.
                    if (nTotal < lLength)
                    {
                        CommonCA.CryptEncrypt(hKey, System.IntPtr.Zero, false, 0,
                        sBlockTB, ref n, blockLen);

                    }
                    else
                    {
                        CommonCA.CryptEncrypt(hKey, System.IntPtr.Zero, true, 0,
                        sBlockTB, ref n, blockLen);
                    }

                    n = ComFunction.Base64Enc(sBlockTB, sBase64TB, n);
                    iFsTB.Write(sBase64TB, 0, n);

                    iFsIndex.Write(sBase64TB, 0, n);
                }
                while (nTotal < lLength);
                iFsOrgTB.Close();
                iFsIndex.Close();

                // The key and provider handles are released once the content is encrypted, before
                // the rest of the XML is written.
                if (hKey != System.IntPtr.Zero)
                {
                    CommonCA.CryptDestroyKey(hKey);
                }
                if (phCSP != System.IntPtr.Zero)
                {
                    CommonCA.CryptReleaseContext(phCSP, 0);
                }

                WriteFileStr(iFsTB, "</Cryptograph>\r\n");

                strlog = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(strlog);
                string strTBSignData = SignFile(strOrgFilePath, nDigest);
                WriteXMLNode(iFsTB, "TBFileDigitalSignal", strTBSignData);
                // This element and EDigitalEnvelopeHash below appear only in this encrypted
                // layout, not in CreateLastTBFileNoEnCryt.
                WriteXMLNode(iFsTB, "ETBFileDigitalSignalHash", ComFunction.HashString(strTBSignData));

                //取招标人证书内容
                string strCertTBContent = ComFunction.GetCertContent(strCertPath);
                WriteXMLNode(iFsTB, "ZBREncryptPublicKey", strCertTBContent);

                //取sk的加密内容
                string strEncryptSKCert = GetCertEncrypt();
                WriteXMLNode(iFsTB, "TBREncryptPublicKey", strEncryptSKCert);

                string strSignCertContent = GetCertConext();
                WriteXMLNode(iFsTB, "TBRPublicKey", strSignCertContent);

                // The wrapped session key is the only route back to the 3DES key, and its layering
                // follows intCryptType.
                WriteXMLNode(iFsTB, "DigitalEnvelope", strEncryptSK);
                WriteXMLNode(iFsTB, "EDigitalEnvelopeHash", ComFunction.HashString(strEncryptSK));

                WriteXMLNode(iFsTB, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(iFsTB, "BiaoDuanName", strBiaoDuanName);

                string sUnitName = GetCertUnitName();
                WriteXMLNode(iFsTB, "UnitName", sUnitName);
                //取出创建时间
                string sCreateData = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(iFsTB, "CreateData", sCreateData);


                //计算MachineKey的散列值
                strlog = GetCurrentMachineKey();
                WriteXMLNode(iFsTB, "MachineKey", strlog);
                strlog = sCreateData + strlog;
                strlog = ComFunction.HashString(strlog);
                WriteXMLNode(iFsTB, "MachineKeyHash", strlog);

                //计算版本号的散列值
                WriteXMLNode(iFsTB, "Version", strVersion);
                strlog = sCreateData + strVersion;
                strlog = ComFunction.HashString(strlog);
                WriteXMLNode(iFsTB, "VersionHash", strlog);

                //计算效验码
                string strIndex = ComFunction.HashFile(strIndexFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(strIndexFilePath);
                WriteXMLNode(iFsTB, "Ehash", strIndex);

                WriteXMLNode(iFsTB, "SoftName", "belrevio");

                string strToCheckIndex = strIndex + "_" + strTBSignData + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_"
                    + sUnitName + "_AlvorioSoft+888";
                string strCheckIndex = EncryptStr("AlvorioSoft+888", strToCheckIndex);
                WriteXMLNode(iFsTB, "CheckNo", strCheckIndex);

                WriteXMLNode(iFsTB, "FileType", strFileType);

                WriteXMLNode(iFsTB, "SoftVersion", strSoftVersion);
                strlog = sCreateData + strFileType + strSoftVersion;
                strlog = ComFunction.HashString(strlog);
                WriteXMLNode(iFsTB, "SoftVersionHash", strlog);

                WriteFileStr(iFsTB, "</TBFile>");

                iFsTB.Flush();
                iFsTB.Close();


                ShowLog("加密后投标文件已生成, 准备验证");
                strlog = string.Format("准备验证证书内容是否一致！");
                ShowLog(strlog); 
                // These checks run after the file is complete and closed. A failing check returns
                // "0", but the written file stays on disk.
                try
                {
                string strPath = Application.StartupPath + "\\NorvoBex\\CertContent.txt";
                ShowLog("文件路径："+strPath);
                // When CertContent.txt exists, the encryption certificate text must equal its
                // whole contents exactly, without trimming. A trailing newline in the file is
                // enough to cause a mismatch.
                if (File.Exists(strPath))
                {
                    ShowLog("需要验证，准备开始验证");
                    string CompareData = File.ReadAllText(strPath);
                    if (strEncryptSKCert != CompareData)
                    {
                        ShowLog("证书内容不一致，生成投标文件失败！");
                        return "0";
                    }
                }
                else
                {
                    ShowLog("文件不存在，不需要验证！");
                }
            }
            catch (Exception ex)
            {
                ShowLog("异常：");
                ShowLog("在验证证书内容一致性的过程中出现异常，生成投标文件失败！" + ex.Message);
                    return "0";
            }

            ShowLog("准备验证记录的签名证书与加密证书是否是同一把锁中的。");
            string SignCertContent = strSignCertContent;
            string EncCertContent = strEncryptSKCert;
            string EncSubject = "";
            try
            {
                ShowLog("strSignCertContent"+SignCertContent);
                // Both certificate texts are converted to bytes with Encoding.Default and parsed.
                // Their Subject strings must match, and any parse error also returns "0".
                System.Security.Cryptography.X509Certificates.X509Certificate2 SignCertificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.Default.GetBytes(SignCertContent));
                string SignSubject = SignCertificate.Subject;

                // [3] 验证证书加密的Subject.
                System.Security.Cryptography.X509Certificates.X509Certificate2 EncCertificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.Default.GetBytes(EncCertContent));
                EncSubject = EncCertificate.Subject;

                if (SignSubject != EncSubject)
                {
                    ShowLog("记录的签名证书与加密证书不是同一把锁中的，生成投标文件失败。");
                    return "0";
                }

            }
            catch (Exception)
            {
                ShowLog("在验证记录的签名证书与加密证书是否是同一把锁中的的过程中出现异常，生成投标文件失败！");
                return "0";
            }


            ShowLog("准备解密投标文件");
            string strDecFile = strTBFilePath+".DEC";
            // Decrypts the new file with the plain session key, then verifies the decrypted output
            // against the signing certificate and the signature just written. Only "1" from
            // FileVerify counts as success, and the .DEC file is deleted on both paths.
            if (this.DecryptFile(strTBFilePath, strDecFile, strOrigSK, null))
            {
                ShowLog("准备对解密后的投标文件验签");
                if (this.FileVerify(strDecFile, strSignCertContent, strTBSignData, nDigest, null, 0, 1) == "1")
                {
                    File.Delete(strDecFile);
                    strlog = string.Format("验证成功,生成投标文件成功");
                    ShowLog(strlog);
                    return "1";
                }
            }
            // Reached when decryption fails or the signature does not verify.
            File.Delete(strDecFile);
            ShowLog("生成投标文件失败");
            }
            catch (System.Exception exc)
            {
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + exc.StackTrace + exc.ToString());
            }
            return "0";
        }

        /// <summary>
        /// Derives the key's service identifier from the signing certificate, and returns "" for
        /// unknown issuers or on exceptions. CreateLastTBFile treats "" as a failure.
        /// </summary>
        public string GetGDCAServiceId()
        {
            try
            {
                ShowLog("准备调用GetGDCAServiceId");
                string servicecode = "";
                Object info_labSig = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                "LAB_USERCERT_SIG",
                7});
                Object deviceType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, null);
                // For device type 2, the value of OID 1.2.86.21.1.3 is returned directly, before
                // the issuer is examined.
                if (Convert.ToInt32(deviceType) == 2)
                { //移动key
                    object ret = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labSig,
                    2,
                    "1.2.86.21.1.3",
                    0 });
                    return ret.ToString();
                }
                Object objAuthorityKeyIdentifier =
                         GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] {
                    info_labSig,
                    2,
                    "2.5.29.35",
                    0});
                Object objAuthorityKeyIdentifierBase64Encode =
                    GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 
                    objAuthorityKeyIdentifier});
                // For these two issuers the identifier is the two OID values joined with no
                // separator, so "A" and "B" give "AB".
                if (objAuthorityKeyIdentifierBase64Encode.ToString().Equals("MBaAFHdDCRA/Pz/STHsHPz9URg==") || objAuthorityKeyIdentifierBase64Encode.ToString().Equals("MBaAFJVNEx9rIT9vFhKKZT9WCxFrPw=="))
                {
                    object ouValue = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labSig,
                    2,
                    "1.2.86.21.1.1",
                    0 });
                    object ouPersonValue = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labSig,
                    2,
                    "1.2.86.21.1.3",
                    0 });

                    servicecode = ouValue.ToString() + ouPersonValue.ToString();
                }
                // This issuer prefers the extension value with its first two characters removed,
                // so "abcdef" becomes "cdef" and a two-character value becomes "". A one-character
                // value throws, and the method returns "". An empty or null value falls back to
                // the serial number (info code 3).
                if (objAuthorityKeyIdentifierBase64Encode.ToString().Equals("MBaAFC0JQ4L5SldqP7B197Or1PncwW8="))
                {
                    object ouValue = GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labSig,
                    3});

                    object ouPersonValue = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{
                    info_labSig,
                    2,
                    "1.3.6.1.4.1.18760.1.12.11",
                    0 });
                    if(ouPersonValue != null && ouPersonValue.ToString() != "")
                    {
                            string hexValue = ouPersonValue.ToString();
                            servicecode = hexValue.Substring(2, hexValue.Length - 2);
                    }
                    else
                    {
                        servicecode = ouValue.ToString();
                    }
                }
                // Still "" when the authority key identifier matches none of the known values.
                return servicecode;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GDNCA读取介质号异常：" + ex.Message + Environment.NewLine
                        + "错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

    }
}
