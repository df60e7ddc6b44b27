/*
 * Encrypts a source file into an XML document and decrypts such payloads again.
 * CreateLastTBFile_NJSL makes a random session secret and wraps it according to iEncFlag. It
 * encrypts the source file through the Windows CryptoAPI in 768-byte chunks, writes them as Base64
 * into the XML, and appends hashes, certificate content, machine and time data. It then checks the
 * finished file with DecryptFile, using the same secret. DecryptAndHashFile takes a Base64
 * payload, derives a key from a password with one of three cipher families, decrypts it chunk by
 * chunk, can write the plaintext, and returns a hex digest of it.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using NorvoBex;

namespace CaContracts
{
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// 解密登录文件中的内容，可写出解密结果，并返回解密内容的十六进制摘要
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string DecryptAndHashFile(string pubkeypath, AlvorioCAType.EpCreateTBFileOrgFileType objtype, string filepath, string outfilepath, string ord, int orgH, int org0, AlvorioCAType.EpCreateTBFileAlgorithm algType, long offset)
        {
            NorvoBex.CABase.UpdateProgressBar(StringTable.StringTable.GetString2(89220), 0);
            // orgFs is declared outside the try so the catch block can close a partly written
            // output file before the exception is rethrown.
            FileStream orgFs = null;
            try
            {
                string strCreateFileName = outfilepath;
                // A null or empty outfilepath means no plaintext is written; the method then only
                // computes and returns the digest.
                if (!string.IsNullOrEmpty(strCreateFileName))
                {
                    orgFs = File.Open(strCreateFileName, FileMode.Create, FileAccess.Write);
                }
                ICryptoTransform transform = null;
                HashAlgorithm sha1 = null;
                if (algType == AlvorioCAType.EpCreateTBFileAlgorithm.AES)
                {
                    // The key and the IV come from two GetBytes calls on the same deriver, so the
                    // IV is the next 16 bytes of the PBKDF2 output and not a copy of the key.
                    Rfc2898DeriveBytes key__dev__ = new Rfc2898DeriveBytes(ord, new byte[8]);
                    RijndaelManaged provider = new RijndaelManaged();
                    provider.Key = key__dev__.GetBytes(16);
                    provider.Mode = CipherMode.CBC;
                    provider.Padding = PaddingMode.PKCS7;
                    provider.IV = key__dev__.GetBytes(16);

                    NorvoBex.CABase.UpdateProgressBar(StringTable.StringTable.GetString2(89530), 10);
                    transform = provider.CreateDecryptor();
                    // The AES and triple-DES branches both digest the plaintext with SHA-1; the
                    // SM4 branch uses SM3 instead, so the returned hex string depends on the
                    // branch.
                    sha1 = SHA1.Create();
                }
                else if (algType == AlvorioCAType.EpCreateTBFileAlgorithm.SM4)
                {
                    byte[] salt = new byte[8];
                    KeyDerivation.Pbkdf2KeyDeriver deriver = new KeyDerivation.Pbkdf2KeyDeriver();
                    // The password's UTF-8 bytes go through PBKDF2 with SM3 and 1000 iterations to
                    // give 32 bytes. The two Array.Copy calls put bytes 0–15 into the key and
                    // bytes 16–31 into the IV.
                    byte[] dk = deriver.DeriveKey(Encoding.UTF8.GetBytes(ord), salt, 1000, 32, new Org.BouncyCastle.Crypto.Digests.SM3Digest());
                    byte[] key = new byte[16];
                    byte[] iv = new byte[16];
                    Array.Copy(dk, key, 16);
                    Array.Copy(dk, 16, iv, 0, 16);
                    transform = new Sm4Crypto.AesCipher()
                    {
                        Key = key,
                        Mode = CipherMode.CBC,
                        Padding = PaddingMode.PKCS7,
                        IV = iv
                    }.CreateDecryptor();
                    sha1 = Sm3Factory.HashProvider.Create();
                }
                else if (algType == AlvorioCAType.EpCreateTBFileAlgorithm.NETTripDes || algType == AlvorioCAType.EpCreateTBFileAlgorithm.TripDes)
                {
                    // Both triple-DES variants share this path. The algorithm and hash names
                    // passed to CryptDeriveKey come from the string table.
                    PasswordDeriveBytes key__dev__ = new PasswordDeriveBytes(ord, null);
                    byte[] key = key__dev__.CryptDeriveKey(StringTable.StringTable.GetString2(89560), StringTable.StringTable.GetString2(69926), 0, new byte[8]);

                    NorvoBex.CABase.UpdateProgressBar(StringTable.StringTable.GetString2(89530), 10);
                    transform = new TripleDESCryptoServiceProvider()
                    {
                        Key = key,
                        Mode = CipherMode.CBC,
                        Padding = PaddingMode.PKCS7,
                        IV = new byte[8]
                    }.CreateDecryptor();
                    sha1 = SHA1.Create();
                }

                using (FileStream orgFs2 = File.Open(filepath, FileMode.Open, FileAccess.Read))
                {
                    // 1,048,576 is a multiple of 4, so every full chunk holds whole Base64 groups
                    // and decodes on its own, with no characters carried into the next read.
                    int intBuffSize = 1048576;
                    byte[] buff2 = new byte[intBuffSize];
                    int nRead = 0;
                    // SeekMarkerByte runs before the first Read, so the position it leaves in
                    // orgFs2 is where payload reading starts. Its return value is the terminator
                    // byte searched for below.
                    byte markChar = SeekMarkerByte(orgFs2, orgH, org0, pubkeypath, objtype, offset);
                    NorvoBex.CABase.UpdateProgressBar(StringTable.StringTable.GetString2(89252), 10);
                    byte[] readBuff = new byte[1];
                    // 1,048,576 / 4 * 3 = 786,432 bytes, which is the decoded size of one full
                    // chunk. The buffer serves only as the output that
                    // HashAlgorithm.TransformBlock copies its input into.
                    byte[] dstBuff = new byte[intBuffSize / 4 * 3];
                    int iMarkPos = -1;
                    int lenTotal = 0;
                    // The file length is the denominator of the progress percentage further down.
                    long streamLen = orgFs2.Length;
                    while (true)
                    {
                        nRead = orgFs2.Read(buff2, 0, intBuffSize);
                        lenTotal += nRead;
                        if (nRead == 0)
                        {
                            throw new Exception(StringTable.StringTable.GetString2(89582));
                        }
                        // The scan stops at the first byte that equals markChar or the value 60.
                        // Whichever one matched becomes markChar.
                        for (int i = 0; i < buff2.Length; i++)
                        {
                            if (buff2[i] == markChar || buff2[i] == 60)
                            {
                                iMarkPos = i;
                                markChar = buff2[i];
                                break;
                            }
                        }
                        bool isSpecial = false;
                        // With no terminator in this chunk, one byte is read ahead. The Seek(-1)
                        // undoes that read so the next Read resumes at the same place.
                        if (iMarkPos == -1)
                        {
                            int tmp = orgFs2.Read(readBuff, 0, 1);
                            if (tmp == -1)
                            {
                                throw new Exception(StringTable.StringTable.GetString2(89618));
                            }
                            if (markChar == tmp)
                            {
                                isSpecial = true;
                            }
                            orgFs2.Seek(-1, SeekOrigin.Current);
                        }
                        else
                        {
                            // On a hit the buffer is cut to the bytes before the terminator, so
                            // only payload characters reach the Base64 decoder.
                            byte[] xx = new byte[iMarkPos];
                            Array.Copy(buff2, xx, iMarkPos);
                            buff2 = xx;
                        }
                        // This branch ends the stream. TransformFinalBlock strips the PKCS7
                        // padding, the plaintext is written and the output closed, and the digest
                        // is finalized before it is formatted.
                        if (iMarkPos >= 0 || isSpecial)
                        {
                            byte[] cipherBytes = Convert.FromBase64String(Encoding.ASCII.GetString(buff2));
                            byte[] sd = transform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                            if (orgFs != null)
                            {
                                orgFs.Write(sd, 0, sd.Length);
                                orgFs.Close();
                            }

                            sha1.TransformFinalBlock(sd, 0, sd.Length);
                            StringBuilder hashHex = new StringBuilder();
                            // Each hash byte is formatted with a string-table format and appended
                            // in order. A 20-byte SHA-1 therefore yields 20 formatted pieces
                            // joined into one string.
                            for (int i = 0; i < sha1.Hash.Length; i++)
                            {
                                hashHex.Append(sha1.Hash[i].ToString(StringTable.StringTable.GetString2(80332)));
                            }
                            string strResult = hashHex.ToString();
                            return strResult;

                        }
                        else
                        {
                            byte[] cipherBytes = Convert.FromBase64String(Encoding.Default.GetString(buff2));
                            byte[] sd = new byte[cipherBytes.Length];
                            // For a middle chunk the decryptor may hold back its last block until
                            // the final call. j counts the bytes actually produced, and only those
                            // j bytes are written and hashed.
                            int j = transform.TransformBlock(cipherBytes, 0, cipherBytes.Length, sd, 0);
                            if (orgFs != null)
                            {
                                orgFs.Write(sd, 0, j);
                            }
                            sha1.TransformBlock(sd, 0, j, dstBuff, 0);
                            // Multiplying by 100L keeps the product in long. For example,
                            // 30,000,000 bytes read times 100 is 3,000,000,000, which is beyond
                            // int. Multiplying by 0.9 maps 0–100% of reading onto 0–90 on the bar,
                            // so 50% becomes 45.
                            int lenProPercent = (int)(lenTotal * 100L / streamLen);
                            // Math.Max(orgH, 0) + 1 shows 1 for an orgH of -1 or 0, and 2 for an
                            // orgH of 1.
                            CABase.UpdateProgressBar(string.Format(StringTable.StringTable.GetString2(89650), (Math.Max(orgH, 0) + 1), (int)(lenTotal * 100L / streamLen)), (int)(lenProPercent * 0.9));
                        }

                    }
                }
            }
            catch
            {
                // The output stream is closed here and the exception is rethrown unchanged. The
                // input stream is closed by its using block.
                if (orgFs != null)
                {
                    orgFs.Close();
                }
                throw;
            }

        }
        /// <summary>
        /// 生成组织机构登录文件(终版)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile_NJSL(string strOrgFile, string strTbFile, string strCert, int iEncFlag, short iNewBMP, string strUnitCode, string strUnitName, string strOrgCode, string strOrgName, string strTimeResp, string strBusinessId, string strFile, string strFileName)
        {
            try
            {
                ShowLog(StringTable.StringTable.GetString2(83208));
                ShowLog(StringTable.StringTable.GetString2(83288));
                // Missing paths, or an iNewBMP outside 0..1, return an error string before any
                // file is touched.
                if (string.IsNullOrEmpty(strOrgFile) || string.IsNullOrEmpty(strTbFile))
                {
                    return StringTable.StringTable.GetString2(89700);
                }
                ShowLog(StringTable.StringTable.GetString2(83346));
                if (iNewBMP < 0 || iNewBMP > 1)
                {
                    return StringTable.StringTable.GetString2(89716);
                }
                ShowLog(StringTable.StringTable.GetString2(83464));
                // keyclear is the session secret: four new GUID strings with each occurrence of a
                // string-table substring removed. It is never written to the output as it is; only
                // its hash (keyhash) and the wrapped forms in strEncKey are.
                string keyclear = Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "");
                ShowLog(StringTable.StringTable.GetString2(83484));
                string keyhash = NorvoBex.ComFunction.HashStringNew(keyclear);
                ShowLog(StringTable.StringTable.GetString2(83508));
                // The whole source file is read into memory for this SHA-1, so memory use grows
                // with the size of the file.
                string orghash = ComFunction.HashString(File.ReadAllBytes(strOrgFile), AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                ShowLog(StringTable.StringTable.GetString2(83562));
                string strEncKey = "";
                // The cast keeps only the low 16 bits, so 65535 becomes -1 and selects the
                // certificate-only mode below.
                iEncFlag = (short)iEncFlag;
                // A leftover file under the startup path is removed first. If it cannot be
                // deleted, the method stops with the generic failure string.
                string encFile = Application.StartupPath + StringTable.StringTable.GetString2(83610);
                try
                {
                    if (System.IO.File.Exists(encFile)) System.IO.File.Delete(encFile);
                }
                catch (Exception)
                {
                    ShowLog(StringTable.StringTable.GetString2(83676));
                    return StringTable.StringTable.GetString2(69826);
                }
                // Mode -1 wraps keyclear with strCert, and 0 hands everything to
                // CreateLastTBFileNoEnCryt. Mode 1 wraps with an empty certificate argument and
                // checks a decrypt round trip. Mode 2 wraps with strCert, then wraps that again
                // with null and checks the outer layer. Mode 3 wraps with null, checks it, then
                // wraps again with strCert.
                if (iEncFlag == -1)
                {
                    ShowLog(StringTable.StringTable.GetString2(84152));
                    strEncKey = this.GetEncryptSK(keyclear, strCert);

                }
                else if (iEncFlag == 0)
                {
                    return CreateLastTBFileNoEnCryt(strOrgFile, strTbFile, strCert, iNewBMP, strUnitCode, strUnitName, strOrgCode, strOrgName, strTimeResp, strFile, strBusinessId);//无加密文件
                }
                else if (iEncFlag == 1)
                {
                    ShowLog(StringTable.StringTable.GetString2(87262));
                    strEncKey = this.GetEncryptSK(keyclear, "");
                    ShowLog(StringTable.StringTable.GetString2(84324));
                    if (this.GetDecryptSK(strEncKey) != keyclear)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84366));
                        return StringTable.StringTable.GetString2(89732);
                    }
                }
                else if (iEncFlag == 2)
                {
                    ShowLog(StringTable.StringTable.GetString2(84428));
                    ShowLog(StringTable.StringTable.GetString2(89748) + strCert);
                    // secKey keeps the inner, certificate-wrapped value. The round trip below
                    // undoes only the outer layer, so it must be compared with secKey and not with
                    // keyclear.
                    string secKey = strEncKey = this.GetEncryptSK(keyclear, strCert);
                    ShowLog(StringTable.StringTable.GetString2(89764) + strEncKey);
                    strEncKey = this.GetEncryptSK(strEncKey, null);
                    ShowLog(StringTable.StringTable.GetString2(89792) + strEncKey);
                    ShowLog(StringTable.StringTable.GetString2(84476));
                    string tmp01 = this.GetDecryptSK(strEncKey);
                    ShowLog(StringTable.StringTable.GetString2(89820) + tmp01);
                    if (tmp01 != secKey)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84366));
                        return StringTable.StringTable.GetString2(89866);
                    }
                }
                else if (iEncFlag == 3)
                {
                    ShowLog(StringTable.StringTable.GetString2(84428));
                    // Here the round trip is checked on the single-wrapped value, before the
                    // certificate wrap is added on top.
                    string tmp00 = strEncKey = this.GetEncryptSK(keyclear, null);
                    ShowLog(StringTable.StringTable.GetString2(89882));
                    if (this.GetDecryptSK(tmp00) != keyclear)
                    {
                        ShowLog(StringTable.StringTable.GetString2(89926));
                        return StringTable.StringTable.GetString2(89978);
                    }
                    ShowLog(StringTable.StringTable.GetString2(89748) + strCert);
                    strEncKey = this.GetEncryptSK(strEncKey, strCert);//再次加密
                }
                // Any iEncFlag other than -1 to 3 leaves strEncKey empty and ends here. So does a
                // wrap call that returns an empty string.
                if (string.IsNullOrEmpty(strEncKey))
                {
                    ShowLog(StringTable.StringTable.GetString2(89994));
                    return StringTable.StringTable.GetString2(90114);
                }
                string strMsgTmp = string.Format(StringTable.StringTable.GetString2(84732));
                ShowLog(strMsgTmp);
                // An existing target is deleted first, so that a locked or protected file produces
                // its own logged error instead of an exception from File.Open.
                if (File.Exists(strTbFile))
                {
                    ShowLog(StringTable.StringTable.GetString2(84760));
                    try
                    {
                        System.IO.File.Delete(strTbFile);
                    }
                    catch (Exception ex)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84786));
                        ShowLog(StringTable.StringTable.GetString2(84798) + ex.Message);
                        return StringTable.StringTable.GetString2(90130);
                    }
                }

                // The companion file receives only the Base64 body, so its SHA-1 later covers
                // exactly the encrypted payload.
                string tmpFileName = strTbFile + StringTable.StringTable.GetString2(84834);

                FileStream xmlFs = File.Open(strTbFile, FileMode.Create, FileAccess.Write);
                FileStream xmlFsTest = File.Open(tmpFileName, FileMode.Create, FileAccess.Write);

                ShowLog(StringTable.StringTable.GetString2(84846));
                //创建XML文件
                WriteUtf8Text(xmlFs, StringTable.StringTable.GetString2(84862));
                WriteUtf8Text(xmlFs, StringTable.StringTable.GetString2(84946));
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85078), strUnitCode);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85108), strUnitName);//单位名称

                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85168), this.GetCertSN());//证书序列号
                strMsgTmp = string.Format(StringTable.StringTable.GetString2(85200));
                ShowLog(strMsgTmp);
                WriteUtf8Text(xmlFs, StringTable.StringTable.GetString2(85254));
                string signdata;


                IntPtr hProv = IntPtr.Zero;
                ShowLog(StringTable.StringTable.GetString2(85284));
                // Each CryptAcquireContextW attempt runs only if the one before it failed. The
                // last call, with FallbackProviderType, is unchecked; any failure in the chain
                // leaves m_hKey at zero, and the check after CryptDeriveKey catches that.
                if (!CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, 0)
                    && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne)
                    && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo)
                    && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                {
                    CryptAcquireContextW(ref hProv, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
                }
                ShowLog(StringTable.StringTable.GetString2(85308));
                IntPtr digestsvr = IntPtr.Zero;
                IntPtr m_hKey = IntPtr.Zero;

                CryptCreateHash(hProv, HashAlgorithmId, 0, 0, ref digestsvr);
                // Each char is cut to its low byte. All 128 bytes are hashed, including any zeros
                // past the end of keyclear, so the derived key depends on that fixed length as
                // well as on keyclear.
                byte[] tmpe = new byte[128];
                for (int i = 0; i < keyclear.Length; i++)
                {
                    tmpe[i] = (byte)keyclear[i];
                }

                CryptHashData(digestsvr, tmpe, (uint)tmpe.Length, 0);
                // The hash object is destroyed right after derivation because only the key handle
                // is used from here on.
                CryptDeriveKey(hProv, KeyAlgorithmId, digestsvr, 0, ref m_hKey);
                CryptDestroyHash(digestsvr);
                // Without a key nothing can be encrypted, so the context and both output streams
                // are released before throwing.
                if (m_hKey == IntPtr.Zero)
                {
                    if (hProv != IntPtr.Zero) CryptReleaseContext(hProv, 0);
                    xmlFs.Close();
                    xmlFsTest.Close();
                    throw new CryptographicException();
                }

                // Each read takes 768 bytes, but the buffer holds 777 and 777 is passed as its
                // capacity. That leaves room for the padding CryptEncrypt adds on the final call.
                int nIntStrLen = 777;
                byte[] buff = new byte[nIntStrLen];
                // 1200 bytes covers the Base64 of the largest chunk: 777 bytes encode to 4 × 259 =
                // 1036 characters.
                byte[] dstBuff = new byte[1200];
                int length;
                int nBytesRead = 0;

                long streamLen = new FileInfo(strOrgFile).Length;
                FileStream fs = File.Open(strOrgFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The final flag is set only when nBytesRead reaches streamLen. A 2000-byte file
                // is read as 768 and 768 with false, then 464 with true. 768 is a multiple of 3,
                // so earlier chunks encode to exactly 1024 characters each with no padding, and
                // the pieces join into one Base64 text. An empty file breaks out on the first
                // read.
                do
                {
                    length = fs.Read(buff, 0, 768);
                    if (length == 0)
                    {
                        break;
                    }
                    nBytesRead += length;
                    if (nBytesRead < streamLen) CryptEncrypt(m_hKey, IntPtr.Zero, false, 0, buff, ref length, nIntStrLen);
                    else CryptEncrypt(m_hKey, IntPtr.Zero, true, 0, buff, ref length, nIntStrLen);
                    length = ComFunction.Base64Enc(buff, dstBuff, length);
                    xmlFs.Write(dstBuff, 0, length);
                    xmlFsTest.Write(dstBuff, 0, length);
                }
                while (nBytesRead < streamLen);
                fs.Close();
                // The companion must be closed before HashFile reads it further down.
                xmlFsTest.Close();
                if (m_hKey != IntPtr.Zero) CryptDestroyKey(m_hKey);
                if (hProv != IntPtr.Zero) CryptReleaseContext(hProv, 0);
                WriteUtf8Text(xmlFs, StringTable.StringTable.GetString2(85412));
                strMsgTmp = string.Format(StringTable.StringTable.GetString2(85492));
                ShowLog(strMsgTmp);
                //添加原文件摘要加密信息
                string signTMP = SignFileWithSha1(strOrgFile, iNewBMP);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85630), signTMP);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85672), ComFunction.HashString(signTMP));
                string certContent = NorvoBex.ComFunction.GetCertContent(strCert);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85724), certContent);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85766), "");
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85808), "");
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85836), strEncKey);
                string encKeyMd = ComFunction.HashString(strEncKey);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85870), encKeyMd);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85914), strOrgCode);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85938), strOrgName);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(85966), "");
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(90146), strFileName);
                // The same strDateTime feeds three hashes below. They bind the timestamp to the
                // machine key, to strTimeResp, and to strFile together with strBusinessId.
                string strDateTime = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86028), strDateTime);
                //记录当前机器标识
                signdata = GetCurrentMachineKey();
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86052), signdata);
                //与时间的质押hash
                signdata = ComFunction.HashString(strDateTime + signdata);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86076), signdata);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86108), strTimeResp);
                signdata = strDateTime + strTimeResp;
                signdata = ComFunction.HashString(signdata);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86126), signdata);
                // The secret's hash and the source file's hash are stored in one section, joined
                // by a string-table separator.
                string aa = keyhash + StringTable.StringTable.GetString2(86152) + orghash;
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86162), aa);

                // The companion is hashed and deleted here, so it exists on disk only while the
                // file is being built.
                string encfilehash = ComFunction.HashFile(tmpFileName, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(tmpFileName);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86230), encfilehash);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
                // The payload hash, signTMP, the org code and the org name are joined with
                // separators and then encrypted by EncryptStr under a string-table key.
                string bitall = encfilehash
                    + StringTable.StringTable.GetString2(68794) + signTMP
                    + StringTable.StringTable.GetString2(68794) + strOrgCode
                    + StringTable.StringTable.GetString2(68794) + strOrgName
                    + StringTable.StringTable.GetString2(90162);
                string bitenc = EncryptStr(StringTable.StringTable.GetString2(86306), bitall);

                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86338), bitenc);

                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86356), strFile);

                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86376), strBusinessId);

                signdata = strDateTime + strFile + strBusinessId;

                signdata = ComFunction.HashString(signdata);
                WriteXmlSection(xmlFs, StringTable.StringTable.GetString2(86402), signdata);
                WriteUtf8Text(xmlFs, StringTable.StringTable.GetString2(86436));

                //关闭写入流
                xmlFs.Flush();
                // The stream must be flushed and closed before DecryptFile reopens the finished
                // file for verification.
                xmlFs.Close();

                ShowLog(StringTable.StringTable.GetString2(86458));

                ShowLog(StringTable.StringTable.GetString2(90198));
                ShowLog(StringTable.StringTable.GetString2(86890));

                string resfilepath = strTbFile + StringTable.StringTable.GetString2(86910);
                // Verification decrypts the finished file with keyclear into a side file, which is
                // deleted in both outcomes. The success string is returned only when DecryptFile
                // reports true.
                if (DecryptFile(strTbFile, resfilepath, keyclear, null))
                {
                    ShowLog(StringTable.StringTable.GetString2(86922));
                    File.Delete(resfilepath);
                    strMsgTmp = string.Format(StringTable.StringTable.GetString2(86964));
                    ShowLog(strMsgTmp);
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    // A failed verification falls through to the generic failure string at the end
                    // of the method.
                    File.Delete(resfilepath);
                    ShowLog(StringTable.StringTable.GetString2(84798));
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with its stack trace and turned into the failure return
                // rather than rethrown.
                ShowLog(StringTable.StringTable.GetString2(86994) + e.StackTrace + e.ToString());
            }
            return StringTable.StringTable.GetString2(69826);
        }
    }
}
