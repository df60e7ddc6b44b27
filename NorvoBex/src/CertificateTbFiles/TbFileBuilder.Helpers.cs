/*
 * Gives TbFileBuilder its file signing and verification, simple comma-field parsing, XML fragment
 * writing, and reversible hex-encoded string encryption, plus many overrides that return fixed
 * values. File signing hashes the file through ComFunction.HashFile and hands the hex digest to
 * SignData; verification hashes the same way and passes the digest to DataVerify. EncryptStr
 * builds a text from a caller prefix, the processor identifier from GetMacAddress, the data and a
 * timestamp, enciphers it with BlockCipher and hex-encodes the result with NibbleToHexChar.
 * DecryptEx reverses the hex step with HexCharToNibble, deciphers with the same key and appends
 * the text to the caller's StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Management;
using NorvoBex;

namespace CertificateTbFiles
{
    abstract partial class TbFileBuilder:CABase
    {
        #region 日志处理--保护
        /// <summary>
        /// 调试日志
        /// </summary>
        /// <param name="debuginfo"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("下次去掉")]
        protected void LogInfo(string debuginfo)
        {
			// Forwards the text to WriteLog at Info level and adds nothing else.
			WriteLog(LogLevel.Info, debuginfo);
        }

        #endregion
        
        #region 映像文件的操作--公有
        /// <summary>
        /// 对"文件"中的数据进行"数字签名"(SHA1摘要)
        /// 返回"签名信息"
        /// </summary>
        /// <param name="szSrcFile">"源文件"路径及文件名</param>
        /// <param name="iMode">未使用</param>
        /// <returns>签名信息</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
         [Obsolete("应该用重载方法")]
        public string SignFileSha1(string szSrcFile, short iMode)
        {
            string szFileHashHEX;
            // The digest is fixed to SHA1 here, and iMode is never read.
            szFileHashHEX = ComFunction.HashFile(szSrcFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
            ShowLog("摘要" + szFileHashHEX);
            // The hex digest text, not the file bytes, is what gets signed, with mode 0.
            return SignData(szFileHashHEX, 0);
        }
        /// <summary>
        /// 对"文件"中的数据进行"数字签名"
        /// 返回"签名信息"
        /// </summary>
        /// <param name="szSrcFile">"源文件"路径及文件名</param>
        /// <param name="iMode">"摘要算法模式"</param>
        /// <returns>签名信息</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignFile(string szSrcFile, AlvorioCAType.EpCreateTBFileHashMode iMode)
        {
            string szFileHashHEX;
            // Same flow as SignFileSha1, but the caller picks the digest algorithm.
            szFileHashHEX = ComFunction.HashFile(szSrcFile, iMode);
            ShowLog("摘要" + szFileHashHEX);
            return SignData(szFileHashHEX, 0);
        }
        /// <summary>
        /// 验证映像文件签名信息的正确性(SHA1摘要)
        /// </summary>
        /// <param name="szSrcFile">源映像文件路径及文件名</param>
        /// <param name="szCertB64">用于验证签名信息的证书(Base64编码或16进制编码的证书内容, 如果证书以Base64或16进制编码且包含证书头和证书尾需要将头和尾去掉)</param>
        /// <param name="szSignatureInfo">签名信息</param>
        /// <returns>验证结果</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string FileVerify(string szSrcFile, string szCertB64, string szSignatureInfo, short iCertFormat,
                      string szCertChainB64, short iCertChainFormat, short iIsCheckRevocation)
        {
            string szFileHashHEX;
            // The digest is always SHA1 here, so it only matches signatures made by SignFileSha1
            // or by SignFile called with SHA1 mode.
            szFileHashHEX = ComFunction.HashFile(szSrcFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
            return DataVerify(szFileHashHEX, szCertB64, szSignatureInfo, iCertFormat, szCertChainB64, iCertChainFormat, iIsCheckRevocation);
        }
        #region XML--公有
        /// <summary>
        /// 获得XML报文内容中的字段分隔符
        /// </summary>
        /// <returns></returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSeparatorC()
        {
            // Returns the ProviderName value as the separator.
            return ProviderName;
        }
        /// <summary>
        /// 获得常用报文内容中的字段分隔符
        /// </summary>
        /// <returns></returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSeparator()
        {
            // Returns the ContainerName value as the separator.
            return ContainerName;
        }
        /// <summary>
        /// 获取AttachContent的内容
        /// </summary>
        /// <param name="strInfo">原内容</param>
        /// <param name="strItem">项目标识</param>
        /// <returns></returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        protected string FindFieldValue(string strInfo, string strItem)
        {
            string[] strInf;

            // Fields are comma-separated, and each field is the item tag followed directly by its
            // value.
            strInf = strInfo.Split(','); 
            foreach (string str in strInf)
            {
                if (str.StartsWith(strItem))
                {
                    // The first field that starts with the tag wins; e.g. strInfo "A=1,B=2" and
                    // strItem "B=" give "2".
                    return str.Substring(strItem.Length);
                }
            }
            // No field starts with the tag, so the caller gets an empty string rather than null.
            return "";

        }
        /// <summary>
        /// 将内容以XML节点的形式写入文件
        /// </summary>
        /// <param name="saveStream">目标文件流</param>
        /// <param name="tagName">节点名</param>
        /// <param name="UserData">节点内容</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void WriteXmlSection(FileStream saveStream, string tagName, string UserData)
        {
            // The three writes must stay in this order because each one appends at the stream's
            // current position.
            WriteUtf8(saveStream, "<" + tagName + ">");
            WriteUtf8(saveStream, ComFunction.ReplaceXmlSpc(UserData));
            WriteUtf8(saveStream, "</" + tagName + ">");
        }
        /// <summary>
        /// 将内容以XML节点的形式写入文件(另一种起始标记)
        /// </summary>
        /// <param name="saveStream">目标文件流</param>
        /// <param name="tagName">节点名</param>
        /// <param name="UserData">节点内容</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void WriteXmlSectionVariant(FileStream saveStream, string tagName, string UserData)
        {
            // Same as WriteXmlSection, except that the opening tag is closed with a resource text
            // instead of ">".
            WriteUtf8(saveStream, "<" + tagName + LocalizedResources.TextResources.tBpGVyvFAV(7854));
            WriteUtf8(saveStream, ComFunction.ReplaceXmlSpc(UserData));
            WriteUtf8(saveStream, "</" + tagName + ">");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void WriteUtf8(FileStream saveStream, string strInfo)
        {
            // Encoding.UTF8.GetBytes emits no byte-order mark, so repeated calls join into one
            // continuous UTF-8 stream.
            byte[] infobyte = System.Text.Encoding.UTF8.GetBytes(strInfo);
            saveStream.Write(infobyte, 0, infobyte.Length);
        }
        #endregion
        #endregion
        
        #region 硬件管理--私有
        #region 硬件管理--公有

        /// <summary>
        /// 获得设备信息
        /// </summary>
        /// <returns>设备标识：能唯一标识UKEY/加密机</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {            
            // Returns an empty identifier unconditionally.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string szLic)
        {
            return "";
        }
        /// <summary>
        /// 获得设备签名信息
        /// </summary>
        /// <returns>设备签名信息：用于表示证书的颁发者</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSignatureInfo(string szLic)
        {
            return "";
        }
        /// <summary>
        /// 获得证书公钥颁发机构信息
        /// </summary>
        /// <returns>证书信息：获得证书公钥颁发机构信息</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSKID()
        {            
            return "";
        }

        /// <summary>
        /// 获得证书签名信息
        /// </summary>
        /// <returns>空的证书信息集合</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Each call hands back a new, empty dictionary.
            return new Dictionary<string, string>();
        }
        #endregion
        #endregion

        #region 证书管理--公用

        /// <summary>
        /// 检查key
        /// </summary>
        /// <returns></returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckKey()
        {
            // Returns "0" unconditionally.
            return "0";
        }
        /// <summary>
        /// 检查key,存在返回1；不存在返回0;等于空返回-1
        /// </summary>
        /// <returns></returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            // Returns "1" unconditionally, which the summary above calls the "exists" result.
            return "1";
        }
        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <param name="sCertContent"></param>
        /// <param name="X509Struct">SUBJECT-:证书主题信息,ISSUER-:证书颁发者信息,SERIALNUMBER-:证书序列号,NOTAFTER-:证书有效截止期</param>
        /// <returns></returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("重写代码，逻辑一塌糊涂，不允许再用！")]
        public override string GetCertContent(string sCertContent, AlvorioCAType.X509Struct X509Struct)
        {
            try
            {
                // The text is turned into UTF-8 bytes and parsed as a certificate; a parse failure
                // lands in the catch and yields "".
                byte[] certbyte = System.Text.Encoding.UTF8.GetBytes(sCertContent);
                X509Certificate2 mcert = new X509Certificate2(certbyte);
                switch (X509Struct)
                {
                    case NorvoBex.AlvorioCAType.X509Struct.SUBJECT:
                        return mcert.Subject;
                    case NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER:
                        return mcert.SerialNumber;
                    case NorvoBex.AlvorioCAType.X509Struct.NOTAFTER:
                        // DateTime.ToString with no format uses the current culture, so the text
                        // differs between machines.
                        return mcert.NotAfter.ToString();
                    case NorvoBex.AlvorioCAType.X509Struct.ISSUER:
                        return mcert.Issuer;
                    default:
                        return "";
                }
            }
            catch (Exception)
            {
                // Any exception, including a bad certificate, is reported as an empty string.
                return "";
            }
        }
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return true;
        }

        /// <summary>
        /// PIN码终端
        /// </summary>
        /// <returns>9为不验证,即不需要输入密码,   1-4对应1级到4级</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            // 9 means no PIN is required, per the summary above.
            return 9;
        }
        /// <summary>
        /// 客户端是否静默
        /// </summary>
        /// <returns>返回是否静默</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsSilentInstall()
        {
            return true;
        }
        #endregion

        #region 证书管理--私有

        /// <summary>
        /// 获得证书主题项
        /// </summary>
        /// <returns></returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSubject()
        {
            return "";
        }

        /// <summary>
        /// 服务器端解密
        /// </summary>
        /// <param name="szSymKeyB64Enc">交易签名私钥加密的文件对称密钥密文</param>
        /// <returns>此处不解密，返回空</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptDataOnServer(string szSymKeyB64Enc)
        {
            return "";
        }

        #endregion
        #region 华为PAD用代码--4D2错误问题--下面代码禁止修改

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int Repair4D2(int err)
        {
            return 0;
        }

        #endregion

        #region 对称加密相关（对外接口）
        /// <summary>
        /// 加密字符串数据
        /// </summary>
        /// <param name="sData">要加密的字符串数据</param>
        /// <param name="sPriKeyYZ">加在明文前的因子</param>
        /// <param name="encoding">字符编码</param>
        /// <returns>十六进制形式的密文</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EncryptStr(string sData, string sPriKeyYZ, System.Text.Encoding encoding)
        {
            // Size of the ciphertext buffer in bytes, so the padded plaintext must not exceed
            // 10240 bytes.
            const int strCBMaxLen = 10240;

            BlockCipher DesAlg = new  BlockCipher();//生成加密类

            byte[] encodebyte = new byte[strCBMaxLen];//生成10K的字节空间

            // Two hex characters per ciphertext byte; the array starts zeroed, which the trimming
            // loop below relies on.
            char[] outstr = new char[strCBMaxLen * 2];//加密后的字符串

            string KEYSTR = "<ENCRYPTION_KEY>";//密钥
                                                                                                
            DesAlg.iHEIHoMEHq(encodebyte, 0, strCBMaxLen, 0);//初始化encodebyte

            byte[] encbyte;
            int declen, keylen;
            byte tmpchar;

            int i = 0;
            string DataMAC;
            byte[] keybyte;

            // Joins prefix, processor identifier, data and a formatted current time with a
            // resource separator, so equal inputs give different ciphertexts at different times.
            DataMAC = sPriKeyYZ + LocalizedResources.TextResources.tBpGVyvFAV(122) + GetMacAddress() + LocalizedResources.TextResources.tBpGVyvFAV(122) + sData + LocalizedResources.TextResources.tBpGVyvFAV(122) + System.DateTime.Now.ToString(LocalizedResources.TextResources.tBpGVyvFAV(7964));//生成服务器的加密mac

            encbyte = encoding.GetBytes(DataMAC);
            declen = encbyte.Length;//明文的长度
            keybyte = encoding.GetBytes(KEYSTR);//编码密钥
            keylen = keybyte.Length;//编码密钥的长度
            // Rounds the byte length up to a multiple of 8 for the 8-byte blocks; e.g. 13 bytes
            // become (13+7)&~7 = 16, and 16 stays 16.
            declen = (int)((declen + 7) & ~7);//按8字节对齐
            // Since declen is already a multiple of 8, afterdeclen equals it.
            int afterdeclen = declen / 8 * 8;//求加密后的长度
            if (declen % 8 > 0)
            {
                afterdeclen += 8;
            }
            
            // Called with false here, while DecryptEx calls it with true on the same key bytes.
            DesAlg.k4AIgPwhi7(encodebyte, encbyte, declen, keybyte, keylen, false);//将加密后的MAC赋给encodeByte
            
            // High nibble first, then low; e.g. byte 0x3C gives '3' then 'C', so the output is
            // upper-case hex of length 2 × afterdeclen.
            for (i = 0; i < afterdeclen; i++)//将字节形式的数据转换为字符数
            {
                tmpchar = (byte)(encodebyte[i] >> 4);

                outstr[i * 2] = (char)NibbleToHexChar(tmpchar);

                tmpchar = (byte)(encodebyte[i] &15);

                outstr[i * 2 + 1] = (char)NibbleToHexChar(tmpchar);
            }
            string sEncode = "";
            // Stops at the first zero character, which is where the hex loop stopped writing, so
            // only the 2 × afterdeclen written characters are kept.
            for (int j = 0; j < outstr.Length; j++)//将字符串的结束符及之后的字符过滤掉
            {
                if (outstr[j] == 0)
                {
                    break;
                }
                sEncode += outstr[j];
            }
            return sEncode;//返回密文
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EncryptStr(string sData, string sKeyCertB64)
        {
            // Uses the system default ANSI encoding, so the ciphertext bytes depend on the
            // machine's code page when the data is not ASCII.
            return EncryptStr(sData, sKeyCertB64,System.Text.Encoding.Default);
        }

        /// <summary>
        /// 该函数将4位数值转换为十六进制字符
        /// </summary>
        /// <param name="tmpchar"></param>
        /// <returns></returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte NibbleToHexChar(byte tmpchar)
        {
            // Values 0–9 map to '0'–'9' by adding 48.
            if (tmpchar >= 0 && tmpchar <= 9)
            {
                tmpchar += (byte)48;
            }
            else
            {
                // Values 10–15 map to 'A'–'F' by adding 55; e.g. 12 gives 67, 'C'.
                tmpchar += (byte)(65 - 10);
            }
            return tmpchar;
        }
        /// <summary>
        /// 该函数将十六进制字符转换为4位数值
        /// </summary>
        /// <param name="tmpchar"></param>
        /// <returns></returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte HexCharToNibble(byte tmpchar)
        {
            // Inverse of NibbleToHexChar; it expects the upper-case hex that EncryptStr produces.
            if (tmpchar >= '0' && tmpchar <= '9')
            {
                tmpchar -= (byte)48;
            }
            else
            {
                // Anything that is not a digit has 55 subtracted, so 'A'–'F' become 10–15.
                tmpchar -= (byte)(65 - 10);
            }
            return tmpchar;
        }

        /// <summary>
        /// 获取本机cpu ID
        /// </summary>
        /// <returns>返回本机cpu ID</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetMacAddress()
        {
            try
            {
                string sCpuInfo = "";
                // Queries WMI for Win32_Processor instances through System.Management.
                ManagementClass cimobject = new ManagementClass("Win32_Processor");//获取CPU序列号代码 
                ManagementObjectCollection moc = cimobject.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Only processors reporting IsHyperThreadCapable are used; if none do, the
                    // result is an empty string.
                    if ((bool)mo["IsHyperThreadCapable"])
                    {
                        // Takes ProcessorId from the first qualifying processor and turns commas
                        // into the resource separator text.
                        sCpuInfo = mo["ProcessorId"].ToString().Replace(",", LocalizedResources.TextResources.tBpGVyvFAV(122));
                        break;
                    }
                }
                moc = null;
                cimobject = null;

                // Removes every occurrence of that separator text, so the identifier contains
                // neither commas nor the separator used in EncryptStr.
                return sCpuInfo.Replace(LocalizedResources.TextResources.tBpGVyvFAV(122), "");
            }
            catch
            {
                // Any WMI failure yields the fixed fallback "017" instead of an exception.
                return "017";
            }
        }
        #endregion
        #region 明文解密相关(对外接口)	
        /// <summary>
        /// 该函数用于解密被DES加密的字符串
        /// </summary>
        /// <param name="sData">传入被DES加密后的字符串</param>
        /// <param name="strMAC">传出的解密后的MAC值</param>
        /// <returns>返回空</returns>
         [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptEx(string sData, StringBuilder strMAC)
        {
            // Holds the ciphertext bytes; the hex input must be at most 40960 characters so that
            // half of it fits.
            byte[] decbyte = new byte[20480];

            BlockCipher DesAlg = new BlockCipher();

            string KEYSTR = "<ENCRYPTION_KEY>";

            byte[] keybyte = System.Text.Encoding.UTF8.GetBytes(KEYSTR);
            byte[] tempdec = System.Text.Encoding.UTF8.GetBytes(sData);

            // keylen counts characters of KEYSTR, while keybyte holds its UTF-8 bytes.
            int declen = sData.Length, keylen = KEYSTR.Length;
            int Len = declen / 2;   //decbyte前declen/2个内存单元存放接收到需转换为字符的字节数据

            for (int i = 0; i < Len; i++)   //将加密后的数据转换为字节，准备解密
            {
                // Each pair of hex characters becomes one byte, high nibble first; e.g. "3C" gives
                // 0x3C; an odd trailing character is ignored.
                decbyte[i] = (byte)((HexCharToNibble(tempdec[i * 2]) << 4) | HexCharToNibble(tempdec[i * 2 + 1]));
            }

            byte[] encbyte = new byte[20480];

            // Passes true, in contrast to the false in EncryptStr, and writes the result into
            // encbyte.
            DesAlg.k4AIgPwhi7(encbyte, decbyte, Len, keybyte, keylen, true);

            string strOut = System.Text.Encoding.UTF8.GetString(encbyte);
            // Cuts the decoded text at the first NUL when it is not at position 0; unused buffer
            // bytes decode to NULs.
            if (strOut.IndexOf('\0') > 0)
            {
                strOut = strOut.Substring(0, (strOut.IndexOf('\0')));
            }
            // TrimEnd also strips trailing NULs left when the text began with a NUL; the result
            // reaches the caller only through strMAC, while the return value is always empty.
            strMAC.Append(strOut.TrimEnd('\0'));//strMAC为解密后的MAC值
            return "";//返回
        }



        #endregion
    }
}
