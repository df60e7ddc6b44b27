/*
 * Provides shared helpers for the CA signer classes. It finds a digest marker inside a signed
 * container file, hashes files before passing the hash to SignData or DataVerify, and writes
 * tagged sections as UTF-8. It also hex-encodes cipher output built from certificate hex, a disk
 * signature, the caller's text and a timestamp. SeekToMarker works on a FileStream owned by the
 * caller and leaves its position just past the last matched marker, so the caller reads from
 * there. EncryptStr and DecryptEx share one key and the nibble helpers, and DecryptEx undoes
 * EncryptStr's hex step before its cipher call.
 */
using NorvoBex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

#pragma warning disable IDE0060

namespace App.DeviceCertificates
{
    internal abstract partial class CaSignerBase : CABase
    {
        /// <summary>
        /// 在文件中查找摘要标识，并将文件流定位到标识之后。
        /// </summary>
        /// <returns>摘要算法标志</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte SeekToMarker(FileStream fileStream, int attachIndex, int attachCount, string version = "3", AlvorioCAType.EpCreateTBFileOrgFileType mode = AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, long digestindex = 0)
        {
            // When the version is empty or the attachment count is zero, both are recovered from
            // the file head; passing attachCount 0 forces this even when a version is given.
            if (version == "" || attachCount == 0)
            {
                //根据规则，从文件里提取正确的文件个数
                var buffer = new byte[1024];
                // Only the first 1024 bytes are inspected, so the XML tag and the attachCount
                // attribute must appear within them; a shorter read leaves zero bytes that decode
                // as NUL characters.
                fileStream.Read(buffer, 0, buffer.Length);
                var fileHead = Encoding.UTF8.GetString(buffer);

                if (fileHead.Contains(ComFunction.XMl_TAG))
                {
                    // Finding the XML tag switches to the V4 indicator, which selects the V4
                    // branches below; without the tag the passed version is kept, even if empty.
                    version = ComFunction.V4_INDICATA;
                }
                // Takes the digits of the first attachCount="..." attribute; a head containing
                // attachCount="3" yields 3.
                Regex reg = new Regex(@"attachCount=""(\d+)"".*", RegexOptions.Singleline);
                Match mc = reg.Match(fileHead);
                if (mc.Success)
                {
                    try
                    {
                        attachCount = Convert.ToInt32(mc.Groups[1].Value);
                    }
                    catch (Exception)
                    {
                        // Digits that overflow Int32 end up here, and the conversion error is
                        // replaced by this message.
                        throw new Exception("附件个数提取出错！");
                    }
                }
                else
                    throw new Exception("读取附件个数失败！");

                // The probe read moved the position, so rewinding lets the marker scan start from
                // byte 0.
                fileStream.Seek(0, SeekOrigin.Begin);//重新找到数据开始的位置。
            }

            // Holds the markers that must be found one after another; the scan consumes them from
            // the front.
            var list = new List<string>();

            byte digestFlag = 60;

            // string.Compare is a culture-sensitive string comparison, and versions ordering
            // before the V4 indicator take the older layout.
            if (string.Compare(version, ComFunction.V4_INDICATA) < 0)
            {
                if (mode == AlvorioCAType.EpCreateTBFileOrgFileType.EpCreateOrgBaseTBFile)
                {
                    // The older layout cannot serve the EpCreateOrgBaseTBFile mode, so it is
                    // rejected before any scanning.
                    throw new Exception("文件版本与加签不一致，无法处理摘要");
                }

                list.Add(ComFunction.version3age);
                digestFlag = 60;
                // attachIndex -1 keeps flag 60 and adds no middle markers, so only the version
                // marker is sought.
                if (attachIndex == -1)
                {
                    digestFlag = 60;
                }
                else
                {
                    // Example with attachCount 3: attachIndex 2 is the last attachment and gets
                    // 60, while 0 and 1 get 42; the loop then adds one middle marker per earlier
                    // attachment so the scan passes them.
                    digestFlag = attachIndex + 1 == attachCount ? (byte)60 : (byte)42;

                    for (int i = 0; i < attachIndex; i++)
                    {
                        list.Add(ComFunction.m_strMiddleAbstrac);
                    }
                }
            }
            else if (mode == AlvorioCAType.EpCreateTBFileOrgFileType.EpCreateOrgBaseTBFile)
            {
                list.Add(ComFunction.version3age);
                // In this mode the flag is the first character of the tag marker as a byte, and
                // attachCount plays no part.
                digestFlag = (byte)ComFunction.m_strTagnAbstract[0];

                for (int i = 0; i < attachIndex; i++)
                {
                    list.Add(ComFunction.m_strMiddleAbstrac);
                }
            }
            else
            {
                list.Add(ComFunction.version3age);
                // The V4 layout needs the tag marker once more than attachIndex: attachIndex 2
                // gives the version marker followed by three tag markers.
                list.Add(ComFunction.m_strTagnAbstract);
                digestFlag = 60;
                if (attachIndex == -1)
                {
                    digestFlag = 60;
                }
                else
                {
                    digestFlag = attachIndex + 1 == attachCount ? (byte)60 : (byte)42;

                    for (int i = 0; i < attachIndex; i++)
                    {
                        list.Add(ComFunction.m_strTagnAbstract);
                    }
                }
            }

            int byteRead = 0;
            // Reads in 1 MiB chunks; index tracks progress inside list[0] and is kept across
            // chunks, so a marker split over a chunk boundary still matches.
            int intArraySize = 1048576;
            byte[] mydata = new byte[intArraySize];
            int index = 0;
            do
            {
                byteRead = fileStream.Read(mydata, 0, intArraySize);
                for (int i = 0; i < byteRead; i++)
                {
                    // Marker characters are compared with raw file bytes one at a time.
                    if (list[0][index] == mydata[i])
                    {
                        index++;
                        if (index == list[0].Length)
                        {
                            // A completed marker is dropped and matching restarts at the start of
                            // the next one.
                            list.RemoveAt(0);
                            index = 0;
                            if (list.Count == 0)
                            {
                                // The stream sits at the end of the chunk, so moving back by the
                                // unread tail leaves it just after the last marker byte; byteRead
                                // 1000 with the match ending at i 99 moves back 900.
                                fileStream.Position -= byteRead - i - 1;
                                return digestFlag;
                            }
                        }
                    }
                    else
                    {
                        index = 0;
                    }
                }
            } while (byteRead > 0);
            // Reached when the file ends before every marker has been matched.
            throw new Exception("从文件中获取摘要标识失败");
        }
        /// <summary>
        /// 兼容之前的写法，输出日志级别统一为info
        /// </summary>
        /// <param name="tipStr"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("下次去掉")]
        protected void WriteInfoLog(string tipStr)
        {
            // Forwards the text at Info level.
            WriteLog(LogLevel.Info, tipStr);
        }
        [Obsolete("应该用重载方法")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string SignFileWithSha1(string strInput, short dealtype)
        {
            // The file is hashed with SHA1, and the hash string, not the file, is signed through
            // SignData with 0 as the second argument.
            string hashValue = ComFunction.HashFile(strInput, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
            ShowLog("Hash值为：" + hashValue);
            return SignData(hashValue, 0);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignFile(string strInput, AlvorioCAType.EpCreateTBFileHashMode abtractArithmetic)
        {
            // Same flow as SignFileWithSha1, but with the digest algorithm the caller chose.
            string hashValue = ComFunction.HashFile(strInput, abtractArithmetic);
            ShowLog("Hash值为：" + hashValue);

            return SignData(hashValue, 0);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string FileVerify(string p_fileName, String base64, String signvalue, short hashmode, string NewFileName, short isgettime, short digestindex)
        {
            //计算base64Data的Hash
            string base64Hash = ComFunction.HashFile(p_fileName, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
            // The file hash is always SHA1, while hashmode is only passed on to DataVerify
            // together with that hash.
            return DataVerify(base64Hash, base64, signvalue, hashmode, NewFileName, isgettime, digestindex);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSeparatorC()
        {
            return configValue;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSeparator()
        {
            return ValueSeparator;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetValueByPrefix(string sInfo, string stag)
        {
            // Splits on commas only, without trimming, and returns the rest of the first piece
            // that starts with stag; "CN=A,O=B" with "O=" gives "B", but "CN=A, O=B" gives ""
            // because of the space.
            string[] infos = sInfo.Split(',');
            foreach (string s in infos)
            {
                if (s.StartsWith(stag))
                {
                    return s.Substring(stag.Length);
                }
            }
            return "";
        }

        /// <summary>
        /// 写入带TAG的数据到tb和attach文件
        /// </summary>
        /// <param name="fileStream">要写入的文件流</param>
        /// <param name="tag">Tag名</param>
        /// <param name="val">Tag内容</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void WriteXmlSection(FileStream fileStream, string tag, string val)
        {
            // Writes the open marker, then the value passed through ReplaceXmlSpc, then the close
            // marker, as three separate UTF-8 writes in that order.
            WriteUtf8(fileStream, ComFunction.m_strAbstracHead + tag + ">");
            WriteUtf8(fileStream, ComFunction.ReplaceXmlSpc(val));
            WriteUtf8(fileStream, ComFunction.m_strAbstracHeadC + tag + ">");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void WriteXmlEntry(FileStream fileStream, string tag, string val)
        {
            // Same three-step write as WriteXmlSection, but with the XML-head prefixes.
            WriteUtf8(fileStream, ComFunction.m_strXMLHead + tag + ">");
            WriteUtf8(fileStream, ComFunction.ReplaceXmlSpc(val));
            WriteUtf8(fileStream, ComFunction.m_strXMLHeadC + tag + ">");
        }
        /// <summary>
        /// 向文件流中写入纯文本的字符
        /// </summary>
        /// <param name="p_fileStream">文件流</param>
        /// <param name="p_plainText">字符</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void WriteUtf8(FileStream p_fileStream, string p_plainText)
        {
            // Encoding.UTF8.GetBytes emits no byte-order mark, so repeated calls can append text
            // in the middle of a stream.
            byte[] sourceBytes = Encoding.UTF8.GetBytes(p_plainText);
            p_fileStream.Write(sourceBytes, 0, sourceBytes.Length);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Like the next few getters, returns an empty result without querying any device.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDevCompany()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string sAgencyName)
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSignatureInfo(String SignValue)
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertSKID()
        {
            return "";

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckKey()
        {
            // Returns a fixed status string without checking anything; CheckCert does the same.
            return "验证基本正常";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            return "验证基本正常";
        }
        /// <summary>
        /// 重写代码，逻辑一塌糊涂，不允许再用！
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("重写代码，逻辑一塌糊涂，不允许再用！")]
        public override string GetCertContent(string CertBase64, AlvorioCAType.X509Struct x509Struct)
        {

            try
            {
                // The argument text is turned into UTF-8 bytes and passed to the X509Certificate2
                // constructor; any parse error or unhandled field gives "".
                byte[] cert = Encoding.UTF8.GetBytes(CertBase64);
                X509Certificate2 certificate2 = new X509Certificate2(cert);
                switch (x509Struct)
                {
                    case AlvorioCAType.X509Struct.SUBJECT:
                        return certificate2.Subject;
                    case AlvorioCAType.X509Struct.SERIALNUMBER:
                        return certificate2.SerialNumber;
                    case AlvorioCAType.X509Struct.NOTAFTER:
                        // NotAfter is in local time and ToString uses the current culture, so the
                        // format depends on the machine.
                        return certificate2.NotAfter.ToString();
                    case AlvorioCAType.X509Struct.ISSUER:
                        return certificate2.Issuer;
                    default:
                        return "";
                }
            }
            catch (Exception)
            {

                return "";
            }


        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // This and the next two overrides return constants: root check on, pin level 9 and
            // silent install on.
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            return 9;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsSilentInstall()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSubject()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptDataOnServer(string base64)
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GenRandom_Key(int len = 0)
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SM3Data(string plaintext)
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SM3File(string fname)
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int SM4EncryptFile(string plaintext, string outKeyIDandCtnBase64, string fname)
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int SM4DecryptFile(string plaintext, string outKeyIDandCtnBase64, string fname)
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int Repair4D2(int v)
        {
            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUnitOrgNum()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ClientSignCertAllCN()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUnitNameForPersonKey()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetSealInfo(string iSealTag)
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EncryptStr(string plaintext, string getcerthexstr, Encoding encoding)
        {
            Sm4Cipher sd = new Sm4Cipher();
            // The cipher buffer holds up to 10240 bytes, and the hex buffer is twice that size,
            // one char per nibble.
            byte[] strout = new byte[10240];
            char[] strouthex = new char[1024 * 20];//10k乘以2，防止来个16进制，会扩容。
            string skey = "ABCEDFGHIJKHMEOP";
            sd.Fill(strout, 0, 10 * 1024, 0);

            // Joins the certificate hex, the disk signature, the caller's text and a local
            // timestamp with '#'; the timestamp has second precision, so calls in different
            // seconds give different output.
            string indata = getcerthexstr + "#" + GetMacAddress() + "#" + plaintext + "#" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            byte[] indatabytes = encoding.GetBytes(indata);
            int len = indatabytes.Length;
            byte[] keyb = encoding.GetBytes(skey);
            int keylen = keyb.Length;


            // Rounds the length up to a multiple of 8: 21 becomes 28, then 24 after the low three
            // bits are cleared, while 24 stays 24.
            len += 0x0007;
            len = len & ~0x00000007;


            // Because len is already a multiple of 8, m equals len, and m bytes of cipher output
            // are hex-encoded.
            int m = (len / 8) * 8;
            if (len % 8 > 0)
                m += 8;

            // The false flag selects the direction used here; DecryptEx calls the same method with
            // true.
            sd.Crypt(strout, indatabytes, len, keyb, keylen, false);



            byte cc = 0;
            for (int i = 0; i < m; i++)
            {
                // Each byte becomes two uppercase hex chars, high nibble first: 0x3C gives '3'
                // then 'C'.
                cc = (byte)(strout[i] >> 4);
                strouthex[(i * 2)] = (char)ToHexNibble(cc);
                cc = (byte)(strout[i] & 0x0F);
                strouthex[(i * 2) + 1] = (char)ToHexNibble(cc);

            }

            string strHexDataOut = "";
            // Stops at the first unfilled slot, so the result has 2*m chars, for example 48 for 24
            // bytes.
            for (int i = 0; i < strouthex.Length; i++)
            {
                if (strouthex[i] == 0)
                    break;
                strHexDataOut += strouthex[i].ToString();

            }
            return (strHexDataOut);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EncryptStr(string plaintext, string getcerthexstr)
        {
            // The plaintext bytes come from the system default encoding.
            return EncryptStr(plaintext, getcerthexstr, Encoding.Default);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte ToHexNibble(byte v)
        {
            // Values 0-9 map to '0'-'9' by adding 0x30, and 10-15 map to 'A'-'F' by adding 0x37,
            // since 10 + 0x37 is 0x41.
            if (v >= 0 && v <= 9)
                v += 0x30;
            else
                v += 0x37;
            return v;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte FromHexNibble(byte v)
        {
            // Inverse of ToHexNibble for '0'-'9' and 'A'-'F'; any other byte is simply reduced by
            // 0x37.
            if (v >= 0x30 && v <= 0x39)
                v -= 0x30;
            else
                v -= 0x37;
            return v;
        }

        #region 读取本服务器硬盘系列码
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetMacAddress()
        {
            try
            {
                string diskInfo = "";
                // Reads the WMI Win32_DiskDrive instances and takes the Signature of the first
                // drive whose StatusInfo casts to true; if no drive matches, or any WMI or cast
                // error occurs, the result is "".
                ManagementClass cimobject1 = new ManagementClass("Win32_DiskDrive");
                foreach (ManagementObject mo in cimobject1.GetInstances())
                {
                    if ((bool)mo["StatusInfo"])
                    {
                        diskInfo = mo["Signature"].ToString().Replace("-2147483648", "#");
                        break;
                    }
                }
                return diskInfo.Replace("#", "");
            }
            catch
            {
                return "";
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptEx(string hexstr, StringBuilder strbd)
        {
            byte[] hexin = new byte[20480];
            Sm4Cipher sd = new Sm4Cipher();
            string skey = "ABCEDFGHIJKHMEOP";
            byte[] keyb = Encoding.UTF8.GetBytes(skey);
            byte[] strini = Encoding.UTF8.GetBytes(hexstr);
            // k1 hex pairs are decoded and an odd trailing digit is ignored, so 49 chars give 24
            // bytes.
            int len1 = hexstr.Length;
            int len2 = skey.Length;
            int k1 = len1 / 2;
            int i = 0;
            for (i = 0; i < k1; i++)
            {
                hexin[i] = (byte)((FromHexNibble((Byte)strini[i * 2]) << 4) | FromHexNibble((Byte)strini[i * 2 + 1]));
            }

            byte[] strout = new byte[20480];
            // Passes true, the opposite flag to EncryptStr's call, with the same key and the
            // decoded byte count.
            sd.Crypt(strout, hexin, k1, keyb, len2, true);

            // The whole 20480-byte buffer is decoded, and the text is cut at its first NUL; when
            // the first char itself is NUL, only trailing NULs are trimmed.
            String s = Encoding.UTF8.GetString(strout);
            if (s.IndexOf('\0') > 0)
            {
                s = s.Substring(0, s.IndexOf('\0'));
            }
            strbd.Append(s.TrimEnd('\0'));

            // The same status is returned whatever was decrypted; the text itself reaches the
            // caller through strbd.
            return ComFunction.DYNAMIC_CERT_STATUS_OK;
        }
    }
}
