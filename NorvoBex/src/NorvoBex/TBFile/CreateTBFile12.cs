/*
 * Turns one or more original documents into encrypted TBFile XML outputs and then checks each
 * output by decrypting it again. The method first reads settings from dicParam and checks the ZBR,
 * TBR and ZBB certificates that the chosen SK mode needs, then asks cABase for signatures over
 * each original's hash. For every output file it makes a random session key (Sk) per original and
 * wraps it under certificates or a PIN. It encrypts each original into the Cryptograph node while
 * a running hash collects the ciphertext, then writes the signature, key, envelope, hash and
 * version nodes. State is shared through fileHelper, which writes to the current FileStream fs and
 * carries the envelope transform. After Flush and Close, cABase.DecryptFile reads the output back,
 * and a hash mismatch fails the run.
 */
using NorvoBex.Bizlogic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using SM4Managed = Sm4Crypto.AesCipher;
using SM4MangedTransform = FlushableCrypto.EncryptionTransform;
using SM3 = Sm3Factory.HashProvider;
using PBKDF2 = KeyDerivation.Pbkdf2KeyDeriver;

namespace NorvoBex.TBFile
{
    /// <summary>
    /// 生成标书主逻辑组件
    /// </summary>
    class CreateTBFile12 : ICreateTBFile
    {
        /// <summary>
        /// 生成标书主程序
        /// </summary>
        /// <returns></returns>
        public RtnMsg Create(CABase cABase, Dictionary<string, string> dicParam)
        {
            // Runs before the try block, so it only logs. Required keys read inside the try
            // without a ContainsKey test (OrgFilePath, TBFilePath, CryptType, EncryMode,
            // TBFileGuid, FileGLGuid, BiaoDuanNo, BiaoDuanName, Version, SoftVersion, FileType)
            // throw KeyNotFoundException when missing, and the catch turns that into
            // ASSEMBLYER_UNKNOWN_EXCEPTION.
            ComFunction.LogParam(cABase, dicParam);

            // rm is overwritten by each check below. Early exits return it directly, and after the
            // catch block it is the value returned at the end of the method.
            RtnMsg rm;

            //投标人证书公钥
            string TBRPubkey = "";

            //投标人证书公钥列表
            Dictionary<string,CertObject> dicTBRPubkey = new Dictionary<string, CertObject>();

            //投标人签名证书公钥
            string TBRSigncert = "";

            //投标人UserIdentifier
            string sUserIdentifier = "";

            //投标人证书公钥存储路径
            string certPatch = "";

            //招标人公钥
            string ZBRPubkey = "";

            //文件辅助类
            FileHelper fileHelper = new FileHelper();

            //CA基类型的实例
            CABase CAInstance = cABase, CAInstanceZBB = cABase;

            //文件Hash
            string EHashValue = "";

            //文件版本
            System.Version _sXmlVersion = new System.Version("3.0");

            //对象上下文
            TBFileCAContext Context = null;
            // Declared outside the try so that the finally block can dispose the stream that is
            // open when an exception or an early return leaves the write loop. Streams that finish
            // normally are closed inside the loop.
            FileStream fs = null;

            // Every failure inside this block either returns an RtnMsg straight away or throws. A
            // throw is logged and mapped to a generic error code in the catch.
            try
            {
                // Progress and log calls here only report status. They do not change any value
                // used later.
                ComFunction.ShowLog("开始生成逻辑....");
                //**************************************
                //公共输入组件参数

                CABase.UpdateProgressBar("准备生成，参数环境验证中....", 5);

                //原始投标文件路径
                string OrgFilePath = dicParam["OrgFilePath"];

                //生成TBF引能文件路径
                string TBFilePath = dicParam["TBFilePath"];
                
                //  需要唱标的文件路径
                string LogoFilePath = "";
                // LogoFilePath is optional and stays empty when absent. It is handed to
                // AssemblingFileInfo as is, and the orgs that come back decide whether logo
                // content exists.
                if (dicParam.ContainsKey("LogoFilePath"))
                {
                    LogoFilePath = dicParam["LogoFilePath"];
                }

                //  是否强制读取投标人证书信息
                string sisNeedTBRCertInfo = "0";
                // The value is only ever compared with the literal "1". Any other value, or a
                // missing key, means TBR certificate data is fetched only when
                // IsNeedTBRCert(cryptType) asks for it.
                if (dicParam.ContainsKey("isNeedTBRCertInfo"))
                {
                    sisNeedTBRCertInfo = dicParam["isNeedTBRCertInfo"];
                }

                //招标人证书路径
                string sZBRCertPath = "";
                // CertPath matters only when IsNeedZBRCert(cryptType) is true. Otherwise it stays
                // empty, and ZBRPubkey is written as an empty node.
                if (dicParam.ContainsKey("CertPath")) 
                {
                    sZBRCertPath =dicParam["CertPath"];
                }

                // 加密模式
                AlvorioCAType.EpCreateTBFileSKCryptType cryptType = (AlvorioCAType.EpCreateTBFileSKCryptType)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileSKCryptType), dicParam["CryptType"], true);

                // Hash模式(默认SHA1)
                AlvorioCAType.EpCreateTBFileHashMode hashMode = AlvorioCAType.EpCreateTBFileHashMode.SHA1;
                // Enum.Parse ignores case here. A missing or empty Digest keeps SHA1, and an
                // unknown name throws ArgumentException, which the catch reports. The chosen mode
                // is used for every later HashFile and HashString call.
                if (dicParam.ContainsKey("Digest") && !string.IsNullOrEmpty(dicParam["Digest"]))
                {
                    hashMode = (AlvorioCAType.EpCreateTBFileHashMode)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileHashMode), dicParam["Digest"], true);
                }

                //文件加密算法
                AlvorioCAType.EpCreateTBFileAlgorithm encryMode = (AlvorioCAType.EpCreateTBFileAlgorithm)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileAlgorithm), dicParam["EncryMode"], true);

                //项目环节UUID
                string TBFileGuid = dicParam["TBFileGuid"];

                // 项目信息业务关联GUID
                string FileGLGuid = dicParam["FileGLGuid"];

                //标段唯一标示编码
                string BiaoDuanNo = dicParam["BiaoDuanNo"];

                //标段名称
                string BiaoDuanName = dicParam["BiaoDuanName"];

                //TBF格式版本
                string Version = dicParam["Version"];

                //签章格式版本
                string SoftVersion = dicParam["SoftVersion"];

                //文件类型
                string FileType = dicParam["FileType"];

                //  特殊模式-SK(密钥)长度（默认128）
                int skLength = 128;
                // SkLength sets how many characters the generated session key string has. A
                // non-numeric value makes Convert.ToInt32 throw FormatException.
                if (dicParam.ContainsKey("SkLength") && !string.IsNullOrEmpty(dicParam["SkLength"]))
                {
                    ComFunction.ShowLog("警告：SkLength为特殊模式;");
                    // For example, "100" makes the key loop below build four 32-character GUID
                    // strings (128 characters) and then cut them to 100.
                    skLength = Convert.ToInt32(dicParam["SkLength"]);
                }
                
                //  特殊模式-SoftName(生成TBFile签名格式的名称)
                string sSoftName = "示例";
                // The value is written unchanged into the SoftName node near the end of every
                // output file.
                if (dicParam.ContainsKey("SoftName") && !string.IsNullOrEmpty(dicParam["SoftName"]))
                {
                    ComFunction.ShowLog("警告：SoftName为特殊模式;");
                    sSoftName = dicParam["SoftName"];
                }

                //pin码
                string sTBPin = "";
                // TBAndPin stores a PIN-wrapped copy of the key, so a missing or empty TBPin is
                // rejected here, before any output file is opened.
                if (cryptType == AlvorioCAType.EpCreateTBFileSKCryptType.TBAndPin)
                {
                    if (!dicParam.ContainsKey("TBPin") || string.IsNullOrEmpty(dicParam["TBPin"]))
                    {
                        return RtnMsg.Error(EpCAErrorCode.PARAMER_CRYPT_TYPE_7WITHOUTPIN, "TBPin参数与加密模式不匹配.");
                    }
                    sTBPin = dicParam["TBPin"];
                }

                // Chooses the CA instance for ZBR wrapping. When a ZBR certificate is needed, "-1"
                // and an empty value both abort the run, and any other value must parse as an
                // integer.
                string sZBRCertCAType = "";
                if (dicParam.ContainsKey("ZBRCertCAType") && !string.IsNullOrEmpty(dicParam["ZBRCertCAType"]))
                {
                    ComFunction.ShowLog("警告：ZBRCertCAType为特殊模式;");
                    sZBRCertCAType = dicParam["ZBRCertCAType"];
                }

                // Parsed with Int32.Parse only when ZBBCertPaths is non-empty. If paths are given
                // without a type, Int32.Parse("") throws FormatException and the catch reports it.
                string sZBBCertType = "";
                //  招标办证书类型
                if (dicParam.ContainsKey("ZBBCertCAType") && !string.IsNullOrEmpty(dicParam["ZBBCertCAType"]))
                {
                    ComFunction.ShowLog("警告：ZBBCertType为特殊模式;");
                    sZBBCertType = dicParam["ZBBCertCAType"];
                }

                // 招标办 证书路径列表
                List<string> lstZBBCertPath = new List<string>();
                if (dicParam.ContainsKey("ZBBCertPaths") && !string.IsNullOrEmpty(dicParam["ZBBCertPaths"]))
                {
                    ComFunction.ShowLog("警告：ZBBCertPaths为特殊模式;");
                    // C_SpiltStr is first replaced by '*' and the string is then split on '*', so
                    // either separator splits entries. For example, "a.cer*b.cer" gives two paths,
                    // and a trailing separator adds an empty entry that later fails File.Exists.
                    lstZBBCertPath.AddRange(dicParam["ZBBCertPaths"].Replace(ComFunction.C_SpiltStr, "*").Split('*'));
                }

                //文件投标人类型
                AlvorioCAType.EpCreateTBFileBidderType BidType = AlvorioCAType.EpCreateTBFileBidderType.SINGLE;
                // A separator inside BiaoDuanNo marks a MULTI bidder file. The bidder type is
                // written as the bt attribute and also picks the envelope key source: BiaoDuanNo
                // for SINGLE, TBFileGuid for MULTI.
                if (BiaoDuanNo.Contains(ComFunction.C_SpiltStr))
                {
                    BidType = AlvorioCAType.EpCreateTBFileBidderType.MULTI;
                }

                // bhn参数
                var eOwnCode = "";
                // The bhn value is copied as is into the bhn attribute of FileGLGuid and stays
                // empty when absent.
                if (dicParam.ContainsKey("bhn") && !string.IsNullOrEmpty(dicParam["bhn"]))
                {
                    eOwnCode = dicParam["bhn"];
                }

                //  信封典型化加密方式 入口
                ICryptoTransform cryptoTransform = null;
                // NONE leaves cryptoTransform null, so fileHelper gets no transform. An SM4 file
                // algorithm later throws in that case when it builds CheckNo.
                AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm enEnvelopeAlgorithm = AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.NONE;
                if (dicParam.ContainsKey("EnvelopeAlgorithm") && !string.IsNullOrEmpty(dicParam["EnvelopeAlgorithm"]))
                {
                    // Parsed without regard to case. Only TripDes and SM4 build a transform; any
                    // other parsed value leaves cryptoTransform null.
                    enEnvelopeAlgorithm = (AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm), dicParam["EnvelopeAlgorithm"], true);
                    ////3des 加密模式
                    if (enEnvelopeAlgorithm == AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.TripDes)
                    {
                        // The TripleDES envelope key is derived only from the chosen string, so
                        // the same BiaoDuanNo or TBFileGuid always gives the same key.
                        TripleDESCryptoServiceProvider tripleDes = new TripleDESCryptoServiceProvider();
                        string SHA1Value = ComFunction.HashString(BidType == AlvorioCAType.EpCreateTBFileBidderType.SINGLE ? BiaoDuanNo : TBFileGuid, Encoding.UTF8,
                            AlvorioCAType.EpCreateTBFileHashMode.MD5);
                        // Two MD5 passes are used: the first gives a hash string of the selector,
                        // and the second hashes that string's UTF-8 bytes into 16 raw bytes.
                        // TripleDES takes these 16 bytes as its key.
                        tripleDes.Key = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(SHA1Value), AlvorioCAType.EpCreateTBFileHashMode.MD5);
                        // ECB mode takes no IV, so the key alone decides the transform.
                        tripleDes.Mode = CipherMode.ECB;
                        cryptoTransform = tripleDes.CreateEncryptor();
                    }
                    ////SM4 加密模式
                    else if (enEnvelopeAlgorithm == AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.SM4)
                    {
                        // SM4 envelope: the selector is hashed to an SM3 string, and that string's
                        // UTF-8 bytes are hashed again to a 32-byte SM3 digest.
                        SM4Managed sm4 = new SM4Managed();
                        string SHA1Value = ComFunction.HashString(BidType == AlvorioCAType.EpCreateTBFileBidderType.SINGLE ? BiaoDuanNo : TBFileGuid, Encoding.UTF8,
                            AlvorioCAType.EpCreateTBFileHashMode.SM3);
                        var altkalb = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(SHA1Value), AlvorioCAType.EpCreateTBFileHashMode.SM3);
                        var key = new byte[16];
                        var vector = new byte[16];
                        // The first 16 digest bytes become the key and bytes 16 to 31 become the
                        // CBC IV. Array.Copy needs the digest to be at least 32 bytes long.
                        Array.Copy(altkalb, key, 16);
                        Array.Copy(altkalb, 16, vector, 0, 16);

                        sm4.Key = key;
                        sm4.IV = vector;
                        sm4.Mode = CipherMode.CBC;
                        cryptoTransform = sm4.CreateEncryptor();
                    }
                }

                // A single transform instance is shared by every output file written below. In SM4
                // mode it is also used again for CheckNo.
                fileHelper.Transform = cryptoTransform;
                // The envelope algorithm is stored as the decimal string of its enum value, so
                // NONE gives the integer string of NONE rather than an empty value.
                fileHelper.IsEncrypt = ((int) enEnvelopeAlgorithm).ToString();

                //  生成标书时的单位名称
                string strUnitName = "";
                if (dicParam.ContainsKey("UnitName") && !string.IsNullOrEmpty(dicParam["UnitName"]))
                {
                    // Kept for the comparison with the unit name read from the certificate, after
                    // most nodes have been written.
                    strUnitName = dicParam["UnitName"];
                }

                //**************************************
                //证书检查

                ComFunction.ShowLog("证书参数核验中...");

                //  2.1.0.0 文件批量化支持
                int index = 0;
                List<OutFileBean> outFiles = new List<OutFileBean>();

                // Fills outFiles with one OutFileBean per output path, each holding its orgs.
                // index comes back as an out value and is written as the ic attribute.
                rm = ComFunction.AssemblingFileInfo(outFiles, OrgFilePath, LogoFilePath, TBFilePath, out index);
                if (!rm.IsGood)
                {
                    // An assembly failure is returned unchanged, before any hashing or certificate
                    // work.
                    return rm;
                }

                //  有唱标文件时，xml版本为4.0
                if (!string.IsNullOrEmpty(outFiles[0].orgs[0].LogoFilePath))
                {
                    // Only the first org of the first output decides. Version 4.0 is written as
                    // xv, and it makes the self-check decrypt the logo part as well as the
                    // original.
                    _sXmlVersion = new System.Version("4.0");
                }

                // 原始投标文件  汇总获取Hash值
                foreach (var item in outFiles)
                {
                    foreach (var orgFile in item.orgs)
                    {
                        // These hashes are needed now because they are the keys of the signature
                        // requests sent through Context. Each one is computed again inside the
                        // write loop.
                        orgFile.OrgFileHash = ComFunction.HashFile(orgFile.FilePath, hashMode);
                    }
                }

                //检查招标人证书公钥
                ComFunction.ShowLog("招标人证书检查中...");

                // When no ZBR certificate is needed, CAInstance stays equal to cABase and
                // ZBRPubkey stays empty.
                if (AlvorioCAType.IsNeedZBRCert(cryptType))
                {
                    //---判断所有的文件是否存在
                    if (!File.Exists(sZBRCertPath))
                    {
                        rm = RtnMsg.Error(EpCAErrorCode.FILEER_ZBR_CERT_MISS, "招标人证书不存在." + sZBRCertPath);
                        return rm;
                    }

                    //判断证书公钥是否有效 LengthByte
                    X509Certificate2 x509CertificateZBR = ComFunction.GetCertFromFile(sZBRCertPath);
                    // GetCertFromFile returning null means the file exists but could not be read
                    // as an X.509 certificate.
                    if (x509CertificateZBR == null)
                    {
                        rm = RtnMsg.Error(EpCAErrorCode.CERTER_ZBR_EC_X509_NULL, "招标人证书不是有效的X509格式证书.");
                        return rm;
                    }
                    // The DER export is Base64 encoded. It is stored and later written as
                    // ZBREncryptPublicKey.
                    ZBRPubkey = Convert.ToBase64String(x509CertificateZBR.Export(X509ContentType.Cert));

                    // "-1" is rejected outright. The log still names the type of cABase, because
                    // CAInstance has not been replaced yet at this point.
                    if (sZBRCertCAType.Equals("-1"))
                    {
                        ComFunction.ShowLog(string.Format("警告：根据颁发者{0}判定招标人证书类型为{1}，暂时不支持！", x509CertificateZBR.Issuer,CAInstance.GetType().ToString()));
                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_CAINIT_EXCEPTION, "初始化招标人证书环境失败.");
                        return rm;
                    }
                    else if (!sZBRCertCAType.Equals(""))
                    {
                        // CAInstance now points to the instance for that CA type. CAInit(-1)
                        // returning 0 counts as failure, and every later ZBR wrap goes through
                        // this instance.
                        CAInstance = AlvoRioCA.GetCAInstance(Int32.Parse(sZBRCertCAType));
                        if (CAInstance.CAInit(-1) == 0)
                        {
                            rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_CAINIT_EXCEPTION, "初始化招标人证书环境失败.");
                            return rm;
                        }
                    }
                    else
                    {
                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_CAINIT_EXCEPTION, "ZBRCertCAType为空无法执行加密逻辑！");
                        return rm;
                    }
                    //  校验证书是否被UKServer授权
                    rm = ComFunction.IsQualificationEncryCert(CAInstance, x509CertificateZBR);
                    // A null result or an empty RtnContent means the check passed. Anything else
                    // is returned with a prefix added to its message.
                    if (rm != null && rm.RtnContent != "")
                    {
                        rm.RtnContent = "招标人证书检测异常：" + rm.RtnContent;
                        return rm;
                    }
                }

                //  2.1.0.0 检查投标人证书公钥
                ComFunction.ShowLog("投标人证书检查中...");
                // The same condition is checked again when signatures and the TBREncryptPublicKey
                // attribute are written, so both places must stay in step.
                if (AlvorioCAType.IsNeedTBRCert(cryptType) || sisNeedTBRCertInfo.Equals("1"))
                {
                    //获取投标人证书公钥

                    Context = TBFileCAContext.getInstance(dicParam);

                    //站位信息
                    Context.body.qrinfo.des = "生成投标文件";
                    //  循环
                    foreach (OutFileBean outFile in outFiles)

                    {
                        foreach (var org in outFile.orgs)
                        {
                            // Each original adds one SignBean whose org field is its hash, with an
                            // empty oid. ProcessTBFileRequest is expected to fill the signed field
                            // of each bean in Context.
                            Context.body.qrinfo.signatureobjects.Add(new SignBean {oid = "", org = org.OrgFileHash});
                        }
                    }

                    //  真正获取签章信息
                    RtnMsg rmQr = cABase.ProcessTBFileRequest(Context);
                    // A failed signing request is returned unchanged. Nothing has been written to
                    // disk yet.
                    if (!rmQr.IsGood)
                    {
                        return rmQr;
                    }
                    //  量化电子签名结果
                    foreach (OutFileBean outFile in outFiles)
                    {
                        foreach (var org in outFile.orgs)
                        {
                            foreach (var tempSignBean in Context.body.qrinfo.signatureobjects)
                            {
                                // Signatures are matched back by hash string. If two originals
                                // have the same hash, both end up with the signed value of the
                                // last matching bean, because each match overwrites the previous
                                // one.
                                if (tempSignBean.org == org.OrgFileHash)
                                {
                                    org.FileDigitalSignal = tempSignBean.signed;
                                }
                            }
                        }
                    }

                    //字符类型公钥
                    TBRPubkey = Context.body.qrinfo.certobject.decryptcert;
                    // The decrypt certificate text becomes TBRPubkey and the sign certificate text
                    // becomes TBRSigncert. Both are written into the output later.
                    TBRSigncert = Context.body.qrinfo.certobject.signcert;
                    ComFunction.ShowLog("投标人签名证书为:"+TBRSigncert);

                    //证书公钥目录
                    String currentPath = Application.StartupPath + @"\NorvoBex";
                    //证书公钥路径
                    certPatch = currentPath + @"\TBCert.txt";
                    // The folder sits beside the application. TBCert.txt is overwritten on every
                    // run, and its path (certPatch) is what GetEncryptSK uses for TBR wrapping.
                    if (!Directory .Exists(currentPath))
                    {
                        Directory .CreateDirectory(currentPath);
                    }
                    // The formatted text written here is the file that GetEncryptSK later reads
                    // for the main TBR certificate.
                    File.WriteAllText(certPatch, ComFunction.formatCertBase64(TBRPubkey));

                    // Both certificates are built from the UTF-8 bytes of their text. Text that
                    // cannot be parsed throws, and the catch reports it as an unknown exception.
                    X509Certificate2 x509CertificateTBRSign = new X509Certificate2(Encoding.UTF8.GetBytes(TBRSigncert));
                    X509Certificate2 x509CertificateTBR = new X509Certificate2(Encoding.UTF8.GetBytes(TBRPubkey));
                    //  校验证书是否被UKServer授权
                    rm = ComFunction.IsQualificationEncryCert(cABase, x509CertificateTBR);
                    if (rm != null && rm.RtnContent != "")
                    {
                        rm.RtnContent = "投标人证书检测异常：" + rm.RtnContent;
                        return rm;
                    }

                    //获取证书编号
                    sUserIdentifier = cABase.GetCertSN();
                    // When the CA asks for this check, the serial number is compared with spaces
                    // removed and case ignored. For example, "0a 1b" and "0A1B" are equal.
                    if (cABase.IsNeedCheckGetCertSN())
                    {
                        if (!x509CertificateTBRSign.SerialNumber.Replace(" ", "").ToUpper().Equals(sUserIdentifier.Replace(" ", "").ToUpper()))
                        {
                            rm = RtnMsg.Error(EpCAErrorCode.CERTER_TBR_SC_SN_UNEQUAL, "读取投标人签名证书异常，证书序列号异常！");
                            return rm;
                        }
                    }

                    // Subjects are compared as exact strings, so the sign and decrypt certificates
                    // must come from the same holder.
                    if (!x509CertificateTBR.Subject.Equals(x509CertificateTBRSign.Subject))
                    {
                        rm = RtnMsg.Error(EpCAErrorCode.CERTER_SAE_SUBJECT_UNEQUAL, string.Format("签名证书使用者 {0} 和加密证书使用者 {1} 不相同，请确认只插入一把锁后重试。", x509CertificateTBRSign.Subject,x509CertificateTBR.Subject));
                        return rm;
                    }

                    //   2.0.0.0 新增 解包列表文件
                    if (Context.body.qrinfo.oCts != null)
                    {
                        // Each extra CertObject is saved as TBCert-{sn}.txt and stored under that
                        // path. Two entries with the same sn produce the same path, and
                        // Dictionary.Add then throws ArgumentException. The number of entries is
                        // written as the mt attribute.
                        foreach (var item in Context.body.qrinfo.oCts)
                        {
                            //证书公钥路径
                            string certZBBPatchz = string.Format("{0}\\TBCert-{1}.txt", currentPath, item.sn);
                            File.WriteAllText(certZBBPatchz, ComFunction.formatCertBase64(item.decryptcert));
                            dicTBRPubkey.Add(certZBBPatchz, item);
                        }
                    }
                }
                else
                {
                    // On this path certPatch, TBRPubkey, TBRSigncert and sUserIdentifier all stay
                    // empty.
                    ComFunction.ShowLog("投标人证书无需检查...");
                }

                //检查招标办公钥证书
                int sZBBCertPathsLength = lstZBBCertPath.Count;
                // ZBB certificates are checked whenever paths were given, whatever the crypt type.
                // Only ZBAndZX and ZBAndZX_TB actually use them.
                if (sZBBCertPathsLength > 0)
                {
                    CAInstanceZBB = AlvoRioCA.GetCAInstance(Int32.Parse(sZBBCertType));
                    // A single CA instance serves every ZBB path, so all of them must belong to
                    // the type in ZBBCertCAType.
                    if (CAInstanceZBB.CAInit(-1) == 0)
                    {
                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBB_CAINIT_EXCEPTION, "初始化招标办证书环境失败。");
                        return rm;
                    }
                    //判断证书公钥是否有效 LengthByte
                    foreach (string sZBBCertPath in lstZBBCertPath)
                    {
                        // Each path is checked in turn and the first failure is returned. This
                        // covers a missing file, an unreadable certificate and a failed
                        // qualification check.
                        if (!File.Exists(sZBBCertPath))
                        {
                            rm = RtnMsg.Error(EpCAErrorCode.FILEER_ZBB_CERT_MISS, "招标办/中心证书不存在." + sZBBCertPath);
                            return rm;
                        }

                        X509Certificate2 x509CertificateZBB = ComFunction.GetCertFromFile(sZBBCertPath);
                        if (x509CertificateZBB == null)
                        {
                            rm = RtnMsg.Error(EpCAErrorCode.CERTER_ZBB_EC_X509_NULL, "招标办证书不是有效的X509格式证书." + sZBBCertPath);
                            return rm;
                        }
                        //  校验证书是否被UKServer授权
                        rm = ComFunction.IsQualificationEncryCert(CAInstanceZBB, x509CertificateZBB);
                        if (rm != null && rm.RtnContent != "")
                        {
                            rm.RtnContent = "招标办证书检测异常：" + rm.RtnContent;
                            return rm;
                        }
                    }
                }


                //**************************************

                //生成逻辑
                {
                    //输出logo
                    CABase.UpdateProgressBar("已完成检查，准备文件写入....", 10);

                    //  2.1.0.0 文件批量化支持
                    for (int fileIndex = 0; fileIndex < outFiles.Count; fileIndex++)
                    {
                        // Each output gets its own stream, header, Cryptograph node, trailing
                        // nodes and decrypt check. A failure in one output leaves the earlier
                        // outputs on disk.
                        OutFileBean outFile = outFiles[fileIndex];
                        ComFunction.ShowLog(string.Format("正在处理:{0}", outFile.OutFilePath));
                        //生成TBF文件
                        fs = File.Open(outFile.OutFilePath, FileMode.Create, FileAccess.Write);
                        // The hash is created by the algorithm branch of the first org and then
                        // reused for every org of this output. Ehash therefore covers all
                        // encrypted parts and the separators between them.
                        HashAlgorithm ehashAlg = null;
                        // The helper is pointed at the new stream, so every WriteFileStr and
                        // WriteXMLNode call below goes to this output.
                        fileHelper.Write = fs;
                        //****************************************************
                        //生成Head节点
                        fileHelper.WriteFileStr("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                        fileHelper.WriteXMLNode("UseZBFileGuid", TBFileGuid, null, true);
                        // The attributes are: dt for the file algorithm, ct for the crypt type, ht
                        // for the hash mode (each as its enum integer), mt for the number of extra
                        // TBR certificates, bt for the bidder type, xv for the version in two
                        // parts ("3.0" or "4.0"), ic for the assembly index and bhn.
                        fileHelper.WriteXMLNode("FileGLGuid", FileGLGuid, new System.Collections.Generic.Dictionary<string, string> {{"dt", ((int) encryMode).ToString()}, {"ct", ((int) cryptType).ToString()}, {"ht", ((int) hashMode).ToString()}, {"mt", dicTBRPubkey.Count.ToString()}, {"bt", ((int) BidType) + ""}, {"xv", _sXmlVersion.ToString(2)}, {"ic", index.ToString()}, {"bhn", eOwnCode}}, false);
                        // Holds the serial number from cABase.GetCertSN, or an empty string when
                        // TBR certificate data was not read.
                        fileHelper.WriteXMLNode("UserIdentifier", sUserIdentifier, null, true);

                        #region 加密节点部分
                        //****************************************************
                        //生成加密节点部分
                        ComFunction.ShowLog(string.Format("完成头部节点写入，准备加密节点写入..."));

                        //生成唯一的会话密钥循环 
                        fileHelper.WriteFileStr("<Cryptograph>");

                        for (int countFile = 0; countFile < outFile.orgs.Count; countFile++)
                        {
                            // Orgs are handled in list order. That order sets the order of the
                            // envelope parts, the ciphertext, the signatures and the hashes, and
                            // DecryptFile addresses parts by this same index.
                            OrgSingleFileBean orgFile = outFile.orgs[countFile];

                            //判断是否不是最后一份文件 
                            bool bCountFile = countFile < outFile.orgs.Count - 1;

                            //  特殊模式
                            if (dicParam.ContainsKey("SpSk-5444") && !string.IsNullOrEmpty(dicParam["SpSk-5444"]))
                            {
                                // Every org gets this same fixed key, and SkLength is ignored.
                                ComFunction.ShowLog("警告：SpSk为特殊模式;");
                                orgFile.Sk = dicParam["SpSk-5444"];
                            }
                            else
                            {
                                //  计算对称密钥
                                //生成唯一的SK
                                for (var i = 0; i * 32 < skLength; i++)
                                {
                                    // Each GUID with its dashes removed gives 32 hexadecimal
                                    // characters, so the loop runs ceil(skLength/32) times and
                                    // then trims the result. For example, 128 gives 4 GUIDs and
                                    // 128 characters, and 40 gives 2 GUIDs cut to 40 characters.
                                    orgFile.Sk += Guid.NewGuid().ToString().Replace("-", "");
                                }
                                orgFile.Sk = orgFile.Sk.Substring(0, skLength);
                            }


                            //Sk 的哈希值
                            orgFile.SkHash = ComFunction.HashString(orgFile.Sk, Encoding.UTF8, hashMode);

                            // The log shows the zero-based org position and the crypt type name.
                            ComFunction.ShowLog(string.Format("准备生成第 {0} 个SK，加密方式为：{1}",countFile,cryptType.ToString()));
 
                            // 加密模式 用什么Cert进行SK的加密？
                            switch (cryptType)
                            {
                                //跳过加密
                                case AlvorioCAType.EpCreateTBFileSKCryptType.NONE:
                                    //存储加密后的SKs
                                    orgFile.EncryptSK = orgFile.Sk;
                                    // NONE puts the plain key into the envelope as is.
                                    break;

                                //投标人加密
                                case AlvorioCAType.EpCreateTBFileSKCryptType.TB:
                                    //存储加密后的SKs
                                    orgFile.EncryptSK = cABase.GetEncryptSK(orgFile.Sk, certPatch);
                                    // TB wraps the key for the main TBR certificate and then once
                                    // per extra certificate. The parts are joined with C_SpiltStr,
                                    // for example main, separator, extra1, separator, extra2.
                                    if (String.IsNullOrEmpty(orgFile.EncryptSK)) {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                        return rm;
                                    }
                                    ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + certPatch);
                                    //  2.0.0.0 增加 处理分包加密
                                    foreach (var item in dicTBRPubkey)
                                    {
                                        string strSentTemp = cABase.GetEncryptSK(orgFile.Sk, item.Key);
                                        if (String.IsNullOrEmpty(strSentTemp))
                                        {
                                            rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                            return rm;
                                        }
                                        ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + item.Key);
                                        orgFile.EncryptSK += ComFunction.C_SpiltStr + strSentTemp;
                                    }

                                    break;

                                //招标人加密
                                case AlvorioCAType.EpCreateTBFileSKCryptType.ZB:

                                    //存储加密后的SKs
                                    orgFile.EncryptSK = CAInstance.GetEncryptSK(orgFile.Sk, sZBRCertPath);
                                    // ZB wraps the key once for the ZBR certificate, through the
                                    // CA instance picked by ZBRCertCAType.
                                    if (String.IsNullOrEmpty(orgFile.EncryptSK))
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                        return rm;
                                    }
                                    ComFunction.ShowLog("招标人加密成功："+sZBRCertPath);
                                    break;

                                //先投标人加密，再招标人加密
                                case AlvorioCAType.EpCreateTBFileSKCryptType.TB_ZB:
                                {
                                    //存储加密后的SKstemp
                                    string strTemp = cABase.GetEncryptSK(orgFile.Sk, certPatch);
                                    // TB_ZB first builds the same joined TBR string as TB, then
                                    // wraps that whole string once for ZBR. The ZBR layer is the
                                    // outer one.
                                    if (String.IsNullOrEmpty(strTemp))
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                        return rm;
                                    }
                                    ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + certPatch);
                                    //  2.0.0.0 增加 处理分包加密
                                    foreach (var item in dicTBRPubkey)
                                    {
                                        string strSentTemp = cABase.GetEncryptSK(orgFile.Sk, item.Key);
                                        if (String.IsNullOrEmpty(strSentTemp))
                                        {
                                            rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                            return rm;
                                        }
                                        ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + item.Key);
                                        strTemp += ComFunction.C_SpiltStr+ strSentTemp;
                                    }

                                    orgFile.EncryptSK = CAInstance.GetEncryptSK(strTemp, sZBRCertPath);
                                    if (String.IsNullOrEmpty(orgFile.EncryptSK))
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                        return rm;
                                    }
                                    ComFunction.ShowLog("招标人加密成功，招标人证书路径为：" + sZBRCertPath);
                                    break;
                                }

                                //先招标人加密，再投标人加密
                                case AlvorioCAType.EpCreateTBFileSKCryptType.ZB_TB:
                                {
                                    //存储加密后的SKstemp
                                    string strTemp = CAInstance.GetEncryptSK(orgFile.Sk, sZBRCertPath);
                                    // ZB_TB wraps the key for ZBR first. That single ZBR result is
                                    // then wrapped for the main TBR certificate and for each extra
                                    // one, and the parts are joined with C_SpiltStr.
                                    if (String.IsNullOrEmpty(strTemp))
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                        return rm;
                                    }
                                    ComFunction.ShowLog("招标人加密成功，招标人证书路径为：" + sZBRCertPath);

                                    orgFile.EncryptSK = cABase.GetEncryptSK(strTemp, certPatch);
                                    if (String.IsNullOrEmpty(orgFile.EncryptSK))
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                        return rm;
                                    }
                                    ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + certPatch);
                                    //  2.0.0.0 增加 处理分包加密
                                    foreach (var item in dicTBRPubkey)
                                    {
                                        string strSentTemp = cABase.GetEncryptSK(strTemp, item.Key);
                                        if (String.IsNullOrEmpty(strSentTemp))
                                        {
                                            rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                            return rm;
                                        }
                                        ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + item.Key);
                                        orgFile.EncryptSK += ComFunction.C_SpiltStr + strSentTemp;
                                    }
                                    break;
                                }
                                //PIN码加密
                                case AlvorioCAType.EpCreateTBFileSKCryptType.TB_PIN:
                                    //存储加密后的SKs
                                    orgFile.EncryptSK = ComFunction.EncrySkByPin(orgFile.Sk, sTBPin);
                                    // TB_PIN keeps only the PIN-wrapped key. No certificate is
                                    // used in this case.
                                    break;

                                //招标人 & 招标办 (使用分割符分割多个招标办)
                                case AlvorioCAType.EpCreateTBFileSKCryptType.ZBAndZX_TB:
                                {

                                    //存储加密后的SKstemp
                                    string SKtemp = CAInstance.GetEncryptSK(orgFile.Sk, sZBRCertPath);
                                    // ZBAndZX_TB builds one group per wrapping party. The first
                                    // group is TBR(ZBR(Sk)) followed by TBRx(ZBR(Sk)) for each
                                    // extra certificate. Each ZBB path then adds a group of
                                    // TBR(ZBB(Sk)) and its extras. With one extra certificate and
                                    // two ZBB paths, that gives six parts joined by C_SpiltStr.
                                    if (String.IsNullOrEmpty(SKtemp))
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                        return rm;
                                    }
                                    ComFunction.ShowLog("招标人加密成功，招标人证书路径为：" + sZBRCertPath);
                                    //招标人加密结果再用投标人证书加密
                                    string strNowECert = cABase.GetEncryptSK(SKtemp, certPatch);
                                    if (String.IsNullOrEmpty(strNowECert))
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                        return rm;
                                    }
                                    ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + certPatch);
                                    //  2.0.0.0 增加 处理分包加密
                                    foreach (var item in dicTBRPubkey)
                                    {
                                        //存储加密后的SKstemp
                                        string strSentTemp = cABase.GetEncryptSK(SKtemp, item.Key);
                                        if (String.IsNullOrEmpty(strSentTemp))
                                        {
                                            rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                            return rm;
                                        }
                                        ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + item.Key);
                                        strNowECert += ComFunction.C_SpiltStr + strSentTemp;
                                    }
                                    
                                    // Here ZBB wraps the plain Sk, not the ZBR result, and its
                                    // output is then wrapped again for the TBR certificates in the
                                    // same way.
                                    foreach (var sZBBCertPath in lstZBBCertPath)
                                    {
                                        //存储加密后的SKstemp
                                        string SKtemp2 = CAInstanceZBB.GetEncryptSK(orgFile.Sk, sZBBCertPath);
                                        if (String.IsNullOrEmpty(SKtemp2))
                                        {
                                            rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBB_ENCRYPT_EXCEPTION, "招标办加密失败.");
                                            return rm;
                                        }
                                        ComFunction.ShowLog("招标办加密成功，招标办证书路径为：" + sZBBCertPath);
                                        string strNowECert2 = cABase.GetEncryptSK(SKtemp2, certPatch);
                                        if (String.IsNullOrEmpty(strNowECert2))
                                        {
                                            rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                            return rm;
                                        }
                                        ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + certPatch);
                                        //  2.0.0.0 增加 处理分包加密
                                        foreach (var item in dicTBRPubkey)
                                        {
                                            //存储加密后的SKstemp
                                            string strSentTemp = cABase.GetEncryptSK(SKtemp2, item.Key);
                                            if (String.IsNullOrEmpty(strSentTemp))
                                            {
                                                rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                                return rm;
                                            }
                                            ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + item.Key);
                                            strNowECert2 += ComFunction.C_SpiltStr + strSentTemp;
                                        }

                                        strNowECert += ComFunction.C_SpiltStr + strNowECert2;
                                    }
                                    // The whole joined string becomes the envelope part for this
                                    // org.
                                    orgFile.EncryptSK = strNowECert; 
                                }
                                break;

                                //招标人加密后再由招标办加密
                                case AlvorioCAType.EpCreateTBFileSKCryptType.ZBAndZX:
                                    {
                                        //存储加密后的SKs
                                        string SKtemp = CAInstance.GetEncryptSK(orgFile.Sk, sZBRCertPath);
                                        // ZBAndZX wraps the key for ZBR once. Each ZBB certificate
                                        // then wraps that ZBR result, and the parts are joined by
                                        // C_SpiltStr in path order.
                                        if (String.IsNullOrEmpty(SKtemp))
                                        {
                                            rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                            return rm;
                                        }
                                        ComFunction.ShowLog("招标人加密成功，招标人证书路径为：" + sZBRCertPath);
                                        foreach (var sZBBCertPath in lstZBBCertPath)
                                        {
                                            if (!string.IsNullOrEmpty(orgFile.EncryptSK))
                                                orgFile.EncryptSK += ComFunction.C_SpiltStr;
                                            //存储加密后的SKs
                                            string SKtemp2 = CAInstanceZBB.GetEncryptSK(SKtemp, sZBBCertPath);
                                            // The part is appended before its empty check. An
                                            // empty result still returns an error straight away.
                                            orgFile.EncryptSK += SKtemp2;
                                            if (String.IsNullOrEmpty(SKtemp2))
                                            {
                                                rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBB_ENCRYPT_EXCEPTION, "招标办加密失败.");
                                                return rm;
                                            }
                                            ComFunction.ShowLog("招标办加密成功，招标办证书路径为：" + sZBBCertPath);
                                        }
                                    }
                                    break;

                                //投标人PIN码模拟加密方式
                                case AlvorioCAType.EpCreateTBFileSKCryptType.TBAndPin:
                                {
                                    //存储加密后的SKs
                                    orgFile.EncryptSK = cABase.GetEncryptSK(orgFile.Sk, certPatch);
                                    string tempECertTBPin = "";
                                    // TBAndPin first builds the same certificate-wrapped string as
                                    // TB, then adds a PIN-wrapped copy of the key.
                                    if (String.IsNullOrEmpty(orgFile.EncryptSK))
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                        return rm;
                                    }
                                    ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + certPatch);
                                    //  2.0.0.0 增加 处理分包加密
                                    foreach (var item in dicTBRPubkey)
                                    {
                                        string strSentTemp = cABase.GetEncryptSK(orgFile.Sk, item.Key);
                                        if (String.IsNullOrEmpty(strSentTemp))
                                        {
                                            rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                            return rm;
                                        }
                                        ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + item.Key);
                                        orgFile.EncryptSK += ComFunction.C_SpiltStr + strSentTemp;
                                    }

                                    //存储加密后的SKs
                                    tempECertTBPin = orgFile.EncryptSK;

                                    //存储PIN码加密后的SKs
                                    string sEPinCode = ComFunction.EncrySkByPin(orgFile.Sk, sTBPin);

                                    // The PIN wrap is decrypted again at once. If it does not
                                    // return the same key, the run stops before any ciphertext is
                                    // written for this org.
                                    if (ComFunction.DecSkByPin(sEPinCode, sTBPin) != orgFile.Sk)
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_PIN_ERROR_EXCEPTION, "模拟PIN码还原异常，生成投标文件失败.");
                                        return rm;
                                    }

                                    // The envelope part becomes a JSON text with one CAKey entry
                                    // (the certificate-wrapped string) and one PIN entry, each
                                    // with an empty Ext.
                                    orgFile.EncryptSK = "{\"CAKey\":[{\"EnCrypted\":\"" + tempECertTBPin + "\",\"Ext\":\"\"}],\"PIN\":[{\"EnCrypted\":\"" + sEPinCode + "\",\"Ext\":\"\"}]}";

                                    break;
                                }

                                // Any other crypt type stops here. The header is already written,
                                // and the open stream is released by the finally block.
                                default:
                                    rm = RtnMsg.Error(EpCAErrorCode.PARAMER_CRYPT_TYPE_NULL, "加密流程方式不能为空");
                                    return rm;
                            }

                            //2.1.0.0 多文件加密 所有的加密流程处理文件间的分割。

                            if (bCountFile)
                            {
                                // Parts of several orgs are joined by SPLITSTR_FILE_MULTI. For
                                // orgs A, B and C the result is A, M, B, M, C, with M being the
                                // separator.
                                outFile.TotalEncryptSK = outFile.TotalEncryptSK + orgFile.EncryptSK + ComFunction.SPLITSTR_FILE_MULTI;;
                            }
                            else
                            {
                                outFile.TotalEncryptSK += orgFile.EncryptSK;
                            }

                            // The log holds the envelope text built so far.
                            ComFunction.ShowLog("加密后SK："+outFile.TotalEncryptSK);
                            // The file number in the message is one-based.
                            CABase.UpdateProgressBar(string.Format("完成密钥计算，开始第 {0} 文件加密写入....", countFile + 1), 20);

                            /******   计算哈希值（原始文件和LOGO文件）    2.1.0.0 增加多文件计算      ******/
                            orgFile.OrgFileHash = ComFunction.HashFile(orgFile.FilePath, hashMode);

                            //logo文件有可能为空
                            if (!string.IsNullOrEmpty(orgFile.LogoFilePath))
                            {
                                // With no logo, LogoFileHash is left unset and gives an empty slot
                                // in OrgHash.
                                orgFile.LogoFileHash = ComFunction.HashFile(orgFile.LogoFilePath, hashMode);
                            }


                            // 加密模式 用何种加密算法进行原始文件的加密？
                            switch (encryMode)
                            {
                                // The AES key and IV come from the same Rfc2898DeriveBytes stream,
                                // seeded with Sk and a fixed new byte[8] salt. The first
                                // GetBytes(16) is the key and the next 16 bytes are the IV, so the
                                // order of these calls decides which is which.
                                case AlvorioCAType.EpCreateTBFileAlgorithm.AES:
                                    {
                                        //使用SK 加密文件
                                        var derivedkey = new Rfc2898DeriveBytes(orgFile.Sk, new Byte[8]);
                                        var rijndael = new RijndaelManaged();
                                        rijndael.Key = derivedkey.GetBytes(16);
                                        rijndael.Mode = CipherMode.CBC;
                                        rijndael.Padding = PaddingMode.PKCS7;
                                        rijndael.IV = derivedkey.GetBytes(16);

                                        // SHA1 is created only if the running hash does not exist
                                        // yet. All orgs of one output therefore use the hash of
                                        // the first org's algorithm.
                                        ehashAlg = ehashAlg ?? SHA1.Create();
                                        using (ICryptoTransform encryptor = rijndael.CreateEncryptor())
                                        {
                                            // WriteOrgFile receives the stream, the running hash,
                                            // the org's position and whether more orgs follow. The
                                            // encryptor is disposed when this call returns.
                                            ComFunction.WriteOrgFile(orgFile,fs, ehashAlg, countFile, bCountFile, encryptor);
                                        }

                                        break;
                                    }
                                case AlvorioCAType.EpCreateTBFileAlgorithm.SM4:
                                    {
                                        //国密处理
                                        var salt = new byte[8];
                                        // SM4 keys come from PBKDF2 over the UTF-8 bytes of Sk
                                        // with SM3 as the digest, a fixed 8-byte salt, 1000
                                        // iterations and 32 bytes of output.
                                        var pbkdf2 = new PBKDF2();
                                        //PBKDF2使用国密SM3摘要。
                                        var altkalb = pbkdf2.DeriveKey(Encoding.UTF8.GetBytes(orgFile.Sk), salt, 1000, 32,
                                            new Org.BouncyCastle.Crypto.Digests.SM3Digest());
                                        var key = new byte[16];
                                        var vector = new byte[16];
                                        // Bytes 0 to 15 become the SM4 key and bytes 16 to 31 the
                                        // CBC IV, which is the same split as the SM4 envelope key.
                                        Array.Copy(altkalb, key, 16);
                                        Array.Copy(altkalb, 16, vector, 0, 16);

                                        var sm4 = new SM4Managed();
                                        sm4.Key = key;
                                        sm4.Mode = CipherMode.CBC;
                                        sm4.Padding = PaddingMode.PKCS7;
                                        sm4.IV = vector;

                                        // SM3 is used for Ehash only when this is the first org of
                                        // the output.
                                        ehashAlg = ehashAlg ?? SM3.Create();

                                        using (ICryptoTransform encryptor = sm4.CreateEncryptor())
                                        {
                                            ComFunction.WriteOrgFile(orgFile,fs, ehashAlg, countFile, bCountFile, encryptor);
                                        }

                                        break;
                                    }
                                // TripDes, NETTripDes and any unlisted algorithm all take this
                                // branch.
                                case AlvorioCAType.EpCreateTBFileAlgorithm.TripDes:
                                case AlvorioCAType.EpCreateTBFileAlgorithm.NETTripDes:
                                default:
                                    {
                                        var pdb = new PasswordDeriveBytes(orgFile.Sk, new byte[8]);
                                        // CryptDeriveKey is given a key size of 0, so it uses the
                                        // default TripleDES key size and derives the key from Sk
                                        // and the fixed salt with SHA1.
                                        var key = pdb.CryptDeriveKey("TripleDES", "SHA1", 0, new byte[8]);

                                        var tripleDes = new TripleDESCryptoServiceProvider();
                                        tripleDes.Key = key;
                                        tripleDes.Mode = CipherMode.CBC;
                                        tripleDes.Padding = PaddingMode.PKCS7;
                                        // The IV is a fixed new byte[8]. Only the derived key
                                        // differs between orgs.
                                        tripleDes.IV = new byte[8];

                                        ehashAlg = ehashAlg ?? SHA1.Create();
                                        using (ICryptoTransform encryptor = tripleDes.CreateEncryptor())
                                        {
                                            ComFunction.WriteOrgFile(orgFile,fs, ehashAlg, countFile, bCountFile, encryptor);
                                        }

                                        break;
                                    }
                            }

                            //统一把文件分割符写到hash中
                            if (bCountFile)
                            {
                                //write FileMark
                                var bytes = Encoding.UTF8.GetBytes(ComFunction.SPLITSTR_FILE_MULTI);
                                //处理Hash值
                                ehashAlg.TransformBlock(bytes, 0, bytes.Length, bytes, 0);
                                //  写入文件
                                fileHelper.WriteFileStr(ComFunction.SPLITSTR_FILE_MULTI);
                            }
                        }

                        // Closes the Cryptograph node after the last org. Separators between orgs
                        // were written to both the file and the running hash.
                        fileHelper.WriteFileStr("</Cryptograph>\r\n");
                        #endregion

                        #region 统一计算哈希
                        //计算总加密文件的Hash
                        StringBuilder sb = new StringBuilder();
                        // HashAlgorithm.Hash can be read only after TransformFinalBlock. This
                        // method makes no such call itself, so finishing the hash is left to the
                        // WriteOrgFile call for the last org.
                        for (int i = 0; i < ehashAlg.Hash.Length; i++)
                        {
                            // "X2" gives two uppercase hex characters per byte, so a SHA1 hash
                            // becomes 40 characters and an SM3 hash 64.
                            sb.Append(ehashAlg.Hash[i].ToString("X2"));
                        }

                        // The same hex string is written as Ehash and is also part of the CheckNo
                        // text.
                        EHashValue = sb.ToString();
                        ComFunction.ShowLog("EHash 计算成功:" + EHashValue);

                        #endregion

                        #region 签章处理
                        // Everything from here on goes after the Cryptograph node in the same
                        // stream.
                        CABase.UpdateProgressBar(string.Format("文件写入成功，准备签名和其他节点中...."), 92);
                        //写入投标人数字签名/投标人证书公钥
                        ComFunction.ShowLog("准备写入原始投标文件数字签名TBFileDigitalSignal");

                        if (AlvorioCAType.IsNeedTBRCert(cryptType) || sisNeedTBRCertInfo.Equals("1"))
                        {
                            // Starts from the first org's signature. The signatures of the other
                            // orgs are appended below in org order.
                            outFile.TBFileDigitalSignal = outFile.orgs[0].FileDigitalSignal;

                            // A missing signature fails the run unless the crypt type is NONE.
                            // With NONE, an empty first signature is allowed.
                            if (string.IsNullOrEmpty(outFile.TBFileDigitalSignal) && cryptType != AlvorioCAType.EpCreateTBFileSKCryptType.NONE)
                            {
                                rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_SIGN_EXCEPTION, "投标人签名失败.");
                                return rm;
                            }

                            //多个文件时拼接各文件的签名
                            {
                                // With signatures s1, s2 and s3, the node holds s1, M, s2, M, s3,
                                // where M is SPLITSTR_FILE_MULTI.
                                for (int i = 1; i < outFile.orgs.Count; i++)
                                {
                                    outFile.TBFileDigitalSignal = outFile.TBFileDigitalSignal + ComFunction.SPLITSTR_FILE_MULTI + outFile.orgs[i].FileDigitalSignal;
                                }
                            }
                           
                        }
                        else
                        {
                            // When no TBR data was requested, the signature node is written empty.
                            // Its hash is still computed from the empty string.
                            outFile.TBFileDigitalSignal = ""; 
                        }

                        // The signature node comes first in the trailing nodes, so its hash can be
                        // written directly after it.
                        fileHelper.WriteXMLNode("TBFileDigitalSignal", outFile.TBFileDigitalSignal, null, false);

                        //原始投标文件数字签名的哈希值
                        string ETBFileDigitalSignalHash = ComFunction.HashString(outFile.TBFileDigitalSignal, Encoding.UTF8, hashMode);

                        //生成并写入原始投标文件数字签名的哈希值
                        ComFunction.ShowLog("准备写入原始投标文件数字签名哈希ETBFileDigitalSignalHash");
                        // The hash uses the same hashMode as every other hash node.
                        fileHelper.WriteXMLNode("ETBFileDigitalSignalHash", ETBFileDigitalSignalHash, null, false);

                        //写入招标人证书公钥

                        //  2.0.0.0 增加属性
                        if (AlvorioCAType.IsNeedZBRCert(cryptType))
                        {
                            // The CAType attribute comes from CAInstance, which is the instance
                            // picked by ZBRCertCAType.
                            fileHelper.WriteXMLNode("ZBREncryptPublicKey", ZBRPubkey, new Dictionary<string, string> { { "CAType", CAInstance.CAType().ToString() } }, true);
                        }
                        else
                        {
                            fileHelper.WriteXMLNode("ZBREncryptPublicKey", ZBRPubkey, null, true);
                        }

                        //写入投标人证书公钥
                        if (AlvorioCAType.IsNeedTBRCert(cryptType) || sisNeedTBRCertInfo.Equals("1"))
                        {
                            // The CAType attribute comes from cABase, the instance that read the
                            // TBR certificates.
                            fileHelper.WriteXMLNode("TBREncryptPublicKey", TBRPubkey, new Dictionary<string, string> { { "CAType", cABase.CAType().ToString() } }, true);
                        }
                        else
                        {
                            fileHelper.WriteXMLNode("TBREncryptPublicKey", TBRPubkey, null, true);
                        }
                        // TBREPKEx lists the main decrypt certificate and then each extra one,
                        // joined by C_SpiltStr. It enumerates the same dictionary the wrap loops
                        // used, unchanged in between, so the order of its entries follows the
                        // order of the envelope parts.
                        if (dicTBRPubkey.Count > 0)
                        {
                            string strReKeyEx = TBRPubkey;
                            foreach (KeyValuePair<string, CertObject> item in dicTBRPubkey)
                            {
                                strReKeyEx += ComFunction.C_SpiltStr + item.Value.decryptcert;
                            }
                            fileHelper.WriteXMLNode("TBREPKEx", strReKeyEx, null, true);
                        }
                        //写入投标人签名证书公钥
                        fileHelper.WriteXMLNode("TBRPublicKey", TBRSigncert, null, true);


                        //写入文件信封

                        fileHelper.WriteXMLNode("DigitalEnvelope", outFile.TotalEncryptSK, null, false);

                        //文件信封的哈希值
                        string EDigitalEnvelopeHash = ComFunction.HashString(outFile.TotalEncryptSK, Encoding.UTF8,hashMode);

                        //生成并写入文件信封的哈希值
                        fileHelper.WriteXMLNode("EDigitalEnvelopeHash", EDigitalEnvelopeHash, null, false);

                        //写入标段唯一标识编码
                        fileHelper.WriteXMLNode("BiaoDuanNo", BiaoDuanNo, null, true);

                        //写入标段名称
                        fileHelper.WriteXMLNode("BiaoDuanName", BiaoDuanName, null, true);

                        //写入投标单位Unitname
                        string strUnitNametemp = cABase.GetCertUnitName();

                        //  单位名称与证书不一致
                        if (!strUnitName.Equals("") && !strUnitNametemp.Contains(strUnitName) && !strUnitName.Contains(strUnitNametemp))
                        {
                            // Names are matched by containment in both directions. An input X
                            // passes against a certificate name such as "X branch", while two
                            // unrelated names fail. An empty input skips this check.
                            rm = RtnMsg.Error(EpCAErrorCode.CERTER_INPUTUNITNAME_NOTEQ_CERTUNITNAME, string.Format("系统检测到您在制作标书的时候同时使用了 {0} 和 {1} 的证书，请检查移动证书或锁使用是否正确并重新制作生成。", strUnitName, strUnitNametemp));
                            return rm;
                        }
                        //当获取不到并且有导入值得时候使用导入值
                        if (string.IsNullOrEmpty(strUnitNametemp) && !string.IsNullOrEmpty(strUnitName))
                            strUnitNametemp = strUnitName;

                        // When the certificate gives no unit name but an input name exists, the
                        // input name is written.
                        fileHelper.WriteXMLNode("UnitName", strUnitNametemp, null, true);

                        //写入制作时间
                        DateTime datatemp = DateTime.Now;
                        // Local time to the second, with no time zone. This one CreateData string
                        // is also used in MachineKeyHash, VersionHash and SoftVersionHash, which
                        // ties those hashes to the CreateData node.
                        string CreateData = datatemp.ToString("yyyy-MM-ddTHH:mm:ss");
                        fileHelper.WriteXMLNode("CreateData", CreateData, null, false);

                        //写入制作机器信息，MachineKeyHash
                        string MachineKey = "";
                        // A MachineKey in dicParam takes priority. Otherwise the key comes from
                        // cABase.
                        if (dicParam.ContainsKey("MachineKey"))
                        {
                            MachineKey = dicParam["MachineKey"];
                        }
                        else
                        {
                            MachineKey = cABase.GetCurrentMachineKey();
                        }
                        // sMachineKeyHash hashes CreateData followed directly by MachineKey, with
                        // no separator between them.
                        string sMachineKeyHash = ComFunction.HashString(CreateData + MachineKey, Encoding.UTF8, hashMode);


                        //写入制作机器信息，节点MachineKeyHash
                        string EMachineKeyHash = ComFunction.HashString(fileHelper.WriteXMLNode("MachineKey", MachineKey, null, true) + sMachineKeyHash, Encoding.UTF8, hashMode);
                        // The emk attribute hashes whatever WriteXMLNode returned for the
                        // MachineKey node, followed by sMachineKeyHash. Because that write happens
                        // inside the hash expression, the MachineKey node is always written before
                        // MachineKeyHash.
                        fileHelper.WriteXMLNode("MachineKeyHash", sMachineKeyHash, new Dictionary<string, string> { { "emk", EMachineKeyHash } }, false);

                        //写入TBF格式版本Version
                        string Version_X_0 = Version;
                        // The TBF version string is taken from the Version parameter unchanged.
                        fileHelper.WriteXMLNode("Version", Version_X_0, null, false);

                        //写入TBF格式版本VersionHash
                        string sVersion_X_0 = CreateData + Version_X_0;
                        // For example, CreateData "…T10:00:00" and Version "3.0" are hashed
                        // together as "…T10:00:00" + "3.0".
                        string VersionHash = ComFunction.HashString(sVersion_X_0, Encoding.UTF8,hashMode);
                        fileHelper.WriteXMLNode("VersionHash", VersionHash, null, false);

                        ComFunction.ShowLog("准备生成不加密投标文件hash");
                        // OrgHash holds three groups separated by "★★★": the Sk hashes, the
                        // original-file hashes and the logo hashes. Inside each group, the entries
                        // are joined by SPLITSTR_FILE_MULTI. Two orgs without logos give s1 M s2
                        // ★★★ o1 M o2 ★★★ followed by a lone M.
                        StringBuilder OrgHashsb = new StringBuilder();
                        OrgHashsb.Append(outFile.orgs[0].SkHash);
                        for (int i = 1; i < outFile.orgs.Count; i++)
                        {
                            OrgHashsb.Append(ComFunction.SPLITSTR_FILE_MULTI + outFile.orgs[i].SkHash);
                        }
                        OrgHashsb.Append("★★★" + outFile.orgs[0].OrgFileHash);
                        for (int i = 1; i < outFile.orgs.Count; i++)
                        {
                            OrgHashsb.Append(ComFunction.SPLITSTR_FILE_MULTI + outFile.orgs[i].OrgFileHash);
                        }
                        OrgHashsb.Append("★★★" + outFile.orgs[0].LogoFileHash);
                        for (int i = 1; i < outFile.orgs.Count; i++)
                        {
                            OrgHashsb.Append(ComFunction.SPLITSTR_FILE_MULTI + outFile.orgs[i].LogoFileHash);
                        }
                        // OrgHash uses the hashes computed inside the write loop, not the earlier
                        // pass done for signing.
                        fileHelper.WriteXMLNode("OrgHash", OrgHashsb.ToString(), null, false);


                        //写入原始文件Hash
                        fileHelper.WriteXMLNode("Ehash", EHashValue, null, false);

                        //写入签章格式名称
                        fileHelper.WriteXMLNode("SoftName", sSoftName, null, false);
                        //附加校验码
                        string strCheckText = string.Format("{0}_{1}_{2}_{3}_{4}_AlvorioSoft+888", EHashValue, outFile.TBFileDigitalSignal, BiaoDuanNo, BiaoDuanName, strUnitNametemp);
                        // CheckNo joins EHash, the signature, BiaoDuanNo, BiaoDuanName and the
                        // unit name with underscores, followed by a literal suffix, and then
                        // encrypts the result.
                        string strPre = "";
                        //  SM4                    
                        if (encryMode == AlvorioCAType.EpCreateTBFileAlgorithm.SM4)
                        {
                            // An SM4 file algorithm needs an envelope transform. The exception is
                            // caught and reported as an unknown error.
                            if (cryptoTransform == null)
                            {
                                throw new Exception("国密算法必须使用信封加密，请传递EnvelopeAlgorithm为SM4");
                            }
                            // ResetIV is called only when the transform is an SM4MangedTransform.
                            // Any other transform is used in whatever state earlier writes left
                            // it.
                            if (cryptoTransform is SM4MangedTransform)
                            {
                                ((SM4MangedTransform) cryptoTransform).ResetIV();
                            }
                            // The UTF-8 check text passes through TransformFinalBlock of the
                            // shared transform and is stored as Base64.
                            var bytes = Encoding.UTF8.GetBytes(strCheckText);
                            strPre = Convert.ToBase64String(cryptoTransform.TransformFinalBlock(bytes, 0, bytes.Length));
                        }
                        else
                        {
                            // Without SM4, cABase.EncryptStr encrypts the check text with a fixed
                            // key string.
                            strPre = cABase.EncryptStr("<CHECKNO_KEY_PLACEHOLDER>", strCheckText);
                        }


                        fileHelper.WriteXMLNode("CheckNo", strPre, null, false);
                        // The FileType parameter is replaced here. Several outputs get their
                        // one-based position ("1", "2", …), and a single output gets "0".
                        if ((outFiles.Count > 1))
                        {
                            FileType = (fileIndex + 1).ToString();
                        }
                        else
                        {
                            FileType = "0";
                        }


                        fileHelper.WriteXMLNode("FileType", FileType, null, false);

                        //写入SDK版本号
                        fileHelper.WriteXMLNode("SoftVersion", SoftVersion, null, false);

                        // The SoftVersion hash covers CreateData, FileType and SoftVersion joined
                        // with no separators, so the same version gives a different hash for each
                        // output.
                        string sSoftVersion = CreateData + FileType + SoftVersion;
                        string SoftVersionHash = ComFunction.HashString(sSoftVersion, Encoding.UTF8,hashMode);
                        fileHelper.WriteXMLNode("SoftVersionHash", SoftVersionHash, null, false);

                        fileHelper.WriteFileStr("</TBFile>");
                        #endregion

                        // The stream must be closed before DecryptFile opens the same path.
                        // File.Open with write access and no share mode blocks other opens while
                        // it is held.
                        fs.Flush();
                        fs.Close();

                        ComFunction.ShowLog("完成完整节点写入，准备进行自验证检测...");

                        #region 解密再次验证原文Hash 闭环验证
                        // The decrypt check works on the finished file on disk, so it tests the
                        // written structure as well as the ciphertext.
                        CABase.UpdateProgressBar(string.Format("加密文件生成完成，准备进行模拟解密...."), 96);

                        string strDReSHValue = "";

                        // A single output with several orgs is checked org by org, using each
                        // org's index and Sk. Every other shape checks only org 0, with index -1.
                        if(outFiles.Count == 1 && outFile.orgs.Count > 1)
                        {
                            for (int i = 0; i < outFile.orgs.Count; i++)
                            {
                                ComFunction.ShowLog(string.Format("CASE1：准备解密第{0}份文件", ( i + 1)));
                                // For version 4.0 and later, the logo part of each org is
                                // decrypted and compared with its LogoFileHash before the original
                                // is checked.
                                if (_sXmlVersion >= new System.Version("4.0"))
                                {
                                    // The string returned by DecryptFile is compared with the
                                    // stored hash by exact, case-sensitive equality. Both sides
                                    // must use the same hash mode and format.
                                    strDReSHValue = cABase.DecryptFile(outFile.OutFilePath, "", outFile.orgs[i].Sk, encryMode,
                                    i, outFile.orgs.Count, _sXmlVersion.ToString(2), AlvorioCAType.EpCreateTBFileOrgFileType.LogoFile, 0L);
                                    if (!strDReSHValue.Equals(outFile.orgs[i].LogoFileHash))
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_FINAL_DECRYPT_EXCEPTION, string.Format("验证第{2}份唱标文件解密后原文Hash值不匹配{0}/{1}，生成失败。", strDReSHValue, outFile.orgs[i].LogoFileHash, ( i + 1)));
                                        return rm;
                                    }
                                    ComFunction.ShowLog(string.Format(" 对解密后的投标唱标文件{1}验签:{0} 成功。", strDReSHValue, ( i + 1)));
                                }
                                strDReSHValue = cABase.DecryptFile(outFile.OutFilePath, "", outFile.orgs[i].Sk, encryMode,
                                    i, outFile.orgs.Count , _sXmlVersion.ToString(2),AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, 0L);
                                // A mismatch names the one-based org and both hash values, and
                                // stops the run with the file already written.
                                if (!strDReSHValue.Equals(outFile.orgs[i].OrgFileHash))
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_FINAL_DECRYPT_EXCEPTION, string.Format("验证第{2}份文件解密后原文Hash值不匹配{0}/{1}，生成失败。", strDReSHValue, outFile.orgs[i].OrgFileHash, ( i + 1)));
                                    return rm;
                                }
                                ComFunction.ShowLog(string.Format(" 对解密后的投标文件{1}验签:{0} 成功。", strDReSHValue, ( i + 1)));
                            }
                        }
                        else
                        {
                            // This path uses outFile.Index in its messages, where the other path
                            // uses a loop position.
                            ComFunction.ShowLog(string.Format("CASE1：准备解密第{0}份文件", outFile.Index));
                            if (_sXmlVersion >= new System.Version("4.0"))
                            {
                                // Index -1 and the org count are passed together, so DecryptFile
                                // gets the same org count here as on the per-org path.
                                strDReSHValue = cABase.DecryptFile(outFile.OutFilePath, "", outFile.orgs[0].Sk, encryMode,
                                -1, outFile.orgs.Count, _sXmlVersion.ToString(2), AlvorioCAType.EpCreateTBFileOrgFileType.LogoFile, 0L);
                                if (!strDReSHValue.Equals(outFile.orgs[0].LogoFileHash))
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_FINAL_DECRYPT_EXCEPTION, string.Format("验证第{2}份唱标文件解密后原文Hash值不匹配{0}/{1}，生成失败。", strDReSHValue, outFile.orgs[0].LogoFileHash, outFile.Index));
                                    return rm;
                                }
                                ComFunction.ShowLog(string.Format(" 对解密后的唱标文件{1}验签:{0} 成功。", strDReSHValue, outFile.Index));
                            }
                            strDReSHValue = cABase.DecryptFile(outFile.OutFilePath, "", outFile.orgs[0].Sk, encryMode,
                                    -1, outFile.orgs.Count, _sXmlVersion.ToString(2), AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, 0L);

                            //最终成功标志
                            if (!strDReSHValue.Equals(outFile.orgs[0].OrgFileHash))
                            {
                                // A mismatch on the original stops the run. Outputs already
                                // processed stay on disk.
                                rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_FINAL_DECRYPT_EXCEPTION, string.Format("验证第{2}份文件解密后原文Hash值不匹配{0}/{1}，生成失败。", strDReSHValue, outFile.orgs[0].OrgFileHash, outFile.Index));
                                return rm;
                            }
                            ComFunction.ShowLog(string.Format(" 对解密后的投标文件{1}验签:{0} 成功。", strDReSHValue, outFile.Index));
                        }
                        #endregion
                    }
                }

                // Reached only after every output has been written and has passed its decrypt
                // check.
                CABase.UpdateProgressBar("完成....", 100);

                // Success returns straight away. The finally block still runs, and fs is the
                // stream that was already closed.
                return RtnMsg.Good;
            }
            catch (Exception e)
            {
                // The log keeps the stack trace and the message. The caller receives only the
                // message inside a generic error code.
                ComFunction.ShowLog(CABase.LogLevel.Error, "*****生成投标文件失败, 出现异常*****\r\n" + e.StackTrace + "\r\n" + e.Message);
                rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_UNKNOWN_EXCEPTION, "出现未识别异常，" + e.Message);
            }
            finally
            {
                // After a normal Close, calling Dispose again on a FileStream does nothing. After
                // an early return or exception, it releases the file handle of the output that was
                // being written.
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
            // Reached only through the catch block, so rm holds the error built there.
            return rm;
        }
    }
}
