/*
 * Protects one or more files by encrypting each with a fresh random session key, wrapping that key
 * under a chain of certificates chosen by iEncrpytType, and writing the ciphertext, signatures,
 * certificate text and integrity hashes into one output file. It then decrypts and verifies that
 * output before reporting success. Input and certificate checks run first, and each returns its
 * own numeric code string; later outcomes return string-table values. A first pass over the files
 * creates and wraps each key. A second pass derives Windows CryptoAPI keys from the hex keys and
 * streams each file through CryptEncrypt into both the output and a temporary salt file whose hash
 * is embedded later.
 */
using System;

namespace CaContracts
{
    abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// Marked obsolete, so every call site compiles with a warning, and NoInlining keeps the
        /// body out of its callers. Every path returns a string: a literal negative code for input
        /// and certificate checks, or a string-table value for later outcomes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete("即将删除，不推荐使用")]
        public override string CreateLastTBFileExt(string pathlist, int cnt, string newpath, string certfile, string certpass, string certListPath, int certListCnt, int iEncrpytType, int certNeedChainAuth, string theme, string keyword, string seccls, string rescls, string intro, string filetype)
        {
            // Any exception from file I/O or from the helper calls is caught at the end of the
            // method, logged, and answered with the shared failure value.
            try
            {
                ShowLog("进入带有密钥泄漏预案的文件保护");
                // Both the path list and the output path are required, and they are checked before
                // any file access; a null or empty value returns -13341.
                if (string.IsNullOrEmpty(pathlist) || string.IsNullOrEmpty(newpath))
                {
                    return "-13341";
                }
                ShowLog("选择证书:文件加密证书");
                // certNeedChainAuth is later cast to short and passed to signing and verification,
                // and only 0 and 1 are accepted here.
                if (certNeedChainAuth < 0 || certNeedChainAuth > 1)
                {
                    return "-13345";
                }

                // certfile must exist for every encryption type, because its content is always
                // embedded in the output, even when it is not used for wrapping.
                if (!System.IO.File.Exists(certfile))
                {
                    ShowLog("证书文件不存在");
                    return "-13344";
                }

                // All whitespace is stripped so that text wrapped across lines or indented is
                // tested as one continuous string. The stripped text is used only for this check;
                // later calls are given the file path instead.
                string certplaintext = System.IO.File.ReadAllText(certfile).Replace("\r", "").Replace("\n", "")
                    .Replace(" ", "").Replace("\t", "");
                if (!IsCertificateUsable(certplaintext))
                {
                    ShowLog("创建TBFile中新密钥中保存的证书错误");
                    return "-13348";
                }

                // Types 4, 5 and 6 take certListPath as a compactSeparator-joined list of several
                // certificate paths, so it is not tested as a single file. For every other type it
                // must name an existing file, or -13346 is returned.
                if (iEncrpytType != 4 && iEncrpytType != 5 && iEncrpytType != 6)
                {
                    if (!System.IO.File.Exists(certListPath))
                    {
                        ShowLog("证书文件不存在");
                        return "-13346";
                    }
                }
                // These three values are set inside the per-file loop and read after it, so the
                // values written to the output come from the last iteration.
                string certtbfilecontent = "";
                string certxecontent = "";
                string certsn = "";
                // cnt is taken as the file count without comparison to the list; a negative value
                // throws here and lands in the catch.
                string[] paths = new string[cnt];
                string pathstr = pathlist;
                // Splits pathlist on VLidsiswDf into cnt entries, and a separator found at index 0
                // counts as not found. Example with cnt 2 and "a.pdf"+VLidsiswDf+"b.pdf": i=0
                // takes "a.pdf" and keeps "b.pdf"; i=1 finds no separator and takes "b.pdf". If
                // cnt is larger than the number of entries, every extra entry receives the last
                // remainder.
                for (int i = 0; i < cnt; i++)
                {
                    int _index = pathstr.IndexOf(VLidsiswDf);
                    if (_index > 0)
                    {
                        string temp = pathstr.Substring(0, _index);
                        paths[i] = temp;
                        pathstr = pathstr.Substring(_index + VLidsiswDf.Length);
                    }
                    else
                    {
                        paths[i] = pathstr;
                    }
                }
                ShowLog(StringTable.StringTable.GetString2(88110));
                // addedSKArray keeps each file's plaintext hex key for key derivation and for the
                // verification decrypt. checkpassArray holds the wrapped key per file and per
                // device certificate for types 4 to 6, and it is only tested for emptiness.
                // encryptedSKArray is filled for the other types.
                string[] addedSKArray = new string[cnt];
                string[] encryptedSKArray = new string[cnt];
                string[,] checkpassArray = new string[cnt, certListCnt];
                string addingsk = "";
                string checkpass = "";
                string showingPass = "";
                // multiCertSK carries the wrapped key out of the loop; its value after the last
                // iteration is what gets written to the output.
                string multiCertSK = "";
                string signTime = "";
                for (int i = 0; i < cnt; i++)
                {
                    this.ShowLog(StringTable.StringTable.GetString2(83562));
                    // A fresh key is drawn from the cryptographic generator for every file, so no
                    // two files share key material.
                    byte[] skBytes = new byte[64];
                    using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(skBytes);
                    }
                    // The 64 bytes become a 128-character lowercase hex string; for example, bytes
                    // 0xAB 0x01 give "AB-01", then "AB01", then "ab01". Later steps use this hex
                    // text, not the raw bytes, as the key.
                    addingsk = BitConverter.ToString(skBytes).Replace("-", "").ToLowerInvariant();
                    this.ShowLog("生成随机密钥成功");
                    // checkpass and showingPass are overwritten for every file, so the pair
                    // written later to the combined section belongs to the last file only.
                    // showingPass is a SHA-1 hash of the whole plaintext file read into memory.
                    checkpass = NorvoBex.ComFunction.HashStringNew(addingsk);
                    this.ShowLog("计算随机密钥的Hash成功");
                    showingPass = NorvoBex.ComFunction.HashString(System.IO.File.ReadAllBytes(paths[i]), NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    // The certificate text, the root value derived from it and the signing chain
                    // are fetched again for every file, although none of these calls takes the
                    // file as input.
                    certtbfilecontent = this.GetCertEncrypt();
                    string certRootBase64 = this.GeneralEncryTBRCer(certtbfilecontent);
                    certxecontent = this.GetCertConext();
                    this.ShowLog("读取当前证书文件链:" + certxecontent);
                    string certFileSN = this.GetCertContent(certxecontent, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
                    certsn = this.GetCertSN();
                    // The serial check runs only when IsNeedCheckGetCertSN allows it. Colons are
                    // removed and case is folded before comparing, so "0a:1b" and "0A1B" match; a
                    // mismatch returns -13374.
                    if ((this.IsNeedCheckGetCertSN()) && (certFileSN.Replace(":", "").ToUpper() != certsn.Replace(":", "").ToUpper()))
                    {
                        ShowLog("证书验证签发机关错误，证书：" + certFileSN + ",签名:" + certsn);
                        return "-13374";
                    }

                    // For every type except -1, the subject of the certificate being wrapped for
                    // and the subject of the signing chain must both be present and equal. The
                    // empty checks come first, so a failed read gives -13378 or -13380 rather than
                    // the mismatch code -13382.
                    if (iEncrpytType != -1)
                    {
                        string certencIssueDN = this.GetCertContent(certtbfilecontent, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                        string certfileIssueDN = this.GetCertContent(certxecontent, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
                        if (string.IsNullOrEmpty(certencIssueDN))
                        {
                            ShowLog("被签名证书根证书，获取失败");
                            return "-13378";
                        }
                        if (string.IsNullOrEmpty(certfileIssueDN))
                        {
                            ShowLog("文件签名证书根证书，获取失败");
                            return "-13380";
                        }
                        if (certencIssueDN != certfileIssueDN)
                        {
                            ShowLog("证书签发机构不同，被签名证书根证书颁发机构:" + certencIssueDN + ",文件签名证书颁发机构:" + certfileIssueDN);
                            return "-13382";
                        }
                    }
                    string addencsk = "";
                    // Each GetEncryptSK call takes the previous output as its input, so layers are
                    // added innermost first and must be removed in reverse order. Type -1 wraps
                    // only under certfile.
                    if (iEncrpytType == -1)
                    {
                        this.ShowLog("当前是middle文件，创建tbfile无法指定加密方式，将使用pdfkeeper证书对随机密钥加密");
                        addencsk = GetEncryptSK(addingsk, certfile);
                        if (string.IsNullOrEmpty(addencsk))
                        {
                            this.ShowLog("使用pdfkeeper加密随机密钥失败");
                            return "-13420";
                        }
                    }
                    else
                    {
                        // Type 0 stores the hex key with no wrapping at all.
                        if (iEncrpytType == 0)
                        {
                            this.ShowLog("指明给随机密钥不使用任何加密保护");
                            addencsk = addingsk;
                        }
                        else if (iEncrpytType == 1)
                        {
                            // Type 1 wraps only under the root value. An empty result is not
                            // tested here; the -13364 test after the branch catches it.
                            this.ShowLog("指明给随机密钥使用被验证的包含签名的CA证书进行加密保护");
                            this.ShowLog("指明被验证证书：" + certtbfilecontent);
                            if (string.IsNullOrEmpty(certRootBase64))
                            {
                                this.ShowLog("被签名证书的根证书不可以为空");
                                return "-13402";
                            }
                            addencsk = GetEncryptSK(addingsk, certRootBase64);
                        }
                        else if (iEncrpytType == 2)
                        {
                            // Type 2 wraps under certfile, then wraps that output under the root
                            // value.
                            this.ShowLog("指明给随机密钥使用即验证证书pdfkeeper证书，又使用包含签名的证书进行加密保护");
                            addencsk = GetEncryptSK(addingsk, certfile);
                            if (string.IsNullOrEmpty(addencsk))
                            {
                                this.ShowLog("使用pdfkeeper加密随机密钥失败");
                                return "-13420";
                            }
                            this.ShowLog("指明被验证证书：" + certtbfilecontent);
                            if (string.IsNullOrEmpty(certRootBase64))
                            {
                                this.ShowLog("被签名证书的根证书不可以为空");
                                return "-13402";
                            }
                            addencsk = GetEncryptSK(addencsk, certRootBase64);
                        }
                        else if (iEncrpytType == 3)
                        {
                            // Type 3 adds three layers: the single certificate at certListPath,
                            // then certfile, then the root value. Each step returns its own code
                            // before the next step runs.
                            this.ShowLog("指明给随机密钥使用：加密机中的证书+pdfkeeper证书加密");
                            addencsk = GetEncryptSK(addingsk, certListPath);
                            if (string.IsNullOrEmpty(addencsk))
                            {
                                this.ShowLog("加密机加密对称密钥失败");
                                return "-13474";
                            }
                            addencsk = GetEncryptSK(addencsk, certfile);
                            if (string.IsNullOrEmpty(addencsk))
                            {
                                this.ShowLog("使用pdfkeeper加密随机密钥失败");
                                return "-13420";
                            }
                            this.ShowLog("指明被验证证书：" + certtbfilecontent);
                            if (string.IsNullOrEmpty(certRootBase64))
                            {
                                this.ShowLog("被签名证书的根证书不可以为空");
                                return "-13402";
                            }
                            addencsk = GetEncryptSK(addencsk, certRootBase64);
                        }
                        else if ((iEncrpytType == 4) || (iEncrpytType == 5) || (iEncrpytType == 6))
                        {
                            // Types 4 to 6 wrap the same hex key separately for each certificate
                            // in certListPath. If the list is empty or certListCnt is not
                            // positive, nothing is wrapped and multiCertSK keeps its earlier
                            // value.
                            if (!string.IsNullOrEmpty(certListPath) && certListCnt > 0)
                            {
                                this.ShowLog("指明给随机密钥使用多个加密机的证书, 加密方式:" + iEncrpytType.ToString());
                                string[] certPath = new string[certListCnt];
                                string certlist = certListPath;
                                string addMultiCert = "";
                                // Splits certListPath on compactSeparator the same way as the path
                                // list. Example with certListCnt 3 and
                                // "d1.cer"+separator+"d2.cer": j=0 takes d1.cer; j=1 finds no
                                // separator, takes d2.cer, and the test below lowers certListCnt
                                // to 2 and stops.
                                for (int j = 0; j < certListCnt; j++)
                                {
                                    int cert_index = certlist.IndexOf(compactSeparator);
                                    if (cert_index > 0)
                                    {
                                        certPath[j] = certlist.Substring(0, cert_index);
                                        certlist = certlist.Substring(cert_index + compactSeparator.Length);
                                    }
                                    else
                                    {
                                        certPath[j] = certlist;
                                    }
                                    this.ShowLog("加密机证书路径" + certPath[j]);
                                    // A missing device certificate returns a string-table value
                                    // instead of a numeric code.
                                    if (!System.IO.File.Exists(certPath[j]))
                                    {
                                        ShowLog("证书文件不存在");
                                        return StringTable.StringTable.GetString2(88464);
                                    }
                                    else
                                    {
                                        // Each device certificate wraps the original hex key, not
                                        // a previous layer; the type then decides which outer
                                        // layers are added to that copy.
                                        multiCertSK = GetEncryptSK(addingsk, certPath[j]);
                                        if (string.IsNullOrEmpty(multiCertSK))
                                        {
                                            ShowLog("加密机加密对称密钥失败");
                                            return "-13474";
                                        }
                                        // Type 4 adds certfile as the only outer layer.
                                        if (iEncrpytType == 4)
                                        {
                                            this.ShowLog("合并新加密后的对称密钥：" + certfile);
                                            multiCertSK = GetEncryptSK(multiCertSK, certfile);
                                            if (string.IsNullOrEmpty(multiCertSK))
                                            {
                                                this.ShowLog("使用pdfkeeper加密随机密钥失败");
                                                return "-13420";
                                            }
                                        }
                                        else if (iEncrpytType == 5)
                                        {
                                            //使用加密机证书和PDFkeeper证书加密
                                            this.ShowLog("合并新加密后的对称密钥：" + certfile);
                                            // Type 5 adds certfile and then the root value outside
                                            // the device layer.
                                            multiCertSK = GetEncryptSK(multiCertSK, certfile);
                                            if (string.IsNullOrEmpty(multiCertSK))
                                            {
                                                this.ShowLog("使用pdfkeeper加密随机密钥失败");
                                                return "-13420";
                                            }
                                            this.ShowLog(StringTable.StringTable.GetString2(88570));
                                            this.ShowLog("指明被验证证书：" + certtbfilecontent);
                                            if (string.IsNullOrEmpty(certRootBase64))
                                            {
                                                this.ShowLog("被签名证书的根证书不可以为空");
                                                return "-13402";
                                            }
                                            multiCertSK = GetEncryptSK(multiCertSK, certRootBase64);
                                        }
                                        else if (iEncrpytType == 6)
                                        {   //使用加密机证书和签章人的证书加密
                                            // Type 6 skips certfile and adds only the root value
                                            // outside the device layer.
                                            this.ShowLog(StringTable.StringTable.GetString2(88590));
                                            this.ShowLog("指明被验证证书：" + certtbfilecontent);
                                            if (string.IsNullOrEmpty(certRootBase64))
                                            {
                                                this.ShowLog("被签名证书的根证书不可以为空");
                                                return "-13402";
                                            }
                                            multiCertSK = GetEncryptSK(multiCertSK, certRootBase64);
                                        }
                                    }
                                    // Wrapped keys are joined in list order. Whether a separator
                                    // follows is decided by comparing j with certListCnt before
                                    // that count may be lowered below.
                                    addMultiCert += multiCertSK;
                                    if (j != certListCnt - 1)
                                    {
                                        addMultiCert += compactSeparator;
                                    }
                                    // This copy is kept only for the emptiness test after the
                                    // branch.
                                    checkpassArray[i, j] = multiCertSK;
                                    //cer后面肯定有空格，判断失败就认为后面没有了
                                    if (cert_index < 0)
                                    {
                                        // The lowered certListCnt also shortens the device loop
                                        // for every later file and the emptiness test, so all
                                        // files use the same count once the end of the list is
                                        // found.
                                        certListCnt = j + 1;
                                        break;
                                    }
                                }
                                // multiCertSK now holds this file's joined, wrapped device keys.
                                multiCertSK = addMultiCert;
                            }
                        }
                    }

                    // For the single-chain types an empty result returns -13364. This includes any
                    // type value outside -1 to 6, because none of the branches sets addencsk for
                    // it.
                    if (!((iEncrpytType == 4) || (iEncrpytType == 5) || (iEncrpytType == 6)))
                    {
                        if (string.IsNullOrEmpty(addencsk))
                        {
                            ShowLog("获取加密对称密钥为空,加密类型" + iEncrpytType.ToString() + StringTable.StringTable.GetString2(88648));
                            return "-13364";
                        }
                        encryptedSKArray[i] = addencsk;
                        multiCertSK = addencsk;
                    }
                    else
                    {
                        // For types 4 to 6, every wrapped key up to the possibly lowered
                        // certListCnt must be non-empty.
                        for (int j = 0; j < certListCnt; j++)
                        {
                            if (string.IsNullOrEmpty(checkpassArray[i, j]))
                            {
                                ShowLog("获取加密对称密钥为空,加密类型" + iEncrpytType.ToString());
                                return StringTable.StringTable.GetString2(88464);
                            }
                        }
                    }
                    // The plaintext hex key is recorded only after every wrapping check for this
                    // file has passed.
                    addedSKArray[i] = addingsk;
                }

                this.ShowLog("开始接受签章数据");
                // An existing output file is removed first; if the delete fails, -13475 is
                // returned before anything is created.
                if (System.IO.File.Exists(newpath))
                {
                    this.ShowLog("存在同名文件，现在进行删除");
                    try
                    {
                        System.IO.File.Delete(newpath);
                    }
                    catch (Exception e)
                    {
                        this.ShowLog("删除文件失败");
                        this.ShowLog("错误信息" + e.Message + ",调用栈" + e.StackTrace);
                        return "-13475";
                    }
                }
                //create middle file used for salt
                string tempSaltTbfilePath = newpath + ".salttemp";
                // The two streams are written together. newpath receives the full structured
                // output, while the .salttemp file receives only the Base64 ciphertext, so that
                // its hash can be embedded later.
                System.IO.FileStream fs = System.IO.File.Open(newpath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                System.IO.FileStream subtempfs = System.IO.File.Open(tempSaltTbfilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                this.ShowLog(StringTable.StringTable.GetString2(84846));
                // Each WriteXmlSection call pairs a string-table entry with a value, while
                // WriteUtf8Text writes fixed text as it is.
                WriteUtf8Text(fs, StringTable.StringTable.GetString2(84862));
                WriteUtf8Text(fs, StringTable.StringTable.GetString2(84946));
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85078), theme);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85108), keyword);
                // certsn here is the serial read during the last loop iteration.
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85168), certsn);

                string tempmsg = string.Format(StringTable.StringTable.GetString2(88730));
                this.ShowLog(tempmsg);
                WriteUtf8Text(fs, StringTable.StringTable.GetString2(85254));

                // pu is the CryptoAPI provider handle that every hash and key below shares; it is
                // released after the encryption loop.
                IntPtr pu = IntPtr.Zero;

                this.ShowLog("读取当前证书");
                // Tries the primary provider with each flag set in turn and stops at the first
                // success. Only after all four fail does it try the fallback provider type. The
                // outcome is checked through the derived keys below.
                if (!CryptAcquireContextW(ref pu, null, null, AcquireFlagsPrimary, 0U) &&
                    !CryptAcquireContextW(ref pu, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne) &&
                    !CryptAcquireContextW(ref pu, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo) &&
                    !CryptAcquireContextW(ref pu, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                {
                    CryptAcquireContextW(ref pu, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
                }
                this.ShowLog("开始计算TBFILE创建密钥摘要");
                //make tbfile create key str
                IntPtr pcpPu1 = IntPtr.Zero;
                IntPtr pbHandle1 = IntPtr.Zero;
                IntPtr[] pbHandlePoint = new IntPtr[cnt];
                // Derives one CryptoAPI key per file from its hex key. The 128 hex characters fill
                // the 128-byte buffer exactly, each stored as its ASCII code. All 128 bytes are
                // hashed with HashAlgorithmId, and CryptDeriveKey then builds a KeyAlgorithmId key
                // from that hash.
                for (int i = 0; i < cnt; i++)
                {
                    // Only CryptDeriveKey's result is tested. A failed context, a failed hash
                    // creation or a failed hashing step shows up as a failed derivation.
                    CryptCreateHash(pu, HashAlgorithmId, 0U, 0U, ref pcpPu1);
                    byte[] pcbPubkey1 = new byte[128];
                    for (int j = 0; j < addedSKArray[i].Length; j++)
                    {
                        pcbPubkey1[j] = (byte)(addedSKArray[i][j]);
                    }
                    CryptHashData(pcpPu1, pcbPubkey1, (uint)(pcbPubkey1.Length), 0U);
                    bool keyDerived = CryptDeriveKey(pu, KeyAlgorithmId, pcpPu1, 0U, ref pbHandle1);
                    // The hash is destroyed before the result is tested, so it is freed on both
                    // the success path and the failure path.
                    CryptDestroyHash(pcpPu1);
                    // On failure, the provider and both streams are closed and the string-table
                    // failure value is returned. newpath and the .salttemp file stay on disk with
                    // what has been written so far.
                    if (!keyDerived)
                    {
                        if (pu != IntPtr.Zero)
                        {
                            CryptReleaseContext(pu, 0U);
                        }
                        fs.Close();
                        subtempfs.Close();
                        return StringTable.StringTable.GetString2(69826);
                    }
                    pbHandlePoint[i] = pbHandle1;
                }

                // Files after the first are preceded by VLidsiswDf in newpath only, so the salt
                // file holds the Base64 ciphertext of all files back to back.
                for (int i = 0; i < cnt; i++)
                {
                    if (i > 0)
                    {
                        WriteUtf8Text(fs, VLidsiswDf);
                    }
                    // Each read takes at most 777 - 9 = 768 bytes, and CryptEncrypt is given 777
                    // as the buffer length it may fill. A 768-byte chunk is 256 groups of three
                    // bytes and gives 1024 Base64 characters, within the 1200-byte output buffer.
                    int MAX_READ_BUFFER = 777;
                    byte[] pbData = new byte[MAX_READ_BUFFER];
                    byte[] pbBase64 = new byte[1200];

                    int dwCountReaded = 0;
                    int dwCountReadedAll = 0;

                    // The length is read up front, and the running total is compared against it to
                    // decide which call passes the final flag. Example: a 1000-byte file gives a
                    // 768-byte read encrypted with final false, then a 232-byte read that brings
                    // the total to 1000 and is encrypted with final true.
                    long flen = new System.IO.FileInfo(paths[i]).Length;
                    System.IO.FileStream infs = System.IO.File.Open(paths[i], System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                    do
                    {
                        dwCountReaded = infs.Read(pbData, 0, MAX_READ_BUFFER - 9);
                        // A zero-length file breaks out at its first read, so nothing is written
                        // for it and CryptEncrypt is never called.
                        if (0 == dwCountReaded)
                            break;
                        dwCountReadedAll += dwCountReaded;
                        if (dwCountReadedAll < flen)
                        {
                            CryptEncrypt(pbHandlePoint[i], IntPtr.Zero, false, 0, pbData, ref dwCountReaded, MAX_READ_BUFFER);
                        }
                        else
                        {
                            CryptEncrypt(pbHandlePoint[i], IntPtr.Zero, true, 0, pbData, ref dwCountReaded, MAX_READ_BUFFER);
                        }
                        // dwCountReaded changes meaning three times: first the bytes read, then
                        // the ciphertext length after CryptEncrypt, then the Base64 length written
                        // to both streams.
                        dwCountReaded = NorvoBex.ComFunction.Base64Enc(pbData, pbBase64, dwCountReaded);
                        fs.Write(pbBase64, 0, dwCountReaded);
                        subtempfs.Write(pbBase64, 0, dwCountReaded);
                    }
                    while (dwCountReadedAll < flen);
                    infs.Close();
                }
                // The salt file is closed here so that HashFile can read it further down.
                subtempfs.Close();

                if (pbHandle1 != IntPtr.Zero)
                    CryptDestroyKey(pbHandle1);
                // The provider is released once every file is encrypted, while the main stream
                // stays open for the remaining sections.
                if (pu != IntPtr.Zero)
                    CryptReleaseContext(pu, 0U);

                WriteUtf8Text(fs, StringTable.StringTable.GetString2(85412));

                this.ShowLog("计算摘要创建成功");
                WriteUtf8Text(fs, StringTable.StringTable.GetString2(87442));
                string[] showingPassList = new string[cnt];
                string newstr = "";
                // Signs each plaintext file with SignFileWithSha1, using certNeedChainAuth as the
                // chain flag. The signatures are joined with VLidsiswDf both in the output and in
                // newstr, and the hash of newstr becomes the next section.
                for (int i = 0; i < cnt; i++)
                {
                    if (i > 0)
                    {
                        newstr += VLidsiswDf;
                        WriteUtf8Text(fs, VLidsiswDf);
                    }
                    showingPassList[i] = SignFileWithSha1(paths[i].ToString(), (short)certNeedChainAuth);
                    newstr += showingPassList[i];
                    WriteUtf8Text(fs, showingPassList[i]);
                }
                WriteUtf8Text(fs, StringTable.StringTable.GetString2(87488));
                signTime = NorvoBex.ComFunction.HashString(newstr);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85672), signTime);

                // Three certificate texts are embedded: the one read from certfile, the one the
                // keys were wrapped for, and the signing chain.
                string certTBcontent = NorvoBex.ComFunction.GetCertContent(certfile);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85724), certTBcontent);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85766), certtbfilecontent);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85808), certxecontent);

                WriteUtf8Text(fs, StringTable.StringTable.GetString2(87540));
                // The wrapped key text is written raw between two fixed markers, not through
                // WriteXmlSection.
                WriteUtf8Text(fs, multiCertSK);
                WriteUtf8Text(fs, StringTable.StringTable.GetString2(87578));
                // For types 4 to 6 multiCertSK holds the joined device-wrapped keys. For other
                // types it holds the wrapped session key, and this section's hash is computed
                // from it.
                string tempFileHash = NorvoBex.ComFunction.HashString(multiCertSK);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85870), tempFileHash);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85914), seccls);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85938), rescls);
                string unitName = this.GetCertUnitName();
                WriteXmlSection(fs, StringTable.StringTable.GetString2(85966), unitName);
                // createTime is formatted with a string-table pattern and reused as a prefix for
                // the machine-key, intro and completion hashes, so all three hashes change with
                // the creation time.
                string createTime = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(fs, StringTable.StringTable.GetString2(86028), createTime);
                string machineKey = this.GetCurrentMachineKey();
                WriteXmlSection(fs, StringTable.StringTable.GetString2(86052), machineKey);
                string machineKeyHash = createTime + machineKey;
                machineKeyHash = NorvoBex.ComFunction.HashString(machineKeyHash);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(86076), machineKeyHash);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(86108), intro);
                string introHash = createTime + intro;
                introHash = NorvoBex.ComFunction.HashString(introHash);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(86126), introHash);

                // Pairs the key hash and the plaintext hash of the last file processed, joined by
                // a fixed string-table separator.
                string tempBizComb = checkpass + StringTable.StringTable.GetString2(86152) + showingPass;
                WriteXmlSection(fs, StringTable.StringTable.GetString2(86162), tempBizComb);

                // The salt file is hashed with SHA-1 and deleted before the result is written, so
                // only its hash remains.
                string tempFileSaltHash = NorvoBex.ComFunction.HashFile(tempSaltTbfilePath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                System.IO.File.Delete(tempSaltTbfilePath);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(86230), tempFileSaltHash);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));

                // The summary joins the salt hash, the joined signatures, both classification
                // values and the unit name with a single string-table separator and ends with a
                // fixed suffix. It is then passed to EncryptStr together with a fixed string-table
                // value.
                string tempSummary = tempFileSaltHash + StringTable.StringTable.GetString2(68794) + newstr + StringTable.StringTable.GetString2(68794) + seccls + StringTable.StringTable.GetString2(68794) + rescls + StringTable.StringTable.GetString2(68794) + unitName + StringTable.StringTable.GetString2(86272);
                string encBizComb = this.EncryptStr(StringTable.StringTable.GetString2(86306), tempSummary);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(86338), encBizComb);

                WriteXmlSection(fs, StringTable.StringTable.GetString2(86356), StringTable.StringTable.GetString2(69826));

                WriteXmlSection(fs, StringTable.StringTable.GetString2(86376), filetype);

                // The completion hash covers createTime, the same string-table value written in
                // the section above, and filetype.
                string tempCompleteSignTime = createTime + StringTable.StringTable.GetString2(69826) + filetype;
                string completeSignTime = NorvoBex.ComFunction.HashString(tempCompleteSignTime);
                WriteXmlSection(fs, StringTable.StringTable.GetString2(86402), completeSignTime);

                WriteUtf8Text(fs, StringTable.StringTable.GetString2(86436));

                // The output is flushed and closed before decryption, because DecryptFileEx opens
                // newpath again.
                fs.Flush();
                fs.Close();
                this.ShowLog("创建TBFile成功");

                tempmsg = string.Format("尝试解密生成的TBFile");
                this.ShowLog(tempmsg);

                // Builds the decryption inputs: one temp path per file and the plaintext hex keys,
                // both joined with VLidsiswDf in the same order as the encrypted files. For
                // example, newpath "out.tb" and i 0 give "out.tb0.filedecrypttemp".
                string[] valueTempAry = new string[cnt];
                string valueTempStr = "";
                string valueIvStr = "";
                for (int i = 0; i < cnt; i++)
                {
                    string valueTemp = newpath + i.ToString() + ".filedecrypttemp";
                    valueTempAry[i] = valueTemp;
                    valueTempStr += valueTemp;
                    valueIvStr += addedSKArray[i];
                    if (i != cnt - 1)
                    {
                        valueTempStr += VLidsiswDf;
                        valueIvStr += VLidsiswDf;
                    }
                }
                // The keys are passed in their hex form, the same text the CryptoAPI keys were
                // derived from.
                if (this.DecryptFileEx(newpath, valueTempStr, valueIvStr, cnt, null) == true)
                {
                    tempmsg = string.Format("开始校验解密后的文件是否一致");
                    this.ShowLog(tempmsg);
                    //if decryp success then verify file hash
                    string colok = "";
                    bool allVerified = true;
                    // Each decrypted copy is checked against the signing chain and its own
                    // signature. Copies that pass are deleted; copies that fail stay on disk and
                    // set allVerified to false.
                    for (int i = 0; i < cnt; i++)
                    {
                        colok = this.FileVerify(valueTempAry[i], certxecontent, showingPassList[i].ToString(), (short)certNeedChainAuth, null, 0, 1);
                        if (colok == StringTable.StringTable.GetString2(11324))
                        {
                            System.IO.File.Delete(valueTempAry[i]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }
                    // Success needs every file to be verified. The extra colok test also rejects
                    // cnt 0, where no verification runs and colok stays empty.
                    if (allVerified && colok == StringTable.StringTable.GetString2(11324))
                    {
                        tempmsg = string.Format(StringTable.StringTable.GetString2(87742));
                        this.ShowLog(tempmsg);
                        return StringTable.StringTable.GetString2(11324);
                    }
                }
                // Reached when decryption or any verification fails; control then falls through to
                // the shared failure return.
                this.ShowLog("校验文件失败");
            }
            catch (Exception ew)
            {
                // The exception is logged with its message and stack trace and then shares the
                // failure return below.
                this.ShowLog(StringTable.StringTable.GetString2(86994) + ew.Message + ",调用栈" + ew.StackTrace);
            }
            // The same string-table value is returned for a failed key derivation, a failed
            // decryption or verification, and any exception, so the return value alone does not
            // tell these cases apart.
            return StringTable.StringTable.GetString2(69826);
        }
    }
}
