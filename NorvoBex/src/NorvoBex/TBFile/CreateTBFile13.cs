/*
 * Builds one or more encrypted bid files, each an XML document, from the source documents named in
 * a parameter dictionary. Create reads and checks the parameters, hashes each source file and
 * checks the recipient, bidder and extra certificates. Then, for each output file, it writes a
 * header, every segment's encrypted content inside Cryptograph, and a tail of signatures, public
 * keys, envelopes, hashes and a check value. Session keys are wrapped by an external encryption
 * service reached over a WebSocket (EncryptFile, whose output UnZip, GetEnvelope and file2base64
 * read back), in ZB_TB mode after first being wrapped with the recipient certificate. One
 * FileHelper carries the envelope transform and the current output stream across all writes, so
 * its Write property is set before any node of a file is written.
 */
using Alvorio.Ebpu.Api;
using NorvoBex.Bizlogic;
using ICSharpCode.SharpZipLib.Zip;
using Org.BouncyCastle.Crypto.Digests;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SM4Managed = Sm4Crypto.AesCipher;
using SM4MangedTransform = FlushableCrypto.EncryptionTransform;
using SM3 = Sm3Factory.HashProvider;
using PBKDF2 = KeyDerivation.Pbkdf2KeyDeriver;
using EmptyCryptoTransform = PassThroughCrypto.PassThroughTransform;
namespace NorvoBex.TBFile
{
    using static AlvorioCAType;

    /// <summary>
    /// Implements ICreateTBFile with no fields, so each call to Create works only on its arguments
    /// and its own locals.
    /// </summary>
    class CreateTBFile13 : ICreateTBFile
    {
        /// <summary>
        /// Returns RtnMsg.Good once every output file is written, or the error RtnMsg of the first
        /// failed check. Required keys are OrgFilePath, TBFilePath, CryptType, EncryMode,
        /// TBFileGuid, FileGLGuid, BiaoDuanNo, BiaoDuanName, Version, SoftVersion and FileType. A
        /// missing key throws KeyNotFoundException, which the catch turns into an
        /// ASSEMBLYER_UNKNOWN_EXCEPTION result, as it does any other exception.
        /// </summary>
        public RtnMsg Create(CABase cABase, Dictionary<string, string> dicParam)
        {
            ComFunction.LogParam(cABase, dicParam);
            RtnMsg rm;
            string encryptCert = "";
            // Maps the disk path of each extra bidder certificate to its CertObject; the count
            // becomes the mt header attribute and the certificates are appended to the TBREPKEx
            // node.
            Dictionary<string, CertObject> dicTbOldCert = new Dictionary<string, CertObject>();
            string notEncryptSignature = "";
            string zbrEncryptCert = "";
            string enSNContent = "";
            FileHelper fh = new FileHelper();
            // Both start as the caller's CA and are replaced only when a recipient or extra CA
            // type is configured; tbfileCert is the CA that wraps the session key in ZB_TB mode
            // and supplies the ZBREncryptPublicKey CAType.
            CABase tbfileCert = cABase;
            CABase zbbCert = cABase;
            string ehash = "";
            // Written as the xv header attribute with two components; raised to 4.0 when the first
            // segment of the first file has a logo.
            Version kMaxVersion = new Version("3.0");
            TBFileCAContext cAContext = null;
            // Declared outside the try so the finally block can dispose the stream of a file whose
            // writing was interrupted by an exception.
            FileStream outStream = null;
            try
            {
                ComFunction.ShowLog("开始生成逻辑....");
                // Progress is reported in fixed steps: 5 here, 10 after all checks, 20 after each
                // segment's key, 92 after the encrypted content and 100 at the end.
                CABase.UpdateProgressBar("准备生成，参数环境验证中....", 5);
                //----------参数初始化校验
                string orgFilePath = dicParam["OrgFilePath"];
                string logoFilePath = "";
                if (dicParam.ContainsKey("LogoFilePath"))
                {
                    logoFilePath = dicParam["LogoFilePath"];
                }
                string tbFilePath = dicParam["TBFilePath"];
                string certPath = "";
                string isNeedTBRCertInfo = "0";
                if (dicParam.ContainsKey("isNeedTBRCertInfo"))
                {
                    isNeedTBRCertInfo = dicParam["isNeedTBRCertInfo"];
                }
                if (dicParam.ContainsKey("CertPath"))
                {
                    certPath = dicParam["CertPath"];
                }
                // Enum.Parse with ignoreCase accepts a member name in any case or a numeric
                // string; an unknown value throws ArgumentException and ends in the generic error
                // result.
                EpCreateTBFileSKCryptType cryptType = (EpCreateTBFileSKCryptType)Enum.Parse(typeof(EpCreateTBFileSKCryptType), dicParam["CryptType"], true);

                // SHA1 unless a non-empty Digest is given; this algorithm drives every
                // ComFunction.HashString and HashFile call below, while the Ehash running hash is
                // chosen separately per algorithm.
                EpCreateTBFileHashMode digest = EpCreateTBFileHashMode.SHA1;
                if (dicParam.ContainsKey("Digest") && !string.IsNullOrEmpty(dicParam["Digest"]))
                {
                    digest = (EpCreateTBFileHashMode)Enum.Parse(typeof(EpCreateTBFileHashMode), dicParam["Digest"], true);
                }
                

                EpCreateTBFileAlgorithm encryMode = (EpCreateTBFileAlgorithm)Enum.Parse(typeof(EpCreateTBFileAlgorithm), dicParam["EncryMode"], true);
                string TBfileguid = dicParam["TBFileGuid"];
                string fileGLGuid = dicParam["FileGLGuid"];
                string biaoDuanNo = dicParam["BiaoDuanNo"];
                string biaoDuanName = dicParam["BiaoDuanName"];
                string version = dicParam["Version"];
                string softwareVersion = dicParam["SoftVersion"];
                string fileType = dicParam["FileType"];
                string businessHashNo = "";
                string softName = "belrevio";
                // Length in characters of a generated session key in ZB_TB mode; the generator
                // appends 32 hex characters per GUID and cuts the result to this length.
                int skLength = 128;
                if (dicParam.ContainsKey("SkLength") && !string.IsNullOrEmpty(dicParam["SkLength"]))
                {
                    ComFunction.ShowLog("警告：SkLength为特殊模式;");
                    skLength = Convert.ToInt32(dicParam["SkLength"]);
                }
                if (dicParam.ContainsKey("SoftName") && !string.IsNullOrEmpty(dicParam["SoftName"]))
                {
                    ComFunction.ShowLog("警告：SoftName为特殊模式;");
                    softName = dicParam["SoftName"];
                }
                // The TBAndPin mode is rejected here unless a non-empty TBPin is supplied.
                if (cryptType == EpCreateTBFileSKCryptType.TBAndPin)
                {
                    if (!dicParam.ContainsKey("TBPin") || string.IsNullOrEmpty(dicParam["TBPin"]))
                    {
                        rm = RtnMsg.Error(EpCAErrorCode.PARAMER_CRYPT_TYPE_7WITHOUTPIN, "TBPin参数与加密模式不匹配.");
                        return rm;
                    }
                    string TBPin = dicParam["TBPin"];
                }
                string zbrCertCAType = "";
                if (dicParam.ContainsKey("ZBRCertCAType") && !string.IsNullOrEmpty(dicParam["ZBRCertCAType"]))
                {
                    ComFunction.ShowLog("警告：ZBRCertCAType为特殊模式;");
                    zbrCertCAType = dicParam["ZBRCertCAType"];
                }

                string zbbCertCAType = "";
                if (dicParam.ContainsKey("ZBBCertCAType") && !string.IsNullOrEmpty(dicParam["ZBBCertCAType"]))
                {
                    ComFunction.ShowLog("警告：ZBBCertType为特殊模式;");
                    zbbCertCAType = dicParam["ZBBCertCAType"];
                }

                List<string> zbbCertPaths = new List<string>();
                if (dicParam.ContainsKey("ZBBCertPaths") && !string.IsNullOrEmpty(dicParam["ZBBCertPaths"]))
                {
                    ComFunction.ShowLog("警告：ZBBCertPaths为特殊模式;");
		            // Accepts paths separated either by ComFunction.C_SpiltStr or by '*': the
		            // separator is first turned into '*', then the string is split on '*'.
		            zbbCertPaths.AddRange(dicParam["ZBBCertPaths"].Replace(ComFunction.C_SpiltStr, "*").Split(new char[] { '*' }));
                }

                // A section number containing the separator means several sections in one bid;
                // this flag picks the envelope key source below and is written as the bt header
                // attribute.
                EpCreateTBFileBidderType bidderType = EpCreateTBFileBidderType.SINGLE;
                if (biaoDuanNo.Contains(ComFunction.C_SpiltStr))
                {
                    bidderType = EpCreateTBFileBidderType.MULTI;
                }




                if (dicParam.ContainsKey("bhn") && !string.IsNullOrEmpty(dicParam["bhn"]))
                {
                    businessHashNo = dicParam["bhn"];
                }

                
                // 信封加密key 
                ICryptoTransform envelopTransform = null;
                // With NONE, envelopTransform stays null and FileHelper receives a null transform;
                // IsEncrypt is always set to the enum's integer value as text.
                EpCreateTBFileEnvelopeAlgorithm envelopeAlgorithm = EpCreateTBFileEnvelopeAlgorithm.NONE;
                if (dicParam.ContainsKey("EnvelopeAlgorithm") && !string.IsNullOrEmpty(dicParam["EnvelopeAlgorithm"]))
                {
                    envelopeAlgorithm = (EpCreateTBFileEnvelopeAlgorithm)Enum.Parse(typeof(EpCreateTBFileEnvelopeAlgorithm), dicParam["EnvelopeAlgorithm"], true);
                    if (envelopeAlgorithm == EpCreateTBFileEnvelopeAlgorithm.TripDes)//3DES
                    {
                        TripleDESCryptoServiceProvider tDESProvider = new TripleDESCryptoServiceProvider();
                        // In multi-section mode the section number string seeds the key, otherwise
                        // the file GUID, so every file from the same inputs gets the same envelope
                        // key.
                        string businessWork = bidderType == EpCreateTBFileBidderType.MULTI ? biaoDuanNo : TBfileguid;
                        string envelopPasswordStr = ComFunction.HashString(businessWork, Encoding.UTF8, EpCreateTBFileHashMode.MD5); // 信封密钥，用于加密标段号或标段guid -80094
                        // The key is the MD5 of the UTF-8 bytes of the string HashString returns,
                        // giving 16 bytes, which TripleDES accepts as a two-part key; ECB mode
                        // uses no IV.
                        tDESProvider.Key = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(envelopPasswordStr), EpCreateTBFileHashMode.MD5);
                        tDESProvider.Mode = CipherMode.ECB;
                        envelopTransform = tDESProvider.CreateEncryptor();
                    }
                    else if (envelopeAlgorithm == EpCreateTBFileEnvelopeAlgorithm.SM4)
                    {
                        SM4Managed sm4Provider = new SM4Managed();
                        string businessWork = bidderType == EpCreateTBFileBidderType.MULTI ? biaoDuanNo : TBfileguid;
                        string envelopPasswordStr = ComFunction.HashString(businessWork, Encoding.UTF8, EpCreateTBFileHashMode.SM3); // 信封密钥，用于加密标段号或标段guid -80094
                        // The SM3 result must hold at least 32 bytes: the first 16 become the SM4
                        // key and the next 16 the CBC IV, both fixed for a given section number or
                        // GUID.
                        byte[] pwHash = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(envelopPasswordStr), EpCreateTBFileHashMode.SM3);
                        byte[] _key = new byte[16];
                        byte[] _iv = new byte[16];
                        Array.Copy(pwHash, _key, 16);
                        Array.Copy(pwHash, 16, _iv, 0, 16);
                        sm4Provider.Key = _key;
                        sm4Provider.IV = _iv;
                        sm4Provider.Mode = CipherMode.CBC;
                        envelopTransform = sm4Provider.CreateEncryptor();
                    }
                }
                // Set once before any file is written; the same transform instance is reused at
                // the end of every file to produce CheckNo in SM4 mode.
                fh.Transform = envelopTransform;
                fh.IsEncrypt = ((int)envelopeAlgorithm).ToString();
                // 投标人所投递的UnitName不为空时 要再次传入验证
                string zbtUnitName = "";
                if (dicParam.ContainsKey("UnitName") && !string.IsNullOrEmpty(dicParam["UnitName"]))
                {
                    zbtUnitName = dicParam["UnitName"];
                }

                // 判定是非国密和投标人标识是非正确
                ComFunction.ShowLog("证书参数核验中...");
                // Compares the numeric enum values as text: file algorithm value 5 is only allowed
                // together with key-wrap type value 1, and any other pairing with 5 stops here.
                string paramAlgorithm = ((int)encryMode).ToString();
                string paramSKCryptType = ((int)cryptType).ToString();
                if (paramAlgorithm.Equals("5") && !paramSKCryptType.Equals("1"))
                {
                    rm = RtnMsg.Error(EpCAErrorCode.PARAMER_CRYPT_TYPE_7WITHOUTPIN, "投标工具入参异常，请检查入参！");
                    return rm;
                }

                //---------类型初始化和入参校验
                int fileNo = 0;
                List<OutFileBean> fileBeanList = new List<OutFileBean>();
                
                // 根据条件创建分段结构的list对象
                rm = ComFunction.AssemblingFileInfo(fileBeanList, orgFilePath, logoFilePath, tbFilePath, out fileNo);
                if (!rm.IsGood)
                {
                    return rm;
                }
                // Indexing the first file's first segment relies on AssemblingFileInfo having
                // returned a good result with at least one of each.
                if (!String.IsNullOrEmpty(fileBeanList[0].orgs[0].LogoFilePath))
                {
                    kMaxVersion = new Version("4.0");
                }

                // 计算一次原始文件hash
                foreach (OutFileBean bean in fileBeanList)
                {
                    foreach (OrgSingleFileBean item in bean.orgs)
                    {
                        // These hashes of the source files are what the bidder signs below; after
                        // encryption each OrgFileHash is recomputed from whatever path the segment
                        // then holds.
                        item.OrgFileHash = ComFunction.HashFile(item.FilePath, digest);
                    }
                }
                //---------验证招标人证书 并 计算对称加密SK
                ComFunction.ShowLog("招标人证书检查中...");
                // Recipient checks run only for crypt types IsNeedZBRCert accepts; otherwise
                // zbrEncryptCert stays empty and tbfileCert stays the caller's CA.
                if (IsNeedZBRCert(cryptType))
                {
                    // 文件存在性判定
                    if (!File.Exists(certPath))
                    {
                        rm = RtnMsg.Error(EpCAErrorCode.FILEER_ZBR_CERT_MISS, "招标人证书不存在." + certPath);
                        return rm;
                    }

                    // X509Certificate2身份检验 并 Base64导出证书
                    X509Certificate2 zbrX509 = ComFunction.GetCertFromFile(certPath);
                    if (zbrX509 == null)
                    {
                        rm = RtnMsg.Error(EpCAErrorCode.CERTER_ZBR_EC_X509_NULL, "招标人证书不是有效的X509格式证书.");
                        return rm;
                    }
                    // X509ContentType.Cert exports the DER bytes, stored base64 for the
                    // ZBREncryptPublicKey node.
                    zbrEncryptCert = Convert.ToBase64String(zbrX509.Export(X509ContentType.Cert));


                    //  CA类型确认
                    if (zbrCertCAType.Equals("-1"))
                    {
                        ComFunction.ShowLog(string.Format("警告：根据颁发者{0}判定招标人证书类型为{1}，暂时不支持！",zbrX509.Issuer, tbfileCert.GetType().ToString()));
                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_CAINIT_EXCEPTION, "初始化招标人证书环境失败.");
                        return rm;
                    }
                    else if (!zbrCertCAType.Equals(""))
                    {
                        tbfileCert = AlvoRioCA.GetCAInstance(int.Parse(zbrCertCAType));
                        if (tbfileCert.CAInit(-1) == 0)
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




                    // 加密证书资质检测
                    rm = ComFunction.IsQualificationEncryCert(tbfileCert, zbrX509);
                    // IsQualificationEncryCert reports a problem through non-empty RtnContent; a
                    // null result or empty content counts as passing, and rm is overwritten later
                    // anyway.
                    if (rm != null && rm.RtnContent != "")
                    {
                        rm.RtnContent = "招标人证书检测异常：" + rm.RtnContent;
                        return rm;
                    }
                }
                //---------验证投标人证书 并 计算对称加密SK
                ComFunction.ShowLog("投标人证书检查中...");
                // Signing and bidder certificate reads happen when the crypt type needs them or
                // isNeedTBRCertInfo is "1"; the same test later decides whether signatures and
                // CAType attributes are written.
                if (IsNeedTBRCert(cryptType) || isNeedTBRCertInfo.Equals("1"))
                {
                    cAContext = TBFileCAContext.getInstance(dicParam);
                    cAContext.body.qrinfo.des = "生成投标文件";
                    foreach (OutFileBean item in fileBeanList)
                    {
                        foreach (OrgSingleFileBean org in item.orgs)
                        {
                            // 投标人签名
                            if (cAContext.body.qrinfo.signatureobjects != null && cAContext.body.qrinfo.signatureobjects.Count > 0)
                            {
                                // The context is reused for every segment, so the list is emptied
                                // before this segment's hash is added and each request signs
                                // exactly one hash.
                                cAContext.body.qrinfo.signatureobjects.Clear();
                            }
                            cAContext.body.qrinfo.signatureobjects.Add(new SignBean() { oid = "", org = org.OrgFileHash });
                            RtnMsg rtn = cABase.ProcessTBFileRequest(cAContext);
                            if (!rtn.IsGood)
                            {
                                return rtn;
                            }
                            // 关联结果
                            foreach (SignBean sb in cAContext.body.qrinfo.signatureobjects)
                            {
                                // The CA may hand the hash back either as sent or base64-encoded,
                                // so both forms are matched; a matching entry with an empty
                                // signature fails the whole run.
                                if (sb.org == org.OrgFileHash || Encoding.UTF8.GetString(EpSignature.epsignature.utils.Base64Util.decode(sb.org)) == org.OrgFileHash)
                                {
                                    if (string.IsNullOrEmpty(sb.signed))
                                    {
                                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_SIGN_EXCEPTION, "投标人签名失败.");
                                        return rm;
                                    }
                                    org.FileDigitalSignal = sb.signed;
                                }
                            }
                        }
                    }

                    // 加密证书
                    encryptCert = cABase.GetCertEncrypt();
                    ComFunction.ShowLog("投标人加密证书为:" + encryptCert);
                    notEncryptSignature = cAContext.body.qrinfo.certobject.signcert;
                    ComFunction.ShowLog("投标人签名证书为:" + notEncryptSignature);
                    // 验证 加密证书
                    {
                        // The encryption certificate is saved as TBCert.txt in a NorvoBex folder
                        // under the application's start directory, replacing any earlier copy.
                        string dirCert = Application.StartupPath + "\\NorvoBex";
                        string fileCert = dirCert + "\\TBCert.txt";
                        if (!Directory.Exists(dirCert))
                        {
                            Directory.CreateDirectory(dirCert);
                        }
                        File.WriteAllText(fileCert, ComFunction.formatCertBase64(encryptCert));
                        // 验证 签名证书
                        {
                            // Both certificates are parsed from the UTF-8 bytes of the strings as
                            // received from the CA.
                            X509Certificate2 signCert = new X509Certificate2(Encoding.UTF8.GetBytes(notEncryptSignature));
                            {
                                X509Certificate2 tbrX509 = new X509Certificate2(Encoding.UTF8.GetBytes(encryptCert));
                                //------------验证加密密钥是否存在资质
                                rm = ComFunction.IsQualificationEncryCert(cABase, tbrX509);
                                if (rm != null && rm.RtnContent != "")
                                {
                                    rm.RtnContent = "投标人证书检测异常：" + rm.RtnContent;
                                    return rm;
                                }

                                enSNContent = cABase.GetCertSN();
                                // Serial numbers are compared ignoring spaces and case, and only
                                // when the CA says this check applies; subjects must always match
                                // exactly, which rejects signing and encryption certificates
                                // belonging to different holders.
                                if (cABase.IsNeedCheckGetCertSN() && !signCert.SerialNumber.Replace(" ", "").ToUpper().Equals(enSNContent.Replace(" ", "").ToUpper()))
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.CERTER_TBR_SC_SN_UNEQUAL, "读取投标人签名证书异常，证书序列号异常！");
                                    return rm;
                                }
                                if (!tbrX509.Subject.Equals(signCert.Subject))
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.CERTER_SAE_SUBJECT_UNEQUAL, string.Format("签名证书使用者 {0} 和加密证书使用者 {1} 不相同，请确认只插入一把锁后重试。", signCert.Subject, tbrX509.Subject));
                                    return rm;
                                }

                                // 多证书判定
                                if (cAContext.body.qrinfo.oCts != null)// 多证书判定
                                {
                                    foreach (CertObject cert in cAContext.body.qrinfo.oCts)
                                    {
                                        string filePath = string.Format("{0}\\TBCert-{1}.txt", dirCert, cert.sn);
                                        File.WriteAllText(filePath, ComFunction.formatCertBase64(cert.decryptcert));
                                        dicTbOldCert.Add(filePath, cert);
                                    }
                                }

                            }
                        }
                    }
                }
                else
                {
                    ComFunction.ShowLog("投标人证书无需检查...");
                }
                //---------验证招标办证书合理性
                if (zbbCertPaths != null && zbbCertPaths.Count > 0)
                {
                    // An empty or non-numeric ZBBCertCAType makes int.Parse throw when paths are
                    // given, which the outer catch reports.
                    zbbCert = AlvoRioCA.GetCAInstance(int.Parse(zbbCertCAType));

                    if (zbbCert.CAInit(-1) == 0)
                    {
                        rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBB_CAINIT_EXCEPTION, "初始化招标办证书环境失败。");
                        return rm;
                    }

                    // Each listed path must exist, parse as X509 and pass the qualification check,
                    // and the first failure ends the run; these certificates are not written into
                    // the output by this method.
                    foreach (string item in zbbCertPaths)
                    {
                        // 文件存在性判定
                        if (!File.Exists(item))
                        {
                            rm = RtnMsg.Error(EpCAErrorCode.FILEER_ZBB_CERT_MISS, "招标办/中心证书不存在." + item);
                            return rm;
                        }

                        // X509Certificate2身份检验 并 Base64导出证书
                        X509Certificate2 zbbX509 = ComFunction.GetCertFromFile(item);
                        if (zbbX509 == null)
                        {
                            rm = RtnMsg.Error(EpCAErrorCode.CERTER_ZBB_EC_X509_NULL, "招标办证书不是有效的X509格式证书." + item);
                            return rm;
                        }


                        // 加密证书资质检测
                        rm = ComFunction.IsQualificationEncryCert(zbbCert, zbbX509);
                        if (rm != null && rm.RtnContent != "")
                        {
                            rm.RtnContent = "招标办证书检测异常：" + rm.RtnContent;
                            return rm;
                        }
                    }
                }

                CABase.UpdateProgressBar("已完成检查，准备文件写入....", 10);
                //---------投标文件内容生成
                for (int absI = 0; absI < fileBeanList.Count; absI++)
                {

                    OutFileBean fileBean = fileBeanList[absI];
                    ComFunction.ShowLog(string.Format("正在处理:{0}", fileBean.OutFilePath));

                    // FileMode.Create replaces any existing file; the stream is kept in outStream
                    // so the finally block can dispose it after a failure.
                    outStream = File.Open(fileBean.OutFilePath, FileMode.Create, FileAccess.Write);
                    fh.Write = outStream;
                    HashAlgorithm kSHA1 = null;

                    fh.WriteFileStr("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                    fh.WriteXMLNode("UseZBFileGuid", TBfileguid, null, true);
                    Dictionary<string, string> dicHead = new Dictionary<string, string>();
                    // Header attributes on FileGLGuid: dt, ct, ht and bt are the enum integers, mt
                    // the extra certificate count, xv the version as major.minor, ic the fileNo
                    // from AssemblingFileInfo and bhn the optional business hash number.
                    dicHead.Add("dt", ((int)encryMode).ToString());
                    dicHead.Add("ct", ((int)cryptType).ToString());
                    dicHead.Add("ht", ((int)digest).ToString());
                    dicHead.Add("mt", dicTbOldCert.Count.ToString());
                    dicHead.Add("bt", ((int)bidderType).ToString());
                    dicHead.Add("xv", kMaxVersion.ToString(2));
                    dicHead.Add("ic", fileNo.ToString());
                    dicHead.Add("bhn", businessHashNo);
                    fh.WriteXMLNode("FileGLGuid", fileGLGuid, dicHead, false);
                    // enSNContent is empty unless the bidder certificate branch ran.
                    fh.WriteXMLNode("UserIdentifier", enSNContent, null, true);

                    ComFunction.ShowLog(string.Format("完成头部节点写入，准备加密节点写入..."));
                    fh.WriteFileStr("<Cryptograph>");

                    for (int j = 0; j < fileBean.orgs.Count; j++)
                    {
                        OrgSingleFileBean bean = fileBean.orgs[j];
                        // True for every segment but the last; it decides whether a separator
                        // follows this segment's envelope and its encrypted content.
                        bool isMulti = j < fileBean.orgs.Count - 1;
                        switch (cryptType)
                        {
                            case EpCreateTBFileSKCryptType.TB:
                                // 生成加密文件
                                string encryptedZipFilePath = EncryptFile(bean.FilePath, dicParam);
                                if (!UnZip(encryptedZipFilePath))
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                    return rm;
                                }
                                // Replace strips every ".zip" in the path; this matches UnZip's
                                // folder, which takes the file name up to its first dot, because
                                // the zip is named with a dot-free GUID.
                                string encryptedFileDir = encryptedZipFilePath.Replace(".zip", "");
                                string envelopePath = string.Format("{0}\\{1}", encryptedFileDir, "Envelope.xml");
                                bean.EncryptSK = GetEnvelope(envelopePath); // 投标人加密时
                                if (string.IsNullOrEmpty(bean.EncryptSK))
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                    return rm;
                                }
                                // 替换了文件路径以将待完成的文件路径替换成加密的文件
                                string newEncryptedFilePath = string.Format("{0}\\{1}{2}", encryptedFileDir, Path.GetFileName(bean.FilePath), ".enc");
                                bean.FilePath = newEncryptedFilePath;
                                break;
                            case EpCreateTBFileSKCryptType.ZB_TB:
                                // 生成 SK
                                if (dicParam.ContainsKey("SpSk-5444") && !string.IsNullOrEmpty(dicParam["SpSk-5444"]))
                                {
                                    ComFunction.ShowLog("警告：SpSk为特殊模式;");
                                    bean.Sk = dicParam["SpSk-5444"];
                                }
                                else
                                {
                                    // With skLength 128 the loop runs for i = 0 to 3, giving four
                                    // 32-character GUIDs (128 characters), and Substring keeps all
                                    // 128; with 40 it runs twice, 64 characters, cut to 40.
                                    for (int i = 0; i * 32 < skLength; i++)
                                    {
                                        bean.Sk += Guid.NewGuid().ToString().Replace("-", "");
                                    }
                                    bean.Sk = bean.Sk.Substring(0, skLength);
                                }
                                bean.SkHash = ComFunction.HashString(bean.Sk, Encoding.UTF8, digest);
                                ComFunction.ShowLog("准备生成第 " + j + " 个SK，加密方式为：" + cryptType.ToString());

                                #region "招标人加密"
                                // 使用招标人证书进行加密操作
                                var envelope1 = tbfileCert.GetEncryptSK(bean.Sk, certPath);
                                if (string.IsNullOrEmpty(envelope1))
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                    return rm;
                                }
                                ComFunction.ShowLog("招标人加密成功，招标人证书路径为：" + certPath);
                                //存储文件到本地
                                string WorkSpaceAppPath1 = Path.Combine(Application.StartupPath, "WorkSpace");
                                string zBREncFileName1 = $"{Guid.NewGuid().ToString()}{".txt"}";
                                string filePath1 = Path.Combine(WorkSpaceAppPath1, zBREncFileName1);
                                try
                                {
                                    // Encoding.UTF8 makes StreamWriter write a byte-order mark
                                    // before the text; a missing WorkSpace folder throws and is
                                    // reported as a recipient encryption failure.
                                    using (var writer = new StreamWriter(filePath1, false, Encoding.UTF8))
                                    {
                                        writer.Write(envelope1);
                                    }
                                    ComFunction.ShowLog("文件创建并写入成功！");
                                }
                                catch (Exception)
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                    return rm;
                                }
                                if (!File.Exists(filePath1))
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                    return rm;
                                }
                                #endregion
                                #region "投标人加密"
                                // 文件加密
                                encryptedZipFilePath = EncryptFile(filePath1, dicParam);
                                if (!UnZip(encryptedZipFilePath))
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                    return rm;
                                }
                                encryptedFileDir = encryptedZipFilePath.Replace(".zip", "");
                                envelopePath = string.Format("{0}\\{1}", encryptedFileDir, "Envelope.xml");
                                var zbEncryptSK = GetEnvelope(envelopePath); // 投标人加密时
                                if (string.IsNullOrEmpty(zbEncryptSK))
                                {
                                    rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                    return rm;
                                }
                                // The service names its output after the input file plus .enc, so
                                // the path is rebuilt from the GUID .txt name.
                                var newEncryptedFilePath1 = string.Format("{0}\\{1}{2}", encryptedFileDir, zBREncFileName1, ".enc");
                                var fileBase64 = file2base64(newEncryptedFilePath1);
                                // 将json字符串转换为字典对象
                                Dictionary<string, object> jObj1 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(zbEncryptSK);

                                // 写入文件
                                jObj1.Add("ZBREncFileStr", fileBase64);
                                
                                // 最后用SerializeObject()方法将对象转换为json字符串
                                string json = Newtonsoft.Json.JsonConvert.SerializeObject(jObj1);

                                bean.EncryptSK = json;

                                #endregion
                                break;

                            // Any other key-wrap type, including TBAndPin, is rejected here, after
                            // all certificate checks have run.
                            default:
                                rm = RtnMsg.Error(EpCAErrorCode.PARAMER_CRYPT_TYPE_NULL, "不支持的加密方式，请联系管理员");
                                return rm;
                        }

                        ComFunction.ShowLog("加密后SK：" + bean.EncryptSK);
                        if (isMulti)
                        {// 多分段文件
                            // Envelopes are joined with SPLITSTR_FILE_MULTI and the last has no
                            // trailing separator; with one segment TotalEncryptSK is just its
                            // envelope.
                            fileBean.TotalEncryptSK = fileBean.TotalEncryptSK + bean.EncryptSK + ComFunction.SPLITSTR_FILE_MULTI;
                        }
                        else
                        {// 单文件文件
                            fileBean.TotalEncryptSK += bean.EncryptSK;
                        }
                        ComFunction.ShowLog("加密后SK：" + fileBean.TotalEncryptSK);

                        CABase.UpdateProgressBar(string.Format("完成密钥计算，开始第 {0} 文件加密写入....", j + 1), 20);
                        #region 分段文件头部结构序列化
                        // Each branch derives a key and IV from bean.Sk, builds an encryptor and
                        // hands it, with outStream and the running hash, to
                        // ComFunction.WriteOrgFile; unlisted algorithms take the TripleDES path.
                        switch (encryMode)
                        {
                            #region"========tdea文件加密========"
                            case EpCreateTBFileAlgorithm.TripDes:
                            default:
                                PasswordDeriveBytes passwordDeriv = new PasswordDeriveBytes(bean.Sk, new byte[8]);
                                // CryptDeriveKey derives a TripleDES key from the session key
                                // using SHA1; the encryptor uses CBC with PKCS7 padding.
                                byte[] desKey = passwordDeriv.CryptDeriveKey("TripleDES", "SHA1", 0, new byte[8]);
                                TripleDESCryptoServiceProvider tdesProvider = new TripleDESCryptoServiceProvider();
                                tdesProvider.Key = desKey;
                                tdesProvider.Mode = CipherMode.CBC;
                                tdesProvider.Padding = PaddingMode.PKCS7;
                                tdesProvider.IV = new byte[8];
                                if (kSHA1 == null)
                                {
                                    kSHA1 = SHA1.Create();
                                }
                                using (ICryptoTransform cTransform = tdesProvider.CreateEncryptor())
                                {
                                    ComFunction.WriteOrgFile(bean, outStream, kSHA1, j, isMulti, cTransform);
                                }

                                break;
                            #endregion
                            #region"========aes文件加密========"
                            case EpCreateTBFileAlgorithm.AES:
                                // Rfc2898DeriveBytes is PBKDF2 with HMAC-SHA1 and, by default,
                                // 1000 iterations; successive GetBytes calls continue the output,
                                // so the first 16 bytes are the AES-128 key and the next 16
                                // (BlockSize 128 / 8) the IV.
                                Rfc2898DeriveBytes aesPD = new Rfc2898DeriveBytes(bean.Sk, new byte[8]);
                                RijndaelManaged rijndaelManaged = new RijndaelManaged();
                                rijndaelManaged.Key = aesPD.GetBytes(16);
                                rijndaelManaged.Mode = CipherMode.CBC;
                                rijndaelManaged.Padding = PaddingMode.PKCS7;
                                rijndaelManaged.IV = aesPD.GetBytes(rijndaelManaged.BlockSize / 8);
                                if (kSHA1 == null)
                                {
                                    kSHA1 = SHA1.Create();
                                }
                                using (ICryptoTransform cTransform = rijndaelManaged.CreateEncryptor())
                                {
                                    ComFunction.WriteOrgFile(bean, outStream, kSHA1, j, isMulti, cTransform);
                                }
                                break;
                            #endregion
                            #region"========sm4文件加密========"
                            case EpCreateTBFileAlgorithm.SM4:
                                byte[] salt = new byte[8];
                                PBKDF2 sm4PBKDF = new PBKDF2();
                                // The call asks for 32 bytes from the UTF-8 session key with SM3
                                // and 1000 iterations; they split into a 16-byte SM4 key and a
                                // 16-byte IV, as in the envelope setup above.
                                byte[] pwHash = sm4PBKDF.DeriveKey(Encoding.UTF8.GetBytes(bean.Sk), salt, 1000, 32,new SM3Digest());
                                byte[] _key = new byte[16];
                                byte[] _iv = new byte[16];
                                Array.Copy(pwHash, _key, 16);
                                Array.Copy(pwHash, 16, _iv, 0, 16);
                                SM4Managed sm4Provider = new SM4Managed();
                                sm4Provider.Key = _key;
                                sm4Provider.Mode = CipherMode.CBC;
                                sm4Provider.Padding = PaddingMode.PKCS7;
                                sm4Provider.IV = _iv;
                                if (kSHA1 == null)
                                {
                                    // In SM4 mode the running hash is SM3, not SHA1; kSHA1 is
                                    // created only for the first segment, so all segments of a
                                    // file feed the same algorithm.
                                    kSHA1 = SM3.Create();
                                }
                                using (ICryptoTransform cTransform = sm4Provider.CreateEncryptor())
                                {
                                    ComFunction.WriteOrgFile(bean, outStream, kSHA1, j, isMulti, cTransform);
                                }
                                break;
                            case EpCreateTBFileAlgorithm.ZZFileEncryp:
                                if (kSHA1 == null)
                                {
                                    kSHA1 = SHA1.Create();
                                }
                                // ZZFileEncryp hands the segment to WriteOrgFile through
                                // EmptyCryptoTransform rather than a keyed cipher.
                                using (ICryptoTransform cTransform = new EmptyCryptoTransform())
                                {
                                    ComFunction.WriteOrgFile(bean, outStream, kSHA1, j, isMulti, cTransform);
                                }
                                break;
                            #endregion
                        }
                        // Recomputed from bean.FilePath after writing, so after TB mode it hashes
                        // the service's .enc file; the logo hash is computed only when a logo path
                        // exists.
                        bean.OrgFileHash = ComFunction.HashFile(bean.FilePath, digest);
                        if (!string.IsNullOrEmpty(bean.LogoFilePath))
                        {
                            bean.LogoFileHash = ComFunction.HashFile(bean.LogoFilePath, digest);
                        }
                        // 多文件时的文件分割符
                        if (isMulti)
                        {
                            // The separator goes both into the running hash and into the file,
                            // keeping Ehash in step with what is written between segments.
                            byte[] tmpBS = Encoding.UTF8.GetBytes(ComFunction.SPLITSTR_FILE_MULTI);
                            kSHA1.TransformBlock(tmpBS, 0, tmpBS.Length, tmpBS, 0);
                            fh.WriteFileStr(ComFunction.SPLITSTR_FILE_MULTI);
                        }
                    }
                    fh.WriteFileStr("</Cryptograph>\r\n");
                    #endregion
                    //Ehash
                    StringBuilder eTotalHash = new StringBuilder();
                    // Ehash is the upper-case hex of the running hash, two characters per byte.
                    for (int i = 0; i < kSHA1.Hash.Length; i++)
                    {
                        eTotalHash.Append(kSHA1.Hash[i].ToString("X2"));
                    }
                    ehash = eTotalHash.ToString();
                    ComFunction.ShowLog("EHash 计算成功:" + ehash);

                    CABase.UpdateProgressBar(string.Format("文件写入成功，准备签名和其他节点中...."), 92);

                    #region "验证环节"
                    // 投标文件数字签名
                    ComFunction.ShowLog("准备写入原始投标文件数字签名TBFileDigitalSignal");
                    if (IsNeedTBRCert(cryptType) || isNeedTBRCertInfo.Equals("1"))
                    {
                        // TBFileDigitalSignal joins every segment's signature with
                        // SPLITSTR_FILE_MULTI; an empty first signature fails unless cryptType has
                        // value 0.
                        fileBean.TBFileDigitalSignal = fileBean.orgs[0].FileDigitalSignal;
                        if (string.IsNullOrEmpty(fileBean.TBFileDigitalSignal) && cryptType != 0)
                        {
                            rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_SIGN_EXCEPTION, "投标人签名失败.");
                            return rm;
                        }
                        for (int j = 1; j < fileBean.orgs.Count; j++)
                        {
                            fileBean.TBFileDigitalSignal = fileBean.TBFileDigitalSignal + ComFunction.SPLITSTR_FILE_MULTI + fileBean.orgs[j].FileDigitalSignal;
                        }
                    }
                    else
                    {
                        fileBean.TBFileDigitalSignal = "";
                    }
                    fh.WriteXMLNode("TBFileDigitalSignal", fileBean.TBFileDigitalSignal, null, false);
                    // Signatures, envelopes, the machine key, versions and OrgHash are each paired
                    // with a hash using the configured digest.
                    string eTBFileDigitalSignal = ComFunction.HashString(fileBean.TBFileDigitalSignal, Encoding.UTF8, digest);
                    fh.WriteXMLNode("ETBFileDigitalSignalHash", eTBFileDigitalSignal, null, false);

                    if (IsNeedZBRCert(cryptType))
                    {
                        // The CAType attribute is added only when the matching certificate branch
                        // ran; otherwise the node carries the still-empty certificate string.
                        fh.WriteXMLNode("ZBREncryptPublicKey", zbrEncryptCert, new Dictionary<string, string>() { { "CAType", tbfileCert.CAType().ToString() } }, true);
                    }
                    else
                    {
                        fh.WriteXMLNode("ZBREncryptPublicKey", zbrEncryptCert, null, true);
                    }
                    if (IsNeedTBRCert(cryptType) || isNeedTBRCertInfo.Equals("1"))
                    {
                        fh.WriteXMLNode("TBREncryptPublicKey", encryptCert, new Dictionary<string, string>() { { "CAType", cABase.CAType().ToString() } }, true);
                    }
                    else
                    {
                        fh.WriteXMLNode("TBREncryptPublicKey", encryptCert, null, true);
                    }

                    if (dicTbOldCert.Count > 0)
                    {
                        // TBREPKEx lists the current encryption certificate followed by each extra
                        // one, joined with C_SpiltStr.
                        string tmpStr = encryptCert;
                        foreach (var item in dicTbOldCert)
                        {
                            tmpStr = tmpStr + ComFunction.C_SpiltStr + item.Value.decryptcert;
                        }
                        fh.WriteXMLNode("TBREPKEx", tmpStr, null, true);
                    }
                    fh.WriteXMLNode("TBRPublicKey", notEncryptSignature, null, true);

                    fh.WriteXMLNode("DigitalEnvelope", fileBean.TotalEncryptSK, null, false);
                    string eDigitalEnvelope = ComFunction.HashString(fileBean.TotalEncryptSK, Encoding.UTF8, digest);
                    fh.WriteXMLNode("EDigitalEnvelopeHash", eDigitalEnvelope, null, false);
                    fh.WriteXMLNode("BiaoDuanNo", biaoDuanNo, null, true);
                    fh.WriteXMLNode("BiaoDuanName", biaoDuanName, null, true);
                    string unitName = cABase.GetCertUnitName();
                    // 投标人所投递的UnitName不为空时 要再次传入验证
                    if (!zbtUnitName.Equals("") && !unitName.Contains(zbtUnitName) && !zbtUnitName.Contains(unitName))
                    {
                        rm = RtnMsg.Error(EpCAErrorCode.CERTER_INPUTUNITNAME_NOTEQ_CERTUNITNAME, string.Format ("系统检测到您在制作标书的时候同时使用了 {0} 和 {1} 的证书，请检查移动证书或锁使用是否正确并重新制作生成。",zbtUnitName,unitName));
                        return rm;
                    }
                    if (string.IsNullOrEmpty(unitName) && !string.IsNullOrEmpty(zbtUnitName))
                    {
                        unitName = zbtUnitName;
                    }
                    fh.WriteXMLNode("UnitName", unitName, null, true);
                    // Local time to the second with no zone; the same string feeds MachineKeyHash,
                    // VersionHash and SoftVersionHash.
                    string createDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    fh.WriteXMLNode("CreateData", createDate, null, false);
                    string machinekey = "";
                    if (dicParam.ContainsKey("MachineKey"))
                    {
                        machinekey = dicParam["MachineKey"];
                    }
                    else
                    {
                        machinekey = cABase.GetCurrentMachineKey();
                    }
                    // createDateHash hashes the date plus the machine key; emk hashes the value
                    // WriteXMLNode returns for the MachineKey node followed by createDateHash.
                    string createDateHash = ComFunction.HashString((createDate + machinekey), Encoding.UTF8, digest);
                    string eMachineKey = ComFunction.HashString(fh.WriteXMLNode("MachineKey", machinekey, null, true) + createDateHash, Encoding.UTF8, digest); ;

                    fh.WriteXMLNode("MachineKeyHash", createDateHash, new Dictionary<string, string>() { { "emk", eMachineKey } }, false);

                    fh.WriteXMLNode("Version", version, null, false);
                    // machinekey is reused as scratch text from here on and no longer holds the
                    // machine key.
                    machinekey = createDate + version;
                    string versionHash = ComFunction.HashString(machinekey, Encoding.UTF8, digest);
                    fh.WriteXMLNode("VersionHash", versionHash, null, false);
                    StringBuilder tmp = new StringBuilder();
                    ComFunction.ShowLog("准备生成不加密投标文件hash");
                    // OrgHash has three groups separated by ★★★ (session key hashes, source file
                    // hashes, logo hashes), each listing the segments joined by
                    // SPLITSTR_FILE_MULTI.
                    tmp.Append(fileBean.orgs[0].SkHash);
                    for (int j = 1; j < fileBean.orgs.Count; j++)
                    {
                        tmp.Append(ComFunction.SPLITSTR_FILE_MULTI + fileBean.orgs[j].SkHash);
                    }
                    tmp.Append("★★★" + fileBean.orgs[0].OrgFileHash);
                    for (int j = 1; j < fileBean.orgs.Count; j++)
                    {
                        tmp.Append(ComFunction.SPLITSTR_FILE_MULTI + fileBean.orgs[j].OrgFileHash);
                    }
                    tmp.Append("★★★" + fileBean.orgs[0].LogoFileHash);
                    for (int j = 1; j < fileBean.orgs.Count; j++)
                    {
                        tmp.Append(ComFunction.SPLITSTR_FILE_MULTI + fileBean.orgs[j].LogoFileHash);
                    }
                    fh.WriteXMLNode("OrgHash", tmp.ToString(), null, false);
                    fh.WriteXMLNode("Ehash", ehash, null, false);
                    fh.WriteXMLNode("SoftName", softName, null, false);
                    tmp.Clear();
                    // CheckNo input: Ehash, the joined signatures, section number, section name
                    // and unit name, each followed by '_', then a fixed suffix.
                    tmp.Append(ehash + "_");
                    tmp.Append(fileBean.TBFileDigitalSignal + "_");
                    tmp.Append(biaoDuanNo + "_");
                    tmp.Append(biaoDuanName + "_");
                    tmp.Append(unitName + "_");
                    tmp.Append("AlvorioSoft+888");
                    string checkNo = "";
                    // SM4 files require an envelope transform; without one the exception is caught
                    // as the generic error. ResetIV is called on that transform type before
                    // TransformFinalBlock because the same instance serves every output file.
                    if (encryMode == EpCreateTBFileAlgorithm.SM4)
                    {
                        if (envelopTransform == null)
                        {
                            throw new Exception("国密算法必须使用信封加密，请传递EnvelopeAlgorithm为SM4");
                        }
                        if (envelopTransform is SM4MangedTransform)
                        {
                            ((SM4MangedTransform)envelopTransform).ResetIV();
                        }
                        byte[] tmpBS = Encoding.UTF8.GetBytes(tmp.ToString());
                        checkNo = Convert.ToBase64String(envelopTransform.TransformFinalBlock(tmpBS, 0, tmpBS.Length));
                    }
                    else
                    {
                        // For other algorithms the CA's EncryptStr produces CheckNo.
                        checkNo = cABase.EncryptStr("AlvorioSoft+888", tmp.ToString());
                    }
                    fh.WriteXMLNode("CheckNo", checkNo, null, false);
                    // With several output files each gets FileType 1, 2, ... by position; a single
                    // file gets 0, overriding the FileType parameter.
                    if (fileBeanList.Count > 1)
                    {
                        fileType = (absI + 1).ToString();//多文件对应多个类型值
                    }
                    else
                    {
                        fileType = "0";//非多文件类型0
                    }
                    fh.WriteXMLNode("FileType", fileType, null, false);
                    fh.WriteXMLNode("SoftVersion", softwareVersion, null, false);
                    machinekey = createDate + fileType + softwareVersion;
                    string softVersionHash = ComFunction.HashString(machinekey, Encoding.UTF8, digest);
                    fh.WriteXMLNode("SoftVersionHash", softVersionHash, null, false);
                    fh.WriteFileStr("</TBFile>");
                    // Closed per file; outStream still refers to it, and Dispose in the finally
                    // block does nothing more on a closed FileStream.
                    outStream.Flush();
                    outStream.Close();
                    ComFunction.ShowLog("完成完整节点写入，准备进行自验证检测...");
                    #endregion
                }
                CABase.UpdateProgressBar("完成....", 100);

                rm = RtnMsg.Good;
            }
            catch (Exception ex)
            {
                ComFunction.ShowLog(CABase.LogLevel.Error, "*****生成投标文件失败, 出现异常*****\r\n" + ex.StackTrace + "\r\n" + ex.Message);
                rm = RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_UNKNOWN_EXCEPTION, "出现未识别异常，" + ex.Message);
            }
            finally
            {
                if (outStream != null)
                {
                    outStream.Dispose();
                }
            }
            return rm;
        }

        /// <summary>
        /// Sends a request to the external encryption service for one file and waits for the
        /// result: the JSON names the file, a GUID-named zip in WorkSpace as output and the service
        /// settings from five ZZ parameters. The returned zip path goes on to UnZip and GetEnvelope
        /// in Create; a missing ZZ key throws KeyNotFoundException.
        /// </summary>
        private string EncryptFile(String infilepath, Dictionary<string, string> dicParam)
        {
            var tradingSystemCode = dicParam["ZZTradingSystemCode"];
            var caShareComponentServiceUrl = dicParam["ZZCaShareComponentServiceUrl"];
            var clientId = dicParam["ZZClientId"];
            var clientSecret = dicParam["ZZClientSecret"];
            var signatureSecret = dicParam["ZZSignatureSecret"];
            var fileName = Path.GetFileName(infilepath);
            // The extension without its dot, e.g. "report.pdf" gives "pdf"; a name without an
            // extension gives an empty string.
            var fileType = Path.GetExtension(fileName).TrimStart('.');
            var EFoutPath = Path.Combine(Application.StartupPath, "WorkSpace");
            var EFFileName = $"{Guid.NewGuid().ToString()}{".zip"}";
            var EFFilePath = Path.Combine(EFoutPath, EFFileName);

            string reqJsonStr = "";
            // Values are placed into the JSON text as they are, except that backslashes in both
            // paths become forward slashes.
            reqJsonStr = $"{{\"CAShareUseScene\":\"01\",\"keyParameter\":{{\"awaitingEncryptionFileList\":[{{\"awaitingEncryptionFilePath\":\"{infilepath.Replace("\\", "/")}\",\"awaitingEncryptionFileName\":\"{fileName}\",\"fileType\":\"{fileType}\"}}],\"encryptedFileZipName\":\"{EFFileName}\",\"encryptedFileExportPath\":\"{EFoutPath.Replace("\\", "/")}\",\"caShareComponentConfig\":{{\"tradingSystemCode\":\"{tradingSystemCode}\",\"caShareComponentServiceUrl\":\"{caShareComponentServiceUrl}\",\"clientId\":\"{clientId}\",\"clientSecret\":\"{clientSecret}\",\"signatureSecret\":\"{signatureSecret}\"}}}}}}";

            // The reply is not read here; completion is detected only by the zip appearing on
            // disk.
            sendWebSocketData(reqJsonStr);

            // 等待加密服务导出加密后的压缩包
            while (!File.Exists(EFFilePath))
            {
                Thread.Sleep(1500);
            }
            return EFFilePath;
        }

        /// <summary>
        /// Connects a WebSocketSharp client to a fixed local endpoint, sends msg and returns result
        /// as it stands when Send returns; OnMessage fills result only when a reply arrives, so a
        /// later reply is not part of the return value.
        /// </summary>
        private string sendWebSocketData(string msg)
        {
            string result = "";
            try
            {
                // 创建WebSocket连接
                var ws = new WebSocketSharp.WebSocket("ws://localhost:12345");

                // 设置WebSocket回调函数
                ws.OnMessage += (sender, e) => { result = e.Data; };

                // 连接WebSocket
                ws.Connect();

                // 发送请求JSON字符串
                ws.Send(msg);
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so connection failures reach Create's
                // catch.
                throw;
            }
            return result;
        }

        /// <summary>
        /// Extracts every entry of a zip into a sibling folder named after the archive's file name
        /// up to its first dot, creating subfolders and overwriting existing files. Returns false
        /// when the archive is missing or any read or write throws; files already extracted stay on
        /// disk.
        /// </summary>
        public static bool UnZip(string fileToUnZip)
        {
            bool result = true;
            FileStream entryFileStream = null;
            ZipInputStream zipInputStream = null;
            ZipEntry zipEntry = null;
            if (!File.Exists(fileToUnZip))
            {
                return false;
            }
            string fileName = Path.GetFileName(fileToUnZip);
            string parentpath = Path.GetDirectoryName(fileToUnZip);
            // Split keeps text before the first dot, e.g. C:\w\ab12.zip extracts into C:\w\ab12,
            // and a name like a.b.zip would use just a.
            string zipNewPath = string.Format("{0}\\{1}", parentpath, fileName.Split('.')[0]);
            if (!Directory.Exists(zipNewPath))
            {
                Directory.CreateDirectory(zipNewPath);
            }
            try
            {
                using ( zipInputStream = new ZipInputStream(File.OpenRead(fileToUnZip)))
                {                    
                    while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        if (!string.IsNullOrEmpty(zipEntry.Name))
                        {
                            //指定解压要存放的目录.例：c:(盘符符号) + "\\" + image（你要解压出存放文件的文件夹名字）+ "\\" + 你压缩包中里面的文件名字
                            string fileNamePath = Path.Combine(zipNewPath, zipEntry.Name);
                            string directoryName = Path.GetDirectoryName(fileNamePath);

                            //判断解压要放文件的那个层级目录是否存在，不存在则创建.如果是压缩文件中的文件夹，返回的是bool为false
                            if (!Directory.Exists(directoryName))
                            {
                                Directory.CreateDirectory(directoryName);
                            }
                            // Directory entries need only the folder creation above; file entries
                            // are copied out.
                            if (!zipEntry.IsDirectory)
                            {
                                //解压文件到指定的目录中，以及写入文件
                                using (entryFileStream = File.Create(fileNamePath))
                                {
                                    // Copies the current entry in 2048-byte chunks until Read
                                    // returns 0, which marks the end of that entry.
                                    int bufferSize = 2048;
                                    byte[] buffer = new byte[bufferSize];
                                    int bytesRead;
                                    do
                                    {
                                        bytesRead = zipInputStream.Read(buffer, 0, buffer.Length);
                                        if (bytesRead > 0)
                                        {
                                            //循环读取并写入
                                            // 写入文件
                                            entryFileStream.Write(buffer, 0, bytesRead);
                                        }
                                    }
                                    while (bytesRead > 0);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            finally
            {
                
                //close
                if (entryFileStream != null)
                {
                    entryFileStream.Close();
                    entryFileStream.Dispose();
                }
                if (zipInputStream != null)
                {
                    zipInputStream.Close();
                    zipInputStream.Dispose();
                }
                if (zipEntry != null)
                {
                    zipEntry = null;
                }
                //垃圾回收
                GC.Collect();
                GC.Collect(1);
            }

            return result;
        }

        /// <summary>
        /// Reads the service's Envelope.xml and returns a JSON object string with idCardHash,
        /// decryptionUserType, orgCode, a constant idCardMD5, encryptStr and encryptCertSN. A file
        /// that fails to load or lacks any expected node makes SelectSingleNode return null, the
        /// access throws, and the empty result is treated as failure by Create.
        /// </summary>
        private string GetEnvelope(string xmlFilePath)
        {
            var xmlDoc2 = new XmlDocument();
            // A null resolver stops the document from loading external entities or DTD references.
            xmlDoc2.XmlResolver = null;
            try
            {
                
                xmlDoc2.Load(xmlFilePath);
                // 获取根节点
                XmlElement root2 = xmlDoc2.DocumentElement;

                // Nodes are looked up by name as direct children of the root; only the first
                // ENCRYPTED_KEY_DATA_ENVELOPE_LIST and its first ENCRYPTION_KEY and
                // ENCRYPTION_CERT_SN are used.
                string tbOrgCode2 = root2.SelectSingleNode("ORG_CODE").InnerText;
                string idCardHash2 = root2.SelectSingleNode("ID_CARD_HASH").InnerText;
                string encryptUserType2 = root2.SelectSingleNode("ENCRYPTION_USER_TYPE").InnerText;
                
                // 获取子节点 ENCRYPTED_KEY_DATA_ENVELOPE_LIST 中的内容
                XmlNode envelopeList2 = root2.SelectSingleNode("ENCRYPTED_KEY_DATA_ENVELOPE_LIST");
                var encryptSK2 = envelopeList2.SelectSingleNode("ENCRYPTION_KEY").InnerText;
                string encryptCertSN2 = envelopeList2.SelectSingleNode("ENCRYPTION_CERT_SN").InnerText;
                // 输出结果
                var EncryptSK2 = string.Format("{{\"idCardHash\":\"{0}\",\"decryptionUserType\":\"{1}\"," +
                    "\"orgCode\":\"{2}\",\"idCardMD5\":\"1111\",\"encryptStr\":\"{3}\",\"encryptCertSN\":\"{4}\"}}",
                                         idCardHash2, encryptUserType2, tbOrgCode2, encryptSK2, encryptCertSN2);
                return EncryptSK2;
            }
            catch (Exception ex)
            {
                ComFunction.ShowLog("Error: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Reads the file with one Read call into a buffer sized to its length and returns the
        /// bytes as base64, e.g. 3 bytes give 4 characters; the file must exist or FileStream
        /// throws.
        /// </summary>
        private string file2base64(string FilePath)
        {
            // 创建一个FileStream对象
            FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read);

            // 创建一个byte数组并设置长度为fs的长度
            byte[] buffer = new byte[fs.Length];

            // 读取文件内容到buffer中
            fs.Read(buffer, 0, buffer.Length);

            // 将文件内容转换为Base64字符串
            string base64String = Convert.ToBase64String(buffer);

            // Closed only on the normal path; an exception from Read leaves the stream to be
            // released by finalisation.
            fs.Close();
            return base64String;
        }
    }
}
