/*
 * Builds an encrypted bid file as an XML document from a plain source file, then decrypts and
 * verifies its own output before reporting success. A random session secret SK is wrapped into a
 * digital envelope using the tenderer certificate, the bidder encryption certificate, or both in
 * either order, as chosen by intCryptType. The source file is encrypted with a 3DES key derived
 * from a SHA-1 hash of SK through the Windows CryptoAPI, in 768-byte chunks. Each Base64 chunk
 * goes into the Cryptograph element and also into a side ".tmp" file, whose hash becomes Ehash.
 * Signatures, public keys, the envelope, section data and several time-bound hashes follow. The
 * result is a string code: "1" on success, a "TC80xx" code for a specific failed check, or "0" for
 * any other failure, including exceptions.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;

namespace NorvoBex
{
    internal abstract partial class CommonCA : CaContracts.TbFileBuilder
    {
        /// <summary>
        /// intCryptType selects the envelope: -1 uses the tenderer certificate only, 0 hands the
        /// whole job to CreateLastTBFileNoEnCryt, 1 uses the bidder key only, 2 applies the
        /// tenderer layer then the bidder layer, and 3 applies the bidder layer then the tenderer
        /// layer. nDigest is passed unchanged to SignFile and FileVerify.
        /// </summary>
        public override string CreateLastTBFile_SM2(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, Int16 nDigest, String TBFileGuid, String FileGLGuid, String strBiaoDuanNo, String strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
        {
            try
            {
                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");



                ShowLog("准备判断文件是否有效");
                ShowLog("文件路径：\r\n" + strOrgFilePath);
                // Both paths are checked before any file access, so an empty path never reaches
                // the FileStream calls below.
                if (String.IsNullOrEmpty(strOrgFilePath) || String.IsNullOrEmpty(strTBFilePath))
                {
                    return "TC8000";
                }

                ShowLog("准备判断nDigest是否有效");
                if (nDigest < 0 || nDigest > 1) //哈希摘要算法,=0MD5,=1SM3
                {
                    return "TC8001";
                }

                if (!File.Exists(strCertPath))
                {
                    ShowLog("招标人加密证书路径不存在，加密失败！");
                    return "TC8002";
                }
                // Removes the PEM armor lines and line breaks so the certificate becomes one
                // continuous Base64 string. That same string is written later as
                // ZBREncryptPublicKey.
                string strCertContent = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");
                // Only modes other than 0 and 1 validate the tenderer certificate here. Of the
                // handled modes, -1, 2 and 3 encrypt with it.
                if ((intCryptType != 0) && (intCryptType != 1))
                {
                    if (!IsCheckZBCert(strCertContent))
                    {
                        return "TC8003";
                    }
                }



                ShowLog("准备生成原始SK");
                // SK is the 32 hex characters of a new GUID with the dashes removed. It serves
                // both as the envelope payload and as the input to the 3DES key derivation.
                String SK = System.Guid.NewGuid().ToString().Replace("-", "");
                ShowLog("准备生成SKhash");
                string SKhash = ComFunction.HashStringNew(SK);
                ShowLog("准备生成不加密投标文件hash");
                // The SHA-1 hash of the unencrypted source is combined with SKhash into OrgHash
                // near the end of the file.
                FileStream fs = new FileStream(strOrgFilePath, FileMode.Open, FileAccess.Read);
                string ostrOrgFileHash = ComFunction.Hash(fs, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                fs.Close();
                UpdateProgressBar("准备SK....", 5);
                ShowLog("准备生成加密后SK");





                string strSK = "";
                string strEncCert = "";
                string strSignCert = "";

                String strLogInfo = "";
                intCryptType = (Int16)intCryptType;
                ShowLog("标书生成采用加密次数为" + intCryptType.ToString());

                // The file is deleted up front, so any CertContent.txt found by the later mode 2/3
                // comparison was created after this point. If the delete fails, the method stops
                // with TC8005 before any output is written.
                String alvoRioFilePath = Application.StartupPath + @"\NorvoBex\CertContent.txt";

                try
                {
                    if (File.Exists(alvoRioFilePath))
                    {
                        File.Delete(alvoRioFilePath);
                    }
                }
                catch (Exception)
                {
                    ShowLog("删除CertContent.txt失败,生成投标文件失败");
                    return "TC8005";
                }



                // strEncCert is the bidder encryption certificate. SKCertPublicKey is the form of
                // it that GetEncryptSK takes in modes 1, 2 and 3.
                strEncCert = GetCertEncrypt();
                string SKCertPublicKey = GeneralEncryTBRCer(strEncCert);

                strSignCert = GetCertConext();
                ShowLog("本次使用签名证书为:" + strSignCert);

                // The serial number read from the signing certificate must match the one the CA
                // interface reports. The comparison ignores spaces and case, so "0a 1b" equals
                // "0A1B". strFromGetSN is also written as UserIdentifier.
                string strCertSN = GetCertContent(strSignCert, AlvorioCAType.X509Struct.SERIALNUMBER);
                string strFromGetSN = GetCertSN();


                if (IsNeedCheckGetCertSN())
                {
                    if (strCertSN.Replace(" ", "").ToUpper() != strFromGetSN.Replace(" ", "").ToUpper())
                    {
                        ShowLog("签名证书中还原出的签名证书序列号为：" + strCertSN + "\r\n通过CA接口获取到的签名证书序列号为：" + strFromGetSN);
                        return "TC8006";
                    }
                }


                // For every mode except -1, the subjects of the encryption and signing
                // certificates must both be non-empty and exactly equal. The comparison is ordinal
                // and case-sensitive.
                if (intCryptType != -1)
                {
                    string strEncCN = GetCertContent(strEncCert, AlvorioCAType.X509Struct.SUBJECT);
                    string strSignCN = GetCertContent(strSignCert, AlvorioCAType.X509Struct.SUBJECT);

                    if (String.IsNullOrEmpty(strEncCN))
                    {
                        ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                        return "TC8007";
                    }
                    if (String.IsNullOrEmpty(strSignCN))
                    {
                        ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                        return "TC8008";
                    }

                    if (strEncCN != strSignCN)
                    {
                        ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + strEncCN + "\r\n签名证书中还原出的单位名称为：" + strSignCN);
                        return "TC8009";
                    }
                }



                if (intCryptType == -1)
                {
                    ShowLog("采用招标人证书1重加密");
                    // In mode -1 no round-trip check is possible here, so only an empty result is
                    // treated as failure.
                    strSK = GetEncryptSK(SK, strCertPath);

                    if (String.IsNullOrEmpty(strSK))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return "TC8010";
                    }
                }
                else if (intCryptType == 0)
                {

                    // Returns straight away with the unencrypted builder's result, so none of the
                    // steps below run in mode 0. Note that strFileType comes before strSoftVersion
                    // in this argument list.
                    return CreateLastTBFileNoEnCryt(strOrgFilePath, strTBFilePath, strCertPath, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strFileType, strSoftVersion);
                }
                else if (intCryptType == 1)
                {
                    ShowLog("采用投标人锁1重加密");


                    ShowLog("本次加密使用投标人证书公钥为：" + strEncCert);


                    if (String.IsNullOrEmpty(SKCertPublicKey))
                    {
                        ShowLog("生成用于加密证书公钥失败");
                        return "TC8011";
                    }

                    // After wrapping, GetDecryptSK must restore exactly SK. Otherwise the run
                    // stops with TC8012 before any output file is touched.
                    strSK = GetEncryptSK(SK, SKCertPublicKey);

                    ShowLog("准备进行对一次加密SK后的数据进行解密");
                    string strSKDec = GetDecryptSK(strSK);
                    if (strSKDec != SK)
                    {
                        ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                        return "TC8012";
                    }
                }
                else if (intCryptType == 2)
                {
                    ShowLog("采用先招标人加密，然后投标人加密 的2重方式");


                    // firstSKEnc keeps the tenderer-wrapped value, because decrypting the outer
                    // bidder layer below should give back this inner layer, not SK.
                    String firstSKEnc = strSK = GetEncryptSK(SK, strCertPath);

                    if (String.IsNullOrEmpty(strSK))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return "TC8010";
                    }


                    ShowLog("本次加密使用投标人证书公钥为：" + strEncCert);


                    if (String.IsNullOrEmpty(SKCertPublicKey))
                    {
                        ShowLog("生成用于加密证书公钥失败");
                        return "TC8011";
                    }

                    // The bidder layer wraps the already tenderer-encrypted string, so the
                    // envelope in mode 2 is bidder(tenderer(SK)).
                    strSK = GetEncryptSK(strSK, SKCertPublicKey);

                    ShowLog("准备进行对第二次加密SK后的数据进行解密");
                    string strSKDec = GetDecryptSK(strSK);
                    if (strSKDec != firstSKEnc)
                    {
                        ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                        return "TC8012";
                    }


                }
                else if (intCryptType == 3)
                {
                    string firstSKEnc = "";
                    ShowLog("采用先投标人加密，然后招标人加密 的2重方式");



                    ShowLog("本次加密使用投标人证书公钥为：" + strEncCert);


                    if (String.IsNullOrEmpty(SKCertPublicKey))
                    {
                        ShowLog("生成用于加密证书公钥失败");
                        return "TC8011";
                    }

                    // In mode 3 the bidder layer is applied and round-trip checked first. The
                    // outer tenderer layer added afterwards cannot be decrypted here, so it is
                    // only checked for emptiness.
                    firstSKEnc = strSK = GetEncryptSK(SK, SKCertPublicKey);

                    ShowLog("准备进行对第一次投标人加密SK后的数据进行解密");
                    string strSKDec = GetDecryptSK(firstSKEnc);
                    if (strSKDec != SK)
                    {
                        ShowLog("对第一次投标人加密SK后的数据进行解密后数据与源数据不一致，生成投标文件失败");
                        return "TC8012";
                    }

                    strSK = GetEncryptSK(strSK, strCertPath);

                    if (String.IsNullOrEmpty(strSK))
                    {
                        ShowLog("招标人证书公钥加密失败");
                        return "TC8010";
                    }



                }


                UpdateProgressBar("原文数据加密中，请稍候....", 10);

                strLogInfo = string.Format("准备打开要创建的投标文件");
                ShowLog(strLogInfo);

                // An existing bid file is removed first. If it cannot be deleted, the method
                // returns TC8013.
                if (File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (Exception exExecutor)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + exExecutor.Message + "\r\n" + exExecutor.StackTrace);
                        return "TC8013";
                    }

                }

                // The .tmp file receives exactly the same Base64 ciphertext as the Cryptograph
                // element. It is hashed into Ehash and then deleted.
                String strTBFilePathTmp = strTBFilePath + ".tmp";



                // Both streams stay open through the encryption loop. The XML body is written step
                // by step, and the main file is closed only after the final </TBFile>.
                FileStream fileStreamFileWriter = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);
                FileStream fsOut = File.Open(strTBFilePathTmp, FileMode.Create, FileAccess.Write);
                #region 写入基本信息
                ShowLog("准备写入头部");
                WriteFileStr(fileStreamFileWriter, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(fileStreamFileWriter, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                //写入UseZBFileGuid
                WriteXMLNode(fileStreamFileWriter, "UseZBFileGuid", TBFileGuid);
                //写入FileGLGuid
                WriteXMLNode(fileStreamFileWriter, "FileGLGuid", FileGLGuid);
                //写入UserIdentifier
                ShowLog("写入UserIdentifier");
                WriteXMLNode(fileStreamFileWriter, "UserIdentifier", strFromGetSN);
                #endregion

                #region 加密数据
                strLogInfo = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(strLogInfo);
                WriteFileStr(fileStreamFileWriter, "<Cryptograph>");
                IntPtr hProv = IntPtr.Zero;
                ShowLog("准备连接缺省的CSP");
                //获取密钥容器
                if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, 0))
                {
                    if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET))
                    {
                        if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET))
                        {
                            if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_VERIFYCONTEXT))
                            {
                                CryptAcquireContext(ref hProv, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT);
                            }
                        }
                    }
                }

                ShowLog("准备从散列表派生密钥");

                // Use the hash as basis for encrypting with session key 

                IntPtr hHash = IntPtr.Zero;
                IntPtr hKey = IntPtr.Zero;
                // Create hash object 创建散列对象

                CryptCreateHash(hProv, CALG_SHA1, 0, 0, ref hHash);

                //压入散列数据  CryptHashData      
                byte[] bytepass = new byte[SK.Length];
                // Each character of SK becomes one byte. Because SK holds only hex digits, this is
                // the same as its ASCII encoding.
                for (Int32 i = 0; i < SK.Length; i++)
                {
                    bytepass[i] = (byte)SK[i];
                }
                CryptHashData(hHash, bytepass, (UInt32)bytepass.Length, 0);

                //从散列表派生密钥 CryptDeriveKey,//Try to derive session key 
                CryptDeriveKey(hProv, CALG_3DES, hHash, 0, ref hKey);

                //销毁散列对象 CryptDestroyHash
                CryptDestroyHash(hHash);
                // Without a derived key, nothing can be encrypted. AbandonTBFile receives both
                // open streams and both paths, and its result is returned, with "0" passed to it.
                if (hKey == IntPtr.Zero)
                {
                    return AbandonTBFile(hProv, fileStreamFileWriter, fsOut, strTBFilePathTmp, strTBFilePath, "0");
                }




                // 768 bytes are read per pass, and the buffer leaves room for 3DES padding. A full
                // final chunk grows by one 8-byte block to 776 bytes, which still fits within 777.
                Int32 nBufLen = 777;
                //Prepare the plain and cipher buffers 

                byte[] pbPlain = new byte[nBufLen];
                byte[] bb1;
                Int32 nBytesRead = 0;
                Int32 nGotBytes = 0;

                //计算大小
                FileInfo fi = new FileInfo(strOrgFilePath);
                long nLength = fi.Length;


                //格式化字节数组
                bb1 = new Byte[1200];
                UpdateProgressBar("正在生成加密信息，请稍候....", 20);
                FileStream fsIn = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                Int32 sssss = 0;
                // The final flag is passed only once, when the running total reaches the file
                // length, so padding is added just once. For an empty file the first Read returns
                // 0 and the loop breaks at once, leaving Cryptograph empty.
                do // Encrypt <=768 bytes per pass.
                {
                    nBytesRead = fsIn.Read(pbPlain, 0, 768);
                    if (0 == nBytesRead)
                        break ;
                    nGotBytes += nBytesRead;

                    if (nGotBytes < nLength)
                    {
                        CryptEncrypt(hKey, IntPtr.Zero, false, 0, pbPlain, ref nBytesRead, nBufLen);
                    }
                    else
                    {
                        CryptEncrypt(hKey, IntPtr.Zero, true, 0, pbPlain, ref nBytesRead, nBufLen);
                    }



                    // Each chunk is Base64-encoded separately, and the returned length replaces
                    // nBytesRead. A full 768-byte chunk gives 1024 characters with no '=' padding,
                    // because 768 is divisible by 3. Only the last segment may end in '='.
                    nBytesRead = ComFunction.Base64Enc(pbPlain, bb1, nBytesRead);
                    fileStreamFileWriter.Write(bb1, 0, nBytesRead);
                    fsOut.Write(bb1, 0, nBytesRead);//输出到要hash的文件
                    // Maps read progress onto the 20–90 range. For example, half the file read
                    // gives 0.5 × 70 + 20 = 55.
                    decimal d1 = (((decimal)nGotBytes * 70.0m) / ((decimal)nLength)) + 20;

                    // The bar is refreshed on the first chunk and then every 50 chunks, which is
                    // about every 38,400 bytes. Splitting at '.' drops the fraction for the label.
                    if (sssss % 50 == 0)
                    {
                        UpdateProgressBar("正在生成加密信息，请稍候.... " + d1.ToString().Split('.')[0] + "%", d1);
                    }
                    sssss++;

                }
                while (nGotBytes < nLength);
                fsIn.Close();
                fsOut.Close();
                // Release provider handle.
                if (hKey != IntPtr.Zero)
                    CryptDestroyKey(hKey);
                // The key and the context are released only after the loop. The same key handle
                // must carry its chaining state across all the chunks.
                if (!hProv.Equals(IntPtr.Zero))
                    CryptReleaseContext(hProv, 0);





                WriteFileStr(fileStreamFileWriter, "</Cryptograph>\r\n");
                #endregion

                UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);





                #region 写入签名
                strLogInfo = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(strLogInfo);
                UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);
                ShowLog("签名文件路径：\r\n" + strOrgFilePath);
                // The signature covers the plaintext source, not the ciphertext. That is why the
                // self-check below verifies the decrypted copy against it.
                string strFileContentSignature = SignFile(strOrgFilePath, nDigest);
                WriteXMLNode(fileStreamFileWriter, "TBFileDigitalSignal", strFileContentSignature);
                string strTBFileDigitalSignalHash = ComFunction.HashString(strFileContentSignature);
                WriteXMLNode(fileStreamFileWriter, "ETBFileDigitalSignalHash", strTBFileDigitalSignalHash);
                #endregion

                #region 写入公钥明文
                // All three certificates are written as plain text, so a reader of the file has
                // the keys needed to check the envelope and the signature.
                WriteXMLNode(fileStreamFileWriter, "ZBREncryptPublicKey", strCertContent);//写入招标人加密公钥
                WriteXMLNode(fileStreamFileWriter, "TBREncryptPublicKey", strEncCert);//写入投标人加密公钥
                WriteXMLNode(fileStreamFileWriter, "TBRPublicKey", strSignCert);//写入投标人签名公钥
                #endregion

                #region 写入数字信封密文
                // In modes 2 and 3 this is the doubly wrapped SK. Its hash is stored next to it.
                WriteXMLNode(fileStreamFileWriter, "DigitalEnvelope", strSK);//写入数字信封
                string strDigitalEnvelopeHash = ComFunction.HashString(strSK);
                WriteXMLNode(fileStreamFileWriter, "EDigitalEnvelopeHash", strDigitalEnvelopeHash);

                #endregion

                #region 写入标段信息
                WriteXMLNode(fileStreamFileWriter, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(fileStreamFileWriter, "BiaoDuanName", strBiaoDuanName);


                string strUnitName = GetCertUnitName();
                WriteXMLNode(fileStreamFileWriter, "UnitName", strUnitName);

                //写入签名时间
                string strDateTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                // The same local timestamp, which has no time zone, is hashed together with the
                // machine key, the version and the file type, tying each of those hashes to this
                // creation time.
                WriteXMLNode(fileStreamFileWriter, "CreateData", strDateTime);



                //写入机器码
                strLogInfo = GetCurrentMachineKey();
                WriteXMLNode(fileStreamFileWriter, "MachineKey", strLogInfo);
                strLogInfo = strDateTime + strLogInfo;
                strLogInfo = ComFunction.HashString(strLogInfo);
                WriteXMLNode(fileStreamFileWriter, "MachineKeyHash", strLogInfo);


                //写入版本号
                WriteXMLNode(fileStreamFileWriter, "Version", strVersion);

                //写入版本校验标识


                strLogInfo = strDateTime + strVersion;
                strLogInfo = ComFunction.HashString(strLogInfo);
                WriteXMLNode(fileStreamFileWriter, "VersionHash", strLogInfo);



                //写入原文hash
                string strOrgHash = SKhash + "★★★" + ostrOrgFileHash;
                // SKhash and the plaintext hash are joined with a fixed separator into one value.
                WriteXMLNode(fileStreamFileWriter, "OrgHash", strOrgHash);//写入原文Hash值



                UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);

                // fsOut was closed after the loop, so the temporary file is complete when it is
                // hashed.
                string strTBFileHashAfterEnCrypt = ComFunction.HashFile(strTBFilePathTmp, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(strTBFilePathTmp);

                WriteXMLNode(fileStreamFileWriter, "Ehash", strTBFileHashAfterEnCrypt);
                WriteXMLNode(fileStreamFileWriter, "SoftName", "蓝桥");

                #region 写入校验码


                // The check string joins Ehash, the signature, the section number and name, and
                // the unit name with underscores plus a fixed suffix. EncryptStr is then applied
                // to it with the fixed key argument.
                String strSigVertify = strTBFileHashAfterEnCrypt + "_" + strFileContentSignature + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + strUnitName + "_CHECK_KEY_PLACEHOLDER";
                String strChenkNo = EncryptStr("CHECK_KEY_PLACEHOLDER", strSigVertify);
                WriteXMLNode(fileStreamFileWriter, "CheckNo", strChenkNo);
                #endregion
                WriteXMLNode(fileStreamFileWriter, "FileType", strFileType);

                WriteXMLNode(fileStreamFileWriter, "SoftVersion", strSoftVersion);
                strLogInfo =  strDateTime+strFileType+ strSoftVersion;
                strLogInfo = ComFunction.HashString(strLogInfo);
                WriteXMLNode(fileStreamFileWriter, "SoftVersionHash", strLogInfo);
                
                WriteFileStr(fileStreamFileWriter, "</TBFile>");
                // The bid file must be flushed and closed before DecryptFile reads it back below.
                fileStreamFileWriter.Flush();
                fileStreamFileWriter.Close();
                #endregion

                ShowLog("加密后投标文件已生成, 准备验证");



                UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);




                #region 验证签名钥和加密公钥内容不一致的情况

                strLogInfo = string.Format("准备验证证书内容是否一致！");
                ShowLog(strLogInfo);



                // Only the two-layer modes compare CertContent.txt, if it exists, with the bidder
                // encryption certificate. A mismatch returns TC8014 and an exception returns
                // TC8015, in both cases after the bid file has been written.
                if ((intCryptType == 2) || (intCryptType == 3))
                {
                    try
                    {
                        ShowLog("文件路径：" + alvoRioFilePath);
                        
                        if (File.Exists(alvoRioFilePath))
                        {
                            ShowLog("需要验证，准备开始验证");
                            String getCertContent = File.ReadAllText(alvoRioFilePath);

                            if (strEncCert != getCertContent)
                            {
                                ShowLog("证书内容不一致，生成投标文件失败！");
                                ShowLog("CertContent：" + getCertContent);
                                ShowLog("EnCertContent：" + strEncCert);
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



                #endregion


                UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);
                ShowLog("准备解密投标文件");
                string tmpDecFilePath = strTBFilePath + ".DEC";

                // The decryption uses the plain SK rather than the envelope, so this checks that
                // the Cryptograph decrypts and that the result still matches the signing
                // certificate and the signature. Success requires FileVerify to return "1".
                if (this.DecryptFile(strTBFilePath, tmpDecFilePath, SK))
                {
                    ShowLog("准备对解密后的投标文件验签");
                    if (FileVerify(tmpDecFilePath, strSignCert, strFileContentSignature, nDigest, null, 0, 1) == "1")
                    {
                        File.Delete(tmpDecFilePath);

                        strLogInfo = string.Format("验证成功,生成投标文件成功");

                        ShowLog(strLogInfo);
                        return "1";
                    }
                }
                // If decryption or verification fails, the .DEC copy is removed and the method
                // falls through to return "0", leaving the encrypted file in place.
                File.Delete(tmpDecFilePath);




                ShowLog("生成投标文件失败");


            }
            catch (Exception ex)
            {
                // Any exception is only logged, so the caller sees the general "0" code.
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + ex.StackTrace + "\r\n" + ex.Message);
            }


            return "0";
        }

    }




}
