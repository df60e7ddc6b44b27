/*
 * Adapts a COM key control, created from a fixed CLSID, to the CommonCA contract. Server-side
 * methods call its GGZY_* members late-bound, while EpClientJS and EpClientObj emit script and
 * object tags that drive the same control in the browser. Connection state is shared through phKey
 * (the handle returned by GGZY_Connect), flag (a connection already exists for signing or
 * decrypting) and SignCert (the cached signing certificate). CAInit, CheckUserPin or GetDeviceNum
 * must create the control before any other call, because every operation dereferences GGZYKeyOcx.
 * Most public methods log exceptions and return "", "0" or 0 instead of throwing.
 */
namespace NorvoBex.LANRIRIO
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;

    /// <summary>
    /// Each server-side operation goes through InvokeMember with BindingFlags.InvokeMethod on
    /// GGZYKeyOcx. A wrong member name or argument count therefore shows up only at run time, as an
    /// exception that the calling method's catch turns into an empty or failure result.
    /// </summary>
    internal class LANRIRIOImp : CommonCA
    {
        /// <summary>
        /// Two-element array that GetProgID returns unchanged. Nothing in this class assigns its
        /// elements, so both stay null here.
        /// </summary>
        private string[] ProgIDS = new string[2];
        /// <summary>
        /// Set true once SignData, GetDecryptSK or CheckUserPin has a working handle, and reset to
        /// false only by CAInit. While it is true, SignData and GetDecryptSK skip their own
        /// GGZY_Connect and reuse whatever phKey holds.
        /// </summary>
        private bool flag = false;
        /// <summary>
        /// Late-bound COM instance. CAClose sets it to null, and each later call then throws inside
        /// its try block and yields the method's empty result.
        /// </summary>
        private object GGZYKeyOcx;
        /// <summary>
        /// Handle text from GGZY_Connect or GGZY_Connect1. It is the first argument to key reads,
        /// signing, key-based encryption and decryption.
        /// </summary>
        private string phKey = "";
        /// <summary>
        /// Hex text of the key's slot-0 certificate, read on first use by GetCertUnitName or
        /// GetCertConext. Nothing in the class clears it, so it survives CAInit and CheckUserPin.
        /// </summary>
        private string SignCert = "";

        /// <summary>
        /// Tells IsCheckDev whether to query GGZY_CheckKey before connecting. Callers set it true
        /// for mode-2 connections and false for mode-0 connections.
        /// </summary>
        private bool Ischeck = true;

        /// <summary>
        /// GetCertUnitName calls this twice: first with a null buffer so that bakLen receives the
        /// required size, then with a buffer of that size to receive the value.
        /// </summary>
        [DllImport("getcertinfo.dll")]
        public static extern short GetStrCertInfo(string certinfo, short sType, byte[] backInfo, ref uint bakLen, int dft_cert);

        public override int CAType()
        {
            // Constant type code 0xcf, which is 207 in decimal.
            return 0xcf;
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Resolves the registered COM class by CLSID. The same CLSID is written into the
                // object tag by EpClientObj. If the class is not registered, creation throws and
                // CAInit returns 0.
                Type keyOcxType = Type.GetTypeFromCLSID(new Guid("D28F551F-2616-4FB0-BCC3-ED208B6FC58F"));
                this.GGZYKeyOcx = Activator.CreateInstance(keyOcxType);
                // Clearing flag forces the next SignData or GetDecryptSK to connect again instead
                // of reusing an old handle.
                this.flag = false;
                this.phKey = "";    // KEY手柄类型为string类型，这里就没用CAKeyOcx定义，是以string定义
                return 1;
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA驱动初始化异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only drops the reference; no member of the control is called to disconnect.
            this.GGZYKeyOcx = null;
        }

        /// <summary>
        /// All three parameters are ignored. Success requires the key check to pass and a mode-2
        /// connect to report error code 0. flag is not set, so the first SignData still performs
        /// its own mode-0 connect.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                this.Ischeck = true;
                if (this.IsCheckDev(this.Ischeck, 2))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA证书初始化异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// Returns true only when GGZY_GetErrorCode reports 0 after GGZY_Connect(0, mode). For
        /// example, with IsCheckKey true and GGZY_CheckKey returning 3, no connect happens, phKey
        /// is left unchanged and the result is false. Convert.ToUInt16 throws OverflowException for
        /// negative or oversized codes, and that exception reaches the caller's catch.
        /// </summary>
        private bool IsCheckDev(bool IsCheckKey, int mode)
        {
            int keyStatus = -1;
            if (IsCheckKey)
            {   // 获取KEY状态
                keyStatus = Convert.ToUInt16(this.GGZYKeyOcx.GetType().InvokeMember("GGZY_CheckKey",
                    BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[0]));
            }

            // Equivalent to "not checking, or the check returned 0"; the IsCheckKey test inside
            // the second clause adds nothing.
            if ((!IsCheckKey) || (IsCheckKey && (keyStatus == 0)))
            {   // 不查KEY，或查了且KEY正常时，连接KEY
                // phKey is overwritten before the error code is known, so a failed connect still
                // replaces the previous handle.
                this.phKey = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_Connect",
                    BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { 0, mode }).ToString();

                // Success is judged from the error code, not from the value GGZY_Connect returned.
                keyStatus = Convert.ToUInt16(this.GGZYKeyOcx.GetType().InvokeMember("GGZY_GetErrorCode",
                    BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[0]));
                if (keyStatus == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns "" for any index; the key is never read.
        /// </summary>
        public override string GetSealInfo(string index)
        {
            try
            {
                return "";
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA获取印章数据异常：" + exception.Message + Environment.NewLine + "SDTZCA获取印章数据异常为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads item 1 of certificate slot 0 through the current phKey, the same call the client
        /// script's ClientSignCertSN makes.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadCertInfoFromKey", BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { this.phKey, 0, 1 }).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA证书获取序列号异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Reads the certificate's unit name (item 20) through the native getcertinfo.dll routine
        /// instead of the COM control. The certificate text comes from the SignCert cache.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                byte[] backInfo = null;
                uint bakLen = 0;
                short sType = 20;   // 20为证书的单位名称
                // Fills the shared cache only when empty, so GetCertConext and this method read
                // the key at most once between them.
                if (string.IsNullOrEmpty(this.SignCert))
                {
                    this.SignCert = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadCertFromKey",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { this.phKey, 0 }).ToString();
                }
                int dft_cert = 1; //获取KEY出来的证书需要传1
                // Size probe: a null buffer with bakLen 0 asks the routine for the needed length.
                // Any nonzero return makes the method return "".
                short nErr = GetStrCertInfo(this.SignCert, sType, backInfo, ref bakLen, dft_cert);
                if (nErr != 0)
                {
                    return "";
                }
                else
                {
                    // The second call fills the buffer. Its return code is assigned but not
                    // checked, so the buffer contents are used as they come back.
                    backInfo = new byte[bakLen];
                    nErr = GetStrCertInfo(this.SignCert, sType, backInfo, ref bakLen, dft_cert);
                    // Copies the first bakLen bytes as updated by the second call. If the first
                    // call reported 40 bytes and the second 32, only 32 are decoded.
                    // Encoding.Default is the system ANSI code page, so the resulting text depends
                    // on the host's locale.
                    byte[] CN = new byte[bakLen];
                    for (var i = 0; i < bakLen; i++)
                    {
                        CN[i] = backInfo[i];
                    }
                    // 字节数组转化为字符串时，要去掉后面没有用到的填充元素
                    string name = Encoding.Default.GetString(CN).Trim();
                    return name;
                }
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA证书获取单位名称异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Item 5 of slot 0. The client script's CertYouXiaoQi reformats the same value with
        /// TranDateForm, but here the raw string is returned as read.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                string rtn = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadCertInfoFromKey", BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { this.phKey, 0,5 }).ToString();
                return rtn;
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA证书获取证书有效期异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is ignored. Item 3 of slot 0 is always returned, the same value the client's
        /// Bfjg reads.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadCertInfoFromKey", BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { this.phKey, 0, 3 }).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA证书获取证书颁发者异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's bytes in Base64, converted from the cached hex text,
        /// and shares the cache with GetCertUnitName.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(this.SignCert))
                {
                    this.SignCert = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadCertFromKey",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { this.phKey, 0 }).ToString();
                }
                return Convert.ToBase64String(this.StrToHexByte(this.SignCert));
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA证书获取签名证书公钥异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Parses pairs of hex digits into bytes after removing spaces. For example, "30 82 01"
        /// becomes "308201" and then bytes 0x30, 0x82, 0x01. Invalid digits make Convert.ToByte
        /// throw, which the caller's catch handles.
        /// </summary>
        private byte[] StrToHexByte(string hexString)   // Str转化为Hex
        {
            hexString = hexString.Replace(" ", "");     // 去掉空格
            if ((hexString.Length % 2) != 0)            // 判断偶数
            {
                hexString += " ";
            }
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 0x10);
            }
            return bytes;
        }


        /// <summary>
        /// nDigest is ignored. On first use it connects in mode 0 without GGZY_CheckKey, and later
        /// calls reuse phKey while flag stays true. The result is the control's signature string
        /// encoded as UTF-8 and then as Base64, which the Base64 branch of DataVerify undoes.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                this.Ischeck = false;
                if (!this.flag)
                {
                    // A failed connect leaves flag false, so the next call tries again. phKey has
                    // still been replaced by the failed attempt.
                    if (this.IsCheckDev(this.Ischeck, 0))
                    {
                        this.flag = true;
                    }
                    else
                    {
                        return "";
                    }
                }

                // The length passed to GGZY_GenSignInfoEx comes from callength, not from a byte
                // count.
                int InDataLen = this.callength(strData);  //原文可能包含汉字，求原文的长度
                string bSignedValue = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_GenSignInfoEx",
                    BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[4] { this.phKey, strData, InDataLen, 0 }).ToString();

                // 再检查有没有出错，没错则返回签名值成功，出错则返回空
                // 获取错误码，0表示无错误
                if (Convert.ToUInt16(this.GGZYKeyOcx.GetType().InvokeMember("GGZY_GetErrorCode", BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[0])) == 0)
                {
                    // The Base64 wraps the characters of the returned text, not a binary
                    // signature. Every signature character is 1 byte in UTF-8 only if it is ASCII.
                    return Convert.ToBase64String(Encoding.UTF8.GetBytes(bSignedValue));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA签名异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        // 返回字符串长度

        private int callength(string inputString)
        {
            // Replaces every match of the pattern with two asterisks and returns the new length.
            // When nothing matches, the result is simply inputString.Length. A Regex object is
            // built on every call.
            Regex regex = new Regex("/[^\x0000-ÿ]/g");
            inputString = regex.Replace(inputString, "**");
            return inputString.Length;
        }

        /// <summary>
        /// nDigest, strAddress, intPort and intSerVerify are unused. Returns "1" only when
        /// GGZY_VerifySignInfoEx returns the text "0", and "0" otherwise or on any exception. Both
        /// branches extract item 7 from the certificate. They differ only in whether StrDs is first
        /// decoded from Base64 to UTF-8 text, reversing the wrapping SignData applies.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                string DS = "";
                string strRetFalg = "";
                bool isCertType = IsBase64String(StrDs); //判断 服务器返回的 签名值 是用证书算法类型

                // strCer arrives as Base64 but GGZY_ReadCertInfoFromStr takes hex text, hence the
                // round trip through bytes.
                string strCert = byteToHexStr(System.Convert.FromBase64String(strCer));//签名证书公钥

                // Only this array's length is used: the original text is passed as a string, but
                // its length is given in Encoding.Default bytes. For example, two Chinese
                // characters count as 4 under a double-byte ANSI code page.
                byte[] bOrgData = Encoding.Default.GetBytes(strOrgData); //转换原文为byte类型

                if (isCertType) //是证书验签
                {
                    byte[] bCert = System.Convert.FromBase64String(StrDs);
                    DS = Encoding.UTF8.GetString(bCert);
                    strCert = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadCertInfoFromStr",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { strCert, 7 }).ToString();  // 读证书里的公钥
                                                                                                                 // GGZY_VerifySignInfoEx参数：验证模式(0-私钥证书 / 1-公钥 /2-LDAP上获取公钥)、签名证书公钥、签名证书公钥长度、签名值、签名值长度、原文、原文长度
                                                                                                                 // 签名证书公钥长度：18列（取值1-2048字节，计算“”内字符串长度）
                    strRetFalg = Convert.ToString(this.GGZYKeyOcx.GetType().InvokeMember("GGZY_VerifySignInfoEx",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { 0, strCert, strCert.Length, DS, DS.Length, strOrgData, bOrgData.Length, 0 }).ToString());
                }
                else //公钥验签
                {
                    strCert = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadCertInfoFromStr",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { strCert, 7 }).ToString();
                    strRetFalg = Convert.ToString(this.GGZYKeyOcx.GetType().InvokeMember("GGZY_VerifySignInfoEx",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { 0, strCert, strCert.Length, StrDs, StrDs.Length, strOrgData, bOrgData.Length, 0 }).ToString());
                }
                // The verify result is compared as text, so any return other than exactly "0"
                // counts as failure.
                if (strRetFalg.Equals("0"))    //Verify Sign OK!
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA验签异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // An exception is reported the same way as a failed verification, as "0".
                return "0";
            }
        }
        //检查是否符合4种codec base64
        public static bool IsBase64String(string input)
        {
            // Only FormatException is caught. An empty string decodes to an empty array and counts
            // as Base64, while null throws ArgumentNullException to the caller.
            try
            {
                Convert.FromBase64String(input);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns "0" for any input without contacting a server; all three arguments are ignored.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                return "0";
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA服务器验签异常：" + exception.Message + Environment.NewLine + "SDTZJCA错误堆栈为：" + exception.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取加密证书公钥(Base64)
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Unlike the signing certificate, the slot-1 certificate is read from the key on every
            // call and not cached.
            try
            {
                string HexCert = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadCertFromKey",
                    BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { this.phKey, 0x1 }).ToString();   // 读Key里的加密证书

                return Convert.ToBase64String(this.StrToHexByte(HexCert));  // Hex转Base64，得到加密证书公钥
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA证书获取加密证书公钥异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If strCertPath names an existing file, it encrypts with that PEM certificate; otherwise
        /// it uses the key's slot-1 certificate through phKey. File.Exists returns false for null
        /// or empty paths, so those take the key path. Errors inside either path are logged and
        /// give "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            int InDataLen = -1;
            int certLen = -1;
            string cert = "";
            string rsEnc;

            if (File.Exists(strCertPath))
            {
                this.ShowLog("\tSDTZCA使用软证书加密");

                // ReadAllText sits outside the try, so a read failure propagates to the caller
                // instead of returning "".
                string certText = File.ReadAllText(strCertPath);
                // Removing the armour lines and line breaks leaves plain Base64 for
                // FromBase64String. Any other whitespace, such as spaces, would still make the
                // decode throw.
                certText = certText.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certText = certText.Replace("\r", "");
                certText = certText.Replace("\n", "");

                try
                {
                    // Certificate bytes are turned into hex text because GGZY_ReadCertInfoFromStr
                    // takes hex input, then item 7 is extracted from it.
                    cert = this.byteToHexStr(System.Convert.FromBase64String(certText));   //base64转换为hex
                    InDataLen = callength(strData);  //明文可能包含汉字，求明文的长度
                    cert = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadCertInfoFromStr",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { cert, 7 }).ToString();
                    certLen = callength(cert);    //加密证书可能包含汉字，求加密证书长度

                    // "0" stands in place of phKey, so this path passes no handle from
                    // GGZY_Connect.
                    rsEnc = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_AsymEncDataEx",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx,
                        new object[6] { "0", cert, certLen, strData, InDataLen, 0 }).ToString();
                }
                catch (Exception exception)
                {
                    this.WriteLog(CABase.LogLevel.Error, "SDTZCA证书公钥加密异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                    rsEnc = "";
                }
            }
            else
            {
                this.ShowLog("\tSDTZCA使用CA锁加密");
                try
                {
                    InDataLen = callength(strData);  //明文可能包含汉字，求明文的长度
                    // Item 7 of slot 1 is read straight from the key, the same value the client
                    // script's Encrypt uses.
                    cert = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadCertInfoFromKey",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { this.phKey, 0x1, 7 }).ToString();
                    certLen = callength(cert);    //加密证书可能包含汉字，求加密证书长度

                    rsEnc = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_AsymEncDataEx",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx,
                        new object[6] { this.phKey, cert, certLen, strData, InDataLen, 0 }).ToString();
                }
                catch (Exception exception)
                {
                    this.WriteLog(CABase.LogLevel.Error, "SDTZCA读Key加密异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                    rsEnc = "";
                }
            }
            return rsEnc;
        }
        /// <summary>
        /// 字节数组转16进制字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private string byteToHexStr(byte[] bytes)
        {
            // Produces two uppercase digits per byte; for example, {0x0A, 0xFF} gives "0AFF". Null
            // gives "". The string is built by repeated concatenation.
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2"); //小写：x2大写：X2
                }
            }
            return returnStr;
        }


        /// <summary>
        /// Uses the same lazy mode-0 connect as SignData. It always calls GGZY_AsymDecDataEx,
        /// whereas the client script's Decrypt switches to GGZY_CompatibleDecrypt when the data
        /// does not start with 'GGZY'.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                //如果没有缓存PIN,提示输入密码
                this.Ischeck = false;
                if (!this.flag)
                {
                    if (this.IsCheckDev(this.Ischeck, 0))
                    {
                        this.flag = true;
                    }
                    else
                    {
                        return "";
                    }
                }

                int InDataLen = this.callength(strData);
                return this.GGZYKeyOcx.GetType().InvokeMember("GGZY_AsymDecDataEx",
                    BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { this.phKey, strData, InDataLen, 0 }).ToString();
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA数据解密异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds a script that defines EpCaObj.prototype methods over the page's GGZYKeyOcx
        /// object. It mirrors the server's connect, read, sign, encrypt and decrypt calls using the
        /// same item and slot numbers. The script's phKey and flag globals play the roles of the
        /// class fields.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();


            // Page-level globals shared by all generated methods: InitClientCert and CheckPin
            // reset or set them, and SignData and Decrypt connect lazily while flag is false.
            sb.AppendLine("var phKey='';var flag=false;");
            #region 必选实现接口

            //CA初始化
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{flag=false;phKey='';var status = $$('GGZYKeyOcx').GGZY_CheckKey();if(status!=0)return false;phKey = $$('GGZYKeyOcx').GGZY_Connect(0,2);status=$$('GGZYKeyOcx').GGZY_GetErrorCode();return status==0;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //读取签名证书序列号
            sb.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn= $$('GGZYKeyOcx').GGZY_ReadCertInfoFromKey(phKey,0,1);$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //点击的时候才提示pin
            sb.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn= getName($$('GGZYKeyOcx'),phKey);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");


            //读取签名证书
            sb.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{var rtn=$$('GGZYKeyOcx').GGZY_ReadCertFromKey(phKey,0); var rtn1 =hex2base64(rtn);$$('[PID]PublicKey').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //读取加密证书
            sb.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{var rtn=$$('GGZYKeyOcx').GGZY_ReadCertFromKey(phKey,1) ;var rtn1 =hex2base64(rtn); $$('[PID]EPublicKey').value=rtn1;return rtn1;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            //读取设备唯一标识符
            sb.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{var rtn= $$('GGZYKeyOcx').GGZY_ReadKeyID(phKey);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //读取使用者密钥标识符 无 C设备验签才需要
            sb.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{$$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            //获取签章信息
            sb.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn=$$('GGZYPdfViewer').GGZYGetSignatureInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            //证书有效期
            sb.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn= $$('GGZYKeyOcx').GGZY_ReadCertInfoFromKey(phKey,0,5);rtn = this.TranDateForm(rtn);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //数据签名[最主要的方法]
            sb.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;if(!flag){ phKey = $$('GGZYKeyOcx').GGZY_Connect(0,0);var status=$$('GGZYKeyOcx').GGZY_GetErrorCode();if(status==0){flag=true;}else{$$('[PID]DS').value='';return '';}}var InDataLen = callength(OrgData);var rtn =$$('GGZYKeyOcx').GGZY_GenSignInfoEx(phKey,OrgData,InDataLen,0) ;var errcode =$$('GGZYKeyOcx').GGZY_GetErrorCode();if(errcode!=0){rtn='';}$$('[PID]DS').value=rtn;return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //服务端数据验签协议接口
            //改成单例，需要发送2次pin码才能验签通过
            sb.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var lpSignerPubKey=$$('GGZYKeyOcx').GGZY_ReadPubKeyFromKey(phKey,0);var signerPubKeyLen=lpSignerPubKey.length;var signedDataLen =SinInfo.length; var originalDatalen =callength(OrgData); var flag=$$('GGZYKeyOcx').GGZY_VerifySignInfoEx(phKey,lpSignerPubKey,signerPubKeyLen,SinInfo,signedDataLen,OrgData, originalDatalen,0);return flag==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //数据加密
            sb.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{var InDataLen=callength(OrgData);var lpEncPubKeyDer=$$('GGZYKeyOcx').GGZY_ReadCertInfoFromKey(phKey,1,7);var EncPubKeyDerLen=callength(lpEncPubKeyDer);var rtn = $$('GGZYKeyOcx').GGZY_AsymEncDataEx(phKey,lpEncPubKeyDer,EncPubKeyDerLen,OrgData,InDataLen,0); return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //data解密
            sb.AppendLine(@"EpCaObj.prototype.Decrypt = function(JiaMiData){try{if(!flag){ phKey = $$('GGZYKeyOcx').GGZY_Connect(0,0);var status=$$('GGZYKeyOcx').GGZY_GetErrorCode();if(status==0){flag=true;}else{return '';}} var rtn ='';if(JiaMiData.indexOf('GGZY')==0) {var JiaMiDataLength = callength(JiaMiData); rtn = $$('GGZYKeyOcx').GGZY_AsymDecDataEx(phKey,JiaMiData,JiaMiDataLength,0); }else{rtn = $$('GGZYKeyOcx').GGZY_CompatibleDecrypt(phKey,JiaMiData,2,0);} return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            //证书颁发者信息
            sb.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ var rtn= $$('GGZYKeyOcx').GGZY_ReadCertInfoFromKey(phKey,0,3);return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //CA锁密码校验
            sb.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{if(pwd=='')return 2; var status = $$('GGZYKeyOcx').GGZY_CheckKey();if(status!=0)return 0;phKey = $$('GGZYKeyOcx').GGZY_Connect1(0,pwd);status=$$('GGZYKeyOcx').GGZY_GetErrorCode();if(status==0){flag = true;return 1;}return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");


            #endregion
            #region 自定义方法接口
            //Str转bytes
            sb.AppendLine(@"function Str2Bytes(str){try{var pos = 0;var len = str.length;if(len %2 != 0){return null; }len /= 2;var hexA = new Array(); for(var i=0; i<len; i++){var s = str.substr(pos, 2);  var v = parseInt(s, 16);  hexA.push(v);  pos += 2; } return hexA;}catch(ex){ThrowEx('转二进制流失败!');}}");
            //转化日期格式
            sb.AppendLine(@"EpCaObj.prototype.TranDateForm = function (data) {try{var rtn = data.substring(0, 4) + ""-"" + data.substring(5, 7) + '-' + data.substring(8, 10) + "" "" + data.substring(11, 13) + "":"" + data.substring(14, 16) + "":"" + data.substring(17, 19);return rtn;}catch(ex){ThrowEx('转换证书有效期格式出现异常！');}}");


            //新增方法8.3版本解决msg008内无法删除
            sb.AppendLine("EpCaObj.prototype.ClientEnCertSN = function () {try{ var rtn= $$('GGZYKeyOcx').GGZY_ReadCertInfoFromKey(phKey,1,1);return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //获取使用者DN项
            sb.AppendLine(@"EpCaObj.prototype.GetUserDN = function () {try{var rtn =$$('GGZYKeyOcx').GGZY_ReadCertInfoFromKey(phKey,0,6);return rtn;}catch(ex){ThrowEx('获取使用者DN项出现异常！');}}");
            #endregion
            return sb;

        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The first tag uses the same CLSID the server instantiates. The second creates the
            // viewer object that the script's QianZhangInfo reads signature information from.
            sb.AppendLine("<object classid='clsid:D28F551F-2616-4FB0-BCC3-ED208B6FC58F' width='0' height='0' id='GGZYKeyOcx'></object>");
            sb.AppendLine("<object classid='clsid:8537D1E8-73B4-4060-8AC5-8817E3344C8F' width='0' height='0' id='GGZYPdfViewer' ></object>");

            return sb;
        }

        public override string EpClientAxdName()
        {
            // Returns an empty name for any call.
            return "";

        }


        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb2 = new StringBuilder();
            // Depends on HttpContext.Current, so calling outside an ASP.NET request throws, since
            // there is no catch here. TrimEnd plus "/" normalises the path: "/app/" and "/app"
            // both become "/app/", and "/" stays "/".
            string appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb2.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/getcertinfo.js\"></script>");
            return sb2;

        }

        public override string ZhengShuType()
        {
            // Constant "2" for this implementation.
            return "2";
        }

        /// <summary>
        /// Recreates the control, replacing the old instance, then requires a passing key check and
        /// a mode-2 connect before GGZY_Connect1 is called with the PIN. Returns 1 on success, 0 on
        /// a failed check or PIN, and 2 on an exception.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                #region GlobalSign改版[校验PIN码的时候只需要ca+pin,所有签名的方法需要根据pin码重新实始化ca]
                Type keyOcxType = Type.GetTypeFromCLSID(new Guid("D28F551F-2616-4FB0-BCC3-ED208B6FC58F"));
                this.GGZYKeyOcx = Activator.CreateInstance(keyOcxType);

                this.Ischeck = true;
                if (this.IsCheckDev(this.Ischeck, 2))
                {
                    // 注意：需要根据操作员PIN码重新初始ca
                    phKey = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_Connect1",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { 0, strPwd }).ToString();

                    // 取错误码，0表示无错误
                    int errorCode = Convert.ToUInt16(this.GGZYKeyOcx.GetType().InvokeMember("GGZY_GetErrorCode",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[0]));
                    if (errorCode == 0)
                    {
                        flag = true;
                        return 1;
                    }
                }

                return 0;
                #endregion
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA驱动密码校验失败：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return 2;  // 2 表示异常   
            }
        }
        public override int GetCerType()
        {
            // Constant 1 for this implementation.
            return 1;
        }
        /// <summary>
        /// Recreates the control and reconnects in mode 2 just to read the key ID, overwriting
        /// phKey. flag is left as it was, so a later SignData that finds flag true signs with this
        /// mode-2 handle. Returns "" when the check or connect fails.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                string rtn = "";

                Type keyOcxType = Type.GetTypeFromCLSID(new Guid("D28F551F-2616-4FB0-BCC3-ED208B6FC58F"));
                this.GGZYKeyOcx = Activator.CreateInstance(keyOcxType);

                this.Ischeck = true;
                if (this.IsCheckDev(this.Ischeck, 2))
                {
                    rtn = this.GGZYKeyOcx.GetType().InvokeMember("GGZY_ReadKeyID",
                        BindingFlags.InvokeMethod, null, this.GGZYKeyOcx, new object[] { this.phKey }).ToString();
                }

                return rtn;
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "SDTZCA驱动获取硬件介质号异常：" + exception.Message + Environment.NewLine + "SDTZCA错误堆栈为：" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed sample entries, labelled original
        /// data, public key and signature value. Nothing in the class reads these values.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>() {
                { "数据原文","MQ=="},
                { "数据公钥","MIIDJTCCAsugAwIBAgIIIBkBKQCCUoUwCgYIKoEcz1UBg3UwZjELMAkGA1UEBhMCQ04xETAPBgNVBAgMCFNIQU5ET05HMQ4wDAYDVQQHDAVKSU5BTjENMAsGA1UECgwEU0RDQTENMAsGA1UECwwEU0RDQTEWMBQGA1UEAwwNU2hhbkRvbmdTTTJDQTAeFw0xOTAxMjkwMTMwNTdaFw0yMDAxMjkwMTMwNTdaMFkxDzANBgNVBAMMBuW8oOS4iTEcMBoGA1UECwwTSTMyMDU4MjE5NjUwNzIzMDI3MjEOMAwGA1UEBwwFamluYW4xCzAJBgNVBAgMAlNEMQswCQYDVQQGDAJDTjBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABA931GnE5x7dUQsRjPjOMe90qfozD7E/Mu7GItm5Ptg3JgxUYUGIbgtv5QP6rdjykVq5QPxmhG1AfacwWVSDPb+jggFuMIIBajAfBgNVHSMEGDAWgBSJzZDq+H9VFugTtlwhIy75urVO3TAdBgNVHQ4EFgQU0xFY924QuTaSEkQY9eMjoaRQq6EwCQYDVR0TBAIwADBCBgNVHR8EOzA5MDegNaAzhjFodHRwOi8vMjIxLjIxNC41LjY2OjgwODgvU2hhbkRvbmdTTTJDQS9TTTJDUkwuanNwMFkGCCsGAQUFBwEBBE0wSzBJBggrBgEFBQcwAYY9aHR0cDovLzIyMS4yMTQuNS42Njo4MDg4L1NoYW5Eb25nU00yQ0EvZG93bmxvYWQvU00yQ0FjZXJ0LmNlcjBWBgNVHSAETzBNMEsGCisGAQQBgZJIAQowPTA7BggrBgEFBQcCARYvaHR0cDovL3d3dy5zZGNhLmNvbS5jbi9VcGxvYWRGaWxlcy9TRENBLUNQUy5wZGYwDgYDVR0PAQH/BAQDAgbAMBYGCCqBHIbvOwIBBAoTCFNEMTQwMTY1MAoGCCqBHM9VAYN1A0gAMEUCIQDwCrnpNkfDAB/uDEI0VnqdWQ7NUkbwHgIgpniP1ijkvQIgdqcJrd0Dht5jCsfO4hBw6VsytwT/E1IAP1AnRmzvAPI="},
                { "数据签名值","30450220009B23F609F0259772975CA6036C1B00F38675ACA10AD6157004D22C15A6AC83022100C332E4F5587CFD8C15033B72DD80EABD944EA85DF93CD8D4EC3FEADC00C4A0BF"},
            };
            return dic;
        }

        public override bool NeedRootCheck()
        {
            // Constant false for this implementation.
            return false;
        }

        /// <summary>
        /// Returns "" unless a process with the given name is running. It then issues a GET to a
        /// fixed local endpoint and returns the PicBase64String property of the JSON reply. A
        /// non-empty strjson replaces the endpoint only if it is an absolute URI whose scheme, host
        /// and port match the default, compared case-insensitively. For example, the same host on
        /// another port returns "". A missing property or malformed JSON throws, which is logged,
        /// and "" is returned.
        /// </summary>
        public override string EpCAFunction(string strjson)
        {
            try
            {
                if (Process.GetProcessesByName("QtHstmeeting").Length == 0)
                {
                    return "";
                }
                string uri = "http://localhost:7999/api/hi?res=YOUR_RES_TOKEN&k=aaaa";

                if (!string.IsNullOrEmpty(strjson))
                {
                    ComFunction.ShowLog("url: " + uri);
                    Uri target;
                    Uri defaultUri = new Uri(uri);
                    if (!Uri.TryCreate(strjson, UriKind.Absolute, out target)
                        || Uri.Compare(target, defaultUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        return "";
                    }
                    uri = strjson;
                }

                // ServicePointManager.Expect100Continue is process-wide, so this setting affects
                // every later HttpWebRequest in the application, not just this one.
                ServicePointManager.Expect100Continue = false;

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "GET";
                request.ContentType = "application/json";
                // With redirects disabled, a 3xx reply is returned as the response itself, and its
                // body is then parsed as JSON.
                request.AllowAutoRedirect = false;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                ComFunction.ShowLog("Status Code: " + response.StatusCode);

                Stream receiveStream = response.GetResponseStream();
                StreamReader readStream = new StreamReader(receiveStream);

                string data = readStream.ReadToEnd();
                ComFunction.ShowLog("Response Data: " + data);
                JObject dynData = JObject.Parse(data);

                response.Close();
                // The indexer returns null when the property is absent, so ToString throws and the
                // catch returns "". The response is closed only on the success path.
                return dynData["PicBase64String"].ToString();
            }
            catch (Exception ex)
            {
                ComFunction.ShowLog("获取图片数据异常...." + ex.Message);
                return "";
            }

        }
    }
}
