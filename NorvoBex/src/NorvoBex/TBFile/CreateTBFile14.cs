/*
 * Builds one or more XML bid files whose content nodes hold SM4-encrypted copies of the source
 * files. ComFunction.AssemblingFileInfo first fills a list of output files, each with its source
 * parts (orgs). The bidder's signing and encryption certificates are then checked. Each output
 * file is written in turn: header nodes, then per part a fresh random key, encrypted for the
 * bidder through cABase and checked by decrypting it again, then the encrypted content, and last
 * the key, hash, certificate, unit, time and machine nodes. Any exception, including a missing
 * dicParam key, becomes an error result, and the finally block closes the open output stream.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorvoBex.Bizlogic;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using System.Linq;
using EmptyCryptoTransform = PassThroughCrypto.PassThroughTransform;


namespace NorvoBex.TBFile
{
    /// <summary>
    /// Has no fields, so every Create call works only on its arguments and locals and keeps no
    /// state between calls.
    /// </summary>
    internal class CreateTBFile14 : ICreateTBFile
    {
        /// <summary>
        /// 生成投标文件
        /// </summary>
        /// <param name="cABase"></param>
        /// <param name="dicParam"></param>
        /// <returns></returns>
        public RtnMsg Create(CABase cABase, Dictionary<string, string> dicParam)
        {
            // A missing dicParam key below throws KeyNotFoundException, which the catch block
            // turns into ASSEMBLYER_UNKNOWN_EXCEPTION.
            ComFunction.LogParam(cABase, dicParam);
            RtnMsg rtn;
            string sTBREncryptPublicKey = "", sTBRPublicKey = "", sTBRCertSavePath="", sUserIdentifier = "";
            FileHelper fileHelper = new FileHelper();
            string EHash = "";
            FileStream fsTBDFile = null;

            try
            {
                ComFunction.ShowLog("开始生成逻辑....");
                CABase.UpdateProgressBar("准备生成，参数环境验证中....", 5);

                #region 参数初始化校验
                /*******************初始化***********************/
                string OrgFilePath = dicParam["OrgFilePath"];
                // A multi-file separator in the source path means a double envelope, which this
                // mode rejects before any file is touched.
                if (OrgFilePath.Contains(ComFunction.SPLITSTR_FILE_MULTI))
                {
                    return RtnMsg.Error(EpCAErrorCode.PARAMER_CRYPT_TYPE_7WITHOUTPIN, "当前模式不支持双信封，请检查配置！");
                }
                string TBFilePath = dicParam["TBFilePath"];
                string FileGLGuid = string.Empty;
                string SpecialForSinglelogin = "1"; //独登需要,1代表验证 ，0 代表不验证(如果开启了独登这个功能 需要先检查是否有独登密钥，如果没有独登密钥则 需要走非独登流程)
                // Parsed case-insensitively; a name not in the enum throws and ends in the catch
                // block.
                AlvorioCAType.EpCreateTBFileSKCryptType CryptType = (AlvorioCAType.EpCreateTBFileSKCryptType)
                Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileSKCryptType), dicParam["CryptType"], true);
                AlvorioCAType.EpCreateTBFileHashMode HashMode = AlvorioCAType.EpCreateTBFileHashMode.SHA256;
                string TBFileGuid = dicParam["TBFileGuid"];
                string FilecontractGuid = dicParam["FileGLGuid"];
                string BiaoDuanNo = dicParam["BiaoDuanNo"];
                string BiaoDuanName = dicParam["BiaoDuanName"];
                string fileType = dicParam["FileType"];
                int skLength = 32;
                AlvorioCAType.EpCreateTBFileBidderType BidderType = AlvorioCAType.EpCreateTBFileBidderType.SINGLE;
                if (BiaoDuanNo.Contains(ComFunction.C_SpiltStr))
                    BidderType = AlvorioCAType.EpCreateTBFileBidderType.MULTI;
                
                ICryptoTransform transform = null;
                AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm EnvelopeAlgorithm = AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.NONE;
                fileHelper.Transform = transform;
                fileHelper.IsEncrypt = ((int)EnvelopeAlgorithm).ToString();

                string UnitName = "";
                if (dicParam.ContainsKey("UnitName") && !string.IsNullOrEmpty(dicParam["UnitName"]))
                    UnitName = dicParam["UnitName"]; //公司名称控制
                #endregion

                /***********************************************/
                ComFunction.ShowLog("证书参数核验中...");
                List<OutFileBean> allFiles = new List<OutFileBean>(); //为了实现后续顺序写 而不是并发写 新增加的保存变量
                int outSingleFilesCount;

                // Fills allFiles with the output paths and their source parts; FileGLGuid is
                // passed as an empty string.
                rtn = ComFunction.AssemblingFileInfo(allFiles, OrgFilePath, FileGLGuid, TBFilePath, out outSingleFilesCount);
                if (!rtn.IsGood) return rtn;

                #region 参数检测

                ComFunction.ShowLog("投标人证书检查中...");
                // SpecialForSinglelogin is the constant "1", so this branch runs whatever
                // CryptType is.
                if (AlvorioCAType.IsNeedTBRCert(CryptType) || SpecialForSinglelogin.Equals("1"))
                {
                    //获取加密证书
                    sTBREncryptPublicKey = cABase.GetCertEncrypt();
                    //签名证书
                    sTBRPublicKey = cABase.GetCertConext();
                    ComFunction.ShowLog("投标人签名证书为:" + sTBRPublicKey);
                    //向工作目录写入投标人证书
                    string strWorkSpace = Application.StartupPath + "\\NorvoBex";
                    sTBRCertSavePath = strWorkSpace + "\\TBCert.txt";
                    if (!Directory.Exists(strWorkSpace))
                    {
                        Directory.CreateDirectory(strWorkSpace);
                    }
                    //签名证书
                    X509Certificate2 x509Cert = new X509Certificate2(Encoding.UTF8.GetBytes(sTBRPublicKey));
                    //加密证书只写入有效部分，兼容部分公司的测试
                    File.WriteAllText(sTBRCertSavePath, ComFunction.formatCertBase64(sTBREncryptPublicKey));
                    //加密证书
                    X509Certificate2 x509CertEncrypt = new X509Certificate2(Encoding.UTF8.GetBytes(sTBREncryptPublicKey));

                    rtn = ComFunction.IsQualificationEncryCert(cABase, x509CertEncrypt);
                    // Only a result with non-empty RtnContent stops creation; its message is
                    // prefixed before it is returned.
                    if (rtn != null && rtn.RtnContent != "")
                    {
                        rtn.RtnContent = "投标人证书检测异常：" + rtn.RtnContent;
                        return rtn;
                    }

                    sUserIdentifier = cABase.GetCertSN();
                    // Serials are compared without spaces and upper-cased, so "01 ab" from the
                    // certificate matches "01AB" from cABase.
                    if (cABase.IsNeedCheckGetCertSN() && !x509Cert.SerialNumber.Replace(" ", "").ToUpper().Equals(sUserIdentifier.Replace(" ", "").ToUpper()))
                        return RtnMsg.Error(EpCAErrorCode.CERTER_TBR_SC_SN_UNEQUAL, "读取投标人签名证书异常，证书序列号异常！");
                    // Exact string comparison of subjects keeps the signing and encryption
                    // certificates from different devices out of one file.
                    if (!x509CertEncrypt.Subject.Equals(x509Cert.Subject))
                        return RtnMsg.Error(EpCAErrorCode.CERTER_SAE_SUBJECT_UNEQUAL,
                            $"签名证书使用者 {x509Cert.Subject} 和加密证书使用者 {x509CertEncrypt.Subject} 不相同，请确认只插入一把锁后重试。");
                }
                else
                {
                    ComFunction.ShowLog("投标人证书无需检查...");
                }
                #endregion

                CABase.UpdateProgressBar("已完成检查，准备文件写入....", 10);

                for (int j = 0; j < allFiles.Count; j++)
                {
                    OutFileBean file = allFiles[j];
                    ComFunction.ShowLog("正在处理:" + file.OutFilePath);
                    //打开文件 准备写入流
                    fsTBDFile = File.Open(file.OutFilePath, FileMode.Create, FileAccess.Write);
                    fileHelper.Write = fsTBDFile;

                    HashAlgorithm hash = null;
                    fileHelper.WriteFileStr("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<DBDInfo xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                    fileHelper.WriteXMLNode("UseDTDGuid", TBFileGuid, null, true);//获取投标机构CODE唯一码
                    fileHelper.WriteXMLNode("UserIdentifier", sUserIdentifier, null, true);//获取投标机构CODE唯一码

                    ComFunction.ShowLog(string.Format("完成头部节点写入，准备加密节点写入...", file.orgs.Count));
                    FileInfo fi = new FileInfo(OrgFilePath);

                    // The size is read from OrgFilePath as a whole, not from each part. 250 MiB
                    // gives ceil(262144000 / 104857600) = 3 chunks; any size up to 100 MiB leaves
                    // count at 0, which selects the single-node branch below.
                    long fileSize = fi.Length; //注意volatile 每次写入一个文件100M 先直接按照当前文件大小计算
                    long chunkSize = 104857600;
                    int count = 0;
                    if (fileSize > chunkSize)
                    {
                        //计算需要读取的块数
                        count = (int)Math.Ceiling((double)fileSize / chunkSize);
                    }
                    fileHelper.WriteXMLNode("DBDFileContentSize", count.ToString(), null, true);
                    //根据投标文件个数，有几个生成几个SK密钥

                    for (int i = 0; i < file.orgs.Count; i++)
                    {
                        OrgSingleFileBean singlefile = file.orgs[i];


                        // True for every part except the last, which decides whether a separator
                        // follows its key and hash in the joined strings.
                        bool isEncryptPKey = i < file.orgs.Count - 1;

                        // skLength / 32 is 1, so one GUID without dashes is appended; Substring
                        // then keeps 32 hex characters.
                        for (int n = 0; n < skLength / 32; n++)
                        {
                            singlefile.Sk = singlefile.Sk + Guid.NewGuid().ToString().Replace("-", "");
                        }
                        singlefile.Sk = singlefile.Sk.Substring(0, skLength);
                        // SHA-256 hash of the plain key text, stored on the part.
                        singlefile.SkHash = ComFunction.HashString(singlefile.Sk, Encoding.UTF8, HashMode);

                        ComFunction.ShowLog("准备生成第 " + i + " 个SK，加密方式为：" + CryptType.ToString());
                        // The key is encrypted with the encryption certificate written to
                        // TBCert.txt; an empty result aborts the whole creation.
                        singlefile.EncryptSK = cABase.GetEncryptSK(singlefile.Sk, sTBRCertSavePath);
                        if (string.IsNullOrEmpty(singlefile.EncryptSK)) return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_ENCRYPT_EXCEPTION, "投标人加密失败.");
                        // After this log the encrypted key is decrypted through cABase and must
                        // equal the plain key, so a file is never written with a key the bidder
                        // can't recover.
                        ComFunction.ShowLog("投标人加密成功，投标人证书路径为：" + sTBRCertSavePath);

                        //模拟投标人解密
                        if (cABase.GetDecryptSK(singlefile.EncryptSK) != singlefile.Sk) return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_TBR_DECRYPT_EXCEPTION, "模拟投标人解密密钥异常，生成投标文件失败.");

                        //生成多SK的串：
                        if (isEncryptPKey)
                        {
                            // With two parts E0 and E1, TotalEncryptSK ends as E0 + separator +
                            // E1, with no trailing separator; TotalLastEncryptHash is joined the
                            // same way.
                            file.TotalEncryptSK = file.TotalEncryptSK + singlefile.EncryptSK + ComFunction.SPLITSTR_FILE_MULTI;
                            file.TotalLastEncryptHash = file.TotalLastEncryptHash + singlefile.LastButOneEncryHash + ComFunction.SPLITSTR_FILE_MULTI;
                        }
                        else
                        {
                            file.TotalEncryptSK += singlefile.EncryptSK;
                            file.TotalLastEncryptHash += singlefile.LastButOneEncryHash;
                        }
                        ComFunction.ShowLog("加密后SK：" + file.TotalEncryptSK + ";" + file.TotalLastEncryptHash);
                        CABase.UpdateProgressBar(String.Format("完成密钥计算，开始第 {0} 文件加密写入....", i + 1), 20);
                        #region 写入加密的文件内容
                        // Hashed from the plain source path before FilePath is switched to an
                        // encrypted copy below.
                        singlefile.OrgFileHash = ComFunction.HashFile(singlefile.FilePath, HashMode);

                        string workSpacePath = Path.Combine(Application.StartupPath, "WorkSpace");
                        string fileChunkPath = Path.Combine(workSpacePath, string.Format("{0}{1}", Guid.NewGuid().ToString(), ".xml"));
                        // 32 hex characters decode to 16 bytes, the 128-bit key SM4 needs.
                        byte[] skBytes = Hex.Decode(singlefile.Sk);
                        // ECB with PKCS7 padding; the cipher is created per part, so each part
                        // uses only its own key.
                        var cipher = CipherUtilities.GetCipher("SM4/ECB/PKCS7Padding");
                        cipher.Init(true, new KeyParameter(skBytes));

                        // Large input: each 100 MiB slice is encrypted to its own temp file and
                        // written as a numbered DBDFileContent node.
                        if (count >= 1)
                        {
                            long fileSize1 = new FileInfo(singlefile.FilePath).Length;
                            int count2 = 1;
                            using (FileStream fs = new FileStream(singlefile.FilePath, FileMode.Open, FileAccess.Read))
                            {
                                byte[] buffer = new byte[chunkSize];
                                int bytesRead;

                                while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    // Temp names carry only the chunk number and sit in the source
                                    // file's directory; FileMode.Create overwrites a file of the
                                    // same name.
                                    string tempPath = Path.Combine(Path.GetDirectoryName(singlefile.FilePath), $"temp_encrypted_{count2}.bin");
                                    using (FileStream encryptedStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                                    {
                                        byte[] readBuffer = new byte[bytesRead];
                                        Array.Copy(buffer, readBuffer, bytesRead);

                                        // GetOutputSize gives room for everything ProcessBytes may
                                        // emit for this slice.
                                        byte[] encryptedData = new byte[cipher.GetOutputSize(bytesRead)];
                                        int encryptedLength = cipher.ProcessBytes(readBuffer, 0, bytesRead, encryptedData, 0);
                                        encryptedStream.Write(encryptedData, 0, encryptedLength);

                                        // 加密完成
                                        int lastBlockSize = cipher.DoFinal(buffer, 0);
                                        // DoFinal has written the padding block into the start of
                                        // buffer and reset the cipher, so each slice is padded on
                                        // its own; a full 104857600-byte slice becomes 104857616
                                        // bytes.
                                        encryptedStream.Write(buffer, 0, lastBlockSize);
                                    }

                                    //写入内容加密节点
                                    fileHelper.WriteFileStr($"<DBDFileContent{count2}>");
                                    // WriteOrgFile reads from FilePath, so pointing it at the temp
                                    // file makes it copy ciphertext; the path is not restored in
                                    // this branch.
                                    singlefile.FilePath = tempPath;
                                    // A new SHA-1 object per chunk, so the hash later read for
                                    // DBDHash is the one passed with the last chunk.
                                    hash = SHA1.Create();
                                    // The data is already encrypted, so a pass-through transform
                                    // is handed to WriteOrgFile.
                                    using (ICryptoTransform transforms = new EmptyCryptoTransform())
                                    {
                                        ComFunction.WriteOrgFile(singlefile, fsTBDFile, hash, i, isEncryptPKey, transforms);
                                    }

                                    //写入内容加密节点
                                    fileHelper.WriteFileStr(string.Format("</DBDFileContent{0}>\r\n", count2));
                                    // Numbers the next node and temp file, starting at 1.
                                    count2++;
                                }
                            }
                        }
                        else
                        {
                            // Small input: the whole part is encrypted in 4 KB reads into one
                            // GUID-named file under the WorkSpace folder.
                            using (FileStream sourceStream = new FileStream(singlefile.FilePath, FileMode.Open, FileAccess.Read))
                            using (FileStream encryptedStream = new FileStream(fileChunkPath, FileMode.Create, FileAccess.Write))
                            {
                                byte[] buffer = new byte[4096]; // 读取缓冲区大小
                                int bytesRead;
                                while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    // 加密块数据
                                    byte[] readBuffer = new byte[bytesRead];
                                    Array.Copy(buffer, readBuffer, bytesRead);
                                    byte[] encryptedData = new byte[cipher.GetOutputSize(bytesRead)];
                                    int encryptedBytesLength = cipher.ProcessBytes(readBuffer, 0, bytesRead, encryptedData, 0);
                                    encryptedStream.Write(encryptedData, 0, encryptedBytesLength);
                                }

                                // 处理最后一块
                                int lastbolockresult = cipher.DoFinal(buffer, 0);
                                // The final padded block is at most 16 bytes, so it fits the
                                // 4096-byte buffer; a 20-byte file encrypts to 32 bytes.
                                encryptedStream.Write(buffer, 0, lastbolockresult);
                            }

                            //写入内容加密节点
                            fileHelper.WriteFileStr("<DBDFileContent>");
                            string tempFilePath = singlefile.FilePath;
                            // Swapped so WriteOrgFile copies the ciphertext, then restored so the
                            // part again points at its plain source.
                            singlefile.FilePath = fileChunkPath;
                            // Created only once here, so every part written through this branch
                            // shares one SHA-1 object.
                            if (hash == null) hash = SHA1.Create();
                            using (ICryptoTransform transform1 = new EmptyCryptoTransform())
                            {
                                ComFunction.WriteOrgFile(singlefile, fsTBDFile, hash, i, isEncryptPKey, transform1);
                            }
                            singlefile.FilePath = tempFilePath;
                            //写入内容加密节点
                            fileHelper.WriteFileStr("</DBDFileContent>\r\n");
                        }

                        #endregion
                    }

                    //模拟生成内容加密节点的hash
                    StringBuilder sbhash = new StringBuilder();
                    // With no parts, hash is still null and this throws; the catch returns it as
                    // an unknown error.
                    for (int k = 0; k < hash.Hash.Length; k++)
                    {
                        // Each byte becomes two upper-case hex digits, e.g. 0x0A gives "0A".
                        sbhash.Append(hash.Hash[k].ToString("X2"));
                    }
                    EHash = sbhash.ToString();
                    ComFunction.ShowLog("EHash 计算成功:" + EHash);
                    CABase.UpdateProgressBar(string.Format("文件写入成功，准备签名和其他节点中...."), 92);

                    #region 增加文件签名
                    fileHelper.WriteXMLNode("ZBREncryptPublicKey", "", null, true);
                    fileHelper.WriteXMLNode("TBREncryptPublicKey", sTBREncryptPublicKey, null, true);
                    fileHelper.WriteXMLNode("TBRPublicKey", sTBRPublicKey, null, true);
                    // The joined encrypted keys are stored as the signal value, followed by their
                    // SHA-256 hash.
                    fileHelper.WriteXMLNode("DBDFileDigitalSignal", file.TotalEncryptSK, null, true);

                    string szDigitalSignalHash = ComFunction.HashString(file.TotalEncryptSK, Encoding.UTF8, HashMode);

                    fileHelper.WriteXMLNode("DBDFileDigitalSignalHash", szDigitalSignalHash, null, false);
                    //***************增加标段信息
                    fileHelper.WriteXMLNode("BidSectionCode", BiaoDuanNo, null, true);
                    fileHelper.WriteXMLNode("BidSectionName", BiaoDuanName, null, true);

                    //****增加公司名称
                    string strUnitName = cABase.GetCertUnitName();
                    // Passes when either name contains the other: a given name "X" matches a
                    // certificate unit "X Branch", but not "Y".
                    if (!UnitName.Equals(""))  //公司名称控制
                    {
                        if (!strUnitName.Contains(UnitName) && !UnitName.Contains(strUnitName))
                        {
                            return RtnMsg.Error(EpCAErrorCode.CERTER_INPUTUNITNAME_NOTEQ_CERTUNITNAME, string.Format("系统检测到您在制作标书的时候同时使用了 {0} 和 {1} 的证书，请检查移动证书或锁使用是否正确并重新制作生成。", UnitName, strUnitName));
                        }
                    }

                    // A given name only replaces an empty certificate unit name, e.g. a
                    // certificate without one.
                    if (string.IsNullOrEmpty(strUnitName) && !string.IsNullOrEmpty(UnitName))
                    {
                        strUnitName = UnitName;
                    }
                    fileHelper.WriteXMLNode("DBDCreateUnit", strUnitName, null, true);
                    //增加时间
                    string szDBDCompleteTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    // Local time with no offset, in a sortable pattern such as
                    // 2020-01-02T03:04:05.
                    fileHelper.WriteXMLNode("DBDCompleteTime", szDBDCompleteTime, null, false);
                    //增加电脑运行唯一码
                    string szDBDCheckCode = "";
                    // A MachineKey parameter overrides the key read through cABase.
                    if (dicParam.ContainsKey("MachineKey"))
                    {
                        szDBDCheckCode = dicParam["MachineKey"];
                    }
                    else
                    {
                        szDBDCheckCode = cABase.GetCurrentMachineKey();
                    }

                    // Keeps the first three '@' fields, so "a@b@c@d" becomes "a@b@c"; fewer than
                    // three fields throw and end in the catch block.
                    szDBDCheckCode = szDBDCheckCode.Split('@')[0] + "@" + szDBDCheckCode.Split('@')[1] + "@" + szDBDCheckCode.Split('@')[2];

                    string szDBDCheckCodeHash = ComFunction.HashString(szDBDCheckCode, Encoding.UTF8, HashMode);

                    fileHelper.WriteXMLNode("DBDCheckCode", szDBDCheckCode, null, true);
                    fileHelper.WriteXMLNode("DBDCheckCodeHash", szDBDCheckCodeHash, null, false);

                    ComFunction.ShowLog(String.Format("准备生成不加密投标文件hash"));
                    //增加不加密投标文件原始hash值
                    StringBuilder sborgsHash = new StringBuilder();
                    // Only the first part's plain-file hash is written, even when the file has
                    // several parts.
                    sborgsHash.Append(file.orgs[0].OrgFileHash);

                    fileHelper.WriteXMLNode("OrgHash", sborgsHash.ToString(), null, false);
                    fileHelper.WriteXMLNode("DBDHash", EHash, null, false);
                    #endregion
                    // The stream is closed here for each finished file; the finally block covers
                    // one left open by an early return or exception.
                    fileHelper.WriteFileStr("</DBDInfo>");
                    fsTBDFile.Flush();
                    fsTBDFile.Close();
                    ComFunction.ShowLog(String.Format("完成完整节点写入，准备进行自验证检测..."));
                }
                // Reached only after every output file in allFiles is complete.
                CABase.UpdateProgressBar("完成....", 100);
                return RtnMsg.Good;
            }
            catch (Exception ee)
            {
                // Logs the stack trace and returns the message under the generic error code
                // instead of rethrowing.
                ComFunction.ShowLog(CABase.LogLevel.Error, "*****生成投标文件失败, 出现异常*****" + "\r\n" + ee.StackTrace + "\r\n" + ee.Message);
                return RtnMsg.Error(EpCAErrorCode.ASSEMBLYER_UNKNOWN_EXCEPTION, "出现未识别异常，" + ee.Message);
            }
            finally
            {
                // Only the most recently opened stream is referenced here; earlier ones were
                // already closed in the loop.
                if (fsTBDFile != null)
                {
                    fsTBDFile.Close();
                }
            }
        }
    }
}
