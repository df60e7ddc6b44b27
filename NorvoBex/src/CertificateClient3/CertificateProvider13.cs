/*
 * Implements certificate provider type 13 by driving COM objects through late-bound reflection.
 * CAInit creates six objects from fixed CLSIDs, and every other operation assumes it has already
 * run. Certificate lookup runs in two stages: GetUserCert reads a certificate from a search chain
 * over store "My" into m_b64Cert, then GetUserCertEnc uses it as the key to find the matching
 * entry in "MyAdmin". That entry is cached in m_UserCert and reused by the serial-number, subject,
 * export and signing methods. Envelope encryption uses typed CAPICOM calls, taking the recipient
 * from a PEM file or a selection dialog, while decryption returns to the late-bound objects and a
 * separate "MyAdmin" search.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;

namespace CertificateClient3
{
    /// <summary>
    /// CA
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Store object created in CAInit. Each lookup reopens it on "My" or "MyAdmin" before
        /// reading Certificates, so it holds whichever store was opened last.
        /// </summary>
        private Object m_Cert;
        /// <summary>
        /// Certificate value read by GetUserCert from the "My" chain. GetUserCertEnc fills it once
        /// and passes it as the Find argument for "MyAdmin". CAClose does not reset it.
        /// </summary>
        private Object m_b64Cert;

        /// <summary>
        /// Shared signer. SignData and DataVerify both set its Content before acting, so each call
        /// replaces the data left by the previous one.
        /// </summary>
        private Object m_oSignDataCode;

        /// <summary>
        /// Passed to Sign in SignData, which attaches the user certificate and a timestamp entry to
        /// it on every call.
        /// </summary>
        private Object m_EvlSign;
        /// <summary>
        /// Cached user certificate from "MyAdmin". Once non-null, GetCertSN, GetCertUnitName,
        /// GetCertConext and SignData reuse it without another lookup, and CAClose leaves it set.
        /// </summary>
        private Object m_UserCert;
        /// <summary>
        /// Timestamp object that SignData configures and adds to m_EvlSign's ExtensionTimestamp
        /// collection.
        /// </summary>
        private Object m_Stamp;
        private Object m_EncryptedData;
        /// <summary>
        /// Used by GetDecryptSK, which adds a certificate to its Certificate collection on every
        /// call.
        /// </summary>
        private Object m_DecryptedData;
        /// <summary>
        /// Decryption-side certificate, looked up again on every GetCertEncrypt or GetDecryptSK
        /// call rather than cached.
        /// </summary>
        private Object m_GetEncCert;
        //得到加密的证书
        private String[] msCAProgID;
        //证书ProgId串

        public CertificateProvider13()
        {
            // Two ProgIDs from the string table. GetProgID hands out this same array instance.
            msCAProgID = new String[] { StringTable.StringTable.GetString2(277736), StringTable.StringTable.GetString2(501482) };
        }

        /// <summary>
        /// 返回UKey类型
        /// </summary>
        /// <returns>返回类型</returns>
        public override int CAType()
        {
            return 13;
        }
        /// <summary>
        /// 返回UKey驱动的ProgID串
        /// </summary>
        /// <returns>返回驱动的ProgID串</returns>
        public override String[] GetProgID()
        {
            // Returns the array itself, so a caller that changes an element changes what later
            // calls see.
            return msCAProgID;
        }
        /// <summary>
        /// 初始化（请在CAI_Number.SetPIN之后调用）
        /// </summary>
        /// <param name="iDevicePara">初始化参数</param>
        /// <returns>1=成功 其他=失败</returns>
        public override int CAInit(int iDevicePara)
        {
            // A failed CLSID lookup or creation jumps to the catch. Objects created before the
            // failure stay assigned, yet the method returns 0.
            try
            {
             
                // Each GetTypeFromCLSID plus Activator.CreateInstance pair yields one COM object
                // that is reused by later calls until CAClose.
                Type t = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483548) /* "56F1AFCB-6D58-4829-A09E-52C6A06B8145" */));

                m_Cert = Activator.CreateInstance(t);

                Type t6 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483624) /* "96E82535-C8A8-4A49-8E05-6FBA8AD99B85" */));
                m_oSignDataCode = Activator.CreateInstance(t6);

                Type t1 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483700) /* "038D6F4C-A742-439f-BB99-7851DA81205B" */));
                //扩展能力类
                m_EvlSign = Activator.CreateInstance(t1);

                Type t2 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483776) /* "DA3B1255-47DF-40d6-9609-C3EAEDE43C2E" */));
                m_Stamp = Activator.CreateInstance(t2);

                Type t3 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483852) /* "58C94B4C-85D6-4c6c-B527-59C45285FD23" */));
                m_DecryptedData = Activator.CreateInstance(t3);

                Type t4 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483928) /* "C9A2C457-DB15-45e7-AFFE-22815BD78E4A" */));
                m_EncryptedData = Activator.CreateInstance(t4);

                return 1;
            }
            catch (Exception e)
            {

                // The exception message and stack trace go to ShowLog, and nothing is rethrown.
                ShowLog(StringTable.StringTable.GetString2(525142) /* "" */ +e.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ + e.StackTrace    );
                return 0;
            }

        }

        public override void CAClose()
        {

            // Drops the COM references. m_b64Cert, m_UserCert and m_GetEncCert are not cleared,
            // and later calls that reach a nulled object throw inside, which most methods catch
            // and turn into an empty result until CAInit runs again.
            m_Cert = null;
            m_oSignDataCode = null;
            m_EvlSign = null;
            m_Stamp = null;
            m_EncryptedData = null;
            m_DecryptedData = null;
        }

        /// <summary>
        /// Does no work and returns 1 whatever its arguments are.
        /// </summary>
        public override int CertInit(int iPara, string sPara1, string sPara2)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(525194) /* "" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ +  ex.StackTrace);
                return 0;
            }
            
        }
        #region 获取证书属性（返回证书对象）
        /// <summary>
        /// 获取证书属性
        /// </summary>
        private Object GetUserCert()
        {
            try
            {
                // Opens store "My" with the shown arguments. A failure is only logged, so the Find
                // chain below still runs against whatever m_Cert currently holds.
                m_Cert.GetType().InvokeMember(StringTable.StringTable.GetString2(484084) /* "Open" */, System.Reflection.BindingFlags.InvokeMethod, null, m_Cert, new object[] { 2, StringTable.StringTable.GetString2(68924) /* "My" */, 0 });

            }
            catch (Exception)
            {
                ShowLog(StringTable.StringTable.GetString2(484096) /* "打开内存证书库失败！" */ );
            }

            Object aCs = m_Cert.GetType().InvokeMember(StringTable.StringTable.GetString2(484150) /* "Certificates" */, System.Reflection.BindingFlags.GetProperty, null, m_Cert, null);

            // Four chained Find calls each filter the previous result, using numeric criteria and
            // finally the string "01". An empty set at any stage only surfaces when Item(1) is
            // read.
            Object aMs = aCs.GetType().InvokeMember(StringTable.StringTable.GetString2(484178) /* "Find" */, System.Reflection.BindingFlags.InvokeMethod, null, aCs, new object[] { 12, 128 });

            Object aDs = aMs.GetType().InvokeMember(StringTable.StringTable.GetString2(484178) /* "Find" */, System.Reflection.BindingFlags.InvokeMethod, null, aMs, new object[] { 9 });

            Object aFs = aDs.GetType().InvokeMember(StringTable.StringTable.GetString2(484178) /* "Find" */, System.Reflection.BindingFlags.InvokeMethod, null, aDs, new object[] { 6, 6 });

            Object aEs = aFs.GetType().InvokeMember(StringTable.StringTable.GetString2(484178) /* "Find" */, System.Reflection.BindingFlags.InvokeMethod, null, aFs, new object[] { 2, StringTable.StringTable.GetString2(484190) /* "01" */ });


            // Item with index 1 picks the first match, the same 1-based choice SelectEncryptCert
            // makes with [1]. None of these calls sit inside a try, so exceptions reach the
            // callers, which catch them.
            Object bCs = aEs.GetType().InvokeMember(StringTable.StringTable.GetString2(385824) /* "Item" */, System.Reflection.BindingFlags.GetProperty, null, aEs, new object[] { 1 });
          
       

            // Stores the value in the field as well as returning it, so GetUserCertEnc skips this
            // lookup next time.
            m_b64Cert = bCs.GetType().InvokeMember(StringTable.StringTable.GetString2(484212) /* "Certificate" */, System.Reflection.BindingFlags.GetProperty, null, bCs, null);//证书对象
       
            return m_b64Cert;
        }
        /// <summary>
        /// 根据证书哈希在MyAdmin库中获取证书
        /// </summary>
        private Object GetUserCertEnc()
        {
            // The "My" lookup runs only while m_b64Cert is null. After that, its value keys every
            // "MyAdmin" search.
            if (m_b64Cert == null)
            {
                m_b64Cert = GetUserCert();
            }
            try
            {
                // Reopening m_Cert on "MyAdmin" replaces the "My" store opened by GetUserCert.
                // Unlike there, an open failure returns null, which the callers check.
                m_Cert.GetType().InvokeMember(StringTable.StringTable.GetString2(484084) /* "Open" */, System.Reflection.BindingFlags.InvokeMethod, null, m_Cert, new object[] { 2, StringTable.StringTable.GetString2(484236) /* "MyAdmin" */, 0 });
            }
            catch (Exception)
            {
                ShowLog(StringTable.StringTable.GetString2(484244) /* "打开内存证书库失败！" */ );
                return null;
            }

            Object aCs = m_Cert.GetType().InvokeMember(StringTable.StringTable.GetString2(484150) /* "Certificates" */, System.Reflection.BindingFlags.GetProperty, null, m_Cert, null);

            // Find with 0 and the "My" certificate selects the matching "MyAdmin" entry, and
            // Item(1) takes the first one.
            Object bCs = aCs.GetType().InvokeMember(StringTable.StringTable.GetString2(484178) /* "Find" */, System.Reflection.BindingFlags.InvokeMethod, null, aCs, new object[] { 0, m_b64Cert });

            // Caches as a side effect, so callers that assign the return value to m_UserCert store
            // the same object again.
            m_UserCert = bCs.GetType().InvokeMember(StringTable.StringTable.GetString2(385824) /* "Item" */, System.Reflection.BindingFlags.GetProperty, null, bCs, new object[] { 1 });
            return m_UserCert;
        }
        /// <summary>
        /// 获取解密证书属性
        /// </summary>
        private Object GetUserCertDeEnc()
        {
            try
            {
                // Opens the same store as GetUserCertEnc, but this path does not consult
                // m_b64Cert. It searches "MyAdmin" directly with its own chain.
                m_Cert.GetType().InvokeMember(StringTable.StringTable.GetString2(484084) /* "Open" */, System.Reflection.BindingFlags.InvokeMethod, null, m_Cert, new object[] { 2, StringTable.StringTable.GetString2(484236) /* "MyAdmin" */, 0 });
            }
            catch (Exception)
            {
                ShowLog(StringTable.StringTable.GetString2(484244) /* "打开内存证书库失败！" */ );
                return null;
            }

            Object aCs = m_Cert.GetType().InvokeMember(StringTable.StringTable.GetString2(484150) /* "Certificates" */, System.Reflection.BindingFlags.GetProperty, null, m_Cert, null);

            // The chain matches GetUserCert's steps except for the second argument of this first
            // Find: 16 here, 128 there.
            Object aMs = aCs.GetType().InvokeMember(StringTable.StringTable.GetString2(484178) /* "Find" */, System.Reflection.BindingFlags.InvokeMethod, null, aCs, new object[] { 12, 16 });

            Object aDs = aMs.GetType().InvokeMember(StringTable.StringTable.GetString2(484178) /* "Find" */, System.Reflection.BindingFlags.InvokeMethod, null, aMs, new object[] { 9 });

            Object aFs = aDs.GetType().InvokeMember(StringTable.StringTable.GetString2(484178) /* "Find" */, System.Reflection.BindingFlags.InvokeMethod, null, aDs, new object[] { 6, 6 });
            Object aEs = aFs.GetType().InvokeMember(StringTable.StringTable.GetString2(484178) /* "Find" */, System.Reflection.BindingFlags.InvokeMethod, null, aFs, new object[] { 2, StringTable.StringTable.GetString2(484190) /* "01" */ });
            Object dCs = aEs.GetType().InvokeMember(StringTable.StringTable.GetString2(484292) /* "HasPrivateKey" */, System.Reflection.BindingFlags.InvokeMethod, null, aEs, new object[] { });

            return dCs.GetType().InvokeMember(StringTable.StringTable.GetString2(385824) /* "Item" */, System.Reflection.BindingFlags.GetProperty, null, dCs, new object[] { 1 });

        }
        #endregion
        #region 获取单个证书属性
        #region 获取证书序列号
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        public override String GetCertSN()
        {
            try
            {
                // Lazy lookup: only a call that finds m_UserCert null goes to the stores, and a
                // null lookup result yields an empty string.
                if (m_UserCert == null)
                {
                    m_UserCert = GetUserCertEnc();
                    if (m_UserCert == null)
                    {
                        return "";
                    }
                }

                // ToString on the returned property value gives the serial number text. Any
                // exception, including one from deep in GetUserCert's Find chain, ends in the
                // catch with an empty string.
                return m_UserCert.GetType().InvokeMember(StringTable.StringTable.GetString2(81956) /* "SerialNumber" */, System.Reflection.BindingFlags.GetProperty, null, m_UserCert, null).ToString();


            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(525222) /* "获取证书序列号失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ +  ex.StackTrace);
                return "";
            }
        }
        #endregion  
        #region 证书使用者
        /// <summary>
        /// 证书使用者
        /// </summary>
        public override String GetCertUnitName()
        {
            try
            {
                if (m_UserCert == null)
                {
                    m_UserCert = GetUserCertEnc();
                    if (m_UserCert == null)
                    {
                        return "";
                    }
                }
                // GetName is invoked with the single argument 0, and its result's text is returned
                // as the subject.
                return m_UserCert.GetType().InvokeMember(StringTable.StringTable.GetString2(484340) /* "GetName" */, System.Reflection.BindingFlags.InvokeMethod, null, m_UserCert, new object[] { 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(525254) /* "获取证书使用者失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ + ex.StackTrace);
                return "";
            }
        }
        #endregion
        #region 获取证书的有效期截止日期
        /// <summary>
        /// 获取证书的有效期截止日期
        /// </summary>
        public override String GetCertValidDate()
        {
            try
            {
                // Unlike the other getters, this one always repeats the "MyAdmin" lookup instead
                // of reading m_UserCert, although GetUserCertEnc refreshes that cache as a side
                // effect. A null result makes the next line throw, and the catch returns an empty
                // string.
                Object aCs = GetUserCertEnc();
               
                return aCs.GetType().InvokeMember(StringTable.StringTable.GetString2(484392) /* "ValidToDate" */, System.Reflection.BindingFlags.GetProperty, null, aCs, null).ToString();


            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(525288) /* "获取证书有效期失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ + ex.StackTrace);
                return "";
            }
        }
        #endregion
        #region 获取证书的编码
        /// <summary>
        /// 获取证书的编码
        /// </summary>
        public override String GetCertDN(String sField)
        {
            try
            {
                // Returns one fixed string-table entry. sField is not read, so every field request
                // gets the same value.
                return StringTable.StringTable.GetString2(484454);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(525324) /* "获取证书唯一标识符失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ + ex.StackTrace);
                return "";
            }
        }
        #endregion
        #region 获取证书编码
        /// <summary>
        /// 获取证书编码
        /// </summary>
        public override String GetCertConext()
        {
            try
            {
                if (m_UserCert == null)
                {
                    m_UserCert = GetUserCertEnc();
                    if (m_UserCert == null)
                    {
                        return "";
                    }
                }
                Object nCs = m_UserCert;

                // Export with argument 0 produces the certificate text returned to the caller.
                return nCs.GetType().InvokeMember(StringTable.StringTable.GetString2(484656) /* "Export" */, System.Reflection.BindingFlags.InvokeMethod, null, nCs, new object[] { 0 }).ToString();


            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(525360) /* "获取证书编码失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ + ex.StackTrace);
                return "";
            }
        }
        #endregion
        #endregion
        #region 签名数据
        /// <summary>
        /// 签名数据
        /// </summary>
        public override string SignData(string dataIn, short Signtype)
        {
            try
            {
                // Content is set before the certificate lookup, so a failed lookup still leaves
                // this data on the shared signer.
                m_oSignDataCode.GetType().InvokeMember(StringTable.StringTable.GetString2(484710) /* "Content" */, System.Reflection.BindingFlags.SetProperty, null, m_oSignDataCode, new object[] { dataIn });

                if (m_UserCert == null)
                {
                    m_UserCert = GetUserCertEnc();
                    if (m_UserCert == null)
                    {
                        return "";
                    }
                }

                // Attaches the cached user certificate to m_EvlSign, which Sign receives below.
                m_EvlSign.GetType().InvokeMember(StringTable.StringTable.GetString2(386306) /* "Certificate" */, System.Reflection.BindingFlags.SetProperty, null, m_EvlSign, new object[] { m_UserCert });

                m_Stamp.GetType().InvokeMember(StringTable.StringTable.GetString2(484728) /* "iSet" */, System.Reflection.BindingFlags.SetProperty, null, m_Stamp, new object[] { 0 });
                // DateTime.Now.Date drops the time of day. A call at 15:42 stamps midnight of that
                // day, so every call on the same local day sets the same value.
                m_Stamp.GetType().InvokeMember(StringTable.StringTable.GetString2(484740) /* "dStampTime" */, System.Reflection.BindingFlags.SetProperty, null, m_Stamp, new object[] { DateTime.Now.Date });


                Object dDs = m_EvlSign.GetType().InvokeMember(StringTable.StringTable.GetString2(484754) /* "ExtensionTimestamp" */, System.Reflection.BindingFlags.GetProperty, null, m_EvlSign, null);
                // The same m_Stamp instance is added on every call, to a collection owned by
                // m_EvlSign, which lives across calls.
                dDs.GetType().InvokeMember(StringTable.StringTable.GetString2(484804) /* "Add" */, System.Reflection.BindingFlags.InvokeMethod, null, dDs, new object[] { m_Stamp });

                // Sign receives m_EvlSign, false and 0, and the ToString of its result is returned
                // as the signature.
                return m_oSignDataCode.GetType().InvokeMember(StringTable.StringTable.GetString2(74092) /* "Sign" */, System.Reflection.BindingFlags.InvokeMethod, null, m_oSignDataCode, new object[] { m_EvlSign, false, 0 }).ToString();


            }
            catch (Exception ex)
            {
                // Logs the message, the stack trace and the input data, then returns an empty
                // string as the failure value.
                ShowLog(StringTable.StringTable.GetString2(525398) /* "签名失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ +  ex.StackTrace + StringTable.StringTable.GetString2(94638) /* "XX***原文：" */ + dataIn);
                return "";
            }
        }
        #endregion
        #region 验证数据
        /// <summary>
        /// 验证数据
        /// </summary>
        public override string DataVerify(string dataIn, string signText, string cert, short Verifytype, string originDataorHash, short hash, short isBase64Encode)
        {
            try
            {
                
                // Verification reuses the signer object, so the original data must be set as
                // Content before checking.
                m_oSignDataCode.GetType().InvokeMember(StringTable.StringTable.GetString2(484710) /* "Content" */, System.Reflection.BindingFlags.SetProperty, null, m_oSignDataCode, new object[] { dataIn });
                // Passes cert, false and 1. The outcome depends on whether this call throws:
                // returning normally leads straight to "1".
                m_oSignDataCode.GetType().InvokeMember(StringTable.StringTable.GetString2(386332) /* "VerifyExtensionSignature" */, System.Reflection.BindingFlags.InvokeMethod, null, m_oSignDataCode, new object[] { cert, false, 1 });


                return StringTable.StringTable.GetString2(11324) /* "1" */;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(525420) /* "验证签名失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ +  ex.StackTrace + StringTable.StringTable.GetString2(94760) /* "，验签原文：" */ + dataIn + StringTable.StringTable.GetString2(94774) /* "，验签结果：" */ + signText + StringTable.StringTable.GetString2(94796) /* "，证书信息：" */ + cert);
                // Any exception logs the inputs, signature text and certificate, then returns "0".
                return StringTable.StringTable.GetString2(69826) /* "0" */;
            }
        }
        /// <summary>
        /// 验证数据
        /// </summary>
        public override string DataVerifyOnServer(string dataIn, string signText, string cert)
        {
            // Always answers "0" without reading its arguments.
            return StringTable.StringTable.GetString2(69826) /* "0" */;
        }
        #endregion

        #region 获取加密数字信封的证书
        /// <summary>
        /// 获取加密数字信封的证书
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // Refreshes m_GetEncCert on each call. GetDecryptSK also overwrites it.
                m_GetEncCert = GetUserCertDeEnc();
                if (m_GetEncCert == null)
                {
                    return "";
                }
                Object nCs = m_GetEncCert;

                // Export with 0 gives the certificate text. An exception in the lookup or export
                // is logged and yields an empty string.
                return nCs.GetType().InvokeMember(StringTable.StringTable.GetString2(484656) /* "Export" */, System.Reflection.BindingFlags.InvokeMethod, null, nCs, new object[] { 0 }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(525442) /* "获取证书编码失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ + ex.StackTrace);
                return "";
            }
        }
        #endregion
        #region 加密数字信封
        /// <summary>
        /// 加密数字信封
        /// </summary>
        public override string GetEncryptSK(string req, string sPubkeyFile)
        {
            // An existing file path selects the file branch. A missing file, or an empty or null
            // path, falls to the selection branch, because File.Exists returns false for those.
            if (File.Exists(sPubkeyFile))
            {
                ShowLog(StringTable.StringTable.GetString2(525480) /* "========加密数字信封", 读取公钥文件 */ );
                // Removes the PEM header and footer, then every \n and \r, leaving only the base64
                // body. A file with the header, two base64 lines and the footer becomes one
                // unbroken base64 string.
                string FileContent = File.ReadAllText(sPubkeyFile).Replace(StringTable.StringTable.GetString2(82702) /* "-----BEGIN CERTIFICATE-----" */, "").Replace(StringTable.StringTable.GetString2(82760) /* "-----END CERTIFICATE-----" */, "");
                FileContent = FileContent.Replace(StringTable.StringTable.GetString2(80340) /* "\n" */, "");
                FileContent = FileContent.Replace(StringTable.StringTable.GetString2(80346) /* "\r" */, "");
                try
                {
                    CAPICOM.ICertificate2 certEncrypt = null;
                    // ImportCertificate returns null for empty or unparseable text, and that null
                    // is still handed to EncryptEnvelope. Any exception raised there is caught
                    // just below.
                    certEncrypt = ImportCertificate(FileContent);
                    return EncryptEnvelope(req, certEncrypt);
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(525508) /* "加密数字信封失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(525538) /* "========加密数字信封" */  );
                try
                {
                    // An empty request skips certificate selection and logs a configuration
                    // message instead.
                    if (req != "")
                    {
                        CAPICOM.ICertificate2 ecert = null;
                        // Picks the recipient from the user's store by data-encipherment key
                        // usage. A null from SelectEncryptCert is passed on to EncryptEnvelope as
                        // is.
                        ecert = SelectEncryptCert(CAPICOM.CAPICOM_KEY_USAGE.CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE);
                        return EncryptEnvelope(req, ecert);
                    }
                    ShowLog(StringTable.StringTable.GetString2(485040) /* "需单位后台配置证书路径！" */ );
                    return "";
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(525566) /* "加密数字信封失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ + ex.StackTrace);
                    return "";
                }
            }
        }
        #endregion
        #region 选择证书
        /// <summary>
        /// 选择加密证书
        /// </summary>
        /// <param name="strKeyUsage"></param>
        /// <returns></returns>
        private CAPICOM.ICertificate2 SelectEncryptCert(CAPICOM.CAPICOM_KEY_USAGE strKeyUsage)
        {
            CAPICOM.ICertificate2 Cert = null;

            try
            {
                CAPICOM.Store oStore = new CAPICOM.Store();
                // Opens the current user's "My" store read-only through typed CAPICOM calls,
                // separate from the late-bound m_Cert.
                oStore.Open(CAPICOM.CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE, StringTable.StringTable.GetString2(485168) /* "My" */, CAPICOM.CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_READ_ONLY);

                // Filters by the requested key usage, by validity at the current time and by
                // issuer name "01", each Find with true as its third argument. Select then shows a
                // dialog over what remains, and [1] takes the first certificate of its result. If
                // that result is empty, indexing throws and the catch returns null.
                Cert = (CAPICOM.ICertificate2)(((CAPICOM.ICertificates2)((CAPICOM.ICertificates2)((CAPICOM.ICertificates2)((CAPICOM.ICertificates2)oStore.Certificates).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_KEY_USAGE, strKeyUsage, true)).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_TIME_VALID, DateTime.Now, true)).Find(CAPICOM.CAPICOM_CERTIFICATE_FIND_TYPE.CAPICOM_CERTIFICATE_FIND_ISSUER_NAME, StringTable.StringTable.GetString2(484190) /* "01" */, true)).Select(StringTable.StringTable.GetString2(485176) /* "Alvorio" */, StringTable.StringTable.GetString2(485194) /* "提交证书" */, true))[1];
            }
            catch (Exception)
            {
                // Logs an installation hint and returns null, so every failure of the chain looks
                // the same to callers.
                ShowLog(StringTable.StringTable.GetString2(485216) /* "需提前安装C-监管端安全认证子系统证书（在APP\\SecurityCert目录）！" */ );
                return null;
            }
            
            return Cert;
        }
        /// <summary>
        /// 根据公钥文件创建证书
        /// </summary>
        public CAPICOM.ICertificate2 ImportCertificate(string FileContent)
        {
            // The certificate object is created even when FileContent is empty and null is
            // returned.
            CAPICOM.ICertificate2 cert = new CAPICOM.CertificateClass();

            // Only the exact empty string is rejected here. A null argument is not equal to "", so
            // it goes on to the try below like any other input.
            if (FileContent == "")
            {
                return null;
            }

            try
            {

                // Import parses the base64 body prepared by GetEncryptSK. Any exception is turned
                // into a null return without logging.
                cert.Import(FileContent);

            }
            catch (Exception)
            {
                return null;

            }


            return cert;

        }
        /// <summary>
        /// 加密数字信封
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cert"></param>
        /// <returns></returns>
        private string EncryptEnvelope(string data, CAPICOM.ICertificate2 cert)
        {
            // A fresh envelope is built per call, so recipients never carry over between
            // encryptions.
            CAPICOM.IEnvelopedData EnvelopedData = new CAPICOM.EnvelopedData();//明文

            EnvelopedData.Content = data;

            // Recipients.Add runs outside the try below, so its exceptions go to the caller; in
            // GetEncryptSK they are logged and give an empty string.
            EnvelopedData.Recipients.Add(cert);

            //加密证书编码
            String result = "";
            try
            {
                // Encrypt returns the envelope as a base64 string. Only a failure in this step
                // gets the public-key message.
                result = EnvelopedData.Encrypt(CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
            }
            catch (Exception)
            {
                ShowLog(StringTable.StringTable.GetString2(485332) /* "加密数字信封失败，请检查加密公钥是否合法！" */ );
                return "";
            }
            return result;
        }
        #endregion
        #region 解密数字信封
        /// <summary>
        /// 解密数字信封
        /// </summary>
        public override string GetDecryptSK(string strValidType)
        {
            // An empty input is rejected with a log entry. A null input is not equal to "", so it
            // takes the decrypt path.
            if (strValidType != "")
            {
                // This lookup and the Add below sit outside the try, so their exceptions reach the
                // caller instead of being logged here.
                m_GetEncCert = GetUserCertDeEnc();
                if (m_GetEncCert == null)
                {
                    return "";
                }
                else
                {
                    // Reads the Certificate collection of the shared decryption object and adds
                    // the found certificate to it.
                    Object cCs = m_DecryptedData.GetType().InvokeMember(StringTable.StringTable.GetString2(485096) /* "Certificate" */, System.Reflection.BindingFlags.GetProperty, null, m_DecryptedData, null);
                    cCs.GetType().InvokeMember(StringTable.StringTable.GetString2(484804) /* "Add" */, System.Reflection.BindingFlags.InvokeMethod, null, cCs, new object[] { m_GetEncCert });
                }

                try
                {
                    
                    // Content is invoked as a method with the envelope string, and the plaintext
                    // is then read back through the Content property.
                    m_DecryptedData.GetType().InvokeMember(StringTable.StringTable.GetString2(371292) /* "Content" */, System.Reflection.BindingFlags.InvokeMethod, null, m_DecryptedData, new object[] { strValidType });

                    return m_DecryptedData.GetType().InvokeMember(StringTable.StringTable.GetString2(484710) /* "Content" */, System.Reflection.BindingFlags.GetProperty, null, m_DecryptedData, null).ToString();
                }
                catch (Exception ex)
                {
                    // Failures go through WriteLog at error level rather than ShowLog, and the
                    // result is an empty string.
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(525596) /* "解密数字信封失败！" */ + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(525170) /* "" */ + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(485120) /* "解密数字信封加密字符串为空！" */ );
                return "";
            }
        }
        #endregion

        /// <summary>
        /// 得到offices 的javascript 对象名称
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder.
            return new StringBuilder();
        }
        /// <summary>
        /// 得到chromium offices 的javascript 对象名称
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Emits script lines in order. Each string-table entry is one line of JavaScript,
            // including its indentation.
            StringBuilder sb = new StringBuilder();
           
            // On Chrome or Firefox, the certificate is requested from a plugin object through a
            // callback.
            sb.AppendLine(StringTable.StringTable.GetString2(485354) /* "        if (BrowseInfo.isChrome() == true || BrowseInfo.isFireFox() == true) {" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(486796) /* "            var eu = $id(\"EpSignatureApp\").CryptCert;" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(488118) /* "            console.log(strKey);" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(489146) /* "            eu.FindCert(strKey, function (code, strData) {" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(490512) /* "                console.log(strData);" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(525622) /* "                //binResult.value = strData;" */ );
            // The callback's data is evaluated into epoe only after a 10 ms delay, so epoe is not
            // yet set when the callback returns.
            sb.AppendLine(StringTable.StringTable.GetString2(525920) /* "                setTimeout(function () { epoe = eval(\"(\" + strData + \")\") }, 10);" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(491790) /* "            });" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(492266) /* "        }" */ );

            // Other browsers take the ActiveX path inside a deferred function with try/catch.
            // GetCert is called twice there, once into scert and once into binResult.value, which
            // is then evaluated into epoe.
            sb.AppendLine(StringTable.StringTable.GetString2(492718) /* "        setTimeout(function () {" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(459682) /* "            try{" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(526336) /* "                if(BrowseInfo.isChrome() == false && BrowseInfo.isFireFox() == false){" */ );

            sb.AppendLine(StringTable.StringTable.GetString2(495258) /* "                    scert = axActivex.GetCert(\"\");" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(495662) /* "                    binResult.value = axActivex.GetCert(\"\");" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(527560) /* "                    epoe = eval(\"(\" + binResult .value+ \")\");" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(496372));

            // The catch writes the error to the console and marks epoe as failed, with a message.
            sb.AppendLine(StringTable.StringTable.GetString2(497950) /* "            }catch(e){" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(498586) /* "                console.log(e);" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(499660) /* "                console.log(\"获取证书属性失败！\");" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(527904) /* "                epoe.result = false;" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(528272) /* "                epoe.message = \"获取证书属性失败！\";" */ );

            return sb;
        }
        /// <summary>
        /// 得到客户端Obj的html 片段
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
           
            // Emits only two lines: an else opener, then a closing brace.
            sb.AppendLine(StringTable.StringTable.GetString2(501060) /* "                }else{" */ );
            sb.AppendLine(StringTable.StringTable.GetString2(247480) /* "                }" */ );
            return sb;
        }

        public override string EpClientAxdName()
        {
            // Returns an empty name.
            return "";
        }
        /// <summary>
        /// 证书名称（按产品给的名字来）
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Returns a fixed string-table value.
            return StringTable.StringTable.GetString2(69820) /* "4" */;
        }
        /// <summary>
        /// 验证私钥口令
        /// </summary>
        /// <param name="pin">私钥密码</param>
        /// <returns>1：成功 2：失败</returns>
        public override int CheckUserPin(string pin)
        {
            // Always returns 2, the documented failure code, without examining pin.
            return 2;
        }

        public override int GetCerType()
        {
            // Returns the fixed value 1.
            return 1;
        }
    }
}
