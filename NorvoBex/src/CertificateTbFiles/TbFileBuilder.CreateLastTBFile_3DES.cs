/*
 * Packages a source file into a target text document. It checks the inputs and the signing
 * certificate, makes a random session id and wraps that id in one of several envelope modes. It
 * then streams the source through CryptoAPI encryption keyed from the id and writes the base64
 * ciphertext between sections of signatures, hashes and 3DES-encrypted metadata. Every 3DES field
 * shares one key taken from the company name, and a sibling temp file receives only the ciphertext
 * so its hash can be embedded afterward. Finally the target is decrypted again and verified, and
 * only a passing check yields the success string.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using NorvoBex;

namespace CertificateTbFiles
{
    internal abstract partial class TbFileBuilder : CABase
    {
    /// <summary>
    /// Returns a localized resource string as its result code. Resource 4400 means the built file
    /// decrypted and verified. Resource 4504 covers key, encryption and verification failures and
    /// any exception caught at the end, and other resources mark each rejected input. nForceMode
    /// picks the envelope: -1, 2 and 3 wrap with sDerCertFile, 1, 2 and 3 check a decrypt round
    /// trip, 0 hands the whole job to CreateLastTBFileNoEnCryt, and any other value continues with
    /// an empty envelope.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("即将删除，不推荐使用")]
        public override string CreateLastTBFile_3DES(string sSourceFileName, string sTargetFileName, string sDerCertFile, int nForceMode, short srvDownMode, string sOtherField, string sBase64SignDocNames, string sCompanyName, string sOrganCode, string sOwnerTaxCode, string sLegalName, string sLegalIdNumber)
        {
            string info = "";
            // Both certificate strings are filled only after the set-cert file is cleared. They
            // feed the serial and subject checks, are later written 3DES-encrypted, and
            // szCertBinary is passed to the final FileVerify.
            string szCertBinary = "";
            string szCertEncryptBinary = "";
            try
            {
                // Each read is capped at 768 bytes so the 777-byte buffer below keeps spare room
                // for padding.
                int BLOCK_SIZE = 768;
                ShowLog(LocalizedResources.TextResources.GetString(512));
                ShowLog(LocalizedResources.TextResources.GetString(592));
                ShowLog(LocalizedResources.TextResources.GetString(616) + sSourceFileName);
                szCertBinary = "";
                szCertEncryptBinary = "";
                // Empty paths are rejected before any file is opened or deleted.
                if (string.IsNullOrEmpty(sSourceFileName) || string.IsNullOrEmpty(sTargetFileName))
                {
                    return LocalizedResources.TextResources.GetString(634);
                }
                ShowLog(LocalizedResources.TextResources.GetString(650));
                // Only srvDownMode 0 or 1 passes; the same value goes to SignFileSha1 and
                // FileVerify later.
                if (srvDownMode < 0 || srvDownMode > 1)
                {
                    return LocalizedResources.TextResources.GetString(684);
                }
                string sDerCertFileData = "";
                // A missing DER certificate file stops the call in every mode, including mode 0,
                // which later passes this path on.
                if (File.Exists(sDerCertFile) == false)
                {
                    ShowLog(LocalizedResources.TextResources.GetString(4766));
                    return LocalizedResources.TextResources.GetString(736);
                }
                // Four resource-defined substrings are stripped from the certificate text. This
                // single string is used for the validity check and is later 3DES-encrypted into
                // the target.
                sDerCertFileData = File.ReadAllText(sDerCertFile).Replace(LocalizedResources.TextResources.GetString(752), "").Replace(LocalizedResources.TextResources.GetString(810), "").Replace(LocalizedResources.TextResources.GetString(864), "").Replace(LocalizedResources.TextResources.GetString(870), "");
                // Modes 0 and 1 skip the validity check; for -1, 2, 3 or any other value an
                // invalid certificate rejects the call. For example, with nForceMode 1 the second
                // clause is false, so IsCertificateValid is never called.
                if ((nForceMode != 0) && (nForceMode != 1 && !(IsCertificateValid(sDerCertFileData))))
                {
                    return LocalizedResources.TextResources.GetString(876);
                }

                ShowLog(LocalizedResources.TextResources.GetString(892));

                // Four fresh GUID strings, each with the resource 122 text removed, are
                // concatenated. The result is the secret the file key is derived from, the value
                // GetEncryptSK wraps, and the value DecryptFile is given at the end, so all three
                // must see the same string.
                string szSessionId = Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "") + Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "") +
                                    Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "") + Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "");

                ShowLog(LocalizedResources.TextResources.GetString(912));
                // sSk is a hash of the session id; it is written beside the source hash in the
                // section built near the end.
                string sSk = ComFunction.HashStringNew(szSessionId);

                ShowLog(LocalizedResources.TextResources.GetString(936));

                // The SHA1 of the whole source is taken over its own stream, which is closed
                // before the encryption pass reopens the file.
                Stream hFile = new FileStream(sSourceFileName, FileMode.Open, FileAccess.Read);

                string szSourceHash = ComFunction.Hash(hFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                hFile.Close();

                UpdateProgressBar(LocalizedResources.TextResources.GetString(970), 5);

                ShowLog(LocalizedResources.TextResources.GetString(990));

                string szCaEnvelopedPKCS7EncData = "";
                nForceMode = (short)nForceMode;
                ShowLog(LocalizedResources.TextResources.GetString(1012) + nForceMode.ToString());
                // The set-cert file in the startup folder is deleted now, so a copy found by the
                // mode 2 and 3 check at the end was written after this point. If it cannot be
                // deleted, the call fails.
                string sSetCertFileName = System.Windows.Forms.Application.StartupPath + LocalizedResources.TextResources.GetString(1038);
                try
                {
                    if (File.Exists(sSetCertFileName))
                    {
                        File.Delete(sSetCertFileName);
                    }
                }
                catch (Exception)
                {
                    ShowLog(LocalizedResources.TextResources.GetString(1104));
                    return LocalizedResources.TextResources.GetString(1164);
                }

                // szCertEncryptBinary is the value the end check compares against the set-cert
                // file's contents.
                szCertEncryptBinary = GetCertEncrypt();
                szCertBinary = GetCertConext();

                ShowLog(LocalizedResources.TextResources.GetString(1180) + szCertBinary);

                string sCertSN = GetCertContent(szCertBinary, AlvorioCAType.X509Struct.SERIALNUMBER);
                string sIndepCertSN = GetCertSN();
                bool bNeedCheckGetCertSN = IsNeedCheckGetCertSN();
                // Serials are compared case-insensitively with the resource 1204 text removed from
                // both sides. The comparison runs only when IsNeedCheckGetCertSN says so.
                if (bNeedCheckGetCertSN && (sCertSN.Replace(LocalizedResources.TextResources.GetString(1204), "").ToUpper() != sIndepCertSN.Replace(LocalizedResources.TextResources.GetString(1204), "").ToUpper()))
                {

                    ShowLog(LocalizedResources.TextResources.GetString(1210) + sCertSN + LocalizedResources.TextResources.GetString(1250) + sIndepCertSN);

                    return LocalizedResources.TextResources.GetString(1296);
                }

                // Every mode except -1, including 0 before it delegates, requires both
                // certificates to have the same non-empty subject.
                if (nForceMode != -1)
                {
                    string sSubjectDerCert = GetCertContent(szCertEncryptBinary, AlvorioCAType.X509Struct.SUBJECT);
                    string sSubject = GetCertContent(szCertBinary, AlvorioCAType.X509Struct.SUBJECT);
                    if (string.IsNullOrEmpty(sSubjectDerCert))
                    {
                        ShowLog(LocalizedResources.TextResources.GetString(1312));
                        return LocalizedResources.TextResources.GetString(1372);
                    }

                    if (string.IsNullOrEmpty(sSubject))
                    {
                        ShowLog(LocalizedResources.TextResources.GetString(1388));
                        return LocalizedResources.TextResources.GetString(1448);
                    }

                    if (sSubjectDerCert != sSubject)
                    {
                        ShowLog(LocalizedResources.TextResources.GetString(1464) + sSubjectDerCert + LocalizedResources.TextResources.GetString(1532) + sSubject);
                        return LocalizedResources.TextResources.GetString(1570);
                    }
                }

                // Mode -1 wraps the session id once with the DER certificate and does no
                // round-trip check, but the envelope must be non-empty.
                if (nForceMode == -1)
                {
                    ShowLog(LocalizedResources.TextResources.GetString(1586));
                    szCaEnvelopedPKCS7EncData = GetEncryptSK(szSessionId, sDerCertFile);
                    if (string.IsNullOrEmpty(szCaEnvelopedPKCS7EncData))
                    {
                        ShowLog(LocalizedResources.TextResources.GetString(1612));
                        return LocalizedResources.TextResources.GetString(1638);
                    }
                }
                else
                {

                    // Mode 0 returns whatever the non-encrypting builder returns, and nothing
                    // below runs.
                    if (nForceMode == 0)
                    {
                        return CreateLastTBFileNoEnCryt(sSourceFileName, sTargetFileName, sDerCertFile,
                            srvDownMode, sOtherField, sBase64SignDocNames, sCompanyName, sOrganCode,
                            sOwnerTaxCode, sLegalIdNumber, sLegalName);

                    }
                    else if (nForceMode == 1)
                    {
                        // Mode 1 wraps with an empty certificate path and then requires
                        // GetDecryptSK to give back the exact session id.
                        ShowLog(LocalizedResources.TextResources.GetString(4722));
                        szCaEnvelopedPKCS7EncData = GetEncryptSK(szSessionId, ""); 
                        ShowLog(LocalizedResources.TextResources.GetString(1758));

                        string sDecryptSK = GetDecryptSK(szCaEnvelopedPKCS7EncData);
                        if (sDecryptSK != szSessionId)
                        {
                            ShowLog(LocalizedResources.TextResources.GetString(1800));
                            return LocalizedResources.TextResources.GetString(1846);
                        }
                    }
                    else if (nForceMode == 2)
                    {
                        // Mode 2 wraps twice: the inner layer with the DER certificate, the outer
                        // with an empty path. Decrypting the outer layer must reproduce the inner
                        // one, and the outer value is what gets written.
                        ShowLog(LocalizedResources.TextResources.GetString(1862));
                        string sInnerValue = szCaEnvelopedPKCS7EncData = GetEncryptSK(szSessionId, sDerCertFile);

                        if (string.IsNullOrEmpty(szCaEnvelopedPKCS7EncData))
                        {
                            ShowLog(LocalizedResources.TextResources.GetString(1612));
                            return LocalizedResources.TextResources.GetString(1638);
                        }

                        szCaEnvelopedPKCS7EncData = GetEncryptSK(szCaEnvelopedPKCS7EncData, "");
                        ShowLog(LocalizedResources.TextResources.GetString(1910));

                        string sDecryptSK = GetDecryptSK(szCaEnvelopedPKCS7EncData);
                        if (sDecryptSK != sInnerValue)
                        {
                            ShowLog(LocalizedResources.TextResources.GetString(1800));
                            return LocalizedResources.TextResources.GetString(1846);
                        }
                    }
                    else if (nForceMode == 3)
                    {

                        // Mode 3 reverses the order. The inner layer uses the empty path and
                        // passes a round trip before the outer wrap with the DER certificate,
                        // which must be non-empty.
                        string sSkTemp = "";
                        ShowLog(LocalizedResources.TextResources.GetString(1954));
                        sSkTemp = szCaEnvelopedPKCS7EncData = GetEncryptSK(szSessionId, "");

                        ShowLog(LocalizedResources.TextResources.GetString(2002));
                        string sDecryptSK = GetDecryptSK(sSkTemp);
                        if (sDecryptSK != szSessionId)
                        {
                            ShowLog(LocalizedResources.TextResources.GetString(2052));
                            return LocalizedResources.TextResources.GetString(1846);
                        }

                        szCaEnvelopedPKCS7EncData = GetEncryptSK(szCaEnvelopedPKCS7EncData, sDerCertFile);

                        if (string.IsNullOrEmpty(szCaEnvelopedPKCS7EncData))
                        {
                            ShowLog(LocalizedResources.TextResources.GetString(1612));
                            return LocalizedResources.TextResources.GetString(1638);
                        }
                    }
                }

                UpdateProgressBar(LocalizedResources.TextResources.GetString(2132), 10);

                info = string.Format(LocalizedResources.TextResources.GetString(2166));
                ShowLog(info);
                // An existing target is removed first; if that fails, the exception is logged and
                // the call returns.
                if (File.Exists(sTargetFileName))
                {
                    ShowLog(LocalizedResources.TextResources.GetString(2194));

                    try
                    {
                        File.Delete(sTargetFileName);
                    }
                    catch (Exception ex)
                    {

                        ShowLog(LocalizedResources.TextResources.GetString(2220));

                        ShowLog(LocalizedResources.TextResources.GetString(2232) + ex.Message + LocalizedResources.TextResources.GetString(2252) + ex.StackTrace);
                        return LocalizedResources.TextResources.GetString(2260);
                    }
                }

                // The temp file receives the same base64 chunks as the target body and nothing
                // else, so its hash at HashFile covers exactly the ciphertext.
                string szTargetTempFileName = sTargetFileName + LocalizedResources.TextResources.GetString(2276);

                FileStream szTargetFileStream = File.Open(sTargetFileName, FileMode.Create, FileAccess.Write);
                FileStream szTargetTempFileStream = File.Open(szTargetTempFileName, FileMode.Create, FileAccess.Write);

                // The company name must be non-empty because its MD5 is the 3DES key for every
                // encrypted section. Both files were already created by File.Open and remain empty
                // on this return.
                if (string.IsNullOrEmpty(sCompanyName))
                {
                    szTargetFileStream.Close();
                    szTargetTempFileStream.Close();
                    ShowLog(LocalizedResources.TextResources.GetString(5368));
                    return LocalizedResources.TextResources.GetString(5390);
                }

                // This is the MD5 of sCompanyName. Every Encrypt3DES call below uses it as the
                // key, so a reader needs the same company name to recover those fields.
                string sBase64SignDocNamesMd5 = ComFunction.GetMD5(sCompanyName);

                ShowLog(LocalizedResources.TextResources.GetString(2288));

                // Two fixed header strings open the document before any section.
                WriteUtf8(szTargetFileStream, LocalizedResources.TextResources.GetString(2304));
                WriteUtf8(szTargetFileStream, LocalizedResources.TextResources.GetString(2388));

                // In this method every WriteXmlSectionVariant call receives Encrypt3DES output,
                // while WriteXmlSection gets plain or separately protected values;
                // sBase64SignDocNames is written as given.
                WriteXmlSectionVariant(szTargetFileStream, LocalizedResources.TextResources.GetString(2520), ComFunction.Encrypt3DES(sOtherField, sBase64SignDocNamesMd5));

                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(2550), sBase64SignDocNames);

                ShowLog(LocalizedResources.TextResources.GetString(2574));

                WriteXmlSectionVariant(szTargetFileStream, LocalizedResources.TextResources.GetString(2610), ComFunction.Encrypt3DES(sIndepCertSN, sBase64SignDocNamesMd5));

                info = string.Format(LocalizedResources.TextResources.GetString(2642));
                ShowLog(info);

                // This fixed opening string precedes the ciphertext body, and its closing
                // counterpart is written right after the loop.
                WriteUtf8(szTargetFileStream, LocalizedResources.TextResources.GetString(2696));


                IntPtr algHandle = IntPtr.Zero;
                ShowLog(LocalizedResources.TextResources.GetString(2726));
                // Tries a CryptoAPI context with the primary provider type using flags 0, new
                // keyset, machine keyset, then silent, stopping at the first success. Only if all
                // four fail is the fallback type tried. A failure there shows up as a zero
                // keyHandle below.
                if (!CryptAcquireContextW(ref algHandle, null, null, PrimaryProviderType, 0)
                    && !CryptAcquireContextW(ref algHandle, null, null, PrimaryProviderType, AcquireFlagNewKeyset)
                    && !CryptAcquireContextW(ref algHandle, null, null, PrimaryProviderType, AcquireFlagMachineKeyset)
                    && !CryptAcquireContextW(ref algHandle, null, null, PrimaryProviderType, AcquireFlagSilent))
                {
                    CryptAcquireContextW(ref algHandle, null, null, FallbackProviderType, AcquireFlagSilent);
                }

                ShowLog(LocalizedResources.TextResources.GetString(2750));

                IntPtr hashHandle = IntPtr.Zero;
                IntPtr keyHandle = IntPtr.Zero;

                CryptCreateHash(algHandle, HashAlgorithmId, 0, 0, ref hashHandle);
                // Key material is a fixed 128-byte buffer. Each session-id character is cut to its
                // low byte, unfilled positions stay zero, and all 128 bytes are hashed whatever
                // the id length. The loop needs the id to be at most 128 characters; for example,
                // a 100-character id hashes 100 id bytes then 28 zeros.
                byte[] sKey = new byte[128];

                for (int ii = 0; ii < (szSessionId.Length); ii++)
                {
                    sKey[ii] = (byte)szSessionId[ii];
                }

                CryptHashData(hashHandle, sKey, (uint)sKey.Length, 0);

                // The key is derived from that hash, and the hash is destroyed at once since only
                // the key is needed. A zero keyHandle releases the context, deletes both partial
                // files and returns the generic failure.
                CryptDeriveKey(algHandle, KeyAlgorithmId, hashHandle, 0, ref keyHandle);
                CryptDestroyHash(hashHandle);
                if (keyHandle == IntPtr.Zero)
                {
                    if (algHandle != IntPtr.Zero)
                    {
                        CryptReleaseContext(algHandle, 0);
                    }
                    szTargetFileStream.Close();
                    szTargetTempFileStream.Close();
                    File.Delete(szTargetTempFileName);
                    File.Delete(sTargetFileName);
                    return LocalizedResources.TextResources.GetString(4504);
                }

                // Reads take at most 768 bytes, but CryptEncrypt is told the buffer holds 777,
                // since the final call may append padding in place. With an 8-byte block cipher, a
                // 768-byte final chunk pads to 776, which fits.
                int nBufferSize = 777;

                byte[] buffer = new byte[nBufferSize];
                // A 776-byte chunk encodes to 4 × ceil(776/3) = 1036 standard base64 characters,
                // within 1200.
                byte[] base64Data = new byte[1200];
                int nActualReadBytes = 0;
                int nSourceEncryptTotalBytes = 0;
                // The total length decides which chunk is passed as final.
                long nSourceTotalBytes = (new FileInfo(sSourceFileName)).Length;


                UpdateProgressBar(LocalizedResources.TextResources.GetString(2774), 20);


                FileStream fs = File.Open(sSourceFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                int nUpdateI = 0;
                do
                {
                    // For an empty source the first read returns 0, so the loop exits without a
                    // final CryptEncrypt and with no ciphertext written.
                    nActualReadBytes = fs.Read(buffer, 0, BLOCK_SIZE);
                    if (nActualReadBytes == 0)
                    {
                        break;
                    }

                    nSourceEncryptTotalBytes = nSourceEncryptTotalBytes + nActualReadBytes;

                    bool encrypted;
                    // Final is set only when the running count reaches the file length. For a
                    // 2000-byte file the chunks are 768, 768 (running total 1536) and 464 (total
                    // 2000, final). CryptEncrypt updates nActualReadBytes to the ciphertext
                    // length.
                    if (nSourceEncryptTotalBytes < nSourceTotalBytes)
                    {
                        encrypted = CryptEncrypt(keyHandle, IntPtr.Zero, false, 0, buffer, ref nActualReadBytes, nBufferSize);
                    }
                    else
                    {
                        encrypted = CryptEncrypt(keyHandle, IntPtr.Zero, true, 0, buffer, ref nActualReadBytes, nBufferSize);
                    }
                    if (!encrypted)
                    {
                        fs.Close();
                        CryptDestroyKey(keyHandle);
                        CryptReleaseContext(algHandle, 0);
                        szTargetFileStream.Close();
                        szTargetTempFileStream.Close();
                        File.Delete(szTargetTempFileName);
                        File.Delete(sTargetFileName);
                        return LocalizedResources.TextResources.GetString(4504);
                    }

                    // Base64Enc's return value replaces the count. Both streams get identical
                    // bytes, keeping the temp file equal to the target body.
                    nActualReadBytes = ComFunction.Base64Enc(buffer, base64Data, nActualReadBytes);
                    szTargetFileStream.Write(base64Data, 0, nActualReadBytes);
                    szTargetTempFileStream.Write(base64Data, 0, nActualReadBytes);
                    // Progress runs from 20 to 90; for example, 1536 of 2000 bytes gives 1536 × 70
                    // / 2000 + 20 = 53.76, shown as "53". The label updates on chunks 0, 50, 100
                    // and so on.
                    decimal bci = (Convert.ToDecimal(nSourceEncryptTotalBytes) * 70 / nSourceTotalBytes) + 20;
                    if ((nUpdateI % 50) == 0)
                    {
                        UpdateProgressBar(LocalizedResources.TextResources.GetString(2810) + bci.ToString().Split('.')[0] + LocalizedResources.TextResources.GetString(2848), bci);
                    }

                    nUpdateI++;
                } while ((nSourceEncryptTotalBytes < nSourceTotalBytes));

                fs.Close();
                // The temp stream is closed so HashFile can read it later, while the target stays
                // open for the trailing sections.
                szTargetTempFileStream.Close();

                // The key and context are released once the body is done, because nothing after
                // this uses them.
                if (keyHandle != IntPtr.Zero)
                {
                    CryptDestroyKey(keyHandle);
                }
                if (algHandle != IntPtr.Zero)
                {
                    CryptReleaseContext(algHandle, 0);
                }

                // This closing string ends the ciphertext body.
                WriteUtf8(szTargetFileStream, LocalizedResources.TextResources.GetString(2854));

                UpdateProgressBar(LocalizedResources.TextResources.GetString(2890), 90);
                info = string.Format(LocalizedResources.TextResources.GetString(2934));
                ShowLog(info);

                UpdateProgressBar(LocalizedResources.TextResources.GetString(3004), 92);

                ShowLog(LocalizedResources.TextResources.GetString(3050) + sSourceFileName);

                // The source signature is written, then its hash; the same signature is passed to
                // FileVerify at the end.
                string sSourceFileNameBase64 = SignFileSha1(sSourceFileName, srvDownMode);

                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3072), sSourceFileNameBase64);

                string sSourceFileNameBase64HashBase64 = ComFunction.HashString(sSourceFileNameBase64);
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3114), sSourceFileNameBase64HashBase64);

                // The DER certificate text and both certificate strings are encrypted under the
                // company-name key.
                string sDerCertFileDataBase64En = ComFunction.Encrypt3DES(sDerCertFileData, sBase64SignDocNamesMd5);
                WriteXmlSectionVariant(szTargetFileStream, LocalizedResources.TextResources.GetString(3166), sDerCertFileDataBase64En);

                string sCertEncryptBinaryBase64En = ComFunction.Encrypt3DES(szCertEncryptBinary, sBase64SignDocNamesMd5);
                WriteXmlSectionVariant(szTargetFileStream, LocalizedResources.TextResources.GetString(3208), sCertEncryptBinaryBase64En);

                string sCertBinaryBase64En = ComFunction.Encrypt3DES(szCertBinary, sBase64SignDocNamesMd5);
                WriteXmlSectionVariant(szTargetFileStream, LocalizedResources.TextResources.GetString(3250), sCertBinaryBase64En);

                // The envelope is written as GetEncryptSK returned it, followed by its hash.
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3278), szCaEnvelopedPKCS7EncData);

                string szSignerInfos = ComFunction.HashString(szCaEnvelopedPKCS7EncData);
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3312), szSignerInfos);

                // The company name is encrypted under a key derived from itself, and sOrganCode
                // follows under the same key.
                string sBase64SignDocNames64 = ComFunction.Encrypt3DES(sCompanyName, sBase64SignDocNamesMd5);
                WriteXmlSectionVariant(szTargetFileStream, LocalizedResources.TextResources.GetString(3356), sBase64SignDocNames64);

                string sBase64CompanyName64 = ComFunction.Encrypt3DES(sOrganCode, sBase64SignDocNamesMd5);
                WriteXmlSectionVariant(szTargetFileStream, LocalizedResources.TextResources.GetString(3380), sBase64CompanyName64);

                string sCertUnitName = GetCertUnitName();
                string sCertUnitName64 = ComFunction.Encrypt3DES(sCertUnitName, sBase64SignDocNamesMd5);
                WriteXmlSectionVariant(szTargetFileStream, LocalizedResources.TextResources.GetString(3408), sCertUnitName64);

                // The timestamp text comes from a resource format string. It is kept in plain form
                // for the hashes below, each of which joins it with the machine key, the tax code,
                // or the legal id and name.
                string sDateTime64En = DateTime.Now.ToString(LocalizedResources.TextResources.GetString(3428));
                string sDateTime64 = ComFunction.Encrypt3DES(sDateTime64En, sBase64SignDocNamesMd5);
                WriteXmlSectionVariant(szTargetFileStream, LocalizedResources.TextResources.GetString(3470), sDateTime64);

                // The machine key is written encrypted, and the hash of timestamp plus machine key
                // is written in plain; the tax code is written as given.
                string sCpuId = info = GetCurrentMachineKey();
                string sCpuId64 = ComFunction.Encrypt3DES(info, sBase64SignDocNamesMd5);
                WriteXmlSectionVariant(szTargetFileStream, LocalizedResources.TextResources.GetString(3494), sCpuId64);
                info = sDateTime64En + sCpuId;
                info = ComFunction.HashString(info);
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3518), info);
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3550), sOwnerTaxCode);
                info = sDateTime64En + sOwnerTaxCode;
                info = ComFunction.HashString(info);
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3568), info);

                // sSk and the source SHA1 are joined by the resource 3594 separator.
                string sOrgAll = (sSk + LocalizedResources.TextResources.GetString(3594) + szSourceHash);
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3604), sOrgAll);

                UpdateProgressBar(LocalizedResources.TextResources.GetString(3622), 94);
                // This hashes exactly the base64 body and must run after the temp stream closed;
                // the temp file is deleted right after.
                string sFileMD5 = ComFunction.HashFile(szTargetTempFileName, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(szTargetTempFileName);

                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3672), sFileMD5);
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3686), LocalizedResources.TextResources.GetString(3706));
                // The ciphertext hash, source signature, company name, organ code and certificate
                // unit name are joined by a resource separator with a trailing resource string.
                // The result is encrypted by EncryptStr with a fixed resource string as its first
                // argument.
                string szSourceInfoTemp = sFileMD5 + LocalizedResources.TextResources.GetString(3714) + sSourceFileNameBase64 +
                                            LocalizedResources.TextResources.GetString(3714) + sCompanyName +
                                                LocalizedResources.TextResources.GetString(3714) + sOrganCode +
                                                    LocalizedResources.TextResources.GetString(3714) + sCertUnitName + LocalizedResources.TextResources.GetString(3720);
                string sSourceInfo = EncryptStr(LocalizedResources.TextResources.GetString(3754), szSourceInfoTemp);
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3786), sSourceInfo);

                // Legal id and name are written as given, followed by the hash of timestamp plus
                // id plus name.
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3804), sLegalIdNumber);
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3824), sLegalName);
                info = sDateTime64En + sLegalIdNumber + sLegalName;
                info = ComFunction.HashString(info);
                WriteXmlSection(szTargetFileStream, LocalizedResources.TextResources.GetString(3850), info);

                WriteUtf8(szTargetFileStream, LocalizedResources.TextResources.GetString(3884));

                // From here the target is complete on disk, even if the checks below fail.
                szTargetFileStream.Flush();
                szTargetFileStream.Close();
                ShowLog(LocalizedResources.TextResources.GetString(3906));
                UpdateProgressBar(LocalizedResources.TextResources.GetString(3942), 95);
                info = string.Format(LocalizedResources.TextResources.GetString(3986));
                ShowLog(info);
                // Modes 2 and 3 require a set-cert file written after the earlier deletion to hold
                // exactly szCertEncryptBinary. A missing file is only logged, and a read error
                // fails the call.
                if (nForceMode == 2 || nForceMode == 3)
                {
                    try
                    {
                        ShowLog(LocalizedResources.TextResources.GetString(4016) + sSetCertFileName);
                        if (File.Exists(sSetCertFileName))
                        {
                            ShowLog(LocalizedResources.TextResources.GetString(4030));

                            string sTempCertEncryptBinary = File.ReadAllText(sSetCertFileName);
                            if (szCertEncryptBinary != sTempCertEncryptBinary)
                            {

                                ShowLog(LocalizedResources.TextResources.GetString(4056));

                                ShowLog(LocalizedResources.TextResources.GetString(4094) + sTempCertEncryptBinary);
                                ShowLog(LocalizedResources.TextResources.GetString(4122) + szCertEncryptBinary);
                                return LocalizedResources.TextResources.GetString(4154);
                            }
                        }
                        else
                        {
                            ShowLog(LocalizedResources.TextResources.GetString(4170));
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog(LocalizedResources.TextResources.GetString(4198));

                        ShowLog(LocalizedResources.TextResources.GetString(4208) + ex.Message + LocalizedResources.TextResources.GetString(2252) + ex.StackTrace);
                        return LocalizedResources.TextResources.GetString(4268);
                    }
                }

                UpdateProgressBar(LocalizedResources.TextResources.GetString(4284), 100);
                ShowLog(LocalizedResources.TextResources.GetString(4338));

                // The target is decrypted into a sibling temp file with the session id and checked
                // by FileVerify. Only resource 4400 from FileVerify leads to success; otherwise
                // the temp file is deleted and the call falls through to the generic failure,
                // leaving the target in place.
                string szTempSourceFileName = sTargetFileName + LocalizedResources.TextResources.GetString(4358);

                if (DecryptFile(sTargetFileName, szTempSourceFileName, szSessionId, null))
                {
                    ShowLog(LocalizedResources.TextResources.GetString(4370));
                    string nVerifyRet = FileVerify(szTempSourceFileName, szCertBinary, sSourceFileNameBase64, srvDownMode, null, Pksx.AUTH_TYPE_CLIENT_AUTH, AlvorioCAType.CHECK_LEVEL.CHECK_LEVEL_ALL);
                    if (nVerifyRet == LocalizedResources.TextResources.GetString(4400))
                    {
                        File.Delete(szTempSourceFileName);

                        info = string.Format(LocalizedResources.TextResources.GetString(4418));
                        ShowLog(info);

                        return LocalizedResources.TextResources.GetString(4400);
                    }
                }
                File.Delete(szTempSourceFileName);
                ShowLog(LocalizedResources.TextResources.GetString(2232));
            }
            catch (Exception ex)
            {
                // Exceptions are logged with stack trace and message, then the call falls through
                // to the generic failure.
                ShowLog(LocalizedResources.TextResources.GetString(4448) + ex.StackTrace + LocalizedResources.TextResources.GetString(2252) + ex.Message);
            }

            return LocalizedResources.TextResources.GetString(4504);
        }
    }
}
