/*
 * Builds an encrypted bid file and returns "1" on success, "0" on a general failure, or a "TC80xx"
 * code for a failed input or certificate check. It checks inputs and certificates, makes a random
 * session key (SK), and wraps it in a digital envelope chosen by intCryptType. The source file is
 * then 3DES-encrypted through the Windows CryptoAPI and written as Base64 chunks inside an XML
 * document, followed by signatures, hashes and metadata. A ".tmp" copy of the ciphertext is hashed
 * on its own. CertContent.txt is deleted at the start and checked at the end. Before success is
 * reported, the output is decrypted with the SK and its signature is verified.
 */
#region

using System;
using System.Runtime.InteropServices;

#endregion

namespace NorvoBex
{
    internal abstract partial class CommonCA : CaContracts.TbFileBuilder
    {
        #region 加解密dll声明










        #endregion

        #region 创建投标文件

        /// <summary>
        /// 创建投标文件（旧）
        /// </summary>
        /// <param name="strOrgFilePath">源文件</param>
        /// <param name="strTBFilePath">投标文件</param>
        /// <param name="strCertPath">证书</param>
        /// <param name="intCryptType">加密方式</param>
        /// <param name="nDigest">0：sha1、1：md5</param>
        /// <returns>成功：返回1，失败：返回0</returns>
        [Obsolete("即将删除，不推荐使用")]
        public override string CreateLastTBFile_Old(string strOrgFilePath, string strTBFilePath, string strCertPath, int
                                                                                                                    intCryptType,
                                                    short nDigest
                                                  , string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string
                                                                                                                    strBiaoDuanName,
                                                    string strVersion, string strSoftVersion, string strFileType)
        {
            // Any exception thrown inside, including from opening a missing source file, reaches
            // the catch at the end, is logged, and gives "0".
            try
            {
                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");
                string strOut; //输出信息
                string oldSignCertString = ""; //老签名证书
                string encryptCert = ""; //编标时候使用的加密证书

                //判断原文件是否存在
                ShowLog("准备判断文件是否有效");
                ShowLog($"文件路径：\r\n{strOrgFilePath}");
                // Only emptiness is checked here; a path that does not exist fails later when the
                // stream is opened.
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strTBFilePath))
                {
                    return "TC8000";
                }

                //判断摘要算法是否有效
                ShowLog("准备判断nDigest是否有效");
                // nDigest must be 0 or 1, because it is passed on unchanged to SignFile and
                // FileVerify.
                if (nDigest < 0 || nDigest > 1)
                {
                    return "TC8001";
                }

                //查看证书路径是否存在
                if (!System.IO.File.Exists(strCertPath))
                {
                    ShowLog("招标人加密证书路径不存在，加密失败！");
                    return "TC8002";
                }

                //查看加密证书的合法性
                string ZBREncryptPublicKey =
                    System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "")
                        .Replace("-----END CERTIFICATE-----", "").Replace("\r", "")
                        .Replace("\n", "");
                // Stripping the PEM armour and line breaks leaves only the Base64 body, which is
                // later written as ZBREncryptPublicKey. Types 0 and 1 skip IsCheckZBCert; every
                // other type must pass it.
                if (intCryptType != 0 && intCryptType != 1 && !IsCheckZBCert(ZBREncryptPublicKey))
                {
                    return "TC8003";
                }

                ShowLog("准备生成原始SK");
                // Four dash-less GUIDs give 4 × 32 = 128 hex characters, which exactly fills the
                // 128-byte pwd buffer used for key derivation.
                string sk =
                    (Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") +
                     Guid.NewGuid().ToString().Replace("-", "") +
                     Guid.NewGuid().ToString().Replace("-", ""));
                ShowLog("准备生成SKhash");
                // This SK hash becomes the first half of OrgHash.
                string orgSKHash = ComFunction.HashStringNew(sk);
                ShowLog("准备生成不加密投标文件hash");

                System.IO.FileStream fp = new System.IO.FileStream(strOrgFilePath, System.IO.FileMode.Open,
                                                                   System.IO.FileAccess.Read);
                // The SHA1 of the plaintext becomes the second half of OrgHash.
                string orgValue = ComFunction.Hash(fp, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                fp.Close();

                CABase.UpdateProgressBar("准备SK....", 5);

                //加密SK
                ShowLog("准备生成加密后SK");
                string encryptedSK = "";

                //进行次加密
                intCryptType = (short) intCryptType;
                ShowLog("标书生成采用加密次数为" + intCryptType);

                //删除证书内容
                string strCertContentPath = System.Windows.Forms.Application.StartupPath +
                                            "\\NorvoBex\\CertContent.txt";
                // CertContent.txt is removed before any envelope is built, so a copy found by the
                // later check was written during this run. If the delete fails, processing stops
                // with TC8005.
                try
                {
                    if (System.IO.File.Exists(strCertContentPath))
                    {
                        System.IO.File.Delete(strCertContentPath);
                    }
                }
                catch (Exception)
                {
                    ShowLog("删除CertContent.txt失败,生成投标文件失败");
                    return "TC8005";
                }


                // The encryption and signing certificates come from the CA interface. They are
                // written as TBREncryptPublicKey and TBRPublicKey, and the signing one is also
                // used in the final self-check.
                encryptCert = GetCertEncrypt();
                oldSignCertString = GetCertConext();

                ShowLog($"本次使用签名证书为:{oldSignCertString}");
                string certSN = GetCertContent(oldSignCertString, AlvorioCAType.X509Struct.SERIALNUMBER);
                string SN = GetCertSN();
                // The comparison ignores spaces and case, so "1a 2b" matches "1A2B". It only runs
                // when IsNeedCheckGetCertSN is true. SN is also written as UserIdentifier.
                if (IsNeedCheckGetCertSN() && certSN.Replace(" ", "").ToUpper() != SN.Replace(" ", "").ToUpper())
                {
                    ShowLog(
                        $"签名证书中还原出的签名证书序列号为：{certSN}\r\n通过CA接口获取到的签名证书序列号为：{SN}");
                    return "TC8006"; //防止公开证书人用自己的证书模拟op的接口来实现解密投标文件。
                }

                // Every type except -1 requires the encryption and signing certificates to carry
                // the same subject; an empty subject on either one is rejected first.
                if (intCryptType != -1)
                {
                    string encryptCertSubject = GetCertContent(encryptCert, AlvorioCAType.X509Struct.SUBJECT);
                    string signCertSubject = GetCertContent(oldSignCertString, AlvorioCAType.X509Struct.SUBJECT);
                    if (string.IsNullOrEmpty(encryptCertSubject))
                    {
                        ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                        return "TC8007";
                    }

                    if (string.IsNullOrEmpty(signCertSubject))
                    {
                        ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                        return "TC8008";
                    }

                    if (encryptCertSubject != signCertSubject)
                    {
                        ShowLog(
                            $"加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：{encryptCertSubject}\r\n签名证书中还原出的单位名称为：{signCertSubject}");
                        return "TC8009"; //防止公开证书人用自己的证书模拟op的接口来实现解密投标文件
                    }
                }

                // Type -1 wraps the SK with the tenderer certificate only. An empty result means
                // that encryption failed.
                if (intCryptType == -1)
                {
                    //表示使用招标人证书1重加密
                    ShowLog("采用招标人证书1重加密");
                    encryptedSK = GetEncryptSK(sk, strCertPath);
                    if (string.IsNullOrEmpty(encryptedSK))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return "TC8010";
                    }
                }
                else if (intCryptType == 0)
                {
                    //表示不进行加密
                    return CreateLastTBFileNoEnCryt(strOrgFilePath, strTBFilePath, strCertPath, nDigest, TBFileGuid,
                                                    FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strFileType,
                                                    strSoftVersion);
                }
                else if (intCryptType == 1)
                {
                    //表示使用投标人证书1重加密
                    ShowLog("采用投标人锁1重加密");
                    // An empty path selects the bidder's own key. Decrypting straight away proves
                    // the bidder key can open this envelope.
                    encryptedSK = GetEncryptSK(sk, "");
                    ShowLog("准备进行对一次加密SK后的数据进行解密");
                    if (GetDecryptSK(encryptedSK) != sk)
                    {
                        ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                        return "TC8012"; //解密后数据与源数据不一致，生成投标文件失败
                    }
                }
                else if (intCryptType == 2)
                {
                    //表示先使用招标人证书然后投标人证书2重加密
                    ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
                    string tem;
                    // tem keeps the inner tenderer layer, so the round trip at the second step is
                    // compared with that layer and not with the raw SK.
                    encryptedSK = tem = GetEncryptSK(sk, strCertPath);
                    if (string.IsNullOrEmpty(encryptedSK))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return "TC8010";
                    }

                    encryptedSK = GetEncryptSK(encryptedSK, "");
                    ShowLog("准备进行对第二次加密SK后的数据进行解密");
                    if (GetDecryptSK(encryptedSK) != tem)
                    {
                        ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                        return "TC8012"; //解密后数据与源数据不一致，生成投标文件失败
                    }
                }
                else if (intCryptType == 3)
                {
                    string firstEncrySK = "";

                    ShowLog("采用先投标人加密，然后招标人加密 的2重方式");
                    // Type 3 reverses the order: the bidder layer is checked by a round trip
                    // before it is wrapped with the tenderer certificate.
                    firstEncrySK = encryptedSK = GetEncryptSK(sk, ""); //保存下第一次加密SK后的数据
                    ShowLog("准备进行对第一次投标人加密SK后的数据进行解密");
                    if (GetDecryptSK(firstEncrySK) != sk)
                    {
                        ShowLog("对第一次投标人加密SK后的数据进行解密后数据与源数据不一致，生成投标文件失败");
                        return "TC8012"; //解密后数据与源数据不一致，生成投标文件失败
                    }

                    encryptedSK = GetEncryptSK(encryptedSK, strCertPath);
                    if (string.IsNullOrEmpty(encryptedSK))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return "TC8010";
                    }
                }

                CABase.UpdateProgressBar("原文数据加密中，请稍候....", 10);
                //生成投标文件

                strOut = string.Format("准备打开要创建的投标文件");
                ShowLog(strOut);
                // Any earlier output is removed first; if it cannot be deleted, processing stops
                // with TC8013.
                if (System.IO.File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        System.IO.File.Delete(strTBFilePath);
                    }
                    catch (System.Exception ex)
                    {
                        ShowLog("删除失败");
                        ShowLog($"生成投标文件失败{ex.Message}\r\n{ex.StackTrace}");
                        return "TC8013";
                    }
                }

                // The Base64 ciphertext is copied into this temporary file so Ehash can cover the
                // ciphertext alone, without the XML around it.
                string enFileTemp = strTBFilePath + ".tmp";
                System.IO.FileStream fs = System.IO.File.Open(strTBFilePath, System.IO.FileMode.Create,
                                                              System.IO.FileAccess.Write);
                System.IO.FileStream tmpfs = System.IO.File.Open(enFileTemp, System.IO.FileMode.Create,
                                                                 System.IO.FileAccess.Write);

                ShowLog("准备写入头部");
                WriteFileStr(fs, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(fs, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                WriteXMLNode(fs, "UseZBFileGuid", TBFileGuid);
                WriteXMLNode(fs, "FileGLGuid", FileGLGuid);

                //证书部分
                ShowLog("写入UserIdentifier"); //公司序号
                WriteXMLNode(fs, "UserIdentifier", SN);

                strOut = string.Format("准备写入原始投标文件加密内容Cryptograph");

                ShowLog(strOut);
                WriteFileStr(fs, "<Cryptograph>");

                IntPtr hProv = System.IntPtr.Zero;

                ShowLog("准备连接缺省的CSP");
                // Provider acquisition tries, in order, the default key container, a new key set,
                // the machine key set and a verify-only context. It stops at the first one that
                // succeeds.
                if (!CryptAcquireContext(ref hProv, null, null,
                                         PROV_RSA_SCHANNEL,
                                         0) && !CryptAcquireContext(ref hProv, null, null,
                                                                    PROV_RSA_SCHANNEL,
                                                                    CRYPT_NEWKEYSET) &&
                    !CryptAcquireContext(ref hProv, null, null,
                                         PROV_RSA_SCHANNEL,
                                         CRYPT_MACHINE_KEYSET) && !CryptAcquireContext(ref hProv, null, null,
                                                                                       PROV_RSA_SCHANNEL,
                                                                                       CRYPT_VERIFYCONTEXT))
                {
                    // This last fallback to the DH provider has no result check. A failure here
                    // shows up as a zero hKey after derivation.
                    CryptAcquireContext(ref hProv, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT);
                }


                IntPtr hHash = System.IntPtr.Zero;
                IntPtr hKey = System.IntPtr.Zero;

                ShowLog("准备从散列表派生密钥");
                CryptCreateHash(hProv,
                                CALG_SHA1,
                                0,
                                0,
                                ref hHash);
                // Each hex character of sk is stored as its ASCII byte value, and the 128
                // characters fill the buffer exactly.
                byte[] pwd = new byte[128];
                for (int i = 0; i < sk.Length; i++)
                {
                    pwd[i] = (byte) sk[i];
                }

                // The SHA1 of those 128 bytes derives the 3DES key. DecryptFile is given the same
                // sk at the end, so it can rebuild the key.
                CryptHashData(hHash, pwd, (uint) pwd.Length, 0);
                CryptDeriveKey(hProv, CALG_3DES, hHash, 0, ref hKey); // derive key!

                CryptDestroyHash(hHash); //Release the hash
                if (hKey == IntPtr.Zero)
                {
                    // AbandonTBFile receives the provider handle, both open streams and both
                    // paths, and its result is returned unchanged.
                    return AbandonTBFile(hProv, fs, tmpfs, strTBFilePath, enFileTemp, "0");
                }

                // Reads take 768 bytes, a multiple of the 8-byte 3DES block. The final chunk gains
                // at most 8 bytes of padding, giving at most 776 bytes, which fits in 777. Base64
                // of 776 bytes is 1036 characters, which fits in the 1200-byte res buffer.
                int BufferLen = 777; //每次加密的字节数 
                byte[] byteBuff = new byte[BufferLen]; //读取buff
                byte[] res = new byte[1200]; //加密之后数据

                int length = 0;
                int sum = 0;
                long sumLength = new System.IO.FileInfo(strOrgFilePath).Length; //文件总长度
                CABase.UpdateProgressBar("正在生成加密信息，请稍候....", 20);
                // Encrypt and HASH .
                System.IO.FileStream orgFile = System.IO.File.Open(strOrgFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                int chunkCount = 0;
                bool encryptFailed = false;
                do
                {
                    length = orgFile.Read(byteBuff, 0, 768);
                    // An empty source file exits on the first read, leaving Cryptograph empty.
                    if (length == 0)
                    {
                        //到尾部了
                        break;
                    }

                    sum += length;
                    bool encrypted;
                    // The final flag is true only for the chunk that brings sum to the file
                    // length, so padding is added once. For a 1000-byte file, the first 768 bytes
                    // are not final, and the last 232 bytes are final and padded to 240.
                    if (sum < sumLength)
                    {
                        encrypted = CryptEncrypt(hKey, IntPtr.Zero, false, 0, byteBuff, ref length, BufferLen);
                    }
                    else
                    {
                        encrypted = CryptEncrypt(hKey, IntPtr.Zero, true, 0, byteBuff, ref length, BufferLen);
                    }
                    if (!encrypted)
                    {
                        encryptFailed = true;
                        break;
                    }

                    // Base64Enc fills res and returns the character count, which replaces the
                    // ciphertext length used for the writes.
                    length = ComFunction.Base64Enc(byteBuff, res, length);

                    fs.Write(res, 0, length);
                    tmpfs.Write(res, 0, length);


                    // Progress is mapped onto the range 20–90; for example, 500 of 1000 bytes
                    // gives 55. The bar is refreshed on chunk 0 and then every 50 chunks, and
                    // Split('.') keeps only the whole percent.
                    decimal x = sum * (decimal) 70.00 / sumLength + 20;
                    if (chunkCount % 50 == 0)
                    {
                        CABase.UpdateProgressBar($"正在生成加密信息，请稍候.... {x.ToString().Split('.')[0]}%", x);
                    }

                    chunkCount++;
                } while (sum < sumLength);

                // The temporary file must be closed before it is hashed for Ehash.
                orgFile.Close();
                tmpfs.Close();

                // The key and provider are released before the failure check, so both outcomes
                // free them.
                if (hKey != IntPtr.Zero)
                    CryptDestroyKey(hKey); //Release the key!
                if (hProv != IntPtr.Zero)
                    CryptReleaseContext(hProv, 0);
                // If CryptEncrypt fails, the partial output and the temporary file are both
                // deleted.
                if (encryptFailed)
                {
                    fs.Close();
                    System.IO.File.Delete(strTBFilePath);
                    System.IO.File.Delete(enFileTemp);
                    return "0";
                }
                WriteFileStr(fs, "</Cryptograph>\r\n");


                CABase.UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);
                strOut = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");

                ShowLog(strOut);
                CABase.UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);
                ShowLog($"签名文件路径：\r\n{strOrgFilePath}");
                // The plaintext is signed with the chosen digest, and a hash of that signature is
                // written as a separate node.
                string strPKCSSignValue = SignFile(strOrgFilePath, nDigest);
                WriteXMLNode(fs, "TBFileDigitalSignal", strPKCSSignValue);
                string strPKCSSignValueHash = ComFunction.HashString(strPKCSSignValue);
                WriteXMLNode(fs, "ETBFileDigitalSignalHash", strPKCSSignValueHash);
                WriteXMLNode(fs, "ZBREncryptPublicKey", ZBREncryptPublicKey);
                WriteXMLNode(fs, "TBREncryptPublicKey", encryptCert);
                WriteXMLNode(fs, "TBRPublicKey", oldSignCertString);
                // DigitalEnvelope holds the SK wrapped according to intCryptType, and its hash is
                // stored next to it.
                WriteXMLNode(fs, "DigitalEnvelope", encryptedSK);
                string digitalEnvelopeHash = ComFunction.HashString(encryptedSK);
                WriteXMLNode(fs, "EDigitalEnvelopeHash", digitalEnvelopeHash);
                WriteXMLNode(fs, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(fs, "BiaoDuanName", strBiaoDuanName);
                string UnitName = GetCertUnitName();
                WriteXMLNode(fs, "UnitName", UnitName);
                // The local creation time is prefixed to the values hashed for MachineKeyHash,
                // VersionHash and SoftVersionHash, tying each of them to this timestamp.
                string createdata = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(fs, "CreateData", createdata);
                strOut = GetCurrentMachineKey();
                WriteXMLNode(fs, "MachineKey", strOut);
                strOut = createdata + strOut;
                strOut = ComFunction.HashString(strOut);
                WriteXMLNode(fs, "MachineKeyHash", strOut);
                WriteXMLNode(fs, "Version", strVersion);
                strOut = createdata + strVersion;
                strOut = ComFunction.HashString(strOut);
                WriteXMLNode(fs, "VersionHash", strOut);
                // OrgHash joins the SK hash and the plaintext SHA1 with "★★★" as the separator.
                string Ohash = orgSKHash + "★★★" + orgValue;
                WriteXMLNode(fs, "OrgHash", Ohash);
                CABase.UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);
                // Ehash is taken from the temporary Base64 ciphertext, which is deleted straight
                // after.
                string eHash = ComFunction.HashFile(enFileTemp, AlvorioCAType.EpCreateTBFileHashMode.SHA1);

                System.IO.File.Delete(enFileTemp);
                WriteXMLNode(fs, "Ehash", eHash); //密文HASH值
                WriteXMLNode(fs, "SoftName", "示例软件");
                // CheckNo joins the ciphertext hash, signature, section number and name, and unit
                // name with underscores. The result is encrypted by EncryptStr under a fixed key
                // string.
                string mingwen = eHash + "_" + strPKCSSignValue + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" +
                                 UnitName + "_CHECKNO_KEY_PLACEHOLDER";
                string checkno = EncryptStr("CHECKNO_KEY_PLACEHOLDER", mingwen);
                WriteXMLNode(fs, "CheckNo", checkno);
                WriteXMLNode(fs, "FileType", strFileType);
                WriteXMLNode(fs, "SoftVersion", strSoftVersion);
                strOut = createdata + strFileType + strSoftVersion;
                strOut = ComFunction.HashString(strOut);
                WriteXMLNode(fs, "SoftVersionHash", strOut);

                // The document has to be flushed and closed before DecryptFile reopens it below.
                WriteFileStr(fs, "</TBFile>");
                fs.Flush();
                fs.Close();
                ShowLog("加密后投标文件已生成, 准备验证");
                //重点加密后的文件内容进行验证
                CABase.UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);
                strOut = string.Format("准备验证证书内容是否一致！");
                ShowLog(strOut);
                // Only types 2 and 3 check CertContent.txt. If the file is absent, the check is
                // skipped; if its text differs from encryptCert, the result is TC8014.
                if (intCryptType == 2 || intCryptType == 3)
                {
                    try
                    {
                        ShowLog($"文件路径：{strCertContentPath}");
                        if (System.IO.File.Exists(strCertContentPath))
                        {
                            ShowLog("需要验证，准备开始验证");
                            string tempFileCertDerEncode = System.IO.File.ReadAllText(strCertContentPath);
                            if (encryptCert != tempFileCertDerEncode)
                            {
                                ShowLog("证书内容不一致，生成投标文件失败！");
                                ShowLog("CertContent：" + tempFileCertDerEncode);
                                ShowLog("EnCertContent：" + encryptCert);
                                return "TC8014";
                            }
                        }
                        else
                        {
                            ShowLog("文件不存在，不需要验证！");
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog("异常：");
                        ShowLog($"在验证证书内容一致性的过程中出现异常，生成投标文件失败！{ex.Message}\r\n{ex.StackTrace}");
                        return "TC8015";
                    }
                }

                CABase.UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);

                //要进行最后的解密过程，防止生成不成功的文件

                ShowLog("准备解密投标文件");
                string strFileTemp = strTBFilePath + ".DEC";
                // The output is decrypted into ".DEC" with sk, then verified against the signing
                // certificate and the stored signature. Only a "1" from FileVerify counts as
                // success.
                if (DecryptFile(strTBFilePath, strFileTemp, sk, null))
                {
                    ShowLog("准备对解密后的投标文件验签");
                    if (FileVerify(strFileTemp, oldSignCertString, strPKCSSignValue, nDigest, null, 0, 1) == "1")
                    {
                        System.IO.File.Delete(strFileTemp);

                        strOut = string.Format($"验证成功,生成投标文件成功");
                        ShowLog(strOut);

                        return "1";
                    }
                }

                // The decrypted copy is deleted on this failure path too, and control falls
                // through to return "0".
                System.IO.File.Delete(strFileTemp);
                ShowLog("生成投标文件失败");
            }
            catch (System.Exception ex)
            {
                ShowLog($"*****生成投标文件失败, 出现异常*****\r\n{ex.StackTrace}\r\n{ex.Message}");
            }

            return "0";
        }

        #endregion
    }
}
