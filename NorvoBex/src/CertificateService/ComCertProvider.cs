/*
 * Wraps a COM certificate component that is created from a CLSID and driven entirely through
 * late-bound reflection calls whose method names come from the string table. CAInit, CheckUserPin
 * and GetDeviceNum create the COM object, and InitCertControl selects a certificate on it and
 * stores the returned handle in certId. The getters, signing, verification and key methods then
 * pass certId back to the object. SignData and GetDecryptSK log in lazily through the shared
 * isLogin flag, and certHex caches the certificate text between calls. The remaining members
 * return fixed values or build client-side script text from string-table entries.
 */
namespace CertificateService
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;

    /// <summary>
    /// 工商CA所使用的的数字证书综合库
    /// </summary>
    internal class ComCertProvider : NorvoBex.CommonCA
    {
        //ProgID
        private string[] progIds;
        //证书标识
        private string certId;
        /// <summary>
        /// Set true only after a successful selection in SignData or GetDecryptSK, or after an
        /// accepted pin in CheckUserPin. While it is true, those two methods reuse the current
        /// certId instead of selecting again. CAInit and CheckUserPin clear it.
        /// </summary>
        private bool isLogin;
        //证书对象
        private object certObject;
        /// <summary>
        /// Empty means not fetched yet. It holds the result of the certificate-text call with
        /// second argument 0; GetCertEncrypt asks with 1 and does not use this cache.
        /// </summary>
        private string certHex;
        /// <summary>
        /// Passed to InitCertControl as bPlain. When true, an extra no-argument COM call runs first
        /// and must return 0 before the certificate is selected. CertInit, CheckUserPin and
        /// GetDeviceNum set it true; SignData and GetDecryptSK set it false.
        /// </summary>
        private bool showWindow;

        #region static variable

        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <param name="pStrCertInfo">证书链</param>
        /// <param name="pTypeFlag">获取证书类型标志。</param>
        /// <param name="pCertInfo">返回的证书信息</param>
        /// <param name="pLen">返回的证书信息长度</param>
        /// <param name="pConnectFlag">连接标志。</param>
        /// <returns>int型，用来代表错误值。如果操作成功，则返回0，失败返回相应的错误码值</returns>
        [DllImport(@"getcertinfo.dll", EntryPoint = "GetStrCertInfo")]
        public static extern short GetStrCertInfo(string pStrCertInfo, short pTypeFlag, byte[] pCertInfo, ref uint pLen, int pConnectFlag);

        #endregion

        /// <summary>
        /// 设置CA类型
        /// </summary>
        /// <returns>CA类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {

            // A fixed value that reads no state, so it can be called before CAInit.
            return 207;
        }

        /// <summary>
        /// ProgID
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field's own array rather than a copy, so a caller that writes into it
            // changes what later calls see.
            return progIds;
        }

        /// <summary>
        /// 初始化CA.
        /// </summary>
        /// <param name="hWndParent">父窗口句柄</param>
        /// <returns>1成功，0失败，其他意义待定</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int hWndParent)
        {
            try
            {
                // The CLSID text comes from the string table. If the COM class cannot be created,
                // CreateInstance throws and the catch below returns 0.
                Type certObjectType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1903238)));
                this.certObject = Activator.CreateInstance(certObjectType);
                // The login flag and certId are reset so no selection survives re-initialisation.
                // certHex is cleared too.
                this.isLogin = false;
                this.certId = "";
                this.certHex = "";
                return 1;
            }
            catch (Exception ex)
            {
                // 写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1903314) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                // On failure certObject keeps whatever it held before, because the assignment
                // above never ran.
                return 0;
            }
        }

        /// <summary>
        /// 关闭CA
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the reference is dropped; isLogin, certId and certHex keep their values. Until
            // CAInit or CheckUserPin creates a new object, members that touch certObject throw
            // NullReferenceException, which their catch blocks log before returning "" or 0.
            this.certObject = null;
        }

        /// <summary>
        /// 从当前的证书中初始化
        /// </summary>
        /// <param name="hWndParent">父窗口句柄</param>
        /// <param name="szContext">空</param>
        /// <param name="szPin">密码</param>
        /// <returns>1成功，0失败，其他意义待定</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int hWndParent, string szContext, string szPin)
        {
            // Selects with read type 2 and the extra first call enabled. isLogin is not set here,
            // so a later SignData still performs its own selection with read type 0.
            try
            {
                //打开窗口
                this.showWindow = true;
                if (this.InitCertControl(this.showWindow, 2))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1903374)  + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 初始化CA控件
        /// </summary>
        /// <param name="bPlain">窗体状态</param>
        /// <param name="iReadType">读取类型：0证书对象，1证书序列号，2证书路径（BJCA本身有三种读取方式）</param>
        /// <returns>初始化结果，true成功，false失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InitCertControl(bool bPlain, int iReadType)
        {
            // The -1 start value matters only when bPlain is true, because i is then overwritten
            // before it is tested. When bPlain is false, the condition below skips straight to
            // selection. Trace with bPlain true: the first call returns 0, selection runs with
            // arguments {0, iReadType}, its result becomes certId, the status call returns 0, and
            // the method returns true. If the first call returns 3 instead, the method returns
            // false and certId is untouched. A negative COM result makes Convert.ToUInt16 throw
            // OverflowException, which the caller's catch handles.
            int i = -1;

            if (bPlain == true)
            {
                i = Convert.ToUInt16(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903406), BindingFlags.InvokeMethod, null, this.certObject, new object[] { }));
            }
            if (bPlain == false || (bPlain == true && i == 0))
            {
                // certId is overwritten before the status check, so a selection that then reports
                // a nonzero status still replaces the previous handle.
                this.certId = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903436), BindingFlags.InvokeMethod, null, this.certObject, new Object[] { 0, iReadType }).ToString();
                // This no-argument status call is also made after signing and after the pin check,
                // and in every case 0 is treated as success.
                i = Convert.ToUInt16(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903464), BindingFlags.InvokeMethod, null, this.certObject, new object[] { }));
                if (i == 0)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// 获取证书的SN号
        /// </summary>
        /// <returns>证书SN</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The same COM method also serves GetCertValidDate and GetCertDN; its third
                // argument selects the item: 1 here, 5 for the validity date and 3 for the DN.
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903502), BindingFlags.InvokeMethod, null, this.certObject, new object[] { certId, 0, 1 }).ToString();
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1903554) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                // An error and a genuinely empty value both come back as "", so callers cannot
                // tell them apart.
                return "";
            }
        }
        
        /// <summary>
        /// 获取证书机构名称
        /// </summary>
        /// <returns>证书机构名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                byte[] certinfo = null;
                uint len = 0;
                // Type flag for the native GetStrCertInfo call, which picks which field of the
                // certificate it returns.
                short pTypeFlag = 20;
                // certHex is fetched once and cached on the instance. GetCertConext reuses it, and
                // CAInit and CheckUserPin clear it, so a new login fetches it again.
                if (string.IsNullOrEmpty(certHex) == true)
                {
                    certHex = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903590), BindingFlags.InvokeMethod, null, certObject, new object[] { certId, 0 }).ToString();
                }
                int pConnectFlag = 1;
                // The first call passes a null buffer so that the native side reports the needed
                // size in len; any nonzero return code ends the method with "".
                short ret = GetStrCertInfo(certHex, pTypeFlag, certinfo, ref len, pConnectFlag);
                if (ret != 0)
                {
                    return "";
                }
                // The buffer is sized from the first call, and the second call fills it and writes
                // len again.
                certinfo = new byte[len];
                ret = GetStrCertInfo(certHex, pTypeFlag, certinfo, ref len, pConnectFlag);
                // Only the first len bytes reported by the second call are copied. For example,
                // len 12 gives a 12-byte array that is decoded below.
                byte[] certByte = new byte[len];
                for (int i = 0; i < len; i++)
                {
                    certByte[i] = certinfo[i];
                }
                // Encoding.Default is the machine's default code page on .NET Framework, so the
                // decoded text depends on the system settings. Trim removes surrounding
                // whitespace.
                return Encoding.Default.GetString(certByte).Trim();
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1903634) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                return "";
            }
        }
        
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>证书有效期</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Item 5 of the same info call used by GetCertSN.
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903502), BindingFlags.InvokeMethod, null, this.certObject, new object[] { certId, 0, 5 }).ToString();
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1903672) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的DN
        /// </summary>
        /// <param name="szFlag">0主题项，1颁发者项</param>
        /// <returns>证书的DN，错误""</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string szFlag)
        {
            try
            {
                // Always asks for item 3 with second argument 0.
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903502), BindingFlags.InvokeMethod, null, this.certObject, new object[] { certId, 0, 3 }).ToString();
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1903712) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                return "";
            }
        }
        
        /// <summary>
        /// 获取证书的内容
        /// </summary>
        /// <returns>证书内容的base64字符串,错误""</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // 普通证书点GetCertInfo返回的证书HEX码，而加密证书返回的是BASE64码。另写代码解决此问题
                if (string.IsNullOrEmpty(certHex) == true)
                {
                    // The hex text is turned into raw bytes and then into Base64. For example, a
                    // certHex of "3082" becomes bytes 0x30 0x82, which encode as "MII=".
                    certHex = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903590), BindingFlags.InvokeMethod, null, certObject, new object[] { certId, 0 }).ToString();
                }
                return Convert.ToBase64String(HexToBytes(certHex));
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1903752) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 十六进制字符串转为字节数组
        /// </summary>
        /// <param name="hexString">十六进制字符串</param>
        /// <returns>字节数组</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] HexToBytes(string hexString)
        {
            // Every occurrence of one string-table entry is removed. If the remaining length is
            // odd, the same entry is appended so that the loop below reads whole pairs. A
            // character that is not a hex digit makes Convert.ToByte throw FormatException, which
            // the callers catch.
            hexString = hexString.Replace(StringTable.StringTable.GetString2(80896), "");
            if ((hexString.Length % 2) != 0)
            {
                hexString += StringTable.StringTable.GetString2(80896);
            }
            // Two hex characters per byte, so a 6-character string yields 3 bytes.
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
            {
                // Each pair is parsed in base 16; for example, "3F" becomes 63.
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            return returnBytes;
        }

        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="szText">要签名的数据内容</param>
        /// <param name="iFlags">签名类型，0：P7签名，1：P7分离签名</param>
        /// <returns>签名数据，错误返回""</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string szText, short iFlags)
        {
            try
            {
                // With showWindow false, InitCertControl skips its first call and selects directly
                // with read type 0.
                this.showWindow = false;
                // Selection happens only once per login; later calls reuse the certId stored by
                // the first successful one.
                if (!this.isLogin)
                {
                    if ((this.InitCertControl(this.showWindow, 0)))
                    {
                        this.isLogin = true;
                    }
                    else
                    {
                        return "";
                    }
                }
                // The length sent to the COM call is measured after GetRealLength's regex
                // replacement, so it can differ from szText.Length.
                int dataLen = GetRealLength(szText);
                string signValue = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903794), BindingFlags.InvokeMethod, null, this.certObject, new object[] { certId, szText, dataLen, 0 }).ToString();
                // The signature is returned only when the status call that follows the signing
                // reports 0; otherwise the result is "".
                if (Convert.ToUInt16(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903464), BindingFlags.InvokeMethod, null, this.certObject, new object[] { })) == 0)
                {
                    return signValue;
                }
                return "";
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1903834) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + szText);
                return "";
            }
        }
        
        /// <summary>
        /// 计算字符串实际长度
        /// </summary>
        /// <param name="src">字符串</param>
        /// <returns>实际长度</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetRealLength(string src)
        {
            // A new Regex is built from the string-table pattern on every call. Each match is
            // replaced with the replacement entry, and the length of the resulting string is
            // returned. A null src makes Replace throw ArgumentNullException.
            Regex reg = new Regex(StringTable.StringTable.GetString2(1903860));
            return reg.Replace(src, StringTable.StringTable.GetString2(321136)).Length;
        }
        #region 数据验签

        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="szSrcData">原文</param>
        /// <param name="szSign">签名</param>
        /// <param name="szCertData">签名证书</param>
        /// <param name="iSourceFlag">base64 or HEX编码标识</param>
        /// <param name="szCertType">证书类型 jks,cer;</param>
        /// <param name="bDetach">P7attach or detach</param>
        /// <returns>验签结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string szSrcData, string szSign, string szCertData, short iSourceFlag, string szCertType, short iFormat, short bDetach)
        {
            try
            {
                // The Base64 signature is decoded and re-encoded as hex through BytesToHex.
                // Invalid Base64 throws FormatException, which lands in the catch.
                string cert = this.BytesToHex(System.Convert.FromBase64String(szSign));
                // Only the length of tmp is used: the byte count of the source text in the default
                // code page. For example, the ASCII text "abc" gives 3.
                byte[] tmp = Encoding.Default.GetBytes(szSrcData);

                ////验签方式3 指定签名类型进行验签
                cert = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903882), BindingFlags.InvokeMethod, null, this.certObject, new object[] { cert, 7 }).ToString();
                // The arguments are 0, the converted signature and its length, the certificate
                // text and its length, the source text and its byte length, and 0. A COM result
                // equal to entry 69826 yields entry 11324. Any other result, and every exception,
                // yields entry 69826. A null szCertData throws here and is caught.
                if (Convert.ToString(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903934), BindingFlags.InvokeMethod, null, this.certObject, new object[] { 0, cert, cert.Length, szCertData, szCertData.Length, szSrcData, tmp.Length, 0 }).ToString()) == StringTable.StringTable.GetString2(69826))
                    return (StringTable.StringTable.GetString2(11324));
                else
                    return (StringTable.StringTable.GetString2(69826));
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1903980) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + szSrcData + StringTable.StringTable.GetString2(94774) + szSign + StringTable.StringTable.GetString2(94796) + szCertData);
                return (StringTable.StringTable.GetString2(69826));
            }
        }

        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="szSrcData">原文</param>
        /// <param name="szSign">签名</param>
        /// <param name="bDetach">P7attach or detach</param>
        /// <returns>验签结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string szSrcData, string szSign, string bDetach)
        {
            try
            {
                // No COM call is made; the result is the fixed entry 69826, the same value
                // DataVerify returns on its mismatch and error paths.
                return (StringTable.StringTable.GetString2(69826));
            }
            catch (Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1904006) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1904038) + ex.StackTrace);
                return (StringTable.StringTable.GetString2(11324));
            }
        }

        #endregion

        /// <summary>
        /// 获取证书的密钥结构对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Second argument 1 instead of the 0 used for certHex, and the result is not
                // cached, so the COM object is queried on every call.
                string strHex = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903590), BindingFlags.InvokeMethod, null, certObject, new Object[] { certId, 1 }).ToString();
                return Convert.ToBase64String(HexToBytes(strHex));
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1904068) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密私钥
        /// </summary>
        /// <param name="pin">用户口令</param>
        /// <param name="szSK">私钥信息</param>
        /// <returns>加密私钥</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string pin, string szSK)
        {
            // Holds the pin length from GetRealLength, which is passed right after the pin in the
            // encrypt call.
            int DecreptMethod = -1;
            int nDataLengthEnc = -1;
            string strTmpDataPriKeyEnc = "";
            string strDataPriKeyEnc;
            // An existing path is read as a key file. Otherwise szSK is not read at all, and the
            // key data is taken from the selected certificate.
            if (System.IO.File.Exists(szSK))
            {
                this.ShowLog(StringTable.StringTable.GetString2(1904110));

                strDataPriKeyEnc = System.IO.File.ReadAllText(szSK);
                // Four string-table entries are stripped from the file text so that only the
                // Base64 payload reaches FromBase64String.
                strDataPriKeyEnc = strDataPriKeyEnc.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                strDataPriKeyEnc = strDataPriKeyEnc.Replace(StringTable.StringTable.GetString2(80340), "");
                strDataPriKeyEnc = strDataPriKeyEnc.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // The file payload follows this path: Base64, then raw bytes, then hex, then
                    // the COM conversion with argument 7, then its regex-adjusted length.
                    strTmpDataPriKeyEnc = BytesToHex(System.Convert.FromBase64String(strDataPriKeyEnc));
                    DecreptMethod = GetRealLength(pin);
                    strTmpDataPriKeyEnc = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903882), BindingFlags.InvokeMethod, null, this.certObject, new object[] { strTmpDataPriKeyEnc, 7 }).ToString();
                    nDataLengthEnc = GetRealLength(strTmpDataPriKeyEnc);
                    // In this branch the first argument is entry 69826 rather than certId.
                    strDataPriKeyEnc = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1904142), BindingFlags.InvokeMethod, null, this.certObject, new Object[] { StringTable.StringTable.GetString2(69826), strTmpDataPriKeyEnc, nDataLengthEnc, pin, DecreptMethod, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1904182) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                    // Any failure in this branch leaves the method returning "".
                    strDataPriKeyEnc = "";
                }
            }
            else
            {
                this.ShowLog(StringTable.StringTable.GetString2(1904216));
                //从CA中读取
                try
                {
                    DecreptMethod = GetRealLength(pin);
                    // Reads item 7 with second argument 1 for the current certId, so a certificate
                    // must already have been selected; otherwise certId is still "".
                    strTmpDataPriKeyEnc = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903502), BindingFlags.InvokeMethod, null, this.certObject, new object[] { certId, 1, 7 }).ToString();

                    nDataLengthEnc = GetRealLength(strTmpDataPriKeyEnc);
                    strDataPriKeyEnc = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1904142), BindingFlags.InvokeMethod, null, this.certObject, new Object[] { certId, strTmpDataPriKeyEnc, nDataLengthEnc, pin, DecreptMethod, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1904248) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                    strDataPriKeyEnc = "";
                }
            }
            // Returns the encrypted key text, or "" if either branch failed.
            return strDataPriKeyEnc;
        }

        /// <summary>
        /// 字节数组转为十六进制字符串
        /// </summary>
        /// <param name="arrBt">字节数组</param>
        /// <returns>十六进制字符串</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string BytesToHex(byte[] arrBt)
        {
            // A null array gives "". Each byte is formatted with the string-table format and
            // appended by string concatenation.
            string hex = ""; 
            
            if (arrBt != null)
            {
                for (int i = 0; i < arrBt.Length; i++)
                {
                    hex += arrBt[i].ToString(StringTable.StringTable.GetString2(80332));
                }
            }
            return hex;
        }

        /// <summary>
        /// 解密私钥
        /// </summary>
        /// <param name="szSK">加密的私钥信息</param>
        /// <returns>解密私钥</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string szSK)
        {
            try
            {
                // Uses the same lazy selection as SignData, with the window step off and read type
                // 0.
                this.showWindow = false;
                if (!this.isLogin)
                {
                    if ((this.InitCertControl(this.showWindow, 0)))
                    {
                        this.isLogin = true;
                    }
                    else
                    {
                        return "";
                    }
                }
                // As in SignData, the length passed is the regex-adjusted length, not szSK.Length.
                int nDataLength = GetRealLength(szSK);
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1904282), BindingFlags.InvokeMethod, null, this.certObject, new object[] { certId, szSK, nDataLength, 0 }).ToString();
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1904322) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端调用控件的JS脚本
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Each string-table entry becomes one line of the emitted script, in this order, so
            // reordering these calls reorders the script.
            StringBuilder strB = new StringBuilder();
            strB.AppendLine(StringTable.StringTable.GetString2(1904352));
            strB.AppendLine(StringTable.StringTable.GetString2(1904412));
            strB.AppendLine(StringTable.StringTable.GetString2(1905004));
            strB.AppendLine(StringTable.StringTable.GetString2(1905412));
            strB.AppendLine(StringTable.StringTable.GetString2(1905772));
            strB.AppendLine(StringTable.StringTable.GetString2(1906212));
            strB.AppendLine(StringTable.StringTable.GetString2(1906656));
            strB.AppendLine(StringTable.StringTable.GetString2(284104));
            strB.AppendLine(StringTable.StringTable.GetString2(1907034));
            strB.AppendLine(StringTable.StringTable.GetString2(1907406));
            strB.AppendLine(StringTable.StringTable.GetString2(1907860));
            strB.AppendLine(StringTable.StringTable.GetString2(1908888));
            strB.AppendLine(StringTable.StringTable.GetString2(1909788));
            strB.AppendLine(StringTable.StringTable.GetString2(1910520));
            strB.AppendLine(StringTable.StringTable.GetString2(1911536));
            strB.AppendLine(StringTable.StringTable.GetString2(1911870));
            strB.AppendLine(StringTable.StringTable.GetString2(1912504));
            strB.AppendLine(StringTable.StringTable.GetString2(1913060));
            strB.AppendLine(StringTable.StringTable.GetString2(1913638));
            strB.AppendLine(StringTable.StringTable.GetString2(1913992));
            return strB;
        }

        /// <summary>
        /// 客户端调用的控件对象，如果没有则返回空串
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Two fixed entries, one per line.
            StringBuilder strB = new StringBuilder();
            strB.AppendLine(StringTable.StringTable.GetString2(1914312));
            strB.AppendLine(StringTable.StringTable.GetString2(1914530));
            return strB;
        }

        /// <summary>
        /// 获取客户HTML引入的控件的文件名称，比如EpSignatureCtrl.exe,如果没有则返回空串
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // "" signals that no control file name applies to this provider.
            return "";
        }

        /// <summary>
        /// 客户端引入的JS文件脚本
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strB = new StringBuilder();

            // Requires an ASP.NET request context: HttpContext.Current is null outside one, and
            // this method has no catch. The application path plus a suffix entry is wrapped
            // between two further entries to form a single line.
            string s = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            strB.AppendLine(StringTable.StringTable.GetString2(188918) + s + StringTable.StringTable.GetString2(1914756));

            return strB;
        }

        /// <summary>
        /// 获取客户获取的证书类型是工商CA
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // A fixed string-table entry; no certificate is consulted.
            return (StringTable.StringTable.GetString2(69820));
        }

        /// <summary>
        /// 校验密码功能
        /// </summary>
        /// <param name="pin">用户口令</param>
        /// <returns>1成功，0密码错误，2未知错误</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {
                // A fresh COM object is created on every call, replacing any earlier one along
                // with its selection.
                Type certObjectType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1903238)));
                this.certObject = Activator.CreateInstance(certObjectType);

                this.isLogin = false;
                // certId is not cleared here, but a successful selection below overwrites it.
                this.certHex = "";
                this.showWindow = true;
                // The window step is enabled and read type 2 is used. If selection fails, the
                // method falls through to return 0, so 0 covers both a rejected pin and a failed
                // selection.
                if (this.InitCertControl(this.showWindow, 2))
                {
                    // The pin call takes {0, pin}, and its result replaces the handle that
                    // selection just stored.
                    this.certId = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1914832), BindingFlags.InvokeMethod, null, this.certObject, new object[] { 0, pin }).ToString();
                    if (Convert.ToUInt16(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1903464), BindingFlags.InvokeMethod, null, this.certObject, new object[] { })) == 0)
                    {
                        isLogin = true;
                        return 1; //成功
                    }
                }
                // Exceptions return 2 instead, for example when the COM object cannot be created.
                return 0; //输入密码错误
            }
            catch (Exception ex)
            {
                //写日志
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1914862) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                return 2; //未知错误
            }
        }

        /// <summary>
        /// 获取证书类型（个人证书，单位证书）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // A fixed value, independent of the selected certificate.
            return 1; //单位
        }

        /// <summary>
        /// 使用时确保证书已经登录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                string userPsn = "";
                Type certObjectType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1903238)));
                // A new COM object replaces the current one, but isLogin and certHex are left as
                // they were.
                this.certObject = Activator.CreateInstance(certObjectType);

                this.showWindow = true;
                // Selection uses the window step and read type 2. If it fails, the method returns
                // the initial "".
                if (this.InitCertControl(this.showWindow, 2))
                {                    
                    // Uses the certId that InitCertControl has just stored.
                    userPsn = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1914896), BindingFlags.InvokeMethod, null, this.certObject, new Object[] { certId }).ToString(); //个人编码
                }
                return userPsn;
            }
            catch(Exception ex)
            {
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1914928) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1903346) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 印章签名信息的key
        /// 返回数组要符合以下两种规则，如果不是以下两种规则，请自行编写接口。
        /// </summary>
        /// <returns>
        /// 字典中USER_DEVICE_NO保存个人编码或者用户设备编码
        /// 证书登录名LoginName或者certdn
        /// 如果是对公印章保存的是公司编码
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on every call, so callers may modify it without affecting
            // later calls.
            return new Dictionary<string, string>() 
            { 
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) }, 
                { StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(1914968) },
                { StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(1917132) },
            };
        }

        /// <summary>
        /// 是否需要获取ActiveX控件是否使用到被限制执行程序列表中的控件（证书业务被禁止使用）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // A fixed false, independent of state.
            return false;
        }

        /// <summary>
        /// constructor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComCertProvider()
        {

            // certObject stays null and isLogin false until CAInit, CheckUserPin or GetDeviceNum
            // runs. certId and certHex start empty, so the first getter fetches certHex afresh.
            this.progIds = new[]{ "", "" };
            this.certId = "";
            this.certHex = "";
            this.showWindow = true;
        }
    }
}
