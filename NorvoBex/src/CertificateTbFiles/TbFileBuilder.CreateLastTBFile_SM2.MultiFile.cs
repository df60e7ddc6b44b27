/*
 * Builds a multi-file TB container. It splits a ContainerName-joined list of input paths and, for
 * each file, creates a random key and wraps it with certificates as inSignType selects. Each
 * file's content is encrypted with a CryptoAPI key derived from that random key and written
 * Base64-encoded into the target, followed by signatures, certificates, wrapped keys, hashes and
 * metadata sections. In every multi-value section the per-file values are joined with
 * ContainerName in input order, so position i always refers to the same input file. After writing,
 * the file is decrypted again with the plain keys and each result is checked with FileVerify, and
 * "0" is returned only when that round trip passes.
 */
using NorvoBex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CertificateTbFiles
{
    internal abstract partial class TbFileBuilder : CABase
    {
        /// <summary>
        /// 创建tb文件 成功返回"0"
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CreateLastTBFile_SM2(string inFiles, int inFileCount,
            string targetFileName, string certFilePath, int inSignType, short inEncryptType, string label1, string label2, string annotation, string appName1, string appName2, string label1date, string labeladddate)
        {
            // Any exception thrown below is caught and ends in the generic failure string returned
            // at the bottom, while the validation steps return their own numbered messages.
            try
            {
                ShowLog("===开始创建TB文件===");
                ShowLog("创建TB文件");
                // These values are filled inside the per-file key loop and reused when the
                // sections are written; hashMachineCode collects per-file content digests.
                string encmd5SignCert = "", signCert = "", certSN = "", hashMachineCode = "";
                // Only these two arguments are checked for emptiness here; certFilePath is checked
                // by File.Exists just below.
                if (string.IsNullOrEmpty(inFiles) || string.IsNullOrEmpty(targetFileName))
                {
                    return "创建TB文件失败，传入的参数为空";
                }
                ShowLog("开始创建TB文件");
                // inEncryptType must be 0 or 1; it is passed on unchanged to SignFileSha1 and
                // FileVerify.
                if (inEncryptType < 0 || inEncryptType > 1)
                {
                    return "创建TB文件失败，inEncryptType指定的枚举不正确";
                }
                if (!System.IO.File.Exists(certFilePath))
                {
                    ShowLog("指定的证书文件不存在！");
                    return "创建TB文件失败1";
                }
                string encCert;
                // Removes the PEM armour lines and all line breaks, leaving only the Base64 body,
                // which is written later as the SIGN_DATA section.
                encCert = System.IO.File.ReadAllText(certFilePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");
                // Sign types other than 0 and 1 (including -1, 2 and 3) need a certificate
                // accepted by IsCertificateValid.
                if (inSignType != 0 && inSignType != 1)
                {
                    if (!IsCertificateValid(encCert))
                    {
                        return "创建TB文件失败,指定的inSignType不是0或1，但CertFilePath指定的证书不是广西用户的证书";
                    }

                }

                // Splits inFiles by ContainerName into exactly inFileCount paths. For "a.doc" +
                // sep + "b.doc" with count 2, the first pass takes "a.doc" and keeps "b.doc", and
                // the second finds no separator and takes the whole remainder. A separator at
                // index 0 is not treated as a split point, and if the count exceeds the pieces,
                // the last piece is repeated.
                string[] inFileArr = new string[inFileCount];
                string tmpInFiles = inFiles;
                int idx = 0;
                int tmpLen = tmpInFiles.Length;
                for (int i = 0; i < inFileCount; i++)
                {
                    int sepIdx = tmpInFiles.IndexOf(ContainerName);
                    if (sepIdx > 0)
                    {
                        string tmpStr = tmpInFiles.Substring(0, sepIdx);
                        inFileArr[i] = tmpStr;
                        tmpInFiles = tmpInFiles.Substring(sepIdx + ContainerName.Length);
                    }
                    else
                    {
                        inFileArr[i] = tmpInFiles;
                    }
                }

                // The Length check keeps a single-file call from indexing past the array when
                // logging the second path.
                ShowLog("分割待签名文件-->" + inFileArr[0] + "," + (inFileArr.Length > 1 ? inFileArr[1] : ""));
                // Parallel arrays indexed by file: the plain key text and its wrapped form as
                // produced by the sign-type branch below.
                string[] plainRandomKeyForFile = new string[inFileCount];
                string[] encryptRandomKeyForFile = new string[inFileCount];
                string encRandKey = "";
                ShowLog("===对待签名文件生成随机密钥===");
                // This scratch file is deleted before each key is made and is read again after
                // writing when inSignType is 2 or 3.
                string tmpTempFile = System.Windows.Forms.Application.StartupPath + "\\TmpRandomKey.dat";
                for (int j = 0; j < inFileCount; j++)
                {
                    // The key is the GUID's 32 hex digits with hyphens removed; the same text is
                    // stored as the plain key at the end of this iteration.
                    Guid g = Guid.NewGuid();
                    encRandKey = g.ToString().Replace("-", "");
                    UpdateProgressBar("开始对文件生成随机密钥", 5);
                    ShowLog("生成Random Key");
                    string signResult = "";
                    inSignType = (short)inSignType;


                    // A failed delete is reported as missing write permission and aborts before
                    // anything is written.
                    try
                    {
                        if (System.IO.File.Exists(tmpTempFile))
                        {
                            System.IO.File.Delete(tmpTempFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog("没有写权限，请将本程序拷贝到另外位置运行");
                        return "创建TB文件失败2";

                    }
                    // signCert is the encryption certificate, certForEncKey is what
                    // AppendCertInfoToFile derives from it and is used to wrap keys for types 1 to
                    // 3, and encmd5SignCert is the verification certificate used again in the
                    // final FileVerify.
                    signCert = GetCertEncrypt();
                    string certForEncKey = AppendCertInfoToFile(signCert);
                    encmd5SignCert = GetCertConext();

                    ShowLog("获取到的验章证书:>>" + encmd5SignCert);
                    // The serial number read from the verification certificate is compared with
                    // GetCertSN only when IsNeedCheckGetCertSN says so; spaces and case are
                    // ignored, so "1a 2b" matches "1A2B".
                    string encryptCert_SerialNumber = GetCertContent(encmd5SignCert, AlvorioCAType.X509Struct.SERIALNUMBER);
                    certSN = GetCertSN();

                    bool isNeedCheck = IsNeedCheckGetCertSN();

                    if (isNeedCheck)
                    {
                        if (encryptCert_SerialNumber.Replace(" ", "").ToUpper() != certSN.Replace(" ", "").ToUpper())
                        {
                            ShowLog("请检查签名证书是否和证书文件匹配，存储证书序列号：" + encryptCert_SerialNumber + ",实际证书序列号：" + certSN);
                            return "创建TB文件失败3";
                        }
                    }
                    // For every type except -1, both certificates must have a non-empty subject
                    // and the two subjects must be identical.
                    if (inSignType != -1)
                    {

                        //验证文件内容加密证书和HASH签名证书是否和同一个
                        string encryptCert_UnitName = GetCertContent(signCert, AlvorioCAType.X509Struct.SUBJECT);
                        string hashCert_UnitName = GetCertContent(encmd5SignCert, AlvorioCAType.X509Struct.SUBJECT);

                        if (string.IsNullOrEmpty(encryptCert_UnitName))
                        {
                            ShowLog("读取加密证书持有者名称失败");
                            return "创建TB文件失败4";
                        }
                        if (string.IsNullOrEmpty(hashCert_UnitName))
                        {
                            ShowLog("读取Hash证书持有者名称失败");
                            return "创建TB文件失败5";
                        }
                        if (encryptCert_UnitName != hashCert_UnitName)
                        {
                            ShowLog("加密证书组织机构" + encryptCert_UnitName + "与HASH签名证书组织机构对比" + hashCert_UnitName + "不一致");
                            return "创建TB文件失败6";
                        }
                    }

                    // Type -1 wraps the key with the certificate file only and fails if the result
                    // is empty.
                    if (inSignType == -1)
                    {
                        ShowLog("行政审批字段灵活获取");
                        signResult = GetEncryptSK(encRandKey, certFilePath);
                        if (string.IsNullOrEmpty(signResult))
                        {
                            ShowLog("加密随机密钥失败，请重新登录测试！");
                            return "创建TB文件失败7";
                        }
                    }
                    else if (inSignType == 0)
                    {
                        // Type 0 leaves signResult empty, so an empty string is stored as this
                        // file's wrapped key.
                        ShowLog("===开始不使用验章证书签名===");
                    }
                    else if (inSignType == 1)
                    {
                        // Type 1 wraps with certForEncKey and proves the wrap by decrypting it
                        // with GetDecryptSK and comparing with the plain key.
                        ShowLog("===开始使用验章证书签名===");
                        ShowLog("加密证书：" + signCert);
                        if (string.IsNullOrEmpty(certForEncKey))
                        {
                            ShowLog("获取验章证书加密公钥失败，请重新登录测试！");
                            return "创建TB文件失败8";
                        }
                        signResult = GetEncryptSK(encRandKey, certForEncKey);
                        ShowLog("用验章证书加密签名......OK");
                        string plainSignKey = GetDecryptSK(signResult);
                        if (plainSignKey != encRandKey)
                        {

                            ShowLog("测试解密签名san失败！");
                            return "创建TB文件失败9";
                        }
                    }
                    else if (inSignType == 2)
                    {
                        ShowLog("===开始使用双证书签名===");
                        // Type 2 wraps twice: first with the certificate file, then that result
                        // with certForEncKey. Decrypting the outer layer must give back the
                        // first-layer value exactly.
                        string firstEncryptValue = signResult = GetEncryptSK(encRandKey, certFilePath);
                        ShowLog("加密证书：" + signCert);
                        if (string.IsNullOrEmpty(certForEncKey))
                        {
                            ShowLog("获取验章证书加密公钥失败，请重新登录测试！");
                            return "创建TB文件失败8";
                        }
                        signResult = GetEncryptSK(signResult, certForEncKey);
                        if (string.IsNullOrEmpty(signResult))
                        {
                            ShowLog("加密随机密钥失败，请重新登录测试！");
                            return "创建TB文件失败7";
                        }
                        string twoEncryptValue = GetDecryptSK(signResult);
                        if (twoEncryptValue != firstEncryptValue)
                        {
                            ShowLog("测试解密签名san失败！");
                            return "创建TB文件失败9";
                        }
                    }
                    else if (inSignType == 3)
                    {
                        string plainSignKey = "";
                        ShowLog("===开始使用双证书签名,先用验章证书再用加密证书签名，后使用加密证书验证===");
                        ShowLog("加密证书：" + signCert);
                        if (string.IsNullOrEmpty(certForEncKey))
                        {
                            ShowLog("获取验章证书加密公钥失败，请重新登录测试！");
                            return "创建TB文件失败8";
                        }
                        // Type 3 uses the opposite order. The inner certForEncKey layer is
                        // test-decrypted at once, while the outer certificate-file layer is only
                        // checked for being non-empty.
                        plainSignKey = signResult = GetEncryptSK(encRandKey, certForEncKey);

                        string testSignKey = GetDecryptSK(plainSignKey);
                        if (testSignKey != encRandKey)
                        {
                            ShowLog(" 测试解密签名San失败！");
                            return "创建TB文件失败9";
                        }
                        signResult = GetEncryptSK(signResult, certFilePath);

                        if (string.IsNullOrEmpty(signResult))
                        {
                            ShowLog("加密随机密钥失败，请重新登录测试！");
                            return "创建TB文件失败7";
                        }
                    }
                    // The stored wrapped key is whatever the chosen branch left in signResult, and
                    // the plain key is rebuilt from the same GUID.
                    encryptRandomKeyForFile[j] = signResult;
                    plainRandomKeyForFile[j] = g.ToString().Replace("-", "");
                }
                //加密随机密钥
                UpdateProgressBar("对随机密钥完成加密", 10);
                string label = string.Format("加密随机密钥完成");
                ShowLog(label);
                //判断是否已经存在，有的话，删除
                if (System.IO.File.Exists(targetFileName))
                {
                    ShowLog("TB文件已经存在，删除原有文件");
                    try
                    {
                        System.IO.File.Delete(targetFileName);
                    }
                    catch (Exception ex)
                    {
                        ShowLog("删除TB文件发生错误，您是不是没有给程序写权限");
                        ShowLog("TB文件:" + ex.Message + ",Stack:" + ex.StackTrace);
                        return "创建TB文件失败17";
                    }
                }
                //打开TB文件并写签章头信息
                FileStream tbTargetFile = System.IO.File.Open(targetFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                ShowLog("开始创建TB文件");
                //写TB文件头信息
                WriteUtf8(tbTargetFile, "\r\n==PARTIAL_FILE_START==\r\n\r\nHeader: 公文详细\r\n签章顺序号: 1\r\n\r\n");
                WriteUtf8(tbTargetFile, "\r\nSIGN_DATA_START\r\n");
                WriteXmlSection(tbTargetFile, "行政审批编码", label1);
                WriteXmlSection(tbTargetFile, "行政审批名称", label2);
                ShowLog("写签名版本号...");
                // The "signature version" section holds certSN, the serial number returned by
                // GetCertSN.
                WriteXmlSection(tbTargetFile, "签名版本", certSN);
                label = string.Format("写签名版本号完成");
                ShowLog(label);
                // Writes a localized resource string as raw text between the header sections and
                // the encrypted data.
                WriteUtf8(tbTargetFile, LocalizedResources.TextResources.GetString(2696));


                nint hCertSDK, hMsg;
                hCertSDK = IntPtr.Zero;
                ShowLog("对文件内容进行HASH杂凑...");
                // Tries the primary provider type with flags 0, new keyset, machine keyset and
                // silent, stopping at the first success; only when all four fail is the fallback
                // type tried, and its result is not checked.
                if (!CryptAcquireContextW(ref hCertSDK, null, null, PrimaryProviderType, 0u)
                    && !CryptAcquireContextW(ref hCertSDK, null, null, PrimaryProviderType, AcquireFlagNewKeyset) &&
                    !CryptAcquireContextW(ref hCertSDK, null, null, PrimaryProviderType, AcquireFlagMachineKeyset) &&
                    !CryptAcquireContextW(ref hCertSDK, null, null, PrimaryProviderType, AcquireFlagSilent))
                {
                    CryptAcquireContextW(ref hCertSDK, null, null, FallbackProviderType, AcquireFlagSilent);
                }
                ShowLog("对文件内容进行HASH杂凑...OK");
                hMsg = IntPtr.Zero;
                nint[] arrRecvPHMsg = new nint[inFileCount];
                // For each file, the plain key characters are hashed with HashAlgorithmId and a
                // session key is derived from that hash with KeyAlgorithmId; the key handle is
                // kept in arrRecvPHMsg at the file's index.
                for (idx = 0; idx < inFileCount; idx++)
                {
                    IntPtr hSymAlg = IntPtr.Zero;
                    CryptCreateHash(hCertSDK, HashAlgorithmId, 0u, 0u, ref hSymAlg);
                    // Each hex character becomes one byte; all keys come from GUIDs and are 32
                    // characters, so sizing from encRandKey matches every file's key.
                    byte[] randomBytes = new byte[encRandKey.Length];
                    for (int j = 0; j < plainRandomKeyForFile[idx].Length; j++)
                    {
                        randomBytes[j] = (byte)(plainRandomKeyForFile[idx][j]);
                    }
                    CryptHashData(hSymAlg, randomBytes, (uint)randomBytes.Length, 0u);
                    //加密文件之前先设置密钥
                    bool keyDerived = CryptDeriveKey(hCertSDK, KeyAlgorithmId, hSymAlg, 0u, ref hMsg);
                    // The hash handle is destroyed right after derivation because the derived key
                    // no longer depends on it.
                    CryptDestroyHash(hSymAlg);
                    if (!keyDerived)
                    {
                        if (hCertSDK != IntPtr.Zero)
                        {
                            CryptReleaseContext(hCertSDK, 0u);
                        }
                        tbTargetFile.Close();
                        return "创建TB文件失败20";
                    }
                    arrRecvPHMsg[idx] = hMsg;
                }
                // The ".text" side file receives exactly the same Base64 ciphertext and separators
                // as the data section, so its SHA1 below is a digest of the encrypted payload; it
                // is deleted after hashing.
                string newFileName = targetFileName + ".text";
                FileStream readFile = System.IO.File.Open(newFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                for (int j = 0; j < inFileCount; j++)
                {
                    // Files after the first are preceded by ContainerName in both outputs, so the
                    // data section splits back into per-file pieces.
                    if (j > 0)
                    {
                        byte[] byteSep = System.Text.Encoding.UTF8.GetBytes(ContainerName);
                        readFile.Write(byteSep, 0, byteSep.Length);
                        WriteUtf8(tbTargetFile, ContainerName);
                    }
                    // Chunks of at most 768 bytes are read into a 777-byte buffer; buffLen is
                    // passed to CryptEncrypt as capacity, leaving room for bytes added by the
                    // final call. 768 is divisible by 3, so a full chunk that stays 768 bytes
                    // encodes to 1024 Base64 characters, within the 1200-byte output buffer.
                    int buffLen = 777, readLen = 0, totalRead = 0;
                    Byte[] buffer = new byte[buffLen];
                    Byte[] outBuffer = new byte[1200];

                    long currentFileSize = new System.IO.FileInfo(inFileArr[j]).Length;
                    UpdateProgressBar("开始对文件进行加密", 20);
                    System.IO.FileStream fInFileObj = System.IO.File.Open(inFileArr[j], System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                    int printNum = 0;
                    while (true)
                    {
                        readLen = fInFileObj.Read(buffer, 0, 768);
                        if (readLen == 0)
                            break;

                        totalRead += readLen;
                        // Only the chunk that brings totalRead up to the file size is encrypted
                        // with Final set, so padding is added once at the end. For an empty file
                        // the first read returns 0 and nothing is encrypted or written for it.
                        if (totalRead < currentFileSize)
                        {
                            CryptEncrypt(arrRecvPHMsg[j], IntPtr.Zero, false, 0, buffer, ref readLen, buffLen);
                        }
                        else
                        {
                            CryptEncrypt(arrRecvPHMsg[j], IntPtr.Zero, true, 0, buffer, ref readLen, buffLen);
                        }
                        readLen = ComFunction.Base64Enc(buffer, outBuffer, readLen);
                        tbTargetFile.Write(outBuffer, 0, readLen);
                        readFile.Write(outBuffer, 0, readLen);

                        // Maps progress onto the 20 to 90 range: half of a file read gives 35 + 20
                        // = 55. The bar is updated on the first chunk and every 50th after it.
                        var plan = totalRead * 70m / currentFileSize + 20;
                        if (printNum % 50 == 0)
                        {
                            UpdateProgressBar("正在加密文件【" + plan.ToString().Split('.')[0] + "】%", plan);
                        }
                        printNum++;

                        // Stops at the size measured before opening, even if more bytes could be
                        // read.
                        if (totalRead >= currentFileSize)
                            break;
                    }
                    fInFileObj.Close();
                }

                readFile.Close();
                // hMsg still holds the handle derived for the last file in the key loop.
                if (hMsg != IntPtr.Zero)
                {
                    CryptDestroyKey(hMsg);
                }
                if (hCertSDK != IntPtr.Zero)
                {
                    CryptReleaseContext(hCertSDK, 0u);
                }
                WriteUtf8(tbTargetFile, "\r\nSIGN_DATA_END\r\n");
                UpdateProgressBar("加密文件完成。", 90);
                label = string.Format("加密文件完成");
                ShowLog(label);

                UpdateProgressBar("开始对签名值进行BASE64编码", 92);
                // Writes one SignFileSha1 result per file, joined by ContainerName, and builds the
                // same joined string in memory for the digest and the final signStr.
                WriteUtf8(tbTargetFile, "\r\nSEAL_END\r\n");
                string[] base64Seal = new string[inFileCount];
                string base64SealEncrypt = "";
                for (int i = 0; i < inFileCount; i++)
                {
                    if (i > 0)
                    {
                        base64SealEncrypt += ContainerName;
                        WriteUtf8(tbTargetFile, ContainerName);
                    }
                    base64Seal[i] = SignFileSha1(inFileArr[i].ToString(), inEncryptType);
                    ShowLog(inFileArr[i].ToString());
                    base64SealEncrypt += base64Seal[i];
                    WriteUtf8(tbTargetFile, base64Seal[i]);
                }
                WriteUtf8(tbTargetFile, "\r\nSEAL_END_MUL\r\n");

                string base64SealHash = ComFunction.HashString(base64SealEncrypt);
                WriteXmlSection(tbTargetFile, "BASE64签名值摘要", base64SealHash);

                // Certificate sections: the PEM body from certFilePath, the encryption certificate
                // and the verification certificate.
                WriteXmlSection(tbTargetFile, "SIGN_DATA", encCert);
                WriteXmlSection(tbTargetFile, "ENCRYPTED_SIGN_CERT", signCert);
                WriteXmlSection(tbTargetFile, "ENCRYPT_CERT_INF", encmd5SignCert);
                WriteUtf8(tbTargetFile, LocalizedResources.TextResources.GetString(5020));

                // Wrapped keys are written the same way as the signatures, and the hash of their
                // joined text follows the end marker.
                string randomKeySealEncrypt = "";
                for (int i = 0; i < inFileCount; i++)
                {
                    if (i > 0)
                    {
                        randomKeySealEncrypt += ContainerName;
                        WriteUtf8(tbTargetFile, ContainerName);
                    }
                    randomKeySealEncrypt += encryptRandomKeyForFile[i];
                    WriteUtf8(tbTargetFile, encryptRandomKeyForFile[i]);
                }
                WriteUtf8(tbTargetFile, "\r\nRANDOM_KEY_END_MUL\r\n");
                string randomKeySealHash = ComFunction.HashString(randomKeySealEncrypt);
                WriteXmlSection(tbTargetFile, "BASE64加密随机密钥摘要", randomKeySealHash);
                WriteXmlSection(tbTargetFile, "附加标识", annotation);
                WriteXmlSection(tbTargetFile, "业务系统1", appName1);
                string unitName = GetCertUnitName();
                WriteXmlSection(tbTargetFile, LocalizedResources.TextResources.GetString(3408), unitName);
                // The signing time is formatted with a resource format string; it is written as
                // its own section and hashed together with the machine key and, separately, with
                // appName2.
                string signTime = DateTime.Now.ToString(LocalizedResources.TextResources.GetString(3428));
                WriteXmlSection(tbTargetFile, LocalizedResources.TextResources.GetString(3470), signTime);
                label = GetCurrentMachineKey();
                WriteXmlSection(tbTargetFile, LocalizedResources.TextResources.GetString(3494), label);
                label = signTime + label;
                label = ComFunction.HashString(label);
                WriteXmlSection(tbTargetFile, LocalizedResources.TextResources.GetString(3518), label);
                WriteXmlSection(tbTargetFile, "业务系统2", appName2);
                label = signTime + appName2;
                label = ComFunction.HashString(label);
                WriteXmlSection(tbTargetFile, LocalizedResources.TextResources.GetString(3568), label);
                // FILE_HASH holds HashStringNew of each plain key and the SHA1 of each file's
                // content, each list joined by ContainerName and the two lists joined by "|": for
                // two files, "k0" + sep + "k1|h0" + sep + "h1".
                string FILE_HASH = "";
                for (int i = 0; i < inFileCount; i++)
                {
                    ShowLog("文件MD5");
                    byte[] data = System.IO.File.ReadAllBytes(inFileArr[i]);

                    hashMachineCode += ComFunction.HashString(data, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    ShowLog("随机密钥：");
                    FILE_HASH += ComFunction.HashStringNew(plainRandomKeyForFile[i]);

                    if (i + 1 < inFileCount)
                    {
                        hashMachineCode += ContainerName;
                        FILE_HASH += ContainerName;
                    }
                }
                string encMd5 = FILE_HASH + "|" + hashMachineCode;

                WriteXmlSection(tbTargetFile, "FILE_HASH", encMd5);
                UpdateProgressBar("生成文件HASH值", 94);

                // The side file is hashed before it is deleted, so TB_HASH covers exactly the
                // encrypted data written to the TB file.
                string md5 = ComFunction.HashFile(newFileName, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                //删除临时文件
                if (System.IO.File.Exists(newFileName))
                {
                    System.IO.File.Delete(newFileName);
                }
                WriteXmlSection(tbTargetFile, "TB_HASH", md5);

                WriteXmlSection(tbTargetFile, LocalizedResources.TextResources.GetString(3686), LocalizedResources.TextResources.GetString(3706));
                // signStr joins the payload hash, signatures, annotation, appName1, unit name and
                // a resource suffix, and is passed to EncryptStr with a fixed key string.
                string signStr = md5 + "_" + base64SealEncrypt + "_" + annotation + "_" + appName1 + "_" + unitName + LocalizedResources.TextResources.GetString(3720);
                string md5HashString = EncryptStr("AAAojn%UIOPXrq", signStr);
                WriteXmlSection(tbTargetFile, LocalizedResources.TextResources.GetString(3786), md5HashString);

                WriteXmlSection(tbTargetFile, "PERSON_SIGN", labeladddate);
                WriteXmlSection(tbTargetFile, "UNIT_SIGN", label1date);
                // The combined section hashes signTime followed by labeladddate and label1date, in
                // that order.
                label = signTime + labeladddate + label1date;
                label = ComFunction.HashString(label);
                WriteXmlSection(tbTargetFile, "UNITPERSON_SIGN", label);


                WriteUtf8(tbTargetFile, "SIGN_END\r\n");
                // The target must be flushed and closed before DecryptFileEx opens it for the
                // check below.
                tbTargetFile.Flush();
                tbTargetFile.Close();
                ShowLog("创建TB文件完成");
                UpdateProgressBar("写签名信息完毕，即将返回TB文件内容", 95);
                label = string.Format("写签名信息完毕");
                ShowLog(label);
                // For types 2 and 3, if the scratch file exists, its text must equal signCert or
                // the call ends with code 18; an error while reading it gives code 19.
                if (inSignType == 2 || inSignType == 3)
                {
                    try
                    {
                        ShowLog("开始检查并删除缓存文件" + tmpTempFile);
                        if (System.IO.File.Exists(tmpTempFile))
                        {
                            ShowLog("缓存文件存在，则删除缓存文件");
                            string plainSeal = System.IO.File.ReadAllText(tmpTempFile);
                            if (signCert != plainSeal)
                            {
                                ShowLog("性能测试存储的证书不是指定证书，不删除缓存文件，清使用新版本性能测试程序重新申请验章证书盘");
                                ShowLog("缓存的证书：" + plainSeal);
                                ShowLog("外部指定的证书：" + signCert);
                                return "创建TB文件失败18";
                            }
                        }
                        else
                        {
                            ShowLog("缓存文件不存在");
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog("没有写权限，请将本程序拷贝到另外位置运行");
                        ShowLog("没有写权限，" + ex.Message + ",Stack:" + ex.StackTrace);
                        return "创建TB文件失败19";

                    }

                }
                UpdateProgressBar("创建TB文件完成", 100);
                ShowLog("===TB文件内容返回成功===");
                //添加一步验证
                string[] signFileNameS = new string[inFileCount];
                string encFileNameS = "";
                string encRandomKey = "";

                for (int i = 0; i < inFileCount; i++)
                {
                    string signFN = targetFileName + i + ".txt";
                    signFileNameS[i] = signFN;
                    encFileNameS += signFN;
                    encRandomKey += plainRandomKeyForFile[i];
                    if (i != inFileCount - 1)
                    {
                        encFileNameS += ContainerName;
                        encRandomKey += ContainerName;
                    }
                }
                ShowLog("直接解密-->" + targetFileName + "-->" + encFileNameS + "-->" + inFileCount);
                // If DecryptFileEx returns false, verification is skipped and the call falls
                // through to the generic failure.
                if (DecryptFileEx(targetFileName, encFileNameS, encRandomKey, inFileCount, null))
                {
                    ShowLog("===TB文件解密后直接验章完成===");
                    string cRet = "";
                    bool allVerified = true;
                    // Each decrypted file is checked against the verification certificate and its
                    // own signature; passing outputs are deleted and failing ones are kept, and
                    // one failure clears allVerified.
                    for (int i = 0; i < inFileCount; i++)
                    {
                        cRet = FileVerify(signFileNameS[i], encmd5SignCert, base64Seal[i].ToString(), inEncryptType, null, 0, 1);
                        if (cRet == "0")
                        {
                            System.IO.File.Delete(signFileNameS[i]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }
                    if (allVerified && cRet == "0")
                    {
                        label = string.Format("===TB文件验章完成===");
                        ShowLog(label);
                        return "0";
                    }

                }
                // Reached when decryption or any verification fails; control continues to the
                // final failure return.
                ShowLog("TB文件:");
            }
            catch (Exception ex)
            {
                // Logs a resource prefix with the stack trace and the full exception text before
                // returning the generic failure.
                ShowLog(LocalizedResources.TextResources.GetString(4448) + ex.StackTrace + ",Stack:" + ex.ToString());
            }
            return "创建TB文件失败20";
        }
    }
}
