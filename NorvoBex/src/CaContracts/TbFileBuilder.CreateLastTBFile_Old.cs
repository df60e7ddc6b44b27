/*
 * Builds an encrypted container file from a source file and proves it can be read back. The method
 * first validates its arguments, the key list file and the certificates. It then creates a random
 * session key and wraps it in the layering that `ver` selects. Next it encrypts the source in
 * blocks through a CryptoAPI key derived from that session key, writing each block as Base64 to
 * the destination and to a temporary copy. It then appends a run of tagged sections: signature,
 * hashes, certificates, the wrapped key, and hashes bound to the creation time. Finally it
 * decrypts the result and verifies it, and returns the string for `StringTable` id 11324 only when
 * that check passes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using NorvoBex;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace CaContracts
{
    using StringTable = global::StringTable.StringTable;
    internal abstract partial class TbFileBuilder : CABase
    {
        /// <summary>
        /// Returns a `StringTable` message instead of throwing: id 11324 means success, and any
        /// other string names the step that failed. The `ver` argument picks how the session key is
        /// wrapped, and `ver == 0` hands the whole job to `CreateLastTBFileNoEnCryt`.
        /// </summary>
        [Obsolete("即将删除，不推荐使用")]
        public override string CreateLastTBFile_Old(string SourceFile, string DestFile, string keylistpath, int ver, Int16 encrypt, string certOrgCode, string certUserName, string certDepartCode, string certDepatName, string certMachineCode, string unitUserName, string unitLevel)
        {
            // Any exception thrown in the body is only logged by the outer catch, and the method
            // then falls through to the generic failure string 69826.
            try
            {
                ShowLog("Alvorio_Z1_1计算源文件摘要");
                ShowLog("Alvorio_Z1_2产生文件随机密钥");
                ShowLog("Alvorio_Z1_3验证证书 SourceFile =" + SourceFile);

                string TBStr;
                string certBase64 = "";
                string strEncryptCertBase64 = "";

                // Both paths are required, and a null or empty one returns 83330 before any file
                // is touched.
                if (string.IsNullOrEmpty(SourceFile) || string.IsNullOrEmpty(DestFile))
                {
                    return StringTable.GetString2(83330);
                }
                ShowLog("Alvorio_Z1_4验证TB文件生成类型");
                // Only 0 and 1 are accepted, and the value is later passed unchanged to
                // `SignFileWithSha1` and `FileVerify`.
                if (encrypt < 0 || encrypt > 1)
                {
                    return StringTable.GetString2(83380);
                }
                // The key list must exist for every `ver`, because its content is always written
                // into a section further down. A null path also fails here, since `File.Exists`
                // returns false for null.
                if (!File.Exists(keylistpath))
                {
                    ShowLog("Alvorio_Z1_8提示文件不存在 = EpPubFun.FileOps.FileExists(keylistpath)");
                    return StringTable.GetString2(83432);
                }
                // The replacements flatten the key list to one line without quotes. Escaped quotes
                // are removed before plain quotes, so `a\"b` becomes `ab`; the opposite order
                // would leave `a\b`.
                string strKeylistContent = File.ReadAllText(keylistpath).Replace("\r", "").Replace("\n", "").Replace("\\\"", "").Replace("\"", "");
                // `ver` 0 and 1 skip the usability check, while -1, 2, 3 and any other value must
                // pass `IsCertificateUsable` on the flattened content.
                if (ver != 0 && ver != 1 && !IsCertificateUsable(strKeylistContent))
                {
                    return StringTable.GetString2(83448);
                }
                ShowLog("Alvorio_Z1_6验证TB文件版本");
                //产生随机秘钥用于加密文件
                string strEncryptKey = System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "");
                ShowLog("Alvorio_Z1_7产生文件随机密钥HashStringNew strEncryptKey = ");
                // This hash of the session key is stored later inside `fileHashInfo`, next to the
                // source digest.
                string strEncryptKeyHash = ComFunction.HashStringNew(strEncryptKey);
                //计算文件的摘要
                ShowLog("Alvorio_Z1_8开始计算源文件的摘要");
                // The SHA1 digest is taken from the plaintext before any encryption, and the
                // stream is closed so the file can be opened again for the encryption pass.
                FileStream sourceStream = new FileStream(SourceFile, FileMode.Open, FileAccess.Read);
                string sourceFileHash = ComFunction.Hash(sourceStream, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                sourceStream.Close();
                UpdateProgressBar("开始计算源文件的摘要...", 5);
                ShowLog("Alvorio_Z1_9开始计算源文件的摘要完毕");
                string encryStrEncryptedCertSN = "";
                // Narrowing to `short` and back leaves -1 to 3 unchanged, while a value outside
                // the 16-bit range wraps around; for example, 65537 becomes 1.
                ver = (short)ver;
                ShowLog("Alvorio_Z1_10验证证书是否不为空 ！=-1 =" + ver.ToString());

                // The configuration file is deleted before the certificate calls run, so if it
                // exists when checked for `ver` 2 and 3, it was written during this call. If it
                // cannot be deleted, a fixed message is returned.
                string openSslConfigPath = Application.StartupPath + StringTable.GetString2(83610);
                try
                {
                    if (File.Exists(openSslConfigPath))
                    {
                        File.Delete(openSslConfigPath);
                    }
                }
                catch (Exception)
                {
                    ShowLog("Alvorio_Z1_11使用OPENSSL证书签名失败，删除openssl.cfg文件失败！");
                    return "无权删除此程序生成的openssl.cfg文件，或者openssl.cfg正在使用。";

                }
                // Two certificates are fetched as Base64: the encryption certificate and the one
                // used for serial and subject checks. Both are also written into the output later.
                strEncryptCertBase64 = GetCertEncrypt();
                certBase64 = GetCertConext();
                ShowLog("Alvorio_Z1_10FileVerify certBase64 22222  certBase64 = " + certBase64);
                //验证证书是否一致
                string _strtmp_SN = GetCertContent(certBase64, AlvorioCAType.X509Struct.SERIALNUMBER);

                string mySN = GetCertSN();
                // The serial numbers are compared ignoring spaces and case, so "0a 1b" matches
                // "0A1B". The comparison runs only when `IsNeedCheckGetCertSN` returns true.
                if (IsNeedCheckGetCertSN() && _strtmp_SN.Replace(" ", "").ToUpper() != mySN.Replace(" ", "").ToUpper())
                {
                    ShowLog("Alvorio_Z1_13 FileVerify验证证书证书失败_strtmp_SN = " + _strtmp_SN + " mySN =" + mySN);
                    return StringTable.GetString2(83862);
                }
                // For every `ver` except -1, both certificates must have a non-empty subject and
                // the two subjects must be equal.
                if (ver != -1)
                {
                    string _strtmp_SubjectEncrypt = GetCertContent(strEncryptCertBase64, AlvorioCAType.X509Struct.SUBJECT);
                    string _strtmp_Subject = GetCertContent(certBase64, AlvorioCAType.X509Struct.SUBJECT);
                    if (string.IsNullOrEmpty(_strtmp_SubjectEncrypt))
                    {
                        ShowLog("Alvorio_Z1_14 验证自己的证书交换证书错误_strtmp_SubjectEncrypt = ");
                        return StringTable.GetString2(83938);
                    }
                    if (string.IsNullOrEmpty(_strtmp_Subject))
                    {
                        ShowLog("Alvorio_Z1_15 验证自己的证书错误_strtmp_Subject = ");
                        return StringTable.GetString2(84014);
                    }
                    if (_strtmp_SubjectEncrypt != _strtmp_Subject)
                    {
                        ShowLog("Alvorio_Z1_16 验证证书是不是交换证书错误_strtmp_SubjectEncrypt = " + _strtmp_SubjectEncrypt + " _strtmp_Subject =" + _strtmp_Subject);
                        return StringTable.GetString2(84136);
                    }
                }

                // `ver` -1 wraps the key once with the key list, and a null or empty result counts
                // as failure. `ver` 0 returns whatever `CreateLastTBFileNoEnCryt` returns. Any
                // value not listed leaves `encryStrEncryptedCertSN` empty, and that empty value is
                // what gets written to the output.
                if(ver == -1)
                {
                    ShowLog("Alvorio_Z1_17验证是不是自签名的证书体系 ver == -1");
                    encryStrEncryptedCertSN = GetEncryptSK(strEncryptKey, keylistpath);
                    //验证自签名是否成功
                    if (string.IsNullOrEmpty(encryStrEncryptedCertSN))
                    {
                        ShowLog("Alvorio_Z1_18 自签名是否成功");
                        return StringTable.GetString2(84204);
                    }
                }
                else if (ver == 0)
                {
                    return CreateLastTBFileNoEnCryt(SourceFile, DestFile, keylistpath, encrypt, certOrgCode, certUserName,
                        certDepartCode, certDepatName, certMachineCode, unitLevel, unitUserName);
                }
                else if (ver == 1)
                {
                    ShowLog("Alvorio_Z1_20验证是不是多态以前单纯加密TB文件的方式 ver == 1");
                    // The empty second argument selects wrapping without the key list, and the
                    // next check confirms that unwrapping gives back the exact session key.
                    encryStrEncryptedCertSN = GetEncryptSK(strEncryptKey, "");

                    //验证单纯的加密TB文件，用单秘钥加密，单秘钥解密的方法验证
                    ShowLog("Alvorio_Z1_21验证单纯的加密TB文件，用单秘钥加密，单秘钥解密的方法验证");
                    if (GetDecryptSK(encryStrEncryptedCertSN) != strEncryptKey)
                    {
                        ShowLog("Alvorio_Z1_22验证单纯的加密TB文件，用单秘钥加密，单秘钥解密的方法验证失败");
                        return StringTable.GetString2(84412);
                    }
                }
                else if (ver == 2)
                {
                    ShowLog("Alvorio_Z1_23验证是不是加签证书的方式生成TB文件 ver == 2");
                    // `encryptedKey` keeps the inner, key-list-wrapped value so the outer layer
                    // added below can be checked against it.
                    string encryptedKey = encryStrEncryptedCertSN = GetEncryptSK(strEncryptKey, keylistpath);

                    if (string.IsNullOrEmpty(encryStrEncryptedCertSN))
                    {
                        ShowLog("Alvorio_Z1_18 自签名是否成功");
                        return StringTable.GetString2(84204);
                    }
                    // The outer layer is added with an empty key list argument, and only this
                    // outer layer is round-trip checked.
                    encryStrEncryptedCertSN = GetEncryptSK(encryStrEncryptedCertSN,"");
                    //验证加密加签名的TB文件
                    ShowLog("Alvorio_Z1_24验证加密加签名的TB文件");
                    if (GetDecryptSK(encryStrEncryptedCertSN) != encryptedKey)
                    {
                        ShowLog("Alvorio_Z1_22验证单纯的加密TB文件，用单秘钥加密，单秘钥解密的方法验证失败");
                        return StringTable.GetString2(84412);
                    }
                }
                else if (ver == 3)
                {
                    string encryptedKey = "";
                    //验证原生签名和外部签名
                    ShowLog("Alvorio_Z1_25验证原生签名和外部签名");
                    // This is the reverse of `ver` 2: the inner layer is wrapped without the key
                    // list and checked against the plain key first, then wrapped again with the
                    // key list.
                    encryptedKey = encryStrEncryptedCertSN = GetEncryptSK(strEncryptKey, "");
                    ShowLog(StringTable.GetString2(84568));
                    if (GetDecryptSK(encryptedKey) != strEncryptKey)
                    {
                        ShowLog(StringTable.GetString2(84618));
                        return StringTable.GetString2(84412);
                    }

                    encryStrEncryptedCertSN = GetEncryptSK(encryStrEncryptedCertSN, keylistpath);

                    if (string.IsNullOrEmpty(encryStrEncryptedCertSN))
                    {
                        ShowLog("Alvorio_Z1_18 自签名是否成功");
                        return StringTable.GetString2(84204);
                    }

                }

                UpdateProgressBar(StringTable.GetString2(84698), 10);
                TBStr = string.Format(StringTable.GetString2(84732), new object[0]);
                ShowLog(TBStr);

                // An existing destination file is removed first, and if the removal fails the
                // method returns 84818 without creating anything.
                if (File.Exists(DestFile))
                {
                    ShowLog("Alvorio_Z1_31目标文件存在,删除目前文件");
                    try
                    {
                        File.Delete(DestFile);
                    }
                    catch (Exception exc)
                    {
                        ShowLog("Alvorio_Z1_32 删除目标文件时异常");
                        ShowLog("Alvorio_Z1_33 异常信息为: " + exc.Message + "StackTrace" + exc.StackTrace);
                        return StringTable.GetString2(84818);
                    }
                }
                // The temporary file receives the same Base64 ciphertext as the destination, and
                // its hash is later stored as a section of its own.
                string tempHashFile = DestFile + StringTable.GetString2(84834);
                //第一层
                FileStream fs_tb = File.Open(DestFile, FileMode.Create, FileAccess.Write);
                FileStream fs_temp = File.Open(tempHashFile, FileMode.Create, FileAccess.Write);
                ShowLog("新建目标文件");
                WriteUtf8Text(fs_tb, StringTable.GetString2(84862));
                WriteUtf8Text(fs_tb, StringTable.GetString2(84946));
                WriteXmlSection(fs_tb, StringTable.GetString2(85078), certOrgCode);
                WriteXmlSection(fs_tb, StringTable.GetString2(85108), certUserName);
                ShowLog("文件TBS1公司编号P7");
                WriteXmlSection(fs_tb, StringTable.GetString2(85168), mySN);
                TBStr = string.Format(StringTable.GetString2(85200), new object[0]);
                ShowLog(TBStr);
                WriteUtf8Text(fs_tb, StringTable.GetString2(85254));
                //第二层，产生计算摘要
                IntPtr csp_handle = IntPtr.Zero;
                ShowLog("初始化摘要句柄");
                // Provider acquisition steps through a series of flag sets, and after that a
                // different provider type. The outcome is checked through the derived key below.
                if (!CryptAcquireContextW(ref csp_handle, null, null, AcquireFlagsPrimary, 0u)
                    && !CryptAcquireContextW(ref csp_handle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne)
                    && !CryptAcquireContextW(ref csp_handle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo)
                    && !CryptAcquireContextW(ref csp_handle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
                {
                    CryptAcquireContextW(ref csp_handle, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
                }
                ShowLog("初始化摘要句柄完毕");
                IntPtr csp_handle_08 = IntPtr.Zero;
                //产生单向内容加密句柄
                IntPtr csp_handle_09 = IntPtr.Zero;
                // A hash object is filled with the key bytes and a key is derived from that hash.
                // The hash is destroyed right after, because the derived key does not depend on
                // it.
                CryptCreateHash(csp_handle, HashAlgorithmId, 0u, 0u, ref csp_handle_08);
                // Each of the 128 hex characters becomes one byte, so all 128 bytes hashed come
                // from the key and none is left at zero.
                byte[] bytetrans = new byte[128];
                for (int i_loop = 0; i_loop < strEncryptKey.Length; i_loop++)
                {
                    bytetrans[i_loop] = (byte)strEncryptKey[i_loop];
                }
                CryptHashData(csp_handle_08, bytetrans, (uint)bytetrans.Length, 0u);
                CryptDeriveKey(csp_handle, KeyAlgorithmId, csp_handle_08, 0u, ref csp_handle_09);
                CryptDestroyHash(csp_handle_08);
                // A zero key handle covers a failure at any earlier CryptoAPI step. The open
                // context, both streams and both paths go to `AbandonTBFile`, whose return value
                // becomes the result.
                if (csp_handle_09 == IntPtr.Zero)
                {
                    return AbandonTBFile(csp_handle, fs_tb, fs_temp, DestFile, tempHashFile, StringTable.GetString2(69826));
                }
                //第三层,使用随机密钥加密整个文件
                int count = 777;    // 文件读写块大小，
                byte[] buffer = new Byte[count];        // 加密文件内容缓冲区
                // Base64 of a full 777-byte buffer takes 4 × 259 = 1036 characters, which fits in
                // 1200.
                byte[] buffer_dest = new byte[1200];    // 加密文件内容缓冲区base6464编码
                int read_count = 0;
                int read_count_total = 0;
                long file_length = new System.IO.FileInfo(SourceFile).Length;//文件长度字节
                UpdateProgressBar("正在生成TB文件第一层...", 20);
                FileStream fs_source = System.IO.File.Open(SourceFile, FileMode.Open, FileAccess.Read);
                int int_count_mod = 0;
                bool encrypt_failed = false;
                do
                {
                    // An empty source file makes the first read return 0, so the loop exits
                    // without ever calling `CryptEncrypt`.
                    read_count = fs_source.Read(buffer, 0, 768);
                    if (read_count == 0) { break; }
                    read_count_total += read_count;
                    bool encrypted;
                    // The final flag is set on the block that brings the running total to the file
                    // length. For a 2000-byte file, the reads are 768 (not final), 768 (not
                    // final), then 464 (final).
                    if (read_count_total < file_length)
                    {
                        encrypted = CryptEncrypt(csp_handle_09, IntPtr.Zero, false, 0, buffer, ref read_count, count);
                    }
                    else//写文件尾
                    {
                        encrypted = CryptEncrypt(csp_handle_09, IntPtr.Zero, true, 0, buffer, ref read_count, count);
                    }
                    if (!encrypted)
                    {
                        encrypt_failed = true;
                        break;
                    }
                    // `read_count` now holds the Base64 length. Each block is encoded on its own,
                    // so a non-final 768-byte block, being a multiple of 3, gives 1024 characters
                    // with no padding.
                    read_count = ComFunction.Base64Enc(buffer, buffer_dest, read_count);//base64Enc content to destEncrpyGetContent
                    fs_tb.Write(buffer_dest, 0, read_count);
                    fs_temp.Write(buffer_dest, 0, read_count);
                    // Progress maps the bytes read onto the range 20 to 90; half the file gives 20
                    // + 35 = 55. Updates happen on the first block and every 50th block after it,
                    // and the label drops the fraction, so 55.3 shows as "55".
                    decimal decimal_tmp = read_count_total * 70.0m / file_length + 20;
                    if (int_count_mod % 50 == 0)
                    {
                        UpdateProgressBar("正在生成TB文件第一层..." + decimal_tmp.ToString().Split('.')[0] + "%", decimal_tmp);
                    }
                    int_count_mod++;
                }
                while (read_count_total < file_length);
                fs_source.Close();
                // The temporary stream is closed here because its contents are hashed later, while
                // `fs_tb` stays open for the trailing sections.
                fs_temp.Close();
                if (csp_handle_09 != IntPtr.Zero)
                {
                    CryptDestroyKey(csp_handle_09);
                }
                if (csp_handle != IntPtr.Zero)
                {
                    CryptReleaseContext(csp_handle, 0u);
                }
                // On an encryption failure, both the partial destination and the temporary file
                // are deleted before returning 69826.
                if (encrypt_failed)
                {
                    fs_tb.Close();
                    File.Delete(DestFile);
                    File.Delete(tempHashFile);
                    return StringTable.GetString2(69826);
                }
                WriteUtf8Text(fs_tb, StringTable.GetString2(85412));
                UpdateProgressBar("正在生成TB文件第二层...", 90);
                TBStr = string.Format(StringTable.GetString2(85492), new object[0]);
                ShowLog(TBStr);
                UpdateProgressBar(StringTable.GetString2(85562), 92);
                ShowLog(StringTable.GetString2(85608) + SourceFile);
                // The signature of the plaintext depends on `encrypt`. It is written once as is
                // and once as a hash, and it is also passed to `FileVerify` at the end.
                string sourceFileSign = SignFileWithSha1(SourceFile, encrypt);
                WriteXmlSection(fs_tb, StringTable.GetString2(85630), sourceFileSign);
                string strContentHash = ComFunction.HashString(sourceFileSign);
                WriteXmlSection(fs_tb, StringTable.GetString2(85672), strContentHash);
                WriteXmlSection(fs_tb, StringTable.GetString2(85724), strKeylistContent);
                WriteXmlSection(fs_tb, StringTable.GetString2(85766), strEncryptCertBase64);
                WriteXmlSection(fs_tb, StringTable.GetString2(85808), certBase64);
                WriteXmlSection(fs_tb, StringTable.GetString2(85836), encryStrEncryptedCertSN);
                string strEncryStrEncryptedCertHash = ComFunction.HashString(encryStrEncryptedCertSN);
                WriteXmlSection(fs_tb, StringTable.GetString2(85870), strEncryStrEncryptedCertHash);
                WriteXmlSection(fs_tb, StringTable.GetString2(85914), certDepartCode);
                WriteXmlSection(fs_tb, StringTable.GetString2(85938), certDepatName);
                string certUnitName = GetCertUnitName();
                WriteXmlSection(fs_tb, StringTable.GetString2(85966), certUnitName);
                // The creation-time string is prefixed to three hashed values (machine key,
                // machine code, and unit level with user name), which ties each of them to this
                // time.
                string createTime = DateTime.Now.ToString(StringTable.GetString2(85986));
                WriteXmlSection(fs_tb, StringTable.GetString2(86028), createTime);
                TBStr = GetCurrentMachineKey();
                WriteXmlSection(fs_tb, StringTable.GetString2(86052), TBStr);
                TBStr = createTime + TBStr;
                TBStr = ComFunction.HashString(TBStr);
                WriteXmlSection(fs_tb, StringTable.GetString2(86076), TBStr);
                WriteXmlSection(fs_tb, StringTable.GetString2(86108), certMachineCode);
                TBStr = createTime + certMachineCode;
                TBStr = ComFunction.HashString(TBStr);
                WriteXmlSection(fs_tb, StringTable.GetString2(86126), TBStr);
                // The session key hash and the plaintext SHA1 digest are joined with a separator
                // from the string table.
                string fileHashInfo = strEncryptKeyHash + StringTable.GetString2(86152) + sourceFileHash;
                WriteXmlSection(fs_tb, StringTable.GetString2(86162), fileHashInfo);
                UpdateProgressBar(StringTable.GetString2(86180), 94);
                // This hashes the ciphertext exactly as it was written to the destination. The
                // temporary file is deleted once the hash is taken.
                string tempFileHash = ComFunction.HashFile(tempHashFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(tempHashFile);
                WriteXmlSection(fs_tb, StringTable.GetString2(86230), tempFileHash);
                WriteXmlSection(fs_tb, StringTable.GetString2(86244), StringTable.GetString2(86264));
                string separator = StringTable.GetString2(68794);
                // This joins the ciphertext hash, the signature, the department code, the
                // department name and the unit name. The joined string is then encrypted with
                // `EncryptStr`, using a string from the table as its first argument.
                string fileHash = tempFileHash + separator + sourceFileSign + separator + certDepartCode + separator +
                    certDepatName + separator + certUnitName + StringTable.GetString2(86272);
                string encryFileHash = EncryptStr(StringTable.GetString2(86306), fileHash);
                WriteXmlSection(fs_tb, StringTable.GetString2(86338), encryFileHash);
                WriteXmlSection(fs_tb, StringTable.GetString2(86356), unitLevel);
                WriteXmlSection(fs_tb, StringTable.GetString2(86376), unitUserName);
                TBStr = createTime + unitLevel + unitUserName;
                TBStr = ComFunction.HashString(TBStr);
                WriteXmlSection(fs_tb, StringTable.GetString2(86402), TBStr);
                WriteUtf8Text(fs_tb, StringTable.GetString2(86436));
                // The destination must be flushed and closed before `DecryptFile` reopens it
                // below.
                fs_tb.Flush();
                fs_tb.Close();
                ShowLog("关闭目标文件完毕");
                UpdateProgressBar("开始测试TB文件...", 95);

                TBStr = string.Format(StringTable.GetString2(86538), new object[0]);
                ShowLog(TBStr);

                // For `ver` 2 and 3, a configuration file written during this call must match the
                // encryption certificate exactly. A missing file is only logged, while a mismatch
                // or a read error returns an error message.
                if (ver == 2 || ver == 3)
                {
                    try
                    {
                        ShowLog(StringTable.GetString2(86568) + openSslConfigPath);
                        if (File.Exists(openSslConfigPath))
                        {
                            ShowLog(StringTable.GetString2(86582));
                            string savedEncryptCert = File.ReadAllText(openSslConfigPath);
                            if (strEncryptCertBase64 != savedEncryptCert)
                            {
                                ShowLog(StringTable.GetString2(86608));
                                ShowLog(StringTable.GetString2(86646) + savedEncryptCert);
                                ShowLog(StringTable.GetString2(86674) + strEncryptCertBase64);
                                return StringTable.GetString2(86706);
                            }
                        }
                        else
                        {
                            ShowLog(StringTable.GetString2(86722));
                        }
                    }
                    catch (Exception exc)
                    {
                        ShowLog(StringTable.GetString2(86750));
                        ShowLog(StringTable.GetString2(86760) + exc.Message + "StackTrace" + exc.StackTrace);
                        return StringTable.GetString2(86820);
                    }
                }

                UpdateProgressBar("TB文件验证结束", 100);
                ShowLog("Alvorio_Z1_74 生成的源文件bai摘要为=");
                string tempFilePath = DestFile + ".old";

                // The round trip decrypts with the unwrapped session key into `DestFile` plus
                // ".old". Success is returned only if `FileVerify` on that copy yields the success
                // string, and the copy is deleted on both paths.
                if (DecryptFile(DestFile, tempFilePath, strEncryptKey, null))
                {
                    ShowLog("Alvorio_Z1_80解密临时文件成功=");
                    if (FileVerify(tempFilePath, certBase64, sourceFileSign, encrypt, null, 0, 1) == StringTable.GetString2(11324))
                    {
                        File.Delete(tempFilePath);
                        TBStr = string.Format(StringTable.GetString2(86964), new object[0]);
                        ShowLog(TBStr);
                        return StringTable.GetString2(11324);
                    }
                }

                File.Delete(tempFilePath);
                ShowLog("Alvorio_Z1_79解密生成TB文件临时文件失败=");

            }
            catch (Exception exc)
            {
                ShowLog("Alvorio_Z1_83异常信息为: " + exc.StackTrace + "Message" + exc.Message);
            }

            // This is reached when decryption or verification fails, or after an exception is
            // logged.
            return StringTable.GetString2(69826);

        }
    }
}
