/*
 * Encrypts several source files into one output file at tbFilePath, then decrypts and checks that
 * file before reporting success. CreateLastTBFileZJS checks its arguments and splits jsonData into
 * source paths on m_strSpliteFlag. For each source it makes a random key string and a wrapped form
 * of it, with the wrapping chosen by gsIsCreateTXT. It then derives one CryptoAPI session key per
 * source, encrypts each source block by block and writes the Base64 text to both the output and a
 * temporary side file, then appends certificate, hash and applicant sections. Finally it runs
 * DecryptFileEx and FileVerify on each source; failures return a looked-up result string instead
 * of throwing.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using NorvoBex;
using System.Windows.Forms;

namespace CaContracts
{
    abstract partial class TbFileBuilder : CABase
    {
        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so the stack trace logged by the
        /// outer catch names it directly. gsIsCreateTXT picks how each random key is wrapped (-1 to
        /// 3), and gssignType must be 0 or 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        override public String CreateLastTBFileZJS(String jsonData, int tbFileNumber, String tbFilePath, String signIntegrityFileName, string imagesPath, int gsIsCreateTXT, short gssignType,String officeName,String officeId, String applyerName,String applyerIdType,String applyerIdNo,String applyerTel, String signPassword)
        {
            // Any exception in the body, including index or I/O errors, falls through to the catch
            // below, which logs it and returns the same generic failure string as the final
            // return.
            try
            {
                // 校验参数:待处理的jsonData
                ShowLog(StringTable.StringTable.GetString2(83208));
                ShowLog(StringTable.StringTable.GetString2(83288));
                // A null or empty source list or output path is rejected before any file is
                // touched.
                if (String.IsNullOrEmpty(jsonData) || String.IsNullOrEmpty(tbFilePath))
                {
                    return StringTable.StringTable.GetString2(83330);
                }
                ShowLog(StringTable.StringTable.GetString2(83346));
                // Only 0 and 1 pass. The value is later passed unchanged to SignFileWithSha1 and
                // FileVerify.
                if (gssignType < 0 || gssignType > 1)
                {
                    return StringTable.StringTable.GetString2(83380);
                }
                // signIntegrityFileName must be an existing file, because it is read into remark
                // here and is also the wrapping input for modes -1, 2 and 3.
                if (!System.IO.File.Exists(signIntegrityFileName))
                {
                    ShowLog(StringTable.StringTable.GetString2(83396));
                    return StringTable.StringTable.GetString2(83432);
                }
                // imagesPath is tested as a file rather than a directory. It is later passed to
                // GetEncryptSK as the wrapping input for each hashCodeArr entry.
                if (!System.IO.File.Exists(imagesPath))
                {
                    ShowLog(StringTable.StringTable.GetString2(87808));
                    return StringTable.StringTable.GetString2(87084);
                }
                // remark is the certificate text with four looked-up substrings removed. It is
                // written to the output as its own section later on.
                string remark = System.IO.File.ReadAllText(signIntegrityFileName).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), "");
                // For any mode other than 0 and 1 (so -1, 2, 3, and any out-of-range value), the
                // stripped text must pass IsCertificateUsable.
                if (gsIsCreateTXT != 0 && gsIsCreateTXT != 1)
                {
                    if (!IsCertificateUsable(remark))
                    {
                        return StringTable.StringTable.GetString2(83448);
                    }
                }
                // Repeats the same read-and-strip of the certificate file and the same usability
                // check, but returns a different failure string.
                string sss = System.IO.File.ReadAllText(signIntegrityFileName).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), "");
                if (gsIsCreateTXT != 0 && gsIsCreateTXT != 1)
                {
                    if (!IsCertificateUsable(sss))
                    {
                        return StringTable.StringTable.GetString2(87102);
                    }
                }

                // Both are reassigned on every pass of the key loop. The last pass's values are
                // the ones written to the output, compared with the startup-folder file and handed
                // to FileVerify.
                String certEncrypt = "";
                String certContext = "";

                // 分割原文件路径。
                String[] tbFilePathArray = new String[tbFileNumber];
                // Splitting example with flag F and tbFileNumber 3: for "AFBFC", pass 0 takes "A"
                // and leaves "BFC", pass 1 takes "B" and leaves "C", and pass 2 finds no flag and
                // takes "C". With fewer segments than tbFileNumber, the last segment fills the
                // remaining slots. A flag at position 0 is not treated as a separator.
                String strOldTBFilePath = jsonData;
                for (int i = 0; i < tbFileNumber; i++)
                {
                    // When tbFileNumber is 0, the array is empty and the log line below reads
                    // index 0, which throws and ends in the generic failure return.
                    int posOldSplitFlag = strOldTBFilePath.IndexOf(m_strSpliteFlag);
                    if (posOldSplitFlag > 0)
                    {
                        String strValue = strOldTBFilePath.Substring(0, posOldSplitFlag);
                        tbFilePathArray[i] = strValue;
                        strOldTBFilePath = strOldTBFilePath.Substring(posOldSplitFlag + m_strSpliteFlag.Length);
                    }
                    else
                    {
                        tbFilePathArray[i] = strOldTBFilePath;
                    }
                }
                // Index 1 is read only when a second file exists.
                ShowLog(StringTable.StringTable.GetString2(87326) + tbFilePathArray[0] + StringTable.StringTable.GetString2(87354) + (tbFileNumber > 1 ? tbFilePathArray[1] : ""));


                // The two arrays run in parallel by source index. arrLocalFilesHash[i] receives
                // the plain random key string, and arrEncodedSymmKeys[i] receives its wrapped
                // form.
                String[] arrLocalFilesHash = new String[tbFileNumber];
                String[] arrEncodedSymmKeys = new String[tbFileNumber];

                String eKeyInfo = "";
                ShowLog(StringTable.StringTable.GetString2(83464));
                // strPFX lies under the application startup folder. It is deleted before each key
                // pass, and in modes 2 and 3 it is read back after the output is written.
                String strPFX = System.Windows.Forms.Application.StartupPath + StringTable.StringTable.GetString2(83610);
                for (int i = 0; i < tbFileNumber; i++)
                {
                    // Joins four fresh GUID strings, each with a looked-up substring removed. The
                    // result is copied one char per byte into a 128-byte buffer further down, so
                    // it must not exceed 128 characters.
                    eKeyInfo = Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "");
                    UpdateProgressBar(StringTable.StringTable.GetString2(83542), 5);

                    ShowLog(StringTable.StringTable.GetString2(83562));
                    String localFileHash = "";

                    try
                    {
                        // If the stale startup-folder file cannot be deleted, the method stops
                        // before any key or output is produced.
                        if (File.Exists(strPFX))
                        {
                            File.Delete(strPFX);
                        }
                    }
                    catch (Exception)
                    {
                        ShowLog(StringTable.StringTable.GetString2(83676));
                        return StringTable.StringTable.GetString2(83736);
                    }

                    // 加密证书公钥
                    certEncrypt = GetCertEncrypt();
                    // 证书base64对象
                    String ep0 = GetManfile0(certEncrypt);
                    // 获取当前证书证书信息
                    certContext = GetCertConext();
                    ShowLog(StringTable.StringTable.GetString2(83752) + certContext);
                    // The serial number compare ignores case and a looked-up substring, and runs
                    // only when IsNeedCheckGetCertSN returns true.
                    String certContextSN = GetCertContent(certContext, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
                    String sn = GetCertSN();
                    if (IsNeedCheckGetCertSN() && certContextSN.Replace(StringTable.StringTable.GetString2(80896), "").ToUpper() != sn.Replace(StringTable.StringTable.GetString2(80896), "").ToUpper())
                    {
                        ShowLog(StringTable.StringTable.GetString2(83776) + certContextSN + StringTable.StringTable.GetString2(83816) + sn);
                        return StringTable.StringTable.GetString2(83862);
                    }
                    // In every mode except -1, the encryption certificate and the current
                    // certificate context must both have a non-empty subject, and the two subjects
                    // must match exactly.
                    if (gsIsCreateTXT != -1)
                    {
                        String sub1 = GetCertContent(certEncrypt, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                        String sub2 = GetCertContent(certContext, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                        if (String.IsNullOrEmpty(sub1))
                        {
                            ShowLog(StringTable.StringTable.GetString2(83878));
                            return StringTable.StringTable.GetString2(83938);
                        }
                        if (String.IsNullOrEmpty(sub2))
                        {
                            ShowLog(StringTable.StringTable.GetString2(83954));
                            return StringTable.StringTable.GetString2(84014);
                        }
                        if (sub1 != sub2)
                        {
                            ShowLog(StringTable.StringTable.GetString2(84030) + sub1 + StringTable.StringTable.GetString2(84098) + sub2);
                            return StringTable.StringTable.GetString2(84136);
                        }
                    }


                    // Mode -1 wraps the key with signIntegrityFileName alone. An empty result
                    // aborts.
                    if (gsIsCreateTXT == -1)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84152));
                        localFileHash = GetEncryptSK(eKeyInfo, signIntegrityFileName);
                        if (String.IsNullOrEmpty(localFileHash))
                        {
                            ShowLog(StringTable.StringTable.GetString2(84178));
                            return StringTable.StringTable.GetString2(84204);
                        }
                    }
                    else if (gsIsCreateTXT == 0)
                    {
                        // Mode 0 does no wrapping, so the wrapped key stored for this source stays
                        // an empty string.
                        ShowLog(StringTable.StringTable.GetString2(87372));
                    }
                    else if (gsIsCreateTXT == 1)
                    {
                        // Mode 1 wraps the key with the base64 certificate ep0. It then decrypts
                        // the result and requires it to match the original key before going on.
                        ShowLog(StringTable.StringTable.GetString2(87262));
                        ShowLog(StringTable.StringTable.GetString2(84246) + certEncrypt);
                        if (String.IsNullOrEmpty(ep0))
                        {
                            ShowLog(StringTable.StringTable.GetString2(84280));
                            return StringTable.StringTable.GetString2(87846);
                        }
                        else
                        {
                            localFileHash = GetEncryptSK(eKeyInfo, ep0);
                        }
                        ShowLog(StringTable.StringTable.GetString2(84324));
                        if (GetDecryptSK(localFileHash) != eKeyInfo)
                        {
                            ShowLog(StringTable.StringTable.GetString2(84366));
                            return StringTable.StringTable.GetString2(84412);
                        }
                    }
                    else if (gsIsCreateTXT == 2)
                    {
                        // Mode 2 adds two layers. The first layer uses signIntegrityFileName and
                        // is kept in keyInfo; the second layer wraps that result with ep0.
                        ShowLog(StringTable.StringTable.GetString2(84428));
                        String keyInfo = localFileHash = GetEncryptSK(eKeyInfo, signIntegrityFileName);
                        if (String.IsNullOrEmpty(localFileHash))
                        {
                            ShowLog(StringTable.StringTable.GetString2(84178));
                            return StringTable.StringTable.GetString2(84204);
                        }
                        ShowLog(StringTable.StringTable.GetString2(84246) + certEncrypt);
                        if (String.IsNullOrEmpty(ep0))
                        {
                            ShowLog(StringTable.StringTable.GetString2(84280));
                            return StringTable.StringTable.GetString2(84308);
                        }
                        else
                        {
                            localFileHash = GetEncryptSK(localFileHash, ep0);
                        }
                        // The round trip is checked against keyInfo, the first-layer value. So a
                        // match means decrypting the ep0 layer gives back the inner layer, not the
                        // raw key.
                        if (GetDecryptSK(localFileHash) != keyInfo)
                        {
                            ShowLog(StringTable.StringTable.GetString2(84366));
                            return StringTable.StringTable.GetString2(84412);
                        }

                    }
                    else if (gsIsCreateTXT == 3)
                    {
                        String keyInfo = "";
                        // Mode 3 applies the same two layers in reverse order. ep0 is the inner
                        // layer and is checked against the raw key; signIntegrityFileName is the
                        // outer layer.
                        ShowLog(StringTable.StringTable.GetString2(84520));
                        ShowLog(StringTable.StringTable.GetString2(84246) + certEncrypt);
                        if (String.IsNullOrEmpty(ep0))
                        {
                            ShowLog(StringTable.StringTable.GetString2(84280));
                            return StringTable.StringTable.GetString2(84308);
                        }
                        else
                        {
                            keyInfo = localFileHash = GetEncryptSK(eKeyInfo, ep0);
                        }
                        if (GetDecryptSK(keyInfo) != eKeyInfo)
                        {
                            ShowLog(StringTable.StringTable.GetString2(87390));
                            return StringTable.StringTable.GetString2(84412);
                        }
                        else
                        {
                            // The outer layer wraps the ep0 result, so the stored value needs the
                            // signIntegrityFileName layer removed first.
                            localFileHash = GetEncryptSK(localFileHash, signIntegrityFileName);
                            if (String.IsNullOrEmpty(localFileHash))
                            {
                                ShowLog(StringTable.StringTable.GetString2(84178));
                                return StringTable.StringTable.GetString2(84204);
                            }
                        }
                    }


                    // Modes above 3 pass the earlier checks but match no branch, so they also
                    // store an empty wrapped key here.
                    arrEncodedSymmKeys[i] = localFileHash;
                    arrLocalFilesHash[i] = eKeyInfo;


                }

                UpdateProgressBar(StringTable.StringTable.GetString2(84698), 10);
                String digestInfo = string.Format(StringTable.StringTable.GetString2(84732));
                ShowLog(digestInfo);
                FileStream fsTB;
                // An existing output file is deleted first. If that fails, the method returns
                // before anything is written.
                if (File.Exists(tbFilePath))
                {
                    ShowLog(StringTable.StringTable.GetString2(84760));
                    try
                    {
                        File.Delete(tbFilePath);
                    }
                    catch (Exception ex)
                    {
                        ShowLog(StringTable.StringTable.GetString2(84786));
                        ShowLog(StringTable.StringTable.GetString2(84798) + ex.Message + StringTable.StringTable.GetString2(77326) + ex.StackTrace);
                        return StringTable.StringTable.GetString2(84818);
                    }
                }
                // FileMode.Create starts the output empty. Everything after this point appends in
                // a fixed section order that the later decryption step reads back.
                fsTB = File.Open(tbFilePath, FileMode.Create, FileAccess.Write);
                ShowLog(StringTable.StringTable.GetString2(84846));
                // 1.写入文件头标记
                WriteUtf8Text(fsTB, StringTable.StringTable.GetString2(84862));
                WriteUtf8Text(fsTB, StringTable.StringTable.GetString2(84946));
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85078), officeName); // 签署单位名称
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85108), officeId);//签署单位证件号

                ShowLog(StringTable.StringTable.GetString2(85132));
                // Writes the serial number from GetCertSN, the same value compared with the
                // certificate context above.
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85168), GetCertSN());
                digestInfo = string.Format(StringTable.StringTable.GetString2(85200));
                ShowLog(digestInfo);
                WriteUtf8Text(fsTB, StringTable.StringTable.GetString2(85254));
                // pEInfo1 holds the CryptoAPI provider handle. Every session key below is derived
                // from it, and it is released after encryption.
                IntPtr pEInfo1 = IntPtr.Zero;
                ShowLog(StringTable.StringTable.GetString2(85284));
                // Tries several provider flag combinations in turn and keeps the first that
                // succeeds. The outcome is checked through the derived keys below.
                if (CryptAcquireContextW(ref pEInfo1, null, null, AcquireFlagsPrimary, 0u) == false)
                {
                    if (CryptAcquireContextW(ref pEInfo1, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne) == false)
                    {
                        if (CryptAcquireContextW(ref pEInfo1, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo) == false)
                        {
                            if (CryptAcquireContextW(ref pEInfo1, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree) == false)
                            {
                                // The last attempt changes the provider type to
                                // FallbackProviderType and keeps the third fallback flags.
                                CryptAcquireContextW(ref pEInfo1, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
                            }
                        }
                    }
                }
                ShowLog(StringTable.StringTable.GetString2(85308));
                IntPtr pStoreandsend = IntPtr.Zero;
                IntPtr pBaseEncodedEInfo = IntPtr.Zero;
                // One derived key handle is kept per source, so each source is encrypted under its
                // own key.
                IntPtr[] arrBaseEncedEInfo = new IntPtr[tbFileNumber];
                for (int i = 0; i < tbFileNumber; i++)
                {

                    // The hash input is always the full 128-byte buffer. It holds the low byte of
                    // each key character followed by zeros, so a 32-character key gives 32 key
                    // bytes and 96 zero bytes. The padding is part of the key input.
                    CryptCreateHash(pEInfo1, HashAlgorithmId, 0u, 0u, ref pStoreandsend);
                    byte[] uniBuf = new byte[128];
                    for (int j = 0; j < arrLocalFilesHash[i].Length; j++)
                    {
                        uniBuf[j] = (byte)arrLocalFilesHash[i][j];
                    }
                    CryptHashData(pStoreandsend, uniBuf, (UInt32)uniBuf.Length, 0u);
                    // The hash object is destroyed whether or not derivation worked. A failed
                    // derivation releases the context, closes the partly written output and
                    // returns the failure string.
                    bool keyDerived = CryptDeriveKey(pEInfo1, KeyAlgorithmId, pStoreandsend, 0u, ref pBaseEncodedEInfo);
                    CryptDestroyHash(pStoreandsend);
                    if (!keyDerived)
                    {
                        if (pEInfo1 != IntPtr.Zero)
                        {
                            CryptReleaseContext(pEInfo1, 0u);
                        }
                        fsTB.Close();
                        return StringTable.StringTable.GetString2(69826);
                    }
                    // pBaseEncodedEInfo is overwritten on each pass, so after the loop it holds
                    // the handle from the last derivation.
                    arrBaseEncedEInfo[i] = pBaseEncodedEInfo;
                }
                // The temporary side file gets the same Base64 stream as the output. Its SHA-1 is
                // used in hashCodeArr and written as a section before the file is deleted.
                string tbFilePathTemp = tbFilePath + StringTable.StringTable.GetString2(84834);
                FileStream fsTemp = File.Open(tbFilePathTemp, FileMode.Create, FileAccess.Write);
                // 各个文件循环
                for (int nLoopNum = 0; nLoopNum < tbFileNumber; nLoopNum++)
                {
                    // The separator goes before every source except the first, in both the output
                    // and the side file, so the two streams stay byte-for-byte parallel.
                    if (nLoopNum != 0)
                    {
                        // 写入文件切割第N个的时候，才witre，首个不write
                        byte[] encodedContent = Encoding.UTF8.GetBytes(m_strSpliteFlag);
                        fsTemp.Write(encodedContent, 0, encodedContent.Length);
                        WriteUtf8Text(fsTB, m_strSpliteFlag);
                    }
                    // Each read takes 768 bytes into a 777-byte buffer. The buffer length passed
                    // to CryptEncrypt leaves 9 spare bytes for padding on the final block. Base64
                    // of 777 bytes is 1036 characters, which fits in encodedBlock.
                    int nReadLenUnit = 777;
                    byte[] oneBlock = new byte[nReadLenUnit];
                    byte[] encodedBlock = new byte[1200];
                    int nReadLen = 0;
                    int nReaded = 0;
                    long nTotalLen = new FileInfo(tbFilePathArray[nLoopNum]).Length;
                    UpdateProgressBar(StringTable.StringTable.GetString2(85332), 20);
                    // 原文件读取
                    FileStream fsOrignal = File.Open(tbFilePathArray[nLoopNum], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    int nLoopTemp = 0;
                    do
                    {
                        nReadLen = fsOrignal.Read(oneBlock, 0, 768);
                        if (nReadLen == 0)
                        {
                            break;
                        }
                        nReaded += nReadLen;
                        // Only the block that brings the count to the file length is encrypted as
                        // final. For a 2000-byte file, the reads are 768, 768 and 464 bytes, and
                        // only the third one is final. An empty file breaks out on the first read,
                        // so no final call is made for it.
                        if (nReaded < nTotalLen)
                        {
                            CryptEncrypt(arrBaseEncedEInfo[nLoopNum], IntPtr.Zero, false, 0, oneBlock, ref nReadLen, nReadLenUnit);
                        }
                        else
                        {
                            CryptEncrypt(arrBaseEncedEInfo[nLoopNum], IntPtr.Zero, true, 0, oneBlock, ref nReadLen, nReadLenUnit);
                        }
                        // CryptEncrypt updates nReadLen to the ciphertext length. That length is
                        // Base64-encoded, and nReadLen is then reused as the encoded length for
                        // both writes.
                        nReadLen = ComFunction.Base64Enc(oneBlock, encodedBlock, nReadLen);
                        fsTB.Write(encodedBlock, 0, nReadLen);
                        fsTemp.Write(encodedBlock, 0, nReadLen);
                        // Progress maps each file onto the range 20 to 90. After 1536 of 2000
                        // bytes it is 1536*70/2000+20 = 73.76, shown as 73. It is reported on
                        // every 50th block.
                        decimal IProgresspos = (decimal)((decimal)nReaded * (decimal)70 / (decimal)nTotalLen) + 20;
                        if (nLoopTemp % 50 == 0)
                        {
                            UpdateProgressBar(StringTable.StringTable.GetString2(85368) + IProgresspos.ToString().Split(new char[] { '.' })[0] + StringTable.StringTable.GetString2(85406), IProgresspos);
                        }
                        nLoopTemp++;
                    } while (nReaded < nTotalLen);
                    fsOrignal.Close();
                }
                fsTemp.Close();
                if (pBaseEncodedEInfo != IntPtr.Zero)
                {
                    CryptDestroyKey(pBaseEncodedEInfo);
                }
                if (pEInfo1 != IntPtr.Zero)
                {
                    CryptReleaseContext(pEInfo1, 0u);
                }
                // The key handle and provider context are released before the closing marker and
                // the trailing sections are written.
                WriteUtf8Text(fsTB, StringTable.StringTable.GetString2(85412));
                UpdateProgressBar(StringTable.StringTable.GetString2(85448), 90);
                digestInfo = string.Format(StringTable.StringTable.GetString2(85492));
                ShowLog(digestInfo);
                UpdateProgressBar(StringTable.StringTable.GetString2(85562), 92);
                WriteUtf8Text(fsTB, StringTable.StringTable.GetString2(87442));

                // 5.写入多个原文件信息     
                String[] arrLocalFileNames = new String[tbFileNumber];
                String LocalFileNames = "";
                for (int i = 0; i < tbFileNumber; i++)
                {
                    if (i > 0)
                    {
                        LocalFileNames += m_strSpliteFlag;
                        WriteUtf8Text(fsTB, m_strSpliteFlag);
                    }
                    arrLocalFileNames[i] = SignFileWithSha1(tbFilePathArray[i].ToString(), gssignType);
                    ShowLog(tbFilePathArray[i].ToString());
                    LocalFileNames += arrLocalFileNames[i];
                    WriteUtf8Text(fsTB, arrLocalFileNames[i]);


                }
                WriteUtf8Text(fsTB, StringTable.StringTable.GetString2(87488));
                String LocalFileNameHash = ComFunction.HashString(LocalFileNames);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85672), LocalFileNameHash);
                // remark, certEncrypt and certContext are written as their own sections.
                // certContext comes from the last key pass.
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85724), remark);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85766), certEncrypt);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85808), certContext);

                // write hashCodeArr
                String hashCodeArr = "";
                for (int i = 0; i < tbFileNumber; i++)
                {
                    if (i > 0)
                    {
                        hashCodeArr += m_strSpliteFlag;
                    }
                    String eSK = GetEncryptSK(ComFunction.HashString(File.ReadAllBytes(tbFilePathArray[i]), NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1) + StringTable.StringTable.GetString2(82850) + ComFunction.HashFile(tbFilePathTemp, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1) + StringTable.StringTable.GetString2(82850) + arrLocalFilesHash[i], imagesPath);
                    hashCodeArr = hashCodeArr + arrEncodedSymmKeys[i] + StringTable.StringTable.GetString2(82850) + eSK;
                }
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85836), hashCodeArr);
                String hashCodeArrHash = ComFunction.HashString(hashCodeArr);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85870), hashCodeArrHash);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85914), applyerName);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85938), applyerIdType);
                String unitName = GetCertUnitName();
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(85966), unitName);
                // One timestamp feeds all three salted hashes below: with the machine key, with
                // applyerIdNo, and with signPassword plus applyerTel. Each hash is written next to
                // its inputs.
                String dateNow = System.DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86028), dateNow);
                String machineKeyHash = GetCurrentMachineKey();
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86052), machineKeyHash);
                machineKeyHash = dateNow + machineKeyHash;
                machineKeyHash = ComFunction.HashString(machineKeyHash);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86076), machineKeyHash);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86108), applyerIdNo);
                machineKeyHash = dateNow + applyerIdNo;
                machineKeyHash = ComFunction.HashString(machineKeyHash);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86126), machineKeyHash);

                // Builds two lists separated by the flag: the SHA-1 of each source and
                // HashStringNew of each raw key. They are written as one section, with the key
                // list first.
                String infoArrHash = "";
                String sysHashArr = "";
                for (int i = 0; i < tbFileNumber; i++)
                {
                    ShowLog(StringTable.StringTable.GetString2(83508));
                    byte[] tmpBuf = File.ReadAllBytes(tbFilePathArray[i]);
                    infoArrHash += NorvoBex.ComFunction.HashString(tmpBuf, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    ShowLog(StringTable.StringTable.GetString2(83484));
                    sysHashArr += ComFunction.HashStringNew(arrLocalFilesHash[i]);
                    if (i + 1 < tbFileNumber)
                    {
                        infoArrHash += m_strSpliteFlag;
                        sysHashArr += m_strSpliteFlag;
                    }
                }
                String temp = sysHashArr + StringTable.StringTable.GetString2(86152) + infoArrHash;
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86162), temp);
                UpdateProgressBar(StringTable.StringTable.GetString2(86180), 94);
                // The side file's hash is taken after hashCodeArr has used it and before the file
                // is deleted. The same hash value opens sysSignMessage.
                String tempFileHash = ComFunction.HashFile(tbFilePathTemp, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                if (File.Exists(tbFilePathTemp))
                {
                    File.Delete(tbFilePathTemp);
                }
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86230), tempFileHash);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
                // The signed message joins the side-file hash, the per-source signatures, the
                // applicant name and ID type, and the certificate unit name, then is passed
                // through EncryptStr with a looked-up first argument.
                String sysSignMessage = tempFileHash + StringTable.StringTable.GetString2(68794) + LocalFileNames + StringTable.StringTable.GetString2(68794) + applyerName + StringTable.StringTable.GetString2(68794) + applyerIdType + StringTable.StringTable.GetString2(68794) + unitName + StringTable.StringTable.GetString2(86272);
                string encryStr = EncryptStr(StringTable.StringTable.GetString2(86306), sysSignMessage);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86338), encryStr);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86356), signPassword);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86376), applyerTel);
                machineKeyHash = dateNow + signPassword + applyerTel;
                machineKeyHash = ComFunction.HashString(machineKeyHash);
                WriteXmlSection(fsTB, StringTable.StringTable.GetString2(86402), machineKeyHash);
                WriteUtf8Text(fsTB, StringTable.StringTable.GetString2(86436));

                // The output is flushed and closed before the read-back checks, because
                // DecryptFileEx opens tbFilePath itself.
                fsTB.Flush();
                fsTB.Close();
                digestInfo = StringTable.StringTable.GetString2(86458);
                ShowLog(digestInfo);
                UpdateProgressBar(StringTable.StringTable.GetString2(86494), 95);
                digestInfo = string.Format(StringTable.StringTable.GetString2(86538));
                ShowLog(digestInfo);
                // In modes 2 and 3, the startup-folder file must hold exactly certEncrypt if it
                // exists. A missing file is only logged. A mismatch returns a failure even though
                // the output has already been written.
                if (gsIsCreateTXT == 2 || gsIsCreateTXT == 3)
                {
                    try
                    {
                        ShowLog(StringTable.StringTable.GetString2(86568) + strPFX);
                        if (File.Exists(strPFX))
                        {
                            ShowLog(StringTable.StringTable.GetString2(86582));
                            String certIsExist = File.ReadAllText(strPFX);
                            if (certEncrypt != certIsExist)
                            {
                                ShowLog(StringTable.StringTable.GetString2(86608));
                                ShowLog(StringTable.StringTable.GetString2(86646) + certIsExist);
                                ShowLog(StringTable.StringTable.GetString2(86674) + certEncrypt);
                                return StringTable.StringTable.GetString2(86706);
                            }
                        }
                        else
                        {
                            ShowLog(StringTable.StringTable.GetString2(86722));
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog(StringTable.StringTable.GetString2(86750));
                        ShowLog(StringTable.StringTable.GetString2(86760) + ex.Message + StringTable.StringTable.GetString2(77326) + ex.StackTrace);
                        return StringTable.StringTable.GetString2(86820);
                    }
                }
                UpdateProgressBar(StringTable.StringTable.GetString2(86836), 100);
                ShowLog(StringTable.StringTable.GetString2(86890));
                // 【验签过程】
                String[] fileNameTBDec = new String[tbFileNumber];
                String fileNameTBStrDec = "";
                String fileNameTBorgInfo = "";

                for (int i = 0; i < tbFileNumber; i++)
                {
                    String tbbb = tbFilePath + i.ToString() + StringTable.StringTable.GetString2(86910);
                    fileNameTBDec[i] = tbbb;
                    fileNameTBStrDec += tbbb;
                    fileNameTBorgInfo = fileNameTBorgInfo + arrLocalFilesHash[i];
                    if (i != tbFileNumber - 1)
                    {
                        fileNameTBStrDec += m_strSpliteFlag;
                        fileNameTBorgInfo += m_strSpliteFlag;
                    }
                }

                ShowLog(StringTable.StringTable.GetString2(87622) + tbFilePath + StringTable.StringTable.GetString2(87656) + fileNameTBStrDec + StringTable.StringTable.GetString2(87690) + tbFileNumber.ToString());

                // If DecryptFileEx returns false, no source is verified and the method falls
                // through to the failure return.
                if (DecryptFileEx(tbFilePath, fileNameTBStrDec, fileNameTBorgInfo, tbFileNumber, null))
                {
                    ShowLog(StringTable.StringTable.GetString2(86922));
                    String result = "";
                    bool allVerified = true;
                    for (int i = 0; i < tbFileNumber; i++)
                    {
                        // Each decrypted copy is checked against the last certificate context and
                        // its own signature string. Copies that pass are deleted, and copies that
                        // fail are left on disk.
                        result = FileVerify(fileNameTBDec[i], certContext, arrLocalFileNames[i], gssignType, null, 0, 1);
                        if (result == StringTable.StringTable.GetString2(11324))
                        {
                            File.Delete(fileNameTBDec[i]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }
                    // Overall success requires every file's verification to succeed.
                    if (allVerified && result == StringTable.StringTable.GetString2(11324))
                    {
                        digestInfo = string.Format(StringTable.StringTable.GetString2(87742));
                        ShowLog(digestInfo);
                        return StringTable.StringTable.GetString2(11324);
                    }
                }
                // Reached when decryption or any verification fails. It logs a looked-up message
                // and falls through to the shared failure return.
                ShowLog(StringTable.StringTable.GetString2(84798));
            }
            catch (Exception ep)
            {
                ShowLog(StringTable.StringTable.GetString2(86994) + ep.StackTrace + StringTable.StringTable.GetString2(77326) + ep.ToString());
            }
            // The same string is returned for a caught exception, a failed key derivation and a
            // failed read-back check, so callers cannot tell these cases apart.
            return StringTable.StringTable.GetString2(69826);
        }
    }
}
