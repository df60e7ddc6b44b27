/*
 * Packages a source file into an encrypted, XML-like target file and then checks the package it
 * wrote. CreateLastTBFileMore validates its arguments and builds a random session key. It protects
 * that key according to encryptMode, writes header sections, and streams the source through a
 * CryptoAPI key derived from the session key, writing Base64 chunks to the target and to a
 * temporary copy. It then appends signature, certificate, hash and metadata sections, and finally
 * compares certificate subjects and decrypts and verifies the target it produced. The remaining
 * overrides in this part either throw AlvorioCAException with code 0 or return empty values, and
 * CreateLastTBFileLegacy forwards to ExportEncodedFile.
 */
using System.Runtime.CompilerServices;

namespace CaContracts
{
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// Returns a status string taken from the string table. Success is the same entry that
        /// FileVerify's result is compared against near the end. Each early check returns its own
        /// failure entry, and any exception is logged by the outer catch and falls through to the
        /// generic failure entry at the bottom.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CreateLastTBFileMore(string sourceFile, string targetFile, string encryptCert, int encryptMode, short signFlag, string headerText, string headerText2, string bodyValue1, string bodyValue2, string verifyValue, string extValue2, string extValue1, string remark)
        {
            try
            {
                ShowLog(StringTable.StringTable.GetString2(83208));
                ShowLog(StringTable.StringTable.GetString2(83288));

                // Both paths must be non-null and non-empty; otherwise the method returns before
                // any key or file work is done.
                if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(targetFile))
                {
                    return StringTable.StringTable.GetString2(89700);
                }

                ShowLog(StringTable.StringTable.GetString2(83346));

                // Only 0 and 1 are accepted, because signFlag is passed on unchanged to
                // SignFileWithSha1 and FileVerify.
                if (signFlag < 0 || signFlag > 1)
                {
                    return StringTable.StringTable.GetString2(89716);
                }

                ShowLog(StringTable.StringTable.GetString2(83464));

                string text;
                // The session key is four fresh GUID strings joined together, each with a
                // table-defined substring removed. The copy loop further down writes one byte per
                // character into a 128-byte array, so the joined length must stay at or below 128.
                string sessionKey = System.Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") +
                    System.Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") +
                    System.Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") +
                    System.Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "");

                ShowLog(StringTable.StringTable.GetString2(83484));
                // This hash of the session key is not used for encryption; it is written later,
                // joined with sourceHash, into the key-info section.
                string sessionKeyHash = NorvoBex.ComFunction.HashStringNew(sessionKey);

                ShowLog(StringTable.StringTable.GetString2(83508));
                // Reads the whole source file into memory for a SHA1 hash. A missing or locked
                // file throws here, and the outer catch turns that into the generic failure
                // result.
                string sourceHash = NorvoBex.ComFunction.HashString(System.IO.File.ReadAllBytes(sourceFile), NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);

                ShowLog(StringTable.StringTable.GetString2(83562));

                string encryptedKey = "";
                encryptMode = (short)encryptMode;

                // Any file already at this path is removed before the session key is protected.
                // Later, if a file exists there again, its text must equal the encryption
                // certificate text, or the method fails.
                string checkFile = System.Windows.Forms.Application.StartupPath + StringTable.StringTable.GetString2(83610);
            
                try
                {
                    if (System.IO.File.Exists(checkFile))
                    {
                        System.IO.File.Delete(checkFile);
                    }
                }
                catch (System.Exception)
                {
                    ShowLog(StringTable.StringTable.GetString2(83676));
                    // If the stale check file cannot be deleted, the method stops here, before any
                    // output file is opened.
                    return StringTable.StringTable.GetString2(69826);
                }
            
                // Mode -1 wraps the key with encryptCert and does no round-trip check. Mode 0
                // hands the whole job to CreateLastTBFileNoEnCryt, which receives neither remark
                // nor encryptMode. Modes 1 to 3 wrap and self-check. Any other value leaves
                // encryptedKey empty, so the empty check below rejects it.
                if (encryptMode == -1)
                {
                    ShowLog(StringTable.StringTable.GetString2(84152));
                    encryptedKey = GetEncryptSK(sessionKey, encryptCert);
                }
                else if (encryptMode == 0)
                {
                    return CreateLastTBFileNoEnCryt(sourceFile, targetFile, encryptCert, signFlag, headerText, headerText2, bodyValue1, bodyValue2, verifyValue, extValue1, extValue2);
                }
                else if (encryptMode == 1)
                {
                    ShowLog(StringTable.StringTable.GetString2(87262));
                    encryptedKey = GetEncryptSK(sessionKey, "");
                    ShowLog(StringTable.StringTable.GetString2(84324));

                    // Round-trip check: unwrapping the wrapped key must give back the exact
                    // session key, or the method fails before any file is created.
                    if (GetDecryptSK(encryptedKey) != sessionKey)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84366));
                        return StringTable.StringTable.GetString2(89732);
                    }
                }
                else if (encryptMode == 2)
                {
                    ShowLog(StringTable.StringTable.GetString2(84428));
                    ShowLog(StringTable.StringTable.GetString2(89748) + encryptCert);

                    // Mode 2 wraps twice, first with encryptCert and then with a null certificate.
                    // Only the outer layer is checked: unwrapping it once must give back
                    // firstEncrypted, the certificate-wrapped value, not the session key.
                    string firstEncrypted = encryptedKey = GetEncryptSK(sessionKey, encryptCert);
                    ShowLog(StringTable.StringTable.GetString2(89764) + encryptedKey);

                    encryptedKey = GetEncryptSK(encryptedKey, null);
                    ShowLog(StringTable.StringTable.GetString2(89792) + encryptedKey);

                    ShowLog(StringTable.StringTable.GetString2(84476));
                    string decryptedKey = GetDecryptSK(encryptedKey);
                    ShowLog(StringTable.StringTable.GetString2(89820) + decryptedKey);

                    if (decryptedKey != firstEncrypted)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84366));
                        return StringTable.StringTable.GetString2(89866);
                    }
                }
                else if (encryptMode == 3)
                {
                    ShowLog(StringTable.StringTable.GetString2(84428));
                    // Mode 3 reverses the order of mode 2. The inner null-certificate layer is
                    // checked against the session key first, and the outer encryptCert layer is
                    // then added without a check.
                    string encryptedOnce = encryptedKey = GetEncryptSK(sessionKey, null);
                    ShowLog(StringTable.StringTable.GetString2(89882));

                    if (GetDecryptSK(encryptedOnce) != sessionKey)
                    {
                        ShowLog(StringTable.StringTable.GetString2(89926));
                        return StringTable.StringTable.GetString2(89978);
                    }

                    ShowLog(StringTable.StringTable.GetString2(89748) + encryptCert);
                    encryptedKey = GetEncryptSK(encryptedKey, encryptCert);
                }
            
                // This catches modes outside -1 to 3, as well as any wrap call that returned null
                // or an empty string.
                if (string.IsNullOrEmpty(encryptedKey))
                {
                    ShowLog(StringTable.StringTable.GetString2(89994));
                    return StringTable.StringTable.GetString2(90114);
                }
            
                text = string.Format(StringTable.StringTable.GetString2(84732));
                ShowLog(text);
                text = string.Format(StringTable.StringTable.GetString2(84732));
                ShowLog(text);

                // An existing target is removed first. If it is locked, the method returns its own
                // failure entry instead of throwing.
                if (System.IO.File.Exists(targetFile))
                {
                    ShowLog(StringTable.StringTable.GetString2(84760));

                    try
                    {
                        System.IO.File.Delete(targetFile);
                    }
                    catch (System.Exception ex)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84786));
                        ShowLog(StringTable.StringTable.GetString2(84798) + ex.Message);
                        return StringTable.StringTable.GetString2(90130);
                    }
                }
            
                // The temporary file receives exactly the Base64 body bytes and nothing else, so
                // the hash taken from it later covers only the encrypted body.
                string tempFile = targetFile + StringTable.StringTable.GetString2(84834);
            
                // FileMode.Create truncates or creates both files. Both streams stay open until
                // the body has been written.
                System.IO.FileStream output = System.IO.File.Open(targetFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                System.IO.FileStream tempOutput = System.IO.File.Open(tempFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            
                ShowLog(StringTable.StringTable.GetString2(84846));

                // The header is written in a fixed order: two literal text blocks, then the two
                // header values, then the certificate serial number from GetCertSN.
                WriteUtf8Text(output, StringTable.StringTable.GetString2(84862));
                WriteUtf8Text(output, StringTable.StringTable.GetString2(84946));
                WriteXmlSection(output, StringTable.StringTable.GetString2(85078), headerText);
                WriteXmlSection(output, StringTable.StringTable.GetString2(85108), headerText2);
                WriteXmlSection(output, StringTable.StringTable.GetString2(85168), GetCertSN());
            
                text = string.Format(StringTable.StringTable.GetString2(85200));
                ShowLog(text);

                WriteUtf8Text(output, StringTable.StringTable.GetString2(85254));

                nint provider = System.IntPtr.Zero;
                ShowLog(StringTable.StringTable.GetString2(85284));

                // Tries the primary provider type with progressively different flags. It falls
                // back to a second provider type only if all four attempts fail. The outcome is
                // checked through the derived key below.
                if (!CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, 0u)
                    && !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne)
                    && !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo)
                    && !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                {
                    // The result of this last attempt is not tested. If it also fails, provider
                    // stays zero, no key can be derived, and the zero-key check below ends the
                    // method.
                    CryptAcquireContextW(ref provider, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
                }

                ShowLog(StringTable.StringTable.GetString2(85308));

                nint hash = System.IntPtr.Zero;
                nint key = System.IntPtr.Zero;

                // The return value is ignored. A failed hash creation makes CryptHashData fail, so
                // key stays zero and is caught by the same check.
                CryptCreateHash(provider, HashAlgorithmId, 0, 0, ref hash);

                // The array is always 128 bytes, and its unused tail stays zero. All 128 bytes are
                // hashed, so any code that decrypts the body must derive its key from the same
                // zero-padded 128 bytes and not from the bare key string. Each character is
                // narrowed to its low byte.
                byte[] keyBytes = new byte[128];
                for (int index = 0; index < sessionKey.Length; index++)
                {
                    keyBytes[index] = (byte)sessionKey[index];
                }

                bool hashed = CryptHashData(hash, keyBytes, (uint)keyBytes.Length, 0);
                if (hashed)
                {
                    CryptDeriveKey(provider, KeyAlgorithmId, hash, 0, ref key);
                }
                CryptDestroyHash(hash);

                // Without a key, the method releases the provider, closes both streams and deletes
                // the temporary file. The target file already holds the header and is left on
                // disk.
                if (key == System.IntPtr.Zero)
                {
                    if (provider != System.IntPtr.Zero)
                    {
                        CryptReleaseContext(provider, 0);
                    }
                    output.Close();
                    tempOutput.Close();
                    System.IO.File.Delete(tempFile);
                    ShowLog(StringTable.StringTable.GetString2(84798));
                    return StringTable.StringTable.GetString2(69826);
                }
            
                // Reads take 768 bytes into a 777-byte buffer, and 777 is passed to CryptEncrypt
                // as the capacity, leaving room for growth when the final block is padded. The
                // 1200-byte encoded buffer exceeds the 1036 characters needed for the Base64 of
                // 777 bytes. Because 768 is a multiple of 3, a standard Base64 encoding of a full
                // chunk has no padding characters, so chunks can be concatenated.
                int bufferSize = 777;
                byte[] buffer = new byte[bufferSize];
                byte[] encoded = new byte[1200];
                int count = 0;
                int total = 0;
                long fileLength = new System.IO.FileInfo(sourceFile).Length;
                System.IO.FileStream input = System.IO.File.Open(sourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                bool encrypt_failed = false;
                do
                {
                    // A read of zero ends the loop. For an empty source this happens on the first
                    // pass, so CryptEncrypt is never called and the body section stays empty.
                    count = input.Read(buffer, 0, 768);
                    if (count == 0)
                    {
                        break;
                    }
                    total += count;
                    bool encrypted;
                    // The Final flag is set only on the chunk that brings total up to the file
                    // length. Example: a 2000-byte file reads 768, 768 and 464 bytes, and only the
                    // third call, at total 2000, passes true.
                    if (total < fileLength)
                    {
                        // count goes in as the plaintext length and comes back as the ciphertext
                        // length, which may not exceed bufferSize.
                        encrypted = CryptEncrypt(key, default, false, 0, buffer, ref count, bufferSize);
                    }
                    else
                    {
                        encrypted = CryptEncrypt(key, default, true, 0, buffer, ref count, bufferSize);
                    }
                    if (!encrypted)
                    {
                        encrypt_failed = true;
                        break;
                    }
                    // count is reused to hold the number of encoded bytes, and that same slice
                    // goes to both streams.
                    count = NorvoBex.ComFunction.Base64Enc(buffer, encoded, count);
                    output.Write(encoded, 0, count);
                    tempOutput.Write(encoded, 0, count);
                }
                while (total < fileLength);

                input.Close();
                tempOutput.Close();

                if (key != System.IntPtr.Zero)
                {
                    CryptDestroyKey(key);
                }
                if (provider != System.IntPtr.Zero)
                {
                    CryptReleaseContext(provider, 0);
                }
                // The handles are released first. On an encryption failure, both the temporary
                // file and the partly written target are deleted.
                if (encrypt_failed)
                {
                    output.Close();
                    System.IO.File.Delete(tempFile);
                    System.IO.File.Delete(targetFile);
                    return StringTable.StringTable.GetString2(69826);
                }

                WriteUtf8Text(output, StringTable.StringTable.GetString2(85412));

                text = string.Format(StringTable.StringTable.GetString2(85492));
                ShowLog(text);
                // The signature is computed over the original source file, not the encrypted body,
                // and is also reused in the combined encrypted block below.
                string signature = SignFileWithSha1(sourceFile, signFlag);

                WriteXmlSection(output, StringTable.StringTable.GetString2(85630), signature);
                WriteXmlSection(output, StringTable.StringTable.GetString2(85672), NorvoBex.ComFunction.HashString(signature));

                // The certificate content comes from the caller's encryptCert, while the next two
                // sections come from GetCertEncrypt and GetCertConext on this instance.
                string certContent = NorvoBex.ComFunction.GetCertContent(encryptCert);
                WriteXmlSection(output, StringTable.StringTable.GetString2(85724), certContent);

                string encryptCertText = GetCertEncrypt();
                WriteXmlSection(output, StringTable.StringTable.GetString2(85766), encryptCertText);

                string certContext = GetCertConext();
                WriteXmlSection(output, StringTable.StringTable.GetString2(85808), certContext);
                // The wrapped session key is stored next to its hash, so a reader can check the
                // stored value before unwrapping it.
                WriteXmlSection(output, StringTable.StringTable.GetString2(85836), encryptedKey);
                WriteXmlSection(output, StringTable.StringTable.GetString2(85870), NorvoBex.ComFunction.HashString(encryptedKey));
                WriteXmlSection(output, StringTable.StringTable.GetString2(85914), bodyValue1);
                WriteXmlSection(output, StringTable.StringTable.GetString2(85938), bodyValue2);

                string unitName = GetCertUnitName();
                WriteXmlSection(output, StringTable.StringTable.GetString2(85966), unitName);

                WriteXmlSection(output, StringTable.StringTable.GetString2(90146), remark);

                // A single local-time stamp is taken once and mixed into three derived hashes
                // below: with the machine key, with verifyValue, and with the two ext values.
                string timeStamp = System.DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(output, StringTable.StringTable.GetString2(86028), timeStamp);

                text = GetCurrentMachineKey();
                WriteXmlSection(output, StringTable.StringTable.GetString2(86052), text);

                // The stored hash is HashString of the timestamp text followed directly by the
                // machine key text, with no separator between them.
                text = timeStamp + text;
                text = NorvoBex.ComFunction.HashString(text);
                WriteXmlSection(output, StringTable.StringTable.GetString2(86076), text);

                WriteXmlSection(output, StringTable.StringTable.GetString2(86108), verifyValue);

                text = timeStamp + verifyValue;
                text = NorvoBex.ComFunction.HashString(text);
                WriteXmlSection(output, StringTable.StringTable.GetString2(86126), text);

                // The key-info value is the session key hash, a table-defined separator, and the
                // SHA1 hash of the plain source.
                string keyInfo = sessionKeyHash + StringTable.StringTable.GetString2(86152) + sourceHash;
                WriteXmlSection(output, StringTable.StringTable.GetString2(86162), keyInfo);

                // The temporary body copy is hashed and then deleted. This is the last use of
                // tempFile.
                string tempHash = NorvoBex.ComFunction.HashFile(tempFile, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                System.IO.File.Delete(tempFile);
                WriteXmlSection(output, StringTable.StringTable.GetString2(86230), tempHash);

                WriteXmlSection(output, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));

                // Five values are joined with a table-defined separator and closed with a
                // table-defined suffix. The result is encrypted by EncryptStr under a fixed table
                // string.
                string plain = tempHash + StringTable.StringTable.GetString2(68794)
                    + signature + StringTable.StringTable.GetString2(68794)
                    + bodyValue1 + StringTable.StringTable.GetString2(68794)
                    + bodyValue2 + StringTable.StringTable.GetString2(68794)
                    + unitName + StringTable.StringTable.GetString2(86272);

                string encryptedText = EncryptStr(StringTable.StringTable.GetString2(86306), plain);

                WriteXmlSection(output, StringTable.StringTable.GetString2(86338), encryptedText);
                WriteXmlSection(output, StringTable.StringTable.GetString2(86356), extValue1);
                WriteXmlSection(output, StringTable.StringTable.GetString2(86376), extValue2);

                text = timeStamp + extValue1 + extValue2;
                text = NorvoBex.ComFunction.HashString(text);
                WriteXmlSection(output, StringTable.StringTable.GetString2(86402), text);

                // The closing text is written and the target is flushed and closed. The file is
                // complete before any of the checks below, and those checks do not delete it when
                // they fail.
                WriteUtf8Text(output, StringTable.StringTable.GetString2(86436));
                output.Flush();
                output.Close();
                ShowLog(StringTable.StringTable.GetString2(86458));

                text = string.Format(StringTable.StringTable.GetString2(86538));
                ShowLog(text);

                try
                {
                    ShowLog(StringTable.StringTable.GetString2(86568) + checkFile);
                
                    if (System.IO.File.Exists(checkFile))
                    {
                        ShowLog(StringTable.StringTable.GetString2(86582));
                        string savedCert = System.IO.File.ReadAllText(checkFile);

                        // The check file is compared only if it exists again at this point. A
                        // missing file is logged and accepted.
                        if (encryptCertText != savedCert)
                        {
                            ShowLog(StringTable.StringTable.GetString2(86608));
                            return StringTable.StringTable.GetString2(90606);
                        }
                    }
                    else
                    {
                        ShowLog(StringTable.StringTable.GetString2(86722));
                    }
                }
                catch (System.Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(86750));
                    ShowLog(StringTable.StringTable.GetString2(86760) + ex.Message + StringTable.StringTable.GetString2(77326) + ex.StackTrace);
                    return StringTable.StringTable.GetString2(90622);
                }

                ShowLog(StringTable.StringTable.GetString2(90198));

                // Both certificate texts are turned into UTF-8 bytes and parsed as X509
                // certificates. Their Subject strings must be identical. A parse failure returns
                // its own failure entry, separate from a subject mismatch.
                string signCert = certContext;
                string encCert = encryptCertText;
                string encSubject = "";
            
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(90638) + signCert);

                    System.Security.Cryptography.X509Certificates.X509Certificate2 signCertificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(signCert));
                    string signSubject = signCertificate.Subject;

                    System.Security.Cryptography.X509Certificates.X509Certificate2 encCertificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(encCert));
                    encSubject = encCertificate.Subject;

                    if (signSubject != encSubject)
                    {
                        ShowLog(StringTable.StringTable.GetString2(90678));
                        return StringTable.StringTable.GetString2(90742);
                    }
                }
                catch (System.Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(90758) + ex.Message + StringTable.StringTable.GetString2(77326) + ex.StackTrace);
                    return StringTable.StringTable.GetString2(90846);
                }

                ShowLog(StringTable.StringTable.GetString2(86890));

                // The round-trip check decrypts the finished target into a sibling file using the
                // plain session key, then verifies it against the signing certificate context and
                // the signature written above.
                string decryptedFile = targetFile + StringTable.StringTable.GetString2(86910);

                if (DecryptFile(targetFile, decryptedFile, sessionKey, null))
                {
                    ShowLog(StringTable.StringTable.GetString2(86922));
                    // The decrypted copy is deleted only on this success path, just before
                    // returning the success entry.
                    if (FileVerify(decryptedFile, certContext, signature, signFlag, null, 0, 1) == StringTable.StringTable.GetString2(11324))
                    {
                        System.IO.File.Delete(decryptedFile);

                        text = string.Format(StringTable.StringTable.GetString2(86964));
                        ShowLog(text);

                        return StringTable.StringTable.GetString2(11324);
                    }
                }

                // Reached when decryption fails or verification returns anything other than the
                // success entry. The decrypted copy is removed, and the method falls through to
                // the generic failure result.
                System.IO.File.Delete(decryptedFile);
                ShowLog(StringTable.StringTable.GetString2(84798));
            }
            catch (System.Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(86994) + ex.StackTrace + ex.ToString());
            }

            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Each override in this group throws AlvorioCAException with code 0, an empty message and
        /// a null inner value. CreateLastTBFileMore calls several of these, such as GetCertSN,
        /// GetEncryptSK and GetDecryptSK. Unless a derived class overrides them, those calls throw,
        /// and the outer catch turns that into the generic failure string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsPersionalKey()
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int flag)
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int flag, string target, string reason)
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string itemName)
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        /// <summary>
        /// The result is written into the output file and also joined into the encrypted combined
        /// block. With this body, the call throws instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        /// <summary>
        /// The certificate context is used three times: as a header section, as the signing
        /// certificate in the subject check, and as the certificate argument to FileVerify.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        /// <summary>
        /// The result must match the check file's text, if that file exists, and must have the same
        /// subject as the signing certificate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetPin()
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        /// <summary>
        /// The body is empty: both arguments are ignored and no exception is raised, unlike the
        /// surrounding overrides.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetPin(string oldPin, string newPin)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string pin, short flag)
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string context, string signdata, string MachinyKey, short version, string strOIDs, short b, short VerCode)
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        /// <summary>
        /// Wraps the session key under a certificate. The caller passes an empty string in mode 1
        /// and null in modes 2 and 3 as the certificate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strSK, string encryptCert)
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encodedSK)
        {
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        /// <summary>
        /// Each call returns a new, empty builder, so callers may append to it without affecting
        /// later calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            return new System.Text.StringBuilder("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            return new System.Text.StringBuilder("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder("");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Marked obsolete, and it always returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Obsolete("这个以后不许用了,都用CertType方法")]
        public override string ZhengShuType()
        {
            return "";
        }

        /// <summary>
        /// All three arguments are ignored, and the result is always an empty string, whatever the
        /// input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strOrigData, string strSign, string strCert)
        {
            return "";
        }

        /// <summary>
        /// Forwards every argument in the same order to ExportEncodedFile, adding two empty strings
        /// at the end, and returns that method's integer result unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Obsolete("应该用新的了，联系1000")]
        public int CreateLastTBFileLegacy(string sourceFile, string targetFile, string encryptCert, string field1, string field2, string field3, string field4, string field5, int mode, string field6, string field7, string field8, string field9, string field10)
        {
            return ExportEncodedFile(sourceFile, targetFile, encryptCert, field1, field2, field3, field4, field5, mode, field6, field7, field8, field9, field10, "", "");
        }
    }
}
