/*
 * Validates the arguments, the config file and both certificates, then creates a random token and
 * wraps it through GetEncryptSK and GetDecryptSK as convertMode selects. It then encrypts the
 * input in chunks with a CryptoAPI key derived from that token and writes the base64 ciphertext
 * between header and trailer sections. The trailer records the SignFileSha1 result, hashes,
 * certificates, the wrapped token and timestamped hash pairs. A companion copy of the base64 body
 * exists only so it can be hashed. On the encrypting path, the finished file is decrypted again
 * with the same token and verified before success is returned; mode 0 hands the rest to
 * CreateLastTBFileNoEnCryt after the certificate checks.
 */
using NorvoBex;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CertificateTbFiles
{
    internal abstract partial class TbFileBuilder : CABase
    {
        /// <summary>
        /// Returns a resource string rather than throwing. Resource 4400 marks a passed self-test,
        /// and every failure returns some other resource. Resource 4504 is shared by key-derivation
        /// failure, chunk-encryption failure, a failed final verification and any caught exception.
        /// Mode 0 returns whatever CreateLastTBFileNoEnCryt returns. The steps run in a fixed order
        /// because later sections use earlier values: the token feeds both the wrapped key and the
        /// cipher key, and the companion body file must be complete before its hash is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete("即将删除，不推荐使用")]
        public override string CreateLastTBFile_Old(string filepath, string tbFilePath, string cfgpath, int convertMode, short onlyHashMode, string makeOrgName, string nameVersion, string systemBaseName, string systemType, string thirdSystemCode, string thirdSystemName, string thirdAddDataJsonOrXml)
        {
            // Any exception escaping the steps below is logged with its stack trace and turned
            // into the shared failure result at the end.
            try
            {
                this.ShowLog(LocalizedResources.TextResources.GetString(0x200));
                this.ShowLog(LocalizedResources.TextResources.GetString(0x250));
                this.ShowLog(LocalizedResources.TextResources.GetString(0x268) + filepath);
                // Both paths are required, and a null or empty value in either gives the same
                // result, so the return value does not say which one was missing.
                if (string.IsNullOrEmpty(filepath))
                {
                    return LocalizedResources.TextResources.GetString(0x27a);
                }
                if (string.IsNullOrEmpty(tbFilePath))
                {
                    return LocalizedResources.TextResources.GetString(0x27a);
                }
                this.ShowLog(LocalizedResources.TextResources.GetString(650));
                // Only 0 and 1 are accepted; the value is later passed unchanged to SignFileSha1
                // and FileVerify.
                if (onlyHashMode < 0 || onlyHashMode > 1)
                {
                    return LocalizedResources.TextResources.GetString(684);
                }
                // A missing config file stops the build before anything is deleted or written.
                if (!File.Exists(cfgpath))
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(4766));
                    return LocalizedResources.TextResources.GetString(736);
                }
                // The config text with four resource-defined substrings removed; this cleaned text
                // is what is validated below and later embedded verbatim in the output.
                string cfgContent = File.ReadAllText(cfgpath)
                    .Replace(LocalizedResources.TextResources.GetString(0x2f0), "")
                    .Replace(LocalizedResources.TextResources.GetString(810), "")
                    .Replace(LocalizedResources.TextResources.GetString(864), "")
                    .Replace(LocalizedResources.TextResources.GetString(870), "");
                // The certificate-validity check applies to every mode except 0 and 1, so -1, 2, 3
                // and any unrecognized value all go through it.
                if ((convertMode != 0) && (convertMode != 1))
                {
                    if (!this.IsCertificateValid(cfgContent))
                    {
                        return LocalizedResources.TextResources.GetString(876);
                    }
                }
                this.ShowLog(LocalizedResources.TextResources.GetString(892));
                // Four fresh GUID strings, each with the resource-122 substring removed, joined
                // together. This token is the build's secret: it is hashed into the cipher key,
                // wrapped by GetEncryptSK for the output, and used again by DecryptFile in the
                // self-test.
                string token = (Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "") + Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "")) + Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "") + Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "");
                this.ShowLog(LocalizedResources.TextResources.GetString(912));
                // Hashed form of the token, stored later in the combined record next to the input
                // file hash.
                string tBtoken = ComFunction.HashStringNew(token);
                this.ShowLog(LocalizedResources.TextResources.GetString(0x3a8));
                Stream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
                // SHA1 of the plain input file, taken before encryption so that the output records
                // the original content.
                string ltHash = ComFunction.Hash(stream, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                stream.Close();
                UpdateProgressBar(LocalizedResources.TextResources.GetString(970), (decimal)5M);
                this.ShowLog(LocalizedResources.TextResources.GetString(990));
                string b64EncryptContent = "";
                // The cast keeps only the low 16 bits, so the handled values -1 through 3 pass
                // through unchanged.
                convertMode = (short)convertMode;
                this.ShowLog(LocalizedResources.TextResources.GetString(1012) + convertMode);
                // Any file left at this path is removed first, so the check for modes 2 and 3 near
                // the end only sees a file created after this point. If the file cannot be
                // deleted, the build stops.
                string logPath = Application.StartupPath + LocalizedResources.TextResources.GetString(1038);
                try
                {
                    if (File.Exists(logPath))
                    {
                        File.Delete(logPath);
                    }
                }
                catch (Exception)
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(0x450));
                    return LocalizedResources.TextResources.GetString(1164);
                }
                // Both certificates are embedded in the output. The signing one also drives the
                // serial and subject checks and the final FileVerify.
                string strEnCert = this.GetCertEncrypt();
                string strSigCert = this.GetCertConext();
                this.ShowLog(LocalizedResources.TextResources.GetString(1180) + strSigCert);
                string certSerialNumber = this.GetCertContent(strSigCert, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
                string certSN = this.GetCertSN();
                bool flag = this.IsNeedCheckGetCertSN();
                // Runs only when IsNeedCheckGetCertSN returns true. Both serials drop the
                // resource-1204 substring and are upper-cased, so a difference in letter case
                // alone never causes a mismatch.
                if (flag && (certSerialNumber.Replace(LocalizedResources.TextResources.GetString(1204), "").ToUpper() != certSN.Replace(LocalizedResources.TextResources.GetString(1204), "").ToUpper()))
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(1210) + certSerialNumber + LocalizedResources.TextResources.GetString(1250) + certSN);
                    return LocalizedResources.TextResources.GetString(1296);
                }
                // For every mode except -1, both certificates must have a subject, and the two
                // subjects must be identical.
                if (convertMode != -1)
                {
                    string enCertUser = this.GetCertContent(strEnCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                    string certUser = this.GetCertContent(strSigCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                    if (string.IsNullOrEmpty(enCertUser))
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1312));
                        return LocalizedResources.TextResources.GetString(1372);
                    }
                    if (string.IsNullOrEmpty(certUser))
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1388));
                        return LocalizedResources.TextResources.GetString(1448);
                    }
                    if (enCertUser != certUser)
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1464) + enCertUser + LocalizedResources.TextResources.GetString(1532) + certUser);
                        return LocalizedResources.TextResources.GetString(1570);
                    }
                }
                // Each mode wraps the token differently and leaves the result in
                // b64EncryptContent. Mode -1 wraps once with the config path. Mode 1 wraps once
                // with an empty second argument and checks the round trip. Modes 2 and 3 wrap
                // twice, in opposite orders. A value outside -1 to 3 takes no branch and leaves
                // b64EncryptContent empty.
                if (convertMode == -1)
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(1586));
                    b64EncryptContent = this.GetEncryptSK(token, cfgpath);
                    if (string.IsNullOrEmpty(b64EncryptContent))
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1612));
                        return LocalizedResources.TextResources.GetString(1638);
                    }
                }
                else if (convertMode == 0)
                {
                    // Mode 0 hands the remaining work, including writing the output file, to
                    // CreateLastTBFileNoEnCryt and returns its result; none of the encryption
                    // below runs.
                    return this.CreateLastTBFileNoEnCryt(filepath, tbFilePath, cfgpath, onlyHashMode, makeOrgName, nameVersion, systemBaseName, systemType, thirdSystemCode, thirdAddDataJsonOrXml, thirdSystemName);
                }
                else if (convertMode == 1)
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(4722));
                    b64EncryptContent = this.GetEncryptSK(token, "");
                    this.ShowLog(LocalizedResources.TextResources.GetString(1758));
                    string dToken1 = this.GetDecryptSK(b64EncryptContent);
                    // Round-trip check: decrypting the wrapped token must give back the exact
                    // token, or the build stops before any output file is touched.
                    if (dToken1 != token)
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1800));
                        return LocalizedResources.TextResources.GetString(1846);
                    }
                }
                else if (convertMode == 2)
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(1862));
                    // Mode 2 uses the config path for the inner layer and the empty argument for
                    // the outer one. Only the outer layer is tested by decryption, against the
                    // inner result kept in originalEncContent.
                    string originalEncContent = b64EncryptContent = this.GetEncryptSK(token, cfgpath);
                    if (string.IsNullOrEmpty(b64EncryptContent))
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1612));
                        return LocalizedResources.TextResources.GetString(1638);
                    }
                    b64EncryptContent = this.GetEncryptSK(b64EncryptContent, "");
                    this.ShowLog(LocalizedResources.TextResources.GetString(1910));
                    string dToken2 = this.GetDecryptSK(b64EncryptContent);
                    if (dToken2 != originalEncContent)
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1800));
                        return LocalizedResources.TextResources.GetString(1846);
                    }
                }
                else if (convertMode == 3)
                {
                    string strCfg;
                    this.ShowLog(LocalizedResources.TextResources.GetString(1954));
                    // Mode 3 reverses mode 2. The empty-argument layer is applied first and
                    // checked against the token; the config-path layer then goes on top and is
                    // only tested for being non-empty.
                    strCfg = b64EncryptContent = this.GetEncryptSK(token, "");
                    this.ShowLog(LocalizedResources.TextResources.GetString(2002));
                    string originalToken = this.GetDecryptSK(strCfg);
                    if (originalToken != token)
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(2052));
                        return LocalizedResources.TextResources.GetString(1846);
                    }
                    b64EncryptContent = this.GetEncryptSK(b64EncryptContent, cfgpath);
                    if (string.IsNullOrEmpty(b64EncryptContent))
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1612));
                        return LocalizedResources.TextResources.GetString(1638);
                    }
                }
                UpdateProgressBar(LocalizedResources.TextResources.GetString(2132), (decimal)10M);
                string logMsg = string.Format(LocalizedResources.TextResources.GetString(2166));
                this.ShowLog(logMsg);
                // An existing output file is removed before writing; if it cannot be deleted, the
                // build stops with its own result before any stream is opened.
                if (File.Exists(tbFilePath))
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(2194));
                    try
                    {
                        File.Delete(tbFilePath);
                    }
                    catch (Exception f5)
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(2220));
                        this.ShowLog(LocalizedResources.TextResources.GetString(2232) + f5.Message + LocalizedResources.TextResources.GetString(2252) + f5.StackTrace);
                        return LocalizedResources.TextResources.GetString(2260);
                    }
                }
                // Companion file that receives exactly the same base64 body as the output file and
                // nothing else, so its hash covers the body alone; it is deleted once hashed.
                string tmp = tbFilePath + LocalizedResources.TextResources.GetString(2276);
                FileStream fsStencil = File.Open(tbFilePath, FileMode.Create, FileAccess.Write);
                FileStream fsStencilTemp = File.Open(tmp, FileMode.Create, FileAccess.Write);
                this.ShowLog(LocalizedResources.TextResources.GetString(2288));
                // Header order: two fixed resource blocks, then maker name, version and
                // certificate serial, then the resource block written just before the body.
                this.WriteUtf8(fsStencil, LocalizedResources.TextResources.GetString(2304));
                this.WriteUtf8(fsStencil, LocalizedResources.TextResources.GetString(2388));
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(2520), makeOrgName);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(2550), nameVersion);
                this.ShowLog(LocalizedResources.TextResources.GetString(2574));
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(2610), certSN);
                logMsg = string.Format(LocalizedResources.TextResources.GetString(2642));
                this.ShowLog(logMsg);
                this.WriteUtf8(fsStencil, LocalizedResources.TextResources.GetString(2696));
                IntPtr hCryptProv = IntPtr.Zero;
                this.ShowLog(LocalizedResources.TextResources.GetString(2726));
                // Each acquire attempt runs only if the one before it failed: default flags, then
                // new keyset, then machine keyset, then silent. The fallback provider type is
                // tried only after all four fail. The outcome is checked through the derived key
                // below.
                if (!CryptAcquireContextW(ref hCryptProv, null, null, PrimaryProviderType, 0U)
                    && !CryptAcquireContextW(ref hCryptProv, null, null, PrimaryProviderType, AcquireFlagNewKeyset)
                    && !CryptAcquireContextW(ref hCryptProv, null, null, PrimaryProviderType, AcquireFlagMachineKeyset)
                    && !CryptAcquireContextW(ref hCryptProv, null, null, PrimaryProviderType, AcquireFlagSilent))
                {
                    CryptAcquireContextW(ref hCryptProv, null, null, FallbackProviderType, AcquireFlagSilent);
                }
                this.ShowLog(LocalizedResources.TextResources.GetString(2750));
                int i = 0;
                IntPtr hHash = IntPtr.Zero;
                IntPtr hKey = IntPtr.Zero;
                // The return values of hash creation, hashing and key derivation are not tested
                // one by one; a failure in any of them leaves hKey as zero.
                CryptCreateHash(hCryptProv, HashAlgorithmId, 0U, 0U, ref hHash);
                // The hash input is always the full 128-byte buffer. Each token char is cut to its
                // low byte, and positions past the end of the token stay zero but are still
                // hashed. Deriving the same key again needs these exact 128 bytes.
                byte[] arrayData = new byte[128];
                for (i = 0; i < token.Length; i++)
                {
                    arrayData[i] = (byte)token[i];
                }
                CryptHashData(hHash, arrayData, (uint)arrayData.Length, 0U);
                CryptDeriveKey(hCryptProv, KeyAlgorithmId, hHash, 0U, ref hKey);
                CryptDestroyHash(hHash);
                // Without a key nothing can be encrypted, so the context is released and both
                // partly written files are closed and deleted before the shared failure result is
                // returned.
                if (hKey == IntPtr.Zero)
                {
                    if (hCryptProv != IntPtr.Zero)
                    {
                        CryptReleaseContext(hCryptProv, 0U);
                    }
                    fsStencil.Close();
                    fsStencilTemp.Close();
                    File.Delete(tmp);
                    File.Delete(tbFilePath);
                    return LocalizedResources.TextResources.GetString(4504);
                }
                // Each pass reads 768 bytes into a 777-byte buffer; the spare 9 bytes and dwBufLen
                // let CryptEncrypt add padding in place when Final is set. The largest chunk of
                // 777 bytes encodes to 4 × 259 = 1036 base64 chars, under the 1200 of b64Data; a
                // full 768-byte chunk gives 1024.
                int dwBufLen = 777;
                byte[] encData = new byte[dwBufLen];
                byte[] b64Data = new byte[1200];
                int dwDataLen = 0;
                int nReadLen = 0;
                long totalFileLen = new FileInfo(filepath).Length;
                UpdateProgressBar(LocalizedResources.TextResources.GetString(2774), (decimal)20M);
                // FileShare.Read lets other readers open the input while it is being encrypted.
                FileStream fsIn = File.Open(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);
                int progressCountIndex = 0;
                bool encrypt_failed = false;
                do
                {
                    dwDataLen = fsIn.Read(encData, 0, 768);
                    if (dwDataLen == 0)
                    {
                        break;
                    }
                    bool encrypted;
                    // Final is true only for the chunk that brings the running total up to the
                    // file length, so padding is added once, at the end. An empty input ends the
                    // loop at the first read without any CryptEncrypt call, which leaves the body
                    // empty.
                    if ((nReadLen += dwDataLen) < totalFileLen)
                    {
                        encrypted = CryptEncrypt(hKey, IntPtr.Zero, false, 0, encData, ref dwDataLen, dwBufLen);
                    }
                    else
                    {
                        encrypted = CryptEncrypt(hKey, IntPtr.Zero, true, 0, encData, ref dwDataLen, dwBufLen);
                    }
                    if (!encrypted)
                    {
                        encrypt_failed = true;
                        break;
                    }
                    // Each chunk is base64-encoded on its own and appended to both files;
                    // dwDataLen is reused to hold the encoded length.
                    dwDataLen = ComFunction.Base64Enc(encData, b64Data, dwDataLen);
                    fsStencil.Write(b64Data, 0, dwDataLen);
                    fsStencilTemp.Write(b64Data, 0, dwDataLen);
                    // Encryption fills the 20–90 band of the progress bar. For a 1,000,000-byte
                    // file with 500,000 bytes read: 500000 × 70 / 1000000 + 20 = 55. The bar is
                    // updated on passes 0, 50, 100 and so on, which is once per 38,400 bytes of
                    // full chunks.
                    decimal progressend = ((decimal)nReadLen * 70.0M / (decimal)totalFileLen) + 20M;
                    if ((progressCountIndex % 50) == 0)
                    {
                        UpdateProgressBar(LocalizedResources.TextResources.GetString(2810) + progressend.ToString().Split('.')[0] + LocalizedResources.TextResources.GetString(2848), progressend);
                    }
                    progressCountIndex++;
                }
                while (nReadLen < totalFileLen);
                // The input and companion files are closed, and the key and context released,
                // before the failure check, so both paths below start with no crypto handles open.
                fsIn.Close();
                fsStencilTemp.Close();
                if (hKey != IntPtr.Zero)
                {
                    CryptDestroyKey(hKey);
                }
                if (hCryptProv != IntPtr.Zero)
                {
                    CryptReleaseContext(hCryptProv, 0U);
                }
                // After a failed chunk the partial output is discarded: both files are deleted and
                // the shared failure result is returned.
                if (encrypt_failed)
                {
                    fsStencil.Close();
                    File.Delete(tmp);
                    File.Delete(tbFilePath);
                    return LocalizedResources.TextResources.GetString(4504);
                }
                // Ends the encrypted body; everything written after this is a trailer section.
                this.WriteUtf8(fsStencil, LocalizedResources.TextResources.GetString(2854));
                UpdateProgressBar(LocalizedResources.TextResources.GetString(2890), (decimal)90M);
                logMsg = string.Format(LocalizedResources.TextResources.GetString(2934));
                this.ShowLog(logMsg);
                UpdateProgressBar(LocalizedResources.TextResources.GetString(3004), (decimal)92M);
                this.ShowLog(LocalizedResources.TextResources.GetString(3050) + filepath);
                // Result for the plain input, in the form chosen by onlyHashMode. It is stored
                // with its hash, folded into baseStr below and passed to FileVerify at the end.
                string originalText = this.SignFileSha1(filepath, onlyHashMode);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3072), originalText);
                string originalTextHash = ComFunction.HashString(originalText);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3114), originalTextHash);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3166), cfgContent);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3208), strEnCert);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3250), strSigCert);
                // The wrapped token from the mode branch, followed by its hash; for an
                // unrecognized mode it is the empty string.
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3278), b64EncryptContent);
                string b64EncryptContentHash = ComFunction.HashString(b64EncryptContent);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3312), b64EncryptContentHash);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3356), systemBaseName);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3380), systemType);
                string createUnitName = this.GetCertUnitName();
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3408), createUnitName);
                // One timestamp is taken and reused in each timestamped hash below. It is paired
                // with the machine key, then the third-party code, then the third-party data and
                // name, so all three hash against the same recorded value.
                string nowTimestamp = DateTime.Now.ToString(LocalizedResources.TextResources.GetString(3428));
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3470), nowTimestamp);
                string machineToken = this.GetCurrentMachineKey();
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3494), machineToken);
                string machineToken2 = nowTimestamp + machineToken;
                machineToken2 = ComFunction.HashString(machineToken2);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3518), machineToken2);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3550), thirdSystemCode);
                machineToken2 = nowTimestamp + thirdSystemCode;
                machineToken2 = ComFunction.HashString(machineToken2);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3568), machineToken2);
                // Token hash and input file hash, joined by a resource separator into one section.
                string combinedRecord = tBtoken + LocalizedResources.TextResources.GetString(3594) + ltHash;
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3604), combinedRecord);
                UpdateProgressBar(LocalizedResources.TextResources.GetString(3622), (decimal)94M);
                // The companion file holds only the base64 body, so this SHA1 covers the
                // ciphertext without headers. It was closed after the loop, so the body is
                // complete when hashed.
                string tempHash = ComFunction.HashFile(tmp, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(tmp);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3672), tempHash);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3686), LocalizedResources.TextResources.GetString(3706));
                // Body hash, SignFileSha1 result, system base name, system type and unit name,
                // joined with a resource separator and terminator. The joined text is then passed
                // to EncryptStr with a resource-supplied first argument.
                string baseStr = tempHash + LocalizedResources.TextResources.GetString(3714) + originalText + LocalizedResources.TextResources.GetString(3714) + systemBaseName + LocalizedResources.TextResources.GetString(3714) + systemType + LocalizedResources.TextResources.GetString(3714) + createUnitName + LocalizedResources.TextResources.GetString(3720);
                string encryptString = this.EncryptStr(LocalizedResources.TextResources.GetString(3754), baseStr);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3786), encryptString);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3804), thirdAddDataJsonOrXml);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3824), thirdSystemName);
                machineToken2 = nowTimestamp + thirdAddDataJsonOrXml + thirdSystemName;
                machineToken2 = ComFunction.HashString(machineToken2);
                this.WriteXmlSection(fsStencil, LocalizedResources.TextResources.GetString(3850), machineToken2);
                // Closing block, then flush and close, so the self-test below reads the complete
                // file from disk.
                this.WriteUtf8(fsStencil, LocalizedResources.TextResources.GetString(3884));
                fsStencil.Flush();
                fsStencil.Close();
                this.ShowLog(LocalizedResources.TextResources.GetString(3906));
                UpdateProgressBar(LocalizedResources.TextResources.GetString(3942), (decimal)95M);
                logMsg = string.Format(LocalizedResources.TextResources.GetString(3986));
                this.ShowLog(logMsg);
                // Modes 2 and 3 only: if a file has appeared at logPath since the deletion at the
                // start, its text must equal the encryption certificate. A mismatch or a read
                // error returns early, skipping the self-test and leaving the written output file
                // in place. A missing file is only logged.
                if ((convertMode == 2) || (convertMode == 3))
                {
                    try
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(4016) + logPath);
                        if (File.Exists(logPath))
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(4030));
                            string lastEncrypt = File.ReadAllText(logPath);
                            if (strEnCert != lastEncrypt)
                            {
                                this.ShowLog(LocalizedResources.TextResources.GetString(4056));
                                this.ShowLog(LocalizedResources.TextResources.GetString(4094) + lastEncrypt);
                                this.ShowLog(LocalizedResources.TextResources.GetString(4122) + strEnCert);
                                return LocalizedResources.TextResources.GetString(4154);
                            }
                        }
                        else
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(4170));
                        }
                    }
                    catch (Exception f6)
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(4198));
                        this.ShowLog(LocalizedResources.TextResources.GetString(4208) + f6.Message + LocalizedResources.TextResources.GetString(2252) + f6.StackTrace);
                        return LocalizedResources.TextResources.GetString(4268);
                    }
                }
                UpdateProgressBar(LocalizedResources.TextResources.GetString(4284), (decimal)100M);
                this.ShowLog(LocalizedResources.TextResources.GetString(4338));
                string unitTestEncFile = tbFilePath + LocalizedResources.TextResources.GetString(4358);
                // Self-test: the finished file is decrypted with the same token into a side file,
                // which is verified against the signing certificate and the SignFileSha1 result.
                // Only a result equal to resource 4400 counts as success.
                if (this.DecryptFile(tbFilePath, unitTestEncFile, token, (string)null))
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(4370));
                    string verifyRet = this.FileVerify(unitTestEncFile, strSigCert, originalText, onlyHashMode, null, 0, (short)1);
                    if (verifyRet == LocalizedResources.TextResources.GetString(4400))
                    {
                        File.Delete(unitTestEncFile);
                        logMsg = string.Format(LocalizedResources.TextResources.GetString(4418));
                        this.ShowLog(logMsg);
                        return LocalizedResources.TextResources.GetString(4400);
                    }
                }
                // Reached when decryption fails or verification returns anything else; the side
                // file is removed and the shared failure result is returned below.
                File.Delete(unitTestEncFile);
                this.ShowLog(LocalizedResources.TextResources.GetString(2232));
            }
            catch (Exception exp)
            {
                // The stack trace and message are logged; the method then falls through to the
                // shared failure result.
                this.ShowLog(LocalizedResources.TextResources.GetString(4448) + exp.StackTrace + LocalizedResources.TextResources.GetString(2252) + exp.Message);
            }
            return LocalizedResources.TextResources.GetString(4504);
        }
    }
}
