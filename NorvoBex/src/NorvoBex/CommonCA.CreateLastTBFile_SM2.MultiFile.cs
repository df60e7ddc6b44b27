/*
 * Builds an encrypted bid file from one or more source files, writes it as hand-built XML, then
 * decrypts and verifies it before reporting success. Each source file gets its own random session
 * key. That key is wrapped for the envelope according to intCryptType, using the certificate at
 * strCertPath, the bidder's encryption certificate, both, or neither. The raw key also drives 3DES
 * encryption of that file's contents. Ciphertext, signatures, wrapped keys, certificates and
 * several hashes are written as elements in a fixed order, with multi-file values joined by
 * SpiltStr. Validation failures return codes starting with "TC80", other failures and exceptions
 * return "0", and "1" is returned only after every file passes the self-check.
 */
using System;
using System.IO;
using System.Management;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;

namespace NorvoBex
{
    abstract partial class CommonCA : CaContracts.TbFileBuilder
    {
        // 生成招投标加密文件
        public override string CreateLastTBFile_SM2(string strOrgFilePath, int OrgFileCountstring,
            string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid,
            string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion , string strFileType )
        {

            // Every exception raised in the body falls through to the catch below and becomes the
            // generic "0" result rather than a specific TC code.
            try
            {
                #region 变量定义

                string Msg;
                string EnCertContent = "";
                string CertContent = "";
                string strCertSN = "";

                #endregion

                ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");
                #region 判断文件是否有效

                ShowLog("准备判断文件是否有效");
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strTBFilePath))
                {
                    // Both paths are mandatory: the source list is split into file paths below,
                    // and the output path is also the base name for the .tmp and .DEC side files.
                    return "TC8000";
                }
                ShowLog("准备判断nDigest是否有效");
                // Only 0 and 1 are accepted; the value is passed unchanged to SignFile and
                // FileVerify, so signing and self-verification use the same digest choice.
                if (nDigest < 0 || nDigest > 1)
                {
                    return "TC8001";
                }
                if (!File.Exists(strCertPath))
                {
                    ShowLog("招标人加密证书路径不存在，加密失败！");
                    return "TC8002";
                }
                // Strips the PEM header, footer and line breaks, leaving only the base64 body.
                // That body is what is written later as ZBREncryptPublicKey.
                string ZBERCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "")
                            .Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");

                // The certificate check runs only for modes other than 0 and 1, which covers -1, 2
                // and 3, the modes that encrypt with the certificate at strCertPath.
                if (intCryptType != 0 && intCryptType != 1 && !IsCheckZBCert(ZBERCert))
                {
                    return "TC8003";
                }
                
                // 读取文件
                string[] OrgFilePaths = new string[OrgFileCountstring];
                // Splits the joined path list on SpiltStr, one piece per expected file. For
                // example, "a.doc" + SpiltStr + "b.doc" with a count of 2 gives ["a.doc",
                // "b.doc"]. A separator at index 0 is not treated as a split, because the test is
                // "> 0". When there are fewer separators than the count, every remaining entry
                // receives the whole remaining string.
                string oFilepaths = strOrgFilePath;

                // 得到实际的文件
                for (int i = 0; i < OrgFileCountstring; i++)
                {
                    int FirstLItstr = oFilepaths.IndexOf(SpiltStr);
                    if (FirstLItstr > 0)
                    {
                        string TmpStr = oFilepaths.Substring(0, FirstLItstr);
                        OrgFilePaths[i] = TmpStr;
                        oFilepaths = oFilepaths.Substring(FirstLItstr + SpiltStr.Length);
                    }
                    else
                    { OrgFilePaths[i] = oFilepaths; }
                }
                ShowLog("文档路径:\r\n 第一个:" + (OrgFilePaths.Length > 0 ? OrgFilePaths[0] : "")
                    + "\r\n 第二个:" + (OrgFilePaths.Length > 1 ? OrgFilePaths[1] : ""));
                 

                #endregion

                // OrgSKString keeps each plaintext session key for deriving the file keys, for
                // OrgHash and for the self-decrypt. EnOrgSKString keeps the wrapped form that goes
                // into DigitalEnvelope; index i of both belongs to source file i.
                string[] OrgSKString = new string[OrgFileCountstring];//生成的原始SK
                string[] EnOrgSKString = new string[OrgFileCountstring];//加密后的数据
                string DecSK = "";

                #region 生成原始SK并加密

                ShowLog("准备生成原始SK");
                // CertContent.txt is deleted before each key is wrapped. Any copy found during the
                // check near the end therefore cannot be left over from before this run. If the
                // delete throws, the build stops with TC8005.
                string SaveContentFile = Application.StartupPath + "\\NorvoBex\\CertContent.txt";
                for (int i = 0; i < OrgFileCountstring; ++i)
                {
                    // A GUID with its dashes removed gives a 32-character hex string, and each
                    // file gets a fresh one.
                    DecSK = System.Guid.NewGuid().ToString().Replace("-", "");
                    UpdateProgressBar("准备SK....", 5);

                    ShowLog("准备生成加密后SK");
                    string EnSK = "";
                    intCryptType = (short)intCryptType;

                    #region 单重加密

                    try
                    {
                        if (File.Exists(SaveContentFile))
                        {
                            File.Delete(SaveContentFile);
                        }
                    }
                    catch (Exception)
                    {
                        ShowLog("删除CertContent.txt失败,生成投标文件失败");
                        return "TC8005";
                    }

                    // 得到用于加密的证书
                    EnCertContent = GetCertEncrypt();
                    // Three certificates are in play. EnCertContent is the bidder's encryption
                    // certificate, and EnOutCertContent is the form of it passed to GetEncryptSK.
                    // CertContent is the signing certificate that is later written as TBRPublicKey
                    // and used for self-verification.
                    string EnOutCertContent = GeneralEncryTBRCer(EnCertContent);
                    CertContent = GetCertConext();

                    ShowLog("本次使用签名证书为:" + CertContent);
                    string GainCertSN = GetCertContent(CertContent, AlvorioCAType.X509Struct.SERIALNUMBER);
                    strCertSN = GetCertSN();
                    // When the check is enabled, the serial number parsed from the signing
                    // certificate must match the one reported by GetCertSN. Spaces and case are
                    // ignored in the comparison. strCertSN is later written as UserIdentifier.
                    if (IsNeedCheckGetCertSN() && GainCertSN.Replace(" ", "").ToUpper() != strCertSN.Replace(" ", "").ToUpper())
                    {
                        ShowLog("签名证书中还原出的签名证书序列号为：" + GainCertSN
                                                       + "\r\n通过CA接口获取到的签名证书序列号为：" + strCertSN);
                        return "TC8006";
                    }
                    // Except in mode -1, the encryption certificate and the signing certificate
                    // must have identical SUBJECT values. This ties the encryption key to the same
                    // unit that signs.
                    if (intCryptType != -1)
                    {
                        string strCertPublic = GetCertContent(EnCertContent, AlvorioCAType.X509Struct.SUBJECT);
                        string strSignDW = GetCertContent(CertContent, AlvorioCAType.X509Struct.SUBJECT);

                        if (string.IsNullOrEmpty(strCertPublic))
                        {
                            ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return "TC8007";
                        }
                        if (string.IsNullOrEmpty(strSignDW))
                        {
                            ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
                            return "TC8008";
                        }

                        if (strCertPublic != strSignDW)
                        {
                            ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + strCertPublic
                                                            + "\r\n签名证书中还原出的单位名称为：" + strSignDW);
                            return "TC8009";
                        }
                    }
                    #region 单重加密

                    // Mode -1 wraps the session key only with the certificate file at strCertPath.
                    // No round-trip check is possible here, because only the other key can be
                    // decrypted locally through GetDecryptSK.
                    if (intCryptType == -1)
                    {
                        ShowLog("采用招标人证书1重加密");
                        EnSK = GetEncryptSK(DecSK, strCertPath);
                        if (string.IsNullOrEmpty(EnSK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }
                    }
                    else if (intCryptType == 0)
                    {
                        // In mode 0 the key is not wrapped at all: EnSK stays empty, so
                        // DigitalEnvelope receives an empty entry for this file.
                        ShowLog("不使用证书加密");
                    }
                    else if (intCryptType == 1)
                    {
                        ShowLog("采用投标人锁1重加密");
                        ShowLog("本次加密使用投标人证书公钥为：" + EnCertContent);
                        if (string.IsNullOrEmpty(EnOutCertContent))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }
                        EnSK = GetEncryptSK(DecSK, EnOutCertContent);

                        ShowLog("准备进行对一次加密SK后的数据进行解密");

                        // Round-trip check: GetDecryptSK must return the original session key
                        // exactly, or the build stops before any output is written.
                        if (GetDecryptSK(EnSK) != DecSK)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }
                    }
                    #endregion
                    #region 双重
                    else if (intCryptType == 2)
                    {
                        ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
                        // Mode 2 layers the wrapping: the inner layer uses strCertPath and the
                        // outer layer uses the bidder's key. EnSKStr keeps the inner result, so
                        // the check below can confirm that GetDecryptSK strips exactly the outer
                        // layer.
                        string EnSKStr = EnSK = GetEncryptSK(DecSK, strCertPath);
                        ShowLog("本次加密使用投标人证书公钥为：" + EnCertContent);
                        if (string.IsNullOrEmpty(EnOutCertContent))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }
                        EnSK = GetEncryptSK(EnSK, EnOutCertContent);

                        if (string.IsNullOrEmpty(EnSK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }

                        if (GetDecryptSK(EnSK) != EnSKStr)
                        {
                            ShowLog("解密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }
                    }
                    else if (intCryptType == 3)
                    {
                        string EnSKreserver = "";
                        ShowLog("采用先投标人加密，然后招标人加密 的2重方式");

                        ShowLog("本次加密使用投标人证书公钥为：" + EnCertContent);
                        if (string.IsNullOrEmpty(EnOutCertContent))
                        {
                            ShowLog("生成用于加密证书公钥失败");
                            return "TC8011";
                        }
                        // Mode 3 reverses the order: the bidder's layer is inner and is verified
                        // by round trip before the strCertPath layer is added on top. The outer
                        // layer cannot be checked here.
                        EnSKreserver = EnSK = GetEncryptSK(DecSK, EnOutCertContent);

                        if (GetDecryptSK(EnSKreserver) != DecSK)
                        {
                            ShowLog("投标人加密后数据与源数据不一致，生成投标文件失败");
                            return "TC8012";
                        }

                        EnSK = GetEncryptSK(EnSK, strCertPath);
                        if (string.IsNullOrEmpty(EnSK))
                        {
                            ShowLog("招标人证书公钥加密失败");
                            return "TC8010";
                        }
                    }

                    #endregion
                    #endregion

                    // For files after the first, EnCertContent, CertContent and strCertSN are
                    // re-read, and the last values read are the ones written into the file.
                    EnOrgSKString[i] = EnSK;
                    OrgSKString[i] = DecSK;
                }

                UpdateProgressBar("原文数据加密中，请稍候....", 10);

                #endregion

                Msg = string.Format("准备打开要创建的投标文件");
                ShowLog(Msg);
                // Any existing output is removed first. A delete failure returns TC8013 before
                // anything is created.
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
                        ShowLog("生成投标文件失败" + ex.Message + "\r\n" + ex.StackTrace);
                        return "TC8013";
                    }
                }

                // From here on the output is written element by element as text. The order of the
                // WriteXMLNode and WriteFileStr calls below fixes the element order of the file.
                FileStream TBFileStream = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);
                ShowLog("准备写入头部");
                WriteFileStr(TBFileStream, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(TBFileStream, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");

                WriteXMLNode(TBFileStream, "UseZBFileGuid", TBFileGuid);
                WriteXMLNode(TBFileStream, "FileGLGuid", FileGLGuid);
                ShowLog("写入UserIdentifier");
                WriteXMLNode(TBFileStream, "UserIdentifier", strCertSN);

                Msg = string.Format("准备写入原始投标文件加密内容Cryptograph");
                ShowLog(Msg);
                WriteFileStr(TBFileStream, "<Cryptograph>");

                IntPtr hCryptProv = IntPtr.Zero;
                ShowLog("准备连接缺省的CSP");
                // Tries progressively weaker ways to open an RSA SChannel provider: default
                // keyset, new keyset, machine keyset, then a verify-only context. If all of these
                // fail, it falls back to a DH SChannel provider. The result of the last attempt is
                // not checked.
                if (!CryptAcquireContext(ref hCryptProv, null, null, PROV_RSA_SCHANNEL, 0))
                {
                    if (!CryptAcquireContext(ref hCryptProv, null, null, PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET))
                    {
                        if (!CryptAcquireContext(ref hCryptProv, null, null, PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET))
                        {
                            if (!CryptAcquireContext(ref hCryptProv, null, null, PROV_RSA_SCHANNEL, CRYPT_VERIFYCONTEXT))
                            {
                                CryptAcquireContext(ref hCryptProv, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT);
                            }
                        }
                    }
                }

                ShowLog("准备从散列表派生密钥");
                IntPtr CryptHash = IntPtr.Zero;
                IntPtr pkey = IntPtr.Zero;
                IntPtr[] pkeys = new IntPtr[OrgFileCountstring];

                for (int i = 0; i < OrgFileCountstring; ++i)
                {
                    // Each file key comes from a SHA-1 hash of that file's session key, fed to
                    // CryptDeriveKey as 3DES. The 32 hex characters are cast one by one to bytes,
                    // so the same key string always derives the same 3DES key for the decrypt
                    // step.
                    CryptCreateHash(hCryptProv, CALG_SHA1, 0, 0, ref CryptHash);
                    Byte[] Decdata = new Byte[DecSK.Length];
                    for (int j = 0; j < OrgSKString[i].Length; ++j)
                    {
                        Decdata[j] = (Byte)OrgSKString[i][j];
                    }
                    CryptHashData(CryptHash, Decdata, (uint)(Decdata.Length), 0);
                    bool keyDerived = CryptDeriveKey(hCryptProv, CALG_3DES, CryptHash, 0, ref pkey);
                    CryptDestroyHash(CryptHash);
                    // A failed key derivation releases the provider and closes the output, then
                    // returns "0", leaving a partially written file on disk.
                    if (!keyDerived)
                    {
                        if (hCryptProv != IntPtr.Zero)
                        {
                            CryptReleaseContext(hCryptProv, 0);
                        }
                        TBFileStream.Close();
                        return "0";
                    }
                    pkeys[i] = pkey;
                }

                // The .tmp file receives the same base64 ciphertext and separators as the
                // Cryptograph element. It exists only to be hashed into Ehash and is deleted
                // afterwards.
                string strTempOrgFilePath = strTBFilePath + ".tmp";
                FileStream OrgFilesFp = File.Open(strTempOrgFilePath, FileMode.Create, FileAccess.Write);

                // 文件加密流程
                for (int i = 0; i < OrgFileCountstring; ++i)
                {
                    // Files after the first are preceded by SpiltStr in both the output and the
                    // .tmp copy, so the ciphertexts stay separable.
                    if (i > 0)
                    {
                        byte[] ASpiltstr = Encoding.UTF8.GetBytes(SpiltStr);
                        OrgFilesFp.Write(ASpiltstr, 0, ASpiltstr.Length);
                        WriteFileStr(TBFileStream, SpiltStr);
                    }

                    // Reads take 768 bytes, which is 96 3DES blocks. The buffer size of 777 leaves
                    // room for the final call's padding: a full final chunk grows by one 8-byte
                    // block to 776. 768 is also divisible by 3, so each non-final chunk
                    // base64-encodes to 1024 characters with no '=' padding. The concatenated
                    // chunks therefore remain one continuous base64 stream, and 1200 bytes covers
                    // the largest encoded chunk.
                    int bufLen = 777;
                    byte[] Buffer = new byte[bufLen];
                    byte[] Bufferb64 = new byte[1200];
                    int len = 0, total = 0;
                    long FileTS = new FileInfo(OrgFilePaths[i]).Length;
                    UpdateProgressBar("正在生成加密信息，请稍候....", 20);
                    FileStream FileIn = File.Open(OrgFilePaths[i], FileMode.Open, FileAccess.Read, FileShare.Read);
                    //逐段加密至文件尾

                    int inter = 0;
                    // The final flag is passed only when the running total reaches the file's
                    // length, so padding is applied once, to the last chunk. An empty file breaks
                    // out before any CryptEncrypt call.
                    do
                    {
                        len = FileIn.Read(Buffer, 0, 768);
                        if (0 == len)
                            break;
                        total += len;
                        if (total < FileTS)
                        {
                            CryptEncrypt(pkeys[i], System.IntPtr.Zero, false, 0, Buffer, ref len, bufLen);
                        }
                        else
                        {
                            CryptEncrypt(pkeys[i], System.IntPtr.Zero, true, 0, Buffer, ref len, bufLen);
                        }
                        len = ComFunction.Base64Enc(Buffer, Bufferb64, len);
                        TBFileStream.Write(Bufferb64, 0, len);
                        OrgFilesFp.Write(Bufferb64, 0, len);

                        // Maps progress within the current file onto the 20–90 range. For example,
                        // half of a file gives 0.5 × 70 + 20 = 55. The bar is only refreshed on
                        // every 50th chunk, and it restarts from 20 for each file.
                        decimal conEncpercent = ((decimal)total * 70.0m) / (decimal)FileTS + 20;
                        if (inter % 50 == 0)
                        {
                            UpdateProgressBar("正在生成加密信息，请稍候.... " + conEncpercent.ToString().Split('.')[0] + "%", conEncpercent);
                        }
                        inter++;

                    } while (total < FileTS);

                    FileIn.Close();
                }

                // The temporary file must be closed before HashFile reads it below.
                OrgFilesFp.Close();
                if (pkey != IntPtr.Zero)
                {
                    CryptDestroyKey(pkey);
                }
                if (hCryptProv != IntPtr.Zero)
                {
                    CryptReleaseContext(hCryptProv, 0);
                }

                WriteFileStr(TBFileStream, "</Cryptograph>\r\n");

                UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);

                Msg = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal");
                ShowLog(Msg);

                UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);


                // 文件签名流程
                WriteFileStr(TBFileStream, "<TBFileDigitalSignal>");
                // SignFile signs each original plaintext file, not the ciphertext. The joined
                // signature string is hashed into ETBFileDigitalSignalHash, reused inside CheckNo,
                // and each individual signature is used again during self-verification.
                string[] Signatures = new string[OrgFileCountstring];
                string strSignatures = "";
                for (int i = 0; i < OrgFileCountstring; ++i)
                {
                    if (i > 0)
                    {
                        strSignatures += SpiltStr;
                        WriteFileStr(TBFileStream, SpiltStr);
                    }
                    Signatures[i] = SignFile(OrgFilePaths[i].ToString(), nDigest);
                    ShowLog(OrgFilePaths[i].ToString());
                    strSignatures += Signatures[i];
                    WriteFileStr(TBFileStream, Signatures[i]);
                }
                WriteFileStr(TBFileStream, "</TBFileDigitalSignal>\r\n");

                string ETBFileDigitalSignalHash = ComFunction.HashString(strSignatures);
                WriteXMLNode(TBFileStream, "ETBFileDigitalSignalHash", ETBFileDigitalSignalHash);

                // Both encryption certificates are stored alongside the signing certificate, so a
                // reader has the keys that wrapped and signed the session keys.
                WriteXMLNode(TBFileStream, "ZBREncryptPublicKey", ZBERCert);
                WriteXMLNode(TBFileStream, "TBREncryptPublicKey", EnCertContent);
                WriteXMLNode(TBFileStream, "TBRPublicKey", CertContent);

                // 写入数字加密信封
                WriteFileStr(TBFileStream, "<DigitalEnvelope>");
                // DigitalEnvelope holds the wrapped session keys in file order, joined by
                // SpiltStr. Its hash is written right after it as EDigitalEnvelopeHash.
                string DigitalEnvelope = "";
                for (int i = 0; i < OrgFileCountstring; ++i)
                {
                    if (i > 0)
                    {
                        DigitalEnvelope += SpiltStr;
                        WriteFileStr(TBFileStream, SpiltStr);
                    }
                    DigitalEnvelope += EnOrgSKString[i];
                    WriteFileStr(TBFileStream, EnOrgSKString[i]);
                }
                WriteFileStr(TBFileStream, "</DigitalEnvelope>\r\n");

                string EDigitalEnvelopeHash = ComFunction.HashString(DigitalEnvelope);
                WriteXMLNode(TBFileStream, "EDigitalEnvelopeHash", EDigitalEnvelopeHash);

                WriteXMLNode(TBFileStream, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(TBFileStream, "BiaoDuanName", strBiaoDuanName);

                string strUnitName = GetCertUnitName();
                WriteXMLNode(TBFileStream, "UnitName", strUnitName);
                // CreateData is formatted as yyyy-MM-ddTHH:mm:ss local time. The same string is
                // prefixed to the machine key, version and file type/software version before each
                // is hashed, binding those hashes to the creation time.
                DateTime dtNow = System.DateTime.Now;
                string strNowDate = dtNow.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(TBFileStream, "CreateData", strNowDate);

                string MachineKey = GetCurrentMachineKey();
                WriteXMLNode(TBFileStream, "MachineKey", MachineKey);
                MachineKey = strNowDate + MachineKey;
                MachineKey = ComFunction.HashString(MachineKey);
                WriteXMLNode(TBFileStream, "MachineKeyHash", MachineKey);

                WriteXMLNode(TBFileStream, "Version", strVersion);
                strVersion = strNowDate + strVersion;
                strVersion = ComFunction.HashString(strVersion);
                WriteXMLNode(TBFileStream, "VersionHash", strVersion);

                string OSKHash = "";
                string realHash = "";
                // OrgHash pairs per-file session-key hashes with SHA-1 hashes of the plaintext.
                // Each side is joined by SpiltStr, and the two sides are separated by "★★★". For
                // two files this gives: skHash0 + SpiltStr + skHash1 + "★★★" + fileHash0 +
                // SpiltStr + fileHash1.
                for (int i = 0; i < OrgFileCountstring; ++i)
                {
                    ShowLog("准备生成不加密投标文件hash");
                    byte[] datacontent = File.ReadAllBytes(OrgFilePaths[i]);
                    realHash += ComFunction.HashString(datacontent, AlvorioCAType.EpCreateTBFileHashMode.SHA1);

                    ShowLog("准备生成SKhash");
                    OSKHash += ComFunction.HashStringNew(OrgSKString[i]);

                    if (i + 1 < OrgFileCountstring)
                    {
                        realHash += SpiltStr;
                        OSKHash += SpiltStr;
                    }
                }

                string strOrgHash = OSKHash + "★★★" + realHash;

                WriteXMLNode(TBFileStream, "OrgHash", strOrgHash);

                UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);



                // Ehash covers the base64 ciphertext plus separators exactly as written into
                // Cryptograph.
                string Ehash = ComFunction.HashFile(strTempOrgFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                if (File.Exists(strTempOrgFilePath))
                {
                    File.Delete(strTempOrgFilePath);
                }
                WriteXMLNode(TBFileStream, "Ehash", Ehash);


                WriteXMLNode(TBFileStream, "SoftName", "belrevio");

                // CheckNo is EncryptStr over a string that joins the ciphertext hash, the
                // signatures, the section number and name, and the unit name with underscores.
                // Changing any of those inputs or their order changes CheckNo.
                string strHash = (Ehash + "_" + strSignatures + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + strUnitName + "_CHECKNO_KEY_PLACEHOLDER");
                string strCheckNo = EncryptStr("CHECKNO_KEY_PLACEHOLDER", strHash);

                WriteXMLNode(TBFileStream, "CheckNo", strCheckNo);
                WriteXMLNode(TBFileStream, "FileType", strFileType);
                WriteXMLNode(TBFileStream, "SoftVersion", strSoftVersion);
                strVersion = strNowDate + strFileType + strSoftVersion;
                strVersion = ComFunction.HashString(strVersion);
                WriteXMLNode(TBFileStream, "SoftVersionHash", strVersion);

                // 写入结尾
                WriteFileStr(TBFileStream, "</TBFile>");
                // The output must be flushed and closed before DecryptFileEx reopens it for the
                // self-check.
                TBFileStream.Flush();
                TBFileStream.Close();

                ShowLog("加密后投标文件已生成, 准备验证");

                UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);

                Msg = string.Format("准备验证证书内容是否一致！");
                ShowLog(Msg);
                // Only for the two-layer modes: if CertContent.txt exists now, its text must equal
                // the bidder encryption certificate. If the file is absent, the check is skipped.
                if (intCryptType == 2 || intCryptType == 3)
                {
                    try
                    {
                        ShowLog("文件路径：" + SaveContentFile);
                        if (File.Exists(SaveContentFile))
                        {
                            ShowLog("需要验证，准备开始验证");
                            string CertContent1 = File.ReadAllText(SaveContentFile);
                            if (EnCertContent != CertContent1)
                            {
                                ShowLog("证书内容不一致，生成投标文件失败！");
                                ShowLog("CertContent：" + CertContent1);
                                ShowLog("EnCertContent：" + EnCertContent);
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

                UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);
                ShowLog("准备解密投标文件");
                string[] TempFileNames = new string[OrgFileCountstring];
                string DecFileNames = ""; string DecFileNamesSK = "";
                // Builds one .DEC path per file, the output path plus the index, for example
                // out.tb0.DEC and out.tb1.DEC. It also builds the matching plaintext session-key
                // list, both joined by SpiltStr, because DecryptFileEx takes the keys directly
                // instead of unwrapping the envelope.
                for (int i = 0; i < OrgFileCountstring; ++i)
                {
                    string filename = strTBFilePath + i.ToString() + ".DEC";
                    TempFileNames[i] = filename;
                    DecFileNames += filename;
                    DecFileNamesSK += OrgSKString[i];
                    if (i != OrgFileCountstring - 1)
                    {
                        DecFileNames += SpiltStr;
                        DecFileNamesSK += SpiltStr;
                    }
                }
                ShowLog("数据strTBFilePath" + strTBFilePath + "\r\n DecFileNames" + DecFileNames + "\r\n \r\n OrgFileCountstring" + OrgFileCountstring.ToString());
                if (DecryptFileEx(strTBFilePath, DecFileNames, DecFileNamesSK, OrgFileCountstring, null))
                {
                    ShowLog("准备对解密后的投标文件验签");
                    string verifyresult = "";
                    bool allVerified = true;
                    for (int i = 0; i < OrgFileCountstring; i++)
                    {
                        // Each decrypted file is checked against the signing certificate and the
                        // signature produced for it earlier. A .DEC file is deleted only when it
                        // verifies, so any that fail stay on disk.
                        verifyresult = FileVerify(TempFileNames[i], CertContent, Signatures[i].ToString(), nDigest, null, 0, 1);
                        if (verifyresult == "1")
                        {
                            File.Delete(TempFileNames[i]);
                        }
                        else
                        {
                            allVerified = false;
                        }
                    }
                    if (allVerified && verifyresult == "1")
                    {
                        string retRandom = "验证码;";
                        for (int i = 0; i < OrgFileCountstring; ++i)
                        {
                            if (i != 0)
                            {
                                retRandom += SpiltStr;
                            }
                            for (int j = 0; j < DecSK.Length; j++)
                            {
                                retRandom += (~DecSK[j]).ToString();
                            }
                        }

                        Msg = string.Format("*****验证成功,生成投标文件成功*****------%d");
                        ShowLog(Msg);
                        return "1";
                    }
                }
                // Reached when decryption or any verification fails. The encrypted output is left
                // in place, but the method returns "0".
                ShowLog("生成投标文件失败");
            }
            catch (Exception ex)
            {
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + ex.StackTrace + "\r\n" + ex.ToString());
            }
            return "0";
        }

    }
}
