/*
 * Builds an encrypted bid file from one or more source files, then decrypts and checks it before
 * reporting success. For each source file it makes a random session key and wraps it with the
 * tenderer certificate, the bidder certificate, both or neither, as intCryptType selects. It then
 * derives a 3DES key from each session key through the Windows CryptoAPI and writes each file's
 * ciphertext as Base64 into a hand-written XML text. Signatures, wrapped keys, certificates and
 * several hashes follow as further nodes, most of them 3DES-encrypted with the MD5 of the section
 * number. The result is "1" on success, "0" on a generic failure or exception, or a "TC80xx" code
 * naming the check that failed.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NorvoBex
{
    abstract partial class CommonCA : CaContracts.TbFileBuilder
    {
        #region 生成投标文件

        /// <summary>
        /// 生成投标文件
        /// </summary>
        /// <param name="OrgFileCountstring">原文个数</param>
        /// <param name="strOrgFilePath">原文路径，多个文件用;分割</param>
        /// <param name="strTBFilePath">投标文件路径</param>
        /// <param name="strCertPath">招标人加密证书路径</param>
        /// <param name="intCryptType">文件加密方式：-1(招标人证书1重加密) 0(不使用证书加密) 1(投标人第一重加密) 2(先招标人加密，然后投标人加密) 3(先投标人加密，然后招标人加密)，二重加密模式下，SK均为同一个。</param>
        /// <param name="nDigest">加密证书摘要算法，取值0或1，1=采用SHA-1签名</param> 
        /// <param name="TBFileGuid">标段guid 其他用户不传</param>
        /// <param name="FileGLGuid">投标标书guid 其他用户不传</param>
        /// <param name="strBiaoDuanNo">标段编号</param>
        /// <param name="strBiaoDuanName">标段名称 可传递空字符串</param> 
        /// <param name="strVersion">版本标识 传入空字符串</param>
        /// <param name="strSoftVersion">制作工具版本号 可传递“”</param>
        /// <param name="strFileType">文件类型 可传递“”</param>
        /// <returns>加密完的投标文件</returns>
        [Obsolete("即将删除，不推荐使用")]
        public override string CreateLastTBFile_3DES(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion,string strSoftVersion,string strFileType)
        {
            // Any exception thrown anywhere below lands in the outer catch, and the method then
            // returns "0".
            try
            {
                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");
                ShowLog("准备判断文件是否有效");
                string strEncryptCert = "";
                string strCert = "";
                string strCertSN = "";
                // Both paths are checked before any file is touched, so an empty path gives TC8000
                // with nothing created.
                if ((string.IsNullOrEmpty(strOrgFilePath)) || (string.IsNullOrEmpty(strTBFilePath)))
                {
                    return "TC8000";
                }

                ShowLog("准备判断nDigest是否有效");
                // Only 0 and 1 are accepted; any other digest selector ends with TC8001.
                if (nDigest < 0 | nDigest > 1)
                {
                    return "TC8001";
                }

                // The tenderer certificate file must exist in every mode, including 0 and 1,
                // because its text is written into ZBREncryptPublicKey later.
                if (File.Exists(strCertPath) == false)
                {
                    ShowLog("招标人加密证书路径不存在，加密失败！");
                    return "TC8002";
                }
                // Removes the PEM header, footer and line breaks, leaving the Base64 body on one
                // line; this single-line form is what gets validated and later encrypted into the
                // file.
                string strZBREncryptCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");

                // The tenderer certificate is validated only in modes -1, 2 and 3, the modes that
                // wrap the key with it.
                if (intCryptType != 0 && intCryptType != 1 &&IsCheckZBCert(strZBREncryptCert)==false)
                {
                    return "TC8003";
                }


                // Cuts strOrgFilePath into OrgFileCountstring paths at SpiltStr. With separator
                // ";", input "a.doc;b.doc" and a count of 2, the first pass finds index 5 and
                // takes "a.doc", leaving "b.doc". The second pass finds no separator and takes the
                // rest. With a count of 3, "b.doc" fills slots 1 and 2; with a count of 1, "b.doc"
                // is dropped.
                string[] FilePathArry = new string[OrgFileCountstring];
                string strOrgFilePathTemp = strOrgFilePath;
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    int index = strOrgFilePathTemp.IndexOf(SpiltStr);
                    if (index > 0)
                    {
                        string str_Getting = strOrgFilePathTemp.Substring(0, index);
                        FilePathArry[i] = str_Getting;

                        strOrgFilePathTemp = strOrgFilePathTemp.Substring(index + SpiltStr.Length);
                    }
                    else
                    {
                        FilePathArry[i] = strOrgFilePathTemp;
                    }
                }

                // With a count of 0 the array is empty, so this index throws and the outer catch
                // returns "0".
                ShowLog("文档路径:\r\n 第一个:" + FilePathArry[0] + "\r\n 第二个:" + (FilePathArry.Length > 1 ? FilePathArry[1] : ""));

                // These are parallel arrays indexed like FilePathArry. strKeys holds the raw
                // session key that encrypts file i, and strEncryptedKeys holds its wrapped form
                // for DigitalEnvelope.
                string[] strKeys = new string[OrgFileCountstring];
                string[] strEncryptedKeys = new string[OrgFileCountstring];

                string strKey = "";
                ShowLog("准备生成原始SK");
                // The CA helpers may write this file. It is deleted before each key pass, so any
                // content found in the later check was written after the last deletion.
                string CertContentPath = Application.StartupPath + "\\NorvoBex\\CertContent.txt";
                for (int i = 0;i < OrgFileCountstring; i++)
                {
                    // Each GUID without dashes is 32 hex characters, so the key is 4 × 32 = 128
                    // ASCII characters, which exactly fills the 128-byte buffer used for key
                    // derivation.
                    strKey = Guid.NewGuid().ToString().Replace("-", "") +
                        Guid.NewGuid().ToString().Replace("-", "") +
                        Guid.NewGuid().ToString().Replace("-", "") +
                        Guid.NewGuid().ToString().Replace("-", "");

                    UpdateProgressBar("准备SK....", 5);

                    ShowLog("准备生成加密后SK");
                    string strOldEncryptedKey = "";
                    // If an old CertContent.txt cannot be removed, the build stops with TC8005
                    // rather than risk comparing stale content later.
                    try
                    {
                        if (File.Exists(CertContentPath))
                        {
                            File.Delete(CertContentPath);
                        }
                    }
                    catch (Exception)
                    {
                        ShowLog("删除CertContent.txt失败,生成投标文件失败");
                        return "TC8005";
                    }
                    
                    // The bidder's encryption certificate, signing certificate and serial number
                    // are fetched again on every pass, once per source file.
                    strEncryptCert = GetCertEncrypt();

                    // This converted form of the bidder certificate is what GetEncryptSK receives
                    // in modes 1, 2 and 3. An empty result is rejected only inside those branches.
                    string strEncryptCertGeneralOne = GeneralEncryTBRCer(strEncryptCert);

                    strCert = GetCertConext();
                    ShowLog("本次使用签名证书为:" + strCert);

                    // The serial number parsed from the signing certificate is compared with the
                    // one the CA interface reports, ignoring spaces and case. For example, "1a 2b"
                    // matches "1A2B". The comparison runs only when IsNeedCheckGetCertSN allows
                    // it.
                    string strCertSN_NEW = GetCertContent(strCert, AlvorioCAType.X509Struct.SERIALNUMBER);
                    //获取证书序列号
                    strCertSN = GetCertSN();

                    if (IsNeedCheckGetCertSN() == true)
                    {
                        //比较是否和原来接口一样
                        if (strCertSN_NEW.Replace(" ", "").ToUpper() != strCertSN.Replace(" ", "").ToUpper())
                        {
                            ShowLog("签名证书中还原出的签名证书序列号为：" + strCertSN_NEW + "\r\n通过CA接口获取到的签名证书序列号为：" + strCertSN);
                            return "TC8006";
                        }
                    }

                    // In every mode except -1, including mode 0, the subjects of the encryption
                    // and signing certificates must both parse and match exactly; otherwise the
                    // build stops with TC8007, TC8008 or TC8009.
                    if (intCryptType != -1)
                    {
                        //比对加密证书和签名证书的单位名称，check加密证书类型
                        string strEncryptCertUint = GetCertContent(strEncryptCert, AlvorioCAType.X509Struct.SUBJECT);
                        string strSignCertUint = GetCertContent(strCert, AlvorioCAType.X509Struct.SUBJECT);
                        if (string.IsNullOrEmpty(strEncryptCertUint))
                        {
                            ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return "TC8007";
                        }
                        if (string.IsNullOrEmpty(strSignCertUint))
                        {
                            ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return "TC8008";
                        }
                        if (strEncryptCertUint != strSignCertUint)
                        {
                            ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + strEncryptCertUint + "\r\n签名证书中还原出的单位名称为：" + strSignCertUint);
                            return "TC8009";
                        }
                    }
                    // Mode -1 wraps the key only with the tenderer certificate read from
                    // strCertPath, and no round-trip check is possible here.
                    if (intCryptType == -1) //招标人第一重加密
                    {
                        ShowLog("采用招标人证书1重加密");

                        strOldEncryptedKey = GetEncryptSK(strKey, strCertPath);
                        if (string.IsNullOrEmpty(strOldEncryptedKey))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }
                    }
                    else if (intCryptType == 0)//不加密
                    {
                        // In mode 0 strOldEncryptedKey stays empty, so this file's DigitalEnvelope
                        // entry is an empty string.
                        ShowLog("不使用证书加密");
                    }

                    else if (intCryptType == 1)  //投标人第一重加密
                    {
                        ShowLog("采用投标人锁1重加密");
                        ShowLog("本次加密使用投标人证书公钥为：" + strEncryptCert);

                        if (string.IsNullOrEmpty(strEncryptCertGeneralOne))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }

                        // The key is wrapped with the bidder certificate and immediately unwrapped
                        // through GetDecryptSK; a mismatch stops the build with TC8012 before any
                        // ciphertext is written.
                        strOldEncryptedKey = GetEncryptSK(strKey, strEncryptCertGeneralOne);

                        ShowLog("准备进行对一次加密SK后的数据进行解密");
                        if (GetDecryptSK(strOldEncryptedKey) != strKey)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }
                    }
                    else if( intCryptType == 2)  //先招标人加密，然后投标人加密
                    {
                        ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
                        // In mode 2 strKey1 keeps the tenderer-wrapped key. The bidder layer is
                        // added on top of it, so the check below compares the unwrapped result
                        // with strKey1 rather than with the raw key.
                        string strKey1 = strOldEncryptedKey = GetEncryptSK(strKey, strCertPath);
                        if (string.IsNullOrEmpty(strOldEncryptedKey))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }
                        ShowLog("本次加密使用投标人证书公钥为：" + strEncryptCert);

                        if (string.IsNullOrEmpty(strEncryptCertGeneralOne))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }

                        strOldEncryptedKey = GetEncryptSK(strOldEncryptedKey, strEncryptCertGeneralOne);


                        if (GetDecryptSK(strOldEncryptedKey) != strKey1)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }
                    }
                    else  if(intCryptType == 3) //先投标人加密，然后招标人加密
                    {
                        string strUserEncryptSK = "";
                        ShowLog("采用先投标人加密，然后招标人加密 的2重方式");

                        ShowLog("本次加密使用投标人证书公钥为：" + strEncryptCert);

                        if (string.IsNullOrEmpty(strEncryptCertGeneralOne))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }

                        // In mode 3 the bidder layer is applied first and checked against the raw
                        // key. The tenderer layer is then added outside it, and that outer layer
                        // cannot be unwrapped here.
                        strUserEncryptSK = strOldEncryptedKey = GetEncryptSK(strKey, strEncryptCertGeneralOne);

                        if (GetDecryptSK(strUserEncryptSK) != strKey)
                        {
                            ShowLog("投标人加密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }

                        strOldEncryptedKey = GetEncryptSK(strOldEncryptedKey, strCertPath);
                        if (string.IsNullOrEmpty(strOldEncryptedKey))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }
                    }
                    // Both keys are stored at the same index as the file path, which keeps the
                    // envelope order, cipher order and signature order aligned.
                    strEncryptedKeys[i] = strOldEncryptedKey;
                    strKeys[i] = strKey;
                }

                UpdateProgressBar("原文数据加密中，请稍候....", 10);


                string szStrlog;
                szStrlog = string.Format("准备打开要创建的投标文件");
                ShowLog(szStrlog);
                // An existing output file is removed first; if removal fails, the build stops with
                // TC8013.
                if (File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (Exception Ex)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + Ex.Message + "\r\n" + Ex.StackTrace);
                        return "TC8013";
                    }
                }
                
                FileStream fsTB = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);

                // The section number is checked only after the output file is opened. On failure
                // the stream is closed and TC8016 is returned, leaving an empty file behind.
                if (string.IsNullOrEmpty(strBiaoDuanNo))
                {
                    ShowLog("标段编号不存在！！");
                    fsTB.Close();
                    return "TC8016";
                }

                // The MD5 of the section number is the 3DES key for most header fields, so a
                // reader needs the same section number to recover them.
                string strEncryptKey = ComFunction.GetMD5(strBiaoDuanNo);

                ShowLog("准备写入头部");
                // The XML is written as raw text, not through an XML writer, so the order of the
                // nodes below is the file format.
                WriteFileStr(fsTB, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(fsTB, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");

                WriteXMLNode(fsTB, "UseZBFileGuid", ComFunction.Encrypt3DES(TBFileGuid, strEncryptKey));
                WriteXMLNode(fsTB, "FileGLGuid", FileGLGuid);
                ShowLog("写入UserIdentifier");
                WriteXMLNode(fsTB, "UserIdentifier", ComFunction.Encrypt3DES(strCertSN, strEncryptKey));

                szStrlog = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(szStrlog);
                WriteFileStr(fsTB, "<Cryptograph>");


                //连接缺省的CSP
                IntPtr hProv = IntPtr.Zero;
                ShowLog("准备连接缺省的CSP");
                // Acquires an RSA SChannel provider context. It tries the default key set, then
                // creating a new key set, then the machine key set, then a verify-only context,
                // and finally a DH SChannel verify-only context.
                if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, 0))
                {
                    if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET))
                    {
                        if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET))
                        {
                            if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_VERIFYCONTEXT))
                                CryptAcquireContext(ref hProv, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT);
                        }
                    }
                }

                ShowLog("准备从散列表派生密钥");

                IntPtr hHash = IntPtr.Zero, hKey = IntPtr.Zero;
                IntPtr[] hKeyForFiles = new IntPtr[OrgFileCountstring];
                // Derives one 3DES key per file: SHA-1 over the 128-byte key buffer, then
                // CryptDeriveKey. The hash object is destroyed right after derivation whether or
                // not it succeeded.
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    CryptCreateHash(hProv, CALG_SHA1, 0, 0, ref hHash);//生成hash
                    // Each key character is ASCII hex, so its cast to byte keeps its code. The 128
                    // characters fill all 128 bytes.
                    byte[] byRawKey = new byte[128];
                    for (int index = 0; index < strKeys[i].Length; index++)
                    {
                        byRawKey[index] = (byte)strKeys[i][index];
                    }

                    CryptHashData(hHash, byRawKey, (uint)byRawKey.Length, 0);

                    bool keyDerived = CryptDeriveKey(hProv, CALG_3DES, hHash, 0, ref hKey);//3DES加密
                    CryptDestroyHash(hHash);
                    // If derivation fails, the provider is released and the output stream closed,
                    // and "0" is returned with a partly written file.
                    if (!keyDerived)
                    {
                        if (hProv != IntPtr.Zero)
                        {
                            CryptReleaseContext(hProv, 0);
                        }
                        fsTB.Close();
                        return "0";
                    }
                    hKeyForFiles[i] = hKey;
                }

                // The temporary file receives exactly the same Base64 text and separators as the
                // Cryptograph section. It is hashed into Ehash and then deleted.
                string strProgBarEnd = strTBFilePath + ".tmp";
                FileStream fsProgBarEnd = File.Open(strProgBarEnd, FileMode.Create, FileAccess.Write);


                for (int ii = 0; ii < OrgFileCountstring; ii++)
                {
                    // SpiltStr is written before every file's ciphertext except the first, in both
                    // outputs, so the two streams stay byte-identical.
                    if (ii > 0)
                    {
                        byte[] bySplit = Encoding.UTF8.GetBytes(SpiltStr);
                        fsProgBarEnd.Write(bySplit, 0, bySplit.Length);
                        WriteFileStr(fsTB, SpiltStr);
                    }

                    // Reads 768 bytes at a time into a 777-byte buffer. 768 is a multiple of 8,
                    // the 3DES block, so middle chunks need no padding. It is also a multiple of
                    // 3, so 768 bytes become 1024 Base64 characters with no "=" and the chunks
                    // join into one continuous Base64 stream. The 9 spare bytes leave room for the
                    // final padding; for example, a last chunk of 5 bytes grows to 8. 1200 bytes
                    // hold the Base64 of up to 777 bytes, which is 1036 characters.
                    int BufSize = 777, encryptSize;
                    byte[] data = new byte[BufSize];
                    byte[] ProgBarEndData = new byte[1200];
                    int nAppendDataSize = 0;
                    int nAppendDataSizeAll = 0;
                    //总长度
                    long totolLength = new FileInfo(FilePathArry[ii]).Length;

                    UpdateProgressBar("正在生成加密信息，请稍候....", 20);
                    FileStream fsSoucrceFile = File.Open(FilePathArry[ii], FileMode.Open, FileAccess.Read, FileShare.Read);
                    int total = 0;
                    do
                    {
                        nAppendDataSize = fsSoucrceFile.Read(data, 0, 768);
                        if (nAppendDataSize == 0)
                        {
                            break;
                        }
                        // 记录读了多少
                        nAppendDataSizeAll += nAppendDataSize;

                        // Final is passed as true only once the running count reaches the file
                        // length, so padding is added to the last chunk alone. An empty file reads
                        // 0 bytes and breaks out at once, so nothing is encrypted or written for
                        // it.
                        if (nAppendDataSizeAll < totolLength)
                        {
                            CryptEncrypt(hKeyForFiles[ii], IntPtr.Zero, false, 0, data, ref nAppendDataSize, BufSize);
                        }
                        else
                        {
                            CryptEncrypt(hKeyForFiles[ii], IntPtr.Zero, true, 0, data, ref nAppendDataSize, BufSize);
                        }
                        // Base64Enc returns the number of encoded bytes, and that count is what
                        // both writes below use.
                        nAppendDataSize = ComFunction.Base64Enc(data, ProgBarEndData, nAppendDataSize);
                        //写到文件结尾
                        fsTB.Write(ProgBarEndData, 0, nAppendDataSize);
                        fsProgBarEnd.Write(ProgBarEndData, 0, nAppendDataSize);

                        // Maps the read fraction onto 20–90%. For example, 384 of 768 bytes gives
                        // 384 × 70 / 768 + 20 = 55. The bar is refreshed on the first chunk and
                        // then every 50th chunk.
                        decimal prod = ((decimal)nAppendDataSizeAll * 70.0m / (decimal)totolLength) + 20;
                        if(total % 50==0)
                        {
                            // Splitting at '.' drops the fractional part, so 55.5 is shown as
                            // "55%".
                            UpdateProgressBar("正在生成加密信息，请稍候.... " + prod.ToString().Split('.')[0] + "%", prod);
                        }

                        total++;
                    }
                    while (nAppendDataSizeAll < totolLength);

                    fsSoucrceFile.Close();

                }

                fsProgBarEnd.Close();
                // Only the handle held last in hKey is destroyed here, then the provider context
                // is released.
                if (hKey != IntPtr.Zero)
                {
                    CryptDestroyKey(hKey);
                }
                
                if (hProv != IntPtr.Zero)
                {
                    CryptReleaseContext(hProv, 0);
                }

                WriteFileStr(fsTB, "</Cryptograph>\r\n");
                UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);
                szStrlog = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(szStrlog);
                UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);
                WriteFileStr(fsTB, "<TBFileDigitalSignal>");
                string[] strSignDatas = new string[OrgFileCountstring];
                string szSignDatasUP = "";
                // Each file is signed with SignFile using nDigest. szSignDatasUP is built with the
                // same separators as the text written between the tags, so the hash below covers
                // exactly that section's content.
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    if (i > 0)
                    {
                        szSignDatasUP += SpiltStr;
                        WriteFileStr(fsTB, SpiltStr);
                    }

                    strSignDatas[i] = SignFile(FilePathArry[i].ToString(), nDigest);
                    ShowLog(FilePathArry[i].ToString());
                    szSignDatasUP += strSignDatas[i];
                    WriteFileStr(fsTB, strSignDatas[i]);
                }

                //对TBFileDigitalSignal进行hash
                WriteFileStr(fsTB, "</TBFileDigitalSignal>\r\n");

                string strZBREncryptCertSH1 = ComFunction.HashString(szSignDatasUP);


                WriteXMLNode(fsTB, "ETBFileDigitalSignalHash", strZBREncryptCertSH1);

                // The tenderer certificate, bidder encryption certificate and bidder signing
                // certificate are each 3DES-encrypted with the section key before being written.
                string strEZBREncryptCert = ComFunction.Encrypt3DES(strZBREncryptCert, strEncryptKey);
                WriteXMLNode(fsTB, "ZBREncryptPublicKey", strEZBREncryptCert);

                string strETBREncryptCert =  ComFunction.Encrypt3DES(strEncryptCert, strEncryptKey);

                WriteXMLNode(fsTB, "TBREncryptPublicKey", strETBREncryptCert);

                string strECert = ComFunction.Encrypt3DES(strCert, strEncryptKey);
                WriteXMLNode(fsTB, "TBRPublicKey", strECert);

                WriteFileStr(fsTB, "<DigitalEnvelope>");
                string strEncryptedKeysStr = "";
                // The wrapped keys are joined exactly as they are written, and
                // EDigitalEnvelopeHash is the hash of that joined text.
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    if (i > 0)
                    {
                        strEncryptedKeysStr += SpiltStr;
                        WriteFileStr(fsTB, SpiltStr);
                    }
                    strEncryptedKeysStr += strEncryptedKeys[i];
                    WriteFileStr(fsTB, strEncryptedKeys[i]);
                }

                WriteFileStr(fsTB, "</DigitalEnvelope>\r\n");

                string strEDigitalEnvelopeSH1 = ComFunction.HashString(strEncryptedKeysStr);

                WriteXMLNode(fsTB, "EDigitalEnvelopeHash", strEDigitalEnvelopeSH1);

                string strEBiaoDuanNo = ComFunction.Encrypt3DES(strBiaoDuanNo, strEncryptKey);
                WriteXMLNode(fsTB, "BiaoDuanNo", strEBiaoDuanNo);

                string strEBiaoDuanName = ComFunction.Encrypt3DES(strBiaoDuanName, strEncryptKey);
                WriteXMLNode(fsTB, "BiaoDuanName", strEBiaoDuanName);
                
                string strUnitName = GetCertUnitName();
                string strEUnitName = ComFunction.Encrypt3DES(strUnitName, strEncryptKey);

                WriteXMLNode(fsTB, "UnitName", strEUnitName);

                // The local creation time, to the second, is stored encrypted. It is also prefixed
                // to the machine key, version and software-version values before each of those is
                // hashed, tying every hash to this timestamp.
                string strCreateDate = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                string strECreateDate = ComFunction.Encrypt3DES(strCreateDate, strEncryptKey);
                WriteXMLNode(fsTB, "CreateData", strECreateDate);

                szStrlog = GetCurrentMachineKey();
                string strMachineKey = ComFunction.Encrypt3DES(szStrlog, strEncryptKey);
                WriteXMLNode(fsTB, "MachineKey", strMachineKey);

                szStrlog = strCreateDate + szStrlog;
                szStrlog = ComFunction.HashString(szStrlog);
                WriteXMLNode(fsTB, "MachineKeyHash", szStrlog);

                string strVersionDes;
                WriteXMLNode(fsTB, "Version", strVersion);

                //计算增加Hash
                strVersionDes = strCreateDate + strVersion;
                strVersionDes = ComFunction.HashString(strVersionDes);
                WriteXMLNode(fsTB, "VersionHash", strVersionDes);


                //用于验证证书一致性
                string szStrOrgSH1 = "";
                string szStrALLOrgSH1 = "";
                // Builds OrgHash in two parts: the per-file session-key hashes joined by SpiltStr,
                // then "★★★", then the per-file SHA-1 hashes of the plaintext. With two files this
                // reads "k1 sep k2★★★h1 sep h2". Each source file is read fully into memory.
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    ShowLog("准备生成不加密投标文件hash");
                    byte[] DirectoryBytes = File.ReadAllBytes(FilePathArry[i]);
                    szStrALLOrgSH1 += ComFunction.HashString(DirectoryBytes, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    
                    ShowLog("准备生成SKhash");
                    szStrOrgSH1 += ComFunction.HashStringNew(strKeys[i]);
                    if (i + 1 < OrgFileCountstring)
                    {
                        szStrALLOrgSH1 += SpiltStr;
                        szStrOrgSH1 += SpiltStr;
                    }
                }
                string strSK_NoEncypt_Hash = szStrOrgSH1 + "★★★" + szStrALLOrgSH1;
                WriteXMLNode(fsTB, "OrgHash", strSK_NoEncypt_Hash);

                UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);
                // Ehash is the SHA-1 of the temporary ciphertext copy, so it equals the hash of
                // the Cryptograph content. The copy is deleted once hashed.
                string strTempSH1 = ComFunction.HashFile(strProgBarEnd, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                if (File.Exists(strProgBarEnd))
                {
                    File.Delete(strProgBarEnd);
                }
                WriteXMLNode(fsTB, "Ehash", strTempSH1);

                WriteXMLNode(fsTB, "SoftName", "示例软件");
                // CheckNo encrypts the Ehash, the signatures, the section number and name, and the
                // unit name, all joined by underscores.
                string strTemp = strTempSH1 + "_" + szSignDatasUP + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + strUnitName + "_" + "CHECKNO_KEY_PLACEHOLDER";
                string strCheckNo = EncryptStr("CHECKNO_KEY_PLACEHOLDER", strTemp);
                WriteXMLNode(fsTB, "CheckNo", strCheckNo);

                WriteXMLNode(fsTB, "FileType", strFileType);
                WriteXMLNode(fsTB, "SoftVersion", strSoftVersion);

                //计算软件版本增加Hash
                strVersionDes = strCreateDate + strFileType + strSoftVersion;
                strVersionDes = ComFunction.HashString(strVersionDes);
                WriteXMLNode(fsTB, "SoftVersionHash", strVersionDes);

                // The stream is flushed and closed before the self-check, because DecryptFileEx
                // reads the finished file from disk.
                WriteFileStr(fsTB, "</TBFile>");
                fsTB.Flush();
                fsTB.Close();

                ShowLog("加密后投标文件已生成, 准备验证");
                UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);
                szStrlog = string.Format("准备验证证书内容是否一致！");
                ShowLog(szStrlog);

                // Only the two-layer modes compare CertContent.txt with the bidder certificate. If
                // the file is missing the check is skipped; a mismatch gives TC8014 and an
                // exception gives TC8015.
                if (intCryptType == 2 ||intCryptType == 3)  //2重加密
                {
                    try
                    {
                        ShowLog("文件路径：" + CertContentPath);
                        //进行第二次校验
                        if (File.Exists(CertContentPath))
                        {
                            ShowLog("需要验证，准备开始验证");
                            string strCertContent = File.ReadAllText(CertContentPath);
                            if (strEncryptCert != strCertContent)
                            {
                                ShowLog("证书内容不一致，生成投标文件失败！");
                                ShowLog("CertContent：" + strCertContent);
                                ShowLog("EnCertContent：" + strEncryptCert);
                                return "TC8014";
                            }
                        }
                        else
                        {
                            ShowLog("文件不存在，不需要验证！");
                        }
                    }
                    catch (Exception erro)
                    {
                        ShowLog("异常：");
                        ShowLog("在验证证书内容一致性的过程中出现异常，生成投标文件失败！" + erro.Message + "\r\n" + erro.StackTrace);
                        return "TC8015";
                    }

                }

                UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);
                ShowLog("准备解密投标文件");


                // Decrypted copies go next to the bid file with the index and ".DEC" appended; for
                // example, "bid.xml" and index 0 give "bid.xml0.DEC". The raw keys are joined in
                // the same order.
                string[] DESTBFileNamesArry = new string[OrgFileCountstring];
                string DESTBFileNamesStr = "", strKeysStr = "";
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    string TempDecFilePath = strTBFilePath + i.ToString() + ".DEC";
                    DESTBFileNamesArry[i] = TempDecFilePath;
                    DESTBFileNamesStr += TempDecFilePath;
                    strKeysStr += strKeys[i];
                    if (i != OrgFileCountstring - 1)
                    {
                        DESTBFileNamesStr += SpiltStr;
                        strKeysStr += SpiltStr;
                    }
                }
                ShowLog("数据strTBFilePath" + strTBFilePath + "\r\n DecFileNames" + DESTBFileNamesStr + "\r\n \r\n OrgFileCountstring" + OrgFileCountstring);

                // DecryptFileEx is given the raw session keys rather than the envelopes, so this
                // checks the ciphertext and signatures, not the key wrapping.
                if (DecryptFileEx(strTBFilePath, DESTBFileNamesStr, strKeysStr, OrgFileCountstring, null))
                {
                    ShowLog("准备对解密后的投标文件验签");
                    string nReturn = "";
                    bool allVerified = true;
                    // Each decrypted file is verified against the signature made earlier with
                    // strCert. Verified copies are deleted and failed ones are kept. Success
                    // requires every file to pass.
                    for (int i = 0; i < OrgFileCountstring; i++)
                    {
                        nReturn = FileVerify(DESTBFileNamesArry[i], strCert, strSignDatas[i].ToString(), nDigest, null, 0, 1);

                        if (nReturn == "1")
                        {
                            File.Delete(DESTBFileNamesArry[i]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }
                    if (allVerified && nReturn == "1")
                    {
                        szStrlog = string.Format("*****验证成功,生成投标文件成功*****------%d");
                        ShowLog(szStrlog);
                        return "1";
                    }
                }
                ShowLog("生成投标文件失败");

            }
            catch (Exception ex)
            {
                // The exception is logged, and control falls through to the generic "0" result
                // below.
                ShowLog("*****生成投标文件失败, 出现异常*****" + "\r\n" + ex.StackTrace + "\r\n" + ex.ToString());
            }

            return "0";
        }

        #endregion


    }
}
