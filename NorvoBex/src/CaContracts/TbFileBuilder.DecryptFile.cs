/*
 * Decrypts an encrypted file into a plain output file using the Windows CryptoAPI. Each method
 * builds a key from a PIN and finds where the payload starts. It then reads the payload in
 * 1024-byte chunks, passes each chunk through ComFunction.Base64Dec and CryptDecrypt, and writes
 * the result out, until it meets a terminator character that marks the last chunk. Two overloads
 * only forward to DecryptAndHashFile or DecryptFileLegacy. The XML-checking variants first compare
 * hashes stored in the encrypted file with a SHA1 of an existing output file and a hash of the
 * PIN, and the batch variant repeats the work once per output path and PIN. Handles and streams
 * live in locals, so calls share only the inherited progress, logging and constant members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorvoBex;

namespace CaContracts
{
    using StringTable = global::StringTable.StringTable;
    internal abstract partial class TbFileBuilder : CABase
    {
        /// <summary>
        /// Looks up a factory from dt through EpNetFileFactory.GetTBFileFactory and has it create
        /// the file with this builder; the same dictionary drives both the choice of factory and
        /// the creation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override NorvoBex.TBFile.RtnMsg CreateTBFile(Dictionary<string, string> dt)
        {
            return NorvoBex.Bizlogic.EpNetFileFactory.GetTBFileFactory(dt).Create(this, dt);
        }


        /// <summary>
        /// 解密文件
        /// </summary>
        /// <param name="strEncFile">加密文件路径</param>
        /// <param name="strSK">导出的解密文件路径</param>
        /// <param name="strPIN">解密文件需要的密码</param>
        /// <param name="Algorithm">加密文件的算法表识</param>
        /// <param name="iTechOrEconFlag">技术标还是经济标[0代表技术标，其他都是经济标]</param>
        /// <param name="iTotalFileCount">批量解密的文件数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DecryptFile(string strEncFile, string strSK, string strPIN, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm,
            int iTechOrEconFlag, int iTotalFileCount, string strSignHashAlg = "3",
            AlvorioCAType.EpCreateTBFileOrgFileType enOrgFileType = AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, long lLen = 0)
        {
            // Reorders the arguments into DecryptAndHashFile's parameter order; strSignHashAlg,
            // enOrgFileType and lLen pass through unchanged, so their defaults ("3", OrgFile, 0)
            // apply whenever callers leave them out.
            return DecryptAndHashFile(strSignHashAlg, enOrgFileType, strEncFile, strSK, strPIN,
            iTechOrEconFlag, iTotalFileCount, Algorithm, lLen);
        }
        /// <summary>
        /// 解密文件
        /// </summary>
        /// <param name="strEncFile">加密文件路径</param>
        /// <param name="strSK">导出的解密文件路径</param>
        /// <param name="sUserPin">解密文件需要的密码</param>
        /// <returns>成功返回true,否则返回false</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete("不要用这个代码了,但是注意线程安全，所有不要用static")]
        public override bool DecryptFile(string strEncFile, string strSK, string sUserPin, string sSignFileData)
        {
            // sSignFileData is not used; only the encrypted path, output path and PIN reach the
            // legacy routine.
            return DecryptFileLegacy(strEncFile, strSK, sUserPin);
        }

        /// <summary>
        /// 解密文件
        /// </summary>
        /// <param name="strEncFile">加密文件路径</param>
        /// <param name="strSK">导出的解密文件路径</param>
        /// <param name="sUserPin">解密文件需要的密码</param>
        /// <returns>成功返回true,否则返回false</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete("DecryptFile(string strEncFile, string strSK, int iTechOrEconFlag, int iTotalFileCount, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm)")]
        private bool DecryptFileLegacy(string strEncFile, string strSK, string sUserPin)
        {
            // The progress bar is set to 0 before the arguments are checked, so an empty path or
            // PIN still shows that step before the method returns false.
            UpdateProgressBar(StringTable.GetString2(89220), 0);
            if (string.IsNullOrEmpty(strEncFile))
            {
                return false;
            }
            if (string.IsNullOrEmpty(strSK))
            {
                return false;
            }
            if (string.IsNullOrEmpty(sUserPin))
            {
                return false;
            }

            System.IO.FileStream fsin = null;
            System.IO.FileStream fsr = null;
            // The encrypted file is opened before any crypto work, so each later exit path has to
            // close fsr itself; nothing here wraps it in a using block.
            fsr = System.IO.File.Open(strEncFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);

            int iRetVal = 0;
            IntPtr hHandle = IntPtr.Zero;
            // Each CryptAcquireContextW call runs only if the one before it failed. The first four
            // pass AcquireFlagsPrimary as the provider type, with flags 0,
            // AcquireFlagsFallbackOne, AcquireFlagsFallbackTwo and AcquireFlagsFallbackThree in
            // turn, and the last uses FallbackProviderType.
            if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, 0))
                if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne))
                    if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo))
                        if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                            CryptAcquireContextW(ref hHandle, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
            if (hHandle == IntPtr.Zero)
            {
                fsr.Close();
            }
            IntPtr hh = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            // The key is derived in three steps: create a hash object of type HashAlgorithmId,
            // feed it the PIN bytes, then derive a KeyAlgorithmId session key from that hash. The
            // same PIN therefore always gives the same key.
            CryptCreateHash(hHandle, HashAlgorithmId, 0, 0, ref hh);
            // Each char is cast straight to byte, keeping only its low 8 bits; for example 'A'
            // (0x0041) becomes 0x41, while a char such as 0x4E2D becomes 0x2D.
            byte[] strPassWord = new byte[sUserPin.Length];
            for (int i = 0; i < sUserPin.Length; ++i)
            {
                strPassWord[i] = (byte)sUserPin[i];
            }
            CryptHashData(hh, strPassWord, (uint)strPassWord.Length, 0);
            CryptDeriveKey(hHandle, KeyAlgorithmId, hh, 0, ref hKey);
            // The hash object is only needed to derive the key, so it is destroyed at once and the
            // handle is cleared.
            CryptDestroyHash(hh);
            hh = IntPtr.Zero;
            // A zero key handle means derivation failed; the context and input stream are released
            // before the method returns false.
            if (hKey == IntPtr.Zero)
            {
                CryptReleaseContext(hHandle, 0);
                fsr.Close();
                return false;
            }

            // bsdec holds 1200 bytes, although each read fills at most 1024. strout is the
            // 776-byte target for the decoded and decrypted output of one chunk.
            byte[] bsdec = new byte[1024 + 176];
            fsr.Read(bsdec, 0, 1024);
            string decs = System.Text.Encoding.UTF8.GetString(bsdec);
            // The marker is looked up in the text of the first 1024 bytes, and the payload starts
            // 13 positions after the marker's start. If the marker is missing, IndexOf gives -1,
            // so iIndex becomes 12, which fails the check below.
            int iIndex = decs.IndexOf(StringTable.GetString2(85254));
            iIndex += 13;
            if (iIndex < 13)
            {
                bsdec = null;
                CryptDestroyKey(hKey);
                CryptReleaseContext(hHandle, 0);
                fsr.Close();
                return false;
            }
            // Seeking to iIndex moves the stream past the header, so the loop reads payload only.
            fsr.Seek(iIndex, System.IO.SeekOrigin.Begin);
            // FileMode.Create truncates an existing output file or creates a new one.
            fsin = System.IO.File.Open(strSK, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            byte[] strout = new byte[1024 - 248];

            // strremove1 and strremove2 carry up to two bytes held back from the end of one chunk
            // so they can be written before the next chunk.
            byte strremove1 = 0, strremove2 = 0;
            UpdateProgressBar(StringTable.GetString2(89252), 10);
            int dwGetBase64TextLength = 0;
            while (true)
            {
                iRetVal = fsr.Read(bsdec, 0, 1024);
                // Maps read progress onto 10–100 percent; for example, position 512 of a 1024-byte
                // file gives 512*90/1024+10 = 55. The text before the '.' is shown as the
                // whole-number percentage.
                decimal ii = (decimal)fsr.Position * 90 / fsr.Length + 10;
                // The counter starts at 0, so the bar is updated on the first pass and then on
                // every 50th pass after that.
                if (dwGetBase64TextLength % 50 == 0)
                    UpdateProgressBar(StringTable.GetString2(89284) + ii.ToString().Split(new char[] { '.' })[0] + StringTable.GetString2(85406), ii);
                dwGetBase64TextLength++;
                // Reaching end of file without seeing the terminator leaves the loop, and the
                // method then returns false.
                if (iRetVal == 0)
                {
                    break;
                }
                iIndex = -1;
                // The whole 1200-byte buffer is scanned for the first '<', which marks the end of
                // the payload.
                for (int j = 0; j < bsdec.Length; ++j)
                {
                    if (bsdec[j] == '<')
                    {
                        iIndex = j;
                        break;
                    }
                }
                bool bstag = false;
                // When the chunk holds no '<', one byte is peeked and the stream is moved back. If
                // the next byte is '<', this chunk is the last one even though its own bytes show
                // no terminator.
                if (iIndex < 0)
                {
                    byte[] bs1 = new byte[1];
                    if (fsr.Read(bs1, 0, 1) != 0)
                    {
                        fsr.Seek(-1, System.IO.SeekOrigin.Current);
                    }
                    if (bs1[0] == '<')
                    {
                        bstag = true;
                    }
                    bs1 = null;
                }
                else
                {
                    // The chunk is decoded as UTF-8, cut before the '<' and encoded again. This
                    // replaces bsdec with a shorter array that holds only the payload text.
                    decs = System.Text.Encoding.UTF8.GetString(bsdec);
                    decs = decs.Substring(0, iIndex);
                    bsdec = System.Text.Encoding.UTF8.GetBytes(decs);
                }
                if (iIndex >= 0 || bstag)
                {
                    // The length passed is the smaller of the bytes read and the trimmed array
                    // length, so the decode never reads past either.
                    iRetVal = ComFunction.Base64Dec(bsdec, strout, Math.Min(iRetVal, bsdec.Length), 0);
                    // The final flag is true only here, so CryptDecrypt finishes the stream on
                    // this call and iRetVal becomes the number of plain bytes.
                    CryptDecrypt(hKey, IntPtr.Zero, true, 0, strout, ref iRetVal);
                    // Held-back bytes from the previous chunk are written before this chunk's
                    // output. strremove2 is written only when strremove1 is also non-zero.
                    if (strremove1 != 0)
                    {
                        fsin.WriteByte(strremove1);
                    }
                    if (strremove1 != 0 && strremove2 != 0)
                    {
                        fsin.WriteByte(strremove2);
                    }
                    fsin.Write(strout, 0, iRetVal);
                    strout = null;
                    bsdec = null;

                    // On the terminator path every handle and stream is released here, and this is
                    // the only place the method returns true.
                    CryptDestroyKey(hKey);
                    CryptReleaseContext(hHandle, 0);
                    fsr.Close();
                    fsin.Close();
                    string.Format(StringTable.GetString2(89318));
                    return true;
                }
                // A middle chunk is decrypted with final=false, so CryptDecrypt keeps its state
                // for the chunks that follow.
                iRetVal = ComFunction.Base64Dec(bsdec, strout, iRetVal, 0);
                CryptDecrypt(hKey, IntPtr.Zero, false, 0, strout, ref iRetVal);

                if (strremove1 != 0)
                {
                    fsin.WriteByte(strremove1);
                }
                if (strremove1 != 0 && strremove2 != 0)
                {
                    fsin.WriteByte(strremove2);
                }
                int iSubLen = 0;
                // Walks back from strout[iRetVal+1] toward index 2, counting consecutive bytes
                // whose top bit is set. For example, if bytes 701 and 700 have it set and byte 699
                // does not, iSubLen is 2.
                for (int j = iRetVal + 1; j > 1; --j)
                {
                    if ((strout[j] & 0x80) != 0)
                        iSubLen++;
                    else
                        break;
                }
                // The count mod 3 decides how many bytes to hold back. 0 holds none; 1 keeps
                // strout[iRetVal+1] in strremove2; 2 keeps strout[iRetVal] and strout[iRetVal+1].
                // iMulLen of 1 or 2 shortens the write.
                int iMod = iSubLen % 3;
                int iMulLen = 0;
                if (iMod == 0)
                {
                    strremove2 = 0;
                    strremove1 = 0;
                    iMulLen = 0;
                }
                else
                {
                    if (iMod == 1)
                    {
                        strremove2 = strout[iRetVal + 1];
                        strremove1 = 0;
                        iMulLen = 1;

                    }
                    else
                    {
                        strremove2 = strout[iRetVal + 1];
                        strremove1 = strout[iRetVal];
                        iMulLen = 2;
                    }
                }
                // Writes the chunk minus iMulLen bytes; with iRetVal 700 and iMod 2, this writes
                // 698 bytes.
                fsin.Write(strout, 0, iRetVal - iMulLen);

            }

            // This point is reached only at end of file without a terminator, so the bar goes to
            // 100 and the method still returns false after releasing everything.
            UpdateProgressBar(StringTable.GetString2(89352), 100);
            LogInfo2(StringTable.GetString2(89390));
            strout = null;
            bsdec = null;

            CryptDestroyKey(hKey);
            CryptReleaseContext(hHandle, 0);
            fsr.Close();
            fsin.Close();
            return false;
        }

        /// <summary>
        /// 解密xml文件
        /// </summary>
        /// <param name="strEncFile">加密文件路径</param>
        /// <param name="strSK">导出的解密文件路径</param>
        /// <param name="strPIN">解密文件需要的密码</param>
        /// <returns>成功返回true,否则返回false</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete("DecryptFile(string strEncFile, string strSK, int iTechOrEconFlag, int iTotalFileCount, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm)")]
        internal override bool DecryptFile(string strEncFile, string strSK, string strPIN, string sXmlFilePath, int iTechOrEconFlag)
        {
            UpdateProgressBar(StringTable.GetString2(89220), 0);
            // The hash check runs only when the output path already exists. It compares a SHA1 of
            // that file, and a hash of the PIN, with the values stored in the encrypted XML.
            if (System.IO.File.Exists(strSK))
            {
                string sFileHash = ComFunction.HashFile(strSK, AlvorioCAType.EpCreateTBFileHashMode.SHA1);

                using (System.Xml.XmlReader xr = System.Xml.XmlReader.Create(strEncFile))
                {
                    while (xr.Read())
                    {
                        if (xr.NodeType == System.Xml.XmlNodeType.Element)
                            if (xr.Name.Equals(StringTable.GetString2(86162)))
                            {
                                string sFileEncodeData = xr.ReadInnerXml();
                                // The element's inner XML is split by one separator: part 0 holds
                                // the stored file hashes and part 1 holds the stored PIN hashes.
                                // If the separator is missing, indexing part 1 throws.
                                string FileEncodeDataSha = sFileEncodeData.Split(new string[] { StringTable.GetString2(86152) }, StringSplitOptions.None)[0];
                                string FileEncodeDataStr = sFileEncodeData.Split(new string[] { StringTable.GetString2(86152) }, StringSplitOptions.None)[1];
                                string strPin = ComFunction.HashString(strPIN);
                                string FileStrHash = "";
                                string FilePinHash = "";
                                // Each part holds two values split by VLidsiswDf. Index 0 is used
                                // when iTechOrEconFlag is 0 and index 1 for any other value, which
                                // matches the flag's documented meaning.
                                if (iTechOrEconFlag == 0)
                                {
                                    FileStrHash = FileEncodeDataSha.Split(new string[] { VLidsiswDf }, StringSplitOptions.None)[0];
                                    FilePinHash = FileEncodeDataStr.Split(new string[] { VLidsiswDf }, StringSplitOptions.None)[0];
                                }
                                else
                                {
                                    FileStrHash = FileEncodeDataSha.Split(new string[] { VLidsiswDf }, StringSplitOptions.None)[1];
                                    FilePinHash = FileEncodeDataStr.Split(new string[] { VLidsiswDf }, StringSplitOptions.None)[1];
                                }
                                if (FileStrHash != sFileHash)
                                {
                                    LogInfo2(StringTable.GetString2(89416));
                                }
                                if (strPin != FilePinHash)
                                {
                                    LogInfo2(StringTable.GetString2(89446));
                                }
                                // Both mismatches are logged first, so a wrong file hash and a
                                // wrong PIN can both appear in the log before the single false
                                // return.
                                if (FileStrHash != sFileHash || strPin != FilePinHash)
                                {
                                    return false;
                                }
                            }
                    }
                }
            }
            // These argument checks run after the XML check, which already used strEncFile and
            // strPIN when the output file existed.
            if (string.IsNullOrEmpty(strEncFile))
            {
                return false;
            }
            if (string.IsNullOrEmpty(strSK))
            {
                return false;
            }
            if (string.IsNullOrEmpty(strPIN))
            {
                return false;
            }
            System.IO.FileStream fsin = null;
            System.IO.FileStream fsr = null;
            LogInfo2(StringTable.GetString2(89470) + strEncFile);
            fsr = System.IO.File.Open(strEncFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);

            int iRetVal = 0;
            IntPtr hHandle = IntPtr.Zero;
            if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, 0))
                if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne))
                    if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo))
                        if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                            CryptAcquireContextW(ref hHandle, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
            if (hHandle == IntPtr.Zero)
            {
                LogInfo2(StringTable.GetString2(89490));
                fsr.Close();
            }
            IntPtr hh = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            CryptCreateHash(hHandle, HashAlgorithmId, 0, 0, ref hh);
            byte[] strPassWord = new byte[strPIN.Length];
            for (int i = 0; i < strPIN.Length; ++i)
            {
                strPassWord[i] = (byte)strPIN[i];
            }
            CryptHashData(hh, strPassWord, (uint)strPassWord.Length, 0);
            CryptDeriveKey(hHandle, KeyAlgorithmId, hh, 0, ref hKey);
            CryptDestroyHash(hh);
            hh = IntPtr.Zero;
            if (hKey == IntPtr.Zero)
            {
                CryptReleaseContext(hHandle, 0);
                fsr.Close();
                return false;
            }

            byte[] bsdec = new byte[1024 + 176];
            fsr.Read(bsdec, 0, 1024);

            string decs = System.Text.Encoding.UTF8.GetString(bsdec);
            int iIndex;
            // decfileptr is sized to the whole encrypted file, and it is filled only on the
            // non-zero-flag branch.
            byte[] decfileptr = new byte[fsr.Length];
            // When the flag is 0, the payload starts 13 positions after the marker, found in the
            // first 1024 bytes, as in the legacy routine.
            if (iTechOrEconFlag == 0)
            {
                fsr.Seek(0, System.IO.SeekOrigin.Begin);
                iIndex = decs.IndexOf(StringTable.GetString2(85254));
                iIndex += 13;
                if (iIndex < 13)
                {
                    bsdec = null;

                    CryptDestroyKey(hKey);
                    CryptReleaseContext(hHandle, 0);
                    fsr.Close();
                    return false;
                }
            }
            else
            {
                // For any other flag, the whole file is read as text, the first VLidsiswDf after
                // the marker is found, and the payload starts 5 positions past it. A missing
                // separator gives -1+5 = 4, which fails the check.
                fsr.Seek(0, System.IO.SeekOrigin.Begin);
                fsr.Read(decfileptr, 0, decfileptr.Length);
                string decs1 = System.Text.Encoding.UTF8.GetString(decfileptr);
                iIndex = decs1.IndexOf(StringTable.GetString2(85254));
                iIndex = decs1.IndexOf(VLidsiswDf, iIndex);
                iIndex += 5;
                if (iIndex < 5)
                {
                    bsdec = null;

                    CryptDestroyKey(hKey);
                    CryptReleaseContext(hHandle, 0);
                    fsr.Close();
                    return false;
                }
            }
            // The seek resets the stream position that the full-file read left at the end.
            fsr.Seek(iIndex, System.IO.SeekOrigin.Begin);
            LogInfo2(StringTable.GetString2(89510) + strSK);
            fsin = System.IO.File.Open(strSK, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            byte[] strout = new byte[1024 - 248];

            byte strremove1 = 0, strremove2 = 0;
            UpdateProgressBar(StringTable.GetString2(89252), 10);
            int dwGetBase64TextLength = 0;
            while (true)
            {
                iRetVal = fsr.Read(bsdec, 0, 1024);
                decimal ii = (decimal)fsr.Position * 90 / fsr.Length + 10;
                if (dwGetBase64TextLength % 50 == 0)
                    UpdateProgressBar(StringTable.GetString2(89284) + ii.ToString().Split(new char[] { '.' })[0] + StringTable.GetString2(85406), ii);
                dwGetBase64TextLength++;
                if (iRetVal == 0)
                {
                    break;
                }
                iIndex = -1;
                // The terminator is '*' when the flag is 0 and '<' otherwise. The input stream is
                // closed as soon as the terminator is found, because the rest of the chunk is
                // already in bsdec.
                for (int j = 0; j < bsdec.Length; ++j)
                {
                    if (iTechOrEconFlag == 0)
                    {
                        if (bsdec[j] == '*')
                        {
                            iIndex = j;
                            fsr.Close();
                            break;
                        }
                    }
                    else
                    {
                        if (bsdec[j] == '<')
                        {
                            iIndex = j;
                            fsr.Close();
                            break;
                        }
                    }
                }
                // Nothing in this method sets bstag, so the last chunk is recognised only when the
                // terminator lies inside the buffer just read.
                bool bstag = false;
                if (iIndex >= 0)
                {
                    decs = System.Text.Encoding.UTF8.GetString(bsdec);
                    decs = decs.Substring(0, iIndex);
                    bsdec = System.Text.Encoding.UTF8.GetBytes(decs);
                }
                if (iIndex >= 0 || bstag)
                {
                    // Same final-chunk handling as in the legacy routine: trim at the terminator,
                    // decode, decrypt with final=true, write held-back bytes first, then release
                    // and return true.
                    iRetVal = ComFunction.Base64Dec(bsdec, strout, Math.Min(iRetVal, bsdec.Length), 0);
                    CryptDecrypt(hKey, IntPtr.Zero, true, 0, strout, ref iRetVal);
                    if (strremove1 != 0)
                    {
                        fsin.WriteByte(strremove1);
                    }
                    if (strremove1 != 0 && strremove2 != 0)
                    {
                        fsin.WriteByte(strremove2);
                    }
                    fsin.Write(strout, 0, iRetVal);
                    strout = null;
                    bsdec = null;

                    CryptDestroyKey(hKey);
                    CryptReleaseContext(hHandle, 0);
                    fsr.Close();
                    fsin.Close();
                    string.Format(StringTable.GetString2(89318));
                    return true;
                }
                // Middle chunks are decoded, decrypted without the final flag, and trimmed by the
                // same held-back-byte rule as the legacy loop.
                iRetVal = ComFunction.Base64Dec(bsdec, strout, iRetVal, 0);
                CryptDecrypt(hKey, IntPtr.Zero, false, 0, strout, ref iRetVal);
                if (strremove1 != 0)
                {
                    fsin.WriteByte(strremove1);
                }
                if (strremove1 != 0 && strremove2 != 0)
                {
                    fsin.WriteByte(strremove2);
                }
                int iSubLen = 0;
                for (int j = iRetVal + 1; j > 1; --j)
                {
                    if ((strout[j] & 0x80) != 0)
                        iSubLen++;
                    else
                        break;
                }
                int iMod = iSubLen % 3;
                int iMulLen = 0;
                if (iMod == 0)
                {
                    strremove2 = 0;
                    strremove1 = 0;
                    iMulLen = 0;
                }
                else
                {
                    if (iMod == 1)
                    {
                        strremove2 = strout[iRetVal + 1];
                        strremove1 = 0;
                        iMulLen = 1;

                    }
                    else
                    {
                        strremove2 = strout[iRetVal + 1];
                        strremove1 = strout[iRetVal];
                        iMulLen = 2;
                    }
                }
                fsin.Write(strout, 0, iRetVal - iMulLen);
            }
            // End of file without a terminator releases everything and returns false.
            fsr.Close();
            fsin.Close();
            UpdateProgressBar(StringTable.GetString2(89352), 100);
            LogInfo2(StringTable.GetString2(89390));
            strout = null;
            bsdec = null;

            CryptDestroyKey(hKey);
            CryptReleaseContext(hHandle, 0);

            return false;
        }

        /// <summary>
        /// 【批量文件解密】
        /// </summary>
        /// <param name="strEncFile">加密文件路径</param>
        /// <param name="strSK">导出的解密文件路径</param>
        /// <param name="strPIN">解密文件需要的密码</param>
        /// <param name="iTotalFileCount">批量解密的文件数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete("DecryptFile(string strEncFile, string strSK, int iTechOrEconFlag, int iTotalFileCount, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm)")]
        public override bool DecryptFileEx(string strEncFile, string strSK, string strPIN, int iTotalFileCount, string sXmlFilePath)//批量解密文件
        {
            // The batch check compares the whole stored values directly, without the VLidsiswDf
            // split or flag choice used in the single-file variant.
            if (System.IO.File.Exists(strSK))
            {
                string sFileHash = ComFunction.HashFile(strSK, AlvorioCAType.EpCreateTBFileHashMode.SHA1);

                System.Xml.XmlReader xr = System.Xml.XmlReader.Create(strEncFile);
                while (xr.Read())
                {
                    if (xr.NodeType == System.Xml.XmlNodeType.Element)
                        if (xr.Name.Equals(StringTable.GetString2(86162)))
                        {
                            string sFileEncodeData = xr.ReadInnerXml();
                            string FileEncodeDataSha = sFileEncodeData.Split(new string[] { StringTable.GetString2(86152) }, StringSplitOptions.None)[0];
                            string FileEncodeDataStr = sFileEncodeData.Split(new string[] { StringTable.GetString2(86152) }, StringSplitOptions.None)[1];

                            string strPin = ComFunction.HashString(strPIN);

                            if (FileEncodeDataSha != sFileHash)
                            {
                                LogInfo2(StringTable.GetString2(89416));
                            }
                            if (strPin != FileEncodeDataStr)
                            {
                                LogInfo2(StringTable.GetString2(89446));
                            }
                            if (FileEncodeDataSha != sFileHash || strPin != FileEncodeDataStr)
                            {
                                return false;
                            }
                        }
                }
                xr.Close();
            }
            if (string.IsNullOrEmpty(strEncFile))
            {
                return false;
            }
            if (string.IsNullOrEmpty(strSK))
            {
                return false;
            }
            if (string.IsNullOrEmpty(strPIN))
            {
                return false;
            }
            // Output paths are split on VLidsiswDf into iTotalFileCount slots. For example, with
            // separator S, "a.docSb.docSc.doc" and count 4 gives a.doc, b.doc, c.doc, c.doc,
            // because the text left after the last separator fills every remaining slot. A
            // separator at position 0 is not treated as a split.
            string[] strArray1 = new string[iTotalFileCount];
            string strtmp = strSK;
            int strLen = strtmp.Length;
            for (int i = 0; i < iTotalFileCount; ++i)
            {
                int iPos = strtmp.IndexOf(VLidsiswDf);
                if (iPos > 0)
                {
                    strArray1[i] = strtmp.Substring(0, iPos);
                    strtmp = strtmp.Substring(iPos + VLidsiswDf.Length);
                }
                else
                {
                    strArray1[i] = strtmp;
                }
            }
            // PINs are split by the same rule, so slot i of strArray2 is the PIN for the output
            // path in slot i of strArray1.
            string[] strArray2 = new string[iTotalFileCount];
            strtmp = strPIN;
            strLen = strtmp.Length;
            for (int i = 0; i < iTotalFileCount; ++i)
            {
                int iPos = strtmp.IndexOf(VLidsiswDf);
                if (iPos > 0)
                {
                    strArray2[i] = strtmp.Substring(0, iPos);
                    strtmp = strtmp.Substring(iPos + VLidsiswDf.Length);
                }
                else
                {
                    strArray2[i] = strtmp;
                }
            }
            System.IO.FileStream fsin = null;
            System.IO.FileStream fsr = null;

            int iRetVal = 0;
            IntPtr hHandle = IntPtr.Zero;
            if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, 0))
                if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne))
                    if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo))
                        if (!CryptAcquireContextW(ref hHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                            CryptAcquireContextW(ref hHandle, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
            if (hHandle == IntPtr.Zero)
            {
                LogInfo2(StringTable.GetString2(89490));
                fsr.Close();
            }
            bool ret = false;
            bool bAllOk = true;
            IntPtr hh = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            // Each file is handled in turn: reopen the encrypted file, derive a key from that
            // file's own PIN, locate its payload, and decrypt it to its own output path.
            for (int iCount = 0; iCount < iTotalFileCount; ++iCount)
            {
                // If opening fails, the previous stream is closed and the open is tried once more;
                // a second failure is not caught and leaves the method.
                try
                {
                    fsr = System.IO.File.Open(strEncFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                }
                catch
                {
                    fsr.Close();
                    fsr = System.IO.File.Open(strEncFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                }
                ret = false;
                // A new hash and key are derived on every pass, so each output file uses the key
                // from its own PIN.
                CryptCreateHash(hHandle, HashAlgorithmId, 0, 0, ref hh);
                byte[] strPassWord = new byte[strArray2[iCount].Length];
                for (int i = 0; i < strArray2[iCount].Length; ++i)
                {
                    strPassWord[i] = (byte)strArray2[iCount][i];
                }
                CryptHashData(hh, strPassWord, (uint)strPassWord.Length, 0);
                CryptDeriveKey(hHandle, KeyAlgorithmId, hh, 0, ref hKey);
                CryptDestroyHash(hh);
                hh = IntPtr.Zero;
                if (hKey == IntPtr.Zero)
                {
                    CryptReleaseContext(hHandle, 0);
                    fsr.Close();
                    return false;
                }

                // SeekMarkerByte receives the stream, the file's index and the total count, and
                // its return value, cast to char, becomes this file's terminator. Reading
                // continues from wherever the call leaves fsr.
                char strdst = (char)SeekMarkerByte(fsr, iCount, iTotalFileCount, StringTable.GetString2(144), AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, 0);
                // The buffers are allocated inside the loop because the final-chunk branch sets
                // them to null.
                byte[] bsdec = new byte[1024 + 176];
                string decs = "";
                int iIndex = 0;
                fsin = System.IO.File.Open(strArray1[iCount], System.IO.FileMode.Create, System.IO.FileAccess.Write);
                byte[] strout = new byte[1024 - 248];
                while (true)
                {
                    iRetVal = fsr.Read(bsdec, 0, 1024);
                    if (iRetVal == 0)
                    {
                        break;
                    }

                    decs = System.Text.Encoding.UTF8.GetString(bsdec);
                    iIndex = decs.IndexOf(strdst);
                    bool bstag = false;
                    // With no terminator in the chunk, one byte is peeked. End of file at this
                    // point marks the file as failed; otherwise the byte is pushed back and
                    // checked against the terminator.
                    if (iIndex < 0)
                    {
                        byte[] bs1 = new byte[1];
                        if (fsr.Read(bs1, 0, 1) == 0)
                        {
                            ret = false;
                            break;
                        }
                        fsr.Seek(-1, System.IO.SeekOrigin.Current);
                        if (bs1[0] == strdst)
                        {
                            bstag = true;
                        }
                        bs1 = null;
                    }
                    else
                    {
                        decs = decs.Substring(0, iIndex);
                        bsdec = System.Text.Encoding.UTF8.GetBytes(decs);
                    }
                    if (iIndex >= 0 || bstag)
                    {
                        // The last chunk is decoded up to the terminator, decrypted with
                        // final=true and written whole; this file succeeds.
                        iRetVal = ComFunction.Base64Dec(bsdec, strout, Math.Min(iRetVal, bsdec.Length), 0);
                        CryptDecrypt(hKey, IntPtr.Zero, true, 0, strout, ref iRetVal);
                        fsin.Write(strout, 0, iRetVal);
                        strout = null;
                        bsdec = null;
                        string.Format(StringTable.GetString2(89318));
                        ret = true;
                        break;
                    }
                    // Middle chunks are written in full, without the held-back-byte adjustment the
                    // single-file routines use.
                    iRetVal = ComFunction.Base64Dec(bsdec, strout, iRetVal, 0);
                    CryptDecrypt(hKey, IntPtr.Zero, false, 0, strout, ref iRetVal);
                    fsin.Write(strout, 0, iRetVal);
                }
                fsin.Flush();
                fsin.Close();
                // bAllOk stays true only if every file reached its terminator; one failed file
                // makes the batch fail.
                bAllOk &= ret;
            }
            fsr.Close();
            CryptDestroyKey(hKey);
            CryptReleaseContext(hHandle, 0);
            // ret already takes part in bAllOk, so the result equals bAllOk whenever at least one
            // file was processed. With a count of 0, ret stays false and the method returns false.
            return ret && bAllOk;
        }
    }
}
