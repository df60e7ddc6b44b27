/*
 * Builds an output file from one or more source files and then checks that it can be read back.
 * The source path list is split into vct names, and each file gets a fresh random value that is
 * encrypted in the way signType selects. Each file's bytes are encrypted with a key derived from a
 * hash of its random, Base64-encoded and written both to the output and to a temporary file. The
 * output is an XML-like document holding certificates, the encrypted contents, per-file signatures
 * and several hash and check values bound to one timestamp. After the output is closed, it is
 * decrypted again with the plain randoms and each decrypted file is verified against its
 * signature. Failures return resource strings instead of throwing, and any exception lands on the
 * generic failure string.
 */
namespace CertificateTbFiles
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using NorvoBex;
    using Strings = CertificateTbFiles.LocalizedResources.TextResources;

    internal abstract partial class TbFileBuilder : CABase
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this method, so it keeps its own frame in the
        /// stack traces logged by the catch at the end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices
            .MethodImplOptions
            .NoInlining)]
        public override string CreateLastTBFile
        (
            string strSource,
            int vct,
            string strFilename,
            string strTBContent,
            int signType,
            short encryptType,
            string strCert,
            string strUtilityCert,
            string waterMark,
            string strAuthCode,
            string strTypeName,
            string QualityAssuranceOptionValue,
            string strSignCAType
        )
        {
            string message;
            string FileCert, certUtilityCert, user, pubKey, SK, serialNumber, tbContent, temp, tempStr, localCertPath, hashFile, unitName;
            string[] fileNames, clientRandoms, encryptedRandom, signatures;
            int i, nIndex, index;
            bool bGetCertSN;
            FileStream encStream, tempStream;
            IntPtr provider, hash, key;
            IntPtr[] keys;
            try
            {
                ShowLog(Strings.tBpGVyvFAV(512));
                ShowLog(Strings.tBpGVyvFAV(592));
                FileCert = "";
                certUtilityCert = "";
                user = "";
                // Both paths must be non-empty. These checks return before any file or certificate
                // work starts.
                if (string.IsNullOrEmpty(strSource) || string.IsNullOrEmpty(strFilename)) { return Strings.tBpGVyvFAV(634); }
                ShowLog(Strings.tBpGVyvFAV(650));
                // encryptType may only be 0 or 1. It is passed unchanged to SignFileSha1 and later
                // to FileVerify.
                if (encryptType < 0 || encryptType > 1) { return Strings.tBpGVyvFAV(684); }
                // strTBContent is a file path, and its contents are read on the next line. The
                // path itself, not the stripped text, is what GetEncryptSK receives for signType
                // -1, 2 and 3.
                if (File.Exists(strTBContent) == false) { ShowLog(Strings.tBpGVyvFAV(4766)); return Strings.tBpGVyvFAV(736); }
                // Four substrings are removed from the text. The stripped result is validated
                // below and written into the output later.
                tbContent = File.ReadAllText(strTBContent).Replace(Strings.tBpGVyvFAV(752), "").Replace(Strings.tBpGVyvFAV(810), "").Replace(Strings.tBpGVyvFAV(864), "").Replace(Strings.tBpGVyvFAV(870), "");
                // signType 0 and 1 skip this check. Any other value needs the stripped content to
                // pass IsCertificateValid.
                if (signType != 0 && signType != 1 && IsCertificateValid(tbContent) == false) { return Strings.tBpGVyvFAV(876); }
                // Splits strSource on ContainerName. For "a" + separator + "b" with vct 2, the
                // first pass finds the separator at index 1 and stores "a", leaving "b". The
                // second pass finds none and stores "b". A separator at position 0 counts as not
                // found. With fewer separators than vct, the remaining slots all receive the same
                // remainder.
                fileNames = new string[vct];
                temp = strSource;
                for (i = 0; i < vct; i++)
                {
                    nIndex = temp.IndexOf(ContainerName);
                    if (nIndex > 0)
                    {
                        tempStr = temp.Substring(0, nIndex);
                        fileNames[i] = tempStr;
                        temp = temp.Substring(nIndex + ContainerName.Length);
                    }
                    else
                    {
                        fileNames[i] = temp;
                    }
                }
                // With vct 0 the arrays are empty, so fileNames[0] throws here and the outer catch
                // returns the generic failure string.
                ShowLog(Strings.tBpGVyvFAV(4806) + fileNames[0] + Strings.tBpGVyvFAV(4834) + (vct > 1 ? fileNames[1] : ""));
                clientRandoms = new string[vct];
                encryptedRandom = new string[vct];
                ShowLog(Strings.tBpGVyvFAV(892));
                // This path is deleted on each pass below. Any copy found at the signType 2 and 3
                // check near the end must therefore have been written after that deletion.
                localCertPath = Application.StartupPath + Strings.tBpGVyvFAV(1038);
                for (index = 0; index < vct; index++)
                {
                    // The random value is four GUID strings joined, each with one substring
                    // removed. Its characters are later copied one byte each into a 128-byte
                    // buffer, so its length must stay within 128.
                    Guid guid = Guid.NewGuid();
                    string id = guid.ToString().Replace(Strings.tBpGVyvFAV(122), "");
                    guid = Guid.NewGuid();
                    string id2 = guid.ToString().Replace(Strings.tBpGVyvFAV(122), "");
                    guid = Guid.NewGuid();
                    string id3 = guid.ToString().Replace(Strings.tBpGVyvFAV(122), "");
                    guid = Guid.NewGuid();
                    string random = id + id2 + id3 + guid.ToString().Replace(Strings.tBpGVyvFAV(122), "");

                    UpdateProgressBar(Strings.tBpGVyvFAV(970), new
                    decimal(5));
                    ShowLog(Strings.tBpGVyvFAV(990));
                    SK = "";
                    // Casting to short truncates values outside the short range before the switch
                    // compares them.
                    signType = (short)signType;
                    try
                    {
                        // A leftover certificate file that cannot be deleted stops the run before
                        // the output file is touched.
                        if (File.Exists(localCertPath))
                        {
                            File.Delete(localCertPath);
                        }
                    }
                    catch (Exception)
                    {
                        ShowLog(Strings.tBpGVyvFAV(1104));
                        return Strings.tBpGVyvFAV(1164);
                    }
                    // pubKey from AppendCertInfoToFile is the key that signType 1, 2 and 3 use to
                    // encrypt the random. An empty value fails those cases.
                    FileCert = GetCertEncrypt();
                    pubKey = AppendCertInfoToFile(FileCert);
                    certUtilityCert = GetCertConext();
                    ShowLog(Strings.tBpGVyvFAV(1180) + certUtilityCert);
                    serialNumber = GetCertContent(certUtilityCert, NorvoBex.AlvorioCAType.X509Struct
                        .SERIALNUMBER);
                    user = GetCertSN();
                    bGetCertSN = IsNeedCheckGetCertSN();
                    // The check runs only when IsNeedCheckGetCertSN is true. Both serials drop one
                    // substring and are upper-cased first, so "0a1b" and "0A1B" count as equal.
                    if (bGetCertSN && serialNumber.Replace(Strings.tBpGVyvFAV(1204), "").ToUpper() != user.Replace(Strings.tBpGVyvFAV(1204), "").ToUpper())
                    {
                        ShowLog(Strings.tBpGVyvFAV(1210) + serialNumber + Strings.tBpGVyvFAV(1250) + user);
                        return Strings.tBpGVyvFAV(1296);
                    }
                    // For every signType except -1, both certificates need a non-empty subject,
                    // and the two subjects must match exactly.
                    if (signType != -1)
                    {
                        string certInfo = GetCertContent(FileCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT
                           );
                        string certInfo2 = GetCertContent(certUtilityCert, NorvoBex.AlvorioCAType.X509Struct
                            .SUBJECT);
                        if (string.IsNullOrEmpty(certInfo))
                        {
                            ShowLog(Strings.tBpGVyvFAV(1312));
                            return Strings.tBpGVyvFAV(1372);
                        }
                        if (string.IsNullOrEmpty(certInfo2))
                        {
                            ShowLog(Strings.tBpGVyvFAV(1388));
                            return Strings.tBpGVyvFAV(1448);
                        }
                        if (certInfo != certInfo2)
                        {
                            ShowLog(Strings.tBpGVyvFAV(1464) + certInfo + Strings.tBpGVyvFAV(1532)
                                 + certInfo2);
                            return Strings.tBpGVyvFAV(1570);
                        }
                    }
                    // -1 encrypts the random with the content path. 0 leaves SK empty. 1 encrypts
                    // with pubKey and round-trips it through GetDecryptSK. 2 encrypts with the
                    // content path first, then pubKey, and checks that decryption gives back the
                    // first layer. 3 uses the reverse order and checks the inner layer before
                    // adding the outer one. Any other value matches no case, so SK stays empty.
                    switch (signType)
                    {
                        case -1:
                            ShowLog(Strings.tBpGVyvFAV(1586));
                            SK = GetEncryptSK(random, strTBContent);
                            if (string.IsNullOrEmpty(SK) == false)
                            {
                                break;
                            }
                            ShowLog(Strings.tBpGVyvFAV(1612));
                            return Strings.tBpGVyvFAV(1638);
                        case 0:
                            ShowLog(Strings.tBpGVyvFAV(4852));
                            break;
                        case 1:
                            ShowLog(Strings.tBpGVyvFAV(4722));
                            ShowLog(Strings.tBpGVyvFAV(1680) + FileCert); if (string.IsNullOrEmpty(pubKey))
                            {
                                ShowLog(Strings.tBpGVyvFAV(1714));
                                return Strings.tBpGVyvFAV(1742);
                            }
                            SK = GetEncryptSK(random, pubKey); ShowLog(Strings.tBpGVyvFAV(1758));
                            if (GetDecryptSK(SK) == random)
                            {
                                break;
                            }
                            ShowLog(Strings.tBpGVyvFAV(1800)); return Strings.tBpGVyvFAV(1846);
                        case 2:
                            ShowLog(Strings.tBpGVyvFAV(1862));
                            string plainSK = SK = GetEncryptSK(random, strTBContent); ShowLog(Strings.tBpGVyvFAV(1680) + FileCert);
                            if (string.IsNullOrEmpty(pubKey))
                            {
                                ShowLog(Strings.tBpGVyvFAV(1714));
                                return Strings.tBpGVyvFAV(1742);
                            }
                            SK = GetEncryptSK(SK, pubKey); if (string.IsNullOrEmpty(SK))
                            {
                                ShowLog(Strings.tBpGVyvFAV(1612));
                                return Strings.tBpGVyvFAV(1638);
                            }
                            if (GetDecryptSK(SK) == plainSK)
                            {
                                break;
                            }
                            ShowLog(Strings.tBpGVyvFAV(1800)); return Strings.tBpGVyvFAV(1846);
                        case 3:
                            ShowLog(Strings.tBpGVyvFAV(1954));
                            ShowLog(Strings.tBpGVyvFAV(1680) + FileCert);
                            if (string.IsNullOrEmpty(pubKey))
                            {
                                ShowLog(Strings.tBpGVyvFAV(1714));
                                return Strings.tBpGVyvFAV(1742);
                            }
                            string encryptedSK = SK = GetEncryptSK(random, pubKey); if (GetDecryptSK(encryptedSK) != random)
                            {
                                ShowLog(Strings.tBpGVyvFAV(4870));
                                return Strings.tBpGVyvFAV(1846);
                            }
                            SK = GetEncryptSK(SK, strTBContent); if (string.IsNullOrEmpty(SK))
                            {
                                ShowLog(Strings.tBpGVyvFAV(1612));
                                return Strings.tBpGVyvFAV(1638);
                            }
                            break;
                    }
                    // encryptedRandom keeps the layered value that is written to the output.
                    // clientRandoms keeps the plain random, which drives key derivation and the
                    // final self-test.
                    encryptedRandom[index] = SK;
                    clientRandoms[index] = random;
                }
                UpdateProgressBar(Strings.tBpGVyvFAV(2132), new decimal(10
                    ));
                message = string.Format(Strings.tBpGVyvFAV(2166));
                ShowLog(message);
                // A previous output is removed first. If it cannot be deleted, the method returns
                // before creating a new one.
                if (File.Exists(strFilename))
                {
                    ShowLog(Strings.tBpGVyvFAV(2194));
                    try
                    {
                        File.Delete(strFilename);
                    }
                    catch (Exception ex)
                    {
                        ShowLog(Strings.tBpGVyvFAV(2220));
                        ShowLog(Strings.tBpGVyvFAV(2232) + ex.Message + Strings.tBpGVyvFAV(2252) + ex.StackTrace);
                        return Strings.tBpGVyvFAV(2260);
                    }
                }
                // File.Open with only a mode and access opens the file without sharing. It must
                // therefore be closed before DecryptFileEx reads it back.
                encStream = File.Open(strFilename, FileMode.Create, FileAccess.Write);
                ShowLog(Strings.tBpGVyvFAV(2288));
                // The header, both certificate sections and the user serial are written before any
                // encrypted content.
                WriteUtf8(encStream, Strings.tBpGVyvFAV(2304));
                WriteUtf8(encStream, Strings.tBpGVyvFAV(2388));
                WriteXmlSection(encStream, Strings.tBpGVyvFAV(2520), strCert);
                WriteXmlSection(encStream, Strings.tBpGVyvFAV(2550), strUtilityCert);
                ShowLog(Strings.tBpGVyvFAV(2574));
                WriteXmlSection(encStream, Strings.tBpGVyvFAV(2610), user);
                message = string.Format(Strings.tBpGVyvFAV(2642));
                ShowLog(message);
                WriteUtf8(encStream, Strings.tBpGVyvFAV(2696));
                provider = IntPtr.Zero;
                ShowLog(Strings.tBpGVyvFAV(2726));
                // Tries the primary provider with the default, new-keyset, machine-keyset and
                // silent flags in turn. Each call runs only if the one before it failed. If all
                // four fail, the fallback type is tried once. The outcome is checked through the
                // derived keys below.
                if (CryptAcquireContextW(ref provider, null, null, PrimaryProviderType,
                    0u) == false && CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagNewKeyset) ==
                    false && CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagMachineKeyset) ==
                    false && CryptAcquireContextW(ref provider, null, null, PrimaryProviderType, AcquireFlagSilent) == false)
                {
                    CryptAcquireContextW(ref provider, null, null, FallbackProviderType, AcquireFlagSilent);
                }
                ShowLog(Strings.tBpGVyvFAV(2750));
                hash = IntPtr.Zero;
                key = IntPtr.Zero;
                keys = new IntPtr[vct];
                for (index = 0; index < vct; index++)
                {
                    // One hash object is used per file. The whole 128-byte buffer is hashed, zero
                    // tail included, so the derived key depends on the random and that padding.
                    // The hash is destroyed right after derivation, whether or not it succeeded.
                    CryptCreateHash(provider, HashAlgorithmId, 0u, 0u, ref hash);
                    byte[] keyData = new byte[128];
                    for (int j = 0; j < clientRandoms[index].Length; j++)
                    {
                        keyData[j] = (byte)clientRandoms[index][j];
                    }
                    CryptHashData(hash, keyData, (uint)keyData.Length, 0u);
                    bool keyDerived = CryptDeriveKey(provider, KeyAlgorithmId, hash, 0u, ref key);
                    CryptDestroyHash(hash);
                    // If derivation fails, the provider is released and the output stream closed.
                    // The partly written output stays on disk, and the generic failure string is
                    // returned.
                    if (!keyDerived)
                    {
                        if (provider != IntPtr.Zero)
                        {
                            CryptReleaseContext(provider, 0u);
                        }
                        encStream.Close();
                        return Strings.tBpGVyvFAV(4504);
                    }
                    keys[index] = key;
                }
                // The temporary file receives the same Base64 text and separators as the content
                // section. Its hash is recorded at the end and the file is then deleted.
                string tempPath = strFilename + Strings.tBpGVyvFAV(2276);
                tempStream = File.Open(tempPath, FileMode.Create, FileAccess.Write);
                for (index = 0; index < vct; index++)
                {
                    // Files after the first are preceded by ContainerName in both streams. This
                    // lets a reader split the content section back into per-file parts.
                    if (index > 0)
                    {
                        byte[] separator = System.Text.Encoding.UTF8.GetBytes(ContainerName);
                        tempStream.Write(separator, 0, separator.Length);
                        WriteUtf8(encStream, ContainerName);
                    }
                    // At most 768 bytes are read per block. The extra room in the 777-byte buffer
                    // leaves space for CryptEncrypt to add padding on the final call, and
                    // nReadCount comes back as the encrypted length. 777 bytes encode to 1036
                    // Base64 bytes, which fits the 1200-byte buffer.
                    int bufferSize = 777;
                    byte[] bBuffer = new byte[bufferSize];
                    byte[] bBase64Buf = new byte[1200];
                    int nReadCount = 0;
                    int nFileSize = 0;
                    long fileLength = new FileInfo(fileNames[index]).Length;
                    UpdateProgressBar(Strings.tBpGVyvFAV(2774), new decimal(
                        20));
                    FileStream inputFile = File.Open(fileNames[index], FileMode.Open, FileAccess.Read, FileShare.Read);
                    int blockCount = 0;
                    do
                    {
                        // An empty file returns 0 on the first read, so nothing is encrypted or
                        // written for it.
                        nReadCount = inputFile.Read(bBuffer, 0, 768); if (nReadCount == 0) { break; }
                        nFileSize += nReadCount;
                        // The final flag is passed once the running total reaches the file length,
                        // so only the last block is finished with padding.
                        if (nFileSize < fileLength)
                        {
                            CryptEncrypt(keys[index], IntPtr.Zero, false, 0, bBuffer, ref nReadCount, bufferSize);
                        }
                        else
                        {
                            CryptEncrypt(keys[index], IntPtr.Zero, true, 0, bBuffer, ref nReadCount, bufferSize);
                        }
                        nReadCount = ComFunction.Base64Enc(bBuffer, bBase64Buf, nReadCount);
                        encStream.Write(bBase64Buf, 0, nReadCount);
                        tempStream.Write(bBase64Buf, 0, nReadCount);
                        // Maps each file's progress onto 20 to 90. With 384 of 768 bytes read, 384
                        // * 70 / 768 + 20 = 55. The bar is refreshed on the first block and then
                        // every 50th, and the fractional digits are cut off for the label.
                        decimal progress = nFileSize * 70.0m / fileLength + 20m;
                        if (blockCount % 50 == 0)
                        {
                            UpdateProgressBar(Strings.tBpGVyvFAV(2810) + progress.ToString().Split(new char[] { '.' })[0] + Strings.tBpGVyvFAV(2848), progress);
                        }
                        blockCount++;
                    } while (nFileSize < fileLength);
                    inputFile.Close();
                }
                tempStream.Close();
                if (key != IntPtr.Zero)
                {
                    CryptDestroyKey(key);
                }
                if (provider != IntPtr.Zero)
                {
                    CryptReleaseContext(provider, 0u);
                }
                // Closes the content section and opens the signature section.
                WriteUtf8(encStream, Strings.tBpGVyvFAV(2854)); UpdateProgressBar(Strings.tBpGVyvFAV(2890),
                    new decimal(
                    90)); message = string.Format(Strings.tBpGVyvFAV(2934)); ShowLog(message); UpdateProgressBar(Strings.tBpGVyvFAV(3004), new decimal(
                    92)); WriteUtf8(encStream, Strings.tBpGVyvFAV(4922));
                // Each source file is signed with SignFileSha1 under encryptType. The signatures
                // are joined with ContainerName, both in the output and in signatureList, which is
                // hashed below and reused in the check content.
                signatures = new string[vct]; string signatureList = ""; for (index = 0; index
                     < vct; index++)
                {
                    if (index > 0)
                    {
                        signatureList += ContainerName
                            ; WriteUtf8(encStream, ContainerName);
                    }
                    signatures[index] = SignFileSha1(fileNames[index].
                        ToString(), encryptType); ShowLog(fileNames[index].ToString());
                    signatureList += signatures[index]; WriteUtf8(encStream, signatures
                        [index]);
                }
                WriteUtf8(encStream, Strings.tBpGVyvFAV(4968));
                // Writes the signature-list hash, the stripped content and both certificates. It
                // then writes the encrypted randoms joined by ContainerName, collecting the same
                // joined text for the next hash.
                hashFile = ComFunction.HashString(signatureList); WriteXmlSection
                    (encStream, Strings.tBpGVyvFAV(3114), hashFile); WriteXmlSection(encStream,
                    Strings.tBpGVyvFAV(3166), tbContent); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3208),
                    FileCert); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3250), certUtilityCert
                    ); WriteUtf8(encStream, Strings.tBpGVyvFAV(5020)); string randomList = ""
                    ; for (index = 0; index < vct; index++)
                {
                    if (index > 0)
                    {
                        randomList +=
                            ContainerName; WriteUtf8(encStream, ContainerName);
                    }
                    randomList += encryptedRandom[index]; WriteUtf8(encStream,
                        encryptedRandom[index]);
                }
                // Each hash here joins timeStamp with a field before hashing, such as
                // HashString(timeStamp + strTypeName). This ties the machine key and type name to
                // the same timestamp written above them.
                WriteUtf8(encStream, Strings.tBpGVyvFAV(5058)); hashFile = ComFunction
                    .HashString(randomList); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3312),
                    hashFile); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3356), waterMark); WriteXmlSection(encStream
                    , Strings.tBpGVyvFAV(3380), strAuthCode); unitName = GetCertUnitName
                    (); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3408), unitName); string timeStamp = DateTime.Now
                    .ToString(Strings.tBpGVyvFAV(3428)); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3470), timeStamp); message = GetCurrentMachineKey(); WriteXmlSection(encStream,
                    Strings.tBpGVyvFAV(3494), message); message = timeStamp + message; message =
                    ComFunction.HashString(message); WriteXmlSection(encStream
                    , Strings.tBpGVyvFAV(3518), message); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3550), strTypeName); message = timeStamp + strTypeName; message = ComFunction
                    .HashString(message); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3568), message);
                // Builds two lists, each joined by ContainerName with no trailing separator. One
                // holds the SHA1 of each source file and the other the HashStringNew of each plain
                // random. For vct 2 the written value is r0 + separator + r1, then a fixed string,
                // then f0 + separator + f1.
                string randomHashes = "";
                string fileHashes = "";
                for (index = 0; index < vct; index++)
                {
                    ShowLog(Strings.tBpGVyvFAV(936));
                    byte[] fileContent = File.ReadAllBytes(fileNames[index]);
                    fileHashes += ComFunction.HashString(fileContent, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    ShowLog(Strings.tBpGVyvFAV(912));
                    randomHashes += ComFunction.HashStringNew(clientRandoms[index]);
                    if (index + 1 < vct)
                    {
                        fileHashes += ContainerName;
                        randomHashes += ContainerName;
                    }
                }
                // The temporary file is hashed before it is deleted. Its hash, not the file, is
                // what goes into the output.
                string hashes = randomHashes + Strings.tBpGVyvFAV(3594) + fileHashes; WriteXmlSection(encStream, Strings.tBpGVyvFAV(3604), hashes); UpdateProgressBar(Strings.tBpGVyvFAV(3622), new decimal(94)); string tempHash = ComFunction.HashFile(tempPath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1); if (File.Exists(tempPath)) { File.Delete(tempPath); }
                WriteXmlSection(encStream, Strings.tBpGVyvFAV(3672), tempHash); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3686), Strings.tBpGVyvFAV(3706));
                // The check content joins the temp hash, signature list, watermark, auth code and
                // unit name with one delimiter plus a closing string. It is then encrypted with
                // EncryptStr under a fixed first argument.
                string checkContent = tempHash + Strings.tBpGVyvFAV(3714) + signatureList + Strings.tBpGVyvFAV(3714) + waterMark + Strings.tBpGVyvFAV(3714) + strAuthCode + Strings.tBpGVyvFAV(3714) + unitName + Strings.tBpGVyvFAV(3720);
                string encryptedCheck = EncryptStr(Strings.tBpGVyvFAV(3754), checkContent); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3786), encryptedCheck); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3804), strSignCAType); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3824), QualityAssuranceOptionValue);
                // The last hash ties timeStamp to the CA type and the quality option. The root is
                // closed and the stream flushed and closed here, before the read-back below.
                message = timeStamp + strSignCAType + QualityAssuranceOptionValue; message = ComFunction.HashString(message); WriteXmlSection(encStream, Strings.tBpGVyvFAV(3850), message); WriteUtf8(encStream, Strings.tBpGVyvFAV(3884)); encStream.Flush(); encStream.Close(); ShowLog(Strings.tBpGVyvFAV(3906)); UpdateProgressBar(Strings.tBpGVyvFAV(3942), new decimal(95)); message = string.Format(Strings.tBpGVyvFAV(3986)); ShowLog(message);
                // For signType 2 and 3, a certificate file at localCertPath must hold exactly
                // FileCert. A missing file is only logged. Returning here leaves the finished
                // output on disk.
                if (signType == 2 || signType == 3)
                {
                    try
                    {
                        ShowLog(Strings.tBpGVyvFAV(4016) + localCertPath);
                        if (File.Exists(localCertPath))
                        {
                            ShowLog(Strings.tBpGVyvFAV(4030));
                            string savedCert = File.ReadAllText(localCertPath);
                            if (FileCert != savedCert)
                            {
                                ShowLog(Strings.tBpGVyvFAV(4056));
                                ShowLog(Strings.tBpGVyvFAV(4094) + savedCert);
                                ShowLog(Strings.tBpGVyvFAV(4122) + FileCert);
                                return Strings.tBpGVyvFAV(4154);
                            }
                        }
                        else
                        {
                            ShowLog(Strings.tBpGVyvFAV(4170));
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog(Strings.tBpGVyvFAV(4198));
                        ShowLog(Strings.tBpGVyvFAV(4208) + ex.Message + Strings.tBpGVyvFAV(2252) + ex.StackTrace);
                        return Strings.tBpGVyvFAV(4268);
                    }
                }
                // Self-test: each decrypted copy is named strFilename + index + a suffix, so "out"
                // with index 0 gives "out0" plus the suffix. The names and the plain randoms are
                // joined with ContainerName, the same format strSource uses.
                UpdateProgressBar(Strings.tBpGVyvFAV(4284), new decimal(100)); ShowLog(Strings.tBpGVyvFAV(4338)

                ); string[] decryptedFiles = new string[vct]; string decryptedList = ""; string randomText = ""; for (index

                = 0; index < vct; index++) { string decryptedFile =
                strFilename + index + Strings.tBpGVyvFAV(4358); decryptedFiles[index] = decryptedFile; decryptedList += decryptedFile; randomText += clientRandoms[index]; if (index
                 != vct - 1) { decryptedList += ContainerName; randomText += ContainerName; } } ShowLog
                (Strings.tBpGVyvFAV(5102) + strFilename + Strings.tBpGVyvFAV(5136)
                    + decryptedList + Strings.tBpGVyvFAV(5170) + vct
                    ); if (DecryptFileEx(strFilename, decryptedList, randomText, vct, null))
                {
                    ShowLog(Strings.tBpGVyvFAV(4370));
                    // A decrypted file is deleted only when its verification succeeds. Success
                    // requires every file to pass.
                    string verifyResult = ""; bool allVerified = true; for (index = 0; index < vct; index++)
                    {
                        // Each decrypted copy is checked with the utility certificate, the
                        // signature made for that file and the same encryptType.
                        verifyResult = FileVerify(decryptedFiles[index], certUtilityCert, signatures
                            [index].ToString(), encryptType, null, 0, 1); if (verifyResult == Strings.tBpGVyvFAV(4400))
                        {
                            File.Delete(decryptedFiles[index]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }
                    if (allVerified && verifyResult == Strings.tBpGVyvFAV(4400))
                    {
                        message = string.Format
                        (Strings.tBpGVyvFAV(5222)); ShowLog(message); return Strings.tBpGVyvFAV(4400);
                    }
                }
                // This is reached when decryption fails or any verification fails. The method
                // then falls through to the generic failure string.
                ShowLog(Strings.tBpGVyvFAV(2232));
            }
            catch (Exception ex)
            {
                // The stack trace and full exception text are logged. Control then falls to the
                // generic failure string, the same value returned when key derivation fails.
                ShowLog(Strings.tBpGVyvFAV(4448) + ex
                    .StackTrace + Strings.tBpGVyvFAV(2252) + ex.ToString());
            }
            return Strings.tBpGVyvFAV(4504);
        }
    }
}
