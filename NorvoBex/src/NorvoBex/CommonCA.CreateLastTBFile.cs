/*
 * Builds an encrypted bid file from one or more source files and then proves it can be read back.
 * It checks the inputs and certificates, makes a random session key for each source file, and
 * wraps each key under the tender certificate, the bidder certificate, or both, depending on the
 * crypt type. Each source file is then encrypted in chunks with a 3DES key derived from its
 * session key and written as Base64 text into a hand-written XML layout, followed by signatures,
 * hashes, envelope, metadata and check values. The finished file is decrypted again with
 * DecryptFileEx, and each decrypted copy is verified with FileVerify. The method returns "1" on
 * success, "TC80xx" codes for rejected input or certificates, and "0" for other failures or
 * exceptions.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using static NorvoBex.AlvorioCAType;

namespace NorvoBex
{
    internal abstract partial class CommonCA : CaContracts.TbFileBuilder
    {
        /// <summary>
        /// 该函数负责对内容加密原始文件的处理，并生成加密后的内容，同时完成对加密后内容的HASH和数字签名
        /// 完成信封的生成
        /// </summary>
        /// <param name="strOrgFilePath">原始文件的路径</param>
        /// <param name="OrgFileCountstring">原始文件个数</param>
        /// <param name="strTBFilePath">加密后投标文件的路径</param>
        /// <param name="strCertPath">打包人加密时使用的证书的路径</param>
        /// <param name="nDigest">签名所使用的摘要算法,0表示SHA1,1表示MD5</param>
        /// <param name="intCryptType">加密类型：3 - 双证Key+Gbm；2 - 双证Key+Both，1 - 单证书KEY+Both，0 - 意味谁也打不开（只验签） -1 双证版(iSig_Seal_v3版本上) 1012版本</param>
        /// <param name="TBFileGuid">投标文件Guid</param>
        /// <param name="strBiaoDuanNo">标段号</param>
        /// <param name="strBiaoDuanName">标段名称</param>
        /// <param name="strVersion">文件版本"1.9.5"</param>
        /// <param name="strSoftVersion">软件版本，用于判断当前是哪个文件校验器生成的</param>
        /// <param name="strFileType">投标文件（1）,还是二MD5校验文件（0）</param>
        /// <returns></returns>
        public override string CreateLastTBFile(string strOrgFilePath,
                                                   int OrgFileCountstring,
                                                   string strTBFilePath,
                                                   string strCertPath,
                                                   int intCryptType,
                                                   short nDigest,
                                                   string TBFileGuid,
                                                   string FileGLGuid,
                                                   string strBiaoDuanNo,
                                                   string strBiaoDuanName,
                                                   string strVersion,
                                                   string strSoftVersion,
                                                   string strFileType)
        {
            // Any exception here is logged by the outer catch, and the method then returns "0".
            try
            {
                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");
                ShowLog("准备判断文件是否有效");
                string log;
                // These start empty because they are only assigned inside the per-file loop and
                // read after it; with a file count of 0 the public key and identifier nodes are
                // written empty.
                string TBREncryptPublicKey = "";
                string TBRPublicKey = "";
                string UserIdentifier = "";

                // strCertPath is not tested here, but File.Exists returns false for a null or
                // empty path, so that case ends in TC8002 below.
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strTBFilePath))
                {
                    return "TC8000"; //求加密的原始文件或生成的投标文件路径有误，为空
                }

                ShowLog("准备判断nDigest是否有效");
                // Only 0 and 1 pass; the value goes unchanged to SignFile and FileVerify.
                if (nDigest < 0 || nDigest > 1)
                {
                    return "TC8001"; //求签名所使用的摘要算法不正确,不为0和1，采用不支持的哈希算法

                }


                if (!File.Exists(strCertPath))
                {
                    ShowLog("招标人加密证书路径不存在，加密失败！");
                    return "TC8002";//加密证书路径不存在，加密失败
                }

                // Strips the PEM armour and line breaks, leaving one Base64 line. This string is
                // both checked by IsCheckZBCert and written out as the ZBREncryptPublicKey node.
                string cert_ZB_EN_PublicKey = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");

                // Types 0 and 1 never wrap with the tender certificate, so only the other types
                // (-1, 2, 3 or any unknown value) must pass IsCheckZBCert.
                if (intCryptType != 0 && intCryptType != 1 && !IsCheckZBCert(cert_ZB_EN_PublicKey))
                {
                    return "TC8003";//加密类型异常
                }
                
                //准备原始文件路径内容
                string[] strOrigFilePaths = new string[OrgFileCountstring];
                // strOrgFilePath holds paths joined by SpiltStr; for example "a.doc" + SpiltStr +
                // "b.doc" with a count of 2 gives ["a.doc", "b.doc"].
                string currentFilePath = strOrgFilePath;
                int length = currentFilePath.Length;
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    // A separator found at position 0 is not treated as a split point, because
                    // only index > 0 splits.
                    int index = currentFilePath.IndexOf(this.SpiltStr);
                    if (index > 0)
                    {
                        string temp = currentFilePath.Substring(0, index);
                        strOrigFilePaths[i] = temp;
                        currentFilePath = currentFilePath.Substring(index + this.SpiltStr.Length);
                    }
                    else
                    {
                        // When no separator is left, the remainder fills this slot and is not
                        // consumed, so later slots repeat it: a count of 3 over "a" + SpiltStr +
                        // "b" yields ["a", "b", "b"].
                        strOrigFilePaths[i] = currentFilePath;
                    }
                }
                // Only the first two paths are logged, whatever the count.
                ShowLog("文档路径:\r\n 第一个:" + (strOrigFilePaths.Length > 0 ? strOrigFilePaths[0] : "") + "\r\n 第二个:" + (strOrigFilePaths.Length > 1 ? strOrigFilePaths[1] : ""));

                // pstrTextCerts holds the wrapped key (envelope entry) and pstrSKs holds the plain
                // session key for each file, both indexed like strOrigFilePaths.
                string[] pstrTextCerts = new String[OrgFileCountstring];
                string[] pstrSKs = new String[OrgFileCountstring];
                string strSK = ""; //生成的临时SK

                ShowLog("准备生成原始SK");
                //第一步:生成原始SK
                string strCertContenteFile = Application.StartupPath + "\\NorvoBex\\CertContent.txt";

                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    // Four GUIDs without hyphens give 4 × 32 = 128 hex characters, which matches
                    // the 128-byte buffer used for key derivation below.
                    strSK = Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "");
                    UpdateProgressBar("准备SK....", 5);

                    ShowLog("准备生成加密后SK");
                    //准备第二步:生成加密后SK
                    string SK = "";

                    // The short cast leaves the supported values -1 to 3 unchanged.
                    intCryptType = (short)intCryptType;
                    try
                    {
                        // The file is removed before each wrap, so if it exists during the check
                        // for types 2 and 3 after the file is built, it was created during this
                        // run.
                        if (File.Exists(strCertContenteFile)) { File.Delete(strCertContenteFile); }
                    }
                    catch (Exception)
                    {
                        ShowLog("删除CertContent.txt失败,生成投标文件失败");
                        return "TC8005"; //生成时，原密文保留字段解密文本文件无法删除，导致生成投标文件失败
                    }
                    // Both certificates are fetched again on every iteration; the values left
                    // after the loop are the ones written to the file and used for verification.
                    TBREncryptPublicKey = GetCertEncrypt();
                    // strTbercert is the wrap target for the bidder side in types 1, 2 and 3; if
                    // it is empty, those types stop with TC8011.
                    string strTbercert = GeneralEncryTBRCer(TBREncryptPublicKey);

                    TBRPublicKey = this.GetCertConext();
                    ShowLog("本次使用签名证书为:" + TBRPublicKey);

                    // The serial number parsed from the signature certificate must match the one
                    // the CA interface reports, ignoring spaces and case, so "0a 1b" equals
                    // "0A1B"; the check runs only when IsNeedCheckGetCertSN says so.
                    string GetUserIdentifier = GetCertContent(TBRPublicKey, AlvorioCAType.X509Struct.SERIALNUMBER);
                    UserIdentifier = GetCertSN();
                    if (IsNeedCheckGetCertSN())
                    {
                        if (GetUserIdentifier.Replace(" ", "").ToUpper() != UserIdentifier.Replace(" ", "").ToUpper())
                        {
                            ShowLog("签名证书中还原出的签名证书序列号为：" + GetUserIdentifier + "\r\n通过CA接口获取到的签名证书序列号为：" + UserIdentifier);
                            return "TC8006";//签名证书中还原出的签名证书序列号与CA接口获取到的签名证书序列号不一致
                        }

                    }
                    // For every type except -1, the subjects of the encryption and signature
                    // certificates must both be non-empty and identical.
                    if (intCryptType != -1)
                    {
                        string EncrpUnitName = GetCertContent(TBREncryptPublicKey, AlvorioCAType.X509Struct.SUBJECT);
                        string StrsubjectName = GetCertContent(TBRPublicKey, AlvorioCAType.X509Struct.SUBJECT);
                        if (string.IsNullOrEmpty(EncrpUnitName))
                        {
                            ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return "TC8007";// 通过加密证书公钥返回单位名称异常！（证书格式/内容异常）
                        }
                        if (string.IsNullOrEmpty(StrsubjectName))
                        {
                            ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return "TC8008";// 通过签名证书公钥返回单位名称异常！（证书格式/内容异常）
                        }
                        if (EncrpUnitName != StrsubjectName)
                        {
                            ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + EncrpUnitName + "\r\n签名证书中还原出的单位名称为：" + StrsubjectName);
                            return "TC8009";//加密证书与签名证书单位名称不一致！
                        }
                    }
                    // Type -1 wraps once with the tender certificate at strCertPath; no decrypt
                    // round trip follows.
                    if (intCryptType == -1)
                    {
                        ShowLog("采用招标人证书1重加密");
                        SK = GetEncryptSK(strSK, strCertPath);

                        if (string.IsNullOrEmpty(SK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";//招标人证书公钥加密失败
                        }
                    }
                    else if (intCryptType == 0)
                    {
                        // Type 0 leaves SK empty, so this file's envelope entry is empty, while
                        // the content is still encrypted with the session key.
                        ShowLog("不使用证书加密");
                    }
                    else if (intCryptType == 1)
                    {
                        //1#有密钥1重加密
                        ShowLog("采用投标人锁1重加密");
                        ShowLog("本次加密使用投标人证书公钥为：" + TBREncryptPublicKey);
                        if (string.IsNullOrEmpty(strTbercert))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";//证书格式有问题，无法通过公钥获取
                        }
                        // Type 1 wraps with the bidder certificate only; the round trip below must
                        // return the exact session key, or the build stops with TC8012.
                        SK = GetEncryptSK(strSK, strTbercert);

                        //准备进行对一次加密SK后的数据进行解密
                        ShowLog("准备进行对一次加密SK后的数据进行解密");
                        if (GetDecryptSK(SK) != strSK)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";//解密后数据与源数据不一致，生成投标文件失败
                        }
                    }
                    else if (intCryptType == 2)
                    {
                        ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
                        // Type 2 wraps with the tender certificate first and keeps that result,
                        // then wraps it with the bidder certificate: strSK becomes T(strSK) =
                        // strSKZF1, which becomes B(strSKZF1) = SK.
                        string strSKZF1 = SK = GetEncryptSK(strSK, strCertPath);
                        ShowLog("本次加密使用投标人证书公钥为：" + TBREncryptPublicKey);
                        if (string.IsNullOrEmpty(strTbercert))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";//证书格式有问题，无法通过公钥获取
                        }
                        SK = GetEncryptSK(SK, strTbercert);
                        // An empty result of the outer bidder wrap is also reported as TC8010.
                        if (string.IsNullOrEmpty(SK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";//招标人证书公钥加密失败
                        }

                        //准备进行对二次加密SK后的数据进行解密
                        if (GetDecryptSK(SK) != strSKZF1)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";//解密后数据与源数据不一致，生成投标文件失败
                        }
                    }
                    else if (intCryptType == 3)
                    {
                        // Type 3 reverses the order: the bidder layer goes on first, so it is
                        // round-trip checked against strSK before the tender layer makes that
                        // impossible.
                        string strLockSK = "";
                        ShowLog("采用先投标人加密，然后招标人加密 的2重方式");
                        ShowLog("本次加密使用投标人证书公钥为：" + TBREncryptPublicKey);
                        if (string.IsNullOrEmpty(strTbercert))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";//证书格式有问题，无法通过公钥获取
                        }
                        strLockSK = SK = GetEncryptSK(strSK, strTbercert);

                        //准备进行对一次加密SK后的数据进行解密
                        if (GetDecryptSK(strLockSK) != strSK)
                        {
                            ShowLog("投标人加密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";//解密后数据与源数据不一致，生成投标文件失败
                        }
                        // The tender wrap is outermost here, so the stored envelope can only be
                        // opened first with the tender side's key.
                        SK = GetEncryptSK(SK, strCertPath);
                        if (string.IsNullOrEmpty(SK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010"; //招标人证书公钥加密失败
                        }
                    }
                    // Stores the envelope entry and the plain key; the plain key is needed later
                    // for content keys, OrgHash and the self-decryption test.
                    pstrTextCerts[i] = SK;
                    pstrSKs[i] = strSK;
                }
                UpdateProgressBar("原文数据加密中，请稍候....", 10);
                //生成投标文件
                log = string.Format("准备打开要创建的投标文件", 0);
                ShowLog(log);

                // An existing output is deleted first; if it cannot be deleted, the method returns
                // TC8013.
                if (File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (Exception ex)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + ex.Message + "\r\n" + ex.StackTrace + "");
                        return "TC8013";//生成投标文件时，由于原文件存在，删除操作导致生成投标文件失败！

                    }
                }
                // This stream stays open until all nodes are written; the early return on key
                // derivation failure closes it and leaves a partial file on disk.
                FileStream fMainTBFile = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);
                ShowLog("准备写入头部");

                // The document is built from raw text fragments, so node order and content are
                // exactly what WriteFileStr and WriteXMLNode emit.
                WriteFileStr(fMainTBFile, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(fMainTBFile, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");

                WriteXMLNode(fMainTBFile, "UseZBFileGuid", TBFileGuid);

                WriteXMLNode(fMainTBFile, "FileGLGuid", FileGLGuid);


                ShowLog("写入UserIdentifier");
                WriteXMLNode(fMainTBFile, "UserIdentifier", UserIdentifier);


                log = string.Format("准备写入原始投标文件加密内容Cryptograph", 0);
                ShowLog(log);
                // Cryptograph holds the Base64 ciphertext of all files, joined by SpiltStr.
                WriteFileStr(fMainTBFile, "<Cryptograph>");

                //生成加密内容
                IntPtr hSrcProv = new IntPtr();

                ShowLog("准备连接缺省的CSP");
                // Tries the RSA Schannel provider with default flags, then new keyset, machine
                // keyset and verify context, and finally the DH Schannel provider, stopping at the
                // first success.
                if (!CryptAcquireContext(ref hSrcProv, null, null, PROV_RSA_SCHANNEL, 0))
                {
                    if (!CryptAcquireContext(ref hSrcProv, null, null, PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET))
                    {
                        if (!CryptAcquireContext(ref hSrcProv, null, null, PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET))
                        {
                            if (!CryptAcquireContext(ref hSrcProv, null, null, PROV_RSA_SCHANNEL, CRYPT_VERIFYCONTEXT))
                            {
                                CryptAcquireContext(ref hSrcProv, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT);
                            }

                        }
                    }
                }

                ShowLog("准备从散列表派生密钥");
                IntPtr hHash = IntPtr.Zero;
                IntPtr hTBFileKey = IntPtr.Zero;
                IntPtr[] phTBFileKey = new IntPtr[OrgFileCountstring];
                //生成密钥
                for (int j = 0; j < OrgFileCountstring; j++)
                {
                    // Each content key is SHA-1 over a fixed 128-byte buffer of the session key's
                    // characters, zero-filled past its end, passed to CryptDeriveKey for 3DES. The
                    // decrypting side must rebuild the same 128 bytes to get the same key.
                    CryptCreateHash(hSrcProv, CALG_SHA1, 0, 0, ref hHash);
                    // The buffer length is always 128, so a 128-character key fills it exactly and
                    // a shorter one is zero-padded.
                    byte[] SkTemp = new byte[128];
                    for (int i = 0; i < pstrSKs[j].Length; i++)
                    {
                        SkTemp[i] = (byte)pstrSKs[j][i];
                    }

                    CryptHashData(hHash, SkTemp, (uint)SkTemp.Length, 0);
                    bool keyDerived = CryptDeriveKey(hSrcProv, CALG_3DES, hHash, 0, ref hTBFileKey);
                    // The hash is destroyed as soon as the key is derived; the key does not depend
                    // on it afterwards.
                    CryptDestroyHash(hHash);
                    // A failed derivation releases the provider, closes the output and returns
                    // "0", not a TC code.
                    if (!keyDerived)
                    {
                        if (hSrcProv != IntPtr.Zero) { CryptReleaseContext(hSrcProv, 0); }
                        fMainTBFile.Close();
                        return "0";
                    }
                    phTBFileKey[j] = hTBFileKey;
                }

                // The .tmp mirror receives exactly the same Base64 bytes and separators as the
                // Cryptograph section, so Ehash can be computed over that content alone; it is
                // deleted after hashing.
                string tempTBFilePath = strTBFilePath + ".tmp";
                FileStream TemfTBFile = File.Open(tempTBFilePath, FileMode.Create, FileAccess.Write);

                for (int j = 0; j < OrgFileCountstring; j++)
                {
                    // Separators go between files only, in both the output and the mirror, so the
                    // two stay byte-identical.
                    if (j > 0)
                    {
                        byte[] splitBuff = System.Text.Encoding.UTF8.GetBytes(SpiltStr);
                        TemfTBFile.Write(splitBuff, 0, splitBuff.Length);
                        WriteFileStr(fMainTBFile, SpiltStr);
                    }

                    // Chunks of 768 bytes are read into a 777-byte buffer. 768 is a multiple of 8,
                    // so middle chunks need no cipher padding, and the final chunk grows by at
                    // most one 8-byte block: 768 + 8 = 776 ≤ 777. Standard Base64 of 776 bytes is
                    // 4 × 259 = 1036 characters, within the 1200-byte DesBuf. Because 768 is also
                    // a multiple of 3, middle chunks encode without '=' fill.
                    int bufSize = 777;
                    byte[] pBuf = new byte[bufSize];
                    byte[] DesBuf = new byte[1200];
                    int readLen = 0, readTotalLen = 0;
                    long fileLen = new FileInfo(strOrigFilePaths[j]).Length;
                    UpdateProgressBar("正在生成加密信息，请稍候....", 20);
                    FileStream fOrigFile = File.Open(strOrigFilePaths[j], FileMode.Open, FileAccess.Read, FileShare.Read);
                    int index = 0;
                    do
                    {
                        // An empty file returns 0 on the first read, so nothing is written for it
                        // and CryptEncrypt is never called.
                        readLen = fOrigFile.Read(pBuf, 0, 768);
                        if (readLen == 0) { break; }
                        readTotalLen += readLen;
                        // The final flag is set once the running total reaches the file length.
                        // For a 2000-byte file, the totals are 768 and 1536 (not final) and then
                        // 2000 (464 bytes, final).
                        if (readTotalLen < fileLen)
                        {
                            CryptEncrypt(phTBFileKey[j], new IntPtr(), false, 0, pBuf, ref readLen, bufSize);
                        }
                        else
                        {
                            CryptEncrypt(phTBFileKey[j], new IntPtr(), true, 0, pBuf, ref readLen, bufSize);
                        }

                        // readLen now holds the Base64 length, which is the number of bytes
                        // written to both streams.
                        readLen = ComFunction.Base64Enc(pBuf, DesBuf, readLen);
                        fMainTBFile.Write(DesBuf, 0, readLen);
                        TemfTBFile.Write(DesBuf, 0, readLen);
                        // Maps each file's progress onto 20–90 percent; halfway through a file
                        // gives 0.5 × 70 + 20 = 55. The bar is refreshed on chunk 0 and then every
                        // 50th chunk.
                        decimal decTemp = readTotalLen * 70m / fileLen + 20;
                        if (index % 50 == 0)
                        {
                            UpdateProgressBar("正在生成加密信息，请稍候.... " + decTemp.ToString().Split(new char[] { '.' })[0] + "%", decTemp);
                        }
                        index++;
                    }
                    while (readTotalLen < fileLen);
                    // The source file is closed before moving to the next one; the per-file
                    // content key handles stay in phTBFileKey.
                    fOrigFile.Close();

                }
                TemfTBFile.Close();

                //关闭Key
                if (hTBFileKey != IntPtr.Zero) { CryptDestroyKey(hTBFileKey); }
                // The provider is released once all content has been encrypted.
                if (hSrcProv != IntPtr.Zero) { CryptReleaseContext(hSrcProv, 0); }
                WriteFileStr(fMainTBFile, "</Cryptograph>\r\n");
                UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);
                log = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal", 0);
                ShowLog(log);// 投标文件数字符合 TBFileDigitalSignal

                UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);
                // Signatures are made over the plaintext source files with the chosen digest.
                WriteFileStr(fMainTBFile, "<TBFileDigitalSignal>");
                //生成原始内容的签名
                string[] pSigns = new string[OrgFileCountstring];
                string strTBFileDigitalSignal = "";
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    if (i > 0)
                    {
                        strTBFileDigitalSignal += SpiltStr;
                        WriteFileStr(fMainTBFile, SpiltStr);
                    }
                    pSigns[i] = SignFile(strOrigFilePaths[i].ToString(), nDigest);
                    ShowLog(strOrigFilePaths[i].ToString());
                    strTBFileDigitalSignal += pSigns[i];
                    WriteFileStr(fMainTBFile, pSigns[i]);
                }

                WriteFileStr(fMainTBFile, "</TBFileDigitalSignal>\r\n");
                // The hash covers the signatures joined exactly as written, separators included.
                string ETBFileDigitalSignalHash = ComFunction.HashString(strTBFileDigitalSignal);
                WriteXMLNode(fMainTBFile, "ETBFileDigitalSignalHash", ETBFileDigitalSignalHash);
                // All three certificates are written out: tender encryption, bidder encryption and
                // bidder signature.
                WriteXMLNode(fMainTBFile, "ZBREncryptPublicKey", cert_ZB_EN_PublicKey);
                WriteXMLNode(fMainTBFile, "TBREncryptPublicKey", TBREncryptPublicKey);
                WriteXMLNode(fMainTBFile, "TBRPublicKey", TBRPublicKey);

                //生成数字信封
                WriteFileStr(fMainTBFile, "<DigitalEnvelope>");
                // The envelope joins the wrapped keys with SpiltStr; for type 0 with two files it
                // holds only one SpiltStr.
                string strDigitalEnvelope = "";
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    if (i > 0)
                    {
                        strDigitalEnvelope += SpiltStr;
                        WriteFileStr(fMainTBFile, SpiltStr);
                    }
                    strDigitalEnvelope += pstrTextCerts[i];
                    WriteFileStr(fMainTBFile, pstrTextCerts[i]);
                }
                WriteFileStr(fMainTBFile, "</DigitalEnvelope>\r\n");
                // The envelope hash is taken over the joined string, matching the section text
                // byte for byte.
                string EDigitalEnvelopeHash = ComFunction.HashString(strDigitalEnvelope);
                WriteXMLNode(fMainTBFile, "EDigitalEnvelopeHash", EDigitalEnvelopeHash);
                WriteXMLNode(fMainTBFile, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(fMainTBFile, "BiaoDuanName", strBiaoDuanName);
                string UnitName = GetCertUnitName();
                WriteXMLNode(fMainTBFile, "UnitName", UnitName);
                // A local timestamp salts the hash nodes that follow: MachineKeyHash, VersionHash
                // and SoftVersionHash are each HashString(CreateData + value).
                string CreateData = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(fMainTBFile, "CreateData", CreateData);
                // log is reused as a scratch variable for each value and hash.
                log = this.GetCurrentMachineKey();
                WriteXMLNode(fMainTBFile, "MachineKey", log);
                log = CreateData + log;
                log = ComFunction.HashString(log);
                WriteXMLNode(fMainTBFile, "MachineKeyHash", log);
                //投标文件模板版本
                WriteXMLNode(fMainTBFile, "Version", strVersion);
                log = CreateData + strVersion;
                log = ComFunction.HashString(log);
                WriteXMLNode(fMainTBFile, "VersionHash", log);

                //生成头部的格式同跟原始文件的有关系，
                string OrgSK = "";
                // OrgHash joins per-file HashStringNew values of the session keys, then "★★★",
                // then per-file SHA-1 hashes of the plaintext. For two files this gives k1 +
                // SpiltStr + k2 + "★★★" + h1 + SpiltStr + h2.
                string OrgHash = "";
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    ShowLog("准备生成不加密投标文件hash");
                    Stream fStream = new FileStream(strOrigFilePaths[i], FileMode.Open, FileAccess.Read);
                    OrgHash += ComFunction.Hash(fStream, EpCreateTBFileHashMode.SHA1);
                    fStream.Close();
                    ShowLog("准备生成SKhash");
                    OrgSK += ComFunction.HashStringNew(pstrSKs[i]);
                    if (i + 1 < OrgFileCountstring)
                    {
                        OrgHash += SpiltStr;
                        OrgSK += SpiltStr;
                    }
                }
                string pszBuf = OrgSK + "★★★" + OrgHash;
                WriteXMLNode(fMainTBFile, "OrgHash", pszBuf);


                UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);
                // Ehash is the SHA-1 of the mirror, which equals the Cryptograph content without
                // its tags.
                log = ComFunction.HashFile(tempTBFilePath, EpCreateTBFileHashMode.SHA1);
                if (File.Exists(tempTBFilePath))
                {
                    File.Delete(tempTBFilePath);
                }

                WriteXMLNode(fMainTBFile, "Ehash", log);
                WriteXMLNode(fMainTBFile, "SoftName", "示例软件");
                // CheckNo joins Ehash, the signature string, section number and name, unit name
                // and a constant with "_", then encrypts the result with that same constant as the
                // key.
                string sourcrstr = log + "_" + strTBFileDigitalSignal + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + UnitName + "_" + "CHECK_KEY_PLACEHOLDER";
                string destr = EncryptStr("CHECK_KEY_PLACEHOLDER", sourcrstr);
                WriteXMLNode(fMainTBFile, "CheckNo", destr);
                //投标文件类型
                WriteXMLNode(fMainTBFile, "FileType", strFileType);
                //加密软件版本
                WriteXMLNode(fMainTBFile, "SoftVersion", strSoftVersion);
                // SoftVersionHash ties the timestamp to both the file type and the software
                // version.
                log = CreateData + strFileType + strSoftVersion;
                log = ComFunction.HashString(log);
                WriteXMLNode(fMainTBFile, "SoftVersionHash", log);
                //写文件结尾
                WriteFileStr(fMainTBFile, "</TBFile>");
                // The file must be flushed and closed before DecryptFileEx reads it back from
                // disk.
                fMainTBFile.Flush();
                fMainTBFile.Close();

                ShowLog("加密后投标文件已生成, 准备验证");

                UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);
                //验证证书内容一致性
                log = string.Format("准备验证证书内容是否一致！", 0);
                ShowLog(log);
                // Only types 2 and 3 compare CertContent.txt with the bidder encryption
                // certificate; if the file is absent, the check is skipped.
                if (intCryptType == 2 || intCryptType == 3)
                {
                    try
                    {
                        ShowLog("文件路径：" + strCertContenteFile);
                        if (File.Exists(strCertContenteFile))//是否需要验证，存在验证，不存在不需要验证
                        {
                            ShowLog("需要验证，准备开始验证");
                            string strECertContent = File.ReadAllText(strCertContenteFile);
                            if (TBREncryptPublicKey != strECertContent)
                            {
                                ShowLog("证书内容不一致，生成投标文件失败！");
                                ShowLog("CertContent：" + strECertContent);
                                ShowLog("EnCertContent：" + TBREncryptPublicKey);
                                return "TC8014";//密文保留字段解密文本内容与当前加密公钥内容不一致，生成投标文件失败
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
                        ShowLog("在验证证书内容一致性的过程中出现异常，生成投标文件失败！" + ex.Message + "\r\n" + ex.StackTrace + "");
                        return "TC8015";//密文保留字段解密文本文件验证出现异常，生成投标文件失败
                    }
                }

                //解密投标文件,检查是否可读

                UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);
                ShowLog("准备解密投标文件");
                string[] ArrDecFileNames = new String[OrgFileCountstring];
                string DecFileNames = "";
                string SriptSKs = "";
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    // Each decrypted output is named after the bid file plus its index, such as
                    // "bid.tb0.DEC".
                    string DecFileName = strTBFilePath + i.ToString() + ".DEC";
                    ArrDecFileNames[i] = DecFileName;
                    DecFileNames += DecFileName;
                    // The plain session keys are joined in the same order as the output names, so
                    // decryption needs no certificate unwrapping.
                    SriptSKs += pstrSKs[i];
                    if (i != OrgFileCountstring - 1)
                    {
                        DecFileNames += SpiltStr;
                        SriptSKs += SpiltStr;
                    }
                }
                //解密均不采用自身证书解密，Key,无需处理
                ShowLog("数据strTBFilePath" + strTBFilePath + "\r\n" + " DecFileNames" + DecFileNames + "\r\n \r\n" + " OrgFileCountstring" + OrgFileCountstring.ToString());
                // If decryption fails, the code skips verification and falls through to return
                // "0".
                bool isSuccess = DecryptFileEx(strTBFilePath, DecFileNames.ToString(), SriptSKs, OrgFileCountstring, null);
                if (isSuccess)
                {
                    ShowLog("准备对解密后的投标文件验签");
                    string ret = "";
                    bool allVerified = true;
                    for (int i = 0; i < OrgFileCountstring; i++)
                    {

                        // Each decrypted copy is verified against the signature made earlier with
                        // the bidder signature certificate; copies that pass are deleted, and
                        // copies that fail stay on disk.
                        ret = FileVerify(ArrDecFileNames[i], TBRPublicKey, pSigns[i].ToString(), nDigest, null, 0, 1);
                        if (ret == "1")
                        {
                            File.Delete(ArrDecFileNames[i]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }

                    // ret == "1" also covers a file count of 0: ret stays "", so the method
                    // returns "0" even though allVerified is true.
                    if (allVerified && ret == "1")
                    {
                        log = string.Format("*****验证成功,生成投标文件成功*****------%d", 0);
                        ShowLog(log);
                        return "1";
                    }


                }
                //////////////////////解密测试结束

                ShowLog("生成投标文件失败");
            }
            catch (Exception e)
            {
                // The exception is logged and control falls through to the final return.
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + e.StackTrace + "\r\n" + e.ToString());
            }
            // "0" is the general failure result for verification failures and exceptions.
            return "0";
        }



    }
}
