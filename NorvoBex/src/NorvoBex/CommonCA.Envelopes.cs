/*
 * Builds XML envelope files of three kinds: ZBFile, DYFile and BDFile. Each method checks the two
 * paths and, in some overloads, checks that the signing and encryption certificates match. It then
 * writes the XML header and the root element, and streams the original file through Base64 into
 * both the envelope and a sibling ".tmp" file. After that it writes the key and metadata elements
 * and hashes the temp file into Ehash before deleting it. All methods share the class's
 * WriteFileStr, WriteXMLNode, EncryptStr and ShowLog helpers, and the XML is emitted as raw text
 * in a fixed call order. Each returns 1 on success, 0 for a missing path or any exception, and -1
 * (where a check exists) for a failed certificate check.
 */
using System;
using System.IO;

namespace NorvoBex
{
    internal abstract partial class CommonCA : CaContracts.TbFileBuilder
    {

        /// <summary>
        /// 生成南京市的招标人信封
        /// </summary>
        public int CreateZBFile_NJSL(string strOrgFilePath, string strZBFilePath, string ZBFileGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string ZBFileDigitalSignal, string ZBFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
            string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash
            )
        {
            // These three streams are declared outside the try so the finally can close whichever
            // were opened before an exception; each stays null until its File.Open succeeds.
            FileStream sfwZB = null;
            FileStream sfwFileContentTemp = null;
            FileStream sfrOrgFile = null;
            try
            {
                ShowLog("函数：CreateLastZBFile,DLL:NorvoBex");
                ShowLog("准备判断文件是否有效");
                //1验证输入的文件
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strZBFilePath))
                {
                    // A null or empty source or output path returns 0 before any file is touched;
                    // an exception also returns 0, so a caller cannot tell the two apart by the
                    // result.
                    return 0;
                }

                //2准备各种数据 创建标准信封文件
                ShowLog("准备判断文件是否有效" + strZBFilePath);
                // FileMode.Create truncates any existing file at this path, so a second run
                // replaces the earlier envelope instead of appending to it.
                sfwZB = File.Open(strZBFilePath, FileMode.Create, FileAccess.Write);
                //拷贝一份baskc64内容文件
                string ZBFileContentTempPath = strZBFilePath + ".tmp";
                // The temp path is the output path plus ".tmp", e.g. "out.xml" gives
                // "out.xml.tmp"; it receives exactly the Base64 bytes written inside
                // ZBFileContent, so they can be hashed on their own later.
                sfwFileContentTemp = File.Open(ZBFileContentTempPath, FileMode.Create, FileAccess.Write);

                //3writestr 
                ShowLog("准备写入头部");
                // Header and root are raw text, not produced by an XML writer, so the element
                // order of the envelope is set purely by the order of the calls below.
                WriteFileStr(sfwZB, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(sfwZB, "<ZBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");


                WriteXMLNode(sfwZB, "ZBGuid", ZBFileGuid);
                WriteXMLNode(sfwZB, "UserIdentifier", UserIdentifier);//KEY

                string strLogMsg = string.Format("准备写入原始招标标文件BASE64内容ZBFileContent");
                ShowLog(strLogMsg);
                // The opening tag has no trailing newline, so the element text starts with the
                // first encoded byte and matches the temp file byte for byte.
                WriteFileStr(sfwZB, "<ZBFileContent>");



                //base64编码原始文件
                byte[] ForEncodeBuffer = new byte[768 + 9];
                // Reads fill only the first 768 bytes of the input buffer. 768 is 256 groups of
                // three, so under standard Base64 each full chunk encodes to 1024 bytes with no
                // '=' padding and the chunks join into one continuous encoding. Only the last,
                // shorter chunk can be padded, and 1024 fits in this 1200-byte output buffer.
                byte[] EncodeBuffer = new byte[1200];
                int bytesRead;
                int TotalBytesRead = 0;
                int RetLen;
                // The length is taken before the file is opened. The loop stops once that many
                // bytes have been counted, or earlier if Read returns 0.
                long fileLen = new System.IO.FileInfo(strOrgFilePath).Length;
                // FileShare.Read lets other handles read the original while it is being encoded,
                // but not write to it.
                sfrOrgFile = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // Worked case: a 2000-byte file reads 768, 768 and then 464 bytes, and the total
                // of 2000 ends the loop. An empty file breaks on the first Read, which leaves
                // ZBFileContent empty.
                do
                {
                    bytesRead = sfrOrgFile.Read(ForEncodeBuffer, 0, 768);
                    if (bytesRead == 0)
                    {
                        //文件读完了
                        break;
                    }
                    TotalBytesRead += bytesRead;
                    //对原文件进行Base64编码保存
                    RetLen = ComFunction.Base64Enc(ForEncodeBuffer, EncodeBuffer, bytesRead);
                    sfwZB.Write(EncodeBuffer, 0, RetLen);
                    // Writing the same bytes to the temp file is what lets Ehash below cover
                    // exactly the ZBFileContent text.
                    sfwFileContentTemp.Write(EncodeBuffer, 0, RetLen);
                }
                while (TotalBytesRead < fileLen);
                sfrOrgFile.Close();
                // The temp stream must be closed before HashFile reads the temp file below, or the
                // hash could miss buffered bytes.
                sfwFileContentTemp.Close();

                WriteFileStr(sfwZB, "</ZBFileContent>\r\n");

                strLogMsg = string.Format("准备写入招标人签名证书公钥ZBRPublicKey");
                ShowLog(strLogMsg);
                // Removes the PEM BEGIN/END lines and all CR/LF, leaving the certificate's Base64
                // body on one line. A null key throws here, and the catch turns that into a return
                // of 0.
                WriteXMLNode(sfwZB, "ZBRPublicKey", ZBRPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                strLogMsg = string.Format("准备写入招标人加密证书公钥ZBREncryptPublicKey");
                ShowLog(strLogMsg);
                WriteXMLNode(sfwZB, "ZBREncryptPublicKey", ZBREncryptPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                strLogMsg = string.Format("准备写入原始招标文件签名ZBFileDigitalSignal");
                ShowLog(strLogMsg);
                WriteXMLNode(sfwZB, "ZBFileDigitalSignal", ZBFileDigitalSignal);

                // In this method the element is left out when the hash is null or empty; the other
                // methods in this file test only for null.
                if (!string.IsNullOrEmpty(ZBFileDigitalSignalHash))
                {
                    WriteXMLNode(sfwZB, "ZBFileDigitalSignalHash", ZBFileDigitalSignalHash);
                }

                // The int is written as decimal text, e.g. 1 becomes "1".
                WriteXMLNode(sfwZB, "IsHaveCAD", IsHaveCAD.ToString());

                WriteXMLNode(sfwZB, "BiaoDuanNo", BiaoDuanNo);
                WriteXMLNode(sfwZB, "BiaoDuanName", BiaoDuanName);
                WriteXMLNode(sfwZB, "UnitName", UnitName);
                // Local time with a literal "T" and seconds precision. The same string feeds
                // SoftVersionHash below, so that hash can be recomputed from the CreateData
                // element.
                string nowTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(sfwZB, "CreateData", nowTime);
                WriteXMLNode(sfwZB, "Version", Version);
                WriteXMLNode(sfwZB, "SoftName", SoftName);
                // SHA1 mode over the temp file, which equals a hash of the Base64 text inside
                // ZBFileContent, not of the original binary file.
                string Ehash = ComFunction.HashFile(ZBFileContentTempPath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                // From here on the envelope holds the only copy of the encoded content.
                File.Delete(ZBFileContentTempPath);
                // EncryptStr is called with a fixed key string over the signature value, so
                // CheckNo changes whenever ZBFileDigitalSignal does.
                string CheckNo = EncryptStr("CHECKNO_KEY_PLACEHOLDER", ZBFileDigitalSignal);
                WriteXMLNode(sfwZB, "CheckNo", CheckNo);
                WriteXMLNode(sfwZB, "Ehash", Ehash);

                WriteXMLNode(sfwZB, "SoftVersion", SoftVersion);
                // SoftVersionHash is computed here as HashString of the CreateData timestamp
                // followed by SoftVersion, e.g. the timestamp string immediately followed by
                // "3.0". A reader can rebuild it from those two elements of the same envelope.
                string PlatformHashMsg = nowTime + SoftVersion;
                PlatformHashMsg = ComFunction.HashString(PlatformHashMsg);
                WriteXMLNode(sfwZB, "SoftVersionHash", PlatformHashMsg);

              
                // The ZBFile root is closed without a trailing CRLF, unlike the DYFile and BDFile
                // envelopes below.
                WriteFileStr(sfwZB, "</ZBFile>");
                sfwZB.Flush();
                // Closed here on success; the finally calls Close again, which has no further
                // effect on a closed FileStream.
                sfwZB.Close();
                ShowLog("*****生成招标文件信封成功*****");
                // 1 is returned only after the root element is closed and the stream is flushed
                // and closed.
                return 1;
            }
            catch (System.Exception ex)
            {
                // The log records the full exception. The finally below closes any open streams.
                ShowLog("*****生成招标文件信封成功, 出现异常*****" + "\r\n" + ex.StackTrace + ex.ToString());
            }
            finally
            {
                // The finally runs on every exit, including the early return 0, where all three
                // streams are still null and the ?. skips them.
                sfrOrgFile?.Close();
                sfwFileContentTemp?.Close();
                sfwZB?.Close();
            }
            // Reached only through the catch, because every path through the try returns.
            return 0;
        }

        
        /// <summary>
        /// 创建招标文件信封，文件中包含标段编号等信息，原文件以Base64编码写入
        /// </summary>
        /// <param name="strOrgFilePath"></param>招标文件路径
        /// <param name="strZBFilePath"></param>生成的信封路径
        /// <param name="ZBFileGuid"></param>文件Guid
        /// <param name="UserIdentifier"></param>用户唯一码
        /// <param name="ZBRPublicKey"></param>招标人签名证书公钥
        /// <param name="ZBREncryptPublicKey"></param>招标人加密证书公钥
        /// <param name="ZBFileDigitalSignal"></param>ZBFileDigitalSignalHash（存在）或者签名原文
        /// <param name="ZBFileDigitalSignalHash"></param>smSign产生的签名值
        /// <param name="IsHaveCAD"></param>是否有电子标书
        /// <param name="BiaoDuanNo"></param>编号
        /// <param name="BiaoDuanName"></param>标段
        /// <param name="UnitName"></param>监理单位
        /// <param name="Version"></param>版本号
        public int CreateZBFileExMore(string strOrgFilePath, string strZBFilePath, string ZBFileGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string ZBFileDigitalSignal, string ZBFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
           string UnitName, string Version, string SoftName, string PMName, string SoftVersion, string SoftVersionHash
           )
        {
            // Same flow as CreateZBFile_NJSL, with a certificate check before any file is opened
            // and an extra PMName element. Here SoftVersionHash is written as passed in rather
            // than computed.
            FileStream sfwZB = null;
            FileStream sfwFileContentTemp = null;
            FileStream sfrOrgFile = null;
            try
            {
                ShowLog("函数：CreateLastZBFile,DLL:NorvoBex");
                ShowLog("准备判断文件是否有效");
                //1验证输入的文件
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strZBFilePath))
                {
                    return 0;
                }

                // The check runs only when IsNeedCheckCertEncrypt() is true and an encryption key
                // is given. An empty encryption key skips it entirely.
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(ZBREncryptPublicKey))
                {
                    // CheckCertIsSymmetric reports failure through a non-empty RtnContent; a null
                    // result or an empty RtnContent lets creation continue.
                    TBFile.RtnMsg rtnMsg = ComFunction.CheckCertIsSymmetric(this, ZBRPublicKey, ZBREncryptPublicKey, UserIdentifier);
                    if (rtnMsg != null && rtnMsg.RtnContent != "")
                    {
                        this.ShowLog(rtnMsg.RtnContent);
                        // -1 is returned before any output or temp file is created, and it is
                        // distinct from the 0 used for bad paths and exceptions.
                        return -1;
                    }
                }

                //2准备各种数据 创建标准信封文件
                ShowLog("准备判断文件是否有效" + strZBFilePath);
                // Truncates any existing envelope at this path, as in the other methods.
                sfwZB = File.Open(strZBFilePath, FileMode.Create, FileAccess.Write);
                //拷贝一份baskc64内容文件
                string ZBFileContentTempPath = strZBFilePath + ".tmp";
                sfwFileContentTemp = File.Open(ZBFileContentTempPath, FileMode.Create, FileAccess.Write);

                //3writestr 
                ShowLog("准备写入头部");
                WriteFileStr(sfwZB, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(sfwZB, "<ZBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");


                WriteXMLNode(sfwZB, "ZBGuid", ZBFileGuid);
                WriteXMLNode(sfwZB, "UserIdentifier", UserIdentifier);//KEY

                string strLogMsg = string.Format("准备写入原始招标标文件BASE64内容ZBFileContent");
                ShowLog(strLogMsg);

                // No newline after the tag, so the element text equals the temp file content that
                // Ehash covers.
                WriteFileStr(sfwZB, "<ZBFileContent>");

                //base64编码原始文件
                byte[] ForEncodeBuffer = new byte[768 + 9];
                // Chunks of 768 bytes, a multiple of three, keep the Base64 continuous across
                // writes; the 1200-byte buffer holds each 1024-byte encoded chunk.
                byte[] EncodeBuffer = new byte[1200];
                int bytesRead;
                int TotalBytesRead = 0;
                int RetLen;
                long fileLen = new System.IO.FileInfo(strOrgFilePath).Length;
                sfrOrgFile = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The loop ends when Read returns 0 or when the count reaches the length measured
                // before the file was opened.
                do
                {
                    bytesRead = sfrOrgFile.Read(ForEncodeBuffer, 0, 768);
                    if (bytesRead == 0)
                    {
                        //文件读完了
                        break;
                    }
                    TotalBytesRead += bytesRead;
                    //对原文件进行Base64编码保存
                    RetLen = ComFunction.Base64Enc(ForEncodeBuffer, EncodeBuffer, bytesRead);
                    //写入信封
                    sfwZB.Write(EncodeBuffer, 0, RetLen);
                    //二进制存储信封中数据部分
                    sfwFileContentTemp.Write(EncodeBuffer, 0, RetLen);
                }
                while (TotalBytesRead < fileLen);
                sfrOrgFile.Close();
                // The temp file is closed here so HashFile below sees its complete content.
                sfwFileContentTemp.Close();

                WriteFileStr(sfwZB, "</ZBFileContent>\r\n");

                strLogMsg = string.Format("准备写入招标人签名证书公钥ZBRPublicKey");
                ShowLog(strLogMsg);
                WriteXMLNode(sfwZB, "ZBRPublicKey", ZBRPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                strLogMsg = string.Format("准备写入招标人加密证书公钥ZBREncryptPublicKey");
                ShowLog(strLogMsg);
                // A null encryption key skips the check above, but Replace on it throws; the catch
                // then returns 0.
                WriteXMLNode(sfwZB, "ZBREncryptPublicKey", ZBREncryptPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                strLogMsg = string.Format("准备写入原始招标文件签名ZBFileDigitalSignal");
                ShowLog(strLogMsg);
                WriteXMLNode(sfwZB, "ZBFileDigitalSignal", ZBFileDigitalSignal);
                // Only null omits this element; an empty string is still passed to WriteXMLNode.
                if (ZBFileDigitalSignalHash != null)
                {
                    WriteXMLNode(sfwZB, "ZBFileDigitalSignalHash", ZBFileDigitalSignalHash);
                }
                WriteXMLNode(sfwZB, "IsHaveCAD", IsHaveCAD.ToString());

                WriteXMLNode(sfwZB, "BiaoDuanNo", BiaoDuanNo);
                WriteXMLNode(sfwZB, "BiaoDuanName", BiaoDuanName);
                // PMName is written only by this method, between BiaoDuanName and UnitName.
                WriteXMLNode(sfwZB, "PMName", PMName);
                WriteXMLNode(sfwZB, "UnitName", UnitName);

                string nowTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(sfwZB, "CreateData", nowTime);
                WriteXMLNode(sfwZB, "Version", Version);
                WriteXMLNode(sfwZB, "SoftName", SoftName);
                // Ehash is taken over the temp file of Base64 text, and the file is removed right
                // after hashing.
                string Ehash = ComFunction.HashFile(ZBFileContentTempPath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(ZBFileContentTempPath);
                // In this method Ehash comes before CheckNo; the other methods write CheckNo
                // first, so the element order differs between envelope variants.
                WriteXMLNode(sfwZB, "Ehash", Ehash);
                string CheckNo = EncryptStr("CHECKNO_KEY_PLACEHOLDER", ZBFileDigitalSignal);
                WriteXMLNode(sfwZB, "CheckNo", CheckNo);
                WriteXMLNode(sfwZB, "SoftVersion", SoftVersion);
                // The caller's SoftVersionHash goes in unchanged, so it is not tied to this
                // envelope's CreateData timestamp.
                WriteXMLNode(sfwZB, "SoftVersionHash", SoftVersionHash);


                // No trailing CRLF after the root, the same as CreateZBFile_NJSL.
                WriteFileStr(sfwZB, "</ZBFile>");
                sfwZB.Flush();
                sfwZB.Close();
                ShowLog("*****生成招标文件信封成功*****");
                // Success result, after the stream is flushed and closed.
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("*****生成招标文件信封成功, 出现异常*****" + "\r\n" + ex.StackTrace + ex.ToString());
            }
            finally
            {
                // Closing again after the success path has no further effect; after an exception
                // it releases whatever was still open.
                sfrOrgFile?.Close();
                sfwFileContentTemp?.Close();
                sfwZB?.Close();
            }
            // Only the catch reaches this line.
            return 0;
        }



        /// <summary>
        /// 创建答疑文件信封
        /// </summary>
        /// <param name="strOrgFilePath"></param>答疑文件路径
        /// <param name="strDYFilePath"></param>生成信封路径
        /// <param name="DYFileDigitalSignal"></param>smSgin出来的签名值
        public int CreateDYFileMore(string strOrgFilePath, string strDYFilePath, string DYGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string DYFileDigitalSignal, string DYFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
            string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash
            )
        {
            // Builds a DYFile envelope with the same steps as the ZB methods: path check,
            // certificate check, Base64 streaming with a temp copy, then key and metadata
            // elements. SoftVersionHash is computed from the timestamp.
            FileStream envelopeStream = null;
            FileStream contentTempStream = null;
            FileStream orgStream = null;
            try
            {
                ShowLog("准备判断文件是否有效");
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strDYFilePath))
                {
                    return 0;
                }
                // The check is skipped when IsNeedCheckCertEncrypt() is false or the encryption
                // key is null or empty.
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(ZBREncryptPublicKey))
                {
                    TBFile.RtnMsg checkResult = ComFunction.CheckCertIsSymmetric(this, ZBRPublicKey, ZBREncryptPublicKey, UserIdentifier);
                    if (checkResult != null && checkResult.RtnContent != "")
                    {
                        this.ShowLog(checkResult.RtnContent);
                        // A failed check returns -1 before any file is created.
                        return -1;
                    }
                }
                //2准备各种数据 创建标准信封文件
                ShowLog("准备打开要创建的答疑文件信封" + strDYFilePath);
                // The temp name is the envelope path plus ".tmp". It is built before either file
                // is opened, and both opens truncate existing files.
                string DYContentTempFile = strDYFilePath + ".tmp";
                envelopeStream = File.Open(strDYFilePath, FileMode.Create, FileAccess.Write);
                contentTempStream = File.Open(DYContentTempFile, FileMode.Create, FileAccess.Write);

                ShowLog("准备写入头部");
                WriteFileStr(envelopeStream, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                // The root is DYFile, and its child elements use DY-prefixed names for the content
                // and the signature.
                WriteFileStr(envelopeStream, "<DYFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                WriteXMLNode(envelopeStream, "DYGuid", DYGuid);
                WriteXMLNode(envelopeStream, "UserIdentifier", UserIdentifier);

                string logText = string.Format("准备写入原始答疑文件BASE64内容DYFileContent");
                ShowLog(logText);
                WriteFileStr(envelopeStream, "<DYFileContent>");

                //base64编码原始文件
                byte[] readBuffer = new byte[777];
                // The 777-byte read buffer matches the 768 + 9 used elsewhere; only its first 768
                // bytes are ever filled, keeping each chunk a multiple of three.
                byte[] base64Buffer = new byte[1200];
                int readCount;
                int readTotal = 0;
                long orgLength = new System.IO.FileInfo(strOrgFilePath).Length;
                orgStream = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // A do-while loop, so an empty original still makes one Read, which returns 0 and
                // leaves DYFileContent empty.
                do
                {
                    readCount = orgStream.Read(readBuffer, 0, 768);
                    if (readCount == 0)
                    {
                        break;
                    }
                    readTotal += readCount;
                    // encodedLength bytes of base64Buffer are valid, and that same count is
                    // written to both the envelope and the temp file.
                    int encodedLength = ComFunction.Base64Enc(readBuffer, base64Buffer, readCount);
                    envelopeStream.Write(base64Buffer, 0, encodedLength);
                    contentTempStream.Write(base64Buffer, 0, encodedLength);
                }
                while (readTotal < orgLength);
                orgStream.Close();
                // The temp file must be closed before it is hashed below.
                contentTempStream.Close();

                WriteFileStr(envelopeStream, "</DYFileContent>\r\n");

                logText = string.Format("准备写入招标人签名证书公钥ZBRPublicKey");
                ShowLog(logText);
                // The signer's keys keep the ZBR element names even in a DYFile envelope.
                WriteXMLNode(envelopeStream, "ZBRPublicKey", ZBRPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                logText = string.Format("准备写入招标人加密证书公钥ZBREncryptPublicKey");
                ShowLog(logText);
                WriteXMLNode(envelopeStream, "ZBREncryptPublicKey", ZBREncryptPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                logText = string.Format("准备写入原始招标文件签名ZBFileDigitalSignal");
                ShowLog(logText);
                WriteXMLNode(envelopeStream, "DYFileDigitalSignal", DYFileDigitalSignal);
                // Only a null hash omits this element.
                if (DYFileDigitalSignalHash != null)
                {
                    WriteXMLNode(envelopeStream, "DYFileDigitalSignalHash", DYFileDigitalSignalHash);
                }
                WriteXMLNode(envelopeStream, "IsHaveCAD", IsHaveCAD.ToString());
                WriteXMLNode(envelopeStream, "BiaoDuanNo", BiaoDuanNo);
                WriteXMLNode(envelopeStream, "BiaoDuanName", BiaoDuanName);
                WriteXMLNode(envelopeStream, "UnitName", UnitName);

                // createTime is written as CreateData and reused in versionHash, so both come from
                // one clock reading.
                string createTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(envelopeStream, "CreateData", createTime);
                WriteXMLNode(envelopeStream, "Version", Version);
                WriteXMLNode(envelopeStream, "SoftName", SoftName);
                // Hashes the Base64 text from the temp file in SHA1 mode, and the temp file is
                // deleted on the next line.
                string contentHash = ComFunction.HashFile(DYContentTempFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(DYContentTempFile);
                // CheckNo is derived from the signature value with the same fixed key string used
                // by the other methods.
                string checkCode = EncryptStr("CHECKNO_KEY_PLACEHOLDER", DYFileDigitalSignal);
                WriteXMLNode(envelopeStream, "CheckNo", checkCode);
                WriteXMLNode(envelopeStream, "Ehash", contentHash);

                WriteXMLNode(envelopeStream, "SoftVersion", SoftVersion);
                // HashString of createTime followed by SoftVersion, recomputable from the
                // CreateData and SoftVersion elements.
                string versionHash = ComFunction.HashString(createTime + SoftVersion);
                WriteXMLNode(envelopeStream, "SoftVersionHash", versionHash);

                // The DYFile root is closed with a trailing CRLF.
                WriteFileStr(envelopeStream, "</DYFile>\r\n");
                envelopeStream.Flush();
                envelopeStream.Close();
                ShowLog("*****生成答疑文件信封成功*****");
                return 1;
            }
            catch (System.Exception ex)
            {
                // The full exception text goes to the log, and the method falls through to return
                // 0.
                ShowLog("*****生成答疑文件信封失败, 出现异常*****" + "\r\n" + ex.StackTrace + ex.ToString());
            }
            finally
            {
                // Each stream is closed if it was opened; the ones already closed on success are
                // unaffected.
                orgStream?.Close();
                contentTempStream?.Close();
                envelopeStream?.Close();
            }
            return 0;
        }



        /// <summary>
        /// 创建答疑文件，同时加入平台编码
        /// </summary>
        /// <param name="strOrgFilePath"></param>答疑文件路径
        /// <param name="strDYFilePath"></param>生成信封路径
        /// <param name="DYFileDigitalSignal"></param>smSgin出来的签名值
        /// <param name="DYFileDigitalSignalHash"></param>subX509出来的x500signature字节
        public int CreateDYFileMore(string strOrgFilePath, string strDYFilePath, string DYGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string DYFileDigitalSignal, string DYFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
            string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash, string CAType, string PlatFormCode
            )
        {
            // This overload adds a CAType attribute on ZBRPublicKey, plus PlatFormCode and
            // PlatFormCodeHash elements; otherwise it follows the previous CreateDYFileMore step
            // for step. The two extra string parameters are what select it.
            FileStream sfwDY = null;
            FileStream sfwFileContentTemp = null;
            FileStream sfrOrgFile = null;
            try
            {

               
                ShowLog("准备判断文件是否有效");
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strDYFilePath) )
                {
                    return 0;
                }
                // The same certificate check as the shorter overload, and it also returns -1
                // before any file exists.
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(ZBREncryptPublicKey))
                {
                    TBFile.RtnMsg rtnMsg = ComFunction.CheckCertIsSymmetric(this, ZBRPublicKey, ZBREncryptPublicKey, UserIdentifier);
                    if (rtnMsg != null && rtnMsg.RtnContent != "")
                    {
                        this.ShowLog(rtnMsg.RtnContent);
                        return -1;
                    }
                }
                //2准备各种数据 创建标准信封文件
                ShowLog("准备打开要创建的答疑文件信封" + strDYFilePath);
                // Opening truncates any existing envelope at this path.
                sfwDY = File.Open(strDYFilePath, FileMode.Create, FileAccess.Write);
                //拷贝一份baskc64内容文件
                string DYFileContentTempPath = strDYFilePath + ".tmp";
                // The ".tmp" sibling collects the encoded content for Ehash.
                sfwFileContentTemp = File.Open(DYFileContentTempPath, FileMode.Create, FileAccess.Write);

                //3writestr 
                ShowLog("准备写入头部");
                WriteFileStr(sfwDY, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(sfwDY, "<DYFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");


                WriteXMLNode(sfwDY, "DYGuid", DYGuid);
                WriteXMLNode(sfwDY, "UserIdentifier", UserIdentifier);//KEY

                string strLogMsg = string.Format("准备写入原始答疑文件BASE64内容DYFileContent");
                ShowLog(strLogMsg);

                WriteFileStr(sfwDY, "<DYFileContent>");

                //base64编码原始文件
                byte[] ForEncodeBuffer = new byte[768 + 9];
                // The encoded chunks go into a 1200-byte buffer; a 768-byte input chunk needs 1024
                // bytes.
                byte[] EncodeBuffer = new byte[1200];
                int bytesRead;
                int TotalBytesRead = 0;
                int RetLen;
                long fileLen = new System.IO.FileInfo(strOrgFilePath).Length;
                sfrOrgFile = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The loop stops on a zero-byte read or once the pre-measured length has been
                // counted.
                do
                {
                    bytesRead = sfrOrgFile.Read(ForEncodeBuffer, 0, 768);
                    if (bytesRead == 0)
                    {
                        //文件读完了
                        break;
                    }
                    TotalBytesRead += bytesRead;
                    //对原文件进行Base64编码保存
                    RetLen = ComFunction.Base64Enc(ForEncodeBuffer, EncodeBuffer, bytesRead);
                    //写入信封
                    sfwDY.Write(EncodeBuffer, 0, RetLen);
                    //二进制存储信封中数据部分
                    sfwFileContentTemp.Write(EncodeBuffer, 0, RetLen);
                }
                while (TotalBytesRead < fileLen);
                sfrOrgFile.Close();
                // Closed before HashFile opens the same path below.
                sfwFileContentTemp.Close();

                WriteFileStr(sfwDY, "</DYFileContent>\r\n");


                strLogMsg = string.Format("准备写入招标人签名证书公钥ZBRPublicKey");
                ShowLog(strLogMsg);
                //ZBR公钥 CAType
                WriteFileStr(sfwDY, "<ZBRPublicKey CAType=\"" + CAType + "\">");
                // The element is built from three raw writes because it carries a CAType attribute
                // that WriteXMLNode is not given. CAType is inserted into the attribute text as
                // passed.
                WriteFileStr(sfwDY, ZBRPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                WriteFileStr(sfwDY, "</ZBRPublicKey>\r\n");

                strLogMsg = string.Format("准备写入招标人加密证书公钥ZBREncryptPublicKey");
                ShowLog(strLogMsg);
                // The encryption key still goes through WriteXMLNode, without a CAType attribute.
                WriteXMLNode(sfwDY, "ZBREncryptPublicKey", ZBREncryptPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                strLogMsg = string.Format("准备写入原始招标文件签名ZBFileDigitalSignal");
                ShowLog(strLogMsg);
                WriteXMLNode(sfwDY, "DYFileDigitalSignal", DYFileDigitalSignal);
                // Only a null hash skips this element.
                if (DYFileDigitalSignalHash != null)
                {
                    WriteXMLNode(sfwDY, "DYFileDigitalSignalHash", DYFileDigitalSignalHash);
                }
                WriteXMLNode(sfwDY, "IsHaveCAD", IsHaveCAD.ToString());

                WriteXMLNode(sfwDY, "BiaoDuanNo", BiaoDuanNo);
                WriteXMLNode(sfwDY, "BiaoDuanName", BiaoDuanName);
                WriteXMLNode(sfwDY, "UnitName", UnitName);

                // One timestamp is used for CreateData, SoftVersionHash and PlatFormCodeHash, so
                // all three match.
                string nowTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(sfwDY, "CreateData", nowTime);
                WriteXMLNode(sfwDY, "Version", Version);
                WriteXMLNode(sfwDY, "SoftName", SoftName);
                // Hashes the temp file of Base64 text, which is then deleted.
                string Ehash = ComFunction.HashFile(DYFileContentTempPath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(DYFileContentTempPath);
                // CheckNo is written before Ehash, as in the other DY methods.
                string CheckNo = EncryptStr("CHECKNO_KEY_PLACEHOLDER", DYFileDigitalSignal);
                WriteXMLNode(sfwDY, "CheckNo", CheckNo);
                WriteXMLNode(sfwDY, "Ehash", Ehash);

                WriteXMLNode(sfwDY, "SoftVersion", SoftVersion);
                // SoftVersionHash is the HashString of the timestamp followed by SoftVersion.
                string PlatformHashMsg = nowTime + SoftVersion;
                PlatformHashMsg = ComFunction.HashString(PlatformHashMsg);
                WriteXMLNode(sfwDY, "SoftVersionHash", PlatformHashMsg);

                // PlatformHashMsg is reused: it is overwritten with the timestamp plus
                // PlatFormCode and hashed again, so PlatFormCodeHash can be rebuilt from
                // CreateData and PlatFormCode.
                WriteXMLNode(sfwDY, "PlatFormCode", PlatFormCode);
                PlatformHashMsg = nowTime + PlatFormCode;
                PlatformHashMsg = ComFunction.HashString(PlatformHashMsg);
                WriteXMLNode(sfwDY, "PlatFormCodeHash", PlatformHashMsg);

                // Closes the DYFile root with CRLF, after the platform elements.
                WriteFileStr(sfwDY, "</DYFile>\r\n");
                sfwDY.Flush();
                sfwDY.Close();
                ShowLog("*****生成答疑文件信封成功*****");
                return 1;
            }
            catch (System.Exception ex)
            {
                // Logs the exception; the method then returns 0 after the finally.
                ShowLog("*****生成答疑文件信封失败, 出现异常*****" + "\r\n" + ex.StackTrace + ex.ToString());
            }
            finally
            {
                // The finally closes any stream still open, including after an early return, when
                // all are null.
                sfrOrgFile?.Close();
                sfwFileContentTemp?.Close();
                sfwDY?.Close();
            }
            return 0;
        }




        /// <summary>
        /// 创建答疑文件信封，文件中包含标段编号等信息，原文件以Base64编码写入
        /// </summary>
        /// <param name="strOrgFilePath"></param>答疑文件路径
        /// <param name="strDYFilePath"></param>生成的信封路径
        /// <param name="DYGuid"></param>文件Guid
        /// <param name="UserIdentifier"></param>用户唯一码
        /// <param name="ZBRPublicKey"></param>招标人签名证书公钥
        /// <param name="ZBREncryptPublicKey"></param>招标人加密证书公钥
        /// <param name="DYFileDigitalSignal"></param>DYFileDigitalSignalHash（存在）或者签名原文
        /// <param name="DYFileDigitalSignalHash"></param>smSign产生的签名值
        /// <param name="IsHaveCAD"></param>是否有电子答疑文件
        /// <param name="BiaoDuanNo"></param>编号
        /// <param name="BiaoDuanName"></param>标段
        /// <param name="Version"></param>版本号
        public int CreateDYFile_NJSL(string strOrgFilePath, string strDYFilePath, string DYGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string DYFileDigitalSignal, string DYFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
            string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash)
        {
            // A DYFile envelope with no certificate check, so the results are only 1 or 0.
            // Elements and order match the first CreateDYFileMore overload.
            FileStream sfwDY = null;
            FileStream sfwFileContentTemp = null;
            FileStream sfrOrgFile = null;
            try
            {
                ShowLog("准备判断文件是否有效");
                //1验证输入的文件
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strDYFilePath))
                {
                    // Empty or null paths return 0 before any file is opened.
                    return 0;
                }

                //2准备各种数据 创建标准信封文件
                ShowLog("准备打开要创建的答疑文件信封" + strDYFilePath);
                // Create mode overwrites any earlier envelope at this path.
                sfwDY = File.Open(strDYFilePath, FileMode.Create, FileAccess.Write);
                //拷贝一份baskc64内容文件
                string DYFileContentTempPath = strDYFilePath + ".tmp";
                // The temp file holds the same Base64 bytes as DYFileContent for hashing.
                sfwFileContentTemp = File.Open(DYFileContentTempPath, FileMode.Create, FileAccess.Write);

                //3writestr 
                ShowLog("准备写入头部");
                WriteFileStr(sfwDY, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(sfwDY, "<DYFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");


                WriteXMLNode(sfwDY, "DYGuid", DYGuid);
                WriteXMLNode(sfwDY, "UserIdentifier", UserIdentifier);//KEY

                string strLogMsg = string.Format("准备写入原始答疑文件BASE64内容DYFileContent");
                ShowLog(strLogMsg);

                WriteFileStr(sfwDY, "<DYFileContent>");




                //base64编码原始文件
                byte[] ForEncodeBuffer = new byte[768 + 9];
                // 768-byte reads into this 1200-byte output buffer give 1024 encoded bytes per
                // full chunk.
                byte[] EncodeBuffer = new byte[1200];
                int bytesRead;
                int TotalBytesRead = 0;
                int RetLen;
                long fileLen = new System.IO.FileInfo(strOrgFilePath).Length;
                sfrOrgFile = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);


                // An empty original reads 0 bytes once and breaks, leaving the content element
                // empty.
                do
                {
                    bytesRead = sfrOrgFile.Read(ForEncodeBuffer, 0, 768);
                    if (bytesRead == 0)
                    {
                        //文件读完了
                        break;
                    }
                    TotalBytesRead += bytesRead;
                    //对原文件进行Base64编码保存
                    RetLen = ComFunction.Base64Enc(ForEncodeBuffer, EncodeBuffer, bytesRead);
                    //写入信封
                    sfwDY.Write(EncodeBuffer, 0, RetLen);
                    //二进制存储信封中数据部分
                    sfwFileContentTemp.Write(EncodeBuffer, 0, RetLen);
                }
                while (TotalBytesRead < fileLen);
                sfrOrgFile.Close();
                // Must be closed before the hash below reads it.
                sfwFileContentTemp.Close();

                WriteFileStr(sfwDY, "</DYFileContent>\r\n");


                strLogMsg = string.Format("准备写入招标人签名证书公钥ZBRPublicKey");
                ShowLog(strLogMsg);
                // One-line Base64 certificate body with the PEM markers and line breaks removed.
                WriteXMLNode(sfwDY, "ZBRPublicKey", ZBRPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                strLogMsg = string.Format("准备写入招标人加密证书公钥ZBREncryptPublicKey");
                ShowLog(strLogMsg);
                WriteXMLNode(sfwDY, "ZBREncryptPublicKey", ZBREncryptPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                strLogMsg = string.Format("准备写入原始招标文件签名ZBFileDigitalSignal");
                ShowLog(strLogMsg);
                WriteXMLNode(sfwDY, "DYFileDigitalSignal", DYFileDigitalSignal);
                // An empty string still produces the element; only null omits it.
                if (DYFileDigitalSignalHash != null)
                {
                    WriteXMLNode(sfwDY, "DYFileDigitalSignalHash", DYFileDigitalSignalHash);
                }
                WriteXMLNode(sfwDY, "IsHaveCAD", IsHaveCAD.ToString());

                WriteXMLNode(sfwDY, "BiaoDuanNo", BiaoDuanNo);
                WriteXMLNode(sfwDY, "BiaoDuanName", BiaoDuanName);
                WriteXMLNode(sfwDY, "UnitName", UnitName);
                // nowTime is shared by CreateData and SoftVersionHash.
                string nowTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(sfwDY, "CreateData", nowTime);
                WriteXMLNode(sfwDY, "Version", Version);
                WriteXMLNode(sfwDY, "SoftName", SoftName);
                // SHA1 over the Base64 text, not over the original file's bytes.
                string Ehash = ComFunction.HashFile(DYFileContentTempPath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(DYFileContentTempPath);
                // Built from DYFileDigitalSignal with the shared fixed key string.
                string CheckNo = EncryptStr("CHECKNO_KEY_PLACEHOLDER", DYFileDigitalSignal);
                WriteXMLNode(sfwDY, "CheckNo", CheckNo);
                WriteXMLNode(sfwDY, "Ehash", Ehash);

                WriteXMLNode(sfwDY, "SoftVersion", SoftVersion);
                // SoftVersionHash is rebuilt from nowTime followed by SoftVersion.
                string PlatformHashMsg = nowTime + SoftVersion;
                PlatformHashMsg = ComFunction.HashString(PlatformHashMsg);
                WriteXMLNode(sfwDY, "SoftVersionHash", PlatformHashMsg);


                // Closes the root with CRLF.
                WriteFileStr(sfwDY, "</DYFile>\r\n");
                sfwDY.Flush();
                sfwDY.Close();
                ShowLog("*****生成答疑文件信封成功*****");
                return 1;
            }
            catch (System.Exception ex)
            {
                // Failures of any step, including a missing original file, end here and yield 0.
                ShowLog("*****生成答疑文件信封失败, 出现异常*****" + "\r\n" + ex.StackTrace + ex.ToString());
            }
            finally
            {
                // Each stream that is still open is closed here.
                sfrOrgFile?.Close();
                sfwFileContentTemp?.Close();
                sfwDY?.Close();
            }
            return 0;
        }


        /// <summary>
        /// 创建最高限价
        /// </summary>
        /// <param name="strOrgFilePath"></param>控制价文件路径
        /// <param name="strBDFilePath"></param>生成信封路径
        /// <param name="BDFileDigitalSignal"></param>签名值或签名hash
        /// <param name="BDFileDigitalSignalHash"></param>如果文件太大，文件进行hash传
        public int CreateBDFile(string strOrgFilePath, string strBDFilePath, string BDGuid, string UserIdentifier, string ZBRPublicKey, string BDFileDigitalSignal, string BDFileDigitalSignalHash, string BiaoDuanNo, string BiaoDuanName,
          string UnitName, string Version, string SoftName
          )
        {
            // Builds a BDFile envelope. It carries one public key and no encryption key, IsHaveCAD
            // or software-version elements, and it has no certificate check. It ends with CheckNo
            // and Ehash.
            FileStream sfwBD = null;
            FileStream sfwFileContentTemp = null;
            FileStream sfrOrgFile = null;
            try
            {
                // The log lines in this method append DateTime.Now.ToString() in the current
                // culture's format, separate from the fixed CreateData format below.
                ShowLog("准备判断文件是否有效" + DateTime.Now.ToString());
                //1验证输入的文件
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strBDFilePath))
                {
                    return 0;
                }

                //2准备各种数据 创建标准信封文件
                ShowLog("准备打开要创建的控制价文件信封" + strBDFilePath + DateTime.Now.ToString());
                // Create mode truncates an existing envelope at this path.
                sfwBD = File.Open(strBDFilePath, FileMode.Create, FileAccess.Write);
                //拷贝一份baskc64内容文件
                string BDFileContentTempPath = strBDFilePath + ".tmp";
                // The ".tmp" sibling mirrors the BDFileContent text for Ehash.
                sfwFileContentTemp = File.Open(BDFileContentTempPath, FileMode.Create, FileAccess.Write);

                //3writestr 
                ShowLog("准备写入头部");
                WriteFileStr(sfwBD, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(sfwBD, "<BDFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");

                WriteXMLNode(sfwBD, "BDGuid", BDGuid);
                WriteXMLNode(sfwBD, "UserIdentifier", UserIdentifier);

                string strLogMsg = string.Format("准备写入原始答疑文件BASE64内容BDFileContent" + DateTime.Now.ToString());
                ShowLog(strLogMsg);

                WriteFileStr(sfwBD, "<BDFileContent>");

                //base64编码原始文件
                byte[] ForEncodeBuffer = new byte[768 + 9];
                // Chunks of 768 bytes, a multiple of three, become 1024 bytes each in this
                // 1200-byte buffer.
                byte[] EncodeBuffer = new byte[1200];
                int bytesRead;
                int TotalBytesRead = 0;
                int RetLen;
                long fileLen = new System.IO.FileInfo(strOrgFilePath).Length;
                sfrOrgFile = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The loop ends on a zero-byte read or once the byte count reaches the length
                // taken before opening.
                do
                {
                    bytesRead = sfrOrgFile.Read(ForEncodeBuffer, 0, 768);
                    if (bytesRead == 0)
                    {
                        //文件读完了
                        break;
                    }
                    TotalBytesRead += bytesRead;
                    //对原文件进行Base64编码保存
                    RetLen = ComFunction.Base64Enc(ForEncodeBuffer, EncodeBuffer, bytesRead);
                    //写入信封
                    sfwBD.Write(EncodeBuffer, 0, RetLen);
                    //二进制存储信封中数据部分
                    sfwFileContentTemp.Write(EncodeBuffer, 0, RetLen);
                }
                while (TotalBytesRead < fileLen);
                sfrOrgFile.Close();
                // Closed before HashFile reads the temp file.
                sfwFileContentTemp.Close();

                WriteFileStr(sfwBD, "</BDFileContent>\r\n");


                strLogMsg = string.Format("准备写入招标人签名证书公钥ZBRPublicKey" + DateTime.Now.ToString());
                ShowLog(strLogMsg);
                // Only the signing key is written; a null key throws, and the catch returns 0.
                WriteXMLNode(sfwBD, "ZBRPublicKey", ZBRPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));

                strLogMsg = string.Format("准备写入原始答疑文件签名BDFileDigitalSignal" + DateTime.Now.ToString());
                ShowLog(strLogMsg);
                WriteXMLNode(sfwBD, "BDFileDigitalSignal", BDFileDigitalSignal);
                // The hash element and its log line appear only when the argument is not null.
                if (BDFileDigitalSignalHash != null)
                {
                    strLogMsg = string.Format("准备写入原始答疑文件签名BDFileDigitalSignalHash" + DateTime.Now.ToString());
                    ShowLog(strLogMsg);
                    WriteXMLNode(sfwBD, "BDFileDigitalSignalHash", BDFileDigitalSignalHash);
                }

                WriteXMLNode(sfwBD, "BiaoDuanNo", BiaoDuanNo);
                WriteXMLNode(sfwBD, "BiaoDuanName", BiaoDuanName);
                WriteXMLNode(sfwBD, "UnitName", UnitName);
                // The CreateData timestamp is used only for that element here.
                string nowTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(sfwBD, "CreateData", nowTime);
                WriteXMLNode(sfwBD, "Version", Version);
                WriteXMLNode(sfwBD, "SoftName", SoftName);
                // SHA1 over the temp file of Base64 text, which is deleted on the next line.
                string Ehash = ComFunction.HashFile(BDFileContentTempPath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(BDFileContentTempPath);
                // CheckNo comes from BDFileDigitalSignal with the same fixed key string as the
                // other envelopes.
                string CheckNo = EncryptStr("CHECKNO_KEY_PLACEHOLDER", BDFileDigitalSignal);
                WriteXMLNode(sfwBD, "CheckNo", CheckNo);
                WriteXMLNode(sfwBD, "Ehash", Ehash);
                // No version or platform elements follow, so the root closes right after Ehash.
                WriteFileStr(sfwBD, "</BDFile>\r\n");
                sfwBD.Flush();
                sfwBD.Close();
                ShowLog("*****生成控制价文件信封成功*****");
                return 1;
            }
            catch (System.Exception ex)
            {
                // The exception is logged and 0 is returned after the finally.
                ShowLog("*****生成控制价文件信封失败, 出现异常*****" + "\r\n" + ex.StackTrace + ex.ToString());
            }
            finally
            {
                // Each stream that is still open is closed here; for an early return all three are
                // null and skipped.
                sfrOrgFile?.Close();
                sfwFileContentTemp?.Close();
                sfwBD?.Close();
            }
            return 0;
        }
    }
}
