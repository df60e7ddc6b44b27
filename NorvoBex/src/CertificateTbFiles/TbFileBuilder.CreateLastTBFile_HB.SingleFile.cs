/*
 * Builds a sealed package from a source text file and returns "200" only after the package has
 * been decrypted again and passed FileVerify. On most failures it returns "0", and on some
 * validation failures it returns a message string. The method first validates its arguments and
 * certificates. It then makes a random session key `sk` and wraps it in one of several ways chosen
 * by `isTempSealNo`. Next it writes a header, the source file encrypted with a CryptoAPI key
 * derived from `sk` and Base64-encoded, and a trailer of hashes, certificates and names. Finally
 * it checks the result by decrypting it with the same `sk`.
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
        /// Mode `isTempSealNo` selects how `sk` is wrapped: -1, 1, 2 or 3 build the package here,
        /// while 0 passes the work to CreateLastTBFileNoEnCryt after the shared checks. The method
        /// returns "200" on success, "0" for most failures, or one of the message strings below.
        /// Any exception is logged by the outer catch, and the method then returns "0".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile_HB(string txtFilePath, string zipFilePath, string IDCardNo, string certFile, int isTempSealNo, short miniCutLen, string pUnitName, string pUserName, string prefix, string seal_oid, string check_result_oid, string unitName, string sealName)
        {
            // Holds the value returned from every exit path.
            string certContent;
            try
            {
                ShowLog("\r\n==========\r\n---CreateLastTBFile_HB");
                ShowLog("==========");
                ShowLog("---filePath" + txtFilePath);
                string encryptCert = "";
                string certContent2 = "";
                // Both paths are needed: `txtFilePath` is the plaintext source and `zipFilePath`
                // receives the package.
                bool flag = string.IsNullOrEmpty(txtFilePath) || string.IsNullOrEmpty(zipFilePath);
                if (flag)
                {
                    certContent = "参数filePath或zipFilePath参数不能为空！";
                    return certContent;
                }
                ShowLog("文件路径检查通过");
                // Only 0 and 1 are accepted for `miniCutLen`, which is later passed to
                // SignFileSha1 and FileVerify.
                bool flag2 = miniCutLen < 0 || miniCutLen > 1;
                if (flag2)
                {
                    certContent = "是否临时章请正确设置！";
                    return certContent;
                }
                // The existence check on `certFile` applies only to modes other than 0 and 1, such
                // as -1, 2 and 3, which later pass `certFile` to GetEncryptSK.
                bool flag3 = isTempSealNo != 0 && isTempSealNo != 1 && !File.Exists(certFile);
                if (flag3)
                {
                    ShowLog("参数中存在没有的文件:");
                    certContent = "链接文件不存在，请传入正确的链接文件路径！";
                    return certContent;
                }
                // A missing `certFile` yields an empty string rather than an exception. The two
                // resource-supplied substrings are stripped before the content is validated and
                // later written into the trailer.
                string cert_content = (File.Exists(certFile) ? File.ReadAllText(certFile) : "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(752), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(810), "");
                // As with the existence check, IsCertificateValid gates only modes other than 0
                // and 1.
                bool flag4 = isTempSealNo != 0 && isTempSealNo != 1 && !IsCertificateValid(cert_content);
                if (flag4)
                {
                    certContent = "印章名称未按国家相关条例管理，不可以用于政务系统";
                    return certContent;
                }
                ShowLog("参数检查通过");
                Guid guid = Guid.NewGuid();
                // The session key is the text of a new GUID with a resource-supplied substring
                // removed. The same `sk` drives key derivation, wrapping, `skHash` and the final
                // decryption check, so it must not change after this point.
                string sk = guid.ToString().Replace(LocalizedResources.TextResources.tBpGVyvFAV(122), "");
                string mainSK_EndSeq = "";
                try
                {
                    // An empty `IDCardNo` ends every mode with "0", including mode 0, before any
                    // file is touched.
                    bool flag6 = !string.IsNullOrEmpty(IDCardNo);
                    if (flag6)
                    {
                        // `mainSK_EndSeq` is the MD5 text of the ID number with its first and last
                        // characters swapped. For example, "a…z" becomes "z…a", and every middle
                        // character keeps its position. Only mode 2 uses it, as the 3DES key.
                        mainSK_EndSeq = ComFunction.GetMD5(IDCardNo);
                        char[] mainChrs = mainSK_EndSeq.ToCharArray();
                        char[] mainRes = new char[mainChrs.Length];
                        for (int i = 0; i < mainChrs.Length; i++)
                        {
                            bool flag7 = i == 0;
                            if (flag7)
                            {
                                // Index 0 takes the last character. For a one-character string
                                // both indexes are 0, so the string is unchanged.
                                mainRes[i] = mainChrs[mainChrs.Length - 1];
                            }
                            else
                            {
                                bool flag8 = i == Convert.ToInt32(mainChrs.Length) - 1;
                                if (flag8)
                                {
                                    mainRes[i] = mainChrs[0];
                                }
                                else
                                {
                                    mainRes[i] = mainChrs[i];
                                }
                            }
                        }
                        mainSK_EndSeq = new string(mainRes);
                    }
                    else
                    {
                        ShowLog("n_voucher_idcard_no为空！");
                        certContent = "0";
                        return certContent;
                    }
                }
                catch (Exception ex)
                {
                    ShowLog("创建定制的EndSeq出错，出错信息：" + ex.ToString());
                    certContent = "0";
                    return certContent;
                }
                ShowLog("\r\n---创建随机性SK完成 ");
                // `skHash` is combined with `zipSHA1` into the trailer field built later.
                string skHash = ComFunction.HashStringNew(sk);
                ShowLog("\r\n---sk：");
                // Despite its name, `zipSHA1` is the SHA-1 of the source text file. If that file
                // is missing, opening it throws, and the outer catch returns "0".
                FileStream myZipFileStream = new FileStream(txtFilePath, FileMode.Open, FileAccess.Read);
                string zipSHA1 = ComFunction.Hash(myZipFileStream, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                myZipFileStream.Close();
                CABase.UpdateProgressBar("制作性文件完成", new decimal(5));
                ShowLog("\r\n---制作性文件完成");
                string IDCard_En = "";
                // The cast to short and back to int leaves values from -1 to 3 unchanged.
                isTempSealNo = (short)isTempSealNo;
                ShowLog("---isTempSealNo=" + isTempSealNo.ToString());
                // The env file is deleted before any certificate calls, so any copy found during
                // the later mode 2 or 3 check appeared during this run. If it cannot be deleted,
                // the method stops with "0".
                string str_HebcaEnvPath = Application.StartupPath + "\\HebcaServer.env";
                try
                {
                    bool flag9 = File.Exists(str_HebcaEnvPath);
                    if (flag9)
                    {
                        File.Delete(str_HebcaEnvPath);
                    }
                }
                catch (Exception)
                {
                    ShowLog("\r\n---配置文件无法删除，请手工删除：");
                    certContent = "0";
                    return certContent;
                }
                // `encryptCert`, `notifyToCert` and `certContent2` are all needed later.
                // `encryptCert` and `certContent2` go into the trailer and the subject comparison,
                // and `notifyToCert` is the second wrapping certificate for modes 1, 2 and 3.
                encryptCert = this.GetCertEncrypt();
                string notifyToCert = AppendCertInfoToFile(encryptCert);
                certContent2 = this.GetCertConext();
                ShowLog("\r\n---certContent=" + certContent2);
                string signCertSN = this.GetCertContent(certContent2, AlvorioCAType.X509Struct.SERIALNUMBER);
                string getSN = this.GetCertSN();
                bool isNeedCheckSN = this.IsNeedCheckGetCertSN();
                // When IsNeedCheckGetCertSN requires it, the signing certificate's serial number
                // must match GetCertSN. The comparison ignores spaces and letter case, so "0a 1b"
                // matches "0A1B".
                bool flag10 = isNeedCheckSN && !signCertSN.Replace(" ", "").ToUpper().Equals(getSN.Replace(" ", "").ToUpper());
                if (flag10)
                {
                    ShowLog("\r\n---电子签名的证书序列号" + signCertSN + "与文件中的序列号" + getSN);
                    certContent = "0";
                    return certContent;
                }
                // Every mode except -1, including mode 0 before it passes the work on, requires
                // non-empty subjects that are exactly equal for the encryption and signing
                // certificates.
                bool flag11 = isTempSealNo != -1;
                if (flag11)
                {
                    string encCertSubject = this.GetCertContent(encryptCert, AlvorioCAType.X509Struct.SUBJECT);
                    string signCertSubject = this.GetCertContent(certContent2, AlvorioCAType.X509Struct.SUBJECT);
                    bool flag12 = string.IsNullOrEmpty(encCertSubject);
                    if (flag12)
                    {
                        ShowLog("\r\n---解密证书序列号为空");
                        certContent = "0";
                        return certContent;
                    }
                    bool flag13 = string.IsNullOrEmpty(signCertSubject);
                    if (flag13)
                    {
                        ShowLog("\r\n---电签证书序列号为空");
                        certContent = "0";
                        return certContent;
                    }
                    bool flag14 = encCertSubject != signCertSubject;
                    if (flag14)
                    {
                        ShowLog("\r\n---证书甄别不通过,由印章文件的电签证书：" + encCertSubject + "与印章文件中的印章证书:" + signCertSubject);
                        certContent = "0";
                        return certContent;
                    }
                }
                bool flag15 = isTempSealNo == -1;
                // Mode -1 wraps `sk` once with `certFile`. An empty result counts as a failed
                // verification.
                if (flag15)
                {
                    ShowLog("\r\n---调用HEBCA服务器创建最后总包用于签名 CreateTbFileSignUnlimit");
                    IDCard_En = this.GetEncryptSK(sk, certFile);
                    bool flag16 = IDCard_En == "";
                    if (flag16)
                    {
                        ShowLog("\r\n---主台签密钥验签不通过");
                        certContent = "0";
                        return certContent;
                    }
                }
                else
                {
                    // Mode 0 returns whatever CreateLastTBFileNoEnCryt returns, and none of the
                    // packaging below runs.
                    bool flag17 = isTempSealNo == 0;
                    if (flag17)
                    {
                        certContent = this.CreateLastTBFileNoEnCryt(txtFilePath, zipFilePath, certFile, miniCutLen, pUnitName, pUserName, prefix, seal_oid, check_result_oid, sealName, unitName);
                        return certContent;
                    }
                    // Mode 1 wraps `sk` with `notifyToCert`, then round-trips the value through
                    // GetDecryptSK. The method continues only if the decrypted value equals `sk`.
                    bool flag18 = isTempSealNo == 1;
                    if (flag18)
                    {
                        ShowLog("---主电签密码 n_voucher_idcard_no为空！");
                        ShowLog("\r\n---" + encryptCert);
                        bool flag19 = string.IsNullOrEmpty(notifyToCert);
                        if (flag19)
                        {
                            ShowLog("\r\n---创建随机数证书为空");
                            certContent = "数据中转数字证书为空，请配置正确的数据中转数字证书.";
                            return certContent;
                        }
                        // On mode 1 failure the method returns the same message used for a missing
                        // link file.
                        IDCard_En = this.GetEncryptSK(sk, notifyToCert);
                        ShowLog("\r\n---解密主电签密钥");
                        string sk_test2 = this.GetDecryptSK(IDCard_En);
                        bool flag20 = sk_test2 != sk;
                        if (flag20)
                        {
                            ShowLog("\r\n---创建的密钥在服务器端解密信息验证错误");
                            certContent = "链接文件不存在，请传入正确的链接文件路径！";
                            return certContent;
                        }
                    }
                    else
                    {
                        // Mode 2 wraps `sk` with `certFile` into `sk_test`, and also 3DES-encrypts
                        // that value under `mainSK_EndSeq` into `sk_second`. It then wraps
                        // `sk_test` again with `notifyToCert`.
                        bool flag21 = isTempSealNo == 2;
                        if (flag21)
                        {
                            ShowLog("\r\n---开始创建签名密码 1");
                            string sk_test = IDCard_En = this.GetEncryptSK(sk, certFile);
                            bool flag22 = IDCard_En == "";
                            if (flag22)
                            {
                                ShowLog("\r\n---主台签密钥验签不通过");
                                certContent = "0";
                                return certContent;
                            }
                            string sk_second = ComFunction.Encrypt3DES(IDCard_En, mainSK_EndSeq);
                            ShowLog("\r\n---" + encryptCert);
                            bool flag23 = string.IsNullOrEmpty(notifyToCert);
                            if (flag23)
                            {
                                ShowLog("\r\n---创建随机数证书为空");
                                certContent = "数据中转数字证书为空，请配置正确的数据中转数字证书.";
                                return certContent;
                            }
                            IDCard_En = this.GetEncryptSK(IDCard_En, notifyToCert);
                            ShowLog("\r\n---解密第二签密钥");
                            string sk_noWeb = this.GetDecryptSK(IDCard_En);
                            // The round-trip check compares the decrypted value with `sk_test`,
                            // not `sk`, because the outer wrapping was applied to `sk_test`.
                            bool flag24 = sk_noWeb != sk_test;
                            if (flag24)
                            {
                                ShowLog("\r\n---创建的密钥在服务器端解密信息验证错误");
                                certContent = "创建的密钥在服务器端解密信息验证错误";
                                return certContent;
                            }
                            // The stored value is the two parts joined by "_": the
                            // `notifyToCert`-wrapped value, then the 3DES value.
                            IDCard_En = IDCard_En + "_" + sk_second;
                        }
                        else
                        {
                            // Mode 3 reverses the order used in mode 2: `sk` is wrapped with
                            // `notifyToCert`, checked by round trip against `sk`, and then wrapped
                            // again with `certFile`. Any other mode value leaves `IDCard_En` empty
                            // and continues.
                            bool flag25 = isTempSealNo == 3;
                            if (flag25)
                            {
                                string sk_test = "";
                                ShowLog("\r\n---开始创建密钥 ");
                                ShowLog("\r\n---" + encryptCert);
                                bool flag28a = string.IsNullOrEmpty(notifyToCert);
                                if (flag28a)
                                {
                                    ShowLog("\r\n---创建随机数证书为空");
                                    certContent = "数据中转数字证书为空，请配置正确的数据中转数字证书.";
                                    return certContent;
                                }
                                sk_test = IDCard_En = this.GetEncryptSK(sk, notifyToCert);
                                ShowLog("\r\n---解密随机数密钥");
                                string sk_noWeb2 = this.GetDecryptSK(sk_test);
                                bool flag26 = sk_noWeb2 != sk;
                                if (flag26)
                                {
                                    ShowLog("\r\n---创建的随机数密钥在服务器端阐述密钥不正确，服务器密钥验证返回的密钥：");
                                    certContent = "创建的密钥在服务器端解密信息验证错误";
                                    return certContent;
                                }
                                IDCard_En = this.GetEncryptSK(IDCard_En, certFile);
                                bool flag27 = IDCard_En == "";
                                if (flag27)
                                {
                                    ShowLog("\r\n---主台签密钥验签不通过");
                                    certContent = "0";
                                    return certContent;
                                }
                            }
                        }
                    }
                }
                CABase.UpdateProgressBar("创建密钥完成", new decimal(10));
                string strFileInfo = string.Format("---创建CA密钥文件", new object[0]);
                ShowLog(strFileInfo);
                // An existing package is removed first. If it is locked, the method returns a
                // message and does not write over it.
                bool flag28 = File.Exists(zipFilePath);
                if (flag28)
                {
                    ShowLog("\r\n---zip文件存在，删除zip文件Begin");
                    try
                    {
                        File.Delete(zipFilePath);
                    }
                    catch (Exception ex2)
                    {
                        ShowLog("\r\n---HB压缩包删除错误");
                        ShowLog("\r\nMessage---" + ex2.Message + "\r\nStackTrace---" + ex2.StackTrace);
                        return "HB压缩包删除错误";
                    }
                }
                // The temp file receives only the encrypted Base64 body. Its SHA-1 is recorded in
                // the trailer, and the file is then deleted.
                string zipFilePathTemp = zipFilePath + "_temp";
                FileStream zipFile = File.Open(zipFilePath, FileMode.Create, FileAccess.Write);
                FileStream zipFileTemp = File.Open(zipFilePathTemp, FileMode.Create, FileAccess.Write);
                ShowLog("---创建压缩包：写入文件头 Begin");
                // Header fields are written before the body, in a fixed order: two "0" markers,
                // the unit name, the user name, and the certificate serial number from GetCertSN.
                WriteUtf8(zipFile, "0");
                WriteUtf8(zipFile, "0");
                WriteXmlSection(zipFile, "0000000000000000", pUnitName);
                WriteXmlSection(zipFile, "0000000000000000", pUserName);
                ShowLog("---创建压缩包：签名1 Begin");
                WriteXmlSection(zipFile, "00000000000000000000000000000000", getSN);
                string strFileInfo3 = string.Format("---创建压缩包：签名1 End", new object[0]);
                ShowLog(strFileInfo3);
                WriteUtf8(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(2696));
                IntPtr objSetting = IntPtr.Zero;
                ShowLog("---创建压缩包：导入证书 Begin");
                // The `||` chain stops at the first call that succeeds, so the flag variants are
                // tried in this order.
                bool flag29 = CryptAcquireContextW(ref objSetting, null, null, PrimaryProviderType, 0U) || CryptAcquireContextW(ref objSetting, null, null, PrimaryProviderType, AcquireFlagNewKeyset) || CryptAcquireContextW(ref objSetting, null, null, PrimaryProviderType, AcquireFlagMachineKeyset) || CryptAcquireContextW(ref objSetting, null, null, PrimaryProviderType, AcquireFlagSilent);
                bool flag30 = !flag29;
                if (flag30)
                {
                    // The fallback's result is not checked. If no context was acquired, the key
                    // derivation below leaves `objHandle` at zero, which the cleanup branch
                    // handles.
                    CryptAcquireContextW(ref objSetting, null, null, FallbackProviderType, AcquireFlagSilent);
                }
                ShowLog("---创建压缩包：导入证书 End");
                IntPtr objData = IntPtr.Zero;
                IntPtr objHandle = IntPtr.Zero;
                CryptCreateHash(objSetting, HashAlgorithmId, 0U, 0U, ref objData);
                // Each character of `sk` contributes its low byte. The key is derived from the
                // hash of these bytes with HashAlgorithmId and KeyAlgorithmId, so DecryptFile must
                // derive it from the same `sk`.
                byte[] objInput = new byte[sk.Length];
                for (int j = 0; j < sk.Length; j++)
                {
                    objInput[j] = (byte)sk[j];
                }
                CryptHashData(objData, objInput, (uint)objInput.Length, 0U);
                CryptDeriveKey(objSetting, KeyAlgorithmId, objData, 0U, ref objHandle);
                CryptDestroyHash(objData);
                // If no key was derived, both output files are closed and deleted, so no partial
                // package is left behind.
                if (objHandle == IntPtr.Zero)
                {
                    if (objSetting != IntPtr.Zero)
                    {
                        CryptReleaseContext(objSetting, 0U);
                    }
                    zipFile.Close();
                    zipFileTemp.Close();
                    File.Delete(zipFilePathTemp);
                    File.Delete(zipFilePath);
                    certContent = "0";
                    return certContent;
                }
                // Reads are 768 bytes into a 777-byte buffer, and the 777 is given to CryptEncrypt
                // as the buffer size. This leaves 9 spare bytes for padding on the final block.
                // The 1200-byte output fits the Base64 of 777 bytes, which is 1036 characters.
                int tempBufLen = 777;
                byte[] szData_s = new byte[tempBufLen];
                byte[] szData_d = new byte[1200];
                int nRead = 0;
                int nReadSum = 0;
                FileInfo objFileInfo = new FileInfo(txtFilePath);
                long fileLength = objFileInfo.Length;
                CABase.UpdateProgressBar("开始压缩文件", new decimal(20));
                FileStream fs_s = File.Open(txtFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                int n = 0;
                for (;;)
                {
                    nRead = fs_s.Read(szData_s, 0, 768);
                    bool flag31 = nRead == 0;
                    if (flag31)
                    {
                        break;
                    }
                    nReadSum += nRead;
                    bool flag32 = nReadSum < fileLength;
                    // Only the chunk that reaches `fileLength` is encrypted with the final flag
                    // set. For a 2000-byte file, the chunks of 768 and 768 are not final, and the
                    // chunk of 464 is.
                    if (flag32)
                    {
                        CryptEncrypt(objHandle, IntPtr.Zero, false, 0, szData_s, ref nRead, tempBufLen);
                    }
                    else
                    {
                        CryptEncrypt(objHandle, IntPtr.Zero, true, 0, szData_s, ref nRead, tempBufLen);
                    }
                    // The Base64 length replaces `nRead`, so the writes below use the encoded byte
                    // count.
                    nRead = ComFunction.Base64Enc(szData_s, szData_d, nRead);
                    zipFile.Write(szData_d, 0, nRead);
                    zipFileTemp.Write(szData_d, 0, nRead);
                    // Progress maps the bytes read onto the range 20 to 90, using 70.0 as the
                    // scale. For example, half the file gives 0.5 × 70 + 20 = 55.
                    decimal process = (decimal)nReadSum * new decimal(700, 0, 0, false, 1) / (decimal)fileLength + new decimal(20);
                    // The progress bar is refreshed on chunks 0, 50, 100 and so on. The label
                    // shows only the part before the decimal point.
                    bool flag33 = n % 50 != 0;
                    if (!flag33)
                    {
                        CABase.UpdateProgressBar("已完成 " + process.ToString().Split(new char[]
                        {
                            '.'
                        })[0] + "% 数据压缩", process);
                    }
                    n++;
                    // Stopping once `fileLength` bytes are read keeps the final-flag chunk as the
                    // last one encrypted.
                    bool flag34 = nReadSum >= fileLength;
                    if (flag34)
                    {
                        break;
                    }
                }
                fs_s.Close();
                // The temp copy is closed here so that HashFile can read it later. The main
                // package stays open for the trailer.
                zipFileTemp.Close();
                bool flag35 = objHandle != IntPtr.Zero;
                if (flag35)
                {
                    CryptDestroyKey(objHandle);
                }
                bool flag36 = objSetting != IntPtr.Zero;
                if (flag36)
                {
                    CryptReleaseContext(objSetting, 0U);
                }
                // The "8" marker ends the encrypted body, and the trailer sections follow under
                // resource-supplied names.
                WriteUtf8(zipFile, "8");
                CABase.UpdateProgressBar("创建压缩包完成", new decimal(90));
                string strFileInfo2 = string.Format("---创建压缩包完成", new object[0]);
                ShowLog(strFileInfo2);
                CABase.UpdateProgressBar("创建分包索引文件", new decimal(92));
                ShowLog("---创建分包索引文件---txtFile=" + txtFilePath);
                // `zipInfo` is computed from the plaintext file and `miniCutLen`. It is stored
                // with its hash, included in the string passed to EncryptStr, and passed to
                // FileVerify.
                string zipInfo = SignFileSha1(txtFilePath, miniCutLen);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3072), zipInfo);
                string md5ZipInfo = ComFunction.HashString(zipInfo);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3114), md5ZipInfo);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3166), cert_content);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3208), encryptCert);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3250), certContent2);
                // The wrapped session key is stored next to its hash. In mode 2 it contains the
                // "_"-joined pair.
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3278), IDCard_En);
                string md5IDCard_En = ComFunction.HashString(IDCard_En);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3312), md5IDCard_En);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3356), prefix);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3380), seal_oid);
                string getUnitName = this.GetCertUnitName();
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3408), getUnitName);
                DateTime getDateTime = DateTime.Now;
                // The timestamp is a literal D, then the date, a literal T, the time with
                // hundredths of a second, and the UTC offset in hours. This one value is hashed
                // together with the machine key, the check-result OID, and the seal and unit
                // names.
                string str = getDateTime.ToString("'D'yyyyMMdd'T'HHmmssffz");
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3470), str);
                string getMachineKey = this.GetCurrentMachineKey();
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3494), getMachineKey);
                string s_temp = str + getMachineKey;
                s_temp = ComFunction.HashString(s_temp);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3518), s_temp);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3550), check_result_oid);
                s_temp = str + check_result_oid;
                s_temp = ComFunction.HashString(s_temp);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3568), s_temp);
                // `md5All` joins `skHash` and the source file's SHA-1 with "_".
                string md5All = skHash + "_" + zipSHA1;
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3604), md5All);
                CABase.UpdateProgressBar("备份期间检验码", new decimal(94));
                // The hash is taken over the body-only temp file after it has been fully written
                // and closed. The file is then deleted.
                string md5ZipFileTemp = ComFunction.HashFile(zipFilePathTemp, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(zipFilePathTemp);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3672), md5ZipFileTemp);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3686), "统一编码,文件大小,文件名,单位名称,印章名称;");
                // The semicolon-separated fields follow the order of the header text written just
                // above them. They are then passed through EncryptStr.
                string strMd5 = string.Concat(new string[]
                {
                    md5ZipFileTemp,
                    ";",
                    zipInfo,
                    ";",
                    prefix,
                    ";",
                    seal_oid,
                    ";",
                    getUnitName,
                    ";"
                });
                string strMd5EncryptDES = this.EncryptStr("CHANGEME", strMd5);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3786), strMd5EncryptDES);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3804), sealName);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3824), unitName);
                string sbMd5 = str + sealName + unitName;
                sbMd5 = ComFunction.HashString(sbMd5);
                WriteXmlSection(zipFile, LocalizedResources.TextResources.tBpGVyvFAV(3850), sbMd5);
                // A second "8" closes the trailer. The package must be flushed and closed before
                // DecryptFile reopens it.
                WriteUtf8(zipFile, "8");
                zipFile.Flush();
                zipFile.Close();
                ShowLog("---创建压缩包成功。");
                CABase.UpdateProgressBar("创建压缩包成功", new decimal(95));
                strFileInfo2 = string.Format("---创建压缩包完毕", new object[0]);
                ShowLog(strFileInfo2);
                // For modes 2 and 3 only, if the env file has appeared, its content must equal
                // `encryptCert`. If it does not, the built package is kept and a message is
                // returned. A missing env file is only logged.
                bool flag37 = isTempSealNo == 2 || isTempSealNo == 3;
                if (flag37)
                {
                    try
                    {
                        ShowLog("\r\n---输出配置文件:" + str_HebcaEnvPath);
                        bool flag38 = File.Exists(str_HebcaEnvPath);
                        if (flag38)
                        {
                            ShowLog("\r\n---测试文件存在");
                            string str_EnvContent = File.ReadAllText(str_HebcaEnvPath);
                            bool flag39 = encryptCert == str_EnvContent;
                            if (!flag39)
                            {
                                ShowLog("\r\n---CA印章证书路径，不一致");
                                ShowLog("\r\n---HEBCA证书：" + str_EnvContent);
                                ShowLog("\r\n---计算出的远程证书：" + encryptCert);
                                return "服务器返回的证书验证签名时的证书不一致，请联系BJCA技术支持。";
                            }
                        }
                        else
                        {
                            ShowLog("\r\n---测试文件不存在");
                        }
                    }
                    catch (Exception ex3)
                    {
                        ShowLog("\r\n---测试文件错误，请检查");
                        ShowLog("\r\nMessage---" + ex3.Message + "\r\nStackTrace---" + ex3.StackTrace);
                        return "HebcaServer.env文件输出错误";
                    }
                }
                CABase.UpdateProgressBar("压缩完毕", new decimal(100));
                ShowLog("\r\n---验证最终包");
                // The package is decrypted with the same `sk` into a "_Back.zip" file and then
                // checked by FileVerify. Only the result "200" is returned as success.
                string unZipFilePath = zipFilePath + "_Back.zip";
                bool flag40 = this.DecryptFile(zipFilePath, unZipFilePath, sk, (string)null);
                if (flag40)
                {
                    ShowLog("\r\n---解密完成");
                    string fileVerifyResult = this.FileVerify(unZipFilePath, certContent2, zipInfo, miniCutLen, null, 0, 1);
                    bool flag41 = fileVerifyResult == "200";
                    if (flag41)
                    {
                        File.Delete(unZipFilePath);
                        strFileInfo2 = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(4418), new object[0]);
                        ShowLog(strFileInfo2);
                        certContent = fileVerifyResult;
                        return certContent;
                    }
                }
                // This is reached when decryption fails or verification gives anything other than
                // "200". The back file is deleted, and the method falls through to return "0".
                File.Delete(unZipFilePath);
                ShowLog("\r\nMessage---");
            }
            catch (Exception ex4)
            {
                ShowLog("\r\n---创建HB总包错误" + ex4.StackTrace + "\r\nStackTrace---" + ex4.Message);
            }
            // This is the shared failure result for the paths above and for the outer catch.
            certContent = "0";
            return certContent;
        }
    }
}
