/*
 * Builds a sealed bid file as XML. A random session key encrypts the source file with 3DES through
 * the Windows CryptoAPI, and that key is then wrapped with one or two certificate public keys
 * chosen by the crypt type. Signatures, hashes and metadata nodes follow the ciphertext. Input and
 * certificate checks run first and return a TC-prefixed code at the first failure. At the end the
 * output is decrypted again and its signature verified, and "1" is returned only when that round
 * trip passes.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using log4net;
using System.Web;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace NorvoBex
{
    abstract partial class CommonCA : CaContracts.TbFileBuilder
    {
        #region CreateLastTBFileJSZX(创建最终投标文件-建设部)

        
        #region CreateLastTBFile_2010_07(创建最终投标文件-建设部)
        /// <summary>
        /// Returns "1" on success, a TC code for a specific rejected input or failed check, or "0"
        /// otherwise. nDigest goes to SignFile and FileVerify. intCryptType picks how the session
        /// key is wrapped: -1 tenderee certificate only, 0 hand off to the unencrypted builder, 1
        /// bidder certificate, 2 tenderee then bidder, 3 bidder then tenderee, 5 tenderee then
        /// centre certificate.
        /// </summary>
        [Obsolete("即将删除")]
        public override string CreateLastTBFileJSZX(string strOrgFilePath, string strTBFilePath, string strCertPath, string strZXCertPath, int intCryptType,
                                               short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion,string strFileType)
        {
            try
            {
                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");

                


                //判断文件是否有效
                ShowLog("准备判断文件是否有效");
                ShowLog("文件路径：\r\n" + strOrgFilePath);
                string strMsg;
                string strCertContent = "";
                string strPublicContent = "";

                // Both the source and output paths are required. The two certificate paths are
                // checked below through File.Exists, which also rejects null or empty values.
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strTBFilePath))
                {
                    return "TC8000";
                }



                //判断nDigest是否有效
                ShowLog("准备判断nDigest是否有效");
                // nDigest is handed on to signing and verification, so only 0 and 1 pass.
                if (nDigest < 0 || nDigest > 1)
                {
                    return "TC8001";
                }

                //再次判断用于加密证书是否合法
                if (!File.Exists(strCertPath))
                {
                    ShowLog("招标人加密证书不存在，加密失败！");
                    return "TC8002";
                }

                if (!File.Exists(strZXCertPath))
                {
                    ShowLog("中心加密证书不存在，加密失败！");
                    return "TC80021";
                }


                // Strips the PEM markers and line breaks, leaving the Base64 certificate body,
                // which is also what gets written as ZBREncryptPublicKey. IsCheckZBCert runs only
                // for crypt types other than 0 and 1, so -1, 2, 3 and 5 all validate the
                // certificate.
                string zbCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");
                if (intCryptType != 0 && intCryptType != 1)
                {
                    if (!IsCheckZBCert(zbCert))
                    {
                        return "TC8003";
                    }
                }

                // The centre certificate is validated under the same rule. Only its path, not this
                // text, is used to wrap the key in mode 5.
                string zxCert = File.ReadAllText(strZXCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");
                if (intCryptType != 0 && intCryptType != 1)
                {
                    if (!IsCheckZBCert(zxCert))
                    {
                        return "TC8004";
                    }
                }

                ShowLog("准备生成原始SK");
                // Four GUIDs without dashes give a 128-character hex session key. That length
                // exactly fills the 128-byte buffer used for key derivation below.
                string strOrgSK = System.Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "")
                    + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "");


                //生成SK的HASH
                ShowLog("准备生成SKhash");
                // This hash of the session key is stored later as the first half of OrgHash.
                string strOrgSKEncode = ComFunction.HashStringNew(strOrgSK);

                //生成不加密投标文件hash
                ShowLog("准备生成不加密投标文件hash");
                // SHA1 of the plaintext, taken before encryption; it becomes the second half of
                // OrgHash.
                FileStream fr = new FileStream(strOrgFilePath, FileMode.Open, FileAccess.Read);
                string strOriHash = ComFunction.Hash(fr, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                fr.Close();

                UpdateProgressBar("准备SK....", 5);

                //加密SK
                ShowLog("准备生成加密后SK");
                string strEncODEKSKCode = "";

                intCryptType = (short)intCryptType;
                ShowLog("标书生成采用加密次数为" + intCryptType.ToString());

                // Removing this file up front means a copy left from an earlier run can't take
                // part in the comparison made after the output is written. If it can't be removed,
                // generation stops with TC8005.
                string strCertFilePath = System.Windows.Forms.Application.StartupPath + @"\NorvoBex\CertContent.txt";
                try
                {
                    if (File.Exists(strCertFilePath))
                    {
                        File.Delete(strCertFilePath);
                    }
                }
                catch (Exception)
                {
                    ShowLog("删除CertContent.txt失败,生成投标文件失败");
                    return "TC8005";
                }

                // strCertContent is the bidder encryption certificate, and newCertContent, derived
                // from it, is the key material used wherever a bidder layer wraps the session key.
                // strPublicContent below is the signing certificate.
                strCertContent = GetCertEncrypt();
                string newCertContent = GeneralEncryTBRCer(strCertContent);

                strPublicContent = GetCertConext();
                ShowLog("本次使用签名证书为:" + strPublicContent);
                string serialNumberByPublicContent = GetCertContent(strPublicContent, AlvorioCAType.X509Struct.SERIALNUMBER);
                string serialNumberByCA = GetCertSN();
                // Serial numbers are compared with spaces removed and in upper case, so "0a 1b"
                // and "0A1B" match. The CA-reported number is later written as UserIdentifier.
                if (IsNeedCheckGetCertSN())
                {
                    if (serialNumberByPublicContent.Replace(" ", "").ToUpper() != serialNumberByCA.Replace(" ", "").ToUpper())
                    {
                        ShowLog("签名证书中还原出的签名证书序列号为：" + serialNumberByPublicContent + "\r\n通过CA接口获取到的签名证书序列号为：" + serialNumberByCA);
                        return "TC8006";
                    }
                }

                //检查单位名称
                if (intCryptType != -1)//如果是-1 直接跳出
                {
                    // Skipped in mode -1. Otherwise the subjects of the encryption and signing
                    // certificates must be identical strings. An empty subject from either one is
                    // reported separately, as TC8007 or TC8008.
                    string ZBRCertUnitName = GetCertContent(strCertContent, AlvorioCAType.X509Struct.SUBJECT);
                    string TBRCertUnitName = GetCertContent(strPublicContent, AlvorioCAType.X509Struct.SUBJECT);
                    if (string.IsNullOrEmpty(ZBRCertUnitName))
                    {
                        ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                        return "TC8007";
                    }

                    if (string.IsNullOrEmpty(TBRCertUnitName))
                    {
                        ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                        return "TC8008";
                    }

                    if (ZBRCertUnitName != TBRCertUnitName)
                    {
                        ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + ZBRCertUnitName + "\r\n签名证书中还原出的单位名称为：" + TBRCertUnitName);
                        return "TC8009";
                    }
                }


                // Mode -1 wraps the session key once with the tenderee certificate file, and an
                // empty result counts as a failed wrap.
                if (intCryptType == -1)
                {
                    ShowLog("采用招标人证书1重加密");
                    strEncODEKSKCode = GetEncryptSK(strOrgSK, strCertPath);
                    if (string.IsNullOrEmpty(strEncODEKSKCode))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return "TC8010";

                    }
                }
                else
                {
                    if (intCryptType == 0)//如果是不加密，那么将不进行SKhash
                    {
                        // Mode 0 returns here before any output file is created. The unencrypted
                        // builder takes the file type before the soft version, the reverse of this
                        // method's parameter order.
                        return CreateLastTBFileNoEnCryt(strOrgFilePath, strTBFilePath, strCertPath,nDigest,
                            TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strFileType, strSoftVersion);
                    }
                    if (intCryptType == 1)
                    {
                        ShowLog("本次加密使用投标人证书公钥为：" + strCertContent);
                        if (string.IsNullOrEmpty(newCertContent))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }

                        // The wrap is checked by unwrapping it at once. If the result differs from
                        // the original key, generation stops with TC8012 before any output exists.
                        strEncODEKSKCode = GetEncryptSK(strOrgSK, newCertContent);

                        ShowLog("准备进行对一次加密SK后的数据进行解密");
                        if (GetDecryptSK(strEncODEKSKCode) != strOrgSK)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }

                    }
                    else if (intCryptType == 2)
                    {
                        ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
                        // strTemp keeps the inner tenderee-wrapped value so the later unwrap,
                        // which removes only the outer bidder layer, can be compared against it.
                        string strTemp = strEncODEKSKCode = GetEncryptSK(strOrgSK, strCertPath);
                        ShowLog("本次加密使用投标人证书公钥为：" + strCertContent);
                        if (string.IsNullOrEmpty(strEncODEKSKCode))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";

                        }
                        if (string.IsNullOrEmpty(newCertContent))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }
                        // The outer layer wraps the already tenderee-wrapped text again with the
                        // bidder key material.
                        strEncODEKSKCode = GetEncryptSK(strEncODEKSKCode, newCertContent);


                        ShowLog("准备进行对第二次加密SK后的数据进行解密");
                        if (GetDecryptSK(strEncODEKSKCode) != strTemp)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }
                    }
                    else if (intCryptType == 3)
                    {
                        string temp = "";
                        ShowLog("采用先投标人加密，然后招标人加密 的2重方式");
                        ShowLog("本次加密使用投标人证书公钥为：" + strCertContent);
                        if (string.IsNullOrEmpty(newCertContent))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }
                        // Here the bidder layer is inner, so its unwrap is compared with the raw
                        // session key before the tenderee layer is added on the outside.
                        temp = strEncODEKSKCode = GetEncryptSK(strOrgSK, newCertContent);

                        ShowLog("准备进行对第一次投标人加密SK后的数据进行解密");
                        if (GetDecryptSK(temp) != strOrgSK) 
                        {
                            ShowLog("对第一次投标人加密SK后的数据进行解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }

                        // The outer tenderee layer is wrapped with the certificate path, and no
                        // unwrap check follows it.
                        strEncODEKSKCode = GetEncryptSK(strEncODEKSKCode, strCertPath);
                        if (string.IsNullOrEmpty(strEncODEKSKCode))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";

                        }
                    }
                    else if (intCryptType == 5)
                    {
                        ShowLog("采用先招标人加密再中心证书加密的2重方式");
                        // Mode 5 nests the tenderee wrap inside the centre certificate wrap. Each
                        // layer has its own error code, and neither is unwrapped to check it.
                        strEncODEKSKCode = GetEncryptSK(strOrgSK, strCertPath);
                        if (string.IsNullOrEmpty(strEncODEKSKCode))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";

                        }
                        ShowLog("采用中心证书加密方式");
                        strEncODEKSKCode = GetEncryptSK(strEncODEKSKCode, strZXCertPath);
                        if (string.IsNullOrEmpty(strEncODEKSKCode))
                        {
                            ShowLog("中心证书公钥加密失败");
                            return "TC80101";

                        }
                    }
                }


                UpdateProgressBar("原文数据加密中，请稍候....", 10);

                //创建文件

                strMsg = string.Format("准备打开要创建的投标文件");
                ShowLog(strMsg);

                // An existing output is deleted first; if the file can't be removed, TC8013 is
                // returned.
                if (File.Exists(strTBFilePath))  //如果投标文件已经存在则删除
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (Exception ex)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + ex.Message + "\r\n" + ex.StackTrace);
                        return "TC8013";
                    }
                }
                // The .tmp file receives exactly the Base64 ciphertext written into the
                // Cryptograph element. Its hash (Ehash) therefore covers the ciphertext alone,
                // without the surrounding XML.
                string strTempFileName = strTBFilePath + ".tmp";

                FileStream fsNewFile = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);
                FileStream fs = File.Open(strTempFileName, FileMode.Create, FileAccess.Write);

                ShowLog("准备写入头部");
                //建设部投标文件
                WriteFileStr(fsNewFile, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(fsNewFile, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");


                WriteXMLNode(fsNewFile, "UseZBFileGuid", TBFileGuid);
                WriteXMLNode(fsNewFile, "FileGLGuid", FileGLGuid);

                ShowLog("写入UserIdentifier");

                WriteXMLNode(fsNewFile, "UserIdentifier", serialNumberByCA);


                /*************写入加密内容************/


                strMsg = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(strMsg);
                WriteFileStr(fsNewFile, "<Cryptograph>");

                #region 加密OrgFile的核心过程

                // The provider is acquired by trying, in order, the default RSA SChannel
                // container, a new key set, the machine key set and a verify-only context. The &&
                // chain stops at the first call that succeeds, and a DH SChannel verify context is
                // tried only if all four fail.
                IntPtr hCryptProv = IntPtr.Zero;
                ShowLog("准备连接缺省的CSP");
                // 核心加密API开始
                if (!CryptAcquireContext(ref hCryptProv, null, null, PROV_RSA_SCHANNEL, 0)   // 使用缺省的CSP
                    && !CryptAcquireContext(ref hCryptProv, null, null, PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET)   // 创建一个新的缺省密钥容器
                    && !CryptAcquireContext(ref hCryptProv, null, null, PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET)
                    && !CryptAcquireContext(ref hCryptProv, null, null, PROV_RSA_SCHANNEL, CRYPT_VERIFYCONTEXT))
                {
                    CryptAcquireContext(ref hCryptProv, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT);
                }
                //从散列表派生密钥
                ShowLog("准备从散列表派生密钥");
                IntPtr hHash = IntPtr.Zero;
                IntPtr hKey = IntPtr.Zero;
                // 创建散列对象
                CryptCreateHash(hCryptProv, CALG_SHA1, 0, 0, ref hHash);
                // 数据添加到散列
                byte[] KeySK = new byte[128];
                // Each hex character of the session key becomes one byte, filling all 128 bytes.
                // The SHA1 hash of that buffer is the input from which the 3DES key is derived.
                for (int i = 0; i < strOrgSK.Length; i++)
                {
                    KeySK[i] = (byte)strOrgSK[i];
                }
                CryptHashData(hHash, KeySK, (uint)KeySK.Length, 0);
                // 从散列创建密钥
                CryptDeriveKey(hCryptProv, CALG_3DES, hHash, 0, ref hKey);
                // 释放散列对象
                CryptDestroyHash(hHash);// 如果调用失败,也没事
                // If no key was derived, the provider, both open streams and both paths are passed
                // to AbandonTBFile, and its result is returned.
                if (hKey == IntPtr.Zero)
                {
                    return AbandonTBFile(hCryptProv, fsNewFile, fs, strTempFileName, strTBFilePath, "0");
                }
              

                // Chunks of 768 bytes are read into a 777-byte buffer. Because 768 is a multiple
                // of the 8-byte 3DES block, only the final chunk grows, by at most one padding
                // block (776 bytes). Because 768 is also a multiple of 3, each middle chunk
                // encodes to 1024 Base64 characters without '=' padding, so the chunks join into
                // one continuous stream. The last chunk gives at most 1036 characters, which fits
                // the 1200-byte output buffer.
                int EncodeLength = 777;
                byte[] bufRead = new byte[EncodeLength];
                byte[] bufSave = new byte[1200];
                int nPos = 0;
                int nDataLen = 0;
                long FileLength = new FileInfo(strOrgFilePath).Length;

                UpdateProgressBar("正在生成加密信息，请稍候....", 20);

                FileStream orgFile = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                int i1 = 0;
                do
                {
                    nDataLen = orgFile.Read(bufRead, 0, 768);
                    // An empty source file ends the loop here before any CryptEncrypt call, so the
                    // Cryptograph element stays empty.
                    if (nDataLen == 0)
                    {
                        break;
                    }
                    nPos += nDataLen;
                    // The final flag is set only on the chunk that reaches the file length, so
                    // padding is applied once. For a 2000-byte file the chunks are 768, 768 and
                    // 464, and only the third is final.
                    if (nPos < FileLength)
                        CryptEncrypt(hKey, IntPtr.Zero, false, 0, bufRead, ref nDataLen, EncodeLength);
                    else
                        CryptEncrypt(hKey, IntPtr.Zero, true, 0, bufRead, ref nDataLen, EncodeLength);

                    nDataLen = ComFunction.Base64Enc(bufRead, bufSave, nDataLen);
                    fsNewFile.Write(bufSave, 0, nDataLen);
                    fs.Write(bufSave, 0, nDataLen);

                    // Progress runs from 20 to 90 in proportion to bytes read; halfway through the
                    // file gives 20 + 0.5 × 70 = 55. It is shown on chunk 0 and every 50th chunk
                    // after, and the split on '.' drops the fraction for display.
                    decimal currentProg = new decimal(nPos) * new decimal(70.0) / new decimal(FileLength) + new decimal(20);
                    if (i1 % 50 == 0)
                    {
                        UpdateProgressBar("正在生成加密信息，请稍候.... " + currentProg.ToString().Split('.')[0] + "%", currentProg);
                    }
                    
                    i1++;
                } while (nPos < FileLength);

                // The temp stream is closed here so it can be hashed later, while fsNewFile stays
                // open for the trailing nodes.
                orgFile.Close();
                fs.Close();

                //加密OrgFile结束
                if (hKey != IntPtr.Zero)
                {
                    // The key and the provider are released once the last chunk is encrypted;
                    // nothing after this uses them.
                    CryptDestroyKey(hKey);
                }
                if (hCryptProv != IntPtr.Zero)
                {
                    CryptReleaseContext(hCryptProv, 0);
                }








                /*************写完加密内容************/
                #endregion




                WriteFileStr(fsNewFile, "</Cryptograph>\r\n");





                // 90 matches the upper bound the loop's progress formula can reach.
                UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);

                /******写入文件整体数字签名********/

                strMsg = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(strMsg);
                UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);

                // The signature covers the plaintext source file, not the ciphertext. It is
                // written both raw and hashed in the next two nodes.
                ShowLog("签名文件路径：\r\n" + strOrgFilePath);
                //添加数字签名
                string strSignCode = SignFile(strOrgFilePath, nDigest);

                /*******************/

                WriteXMLNode(fsNewFile, "TBFileDigitalSignal", strSignCode);

                string EStrSignCode = ComFunction.HashString(strSignCode);
                WriteXMLNode(fsNewFile, "ETBFileDigitalSignalHash", EStrSignCode);

                //招标人证书
                WriteXMLNode(fsNewFile, "ZBREncryptPublicKey", zbCert);

                //投标人加密证书
                WriteXMLNode(fsNewFile, "TBREncryptPublicKey", strCertContent);
                //投标人签名证书
                WriteXMLNode(fsNewFile, "TBRPublicKey", strPublicContent);
                //信封密钥
                WriteXMLNode(fsNewFile, "DigitalEnvelope", strEncODEKSKCode);

                // The wrapped session key is stored as DigitalEnvelope, and its hash is written in
                // the node beside it.
                string EstrEncODEKSKCode = ComFunction.HashString(strEncODEKSKCode);
                WriteXMLNode(fsNewFile, "EDigitalEnvelopeHash", EstrEncODEKSKCode);

                WriteXMLNode(fsNewFile, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(fsNewFile, "BiaoDuanName", strBiaoDuanName);





                // The unit name is written as UnitName and also feeds the CheckNo string below.
                string CertUnitName = GetCertUnitName();


                WriteXMLNode(fsNewFile, "UnitName", CertUnitName);


                // One local timestamp is captured and reused. MachineKeyHash, VersionHash and
                // SoftVersionHash each hash this CreateData value concatenated with their own
                // field.
                string TimeString = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(fsNewFile, "CreateData", TimeString);

                strMsg = GetCurrentMachineKey();
                WriteXMLNode(fsNewFile, "MachineKey", strMsg);

                strMsg = TimeString + strMsg;
                strMsg = ComFunction.HashString(strMsg);
                WriteXMLNode(fsNewFile, "MachineKeyHash", strMsg);


                WriteXMLNode(fsNewFile, "Version", strVersion);
                strMsg = TimeString + strVersion;
                strMsg = ComFunction.HashString(strMsg);
                WriteXMLNode(fsNewFile, "VersionHash", strMsg);

                // OrgHash joins the session key hash and the plaintext SHA1 with a "★★★"
                // separator.
                string strSKHash = strOrgSKEncode + "★★★" + strOriHash;

                //生成原始密文和原文的hash值
                WriteXMLNode(fsNewFile, "OrgHash", strSKHash);


                /*******************/



                //对密文进行hash保证密文的一致性
                UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);
                // The side file, closed after the loop, is hashed and then deleted.
                string strEHash = ComFunction.HashFile(strTempFileName, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(strTempFileName);
                WriteXMLNode(fsNewFile, "Ehash", strEHash);



                WriteXMLNode(fsNewFile, "SoftName", "belrevio");
                // The ciphertext hash, signature, section number, section name and unit name are
                // joined by underscores with a suffix. That string goes through EncryptStr, whose
                // key is the same literal as the suffix.
                string hashEncryptString = strEHash + "_" + strSignCode + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + CertUnitName + "_CHECKNO_KEY_PLACEHOLDER";
                string strSafeCode = EncryptStr("CHECKNO_KEY_PLACEHOLDER", hashEncryptString);
                WriteXMLNode(fsNewFile, "CheckNo", strSafeCode);

                WriteXMLNode(fsNewFile, "FileType", strFileType);
                WriteXMLNode(fsNewFile, "SoftVersion", strSoftVersion);
                strMsg = TimeString + strFileType + strSoftVersion;
                strMsg = ComFunction.HashString(strMsg);
                WriteXMLNode(fsNewFile, "SoftVersionHash", strMsg);


                /*******************/

                //写文件尾
                WriteFileStr(fsNewFile, "</TBFile>");

                // The output must be flushed and closed here because it is reopened for decryption
                // below.
                fsNewFile.Flush();
                fsNewFile.Close();


                ShowLog("加密后投标文件已生成, 准备验证");
                UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);

                strMsg = string.Format("准备验证证书内容是否一致！");
                ShowLog(strMsg);
                //验证加密用的证书和签名证书是否一致
                if (intCryptType == 2 || intCryptType == 3)
                {
                    try
                    {
                        ShowLog("文件路径："+strCertFilePath);
                        if (File.Exists(strCertFilePath))
                        {
                            ShowLog("需要验证，准备开始验证");
                            string publickKeyStr = File.ReadAllText(strCertFilePath);
                            if (strCertContent != publickKeyStr)
                            {
                                ShowLog("证书内容不一致，生成投标文件失败！");
                                ShowLog("CertContent：" + publickKeyStr);
                                ShowLog("EnCertContent：" + strCertContent);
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
                        ShowLog("在验证证书内容一致性的过程中出现异常，生成投标文件失败！" + ex.Message + "\r\n" + ex.StackTrace);
                        return "TC8015";
                    }
                }




                #region 解密后投标文件,验签
                UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);
                strMsg = string.Format("准备解密投标文件");
                ShowLog(strMsg);

                // Self-check: the finished output is decrypted with the in-memory session key into
                // a .DEC file. That plaintext is then verified against the signing certificate and
                // the signature just written, and only a "1" from FileVerify means success.
                string curPath1 = strTBFilePath + ".DEC";
                if (DecryptFile(strTBFilePath, curPath1, strOrgSK, null))
                {
                    ShowLog("准备对解密后的投标文件验签");
                    string strVerify = FileVerify(curPath1, strPublicContent, strSignCode, nDigest, null, 0, 1);
                    if (strVerify == "1")
                    {
                        File.Delete(curPath1);

                        strMsg = string.Format("验证成功,生成投标文件成功");
                        ShowLog(strMsg);
                        return "1";
                    }

                }
                // After a failed decrypt or verify, the .DEC file is deleted and control falls
                // through to "0", while the output file stays on disk.
                File.Delete(curPath1);
                #endregion

                ShowLog("生成投标文件失败");

            }
            catch (Exception ex)
            {
                // Any exception, including one from the streams or the CryptoAPI calls, is logged
                // and becomes the generic "0".
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + ex.StackTrace + "\r\n" + ex.Message);
            }
            return "0";
        }

        #endregion

        #endregion
    }
}
