/*
 * Builds one or more sealed bid output files from a set of source files and a string-keyed
 * parameter map, and returns a good or error RtnMsg instead of throwing. Create reads the
 * parameters, hashes each source file, and may ask the bidder's CA to sign those hashes. It then
 * checks the certificates involved and gives each source file a random session key (Sk). That key
 * is wrapped under one or more certificates chosen by the SK crypt type, and it encrypts the file
 * body into the output stream through ComFunction.WriteOrgFile. FileHelper writes the surrounding
 * XML-like nodes, several of them followed by a hash that ties them to the file time. Each
 * finished output is decrypted again through the CA and checked against the recorded source hash.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using NorvoBex;
using NorvoBex.Bizlogic;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;
using Org.BouncyCastle.Crypto.Paddings;

namespace TbFileCreation2
{
    /// <summary>
    /// 一体化文件建造者1.0版本
    /// </summary>
    class TbFileCreator :NorvoBex.TBFile.ICreateTBFile
    {
        /// <summary>
        /// 建造实例
        /// </summary>
        /// <returns>实例</returns>
        public NorvoBex.TBFile.RtnMsg Create(NorvoBex.CABase BiddersCA, Dictionary<string, string> tbFileParam)
        {
            // The incoming CA object and every parameter are logged before any key is looked up,
            // so the log still holds the input when a missing key throws below.
            ComFunction.LogParam(BiddersCA, tbFileParam);
            NorvoBex.TBFile.RtnMsg ret;

            // These locals are declared outside the try block on purpose. The certificate strings
            // stay empty when no bidder certificate is fetched, yet they are still written as
            // output nodes later. fileWriteStream must be visible to the finally block so an open
            // output file is always closed.
            string decryptCert = "";
            // Extra decryption certificates returned by the signing request are kept here, keyed
            // by the local PEM path they were saved to. Each SK wrap that involves the bidder also
            // wraps once per entry, and the count is written into the header attributes.
            Dictionary<string, NorvoBex.TBFile.CertObject> extraDecryptCerts = new Dictionary<string, NorvoBex.TBFile.CertObject>();
            string signCert = "";
            string zbrCertBase64 = "";
            // This path stays empty unless the bidder certificate branch runs. The TB-based SK
            // wraps pass it to GetEncryptSK as the certificate file to encrypt with.
            string decryptCertPath = "";
            // The certificate serial number is filled only in the bidder certificate branch and is
            // written into the output even when empty.
            string certSN = "";
            NorvoBex.Bizlogic.FileHelper fileHelper = new FileHelper();
            // Both CA handles start as the bidder's CA. ZBRCA is replaced only when a ZBR
            // certificate is required, and ZBR2CA only when listed certificate paths are supplied.
            NorvoBex.CABase ZBRCA = BiddersCA;
            NorvoBex.CABase ZBR2CA = BiddersCA;
            String fileSignatureHash="";
            // The format version written into the header. It defaults to one string-table value
            // and is switched to another when the first source file carries a logo.
            Version ver = new Version(StringTable.StringTable.GetString2(1700262));
            NorvoBex.TBFile.TBFileCAContext TBRcontext = null;
            // Kept null until the output loop opens a file, so the finally block closes only a
            // stream that actually exists.
            FileStream fileWriteStream = null;
            try
            {
                //echo配置信息日志
                ComFunction.ShowLog(StringTable.StringTable.GetString2(1700272));
                // Progress reporting uses fixed percentages across the whole run: 5 here, 10
                // before writing, 20 per source file, then 92, 96 and 100.
                NorvoBex.CABase.UpdateProgressBar(StringTable.StringTable.GetString2(1700296), 5);

                //投标文件路径
                string orgsTBFilePath = tbFileParam[StringTable.StringTable.GetString2(1700332)];
                //新投标文件路径
                string outTBFilePath = tbFileParam[StringTable.StringTable.GetString2(1700358)];
                // The logo path is optional and defaults to empty. An empty value means no logo
                // hash is computed for any file.
                string logoPath = "";
                if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(1700382)))
                {
                    logoPath = tbFileParam[StringTable.StringTable.GetString2(1700382)];
                }
                //招标人加密证书路径
                string ZBRCertPath = "";
                 //文件加密方式
                string cryptType = StringTable.StringTable.GetString2(69826);
                // The crypt type keeps its string-table default unless the key is present. Unlike
                // most optional keys here, a present but empty value still overrides the default.
                if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(1700410)))
                {
                    cryptType = tbFileParam[StringTable.StringTable.GetString2(1700410)];
                }
                if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(1700448)))
                {
                    ZBRCertPath = tbFileParam[StringTable.StringTable.GetString2(1700448)];
                }
                //SK加密方式
                NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType SKCryptType = (NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType)Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType), tbFileParam[StringTable.StringTable.GetString2(1700468)], true);
                //私钥摘列表算法
                NorvoBex.AlvorioCAType.EpCreateTBFileHashMode hashMode = NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1;
                // The SK crypt type and file algorithm parsed around here use case-insensitive
                // Enum.Parse, and their keys are mandatory. A missing key or an unknown name
                // throws, and the catch block turns that into an error result. The hash mode is
                // optional and falls back to SHA1 when absent or empty.
                if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(1700490)) && !string.IsNullOrEmpty(tbFileParam[StringTable.StringTable.GetString2(1700490)]))
                {
                    hashMode = (NorvoBex.AlvorioCAType.EpCreateTBFileHashMode)Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateTBFileHashMode), tbFileParam[StringTable.StringTable.GetString2(1700490)], true);
                }
                //文件加密方式
                NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm algorithm = (NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm)Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm), tbFileParam[StringTable.StringTable.GetString2(1700506)], true);
                //招标编号
                string zbNO = tbFileParam[StringTable.StringTable.GetString2(1700528)];
                //标段号
                string bdNO = tbFileParam[StringTable.StringTable.GetString2(85108)];
                //投标人CA用户名
                string BidderCAUser = tbFileParam[StringTable.StringTable.GetString2(85914)];
                //投标人证书的CAUsreGUID
                string BidderCAUserGUID = tbFileParam[StringTable.StringTable.GetString2(85938)];
                // Like the other direct dictionary lookups, these three keys must exist, or the
                // indexer throws KeyNotFoundException and the method returns the generic creation
                // error.
                string BidderCorpCode = tbFileParam[StringTable.StringTable.GetString2(86108)];
                string FileExtInfo = tbFileParam[StringTable.StringTable.GetString2(86376)];
                string FileCreateTime = tbFileParam[StringTable.StringTable.GetString2(86356)];
                //制作工具版本号
                string MakeToolVersion = StringTable.StringTable.GetString2(86264);

                //下载包含随机数的随机分片长度
                int SKRCount = 128;
                // SKRCount is the length in characters of each generated session key, defaulting
                // to 128. A supplied value must parse as an integer, or Convert.ToInt32 throws.
                if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(1700552)) && !string.IsNullOrEmpty(tbFileParam[StringTable.StringTable.GetString2(1700552)]))
                {
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1700572));
                    SKRCount = Convert.ToInt32(tbFileParam[StringTable.StringTable.GetString2(1700552)]);
                }

                // The tool version written near the end of the output defaults to a string-table
                // value and is overridden only by a non-empty parameter.
                if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(86244)) && !string.IsNullOrEmpty(tbFileParam[StringTable.StringTable.GetString2(86244)]))
                {
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1700610));
                    MakeToolVersion = tbFileParam[StringTable.StringTable.GetString2(86244)];

                }

                // useZBRCA selects which CA implementation handles the ZBR certificate. It stays
                // empty when not supplied, and an empty value later makes a required ZBR
                // certificate fail with a CA init error.
                string useZBRCA = "";
                if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(1700648)) && !string.IsNullOrEmpty(tbFileParam[StringTable.StringTable.GetString2(1700648)]))
                {
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1700678));
                    useZBRCA = tbFileParam[StringTable.StringTable.GetString2(1700648)];
                }

                // Despite its name, ZBRCAPath is later passed to int.Parse to pick the CA for the
                // listed certificates. It must therefore hold an integer whenever a listed
                // certificate path is given.
                string ZBRCAPath = "";
                if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(1700726)) && !string.IsNullOrEmpty(tbFileParam[StringTable.StringTable.GetString2(1700726)]))
                {
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1700756));
                    ZBRCAPath = tbFileParam[StringTable.StringTable.GetString2(1700726)];
                }

                // The list is never null. It is empty unless the parameter supplies certificate
                // paths, and it is non-empty only then.
                List<string> TBRListPath = new List<string>();
                if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(1700800)) && !string.IsNullOrEmpty(tbFileParam[StringTable.StringTable.GetString2(1700800)]))
                {
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1700828));
                    // The raw value has each C_SpiltStr replaced with another string-table value
                    // and is then split on '*'. Every piece, including any empty piece, becomes a
                    // path that must later exist on disk.
                    TBRListPath.AddRange(tbFileParam[StringTable.StringTable.GetString2(1700800)].Replace(NorvoBex.ComFunction.C_SpiltStr, StringTable.StringTable.GetString2(81386)).Split(new char[] { '*' }));

                }
                //制作类型
                NorvoBex.AlvorioCAType.EpCreateTBFileBidderType bidderType = NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.SINGLE;
                // A bidder user value that contains C_SpiltStr marks several bidders at once. This
                // switches the envelope key seed from the user name to zbNO and sets the bidder
                // type attribute in the header.
                if(BidderCAUser.Contains(NorvoBex.ComFunction.C_SpiltStr))
                {
                    bidderType = NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.MULTI;
                }

                //加密处理
                ICryptoTransform transform =null;

                // The envelope transform encrypts the closing key string for the SM4 file
                // algorithm. It stays null for NONE or any other envelope value, and the SM4 path
                // near the end throws in that case.
                NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm envAlgorithm= NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.NONE;
                if(tbFileParam.ContainsKey(StringTable.StringTable.GetString2(1700874))&&!string.IsNullOrEmpty(tbFileParam[StringTable.StringTable.GetString2(1700874)]))
                {
                    envAlgorithm= (NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm)Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm), tbFileParam[StringTable.StringTable.GetString2(1700874)], true);
                    if(envAlgorithm== NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.TripDes)
                    {
                        // For TripDes, the seed is MD5-hashed to a string, and the UTF-8 bytes of
                        // that string are MD5-hashed again. The resulting 16 bytes become a
                        // two-key Triple DES key used in ECB mode, so no IV is needed.
                        TripleDESCryptoServiceProvider des3 = new TripleDESCryptoServiceProvider();
                        string envKey = ComFunction.HashString( (bidderType== NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.SINGLE ?BidderCAUser:zbNO),System.Text.Encoding.UTF8, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.MD5);
                        des3.Key = ComFunction.HashStringRtnByte(System.Text.Encoding.UTF8.GetBytes(envKey),NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.MD5);
                        des3.Mode = CipherMode.ECB;
                        transform = des3.CreateEncryptor();
                    }else if(envAlgorithm== NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.SM4)
                    {
                        // For SM4, the seed is SM3-hashed to a string and hashed again to raw
                        // bytes. The first 16 bytes are the key and the next 16 are the CBC IV, so
                        // the hash must be at least 32 bytes long, which SM3's 32-byte output
                        // meets exactly.
                        Sm4Crypto.AesCipher sm4 = new Sm4Crypto.AesCipher();
                        string envKey = ComFunction.HashString((bidderType == NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.SINGLE ? BidderCAUser : zbNO), System.Text.Encoding.UTF8, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SM3);
                        byte[] envKeyByte = ComFunction.HashStringRtnByte(System.Text.Encoding.UTF8.GetBytes(envKey),NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SM3);
                        byte[] key = new byte[16];
                        byte[] iv = new byte[16];
                        Array.Copy(envKeyByte, key, 16);
                        Array.Copy(envKeyByte, 16, iv, 0, 16);

                        sm4.Key = key;
                        sm4.Mode=CipherMode.CBC;
                        sm4.IV=iv;
                        transform = sm4.CreateEncryptor();

                    }

                }

                // FileHelper receives the envelope transform, or null, and the envelope algorithm
                // as its integer enum value. Every later WriteFileStr and WriteXMLNode call goes
                // through this helper.
                fileHelper.Transform = transform;
                fileHelper.IsEncrypt=((int)envAlgorithm).ToString();




                // The bidder unit name is optional. When given, it must match the unit name on the
                // bidder's certificate in either direction of containment before the unit node is
                // written.
                string BidderCorp = "";
                if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(85966)) && !string.IsNullOrEmpty(tbFileParam[StringTable.StringTable.GetString2(85966)]))
                {
                    BidderCorp = tbFileParam[StringTable.StringTable.GetString2(85966)];
                }
                //读取招标文件
                ComFunction.ShowLog(StringTable.StringTable.GetString2(1700912));
                int count = 0;
                List<NorvoBex.TBFile.OutFileBean> outBeans = new List<NorvoBex.TBFile.OutFileBean>();
                // AssemblingFileInfo groups the source files into output beans, each with its own
                // output path and list of source files (orgs). A failed result is returned
                // unchanged.
                ret = ComFunction.AssemblingFileInfo(outBeans,orgsTBFilePath, logoPath, outTBFilePath, out count);
                if (!ret.IsGood)
                {
                    return ret;
                }
                // This reads the first file of the first bean, so it expects AssemblingFileInfo to
                // return at least one bean with at least one file when it succeeds.
                if (!string.IsNullOrEmpty(outBeans[0].orgs[0].LogoFilePath))
                {
                    ver = new Version(StringTable.StringTable.GetString2(1700936));
                }
                //Hash投标文件
                foreach (NorvoBex.TBFile.OutFileBean outBean in outBeans)
                {
                    // Every source file is hashed here, before any signing. These hashes are sent
                    // as the objects to sign, and the returned signatures are matched back to
                    // files by the same hash.
                    foreach (NorvoBex.TBFile.OrgSingleFileBean orgsinglefile in outBean.orgs)
                    {
                        orgsinglefile.OrgFileHash = ComFunction.HashFile(orgsinglefile.FilePath, hashMode);
                    }
                }

                ComFunction.ShowLog(StringTable.StringTable.GetString2(1700946));


                // When the SK crypt type needs a ZBR certificate, the file must exist and load,
                // and its DER bytes are kept as Base64 for the output. A usable CA type from
                // useZBRCA is also required.
                if (NorvoBex.AlvorioCAType.IsNeedZBRCert(SKCryptType))
                {
                    if (!System.IO.File.Exists(ZBRCertPath))
                    {
                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CertFileMissing, StringTable.StringTable.GetString2(1700972) + ZBRCertPath);
                    }
                    X509Certificate2 cert = ComFunction.GetCertFromFile(ZBRCertPath);
                    if (cert == null)
                    {
                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CertLoadFailed, StringTable.StringTable.GetString2(1700994));
                    }
                    // X509ContentType.Cert exports only the public certificate, which is what is
                    // later embedded in the output node.
                    zbrCertBase64 = Convert.ToBase64String(cert.Export(X509ContentType.Cert));
                    // One string-table value of useZBRCA is refused outright. Any other non-empty
                    // value is parsed as a CA type number, and an empty value is refused with a
                    // different message.
                    if (useZBRCA.Equals(StringTable.StringTable.GetString2(81660)))
                    {
                        ComFunction.ShowLog(string.Format(StringTable.StringTable.GetString2(1701036), cert.Issuer, ZBRCA.GetType().ToString()));
                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CaInitFailed, StringTable.StringTable.GetString2(1701102));
                    }
                    else if (!useZBRCA.Equals(""))
                    {
                        ZBRCA = AlvoRioCA.GetCAInstance(int.Parse(useZBRCA));
                        // CAInit returning 0 is treated as failure for the selected CA.
                        if(ZBRCA.CAInit(-1) == 0)
                        {
                            return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CaInitFailed, StringTable.StringTable.GetString2(1701102));
                        }
                    }
                    else
                    {
                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CaInitFailed, StringTable.StringTable.GetString2(1701132));
                    }
                    // IsQualificationEncryCert signals rejection by a non-null result with
                    // non-empty RtnContent, which gets a prefix before being returned. A null
                    // result or empty content lets processing continue.
                    ret = ComFunction.IsQualificationEncryCert(ZBRCA, cert);
                    if (ret != null && ret.RtnContent != "")
                    {
                        ret.RtnContent = StringTable.StringTable.GetString2(81186) + ret.RtnContent;
                        return ret;
                    }
                }
                ComFunction.ShowLog(StringTable.StringTable.GetString2(1701184));
                // The bidder certificate branch runs when the SK crypt type needs it or when
                // cryptType equals a particular string-table value. The same condition decides
                // later whether signatures and the bidder certificate's CA type go into the
                // output.
                if (NorvoBex.AlvorioCAType.IsNeedTBRCert(SKCryptType) || cryptType.Equals(StringTable.StringTable.GetString2(11324)))
                {
                    // Each source file hash is added as one signature object with an empty oid.
                    // The request context is built from the full parameter map.
                    TBRcontext = NorvoBex.TBFile.TBFileCAContext.getInstance(tbFileParam);
                    TBRcontext.body.qrinfo.des = StringTable.StringTable.GetString2(1701210);
                    //将各个文件的hash值做成二维码
                    foreach (NorvoBex.TBFile.OutFileBean outBean in outBeans)
                    {
                        foreach (var orgsinglefile in outBean.orgs)
                        {
                            TBRcontext.body.qrinfo.signatureobjects.Add(new NorvoBex.TBFile.SignBean()
                            {
                                oid = "",
                                org = orgsinglefile.OrgFileHash,
                            });
                        }
                    }
                    //请求数字签名服务器签名
                    ret = BiddersCA.ProcessTBFileRequest(TBRcontext);
                    // ProcessTBFileRequest fills the context with signed values and certificates,
                    // and a failed result is returned as is. The nested loops then copy each
                    // signed value to every file whose hash equals that object's org value. Files
                    // with identical content therefore get the same signature.
                    if (!ret.IsGood)
                    {
                        return ret;
                    }
			
                    foreach (NorvoBex.TBFile.OutFileBean outBean in outBeans)
                    {
                        foreach (NorvoBex.TBFile.OrgSingleFileBean orgsinglefile in outBean.orgs)
                        {
                            foreach (var item in TBRcontext.body.qrinfo.signatureobjects)
                            {
                                if(item.org==orgsinglefile.OrgFileHash)
                                {
                                    orgsinglefile.FileDigitalSignal = item.signed;
                                }
                            }
                        }
                    }
                    // The response carries the bidder's decryption certificate and signing
                    // certificate as text. Both are written to the output, and the decryption
                    // certificate is also saved as PEM for GetEncryptSK.
                    decryptCert = TBRcontext.body.qrinfo.certobject.decryptcert;
                    signCert = TBRcontext.body.qrinfo.certobject.signcert;
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1701226) + signCert);

                    //保存解密证书到本地
                    string cryptPath = System.Windows.Forms.Application.StartupPath + StringTable.StringTable.GetString2(80438);
                    // The PEM copy goes under the application startup folder. The folder is
                    // created when absent, and the file is overwritten on each run.
                    decryptCertPath = cryptPath + StringTable.StringTable.GetString2(1701248);
                    //创建文件夹
                    if (!System.IO.Directory.Exists(cryptPath))
                    {
                        System.IO.Directory.CreateDirectory(cryptPath);
                    }
                    //写入证书
                    System.IO.File.WriteAllText(decryptCertPath, ComFunction.ToPemText(decryptCert));
                    //校验解密证书的合法性

                    X509Certificate2 cert1 = new X509Certificate2(Encoding.UTF8.GetBytes(signCert));
                    // Both certificates are parsed from the UTF-8 bytes of the returned text. The
                    // decryption certificate must pass the qualification check. The signing
                    // certificate's serial must match the CA's current serial after removing
                    // string-table characters and upper-casing, but only when the CA requests that
                    // check. The two subjects must also be equal.
                    X509Certificate2 cert2 = new X509Certificate2(Encoding.UTF8.GetBytes(decryptCert));
                    ret = ComFunction.IsQualificationEncryCert(BiddersCA, cert2);
                    if (ret != null && ret.RtnContent != "")
                    {
                        ret.RtnContent = StringTable.StringTable.GetString2(1701274) + ret.RtnContent;
                        return ret;
                    }
                    certSN = BiddersCA.GetCertSN();
                    //比较是否匹配
                    if (BiddersCA.IsNeedCheckGetCertSN() && !cert1.SerialNumber.Replace(StringTable.StringTable.GetString2(80896), "").ToUpper().Equals(certSN.Replace(StringTable.StringTable.GetString2(80896), "").ToUpper()))
                    {
                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.SerialNumberMismatch, StringTable.StringTable.GetString2(1701298));
                    }
                    if (!cert2.Subject.Equals(cert1.Subject))
                    {
                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.SubjectMismatch, string.Format(StringTable.StringTable.GetString2(80942),cert1.Subject,cert2.Subject));
                    }

                    //写tbr证书_ZB客户端
                    if(TBRcontext.body.qrinfo.oCts!=null)
                    {
                        // Each extra certificate is saved as its own PEM file, named from
                        // cryptPath and its serial. Dictionary.Add throws on a repeated path, so
                        // two certificates with the same serial end in the generic creation error.
                        foreach(NorvoBex.TBFile.CertObject certObj in TBRcontext.body.qrinfo.oCts)
                        {
                            string path = string.Format(StringTable.StringTable.GetString2(1701342), cryptPath, certObj.sn);
                            System.IO.File.WriteAllText(path, ComFunction.ToPemText(certObj.decryptcert));

                            extraDecryptCerts.Add(path, certObj);
                        }
                    }

                }
                else
                {
                    // With no bidder certificate, decryptCert, signCert, decryptCertPath and
                    // certSN all stay empty.
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1701382));
                }

                //获取TBR2加密证书
                if(TBRListPath!=null&&TBRListPath.Count>0)
                {
                    // ZBR2CA is created from ZBRCAPath only when listed certificates exist. A
                    // non-numeric ZBRCAPath throws here. Every listed certificate file must exist,
                    // load and pass the qualification check against that CA before anything is
                    // written.
                    ZBR2CA = AlvoRioCA.GetCAInstance(int.Parse(ZBRCAPath));
                    if(ZBR2CA.CAInit(-1)==0)
                    {
                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CaReinitWarning, StringTable.StringTable.GetString2(1701410));
                    }
                    foreach (string TBRPath2 in TBRListPath)
                    {
                        if (!File.Exists(TBRPath2))
                        {
                            return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.ListedFileMissing, StringTable.StringTable.GetString2(1701440) + TBRPath2);
                        }
                        X509Certificate2 cert = ComFunction.GetCertFromFile(TBRPath2);
                        if (cert == null)
                        {
                            return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.ListedCertLoadFailed, StringTable.StringTable.GetString2(1701468) + TBRPath2);
                        }
                        ret = ComFunction.IsQualificationEncryCert(ZBR2CA, cert);
                        if (ret != null && ret.RtnContent != "")
                        {
                            ret.RtnContent = StringTable.StringTable.GetString2(1701510) + ret.RtnContent;
                            return ret;
                        }
                    }
                }
                //最终生成文件
                NorvoBex.CABase.UpdateProgressBar(StringTable.StringTable.GetString2(1701534), 10);
                // One output file is written per bean. FileMode.Create truncates any existing
                // file. An early return inside this loop leaves the current stream for the finally
                // block to close.
                foreach (NorvoBex.TBFile.OutFileBean outBean in outBeans)
                {
                    ComFunction.ShowLog(string.Format(StringTable.StringTable.GetString2(1701570), outBean.OutFilePath));
                    fileWriteStream = System.IO.File.Open(outBean.OutFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    fileHelper.Write = fileWriteStream;
                    // The running file signature hash is created lazily by the first source file's
                    // algorithm branch. It then accumulates the encrypted content of all files in
                    // this bean plus the separators between them.
                    HashAlgorithm  fileSignature = null;

                    // The header carries zbNO, then a bdNO node whose attributes record the file
                    // algorithm, SK crypt type, hash mode, extra certificate count, bidder type
                    // and format version as integers. ver.ToString(2) gives only major.minor, for
                    // example "1.0".
                    fileHelper.WriteFileStr(StringTable.StringTable.GetString2(1701590));
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85078), zbNO, null, true);

                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85108), bdNO, new Dictionary<string, string>()
                    {
                        { StringTable.StringTable.GetString2(1701802), ((int)algorithm).ToString() },
                        { StringTable.StringTable.GetString2(1701810), ((int)SKCryptType).ToString() },
                        { StringTable.StringTable.GetString2(1701818), ((int)hashMode).ToString() },
                        { StringTable.StringTable.GetString2(1701826), extraDecryptCerts.Count.ToString()},
                        { StringTable.StringTable.GetString2(1701834), ((int)bidderType).ToString() },
                        { StringTable.StringTable.GetString2(1701842), ver.ToString(2) },
                    },false);

                    // certSN is written even when it is empty because the bidder certificate
                    // branch did not run.
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85168), certSN , null, true);
                    ComFunction.ShowLog(string.Format(StringTable.StringTable.GetString2(1701850)));
                    fileHelper.WriteFileStr(StringTable.StringTable.GetString2(85254));
                    
                    for(int i=0;i<outBean.orgs.Count;i++)
                    {
                        NorvoBex.TBFile.OrgSingleFileBean orgsinglefile = outBean.orgs[i];
                        // isMore is true for every file except the last, for example true, true,
                        // false for three files. It controls the separators in TotalEncryptSK, in
                        // the file body and in the running hash.
                        Boolean isMore = i<outBean.orgs.Count-1;

                        // A session key supplied in the parameters is reused for every source
                        // file. Otherwise a fresh random key is built per file.
                        if (tbFileParam.ContainsKey(StringTable.StringTable.GetString2(1701894)) && !string.IsNullOrEmpty(tbFileParam[StringTable.StringTable.GetString2(1701894)]))
                        {
                            ComFunction.ShowLog(StringTable.StringTable.GetString2(1701916));
                            orgsinglefile.Sk = tbFileParam[StringTable.StringTable.GetString2(1701894)];
                        }
                        else
                        {
                            // The loop appends one GUID string, with string-table characters
                            // removed, for every 32 characters requested. For SKRCount 128 it runs
                            // for k = 0, 1, 2 and 3, and the result is cut to 128 characters.
                            // Substring throws if the pieces come out shorter than that.
                            for (int k = 0; k * 32 < SKRCount; k++)
                            {
                                orgsinglefile.Sk += System.Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "");
                            }
                            orgsinglefile.Sk = orgsinglefile.Sk.Substring(0, SKRCount);
                        }

                        // SkHash is a hash of the plain session key. All SkHash values are later
                        // listed in the hash node, separated by SPLITSTR_FILE_MULTI.
                        orgsinglefile.SkHash = ComFunction.HashString(orgsinglefile.Sk, Encoding.UTF8, hashMode);
                        ComFunction.ShowLog(string.Format(StringTable.StringTable.GetString2(1701946),i, SKCryptType.ToString()));


                        // The SK crypt type decides how the session key is wrapped. Each
                        // GetEncryptSK call encrypts a string under the certificate at the given
                        // path, and an empty result aborts the whole creation.
                        switch (SKCryptType)
                        {
                            // NONE stores the session key itself, unwrapped, as the encrypted SK.
                            case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.NONE
                            :
                                orgsinglefile.EncryptSK = orgsinglefile.Sk;
                                break;

                            // TB wraps the key under the bidder's decryption certificate and then
                            // separately under each extra certificate. The results are joined with
                            // C_SpiltStr, for example A + C_SpiltStr + B with one extra
                            // certificate.
                            case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.TB
                            :
                                orgsinglefile.EncryptSK = BiddersCA.GetEncryptSK(orgsinglefile.Sk, decryptCertPath);
                                if (string.IsNullOrEmpty(orgsinglefile.EncryptSK))
                                {
                                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.EncryptFailed, StringTable.StringTable.GetString2(1701996));
                                }
                                ComFunction.ShowLog(StringTable.StringTable.GetString2(1702016) + decryptCertPath);

			                        foreach (KeyValuePair<string, NorvoBex.TBFile.CertObject> item in extraDecryptCerts)
                                {
				                        string encryptSK = BiddersCA.GetEncryptSK(orgsinglefile.Sk, item.Key);
				                        if(string.IsNullOrEmpty(encryptSK))
				                        {
					                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.EncryptFailed,StringTable.StringTable.GetString2(1701996));
				                        }
				                        ComFunction.ShowLog(StringTable.StringTable.GetString2(1702016) + item.Key);
				                        orgsinglefile.EncryptSK+= NorvoBex.ComFunction.C_SpiltStr+encryptSK;
                                }
                                break;

                            // ZB wraps the key only under the ZBR certificate, using the CA chosen
                            // from useZBRCA.
                            case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.ZB
                            :
                                orgsinglefile.EncryptSK = ZBRCA.GetEncryptSK(orgsinglefile.Sk, ZBRCertPath);
                                if (string.IsNullOrEmpty(orgsinglefile.EncryptSK))
                                {
                                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CertEncryptFailed,StringTable.StringTable.GetString2(1702054));
                                }
                                ComFunction.ShowLog(StringTable.StringTable.GetString2(1702074) + ZBRCertPath);
                                break;

                            // TB_ZB builds the full bidder wrap first, the main certificate plus
                            // every extra one joined by C_SpiltStr. That whole joined string is
                            // then wrapped once more under the ZBR certificate, so the ZBR layer
                            // is outermost.
                            case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.TB_ZB
                            :
                                string encrypSKTemp = BiddersCA.GetEncryptSK(orgsinglefile.Sk, decryptCertPath);
                                if (string.IsNullOrEmpty(encrypSKTemp))
                                {
                                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.EncryptFailed, StringTable.StringTable.GetString2(1701996));
                                }
                                ComFunction.ShowLog(StringTable.StringTable.GetString2(1702016) + decryptCertPath);

                                foreach (KeyValuePair<string, NorvoBex.TBFile.CertObject> item in extraDecryptCerts)
                                {
                                    string encryptSK = BiddersCA.GetEncryptSK(orgsinglefile.Sk, item.Key);
                                    if (string.IsNullOrEmpty(encryptSK))
                                    {
                                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.EncryptFailed, StringTable.StringTable.GetString2(1701996));
                                    }
                                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1702016) + item.Key);
                                    encrypSKTemp += NorvoBex.ComFunction.C_SpiltStr + encryptSK;
                                }

                                orgsinglefile.EncryptSK = ZBRCA.GetEncryptSK(encrypSKTemp, ZBRCertPath);
                                if (string.IsNullOrEmpty(orgsinglefile.EncryptSK))
                                {
                                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CertEncryptFailed, StringTable.StringTable.GetString2(1702054));
                                }
                                ComFunction.ShowLog(StringTable.StringTable.GetString2(1702094) + ZBRCertPath);
                                break;

                            // ZB_TB reverses the order. The key is wrapped under the ZBR
                            // certificate, and that result is wrapped under the bidder certificate
                            // and under each extra certificate, joined by C_SpiltStr.
                            case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.ZB_TB
                            :
                                string encrypSKTemp1 = ZBRCA.GetEncryptSK(orgsinglefile.Sk, ZBRCertPath);
                                if (string.IsNullOrEmpty(encrypSKTemp1))
                                {
                                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CertEncryptFailed,StringTable.StringTable.GetString2(1702054));
                                }
                                ComFunction.ShowLog(StringTable.StringTable.GetString2(1702094) + ZBRCertPath);
                                orgsinglefile.EncryptSK = BiddersCA.GetEncryptSK(encrypSKTemp1, decryptCertPath);
                                if (string.IsNullOrEmpty(orgsinglefile.EncryptSK))
                                {
                                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.EncryptFailed, StringTable.StringTable.GetString2(1701996));
                                }
                                ComFunction.ShowLog(StringTable.StringTable.GetString2(1702016) + decryptCertPath);

                                foreach (KeyValuePair<string, NorvoBex.TBFile.CertObject> item in extraDecryptCerts)
                                {
                                    string encryptSK = BiddersCA.GetEncryptSK(encrypSKTemp1, item.Key);
                                    if (string.IsNullOrEmpty(encryptSK))
                                    {
                                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.EncryptFailed, StringTable.StringTable.GetString2(1701996));
                                    }
                                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1702016) + item.Key);
                                    orgsinglefile.EncryptSK += NorvoBex.ComFunction.C_SpiltStr + encryptSK;
                                }
                                break;

                            // ZBAndZX_TB starts like ZB_TB. Then, for each listed certificate, the
                            // plain key is wrapped by ZBR2CA and that result gets its own bidder
                            // and extra-certificate wraps. Each listed group is appended after
                            // C_SpiltStr, so with one listed certificate and no extras the result
                            // has two parts.
                            case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.ZBAndZX_TB
                            :
                                string encrypSKTemp2 = ZBRCA.GetEncryptSK(orgsinglefile.Sk, ZBRCertPath);
                                if (string.IsNullOrEmpty(encrypSKTemp2))
                                {
                                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CertEncryptFailed, StringTable.StringTable.GetString2(1702054));
                                }
                                ComFunction.ShowLog(StringTable.StringTable.GetString2(1702094) + ZBRCertPath);
                                string encrypSKTemp3 = BiddersCA.GetEncryptSK(encrypSKTemp2, decryptCertPath);
                                if (string.IsNullOrEmpty(encrypSKTemp3))
                                {
                                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.EncryptFailed, StringTable.StringTable.GetString2(1701996));
                                }
                                ComFunction.ShowLog(StringTable.StringTable.GetString2(1702016) + decryptCertPath);

                                foreach (KeyValuePair<string, NorvoBex.TBFile.CertObject> item in extraDecryptCerts)
                                {
                                    string encryptSK = BiddersCA.GetEncryptSK(encrypSKTemp2, item.Key);
                                    if (string.IsNullOrEmpty(encryptSK))
                                    {
                                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.EncryptFailed, StringTable.StringTable.GetString2(1701996));
                                    }
                                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1702016) + item.Key);
                                    encrypSKTemp3 += NorvoBex.ComFunction.C_SpiltStr + encryptSK;
                                }

                                foreach (string path2 in TBRListPath)
                                {
                                    string encryptSK = ZBR2CA.GetEncryptSK(orgsinglefile.Sk, path2);
                                    if (string.IsNullOrEmpty(encryptSK))
                                    {
                                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.ListedCertEncryptFailed,StringTable.StringTable.GetString2(1702132));
                                    }
                                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1702152) + path2);
                                    string tempSKStr = BiddersCA.GetEncryptSK(encryptSK, decryptCertPath);
                                    if (string.IsNullOrEmpty(tempSKStr))
                                    {
                                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.EncryptFailed, StringTable.StringTable.GetString2(1701996));
                                    }
                                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1702016) + decryptCertPath);
                                    foreach (KeyValuePair<string, NorvoBex.TBFile.CertObject> item in extraDecryptCerts)
                                    {
                                        string encryptSKTemp = BiddersCA.GetEncryptSK(encryptSK, item.Key);
                                        if (string.IsNullOrEmpty(encryptSKTemp))
                                        {
                                            return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.EncryptFailed, StringTable.StringTable.GetString2(1701996));
                                        }
                                        ComFunction.ShowLog(StringTable.StringTable.GetString2(1702016) + item.Key);
                                        tempSKStr += NorvoBex.ComFunction.C_SpiltStr + encryptSKTemp;
                                    }
                                    encrypSKTemp3+= NorvoBex.ComFunction.C_SpiltStr + tempSKStr;
                                }

                                orgsinglefile.EncryptSK = encrypSKTemp3;
                                break;

                            // ZBAndZX wraps the key under the ZBR certificate and then wraps that
                            // result under each listed certificate. The parts are joined with
                            // C_SpiltStr, and the separator is added only once EncryptSK already
                            // holds something.
                            case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.ZBAndZX
                                :
                                string encrypSKTemp4 = ZBRCA.GetEncryptSK(orgsinglefile.Sk, ZBRCertPath);
                                if (string.IsNullOrEmpty(encrypSKTemp4))
                                {
                                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CertEncryptFailed, StringTable.StringTable.GetString2(1702054));
                                }
                                ComFunction.ShowLog(StringTable.StringTable.GetString2(1702094) + ZBRCertPath);

                                foreach (string path2 in TBRListPath)
                                {
                                    if (!string.IsNullOrEmpty(orgsinglefile.EncryptSK))
                                    {
                                        orgsinglefile.EncryptSK += NorvoBex.ComFunction.C_SpiltStr;
                                    }
                                    // The wrapped value is appended before the empty check, but an
                                    // empty value ends the run with an error, so the appended
                                    // value is never used in that case.
                                    string encryptSK = ZBR2CA.GetEncryptSK(encrypSKTemp4, path2);
                                    orgsinglefile.EncryptSK += encryptSK;
                                    if (string.IsNullOrEmpty(encryptSK))
                                    {
                                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.ListedCertEncryptFailed,StringTable.StringTable.GetString2(1702132));
                                    }
                                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1702152) + path2);
                                }

                                break;
                            // Any SK crypt type outside the handled cases stops creation with an
                            // explicit error instead of writing a file without a wrapped key.
                            default:
                                return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.UnknownSkCryptType, StringTable.StringTable.GetString2(1702190));
                        }
                        // TotalEncryptSK chains every file's wrapped key in order, with
                        // SPLITSTR_FILE_MULTI after each one except the last. For three files that
                        // gives K1 + sep + K2 + sep + K3.
                        if (isMore)
                        {
                            outBean.TotalEncryptSK = outBean.TotalEncryptSK + orgsinglefile.EncryptSK + NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
                        }
                        else
                        {
                            outBean.TotalEncryptSK += orgsinglefile.EncryptSK;
                        }
                        ComFunction.ShowLog(StringTable.StringTable.GetString2(1702214) + outBean.TotalEncryptSK
                           );
                        // The progress value stays at 20 for every file; only the file number in
                        // the message changes.
                        NorvoBex.CABase.UpdateProgressBar(string.Format(StringTable.StringTable.GetString2(1702230), i + 1), 20);
                        //hash投标文件
                        orgsinglefile.OrgFileHash = ComFunction.HashFile(orgsinglefile.FilePath, hashMode);

                        //hash logo文件
                        if (!string.IsNullOrEmpty(orgsinglefile.LogoFilePath))
                        {
                            // The logo hash is computed only when a logo path exists for this
                            // file. The source file hash is computed again just before encrypting,
                            // and the post-write decryption check compares against that value.
                            orgsinglefile.LogoFileHash = ComFunction.HashFile(orgsinglefile.LogoFilePath, hashMode);
                        }
                        // The file algorithm chooses the content cipher and the running hash. AES,
                        // NONE and the default case use SHA1, while SM4 uses SM3. Every branch
                        // passes its transform to WriteOrgFile, which writes this file into the
                        // shared stream and feeds the running hash.
                        switch (algorithm)
                        {
                            case NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.AES
                            :
                                Rfc2898DeriveBytes rfcCsp = new Rfc2898DeriveBytes(orgsinglefile.Sk, new byte[8]);
                                // The key and IV come from PBKDF2 (Rfc2898DeriveBytes) over the
                                // session key with an 8-byte zero salt and the class defaults. Two
                                // GetBytes(16) calls return consecutive output, so the key is
                                // bytes 0 to 15 and the IV bytes 16 to 31. Decryption must repeat
                                // the same two calls in the same order.
                                RijndaelManaged riDecp = new RijndaelManaged();
                                riDecp.Key = rfcCsp.GetBytes(16);
                                riDecp.Mode = CipherMode.CBC;
                                riDecp.Padding = PaddingMode.PKCS7;
                                riDecp.IV = rfcCsp.GetBytes(16);

                                // The running hash is created only for the first file of a bean
                                // and is reused for the rest, so all files in one output feed a
                                // single digest.
                                if(fileSignature==null)
                                {
                                    fileSignature = SHA1.Create();
                                }
                                using (ICryptoTransform transform1 = riDecp.CreateEncryptor())
                                {
                                    ComFunction.WriteOrgFile(orgsinglefile, fileWriteStream, fileSignature, i, isMore, transform1);
                                }

                                break;
                            case NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.SM4
                            :
                                byte[] fground = new byte[8];
				                        // For SM4, PBKDF2 with the SM3 digest, 1000 iterations and
				                        // an 8-byte zero salt yields 32 bytes. The first 16 are
				                        // the SM4 key and the last 16 the CBC IV.
				                        byte[] keys=new KeyDerivation.Pbkdf2KeyDeriver().DeriveKey(Encoding.UTF8.GetBytes(orgsinglefile.Sk), fground, 1000, 32, new Org.BouncyCastle.Crypto.Digests.SM3Digest());
				                        byte[] key =new byte[16];
				                        byte[] iv = new byte[16];
				                        Array.Copy(keys, key, 16);
                                Array.Copy(keys, 16, iv, 0, 16);

                                Sm4Crypto.AesCipher sm4GM = new Sm4Crypto.AesCipher();
                                sm4GM.Key = key;
                                sm4GM.Mode = CipherMode.CBC;
                                sm4GM.Padding = PaddingMode.PKCS7;
                                sm4GM.IV = iv;

                                if (fileSignature == null)
                                {
                                    fileSignature = Sm3Factory.HashProvider.Create();
                                }
                                // The SM4 transform is disposed in finally because it is not
                                // wrapped in a using block, so it is released even when
                                // WriteOrgFile throws.
                                ICryptoTransform sm4transform = sm4GM.CreateEncryptor();
                                try
                                {
                                    ComFunction.WriteOrgFile(orgsinglefile, fileWriteStream, fileSignature, i, isMore, sm4transform);
                                }
                                finally
                                {
                                    if (sm4transform != null)
                                    {
                                        sm4transform.Dispose();
                                    }
                                }
                                break;
                            case NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.NONE
                            :
                                if (fileSignature == null)
                                {
                                    // NONE still writes through WriteOrgFile with a pass-through
                                    // transform, so the content is hashed with SHA1 and framed the
                                    // same way as encrypted files.
                                    fileSignature = SHA1.Create();
                                }
                                ICryptoTransform nullTransform = new PassThroughCrypto.PassThroughTransform();
                                try
                                {
                                    ComFunction.WriteOrgFile(orgsinglefile, fileWriteStream, fileSignature, i, isMore, nullTransform);
                                }
                                finally
                                {
                                    if (nullTransform != null)
                                    {
                                        nullTransform.Dispose();
                                    }
                                }
                                break;
                            default
                            :
                                PasswordDeriveBytes passwordBytes = new PasswordDeriveBytes(orgsinglefile.Sk, new byte[8]);
			                        // Any other algorithm derives a Triple DES key with
			                        // PasswordDeriveBytes.CryptDeriveKey, using string-table
			                        // algorithm names, the session key and a zero salt. It
			                        // encrypts in CBC mode with PKCS7 padding and an all-zero
			                        // 8-byte IV.
			                        byte[] decryptKey = passwordBytes.CryptDeriveKey(StringTable.StringTable.GetString2(89560), StringTable.StringTable.GetString2(69926), 0, new byte[8]);

                                TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider();
                                tripleDES.Key = decryptKey;
                                tripleDES.Mode = CipherMode.CBC;
                                tripleDES.Padding = PaddingMode.PKCS7;
                                //解密IV向量
                                tripleDES.IV = new byte[8];
                                if (fileSignature == null)
                                {
                                    fileSignature = SHA1.Create();
                                }
                                using (ICryptoTransform transform1 = tripleDES.CreateEncryptor())
                                {
                                    ComFunction.WriteOrgFile(orgsinglefile, fileWriteStream, fileSignature, i, isMore, transform1);
                                }
                                break;
                        }

                        // Between files the separator is fed into the running hash and also
                        // written to the output. The recorded digest therefore covers the
                        // separators as well as the file contents.
                        if(isMore)
                        {
                            //添加分片签名字符
                            byte[] b = Encoding.UTF8.GetBytes(ComFunction.SPLITSTR_FILE_MULTI);
                            // TransformBlock is given the same array as input and output; it only
                            // updates the running digest here.
                            fileSignature.TransformBlock(b, 0, b.Length, b, 0);
                            fileHelper.WriteFileStr(NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
                        }
                    }
                    fileHelper.WriteFileStr(StringTable.StringTable.GetString2(85412));
                    //最终签名的Hash
                    StringBuilder hashStr = new StringBuilder();
                    // HashAlgorithm.Hash is available only after the digest has been finalized.
                    // This relies on the last file's write having done that, since this method
                    // never calls TransformFinalBlock on it. Each byte is formatted with a
                    // string-table format and appended.
                    for (int i = 0; i < fileSignature.Hash.Length; i++)
                    {
                        hashStr.Append(fileSignature.Hash[i].ToString(StringTable.StringTable.GetString2(80332)));
                    }
                    fileSignatureHash = hashStr.ToString();
                    // The digest string is logged, written as its own node, and embedded in the
                    // closing key string.
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1702284) + fileSignatureHash);
                    NorvoBex.CABase.UpdateProgressBar(string.Format(StringTable.StringTable.GetString2(1702310)), 92);

                    ComFunction.ShowLog(StringTable.StringTable.GetString2(85492));
                    // Under the same condition that fetched signatures, the file signatures are
                    // joined with SPLITSTR_FILE_MULTI in file order. An empty first signature is
                    // an error unless the SK crypt type is NONE. Otherwise the signature node
                    // holds an empty string.
                    if (NorvoBex.AlvorioCAType.IsNeedTBRCert(SKCryptType) || cryptType.Equals(StringTable.StringTable.GetString2(11324)))
                    {
                        outBean.TBFileDigitalSignal = outBean.orgs[0].FileDigitalSignal;
                        if(string.IsNullOrEmpty( outBean.TBFileDigitalSignal)&&SKCryptType!= NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.NONE)
                        {
                            return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.SignFailed, StringTable.StringTable.GetString2(1702356));
                        }
                        for (int i=1;i < outBean.orgs.Count;i++)
                        {
                            outBean.TBFileDigitalSignal = outBean.TBFileDigitalSignal + NorvoBex.ComFunction.SPLITSTR_FILE_MULTI + outBean.orgs[i].FileDigitalSignal;
                        }

                    }
                    else
                    {
                        outBean.TBFileDigitalSignal = "";
                    }
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85630), outBean.TBFileDigitalSignal , null,false);
                    // Each of these value nodes is followed by a node with its hash under
                    // hashMode, so the value and its check are written as a pair.
                    string TbFileDigitalSignHash = NorvoBex.ComFunction.HashString(outBean.TBFileDigitalSignal, Encoding.UTF8, hashMode);
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85672), TbFileDigitalSignHash , null, false);

                    //做一级父节点
                    if (NorvoBex.AlvorioCAType.IsNeedZBRCert(SKCryptType))
                    {
                        // The ZBR certificate node is always written, empty when not required. A
                        // CA type attribute is added only when a ZBR certificate was required and
                        // ZBRCA was therefore initialized.
                        fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85724), zbrCertBase64 , new Dictionary<string, string>()
                    {
                            { StringTable.StringTable.GetString2(1702376), ZBRCA.CAType().ToString() }
                        }, true);
                    }
                    else
                    {
                        fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85724), zbrCertBase64 , null, true);
                    }

                    //TBR加密证书
                    if (NorvoBex.AlvorioCAType.IsNeedTBRCert(SKCryptType) || cryptType.Equals(StringTable.StringTable.GetString2(11324)))
                    {
                        // The bidder decryption certificate node follows the same pattern. It
                        // carries the bidder CA's type only when the bidder certificate branch
                        // ran.
                        fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85766), decryptCert , new Dictionary<string, string>()
                    {
                            { StringTable.StringTable.GetString2(1702376), BiddersCA.CAType().ToString() }
                        }, true);
                    }
                    else
                    {
                        fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85766), decryptCert, null, true);
                    }
                    //所有写出的TBR转大PEM形式
                    if (extraDecryptCerts.Count > 0)
                    {
                        // When extra certificates exist, an additional node holds the main
                        // decryption certificate followed by each extra certificate text, joined
                        // with C_SpiltStr in dictionary order.
                        string decryptcerts = decryptCert;
                        foreach (KeyValuePair<string, NorvoBex.TBFile.CertObject> item in extraDecryptCerts)
                        {
                            decryptcerts = decryptcerts + NorvoBex.ComFunction.C_SpiltStr + item.Value.decryptcert;
                        }
                        fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(1702392), decryptcerts, null, true);
                    }
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85808), signCert , null, true);
                    // TotalEncryptSK and its hash are written so every file's wrapped session key
                    // can be recovered from this single node.
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85836), outBean.TotalEncryptSK, null, false);
                    string Enrc_SK_Hash = NorvoBex.ComFunction.HashString(outBean.TotalEncryptSK, Encoding.UTF8, hashMode);
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85870), Enrc_SK_Hash , null, false);

                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85914), BidderCAUser , null, true);

                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85938), BidderCAUserGUID , null, true);
                    // The unit name check passes when either name contains the other. For example,
                    // a supplied "ABC" passes against a certificate unit "ABC Ltd". An empty
                    // certificate unit name also passes, because any string contains an empty
                    // string, and is then replaced by the supplied name.
                    string AuthCAOrg = BiddersCA.GetCertUnitName();
                    if (!BidderCorp.Equals("") && !AuthCAOrg.Contains(BidderCorp) && !BidderCorp.Contains(AuthCAOrg))
                    {
                        return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.UnitNameMismatch, string.Format(StringTable.StringTable.GetString2(1702412), BidderCorp, AuthCAOrg));
                    }
                    if (string.IsNullOrEmpty(AuthCAOrg) && !string.IsNullOrEmpty(BidderCorp))
                    {
                        AuthCAOrg = BidderCorp;
                    }
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(85966), AuthCAOrg, null, true);

                    // The file time is taken once, in a string-table format. It salts the machine
                    // key hash, the corp code hash and the file info hash, so all three depend on
                    // the same value.
                    string FileDateTime = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86028), FileDateTime, null,false);

                    string sourStr = "";
                    // The machine key comes from the parameters when present, even if empty, and
                    // otherwise from the bidder CA.
                    if(tbFileParam.ContainsKey(StringTable.StringTable.GetString2(86052)))
                    {
                        sourStr = tbFileParam[StringTable.StringTable.GetString2(86052)];

                    }
                    else
                    {
                        sourStr = BiddersCA.GetCurrentMachineKey();
                    }
                    // tmMachineKey hashes the file time plus the machine key. WriteXMLNode writes
                    // the machine key node inside the HashString argument, and its returned string
                    // plus tmMachineKey are hashed into an attribute. That places the machine key
                    // node before the tmMachineKey node in the output.
                    string tmMachineKey = NorvoBex.ComFunction.HashString(FileDateTime + sourStr, Encoding.UTF8, hashMode);
                    string Tmpmdmd5mahinekeyHash = NorvoBex.ComFunction.HashString(fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86052), sourStr, null, true) + tmMachineKey, Encoding.UTF8, hashMode);
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86076), tmMachineKey, new Dictionary<string, string>()
                    {
                            { StringTable.StringTable.GetString2(1702530), Tmpmdmd5mahinekeyHash }
                    }, false);

                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86108), BidderCorpCode, null, false);
                    string corpCodeHash = NorvoBex.ComFunction.HashString(FileDateTime + BidderCorpCode, Encoding.UTF8, hashMode);
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86126), corpCodeHash, null, false);
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(83508));
                    // The hash node lists every SkHash, then a string-table marker, then every
                    // source file hash, each list joined with SPLITSTR_FILE_MULTI. For two files:
                    // S1 + sep + S2 + marker + H1 + sep + H2.
                    StringBuilder orgsingleFileHashStr = new StringBuilder() ;
                    orgsingleFileHashStr.Append(outBean.orgs[0].SkHash);
                    for (int m = 1; m < outBean.orgs.Count; m++)
                    {
                        orgsingleFileHashStr.Append(NorvoBex.ComFunction.SPLITSTR_FILE_MULTI + outBean.orgs[m].SkHash);
                    }
                    orgsingleFileHashStr.Append(StringTable.StringTable.GetString2(86152) + outBean.orgs[0].OrgFileHash);
                    for (int m = 1; m < outBean.orgs.Count; m++)
                    {
                        orgsingleFileHashStr.Append(NorvoBex.ComFunction.SPLITSTR_FILE_MULTI + outBean.orgs[m].OrgFileHash);
                    }
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86162), orgsingleFileHashStr.ToString(), null, false);

                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86230), fileSignatureHash , null, false);

                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86244), MakeToolVersion, null,false);

                    // The closing key string combines the file signature digest, the joined
                    // signatures, the bidder user, its GUID and the unit name through a
                    // string-table format.
                    string ExpKetStr = string.Format(StringTable.StringTable.GetString2(1702540), fileSignatureHash, outBean.TBFileDigitalSignal, BidderCAUser, BidderCAUserGUID, AuthCAOrg);
                    String cherStr = "";
                    // For SM4 files the string is encrypted with the envelope transform, which
                    // must exist. A flushable transform is flushed first, and TransformFinalBlock
                    // output is stored as Base64. All other algorithms use the bidder CA's
                    // EncryptStr.
                    if (algorithm== NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.SM4)
                    {
                        if (transform == null)
                        {
                            throw new Exception(StringTable.StringTable.GetString2(1702612));
                        }
                        if (transform is FlushableCrypto.EncryptionTransform)
                        {
                            ((FlushableCrypto.EncryptionTransform)transform).Flush();
                        }
                        byte[] tmpb = System.Text.Encoding.UTF8.GetBytes(ExpKetStr);
                        cherStr = Convert.ToBase64String(transform.TransformFinalBlock(tmpb,0,tmpb.Length));
                        
                    }
                    else
                    {
                        cherStr = BiddersCA.EncryptStr(StringTable.StringTable.GetString2(86306), ExpKetStr);
                    }
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86338), cherStr , null, false);

                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86356), FileCreateTime, null, false);
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86376), FileExtInfo , null, false);


                    // The file info hash binds the file time, the caller's creation time and the
                    // extra info into one value written last among the nodes.
                    string fileInfoStr = FileDateTime + FileCreateTime + FileExtInfo;
                    string fileInfoHash = NorvoBex.ComFunction.HashString(fileInfoStr, Encoding.UTF8, hashMode);
                    fileHelper.WriteXMLNode(StringTable.StringTable.GetString2(86402), fileInfoHash , null, false);


                    // After the closing string the stream is flushed and closed here. The later
                    // close in finally is harmless, because closing an already closed FileStream
                    // does nothing.
                    fileHelper.WriteFileStr(StringTable.StringTable.GetString2(86436));
                    fileWriteStream.Flush();
                    fileWriteStream.Close();
                    ComFunction.ShowLog(StringTable.StringTable.GetString2(1702690));
                    NorvoBex.CABase.UpdateProgressBar(string.Format(StringTable.StringTable.GetString2(1702736)), 96);

                    // Every encrypted output is read back through the bidder CA's DecryptFile,
                    // which returns a hash of the decrypted part. A mismatch with the source hash
                    // recorded while writing fails the whole creation. NONE skips this check.
                    if (algorithm != NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.NONE)
                    {
                        string re = "";
                        // When there is only one bean holding several files, each part is
                        // decrypted by its index with its own session key. Otherwise each bean is
                        // checked once, with index -1 and its first file's key and hash.
                        if (outBeans.Count == 1&& outBean.orgs.Count>1)
                        {
                            for (int i = 0; i < outBean.orgs.Count; i++)
                            {
                                ComFunction.ShowLog(string.Format(StringTable.StringTable.GetString2(1702782),(i+1)));
                                re= BiddersCA.DecryptFile(outBean.OutFilePath, "", outBean.orgs[i].Sk, algorithm, i, outBean.orgs.Count, StringTable.StringTable.GetString2(144), NorvoBex.AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, 0);
                                if (!re.Equals(outBean.orgs[i].OrgFileHash))
                                {
                                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.DecryptHashMismatch, string.Format(StringTable.StringTable.GetString2(1702820),re, outBean.orgs[i].OrgFileHash));
                                }
                                else
                                {
                                    ComFunction.ShowLog(string.Format(StringTable.StringTable.GetString2(1702894),re, (i+1)));
                                }
                            }
                        }
                        else
                        {
                            ComFunction.ShowLog(string.Format(StringTable.StringTable.GetString2(1702782), outBean.Index));
                            re = BiddersCA.DecryptFile(outBean.OutFilePath, "", outBean.orgs[0].Sk, algorithm, -1, outBean.orgs.Count, StringTable.StringTable.GetString2(144), NorvoBex.AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, 0);
                            if (!re.Equals(outBean.orgs[0].OrgFileHash))
                            {
                                return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.DecryptHashMismatch, string.Format(StringTable.StringTable.GetString2(1702820), re, outBean.orgs[0].OrgFileHash));
                            }
                            else
                            {
                                ComFunction.ShowLog(string.Format(StringTable.StringTable.GetString2(1702894), re, outBean.Index));
                            }
                        }
                    }
                }
                // Success is reported only after every bean has been written and, where encrypted,
                // verified.
                NorvoBex.CABase.UpdateProgressBar(StringTable.StringTable.GetString2(1702944), 100);
                return NorvoBex.TBFile.RtnMsg.Good;
            }
            catch(Exception ex)
            {
                // Any exception, including missing parameter keys, failed parses, certificate
                // parse errors and I/O failures, is logged with its stack trace and turned into a
                // creation error result.
                ComFunction.ShowLog(NorvoBex.CABase.LogLevel.Error,StringTable.StringTable.GetString2(86994)+ ex.StackTrace + StringTable.StringTable.GetString2(77326) + ex.Message);
                return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.CreateFailed, StringTable.StringTable.GetString2(1702960) + ex.Message);
            }
            finally
            {
                // This closes the stream of the bean being written when an early return or
                // exception left it open. A stream already closed at the end of its bean is closed
                // again without effect.
                if (fileWriteStream != null)
                {
                    fileWriteStream.Close();
                }
            }
        
        }

    

    }
}
