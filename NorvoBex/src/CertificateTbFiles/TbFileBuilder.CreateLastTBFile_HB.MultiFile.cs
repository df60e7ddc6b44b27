/*
 * Packs one or more content files into a single envelope file for several recipients, then checks
 * the result by unpacking it again. The content-file list and the per-recipient strings arrive as
 * one string each, split on ContainerName. For every entry a random session string is made, then
 * wrapped according to the orgSendTB mode with certificate data or the plainTexts argument. Each
 * session string is turned into a CryptoAPI key, the content files are encrypted in chunks and
 * written as Base64, and signature, hash, certificate, timestamp and machine-key sections follow.
 * Success is reported only if DecryptFileEx and FileVerify accept every entry; every failure
 * returns a localized resource string.
 */
using System;
using System.IO;
using System.Text;
using NorvoBex;

namespace CertificateTbFiles
{
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// Returns GetString(4400), the same string FileVerify returns for a passing file, only
        /// when every round-trip check passes. Otherwise it returns one of several localized error
        /// strings. hashAlg must be 0 or 1. orgSendTB selects how each session string is wrapped:
        /// -1, 0, 1, 2 or 3. contentFiles and unEncryptedUserKeys each hold unEncryptedUserKeysNum
        /// pieces joined by ContainerName.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile_HB(string contentFiles, int unEncryptedUserKeysNum, string tbFile, string unEncryptedUserKeys, string plainTexts, int orgSendTB, short hashAlg,
            string docid,
            string total,
            string returnurl,
            string cancelurl,
            string content, string hashBusinessFailed, string hashBusinessAccept)
        {
            // Any exception not handled by an inner try reaches the outer catch, which logs it and
            // lets the method fall through to the generic failure return at its end.
            try
            {
                this.ShowLog(LocalizedResources.TextResources.GetString(512));
                this.ShowLog(LocalizedResources.TextResources.GetString(592));
                // These start empty because they are assigned inside the per-entry loop and read
                // after it. The output sections therefore carry the values from the last entry.
                string resultStr = "";
                string strCertEncrypt = "";
                string strCertConext = "";
                string strCertSN = "";
                // plainTexts is not checked here; a missing or empty path is rejected by the
                // File.Exists test that follows.
                if (string.IsNullOrEmpty(contentFiles) || string.IsNullOrEmpty(tbFile))
                {
                    return LocalizedResources.TextResources.GetString(6572);
                }
                this.ShowLog(LocalizedResources.TextResources.GetString(650));
                // Only 0 and 1 are accepted. The same value later goes to SignFileSha1 and
                // FileVerify, so signing and verifying use the same setting.
                if (hashAlg < 0 || hashAlg > 1)
                {
                    return LocalizedResources.TextResources.GetString(6588);
                }
                //获取原文
                if (!File.Exists(plainTexts))
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(4766));
                    return LocalizedResources.TextResources.GetString(6604);
                }
                // The whole plain-text file is read once and two resource-defined substrings are
                // removed. The cleaned text is used for the validity check below and is written
                // unchanged into the output.
                string plainText = File.ReadAllText(plainTexts).Replace(LocalizedResources.TextResources.GetString(752), "").Replace(LocalizedResources.TextResources.GetString(810), "");
                // Modes 0 and 1 skip IsCertificateValid. Every other value, including -1, 2 and 3,
                // must pass it before any work starts.
                if ((orgSendTB != 0 && orgSendTB != 1) && !IsCertificateValid(plainText))
                {
                    return LocalizedResources.TextResources.GetString(4504);
                }
                // Each pass takes the text before the next ContainerName and keeps the rest. When
                // no separator is found, or it sits at position 0 (the test is > 0), the whole
                // remainder is used. Example with two paths joined by one separator and a count of
                // 3: slots become first, second, second. A count of zero makes the log line below
                // index an empty array, and the outer catch turns that into the failure result.
                string[] strContentTbs = new string[unEncryptedUserKeysNum];
                String strMultInputFile = contentFiles;
                for (int i = 0; i < unEncryptedUserKeysNum; i++)
                {
                    int nPosSrc = strMultInputFile.IndexOf(ContainerName);
                    if (nPosSrc > 0)
                    {
                        String strTempPara = strMultInputFile.Substring(0, nPosSrc);
                        strContentTbs[i] = strTempPara;
                        strMultInputFile = strMultInputFile.Substring(nPosSrc + ContainerName.Length);
                    }
                    else
                    {
                        strContentTbs[i] = strMultInputFile;
                    }
                }
                // The same splitting is applied to unEncryptedUserKeys. Each piece only seeds the
                // MD5 value for its entry, and an empty piece stops the whole call.
                string[] strSeaParas = new string[unEncryptedUserKeysNum];
                String strMultInputs = unEncryptedUserKeys;
                for (int i = 0; i < unEncryptedUserKeysNum; i++)
                {
                    int nPosSrc = strMultInputs.IndexOf(ContainerName);
                    if (nPosSrc > 0)
                    {
                        String strTempPara = strMultInputs.Substring(0, nPosSrc);
                        strSeaParas[i] = strTempPara;
                        strMultInputs = strMultInputs.Substring(nPosSrc + ContainerName.Length);
                    }
                    else
                    {
                        strSeaParas[i] = strMultInputs;
                    }
                }
                this.ShowLog(LocalizedResources.TextResources.GetString(4806) + strContentTbs[0] + LocalizedResources.TextResources.GetString(4834) + (strContentTbs.Length > 1 ? strContentTbs[1] : ""));
                // strEncryptedUserKeyList receives each entry's raw random string, cryStr.
                // base64KeyList receives the wrapped form produced by the selected mode. Both are
                // indexed in step with strContentTbs.
                String[] strEncryptedUserKeyList = new String[unEncryptedUserKeysNum];
                string[] base64KeyList = new String[unEncryptedUserKeysNum];
                string cryStr = "", strTbContent = "";
                // strCEPRestFile is a fixed path under the application startup folder. It is
                // deleted at the start of every entry and, in modes 2 and 3, compared with the
                // encryption certificate after the output is written.
                this.ShowLog(LocalizedResources.TextResources.GetString(892));
                //当前文件目录
                string strCEPRestFile = System.Windows.Forms.Application.StartupPath + LocalizedResources.TextResources.GetString(1038);
                // For each entry, cryStr is built from four new GUID strings, each with a
                // resource-defined substring removed. Every entry therefore gets its own unrelated
                // session string, which later seeds that entry's symmetric key.
                for (int i = 0; i < unEncryptedUserKeysNum; i++)
                {
                    //对一个客户端随机取的用户密钥组成的字符串
                    cryStr = Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "") +
                        Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "") +
                        Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "") +
                        Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.GetString(122), "");
                    //获取待签名密文的MD5信息
                    try
                    {
                        if (!string.IsNullOrEmpty(strSeaParas[i]))
                        {
                            // Only the first and last characters trade places; the middle ones
                            // keep their positions. Example: "abcd" becomes "dbca". A
                            // one-character value is left unchanged because the j == 0 branch
                            // copies it onto itself. The result, strTbContent, is used only as the
                            // 3DES key in mode 2.
                            strTbContent = NorvoBex.ComFunction.GetMD5(strSeaParas[i]);
                            //业务系统同学对输出的strTbContent进行反转
                            char[] chars = strTbContent.ToCharArray();
                            //反转时临时用来承载Chars的Char[]
                            char[] tempChars = new char[chars.Length];
                            //将str未反转前最后一个值设置为反转后的第一个值
                            for (int j = 0; j < chars.Length; j++)
                            {
                                if (j == 0)
                                {
                                    tempChars[j] = chars[chars.Length - 1];
                                }
                                else if (j == Convert.ToInt32(chars.Length) - 1)
                                {
                                    tempChars[j] = chars[0];
                                }
                                //将str未反转前第一个值设置为反转后的最后一个值
                                else
                                {
                                    tempChars[j] = chars[j];
                                }
                            }
                            strTbContent = new string(tempChars);

                        }
                        else
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(6446));
                            return LocalizedResources.TextResources.GetString(4504);
                        }



                    }
                    catch (Exception e2)
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(6474) + e2.ToString());
                        return LocalizedResources.TextResources.GetString(4504);
                    }

                    CABase.UpdateProgressBar(LocalizedResources.TextResources.GetString(970), new decimal(5));
                    this.ShowLog(LocalizedResources.TextResources.GetString(990));

                    // encryptPasswd stays empty unless a mode branch fills it. In mode 0, and for
                    // any value that matches no branch, an empty wrapped key is stored for the
                    // entry.
                    String encryptPasswd = "";
                    orgSendTB = (short)orgSendTB;
                    //删除证书加密Rest文件
                    try
                    {
                        // If a file exists at strCEPRestFile and cannot be deleted, the call fails
                        // before the output file is opened.
                        if (File.Exists(strCEPRestFile))
                        {
                            File.Delete(strCEPRestFile);
                        }
                    }
                    catch (Exception)
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1104));
                        return LocalizedResources.TextResources.GetString(4504);
                    }

                    // The certificate and its context are fetched again on every entry. Only the
                    // values from the final pass reach the serial-number and certificate sections
                    // of the output.
                    strCertEncrypt = GetCertEncrypt();
                    string strCertEncryptRest = AppendCertInfoToFile(strCertEncrypt);
                    //读取加密证书的证书上下文
                    strCertConext = GetCertConext();
                    // The serial number taken from the context is compared with GetCertSN only
                    // when IsNeedCheckGetCertSN is true. Both sides first have a resource-defined
                    // substring removed and are upper-cased, so differences of case or of that
                    // substring do not count as a mismatch.
                    this.ShowLog(LocalizedResources.TextResources.GetString(1180) + strCertConext);

                    //从上下文中截取证书序列号
                    string strCertContextSN = GetCertContent(strCertConext, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
                    strCertSN = GetCertSN();
                    bool strNeedCheck = IsNeedCheckGetCertSN();
                    if (strNeedCheck && (strCertContextSN
                            .Replace(LocalizedResources.TextResources.GetString(1204), "").ToUpper() != strCertSN.Replace(LocalizedResources.TextResources.GetString(1204),
                            "").ToUpper()))
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1210) + strCertContextSN
                            + LocalizedResources.TextResources.GetString(1250) + strCertSN);
                        return LocalizedResources.TextResources.GetString(4504);
                    }
                    //解密模式无需进行加密证书与签名证书的比对,可直接加密传入
                    if (orgSendTB != -1)
                    {
                        //做证书比较
                        string szCertSubjEn = GetCertContent(strCertEncrypt, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                        // For every mode except -1, both subjects must be non-empty and equal as
                        // plain strings. An empty subject on either side is reported separately
                        // before the comparison.
                        string szCertSubjContext = GetCertContent(strCertConext, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                        if (string.IsNullOrEmpty(szCertSubjEn))
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1312));
                            return LocalizedResources.TextResources.GetString(4504);
                        }
                        if (string.IsNullOrEmpty(szCertSubjContext))
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1388));
                            return LocalizedResources.TextResources.GetString(4504);
                        }
                        if (szCertSubjEn != szCertSubjContext)
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1464) + szCertSubjEn
                                + LocalizedResources.TextResources.GetString(1532) + szCertSubjContext);
                            return LocalizedResources.TextResources.GetString(4504);
                        }
                    }
                    // Mode -1 wraps cryStr once with the plainTexts argument and rejects an empty
                    // result.
                    if (orgSendTB == -1)// 解密模式
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(1586));
                        encryptPasswd = GetEncryptSK(cryStr, plainTexts);
                        if (encryptPasswd == "")
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1612));
                            return LocalizedResources.TextResources.GetString(4504);
                        }
                    }
                    else if (orgSendTB == 0)//纯UKey模式
                    {
                        // Mode 0 only logs. The stored wrapped key for this entry is the empty
                        // string.
                        this.ShowLog(LocalizedResources.TextResources.GetString(4852));
                    }
                    else if (orgSendTB == 1)// 本地证书加密模式
                    {
                        // Mode 1 requires certificate data from AppendCertInfoToFile. It wraps
                        // cryStr with that data, then unwraps it with GetDecryptSK and requires
                        // the exact original. A mismatch returns the same string as a missing
                        // plain-text file.
                        this.ShowLog(LocalizedResources.TextResources.GetString(4722));
                        this.ShowLog(LocalizedResources.TextResources.GetString(1680) + strCertEncrypt);
                        if (string.IsNullOrEmpty(strCertEncryptRest))
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1714));
                            return LocalizedResources.TextResources.GetString(5326);
                        }
                        encryptPasswd = GetEncryptSK(cryStr, strCertEncryptRest);
                        this.ShowLog(LocalizedResources.TextResources.GetString(1758));
                        String encryptPasswdDec = GetDecryptSK(encryptPasswd);
                        if (encryptPasswdDec != cryStr)
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1800));
                            return LocalizedResources.TextResources.GetString(6604);
                        }
                    }
                    else if (orgSendTB == 2)//客户端用证书加密并使用客户端计算机密钥加密的模式
                    {
                        // Mode 2 wraps in two layers: first with plainTexts (kept in strEncrypt),
                        // then with the certificate data. ComputerKey is the 3DES encryption of
                        // the double-wrapped value keyed by strTbContent. The check unwraps only
                        // the outer layer and expects strEncrypt back. The stored value is the
                        // outer layer, a resource separator and ComputerKey.
                        this.ShowLog(LocalizedResources.TextResources.GetString(1862));
                        String strEncrypt = encryptPasswd = GetEncryptSK(cryStr, plainTexts);
                        this.ShowLog(LocalizedResources.TextResources.GetString(1680) + strCertEncrypt);
                        if (string.IsNullOrEmpty(strCertEncryptRest))
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1714));
                            return LocalizedResources.TextResources.GetString(5326);
                        }
                        encryptPasswd = GetEncryptSK(encryptPasswd, strCertEncryptRest);
                        if (encryptPasswd == "")
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1612));
                            return LocalizedResources.TextResources.GetString(4504);
                        }
                        //修改密码方式为TripleDES
                        string ComputerKey = NorvoBex.ComFunction.Encrypt3DES(encryptPasswd, strTbContent);
                        //又解密
                        String encryptPasswdDec = GetDecryptSK(encryptPasswd);
                        if (encryptPasswdDec != strEncrypt)
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1800));
                            return LocalizedResources.TextResources.GetString(6620);
                        }
                        //将密码加密的密钥向后传
                        encryptPasswd = encryptPasswd + LocalizedResources.TextResources.GetString(6510) + ComputerKey;
                    }
                    else if (orgSendTB == 3)// 客户端用服务器端的证书加密并使用服务端提供的计算机品牌机型加密
                    {
                        // Mode 3 uses the opposite order to mode 2. It wraps with the certificate
                        // data first and checks that GetDecryptSK returns cryStr. Only then does
                        // it wrap the result again with plainTexts, failing if that second step
                        // returns an empty string.
                        String ExitRestul = "";
                        this.ShowLog(LocalizedResources.TextResources.GetString(1954));
                        this.ShowLog(LocalizedResources.TextResources.GetString(1680) + strCertEncrypt);
                        if (string.IsNullOrEmpty(strCertEncryptRest))
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1714));
                            return LocalizedResources.TextResources.GetString(5326);
                        }
                        encryptPasswd = ExitRestul = GetEncryptSK(cryStr, strCertEncryptRest);
                        String encryptPasswdDec = GetDecryptSK(ExitRestul);
                        if (encryptPasswdDec != cryStr)
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(4870));
                            return LocalizedResources.TextResources.GetString(6636);
                        }
                        encryptPasswd = GetEncryptSK(encryptPasswd, plainTexts);
                        //再次加密后若失败则返回
                        if (encryptPasswd == "")
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(1612));
                            return LocalizedResources.TextResources.GetString(4504);
                        }
                    }
                    // Both lists are filled only after every check for this entry has passed, so
                    // an early return never leaves a half-filled slot that is used later.
                    base64KeyList[i] = encryptPasswd;
                    strEncryptedUserKeyList[i] = cryStr;
                }
                CABase.UpdateProgressBar(LocalizedResources.TextResources.GetString(2132), new decimal(10));
                resultStr = string.Format(LocalizedResources.TextResources.GetString(2166));
                this.ShowLog(resultStr);

                //使用互相通信的密码（一个用户随机字符串）加密解密数据，数据较大的情况下，使用对称密钥加密速度较快

                if (File.Exists(tbFile))
                {
                    // An existing output file is deleted first. If deletion throws, its message
                    // and stack trace are logged and the call returns before anything is written.
                    this.ShowLog(LocalizedResources.TextResources.GetString(2194));
                    try
                    {
                        File.Delete(tbFile);
                    }
                    catch (Exception ex)
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(2220));
                        this.ShowLog(LocalizedResources.TextResources.GetString(2232) + ex.Message + LocalizedResources.TextResources.GetString(2252) + ex.StackTrace);
                        return LocalizedResources.TextResources.GetString(6652);
                    }
                }
                // The output stream stays open until after the last section is written. It
                // receives header text, the docid and total sections, and the serial number from
                // the last loop pass.
                FileStream strWriteFileStream = File.Open(tbFile, FileMode.Create, FileAccess.Write);
                this.ShowLog(LocalizedResources.TextResources.GetString(2288));
                WriteUtf8(strWriteFileStream, LocalizedResources.TextResources.GetString(2304));
                WriteUtf8(strWriteFileStream, LocalizedResources.TextResources.GetString(2388));
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(2520), docid);
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(2550), total);
                this.ShowLog(LocalizedResources.TextResources.GetString(2574));
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(2610), strCertSN);
                resultStr = string.Format(LocalizedResources.TextResources.GetString(2642));
                this.ShowLog(resultStr);
                WriteUtf8(strWriteFileStream, LocalizedResources.TextResources.GetString(2696));
                IntPtr pDLLHandle = IntPtr.Zero;
                this.ShowLog(LocalizedResources.TextResources.GetString(2726));
                // The && chain stops at the first call that succeeds. PrimaryProviderType is tried
                // with no flags, then AcquireFlagNewKeyset, AcquireFlagMachineKeyset and
                // AcquireFlagSilent. Only if all four fail is FallbackProviderType tried once with
                // AcquireFlagSilent.
                if (!CryptAcquireContextW(ref pDLLHandle, null, null, PrimaryProviderType, 0u) &&
                    !CryptAcquireContextW(ref pDLLHandle, null, null, PrimaryProviderType, AcquireFlagNewKeyset) &&
                    !CryptAcquireContextW(ref pDLLHandle, null, null, PrimaryProviderType, AcquireFlagMachineKeyset) &&
                    !CryptAcquireContextW(ref pDLLHandle, null, null, PrimaryProviderType, AcquireFlagSilent))
                {
                    CryptAcquireContextW(ref pDLLHandle, null, null, FallbackProviderType, AcquireFlagSilent);
                }
                this.ShowLog(LocalizedResources.TextResources.GetString(2750));
                IntPtr hiEnc = IntPtr.Zero;
                IntPtr pDLLHandleEnc = IntPtr.Zero;
                IntPtr[] hDecListi = new IntPtr[unEncryptedUserKeysNum];
                // One symmetric key per entry: the raw session string is hashed with
                // HashAlgorithmId and CryptDeriveKey turns the hash into a KeyAlgorithmId key. The
                // hash is destroyed right after derivation whether or not it succeeded. On failure
                // the context is released and the stream closed, but the partly written output
                // file stays on disk.
                for (int i = 0; i < unEncryptedUserKeysNum; i++)
                {
                    //加密部分
                    CryptCreateHash(pDLLHandle, HashAlgorithmId, 0u, 0u, ref hiEnc);
                    // Each character is cast to a byte, so only its low 8 bits are hashed.
                    Byte[] binArray2 = new Byte[cryStr.Length];
                    for (int j = 0; j < strEncryptedUserKeyList[i].Length; j++)
                    {
                        binArray2[j] = (Byte)strEncryptedUserKeyList[i][j];
                    }
                    CryptHashData(hiEnc, binArray2, (uint)binArray2.Length, 0u);
                    bool keyDerived = CryptDeriveKey(pDLLHandle, KeyAlgorithmId, hiEnc, 0u, ref pDLLHandleEnc);
                    CryptDestroyHash(hiEnc);
                    if (!keyDerived)
                    {
                        if (pDLLHandle != IntPtr.Zero)
                        {
                            CryptReleaseContext(pDLLHandle, 0u);
                        }
                        strWriteFileStream.Close();
                        return LocalizedResources.TextResources.GetString(4504);
                    }
                    hDecListi[i] = pDLLHandleEnc;
                }

                // The sidecar file receives exactly the same Base64 payload and separators as the
                // main output. It exists only so HashFile can hash the payload later, and is
                // deleted after that.
                String strRestTBFile = tbFile + LocalizedResources.TextResources.GetString(2276);
                FileStream fsTBRestFile = File.Open(strRestTBFile, FileMode.Create, FileAccess.Write);
                for (int i = 0; i < unEncryptedUserKeysNum; i++)
                {
                    if (i > 0)
                    {
                        Byte[] outBufTemp2 = System.Text.Encoding.UTF8.GetBytes(ContainerName);
                        fsTBRestFile.Write(outBufTemp2, 0, outBufTemp2.Length);
                        WriteUtf8(strWriteFileStream, ContainerName);
                    }
                    // Reads are 768 bytes while the buffer holds BuffMax, leaving CryptEncrypt
                    // room to lengthen the final chunk. outBufBase64 holds the Base64 form of up
                    // to 777 bytes, which is 4 × 259 = 1036 characters.
                    int BuffMax = 777;
                    Byte[] outBuf = new Byte[BuffMax];
                    Byte[] outBufBase64 = new Byte[1200];
                    int nRead = 0;
                    int nTotal = 0;
                    // The final flag is set on the chunk that brings nTotal up to the file length.
                    // Example: a 2000-byte file is read as 768, 768 and 464 bytes, and only the
                    // third chunk is encrypted as final. An empty file breaks out on the first
                    // read and writes nothing for that entry.
                    long nTBFileLen = new FileInfo(strContentTbs[i]).Length;

                    CABase.UpdateProgressBar(LocalizedResources.TextResources.GetString(2774), new decimal(20));
                    FileStream fs = File.Open(strContentTbs[i], FileMode.Open, FileAccess.Read, FileShare.Read);
                    int nEncTimes = 0;
                    do
                    {
                        nRead = fs.Read(outBuf, 0, 768);
                        if (nRead == 0)
                        {
                            break;
                        }
                        nTotal = nTotal + nRead;
                        bool encrypted;
                        if (nTotal < nTBFileLen)
                        {
                            encrypted = CryptEncrypt(hDecListi[i], IntPtr.Zero, false, 0, outBuf, ref nRead, BuffMax);
                        }
                        else
                        {
                            encrypted = CryptEncrypt(hDecListi[i], IntPtr.Zero, true, 0, outBuf, ref nRead, BuffMax);
                        }
                        // On an encryption failure the sidecar is deleted, the context released
                        // and the output closed before returning.
                        if (!encrypted)
                        {
                            fs.Close();
                            fsTBRestFile.Close();
                            File.Delete(strRestTBFile);
                            if (pDLLHandle != IntPtr.Zero)
                            {
                                CryptReleaseContext(pDLLHandle, 0u);
                            }
                            strWriteFileStream.Close();
                            return LocalizedResources.TextResources.GetString(4504);
                        }
                        // Each chunk is Base64-encoded separately and the encoded length replaces
                        // nRead. The payload is therefore a run of independently encoded pieces,
                        // each written to both streams.
                        nRead = NorvoBex.ComFunction.Base64Enc(outBuf, outBufBase64, nRead);

                        strWriteFileStream.Write(outBufBase64, 0, nRead);
                        fsTBRestFile.Write(outBufBase64, 0, nRead);
                        // Progress is mapped onto the 20 to 90 range. Example: 1000 of 2000 bytes
                        // gives 1000 × 70 / 2000 + 20 = 55. The bar updates on the first chunk and
                        // then on every 50th.
                        decimal curProgress = nTotal * new decimal(70.0) / nTBFileLen + new decimal(20);
                        if (((nEncTimes % 50) == 0))
                        {
                            NorvoBex.CABase.UpdateProgressBar(LocalizedResources.TextResources.GetString(2810) + curProgress.ToString().Split('.')[0] + LocalizedResources.TextResources.GetString(2848), curProgress);
                        }
                        nEncTimes = nEncTimes + 1;
                    }
                    while (nTotal < nTBFileLen);
                    fs.Close();
                }

                fsTBRestFile.Close();
                if (pDLLHandleEnc != IntPtr.Zero)
                {
                    CryptDestroyKey(pDLLHandleEnc);
                }
                if (pDLLHandle != IntPtr.Zero)
                {
                    CryptReleaseContext(pDLLHandle, 0u);
                }
                // The closing text for the payload section is written only after every entry has
                // been encrypted.
                WriteUtf8(strWriteFileStream, LocalizedResources.TextResources.GetString(2854));

                CABase.UpdateProgressBar(LocalizedResources.TextResources.GetString(2890), new decimal(90));
                resultStr = string.Format(LocalizedResources.TextResources.GetString(2934));
                this.ShowLog(resultStr);
                CABase.UpdateProgressBar(LocalizedResources.TextResources.GetString(3004), new decimal(92));
                // Each content file is signed by path with hashAlg. The signatures are written and
                // also joined with ContainerName into p7LocalEncryptFile, which feeds the hash
                // section and HashAll. strp7LocalEncryptFile keeps them per entry for FileVerify.
                WriteUtf8(strWriteFileStream, LocalizedResources.TextResources.GetString(4922));
                String[] strp7LocalEncryptFile = new String[unEncryptedUserKeysNum];
                String p7LocalEncryptFile = "";
                for (int i = 0; i < unEncryptedUserKeysNum; i++)
                {
                    if (i > 0)
                    {
                        p7LocalEncryptFile = p7LocalEncryptFile + ContainerName;
                        WriteUtf8(strWriteFileStream, ContainerName);
                    }
                    strp7LocalEncryptFile[i] = SignFileSha1(strContentTbs[i].ToString(), hashAlg);
                    this.ShowLog(strContentTbs[i].ToString());
                    p7LocalEncryptFile = p7LocalEncryptFile + strp7LocalEncryptFile[i];
                    WriteUtf8(strWriteFileStream, strp7LocalEncryptFile[i]);
                }
                WriteUtf8(strWriteFileStream, LocalizedResources.TextResources.GetString(4968));
                String strHash = NorvoBex.ComFunction.HashString(p7LocalEncryptFile);
                // The hash covers the joined signature string, separators included. The plain text
                // and both certificate strings are then written as their own sections.
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3114), strHash);

                //记录原文
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3166), plainText);
                //记录客户端证书
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3208), strCertEncrypt);

                //记录客户端证书
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3250), strCertConext);

                //记录用户密码
                WriteUtf8(strWriteFileStream, LocalizedResources.TextResources.GetString(5020));
                // The wrapped keys are written and joined the same way, then hashed. Mode 0
                // entries contribute empty strings, so two such entries produce only a single
                // separator.
                String strKeyTbsFile = "";
                for (int i = 0; i < unEncryptedUserKeysNum; i++)
                {
                    if (i > 0)
                    {
                        strKeyTbsFile = strKeyTbsFile + ContainerName;
                        WriteUtf8(strWriteFileStream, ContainerName);
                    }
                    strKeyTbsFile = strKeyTbsFile + base64KeyList[i];
                    WriteUtf8(strWriteFileStream, base64KeyList[i]);
                }
                WriteUtf8(strWriteFileStream, LocalizedResources.TextResources.GetString(5058));
                String strKeyTbsHash = NorvoBex.ComFunction.HashString(strKeyTbsFile);
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3312), strKeyTbsHash);

                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3356), returnurl);
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3380), cancelurl);
                //插入客户端机构标识

                string strCertUnitName = GetCertUnitName();
                // The unit name is written here and also included in HashAll further down.
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3408), strCertUnitName);

                //插入时间戳
                DateTime current_date = System.DateTime.Now;
                // CurrentTime is prefixed to the machine key, to content and to the two business
                // strings before each is hashed. All three hash sections are therefore bound to
                // the same timestamp.
                string CurrentTime = current_date.ToString(LocalizedResources.TextResources.GetString(3428));
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3470), CurrentTime);


                string computerKey = GetCurrentMachineKey();
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3494), computerKey);
                string HashComputerKey = CurrentTime + computerKey;

                HashComputerKey = NorvoBex.ComFunction.HashString(HashComputerKey);
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3518), HashComputerKey);

                //插入证书详细信息
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3550), content);
                string HashContent = CurrentTime + content;
                HashContent = NorvoBex.ComFunction.HashString(HashContent);
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3568), HashContent);

                // For each entry this adds the SHA1 of the content file's bytes and HashStringNew
                // of its raw session string. Separators go only between entries, because of the i
                // + 1 < count test. The session-string hashes come first, then a resource
                // separator, then the file hashes.
                string strPlainTextsHash = "";
                string strPlainTextsPersonNameHash = "";
                //原文文件内容hash
                for (int i = 0; i < unEncryptedUserKeysNum; i++)
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(936));
                    byte[] bufTemp = System.IO.File.ReadAllBytes(strContentTbs[i]);
                    strPlainTextsHash = strPlainTextsHash + NorvoBex.ComFunction.HashString(bufTemp, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    this.ShowLog(LocalizedResources.TextResources.GetString(912));
                    strPlainTextsPersonNameHash = strPlainTextsPersonNameHash + NorvoBex.ComFunction.HashStringNew(strEncryptedUserKeyList[i]);
                    if (i + 1 < unEncryptedUserKeysNum)
                    {
                        strPlainTextsHash = strPlainTextsHash + ContainerName;
                        strPlainTextsPersonNameHash = strPlainTextsPersonNameHash + ContainerName;
                    }
                }
                strPlainTextsPersonNameHash = strPlainTextsPersonNameHash + LocalizedResources.TextResources.GetString(3594) + strPlainTextsHash;
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3604), strPlainTextsPersonNameHash);

                CABase.UpdateProgressBar(LocalizedResources.TextResources.GetString(3622), new decimal(94));
                // The sidecar is hashed before being deleted, so only its hash remains in the
                // output.
                string HashRest = NorvoBex.ComFunction.HashFile(strRestTBFile, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                if (File.Exists(strRestTBFile))
                {
                    File.Delete(strRestTBFile);
                }
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3672), HashRest);
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3686), LocalizedResources.TextResources.GetString(3706));

                // HashAll joins the sidecar hash, the joined signatures, both URLs and the unit
                // name with resource separators. It then encrypts the result with EncryptStr under
                // a resource-defined key.
                string HashAll = HashRest + LocalizedResources.TextResources.GetString(3714) + p7LocalEncryptFile + LocalizedResources.TextResources.GetString(3714) + returnurl + LocalizedResources.TextResources.GetString(3714) + cancelurl + LocalizedResources.TextResources.GetString(3714) + strCertUnitName + LocalizedResources.TextResources.GetString(3720);
                HashAll = EncryptStr(LocalizedResources.TextResources.GetString(3754), HashAll);
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3786), HashAll);
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3804), hashBusinessAccept);
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3824), hashBusinessFailed);

                // HashComputerKey is reused here for the timestamp-prefixed hash of the two
                // business strings.
                HashComputerKey = CurrentTime + hashBusinessAccept + hashBusinessFailed;
                HashComputerKey = NorvoBex.ComFunction.HashString(HashComputerKey);
                WriteXmlSection(strWriteFileStream, LocalizedResources.TextResources.GetString(3850), HashComputerKey);
                WriteUtf8(strWriteFileStream, LocalizedResources.TextResources.GetString(3884));
                // The stream must be flushed and closed before DecryptFileEx opens the same file
                // below.
                strWriteFileStream.Flush();
                strWriteFileStream.Close();
                this.ShowLog(LocalizedResources.TextResources.GetString(3906));
                CABase.UpdateProgressBar(LocalizedResources.TextResources.GetString(3942), new decimal(95));
                resultStr = string.Format(LocalizedResources.TextResources.GetString(3986));
                this.ShowLog(resultStr);
                // Only for modes 2 and 3, the text at strCEPRestFile must equal the encryption
                // certificate string. A mismatch returns an error although tbFile is already
                // complete. A missing file is only logged, and an exception returns its own error
                // string.
                if (orgSendTB == 2 || orgSendTB == 3)
                {
                    try
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(4016) + strCEPRestFile);
                        if (File.Exists(strCEPRestFile))
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(4030));
                            String strCEPVer = File.ReadAllText(strCEPRestFile);
                            if (strCertEncrypt != strCEPVer)
                            {
                                this.ShowLog(LocalizedResources.TextResources.GetString(4056));
                                this.ShowLog(LocalizedResources.TextResources.GetString(4094) + strCEPVer);
                                this.ShowLog(LocalizedResources.TextResources.GetString(4122) + strCertEncrypt);
                                return LocalizedResources.TextResources.GetString(6668);
                            }
                        }
                        else
                        {
                            this.ShowLog(LocalizedResources.TextResources.GetString(4170));
                        }
                    }
                    catch (Exception e1)
                    {
                        this.ShowLog(LocalizedResources.TextResources.GetString(4198));
                        this.ShowLog(LocalizedResources.TextResources.GetString(4208) + e1.Message + LocalizedResources.TextResources.GetString(2252) + e1.StackTrace);
                        return LocalizedResources.TextResources.GetString(6684);
                    }
                }
                CABase.UpdateProgressBar(LocalizedResources.TextResources.GetString(4284), new decimal(100));
                this.ShowLog(LocalizedResources.TextResources.GetString(4338));

                //校验信封，解密
                String[] strSealFile = new String[unEncryptedUserKeysNum];
                // Each recovered file is named tbFile plus the entry index plus a resource suffix;
                // for two entries the indexes are 0 and 1. Those names and the raw session strings
                // are joined with ContainerName, in the same order as the keys were derived.
                String m_getSeal = "";
                String strGetK = "";
                for (int i = 0; i < unEncryptedUserKeysNum; i++)
                {
                    String strSealFileTemp = tbFile + i + LocalizedResources.TextResources.GetString(4358);
                    strSealFile[i] = strSealFileTemp;
                    m_getSeal = m_getSeal + strSealFileTemp;
                    strGetK = strGetK + strEncryptedUserKeyList[i];
                    if (i != unEncryptedUserKeysNum - 1)
                    {
                        m_getSeal = m_getSeal + ContainerName;
                        strGetK = strGetK + ContainerName;
                    }
                }

                this.ShowLog(LocalizedResources.TextResources.GetString(5102) + tbFile + LocalizedResources.TextResources.GetString(5136) + m_getSeal + LocalizedResources.TextResources.GetString(5170) + unEncryptedUserKeysNum);
                // If DecryptFileEx returns false, verification is skipped and control reaches the
                // generic failure return.
                if (DecryptFileEx(tbFile, m_getSeal, strGetK, unEncryptedUserKeysNum, null))
                {
                    this.ShowLog(LocalizedResources.TextResources.GetString(4370));
                    String ExitResult = "";
                    bool allVerified = true;
                    for (int i = 0; i < unEncryptedUserKeysNum; i++)
                    {
                        // Each recovered file is checked against the certificate context and its
                        // own signature. Passing files are deleted; failing ones are left on disk
                        // and clear allVerified.
                        ExitResult = FileVerify(strSealFile[i], strCertConext, strp7LocalEncryptFile[i].ToString(), hashAlg, null, 0, 1);
                        if (ExitResult == LocalizedResources.TextResources.GetString(4400))
                        {
                            File.Delete(strSealFile[i]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }
                    // Success requires every document checked in the loop to pass.
                    if (allVerified && ExitResult == LocalizedResources.TextResources.GetString(4400))
                    {
                        resultStr = string.Format(LocalizedResources.TextResources.GetString(5222));
                        this.ShowLog(resultStr);
                        return LocalizedResources.TextResources.GetString(4400);
                    }
                }
                // Reached when DecryptFileEx fails or any entry fails verification; it only logs
                // before falling through to the failure return.
                this.ShowLog(LocalizedResources.TextResources.GetString(2232));
            }
            catch (Exception ee)
            {
                // The outer catch only logs the stack trace and the exception text; the return
                // value comes from the statement after it.
                this.ShowLog(LocalizedResources.TextResources.GetString(4448) + ee.StackTrace + LocalizedResources.TextResources.GetString(2252) + ee.ToString());
            }
            // The one shared failure result for a failed DecryptFileEx call, failed verification
            // and any exception caught by the outer handler.
            return LocalizedResources.TextResources.GetString(4504);
        }
    }
}
