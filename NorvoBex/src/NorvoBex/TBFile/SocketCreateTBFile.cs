/*
 * Builds one or more encrypted bid output files from a parameter dictionary and a caller-supplied
 * CA object. Create reads and validates options, may set up an envelope cipher on a FileHelper,
 * and lets ComFunction.AnalyseInfo split the input into output files, each holding one or more
 * parts. It then checks certificates and, for each output, writes an XML-style document: a header,
 * a Body with each part encrypted under a per-part key, and a trailer of signatures, certificates,
 * hashes and checksums. For per-part key material it sends a JSON request to a local WebSocket
 * service (WriteData), waits for the zip that service drops into TempFolder (WriteZipFile),
 * extracts it (ZipCompress) and turns its report.xml into JSON (region4). One hash object is
 * shared by all parts of one output, and every step of an output writes through the single stream
 * held by the FileHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using NorvoBex.Bizlogic;
using ICSharpCode.SharpZipLib.Zip;
using Org.BouncyCastle.Crypto.Digests;
using WebSocketSharp;

namespace NorvoBex.TBFile
{
    /// <summary>
    /// Implements ICreateTBFile with no fields of its own. All working state lives in locals of
    /// Create and in files under the application's temp and TempFolder directories.
    /// </summary>
    class SocketCreateTBFile : ICreateTBFile
    {
        /// <summary>
        /// Returns RtnMsg.Good after every output file is written, otherwise the first error met.
        /// Missing dictionary keys, bad enum names and other exceptions land in the outer catch and
        /// come back as ERR_EXCEPTION. The finally block disposes the current output stream, so a
        /// return from inside the loop still closes it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RtnMsg Create(CABase ca, Dictionary<string, string> dinfo)
        {
            ComFunction.LogParam(ca, dinfo);
            RtnMsg rtnmsg;
            // These certificate strings are filled only by the bidder-certificate phase. When that
            // phase is skipped they stay empty, and the trailer writes Head, EncryptCert and
            // KeyCode with empty text.
            string certbase64Encry = "", certbase64Sign = "", sealCertBase64 = "", certsn = "";
            // Maps the temp file path of each extra decryption certificate to its CertObject. Its
            // Count is written as TotalSection, and a non-zero count adds the EncryptCertsWith##
            // trailer node.
            Dictionary<string, CertObject> dcerts = new Dictionary<string, CertObject>();
            
            FileHelper file = new FileHelper();
            // Starts as the caller's CA and is swapped for a vendor instance when a seal
            // certificate must be checked. It later produces the encrypted key in ZB_TB mode and
            // the CAType attribute of SealCert.
            CABase sealCA = ca;
            
            // Receives the lowercase hex digest of an output's Body content and is reused in the
            // FileHash node and in the WriteInfo payload.
            string deorg = "";

            // Written as ToolVersion through ToString(2), so only major and minor appear, for
            // example "2.4", or "2.6" once a logo is found.
            Version versionno = new Version(2, 4, 0);
            TBFileCAContext tbCAContext = null;
            // Declared outside the try so the finally block can dispose whichever output stream
            // was opened last.
            FileStream outFileBeanFS = null;
            try
            {
                ComFunction.ShowLog("开始调用 CA 创建");

                CABase.UpdateProgressBar("数据检查", 5);
                // OutFilepath, HeadData, SKCryptType, EncryptAlgo, ProjName, BaseInfo, BidderName,
                // BidderCreditCode, MachineCode, WriteOpenDateTime and TBFileSignID are required.
                // A missing one throws KeyNotFoundException, which the outer catch reports.
                string outFilepath = dinfo["OutFilepath"];
                string headData = dinfo["HeadData"];
                string bidderid = "";
                if (dinfo.ContainsKey("BidderID"))
                    bidderid = dinfo["BidderID"];
                string sealSN = "";
                // Defaults to "1". The value "0" forces the bidder-certificate phase and the
                // signed trailer even when the key mode itself does not need a bidder certificate.
                string bidderOpenPass = "1";
                if (dinfo.ContainsKey("BidderOpenPass"))
                {
                    bidderOpenPass = dinfo["BidderOpenPass"];
                }
                if (dinfo.ContainsKey("SealSN"))
                {
                    sealSN = dinfo["SealSN"];
                }
                // Enum.Parse ignores case here and also accepts a numeric string. An unknown name
                // throws and ends as ERR_EXCEPTION.
                AlvorioCAType.EpCreateTBFileSKCryptType cryptSKType = (AlvorioCAType.EpCreateTBFileSKCryptType)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileSKCryptType), dinfo["SKCryptType"], true);
                
                AlvorioCAType.EpCreateTBFileHashMode hashMode = AlvorioCAType.EpCreateTBFileHashMode.SHA1;
                // An absent or empty HashMode leaves SHA1. That mode drives every file hash and
                // every checksum node in the trailer.
                if (dinfo.ContainsKey("HashMode") && !String.IsNullOrEmpty(dinfo["HashMode"])) hashMode = (AlvorioCAType.EpCreateTBFileHashMode)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileHashMode), dinfo["HashMode"], true);
                AlvorioCAType.EpCreateTBFileAlgorithm encryAlgo = (AlvorioCAType.EpCreateTBFileAlgorithm)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileAlgorithm), dinfo["EncryptAlgo"], true);
                string projName = dinfo["ProjName"];
                string baseInfo = dinfo["BaseInfo"];
                string bidderName = dinfo["BidderName"];
                string bidderCreditCode = dinfo["BidderCreditCode"];
                string machineCode = dinfo["MachineCode"];
                string operateTime = dinfo["WriteOpenDateTime"];
                string tbFileSignID = dinfo["TBFileSignID"];
                string signTimeSvr = "";
                string tbFileVer = "V1.0.0";
                // The length is counted in characters of the random key string, not in bytes, and
                // it is used only in ZB_TB mode.
                int randSKByteLen = 128;
                if (dinfo.ContainsKey("RandSkLength") && !String.IsNullOrEmpty(dinfo["RandSkLength"]))
                {
                    ComFunction.ShowLog("标书指定SK长度");
                    // A non-numeric RandSkLength makes Convert.ToInt32 throw FormatException,
                    // which the outer catch reports.
                    randSKByteLen = Convert.ToInt32(dinfo["RandSkLength"]);
                }
                if (dinfo.ContainsKey("TBFileVer") && !String.IsNullOrEmpty(dinfo["TBFileVer"]))
                {
                    ComFunction.ShowLog("标书指定版本");
                    tbFileVer = dinfo["TBFileVer"];
                }
                // The TBAndPin mode needs a non-empty CryptPass. The check runs before any file is
                // touched.
                if (cryptSKType == AlvorioCAType.EpCreateTBFileSKCryptType.TBAndPin
                    && (!dinfo.ContainsKey("CryptPass") || String.IsNullOrEmpty(dinfo["CryptPass"])))
                {
                    return RtnMsg.Error(Defined.ERR_PARAM_ERRO, "本地钥匙加密模式，需要传入加密密码！");
                }
                string tbFileCAVendor = "";
                if (dinfo.ContainsKey("TBFileCAVendor") && !String.IsNullOrEmpty(dinfo["TBFileCAVendor"]))
                {
                    ComFunction.ShowLog("标书指定提供商");
                    tbFileCAVendor = dinfo["TBFileCAVendor"];
                }
                string tbFileCertName = "";
                if (dinfo.ContainsKey("TBFileCertName") && !String.IsNullOrEmpty(dinfo["TBFileCertName"]))
                {
                    ComFunction.ShowLog("标书指定证书名称");
                    tbFileCertName = dinfo["TBFileCertName"];
                }
                List<string> encryCertFilepath = new List<string>();
                if (dinfo.ContainsKey("EncryCertData") && !String.IsNullOrEmpty(dinfo["EncryCertData"]))
                {
                    ComFunction.ShowLog("外加保证金下证书");
                    // BidderSeparator is first turned into "##" and the text is then split on '*',
                    // so "a.cer*b.cer" yields two paths. Each piece is later checked with
                    // File.Exists.
                    encryCertFilepath.AddRange(dinfo["EncryCertData"].Replace(ComFunction.BidderSeparator, "##").Split('*'));
                }
                AlvorioCAType.EpCreateTBFileBidderType bidderType = AlvorioCAType.EpCreateTBFileBidderType.SINGLE;
                // A bidder name that holds BidderSeparator marks a joint bid. That choice also
                // decides whether the envelope key comes from the bidder name or from the project
                // name.
                if (bidderName.Contains(ComFunction.BidderSeparator))
                {
                    bidderType = AlvorioCAType.EpCreateTBFileBidderType.MULTI;
                }
                if (dinfo.ContainsKey("SignTimeSvr") && !String.IsNullOrEmpty(dinfo["SignTimeSvr"]))
                {
                    signTimeSvr = dinfo["SignTimeSvr"];
                }
                
                //创建Envelope加密
                ICryptoTransform envelopeTransform = null;
                // With no EnvelopeAlgo the transform stays null. The SM4 content algorithm later
                // needs a non-null envelope transform to build WriteInfo.
                AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm envelopeAlgo = AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.NONE;
                if (dinfo.ContainsKey("EnvelopeAlgo") && !String.IsNullOrEmpty(dinfo["EnvelopeAlgo"]))
                {
                    envelopeAlgo = (AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm), dinfo["EnvelopeAlgo"], true);
                    if (envelopeAlgo == AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.TripDes)
                    {
                        TripleDESCryptoServiceProvider tripleDes = new TripleDESCryptoServiceProvider();
                        // The key is derived in two rounds: the chosen name is hashed to a string,
                        // then that string's UTF-8 bytes are hashed again as bytes. The MD5 result
                        // is 16 bytes, which TripleDES accepts as a two-key key.
                        string hashKey = ComFunction.HashString(bidderType == AlvorioCAType.EpCreateTBFileBidderType.SINGLE ? bidderName : projName, Encoding.UTF8, AlvorioCAType.EpCreateTBFileHashMode.MD5);
                        tripleDes.Key = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(hashKey), AlvorioCAType.EpCreateTBFileHashMode.MD5);
                        // ECB mode takes no IV, so the single derived key fully sets the envelope
                        // cipher.
                        tripleDes.Mode = CipherMode.ECB;
                        envelopeTransform = tripleDes.CreateEncryptor();
                    }
                    else if (envelopeAlgo == AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.SM4)
                    {
                        SM4Engine engine = new SM4Engine();

                        // This uses the same two-round hashing with SM3. The 32-byte SM3 digest is
                        // split so bytes 0 to 15 become the SM4 key and bytes 16 to 31 the CBC IV.
                        string hashKey = ComFunction.HashString(bidderType == AlvorioCAType.EpCreateTBFileBidderType.SINGLE ? bidderName : projName, Encoding.UTF8, AlvorioCAType.EpCreateTBFileHashMode.SM3);
                        byte[] tmpkey = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(hashKey), AlvorioCAType.EpCreateTBFileHashMode.SM3);
                        byte[] key = new byte[16], iv = new byte[16];
                        Array.Copy(tmpkey, key, 16);
                        Array.Copy(tmpkey, 16, iv, 0, 16);

                        engine.Key = key;
                        engine.IV = iv;
                        engine.Mode = CipherMode.CBC;
                        envelopeTransform = engine.CreateEncryptor();
                    }
                }
                // The envelope transform (or null) and the numeric envelope id are handed to the
                // FileHelper, which writes every node of the output files.
                file.Transform = envelopeTransform;
                
                // The enum's integer value is stored as text, so NONE gives the string form of its
                // underlying number.
                file.IsEncrypt = ((int)envelopeAlgo).ToString();
                string unitNameByHost = "";
                if (dinfo.ContainsKey("UnitName") && !String.IsNullOrEmpty(dinfo["UnitName"]))
                {
                    unitNameByHost = dinfo["UnitName"];
                }
                ComFunction.ShowLog("检查CA证书密钥算法类型");
                // SM4 content encryption is refused unless the key mode is exactly TB. The
                // comparison is made on the enum names.
                if (encryAlgo.ToString().Equals("SM4")
                    && !cryptSKType.ToString().Equals(AlvorioCAType.EpCreateTBFileSKCryptType.TB.ToString()))
                {
                    return RtnMsg.Error(Defined.ERR_PARAM_ERRO, "使用国密标书加密必须使用证书文件密钥方式加密！");
                }
                int total = 0;
                List<OutFileBean> ofBeans = new List<OutFileBean>();

                // Fills ofBeans with one entry per output file and sets total, which is later
                // written as FileCount. A failure is returned unchanged.
                rtnmsg = ComFunction.AnalyseInfo(ofBeans, outFilepath, bidderid, headData, out total);
                if (!rtnmsg.IsGood)
                {
                    return rtnmsg;
                }
                // Assumes that a successful analysis yields at least one output with at least one
                // part. A logo on the very first part raises the tool version to 2.6.
                if (!String.IsNullOrEmpty(ofBeans[0].orgs[0].LogoFilePath))
                {
                    versionno = new Version(2, 6, 0);
                }
                foreach (OutFileBean ofBean in ofBeans)
                {
                    foreach (OrgSingleFileBean osfBean in ofBean.orgs)
                    {
                        // These first hashes of the source files are what gets sent for signing in
                        // the bidder-certificate phase. They are recomputed after encryption
                        // because TB mode replaces FilePath.
                        osfBean.OrgFileHash = ComFunction.HashFile(osfBean.FilePath, hashMode);
                    }
                }
                ComFunction.ShowLog("创建标书CA常量数据完成！");

                // In a mode that needs a seal certificate, SealSN is treated as the path of that
                // certificate file.
                if (AlvorioCAType.IsNeedZBRCert(cryptSKType))
                {
                    if (!File.Exists(sealSN))
                    {
                        return RtnMsg.Error(Defined.ERR_FILE_NOT_EXIST, "印模签章证书不存在：" + sealSN);
                    }
                    X509Certificate2 cert = ComFunction.GetCertFromFile(sealSN);
                    if (cert == null)
                    {
                        return RtnMsg.Error(Defined.ERR_CERT_READ, "印模签章证书不符合规范，读取失败！");
                    }
                    // The DER export is kept as base64 and later written into the SealCert node.
                    sealCertBase64 = Convert.ToBase64String(cert.Export(X509ContentType.Cert));
                    //招标人的资格验证方式
                    if (tbFileCAVendor.Equals("TENDEROPEN"))
                    {
                        ComFunction.ShowLog(String.Format("证书颁发机构:{0},传入参数为：{1}", cert.Issuer, sealCA.GetType().ToString()));
                        return RtnMsg.Error(Defined.ERR_CERT_NOVALIDATE, "加密CA无法验证签章证书的合法性，请至专业客服人员处检测！");
                    }
                    else if (!tbFileCAVendor.Equals(""))//招标代理机构设置某家证书验证签章合法性
                    {
                        sealCA = AlvoRioCA.GetCAInstance(Int32.Parse(tbFileCAVendor));
                        long ret = sealCA.CAInit(-1);
                        if (ret == 0)
                        {
                            return RtnMsg.Error(Defined.ERR_CERT_NOVALIDATE, "加密CA无法验证签章证书的合法性，请至专业客服人员处检测！");
                        }
                    }
                    else
                    {
                        return RtnMsg.Error(Defined.ERR_CERT_NOVALIDATE, "设置验证印章CA证书错误，请至专业客服人员处检测！");
                    }
                    // A result that is non-null with non-empty RtnContent counts as failure. The
                    // message gets the "印章:" prefix so the caller can tell it came from the seal
                    // check.
                    rtnmsg = ComFunction.IsQualificationEncryCert(sealCA, cert);
                    if (rtnmsg != null && rtnmsg.RtnContent != "")
                    {
                        rtnmsg.RtnContent = "印章:" + rtnmsg.RtnContent;
                        return rtnmsg;
                    }
                }

                //解密证书公钥
                ComFunction.ShowLog("开始生成保证金证书公钥信息...");
                // Runs when the key mode needs the bidder's certificate or when BidderOpenPass is
                // "0". It gathers one signature per part plus the encryption and signing
                // certificates.
                if (AlvorioCAType.IsNeedTBRCert(cryptSKType) || bidderOpenPass.Equals("0"))
                {
                    // The context's description is set to "decryptcert" before the requests are
                    // sent through the caller's CA.
                    tbCAContext = TBFileCAContext.getInstance(dinfo);
                    tbCAContext.body.qrinfo.des = "decryptcert";
                    foreach (OutFileBean ofBean in ofBeans)
                    {
                        foreach (OrgSingleFileBean osfBean in ofBean.orgs)
                        {
                            // The list is cleared so that each request carries only the current
                            // part's hash. One CA round trip is made per part.
                            if (tbCAContext.body.qrinfo.signatureobjects != null && tbCAContext.body.qrinfo.signatureobjects.Count > 0)
                            {
                                tbCAContext.body.qrinfo.signatureobjects.Clear();
                            }
                            tbCAContext.body.qrinfo.signatureobjects.Add(new SignBean() { oid = "", org = osfBean.OrgFileHash });
                            RtnMsg unit = ca.ProcessTBFileRequest(tbCAContext);
                            if (!unit.IsGood)
                            {
                                return unit;
                            }
                            foreach (SignBean signBean in tbCAContext.body.qrinfo.signatureobjects)
                            {
                                // The returned org may be the raw hash or its base64 form, so both
                                // are compared. A matching entry with an empty signature aborts
                                // the whole build.
                                if (signBean.org == osfBean.OrgFileHash
                                    || Encoding.UTF8.GetString(EpSignature.epsignature.utils.Base64Util.decode(signBean.org)) == osfBean.OrgFileHash)
                                {
                                    if (String.IsNullOrEmpty(signBean.signed))
                                    {
                                        return RtnMsg.Error(Defined.ERR_INPUT_EMPTY, "投标人数字签名为空");
                                    }
                                    osfBean.FileDigitalSignal = signBean.signed;
                                }
                            }
                        }
                    }

                    certbase64Encry = ca.GetCertEncrypt();
                    ComFunction.ShowLog("加密公钥私钥对：" + certbase64Encry);
                    // The signing certificate comes from the context that the CA filled in, while
                    // the encryption certificate comes straight from the CA.
                    certbase64Sign = tbCAContext.body.qrinfo.certobject.signcert;
                    ComFunction.ShowLog("签章证书私钥：" + certbase64Sign);

                    // Certificates are written as text under <startup>\temp, which is created if
                    // missing. encry.cer is overwritten on every run.
                    string tempCertPath = Application.StartupPath + "\\temp";
                    string encryCertpath = tempCertPath + "\\encry.cer";

                    if (!Directory.Exists(tempCertPath))
                    {
                        Directory.CreateDirectory(tempCertPath);
                    }
                    File.WriteAllText(encryCertpath, ComFunction.CertToText(certbase64Encry));
                    X509Certificate2 certSign = new X509Certificate2(Encoding.UTF8.GetBytes(certbase64Sign));
                    X509Certificate2 certEncry = new X509Certificate2(Encoding.UTF8.GetBytes(certbase64Encry));

                    // The encryption certificate must pass the same qualification rule as the
                    // seal, with the "解密:" prefix on failure.
                    rtnmsg = ComFunction.IsQualificationEncryCert(ca, certEncry);
                    if (rtnmsg != null && rtnmsg.RtnContent != "")
                    {
                        rtnmsg.RtnContent = "解密:" + rtnmsg.RtnContent;
                        return rtnmsg;
                    }

                    certsn = ca.GetCertSN();
                    if (ca.IsNeedCheckGetCertSN())
                    {
                        // Serial numbers are compared with spaces removed and in upper case, and
                        // only when the CA asks for the check. For example "0a 1b" matches "0A1B".
                        if (!certSign.SerialNumber.Replace(" ", "").ToUpper().Equals(certsn.Replace(" ", "").ToUpper()))
                        {
                            return RtnMsg.Error(Defined.ERR_CERT_SN, "签章证书签名与加密证书签名不符合！");
                        }
                    }
                    // The subjects of the encryption and signing certificates must be exactly
                    // equal strings.
                    if (!certEncry.Subject.Equals(certSign.Subject))
                    {
                        return RtnMsg.Error(Defined.ERR_CERT_SUBJECT, string.Format("签章证书持有者{0}与证书持有者{1}不一致，请核查证书使用！", certSign.Subject, certEncry.Subject));
                    }
                    if (tbCAContext.body.qrinfo.oCts != null)
                    {
                        foreach (CertObject cert in tbCAContext.body.qrinfo.oCts)
                        {
                            // Each extra decryption certificate goes to decrypt_<sn>_cert.cer. Two
                            // entries with the same sn produce the same key, so dcerts.Add throws
                            // and the build ends as ERR_EXCEPTION.
                            string fileDel = String.Format("{0}\\decrypt_{1}_cert.cer", tempCertPath, cert.sn);
                            File.WriteAllText(fileDel, ComFunction.CertToText(cert.decryptcert));
                            dcerts.Add(fileDel, cert);
                        }
                    }
                }
                else
                {
                    ComFunction.ShowLog("无需外加保证金证书");
                }

                if (encryCertFilepath != null && encryCertFilepath.Count > 0)
                {
                    // TBFileCertName must be a numeric CA id here, or Int32.Parse throws. That CA
                    // is initialized once and checks every listed certificate file.
                    CABase ca2 = AlvoRioCA.GetCAInstance(Int32.Parse(tbFileCertName));
                    if (ca2.CAInit(-1) == 0)
                    {
                        return RtnMsg.Error(Defined.ERR_CA_INIT, "解密CA初始化失败，请至专业客服人员处检测！");
                    }

                    foreach (string encryKeyFile in encryCertFilepath)
                    {
                        // Each listed deposit certificate must exist, be readable and pass
                        // qualification. The first failure stops the build.
                        if (!File.Exists(encryKeyFile))
                        {
                            return RtnMsg.Error(Defined.ERR_DECRYPT_CERT_NOT_EXIST, "保证金解密证书不存在：" + encryKeyFile);
                        }
                        X509Certificate2 cert = ComFunction.GetCertFromFile(encryKeyFile);
                        if (cert == null)
                        {
                            return RtnMsg.Error(Defined.ERR_DECRYPT_CERT_READ, "保证金解密证书读取失败：" + encryKeyFile);
                        }
                        rtnmsg = ComFunction.IsQualificationEncryCert(ca2, cert);
                        if (rtnmsg != null && rtnmsg.RtnContent != "")
                        {
                            rtnmsg.RtnContent = "解密:" + rtnmsg.RtnContent;
                            return rtnmsg;
                        }
                    }
                }
                CABase.UpdateProgressBar("Ctl数据读取", 10);
                // Each iteration writes one complete output file. FileMode.Create truncates any
                // existing file at that path.
                for (int fileIndex = 0; fileIndex < ofBeans.Count; fileIndex++)
                {
                    OutFileBean ofbean = ofBeans[fileIndex];
                    ComFunction.ShowLog(String.Format("开始打包文件：{0}", ofbean.OutFilePath));
                    outFileBeanFS = File.Open(ofbean.OutFilePath, FileMode.Create, FileAccess.Write);
                    // The FileHelper is pointed at the new stream, so every node written below
                    // lands in this output.
                    file.Write = outFileBeanFS;

                    // The hash is created by the first part from the content algorithm and is
                    // reused by the later parts. FileHash therefore covers all parts and the
                    // separators between them.
                    HashAlgorithm hashAlgorithm = null;
                    // The declaration names GBK, which is the encoding that readers of the file
                    // will assume.
                    file.WriteFileStr("<?xml version=\"1.0\" encoding=\"GBK\"?>");
                    file.WriteXMLNode("TBFile", projName, null, true);
                    // TotalCharCnt carries the numeric content algorithm and TotalSection carries
                    // the number of extra decryption certificates. The three enums are stored by
                    // their integer values.
                    Dictionary<string, string> root = new Dictionary<string, string>
                    {
                        {"TotalCharCnt", ((int)encryAlgo).ToString()},
                        {"CryptType", ((int)cryptSKType).ToString()},
                        {"HashType", ((int)hashMode).ToString()},
                        {"TotalSection", dcerts.Count.ToString()},
                        {"BidderType", ((int)bidderType).ToString()},
                        {"ToolVersion", versionno.ToString(2)},
                        {"FileCount", total.ToString()},
                        {"SignTimeSvr", signTimeSvr}
                    };
                    file.WriteXMLNode("BaseInfo", baseInfo, root, false);
                    // Head carries the CA certificate serial number from the bidder phase, or an
                    // empty string when that phase did not run.
                    file.WriteXMLNode("Head", certsn, null, true);
                    ComFunction.ShowLog(String.Format("打包文件：写入原始数据"));

                    file.WriteFileStr("<Body>");
                    for (int orgIndex = 0; orgIndex < ofbean.orgs.Count; orgIndex++)
                    {
                        OrgSingleFileBean ssofBean = ofbean.orgs[orgIndex];
                        // True for every part except the last. With three parts, indexes 0 and 1
                        // get a trailing FileSeparator and index 2 does not.
                        bool need_xe_append = orgIndex < ofbean.orgs.Count - 1;
                        switch (cryptSKType)
                        {
                            case AlvorioCAType.EpCreateTBFileSKCryptType.TB:
                                {//直接从标书中加密
                                    // TB mode sends the source file to the local service and
                                    // blocks until the service's zip appears. It then extracts the
                                    // zip beside itself.
                                    string zipcontentPath = WriteZipFile(ssofBean.FilePath, dinfo);
                                    if (!ZipCompress(zipcontentPath))
                                    {
                                        return RtnMsg.Error(Defined.ERR_SPECIAL, "标书加密失败");
                                    }
                                    // The zip is named "<guid>_.zip". ZipCompress extracts it into
                                    // the folder named by the text before the first dot,
                                    // "<guid>_", which is exactly this path with ".zip" removed.
                                    string fileDirPath = zipcontentPath.Replace(".zip", "");//解压目录
                                    //编辑JSON信息
                                    string fileDirWeb = String.Format("{0}\\{1}", fileDirPath, "report.xml");
                                    // The report JSON built by region4 becomes this part's
                                    // EncryptSK. An empty result means report.xml was missing or
                                    // incomplete.
                                    ssofBean.EncryptSK = region4(fileDirWeb);
                                    if (String.IsNullOrEmpty(ssofBean.EncryptSK))
                                    {
                                        return RtnMsg.Error(Defined.ERR_SPECIAL, "标书加密失败");
                                    }
                                    // The part now points at "<guid>__<original name>.html" beside
                                    // the extraction folder. That file is what gets encrypted and
                                    // hashed below.
                                    string newFilePath = string.Format("{0}_{1}.{2}", fileDirPath, Path.GetFileName(ssofBean.FilePath), "html");
                                    ssofBean.FilePath = newFilePath;

                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileSKCryptType.ZB_TB:
                                {//证书文件加密
                                    if (dinfo.ContainsKey("Sk")
                                        && !String.IsNullOrEmpty(dinfo["Sk"]))
                                    {
                                        ComFunction.ShowLog("使用指定SK");
                                        // A caller-supplied Sk is used as given for every part.
                                        // Otherwise each part gets its own random key.
                                        ssofBean.Sk = dinfo["Sk"];
                                    }
                                    else
                                    {
                                        // Each GUID adds 32 hex characters. With the default 128
                                        // the loop runs for i = 0..3, giving 128 characters. With
                                        // 40 it runs twice, giving 64 characters, which are then
                                        // cut to 40.
                                        for (int i = 0; i * 32 < randSKByteLen; i++)
                                        {
                                            ssofBean.Sk += Guid.NewGuid().ToString().Replace("-", "");
                                        }
                                        ssofBean.Sk = ssofBean.Sk.Substring(0, randSKByteLen);
                                    }
                                    // The SkHash values later form the first group of the
                                    // HashNodes trailer node.
                                    ssofBean.SkHash = ComFunction.HashString(ssofBean.Sk, Encoding.UTF8, hashMode);
                                    ComFunction.ShowLog(String.Format("已获取第{0}个16位随机数，{1}", orgIndex, cryptSKType.ToString()));
                                    //进行证书加密
                                    string skCert = sealCA.GetEncryptSK(ssofBean.Sk, sealSN);
                                    if (String.IsNullOrEmpty(skCert))
                                    {
                                        return RtnMsg.Error(Defined.ERR_ENCRYPT_SK, "标书加密失败");
                                    }
                                    ComFunction.ShowLog("使用证书文件：" + sealSN);
                                    string ZSUnzipPath = Path.Combine(Application.StartupPath, "TempFolder");
                                    // The encrypted key is written to "<guid>_EncryptSk.data" in
                                    // TempFolder, and that file, not the bid document, is what
                                    // goes to the local service.
                                    string fileDataPath = string.Format("{0}_{1}", Guid.NewGuid().ToString(), "EncryptSk.data");
                                    string ZSunzipcontentPath = Path.Combine(ZSUnzipPath, fileDataPath);
                                    try
                                    {
                                        using (StreamWriter sw = new StreamWriter(ZSunzipcontentPath, false, Encoding.UTF8))
                                        {
                                            sw.Write(skCert);
                                        }
                                        ComFunction.ShowLog("写入EncryptSk.data输出成功");
                                    }
                                    catch (Exception)
                                    {
                                        return RtnMsg.Error(Defined.ERR_ENCRYPT_SK, "标书加密失败");
                                    }
                                    if (!File.Exists(ZSunzipcontentPath))
                                    {
                                        return RtnMsg.Error(Defined.ERR_ENCRYPT_SK, "标书加密失败");
                                    }
                                    string zipcontentPath = WriteZipFile(ZSunzipcontentPath, dinfo);
                                    if (!ZipCompress(zipcontentPath))
                                    {
                                        return RtnMsg.Error(Defined.ERR_SPECIAL, "标书加密失败");
                                    }
                                    string fileDirPath = zipcontentPath.Replace(".zip", "");//解压目录
                                    //编辑JSON信息
                                    string fileDirWeb = String.Format("{0}\\{1}", fileDirPath, "report.xml");
                                    // The service's report JSON for the key file is required, just
                                    // as in TB mode.
                                    string data = region4(fileDirWeb);
                                    if (String.IsNullOrEmpty(data))
                                    {
                                        return RtnMsg.Error(Defined.ERR_SPECIAL, "标书加密失败");
                                    }
                                    // The html produced from the key file is named from the .data
                                    // name, for example "<guid2>__<guid>_EncryptSk.data.html".
                                    string newFilePath = string.Format("{0}_{1}.{2}", fileDirPath, fileDataPath, "html");
                                    string zipFile = FileToBase64(newFilePath);
                                    // The report JSON is parsed back into a dictionary, extended
                                    // with a TBFile entry holding the base64 html, and serialized
                                    // again as this part's EncryptSK.
                                    Dictionary<string, object> myDic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(data);
                                    myDic.Add("TBFile", zipFile);//追加文件内容
                                    string strLong = Newtonsoft.Json.JsonConvert.SerializeObject(myDic);
                                    ssofBean.EncryptSK = strLong;
                                    break;
                                }
                            default:
                                // Only TB and ZB_TB can build part keys. Any other mode stops with
                                // ERR_CRYPT_TYPE.
                                return RtnMsg.Error(Defined.ERR_CRYPT_TYPE, "标书加密失败，加密方式错误");
                        }

                        ComFunction.ShowLog("EncryptSK：" + ssofBean.EncryptSK);
                        if (need_xe_append)
                        {
                            // TotalEncryptSK joins the parts' EncryptSK values with FileSeparator,
                            // in part order.
                            ofbean.TotalEncryptSK += ssofBean.EncryptSK + ComFunction.FileSeparator;
                        }
                        else
                        {
                            ofbean.TotalEncryptSK += ssofBean.EncryptSK;
                        }

                        ComFunction.ShowLog("EncryptSK：" + ofbean.TotalEncryptSK);
                        CABase.UpdateProgressBar(String.Format("分包：{0},Sk生成....", (orgIndex + 1)), 20);
                        // The content key comes from the part's Sk. Each branch derives a key and
                        // IV, creates the hash on first use and passes the same stream and hash to
                        // ComFunction.WriteEncryptFile.
                        switch (encryAlgo)
                        {
                            case AlvorioCAType.EpCreateTBFileAlgorithm.AES:
                                {
                                    // Two consecutive GetBytes calls continue one derived stream,
                                    // so the IV is bytes 16 to 31 of the same output that gave the
                                    // key. The salt is eight zero bytes.
                                    Rfc2898DeriveBytes rFC2898 = new Rfc2898DeriveBytes(ssofBean.Sk, new byte[8]);
                                    RijndaelManaged rijndael = new RijndaelManaged();
                                    rijndael.Key = rFC2898.GetBytes(16);
                                    rijndael.Mode = CipherMode.CBC;
                                    rijndael.Padding = PaddingMode.PKCS7;
                                    rijndael.IV = rFC2898.GetBytes(16);
                                    if (hashAlgorithm == null)
                                    {
                                        hashAlgorithm = SHA1.Create();
                                    }
                                    using (ICryptoTransform cryptoTransform = rijndael.CreateEncryptor())
                                    {
                                        ComFunction.WriteEncryptFile(ssofBean, outFileBeanFS, hashAlgorithm, orgIndex, need_xe_append, cryptoTransform);
                                    }
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileAlgorithm.SM4:
                                {
                                    byte[] tmpsalt = new byte[8];
                                    Pbkdf2Helper pbkdf2 = new Pbkdf2Helper();
                                    // PBKDF2 over SM3 with 1000 iterations gives 32 bytes: the
                                    // first 16 are the SM4 key and the last 16 the IV.
                                    byte[] tmpkey = pbkdf2.DeriveKey(Encoding.UTF8.GetBytes(ssofBean.Sk), tmpsalt, 1000, 32, new SM3Digest());
                                    byte[] key = new byte[16], iv = new byte[16];
                                    Array.Copy(tmpkey, key, 16);
                                    Array.Copy(tmpkey, 16, iv, 0, 16);

                                    SM4Engine engine = new SM4Engine();
                                    engine.Key = key;
                                    engine.Mode = CipherMode.CBC;
                                    engine.Padding = PaddingMode.PKCS7;
                                    engine.IV = iv;
                                    if (hashAlgorithm == null)
                                    {
                                        hashAlgorithm = SM3HashAlgorithm.Create();
                                    }
                                    using (ICryptoTransform cryptoTransform = engine.CreateEncryptor())
                                    {
                                        ComFunction.WriteEncryptFile(ssofBean, outFileBeanFS, hashAlgorithm, orgIndex, need_xe_append, cryptoTransform);
                                    }
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileAlgorithm.ZZFileEncryp:
                                {
                                    if (hashAlgorithm == null)
                                    {
                                        hashAlgorithm = SHA1.Create();
                                    }
                                    // This branch uses the project's own ZZFileTransform and needs
                                    // no key derived from Sk.
                                    using (ICryptoTransform cryptoTransform = new ZZFileTransform())
                                    {
                                        ComFunction.WriteEncryptFile(ssofBean, outFileBeanFS, hashAlgorithm, orgIndex, need_xe_append, cryptoTransform);
                                    }
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileAlgorithm.TripDes:
                            // TripDes and any unlisted algorithm value share this branch.
                            // CryptDeriveKey with size 0 takes the default TripleDES key size, and
                            // the IV is eight zero bytes.
                            default:
                                {
                                    PasswordDeriveBytes rFC2898 = new PasswordDeriveBytes(ssofBean.Sk, new byte[8]);
                                    byte[] debyte = rFC2898.CryptDeriveKey("TripleDES", "SHA1", 0, new byte[8]);
                                    TripleDESCryptoServiceProvider doDESSmile = new TripleDESCryptoServiceProvider();
                                    doDESSmile.Key = debyte;
                                    doDESSmile.Mode = CipherMode.CBC;
                                    doDESSmile.Padding = PaddingMode.PKCS7;
                                    doDESSmile.IV = new byte[8];
                                    if (hashAlgorithm == null)
                                    {
                                        hashAlgorithm = SHA1.Create();
                                    }
                                    using (ICryptoTransform cryptoTransform = doDESSmile.CreateEncryptor())
                                    {
                                        ComFunction.WriteEncryptFile(ssofBean, outFileBeanFS, hashAlgorithm, orgIndex, need_xe_append, cryptoTransform);
                                    }
                                    break;
                                }
                        }
                        // The hash is recomputed after encryption because TB mode may have swapped
                        // FilePath for the service's html. These hashes form the second HashNodes
                        // group.
                        ssofBean.OrgFileHash = ComFunction.HashFile(ssofBean.FilePath, hashMode);
                        if (!String.IsNullOrEmpty(ssofBean.LogoFilePath))
                        {
                            ssofBean.LogoFileHash = ComFunction.HashFile(ssofBean.LogoFilePath, hashMode);

                        }
                        if (need_xe_append)
                        {
                            byte[] term = Encoding.UTF8.GetBytes(ComFunction.FileSeparator);
                            // Between parts the separator goes both into the running hash and into
                            // the file, so the digest matches the written Body.
                            hashAlgorithm.TransformBlock(term, 0, term.Length, term, 0);
                            file.WriteFileStr(ComFunction.FileSeparator);
                        }
                    }

                    file.WriteFileStr("</Body>");
                    StringBuilder stringBuilder = new StringBuilder();
                    // Formats the final digest as lowercase hex with two characters per byte, for
                    // example byte 0x0A as "0a".
                    for (int i = 0; i < hashAlgorithm.Hash.Length; i++)
                    {
                        stringBuilder.Append(hashAlgorithm.Hash[i].ToString("x2"));
                    }
                    deorg = stringBuilder.ToString();
                    ComFunction.ShowLog("文件加密后整体散列值：" + deorg);
                    CABase.UpdateProgressBar(String.Format("文件加密"), 92);
                    ComFunction.ShowLog("开始写文件尾数据");
                    if (AlvorioCAType.IsNeedTBRCert(cryptSKType) || bidderOpenPass.Equals("0"))
                    {
                        // The trailer signature joins each part's signature with FileSeparator. An
                        // empty first signature is fatal unless the mode is TB.
                        ofbean.TBFileDigitalSignal = ofbean.orgs[0].FileDigitalSignal;
                        if (String.IsNullOrEmpty(ofbean.TBFileDigitalSignal) && cryptSKType != AlvorioCAType.EpCreateTBFileSKCryptType.TB)
                        {
                            return RtnMsg.Error(Defined.ERR_INPUT_EMPTY, "投标人数字签名为空");
                        }
                        for (int i = 1; i < ofbean.orgs.Count; i++)
                        {
                            ofbean.TBFileDigitalSignal = ofbean.TBFileDigitalSignal + ComFunction.FileSeparator + ofbean.orgs[i].FileDigitalSignal;
                        }
                    }
                    else
                    {
                        ofbean.TBFileDigitalSignal = "";
                    }
                    file.WriteXMLNode("TBFileDigitalSignal", ofbean.TBFileDigitalSignal, null, false);
                    // Each "Sum" node holds the hash of the value written just before it, using
                    // the chosen hash mode.
                    string content = ComFunction.HashString(ofbean.TBFileDigitalSignal, Encoding.UTF8, hashMode);
                    file.WriteXMLNode("TBFileDigitalSignalSum", content, null, false);

                    if (AlvorioCAType.IsNeedZBRCert(cryptSKType))
                    {
                        // SealCert gets a CAType attribute only in seal-certificate modes.
                        // Otherwise it is written without attributes, with an empty value when no
                        // seal was read.
                        file.WriteXMLNode("SealCert", sealCertBase64, new Dictionary<string, string> { { "CAType", sealCA.CAType().ToString() } }, true);
                    }
                    else
                    {
                        file.WriteXMLNode("SealCert", sealCertBase64, null, true);
                    }
                    if (AlvorioCAType.IsNeedTBRCert(cryptSKType) || bidderOpenPass.Equals("0"))
                    {
                        file.WriteXMLNode("EncryptCert", certbase64Encry, new Dictionary<string, string> { { "CAType", ca.CAType().ToString() } }, true);
                    }
                    else
                    {
                        file.WriteXMLNode("EncryptCert", certbase64Encry, null, true);
                    }
                    if (dcerts.Count > 0)
                    {
                        // The encryption certificate comes first, followed by each decryption
                        // certificate, joined with CertSeparator in dictionary order.
                        string cerBlobBase64 = certbase64Encry;
                        foreach (KeyValuePair<string, CertObject> item in dcerts)
                        {
                            cerBlobBase64 += ComFunction.CertSeparator + item.Value.decryptcert;
                        }
                        file.WriteXMLNode("EncryptCertsWith##", cerBlobBase64, null, true);
                    }
                    file.WriteXMLNode("KeyCode", certbase64Sign, null, true);
                    file.WriteXMLNode("TotalEncryptSK", ofbean.TotalEncryptSK, null, false);
                    string keystring = ComFunction.HashString(ofbean.TotalEncryptSK, Encoding.UTF8, hashMode);
                    file.WriteXMLNode("TotalEncryptSKSum", keystring, null, false);
                    file.WriteXMLNode("BidderName", bidderName, null, true);
                    file.WriteXMLNode("BidderCreditCode", bidderCreditCode, null, true);
                    string thisUnitName = ca.GetCertUnitName();
                    // A host-set unit name passes when either name contains the other, for example
                    // "ABC" against a certificate unit "ABC Ltd". An empty certificate unit name
                    // also passes, because every string contains "".
                    if (!unitNameByHost.Equals("") && !thisUnitName.Contains(unitNameByHost) && !unitNameByHost.Contains(thisUnitName))
                    {
                        return RtnMsg.Error(Defined.ERR_CONFIG_INFO, String.Format("设置的检测单位是：{0}，当前绑定的CA证书归属单位是：{1}", unitNameByHost, thisUnitName));
                    }

                    // An empty certificate unit name is replaced by the host-set name, so UnitName
                    // is not left blank when the host gave one.
                    if (String.IsNullOrEmpty(thisUnitName) && !String.IsNullOrEmpty(unitNameByHost))
                    {
                        thisUnitName = unitNameByHost;
                    }
                    file.WriteXMLNode("UnitName", thisUnitName, null, true);
                    // The timestamp has one-second precision. The same value feeds the MachineKey,
                    // MachineCodeSum and WriteOpenDateTimeSum hashes, so all three must be read
                    // with it.
                    string dtm = DateTime.Now.ToString("yyyyMMddHHmmss");
                    file.WriteXMLNode("DateTimeStamp", dtm, null, false);

                    string strTemp = "";
                    // The MachineKey source is the caller's value when the key is present, even if
                    // it is empty. Otherwise it comes from the CA.
                    if (dinfo.ContainsKey("MachineKey"))
                    {
                        strTemp = dinfo["MachineKey"];
                    }
                    else
                    {
                        strTemp = ca.GetCurrentMachineKey();
                    }
                    string macKey = ComFunction.HashString(dtm + strTemp, Encoding.UTF8, hashMode);
                    // MachineKey is written twice: first the raw value, then the hash of timestamp
                    // plus raw value. The Sign attribute hashes the string returned for the first
                    // node together with that hash.
                    string macKeySign = ComFunction.HashString(file.WriteXMLNode("MachineKey", strTemp, null, true) + macKey, Encoding.UTF8, hashMode);
                    file.WriteXMLNode("MachineKey", macKey, new Dictionary<string, string> { { "Sign", macKeySign } }, false);

                    file.WriteXMLNode("MachineCode", machineCode, null, false);
                    strTemp = dtm + machineCode;
                    string machineCodeSum = ComFunction.HashString(strTemp, Encoding.UTF8, hashMode);
                    file.WriteXMLNode("MachineCodeSum", machineCodeSum, null, false);
                    ComFunction.ShowLog("开始HashNodes==>");
                    // HashNodes holds three groups separated by "@@": key hashes, file hashes and
                    // logo hashes, each joined with FileSeparator. For two parts it reads
                    // "k0<sep>k1@@h0<sep>h1@@l0<sep>l1", with empty entries where a part has no
                    // logo.
                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.Append(ofbean.orgs[0].SkHash);//sk序列
                    for (int i = 1; i < ofbean.orgs.Count; i++)
                    {
                        strBuilder.Append(ComFunction.FileSeparator + ofbean.orgs[i].SkHash);//sk序列
                    }
                    strBuilder.Append("@@" + ofbean.orgs[0].OrgFileHash);
                    for (int i = 1; i < ofbean.orgs.Count; i++)
                    {
                        strBuilder.Append(ComFunction.FileSeparator + ofbean.orgs[i].OrgFileHash);
                    }
                    strBuilder.Append("@@" + ofbean.orgs[0].LogoFileHash);
                    for (int i = 1; i < ofbean.orgs.Count; i++)
                    {
                        strBuilder.Append(ComFunction.FileSeparator + ofbean.orgs[i].LogoFileHash);
                    }
                    file.WriteXMLNode("HashNodes", strBuilder.ToString(), null, false);
                    file.WriteXMLNode("FileHash", deorg, null, false);
                    file.WriteXMLNode("TBFileVer", tbFileVer, null, false);

                    // WriteInfo covers the Body digest, the joined signatures, the bidder name,
                    // the credit code and the unit name, joined with FileSeparator in this order.
                    StringBuilder sp = new StringBuilder();
                    sp.Append(deorg);
                    sp.Append(ComFunction.FileSeparator);
                    sp.Append(ofbean.TBFileDigitalSignal);
                    sp.Append(ComFunction.FileSeparator);
                    sp.Append(bidderName);
                    sp.Append(ComFunction.FileSeparator);
                    sp.Append(bidderCreditCode);
                    sp.Append(ComFunction.FileSeparator);
                    sp.Append(thisUnitName);

                    string signData = "";
                    if (encryAlgo == AlvorioCAType.EpCreateTBFileAlgorithm.SM4)
                    {
                        // With SM4 content encryption the payload is encrypted by the envelope
                        // transform, which must exist. A missing one throws and ends as
                        // ERR_EXCEPTION.
                        if (envelopeTransform == null)
                        {
                            throw new Exception("全局标书加密失败");
                        }
                        // An SM4Transform is reset before reuse so that a payload from an earlier
                        // output file does not carry over into this one.
                        if (envelopeTransform is SM4Transform)
                        {
                            ((SM4Transform)envelopeTransform).Reset();
                        }
                        byte[] tmp = Encoding.UTF8.GetBytes(sp.ToString());
                        signData = Convert.ToBase64String(envelopeTransform.TransformFinalBlock(tmp, 0, tmp.Length));
                    }
                    else
                    {
                        // Other content algorithms have the CA encrypt the payload with "SM2".
                        signData = ca.EncryptStr("SM2", sp.ToString());
                    }

                    file.WriteXMLNode("WriteInfo", signData, null, false);
                    //TBFileSignID
                    if (ofBeans.Count > 1)
                    {
                        tbFileSignID = (fileIndex + 1).ToString();
                    }
                    else
                    {
                        tbFileSignID = "1";
                    }
                    file.WriteXMLNode("TBFileSignID", tbFileSignID, null, false);
                    file.WriteXMLNode("WriteOpenDateTime", operateTime, null, false);//标书创建时间
                    // The checksum hashes timestamp, sign ID and creation time concatenated in
                    // that order.
                    strTemp = dtm + tbFileSignID + operateTime;
                    string strOpenSum = ComFunction.HashString(strTemp, Encoding.UTF8, hashMode);
                    file.WriteXMLNode("WriteOpenDateTimeSum", strOpenSum, null, false);
                    file.WriteFileStr("</TBFile>");
                    // The stream is flushed and closed per output. The next iteration opens a new
                    // one, and the finally block disposes whichever stream is still held.
                    outFileBeanFS.Flush();
                    outFileBeanFS.Close();
                    ComFunction.ShowLog("文件生成结束结束！");
                }

                CABase.UpdateProgressBar("标书创建完成", 100);
                rtnmsg = RtnMsg.Good;
            }
            catch (Exception e)
            {
                ComFunction.ShowLog(CABase.LogLevel.Error, "Create：" + e.StackTrace + "  " + e.Message);

                rtnmsg = RtnMsg.Error(Defined.ERR_EXCEPTION, "Create异常：" + e.Message);
            }
            finally
            {
                if (outFileBeanFS != null)
                {
                    outFileBeanFS.Dispose();
                }
            }
            return rtnmsg;
        }
        /// <summary>
        /// Sends the file's details as JSON to the local service and returns the path of the zip it
        /// expects back. NAME, IDCARD, BIDDERIDFILE, BIDDERNAME and BIDDERCREDITCODE must all be
        /// present in dinfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string WriteZipFile(string fileName, Dictionary<string, string> dinfo)
        {
            string name = dinfo["NAME"];
            string idcard = dinfo["IDCARD"];
            string bidderidfile = dinfo["BIDDERIDFILE"];
            string bidderName = dinfo["BIDDERNAME"];
            string bidderCreditCode = dinfo["BIDDERCREDITCODE"];
            // Example: "D:\bids\offer.pdf" gives the file name "offer.pdf" and the extension "pdf"
            // without its dot.
            string baseFilePath = Path.GetFileName(fileName);//文件名
            string extending = Path.GetExtension(baseFilePath).TrimStart('.');//后缀
            string ZSUnzipPath = Path.Combine(Application.StartupPath, "TempFolder");//解压路径
            // The expected output name is "<guid>_.zip". The service is told this name through the
            // "data" field and must create that file in TempFolder.
            string fileDataPath = string.Format("{0}_{1}", Guid.NewGuid().ToString(), ".zip");//数据文件
            string ZSunzipcontentPath = Path.Combine(ZSUnzipPath, fileDataPath);//解压路径
            // Backslashes in the two paths are sent as "*^*", so "D:\a" travels as "D:*^*a". The
            // values are inserted as they are, without JSON escaping.
            string jsonTem = string.Format("{{\"file\": \"{0}\",\"fileName\": \"{1}\",\"extending\": \"{2}\",\"data\" : \"{3}\",\"path\": \"{4}\",\"name\": \"{5}\",\"idcard\": \"{6}\",\"bidderid\": \"{7}\",\"bidderName\":\"{8}\",\"bidderCreditCode\":\"{9}\"}}",
                fileName.Replace("\\", "*^*"), baseFilePath, extending, fileDataPath, ZSUnzipPath.Replace("\\", "*^*"), name, idcard, bidderidfile, bidderName, bidderCreditCode);
            //发送数据
            WriteData(jsonTem);
            //等待输出数据文件
            while (!File.Exists(ZSunzipcontentPath))
            {
                System.Threading.Thread.Sleep(1500);//线程睡眠
            }
            return ZSunzipcontentPath;
        }
        //解压缩方法
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ZipCompress(string filepath)
        {
            bool result = true;
            FileStream fileStream = null;
            ZipInputStream zipInputStr = null;
            ZipEntry zipEntry = null;
            if (!File.Exists(filepath))
            {
                return false;
            }
            // For "<guid>_.zip" this gives "<guid>_". GUID text has no dots, so the cut comes at
            // ".zip".
            string foldername = Path.GetFileName(filepath).Split('.')[0];
            string inputpathname = Path.GetDirectoryName(filepath);
            string outputpathname = String.Format("{0}\\{1}", inputpathname, foldername);
            if (!Directory.Exists(outputpathname))
                Directory.CreateDirectory(outputpathname);
            try
            {
                // A trailing separator is added so that a sibling such as "<guid>_x" cannot pass
                // the prefix check below.
                string outputRoot = Path.GetFullPath(outputpathname).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                zipInputStr = new ZipInputStream(File.OpenRead(filepath));
                while ((zipEntry = zipInputStr.GetNextEntry()) != null)
                {
                    if (!String.IsNullOrEmpty(zipEntry.Name))
                    {
                        string filePath = Path.GetFullPath(Path.Combine(outputpathname, zipEntry.Name));
                        // Entries whose full path falls outside the extraction folder, for example
                        // names with "..", are skipped and not written.
                        if (!filePath.StartsWith(outputRoot, StringComparison.OrdinalIgnoreCase))
                            continue;
                        string directoryName = Path.GetDirectoryName(filePath);
                        if (!Directory.Exists(directoryName))
                            Directory.CreateDirectory(directoryName);
                        if (!zipEntry.IsDirectory)//判断是否为文件夹
                        {
                            // Each entry is copied in 2048-byte chunks until Read returns 0.
                            using (fileStream = File.Create(filePath))//创建文件
                            {
                                int size = 2048;
                                byte[] data = new byte[size];
                                while (true)
                                {
                                    size = zipInputStr.Read(data, 0, data.Length);
                                    if (size > 0)
                                        fileStream.Write(data, 0, size);
                                    else
                                        break;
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
                // The streams are closed again here in case an exception left them open. The
                // forced collections run after every extraction, whether or not it succeeded.
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
                if (zipInputStr != null)
                {
                    zipInputStr.Close();
                    zipInputStr.Dispose();
                }
                if (zipEntry != null) zipEntry = null;
                //内存回收
                GC.Collect();
                GC.Collect(1);
            }
            return result;
        }
        //读取报告XML并生成JSON
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string region4(string strCompress)
        {
            XmlDocument myDoc = new XmlDocument();
            // With XmlResolver set to null, no external resources referenced by the document are
            // fetched.
            myDoc.XmlResolver = null;
            try
            {
                myDoc.Load(strCompress);
                XmlElement rootNode = myDoc.DocumentElement;
                string name = rootNode.SelectSingleNode("NAME").InnerText;
                string idcard = rootNode.SelectSingleNode("IDCARD").InnerText;
                string bidderid = rootNode.SelectSingleNode("BIDDERID").InnerText;
                XmlNode tmpNode = rootNode.SelectSingleNode("FILE");
                string contenttype = tmpNode.SelectSingleNode("CONTENTTYPE").InnerText;
                string contentbase64 = tmpNode.SelectSingleNode("CONTENTBASE64").InnerText;
                // Values are placed into the JSON text as they are, without escaping.
                return String.Format("{{\"NAME\": \"{0}\",\"IDCARD\": \"{1}\",\"BIDDERID\": \"{2}\",\"FILE\":{{ \"CONTENTTYPE\": \"{3}\",\"CONTENTBASE64\": \"{4}\"}}}}"
        , idcard, bidderid, name, contenttype, contentbase64);
            }
            catch (Exception ex)
            {
                ComFunction.ShowLog("置报告程序JSON数据失败：JSON文件" + ex.Message);
                return "";
            }
        }
        /// <summary>
        /// 使用FileStream对象将文件读取为Base64格式的字符串
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string FileToBase64(string fileName)
        {
            FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            Byte[] bytes = new Byte[fileStream.Length];
            fileStream.Read(bytes, 0, bytes.Length);
            string fileBase64Str = Convert.ToBase64String(bytes);
            fileStream.Close();
            return fileBase64Str;
        }

        //发送数据
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string WriteData(string content)
        {
            SocketResponse myResponse = new SocketResponse();
            myResponse.result = "";
            try
            {
                WebSocket webSocket = new WebSocket("ws://localhost:11524", new string[0]);
                webSocket.OnMessage += new EventHandler<MessageEventArgs>(myResponse.OnMessage);
                webSocket.Connect();
                webSocket.Send(content);
            }
            catch (Exception)
            {
                throw;
            }
            // The returned text is whatever message arrived before this line and is usually still
            // empty. WriteZipFile ignores it and waits for the output file instead.
            return myResponse.result;
        }

        /// <summary>
        /// Holds the data of the most recent message received on the socket. Each new message
        /// overwrites it.
        /// </summary>
        private sealed class SocketResponse
        {
            public string result;

            internal void OnMessage(object sender, MessageEventArgs e)
            {
                result = e.Data;
            }
        }
    }
}
