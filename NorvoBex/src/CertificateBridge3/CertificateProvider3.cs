/*
 * Wraps a COM certificate component, created from a fixed CLSID, behind the overrides of the
 * shared CA base class, and reaches every COM member late-bound through InvokeMember. CAInit
 * stores the instance in m_Cert and CAClose drops it; most other members use m_Cert without
 * checking it first, so CAInit must succeed before them, and only DataVerifyOnServer creates the
 * instance itself when it is missing. The certificate readers first call CertGetTargetCert with a
 * fixed argument set and check the GetErrorCode property. They then pull a value with
 * CertGetTargetValue, and some also read one field with CertGetEntityInfo. SignData and
 * GetDecryptSK share the cached m_UserPin: they ask for it through a dialog only while it is
 * empty, and clear it when the component reports an error, so the next call asks again. The
 * remaining members return constants or build HTML and JavaScript text for the client page.
 */
using System;
using System.Text;
using System.Web;
using System.Security;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using static NorvoBex.CABase;
using System.IO;
using System.Runtime.CompilerServices;
using CertSelectionForm = PinDialogs.PinDialog;
namespace CertificateBridge3
{
    /// <summary>
    ///本程序提供对“文件”方式存储的硬件设备权证进行操作的演示。
    /// </summary>
    [Obsolete]
    class CertificateProvider3 : NorvoBex.CommonCA
    {

        // 对象引用可以使用调用 System.Type.GetTypeFromCLSID(new Guid("2a1d6723-84b8-411a-9cac-00a248760ef0"))
        // 方法获得

        /// <summary>
        /// COM对象
        /// </summary>
        object m_Cert = null;

        /// <summary>
        /// 用户PIN码
        /// </summary>
        string m_UserPin = "";


        /// <summary>
        /// ProgID组。
        /// </summary>
        private string[] progidList = { "", "" };


        /// <summary>
        /// CA类型，静态库。
        /// </summary>
        /// <returns>返回CA类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code returned on every call; nothing in this class reads it back or
            // varies it.
            return 50;
        }



        /// <summary>
        ///获取ProgID动态链接库组。
        /// </summary>
        /// <returns>返回ProgID动态链接库组。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field itself rather than a copy, so a caller that writes into the array
            // changes what later calls return; both entries are empty strings.
            return progidList;
        }

        /// <summary>
        /// 权证可以检测不需要输入密码也可以获取证书信息可以返回1
        /// 若需要输入密码也可以获取证书信息返回2
        /// 若为逻辑加密权证，则需要判断检测权证时是否输入密码，不需要则此处返回1
        /// 若需要则返回2
        /// </summary>
        /// <param name="pin">pin码</param>
        /// <returns>返回2</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // The pin argument is ignored and 2 is returned for every input, so callers always
            // take the path where a password is supplied.
            return 2;
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns>返回1</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed value 1, independent of any device or COM state.
            return 1;
        }


        /// <summary>
        /// 初始化CA证书硬件设备，用户应自己完成初始化CA证书的接口函数
        /// </summary>
        /// <returns>成功返回 1 , 否则返回 0</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int nCertType)
        {
            // A failure in either the CLSID lookup or the activation lands in the catch and
            // becomes 0, so callers must check for 1 before using any method that touches m_Cert.
            try
            {

                // GetTypeFromCLSID does not throw for an unregistered CLSID by default; the
                // failure surfaces when CreateInstance runs on the next line and is handled by the
                // catch.
                Type certComType = Type.GetTypeFromCLSID(new Guid("2a1d6723-84b8-411a-9cac-00a248760ef0"));
                //创建COM对象
                m_Cert = Activator.CreateInstance(certComType);
                // A second successful CAInit replaces whatever instance m_Cert held before.
                return 1;
            }
            catch (Exception e)
            {

                WriteLog(LogLevel.ERROR, "CAInit()" + e.Message + Environment.NewLine + e.StackTrace);
                return 0;
            }


        }

        /// <summary>
        /// 关闭设备
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference, with no close call on the component. After this, every
            // method except DataVerifyOnServer meets a null m_Cert, and the resulting exception is
            // logged and turned into an empty or error result.
            m_Cert = null;
        }

        /// <summary>
        /// 初始化证书时，调用相应的函数。
        /// </summary>
        /// <param name="mSlotID">证书ID。</param>
        /// <param name="strPass">用户密码。</param>
        /// <param name="strUnitID">单位ID</param>
        /// <returns>成功返回1，失败返回0。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int mSlotID, string strPass, string strUnitID)
        {
            try
            {

                // No device work is done: all three arguments are ignored and 1 is returned, so
                // the catch cannot run.
                return 1;
            }
            catch (Exception x)
            {
                WriteLog(LogLevel.ERROR, "CertInit()" + x.Message + Environment.NewLine + x.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 得到加密证书的序列号
        /// </summary>
        /// <returns>成功返回字符串</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            string strCertSN;
            try
            {


                // Selects the target certificate with fixed arguments. The call's return value is
                // ignored, and success is read from the GetErrorCode property right after it, so
                // the two calls must stay in this order.
                m_Cert.GetType().InvokeMember("CertGetTargetCert", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 0x02, "", "", 0, 36, "GUOWEI", "" });

                object iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);

                // A nonzero code returns an empty string without logging, the same result an
                // exception gives, so callers cannot tell the two apart.
                if (Convert.ToInt32(iRet) != 0)
                    return "";

                Type certComType = m_Cert.GetType();
                // Reads a value using the same fixed selector pair passed in the selection call;
                // the result goes unchanged into CertGetEntityInfo below.
                object dnItems = certComType.InvokeMember("CertGetTargetValue", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 36, "GUOWEI", "" });

                certComType = m_Cert.GetType();
                // Field index 2 is the only thing that separates this result from GetCertUnitName
                // (17) and GetCertValidDate (12), which repeat the same three calls.
                object strSN = certComType.InvokeMember("CertGetEntityInfo", BindingFlags.InvokeMethod, null, m_Cert, new object[] { dnItems, 2 });

                // A null result from the COM call throws here, is logged, and yields an empty
                // string.
                strCertSN = strSN.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR, "GetCertSN()" + e.Message + Environment.NewLine + e.StackTrace);
                strCertSN = "";
            }
            return strCertSN;
        }

        /// <summary>
        /// 得到加密证书的申请单位名称
        /// </summary>
        /// <returns>返回申请单位名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            string strUnitName;
            try
            {


                // Repeats the selection and error check of GetCertSN, so each read selects the
                // certificate again instead of relying on state left by an earlier call.
                m_Cert.GetType().InvokeMember("CertGetTargetCert", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 0x02, "", "", 0, 36, "GUOWEI", "" });

                object iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);

                if (Convert.ToInt32(iRet) != 0)
                    return "";

                Type certComType = m_Cert.GetType();
                object dnItems = certComType.InvokeMember("CertGetTargetValue", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 36, "GUOWEI", "" });

                certComType = m_Cert.GetType();
                // Only the field index 17 differs from the sequence in GetCertSN.
                object unit = certComType.InvokeMember("CertGetEntityInfo", BindingFlags.InvokeMethod, null, m_Cert, new object[] { dnItems, 17 });

                strUnitName = unit.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR, "GetCertUnitName()" + e.Message + Environment.NewLine + e.StackTrace);
                strUnitName = "";
            }
            return strUnitName;
        }

        /// <summary>
        /// 得到加密证书的有效截止时间
        /// </summary>
        /// <returns>成功返回字符串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            string strValidDate;
            try
            {


                m_Cert.GetType().InvokeMember("CertGetTargetCert", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 0x02, "", "", 0, 36, "GUOWEI", "" });

                object iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);

                if (Convert.ToInt32(iRet) != 0)
                    return "";

                Type certComType = m_Cert.GetType();
                object dnItems = certComType.InvokeMember("CertGetTargetValue", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 36, "GUOWEI", "" });

                certComType = m_Cert.GetType();
                string date = certComType.InvokeMember("CertGetEntityInfo", BindingFlags.InvokeMethod, null, m_Cert, new object[] { dnItems, 12 }).ToString();

                // Keeps the first eight characters. A value shorter than eight makes Substring
                // throw, which the catch logs and turns into an empty string.
                date = date.Substring(0, 8);

                // Inserts dashes after the fourth and sixth characters; for example, a value
                // starting with 12345678 gives 1234-56-78.
                strValidDate = date.Substring(0, 4) + "-" + date.Substring(4, 2) + "-" + date.Substring(6, 2);
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR, "GetCertValidDate()" + e.Message + Environment.NewLine + e.StackTrace);
                strValidDate = "";
            }

            return strValidDate;
        }

        /// <summary>
        /// 得到加密证书的长度
        /// </summary>
        /// <param name="strCredID"></param>
        /// <returns>成功返回字符串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string strCredID)
        {
            try
            {
                // Returns the fixed text 1024 without touching m_Cert and ignores strCredID, so
                // the catch cannot run.
                return "1024";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR, "GetCertDN()" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 得到加密证书的算法
        /// </summary>
        /// <returns>成功返回字符串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            string strAlg;

            try
            {



                // Same selection arguments and error check as the other readers.
                m_Cert.GetType().InvokeMember("CertGetTargetCert", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 0x02, "", "", 0, 36, "GUOWEI", "" });

                object iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);

                if (Convert.ToInt32(iRet) != 0)
                    return "";

                Type certComType = m_Cert.GetType();
                object dnItems = certComType.InvokeMember("CertGetTargetValue", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 36, "GUOWEI", "" });

                // Returns the raw CertGetTargetValue result as text, skipping the
                // CertGetEntityInfo step that the other readers apply.
                strAlg = dnItems.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR, "GetCertConext()" + e.Message + Environment.NewLine + e.StackTrace);
                strAlg = "";
            }

            return strAlg;
        }

        /// <summary>
        /// 给数据签名，签名后的数据返回字符串   
        /// </summary>
        /// <param name="strsource">原文</param>
        /// <param name="nCertType">证书类型 验证不了（1）验证签名（2）验证签名和加解密（3）</param>
        /// <returns>成功返回签名数据。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string strsource, short nCertType)
        {
            string strSign = "";

            try
            {
                // The dialog appears only while no PIN is cached, so after one accepted entry
                // later signatures reuse m_UserPin without prompting. ShowDialog blocks until the
                // form closes, so GetPassword reads what was entered.
                if (m_UserPin == "")
                {
                    CertSelectionForm dlg = new CertSelectionForm();
                    dlg.ShowDialog();
                    m_UserPin = dlg.GetPassword();
                }

                //验证pin码
                m_Cert.GetType().InvokeMember("CertGetTargetCert", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 36, "GUOWEI", m_UserPin, 0, 36, "GUOWEI", "" });

                // The cached PIN went into the selection call just before, so a nonzero code here
                // means selection with that PIN failed.
                object iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);

                if (Convert.ToInt32(iRet) != 0)
                {

                    // Clearing the cache makes the next SignData or GetDecryptSK call show the
                    // dialog again instead of resending a rejected PIN.
                    m_UserPin = "";

                    return "";
                }

                // Signs strsource with the fixed second argument 3. The nCertType parameter is not
                // passed on, so its value has no effect.
                object strResult = m_Cert.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, m_Cert, new object[] { strsource, 3 });

                strSign = strResult.ToString();
            }
            catch (Exception e)
            {
                // The log entry appends strsource, so the text being signed is written to the log
                // whenever signing throws.
                WriteLog(LogLevel.ERROR, "SignData()" + e.Message + Environment.NewLine + e.StackTrace + "参数：" + strsource);
                strSign = "";
            }

            return strSign;
        }

        /// <summary>
        /// 验证数据签名
        /// </summary>
        /// <param name="strsource">原文</param>
        /// <param name="strHexData">原文ANSI编码的Hex串</param>
        /// <param name="strSignedData">签名值（BASE64编码）</param>
        /// <param name="strRandom">随机数（base64编码）</param>
        /// <param name="strPublicKeyPem">公钥（base64编码）</param>
        /// <param name="nPublicLen">公钥长度</param>
        /// <param name="nCertType">证书类型</param>
        /// <returns>成功返回验签结果。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strsource, string strHexData, string strSignedData,
            short nCertType, string strRandom,
            short strPublicKeyPem,
            short nPublicLen)
        {
            try
            {
                // Passes the source, the fixed 3, the signature and the hex form to
                // VerifySignedData, and judges the outcome only by GetErrorCode. The parameters
                // strRandom, strPublicKeyPem, nPublicLen and nCertType are not used.
                m_Cert.GetType().InvokeMember("VerifySignedData", BindingFlags.InvokeMethod, null, m_Cert, new object[] { strsource, 3, strSignedData, strHexData });

                object iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);

                if (Convert.ToInt32(iRet) == 0)
                {
                    // Exceptions also map to CaFactory.ERROR, so callers see a failed check and an
                    // unusable component as the same result.
                    return CaFactory.SUCCESS;
                }
                else
                {
                    return CaFactory.ERROR;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR, "DataVerify()" + e.Message + Environment.NewLine + e.StackTrace);
                return CaFactory.ERROR;
            }

        }

        /// <summary>
        /// 服务端验证数据签名
        /// </summary>
        /// <param name="strsource">原文</param>
        /// <param name="strHexData">原文ANSI编码的Hex串</param>
        /// <param name="strSignedData">签名值（BASE64编码）</param>
        /// <returns>成功返回验签结果。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strsource, string strHexData, string strSignedData)
        {
            // Creates the COM object on demand, so this method works without CAInit; the new
            // instance stays in m_Cert for later calls.
            if (m_Cert == null)
            {
                Type certComType = Type.GetTypeFromCLSID(new Guid("2a1d6723-84b8-411a-9cac-00a248760ef0"));
                //创建COM对象
                m_Cert = Activator.CreateInstance(certComType);
            }


            // There is no try block in this method, so activation or invocation failures reach the
            // caller as exceptions instead of as CaFactory.ERROR.
            m_Cert.GetType().InvokeMember("VerifySignedData", BindingFlags.InvokeMethod, null, m_Cert, new object[] { strsource, 3, strSignedData, strHexData });

            object iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);

            if (Convert.ToInt32(iRet) != 0)
            {
                return CaFactory.ERROR;
            }

            return CaFactory.SUCCESS;
        }

        /// <summary>
        /// 得到加密证书
        /// </summary>
        /// <returns>成功返回base64编码的证书。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            string strCert;

            try
            {



                m_Cert.GetType().InvokeMember("CertGetTargetCert", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 0x02, "", "", 0, 36, "GUOWEI", "" });

                object iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);

                if (Convert.ToInt32(iRet) != 0)
                    return "";


                Type certComType = m_Cert.GetType();
                // Uses selector 65572 instead of the 36 used by the readers above, after the same
                // selection call. The value is returned as text with no further parsing.
                object dnItems = certComType.InvokeMember("CertGetTargetValue", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 65572, "GUOWEI", "" });

                strCert = dnItems.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR, "GetCertEncrypt()" + e.Message + Environment.NewLine + e.StackTrace);
                strCert = "";
            }
            return strCert;
        }

        /// <summary>
        /// 得到加密密钥。
        /// </summary>
        /// <param name="strbase64Cert">待加密的数据</param>
        /// <param name="CertIndex">加密证书文件路径</param>
        /// <returns>成功返回Base64编码的加密密钥。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strbase64Cert, string CertIndex)
        {
            string strEncryptSK;

            // CertIndex is treated as a file path: when the file exists, the certificate text
            // comes from it; otherwise it comes from the component's selected certificate.
            if (File.Exists(CertIndex))
            {
                ShowLog("从证书文件读取加密证书");

                // Removes the PEM header and footer markers and then every CR and LF, so a file
                // holding a header, two body lines and a footer becomes the two body lines joined
                // into one string.
                string strCertFile = File.ReadAllText(CertIndex).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCertFile = strCertFile.Replace("\r", "");
                strCertFile = strCertFile.Replace("\n", "");

                try
                {
                    // First argument 1, with strbase64Cert as the data and the file's base64 body
                    // as the certificate; the result is used only after GetErrorCode reports zero.
                    object objResult = m_Cert.GetType().InvokeMember("EncryptData", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 1, strbase64Cert, strCertFile });

                    object iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);
                    if (Convert.ToInt32(iRet) != 0)
                        return "";

                    strEncryptSK = objResult.ToString();
                }
                catch (Exception we)
                {
                    WriteLog(LogLevel.ERROR, "GetEncryptSK()" + we.Message + Environment.NewLine + we.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("ExportPublicKeyByCert：导出证书公钥");

                try
                {
                    // Selection, value read and EncryptData run back to back, and GetErrorCode is
                    // read only once, after EncryptData, to decide the result.
                    m_Cert.GetType().InvokeMember("CertGetTargetCert", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 0x02, "", "", 0, 36, "GUOWEI", "" });

                    object dnItems = m_Cert.GetType().InvokeMember("CertGetTargetValue", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 65572, "GUOWEI", "" });

                    object objResult = m_Cert.GetType().InvokeMember("EncryptData", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 1, strbase64Cert, dnItems });

                    object iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);
                    if (Convert.ToInt32(iRet) != 0)
                        return "";

                    strEncryptSK = objResult.ToString();
                }
                catch (Exception we)
                {
                    WriteLog(LogLevel.ERROR, "GetEncryptSK()" + we.Message + Environment.NewLine + we.StackTrace);
                    return "";
                }
            }

            // Each branch either returns an empty string early or assigns strEncryptSK, so the
            // variable is set by the time this line runs.
            return strEncryptSK;
        }

        /// <summary>
        /// 取得解密密钥
        /// </summary>
        /// <param name="strUserCertSN"></param>
        /// <returns>返回字符串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string strUserCertSN)
        {
            CertSelectionForm dlg;//弹出输入密码框

            try
            {

                // Shares the PIN cache with SignData, so a PIN entered for signing is reused here,
                // and the reverse also holds.
                if (m_UserPin == "")
                {
                    dlg = new CertSelectionForm();
                    dlg.ShowDialog();
                    m_UserPin = dlg.GetPassword();
                }

                // Selects with selector 65572 and the cached PIN. Here the selection call's own
                // return value is kept in iRet and tested below.
                object iRet = m_Cert.GetType().InvokeMember("CertGetTargetCert", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 65572, "GUOWEI", m_UserPin, 0, 65572, "GUOWEI", "" });

                // EncryptData with first argument 2 runs before either check below, and its result
                // is returned only if both checks pass.
                object strResult = m_Cert.GetType().InvokeMember("EncryptData", BindingFlags.InvokeMethod, null, m_Cert, new object[] { 0x02, strUserCertSN, "" });

                // Both the selection's return value and the later GetErrorCode must be zero;
                // either failure clears the cached PIN so the dialog appears on the next call.
                if (Convert.ToInt32(iRet) != 0)
                {
                    m_UserPin = "";
                    return "";
                }

                iRet = m_Cert.GetType().InvokeMember("GetErrorCode", BindingFlags.GetProperty, null, m_Cert, null);
                if (Convert.ToInt32(iRet) != 0)
                {
                    m_UserPin = "";
                    return "";
                }


                return strResult.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR, "GetDecryptSK()" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 组装客户端-公用JS
        /// </summary>
        /// <returns>拼装JS代码。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds script text in a fixed order. It opens a jQuery ready block that defines
            // PageInit, closes that block, and adds a CAPageLoad function. It then closes the
            // current script element and appends a new one that loads CommonJS.js, so the caller
            // must place this text inside an already open script element.
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine("$(function () {");

            string strRandom = "";
            // Outside a web request HttpContext.Current is null and strRandom stays empty, so the
            // emitted script element gets an empty src.
            if (HttpContext.Current != null)
            {
                // ApplicationPath loses its trailing slash so that a root application yields
                // /COM/... rather than //COM/.... The current millisecond (0 to 999) is appended,
                // for example rand=417, so the URL changes between requests.
                strRandom = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/COM/CommonJS.js?rand=" + DateTime.Now.Millisecond + "";
            }

            // The verbatim string doubles its quotes so the output contains "OnNewDialog" and the
            // like. PageInit attaches four event handlers only when the client CA name equals this
            // class's name or the second literal.
            strBuilder.AppendLine(@"  AlvorioClient.PageInit = function () {

            if (AlvorioClient.CA == 'CertificateProvider3' || AlvorioClient.CA == '失败') {

                UnibosCommonCLS.initObj();

                UnibosCommonCLS.Result.m_AlvorioCa.attachEvent(""OnNewDialog"", UnibosCommonCLS.Result.m_UnibosObj73_OnNewDialog);

                UnibosCommonCLS.Result.m_AlvorioCa.attachEvent(""OnVkType"", UnibosCommonCLS.Result.m_UnibosObj73_OnVkType);

                UnibosCommonCLS.Result.m_AlvorioCa.attachEvent(""OnTruetypeFontList"", UnibosCommonCLS.Result.m_UnibosObj73_OnTruetypeFontList);

                UnibosCommonCLS.Result.m_AlvorioCa.attachEvent(""OnMouseHook"", UnibosCommonCLS.Result.m_UnibosObj73_OnMouseHook);
            }

        };");
            strBuilder.AppendLine("});");
            strBuilder.AppendLine("");
            strBuilder.AppendLine("function CAPageLoad() {");
            // CAPageLoad tests the same two CA names before calling PageInit, which repeats that
            // test.
            strBuilder.AppendLine("if (AlvorioClient.CA == 'CertificateProvider3' || AlvorioClient.CA == '失败') {");
            strBuilder.AppendLine("AlvorioClient.PageInit();");
            strBuilder.AppendLine("}");
            strBuilder.AppendLine("}");
            strBuilder.AppendLine("</script>");
            strBuilder.AppendLine(@"<script type=""text/javascript"" src=""" + strRandom + @"""> </script>");

            return strBuilder;
        }



        /// <summary>
        /// COM Object标签
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder strBuilder = new StringBuilder();

            // Emits a zero-size object element carrying the same CLSID used in CAInit. Its id
            // equals the CA name the generated script compares against.
            strBuilder.AppendLine(@"<object id=""CertificateProvider3"" classid=""CLSID:2a1d6723-84b8-411a-9cac-00a248760ef0"" style=""height: 0px; width: 0px;"">");
            strBuilder.AppendLine(@"     </object>");

            return strBuilder;
        }


        /// <summary>
        /// 权证对应客户端控件名称 通过COM Object标签声明 非外网权证必须实现
        /// </summary>
        ///<returns>客户端控件名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 组装客户端-JS4JS.aspx中JS
        /// </summary>
        /// <returns>拼装JS代码。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strBuilder = new StringBuilder();

            // Returns an empty builder, so this provider adds no script to that page.
            return strBuilder;
        }

        /// <summary>
        /// 证书类型  权力签、双证、单证
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // The same fixed text is returned on every call, with no device or COM state
            // consulted.
            return "权力";
        }


    }
}
