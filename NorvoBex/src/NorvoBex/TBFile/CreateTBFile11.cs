/*
 * Builds one or more encrypted bid files in an XML layout from a parameter dictionary, all inside
 * the single Create method. It reads and checks the parameters and may set up an envelope cipher
 * keyed from the section number or the file GUID. It then checks the tenderer, bidder and centre
 * certificates as the chosen crypt type needs. For each output file it writes header nodes, a
 * Cryptograph section with every source file encrypted under its own session key, and a trailer of
 * key envelopes, signatures and hash nodes. Session keys are wrapped by the CA objects in the
 * order the crypt type names, and one running digest over the encrypted section becomes EHash,
 * which in turn feeds CheckNo. Each finished file is decrypted again, the recovered hashes must
 * match the ones taken before encryption, and any exception becomes an unknown-error result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using NorvoBex.Bizlogic;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Digests;

using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Utilities.Encoders;
using static NorvoBex.AlvorioCAType;
using SM4Managed = Sm4Crypto.AesCipher;
using SM4MangedTransform = FlushableCrypto.EncryptionTransform;
using SM3 = Sm3Factory.HashProvider;
using PBKDF2 = KeyDerivation.Pbkdf2KeyDeriver;

namespace NorvoBex.TBFile
{
    /// <summary>
    /// Keeps no fields of its own, so each Create call works only on its arguments, locals and the
    /// static helpers it calls.
    /// </summary>
    class CreateTBFile11 : ICreateTBFile
    {
        /// <summary>
        /// 创建标段文件
        /// </summary>
        /// <param name="dicParam">原始文件路径|原始文件路径|标段文件路径|是否加密|算法类型|企业堆栈目录</param>
        /// <returns>创建是否成功</returns>
        public RtnMsg Create(CABase cABase, Dictionary<String, String> dicParam)
        {
            //直接输出全部工具，便于问题的追踪分析
            ComFunction.LogParam(cABase, dicParam);

            // Holds the result of file assembly and of each certificate qualification check in
            // turn; those checks return it directly when its RtnContent carries text.
            RtnMsg baseRetOb;

            // Holds the tenderer certificate as Base64 DER, not a key. It stays empty unless the
            // crypt type needs that certificate, and it is written as ZBREncryptPublicKey either
            // way.
            String zhaoBiaoRencryptSKStr = ""; //招标人加密SK
            String tbrEncodeCert = "";//投标人的签名证书<![CDATA[ ]]>
            // Path of the formatted bidder encryption certificate that GetEncryptSK receives; it
            // stays empty when the bidder certificate branch does not run.
            String tbrEncodeCert_fileName = "";//投标人加密证书文件路径
            String TBRCertEncode = "";  //投标人证书
            // Written as UserIdentifier; empty unless the bidder certificate branch runs.
            String encryptCertSN = ""; //投标人序列号
            String devSN = ""; //工具SN号
            NorvoBex.Bizlogic.FileHelper fhelper = new NorvoBex.Bizlogic.FileHelper(); //文件输出

            // Both start as the bidder CA object and are replaced only when ZBRCertCAType or
            // ZBBCertPaths lead to their own CA instances. The tenderer and centre wrapping steps
            // call GetEncryptSK on these.
            CABase zbrCABase = cABase;  //默认是传的投标CA接口
            CABase zbbCABase = cABase;  //默认是传的投标CA接口
            String EHash = "";      //投标文件唯一性标识
            // Stays 3.0 unless the first source has a logo file, in which case it becomes 4.0. It
            // is written as the xv attribute and decides whether logo files are decrypted and
            // compared after writing.
            System.Version specVersion = new Version("3.0");//软件版本
            // Tracks the stream currently being written, so that finally can close it when an
            // early return or an exception leaves the loop.
            FileStream openWrite = null; //当前打开的输出文件句柄

            try
            {
                ComFunction.ShowLog("开始生成逻辑....");
                CABase.UpdateProgressBar("准备生成，参数环境验证中....", 5);
                //提取参数
                String OrgFilePath = dicParam["OrgFilePath"];
                // Required keys (OrgFilePath, TBFilePath, CryptType, EncryMode, both GUIDs,
                // section number and name, Version, SoftVersion, FileType) are read with the
                // indexer, which throws KeyNotFoundException when a key is absent; the catch turns
                // that into an unknown-error result.
                String TBFilePath = dicParam["TBFilePath"];
                String LogoFilePath = "";
                if (dicParam.ContainsKey("LogoFilePath"))
                {
                    LogoFilePath = dicParam["LogoFilePath"];
                }

                String zhaoBiaoRencryptCertPath = "";
                // With "1", the bidder certificates are read, checked, used for signing and
                // written even when the crypt type does not need them; any other value leaves this
                // to CryptType.
                string isNeedTBRCertInfo = "0";
                if (dicParam.ContainsKey("isNeedTBRCertInfo")) {
                    isNeedTBRCertInfo = dicParam["isNeedTBRCertInfo"];
                }
                //证书路径
                if (dicParam.ContainsKey("CertPath"))
                {
                    zhaoBiaoRencryptCertPath = dicParam["CertPath"];
                }
                //工具SN号
                if (dicParam.ContainsKey("devSN"))
                {
                    devSN = dicParam["devSN"];
                }

                // Enum.Parse ignores case and throws ArgumentException on an unknown name, which
                // ends in the catch. Digest falls back to SHA1 only when its key is absent or
                // empty.
                EpCreateTBFileSKCryptType CryptType = (EpCreateTBFileSKCryptType)Enum.Parse(typeof(EpCreateTBFileSKCryptType), dicParam["CryptType"], true);
                EpCreateTBFileHashMode Digest = EpCreateTBFileHashMode.SHA1;
                if (dicParam.ContainsKey("Digest") && !String.IsNullOrEmpty(dicParam["Digest"]))
                {
                    Digest = (EpCreateTBFileHashMode)Enum.Parse(typeof(EpCreateTBFileHashMode), dicParam["Digest"], true);
                }
                EpCreateTBFileAlgorithm EncryMode = (EpCreateTBFileAlgorithm)Enum.Parse(typeof(EpCreateTBFileAlgorithm), dicParam["EncryMode"], true);

                String TBFileGuid = dicParam["TBFileGuid"];
                String FileGLGuid = dicParam["FileGLGuid"];
                String biaoDuanNo = dicParam["BiaoDuanNo"];
                string biaoDuanName = dicParam["BiaoDuanName"];

                String ZiDanVersion = dicParam["Version"];//版本控制码
                String SoftVersion = dicParam["SoftVersion"];//文件类型和版本控制码
                String FileType = dicParam["FileType"]; //文件类型
                String bhn = ""; //版号，默认为空
                string SoftName = "示例";

                // Character length of each generated session key; the GUID loop below shows how a
                // given length is reached.
                int skLength = 128;
                string tbPin = "";
                if (dicParam.ContainsKey("SkLength") && !String.IsNullOrEmpty(dicParam["SkLength"]))
                {
                    ComFunction.ShowLog("警告：SkLength为特殊模式;");
                    skLength = Convert.ToInt32(dicParam["SkLength"]);
                }
                if (dicParam.ContainsKey("SoftName") && !String.IsNullOrEmpty(dicParam["SoftName"]))
                {
                    ComFunction.ShowLog("警告：SoftName为特殊模式;");
                    SoftName = dicParam["SoftName"];
                }

                //确定是否有TBPin
                if (CryptType == EpCreateTBFileSKCryptType.TB_PIN || CryptType == EpCreateTBFileSKCryptType.TBAndPin)
                {
                    // PIN modes need a non-empty TBPin, and this is checked before any certificate
                    // or file work starts.
                    if (!dicParam.ContainsKey("TBPin") || String.IsNullOrEmpty(dicParam["TBPin"]))
                    {
                        return RtnMsg.Error(EpCAErrorCode.PARAMER_CRYPT_TYPE_7WITHOUTPIN, "TBPin参数与加密模式不匹配.");
                    }
                    tbPin = dicParam["TBPin"];
                }


                String ZBRCertCAType = "";
                if (dicParam.ContainsKey("ZBRCertCAType") && !String.IsNullOrEmpty(dicParam["ZBRCertCAType"]))
                {
                    ComFunction.ShowLog("警告：ZBRCertCAType为特殊模式;");
                    ZBRCertCAType = dicParam["ZBRCertCAType"];
                }

                String ZBBCertCAType = "";
                if (dicParam.ContainsKey("ZBBCertCAType") && !String.IsNullOrEmpty(dicParam["ZBBCertCAType"]))
                {
                    ComFunction.ShowLog("警告：ZBBCertType为特殊模式;");
                    ZBBCertCAType = dicParam["ZBBCertCAType"];
                }

                List<String> ZBBCertPaths = new List<String>();
                if (dicParam.ContainsKey("ZBBCertPaths") && !String.IsNullOrEmpty(dicParam["ZBBCertPaths"]))
                {
                    ComFunction.ShowLog("警告：ZBBCertPaths为特殊模式;");
                    // Entries may be separated by C_SpiltStr or by '*', because the first is
                    // mapped to the second before splitting; "a.cer*b.cer" gives two paths. An
                    // empty segment yields an empty path, which the File.Exists check rejects.
                    ZBBCertPaths.AddRange(dicParam["ZBBCertPaths"].Replace(ComFunction.C_SpiltStr, "*").Split('*'));
                }
                //多份BH号
                EpCreateTBFileBidderType ZBBidderType = EpCreateTBFileBidderType.SINGLE;
                // A section number containing C_SpiltStr marks a multi-section bid. The mode is
                // written as the bt attribute and also picks which value seeds the envelope key.
                if (biaoDuanNo.Contains(ComFunction.C_SpiltStr))
                {
                    ZBBidderType = EpCreateTBFileBidderType.MULTI;
                }

                if (dicParam.ContainsKey("bhn") && !String.IsNullOrEmpty(dicParam["bhn"]))
                {
                    bhn = dicParam["bhn"];
                }


                // Optional envelope cipher that is handed to fhelper and later reused for CheckNo.
                // It stays null when EnvelopeAlgorithm is absent, empty, or anything other than
                // TripDes or SM4.
                ICryptoTransform envelopeTransform = null;
                EpCreateTBFileEnvelopeAlgorithm EnvelopeAlgorithm = EpCreateTBFileEnvelopeAlgorithm.NONE;
                //2018-11-01 增加 Trip-DES 信封加密
                if (dicParam.ContainsKey("EnvelopeAlgorithm") && !String.IsNullOrEmpty(dicParam["EnvelopeAlgorithm"]))
                {
                    EnvelopeAlgorithm = (EpCreateTBFileEnvelopeAlgorithm)Enum.Parse(typeof(EpCreateTBFileEnvelopeAlgorithm), dicParam["EnvelopeAlgorithm"], true);
                    if (EnvelopeAlgorithm == EpCreateTBFileEnvelopeAlgorithm.TripDes)
                    {
                        TripleDESCryptoServiceProvider tdsc = new TripleDESCryptoServiceProvider();

                        String key = "";
                        if (ZBBidderType== EpCreateTBFileBidderType.SINGLE)//单份
                        {
                            // Single-section bids key on the section number and multi-section bids
                            // on TBFileGuid, so the same inputs always rebuild the same envelope
                            // key.
                            key = ComFunction.HashString(biaoDuanNo, Encoding.UTF8, EpCreateTBFileHashMode.MD5);
                        }
                        else//多份使用BidGUID
                        {
                            key = ComFunction.HashString(TBFileGuid, Encoding.UTF8, EpCreateTBFileHashMode.MD5);
                        }
                        // The key source is hashed twice: MD5 first gives a hex string, and MD5
                        // over that string's UTF-8 bytes gives the 16-byte key, which makes a
                        // two-key Triple DES key. ECB mode uses no IV.
                        tdsc.Key = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(key), EpCreateTBFileHashMode.MD5);
                        tdsc.Mode = CipherMode.ECB;
                        envelopeTransform = tdsc.CreateEncryptor();
                    }
                    else if (EnvelopeAlgorithm == EpCreateTBFileEnvelopeAlgorithm.SM4)
                    {
                        SM4Managed SM4 = new SM4Managed();

                        String key = "";
                        if (ZBBidderType == EpCreateTBFileBidderType.SINGLE)//单份
                        {
                            key = ComFunction.HashString(biaoDuanNo, Encoding.UTF8, EpCreateTBFileHashMode.SM3);
                        }
                        else//多份使用BidGUID
                        {
                            key = ComFunction.HashString(TBFileGuid, Encoding.UTF8, EpCreateTBFileHashMode.SM3);
                        }
                        // SM3 is applied twice, as in the Triple DES branch. The second hash's 32
                        // bytes split into a 16-byte key (bytes 0 to 15) and a 16-byte CBC IV
                        // (bytes 16 to 31).
                        byte[] sm3a = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(key), EpCreateTBFileHashMode.SM3);
                        byte[] SM4_KEY = new byte[16], SM4_IV = new byte[16];
                        Array.Copy(sm3a, SM4_KEY, 16);
                        Array.Copy(sm3a, 16, SM4_IV, 0, 16);
                        SM4.Key = SM4_KEY;
                        SM4.IV = SM4_IV;

                        SM4.Mode = CipherMode.CBC;

                        envelopeTransform = SM4.CreateEncryptor();
                    }

                }
                fhelper.Transform = envelopeTransform;
                // IsEncrypt receives the enum's numeric value as text, not its name.
                fhelper.IsEncrypt = ((int)EnvelopeAlgorithm).ToString();

                String UnitName = "";
                if (dicParam.ContainsKey("UnitName") && !String.IsNullOrEmpty(dicParam["UnitName"]))
                {
                    UnitName = dicParam["UnitName"];
                }

                ComFunction.ShowLog("证书参数核验中...");
                //文件总数核验
                int CpdmenuCount = 0;                //保存菜单树里边包含的文件数量
                List<OutFileBean> outFileBeans = new List<OutFileBean>();
                // Fills outFileBeans with one bean per output file, each listing its source files
                // in orgs, and returns the menu file count that later becomes the ic attribute. A
                // failed result is passed back unchanged.
                baseRetOb = ComFunction.AssemblingFileInfo(outFileBeans, OrgFilePath, LogoFilePath, TBFilePath, out CpdmenuCount);
                if (!baseRetOb.IsGood)
                {
                    return baseRetOb;
                }

                //2018-11-26 号针对唱标文件产生的兼容性修改
                if (!String.IsNullOrEmpty(outFileBeans[0].orgs[0].LogoFilePath))
                {
                    // Only the first source of the first output file is checked here, yet its logo
                    // path switches every output file of this call to version 4.0.
                    specVersion = new Version("4.0");
                }

              

                ComFunction.ShowLog("招标人证书检查中...");
                // Tenderer branch: the certificate file must exist and parse as X509, and
                // ZBRCertCAType must be a number other than -1 whose CA initialises. An empty type
                // is rejected as well, so a crypt type that needs the tenderer certificate also
                // needs this parameter.
                if (AlvorioCAType.IsNeedZBRCert(CryptType))
                {
                    if (!File.Exists(zhaoBiaoRencryptCertPath))
                    {
                        return RtnMsg.Error(EpCAErrorCode.FILEER_ZBR_CERT_MISS, "招标人证书不存在." + zhaoBiaoRencryptCertPath);
                    }

                    X509Certificate2 zhaoBiaop7bCert = ComFunction.GetCertFromFile(zhaoBiaoRencryptCertPath);
                    if (zhaoBiaop7bCert == null)
                    {
                        return RtnMsg.Error(EpCAErrorCode.CERTER_ZBR_EC_X509_NULL, "招标人证书不是有效的X509格式证书.");
                    }
                    // Export with X509ContentType.Cert gives the DER encoding, so only the public
                    // certificate is kept.
                    zhaoBiaoRencryptSKStr = Convert.ToBase64String(zhaoBiaop7bCert.Export(X509ContentType.Cert)); //得到base64编码

                    //支持不同证书
                    if (ZBRCertCAType.Equals("-1"))
                    {
                        ComFunction.ShowLog(String.Format("警告：根据颁发者{0}判定招标人证书类型为{1}，暂时不支持！", zhaoBiaop7bCert.Issuer,zbrCABase.GetType().ToString()));
                        return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_CAINIT_EXCEPTION, "初始化招标人证书环境失败.");
                    }
                    else if (!ZBRCertCAType.Equals(""))
                    {
                        // int.Parse throws on non-numeric text, which reaches the catch; a CAInit
                        // result of 0 counts as failure.
                        zbrCABase = AlvoRioCA.GetCAInstance(int.Parse(ZBRCertCAType));
                        if (zbrCABase.CAInit(-1) == 0)
                        {
                            return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_CAINIT_EXCEPTION, "初始化招标人证书环境失败.");
                        }
                    }
                    else
                    {
                        return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_CAINIT_EXCEPTION, "ZBRCertCAType为空无法执行加密逻辑.请拨打客服电话4000000000解决！");
                    }


                    //2017-10-10 增加招标人证书移动证书兼容性检查
                    baseRetOb = ComFunction.IsQualificationEncryCert(zbrCABase, zhaoBiaop7bCert);
                    // A null result or an empty RtnContent counts as a pass. Any text is returned
                    // as the error, prefixed with a label for the tenderer certificate.
                    if (baseRetOb != null && baseRetOb.RtnContent != "")
                    {
                        baseRetOb.RtnContent = "招标人证书检测异常：" + baseRetOb.RtnContent;
                        return baseRetOb;
                    }

                }


                ComFunction.ShowLog("投标人证书检查中...");

                // Bidder branch, entered for bidder-based crypt types or when isNeedTBRCertInfo is
                // "1". The same condition later decides signing and the CAType attribute on
                // TBREncryptPublicKey.
                if (AlvorioCAType.IsNeedTBRCert(CryptType)
                    || isNeedTBRCertInfo.Equals("1"))
                {
                    // GetCertEncrypt supplies the encryption certificate and GetCertConext the
                    // signing certificate. Both are turned into X509Certificate2 from their UTF-8
                    // bytes, so they must be in a text form that constructor accepts.
                    TBRCertEncode = cABase.GetCertEncrypt();
                    tbrEncodeCert = cABase.GetCertConext();
                    ComFunction.ShowLog("投标人签名证书为:" + tbrEncodeCert);

                    //创建一个临时目录用作存储投标人的证书
                    String filePath = Application.StartupPath + "\\NorvoBex";
                    // The formatted encryption certificate is written to a fixed file in a
                    // NorvoBex folder under the startup path and is overwritten on each call. That
                    // path is what the bidder wrapping steps pass to GetEncryptSK.
                    tbrEncodeCert_fileName = filePath + "\\TBCert.txt"; //临时文件,并不会直接输出到文件中
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    X509Certificate2 tbrSignX509 = new X509Certificate2(Encoding.UTF8.GetBytes(tbrEncodeCert));
                    //2017-10-19号：写入文件到临时目录，准备进行加密,修改为PEM格式编码
                    File.WriteAllText(tbrEncodeCert_fileName, ComFunction.formatCertBase64(TBRCertEncode));

                    //转成X509封装格式，并读取相关的属性
                    X509Certificate2 engX509 = new X509Certificate2(Encoding.UTF8.GetBytes(TBRCertEncode));

                    //2017-10-10 增加投标人证书移动证书兼容性检查
                    baseRetOb = ComFunction.IsQualificationEncryCert(cABase, engX509);
                    if (baseRetOb != null && baseRetOb.RtnContent != "")
                    {
                        baseRetOb.RtnContent = "投标人证书检测异常：" + baseRetOb.RtnContent;
                        return baseRetOb;
                    }

                    encryptCertSN = cABase.GetCertSN(); //投标人

                    // When the CA asks for it, the signing certificate's serial must equal
                    // GetCertSN once spaces are removed and both are upper-cased; "0a 1b" matches
                    // "0A1B".
                    if (cABase.IsNeedCheckGetCertSN() && !tbrSignX509.SerialNumber.Replace(" ", "").ToUpper().Equals(encryptCertSN.Replace(" ", "").ToUpper()))
                    {
                        return RtnMsg.Error(EpCAErrorCode.CERTER_TBR_SC_SN_UNEQUAL, "读取投标人签名证书异常，证书序列号异常！");
                    }

                    //判断加解密证书的使用者不一样,报错
                    if (!engX509.Subject.Equals(tbrSignX509.Subject))
                    {
                        // The signing and encryption certificates must have identical Subject
                        // strings, otherwise the user is asked to leave only one key device
                        // plugged in.
                        return RtnMsg.Error(EpCAErrorCode.CERTER_SAE_SUBJECT_UNEQUAL,
                            String.Format("签名证书使用者 {0} 和加密证书使用者 {1} 不相同，请确认只插入一把锁后重试。",
                                                        tbrSignX509.Subject, engX509.Subject));
                    }


                }
                else
                {
                    ComFunction.ShowLog("投标人证书无需检查...");
                }

                //2018-08-02 增加 多个招标人情况下的兼容性检查
                if (ZBBCertPaths != null && ZBBCertPaths.Count>0)
                {
                    // The centre CA is built from ZBBCertCAType whenever paths are given, and an
                    // empty type makes int.Parse throw into the catch. Every path must exist,
                    // parse as X509 and pass the qualification check before any output file is
                    // opened.
                    zbbCABase = AlvoRioCA.GetCAInstance(int.Parse(ZBBCertCAType));
                    //初始化环境,错误后会自动退出
                    if (zbbCABase.CAInit(-1) == 0)
                    {
                        return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBB_CAINIT_EXCEPTION, "初始化招标办证书环境失败。");
                    }

                    foreach(string zbbCertPath in ZBBCertPaths)
                    {
                        if (!File.Exists(zbbCertPath))
                        {
                            return RtnMsg.Error(EpCAErrorCode.FILEER_ZBB_CERT_MISS, "招标办/中心证书不存在." + zbbCertPath);
                        }
                        //判断zbbPublicKey是否有效
                        X509Certificate2 zbbPublicKey = ComFunction.GetCertFromFile(zbbCertPath);
                        if (zbbPublicKey == null)
                        {
                            return RtnMsg.Error(EpCAErrorCode.CERTER_ZBB_EC_X509_NULL, "招标办证书不是有效的X509格式证书."+ zbbCertPath);
                        }

                        baseRetOb = ComFunction.IsQualificationEncryCert(zbbCABase, zbbPublicKey);
                        if (baseRetOb != null && baseRetOb.RtnContent != "")
                        {
                            baseRetOb.RtnContent = "招标办证书检测异常：" + baseRetOb.RtnContent;
                            return baseRetOb;
                        }

                    }

                }

                CABase.UpdateProgressBar("已完成检查，准备文件写入....", 10);
                //循环进行多份生成 开始
                for (int outFileIndex = 0; outFileIndex < outFileBeans.Count; outFileIndex++)
                {
                    // Each output file is written and verified in full before the next one starts,
                    // so a failure on a later file returns after earlier files are already
                    // complete on disk.
                    OutFileBean NowOutFileBean = outFileBeans[outFileIndex];


                    ComFunction.ShowLog(String.Format("正在处理:{0}", NowOutFileBean.OutFilePath));
                    //创建文件句柄
                    FileStream isWrite = File.Open(NowOutFileBean.OutFilePath, FileMode.Create, FileAccess.Write);
                    // FileMode.Create truncates an existing file. fhelper and WriteOrgFile both
                    // write to this one stream, so their output appears in call order.
                    fhelper.Write = isWrite;
                    openWrite = isWrite;

                    // Created by the first source that needs it and then shared, so one digest
                    // runs over every source and separator of this file; each output file starts a
                    // new one.
                    HashAlgorithm hash2TotalFile = null;

                    //写入的文本句柄
                    fhelper.WriteFileStr("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                    // FileGLGuid then carries the run settings as numeric attributes: dt is the
                    // file algorithm, ct the crypt type, ht the digest, bt the bidder mode, xv the
                    // version as major.minor (such as "4.0"), ic the menu file count, and bhn.
                    fhelper.WriteXMLNode("UseZBFileGuid", TBFileGuid, null, true);
                    //同时写入符合新要求的Information节点信息
                    fhelper.WriteXMLNode("FileGLGuid", FileGLGuid,
                                            new Dictionary<String, string>
                                               {
                                                {"dt", ((int)EncryMode).ToString()},
                                                {"ct", ((int)CryptType).ToString()},
                                                {"ht", ((int)Digest).ToString()},
                                                {"bt", ((int)ZBBidderType).ToString()},
                                                {"xv",specVersion.ToString(2)},
                                                {"ic",CpdmenuCount.ToString()},
                                                {"bhn",bhn}
                                               }, false);
                    fhelper.WriteXMLNode("UserIdentifier", encryptCertSN, null, true);
                    ComFunction.ShowLog(String.Format("完成头部节点写入，准备加密节点写入..."));

                    //准备文件写入过程
                    fhelper.WriteFileStr("<Cryptograph>");
                    //开始写入密文文件, 一份文件内多个级别的逻辑是这一步，循环从这里开始改写
                    for (int j = 0; j < NowOutFileBean.orgs.Count; j++)
                    {
                        OrgSingleFileBean NowOrgFileBean = NowOutFileBean.orgs[j];
                        // True for every source except the last. With three sources, j = 0 and j =
                        // 1 are followed by separators and j = 2 is not.
                        Boolean IsMulti = j < NowOutFileBean.orgs.Count -1;

                        // A non-empty SpSk-5444 entry replaces the generated key for every source,
                        // so all sources then share one session key.
                        if (dicParam.ContainsKey("SpSk-5444") && !String.IsNullOrEmpty(dicParam["SpSk-5444"]))
                        {
                            ComFunction.ShowLog("警告：SpSk为特殊模式;");
                            NowOrgFileBean.Sk = dicParam["SpSk-5444"];
                        }
                        else
                        {
                            // Appends 32-character hex GUIDs until at least skLength characters
                            // exist, then cuts to size. A skLength of 128 takes exactly four
                            // GUIDs; 100 also takes four (128 characters) and keeps the first 100.
                            // The += appends to whatever Sk already holds.
                            for (int i = 0; i * 32 < skLength; i++)
                            {
                                NowOrgFileBean.Sk += Guid.NewGuid().ToString().Replace("-", "");
                            }
                            NowOrgFileBean.Sk = NowOrgFileBean.Sk.Substring(0, skLength);//控制长度
                        }

                        //写入原始SK的哈希
                        NowOrgFileBean.SkHash = ComFunction.HashString(NowOrgFileBean.Sk, Encoding.UTF8, Digest);

                        ComFunction.ShowLog(String.Format("准备生成第 {0} 个SK，加密方式为：{1}", j, CryptType.ToString()));
                        
                        //加解密方式
                        switch (CryptType)
                        {
                            // NONE stores the session key itself as the envelope.
                            case EpCreateTBFileSKCryptType.NONE:
                                NowOrgFileBean.EncryptSK = NowOrgFileBean.Sk;
                                break;
                            case EpCreateTBFileSKCryptType.TB:
                                // TB wraps the key with the bidder certificate file. When the CA
                                // asks for a test, decrypting the result must give back the
                                // original key.
                                NowOrgFileBean.EncryptSK = cABase.GetEncryptSK(NowOrgFileBean.Sk, tbrEncodeCert_fileName);
                                if (String.IsNullOrEmpty(NowOrgFileBean.EncryptSK))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                }
                                ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + tbrEncodeCert_fileName);

                                if (cABase.IsNeedTestDecrypt() && cABase.GetDecryptSK(NowOrgFileBean.EncryptSK) != NowOrgFileBean.Sk)
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_DECRYPT_EXCEPTION, "模拟投标人解密密钥异常，生成投标文件失败.");
                                }
                                break;
                            case EpCreateTBFileSKCryptType.ZB:
                                NowOrgFileBean.EncryptSK = zbrCABase.GetEncryptSK(NowOrgFileBean.Sk, zhaoBiaoRencryptCertPath);
                                if (String.IsNullOrEmpty(NowOrgFileBean.EncryptSK))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                }
                                ComFunction.ShowLog("招标人加密成功：" + zhaoBiaoRencryptCertPath);
                                break;
                            // TB_ZB nests two layers: the bidder wraps first and the tenderer
                            // wraps the bidder's ciphertext. The hash of that inner ciphertext is
                            // kept as LastButOneEncryHash and later ends up in the lesh attribute.
                            // Only the inner layer is test-decrypted.
                            case EpCreateTBFileSKCryptType.TB_ZB:
                                String zHash = cABase.GetEncryptSK(NowOrgFileBean.Sk, tbrEncodeCert_fileName);
                                if (String.IsNullOrEmpty(zHash))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                }
                                ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + tbrEncodeCert_fileName);

                                if (cABase.IsNeedTestDecrypt() && cABase.GetDecryptSK(zHash) != NowOrgFileBean.Sk)
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_DECRYPT_EXCEPTION, "模拟解密密钥异常，生成投标文件失败.");
                                }

                                NowOrgFileBean.LastButOneEncryHash = ComFunction.HashString(zHash, Encoding.UTF8, Digest);

                                NowOrgFileBean.EncryptSK = zbrCABase.GetEncryptSK(zHash, zhaoBiaoRencryptCertPath);

                                if (String.IsNullOrEmpty(NowOrgFileBean.EncryptSK))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                }
                                ComFunction.ShowLog("招标人加密成功，招标人证书路径为：" + zhaoBiaoRencryptCertPath);
                                break;
                            // ZB_TB reverses the order, with the tenderer inside and the bidder
                            // outside. The test decrypt of the outer layer must yield the tenderer
                            // ciphertext zKey.
                            case EpCreateTBFileSKCryptType.ZB_TB:
                                String zKey = zbrCABase.GetEncryptSK(NowOrgFileBean.Sk, zhaoBiaoRencryptCertPath);
                                if (String.IsNullOrEmpty(zKey))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                }
                                ComFunction.ShowLog("招标人加密成功，招标人证书路径为：" + zhaoBiaoRencryptCertPath);


                                NowOrgFileBean.LastButOneEncryHash = ComFunction.HashString(zKey, Encoding.UTF8, Digest);

                                NowOrgFileBean.EncryptSK = cABase.GetEncryptSK(zKey, tbrEncodeCert_fileName);
                                if (String.IsNullOrEmpty(NowOrgFileBean.EncryptSK))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                }
                                ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + tbrEncodeCert_fileName);
                                if (cABase.IsNeedTestDecrypt() && cABase.GetDecryptSK(NowOrgFileBean.EncryptSK) != zKey)
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_DECRYPT_EXCEPTION, "模拟解密密钥异常，生成投标文件失败.");
                                }
                                break;
                            // Builds one bidder-wrapped copy per authority: first
                            // bidder(tenderer(Sk)), then bidder(centre(Sk)) for each centre path,
                            // joined by C_SpiltStr. Two centre paths give three parts. Here the
                            // round-trip decrypt checks run regardless of IsNeedTestDecrypt, and
                            // no LastButOneEncryHash is set.
                            case EpCreateTBFileSKCryptType.ZBAndZX_TB:
                                //2017-05-09 建立在招标办的基础上，先使用招标办加密SK，然后使用招标人上传的笔录单位人证书加密

                                String firstkey = zbrCABase.GetEncryptSK(NowOrgFileBean.Sk, zhaoBiaoRencryptCertPath);
                                if (String.IsNullOrEmpty(firstkey))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                }
                                ComFunction.ShowLog("招标人加密成功，招标人证书路径为：" + zhaoBiaoRencryptCertPath);

                                String secondkey = cABase.GetEncryptSK(firstkey, tbrEncodeCert_fileName);
                                if (String.IsNullOrEmpty(secondkey))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                }
                                ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + tbrEncodeCert_fileName);

                                if (cABase.GetDecryptSK(secondkey) != firstkey)
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_DECRYPT_EXCEPTION, "模拟投标人第一次解密密钥异常，生成投标文件失败.");
                                }

                                foreach (String zbbSinglePath in ZBBCertPaths)
                                {
                                    String firstzbbkey = zbbCABase.GetEncryptSK(NowOrgFileBean.Sk, zbbSinglePath);

                                    if (String.IsNullOrEmpty(firstzbbkey))
                                    {
                                        return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBB_ENCRYPT_EXCEPTION, "招标办加密失败.");
                                    }
                                    ComFunction.ShowLog("招标办加密成功，招标办证书路径为：" + zbbSinglePath);

                                    String secondzbbkey = cABase.GetEncryptSK(firstzbbkey, tbrEncodeCert_fileName);
                                    if (String.IsNullOrEmpty(secondzbbkey))
                                    {
                                        return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                    }
                                    ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + tbrEncodeCert_fileName);

                                    if (cABase.GetDecryptSK(secondzbbkey) != firstzbbkey)
                                    {
                                        return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_DECRYPT_EXCEPTION, "模拟解密密钥异常，生成投标文件失败.");
                                    }

                                    secondkey = secondkey + ComFunction.C_SpiltStr + secondzbbkey;


                                }


                                NowOrgFileBean.EncryptSK = secondkey;

                                break;
                            // ZBAndZX wraps the tenderer ciphertext again with each centre
                            // certificate and keeps only those outer results, joined by
                            // C_SpiltStr; the separator is added only once EncryptSK holds text.
                            // With no centre paths, EncryptSK keeps whatever it held before.
                            case EpCreateTBFileSKCryptType.ZBAndZX:
                                //2017-05-09 建立在招标办的基础上，先使用招标办加密SK，然后使用招标人上传的笔录单位人证书加密

                                firstkey = zbrCABase.GetEncryptSK(NowOrgFileBean.Sk, zhaoBiaoRencryptCertPath);

                                if (String.IsNullOrEmpty(firstkey))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION, "招标人加密失败.");
                                }
                                ComFunction.ShowLog("招标人加密成功，招标人证书路径为：" + zhaoBiaoRencryptCertPath);


                                foreach (String zbbSinglePath in ZBBCertPaths)
                                {
                                    if (!String.IsNullOrEmpty(NowOrgFileBean.EncryptSK))
                                    {
                                        NowOrgFileBean.EncryptSK += ComFunction.C_SpiltStr;
                                    }

                                    String tempkey = zbbCABase.GetEncryptSK(firstkey, zbbSinglePath);
                                    NowOrgFileBean.EncryptSK += tempkey;

                                    if (String.IsNullOrEmpty(tempkey))
                                    {
                                        return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_ZBB_ENCRYPT_EXCEPTION, "招标办加密失败.");
                                    }
                                    ComFunction.ShowLog("招标办加密成功，招标办证书路径为：" + zbbSinglePath);

                                }

                                break;

                            // The PIN mode wraps the key with TBPin through EncrySkByPin, and no
                            // certificate takes part.
                            case EpCreateTBFileSKCryptType.TB_PIN:
                                //添加PIN码加密
                                NowOrgFileBean.EncryptSK = ComFunction.EncrySkByPin(NowOrgFileBean.Sk, tbPin);
                                break;
                            // TBAndPin stores two separate wrappings of the same key in a small
                            // JSON object: the bidder-certificate wrapping under CAKey and the PIN
                            // wrapping under PIN. The PIN round trip is always checked; the
                            // certificate round trip is checked only when the CA asks.
                            case EpCreateTBFileSKCryptType.TBAndPin:
                                String tbHash = cABase.GetEncryptSK(NowOrgFileBean.Sk, tbrEncodeCert_fileName);
                                if (String.IsNullOrEmpty(tbHash))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                                }
                                ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + tbrEncodeCert_fileName);
                                //检测加密的有效性


                                if (cABase.IsNeedTestDecrypt() && cABase.GetDecryptSK(tbHash) != NowOrgFileBean.Sk)
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_DECRYPT_EXCEPTION, "模拟投标人解密密钥异常，生成投标文件失败.");
                                }
                                String zTBpinSk = ComFunction.EncrySkByPin(NowOrgFileBean.Sk, tbPin);
                                if (ComFunction.DecSkByPin(zTBpinSk, tbPin) != NowOrgFileBean.Sk)
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_PIN_ERROR_EXCEPTION, "模拟PIN码还原异常，生成投标文件失败.");
                                }
                                //不需要验证数字签名了，因为验证的时候会重置pin码
                                NowOrgFileBean.EncryptSK = "{\"CAKey\":[{\"EnCrypted\":\"" + tbHash + "\",\"Ext\":\"\"}],\"PIN\":[{\"EnCrypted\":\"" + zTBpinSk + "\",\"Ext\":\"\"}]}";
                                break;
                            // An unlisted crypt type returns an error while the output file is
                            // still open; finally closes it.
                            default:
                                return RtnMsg.Error(EpCAErrorCode.PARAMER_CRYPT_TYPE_NULL, "加密流程方式不能为空");

                        }

                        // Envelopes and layer hashes of all sources are concatenated, with
                        // SPLITSTR_FILE_MULTI after each source except the last, so two sources
                        // give E0, separator, E1. TotalLastEncryptHash gets the separators even
                        // when the layer hashes are empty, which affects the lesh check further
                        // down.
                        if (IsMulti)
                        {
                            NowOutFileBean.TotalEncryptSK = NowOutFileBean.TotalEncryptSK + NowOrgFileBean.EncryptSK+ ComFunction.SPLITSTR_FILE_MULTI;
                            NowOutFileBean.TotalLastEncryptHash = NowOutFileBean.TotalLastEncryptHash + NowOrgFileBean.LastButOneEncryHash + ComFunction.SPLITSTR_FILE_MULTI;
                        }
                        else
                        {
                            NowOutFileBean.TotalEncryptSK += NowOrgFileBean.EncryptSK;
                            NowOutFileBean.TotalLastEncryptHash += NowOrgFileBean.LastButOneEncryHash;
                        }

                        ComFunction.ShowLog("加密后SK：" + NowOutFileBean.TotalEncryptSK + ";" + NowOutFileBean.TotalLastEncryptHash);

                        CABase.UpdateProgressBar(String.Format("完成密钥计算，开始第 {0} 文件加密写入....", j + 1), 20);
                        //计算原始文件Hash
                        NowOrgFileBean.OrgFileHash = ComFunction.HashFile(NowOrgFileBean.FilePath, Digest);
                        // Source and logo hashes use the chosen Digest and are later compared with
                        // what decryption returns. LogoFileHash stays unset for a source without a
                        // logo.
                        if (!String.IsNullOrEmpty(NowOrgFileBean.LogoFilePath))
                        {
                            NowOrgFileBean.LogoFileHash = ComFunction.HashFile(NowOrgFileBean.LogoFilePath, Digest);
                        }

                        switch (EncryMode)
                        {
                            // AES key material comes from Rfc2898DeriveBytes over Sk with a fixed
                            // salt and its default iteration count. Two successive GetBytes(16)
                            // calls return consecutive bytes: the first 16 are the key and the
                            // next 16 the IV. The same Sk therefore always derives the same key
                            // and IV.
                            case EpCreateTBFileAlgorithm.AES:

                                //2018-11-06 「安全issues」 安全问题 升级加密 Rfc2898DeriveBytes派生，而不是简单的使用MD5填充
                                var secretKey1 = new Rfc2898DeriveBytes(NowOrgFileBean.Sk, new byte[8]);
                                var rij = new RijndaelManaged();
                                rij.Key = secretKey1.GetBytes(16); //偷懒使用系统的方式派生
                                rij.Mode = CipherMode.CBC;
                                rij.Padding = PaddingMode.PKCS7;
                                rij.IV = secretKey1.GetBytes(16);
                                if (hash2TotalFile == null)
                                {
                                    hash2TotalFile = SHA1.Create();
                                }
                                // The encryptor is disposed after each source. WriteOrgFile
                                // receives the stream, the shared digest, the source index and
                                // IsMulti, so each source enters the file and the digest in order.
                                using (var encryptor = rij.CreateEncryptor())
                                {
                                    ComFunction.WriteOrgFile(NowOrgFileBean, isWrite, hash2TotalFile, j, IsMulti, encryptor);
                                }
                                break;
                            // SM4 derives 32 bytes with PBKDF2 over SM3, 1000 iterations and a
                            // fixed salt, split into the key (bytes 0 to 15) and the IV (bytes 16
                            // to 31). The running file digest is SM3 here instead of SHA1.
                            case EpCreateTBFileAlgorithm.SM4: //使用SM4方式加密文件
                                                              //2018-11-01 增加sm4 to check
                                byte[] saltbt = new byte[8];
                                PBKDF2 pbk2 = new PBKDF2();
                                byte[] sm3fix = pbk2.DeriveKey(Encoding.UTF8.GetBytes(NowOrgFileBean.Sk), saltbt, 1000, 32, new SM3Digest()); //64个字符 

                                byte[] SM4_KEY = new byte[16], SM4_IV = new byte[16];
                                Array.Copy(sm3fix, SM4_KEY, 16);
                                Array.Copy(sm3fix, 16, SM4_IV, 0, 16);

                                SM4Managed SM4_Encryptor = new SM4Managed();
                                SM4_Encryptor.Key = SM4_KEY;
                                SM4_Encryptor.Mode = CipherMode.CBC;
                                SM4_Encryptor.Padding = PaddingMode.PKCS7;
                                SM4_Encryptor.IV = SM4_IV;

                                if (hash2TotalFile == null)
                                {
                                    hash2TotalFile = SM3.Create();
                                }
                                using (var encryptor = SM4_Encryptor.CreateEncryptor())
                                {
                                    ComFunction.WriteOrgFile(NowOrgFileBean, isWrite, hash2TotalFile, j, IsMulti, encryptor);
                                }
                                break;
                            case EpCreateTBFileAlgorithm.TripDes:
                            case EpCreateTBFileAlgorithm.NETTripDes:
                            // TripDes, NETTripDes and any other value derive a Triple DES key with
                            // PasswordDeriveBytes.CryptDeriveKey over SHA1, and use CBC with a
                            // fixed IV.
                            default:
                                PasswordDeriveBytes secretKey2 = new PasswordDeriveBytes(NowOrgFileBean.Sk, new byte[8]);
                                byte[] key2 = secretKey2.CryptDeriveKey("TripleDES", "SHA1", 0, new byte[8]);
                                TripleDESCryptoServiceProvider tdsc = new TripleDESCryptoServiceProvider();
                                tdsc.Key = key2;
                                tdsc.Mode = CipherMode.CBC;
                                tdsc.Padding = PaddingMode.PKCS7;
                                tdsc.IV = new byte[8];

                                if (hash2TotalFile == null)
                                {
                                    hash2TotalFile = SHA1.Create();
                                }
                                using (var encryptor = tdsc.CreateEncryptor())
                                {
                                    ComFunction.WriteOrgFile(NowOrgFileBean, isWrite, hash2TotalFile, j, IsMulti, encryptor);
                                }
                                break;

                        }

                        // The same separator goes into both the digest and the file, so EHash
                        // stays aligned with the written Cryptograph content; the last source gets
                        // neither.
                        if (IsMulti)
                        {
                            byte[] splitBytes = Encoding.UTF8.GetBytes(ComFunction.SPLITSTR_FILE_MULTI);
                            hash2TotalFile.TransformBlock(splitBytes, 0, splitBytes.Length, splitBytes, 0);
                            fhelper.WriteFileStr(ComFunction.SPLITSTR_FILE_MULTI);
                        }


                    }

                    fhelper.WriteFileStr("</Cryptograph>\r\n");



                    //SM3算法这里在网上直接查看会得不到正确的结果，sm3算法得到的是大写的16进制。支持大小写hash计算的
                    StringBuilder shash = new StringBuilder();
                    // EHash is the digest in upper-case hex with two characters per byte, so 0x0a
                    // becomes "0A". A SHA1 digest gives 40 characters and an SM3 digest 64.
                    for (int i = 0; i < hash2TotalFile.Hash.Length; i++)
                    {
                        shash.Append(hash2TotalFile.Hash[i].ToString("X2"));
                    }

                    EHash = shash.ToString();
                    ComFunction.ShowLog("EHash 计算成功:" + EHash);

                    CABase.UpdateProgressBar(String.Format("文件写入成功，准备签名和其他节点中...."), 92);

                    ComFunction.ShowLog("准备写入原始投标文件数字签名TBFileDigitalSignal");

                    // One signature per source over its OrgFileHash, joined by
                    // SPLITSTR_FILE_MULTI. Only the first signature is checked for emptiness, and
                    // only when CryptType is not NONE.
                    if (AlvorioCAType.IsNeedTBRCert(CryptType)
                        || isNeedTBRCertInfo.Equals("1"))
                    {
                        NowOutFileBean.TBFileDigitalSignal = cABase.SignData(NowOutFileBean.orgs[0].OrgFileHash, 0);
                        if (String.IsNullOrEmpty(NowOutFileBean.TBFileDigitalSignal) && CryptType != EpCreateTBFileSKCryptType.NONE)
                        {
                            return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_SIGN_EXCEPTION, "投标人签名失败.");
                        }
                        for (int j = 1; j < NowOutFileBean.orgs.Count; j++)
                        {
                            NowOutFileBean.TBFileDigitalSignal = NowOutFileBean.TBFileDigitalSignal + ComFunction.SPLITSTR_FILE_MULTI + cABase.SignData(NowOutFileBean.orgs[j].OrgFileHash, 0);
                        }
                    }
                    else
                    {
                        NowOutFileBean.TBFileDigitalSignal = "";
                    }

                    fhelper.WriteXMLNode("TBFileDigitalSignal", NowOutFileBean.TBFileDigitalSignal, null, false);

                    //计算投标文件数字签名的Hash
                    String ehashTBFileDigitalSignal = ComFunction.HashString(NowOutFileBean.TBFileDigitalSignal, Encoding.UTF8, Digest);
                    // Each major value is followed by a node holding its Digest hash. This one
                    // covers the signature string, which is empty when no signing happened.
                    fhelper.WriteXMLNode("ETBFileDigitalSignalHash", ehashTBFileDigitalSignal, null, false);

                    //写入其他信息
                    if (AlvorioCAType.IsNeedZBRCert(CryptType))
                    {
                        // The CAType attribute appears only when the tenderer certificate was
                        // needed; otherwise the node is still written, with an empty value.
                        fhelper.WriteXMLNode("ZBREncryptPublicKey", zhaoBiaoRencryptSKStr, new Dictionary<String, string> { { "CAType", zbrCABase.CAType().ToString() } }, true);
                    }
                    else
                    {
                        fhelper.WriteXMLNode("ZBREncryptPublicKey", zhaoBiaoRencryptSKStr, null, true);
                    }


                    if (AlvorioCAType.IsNeedTBRCert(CryptType) 
                        || isNeedTBRCertInfo.Equals("1"))
                    {
                        fhelper.WriteXMLNode("TBREncryptPublicKey", TBRCertEncode, new Dictionary<String, string> { { "CAType", cABase.CAType().ToString() } }, true);
                    }
                    else
                    {
                        fhelper.WriteXMLNode("TBREncryptPublicKey", TBRCertEncode, null, true);
                    }


                    //2017-05-02，增加锁的序列号,增加加密逻辑，防止被直接固定
                    if (!String.IsNullOrEmpty(devSN))
                    {
                        // The device serial is wrapped with EncrySkByPin, using the section number
                        // as the PIN, and is attached as the dev attribute of the
                        // signing-certificate node.
                        String encryptDevSN = ComFunction.EncrySkByPin(devSN, biaoDuanNo);
                        fhelper.WriteXMLNode("TBRPublicKey", tbrEncodeCert, new Dictionary<String, string> { { "dev", encryptDevSN } }, true);
                    }
                    else
                    {
                        fhelper.WriteXMLNode("TBRPublicKey", tbrEncodeCert, null, true);
                    }


                    //判定返回加密的密文为一层或者二层,二层需要写入额外的lesh信息
                    if (String.IsNullOrEmpty(NowOutFileBean.TotalLastEncryptHash))
                    {
                        // lesh is added only when layer hashes or separators were collected, which
                        // comes from TB_ZB and ZB_TB and from separator text when there are
                        // several sources.
                        fhelper.WriteXMLNode("DigitalEnvelope", NowOutFileBean.TotalEncryptSK, null, false);
                    }
                    else
                    {
                        fhelper.WriteXMLNode("DigitalEnvelope", NowOutFileBean.TotalEncryptSK, new Dictionary<String, string> { { "lesh", NowOutFileBean.TotalLastEncryptHash } }, false);

                    }


                    //计算数字信封的Hash
                    String ehashDigitalEnvelope = ComFunction.HashString(NowOutFileBean.TotalEncryptSK, Encoding.UTF8, Digest);
                    fhelper.WriteXMLNode("EDigitalEnvelopeHash", ehashDigitalEnvelope, null, false);


                    fhelper.WriteXMLNode("BiaoDuanNo", biaoDuanNo, null, true);
                    fhelper.WriteXMLNode("BiaoDuanName", biaoDuanName, null, true);


                    //对加密证书的使用者解析出来的XXX是否和用户投标的企业先关，加强企业的安全性，防止文件泄露
                    String EnckeyEncryptCertSource = cABase.GetCertUnitName();
                    // Passes when UnitName is empty or when either name contains the other: "ABC"
                    // against a certificate name "ABC Ltd" passes. An empty certificate name also
                    // passes, because every string contains the empty string. Returning here
                    // leaves the part of the file already written on disk.
                    if (!UnitName.Equals("") && !EnckeyEncryptCertSource.Contains(UnitName) && !UnitName.Contains(EnckeyEncryptCertSource))
                    {
                        return RtnMsg.Error(EpCAErrorCode.CERTER_INPUTUNITNAME_NOTEQ_CERTUNITNAME, 
                            String.Format("系统检测到您在制作标书的时候同时使用了 {0} 和 {1} 的证书，请检查移动证书或锁使用是否正确并重新制作生成。", UnitName, EnckeyEncryptCertSource));
                    }
                    //2015-07-08 若传递不为空使用传递的单位名字，否则使用证书中包含的
                    if (String.IsNullOrEmpty(EnckeyEncryptCertSource) && !String.IsNullOrEmpty(UnitName))
                    {
                        // Uses the caller's unit name only when the certificate gave none.
                        EnckeyEncryptCertSource = UnitName;
                    }
                    fhelper.WriteXMLNode("UnitName", EnckeyEncryptCertSource, null, true);

                    //开始添加相关的计算Hash的芯算方法，这个要添加一些常规的信息和优化时区的问题
                    DateTime tempDatetime = DateTime.Now;
                    // Local time with no offset. It is written as CreateData and prefixed to the
                    // inputs of the hashes below, so checking them again needs this exact string.
                    String createTime = tempDatetime.ToString("yyyy-MM-ddTHH:mm:ss");
                    fhelper.WriteXMLNode("CreateData", createTime, null, false);

                    // machineKey is chosen in this order: the MachineKey parameter when no
                    // MachineKeyType key exists, the CA's current key when neither key exists, and
                    // the MachineKeyType choice when that value is non-empty. If the
                    // MachineKeyType key is present but empty, machineKey stays empty and no error
                    // is raised.
                    String machineKey = "";//最终取的机器码，8字节；
                    //无参数时，默认取本机机器码
                    if (dicParam.ContainsKey("MachineKey") && !dicParam.ContainsKey("MachineKeyType"))
                    {
                        machineKey = dicParam["MachineKey"];
                    }
                    //当没有指定机器码时，取本机计算的机器码
                    if (!dicParam.ContainsKey("MachineKey") && !dicParam.ContainsKey("MachineKeyType"))
                    {
                        machineKey = cABase.GetCurrentMachineKey();
                    }

                    //2018-08-02 增加多种方式的获取独立机器吗的模式
                    EpCreateTBFileMachineKeyType machineKeyType = EpCreateTBFileMachineKeyType.CurrentMachineKey;
                    if (dicParam.ContainsKey("MachineKeyType") && !String.IsNullOrEmpty(dicParam["MachineKeyType"]))
                    {
                        machineKeyType = (EpCreateTBFileMachineKeyType)Enum.Parse(typeof(EpCreateTBFileMachineKeyType), dicParam["MachineKeyType"], true);
                        switch (machineKeyType)
                        {
                            case EpCreateTBFileMachineKeyType.CurrentMachineKey:
                                machineKey = cABase.GetCurrentMachineKey();
                                break;
                            case EpCreateTBFileMachineKeyType.CurrentMachineKeyExt:
                                machineKey = cABase.GetCurrentMachineKeyExt();
                                break;
                            case EpCreateTBFileMachineKeyType.CurrentMachineKeyAll:
                                machineKey = cABase.GetCurrentMachineKeyAll();
                                break;
                            default:
                                machineKey = cABase.GetCurrentMachineKey();
                                break;
                        }

                        // Only the MachineKeyType path rejects an empty machine key.
                        if (String.IsNullOrEmpty(machineKey))
                        {
                            ComFunction.ShowLog("获取工具机器码为空，停止生成");
                            return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_UNKNOWN_EXCEPTION, "生成失败，请联系客服。");
                        }
                    }

                    //2017-09-22 增加时区兼容性修改，MachineKeyHash计算不包含时区信息
                    String MachineKeyHash = ComFunction.HashString(createTime + machineKey, Encoding.UTF8, Digest);
                    //2017-09-21 emkhash
                    String emkhash = ComFunction.HashString(fhelper.WriteXMLNode("MachineKey", machineKey, null, true)
                                                            + MachineKeyHash, Encoding.UTF8, Digest);

                    // MachineKeyHash hashes createTime + machineKey. emk hashes the string
                    // WriteXMLNode returned for the MachineKey node plus that hash, so the
                    // MachineKey node has to be written first, as it is above.
                    fhelper.WriteXMLNode("MachineKeyHash", MachineKeyHash,
                                                            new Dictionary<String, string>
                                                            {
                                                                {"emk", emkhash},
                                                            }, false);
                    fhelper.WriteXMLNode("Version", ZiDanVersion, null, false);

                    // machineKey is reused here only as a scratch string: createTime + Version
                    // text feeds VersionHash.
                    machineKey = createTime + ZiDanVersion;
                    String VersionHash = ComFunction.HashString(machineKey, Encoding.UTF8, Digest);
                    fhelper.WriteXMLNode("VersionHash", VersionHash, null, false);

                    ComFunction.ShowLog("准备生成不加密投标文件hash");

                    // OrgHash is laid out as session-key hashes, then source file hashes, then
                    // logo hashes. Each list is joined by SPLITSTR_FILE_MULTI and the three lists
                    // are separated by ★★★, so two sources give S0 sep S1 ★★★ F0 sep F1 ★★★ L0 sep
                    // L1. Missing logo hashes leave empty slots.
                    StringBuilder sbSkHash = new StringBuilder();
                    sbSkHash.Append(NowOutFileBean.orgs[0].SkHash);
                    for (int i = 1; i < NowOutFileBean.orgs.Count; i++)
                    {
                        sbSkHash.Append(ComFunction.SPLITSTR_FILE_MULTI + NowOutFileBean.orgs[i].SkHash);
                    }
                    sbSkHash.Append("★★★" + NowOutFileBean.orgs[0].OrgFileHash);
                    for (int i = 1; i < NowOutFileBean.orgs.Count; i++)
                    {
                        sbSkHash.Append(ComFunction.SPLITSTR_FILE_MULTI + NowOutFileBean.orgs[i].OrgFileHash);
                    }

                    sbSkHash.Append("★★★" + NowOutFileBean.orgs[0].LogoFileHash);
                    for (int i = 1; i < NowOutFileBean.orgs.Count; i++)
                    {
                        sbSkHash.Append(ComFunction.SPLITSTR_FILE_MULTI + NowOutFileBean.orgs[i].LogoFileHash);
                    }


                    fhelper.WriteXMLNode("OrgHash", sbSkHash.ToString(), null, false);
                    fhelper.WriteXMLNode("Ehash", EHash, null, false);

                    //2017-03-25 加入验证顺序的概念，防止文件被手工篡改
                    fhelper.WriteXMLNode("SoftName", SoftName, null, false);

                    // orderHash joins EHash, the signatures, the section number and name, and the
                    // unit name with underscores. CheckNo is this string encrypted, which ties
                    // those values together.
                    String orderHash = String.Format("{0}_{1}_{2}_{3}_{4}_CHECK_NO_KEY", EHash, NowOutFileBean.TBFileDigitalSignal, biaoDuanNo, biaoDuanName, EnckeyEncryptCertSource);

                    String CheckNo = "";
                    // SM4 mode requires an envelope transform; without one the thrown exception
                    // reaches the catch. Because that transform was handed to fhelper, a flushable
                    // SM4 transform has ResetIV called first. TransformFinalBlock then runs over
                    // the UTF-8 bytes and the result is stored as Base64.
                    if (EncryMode == EpCreateTBFileAlgorithm.SM4)
                    {
                        if (envelopeTransform == null)
                        {
                            throw new Exception("国密算法必须使用信封加密，请传递EnvelopeAlgorithm为SM4");
                        }
                        if (envelopeTransform is SM4MangedTransform)
                        {
                            ((SM4MangedTransform)envelopeTransform).ResetIV();
                        }
                        byte[] buffer = Encoding.UTF8.GetBytes(orderHash);
                        CheckNo = Convert.ToBase64String(envelopeTransform.TransformFinalBlock(buffer, 0, buffer.Length));
                    }
                    else
                    {
                        // Other file algorithms let the bidder CA object produce CheckNo, with
                        // CHECK_NO_KEY passed as the first argument.
                        CheckNo = cABase.EncryptStr("CHECK_NO_KEY", orderHash);
                    }


                    fhelper.WriteXMLNode("CheckNo", CheckNo, null, false); //CA签名的信息

                    //将投标文件类型写入到TBFile中
                    if (outFileBeans.Count > 1)
                    {
                        // The FileType parameter is replaced here: with several output files it
                        // becomes the 1-based file position ("1", "2", ...), and with one file it
                        // is "0". The dictionary only has to contain the key.
                        FileType = (outFileIndex + 1).ToString();
                    }
                    else
                    {
                        FileType = "0";
                    }
                    fhelper.WriteXMLNode("FileType", FileType, null, false);

                    fhelper.WriteXMLNode("SoftVersion", SoftVersion, null, false);
                    // SoftVersionHash covers createTime + FileType + SoftVersion, without the
                    // version code used above.
                    machineKey = createTime + FileType + SoftVersion; //为了和Organization中统一，删除版本控制码
                    String SoftVersionHash = ComFunction.HashString(machineKey, Encoding.UTF8, Digest);
                    fhelper.WriteXMLNode("SoftVersionHash", SoftVersionHash, null, false);

                    fhelper.WriteFileStr("</TBFile>");//同时无论写入什么节点后框都需要先写入父节点关闭节点其文件才是合法的


                    //关闭文件句柄
                    isWrite.Flush();
                    // The stream is flushed and closed before verification, because DecryptFile is
                    // given the file path.
                    isWrite.Close();

                    ComFunction.ShowLog("完成完整节点写入，准备进行自验证检测...");
                    CABase.UpdateProgressBar(String.Format("加密文件生成完成，准备进行模拟解密...."), 96);

                    //校验
                    String outFileHash4OrgFile = "";
                    String outFileHash4LogoFile = "";
                    // With a single output file holding several sources, every source is checked
                    // by its index. Every other case decrypts index -1 with the first source's key
                    // and checks only that source, so in a multi-file run each file has one source
                    // checked.
                    if (outFileBeans.Count == 1 && NowOutFileBean.orgs.Count > 1)
                    {
                        for (int remoteCheckIndex = 0; remoteCheckIndex < NowOutFileBean.orgs.Count; remoteCheckIndex++)
                        {
                            OrgSingleFileBean checkOrgFileBean = NowOutFileBean.orgs[remoteCheckIndex];
                            ComFunction.ShowLog(String.Format("CASE1：准备解密第{0}份文件", remoteCheckIndex + 1));
                            // Logo files are decrypted and compared only for version 4.0 and
                            // above.
                            if (specVersion >= new Version("4.0"))
                            {
                                // DecryptFile returns a hash of the recovered content, which is
                                // compared with the hash taken before encryption; any difference
                                // fails the whole call.
                                outFileHash4LogoFile = cABase.DecryptFile(NowOutFileBean.OutFilePath, "", checkOrgFileBean.Sk, EncryMode, remoteCheckIndex, NowOutFileBean.orgs.Count, specVersion.ToString(2), EpCreateTBFileOrgFileType.LogoFile, 0);

                                if (!outFileHash4LogoFile.Equals(checkOrgFileBean.LogoFileHash))
                                {
                                    return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_FINAL_DECRYPT_EXCEPTION,
                                            String.Format("验证第{2}份唱标文件解密后原文Hash值不匹配{0}/{1}，生成失败。",
                                                outFileHash4LogoFile, checkOrgFileBean.LogoFileHash, remoteCheckIndex + 1));
                                }
                                ComFunction.ShowLog(String.Format(" 对解密后的投标唱标文件{1}验签:{0} 成功。", outFileHash4LogoFile, remoteCheckIndex + 1));
                            }
                            outFileHash4OrgFile = cABase.DecryptFile(NowOutFileBean.OutFilePath, "", checkOrgFileBean.Sk, EncryMode, remoteCheckIndex, NowOutFileBean.orgs.Count, specVersion.ToString(2), EpCreateTBFileOrgFileType.OrgFile, 0);

                            if (!outFileHash4OrgFile.Equals(checkOrgFileBean.OrgFileHash))
                            {
                                return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_FINAL_DECRYPT_EXCEPTION,
                                        String.Format("验证第{2}份文件解密后原文Hash值不匹配{0}/{1}，生成失败。",
                                            outFileHash4OrgFile, checkOrgFileBean.OrgFileHash, remoteCheckIndex + 1));
                            }
                            ComFunction.ShowLog(String.Format(" 对解密后的投标文件{1}验签:{0} 成功。", outFileHash4OrgFile, remoteCheckIndex + 1));
                        }
                    }
                    else
                    {
                        ComFunction.ShowLog(String.Format("CASE1：准备解密第{0}份文件", NowOutFileBean.Index));
                        if (specVersion >= new Version("4.0"))
                        {
                            outFileHash4LogoFile = cABase.DecryptFile(NowOutFileBean.OutFilePath, "", NowOutFileBean.orgs[0].Sk, EncryMode, -1, NowOutFileBean.orgs.Count, specVersion.ToString(2), EpCreateTBFileOrgFileType.LogoFile, 0);

                            if (!outFileHash4LogoFile.Equals(NowOutFileBean.orgs[0].LogoFileHash))
                            {
                                return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_FINAL_DECRYPT_EXCEPTION,
                                        String.Format("验证第{2}份唱标文件解密后原文Hash值不匹配{0}/{1}，生成失败。",
                                            outFileHash4LogoFile, NowOutFileBean.orgs[0].LogoFileHash, NowOutFileBean.Index));
                            }
                            ComFunction.ShowLog(String.Format(" 对解密后的唱标文件{1}验签:{0} 成功。", outFileHash4LogoFile, NowOutFileBean.Index));
                        }
                        outFileHash4OrgFile = cABase.DecryptFile(NowOutFileBean.OutFilePath, "", NowOutFileBean.orgs[0].Sk, EncryMode, -1, NowOutFileBean.orgs.Count, specVersion.ToString(2), EpCreateTBFileOrgFileType.OrgFile, 0);

                        if (!outFileHash4OrgFile.Equals(NowOutFileBean.orgs[0].OrgFileHash))
                        {
                            return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_FINAL_DECRYPT_EXCEPTION,
                                    String.Format("验证第{2}份文件解密后原文Hash值不匹配{0}/{1}，生成失败。",
                                        outFileHash4OrgFile, NowOutFileBean.orgs[0].OrgFileHash, NowOutFileBean.Index));
                        }
                        ComFunction.ShowLog(String.Format(" 对解密后的投标文件{1}验签:{0} 成功。", outFileHash4OrgFile, NowOutFileBean.Index));
                    }
                }

                //循环进行多份生成 结束



                CABase.UpdateProgressBar(String.Format("完成...."), 100);

                return RtnMsg.Good;
            }
            catch (Exception ex)
            {
                // Any exception, including missing keys, bad enum or number text and I/O failures,
                // is logged with its stack trace and returned as an unknown-error result.
                ComFunction.ShowLog(CABase.LogLevel.Error, "*****生成投标文件失败, 出现异常*****\r\n" + ex.StackTrace + "\r\n" + ex.Message);
                return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_UNKNOWN_EXCEPTION, "出现未识别异常，" + ex.Message);
            }
            finally
            {
                // Closes the last opened stream. Closing a FileStream that is already closed has
                // no effect, so the normal path is unaffected.
                if (openWrite != null)
                {
                    openWrite.Close();
                }
            }

        }
    }
}
