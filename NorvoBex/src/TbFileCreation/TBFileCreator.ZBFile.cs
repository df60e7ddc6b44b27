/*
 * Builds a ZB, DY or BD file as a hand-written XML-like text stream, and returns Good or an error
 * message. Settings come from the parameter dictionary: algorithm choices, certificate serial
 * numbers, project fields and paths. The method first derives an optional SM4 encryptor and a hash
 * algorithm. It then streams the source file in fixed chunks, hashing each chunk and writing it as
 * Base64 into the output between opening and closing tags. Metadata nodes follow, including an
 * encrypted GUID and two digests tied to the creation time. FileHelper and direct stream writes
 * share the same output stream, so the order of the calls is the order of the bytes in the file.
 * Any exception closes the stream and is returned as an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace TBFileCreation
{
    /** 
     * 创建ZB文件
     */

    class TBFileCreator : NorvoBex.TBFile.ICreateZBFile
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NorvoBex.TBFile.RtnMsg Create(NorvoBex.CABase cabase, Dictionary<string, string> dicParam)
        {
            NorvoBex.Bizlogic.FileHelper fileHelper = new NorvoBex.Bizlogic.FileHelper();
            FileStream fsSaveAs = null;

            // A missing dictionary key, an unparseable enum name or any IO failure throws inside
            // this block. The catch below then turns it into an error result.
            try
            {
                NorvoBex.ComFunction.LogParam(cabase, dicParam);

                //业务数据为map结构
                string msg;
                string msFile = dicParam[NorvoBex.ComFunction.smFilePath];
                string msChildPath = dicParam[NorvoBex.ComFunction.smChildFile];
                string msStationType = dicParam[NorvoBex.ComFunction.smStationType];
                string msSignCertB64 = dicParam[NorvoBex.ComFunction.smSignCertB64];
                string msSignCertSN = dicParam[NorvoBex.ComFunction.smSignCertSN];
                string msExchCertSN = dicParam[NorvoBex.ComFunction.smExchCertSN];
                string msGUID = dicParam[NorvoBex.ComFunction.smGUID];
                string msLotID = dicParam[NorvoBex.ComFunction.smLotID];
                int miAppend = Convert.ToInt32(dicParam[NorvoBex.ComFunction.smAppend]);
                string msTenderProjectCode = dicParam[NorvoBex.ComFunction.smTenderProjectCode];
                string msProjectName = dicParam[NorvoBex.ComFunction.smProjectName];
                string msProjectType = dicParam[NorvoBex.ComFunction.smProjectType];
                string smZBFileVersion = dicParam[NorvoBex.ComFunction.smZBFileVersion];
                string smCreateOrgName = dicParam[NorvoBex.ComFunction.smCreateOrgName];
                string msEKT = dicParam[NorvoBex.ComFunction.smCommDescribe];
                // The value is discarded, but the lookup still throws when the key is absent, so
                // callers must always supply it.
                _ = dicParam[NorvoBex.ComFunction.smStdSignMethod];
                string msEncryptedSK = dicParam[NorvoBex.ComFunction.smEncryptedSK];
                string msPlatform = dicParam[NorvoBex.ComFunction.smPlatform];
                // Enum names are matched case-insensitively. An unknown name throws and ends the
                // method through the catch.
                NorvoBex.AlvorioCAType.EpCreateZBFileType cfileType = (NorvoBex.AlvorioCAType.EpCreateZBFileType)Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateZBFileType), dicParam[NorvoBex.ComFunction.smFileFlag], true);
                //标识单投标人或多投标人
                NorvoBex.AlvorioCAType.EpCreateTBFileBidderType tbBidderType = NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.SINGLE;
                // A marker inside the tender project code switches to multi-bidder mode. That mode
                // changes the SM4 key source below and the bidding-type attribute written into
                // basicinfo.
                if (msTenderProjectCode.Contains(NorvoBex.ComFunction.smMultiIndex))
                {
                    tbBidderType = NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.MULTI;
                }

                ICryptoTransform cryobj = null;
                NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm crytype = NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.TripDes;
                // When the key is absent or names another algorithm, cryobj stays null and crytype
                // stays TripDes. The GUID is then encrypted later through cabase.EncryptStr
                // instead.
                if ((dicParam.ContainsKey(NorvoBex.ComFunction.smSecAlgID)) && ((NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm)Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm), dicParam[NorvoBex.ComFunction.smSecAlgID], true) == NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.SM4))
                {
                    Sm4Crypto.AesCipher cc = new Sm4Crypto.AesCipher();
                    crytype = NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.SM4;

                    // A single bidder derives the key from the tender project code, and multiple
                    // bidders derive it from the station type. The result is hashed once into a
                    // string and then hashed again to bytes.
                    string tmpMd5 = NorvoBex.ComFunction.HashString((tbBidderType == NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.SINGLE) ? msTenderProjectCode : msStationType, Encoding.UTF8, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SM3);
                    //进行sm3摘要，取前16位作为密码，后16位作为iv偏移向量。
                    byte[] md5Bytes = NorvoBex.ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(tmpMd5), NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SM3);
                    byte[] keys = new byte[16];
                    byte[] ivs = new byte[16];
                    // The second SM3 digest is 32 bytes long. Bytes 0 to 15 become the key and
                    // bytes 16 to 31 become the IV, so the same input always gives the same key
                    // and IV.
                    Array.Copy(md5Bytes, keys, 16);
                    Array.Copy(md5Bytes, 16, ivs, 0, 16);
                    cc.Key = keys;
                    cc.IV = ivs;
                    cc.Mode = System.Security.Cryptography.CipherMode.CBC;
                    cryobj = cc.CreateEncryptor();
                }
                // SHA1 is used unless a non-empty hash algorithm name is given. The choice drives
                // the source-file digest and the creation-time digest.
                NorvoBex.AlvorioCAType.EpCreateTBFileHashMode hashtype = NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1;
                //默认SHA1
                if ((dicParam.ContainsKey(NorvoBex.ComFunction.smHashAlgID)) && (!string.IsNullOrEmpty(dicParam[NorvoBex.ComFunction.smHashAlgID])))
                {
                    hashtype = (NorvoBex.AlvorioCAType.EpCreateTBFileHashMode)Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateTBFileHashMode), dicParam[NorvoBex.ComFunction.smHashAlgID], true);
                }

                //证书编号去掉前面的0
                msSignCertSN = NorvoBex.ComFunction.TrimLeadingZeros(msSignCertSN);
                // Leading zeros are trimmed before the certificate check and before the serial
                // numbers are written, so both use the trimmed form.
                msExchCertSN = NorvoBex.ComFunction.TrimLeadingZeros(msExchCertSN);

                NorvoBex.ComFunction.ShowLog("创建ZB文件开始");

                // The output file is not yet opened here, so this early return creates and leaves
                // nothing on disk.
                if (string.IsNullOrEmpty(msFile))
                {
                    return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.LookupString02, "获取的源文件名为空！");
                }

                if (cabase.IsNeedCheckCertEncrypt() && (!string.IsNullOrEmpty(msExchCertSN)))
                {
                    NorvoBex.TBFile.RtnMsg rtnMsgCheckResult = NorvoBex.ComFunction.CheckCertIsSymmetric(cabase, msSignCertSN, msExchCertSN, msSignCertB64);
                    // Only a non-null result with non-empty RtnContent aborts. A null result, or
                    // one with empty content, lets creation continue.
                    if ((rtnMsgCheckResult != null) && (rtnMsgCheckResult.RtnContent != ""))
                    {
                        return rtnMsgCheckResult;
                    }
                }

                //将Zip文件另存为招标投标文件
                fsSaveAs = File.Open(msChildPath, FileMode.Create, FileAccess.Write);
                // The output path is opened with FileMode.Create, which truncates an existing
                // file. FileHelper and the raw writes in the read loop share this one stream.
                fileHelper.Write = fsSaveAs;
                NorvoBex.ComFunction.ShowLog("另存为");

                //根节点开始
                fileHelper.WriteFileStr("<ywgx>");
                string smFileType = "";
                string smFileType2 = "";
                // Only these three values set the tag names. Any other value leaves them empty and
                // produces empty tags such as "<>".
                switch (cfileType)
                {
                    case NorvoBex.AlvorioCAType.EpCreateZBFileType.ZBFile:
                        smFileType = "ZBFile";
                        smFileType2 = "zbfile";
                        break;
                    case NorvoBex.AlvorioCAType.EpCreateZBFileType.DYFile:
                        smFileType = "DYFile";
                        smFileType2 = "dyfile";
                        break;
                    case NorvoBex.AlvorioCAType.EpCreateZBFileType.BDFile:
                        smFileType = "BDFile";
                        smFileType2 = "bdfile";
                        break;
                }

                fileHelper.WriteFileStr(string.Format("<{0}>", smFileType));

                //基础信息Xml
                //依次写入算法类型、摘要类型、多标段
                fileHelper.WriteXMLNode(string.Format("<basicinfo><{0}>", smFileType), msStationType, new Dictionary<string, string>() { { NorvoBex.ComFunction.smSecAlgIDAttr, ((int)crytype).ToString() }, { NorvoBex.ComFunction.smHashAlgIDAttr, ((int)hashtype).ToString() }, { NorvoBex.ComFunction.smBiddingType, ((int)tbBidderType).ToString() } }, false);

                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smSignCertB64, msSignCertB64, null, true);

                string smLogType = string.Format("<{0}LogInfo>", smFileType2);
                NorvoBex.ComFunction.ShowLog(smLogType);

                fileHelper.WriteFileStr(string.Format("<OriginFile>", smFileType));

                // 786432 is divisible by 3, so each full chunk encodes to Base64 with no '='
                // padding. The chunks written one after another therefore read as one continuous
                // Base64 stream, and only the last chunk can carry padding.
                const int intReadLength = 786432;
                byte[] bReadBuffer = new byte[intReadLength];

                int iReadSep = 0;
                long lFileReadPos = 0;
                string sTotalHash = "";
                // TransformBlock copies its input into this buffer. It is sized to the read length
                // so the copy always fits, and its contents are never used.
                byte[] bTotalHashBytes = new byte[intReadLength];
                HashAlgorithm ha = null;

                //计算文件hash
                if (hashtype == NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SM3)
                {
                    ha = Sm3Factory.HashProvider.Create();
                }
                else
                {
                    ha = SHA1.Create();
                }
                // An empty source file never enters the loop. The hash is then never finalized,
                // and sTotalHash stays empty when written as OriginFileHash.
                using (FileStream fsFileIn = File.Open(msFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    while ((iReadSep = fsFileIn.Read(bReadBuffer, 0, intReadLength)) > 0)
                    {
                        lFileReadPos += iReadSep;
                        // The chunk that reaches the end of the file is fed to
                        // TransformFinalBlock, and every earlier chunk goes to TransformBlock.
                        // When the length is an exact multiple of the buffer size, the next read
                        // returns 0 and the loop ends with the hash already complete.
                        if (fsFileIn.Position == fsFileIn.Length)
                        {
                            ha.TransformFinalBlock(bReadBuffer, 0, iReadSep);

                            StringBuilder hetStr = new StringBuilder();
                            //下述直接转换hash为16进制串返回
                            for (int jj = 0; jj < ha.Hash.Length; jj++)
                            {
                                // Each byte becomes two lowercase hex digits. A 20-byte SHA1
                                // digest therefore gives 40 characters, and a 32-byte SM3 digest
                                // gives 64.
                                hetStr.Append(ha.Hash[jj].ToString("x2"));
                            }
                            sTotalHash = hetStr.ToString();
                            NorvoBex.ComFunction.ShowLog("Hash=");
                        }
                        else
                        {
                            ha.TransformBlock(bReadBuffer, 0, iReadSep, bTotalHashBytes, 0);
                        }
                        string bb = Convert.ToBase64String(bReadBuffer, 0, iReadSep);

                        byte[] bStr = Encoding.ASCII.GetBytes(bb);

                        // The Base64 text is written straight to the stream, bypassing FileHelper,
                        // between the OriginFile opening tag and the tags that follow.
                        fsSaveAs.Write(bStr, 0, bStr.Length);
                    }
                }

                fileHelper.WriteFileStr(string.Format("</{0}LogInfo>", smFileType));

                //写入文件加密SK
                fileHelper.WriteFileStr("<" + NorvoBex.ComFunction.smSymEncrSk + ">" + msEncryptedSK + "</" + NorvoBex.ComFunction.smSymEncrSk + ">");
                fileHelper.WriteFileStr(msSignCertSN);

                fileHelper.WriteFileStr("</OriginFile>");

                //BDFile以外写入加密证书信息
                if (cfileType != NorvoBex.AlvorioCAType.EpCreateZBFileType.BDFile)
                {
                    NorvoBex.ComFunction.ShowLog("开始签名");

                    fileHelper.WriteXMLNode(NorvoBex.ComFunction.smExchCertSN, msExchCertSN, new Dictionary<string, string> { { NorvoBex.ComFunction.smEncryptedSK, cabase.CAType().ToString() } }, true);
                }

                string smSignature = string.Format("</{0}LogInfo></{1}>", new object[] { smFileType2, smFileType });
                NorvoBex.ComFunction.ShowLog(smSignature);

                fileHelper.WriteXMLNode(string.Format("<{0}Id>", smFileType), msGUID, null, true);

                // The lot id node is optional and is skipped when msLotID is empty.
                if (!string.IsNullOrEmpty(msLotID))
                {
                    fileHelper.WriteXMLNode(string.Format("<Lot{0}Id>", smFileType), msLotID, null, true);
                }

                if (cfileType != NorvoBex.AlvorioCAType.EpCreateZBFileType.BDFile)
                {
                    fileHelper.WriteXMLNode(NorvoBex.ComFunction.smAppend, miAppend.ToString(), null, true);
                }
                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smTenderProjectCode, msTenderProjectCode, null, true);
                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smProjectName, msProjectName, null, true);
                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smProjectType, msProjectType, null, true);

                // The creation time uses local time to the second. The same string is written as
                // CreateTime and feeds both digests below, so anyone recomputing those digests
                // needs exactly this text.
                string smCreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                //写入创建时间(CreateTime)
                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smCreateTime, smCreateTime, null, true);
                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smZBFileVersion, smZBFileVersion, null, true);
                //写入组织机构(OrgName)
                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smCreateOrgName, smCreateOrgName, null, true);

                string smEncryptStr = "";
                if (cryobj != null)
                {
                    // A millisecond timestamp is appended to the GUID, so repeated runs encrypt
                    // different plaintexts. The plain msGUID was already written above without
                    // this suffix.
                    msGUID = string.Format("{0}-{1}", msGUID, DateTime.Now.ToString("HH:mm:ss.fff"));//精确到毫秒，每次加密都不一样
                    if (cryobj is FlushableCrypto.EncryptionTransform)
                    {
                        ((FlushableCrypto.EncryptionTransform)cryobj).Reset();
                    }
                    byte[] vv = Encoding.UTF8.GetBytes(msGUID);
                    smEncryptStr = Convert.ToBase64String(cryobj.TransformFinalBlock(vv, 0, vv.Length));
                }
                else
                {
                    // Without SM4, the CA base encrypts the unsuffixed GUID under a fixed key
                    // name.
                    smEncryptStr = cabase.EncryptStr(NorvoBex.ComFunction.smCreateTimeKey, msGUID);
                }
                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smEncryCreateTime, smEncryptStr, null, true);

                //写入源文件摘要(OriginFileHash)
                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smOriginFileHash, sTotalHash, null, true);

                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smCommDescribe, msEKT, null, true);

                // This digest uses HashString's default overload, so it does not follow the chosen
                // hashtype. For example, time T and EKT E give Hash(T + E).
                msg = smCreateTime + msEKT;
                msg = NorvoBex.ComFunction.HashString(msg);
                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smStdSignMethod, msg, null, true);

                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smPlatform, msPlatform, null, true);

                // This digest does follow hashtype, using UTF-8 over the creation time followed by
                // the platform string.
                msg = smCreateTime + msPlatform;
                msg = NorvoBex.ComFunction.HashString(msg, System.Text.Encoding.UTF8, hashtype);
                fileHelper.WriteXMLNode(NorvoBex.ComFunction.smMDCreateTime, msg, null, true);

                smSignature = string.Format("</{0}></ywgx>", new object[] { smFileType });

                fileHelper.WriteFileStr(smSignature);

                // The stream is closed here only on success. Every earlier return happens before
                // the stream is opened.
                fsSaveAs.Flush();
                fsSaveAs.Close();

                NorvoBex.ComFunction.ShowLog("写入ZB文件成功");

                return NorvoBex.TBFile.RtnMsg.Good;
            }
            catch (Exception e)
            {
                // fsSaveAs is still null when the failure happens before the output file is
                // opened, so the check avoids closing a stream that does not exist.
                if (fsSaveAs != null)
                {
                    fsSaveAs.Close();
                }
                // The log gets both the stack trace and the full exception text. The caller gets
                // only e.Message under LookupString28.
                NorvoBex.ComFunction.ShowLog(NorvoBex.CABase.LogLevel.Error, "创建失败，错误信息：" + e.StackTrace + e.ToString());
                return NorvoBex.TBFile.RtnMsg.Error(ConfigStrings.StringResources.LookupString28, e.Message);
            }
        }
    }
}
