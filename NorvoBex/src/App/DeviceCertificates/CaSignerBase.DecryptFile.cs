/*
 * Decrypts envelope files whose payload is Base64 text encrypted under a key derived from a
 * passphrase, and builds such files through a factory chosen from a settings dictionary. Each
 * decryptor acquires a Windows CryptoAPI provider through a chain of fallback flags, hashes the
 * passphrase bytes and derives a session key. It then seeks the source past a header marker and
 * reads blocks of up to 1024 bytes, Base64-decoding and decrypting each into the output until a
 * terminator character appears. The variant taking o, and DecryptFileEx, first check stored hashes
 * from an XML element of the source against the existing output's SHA1 and the passphrase hash,
 * but only when the output path already exists. Progress goes to UpdateProgressBar and outcomes to
 * WriteInfoLog, and each decryptor returns true only after reaching its terminator.
 */
using NorvoBex;
using NorvoBex.Bizlogic;
using static NorvoBex.AlvorioCAType;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Localization;

namespace App.DeviceCertificates
{
    abstract partial class CaSignerBase : CABase
    {
        #region encrypt file

        /// <summary>
        /// GetTBFileFactory picks the factory from the same dictionary that is then passed to
        /// Create along with this signer, so the dictionary both selects and configures the
        /// builder; the RtnMsg comes back unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override TBFile.RtnMsg CreateTBFile(Dictionary<string, string> d)
        {
            IEpFactory<TBFile> mf = EpNetFileFactory.GetTBFileFactory(d);
            TBFile.RtnMsg tBFile = mf.Create(this, d);
            return tBFile;
        }

        /// <summary>
        /// 解密文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptFile(string SK, string EncFile, string OrgFile, EpCreateTBFileAlgorithm Algorithm,
            int iTechOrEconFlag, int iTotalFileCount, string hash = "3",
            EpCreateTBFileOrgFileType orgfileType = EpCreateTBFileOrgFileType.OrgFile, long offset = 0)
            => DecryptFile(hash, orgfileType, SK, EncFile, OrgFile, iTechOrEconFlag, iTotalFileCount,
                Algorithm, offset);


        /// <summary>
        /// 解密文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("不要用这个代码了,但是注意线程安全，所有不要用static")]
        public override bool DecryptFile(string SKFile, string DescFile, string VerificationCode, string Algorithm)
        {
            // The Algorithm argument is not forwarded, so the legacy path derives its key with
            // KeyAlgorithm whatever Algorithm holds.
            return DecryptFileLegacy(SKFile, DescFile, VerificationCode);
        }

        /// <summary>
        /// 解密文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("DecryptFile(string strEncFile, string strSK, int iTechOrEconFlag, int iTotalFileCount, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm)")]
        private bool DecryptFileLegacy(string SKFile, string DescFile, string VerificationCode)
        {
            // Progress is set to 0 before validation, so an early false return leaves the bar at
            // its starting message.
            UpdateProgressBar(StringTable.GetString(97052), 0);
            // All three inputs must be non-empty; nothing is opened and no provider is acquired
            // until every check passes.
            if (string.IsNullOrEmpty(SKFile))
            {
                return false;
            }

            if (string.IsNullOrEmpty(DescFile))
            {
                return false;
            }

            if (string.IsNullOrEmpty(VerificationCode))
            {
                return false;
            }

            FileStream SKStream = null;
            FileStream namebefore = null;

            // The source is opened read-only before the provider is acquired, and each return path
            // below closes it.
            namebefore = File.Open(SKFile, FileMode.Open, FileAccess.Read);
            IntPtr hProv = IntPtr.Zero;

            // Tries the provider type with flags 0, then CryptoHashFlags, BufferSize and
            // CryptoExportFlags as the flags value, stopping at the first call that succeeds; the
            // innermost fallback passes CryptoAcquireFlags in the provider-type position instead.
            if (!CryptAcquireContextW(ref hProv, null, null,
                 CryptoProviderType, 0))
            {
                if (!CryptAcquireContextW(ref hProv, null, null,
                     CryptoProviderType, CryptoHashFlags))
                {
                    if (!CryptAcquireContextW(ref hProv, null, null,
                         CryptoProviderType, BufferSize))
                    {
                        if (!CryptAcquireContextW(ref hProv, null, null,
                             CryptoProviderType, CryptoExportFlags))
                        {
                            CryptAcquireContextW(ref hProv, null, null,
                         CryptoAcquireFlags, CryptoExportFlags);
                        }
                    }
                }
            }
            // hProv is still IntPtr.Zero here only if every acquire attempt failed.
            if (hProv == IntPtr.Zero)
            {
                namebefore.Close();
            }

            IntPtr hHash = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            // The key comes from a hash of the passphrase, and each char is narrowed to its low
            // byte, so only the lower eight bits of every character reach the hash; for example
            // 'A' contributes 0x41.
            CryptCreateHash(hProv, CryptoSignatureFlags, 0, 0, ref hHash);
            byte[] pbData = new byte[VerificationCode.Length];
            for (int i = 0; i < VerificationCode.Length; ++i)
            {
                pbData[i] = (byte)VerificationCode[i];
            }
            CryptHashData(hHash, pbData, (uint)pbData.Length, 0);
            CryptDeriveKey(hProv, KeyAlgorithm, hHash, 0, ref hKey);
            // The hash object is destroyed right after CryptDeriveKey, because only the derived
            // key is used from here on.
            CryptDestroyHash(hHash);
            hHash = IntPtr.Zero;
            // A zero hKey means derivation failed, so the provider is released and false is
            // returned.
            if (hKey == IntPtr.Zero)
            {
                CryptReleaseContext(hProv, 0);
                namebefore.Close();
                return false;
            }
            // The buffer holds 1200 bytes but each read asks for at most 1024, so bytes past the
            // read count can still hold data from an earlier read.
            byte[] readbuffer = new byte[1200];
            namebefore.Read(readbuffer, 0, 1024);
            string strHead = Encoding.UTF8.GetString(readbuffer);
            // The marker is searched in the UTF-8 text of the first block, and the index plus 13
            // becomes the stream offset where the Base64 payload starts.
            int index = strHead.IndexOf(StringTable.GetString(93118)) + 13;
            // IndexOf returns -1 when the marker is absent, which gives 12, so any value below 13
            // means the marker was not found.
            if (index < 13)
            {
                readbuffer = null;
                CryptDestroyKey(hKey);
                CryptReleaseContext(hProv, 0);
                namebefore.Close();
                return false;
            }
            namebefore.Seek(index, SeekOrigin.Begin);
            // FileMode.Create truncates an existing output file or creates a new one.
            SKStream = File.Open(DescFile, FileMode.Create, FileAccess.Write);
            // Each block is Base64-decoded into decordeData and decrypted there in place, with c
            // carrying the byte count through both steps.
            byte[] decordeData = new byte[776];
            // last1 and last2 hold bytes set aside at the end of one block, to be written ahead of
            // the next block's data.
            byte last1 = 0, last2 = 0;
            UpdateProgressBar(StringTable.GetString(97084), 10);
            int j = 0;
            while (true)
            {
                int c = namebefore.Read(readbuffer, 0, 1024);
                // Maps the stream position onto 10..100, since the first 10 percent was reported
                // before the loop; for example, position 200 of 700 gives 18000/700 + 10 ≈ 35.71,
                // shown as "35" once the decimal part is split off. The bar is refreshed on the
                // first pass and on every 50th read after it.
                decimal realpercent = (decimal)namebefore.Position * 90 / namebefore.Length + 10;
                if (j % 50 == 0)
                {
                    UpdateProgressBar(StringTable.GetString(97116) + realpercent.ToString().Split(new char[] { '.' })[0] + StringTable.GetString(93270), realpercent);
                }
                j++;
                // A read of 0 means end of file without a terminator, and control falls through to
                // the false return after the loop.
                if (c == 0)
                {
                    break;
                }
                else
                {
                    // The scan covers the whole 1200-byte buffer, not only the c bytes just read,
                    // looking for the '<' that ends the payload.
                    int pos = -1;
                    for (int i = 0; i < readbuffer.Length; ++i)
                    {
                        if (readbuffer[i] == '<')
                        {
                            pos = i;
                            break;
                        }
                    }
                    bool stop = false;
                    // When the block has no '<', the next byte is peeked and the stream is stepped
                    // back one, so the next read still sees it; if that byte is '<', this block is
                    // treated as the last. At end of file the peeked slot stays 0 and does not
                    // match.
                    if (pos < 0)
                    {
                        byte[] testnamebefore = new byte[1];
                        int testread = namebefore.Read(testnamebefore, 0, 1);
                        if (testread != 0)
                        {
                            namebefore.Seek(-1, SeekOrigin.Current);
                        }
                        if (testnamebefore[0] == '<')
                        {
                            stop = true;
                        }
                        testnamebefore = null;
                    }
                    else
                    {
                        // The buffer is cut just before '<' by round-tripping through a UTF-8
                        // string, which leaves readbuffer shorter than 1200 bytes.
                        strHead = Encoding.UTF8.GetString(readbuffer);
                        strHead = strHead.Substring(0, pos);
                        readbuffer = Encoding.UTF8.GetBytes(strHead);
                    }
                    if (pos >= 0 || stop == true)
                    {
                        // For the last block, the decoded length is the smaller of the bytes read
                        // and the trimmed buffer length, and CryptDecrypt gets final = true so the
                        // provider finishes the stream. Held-back bytes are written first, then
                        // the data, and after that the handles are released and true is returned.
                        c = ComFunction.Base64Dec(readbuffer, decordeData, Math.Min(c, readbuffer.Length), 0);
                        CryptDecrypt(hKey, IntPtr.Zero, true, 0, decordeData, ref c);
                        // Carried bytes go out before this block's data, and last2 is written only
                        // when last1 is nonzero as well.
                        if (last1 != 0)
                        {
                            SKStream.WriteByte(last1);
                        }
                        if (last1 != 0 && last2 != 0)
                        {
                            SKStream.WriteByte(last2);
                        }
                        SKStream.Write(decordeData, 0, c);
                        decordeData = null;
                        readbuffer = null;
                        CryptDestroyKey(hKey);
                        CryptReleaseContext(hProv, 0);
                        namebefore.Close();
                        SKStream.Close();

                        return true;
                    }
                    // For a block that is not the last, CryptDecrypt gets final = false, so the
                    // provider keeps its chaining state for the next block.
                    c = ComFunction.Base64Dec(readbuffer, decordeData, Convert.ToInt32(c), 0);
                    CryptDecrypt(hKey, IntPtr.Zero, false, 0, decordeData, ref c);
                    if (last1 != 0)
                    {
                        SKStream.WriteByte(last1);
                    }
                    if (last1 != 0 && last2 != 0)
                    {
                        SKStream.WriteByte(last2);
                    }
                    // Walks down from index c+1 to index 2, counting bytes with the high bit set
                    // and stopping at the first byte below 0x80; in UTF-8, such bytes are lead or
                    // continuation bytes of multi-byte characters.
                    int begins = 0;
                    for (int i = c + 1; i > 1; --i)
                    {
                        if ((decordeData[i] & 0x80) == 0)
                        {
                            break;
                        }
                        else
                        {
                            ++begins;
                        }
                    }
                    int testChars = 0;
                    // The run length modulo 3 sets how many bytes are held back. A run of 4 gives
                    // 1, so the byte at c+1 goes to last2 and c-1 bytes are written. A run of 5
                    // gives 2, so the bytes at c and c+1 go to last1 and last2 and c-2 bytes are
                    // written. A run of 3 or 6 holds nothing back.
                    int left = begins % 3;
                    if (left == 0)
                    {
                        last2 = 0;
                        last1 = 0;
                        testChars = 0;
                    }
                    else if (left == 1)
                    {
                        last2 = decordeData[c + 1];
                        last1 = 0;
                        testChars = 1;
                    }
                    else
                    {
                        last2 = decordeData[c + 1];
                        last1 = decordeData[c];
                        testChars = 2;
                    }
                    SKStream.Write(decordeData, 0, c - testChars);
                }
            }
            // Reached only when the input ends with no terminator: progress is set to 100 and the
            // resources are released, yet false is returned.
            UpdateProgressBar(StringTable.GetString(97184), 100);
            WriteInfoLog(StringTable.GetString(97222));
            decordeData = null;
            readbuffer = null;
            CryptDestroyKey(hKey);
            CryptReleaseContext(hProv, 0);
            namebefore.Close();
            SKStream.Close();
            return false;
        }


        /// <summary>
        /// 解密文件
        /// </summary>
        /// <param name="o">0为技术信封 1为经济信封</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("DecryptFile(string strEncFile, string strSK, int iTechOrEconFlag, int iTotalFileCount, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm)")]
        internal override bool DecryptFile(string SKFile, string DescFile, string VerificationCode, string Algorithm, int o)
        {
            // Decrypts one part of a two-part envelope. If o is 0, it uses the first value of each
            // stored pair and the payload ending at '*' after the header marker; any other o uses
            // the second value and the payload ending at '<' after the separator that follows the
            // marker. Key derivation and progress work as in DecryptFileLegacy.
            UpdateProgressBar(StringTable.GetString(97052), 0);
            // The hash check runs only when the output file already exists; for a new output it is
            // skipped entirely.
            if (System.IO.File.Exists(DescFile))
            {
                string localhash = ComFunction.HashFile(DescFile, EpCreateTBFileHashMode.SHA1);
                // Every element whose name matches the string-table entry is checked, and any
                // mismatch returns false before decryption starts. The using block disposes the
                // reader on every exit.
                using (XmlReader reader = XmlReader.Create(SKFile))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals(StringTable.GetString(94026)))
                        {
                            string value = reader.ReadInnerXml();
                            // The element text holds two groups split by one string-table
                            // delimiter D, and each group holds two values split by ValueSeparator
                            // S. With text "a1 S a2 D b1 S b2" and o = 0, a1 is compared with the
                            // output's SHA1 and b1 with the passphrase hash; any other o uses a2
                            // and b2.
                            string hash1 = value.Split(new string[] { StringTable.GetString(94016) }, StringSplitOptions.None)[0];
                            string hash2 = value.Split(new string[] { StringTable.GetString(94016) }, StringSplitOptions.None)[1];
                            string vehash = ComFunction.HashString(VerificationCode);
                            string hash11 = "";
                            string hash22 = "";
                            //技术
                            if (o == 0)
                            {
                                hash11 = hash1.Split(new string[] { ValueSeparator }, StringSplitOptions.None)[0];
                                hash22 = hash2.Split(new string[] { ValueSeparator }, StringSplitOptions.None)[0];
                            }
                            else//经济
                            {
                                hash11 = hash1.Split(new string[] { ValueSeparator }, StringSplitOptions.None)[1];
                                hash22 = hash2.Split(new string[] { ValueSeparator }, StringSplitOptions.None)[1];
                            }
                            // The two mismatches are logged separately before the combined test,
                            // so the log shows which comparison failed.
                            if (hash11 != localhash)
                            {
                                WriteInfoLog(StringTable.GetString(97248));
                            }
                            if (vehash != hash22)
                            {
                                WriteInfoLog(StringTable.GetString(97278));
                            }
                            if ((hash11 != localhash) || (vehash != hash22))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            // Empty inputs return false before the source is opened or a provider acquired.
            if (string.IsNullOrEmpty(SKFile))
            {
                return false;
            }

            if (string.IsNullOrEmpty(DescFile))
            {
                return false;
            }

            if (string.IsNullOrEmpty(VerificationCode))
            {
                return false;
            }

            FileStream SKStream = null;
            FileStream namebefore = null;
            WriteInfoLog(StringTable.GetString(97302) + SKFile);
            namebefore = File.Open(SKFile, FileMode.Open, FileAccess.Read);
            IntPtr hProv = IntPtr.Zero;
            if (!CryptAcquireContextW(ref hProv, null, null,
                 CryptoProviderType, 0))
            {
                if (!CryptAcquireContextW(ref hProv, null, null,
                     CryptoProviderType, CryptoHashFlags))
                {
                    if (!CryptAcquireContextW(ref hProv, null, null,
                         CryptoProviderType, BufferSize))
                    {
                        if (!CryptAcquireContextW(ref hProv, null, null,
                             CryptoProviderType, CryptoExportFlags))
                        {
                            CryptAcquireContextW(ref hProv, null, null,
                         CryptoAcquireFlags, CryptoExportFlags);
                        }
                    }
                }
            }
            // Failure to acquire a provider is logged here, while the later steps still run with
            // the zero handle.
            if (hProv == IntPtr.Zero)
            {
                WriteInfoLog(StringTable.GetString(97322));
                namebefore.Close();
            }

            IntPtr hHash = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            CryptCreateHash(hProv, CryptoSignatureFlags, 0, 0, ref hHash);
            byte[] pbData = new byte[VerificationCode.Length];
            for (int xi = 0; xi < VerificationCode.Length; ++xi)
            {
                pbData[xi] = (byte)VerificationCode[xi];
            }
            CryptHashData(hHash, pbData, (uint)pbData.Length, 0);
            CryptDeriveKey(hProv, KeyAlgorithm, hHash, 0, ref hKey);
            CryptDestroyHash(hHash);
            hHash = IntPtr.Zero;
            if (hKey == IntPtr.Zero)
            {
                CryptReleaseContext(hProv, 0);
                namebefore.Close();
                return false;
            }
            string strHead;
            byte[] readbuffer = new byte[1200];
            namebefore.Read(readbuffer, 0, 1024);
            strHead = Encoding.UTF8.GetString(readbuffer);
            int index = 0;
            // allbytes is sized to the whole source but filled only when o is not 0, where the
            // marker is searched in the full decoded file instead of the first block.
            byte[] allbytes = new byte[namebefore.Length];
            if (o == 0)
            {
                namebefore.Seek(0, SeekOrigin.Begin);
                // Same 13-position offset rule as the legacy path: a missing marker gives 12, and
                // false is returned.
                index = strHead.IndexOf(StringTable.GetString(93118)) + 13;
                if (index < 13)
                {
                    readbuffer = null;
                    CryptDestroyKey(hKey);
                    CryptReleaseContext(hProv, 0);
                    namebefore.Close();
                    return false;
                }
            }
            else
            {
                namebefore.Seek(0, SeekOrigin.Begin);
                namebefore.Read(allbytes, 0, allbytes.Length);
                string tmpAllStr = Encoding.UTF8.GetString(allbytes);
                index = tmpAllStr.IndexOf(StringTable.GetString(93118));
                // The payload starts 5 positions after the first ValueSeparator that follows the
                // marker; a separator that is not found gives 4, which is below 5, and false is
                // returned.
                index = tmpAllStr.IndexOf(ValueSeparator, index) + 5;
                if (index < 5)
                {
                    readbuffer = null;
                    CryptDestroyKey(hKey);
                    CryptReleaseContext(hProv, 0);
                    namebefore.Close();
                    return false;
                }
            }

            // The offset found in the decoded text is used directly as a byte position in the
            // stream.
            namebefore.Seek(index, SeekOrigin.Begin);
            WriteInfoLog(StringTable.GetString(97342) + DescFile);
            SKStream = File.Open(DescFile, FileMode.Create, FileAccess.Write);
            byte[] decordeData = new byte[776];
            byte last1 = 0, last2 = 0;
            UpdateProgressBar(StringTable.GetString(97084), 10);
            int x = 0;
            while (true)
            {
                int c = namebefore.Read(readbuffer, 0, 1024);
                decimal realpercent = (decimal)namebefore.Position * 90 / namebefore.Length + 10;
                if (x % 50 == 0)
                {
                    UpdateProgressBar(StringTable.GetString(97116) + realpercent.ToString().Split(new char[] { '.' })[0] + StringTable.GetString(93270), realpercent);
                }
                x++;
                if (c == 0)
                {
                    break;
                }
                else
                {
                    int pos = -1;
                    for (int ind = 0; ind < readbuffer.Length; ++ind)
                    {
                        // The terminator depends on o, '*' for 0 and '<' otherwise, and the source
                        // stream is closed as soon as it is found.
                        if (o == 0)
                        {
                            if (readbuffer[ind] == '*')
                            {
                                pos = ind;
                                namebefore.Close();
                                break;
                            }
                        }
                        else
                        {
                            if (readbuffer[ind] == '<')
                            {
                                pos = ind;
                                namebefore.Close();
                                break;
                            }
                        }
                    }
                    // stop is never set true in this method, so only a terminator found inside the
                    // block leads to the final branch; unlike the legacy path, no byte past the
                    // block is peeked.
                    bool stop = false;
                    if (pos >= 0)
                    {
                        strHead = Encoding.UTF8.GetString(readbuffer);
                        strHead = strHead.Substring(0, pos);
                        readbuffer = Encoding.UTF8.GetBytes(strHead);
                    }
                    // Same handling of the last block as in DecryptFileLegacy: decrypt with final
                    // = true, write carried bytes and data, release everything and return true.
                    if (pos >= 0 || stop == true)
                    {
                        c = ComFunction.Base64Dec(readbuffer, decordeData, Math.Min(c, readbuffer.Length), 0);
                        CryptDecrypt(hKey, IntPtr.Zero, true, 0, decordeData, ref c);
                        if (last1 != 0)
                        {
                            SKStream.WriteByte(last1);
                        }
                        if (last1 != 0 && last2 != 0)
                        {
                            SKStream.WriteByte(last2);
                        }
                        SKStream.Write(decordeData, 0, c);
                        decordeData = null;
                        readbuffer = null;
                        CryptDestroyKey(hKey);
                        CryptReleaseContext(hProv, 0);
                        namebefore.Close();
                        SKStream.Close();
                        return true;
                    }
                    // A block that is not the last is decrypted with final = false, keeping
                    // chaining state for the following block.
                    c = ComFunction.Base64Dec(readbuffer, decordeData, c, 0);
                    CryptDecrypt(hKey, IntPtr.Zero, false, 0, decordeData, ref c);
                    if (last1 != 0)
                    {
                        SKStream.WriteByte(last1);
                    }
                    if (last1 != 0 && last2 != 0)
                    {
                        SKStream.WriteByte(last2);
                    }
                    // Same UTF-8 hold-back rule as in DecryptFileLegacy, based on the run of
                    // high-bit bytes below index c+1.
                    int begins = 0;
                    for (int ind = c + 1; ind > 1; --ind)
                    {
                        if ((decordeData[ind] & 0x80) == 0)
                        {
                            break;
                        }
                        else
                        {
                            begins++;
                        }
                    }

                    int testChars = 0;
                    int left = begins % 3;
                    if (left == 0)
                    {
                        last2 = 0;
                        last1 = 0;
                        testChars = 0;
                    }
                    else if (left == 1)
                    {
                        last2 = decordeData[c + 1];
                        last1 = 0;
                        testChars = 1;
                    }
                    else
                    {
                        last2 = decordeData[c + 1];
                        last1 = decordeData[c];
                        testChars = 2;
                    }
                    SKStream.Write(decordeData, 0, c - testChars);
                }
            }
            // End of file without a terminator: streams and handles are released and false is
            // returned.
            namebefore.Close();
            SKStream.Close();
            UpdateProgressBar(StringTable.GetString(97184), 100);
            WriteInfoLog(StringTable.GetString(97222));
            decordeData = null;
            readbuffer = null;
            CryptDestroyKey(hKey);
            CryptReleaseContext(hProv, 0);

            return false;
        }
        /// <summary>
        /// 解密文件
        /// </summary>
        /// <param name="i">解密文件个数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("DecryptFile(string strEncFile, string strSK, int iTechOrEconFlag, int iTotalFileCount, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm)")]
        public override bool DecryptFileEx(string SKFile, string DescFile, string VerificationCode, int i,
            string strPwds)
        {
            //先验证hash值是否一致
            if (System.IO.File.Exists(DescFile))
            {
                // Decrypts i payloads from one source into i output files, each with its own
                // passphrase. The hash check compares the two whole groups of the stored element,
                // with no per-part selection, and runs only when a file exists at the path given
                // by the whole DescFile string.
                string localhash = ComFunction.HashFile(DescFile, EpCreateTBFileHashMode.SHA1);
                XmlReader reader = XmlReader.Create(SKFile);
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals(StringTable.GetString(94026)))
                    {
                        string value = reader.ReadInnerXml();
                        string hash1 = value.Split(new string[] { StringTable.GetString(94016) }, StringSplitOptions.None)[0];
                        string hash2 = value.Split(new string[] { StringTable.GetString(94016) }, StringSplitOptions.None)[1];
                        string vehash = ComFunction.HashString(VerificationCode);
                        if (hash1 != localhash)
                        {
                            WriteInfoLog(StringTable.GetString(97248));
                        }
                        if (vehash != hash2)
                        {
                            WriteInfoLog(StringTable.GetString(97278));
                        }
                        if ((hash1 != localhash) || (vehash != hash2))
                        {
                            return false;
                        }
                    }
                }
                reader.Close();
            }

            if (string.IsNullOrEmpty(SKFile))
            {
                return false;
            }

            if (string.IsNullOrEmpty(DescFile))
            {
                return false;
            }

            if (string.IsNullOrEmpty(VerificationCode))
            {
                return false;
            }

            // Splits DescFile into i paths on ValueSeparator, and once no separator remains, every
            // later slot repeats the remainder; for example, "a S b" with i = 3 yields a, b, b. A
            // separator at index 0 counts as absent, because flag must be positive.
            string[] descFiles = new string[i];
            string temp = DescFile;
            for (int j = 0; j < i; j++)
            {
                int flag = temp.IndexOf(ValueSeparator);
                if (flag > 0)
                {
                    string strValue = temp.Substring(0, flag);
                    descFiles[j] = strValue;
                    temp = temp.Substring(flag + ValueSeparator.Length);
                }
                else
                {
                    descFiles[j] = temp;
                }
            }

            // Passphrases are split the same way, so strPwd[k] pairs with descFiles[k].
            string[] strPwd = new string[i];
            string temp2 = VerificationCode;
            for (int j = 0; j < i; j++)
            {
                int flag = temp2.IndexOf(ValueSeparator);
                if (flag > 0)
                {
                    string strValue = temp2.Substring(0, flag);
                    strPwd[j] = strValue;
                    temp2 = temp2.Substring(flag + ValueSeparator.Length);
                }
                else
                {
                    strPwd[j] = temp2;
                }
            }
            FileStream filestream = null;
            FileStream namebefore = null;
            IntPtr hProv = IntPtr.Zero;

            // One provider is acquired for all parts and released once after the loop.
            if (!CryptAcquireContextW(ref hProv, null, null,
                 CryptoProviderType, 0))
            {
                if (!CryptAcquireContextW(ref hProv, null, null,
                     CryptoProviderType, CryptoHashFlags))
                {
                    if (!CryptAcquireContextW(ref hProv, null, null,
                         CryptoProviderType, BufferSize))
                    {
                        if (!CryptAcquireContextW(ref hProv, null, null,
                             CryptoProviderType, CryptoExportFlags))
                        {
                            CryptAcquireContextW(ref hProv, null, null,
                         CryptoAcquireFlags, CryptoExportFlags);
                        }
                    }
                }
            }
            if (hProv == IntPtr.Zero)
            {
                WriteInfoLog(StringTable.GetString(97322));
                namebefore.Close();
            }
            bool stop = false;
            bool allStopped = true;
            IntPtr hHash = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            // Each part reopens the source and derives a fresh key from its own passphrase.
            for (int k = 0; k < i; k++)
            {
                try
                {
                    namebefore = File.Open(SKFile, FileMode.Open, FileAccess.Read);
                }
                catch
                {
                    // The stream from the previous part is not closed before the reopen, so if the
                    // open throws, that stream is closed and the open is tried once more.
                    namebefore.Close();
                    namebefore = File.Open(SKFile, FileMode.Open, FileAccess.Read);
                }

                stop = false;
                CryptCreateHash(hProv, CryptoSignatureFlags, 0, 0, ref hHash);
                byte[] pbData = new byte[strPwd[k].Length];
                for (int xi = 0; xi < strPwd[k].Length; ++xi)
                {
                    pbData[xi] = (byte)strPwd[k][xi];
                }
                CryptHashData(hHash, pbData, (uint)pbData.Length, 0);
                CryptDeriveKey(hProv, KeyAlgorithm, hHash, 0, ref hKey);
                CryptDestroyHash(hHash);
                hHash = IntPtr.Zero;
                if (hKey == IntPtr.Zero)
                {
                    CryptReleaseContext(hProv, 0);
                    namebefore.Close();
                    return false;
                }
                // SeekToMarker receives the stream, the part index k and the count i; its result,
                // cast to char, is the terminator searched for below, and reading continues from
                // wherever it leaves the stream.
                char head = (char)SeekToMarker(namebefore, k, i, StringTable.GetString(764), EpCreateTBFileOrgFileType.OrgFile, 0L);
                byte[] readbuffer = new byte[1200];
                string strHead = "";
                int length = 0;
                filestream = File.Open(descFiles[k], FileMode.Create, FileAccess.Write);
                byte[] decordeData = new byte[776];
                // Unlike the other decryptors, this loop holds no bytes back between blocks, and
                // each decrypted block is written whole.
                while (true)
                {
                    length = namebefore.Read(readbuffer, 0, 1024);
                    if (length == 0)
                    {
                        break;
                    }
                    strHead = Encoding.UTF8.GetString(readbuffer);
                    // The terminator is searched in the decoded text of the entire buffer,
                    // including bytes left over from earlier reads.
                    int pos = strHead.IndexOf(head);
                    bool realbreak = false;
                    if (pos < 0)
                    {
                        byte[] testnamebefore = new byte[1];
                        int testread = namebefore.Read(testnamebefore, 0, 1);
                        // End of file before the terminator ends this part with stop false, which
                        // later makes the overall result false.
                        if (testread == 0)
                        {
                            stop = false;
                            break;
                        }
                        // The peeked byte is pushed back so the next read still includes it.
                        namebefore.Seek(-1, SeekOrigin.Current);
                        if (testnamebefore[0] == head)
                        {
                            realbreak = true;
                        }
                        testnamebefore = null;
                    }
                    else
                    {
                        strHead = strHead.Substring(0, pos);
                        readbuffer = Encoding.UTF8.GetBytes(strHead);
                    }

                    // The last block is decrypted with final = true, and stop is set to record
                    // that this part reached its terminator.
                    if (pos >= 0 || realbreak == true)
                    {
                        length = ComFunction.Base64Dec(readbuffer, decordeData, Math.Min(length, readbuffer.Length), 0);
                        CryptDecrypt(hKey, IntPtr.Zero, true, 0, decordeData, ref length);
                        filestream.Write(decordeData, 0, length);

                        decordeData = null;
                        readbuffer = null;
                        stop = true;
                        break;
                    }

                    length = ComFunction.Base64Dec(readbuffer, decordeData, length, 0);
                    CryptDecrypt(hKey, IntPtr.Zero, false, 0, decordeData, ref length);
                    filestream.Write(decordeData, 0, length);
                }
                filestream.Flush();
                filestream.Close();
                // allStopped stays true only if every part reached its terminator; combined with
                // the last part's stop, the result is false when i is 0.
                allStopped = allStopped && stop;
            }
            // Only the stream and key left from the final part are closed and destroyed here,
            // along with the shared provider.
            namebefore.Close();
            CryptDestroyKey(hKey);
            CryptReleaseContext(hProv, 0);
            return stop && allStopped;
        }
        #endregion
    }
}
