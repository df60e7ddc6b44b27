/*
 * Builds one or more TB content files from a list of organisation input files. It reads its
 * options from the parameter dictionary, checks the certificates that the chosen key-protection
 * mode needs, and then writes each output file as an XML-like container in a fixed order. Each org
 * gets a generated or supplied secret key, which one or more CA modules wrap, and that key
 * encrypts the org's file into the stream while one running digest covers the whole org list.
 * Signatures, certificates, wrapped keys and several metadata hashes follow the list. Then the
 * file is closed and, unless the content algorithm is NONE, decrypted through CAModule.DecryptFile
 * so the resulting hashes can be compared with the recorded ones. Any exception, including a
 * missing required parameter, ends in a CreateFailed result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Org.BouncyCastle.Crypto.Digests;
using ConfigStrings;
using NorvoBex;
using NorvoBex.Bizlogic;
using NorvoBex.TBFile;
using FlushableCrypto;
using KeyDerivation;
using PassThroughCrypto;
using Sm3Factory;
using Sm4Crypto;

namespace TbFileCreation {
    /// <summary>
    /// The class has no fields: every value Create uses is a local, and the only state outside the
    /// call is the static progress bar on CABase.
    /// </summary>
    class TbFileCreator : ICreateTBFile {
        /// <summary>
        /// NoInlining stops the JIT from inlining Create into its callers, so Create stays a
        /// distinct frame in stack traces such as the one logged in the catch block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResultMessage Create(CABase CAModule, Dictionary<string, string> aryAttachParam) {
            // The raw inputs are logged first, before any dictionary lookup below can throw.
            ComFunction.LogParam(CAModule, aryAttachParam);
            ResultMessage retBool;
            string tmpEncrCert = "";
            string tmpSignCert = "";
            string tmpEncrTBAfterPara = "";
            string tmpXmlFilePath = "";
            string tmpTBFileMd5 = "";
            FileHelper fileHelper = new FileHelper();
            // Both CA handles start as the caller's module. miCAModuleTBR is replaced only on the
            // seal-certificate path and miCAModuleZBR only when participant certificates are
            // given; otherwise calls through either handle go to CAModule itself.
            CABase miCAModuleTBR = CAModule;
            CABase miCAModuleZBR = CAModule;
            string miFileMd5 = "";
            // This is the default container version. It becomes 8.0.1.10721 when the first org of
            // the first output file has a logo. Only the major.minor form, "8.0" in both cases,
            // goes into the header, while the full value decides whether the logo decryption test
            // runs.
            Version tbVersion = new Version("8.0.1.9");

            try {
                ComFunction.ShowLog("tb文件解析开始");

                CABase.UpdateProgressBar("tb文件解析完成", 5);

                // strOrgFile, strUSBWatchFile, strSKCryptType, strAlgorithm and the bid fields
                // below are read without ContainsKey. A missing key throws KeyNotFoundException,
                // and the call ends in the CreateFailed result from the catch block. The other
                // keys are optional and have defaults.
                string strOrgFilePath = aryAttachParam["strOrgFile"];
                string strUSBWatchFile = aryAttachParam["strUSBWatchFile"];
                string strTempDir = "";
                // When absent, strTempDir stays empty and is passed to InputHelper unchanged.
                if (aryAttachParam.ContainsKey("strTempDir")) {
                    strTempDir = aryAttachParam["strTempDir"];
                }
                // The machine key defaults to a string-table entry. It is later compared with
                // another entry, and a match forces the server-certificate path and signing even
                // in modes that otherwise skip them.
                string strMachineKey = StringTable.StringTable.GetString2(69826);
                if (aryAttachParam.ContainsKey("strMachineKey")) {
                    strMachineKey = aryAttachParam["strMachineKey"];
                }

                // When absent, strSealFile stays empty, and seal-certificate modes then fail their
                // File.Exists check with CertFileMissing.
                string strSealFile = "";
                if(aryAttachParam.ContainsKey("strSealFile")) {
                    strSealFile = aryAttachParam["strSealFile"];
                }
                // Enum names are matched without regard to case. An unknown name makes Enum.Parse
                // throw, which again ends in the generic failure result.
                AlvorioCAType.EpCreateTBFileSKCryptType epSKCompType = (AlvorioCAType.EpCreateTBFileSKCryptType)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileSKCryptType), aryAttachParam["strSKCryptType"], true);
                // SHA1 is the default mode for every hash computed with epHashMode below, for text
                // and files alike, unless strHashMode names another mode.
                AlvorioCAType.EpCreateTBFileHashMode epHashMode = AlvorioCAType.EpCreateTBFileHashMode.SHA1;
                if (aryAttachParam.ContainsKey("strHashMode") && !string.IsNullOrEmpty(aryAttachParam["strHashMode"])) {
                    epHashMode = (AlvorioCAType.EpCreateTBFileHashMode)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileHashMode), aryAttachParam["strHashMode"], true);
                }
                // strAlgorithm selects the content cipher applied to every org, and also decides
                // how the envelope summary at the end is encrypted.
                AlvorioCAType.EpCreateTBFileAlgorithm epAgm = (AlvorioCAType.EpCreateTBFileAlgorithm)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileAlgorithm), aryAttachParam["strAlgorithm"], true);
                string strOrgTotalFee = aryAttachParam["strOrgTotalFee"];
                string strBidProjectCoding = aryAttachParam["strBidProjectCoding"];
                string strBidProjectName = aryAttachParam["strBidProjectName"];
                string strBidSectionCoding = aryAttachParam["strBidSectionCoding"];
                string strBidSectionName = aryAttachParam["strBidSectionName"];
                string strBidderName = aryAttachParam["strBidderName"];
                string strBidderOrgCoding = aryAttachParam["strBidderOrgCoding"];
                string strAuthorizedOrgName = StringTable.StringTable.GetString2(86264);
                // This is the length, in characters, of a generated org secret key. The generation
                // loop below shows how this value must relate to 32.
                int keyLength = 128;
                string strPin = "";

                // Convert.ToInt32 throws on non-numeric text; this method does not range-check the
                // value.
                if (aryAttachParam.ContainsKey("strKeyLength") && !string.IsNullOrEmpty(aryAttachParam["strKeyLength"])) {
                    ComFunction.ShowLog("传递长度");
                    keyLength = Convert.ToInt32(aryAttachParam["strKeyLength"]);
                }
                if (aryAttachParam.ContainsKey("strbidderOrgName") && !string.IsNullOrEmpty(aryAttachParam["strbidderOrgName"])) {
                    ComFunction.ShowLog("传递被授权单位名称");
                    strAuthorizedOrgName = aryAttachParam["strbidderOrgName"];
                }

                // PIN mode requires a non-empty strPin. Without it PinMissing is returned before
                // any output file is opened.
                if (epSKCompType == AlvorioCAType.EpCreateTBFileSKCryptType.TB_PIN) {
                    if (!aryAttachParam.ContainsKey("strPin")  || string.IsNullOrEmpty(aryAttachParam["strPin"])) {
                        return ResultMessage.Error(ConfigStrings.StringResources.PinMissing, "文件加密方式为企业CA加密(包含企业CA签章)时，需要提供用户口令PIN");
                    }
                    strPin = aryAttachParam["strPin"];
                }
                string strCertBid = "";
                if(aryAttachParam.ContainsKey("strCertBid") && !string.IsNullOrEmpty(aryAttachParam["strCertBid"])) {
                    ComFunction.ShowLog("传递投标单位名称");
                    strCertBid = aryAttachParam["strCertBid"];
                }

                string strCertTrustedCAPath = "";
                if(aryAttachParam.ContainsKey("strCertTrustedCAPath") && !string.IsNullOrEmpty(aryAttachParam["strCertTrustedCAPath"])) {
                    ComFunction.ShowLog("传递信任根证书路径");
                    strCertTrustedCAPath = aryAttachParam["strCertTrustedCAPath"];
                }

                List<string> lstOtherParticipantEncrCert = new List<string>();
                if(aryAttachParam.ContainsKey("strOtherParticipantEncrCert") && !string.IsNullOrEmpty(aryAttachParam["strOtherParticipantEncrCert"])) {
                    ComFunction.ShowLog("传递所有有接收方加密证书路径");
                    // Occurrences of ListSeparator are turned into '#' first and the text is then
                    // split on '*', so only '*' divides the paths. A path containing the list
                    // separator keeps a '#' in its place. Empty segments, for example from a
                    // trailing '*', stay in the list and then fail the File.Exists check below.
                    lstOtherParticipantEncrCert.AddRange(aryAttachParam["strOtherParticipantEncrCert"].Replace(ComFunction.ListSeparator, "#").Split('*'));
                }
                // If the project name contains ListSeparator, the package is treated as
                // multi-bidder. This flag picks the source text for the envelope key and is
                // written as the IsZIP header attribute.
                AlvorioCAType.EpCreateTBFileBidderType epBidSgl = AlvorioCAType.EpCreateTBFileBidderType.SINGLE;
                if (strBidProjectName.Contains(ComFunction.ListSeparator)) {
                    epBidSgl = AlvorioCAType.EpCreateTBFileBidderType.MULTI;
                }

                // ep stays null unless strEnvelopeAlgorithm is TripDes or SM4. The same transform
                // object is given to fileHelper and reused at the end to encrypt the envelope
                // summary of every output file.
                ICryptoTransform ep = null;
                AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm envelopeAlgorithm = AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.NONE;
                if (aryAttachParam.ContainsKey("strEnvelopeAlgorithm") && !string.IsNullOrEmpty(aryAttachParam["strEnvelopeAlgorithm"])) {
                    envelopeAlgorithm = (AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm), aryAttachParam["strEnvelopeAlgorithm"], true);
                    if (envelopeAlgorithm == AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.TripDes) {
                        TripleDESCryptoServiceProvider envelopeTripleDes = new TripleDESCryptoServiceProvider();
                        // The key text is the project name for a single bidder and the total fee
                        // otherwise. It is hashed to a hex string, and the UTF-8 bytes of that
                        // string are hashed again to give the raw key. MD5 therefore yields 16
                        // bytes, a two-key TripleDES key, used in ECB mode with no IV.
                        string strk = ComFunction.HashString(epBidSgl == AlvorioCAType.EpCreateTBFileBidderType.SINGLE ? strBidProjectName : strOrgTotalFee, Encoding.UTF8, AlvorioCAType.EpCreateTBFileHashMode.MD5);
                        envelopeTripleDes.Key = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(strk), AlvorioCAType.EpCreateTBFileHashMode.MD5);
                        envelopeTripleDes.Mode = CipherMode.ECB;
                        ep = envelopeTripleDes.CreateEncryptor();
                    } else if (envelopeAlgorithm == AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.SM4) {
                        AesCipher sm4Cipher = new AesCipher();

                        // The same double hashing is done with SM3. The 32-byte digest is split so
                        // that bytes 0 to 15 are the key and bytes 16 to 31 the CBC IV.
                        string strk = ComFunction.HashString(epBidSgl == AlvorioCAType.EpCreateTBFileBidderType.SINGLE ? strBidProjectName : strOrgTotalFee, Encoding.UTF8, AlvorioCAType.EpCreateTBFileHashMode.SM3);
                        byte[] envelopeKeyHash = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(strk), AlvorioCAType.EpCreateTBFileHashMode.SM3);
                        byte[] envelopeKey = new byte[16];
                        byte[] envelopeIV = new byte[16];
                        Array.Copy(envelopeKeyHash, envelopeKey, 16);
                        Array.Copy(envelopeKeyHash, 16, envelopeIV, 0, 16);
                        sm4Cipher.Key = envelopeKey;
                        sm4Cipher.Mode = CipherMode.CBC;
                        sm4Cipher.IV = envelopeIV;
                        ep = sm4Cipher.CreateEncryptor();
                    }
                }
                // fileHelper receives the envelope transform and the envelope algorithm's numeric
                // value as text. How they are applied is decided inside FileHelper.
                fileHelper.Transform = ep;
                fileHelper.IsEncrypt = ((int)envelopeAlgorithm).ToString();

                // This optional expected bidder name is checked later against the organisation
                // name from CAModule's certificate.
                string signCertAfterHash = "";
                if(aryAttachParam.ContainsKey("strSignCertAfterHash") && !string.IsNullOrEmpty(aryAttachParam["strSignCertAfterHash"])) {
                    signCertAfterHash = aryAttachParam["strSignCertAfterHash"];
                }

                ComFunction.ShowLog("待生成tb文件开始");
                int tbNum = 0;
                var lstTBFiles = new List<OutFileBean>();
                // InputHelper fills lstTBFiles with the output files and their orgs and sets
                // tbNum, which becomes the OrgNum header attribute. A failed result is returned
                // unchanged.
                retBool = ComFunction.InputHelper(lstTBFiles, strOrgFilePath, strTempDir, strUSBWatchFile, out tbNum);
                if (!retBool.IsGood) {
                    return retBool;
                }
                // This line needs at least one output file with at least one org. The first org of
                // the first file alone decides the version used for every file.
                if (!string.IsNullOrEmpty(lstTBFiles[0].orgs[0].LogoFilePath)) {
                    tbVersion = new Version("8.0.1.10721");
                }
                ComFunction.ShowLog("待生成tb文件结束");

                // In seal-certificate modes the certificate at strSealFile must exist and load,
                // map to a CA module through strCertBid, and pass that module's qualification
                // check.
                if (AlvorioCAType.IsNeedZBRCert(epSKCompType))
                {
                    if (!File.Exists(strSealFile)) {
                        return ResultMessage.Error(ConfigStrings.StringResources.CertFileMissing, "数字署名证书不存在，必须提供证书签名后的hash值文件，strSignCertAfterSignPath =" + strSealFile);
                    }
                    X509Certificate2 signCert = ComFunction.GetCertFromFile(strSealFile);
                    if (signCert == null) {
                        return ResultMessage.Error(ConfigStrings.StringResources.CertLoadFailed, "签名数字证书文件有问题");
                    }
                    
                    // The seal certificate is kept as Base64 DER and later written as
                    // eSignerCertificate. In the other modes tmpSignCert stays empty.
                    tmpSignCert = Convert.ToBase64String(signCert.Export(X509ContentType.Cert));
                    // If strCertBid equals a particular string-table entry, the issuer is logged
                    // and the call fails with CaInitFailed instead of selecting a module.
                    if (strCertBid.Equals(StringTable.StringTable.GetString2(81660))) {
                        ComFunction.ShowLog(string.Format("签名数字证书[{0}]非示例CA签发的证书，已跳过域名校验，若有异常，请联系客服[{1}]", signCert.Issuer, miCAModuleTBR.GetType().ToString()));
                        return ResultMessage.Error(ConfigStrings.StringResources.CaInitFailed, "获取证书对应CA模块失败");
                    }

                    if (!"".Equals(strCertBid)) {
                        // strCertBid must be an integer CA identifier, because int.Parse throws on
                        // any other text. A CAInit(-1) result of 0 counts as failure.
                        miCAModuleTBR = AlvoRioCA.GetCAInstance(int.Parse(strCertBid));
                        if (miCAModuleTBR.CAInit(-1) == 0) {
                            return ResultMessage.Error(ConfigStrings.StringResources.CaInitFailed, "获取证书对应CA模块失败");
                        }
                    } else {
                        return ResultMessage.Error(ConfigStrings.StringResources.CaInitFailed, "投标单位名称字段为空");
                    }

                    // IsQualificationEncryCert reports a problem through a non-empty RtnContent. A
                    // null result or empty content counts as a pass, and a failure is returned
                    // with a string-table label prefixed.
                    retBool = ComFunction.IsQualificationEncryCert(miCAModuleTBR, signCert);
                    if (retBool != null && !"" .Equals(retBool.RtnContent)) {
                        retBool.RtnContent = StringTable.StringTable.GetString2(81186) + retBool.RtnContent;
                        return retBool;
                    }
                }

                ComFunction.ShowLog("证书合法性判断");
                // The server-certificate path runs when the mode needs it or when the machine key
                // matches the string-table entry. The same condition later decides whether the
                // file is signed and whether serverCertificate gets a CAType attribute.
                if (AlvorioCAType.IsNeedTBRCert(epSKCompType) || strMachineKey.Equals(StringTable.StringTable.GetString2(11324))) {
                    // Both values are certificate texts from CAModule, and each is parsed from its
                    // UTF-8 bytes, so each must be a form the X509Certificate2 byte constructor
                    // accepts.
                    tmpEncrTBAfterPara = CAModule.GetCertEncrypt();
                    tmpEncrCert = CAModule.GetCertConext();
                    ComFunction.ShowLog("证书原文:" + tmpEncrCert);
                    // The formatted certificate text is saved to tmp\myfileAfterEncry.xml under
                    // the application folder, and the folder is created first if needed. The
                    // server-certificate key modes later pass this path to CAModule.GetEncryptSK;
                    // it stays empty if this branch is skipped.
                    string tmpLogpath = System.Windows.Forms.Application.StartupPath + "\\tmp\\";
                    tmpXmlFilePath = tmpLogpath + "myfileAfterEncry.xml";
                    if (!Directory.Exists(tmpLogpath)) {
                        Directory.CreateDirectory(tmpLogpath);
                    }
                    // The certificates are parsed here, before the loop, so malformed certificate
                    // text throws before any output file is opened.
                    X509Certificate2 cert1 = new X509Certificate2(Encoding.UTF8.GetBytes(tmpEncrCert));

                    //保存加密后的明文备验
                    File.WriteAllText(tmpXmlFilePath, ComFunction.FormatCertText(tmpEncrTBAfterPara));

                    // cert2 is built from the text that was just saved to the XML file, and it is
                    // the certificate the qualification check inspects.
                    X509Certificate2 cert2 = new X509Certificate2(Encoding.UTF8.GetBytes(tmpEncrTBAfterPara));
                    retBool = ComFunction.IsQualificationEncryCert(CAModule, cert2);
                    if (retBool != null && !"" .Equals(retBool.RtnContent)) {
                        retBool.RtnContent = "加密证书校验结果:" + retBool.RtnContent;
                        return retBool;
                    }
                    // The module's serial number becomes the value of the overall header node; it
                    // stays empty when this branch is skipped.
                    tmpTBFileMd5 = CAModule.GetCertSN();

                    // Serials are compared after every '0' is removed and the text is upper-cased,
                    // so "0A10" and "a1" both reduce to "A1" and match. The subject check runs
                    // whenever the serial condition does not return.
                    if (CAModule.IsNeedCheckGetCertSN() && !cert1.SerialNumber.Replace("0", "").ToUpper().Equals(tmpTBFileMd5.Replace("0", "").ToUpper())) {
                        return ResultMessage.Error(ConfigStrings.StringResources.SerialNumberMismatch, "加密证书序列号必须等于当前签名证书的序列号");
                    } else if (!cert2.Subject.Equals(cert1.Subject)) {
                        return ResultMessage.Error(ConfigStrings.StringResources.SubjectMismatch, string.Format("加密证书[{0}]必须等于当前签名证书[{1}]", cert1.Subject, cert2.Subject));
                    }
                } else {
                    ComFunction.ShowLog("非公共交易，默认加密证书是创建者的证书");
                }

                // For participant certificates, strCertTrustedCAPath is parsed as an integer CA
                // identifier for miCAModuleZBR. Every listed path must then exist, load and pass
                // that module's check, and the first failure stops the call.
                if (lstOtherParticipantEncrCert != null && lstOtherParticipantEncrCert.Count > 0) {
                    miCAModuleZBR = AlvoRioCA.GetCAInstance(int.Parse(strCertTrustedCAPath));
                    if (miCAModuleZBR.CAInit(-1) == 0) {
                        ResultMessage.Error(ConfigStrings.StringResources.CaReinitWarning, "句柄初始化失败!");
                    }

                    foreach (string otherParticipantEncrCertPath in lstOtherParticipantEncrCert) {
                        if (!File.Exists(otherParticipantEncrCertPath)) {
                            retBool = ResultMessage.Error(ConfigStrings.StringResources.ListedFileMissing, "其他证书不存在" + otherParticipantEncrCertPath);
                            return retBool;
                        }

                        X509Certificate2 cert = ComFunction.GetCertFromFile(otherParticipantEncrCertPath);
                        if (cert == null) {
                            retBool = ResultMessage.Error(ConfigStrings.StringResources.ListedCertLoadFailed, "有问题的其他证书:" + otherParticipantEncrCertPath);
                            return retBool;
                        }

                        retBool = ComFunction.IsQualificationEncryCert(miCAModuleZBR, cert);
                        if (retBool != null && !"" .Equals(retBool.RtnContent)) {
                            retBool.RtnContent = "其他项目参与方证书:" + retBool.RtnContent;
                            return retBool;
                        }
                    }
                }
                CABase.UpdateProgressBar("证书准备完成", 10);

                // Each output file is created from scratch, because FileMode.Create truncates. Its
                // stream is disposed by the using block on every exit, including the early error
                // returns.
                foreach (OutFileBean outFile in lstTBFiles) {
                    ComFunction.ShowLog(string.Format("创建文件:{0}", outFile.OutFilePath));
                    using (FileStream myTBStream = File.Open(outFile.OutFilePath, FileMode.Create, FileAccess.Write)) {

                    fileHelper.Write = myTBStream;
                    // One digest serves each output file. It is created by whichever algorithm
                    // branch the first org reaches and fed by every org, so all orgs in the file
                    // share one hash.
                    HashAlgorithm tbHashAlgorithm = null;


                    // The order of these writes is the file layout: root tag, total fee, project
                    // coding with attributes, overall node, then the opening orgList tag.
                    fileHelper.WriteFileStr("<TBContentFile>");
                    fileHelper.WriteXMLNode("<bizContent", strOrgTotalFee, null, true);

                    // The attributes record the numeric values of the content algorithm,
                    // key-protection mode, hash mode and bidder type. They also hold "8.0" from
                    // tbVersion.ToString(2) and the org count from InputHelper.
                    fileHelper.WriteXMLNode("strBidProjectCoding", strBidProjectCoding, new Dictionary<string, string>()
                    {
                        {"EnvelopeAlgorithm" ,((int)epAgm).ToString()},
                        { "KeyLength", ((int)epSKCompType).ToString() },
                        {"HashMode",((int)epHashMode).ToString()},
                        {"IsZIP",((int)epBidSgl).ToString()},
                        {"AlgorithmControlVersion",tbVersion.ToString(2)},
                        {"OrgNum",tbNum.ToString()}
                    }, false);
                    fileHelper.WriteXMLNode("<overall", tmpTBFileMd5, null, true);
                    ComFunction.ShowLog(string.Format(StringTable.StringTable.GetString2(1701850)));
                    fileHelper.WriteFileStr("<orgList>");

                    for (int k = 0; k < outFile.orgs.Count; k++) {
                        var curOrg = outFile.orgs[k];
                        // hasNextOrg is true for every org except the last. It controls separator
                        // writes and the total-string joins below, and is passed to
                        // EncryptOrgFile.
                        bool hasNextOrg = k < (outFile.orgs.Count - 1) ? true : false;
                        // A supplied strOrgSK is reused as the key of every org in every output
                        // file.
                        if (aryAttachParam.ContainsKey("strOrgSK") && !string.IsNullOrEmpty(aryAttachParam["strOrgSK"])) {
                            ComFunction.ShowLog("使用传入的机构密钥");
                            curOrg.Sk = aryAttachParam["strOrgSK"];
                        } else {
                            // Each GUID gives 32 hex digits once its dashes are removed, so the
                            // loop builds 32 × (keyLength / 32) characters before Substring trims
                            // the result to keyLength. For 128 that is four GUIDs and 128
                            // characters. For 100 the loop builds 96 characters and Substring
                            // throws, which ends in the catch block. New text is appended to any
                            // value Sk already holds.
                            for (int i = 0; i < (keyLength / 32); i++) {
                                curOrg.Sk = curOrg.Sk + Guid.NewGuid().ToString().Replace("-", "");
                            }
                            curOrg.Sk = curOrg.Sk.Substring(0, keyLength);
                        }
                        
                        // SkHash is the hash of the plain key. The SkHash values of all orgs are
                        // written later in ProjectInfoHashValue.
                        curOrg.SkHash = ComFunction.HashString(curOrg.Sk, Encoding.UTF8, epHashMode);
                        ComFunction.ShowLog(string.Format("回填第[{0}]个机构信息：strSecretKeyEncryptedWithCert,加密类型：{1}", k, epSKCompType.ToString()));
                        // The plain key is wrapped according to the mode. Modes that wrap with
                        // CAModule.GetEncryptSK decrypt the result again and require an exact
                        // round trip, so a module that cannot decrypt its own output stops the
                        // build.
                        switch (epSKCompType) {
                            case AlvorioCAType.EpCreateTBFileSKCryptType.NONE: {
                                    // With no protection, the plain key itself goes into
                                    // secretKey.
                                    curOrg.EncryptSK = curOrg.Sk;
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileSKCryptType.TB: {
                                    // This layer is a single wrap with the server certificate,
                                    // using the XML path saved above, followed by the decrypt
                                    // check.
                                    curOrg.EncryptSK = CAModule.GetEncryptSK(curOrg.Sk, tmpXmlFilePath);
                                    if (string.IsNullOrEmpty(curOrg.EncryptSK)) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.EncryptFailed, "使用公共交易专用证书加密密钥失败！");
                                    }
                                    ComFunction.ShowLog("使用公共交易专用证书加密成功，待解密的xml文件" + tmpXmlFilePath);
                                    string my2ndStep = CAModule.GetDecryptSK(curOrg.EncryptSK);
                                    if (my2ndStep != curOrg.Sk) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.DecryptVerifyFailed, "公共交易专用证书加密密钥，解密验证失败！");
                                    }
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileSKCryptType.ZB: {
                                    // This is a single wrap with the seal certificate through the
                                    // module chosen by strCertBid. No decrypt check follows for
                                    // this layer.
                                    curOrg.EncryptSK = miCAModuleTBR.GetEncryptSK(curOrg.Sk, strSealFile);
                                    if (string.IsNullOrEmpty(curOrg.EncryptSK)) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.CertEncryptFailed, "使用数字证书加密失败");
                                    }
                                    ComFunction.ShowLog("使用数字证书加密成功，加密证书为：" + strSealFile);
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileSKCryptType.TB_ZB: {
                                    // There are two layers here: the server certificate inside and
                                    // the seal certificate outside. LastButOneEncryHash records
                                    // the hash of the inner, second-to-last result.
                                    string tmpStr = CAModule.GetEncryptSK(curOrg.Sk, tmpXmlFilePath);
                                    if (string.IsNullOrEmpty(tmpStr)) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.EncryptFailed, "使用公共交易专用证书加密密钥失败！");
                                    }
                                    ComFunction.ShowLog("使用公共交易专用证书加密成功，待解密的xml文件" + tmpXmlFilePath);
                                    if (CAModule.GetDecryptSK(tmpStr) != curOrg.Sk) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.DecryptVerifyFailed, "公共交易专用证书加密密钥，解密验证失败！");
                                    }
                                    curOrg.LastButOneEncryHash = ComFunction.HashString(tmpStr, Encoding.UTF8, epHashMode);
                                    curOrg.EncryptSK = miCAModuleTBR.GetEncryptSK(tmpStr, strSealFile);
                                    if (string.IsNullOrEmpty(curOrg.EncryptSK)) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.CertEncryptFailed, "使用数字证书加密失败");
                                    }
                                    ComFunction.ShowLog("使用数字证书加密成功，加密证书为：" + strSealFile);
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileSKCryptType.ZB_TB: {
                                    // The order is reversed here: the seal certificate is inside
                                    // and the server certificate outside. The decrypt check is
                                    // compared against the inner text.
                                    string tmpStr = miCAModuleTBR.GetEncryptSK(curOrg.Sk, strSealFile);
                                    if (string.IsNullOrEmpty(tmpStr)) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.CertEncryptFailed, "使用数字证书加密失败");
                                    }
                                    ComFunction.ShowLog("使用数字证书加密成功，加密证书为：" + strSealFile);
                                    curOrg.LastButOneEncryHash = ComFunction.HashString(tmpStr, Encoding.UTF8, epHashMode);
                                    curOrg.EncryptSK = CAModule.GetEncryptSK(tmpStr, tmpXmlFilePath);
                                    if (string.IsNullOrEmpty(curOrg.EncryptSK)) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.EncryptFailed, "使用公共交易专用证书加密密钥失败！");
                                    }
                                    ComFunction.ShowLog("使用公共交易专用证书加密成功，待解密的xml文件" + tmpXmlFilePath);
                                    if (CAModule.GetDecryptSK(curOrg.EncryptSK) != tmpStr) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.DecryptVerifyFailed, "公共交易专用证书加密密钥，解密验证失败！");
                                    }
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileSKCryptType.ZBAndZX_TB: {
                                    // The first element is the seal-certificate layer wrapped
                                    // again by the server certificate. Then, for each participant
                                    // certificate, the plain key is wrapped by that certificate
                                    // and again by the server certificate. The parts are joined
                                    // with ListSeparator, so two participants give S sep P1 sep
                                    // P2.
                                    string usedStr = miCAModuleTBR.GetEncryptSK(curOrg.Sk, strSealFile);
                                    if (string.IsNullOrEmpty(usedStr)) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.CertEncryptFailed, "使用数字证书加密失败");
                                    }
                                    ComFunction.ShowLog("使用数字证书加密成功，加密证书为：" + strSealFile);

                                    string encryptedSK = CAModule.GetEncryptSK(usedStr, tmpXmlFilePath);
                                    if (string.IsNullOrEmpty(encryptedSK)) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.EncryptFailed, "使用公共交易专用证书加密密钥失败！");
                                    }
                                    ComFunction.ShowLog("使用公共交易专用证书加密成功，待解密的xml文件" + tmpXmlFilePath);
                                    if (CAModule.GetDecryptSK(encryptedSK) != usedStr) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.DecryptVerifyFailed, "公共交易专用证书加密密钥，解密验证失败！");
                                    }

                                    foreach (var curEncrCompPath in lstOtherParticipantEncrCert) {
                                        // Every participant layer must succeed and pass its own
                                        // decrypt check; the first failure aborts the whole build.
                                        string usedStr2 = miCAModuleZBR.GetEncryptSK(curOrg.Sk, curEncrCompPath);
                                        if (string.IsNullOrEmpty(usedStr2)) {
                                            return ResultMessage.Error(ConfigStrings.StringResources.ListedCertEncryptFailed, "使用数字证书均加密失败");
                                        }
                                        ComFunction.ShowLog("使用数字证书加密成功，加密证书为：" + curEncrCompPath);

                                        string participantEncryptedSK = CAModule.GetEncryptSK(usedStr2, tmpXmlFilePath);
                                        if (string.IsNullOrEmpty(participantEncryptedSK)) {
                                            return ResultMessage.Error(ConfigStrings.StringResources.EncryptFailed, "使用公共交易专用证书加密密钥失败！");
                                        }
                                        ComFunction.ShowLog("使用公共交易专用证书加密成功，待解密的xml文件" + tmpXmlFilePath);
                                        if (CAModule.GetDecryptSK(participantEncryptedSK) != usedStr2) {
                                            return ResultMessage.Error(ConfigStrings.StringResources.DecryptVerifyFailed, "公共交易专用证书加密密钥，解密验证失败！");
                                        }

                                        encryptedSK = encryptedSK + ComFunction.ListSeparator + participantEncryptedSK;
                                    }
                                    curOrg.EncryptSK = encryptedSK;
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileSKCryptType.ZBAndZX: {
                                    // Here participants wrap the seal-certificate result rather
                                    // than the plain key, and that result is not stored itself.
                                    // EncryptSK holds only the participant values joined by
                                    // ListSeparator. The separator is added only when EncryptSK is
                                    // already non-empty, so there is no leading separator. With no
                                    // participant certificates, EncryptSK keeps whatever it held
                                    // before.
                                    string certEncryptedSK = miCAModuleTBR.GetEncryptSK(curOrg.Sk, strSealFile);
                                    if (string.IsNullOrEmpty(certEncryptedSK)) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.CertEncryptFailed, "使用数字证书加密失败");
                                    }
                                    ComFunction.ShowLog("使用数字证书加密成功，加密证书为：" + strSealFile);

                                    foreach (var curEncrCompPath in lstOtherParticipantEncrCert) {

                                        if (!string.IsNullOrEmpty(curOrg.EncryptSK)) {
                                            curOrg.EncryptSK = curOrg.EncryptSK + ComFunction.ListSeparator;
                                        }
                                        string usedStr2 = miCAModuleZBR.GetEncryptSK(certEncryptedSK, curEncrCompPath);
                                        curOrg.EncryptSK = curOrg.EncryptSK + usedStr2;

                                        if (string.IsNullOrEmpty(usedStr2)) {
                                            return ResultMessage.Error(ConfigStrings.StringResources.ListedCertEncryptFailed, "使用数字证书均加密失败");
                                        }
                                        ComFunction.ShowLog("使用数字证书加密成功，加密证书为：" + curEncrCompPath);
                                    }
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileSKCryptType.TB_PIN: {
                                    // The key is protected by the caller's PIN through
                                    // EncryptWithPin, and no certificate is involved.
                                    curOrg.EncryptSK = ComFunction.EncryptWithPin(curOrg.Sk, strPin);
                                    break;
                                }
                            default: {
                                    // Any mode value not listed here stops the build with
                                    // InvalidParameter before this org's content is written.
                                    return ResultMessage.Error(ConfigStrings.StringResources.InvalidParameter, "参数错误");
                                }
                        }

                        // The totals join the per-org values with OrgSeparator and add none after
                        // the last org, so three orgs give A sep B sep C. A null
                        // LastButOneEncryHash adds nothing, so in single-layer modes a two-org
                        // file still gets a lone separator in TotalLastEncryptHash.
                        if (hasNextOrg) {
                            outFile.TotalEncryptSK = outFile.TotalEncryptSK + curOrg.EncryptSK + ComFunction.OrgSeparator;
                            outFile.TotalLastEncryptHash = outFile.TotalLastEncryptHash + curOrg.LastButOneEncryHash + ComFunction.OrgSeparator;
                        } else {
                            outFile.TotalEncryptSK += curOrg.EncryptSK;
                            outFile.TotalLastEncryptHash += curOrg.LastButOneEncryHash;
                        }
                        ComFunction.ShowLog("回填结果：TotalEncryptSK = [" + outFile.TotalEncryptSK.Length + "]，.TotalLastEncryptHash = [" + outFile.TotalLastEncryptHash);
                        CABase.UpdateProgressBar(string.Format(StringTable.StringTable.GetString2(1702230), k + 1), 20);
                        // These are hashes of the plain input files. They are signed, written into
                        // ProjectInfoHashValue, and compared with the results of the decryption
                        // test.
                        curOrg.OrgFileHash = ComFunction.HashFile(curOrg.FilePath, epHashMode);
                        if (!string.IsNullOrEmpty(curOrg.LogoFilePath)) {
                            curOrg.LogoFileHash = ComFunction.HashFile(curOrg.LogoFilePath, epHashMode);
                        }

                        switch (epAgm) {
                            case AlvorioCAType.EpCreateTBFileAlgorithm.AES: {

                                    // The key and the IV come from successive GetBytes calls on
                                    // one Rfc2898DeriveBytes, so the IV is bytes 16 to 31 of the
                                    // derived stream. A fixed eight-byte salt is used, with the
                                    // default 1000 iterations and HMAC-SHA1. The decrypting side
                                    // must derive in the same order.
                                    Rfc2898DeriveBytes paAesHelper = new Rfc2898DeriveBytes(curOrg.Sk, new byte[8]);
                                    RijndaelManaged rijndaelManaged = new RijndaelManaged();
                                    rijndaelManaged.Key = paAesHelper.GetBytes(16);
                                    rijndaelManaged.Mode = CipherMode.CBC;
                                    rijndaelManaged.Padding = PaddingMode.PKCS7;
                                    rijndaelManaged.IV = paAesHelper.GetBytes(16);

                                    // Because epAgm is fixed for the whole call, every org in a
                                    // file reaches the same branch, so the first org's choice of
                                    // digest holds for the file.
                                    if (tbHashAlgorithm == null) {
                                        tbHashAlgorithm = SHA1.Create();
                                    }

                                    var decryptor = rijndaelManaged.CreateEncryptor();

                                    try {
                                        // EncryptOrgFile receives the output stream, the shared
                                        // digest, the org index, hasNextOrg and the encryptor. The
                                        // encryptor is disposed afterwards whether or not the call
                                        // throws.
                                        ComFunction.EncryptOrgFile(curOrg, myTBStream, tbHashAlgorithm, k, hasNextOrg, decryptor);

                                    } finally {
                                        if (decryptor != null) {
                                            decryptor.Dispose();
                                        }
                                    }
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileAlgorithm.SM4: {
                                    byte[] salt = new byte[8];
                                    Pbkdf2KeyDeriver keyDeriver = new Pbkdf2KeyDeriver();
                                    // The key is PBKDF2 over SM3, using BouncyCastle's SM3Digest,
                                    // with 1000 iterations and a 32-byte output. Bytes 0 to 15
                                    // become the key and bytes 16 to 31 the IV, the same split as
                                    // the SM4 envelope key.
                                    byte[] key = keyDeriver.DeriveKey(Encoding.UTF8.GetBytes(curOrg.Sk), salt, 1000, 32, new SM3Digest());
                                    byte[] xkey = new byte[16];
                                    byte[] ivk = new byte[16];
                                    Array.Copy(key, xkey, 16);
                                    Array.Copy(key, 16, ivk, 0, 16);
                                    AesCipher sm4Cipher = new AesCipher();
                                    sm4Cipher.Key = xkey;
                                    sm4Cipher.Mode = CipherMode.CBC;
                                    sm4Cipher.Padding = PaddingMode.PKCS7;
                                    sm4Cipher.IV = ivk;

                                    if (tbHashAlgorithm == null) {
                                        // SM4 content uses HashProvider's digest for the file
                                        // hash, while the other branches use SHA1.
                                        tbHashAlgorithm = HashProvider.Create();
                                    }

                                    var decryptor = sm4Cipher.CreateEncryptor();
                                    try {
                                        ComFunction.EncryptOrgFile(curOrg, myTBStream, tbHashAlgorithm, k, hasNextOrg, decryptor);

                                    } finally {
                                        if (decryptor != null) {
                                            decryptor.Dispose();
                                        }
                                    }
                                    break;
                                }
                            case AlvorioCAType.EpCreateTBFileAlgorithm.NONE: {

                                    if (tbHashAlgorithm == null) {
                                        tbHashAlgorithm = SHA1.Create();
                                    }

                                    // NONE still goes through EncryptOrgFile, using
                                    // PassThroughTransform, so writing and hashing follow the same
                                    // path as the real ciphers.
                                    ICryptoTransform decryptor = new PassThroughTransform();

                                    try {
                                        ComFunction.EncryptOrgFile(curOrg, myTBStream, tbHashAlgorithm, k, hasNextOrg, decryptor);

                                    } finally {
                                        if (decryptor != null) {
                                            decryptor.Dispose();
                                        }
                                    }
                                    break;
                                }
                            // NETTripDes and any other unlisted value fall through to TripleDES in
                            // CBC mode. The key comes from CryptDeriveKey with MD5 over the org
                            // key, and the IV is a fixed eight-byte array.
                            case AlvorioCAType.EpCreateTBFileAlgorithm.NETTripDes:
                            default: {
                                    PasswordDeriveBytes arraryb = new PasswordDeriveBytes(curOrg.Sk, new byte[8]);
                                    var arrarTripleDesKey = arraryb.CryptDeriveKey("TripleDES", "MD5", 0, new byte[8]);
                                    TripleDESCryptoServiceProvider tripleDes = new TripleDESCryptoServiceProvider();
                                    tripleDes.Key = arrarTripleDesKey;
                                    tripleDes.Mode = CipherMode.CBC;
                                    tripleDes.Padding = PaddingMode.PKCS7;
                                    tripleDes.IV = new byte[8];
                                    if (tbHashAlgorithm == null) {
                                        tbHashAlgorithm = SHA1.Create();
                                    }
                                    // The using block disposes this encryptor, as the try/finally
                                    // does in the other branches.
                                    using (var decryptor = tripleDes.CreateEncryptor()) {
                                        ComFunction.EncryptOrgFile(curOrg, myTBStream, tbHashAlgorithm, k, hasNextOrg, decryptor);
                                    }
                                    break;
                                }
                        }

                        // The separator between orgs is fed to the digest as well as written, so
                        // the digest includes the separators along with the org data, and no
                        // separator follows the last org.
                        if (hasNextOrg) {
                            byte[] separatorBytes = Encoding.UTF8.GetBytes(ComFunction.OrgSeparator);
                            tbHashAlgorithm.TransformBlock(separatorBytes, 0, separatorBytes.Length, separatorBytes, 0);
                            fileHelper.WriteFileStr(ComFunction.OrgSeparator);
                        }

                    }


                    fileHelper.WriteFileStr("</orgList>");
                    StringBuilder hashBuilder;

                    //写TB文件的hash
                    {
                        hashBuilder = new StringBuilder();
                        // Hash can be read only after TransformFinalBlock. This method never calls
                        // it, so it relies on EncryptOrgFile finishing the digest for the last
                        // org, where hasNextOrg is false. The bytes become uppercase hex pairs, so
                        // 20 SHA1 bytes give 40 characters.
                        for (int idx = 0; idx < tbHashAlgorithm.Hash.Length; idx++) {
                            hashBuilder.Append(tbHashAlgorithm.Hash[idx].ToString("X2"));
                        }
                        miFileMd5 = hashBuilder.ToString();
                        ComFunction.ShowLog("真正目标tbBase64Hash方法计算结果X2:" + miFileMd5);
                        CABase.UpdateProgressBar(string.Format(StringTable.StringTable.GetString2(1702310)), 92);
                    }
                    ComFunction.ShowLog("文件写入<HashValue>=XX</HashValue>");


                    //判断是否需要使用数字签名  
                    if (AlvorioCAType.IsNeedTBRCert(epSKCompType) || strMachineKey.Equals(StringTable.StringTable.GetString2(11324))) {
                        // Each org's plain-file hash is signed by CAModule and the signatures are
                        // joined with OrgSeparator. Only the first signature is checked for
                        // emptiness, and an empty one is accepted in NONE mode.
                        outFile.TBFileDigitalSignal = CAModule.SignData(outFile.orgs[0].OrgFileHash, 0);
                        if (string.IsNullOrEmpty(outFile.TBFileDigitalSignal) && epSKCompType != AlvorioCAType.EpCreateTBFileSKCryptType.NONE) {
                            return ResultMessage.Error(ConfigStrings.StringResources.SignFailed, "署名失败");
                        }

                        for (int i = 1; i < outFile.orgs.Count; i++) {
                            outFile.TBFileDigitalSignal = outFile.TBFileDigitalSignal + ComFunction.OrgSeparator + CAModule.SignData(outFile.orgs[i].OrgFileHash, 0);
                        }
                    } else {
                        // Unsigned files still get the signature node with empty content, and the
                        // hash of that empty text.
                        outFile.TBFileDigitalSignal = "";
                    }
                    fileHelper.WriteXMLNode("<OveralldigitalSignature", outFile.TBFileDigitalSignal, null, false);
                    // The signature hash is computed over the same joined text that was just
                    // written.
                    string signatureHash = ComFunction.HashString(outFile.TBFileDigitalSignal, Encoding.UTF8, epHashMode);
                    fileHelper.WriteXMLNode("<OveralldigitalSignatureHashValue", signatureHash, null, false);

                    // The CAType attribute names the module that handled the seal certificate.
                    // Without a seal certificate the node is written with empty content and no
                    // attribute.
                    if (AlvorioCAType.IsNeedZBRCert(epSKCompType)) {
                        fileHelper.WriteXMLNode("<eSignerCertificate", tmpSignCert, new Dictionary<string, string>() { { "CAType", miCAModuleTBR.CAType().ToString() } }, true);
                    } else {
                        fileHelper.WriteXMLNode("<eSignerCertificate", tmpSignCert, null, true);
                    }

                    // The server-certificate node carries CAModule's CAType only under the same
                    // condition that controlled the certificate checks and signing above.
                    if (AlvorioCAType.IsNeedTBRCert(epSKCompType) || strMachineKey.Equals(StringTable.StringTable.GetString2(11324))) {
                        fileHelper.WriteXMLNode("<serverCertificate", tmpEncrTBAfterPara, new Dictionary<string, string>() { { "CAType", CAModule.CAType().ToString() } }, true);
                    } else {
                        fileHelper.WriteXMLNode("<serverCertificate", tmpEncrTBAfterPara, null, true);
                    }

                    fileHelper.WriteXMLNode("<consignerCertificate", tmpEncrCert, null, true);



                    //写包的合集
                    if (string.IsNullOrEmpty(outFile.TotalLastEncryptHash)) {
                        // The LastButOneEncryHash attribute is written only when the total is
                        // non-empty. That happens in the two-layer modes and in any multi-org
                        // file.
                        fileHelper.WriteXMLNode("<secretKey", outFile.TotalEncryptSK, null, false);
                    } else {
                        fileHelper.WriteXMLNode("<secretKey", outFile.TotalEncryptSK, new Dictionary<string, string>() { { "LastButOneEncryHash", outFile.TotalLastEncryptHash } }, false);
                    }


                    string secretKeyHash = ComFunction.HashString(outFile.TotalEncryptSK, Encoding.UTF8, epHashMode);
                    fileHelper.WriteXMLNode("<SecretKeyHashValue", secretKeyHash, null, false);
                    fileHelper.WriteXMLNode("strBidProjectName", strBidProjectName, null, true);
                    fileHelper.WriteXMLNode("strBidSectionCoding", strBidSectionCoding, null, true);
                    // The organisation name from CAModule's certificate is checked against
                    // strSignCertAfterHash, and they pass if either contains the other: "AB" and
                    // "ABC" pass, while "AB" and "CD" fail. An empty certificate name is then
                    // replaced by the supplied value.
                    string bidderOrgName = CAModule.GetCertUnitName();


                    if (!"" .Equals(signCertAfterHash) && (!bidderOrgName.Contains(signCertAfterHash)) && !signCertAfterHash.Contains(bidderOrgName)) {
                        return ResultMessage.Error(ConfigStrings.StringResources.BidderNameMismatch, string.Format("传入的投标OrgID参数[{0}]和证书OrgID[{1}]不符", signCertAfterHash, bidderOrgName));
                    }
                    if (string.IsNullOrEmpty(bidderOrgName) && !string.IsNullOrEmpty(signCertAfterHash)) {
                        bidderOrgName = signCertAfterHash;
                    }
                    fileHelper.WriteXMLNode("strSignCertAfterHash", bidderOrgName, null, true);


                    // This is the local time to the second. The same text goes into the device,
                    // section and bidder hashes below, so it is captured once per file.
                    string tamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");


                    fileHelper.WriteXMLNode("<EAuthCreateTime", tamp, null, false);
                    string tmpBaseOrMac = "";

                    // The device text comes from strDeviceInfo when that key is present, even if
                    // its value is empty, and otherwise from the CA module's machine key.
                    if (aryAttachParam.ContainsKey("strDeviceInfo")) {
                        tmpBaseOrMac = aryAttachParam["strDeviceInfo"];
                    } else {
                        tmpBaseOrMac = CAModule.GetCurrentMachineKey();
                    }

                    // This device hash combines the timestamp with the device text, so it changes
                    // with each file creation even on the same machine.
                    string tmpWriteMDEOrMac = ComFunction.HashString(tamp + tmpBaseOrMac, Encoding.UTF8, epHashMode);


                    // The string returned by WriteXMLNode for the device node is joined with
                    // tmpWriteMDEOrMac and hashed, and the result becomes the digitalSignature
                    // attribute of the next node.
                    string tmpSignData = ComFunction.HashString(fileHelper.WriteXMLNode("strDeviceInfo", tmpBaseOrMac, null, true) + tmpWriteMDEOrMac, Encoding.UTF8, epHashMode);
                    fileHelper.WriteXMLNode("<DeviceInfoHashValue", tmpWriteMDEOrMac, new Dictionary<string, string>() { { "digitalSignature", tmpSignData } }, false);
                    fileHelper.WriteXMLNode("strBidSectionName", strBidSectionName, null, false);


                    // tmpBaseOrMac is reused as scratch space for the next hash input: timestamp
                    // plus section name.
                    tmpBaseOrMac = tamp + strBidSectionName;
                    string strEAuthCreateTimeVersionHashValue = ComFunction.HashString(tmpBaseOrMac, Encoding.UTF8, epHashMode);
                    fileHelper.WriteXMLNode("<EAuthCreateTimeVersionHashValue", strEAuthCreateTimeVersionHashValue, null, false);
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(83508));

                    // The text has three groups, each joined by OrgSeparator and divided by a
                    // string-table entry: all SkHash values, then all OrgFileHash values, then all
                    // LogoFileHash values. With two orgs it reads s0 sep s1 G f0 sep f1 G l0 sep
                    // l1. Orgs without a logo add nothing to the last group but keep their
                    // separator.
                    StringBuilder orgHashBuilder = new StringBuilder();
                    orgHashBuilder.Append(outFile.orgs[0].SkHash);
                    for (int i = 1; i < outFile.orgs.Count; i++) {
                        orgHashBuilder.Append(ComFunction.OrgSeparator + outFile.orgs[i].SkHash);
                    }
                    orgHashBuilder.Append(StringTable.StringTable.GetString2(86152) + outFile.orgs[0].OrgFileHash);
                    for (int i = 1; i < outFile.orgs.Count; i++) {
                        orgHashBuilder.Append(ComFunction.OrgSeparator + outFile.orgs[i].OrgFileHash);
                    }
                    orgHashBuilder.Append(StringTable.StringTable.GetString2(86152) + outFile.orgs[0].LogoFileHash);
                    for (int i = 1; i < outFile.orgs.Count; i++) {
                        orgHashBuilder.Append(ComFunction.OrgSeparator + outFile.orgs[i].LogoFileHash);
                    }
                    fileHelper.WriteXMLNode("<ProjectInfoHashValue", orgHashBuilder.ToString(), null, false);
                    // The hex digest of the org list goes under a node whose name comes from the
                    // string table.
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86230), miFileMd5, null, false);
                    fileHelper.WriteXMLNode("strbidderOrgName", strAuthorizedOrgName, null, false);

                    // Placeholder {3} is the section coding, used as the separator between the hex
                    // digest, the joined signatures, the project name and the bidder name. With
                    // coding "S1" the text reads digestS1signaturesS1projectS1bidder.
                    string strEnvelopeAlgorithmString = string.Format("{0}{3}{1}{3}{2}{3}{4}", miFileMd5, outFile.TBFileDigitalSignal, strBidProjectName, strBidSectionCoding, bidderOrgName);
                   
                    string strEnvelopeAlgorithmStringEnc = "";
                    // The test is on the content algorithm, but the transform used is the envelope
                    // one. SM4 content therefore needs strEnvelopeAlgorithm set to TripDes or SM4;
                    // otherwise ep is null and the exception below ends the call.
                    if (epAgm == AlvorioCAType.EpCreateTBFileAlgorithm.SM4) {
                        if (ep == null) {
                            throw new Exception("dev.user SM4信封算法加密失败");
                        }
                        // ep is shared by every output file and by fileHelper. When it is an
                        // EncryptionTransform it is reset first, so no state from earlier use
                        // carries into this encryption.
                        var authEncryptor = ep as EncryptionTransform;
                        if (authEncryptor != null) {
                            authEncryptor.Reset();
                        }
                        byte[] strEnvelopeAlgorithmStringEncByte = Encoding.UTF8.GetBytes(strEnvelopeAlgorithmString);
                        // The UTF-8 bytes are encrypted in a single TransformFinalBlock call and
                        // stored as Base64.
                        strEnvelopeAlgorithmStringEnc = Convert.ToBase64String(ep.TransformFinalBlock(strEnvelopeAlgorithmStringEncByte, 0, strEnvelopeAlgorithmStringEncByte.Length));
                    } else {
                        // For the other content algorithms the CA module encrypts the summary,
                        // using a fixed key-name literal.
                        strEnvelopeAlgorithmStringEnc = CAModule.EncryptStr("<ENVELOPE_KEY>", strEnvelopeAlgorithmString);
                    }
                    fileHelper.WriteXMLNode("<EnvelopeAlgorithmResult", strEnvelopeAlgorithmStringEnc, null, false);
                    fileHelper.WriteXMLNode("strBidderOrgCoding", strBidderOrgCoding, null, false);
                    fileHelper.WriteXMLNode("strBidderName", strBidderName, null, false);

                    // The bidder coding and name are hashed together with the timestamp into
                    // AuthContentHashValue.
                    tmpBaseOrMac = tamp + strBidderOrgCoding + strBidderName;

                    string tmpContentHashOrg = ComFunction.HashString(tmpBaseOrMac, Encoding.UTF8, epHashMode);
                    fileHelper.WriteXMLNode("<AuthContentHashValue", tmpContentHashOrg, null, false);

                    fileHelper.WriteFileStr("</TBContentFile>");
                    // The stream is flushed and closed before the decryption test, which reopens
                    // the file by its path. The using block then disposes the closed stream, which
                    // has no further effect.
                    myTBStream.Flush();

                    myTBStream.Close();
                    ComFunction.ShowLog("文件创建完毕，进行解密测试");
                    CABase.UpdateProgressBar("摘要计算完成", 96);
                    // This round-trip test is skipped for NONE. Each decrypted hash must equal, as
                    // an exact string, the hash recorded from the plain input.
                    if (epAgm != AlvorioCAType.EpCreateTBFileAlgorithm.NONE) {
                        string my2ndStep = "";
                        string logHash = "";
                        // A single output file with several orgs is tested org by org, by index.
                        // Otherwise only the first org of each file is tested, with index -1.
                        if (lstTBFiles.Count == 1 && outFile.orgs.Count > 1) {
                            for (int i = 0; i < outFile.orgs.Count; i++) {
                                ComFunction.ShowLog(string.Format("解密<orgList> 第[{0}]个<org>;", i + 1));
                                // The logo is tested only for the logo-aware version, that is,
                                // when the first org of the first file had a logo.
                                if (tbVersion >= new Version("8.0.1.10721")) {
                                    logHash = CAModule.DecryptFile(outFile.OutFilePath, "",  outFile.orgs[i].Sk, epAgm, i, outFile.orgs.Count, tbVersion.ToString(2), AlvorioCAType.EpCreateTBFileOrgFileType.LogoFile, 0L);
                                    if (!logHash.Equals(outFile.orgs[i].LogoFileHash)) {
                                        return ResultMessage.Error(ConfigStrings.StringResources.DecryptHashMismatch, string.Format("解密错误，hash[{0}]，反hash[{1}],{2}单位", my2ndStep, outFile.orgs[i].OrgFileHash, i + 1));
                                    } else {
                                        ComFunction.ShowLog(string.Format("解密hash[{0}],{1}单位logo hash测试成功", logHash, i + 1));
                                    }
                                }

                                // The DecryptFile result for the org content must match
                                // OrgFileHash, and the first mismatch returns DecryptHashMismatch.
                                my2ndStep = CAModule.DecryptFile(outFile.OutFilePath, "", outFile.orgs[i].Sk, epAgm, i, outFile.orgs.Count, tbVersion.ToString(2), AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, 0L);
                                if (!my2ndStep.Equals(outFile.orgs[i].OrgFileHash)) {

                                    return ResultMessage.Error(ConfigStrings.StringResources.DecryptHashMismatch, string.Format("解密错误，hash[{0}]，反hash[{1}],{2}单位", my2ndStep, outFile.orgs[i].OrgFileHash, i + 1));
                                } else {
                                    ComFunction.ShowLog(string.Format("解密hash[{0}],{1}单位测试成功", my2ndStep, i + 1));
                                }
                            }
                        } else {
                            ComFunction.ShowLog(string.Format("解密<orgList> 第[{0}]个<org>;", outFile.Index));
                            if (tbVersion >= new Version("8.0.1.10721")) {
                                logHash = CAModule.DecryptFile(outFile.OutFilePath, "", outFile.orgs[0].Sk, epAgm, -1, outFile.orgs.Count, tbVersion.ToString(2), AlvorioCAType.EpCreateTBFileOrgFileType.LogoFile, 0L);
                                if (!logHash.Equals(outFile.orgs[0].LogoFileHash)) {
                                    return ResultMessage.Error(ConfigStrings.StringResources.DecryptHashMismatch, string.Format("解密错误，hash[{0}]，反hash[{1}],{2}单位", logHash, outFile.orgs[0].LogoFileHash, outFile.Index));
                                } else {
                                    ComFunction.ShowLog(string.Format("解密hash[{0}]，机构ID:{1}logo hash测试成功", logHash, outFile.Index));
                                }
                            }
                            my2ndStep = CAModule.DecryptFile(outFile.OutFilePath, "", outFile.orgs[0].Sk, epAgm, -1, outFile.orgs.Count, tbVersion.ToString(2), AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, 0L);
                            if (!my2ndStep.Equals(outFile.orgs[0].OrgFileHash)) {

                                return ResultMessage.Error(ConfigStrings.StringResources.DecryptHashMismatch, string.Format("解密错误，hash[{0}]，反hash[{1}],{2}单位", my2ndStep, outFile.orgs[0].OrgFileHash, outFile.Index));
                            } else {
                                ComFunction.ShowLog(string.Format("解密hash[{0}],{1}单位测试成功", my2ndStep, outFile.Index));
                            }
                        }
                        
                    }
                    }
                }


                // This point is reached only when every output file was written and, where
                // required, passed the decryption test.
                CABase.UpdateProgressBar("解密测试完成", 100);
                retBool = ResultMessage.Good;
            } catch (Exception ex) {
                // Any exception, including missing keys, parse errors and I/O failures, is logged
                // with its stack trace and turned into a CreateFailed result instead of being
                // thrown on.
                ComFunction.ShowLog(CABase.LogLevel.Error, "未知异常，errMsg:" + ex.StackTrace + "|" + ex.Message);
                retBool = ResultMessage.Error(ConfigStrings.StringResources.CreateFailed, "生成tb文件失败，" + ex.Message);
            }
            // Every path except the early returns ends here, holding either the Good result or the
            // CreateFailed error from the catch block.
            return retBool;
        }
    }
}
