/*
 * Builds an encrypted tender file as a hand-written XML document and returns "1" on success, "0"
 * on failure, a "TC…" code for a rejected input or check, or the result of
 * CreateLastTBFileNoEnCryt when intCryptType is 0. A random session key (sk) is wrapped with
 * certificate public keys in the order chosen by intCryptType, and the original file is encrypted
 * with a Windows CryptoAPI 3DES key derived from a SHA-1 hash of that session key. The Base64
 * ciphertext goes both into the Cryptograph element and into a ".tmp" file whose hash is embedded
 * later and which is then deleted. After the signature, keys, envelope and hash-bound metadata are
 * written, the finished file is decrypted again with sk and its signature checked before "1" is
 * returned.
 */
namespace NorvoBex
{
    using NorvoBex.Properties;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows.Forms;

    internal abstract partial class CommonCA : CaContracts.TbFileBuilder
    {

        public override string CreateLastTBFileZJS(string strOrgFilePath, string strTBFilePath, string strCertPath, string strZJSCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
        {
            // Holds log text at first and is later reused for machine-key, version and
            // software-version hashes.
            string str;
            try
            {
                    ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");
                    ShowLog("准备判断文件是否有效");
                    ShowLog("文件路径：\r\n" + strOrgFilePath);
                    string strSignCertContent = string.Empty;
                    // Both the source path and the output path are required; only their emptiness
                    // is checked here.
                    if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strTBFilePath))
                    {
                        return "TC8000";
                    }
                    ShowLog("准备判断nDigest是否有效");
                    // Only 0 and 1 are accepted for nDigest, which is passed to both SignFile and
                    // FileVerify.
                    if ((nDigest < 0) || (nDigest > 1))
                    {
                        return "TC8001";
                    }
                    // Both the tenderee certificate and the supervisory platform certificate are
                    // required, even for modes that do not use them for the session key.
                    if (string.IsNullOrEmpty(strCertPath))
                    {
                        ShowLog("招标人加密证书不存在，加密失败！");
                        return "TC8002";
                    }
                    if (string.IsNullOrEmpty(strZJSCertPath))
                    {
                        ShowLog("监管平台证书不存在，加密失败！");
                        return "TC80021";
                    }
                    // Strips the PEM armour and line breaks, leaving the Base64 body that is later
                    // written as ZBREncryptPublicKey; the certificate check only runs when
                    // intCryptType is neither 0 nor 1.
                    string originalEncryptPublicKey = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");
                    if (((intCryptType != 0) && (intCryptType != 1)) && !this.IsCheckZBCert(originalEncryptPublicKey))
                    {
                        return "TC8003";
                    }
                    string str7 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");
                    if (((intCryptType != 0) && (intCryptType != 1)) && !this.IsCheckZBCert(str7))
                    {
                        return "TC8004";
                    }
                    ShowLog("准备生成原始SK");
                    // Each GUID without dashes is 32 hex characters, so sk is always 128 ASCII
                    // characters, exactly the size of the buffer hashed for key derivation.
                    string sk = Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "");
                    ShowLog("准备生成SKhash");
                    // The hash of sk is later stored in OrgHash together with the source hash.
                    string strSkHash = ComFunction.HashStringNew(sk);
                    ShowLog("准备生成不加密投标文件hash");
                    FileStream fs = new FileStream(strOrgFilePath, FileMode.Open, FileAccess.Read);
                    // SHA-1 of the unencrypted source; it goes into OrgHash and into the
                    // supervisory part of the digital envelope.
                    string orgFileHash = ComFunction.Hash(fs, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    fs.Close();
                    NorvoBex.CABase.UpdateProgressBar("准备SK....", 5M);
                    ShowLog("准备生成加密后SK");
                    string strEncryptSK = "";
                    intCryptType = (short) intCryptType;
                    ShowLog("标书生成采用加密次数为" + intCryptType.ToString());
                    string path = Application.StartupPath + @"\NorvoBex\CertContent.txt";
                    // The file is removed first, so any CertContent.txt found by the check after
                    // the XML is written was created after this point.
                    try
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                    catch (Exception)
                    {
                        ShowLog("删除CertContent.txt失败,生成投标文件失败");
                        return "TC8005";
                    }
                    string getCertEncrypt = this.GetCertEncrypt();
                    // Produces the certificate file used to wrap sk with the bidder key; an empty
                    // result is rejected only in modes 1, 2 and 3.
                    string tbrCertFilePath = this.GeneralEncryTBRCer(getCertEncrypt);
                    strSignCertContent = this.GetCertConext();
                    ShowLog("本次使用签名证书为:" + strSignCertContent);
                    string signCertSN = this.GetCertContent(strSignCertContent, AlvorioCAType.X509Struct.SERIALNUMBER);
                    string getCertSN = this.GetCertSN();
                    // Serial numbers are compared ignoring spaces and case, so "1A 2B" and "1a2b"
                    // match; the comparison is skipped when IsNeedCheckGetCertSN is false.
                    if (this.IsNeedCheckGetCertSN() && (signCertSN.Replace(" ", "").ToUpper() != getCertSN.Replace(" ", "").ToUpper()))
                    {
                        ShowLog("签名证书中还原出的签名证书序列号为：" + signCertSN + "\r\n通过CA接口获取到的签名证书序列号为：" + getCertSN);
                        return "TC8006";
                    }
                    // Except in the tenderee-only mode (-1), the encryption and signing
                    // certificates must both yield a subject and the two subjects must be equal.
                    if (intCryptType != -1)
                    {
                        string certContent = this.GetCertContent(getCertEncrypt, AlvorioCAType.X509Struct.SUBJECT);
                        string signCertSubject = this.GetCertContent(strSignCertContent, AlvorioCAType.X509Struct.SUBJECT);
                        if (string.IsNullOrEmpty(certContent))
                        {
                            ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return "TC8007";
                        }
                        if (string.IsNullOrEmpty(signCertSubject))
                        {
                            ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return "TC8008";
                        }
                        if (certContent != signCertSubject)
                        {
                            ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + certContent + "\r\n签名证书中还原出的单位名称为：" + signCertSubject);
                            return "TC8009";
                        }
                    }
                    // Mode -1 wraps sk with the tenderee certificate only; modes 1 to 3 use the
                    // bidder certificate alone or with the tenderee one, and each mode has its own
                    // round-trip check.
                    if (intCryptType == -1)
                    {
                        ShowLog("采用招标人证书1重加密");
                        strEncryptSK = this.GetEncryptSK(sk, strCertPath);
                        if (string.IsNullOrEmpty(strEncryptSK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }
                    }
                    else if (intCryptType == 0)
                    {
                       // Mode 0 returns directly, so none of the CryptoAPI work or file writing
                       // below happens for it.
                       return CreateLastTBFileNoEnCryt(strOrgFilePath,strTBFilePath, strCertPath,nDigest,TBFileGuid,FileGLGuid,strBiaoDuanNo,strBiaoDuanName,strVersion,strFileType, strSoftVersion);
                    }
                    else if (intCryptType == 1)
                    {
                        ShowLog("采用投标人锁1重加密");
                        ShowLog("本次加密使用投标人证书公钥为：" + getCertEncrypt);
                        if (string.IsNullOrEmpty(tbrCertFilePath))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }
                        strEncryptSK = this.GetEncryptSK(sk, tbrCertFilePath);
                        ShowLog("准备进行对一次加密SK后的数据进行解密");
                        // A round trip through GetDecryptSK must give back the original sk, or no
                        // file is created.
                        if (this.GetDecryptSK(strEncryptSK) != sk)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }
                    }
                    else if (intCryptType == 2)
                    {
                        ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
                        // The single-layer value is kept so that the check after the bidder layer
                        // can compare against it.
                        string onceEncryptedSK = strEncryptSK = this.GetEncryptSK(sk, strCertPath);
                        ShowLog("本次加密使用投标人证书公钥为：" + getCertEncrypt);
                        if (string.IsNullOrEmpty(tbrCertFilePath))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }
                        strEncryptSK = this.GetEncryptSK(strEncryptSK, tbrCertFilePath);
                        if (string.IsNullOrEmpty(strEncryptSK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }
                        ShowLog("准备进行对第二次加密SK后的数据进行解密");
                        // Here GetDecryptSK is expected to remove only the outer bidder layer,
                        // which is why the result is compared with the tenderee-wrapped value and
                        // not with sk.
                        if (this.GetDecryptSK(strEncryptSK) != onceEncryptedSK)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }
                    }
                    else if (intCryptType == 3)
                    {
                        string onceEncryptedSK = "";
                        ShowLog("采用先投标人加密，然后招标人加密 的2重方式");
                        ShowLog("本次加密使用投标人证书公钥为：" + getCertEncrypt);
                        if (string.IsNullOrEmpty(tbrCertFilePath))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }
                        // The bidder layer is checked right after it is applied, before the
                        // tenderee layer is added on top.
                        onceEncryptedSK = strEncryptSK = this.GetEncryptSK(sk, tbrCertFilePath);
                        ShowLog("准备进行对第一次投标人加密SK后的数据进行解密");
                        if (this.GetDecryptSK(onceEncryptedSK) != sk)
                        {
                            ShowLog("对第一次投标人加密SK后的数据进行解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }
                        strEncryptSK = this.GetEncryptSK(strEncryptSK, strCertPath);
                        if (string.IsNullOrEmpty(strEncryptSK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }
                    }
                    NorvoBex.CABase.UpdateProgressBar("原文数据加密中，请稍候....", 10M);
                    str = string.Format("准备打开要创建的投标文件", new object[0]);
                    ShowLog(str);
                    // An existing output file is deleted first; failing to delete it returns
                    // TC8013 before any new file is opened.
                    if (File.Exists(strTBFilePath))
                    {
                        ShowLog("投标文件存在，先删除！");
                        try
                        {
                            File.Delete(strTBFilePath);
                        }
                        catch (Exception exception)
                        {
                            ShowLog("删除失败");
                            ShowLog("生成投标文件失败" + exception.Message + "\r\n" + exception.StackTrace);
                            return "TC8013";
                        }
                    }
                    // The ".tmp" file receives the same Base64 ciphertext as the Cryptograph
                    // element so that its hash can be computed once encryption is finished.
                    string tempFilePath = strTBFilePath + ".tmp";
                    FileStream tbFileStream = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);
                    FileStream tempStream = File.Open(tempFilePath, FileMode.Create, FileAccess.Write);
                    ShowLog("准备写入头部");
                    NorvoBex.CABase.WriteFileStr(tbFileStream, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                    NorvoBex.CABase.WriteFileStr(tbFileStream, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "UseZBFileGuid", TBFileGuid);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "FileGLGuid", FileGLGuid);
                    ShowLog("写入UserIdentifier");
                    // UserIdentifier is the serial number reported by the CA interface, not the
                    // one read from the signing certificate.
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "UserIdentifier", getCertSN);
                    str = string.Format("准备写入原始投标文件加密内容Cryptograph", new object[0]);
                    ShowLog(str);
                    NorvoBex.CABase.WriteFileStr(tbFileStream, "<Cryptograph>");
                    IntPtr hProv = IntPtr.Zero;
                    ShowLog("准备连接缺省的CSP");
                    // Tries each acquisition in turn (default keyset, new keyset, machine keyset,
                    // verify-only context) and falls back to the DH Schannel provider only if all
                    // four fail.
                    if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, 0) && !CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET) && !CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET) && !CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_VERIFYCONTEXT))
                    {
                        CryptAcquireContext(ref hProv, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT);
                    }
                    ShowLog("准备从散列表派生密钥");
                    IntPtr phHash = IntPtr.Zero;
                    IntPtr phKey = IntPtr.Zero;
                    CryptCreateHash(hProv, CALG_SHA1, 0, 0, ref phHash);
                    // 0x80 is 128 bytes; the 128 hex characters of sk fill it exactly, each
                    // character stored as its ASCII byte.
                    byte[] pbData = new byte[0x80];
                    for (int i = 0; i < sk.Length; i++)
                    {
                        pbData[i] = (byte) sk[i];
                    }
                    CryptHashData(phHash, pbData, (uint) pbData.Length, 0);
                    // The 3DES key comes from the SHA-1 hash of those 128 bytes, so anyone holding
                    // sk can derive the same key for decryption.
                    CryptDeriveKey(hProv, CALG_3DES, phHash, 0, ref phKey);
                    CryptDestroyHash(phHash);
                    // If no key was derived, the open handles and paths go to AbandonTBFile and
                    // its result is returned.
                    if (phKey == IntPtr.Zero)
                    {
                        return AbandonTBFile(hProv, tbFileStream, tempStream, tempFilePath, strTBFilePath, "0");
                    }
                    // The 777-byte buffer holds a 768-byte read plus up to 8 bytes of 3DES padding
                    // added on the final block, for at most 776 bytes.
                    int count = 0x309;
                    byte[] readBuffer = new byte[count];
                    // 776 bytes of ciphertext encode to 1036 Base64 characters, which fits in the
                    // 1200-byte output buffer.
                    byte[] base64Buffer = new byte[0x4b0];
                    int bytesRead = 0;
                    int totalRead = 0;
                    long length = new FileInfo(strOrgFilePath).Length;
                    NorvoBex.CABase.UpdateProgressBar("正在生成加密信息，请稍候....", 20M);
                    FileStream sourceStream = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    int chunkCount = 0;
                    do
                    {
                        // Reads are 768 bytes, a multiple of the 8-byte 3DES block, so only the
                        // last chunk needs padding.
                        bytesRead = sourceStream.Read(readBuffer, 0, 0x300);
                        // An empty source gives a zero read at once, so the Cryptograph element
                        // stays empty and CryptEncrypt is never called.
                        if (bytesRead == 0)
                        {
                            break;
                        }
                        totalRead += bytesRead;
                        // The final flag is passed only for the chunk that reaches the file
                        // length, so padding is added exactly once, at the end.
                        if (totalRead < length)
                        {
                            CryptEncrypt(phKey, IntPtr.Zero, false, 0, readBuffer, ref bytesRead, count);
                        }
                        else
                        {
                            CryptEncrypt(phKey, IntPtr.Zero, true, 0, readBuffer, ref bytesRead, count);
                        }
                        // Base64Enc returns the encoded length, which is reused as the write count
                        // for both streams.
                        bytesRead = ComFunction.Base64Enc(readBuffer, base64Buffer, bytesRead);
                        tbFileStream.Write(base64Buffer, 0, bytesRead);
                        tempStream.Write(base64Buffer, 0, bytesRead);
                        // The factor is 70.0, so progress runs from 20 to 90; halfway through the
                        // file it is 20 + 0.5 × 70 = 55.
                        decimal percent = ((((decimal) totalRead) * new decimal(700, 0, 0, false, 1)) / ((decimal) length)) + new decimal(20);
                        // The bar is refreshed once every 50 chunks, about 38,400 source bytes,
                        // with the decimal part cut off the label.
                        if ((chunkCount % 50) == 0)
                        {
                            NorvoBex.CABase.UpdateProgressBar("正在生成加密信息，请稍候.... " + percent.ToString().Split(new char[] { '.' })[0] + "%", percent);
                        }
                        chunkCount++;
                    }
                    while (totalRead < length);
                    sourceStream.Close();
                    // The temp stream must be closed before HashFile reads it for the envelope and
                    // for Ehash.
                    tempStream.Close();
                    if (phKey != IntPtr.Zero)
                    {
                        CryptDestroyKey(phKey);
                    }
                    if (hProv != IntPtr.Zero)
                    {
                        CryptReleaseContext(hProv, 0);
                    }
                    NorvoBex.CABase.WriteFileStr(tbFileStream, "</Cryptograph>\r\n");
                    NorvoBex.CABase.UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90M);
                    str = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal", new object[0]);
                    ShowLog(str);
                    NorvoBex.CABase.UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92M);
                    ShowLog("签名文件路径：\r\n" + strOrgFilePath);
                    // The signature covers the unencrypted source file and is checked again
                    // against the decrypted copy at the end.
                    string signature = this.SignFile(strOrgFilePath, nDigest);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "TBFileDigitalSignal", signature);
                    string encryptedSign = ComFunction.HashString(signature);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "ETBFileDigitalSignalHash", encryptedSign);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "ZBREncryptPublicKey", originalEncryptPublicKey);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "TBREncryptPublicKey", getCertEncrypt);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "TBRPublicKey", strSignCertContent);
                    // The envelope joins the session-key wrapping with a second part encrypted to
                    // the supervisory certificate, which holds the source hash, the ciphertext
                    // hash and sk separated by "**_@@_##".
                    strEncryptSK = strEncryptSK + "**_@@_##" + this.GetEncryptSK(orgFileHash + "**_@@_##" + ComFunction.HashFile(tempFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1) + "**_@@_##" + sk, strZJSCertPath);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "DigitalEnvelope", strEncryptSK);
                    // A hash of the whole envelope string is stored so the envelope can be checked
                    // for changes.
                    string encryptedStrEncryptSK = ComFunction.HashString(strEncryptSK);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "EDigitalEnvelopeHash", encryptedStrEncryptSK);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "BiaoDuanNo", strBiaoDuanNo);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "BiaoDuanName", strBiaoDuanName);
                    string certUnitName = this.GetCertUnitName();
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "UnitName", certUnitName);
                    // The local creation time is written as CreateData and prefixed to the machine
                    // key, version and software-version values before each is hashed, which ties
                    // those hashes to this file.
                    string createDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "CreateData", createDate);
                    str = this.GetCurrentMachineKey();
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "MachineKey", str);
                    str = createDate + str;
                    str = ComFunction.HashString(str);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "MachineKeyHash", str);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "Version", strVersion);
                    str = createDate + strVersion;
                    str = ComFunction.HashString(str);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "VersionHash", str);
                    // OrgHash joins the session-key hash and the source hash with "★★★".
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "OrgHash", strSkHash + "★★★" + orgFileHash);
                    NorvoBex.CABase.UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94M);
                    // Ehash is the SHA-1 of the Base64 ciphertext, the same value that was put
                    // inside the supervisory part of the envelope; the temp file is deleted once
                    // it has been hashed.
                    string ehash = ComFunction.HashFile(tempFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    File.Delete(tempFilePath);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "Ehash", ehash);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "SoftName", "belrevio");
                    // CheckNo is EncryptStr over the ciphertext hash, signature, section number,
                    // section name and unit name joined with underscores and a fixed suffix.
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "CheckNo", this.EncryptStr("CHECKNO_KEY_PLACEHOLDER", ehash + "_" + signature + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + certUnitName + "_CHECKNO_KEY_PLACEHOLDER"));
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "FileType", strFileType);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "SoftVersion", strSoftVersion);
                    str = createDate + strFileType + strSoftVersion;
                    str = ComFunction.HashString(str);
                    NorvoBex.CABase.WriteXMLNode(tbFileStream, "SoftVersionHash", str);
                    NorvoBex.CABase.WriteFileStr(tbFileStream, "</TBFile>");
                    // The output file must be flushed and closed before DecryptFile reads it back
                    // below.
                    tbFileStream.Flush();
                    tbFileStream.Close();
                    ShowLog("加密后投标文件已生成, 准备验证");
                    NorvoBex.CABase.UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95M);
                    str = string.Format("准备验证证书内容是否一致！", new object[0]);
                    ShowLog(str);
                    // The certificate-content check applies only to the two double-layer modes,
                    // and only when CertContent.txt exists; a mismatch or any exception fails the
                    // call even though the file has already been written.
                    if ((intCryptType == 2) || (intCryptType == 3))
                    {
                        try
                        {
                            ShowLog("文件路径：" + path);
                            if (File.Exists(path))
                            {
                                ShowLog("需要验证，准备开始验证");
                                string savedCertContent = File.ReadAllText(path);
                                if (getCertEncrypt != savedCertContent)
                                {
                                    ShowLog("证书内容不一致，生成投标文件失败！");
                                    ShowLog("CertContent：" + savedCertContent);
                                    ShowLog("EnCertContent：" + getCertEncrypt);
                                    return "TC8014";
                                }
                            }
                            else
                            {
                                ShowLog("文件不存在，不需要验证！");
                            }
                        }
                        catch (Exception exception2)
                        {
                            ShowLog("异常：");
                            ShowLog("在验证证书内容一致性的过程中出现异常，生成投标文件失败！" + exception2.Message + "\r\n" + exception2.StackTrace);
                            return "TC8015";
                        }
                    }
                    NorvoBex.CABase.UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100M);
                    ShowLog("准备解密投标文件");
                    // Self-decryption writes a ".DEC" copy next to the output; it is deleted on
                    // both success and failure.
                    string decryptedFilePath = strTBFilePath + ".DEC";
                    if (this.DecryptFile(strTBFilePath, decryptedFilePath, sk, null))
                    {
                        ShowLog("准备对解密后的投标文件验签");
                        // A result of "1" from FileVerify against the signing certificate is the
                        // only path that returns "1".
                        if (this.FileVerify(decryptedFilePath, strSignCertContent, signature, nDigest, null, 0, 1) == "1")
                        {
                            File.Delete(decryptedFilePath);
                            str = string.Format("验证成功,生成投标文件成功", new object[0]);
                            ShowLog(str);
                            return "1";
                        }
                    }
                    File.Delete(decryptedFilePath);
                    ShowLog("生成投标文件失败");
            }
            catch (Exception exception3)
            {
                // Any exception during the build is logged with its stack trace and ends in the
                // "0" return below.
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + exception3.StackTrace + "\r\n" + exception3.Message);
            }
            return "0";
        }
    }
}
