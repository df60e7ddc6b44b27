/*
 * Builds a bid file: a hand-written XML document whose Cryptograph element holds Base64 ciphertext
 * (or plain Base64) of one or more source files, followed by signatures, public keys, a digital
 * envelope, hashes and a check code. CreateLastTBFileZJS makes a random session key per source
 * file and protects it under the scheme chosen by intCryptType. It encrypts each file in 768-byte
 * chunks with a 3DES key derived through CryptoAPI, and writes the same ciphertext to a .tmp file
 * so it can be hashed. Once the output is closed, it decrypts it through DecryptFileEx and
 * verifies each decrypted copy against its signature before reporting success.
 * CreateLastTBFileNoEnCryt writes the same layout with unencrypted Base64 content and an empty
 * envelope. Both return "1" on success and "0" on general failure; the first also returns codes
 * beginning with "TC" for specific validation failures.
 */
using System;
using System.IO;

namespace NorvoBex
{
    internal abstract partial class CommonCA : CaContracts.TbFileBuilder
    {
        /// <summary>
        /// strOrgFilePath holds several source paths joined by SpiltStr, and OrgFileCountstring
        /// says how many to take. intCryptType selects how each session key is protected: -1 uses
        /// the certificate at strCertPath, 0 uses nothing, 1 uses key material derived from
        /// GetCertEncrypt, 2 applies strCertPath then that key, and 3 applies that key then
        /// strCertPath. nDigest must be 0 or 1 and is passed unchanged to signing and verification.
        /// Any exception thrown inside is logged and turned into "0".
        /// </summary>
        public override string CreateLastTBFileZJS(string strOrgFilePath, int OrgFileCountstring,
            string strTBFilePath, string strCertPath, string strZJSCertPath, int intCryptType, short nDigest,
            string TBFileGuid, string FileGLGuid,
            string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
        {
            FileStream hFile;
            FileStream hFileTmp;

            string astrMsg;
            // Size of one working buffer. Reads take 9 bytes less, 768, which is a multiple of the
            // 8-byte 3DES block, so the padding from the final encrypt call (at most 8 bytes,
            // giving 776) still fits in these 777 bytes.
            int HASH_BUF_LEN = 777;

            try
            {
                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");
                ShowLog("准备判断文件是否有效");
                // Only the path list and the output path are tested for emptiness here; the two
                // certificate paths are tested for existence just below.
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strTBFilePath))
                {
                    return "TC8000";
                }

                ShowLog("准备判断nDigest是否有效");
                if (nDigest < 0 || nDigest > 1)
                {
                    return "TC8001";
                }

                if (!System.IO.File.Exists((strCertPath)))
                {
                    ShowLog("招标人加密证书不存在，加密失败！");
                    return "TC8002";
                }

                if (!System.IO.File.Exists((strZJSCertPath)))
                {
                    ShowLog("浙江中心加密证书不存在，加密失败！");
                    return "TC80021";
                }

                // Strips the PEM armor lines and line breaks so only the Base64 certificate body
                // remains; this body is later written verbatim as ZBREncryptPublicKey.
                var _stmmstrZbCert = System.IO.File.ReadAllText(strCertPath)
                    .Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
                    .Replace("\r", "").Replace("\n", "");

                // Type -1, 2, 3 and any other value except 0 and 1 require the strCertPath
                // certificate to pass IsCheckZBCert. Types 0 and 1 never encrypt with that
                // certificate.
                if (intCryptType != 0 && intCryptType != 1)
                {
                    if (!IsCheckZBCert(_stmmstrZbCert))
                    {
                        return "TC8003";
                    }
                }

                // The same certificate is read and stripped again and checked under its own return
                // code, TC8004.
                var _tbCert =
                    System.IO.File.ReadAllText(strCertPath)
                        .Replace("-----BEGIN CERTIFICATE-----", "")
                        .Replace("-----END CERTIFICATE-----", "").Replace("\r", "")
                        .Replace("\n", "");

                if (intCryptType != 0 && intCryptType != 1)
                {
                    if (!IsCheckZBCert(_tbCert))
                    {
                        return "TC8004";
                    }
                }


                string strHash = "";
                string strEncryptCert = "";
                string strCertContent = "";


                // Splits the joined path list. Example with count 2 and "a.doc" + SpiltStr +
                // "b.doc": the first pass finds the separator, takes "a.doc" and keeps "b.doc";
                // the second pass finds none and takes the remainder. If the count exceeds the
                // pieces, the last piece repeats. A separator at position 0 is not split, because
                // iPos must be above 0.
                string[] OrgFileNames = new string[OrgFileCountstring];

                string strTempOrgFilePath = strOrgFilePath;

                for (var i = 0; i < OrgFileCountstring; i++)
                {
                    var iPos = strTempOrgFilePath.IndexOf(SpiltStr);
                    if (iPos > 0)
                    {
                        var strName = strTempOrgFilePath.Substring(0, iPos);
                        OrgFileNames[i] = strName;
                        strTempOrgFilePath = strTempOrgFilePath.Substring(iPos + SpiltStr.Length);
                    }
                    else
                    {
                        OrgFileNames[i] = strTempOrgFilePath;
                    }
                }

                // Logs the first two paths. With a count of zero, OrgFileNames[0] throws and the
                // outer catch returns "0".
                ShowLog("文档路径:\r\n 第一个:" + OrgFileNames[0] + "\r\n 第二个:" +
                        (OrgFileNames.Length > 1 ? OrgFileNames[1] : ""));

                // Skes keeps each raw session key, which is needed for key derivation, the
                // envelope, OrgHash and self-decryption. strEnSks keeps its protected form for
                // DigitalEnvelope. Both are indexed like OrgFileNames.
                string[] Skes = new string[OrgFileCountstring];
                string[] strEnSks = new string[OrgFileCountstring];

                string strCurrSK = "";

                ShowLog("准备生成原始SK");

                //定义变量
                var strTempCertPath = System.Windows.Forms.Application.StartupPath + "\\NorvoBex\\CertContent.txt";

                for (var i = 0; i < OrgFileCountstring; i++)
                {
                    // Four GUIDs without dashes give 128 hexadecimal characters. These later fill
                    // exactly the 128-byte buffer hashed for the 3DES key. A fresh key is made for
                    // every file.
                    strCurrSK = System.Guid.NewGuid().ToString().Replace("-", "") +
                                System.Guid.NewGuid().ToString().Replace("-", "") +
                                System.Guid.NewGuid().ToString().Replace("-", "") +
                                System.Guid.NewGuid().ToString().Replace("-", "");
                    UpdateProgressBar("准备SK....", 5);
                    ShowLog("准备生成加密后SK");

                    string _tbCertEncryptedSK = "";

                    intCryptType = (short)intCryptType;
                    //删除加密临时文件

                    try
                    {
                        if (System.IO.File.Exists(strTempCertPath))
                        {
                            System.IO.File.Delete(strTempCertPath);
                        }
                    }
                    catch (Exception)
                    {
                        ShowLog("删除CertContent.txt失败,生成投标文件失败");
                        return "TC8005";
                    }

                    //获取证书信息
                    strHash = GetCertEncrypt();
                    // strHash is the bidder encryption certificate from GetCertEncrypt. It is
                    // written as TBREncryptPublicKey and compared with CertContent.txt later.
                    // GeneralEncryTBRCer turns it into the key material used by types 1, 2 and 3.
                    var _dbgHash = GeneralEncryTBRCer(strHash);

                    // strCertContent is the signing certificate. It supplies the serial number and
                    // subject checks, the TBRPublicKey node, and the certificate FileVerify uses
                    // at the end.
                    strCertContent = GetCertConext();
                    ShowLog("本次使用签名证书为:" + strCertContent);
                    var _unencryptedUserIdentifier = GetCertContent(strCertContent, AlvorioCAType.X509Struct.SERIALNUMBER);

                    strEncryptCert = GetCertSN();

                    // When IsNeedCheckGetCertSN returns true, the serial read from the signing
                    // certificate must equal GetCertSN, ignoring spaces and case; for example, "1a
                    // 2b" matches "1A2B".
                    if (IsNeedCheckGetCertSN() && _unencryptedUserIdentifier.Replace(" ", "").ToUpper() !=
                        strEncryptCert.Replace(" ", "").ToUpper())
                    {
                        ShowLog("签名证书中还原出的签名证书序列号为：" + _unencryptedUserIdentifier + "\r\n" +
                                "通过CA接口获取到的签名证书序列号为：" + strEncryptCert);
                        return "TC8006";
                    }

                    // For every type except -1, the subjects read from the encryption and signing
                    // certificates must both be non-empty and equal, or the build stops with
                    // TC8007, TC8008 or TC8009.
                    if (intCryptType != -1)
                    {
                        var _pubCompanyName =
                            GetCertContent(strHash, AlvorioCAType.X509Struct.SUBJECT);
                        var _priCompanyName =
                            GetCertContent(strCertContent, AlvorioCAType.X509Struct.SUBJECT);

                        if (string.IsNullOrEmpty(_pubCompanyName))
                        {
                            ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return "TC8007";
                        }
                        else if (string.IsNullOrEmpty(_priCompanyName))
                        {
                            ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return "TC8008";
                        }
                        else if (_pubCompanyName != _priCompanyName)
                        {
                            ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + _pubCompanyName + "\r\n" +
                                    "签名证书中还原出的单位名称为：" + _priCompanyName);
                            return "TC8009";
                        }
                    }


                    // Type -1 wraps the raw key once with the strCertPath certificate; an empty
                    // result means encryption failed.
                    if (intCryptType == -1)
                    {
                        ShowLog("采用招标人证书1重加密");
                        //加密sk
                        _tbCertEncryptedSK = GetEncryptSK(strCurrSK, strCertPath);
                        if (string.IsNullOrEmpty(_tbCertEncryptedSK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }
                    }
                    else if (intCryptType == 0)
                    {
                        // Type 0 leaves _tbCertEncryptedSK empty, so this file's envelope entry
                        // starts with an empty part. Any intCryptType outside -1..3 matches no
                        // branch and ends the same way.
                        ShowLog("不使用证书加密");
                    }
                    else if (intCryptType == 1)
                    {
                        ShowLog("采用投标人锁1重加密");
                        //加密sk
                        ShowLog("本次加密使用投标人证书公钥为：" + strHash);
                        // An empty _dbgHash means GeneralEncryTBRCer gave no usable key material;
                        // this branch reports it as TCD8011.
                        if (string.IsNullOrEmpty(_dbgHash))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TCD8011";
                        }

                        _tbCertEncryptedSK = GetEncryptSK(strCurrSK, _dbgHash);

                        //校验匹配度
                        ShowLog("准备进行对一次加密SK后的数据进行解密");
                        // Round-trip check: GetDecryptSK must give back exactly the raw key before
                        // the wrapped key is accepted.
                        if (GetDecryptSK(_tbCertEncryptedSK) != strCurrSK)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }
                    }
                    else if (intCryptType == 2)
                    {
                        ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
                        // _tempsk keeps the strCertPath layer. After the bidder layer is added,
                        // decrypting it must give back this layer, not the raw key.
                        var _tempsk = _tbCertEncryptedSK =
                            GetEncryptSK(strCurrSK, strCertPath);
                        if (string.IsNullOrEmpty(_tbCertEncryptedSK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }

                        ShowLog("本次加密使用投标人证书公钥为：" + strHash);
                        if (string.IsNullOrEmpty(_dbgHash))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }

                        // The second layer wraps the first layer's ciphertext, not the raw key.
                        _tbCertEncryptedSK = GetEncryptSK(_tbCertEncryptedSK, _dbgHash);
                        if (GetDecryptSK(_tbCertEncryptedSK) != _tempsk)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }
                    }
                    else if (intCryptType == 3)
                    {
                        string _tempsk = "";
                        ShowLog("采用先投标人加密，然后招标人加密 的2重方式");
                        ShowLog("本次加密使用投标人证书公钥为：" + strHash);

                        if (string.IsNullOrEmpty(_dbgHash))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }

                        // Only the bidder layer is round-trip checked, before the strCertPath
                        // layer is added; the outer layer is never decrypted here.
                        _tempsk = _tbCertEncryptedSK = GetEncryptSK(strCurrSK, _dbgHash);

                        //校验匹配度
                        if (GetDecryptSK(_tempsk) != strCurrSK)
                        {
                            ShowLog("投标人加密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }

                        _tbCertEncryptedSK = GetEncryptSK(_tbCertEncryptedSK, strCertPath);
                        if (string.IsNullOrEmpty(_tbCertEncryptedSK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }
                    }

                    // Index i ties the protected key, the raw key, the file name and later the
                    // 3DES key handle together.
                    strEnSks[i] = _tbCertEncryptedSK;
                    Skes[i] = strCurrSK;
                }

                UpdateProgressBar("原文数据加密中，请稍候....", 10);

                astrMsg = string.Format("准备打开要创建的投标文件");
                ShowLog(astrMsg);
                // The old output is deleted first; if deletion throws, for example because the
                // file is locked, TC8013 is returned before anything is written.
                if (File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (Exception e)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + e.Message + "\r\n" + e.StackTrace);
                        return "TC8013";
                    }
                }


                // The document is built by plain string writes, so element order is fixed by the
                // sequence of write calls below.
                hFile = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);

                //写入头部
                ShowLog("准备写入头部");
                WriteFileStr(hFile, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(hFile, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                WriteXMLNode(hFile, "UseZBFileGuid", TBFileGuid);
                WriteXMLNode(hFile, "FileGLGuid", FileGLGuid);

                ShowLog("写入UserIdentifier");
                // UserIdentifier calls GetCertSN again rather than reusing strEncryptCert.
                WriteXMLNode(hFile, "UserIdentifier", GetCertSN());

                astrMsg = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(astrMsg);
                WriteFileStr(hFile, "<Cryptograph>");

                IntPtr hProv = IntPtr.Zero;

                ShowLog("准备连接缺省的CSP");
                // Tries CryptoAPI provider setups in turn: default keyset, new keyset, machine
                // keyset, a verify-only context, then a DH SChannel provider with a verify-only
                // context. hProv stays zero if all fail, which is why the release calls test it.
                if (!CryptAcquireContext(ref hProv, null,
                    null, PROV_RSA_SCHANNEL, 0))
                {
                    if (!CryptAcquireContext(ref hProv, null,
                        null, PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET))
                    {
                        if (!CryptAcquireContext(ref hProv, null,
                            null, PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET))
                        {
                            if (!CryptAcquireContext(ref hProv, null,
                                null, PROV_RSA_SCHANNEL,
                                CRYPT_VERIFYCONTEXT))
                            {
                                CryptAcquireContext(ref hProv, null,
                                    null, PROV_DH_SCHANNEL,
                                    CRYPT_VERIFYCONTEXT);
                            }
                        }
                    }
                }

                ShowLog("准备从散列表派生密钥");
                var hHash = IntPtr.Zero;
                var hKey = IntPtr.Zero;
                var hSecretkeys = new IntPtr[OrgFileCountstring];
                // For each file, each character of the 128-character key is stored as one byte,
                // the 128 bytes are hashed with SHA-1, and a 3DES key is derived from that hash.
                // The hash object is destroyed right after derivation.
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    CryptCreateHash(hProv, CALG_SHA1, 0, 0, ref hHash);
                    var _hashBytes = new byte[128];
                    for (var idx = 0; idx < Skes[i].Length; idx++)
                    {
                        _hashBytes[idx] = (byte)Skes[i][idx];
                    }

                    CryptHashData(hHash, _hashBytes, (uint)_hashBytes.Length, 0);
                    var keyDerived = CryptDeriveKey(hProv, CALG_3DES, hHash, 0, ref hKey);
                    CryptDestroyHash(hHash);
                    // A failed derivation releases the provider, closes the partly written output
                    // and returns "0".
                    if (!keyDerived)
                    {
                        if (hProv != IntPtr.Zero)
                        {
                            CryptReleaseContext(hProv, 0);
                        }
                        hFile.Close();
                        return "0";
                    }
                    hSecretkeys[i] = hKey;
                }

                // The path variable is reused for the ciphertext copy. The .tmp file gets the same
                // Base64 bytes as Cryptograph, with UTF-8 SpiltStr between files, and is hashed
                // for the envelope and Ehash before being deleted.
                strTempOrgFilePath = strTBFilePath + ".tmp";
                hFileTmp = File.Open(strTempOrgFilePath, FileMode.Create, FileAccess.Write);
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    // Files after the first are preceded by SpiltStr in both outputs, the same
                    // separator used to join the file names and keys passed to DecryptFileEx.
                    if (i > 0)
                    {
                        var bt = System.Text.Encoding.UTF8.GetBytes(SpiltStr);
                        hFileTmp.Write(bt,0,bt.Length);
                        WriteFileStr(hFile, SpiltStr);
                    }

                    //加密文件
                    var iPlainTextLen = HASH_BUF_LEN;
                    var pData = new byte[iPlainTextLen];
                    var pDataBase66 = new byte[1200];

                    var iNameSize = 0;
                    int iTotalRead = 0;

                    //准备加密文件
                    long lOrgFileSize = new FileInfo(OrgFileNames[i]).Length;
                    UpdateProgressBar("正在生成加密信息，请稍候....", 20);
                    // The size read just before decides which chunk counts as the last one.
                    var hPlainFile = File.Open(OrgFileNames[i], FileMode.Open, FileAccess.Read, FileShare.Read);
                    int wCount = 0;
                    do
                    {
                        // Reads up to 768 bytes. Since 768 is a multiple of 3, each full chunk
                        // encodes to 1024 Base64 characters without padding, so chunks join into
                        // one continuous stream. The 1200-byte output buffer also holds the
                        // largest final chunk: 776 bytes become 1036 characters.
                        iNameSize = hPlainFile.Read(pData, 0, (iPlainTextLen - 9));
                        // For an empty file the first read returns 0, nothing is encrypted, and
                        // this file's part of Cryptograph stays empty.
                        if (iNameSize == 0)
                        {
                            break;
                        }


                        iTotalRead += iNameSize;
                        // The Final flag is set only on the chunk that brings the total to the
                        // file size, so CryptEncrypt pads only there and returns the ciphertext
                        // length in iNameSize. Example for a 1000-byte file: the first chunk is
                        // 768 bytes, not final, with 768 bytes out; the second is 232 bytes,
                        // final, padded with a full block to 240.
                        if (iTotalRead < lOrgFileSize)
                        {
                            CryptEncrypt(hSecretkeys[i], IntPtr.Zero, false, 0, pData, ref iNameSize,
                                iPlainTextLen);
                        }
                        else
                        {
                            CryptEncrypt(hSecretkeys[i], IntPtr.Zero, true, 0, pData, ref iNameSize, iPlainTextLen);
                        }

                        iNameSize = ComFunction.Base64Enc(pData, pDataBase66, iNameSize);
                        hFile.Write(pDataBase66, 0, iNameSize);
                        hFileTmp.Write(pDataBase66, 0, iNameSize);
                        // Maps reading progress onto 20–90%. Example: 38400 of 100000 bytes gives
                        // 38400*70/100000 + 20 = 46.88, shown as "46%".
                        decimal _decProgress = (decimal)iTotalRead * 70m / lOrgFileSize + 20;
                        // Updates the bar on the 1st, 51st, 101st… chunk to limit UI calls.
                        if (wCount % 50 == 0)
                        {
                            UpdateProgressBar("正在生成加密信息，请稍候.... " + _decProgress.ToString().Split('.')[0] + "%", _decProgress);
                        }

                        wCount++;
                    } while (iTotalRead < lOrgFileSize);

                    hPlainFile.Close();
                }

                hFileTmp.Close();

                //销毁会话密钥
                if (hKey != IntPtr.Zero)
                {
                    CryptDestroyKey(hKey);
                }

                if (hProv != IntPtr.Zero)
                {
                    //释放CSP句柄。
                    CryptReleaseContext(hProv, 0);
                }

                WriteFileStr(hFile, "</Cryptograph>\r\n");
                UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);

                astrMsg = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(astrMsg);
                UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);
                WriteFileStr(hFile, "<TBFileDigitalSignal>");
                // Each source file is signed with SignFile. Signatures are joined with SpiltStr
                // both in the document and in strStrTemp, which feeds ETBFileDigitalSignalHash and
                // the check code. strsign keeps each one for the final FileVerify.
                string[] strsign = new string[OrgFileCountstring];
                string strStrTemp = "";
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    if (i > 0)
                    {
                        strStrTemp += SpiltStr;
                        WriteFileStr(hFile, SpiltStr);
                    }

                    strsign[i] = SignFile(OrgFileNames[i].ToString(), nDigest);
                    ShowLog(OrgFileNames[i].ToString());
                    strStrTemp += strsign[i];
                    WriteFileStr(hFile, strsign[i]);
                }

                WriteFileStr(hFile, "</TBFileDigitalSignal>\r\n");
                var _hash = ComFunction.HashString(strStrTemp);

                WriteXMLNode(hFile, "ETBFileDigitalSignalHash", _hash); //TBFileDigitalSignalHash

                // Records the stripped strCertPath certificate, the bidder encryption certificate,
                // and the signing certificate.
                WriteXMLNode(hFile, "ZBREncryptPublicKey", _stmmstrZbCert);
                WriteXMLNode(hFile, "TBREncryptPublicKey", strHash);

                //写入证书的原公钥，备用，从其它文件过来的原始投标文件ZBREncryptPublicKey会被洗掉
                WriteXMLNode(hFile, "TBRPublicKey", strCertContent);

                //准备写入DigitalEnvelope节点
                //遍历所有加密后的sk

                string strEncryptedContent = "";
                // Each envelope entry is the protected key, then "**_@@_##", then a value
                // encrypted with strZJSCertPath. That value joins, with the same marker, the SHA-1
                // of the plaintext, the SHA-1 of the whole .tmp file and the raw key. The .tmp
                // hash covers every file's ciphertext, so it is identical in each entry. Entries
                // are separated by SpiltStr.
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    if (i > 0)
                    {
                        strEncryptedContent += SpiltStr;
                    }

                    var _enSk = GetEncryptSK(
                        ComFunction.HashString(
                            System.IO.File.ReadAllBytes(OrgFileNames[i]),
                            AlvorioCAType.EpCreateTBFileHashMode.SHA1) + "**_@@_##" +
                        ComFunction.HashFile(strTempOrgFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1)
                        + "**_@@_##" + Skes[i], strZJSCertPath);
                    strEncryptedContent += strEnSks[i] + "**_@@_##" + _enSk;
                }

                WriteXMLNode(hFile, "DigitalEnvelope", strEncryptedContent);

                // EDigitalEnvelopeHash is computed over the exact envelope text written above.
                var _edhash = ComFunction.HashString(strEncryptedContent);
                WriteXMLNode(hFile, "EDigitalEnvelopeHash", _edhash);

                WriteXMLNode(hFile, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(hFile, "BiaoDuanName", strBiaoDuanName);

                var _unitName = GetCertUnitName();
                WriteXMLNode(hFile, "UnitName", _unitName);
                // CreateData is in local time. The same string is prefixed to MachineKey, Version,
                // and FileType plus SoftVersion before hashing, so each hash is tied to this
                // timestamp.
                string strTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(hFile, "CreateData", strTime);

                astrMsg = GetCurrentMachineKey();
                WriteXMLNode(hFile, "MachineKey", astrMsg);

                astrMsg = strTime + astrMsg;
                astrMsg = ComFunction.HashString(astrMsg);

                WriteXMLNode(hFile, "MachineKeyHash", astrMsg);

                WriteXMLNode(hFile, "Version", strVersion);
                astrMsg = strTime + strVersion;
                astrMsg = ComFunction.HashString(astrMsg);
                WriteXMLNode(hFile, "VersionHash", astrMsg);

                string _orgHash2 = "";
                string _orgHash = "";
                // OrgHash joins the HashStringNew results of the keys with SpiltStr, then "★★★",
                // then the per-file SHA-1 of the plaintexts, also joined with SpiltStr. With two
                // files, | standing for SpiltStr: "k1|k2★★★h1|h2".
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    ShowLog("准备生成不加密投标文件hash");
                    var _file = System.IO.File.ReadAllBytes(OrgFileNames[i]);
                    _orgHash += ComFunction.HashString(_file, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                    ShowLog("准备生成SKhash");
                    _orgHash2 += ComFunction.HashStringNew(Skes[i]);

                    if (i + 1 < OrgFileCountstring)
                    {
                        _orgHash += SpiltStr;
                        _orgHash2 += SpiltStr;
                    }
                }

                var _fullHash = _orgHash2 + "★★★" + _orgHash;
                WriteXMLNode(hFile, "OrgHash", _fullHash);
                UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);
                // Ehash is taken from the .tmp ciphertext copy, which is deleted right after.
                var _Ehash = ComFunction.HashFile(strTempOrgFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                if (System.IO.File.Exists(strTempOrgFilePath))
                {
                    System.IO.File.Delete(strTempOrgFilePath);
                }
                WriteXMLNode(hFile, "Ehash", _Ehash);
                WriteXMLNode(hFile, "SoftName", "belrevio");

                string checkCode;
                // CheckNo encrypts, with EncryptStr under a fixed key, a string joining Ehash, the
                // joined signatures, section number and name, unit name and that key with "_".
                string strSecCode = _Ehash + "_" + strStrTemp + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" +
                                    _unitName +
                                    "_" + "CHECK_KEY_PLACEHOLDER";
                checkCode = this.EncryptStr("CHECK_KEY_PLACEHOLDER", strSecCode);

                WriteXMLNode(hFile, "CheckNo", checkCode);
                WriteXMLNode(hFile, "FileType", strFileType);
                WriteXMLNode(hFile, "SoftVersion", strSoftVersion);
                astrMsg = strTime + strFileType + strSoftVersion;
                astrMsg = ComFunction.HashString(astrMsg);
                WriteXMLNode(hFile, "SoftVersionHash", astrMsg);
                WriteFileStr(hFile, "</TBFile>");
                hFile.Flush();
                hFile.Close();

                ShowLog("加密后投标文件已生成, 准备验证");

                UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);

                astrMsg = string.Format("准备验证证书内容是否一致！");

                ShowLog(astrMsg);

                // For types 2 and 3 only: if CertContent.txt exists again, its text must equal
                // strHash exactly (TC8014). If the file is missing, the check is skipped; any
                // exception here gives TC8015.
                if (intCryptType == 2 || intCryptType == 3)
                {
                    try
                    {
                        ShowLog("文件路径：" + strTempCertPath);
                        if (File.Exists(strTempCertPath))
                        {
                            ShowLog("需要验证，准备开始验证");

                            var _checkCert = File.ReadAllText(strTempCertPath);

                            if (strHash != _checkCert)
                            {
                                ShowLog("证书内容不一致，生成投标文件失败！");
                                ShowLog("CertContent：" + _checkCert);
                                ShowLog("EnCertContent：" + strHash);
                                return "TC8014";
                            }
                        }
                        else
                        {
                            ShowLog("文件不存在，不需要验证！");
                        }
                    }
                    catch (System.Exception e)
                    {
                        ShowLog("异常：");
                        ShowLog("在验证证书内容一致性的过程中出现异常，生成投标文件失败！" + e.Message + "\r\n" + e.StackTrace);
                        return "TC8015";
                    }
                }

                UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);
                string[] DecFiles = new string[OrgFileCountstring];
                string strDecFileNames = "";
                string strSKS = "";

                ShowLog("准备解密投标文件");
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    // Decryption targets are the output path plus the index plus ".DEC"; for
                    // "bid.tb" with two files, "bid.tb0.DEC" and "bid.tb1.DEC".
                    string yy = strTBFilePath + i.ToString() + ".DEC";
                    DecFiles[i] = yy;

                    strDecFileNames += yy;
                    strSKS += Skes[i];
                    if (i != OrgFileCountstring - 1)
                    {
                        strDecFileNames += SpiltStr;
                        strSKS += SpiltStr;
                    }
                }

                ShowLog("数据strTBFilePath" + strTBFilePath + "\r\n"
                        + " DecFileNames" + strDecFileNames + "\r\n" + " \r\n" + " OrgFileCountstring" +
                        OrgFileCountstring);


                //最终解密投标文件
                if (DecryptFileEx(strTBFilePath, strDecFileNames, strSKS, OrgFileCountstring, null))
                {
                    // DecryptFileEx got the names and raw keys joined with SpiltStr in file order,
                    // so DecFiles[i] pairs with strsign[i].
                    ShowLog("准备对解密后的投标文件验签");
                    String _testResult = "";
                    bool allVerified = true;
                    for (int i = 0; i < OrgFileCountstring; i++)
                    {
                        // FileVerify checks each decrypted copy against the signing certificate
                        // and its stored signature. "1" means it verified, and that copy is
                        // deleted at once; copies that fail stay on disk.
                        _testResult = FileVerify(DecFiles[i], strCertContent, strsign[i].ToString(), nDigest, null, 0, 1);
                        if (_testResult == "1")
                        {
                            //立马删除解密位置
                            System.IO.File.Delete(DecFiles[i]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }

                    // Success needs every file verified; a false DecryptFileEx or any failed file
                    // falls through to "0".
                    if (allVerified && _testResult == "1")
                    {
                        String returnstr = "";
                        returnstr += "验证码;";
                        for (int m = 0; m < OrgFileCountstring; m++)
                        {
                            if (m != 0)
                            {
                                returnstr += SpiltStr;
                            }

                            for (int n = 0; n < strCurrSK.Length; n++)
                            {
                                returnstr += ((~strCurrSK[n]))
                                    .ToString();
                            }
                        }

                        astrMsg = string.Format("*****验证成功,生成投标文件成功*****------%d");
                        ShowLog(astrMsg);
                        return "1";
                    }
                }

                // Reached when self-decryption or verification did not fully succeed; the bid file
                // written above is kept.
                ShowLog("生成投标文件失败");
                return "0";
            }
            catch (Exception e)
            {
                // Logs the exception; the method then returns "0".
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n"+e.StackTrace + "\r\n" + e.ToString());
            }

            return "0";
        }

        /// <summary>
        /// Writes the same XML layout for a single source file with no encryption. Cryptograph
        /// holds plain Base64 and DigitalEnvelope is empty, and there is no OrgHash or signature
        /// and envelope hash nodes. On any exception the streams are disposed, the opened files are
        /// deleted, and "0" is returned.
        /// </summary>
        public override string CreateLastTBFileNoEnCryt(string strOrgFilePath,
            string strTBFilePath,
            string strCertPath, short nDigest, string TBFileGuid, string FileGLGuid,
            string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string FileType, string strSoftVersion)
        {
            string strTmpfile = strTBFilePath + ".tmp";
            FileStream hFile = null;
            FileStream hFileTmp = null;
            FileStream hPlainFile = null;
            try
            {
                string astrMsg;
                astrMsg = string.Format("准备打开要创建的投标文件");
                ShowLog(astrMsg);
                hFile = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);
                // The .tmp copy gets the same Base64 bytes as Cryptograph so Ehash can be computed
                // from it.
                hFileTmp = File.Open(strTmpfile, FileMode.Create, FileAccess.Write);

                //写入头部
                ShowLog("准备写入头部");
                WriteFileStr(hFile, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(hFile, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                WriteXMLNode(hFile, "UseZBFileGuid", TBFileGuid);
                WriteXMLNode(hFile, "FileGLGuid", FileGLGuid);
                WriteXMLNode(hFile, "UserIdentifier", GetCertSN());

                astrMsg = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(astrMsg);
                WriteFileStr(hFile, "<Cryptograph>");

                //加密文件
                int iPlainTextLen = 777;
                // The same 768-byte read size applies. Being a multiple of 3, each full chunk
                // encodes to 1024 characters without padding, so the chunks form one continuous
                // Base64 stream.
                byte[] pData = new byte[iPlainTextLen];
                byte[] pDataBase66 = new byte[1200];

                int iNameSize = 0;
                int iTotalRead = 0;
                //准备加密文件
                long lOrgFileSize = new FileInfo(strOrgFilePath).Length;
                hPlainFile = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                do
                {
                    // An empty source ends the loop at the first read, leaving Cryptograph empty.
                    iNameSize = hPlainFile.Read(pData, 0, (iPlainTextLen - 9));
                    if (iNameSize == 0)
                    {
                        break;
                    }

                    iTotalRead += iNameSize;
                    iNameSize = ComFunction.Base64Enc(pData, pDataBase66, iNameSize);
                    hFile.Write(pDataBase66, 0, iNameSize);
                    hFileTmp.Write(pDataBase66, 0, iNameSize);
                }
                while (iTotalRead < lOrgFileSize);

                hPlainFile.Close();
                hFileTmp.Close();
                WriteFileStr(hFile, "</Cryptograph>\r\n");


                astrMsg = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");

                ShowLog(astrMsg);
                // A single signature is written as one complete node, rather than as text between
                // separately written tags.
                string strTBFileDigitalSignal = SignFile(strOrgFilePath, nDigest);
                WriteXMLNode(hFile, "TBFileDigitalSignal", strTBFileDigitalSignal);

                string strHash;
                // The strCertPath certificate comes from ComFunction.GetCertContent here, not from
                // the manual PEM stripping used above.
                strHash = ComFunction.GetCertContent(strCertPath);
                WriteXMLNode(hFile, "ZBREncryptPublicKey", strHash);

                string strTBREncryptPublicKey = GetCertEncrypt();
                WriteXMLNode(hFile, "TBREncryptPublicKey", strTBREncryptPublicKey);

                string strTBRSignPublicKey = GetCertConext();
                WriteXMLNode(hFile, "TBRPublicKey", strTBRSignPublicKey);

                WriteXMLNode(hFile, "DigitalEnvelope", "");
                WriteXMLNode(hFile, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(hFile, "BiaoDuanName", strBiaoDuanName);
                
                var _unitName = GetCertUnitName();
                WriteXMLNode(hFile, "UnitName", _unitName);
                string strTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(hFile, "CreateData", strTime);
                astrMsg = GetCurrentMachineKey();
                // The node calls GetCurrentMachineKey a second time; MachineKeyHash uses the value
                // from the first call, stored in astrMsg.
                WriteXMLNode(hFile, "MachineKey", GetCurrentMachineKey());
         
                astrMsg = strTime + astrMsg;
                astrMsg = ComFunction.HashString(astrMsg);

                WriteXMLNode(hFile, "MachineKeyHash", astrMsg);
                WriteXMLNode(hFile, "Version", strVersion);
                astrMsg = strTime + strVersion;
                astrMsg = ComFunction.HashString(astrMsg);
                WriteXMLNode(hFile, "VersionHash", astrMsg);
                // Ehash covers the Base64 copy; the .tmp file is deleted right after hashing.
                string strEhash = ComFunction.HashFile(strTmpfile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(strTmpfile);
                WriteXMLNode(hFile, "Ehash", strEhash);
                WriteXMLNode(hFile, "SoftName", "belrevio");
                string checkCode;
                // CheckNo is built in the same order as in the encrypting method, using the single
                // signature in place of the joined list.
                string strfull = strEhash + "_" + strTBFileDigitalSignal + "_" + strBiaoDuanNo + "_" + strBiaoDuanName +
                                 "_" + _unitName + "_" + "CHECK_KEY_PLACEHOLDER";
                checkCode = this.EncryptStr("CHECK_KEY_PLACEHOLDER", strfull);
                WriteXMLNode(hFile, "CheckNo", checkCode);
                WriteXMLNode(hFile, "FileType", FileType);
                WriteXMLNode(hFile, "SoftVersion", strSoftVersion);
                astrMsg = strTime + FileType + strSoftVersion;
                astrMsg = ComFunction.HashString(astrMsg);
                WriteXMLNode(hFile, "SoftVersionHash", astrMsg);
                WriteFileStr(hFile, "</TBFile>");
                hFile.Flush();
                hFile.Close();

                ShowLog("加密后投标文件已生成");

                return "1";
            }
            catch (Exception e)
            {
                // Streams are disposed before deletion so the files are no longer held open. A
                // file is deleted only if its stream was opened, so a failure to open the output
                // deletes nothing.
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + e.StackTrace + e.ToString());
                hPlainFile?.Dispose();
                hFileTmp?.Dispose();
                hFile?.Dispose();
                if (hFileTmp != null)
                {
                    File.Delete(strTmpfile);
                }
                if (hFile != null)
                {
                    File.Delete(strTBFilePath);
                }
            }

            return "0";
        }
    }
}
