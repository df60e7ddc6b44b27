/*
 * Turns one or more user files into a single output file holding each file's encrypted contents
 * plus sections of hashes, certificates, signatures and identity fields, then decrypts and
 * verifies that output before reporting success. The work runs in order: validate arguments and
 * certificate files, split the path list on ContainerName, make one random string per file and
 * wrap it according to the nIsFileList mode, derive a CryptoAPI key from each random string, and
 * encrypt each file in chunks into both the output and a side file. Later sections reuse the side
 * file's hash, the per-file random strings and the SignFileSha1 results, so those steps must
 * precede them. Every outcome is a resource message, and only a full round-trip verification
 * returns the success message.
 */
using NorvoBex;
using System;
using System.Windows.Forms;
using System.IO;
using Res = CertificateTbFiles.LocalizedResources.TextResources;

namespace CertificateTbFiles
{
    abstract partial class TbFileBuilder:CABase
    {
        /// <summary>
        /// 创建铁办文件
        /// </summary>
        /// <param name="strUserFileName">用户文件路径,多个文件请以分隔符分隔</param>
        /// <param name="nFilePath">文件个数</param>
        /// <param name="strTBFilePath">铁办文件路径</param>
        /// <param name="strAppCertFilePath">应用证书文件路径</param>
        /// <param name="strAPPPrivatekeyFilePath">应用私钥文件路径</param>
        /// <param name="nIsFileList">加密方式：-1 不加密，0～3 为不同的加密方式</param>
        /// <param name="nSignBlock">签名方式，0：整体签名，1：分别签名</param>
        /// <param name="strReferenceNumber">文件文号</param>
        /// <param name="strSignPersonName">签名人姓名</param>
        /// <param name="strIDCard">身份证号</param>
        /// <param name="strNoneID">无证件号</param>
        /// <param name="strMobile">手机号</param>
        /// <param name="strBaseTime">基准时间</param>
        /// <param name="strServiceCert">服务器端编码证书公钥</param>
        /// <returns>返回信息</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String CreateLastTBFileZJS(String strUserFileName, int nFilePath, String strTBFilePath,
            String strAppCertFilePath, String strAPPPrivatekeyFilePath, int nIsFileList, Int16 nSignBlock,
            String strReferenceNumber, String strSignPersonName, String strIDCard, String strNoneID,
            String strMobile, String strBaseTime, String strServiceCert)
        {
            // Reused several times to hold formatted log text; it never carries the result.
            String strData;
            try
            {
                ShowLog(Res.GetString(512));
                ShowLog(Res.GetString(592));
                // These checks return before any file is touched, so a rejected call leaves no
                // output or temporary files behind.
                if (string.IsNullOrEmpty(strUserFileName) || string.IsNullOrEmpty(strTBFilePath))
                {
                    return Res.GetString(634);
                }
                ShowLog(Res.GetString(650));
                // nSignBlock is later passed to SignFileSha1 and FileVerify, so only 0 and 1 get
                // past this point.
                if (nSignBlock < 0 || nSignBlock > 1)
                {
                    return Res.GetString(684);
                }
                if (!File.Exists(strAppCertFilePath))
                {
                    ShowLog(Res.GetString(700));
                    return Res.GetString(736);
                }
                if (!File.Exists(strAPPPrivatekeyFilePath))
                {
                    ShowLog(Res.GetString(5288));
                    return Res.GetString(4544);
                }
                // The certificate text has four resource substrings removed; the stripped text is
                // written to its own section further down. The validity check is skipped for modes
                // 0 and 1 and applies to every other mode value.
                String strAppCertFileText = File.ReadAllText(strAppCertFilePath).Replace(Res.GetString(752), "").Replace(Res.GetString(810), "").Replace(Res.GetString(864), "").Replace(Res.GetString(870), "");
                if (nIsFileList != 0 && nIsFileList != 1 && !IsCertificateValid(strAppCertFileText))
                {
                    return Res.GetString(876);
                }
                // A second read with the same filters and the same check; only the error message
                // returned on failure differs.
                String strAppCertCheckText = File.ReadAllText(strAppCertFilePath).Replace(Res.GetString(752), "").Replace(Res.GetString(810), "").Replace(Res.GetString(864), "").Replace(Res.GetString(870), "");
                if (nIsFileList != 0 && nIsFileList != 1 && !IsCertificateValid(strAppCertCheckText))
                {
                    return Res.GetString(4562);
                }

                String strAppCert = "";
                String strAppCertContext = "";
                String strAppCertSN = "";
                // One slot per expected file. When fewer separators exist than nFilePath needs,
                // the remainder is repeated: with nFilePath 3 and "a<sep>b", the slots become "a",
                // "b", "b". Extra separators beyond nFilePath are left unused, so nFilePath 1
                // gives just "a". Because the test is nIndex > 0, a separator at the start of the
                // remainder is not split on.
                String[] sSplitStr = new String[nFilePath];//文件列表
                String strLeft = strUserFileName;
                for (int i = 0; i < nFilePath; ++i)
                {
                    var nIndex = strLeft.IndexOf(ContainerName);
                    if (nIndex > 0)
                    {
                        var strCurrentFilePath = strLeft.Substring(0, nIndex);
                        sSplitStr[i] = strCurrentFilePath;
                        strLeft = strLeft.Substring(nIndex + ContainerName.Length);
                    }
                    else
                    {
                        sSplitStr[i] = strLeft;
                    }
                }

                // When nFilePath is 0, sSplitStr[0] throws here; a negative nFilePath already
                // threw when the array was created. Either exception lands in the outer catch and
                // yields the generic failure result.
                ShowLog(Res.GetString(4806) + sSplitStr[0] + Res.GetString(4834) + (nFilePath > 1 ? sSplitStr[1] : ""));

                // Index i in both arrays matches sSplitStr[i]. The plain random strings feed key
                // derivation and the later decrypt check, and the wrapped forms go into the
                // signature list.
                String[] strUserCertList = new String[nFilePath];//随机数
                String[] strEncryptSkList = new String[nFilePath];//加密后的随机数
                String strGuidRandom = "";
                ShowLog(Res.GetString(892));
                // Deleted at the start of each iteration, so any file found here by the check near
                // the end was created after that deletion.
                string P10_RSA_TEMP_PATH = Application.StartupPath + Res.GetString(1038);
                for (int i = 0; i < nFilePath; ++i)
                {
                    // Four fresh GUID strings with a resource substring removed form this file's
                    // secret. Its characters are later copied into a 128-byte buffer, so its
                    // length has to fit there.
                    strGuidRandom = Guid.NewGuid().ToString().Replace(Res.GetString(122), "") +
                                    Guid.NewGuid().ToString().Replace(Res.GetString(122), "") +
                                    Guid.NewGuid().ToString().Replace(Res.GetString(122), "") +
                                    Guid.NewGuid().ToString().Replace(Res.GetString(122), "");
                    UpdateProgressBar(Res.GetString(970), 5);
                    ShowLog(Res.GetString(990));
                    String strEncryptSk = "";
                    // Narrows to Int16 and widens back, so a value outside -32768..32767 wraps
                    // (65537 becomes 1) before the mode branches below.
                    nIsFileList = (short)nIsFileList;

                    try
                    {
                        if (File.Exists(P10_RSA_TEMP_PATH))
                        {
                            File.Delete(P10_RSA_TEMP_PATH);
                        }
                    }
                    catch (Exception)
                    {
                        ShowLog(Res.GetString(1104));
                        return Res.GetString(1164);
                    }
                    // These calls take the application certificate, its context and serial number
                    // from inherited state; AppendCertInfoToFile produces the server encryption
                    // certificate that modes 1 to 3 need.
                    strAppCert = GetCertEncrypt();
                    String strServiceEncryptCert = AppendCertInfoToFile(strAppCert);
                    strAppCertContext = GetCertConext();
                    ShowLog(Res.GetString(1180) + strAppCertContext);
                    String strAppCertSubject = GetCertContent(strAppCertContext, AlvorioCAType.X509Struct.SERIALNUMBER);
                    strAppCertSN = GetCertSN();
                    // Only when IsNeedCheckGetCertSN is true: the serial number read from the
                    // certificate context must match GetCertSN, ignoring case and a removed
                    // resource substring.
                    if (IsNeedCheckGetCertSN() && strAppCertSubject.Replace(Res.GetString(1204), "").ToUpper() != strAppCertSN.Replace(Res.GetString(1204), "").ToUpper())
                    {
                        ShowLog(Res.GetString(1210) + strAppCertSubject + Res.GetString(1250) + strAppCertSN);
                        return Res.GetString(1296);
                    }

                    // For every mode except -1, the subjects of the certificate and its context
                    // must both be non-empty and equal.
                    if (nIsFileList != -1)
                    {
                        String szClientSubject = GetCertContent(strAppCert, AlvorioCAType.X509Struct.SUBJECT);
                        String szServerSubject = GetCertContent(strAppCertContext, AlvorioCAType.X509Struct.SUBJECT);
                        if (string.IsNullOrEmpty(szClientSubject))
                        {
                            ShowLog(Res.GetString(1312));
                            return Res.GetString(1372);
                        }
                        if (string.IsNullOrEmpty(szServerSubject))
                        {
                            ShowLog(Res.GetString(1388));
                            return Res.GetString(1448);
                        }
                        if (szClientSubject != szServerSubject)
                        {
                            ShowLog(Res.GetString(1464) + szClientSubject + Res.GetString(1532) + szServerSubject);
                            return Res.GetString(1570);
                        }
                    }
                    // Mode -1 wraps the random string with the application certificate file. Mode
                    // 0 leaves strEncryptSk empty. Mode 1 wraps it with the server certificate.
                    // Mode 2 wraps with the application certificate and then the server
                    // certificate, and mode 3 does the reverse. Any other value matches no branch
                    // and also leaves strEncryptSk empty.
                    if (nIsFileList == -1)
                    {
                        ShowLog(Res.GetString(1586));
                        strEncryptSk = GetEncryptSK(strGuidRandom, strAppCertFilePath);
                        if (string.IsNullOrEmpty(strEncryptSk))
                        {
                            ShowLog(Res.GetString(1612));
                            return Res.GetString(1638);
                        }
                    }
                    else if (nIsFileList == 0)
                    {
                        ShowLog(Res.GetString(4852));
                    }
                    else if (nIsFileList == 1)
                    {
                        ShowLog(Res.GetString(4722));
                        ShowLog(Res.GetString(1680) + strAppCert);
                        if (String.IsNullOrEmpty(strServiceEncryptCert))
                        {
                            ShowLog(Res.GetString(1714));
                            return Res.GetString(5326);
                        }
                        // The emptiness of this result is not tested; the round trip through
                        // GetDecryptSK must give back the exact random string.
                        strEncryptSk = GetEncryptSK(strGuidRandom, strServiceEncryptCert);
                        ShowLog(Res.GetString(1758));
                        var sk4_3 = GetDecryptSK(strEncryptSk);
                        if (sk4_3 != strGuidRandom)
                        {
                            ShowLog(Res.GetString(1800));
                            return Res.GetString(1846);
                        }
                    }
                    else if (nIsFileList == 2)
                    {
                        ShowLog(Res.GetString(1862));
                        // sk4_aPPKey keeps the inner layer so that peeling off the outer server
                        // layer can be compared against it.
                        String sk4_aPPKey = strEncryptSk = GetEncryptSK(strGuidRandom, strAppCertFilePath);
                        if (String.IsNullOrEmpty(strEncryptSk))
                        {
                            ShowLog(Res.GetString(1612));
                            return Res.GetString(1638);
                        }

                        ShowLog(Res.GetString(1680) + strAppCert);
                        if (String.IsNullOrEmpty(strServiceEncryptCert))
                        {
                            ShowLog(Res.GetString(1714));
                            return Res.GetString(1742);
                        }

                        // The outer layer is applied to the already wrapped value, not to the
                        // random string, so the check compares against the inner layer.
                        strEncryptSk = GetEncryptSK(strEncryptSk, strServiceEncryptCert);
                        String sk4_S1 = GetDecryptSK(strEncryptSk);
                        if (sk4_S1 != sk4_aPPKey)
                        {
                            ShowLog(Res.GetString(1800));
                            return Res.GetString(1846);
                        }
                    }
                    else if (nIsFileList == 3)
                    {
                        String sk4_s2 = "";
                        ShowLog(Res.GetString(1954));

                        ShowLog(Res.GetString(1680) + strAppCert);
                        if (String.IsNullOrEmpty(strServiceEncryptCert))
                        {
                            ShowLog(Res.GetString(1714));
                            return Res.GetString(1742);
                        }

                        // The server layer is checked by round trip before the application layer
                        // is added on top at the next step.
                        sk4_s2 = strEncryptSk = GetEncryptSK(strGuidRandom, strServiceEncryptCert);
                        String sk4_new_sk7 = GetDecryptSK(sk4_s2);
                        if (sk4_new_sk7 != strGuidRandom)
                        {
                            ShowLog(Res.GetString(4870));
                            return Res.GetString(1846);
                        }

                        strEncryptSk = GetEncryptSK(strEncryptSk, strAppCertFilePath);
                        if (string.IsNullOrEmpty(strEncryptSk))
                        {
                            ShowLog(Res.GetString(1612));
                            return Res.GetString(1638);
                        }
                    }

                    // The stored pair is indexed like sSplitStr; key derivation reads the random
                    // string, and the signature list reads the wrapped form.
                    strEncryptSkList[i] = strEncryptSk;
                    strUserCertList[i] = strGuidRandom;
                }
                UpdateProgressBar(Res.GetString(2132), 10);
                strData = String.Format(Res.GetString(2166));
                ShowLog(strData);
                // An existing output file is replaced. When it cannot be deleted, the exception
                // details are logged and no new file is created.
                if (File.Exists(strTBFilePath))
                {
                    ShowLog(Res.GetString(2194));

                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (Exception ex)
                    {
                        ShowLog(Res.GetString(2220));
                        ShowLog(Res.GetString(2232) + ex.Message + Res.GetString(2252) + ex.StackTrace);
                        return Res.GetString(2260);
                    }
                }

                // From here on the output stream is open; the key-derivation failure path closes
                // it before returning.
                FileStream streamTBDataFile = System.IO.File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);
                ShowLog(Res.GetString(2288));

                WriteUtf8(streamTBDataFile, Res.GetString(2304));
                WriteUtf8(streamTBDataFile, Res.GetString(2388));

                // WriteXmlSection writes a named section whose tag name comes from resource text;
                // the order of these calls fixes the section order in the file.
                WriteXmlSection(streamTBDataFile, Res.GetString(2520), strReferenceNumber);
                WriteXmlSection(streamTBDataFile, Res.GetString(2550), strSignPersonName);
                ShowLog(Res.GetString(2574));

                WriteXmlSection(streamTBDataFile, Res.GetString(2610), GetCertSN());
                strData = String.Format(Res.GetString(2642));
                ShowLog(strData);
                WriteUtf8(streamTBDataFile, Res.GetString(2696));
                IntPtr phKey = IntPtr.Zero;

                ShowLog(Res.GetString(2726));
                // The && chain stops at the first success, trying the primary provider with no
                // flag, then new keyset, machine keyset and silent. If all four fail, the fallback
                // provider is tried once and its result is not checked. If phKey stays zero, the
                // CryptDeriveKey failure below ends the call.
                if (!CryptAcquireContextW(ref phKey, null, null, PrimaryProviderType, 0u) && !CryptAcquireContextW(ref phKey, null, null, PrimaryProviderType, AcquireFlagNewKeyset) && !CryptAcquireContextW(ref phKey, null, null, PrimaryProviderType, AcquireFlagMachineKeyset) && !CryptAcquireContextW(ref phKey, null, null, PrimaryProviderType, AcquireFlagSilent))
                {
                    CryptAcquireContextW(ref phKey, null, null, FallbackProviderType, AcquireFlagSilent);
                }
                ShowLog(Res.GetString(2750));
                var hHashKey = IntPtr.Zero;
                var payBack = IntPtr.Zero;
                // One derived key handle per file; payBack is overwritten each pass and ends up
                // holding the last handle.
                IntPtr[] pPKBK = new IntPtr[nFilePath];
                for (int i = 0; i < nFilePath; ++i)
                {
                    // Each file gets a fresh hash object. It hashes the random string in a
                    // 128-byte zero-padded buffer and derives a KeyAlgorithmId key. The hash is
                    // destroyed whether or not derivation worked.
                    CryptCreateHash(phKey, HashAlgorithmId, 0u, 0u, ref hHashKey);

                    // Each character keeps only its low byte. A random string longer than 128
                    // characters would throw IndexOutOfRangeException, and a shorter one leaves
                    // trailing zeros that are still hashed.
                    byte[] random = new byte[128];
                    for (Int32 j = 0; j < strUserCertList[i].Length; ++j)
                    {
                        random[j] = (byte)strUserCertList[i][j];
                    }
                    CryptHashData(hHashKey, random, (uint)random.Length, 0u);
                    bool keyDerived = CryptDeriveKey(phKey, KeyAlgorithmId, hHashKey, 0u, ref payBack);

                    CryptDestroyHash(hHashKey);
                    if (!keyDerived)
                    {
                        if (phKey != IntPtr.Zero)
                        {
                            CryptReleaseContext(phKey, 0u);
                        }
                        streamTBDataFile.Close();
                        return Res.GetString(4504);
                    }
                    pPKBK[i] = payBack;
                }
                // A side file gets the same Base64 output as the main file. Its SHA1 hash is used
                // in every signature value and in its own section, and it is deleted only after
                // that hash is taken.
                String streamSignDataFileName = strTBFilePath + Res.GetString(2276);
                FileStream streamSignDataFile = System.IO.File.Open(streamSignDataFileName, FileMode.Create, FileAccess.Write);

                //签名数据文件
                for (int i = 0; i < nFilePath; ++i)
                {
                    // Between files the separator goes into both streams, so each file's encrypted
                    // block is delimited the same way in the output and in the side file.
                    if (i > 0)
                    {
                        var nLength = System.Text.Encoding.UTF8.GetBytes(ContainerName);
                        streamSignDataFile.Write(nLength, 0, nLength.Length);
                        WriteUtf8(streamTBDataFile, ContainerName);
                    }
                    // Reads take 768 bytes into a 777-byte buffer, leaving 9 spare bytes for
                    // growth that CryptEncrypt may add when padding the final chunk. The Base64 of
                    // 777 bytes is 259×4 = 1036 characters, which fits the 1200-byte buffer.
                    int nLocalDataLen = 777;//源数据文件块
                    byte[] bBuffer = new byte[nLocalDataLen];
                    byte[] bSignBuffer = new byte[1200];

                    Int32 nUserFileDataLen = 0;
                    Int32 lToatalLen = 0;
                    // Compared with the running total to decide which chunk is final. An empty
                    // file reads 0 at once and breaks, so nothing is encrypted or written for it.
                    Int64 lFileLen = new FileInfo(sSplitStr[i]).Length;
                    UpdateProgressBar(Res.GetString(2774), 20);
                    FileStream streamUserFile = System.IO.File.Open(sSplitStr[i], FileMode.Open, FileAccess.Read, FileShare.Read);
                    Int32 lNo = 0;
                    do
                    {
                        nUserFileDataLen = streamUserFile.Read(bBuffer, 0, 768);
                        if (nUserFileDataLen == 0)
                        {
                            break;
                        }
                        lToatalLen += nUserFileDataLen;
                        // For a 2000-byte file the chunks are 768 (total 768), 768 (1536) and 464
                        // (2000); only the last is encrypted with the final flag set.
                        if (lToatalLen < lFileLen)
                        {
                            CryptEncrypt(pPKBK[i], IntPtr.Zero, false, 0, bBuffer, ref nUserFileDataLen, nLocalDataLen);
                        }
                        else
                        {
                            CryptEncrypt(pPKBK[i], IntPtr.Zero, true, 0, bBuffer, ref nUserFileDataLen, nLocalDataLen);
                        }

                        // The encrypted length in nUserFileDataLen is replaced by the encoded
                        // length, which is what both writes use.
                        nUserFileDataLen = ComFunction.Base64Enc(bBuffer, bSignBuffer, nUserFileDataLen);
                        streamTBDataFile.Write(bSignBuffer, 0, nUserFileDataLen);
                        streamSignDataFile.Write(bSignBuffer, 0, nUserFileDataLen);
                        // Maps file progress onto 20..90, so half of a file reports 55. The bar is
                        // updated on the first chunk and every 50th after it.
                        decimal l = (decimal)lToatalLen * 70.0m / (decimal)lFileLen + 20m;
                        if (lNo % 50 == 0)
                            UpdateProgressBar(Res.GetString(2810) + l.ToString().Split('.')[0] + Res.GetString(2848), l);
                        lNo++;
                    } while (lToatalLen < lFileLen);

                    streamUserFile.Close();
                }
                streamSignDataFile.Close();

                // Releases the key handle held in payBack and then the provider context, once all
                // files are encrypted.
                if (payBack != IntPtr.Zero)
                {
                    CryptDestroyKey(payBack);
                }
                if (phKey != IntPtr.Zero)
                {
                    CryptReleaseContext(phKey, 0u);
                }

                WriteUtf8(streamTBDataFile, Res.GetString(2854));

                UpdateProgressBar(Res.GetString(2890), 90);
                strData = String.Format(Res.GetString(2934));
                ShowLog(strData);

                UpdateProgressBar(Res.GetString(3004), 92);

                //原始文件
                WriteUtf8(streamTBDataFile, Res.GetString(4922));
                // SignFileSha1 produces one entry per file. The entries are joined with the
                // separator into OriginalHeadString, which is hashed next, reused in the encrypted
                // summary, and passed per file to FileVerify at the end.
                String[] pFilenameList = new String[nFilePath];
                String OriginalHeadString = "";
                for (int i = 0; i < nFilePath; ++i)
                {
                    if (i > 0)
                    {
                        OriginalHeadString += ContainerName;
                        WriteUtf8(streamTBDataFile, ContainerName);
                    }
                    pFilenameList[i] = SignFileSha1(sSplitStr[i].ToString(), nSignBlock);
                    ShowLog(sSplitStr[i].ToString());
                    OriginalHeadString += pFilenameList[i];
                    WriteUtf8(streamTBDataFile, pFilenameList[i]);
                }
                WriteUtf8(streamTBDataFile, Res.GetString(4968));

                //原始数据头部哈希
                string strInHashValue = ComFunction.HashString(OriginalHeadString);
                // The hash of the joined entries is stored so the header list can be checked
                // against it.
                WriteXmlSection(streamTBDataFile, Res.GetString(3114), strInHashValue);

                // Writes the stripped certificate file text, the certificate and its context as
                // separate sections.
                WriteXmlSection(streamTBDataFile, Res.GetString(3166), strAppCertFileText);
                WriteXmlSection(streamTBDataFile, Res.GetString(3208), strAppCert);
                WriteXmlSection(streamTBDataFile, Res.GetString(3250), strAppCertContext);

                //签名项内容
                String strSignList = "";
                // Each entry is the wrapped key, a resource separator, and a value made by
                // GetEncryptSK with the private key file. That value covers the file's SHA1, the
                // side file's SHA1 and the plain random string. In mode 0 the wrapped key is
                // empty, so each entry starts with the separator.
                for (int i = 0; i < nFilePath; ++i)
                {
                    if (i > 0)
                    {
                        strSignList += ContainerName;
                    }
                    // The side file's hash covers the encrypted output of all files together, so
                    // every entry includes the same middle part.
                    String strSignValue = GetEncryptSK(
                        ComFunction.HashString(File.ReadAllBytes(sSplitStr[i]), AlvorioCAType.EpCreateTBFileHashMode.SHA1) + Res.GetString(4746) +
                        ComFunction.HashFile(streamSignDataFileName, AlvorioCAType.EpCreateTBFileHashMode.SHA1) + Res.GetString(4746) +
                        strUserCertList[i], strAPPPrivatekeyFilePath);
                    strSignList = strSignList + strEncryptSkList[i] + Res.GetString(4746) + strSignValue;
                }
                WriteXmlSection(streamTBDataFile, Res.GetString(3278), strSignList);
                // Stored in its own section so the signature list can be checked as a whole.
                String strSignHashValue = ComFunction.HashString(strSignList);

                WriteXmlSection(streamTBDataFile, Res.GetString(3312), strSignHashValue);
                WriteXmlSection(streamTBDataFile, Res.GetString(3356), strIDCard);
                WriteXmlSection(streamTBDataFile, Res.GetString(3380), strNoneID);

                //用户信息
                String strUser = GetCertUnitName();
                // The unit name is written here and also included in the encrypted summary further
                // down.
                WriteXmlSection(streamTBDataFile, Res.GetString(3408), strUser);
                String strTemp;
                // This one timestamp prefixes the three derived hashes below (machine key, mobile
                // number, and server certificate plus base time), tying each to the time written
                // in the file.
                DateTime dt = DateTime.Now;
                strTemp = dt.ToString(Res.GetString(3428));
                WriteXmlSection(streamTBDataFile, Res.GetString(3470), strTemp);
                //计算本机环境特征码
                String strMachineKey = GetCurrentMachineKey();
                WriteXmlSection(streamTBDataFile, Res.GetString(3494), strMachineKey);
                // The machine key is written plain first, then hashed with the timestamp prefix
                // and written again under another section.
                strMachineKey = strTemp + strMachineKey;
                strMachineKey = ComFunction.HashString(strMachineKey);
                WriteXmlSection(streamTBDataFile, Res.GetString(3518), strMachineKey);
                WriteXmlSection(streamTBDataFile, Res.GetString(3550), strMobile);
                strMachineKey = strTemp + strMobile;
                strMachineKey = ComFunction.HashString(strMachineKey);
                WriteXmlSection(streamTBDataFile, Res.GetString(3568), strMachineKey);

                //源文件
                String strFileHashList = "";
                // Holds one hash of each random string. With strFileHashList it is joined per file
                // by the separator, placed only between entries, and the two lists are joined by a
                // resource separator.
                String strTemp2 = "";
                for (int i = 0; i < nFilePath; ++i)
                {
                    ShowLog(Res.GetString(936));
                    byte[] sFileBuffer = File.ReadAllBytes(sSplitStr[i]);
                    strFileHashList += ComFunction.HashString(sFileBuffer, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    ShowLog(Res.GetString(912));
                    strTemp2 += ComFunction.HashStringNew(strUserCertList[i]);
                    if (i + 1 < nFilePath)
                    {
                        strFileHashList += ContainerName;
                        strTemp2 += ContainerName;
                    }
                }
                String strHashSummary = strTemp2 + Res.GetString(3594) + strFileHashList;
                WriteXmlSection(streamTBDataFile, Res.GetString(3604), strHashSummary);

                UpdateProgressBar(Res.GetString(3622), 94);
                //签名数据
                String strSignDataHashValue = ComFunction.HashFile(streamSignDataFileName, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                // The side file's hash has to be taken before this deletion; it is not needed
                // after this point.
                if (File.Exists(streamSignDataFileName))
                {
                    File.Delete(streamSignDataFileName);
                }
                WriteXmlSection(streamTBDataFile, Res.GetString(3672), strSignDataHashValue);
                WriteXmlSection(streamTBDataFile, Res.GetString(3686), Res.GetString(3706));
                // Joins the side file's hash, header list, ID fields and unit name with resource
                // separators and encrypts them with EncryptStr, using a first argument from
                // resource text.
                var allStrUserFileForEncode = strSignDataHashValue + Res.GetString(3714) + OriginalHeadString + Res.GetString(3714) + strIDCard + Res.GetString(3714) + strNoneID + Res.GetString(3714) + strUser + Res.GetString(3720);
                var sRetEncStr = EncryptStr(Res.GetString(3754), allStrUserFileForEncode);
                WriteXmlSection(streamTBDataFile, Res.GetString(3786), sRetEncStr);
                WriteXmlSection(streamTBDataFile, Res.GetString(3804), strServiceCert);
                WriteXmlSection(streamTBDataFile, Res.GetString(3824), strBaseTime);
                // Binds the server certificate and base time to the same timestamp used for the
                // earlier derived hashes.
                strMachineKey = strTemp + strServiceCert + strBaseTime;
                strMachineKey = ComFunction.HashString(strMachineKey);
                WriteXmlSection(streamTBDataFile, Res.GetString(3850), strMachineKey);
                // The closing text is written and the stream flushed and closed before
                // DecryptFileEx reopens the output below.
                WriteUtf8(streamTBDataFile, Res.GetString(3884));
                streamTBDataFile.Flush();
                streamTBDataFile.Close();
                ShowLog(Res.GetString(3906));
                UpdateProgressBar(Res.GetString(3942), 95);
                strData = String.Format(Res.GetString(3986));
                ShowLog(strData);

                // Only for modes 2 and 3: when the temporary file exists, its text must equal the
                // certificate; when it is missing, that is only logged and the call continues.
                if (nIsFileList == 2 || nIsFileList == 3)
                {
                    try
                    {
                        ShowLog(Res.GetString(4016) + P10_RSA_TEMP_PATH);
                        if (File.Exists(P10_RSA_TEMP_PATH))
                        {
                            ShowLog(Res.GetString(4030));
                            var strTemp1 = File.ReadAllText(P10_RSA_TEMP_PATH);
                            if (strAppCert != strTemp1)
                            {
                                ShowLog(Res.GetString(4056));
                                ShowLog(Res.GetString(4094) + strTemp1);
                                ShowLog(Res.GetString(4122) + strAppCert);
                                return Res.GetString(4154);
                            }
                        }
                        else
                        {
                            ShowLog(Res.GetString(4170));
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog(Res.GetString(4198));
                        ShowLog(Res.GetString(4208) + ex.Message + Res.GetString(2252) + ex.StackTrace);
                        return Res.GetString(4268);
                    }
                }
                UpdateProgressBar(Res.GetString(4284), 100);
                ShowLog(Res.GetString(4338));
                // Temporary paths are the output path plus index plus a resource suffix; for
                // "out.x" the first is "out.x0" followed by the suffix. The random strings are
                // joined in the same order so DecryptFileEx can pair each file with its secret.
                String[] fileCList = new String[nFilePath];
                String fileCIntegral = "";
                String fileCSignList = "";
                for (int n = 0; n < nFilePath; ++n)
                {
                    var strTempFilePath = strTBFilePath + n + Res.GetString(4358);
                    fileCList[n] = strTempFilePath;
                    fileCIntegral += strTempFilePath;
                    fileCSignList += strUserCertList[n];
                    if (n != nFilePath - 1)
                    {
                        fileCIntegral += ContainerName;
                        fileCSignList += ContainerName;
                    }
                }
                ShowLog(Res.GetString(5102) + strTBFilePath + Res.GetString(5136) + fileCIntegral + Res.GetString(5170) + nFilePath);
                // DecryptFileEx must succeed before any file is verified. Each decrypted copy is
                // checked by FileVerify against its SignFileSha1 entry. Copies that pass are
                // deleted and failing ones are kept, and success needs every file to pass.
                if (DecryptFileEx(strTBFilePath, fileCIntegral, fileCSignList, nFilePath, null))
                {
                    ShowLog(Res.GetString(4370));
                    String verifyResult = "";
                    bool allVerified = true;
                    for (int i = 0; i < nFilePath; ++i)
                    {
                        verifyResult = FileVerify(fileCList[i], strAppCertContext, pFilenameList[i].ToString(), nSignBlock, null, 0, 1);
                        if (verifyResult == Res.GetString(4400))
                        {
                            File.Delete(fileCList[i]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }
                    if (allVerified && verifyResult == Res.GetString(4400))
                    {
                        strData = String.Format(Res.GetString(5222));
                        ShowLog(strData);
                        return Res.GetString(4400);
                    }
                }
                // A failed decryption or verification falls through to the generic failure result
                // below.
                ShowLog(Res.GetString(2232));
            }
            catch (Exception ex)
            {
                // Any exception, including the index errors described above, is logged with its
                // stack trace and ends in the same failure result.
                ShowLog(Res.GetString(4448) + ex.StackTrace + Res.GetString(2252) + ex.ToString());
            }

            // The single failure result shared by the fall-through path, the exception path and
            // the key-derivation failure.
            return Res.GetString(4504);
        }
    }
}
