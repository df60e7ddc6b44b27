/*
 * Wraps a COM signing component, created from a fixed CLSID and driven entirely through late-bound
 * InvokeMember calls, to provide the CommonCA operations: certificate queries, detached signing,
 * verification, envelope encryption and decryption. CAInit or CheckCert must create the component
 * before any other method runs, because every method dereferences the JITDSignOcx field. Most
 * queries first select a certificate with SetCert ("SC" for signing, "EC" for encryption), using
 * the same two-issuer filter string, and then call getCertInfo with a numeric field code. The pin
 * field caches the PIN after its first lookup from the registry or a password dialog, and SignData
 * and GetDecryptSK both reuse it. EpClientJS and EpClientObj emit page script and object tags that
 * repeat the same calls on browser-side ActiveX instances.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;
using System.Data;
using System.IO;
using System.Web;
namespace NorvoBex.JXNCA
{
    /// <summary>
    /// The attribute makes the compiler warn wherever this class is used; its message says only to
    /// consult the CA group.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    //江西CA
    class JXNCAImp : CommonCA
    {
        #region 
        /// <summary>
        /// Late-bound COM instance. It is null until CAInit or CheckCert creates it, and CAClose
        /// sets it back to null. Because every call goes through GetType().InvokeMember, a wrong
        /// method name or argument list fails only at run time, as an exception.
        /// </summary>
        private object JITDSignOcx;
        /// <summary>
        /// Both entries are empty strings. GetProgID returns this array itself rather than a copy,
        /// so a caller that writes into it changes what later calls see.
        /// </summary>
        private string[] ProgIDS = { "", "" };//组件ProgID
        /// <summary>
        /// Initialize argument for signing, listing one SKF library entry. Only CertInit and
        /// CheckCert pass it, so SignData runs under whichever Initialize argument was passed last,
        /// which can be EncParam after an encryption or decryption.
        /// </summary>
        private string InitSignParam = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
         "<authinfo>" +
         "<liblist>" +
         "<lib type=\"SKF\" version=\"1.1\" dllname=\"U0tGQVBJLmRsbA==\" >" +
         "<algid val=\"SHA1\" sm2_hashalg=\"sm3\"/>" +
         "</lib>" +
         "</liblist>" +
         "</authinfo>";

        /// <summary>
        /// Initialize argument passed by GetEncryptSK and GetDecryptSK. It lists two SKF library
        /// entries and is handed to the component unchanged.
        /// </summary>
        private string EncParam = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
         "<authinfo>" +
         "<liblist>" +
         "<lib type=\"SKF\" version=\"1.1\" dllname=\"U0tGQVBJMjAwNTIuZGxs\" >" +
         "<algid val=\"SHA1\" sm2_hashalg=\"sm3\"/>" +
         "</lib>" +
         "<lib type=\"SKF\" version=\"1.1\" dllname=\"U2h1dHRsZUNzcDExXzMwMDBHTS5kbGw=\" >" +
         "<algid val=\"SHA1\" sm2_hashalg=\"sm3\"/>" +
         "</lib>" +
         "</liblist>" +
         "</authinfo>";
        /// <summary>
        /// CA唯一标识
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Constant identifier that this implementation reports to the framework.
            return 122;
        }
        /// <summary>
        /// 获取驱动类型
        /// </summary>
        public override string[] GetProgID()
        {
            // Returns the shared field, both entries empty.
            return ProgIDS;
        }

        //用户PIN验证
        private string pin = "";
        /// <summary>
        /// Registry subkey under HKEY_CURRENT_USER that GetUserPin reads. It is public, static and
        /// not readonly, so assigning to it redirects every later PIN lookup.
        /// </summary>
        public static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";

        /// <summary>
        /// Does nothing; the COM component is created later by CAInit or CheckCert.
        /// </summary>
        public JXNCAImp()
        {
        }
        #endregion
        #region 驱动初始化，关闭
        /// <summary>
        /// CA初始化
        /// </summary>
        public override int CAInit(int CAType)
        {
            // The CAType argument is ignored; the same component is created whatever value is
            // passed.
            try
            {
                Guid objGUID = new Guid("B0EF56AD-D711-412D-BE74-A751595F3633");
                // Type.GetTypeFromCLSID returns a type even when the CLSID is not registered, so
                // an unregistered component shows up only when the next line throws.
                Type objType = Type.GetTypeFromCLSID(objGUID);
                JITDSignOcx = Activator.CreateInstance(objType);
                // Returns 1 on success; every exception, including an unregistered component, is
                // logged and gives 0.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference and makes no call on the component. After this, any method
            // that touches JITDSignOcx before another CAInit gets a NullReferenceException; it is
            // caught where the call sits inside a try, but it propagates from SignData and
            // GetEncryptSK, whose first calls run before their try blocks.
            JITDSignOcx = null;
        }
        #endregion
        #region 证书初始化
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">版本类型</param>
        /// <param name="szSignCert">已弃用</param>
        /// <param name="szEncCert">已弃用</param>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // The CertType, szSignCert and szEncCert parameters are not used; the certificate is
            // always chosen by the fixed issuer filter.
            try
            {  //签名使用SHA1消息进行签名
                JITDSignOcx.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { InitSignParam });
                // SetCertChooseType(1) is called before SetCert here and in most other methods, so
                // selection runs with the same choose mode each time.
                JITDSignOcx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
                // The fifth argument holds two issuer DNs joined by '|', the filter used by every
                // SetCert call in this file. The other arguments are "SC" and empty strings, and
                // the result is converted to bool.
                bool CerRet = Convert.ToBoolean(JITDSignOcx.GetType().InvokeMember("SetCert",
                    BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", "", "", "",
                    "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" }));
                if (CerRet)
                {
                    // A true SetCert result returns 0 and a false one returns 1. The catch also
                    // returns 0, so a caller gets the same 0 from a true result and from an
                    // exception.
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA驱动证书初始化异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Each query method selects the signing certificate again itself instead of
                // relying on an earlier CertInit selection.
                bool SetCertRetVal = Convert.ToBoolean(JITDSignOcx.GetType().InvokeMember("SetCert",
                       BindingFlags.InvokeMethod, null, JITDSignOcx,
                       new object[] { "SC", "", "", "", "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" }));
                // The query runs only when SetCert converts to false; a true result returns an
                // empty string without reading anything.
                if (!SetCertRetVal)
                {
                    // Field code 2, marked serial number by the inline comment; the third argument
                    // is always an empty string.
                    object getCertInfo2 = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", 2/*序列号*/, "" });
                    // If getCertInfo returns null, ToString throws, and the catch below logs it
                    // and returns an empty string.
                    return getCertInfo2.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA驱动获取签名证书序列号异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                bool SetCertRetVal = Convert.ToBoolean(JITDSignOcx.GetType().InvokeMember("SetCert",
                                    BindingFlags.InvokeMethod, null, JITDSignOcx,
                                    new object[] { "SC", "", "", "", "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" }));
                if (!SetCertRetVal)
                {
                    // Field code 0 returns the subject string, from which the next line extracts
                    // the first value.
                    object getCertInfo2 = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null,
                           JITDSignOcx, new object[] { "SC", 0/*使用者*/, "" });
                    // Takes the text before the first comma, then the part between the first and
                    // second '='. For "CN=Demo Unit, OU=Sales" this gives "Demo Unit". A first
                    // value containing ',' is cut short, and a subject with no '=' throws
                    // IndexOutOfRangeException, which the catch turns into "".
                    return getCertInfo2.ToString().Split(',')[0].Split('=')[1].ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA驱动单位名称异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                bool SetCertRetVal = Convert.ToBoolean(JITDSignOcx.GetType().InvokeMember("SetCert",
                                    BindingFlags.InvokeMethod, null, JITDSignOcx,
                                    new object[] { "SC", "", "", "", "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" }));
                if (!SetCertRetVal)
                {
                    // Field code 6, marked validity period; the string comes back exactly as the
                    // component formats it.
                    object getCertInfo2 = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod,
                           null, JITDSignOcx, new object[] { "SC", 6/*有效期*/, "" });
                    return getCertInfo2.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA驱动获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                bool SetCertRetVal = Convert.ToBoolean(JITDSignOcx.GetType().InvokeMember("SetCert",
                                    BindingFlags.InvokeMethod, null, JITDSignOcx,
                                    new object[] { "SC", "", "", "", "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" }));
                if (!SetCertRetVal)
                {
                    // Field code 1, marked issuer; GetDecryptSK and the page's Bfjg function use
                    // the same code.
                    object getCertInfo2 = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null,
                           JITDSignOcx, new object[] { "SC", 1/*颁发者*/, "" });
                    return getCertInfo2.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 获取证书公钥
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                bool SetCertRetVal = Convert.ToBoolean(JITDSignOcx.GetType().InvokeMember("SetCert",
                                    BindingFlags.InvokeMethod, null, JITDSignOcx,
                                    new object[] { "SC", "", "", "", "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" }));
                if (!SetCertRetVal)
                {
                    // Field code 8 on the signing certificate; GetCertEncrypt uses the same code
                    // with "EC".
                    object getCertInfo2 = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null,
                           JITDSignOcx, new object[] { "SC", 8/*公钥*/, "" });

                    return getCertInfo2.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        #endregion

        #region  签名，验签
        /// <summary>
        /// 签名
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            // This call sits outside the try, so a null component or a failing call throws to the
            // caller instead of returning "".
            JITDSignOcx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
            try
            {
                // Unlike the query methods, the SetCert result is compared by its string form
                // against "0". Any other text returns "" without signing.
                string SetCertRetVal = JITDSignOcx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITDSignOcx,
                    new object[] { "SC", "", "", "", "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" }).ToString();
                if (SetCertRetVal.Equals("0"))//证书初始化成功
                {
                    ////判断用户PIN是否传入
                    if (pin != "")
                    {
                        // A PIN cached by an earlier sign or decrypt call is reused, so no prompt
                        // or registry read happens after the first success.
                        JITDSignOcx.GetType().InvokeMember("SetPinCode", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { pin });
                    }
                    else
                    {
                        // GetPinFromUser can return "", and that empty value is still passed to
                        // SetPinCode below.
                        pin = GetPinFromUser();
                        JITDSignOcx.GetType().InvokeMember("SetPinCode", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { pin });
                    }
                    // The first argument is an empty string and the data is signed as a detached
                    // signature; the component's string result is returned as is.
                    return JITDSignOcx.GetType().InvokeMember("DetachSignStr", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "", strData }).ToString();
                }
                else { return ""; }
            }
            catch (Exception ex)
            {
                // The log line includes the full original data.
                WriteLog(LogLevel.Error, "JXNCA签名异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }

        }
        /// <summary>
        /// 获取用户Pin
        /// </summary>
        public string GetPinFromUser()
        {
            try
            {
                // A non-empty cached pin returns at once; only an empty one triggers the lookup.
                if (pin == "")
                {
                    // GetDeviceNum rethrows its failures; the catch below turns them into ""
                    // without showing the dialog.
                    string deviceNum = GetDeviceNum();
                    // A null device number ends the lookup with "" and no dialog.
                    if (deviceNum == null)
                        return "";
                    string userPin = "";
                    // When the detection tool sits beside the executable, the registry is read
                    // first. With no stored PIN, the password dialog supplies it.
                    if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\DetectionTool2.exe"))//检测锁工具
                    {
                        // The device number is used as the registry value name; see GetUserPin.
                        userPin = GetUserPin(deviceNum);
                    }
                    // An empty result, whether from the registry or because the tool file was
                    // absent, falls back to the modal password dialog.
                    if (userPin == "")
                    {
                        frmPassWord frmpassWord = new frmPassWord();
                        frmpassWord.ShowDialog();
                        // Whatever the dialog returns is cached, including an empty entry; an
                        // empty cached pin makes the next call look up the PIN again.
                        pin = frmpassWord.passText;
                    }
                    else
                        pin = userPin;
                }
                // The returned value is also stored in the pin field, so SignData and GetDecryptSK
                // share it.
                return pin;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 从注册表中读取用户密码
        /// </summary>
        /// <param name="deviceNum"></param>
        /// <returns></returns>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                // Reads the value named by the device number under REGSOFTKEYNAME; a missing
                // subkey or value gives "".
                string pinEncryptData = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (pinEncryptData != "")
                {
                    // The decryption key is the device number padded on the right with '0' to
                    // eight characters, then cut to eight. "AB12" becomes "AB120000", and
                    // "1234567890" becomes "12345678".
                    return ComFunction.Decrypt3DES(pinEncryptData, deviceNum.PadRight(8, '0').Substring(0, 8));//解密
                }
                return "";
            }
            catch (Exception)
            {
                // A decryption failure returns "", which sends GetPinFromUser to the dialog.
                return "";
            }
        }
        /// <summary>
        /// Returns the named value as text, or "" when the subkey cannot be opened or the value is
        /// missing.
        /// </summary>
        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string resultStr = "";
            // The subkey is opened with write access even though this method only reads from it.
            RegistryKey rk = root.OpenSubKey(subkey, true);
            if (rk != null)
            {
                try
                {
                    // A missing value makes GetValue return null; the ToString call then throws,
                    // the empty catch swallows it, and resultStr stays "".
                    resultStr = rk.GetValue(name).ToString();
                }
                catch (Exception)
                { }
            }
            return resultStr;
        }

        /// <summary>
        /// 验签
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The component reports a valid signature as "0"; the method maps that to "1".
                if (JITDSignOcx.GetType().InvokeMember("VerifyDetachedSignStr", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { StrDs, strOrgData }).ToString() == "0")
                {
                    return "1";
                }
                // There are three outcomes: "1" for a valid signature, "0" for any other component
                // result, and "" after an exception.
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA验签异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }
        /// <summary>
        /// 在服务端验签
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Always returns "0" without contacting any server.
            return "0";
        }
        #endregion   

        #region 加密解密
        /// <summary>
        /// 获取加密公钥
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Unlike the signing queries, SetCert "EC" runs before SetCertChooseType here, and
                // its result is kept as an object and converted later.
                object getCertInfo = JITDSignOcx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "EC", "", "", "", "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" });
                JITDSignOcx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
                if (!Convert.ToBoolean(getCertInfo))
                {
                    // Field code 8 on the encryption certificate; its string is returned
                    // unchanged.
                    object getCertInfo2 = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null,
                           JITDSignOcx, new object[] { "EC", 8/*公钥*/, "" });

                    return getCertInfo2.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 加密 
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Runs before the try, so a null component throws to the caller. It re-initializes the
            // component with EncParam, which later SignData calls also run under.
            JITDSignOcx.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { EncParam });
            string ret = "";
            // An existing file at strCertPath selects a software-certificate recipient; any other
            // value, including a missing file, encrypts to the certificate on the device.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tJXNCA使用软证书加密");
                // Strips the PEM markers and then CR and LF, leaving only the base64 body.
                // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes
                // "MIIB". Spaces and tabs are not removed.
                string certBase64 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certBase64 = certBase64.Replace("\r", "");
                certBase64 = certBase64.Replace("\n", "");
                try
                {
                    // Sets the recipient from the file's base64 text instead of selecting a
                    // certificate on the device.
                    JITDSignOcx.GetType().InvokeMember("SetCertByBase64", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { certBase64 });
                    ret = JITDSignOcx.GetType().InvokeMember("EncryptEnvelopStr", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "", strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JXNCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                    ret = "";
                }

            }
            else
            {
                ShowLog("\tJXNCA使用CA锁加密");
                JITDSignOcx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
                try
                {
                    // The SetCert result is not checked; encryption is attempted whatever it
                    // returns. SetCertChooseType is called both before and after it.
                    JITDSignOcx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "EC", "", "", "", "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" });
                    JITDSignOcx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
                    // The first argument is an empty string; the enveloped result is returned as a
                    // string, or "" after any exception.
                    ret = JITDSignOcx.GetType().InvokeMember("EncryptEnvelopStr", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "", strData }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "JXNCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                    ret = "";
                }


            }
            return ret;
        }
        /// <summary>
        /// 解密
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Re-initializes with EncParam and selects the encryption certificate before
                // anything else, so the call does not depend on earlier setup beyond the component
                // existing.
                JITDSignOcx.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { EncParam });
                JITDSignOcx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
                object getCertInfo = JITDSignOcx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "EC", "", "", "", "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" });

                string use = "";
                // A SetCert result that converts to true returns "" at once; otherwise the issuer
                // string is read for the check below.
                if (!Convert.ToBoolean(getCertInfo))
                {
                    use = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "EC", 1/*颁发者*/, "" }).ToString();
                }
                else
                {
                    return "";
                }

                // The PIN is set only when "SM2" appears after the first character of the issuer.
                // A match at index 0 does not count, and for any other issuer SetPinCode is not
                // called here, so the component keeps whatever PIN it last received.
                if (use.ToString().IndexOf("SM2") > 0)
                {
                    if (this.pin == "")
                    {
                        // GetPinFromUser already shows the dialog when the registry has no PIN, so
                        // the extra dialog below appears only when it returns "" or null, for
                        // example when the device number could not be read or the user left the
                        // field blank.
                        pin = GetPinFromUser();
                        if (pin == "" || pin == null)
                        {
                            frmPassWord frmpassWord = new frmPassWord();
                            frmpassWord.ShowDialog();
                            pin = frmpassWord.passText;
                        }
                    }
                    JITDSignOcx.GetType().InvokeMember("SetPinCode", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { pin });
                }
                // DecryptEnvelop signals success with "0"; the plaintext is then fetched by a
                // separate getData call, which must follow it on the same instance.
                if (JITDSignOcx.GetType().InvokeMember("DecryptEnvelop", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { strData }).ToString() == "0")
                {
                    return JITDSignOcx.GetType().InvokeMember("getData", BindingFlags.InvokeMethod, null, JITDSignOcx, null).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA解密异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        #endregion
        #region 页面内容接口

        /// <summary>
        /// Builds page script that adds methods to EpCaObj.prototype. The script relies on the page
        /// providing EpCaObj, $$ and ThrowEx, and it uses the object ids emitted by EpClientObj.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            // Outside an HTTP request pwdUrl stays "", and the SignData and Decrypt script
            // functions would open a dialog with an empty URL.
            string pwdUrl = "";
            if (HttpContext.Current != null)
            {
                // The id parameter is the current millisecond, from 0 to 999, so the query string
                // usually differs between renders.
                pwdUrl = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            // Page-level PIN cache, shared by SignData and Decrypt and updated by CheckPin.
            sb.AppendLine("var strPin='';");
            // Same content as InitSignParam. The C# \\\" produces \" inside the JavaScript string,
            // and each trailing \\ produces a backslash before '<', which JavaScript reads as a
            // plain '<'.
            sb.AppendLine("var InitParam = \"<?xml version=\\\"1.0\\\" encoding=\\\"utf-8\\\"?>\\" +
                "<authinfo><liblist>\\" +
                "<lib type=\\\"SKF\\\" version=\\\"1.1\\\" dllname=\\\"U0tGQVBJLmRsbA==\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib>\\" +
                "</liblist></authinfo>\";");

            // Holds the same two library entries as EncParam, but in the opposite order.
            sb.AppendLine("var InitParam2 = \"<?xml version=\\\"1.0\\\" encoding=\\\"utf-8\\\"?>\\" +
                "<authinfo><liblist>\\" +
                "<lib type=\\\"SKF\\\" version=\\\"1.1\\\" dllname=\\\"U2h1dHRsZUNzcDExXzMwMDBHTS5kbGw=\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib>\\" +
                "<lib type=\\\"SKF\\\" version=\\\"1.1\\\" dllname=\\\"U0tGQVBJMjAwNTIuZGxs\\\" ><algid val=\\\"SHA1\\\" sm2_hashalg=\\\"sm3\\\"/></lib>\\" +
                "</liblist></authinfo>\";");

            // Calls Initialize a second time when the first call returns null. It returns true
            // when SetCert is falsy, and an exception is reported as a browser or driver problem.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var initJit = $$('JITDSignOcx').Initialize(InitParam);" +
                                             "if(initJit==null)$$('JITDSignOcx').Initialize(InitParam);" +//慢加载
                                             "$$('JITDSignOcx').SetCertChooseType(1);" +
                                             "if($$('JITDSignOcx').SetCert('SC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '')){return false;}else{return true;}}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            // Writes the serial number (code 2) into the element whose id is the literal text
            // "[PID]SN" as emitted here, or clears it when selection fails.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {" +
            "try{ var eng = $$('JITDSignOcx');" +
            "if(!eng.SetCert('SC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '')){ var rtnSN = eng.getCertInfo('SC', 2, '');$$('[PID]SN').value = rtnSN;return rtnSN;}else{ $$('[PID]SN').value ='';   return ''; }}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // Applies the same first-value extraction as GetCertUnitName to the subject, code 0.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {" +
            "try{ var eng = $$('JITDSignOcx');" +
            "if(!eng.SetCert('SC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '')){ var rtnDN = eng.getCertInfo('SC', 0, '').split(',')[0].split('=')[1];$$('[PID]CN').value = rtnDN;return rtnDN; }else{ $$('[PID]CN').value = '';  return ''; }}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.SignCert = function () {" +
            "try{var eng = $$('JITDSignOcx');" +
            "if(!eng.SetCert('SC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '')){ var rtn = eng.getCertInfo('SC', 8, '');$$('[PID]PublicKey').value=rtn;return rtn;}else{ $$('[PID]PublicKey').value= '';return '';}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            sb.AppendLine("EpCaObj.prototype.EncCert = function () {" +
            "try{ if(!$$('JITDSignOcx').SetCert('EC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '')){ var rtn = $$('JITDSignOcx').getCertInfo('EC', 8, '');$$('[PID]EPublicKey').value=rtn; return rtn ;}else{ $$('[PID]EPublicKey').value=''; return '';}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // Reads the device number from the pExt object, the same WebGetKeySn call that
            // GetDeviceNum makes on the server side.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {" +
            "try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            // Always stores and returns an empty string.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {" +
            "try{ var rtn ='';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            // Calls ReadSignature once more when the first result is empty or shorter than 20
            // characters; the second result is used whatever it is.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {" +
            "try{var rtn = '';rtn = $$('KG_HADR_FACE').ReadSignature();if(rtn==''||rtn.length<20)rtn = $$('KG_HADR_FACE').ReadSignature(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");

            // Calls getCertInfo without SetCert, so it reads from whichever certificate the
            // component selected last.
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {" +
            "try{var eng = $$('JITDSignOcx'); var rtn = eng.getCertInfo('SC', 6, '');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Shows the PIN dialog only while strPin is empty, and stores its return value in
            // strPin for later calls.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { $$('[PID]OrgData').value=OrgData; $$('JITDSignOcx').SetCertChooseType(1); var eng;" +
            "try{eng = $$('JITDSignOcx');eng.SetCert('SC','','','','CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', ''); var url='" + pwdUrl + "'; if(strPin==''){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} eng.SetPinCode(strPin); var rtns = eng.DetachSignStr('', OrgData);$$('[PID]DS').value=rtns; return rtns;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // The SingCerInfo argument is ignored; the function returns true only when
            // verification returns '0'.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
            "try{ return $$('JITDSignOcx').VerifyDetachedSignStr(SinInfo,OrgData) == '0';}catch(ex){ThrowEx('数据验签出现异常!');}}");

            // Initialize and SetCertChooseType run outside the try, so their exceptions are not
            // reported by ThrowEx. Finalize is called after encrypting.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { $$('JITDSignOcx').Initialize(InitParam2); $$('JITDSignOcx').SetCertChooseType(1); " +
                "var eng;" +
                "try{ eng = $$('JITDSignOcx');eng.SetCert('EC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', ''); var rtn = eng.EncryptEnvelopStr('',OrgData); eng.Finalize(); return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            // A non-zero DecryptEnvelop result is thrown as an Error and caught by the same catch,
            // which reports it through ThrowEx.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData){" +
                "try{ $$('JITDSignOcx').Initialize(InitParam2); $$('JITDSignOcx').SetCertChooseType(1);$$('JITDSignOcx').SetCert('EC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '');  var url='" + pwdUrl + "'; if(strPin==''){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} $$('JITDSignOcx').SetPinCode(strPin); var rtn=$$('JITDSignOcx').DecryptEnvelop(JiaMiData); if(rtn==0){return $$('JITDSignOcx').getData();}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.deSCription)}}");

            // Takes the PIN as a parameter and neither reads nor updates strPin.
            sb.AppendLine("EpCaObj.prototype.Decrypt1 = function(JiaMiData,pwd){" +
                      "try{ $$('JITDSignOcx').Initialize(InitParam2); $$('JITDSignOcx').SetCertChooseType(1);$$('JITDSignOcx').SetCert('EC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', ''); $$('JITDSignOcx').SetPinCode(pwd); var rtn=$$('JITDSignOcx').DecryptEnvelop(JiaMiData); if(rtn==0){return $$('JITDSignOcx').getData();}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.deSCription)}}");

            // Returns the issuer (code 1) when SetCert is falsy, and "" otherwise.
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {" +
            "try{ var eng = $$('JITDSignOcx');if(!eng.SetCert('SC', '', '', '', 'CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN', '')){return eng.getCertInfo('SC', 1, '');}else {return '';}}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Tests a PIN by signing a fixed short string. An empty signature returns 0 when pwd
            // was given; with no pwd it clears strPin and returns 2. A non-empty signature caches
            // pwd in strPin and returns 1.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {" +
                "try{ $$('JITDSignOcx').Initialize(InitParam); $$('JITDSignOcx').SetCertChooseType(1); var eng=$$('JITDSignOcx');eng.SetCert('SC','','','','CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN',''); eng.SetPinCode(pwd); var rtn = eng.DetachSignStr('', 'MQ=='); if(rtn=='') { if(pwd) return 0;else{strPin='';  return 2;}} else{ strPin = pwd; return 1;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return sb;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The ids JITDSignOcx, KG_HADR_FACE and pExt are the names that the EpClientJS
            // functions look up with $$. The first CLSID is the same one CAInit creates.
            sb.AppendLine("<object classid='clsid:B0EF56AD-D711-412D-BE74-A751595F3633' width='0' height='0' id='JITDSignOcx' ></object>");
            sb.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return sb;
        }
        /// <summary>
        /// Returns an empty name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Constant reported to the framework.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// Returns an empty builder; this implementation adds no script here.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        #endregion
        /// <summary>
        /// 校验密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Hosts the control on a new, never-shown Form between BeginInit and EndInit, so
                // the ActiveX control is created before CheckUserPin is called on it.
                AxIWEBOALib.AxDocEdit doc = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form frm = new Form();
                ((System.ComponentModel.ISupportInitialize)(doc)).BeginInit();
                frm.Controls.Add(doc);
                ((System.ComponentModel.ISupportInitialize)(doc)).EndInit();
                // Only a control result of 1 returns 1; any other result gives 0, and an exception
                // gives 2.
                if (doc.CheckUserPin(6, strPwd, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Declared outside the try so that the finally block can dispose it on both the
            // success and the failure path.
            AxiSignaturePortalLib.AxiSignaturePortal axpExt = null;
            try
            {
                axpExt = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(axpExt)).BeginInit();
                System.Windows.Forms.Form frm = new Form();
                frm.Controls.Add(axpExt);
                ((System.ComponentModel.ISupportInitialize)(axpExt)).EndInit();
                // WebShowInternalMsg(false) is called before the device number is read.
                axpExt.WebShowInternalMsg(false);
                return axpExt.WebGetKeySn();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JXNCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "JXNCA错误堆栈为：" + ex.StackTrace);
                // Logs and rethrows; GetPinFromUser catches the exception and returns "".
                throw ex;
            }
            finally
            {
                if (axpExt != null)
                {
                    axpExt.Dispose();
                }
            }
        }
        /// <summary>
        /// 检测证书是否可用
        /// </summary>
        public override string CheckCert()
        {


            try
            {
                // Creates the component when it is missing, so this check works even if CAInit was
                // never called.
                if (JITDSignOcx == null)
                {
                    Guid JITDSignOcxGuid = new Guid("B0EF56AD-D711-412D-BE74-A751595F3633");
                    Type JITDSignOcxType = Type.GetTypeFromCLSID(JITDSignOcxGuid);
                    JITDSignOcx = Activator.CreateInstance(JITDSignOcxType);

                }
                // Re-initializes with the signing parameter before selecting the certificate, as
                // CertInit does.
                JITDSignOcx.GetType().InvokeMember("Initialize", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { InitSignParam });
                JITDSignOcx.GetType().InvokeMember("SetCertChooseType", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { 1 });
                bool SetCertRetVal = Convert.ToBoolean(JITDSignOcx.GetType().InvokeMember("SetCert", BindingFlags.InvokeMethod, null, JITDSignOcx, new object[] { "SC", "", "", "", "CN=JXCA, OU=JiangXi Certificate Authority, O=JiangXi Information Center, L=NanChang, S=JiangXi, C=CN|CN=JXCA, OU=JiangXi ROOT CA SM2, O=JXCA, L=NanChang, S=JiangXi, C=CN", "" }));

                if (!SetCertRetVal)
                {
                    string HeBin = JITDSignOcx.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, JITDSignOcx,
                           new object[] { "SC", 0/*使用者*/, "" }).ToString();
                    // Returns "1" only when the subject contains either of the two literal
                    // substrings; any other subject gives "0".
                    if (HeBin.Contains("OU=GGZY") || HeBin.Contains("GTZY!FR"))
                    {
                        return "1";
                    }
                    else
                        return "0";
                }
                // Selection failure, a non-matching subject and any exception all return "0", so a
                // caller cannot tell them apart.
                return "0";
            }
            catch (Exception)
            {
                return "0";
            }
        }
        /// <summary>
        /// 获取单点登录的CA证书类型，1签名证书，2加密证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Always reports 1, which the summary describes as the signing certificate.
            return 1;
        }


    }
}
