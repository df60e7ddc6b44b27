/*
 * Packages one or more source files into a single tag file that holds each file's content
 * encrypted in chunks, plus signatures, hashes and several fields encrypted under a key taken from
 * strKeyText, and then checks the result by decrypting it and verifying each file. The order of
 * work is: validate the inputs; make one random session key per file and protect it according to
 * iEncryptMode; write the tag file in sequence; release the CryptoAPI handles; run the cache check
 * for modes 2 and 3; decrypt and verify. Success returns the string table entry 11324. Validation
 * failures return their own entries, and other failures return entry 69826. Any exception is
 * logged and also yields 69826.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NorvoBex;

namespace CaContracts
{
    using StringTable = global::StringTable.StringTable;
    internal abstract partial class TbFileBuilder : CABase
    {
        /// <summary>
        /// Still callable. The attribute only makes the compiler warn at call sites. Every early
        /// return below hands back a message string instead of throwing, so callers must compare
        /// the result with the success entry.
        /// </summary>
        [Obsolete("即将删除，不推荐使用")]
        public override string CreateLastTBFile_3DES(string strSrcPaths, int iFileCount, string strTagPath, string strCertPath, int iEncryptMode, short sSignMode, string strEncryptedInfo, string strPlainInfo, string strKeyText, string strKeyExtra, string strCheckValue, string strTailValue2, string strTailValue1)
        {
            try
            {
                ShowLog(StringTable.GetString2(83208));
                ShowLog(StringTable.GetString2(83288));
                string encryptCert = "";
                string signCert = "";
                string certSn = "";
                // These two paths are all that is checked here. A null or empty strCertPath fails
                // at the File.Exists test below.
                if (string.IsNullOrEmpty(strSrcPaths) || string.IsNullOrEmpty(strTagPath))
                {
                    return StringTable.GetString2(83330);
                }
                ShowLog(StringTable.GetString2(83346));
                // Only 0 and 1 are accepted. The same value is later passed to SignFileWithSha1
                // and FileVerify, so signing and verification always use the same mode.
                if (sSignMode < 0 || sSignMode > 1)
                {
                    return StringTable.GetString2(83380);
                }
                if (!File.Exists(strCertPath))
                {
                    ShowLog(StringTable.GetString2(87286));
                    return StringTable.GetString2(83432);
                }
                // Four table substrings are stripped from the file text. The stripped text is what
                // IsCertificateUsable checks and what is stored, encrypted, in the tag file
                // further down.
                string certText = File.ReadAllText(strCertPath)
                    .Replace(StringTable.GetString2(82702), "")
                    .Replace(StringTable.GetString2(82760), "")
                    .Replace(StringTable.GetString2(80340), "")
                    .Replace(StringTable.GetString2(80346), "");
                // Modes 0 and 1 skip the usability check. Every other value, including -1, 2, 3
                // and unknown ones, needs the stripped certificate to pass IsCertificateUsable.
                if (iEncryptMode != 0 && iEncryptMode != 1 && !IsCertificateUsable(certText))
                {
                    return StringTable.GetString2(83448);
                }

                // Cuts strSrcPaths at each ItemSeparator. When no separator is left, or one stands
                // at index 0 (pos > 0 fails), the whole remainder fills the slot and also every
                // later slot. For example, "a", separator, "b" with iFileCount 3 gives a, b, b. An
                // iFileCount of 0 makes srcFiles[0] below throw, which ends in the outer catch.
                string[] srcFiles = new string[iFileCount];
                string remaining = strSrcPaths;
                for (int n = 0; n < iFileCount; n++)
                {
                    int pos = remaining.IndexOf(ItemSeparator);
                    if (pos > 0)
                    {
                        srcFiles[n] = remaining.Substring(0, pos);
                        remaining = remaining.Substring(pos + ItemSeparator.Length);
                    }
                    else
                    {
                        srcFiles[n] = remaining;
                    }
                }
                ShowLog(StringTable.GetString2(87326) + srcFiles[0] + StringTable.GetString2(87354) + (iFileCount > 1 ? srcFiles[1] : ""));

                // Index n in sessionKeys, encryptedKeys and srcFiles always refers to the same
                // file. Every later loop relies on that pairing.
                string[] sessionKeys = new string[iFileCount];
                string[] encryptedKeys = new string[iFileCount];
                string sessionKey = "";
                ShowLog(StringTable.GetString2(83464));
                // The cached certificate file sits in the application start-up folder. It is
                // deleted before each round of certificate reads, so a file found there in the
                // mode 2/3 check near the end was written after this point.
                string certCachePath = Application.StartupPath + StringTable.GetString2(83610);
                for (int n = 0; n < iFileCount; n++)
                {
                    // The session key is four fresh GUID strings joined together, each with one
                    // table substring removed. Each file gets its own independent key.
                    sessionKey = Guid.NewGuid().ToString().Replace(StringTable.GetString2(68788), "")
                        + Guid.NewGuid().ToString().Replace(StringTable.GetString2(68788), "")
                        + Guid.NewGuid().ToString().Replace(StringTable.GetString2(68788), "")
                        + Guid.NewGuid().ToString().Replace(StringTable.GetString2(68788), "");
                    CABase.UpdateProgressBar(StringTable.GetString2(83542), new decimal(5));
                    ShowLog(StringTable.GetString2(83562));
                    string encryptedKey = "";
                    try
                    {
                        if (File.Exists(certCachePath))
                        {
                            File.Delete(certCachePath);
                        }
                    }
                    catch (Exception)
                    {
                        ShowLog(StringTable.GetString2(83676));
                        return StringTable.GetString2(83736);
                    }

                    encryptCert = GetCertEncrypt();
                    string encryptKeySource = ConvertEncryptCert(encryptCert);
                    signCert = GetCertConext();
                    ShowLog(StringTable.GetString2(83752) + signCert);
                    // The signing certificate's serial number is compared with GetCertSN only when
                    // IsNeedCheckGetCertSN allows it. The comparison drops one table substring
                    // from both values and ignores case.
                    string signCertSn = GetCertContent(signCert, AlvorioCAType.X509Struct.SERIALNUMBER);
                    certSn = GetCertSN();
                    if (IsNeedCheckGetCertSN() && signCertSn.Replace(StringTable.GetString2(80896), "").ToUpper() != certSn.Replace(StringTable.GetString2(80896), "").ToUpper())
                    {
                        ShowLog(StringTable.GetString2(83776) + signCertSn + StringTable.GetString2(83816) + certSn);
                        return StringTable.GetString2(83862);
                    }

                    // For every mode except -1, the encryption and signing certificates must both
                    // have a subject and the subjects must match exactly.
                    if (iEncryptMode != -1)
                    {
                        string encryptSubject = GetCertContent(encryptCert, AlvorioCAType.X509Struct.SUBJECT);
                        string signSubject = GetCertContent(signCert, AlvorioCAType.X509Struct.SUBJECT);
                        if (string.IsNullOrEmpty(encryptSubject))
                        {
                            ShowLog(StringTable.GetString2(83878));
                            return StringTable.GetString2(83938);
                        }
                        if (string.IsNullOrEmpty(signSubject))
                        {
                            ShowLog(StringTable.GetString2(83954));
                            return StringTable.GetString2(84014);
                        }
                        if (encryptSubject != signSubject)
                        {
                            ShowLog(StringTable.GetString2(84030) + encryptSubject + StringTable.GetString2(84098) + signSubject);
                            return StringTable.GetString2(84136);
                        }
                    }

                    // Mode -1 protects the session key with the certificate file given by
                    // strCertPath alone.
                    if (iEncryptMode == -1)
                    {
                        ShowLog(StringTable.GetString2(84152));
                        encryptedKey = GetEncryptSK(sessionKey, strCertPath);
                        if (string.IsNullOrEmpty(encryptedKey))
                        {
                            ShowLog(StringTable.GetString2(84178));
                            return StringTable.GetString2(84204);
                        }
                    }
                    else if (iEncryptMode == 0)
                    {
                        ShowLog(StringTable.GetString2(87372));
                    }
                    else if (iEncryptMode == 1)
                    {
                        ShowLog(StringTable.GetString2(87262));
                        ShowLog(StringTable.GetString2(84246) + encryptCert);
                        if (string.IsNullOrEmpty(encryptKeySource))
                        {
                            ShowLog(StringTable.GetString2(84280));
                            return StringTable.GetString2(84308);
                        }
                        encryptedKey = GetEncryptSK(sessionKey, encryptKeySource);
                        ShowLog(StringTable.GetString2(84324));
                        if (GetDecryptSK(encryptedKey) != sessionKey)
                        {
                            ShowLog(StringTable.GetString2(84366));
                            return StringTable.GetString2(84412);
                        }
                    }
                    else if (iEncryptMode == 2)
                    {
                        ShowLog(StringTable.GetString2(84428));
                        string firstEncrypted = encryptedKey = GetEncryptSK(sessionKey, strCertPath);
                        if (string.IsNullOrEmpty(encryptedKey))
                        {
                            ShowLog(StringTable.GetString2(84178));
                            return StringTable.GetString2(84204);
                        }
                        ShowLog(StringTable.GetString2(84246) + encryptCert);
                        if (string.IsNullOrEmpty(encryptKeySource))
                        {
                            ShowLog(StringTable.GetString2(84280));
                            return StringTable.GetString2(84308);
                        }
                        encryptedKey = GetEncryptSK(encryptedKey, encryptKeySource);
                        if (GetDecryptSK(encryptedKey) != firstEncrypted)
                        {
                            ShowLog(StringTable.GetString2(84366));
                            return StringTable.GetString2(84412);
                        }
                    }
                    else if (iEncryptMode == 3)
                    {
                        string innerEncrypted = "";
                        ShowLog(StringTable.GetString2(84520));
                        ShowLog(StringTable.GetString2(84246) + encryptCert);
                        if (string.IsNullOrEmpty(encryptKeySource))
                        {
                            ShowLog(StringTable.GetString2(84280));
                            return StringTable.GetString2(84308);
                        }
                        innerEncrypted = encryptedKey = GetEncryptSK(sessionKey, encryptKeySource);
                        if (GetDecryptSK(innerEncrypted) != sessionKey)
                        {
                            ShowLog(StringTable.GetString2(87390));
                            return StringTable.GetString2(84412);
                        }
                        encryptedKey = GetEncryptSK(encryptedKey, strCertPath);
                        if (string.IsNullOrEmpty(encryptedKey))
                        {
                            ShowLog(StringTable.GetString2(84178));
                            return StringTable.GetString2(84204);
                        }
                    }
                    encryptedKeys[n] = encryptedKey;
                    sessionKeys[n] = sessionKey;
                }

                // From here on the method writes to disk. An existing tag file is deleted first,
                // and if it cannot be deleted the method returns an error without touching it.
                CABase.UpdateProgressBar(StringTable.GetString2(84698), new decimal(10));
                string message = string.Format(StringTable.GetString2(84732), new object[0]);
                ShowLog(message);
                if (File.Exists(strTagPath))
                {
                    ShowLog(StringTable.GetString2(84760));
                    try
                    {
                        File.Delete(strTagPath);
                    }
                    catch (Exception deleteEx)
                    {
                        ShowLog(StringTable.GetString2(84786));
                        ShowLog(StringTable.GetString2(84798) + deleteEx.Message + StringTable.GetString2(77326) + deleteEx.StackTrace);
                        return StringTable.GetString2(84818);
                    }
                }

                // The file is created before strKeyText is checked. An empty key text therefore
                // returns with an empty tag file left at strTagPath.
                FileStream tagStream = File.Open(strTagPath, FileMode.Create, FileAccess.Write);
                if (string.IsNullOrEmpty(strKeyText))
                {
                    ShowLog(StringTable.GetString2(87888));
                    tagStream.Close();
                    return StringTable.GetString2(87910);
                }
                // fileKey is the MD5 of strKeyText. It is the key for every Encrypt3DES field in
                // the file, so a reader needs the same key text to recover those fields.
                string fileKey = ComFunction.GetMD5(strKeyText);
                ShowLog(StringTable.GetString2(84846));
                WriteUtf8Text(tagStream, StringTable.GetString2(84862));
                WriteUtf8Text(tagStream, StringTable.GetString2(84946));
                WriteXmlSection(tagStream, StringTable.GetString2(85078), ComFunction.Encrypt3DES(strEncryptedInfo, fileKey));
                WriteXmlSection(tagStream, StringTable.GetString2(85108), strPlainInfo);
                ShowLog(StringTable.GetString2(85132));
                WriteXmlSection(tagStream, StringTable.GetString2(85168), ComFunction.Encrypt3DES(certSn, fileKey));
                message = string.Format(StringTable.GetString2(85200), new object[0]);
                ShowLog(message);
                WriteUtf8Text(tagStream, StringTable.GetString2(85254));

                IntPtr provider = IntPtr.Zero;
                ShowLog(StringTable.GetString2(85284));
                // The && chain stops at the first acquire call that succeeds, trying the primary
                // type with flags 0 and then three fallback flag sets. The last call switches
                // provider type and its result is not checked.
                if (!CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, 0u)
                    && !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne)
                    && !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo)
                    && !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                {
                    CryptAcquireContextW(ref provider, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
                }
                ShowLog(StringTable.GetString2(85308));

                IntPtr hash = IntPtr.Zero;
                IntPtr key = IntPtr.Zero;
                IntPtr[] fileKeys = new IntPtr[iFileCount];
                // For each file, the session key's characters are truncated to bytes and copied
                // into a zero-filled 128-byte buffer. The full 128 bytes, trailing zeros included,
                // are hashed, and a key is derived from that hash. The hash object is destroyed
                // right after derivation.
                for (int n = 0; n < iFileCount; n++)
                {
                    CryptCreateHash(provider, HashAlgorithmId, 0u, 0u, ref hash);
                    byte[] keyBytes = new byte[128];
                    for (int k = 0; k < sessionKeys[n].Length; k++)
                    {
                        keyBytes[k] = (byte)sessionKeys[n][k];
                    }
                    CryptHashData(hash, keyBytes, (uint)keyBytes.Length, 0u);
                    bool keyDerived = CryptDeriveKey(provider, KeyAlgorithmId, hash, 0u, ref key);
                    CryptDestroyHash(hash);
                    // If any file's key cannot be derived, the provider is released, the partly
                    // written tag file is closed, and the generic failure string is returned.
                    if (!keyDerived)
                    {
                        if (provider != IntPtr.Zero)
                        {
                            CryptReleaseContext(provider, 0u);
                        }
                        tagStream.Close();
                        return StringTable.GetString2(69826);
                    }
                    fileKeys[n] = key;
                }

                // This side file receives exactly the same Base64 bytes and separators as the
                // encrypted section of the tag file. Its only use is to be hashed further down,
                // after which it is deleted.
                string cipherPath = strTagPath + StringTable.GetString2(84834);
                FileStream cipherStream = File.Open(cipherPath, FileMode.Create, FileAccess.Write);
                for (int n = 0; n < iFileCount; n++)
                {
                    // Between files, a separator is written to both streams so the two copies stay
                    // byte-for-byte the same.
                    if (n > 0)
                    {
                        byte[] separatorBytes = Encoding.UTF8.GetBytes(ItemSeparator);
                        cipherStream.Write(separatorBytes, 0, separatorBytes.Length);
                        WriteUtf8Text(tagStream, ItemSeparator);
                    }
                    // Chunks of at most 768 plain bytes are read into a 777-byte buffer. blockSize
                    // tells CryptEncrypt the buffer's capacity, so the final call can grow
                    // readCount with padding. The 1200-byte Base64 buffer is enough for 777 bytes,
                    // which need 1036 characters.
                    int blockSize = 777;
                    byte[] plainBuffer = new byte[blockSize];
                    byte[] base64Buffer = new byte[1200];
                    int readCount = 0;
                    int totalRead = 0;
                    long fileLength = new FileInfo(srcFiles[n]).Length;
                    CABase.UpdateProgressBar(StringTable.GetString2(85332), new decimal(20));
                    FileStream srcStream = File.Open(srcFiles[n], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    int chunkIndex = 0;
                    do
                    {
                        // An empty source file leaves the loop at once. No ciphertext is written
                        // for it and CryptEncrypt is never called with the final flag.
                        readCount = srcStream.Read(plainBuffer, 0, 768);
                        if (readCount == 0)
                        {
                            break;
                        }
                        totalRead += readCount;
                        // The final flag is set by comparing against the length measured before
                        // reading began. Bytes appended to the file while it is read
                        // (FileShare.ReadWrite) are not waited for.
                        bool isFinal = totalRead >= fileLength;
                        CryptEncrypt(fileKeys[n], IntPtr.Zero, isFinal, 0, plainBuffer, ref readCount, blockSize);
                        // Base64Enc overwrites readCount with the encoded length, so the same
                        // count is then used for both writes. A full 768-byte chunk divides evenly
                        // by 3 and encodes to 1024 characters.
                        readCount = ComFunction.Base64Enc(plainBuffer, base64Buffer, readCount);
                        tagStream.Write(base64Buffer, 0, readCount);
                        cipherStream.Write(base64Buffer, 0, readCount);
                        // Each file's progress runs from 20 to 90. For example, 384 bytes read of
                        // a 768-byte file gives 384 × 70 / 768 + 20 = 55. The bar is refreshed on
                        // chunks 0, 50, 100 and so on, and the label shows only the integer part.
                        decimal percent = (decimal)totalRead * 70.0m / (decimal)fileLength + 20m;
                        if (chunkIndex % 50 == 0)
                        {
                            CABase.UpdateProgressBar(StringTable.GetString2(85368) + percent.ToString().Split(new char[] { '.' })[0] + StringTable.GetString2(85406), percent);
                        }
                        chunkIndex++;
                    }
                    while (totalRead < fileLength);
                    srcStream.Close();
                }
                cipherStream.Close();
                // Only the handle in key, the last one derived, is destroyed here. The provider is
                // released after all files have been encrypted.
                if (key != IntPtr.Zero)
                {
                    CryptDestroyKey(key);
                }
                if (provider != IntPtr.Zero)
                {
                    CryptReleaseContext(provider, 0u);
                }

                WriteUtf8Text(tagStream, StringTable.GetString2(85412));
                CABase.UpdateProgressBar(StringTable.GetString2(85448), new decimal(90));
                message = string.Format(StringTable.GetString2(85492), new object[0]);
                ShowLog(message);
                CABase.UpdateProgressBar(StringTable.GetString2(85562), new decimal(92));

                WriteUtf8Text(tagStream, StringTable.GetString2(87442));
                string[] fileSignatures = new string[iFileCount];
                string signatureList = "";
                // Each source file is signed in sign mode sSignMode. The signatures are written to
                // the tag file and also joined with separators in signatureList, whose hash is
                // stored below and which feeds the summary near the end.
                for (int n = 0; n < iFileCount; n++)
                {
                    if (n > 0)
                    {
                        signatureList += ItemSeparator;
                        WriteUtf8Text(tagStream, ItemSeparator);
                    }
                    fileSignatures[n] = SignFileWithSha1(srcFiles[n].ToString(), sSignMode);
                    ShowLog(srcFiles[n].ToString());
                    signatureList += fileSignatures[n];
                    WriteUtf8Text(tagStream, fileSignatures[n]);
                }
                WriteUtf8Text(tagStream, StringTable.GetString2(87488));
                string signatureHash = ComFunction.HashString(signatureList);
                WriteXmlSection(tagStream, StringTable.GetString2(85672), signatureHash);
                WriteXmlSection(tagStream, StringTable.GetString2(85724), ComFunction.Encrypt3DES(certText, fileKey));
                WriteXmlSection(tagStream, StringTable.GetString2(85766), ComFunction.Encrypt3DES(encryptCert, fileKey));
                WriteXmlSection(tagStream, StringTable.GetString2(85808), ComFunction.Encrypt3DES(signCert, fileKey));

                WriteUtf8Text(tagStream, StringTable.GetString2(87540));
                string encryptedKeyList = "";
                // The protected session keys are written in file order, separated the same way,
                // followed by a hash of the joined list.
                for (int n = 0; n < iFileCount; n++)
                {
                    if (n > 0)
                    {
                        encryptedKeyList += ItemSeparator;
                        WriteUtf8Text(tagStream, ItemSeparator);
                    }
                    encryptedKeyList += encryptedKeys[n];
                    WriteUtf8Text(tagStream, encryptedKeys[n]);
                }
                WriteUtf8Text(tagStream, StringTable.GetString2(87578));
                WriteXmlSection(tagStream, StringTable.GetString2(85870), ComFunction.HashString(encryptedKeyList));
                WriteXmlSection(tagStream, StringTable.GetString2(85914), ComFunction.Encrypt3DES(strKeyText, fileKey));
                WriteXmlSection(tagStream, StringTable.GetString2(85938), ComFunction.Encrypt3DES(strKeyExtra, fileKey));
                string unitName = GetCertUnitName();
                WriteXmlSection(tagStream, StringTable.GetString2(85966), ComFunction.Encrypt3DES(unitName, fileKey));
                // createTime is computed once and reused in three hashes, so each of those hashes
                // matches the encrypted time value written next to it.
                string createTime = DateTime.Now.ToString(StringTable.GetString2(85986));
                WriteXmlSection(tagStream, StringTable.GetString2(86028), ComFunction.Encrypt3DES(createTime, fileKey));
                string machineKey = GetCurrentMachineKey();
                WriteXmlSection(tagStream, StringTable.GetString2(86052), ComFunction.Encrypt3DES(machineKey, fileKey));
                WriteXmlSection(tagStream, StringTable.GetString2(86076), ComFunction.HashString(createTime + machineKey));
                WriteXmlSection(tagStream, StringTable.GetString2(86108), strCheckValue);
                WriteXmlSection(tagStream, StringTable.GetString2(86126), ComFunction.HashString(createTime + strCheckValue));

                string keyHashes = "";
                string fileHashes = "";
                // Builds two separator-joined lists, one of SHA1 file hashes and one of
                // session-key hashes. A separator is added only between items, so n + 1 <
                // iFileCount is false for the last one. The two lists are stored in a single
                // section with a table string between them.
                for (int n = 0; n < iFileCount; n++)
                {
                    ShowLog(StringTable.GetString2(83508));
                    byte[] content = File.ReadAllBytes(srcFiles[n]);
                    fileHashes += ComFunction.HashString(content, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    ShowLog(StringTable.GetString2(83484));
                    keyHashes += ComFunction.HashStringNew(sessionKeys[n]);
                    if (n + 1 < iFileCount)
                    {
                        fileHashes += ItemSeparator;
                        keyHashes += ItemSeparator;
                    }
                }
                WriteXmlSection(tagStream, StringTable.GetString2(86162), keyHashes + StringTable.GetString2(86152) + fileHashes);
                CABase.UpdateProgressBar(StringTable.GetString2(86180), new decimal(94));

                // The hash is taken while the side file still exists, and only then is the file
                // deleted. cipherHash then appears both on its own and at the start of the
                // summary.
                string cipherHash = ComFunction.HashFile(cipherPath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                if (File.Exists(cipherPath))
                {
                    File.Delete(cipherPath);
                }
                WriteXmlSection(tagStream, StringTable.GetString2(86230), cipherHash);
                WriteXmlSection(tagStream, StringTable.GetString2(86244), StringTable.GetString2(86264));
                // The summary joins the cipher hash, signature list, key text, key extra and unit
                // name with a table separator. It is passed to EncryptStr with a fixed table key,
                // not with fileKey.
                string summary = cipherHash + StringTable.GetString2(68794) + signatureList + StringTable.GetString2(68794) + strKeyText + StringTable.GetString2(68794) + strKeyExtra + StringTable.GetString2(68794) + unitName + StringTable.GetString2(86272);
                WriteXmlSection(tagStream, StringTable.GetString2(86338), EncryptStr(StringTable.GetString2(86306), summary));
                WriteXmlSection(tagStream, StringTable.GetString2(86356), strTailValue1);
                WriteXmlSection(tagStream, StringTable.GetString2(86376), strTailValue2);
                WriteXmlSection(tagStream, StringTable.GetString2(86402), ComFunction.HashString(createTime + strTailValue1 + strTailValue2));
                WriteUtf8Text(tagStream, StringTable.GetString2(86436));
                // The tag file must be flushed and closed before DecryptFileEx reads it below.
                tagStream.Flush();
                tagStream.Close();

                ShowLog(StringTable.GetString2(86458));
                CABase.UpdateProgressBar(StringTable.GetString2(86494), new decimal(95));
                message = string.Format(StringTable.GetString2(86538), new object[0]);
                ShowLog(message);

                // Only modes 2 and 3 check the cached certificate file. If one exists, it must
                // equal encryptCert, or the finished tag file is reported as an error. If none
                // exists, the result is only logged.
                if (iEncryptMode == 2 || iEncryptMode == 3)
                {
                    try
                    {
                        ShowLog(StringTable.GetString2(86568) + certCachePath);
                        if (File.Exists(certCachePath))
                        {
                            ShowLog(StringTable.GetString2(86582));
                            string cachedCert = File.ReadAllText(certCachePath);
                            if (encryptCert != cachedCert)
                            {
                                ShowLog(StringTable.GetString2(86608));
                                ShowLog(StringTable.GetString2(86646) + cachedCert);
                                ShowLog(StringTable.GetString2(86674) + encryptCert);
                                return StringTable.GetString2(86706);
                            }
                        }
                        else
                        {
                            ShowLog(StringTable.GetString2(86722));
                        }
                    }
                    catch (Exception cacheEx)
                    {
                        ShowLog(StringTable.GetString2(86750));
                        ShowLog(StringTable.GetString2(86760) + cacheEx.Message + StringTable.GetString2(77326) + cacheEx.StackTrace);
                        return StringTable.GetString2(86820);
                    }
                }

                CABase.UpdateProgressBar(StringTable.GetString2(86836), new decimal(100));
                ShowLog(StringTable.GetString2(86890));
                string[] decryptedFiles = new string[iFileCount];
                string decryptedList = "";
                string sessionKeyList = "";
                // Decrypted copies are named strTagPath plus the file index plus a table suffix.
                // Their paths and the plain session keys are joined in file order, in the form
                // DecryptFileEx expects for iFileCount files.
                for (int n = 0; n < iFileCount; n++)
                {
                    string decryptedPath = strTagPath + n.ToString() + StringTable.GetString2(86910);
                    decryptedFiles[n] = decryptedPath;
                    decryptedList += decryptedPath;
                    sessionKeyList += sessionKeys[n];
                    if (n != iFileCount - 1)
                    {
                        decryptedList += ItemSeparator;
                        sessionKeyList += ItemSeparator;
                    }
                }
                ShowLog(StringTable.GetString2(87622) + strTagPath + StringTable.GetString2(87656) + decryptedList + StringTable.GetString2(87690) + iFileCount.ToString());
                if (DecryptFileEx(strTagPath, decryptedList, sessionKeyList, iFileCount, null))
                {
                    ShowLog(StringTable.GetString2(86922));
                    string verifyResult = "";
                    bool allVerified = true;
                    for (int n = 0; n < iFileCount; n++)
                    {
                        // Each decrypted copy is verified against the signing certificate and the
                        // signature made earlier. A copy is deleted only when it passes, so copies
                        // that fail stay on disk.
                        verifyResult = FileVerify(decryptedFiles[n], signCert, fileSignatures[n].ToString(), sSignMode, null, 0, 1);
                        if (verifyResult == StringTable.GetString2(11324))
                        {
                            File.Delete(decryptedFiles[n]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }
                    // Success needs every file to pass. The extra test on verifyResult repeats the
                    // check for the last file. If decryption or any verification fails, control
                    // falls through to the generic failure return.
                    if (allVerified && verifyResult == StringTable.GetString2(11324))
                    {
                        message = string.Format(StringTable.GetString2(87742), new object[0]);
                        ShowLog(message);
                        return StringTable.GetString2(11324);
                    }
                }
                ShowLog(StringTable.GetString2(84798));
            }
            catch (Exception ex)
            {
                // Any exception in the whole process is logged with its stack trace and turned
                // into the same generic failure string. Streams and handles opened before the
                // exception are not closed here.
                ShowLog(StringTable.GetString2(86994) + ex.StackTrace + StringTable.GetString2(77326) + ex.ToString());
            }
            return StringTable.GetString2(69826);
        }
    }
}
