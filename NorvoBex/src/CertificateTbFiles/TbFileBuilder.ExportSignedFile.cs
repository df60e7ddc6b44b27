/*
 * Builds an offline envelope file at strEncfilePath by writing a FILEBODY element made of tagged
 * sections: signing data, the source file Base64-encoded in chunks, certificate and seal metadata,
 * then several check values. While the source is encoded, the same Base64 bytes also go to a
 * temporary side file named strEncfilePath + "_index". That file is closed, hashed with SHA1 for
 * FILEINDEXHASH, and deleted. The three methods follow the same write order.
 * ExportSignedFileWithDigest adds submit and sign content sections, and ExportSignedFileSingle
 * omits the certificate symmetry check.
 */
using System;
using System.IO;

namespace CertificateTbFiles
{
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// Returns 1 once the whole envelope is written, -1 when the certificate check rejects the
        /// input, and 0 for an empty path or any exception. The file at strEncfilePath is opened
        /// with FileMode.Create, so an existing file is truncated even if a later step fails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ExportSignedFile(
    string notechFilePath, string strEncfilePath, string strSignedData,
     string strSignDataOri, string signCert, string strCertHashForPDFSign, string enveloperCert,
     string enveloperCertOri, int key, string strClientSeal, string imageData, string txtOffsetX,
     string txtOffsetY, string txtWidth, string sealType, string guid
    )
        {
            // These four locals are declared outside the try so the finally block can hand
            // whatever was actually opened to ReleaseRecordFiles, including after an early return
            // or an exception.
            FileStream encFileIndexStream = null;
            FileStream encFileWrightForSeal = null;
            FileStream orgFile = null;
            string encFileIndex = null;
            try
            {
                ShowLog("***********进入加密附件*****************");
                ShowLog("1.参数个数：16");
                // Nothing has been opened yet, so this return leaves no files behind and the
                // finally block passes only nulls.
                if (string.IsNullOrEmpty(notechFilePath) || string.IsNullOrEmpty(strEncfilePath))
                {
                    return 0;
                }
                string strMsg;

                // The check runs only when IsNeedCheckCertEncrypt allows it and a hash is
                // supplied. It happens before any output file is created, so a -1 result leaves
                // the disk untouched.
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(strCertHashForPDFSign))
                {
                    NorvoBex.TBFile.RtnMsg rtnMsg = NorvoBex.ComFunction.CheckCertIsSymmetric(this, signCert, strCertHashForPDFSign, strSignDataOri);
                    // Any non-null result whose RtnContent differs from "" counts as a failure.
                    // That includes a null RtnContent, because null is not equal to the empty
                    // string.
                    if (rtnMsg != null && rtnMsg.RtnContent != "")
                    {
                        ShowLog(rtnMsg.RtnContent);
                        return -1;
                    }
                }

                ShowLog("2.文件路径:" + strEncfilePath);
                // The side file sits next to the output and receives only the encoded body. Its
                // hash therefore covers the file content and none of the metadata.
                encFileIndex = strEncfilePath + "_index";
                encFileIndexStream = System.IO.File.Open(strEncfilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                encFileWrightForSeal = System.IO.File.Open(encFileIndex, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                ShowLog("3.文件创建成功");
                // The section order below is the layout of the envelope: EncInfo header data,
                // EncData body, then the trailing metadata sections, with FILEBODY closing
                // everything.
                WriteUtf8(encFileIndexStream, "<FILEBODY>");
                WriteUtf8(encFileIndexStream, "<EncInfo>");
                //签名部分
                WriteXmlSection(encFileIndexStream, "cert", strSignedData);
                WriteXmlSection(encFileIndexStream, "signdata", strSignDataOri);

                strMsg = string.Format("----印章获取加密证书----", new object[0]);
                ShowLog(strMsg);

                WriteUtf8(encFileIndexStream, "<EncData>");

                // Each read asks for 777 - 9 = 768 bytes. That is a multiple of 3, so standard
                // Base64 encodes every full chunk as 1024 characters with no padding. Consecutive
                // chunks then join into one continuous encoding, and 1024 fits in the 1200-byte
                // encArray.
                int secArraySize = 777;
                byte[] secArray = new byte[secArraySize];

                byte[] encArray = new byte[1200];

                int readLen = 0;
                int totalLen = 0;
                //获取文件大小
                long fileLen = new FileInfo(notechFilePath).Length;

                // FileShare.Read allows other readers while blocking writers, so the length taken
                // just above stays valid during the loop.
                orgFile = System.IO.File.Open(notechFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

                // The loop ends when totalLen reaches the length measured beforehand or when Read
                // returns 0. For an empty source, fileLen is 0 and the first Read returns 0, so
                // EncData stays empty.
                do
                {
                    // Read may return fewer than 768 bytes. A short final chunk is the only one
                    // whose encoding can carry padding.
                    if ((readLen = orgFile.Read(secArray, 0, secArraySize - 9)) == 0)
                    //读取文件失败则退出 防止处于死循环
                    {
                        break;
                    }

                    totalLen = totalLen + readLen;

                    // readLen is reused for the count of encoded bytes that Base64Enc placed in
                    // encArray. Example: a final 10-byte read encodes to 16 characters, so 16
                    // bytes are written to both streams.
                    readLen = NorvoBex.ComFunction.Base64Enc(secArray, encArray, readLen);
                    encFileIndexStream.Write(encArray, 0, readLen);  //写原文编码	
                    encFileWrightForSeal.Write(encArray, 0, readLen);
                    //写下原文的编码

                } while (totalLen < fileLen);
                // The side file must be closed before HashFile reads it below. Otherwise buffered
                // bytes might be missing from the hash.
                orgFile.Close();
                encFileWrightForSeal.Close();

                WriteUtf8(encFileIndexStream, "</EncData>");

                strMsg = string.Format("----任务解密用随机因子加密结束----", new object[0]);
                ShowLog(strMsg);

                // Line breaks and backspace characters are stripped so the certificate sits on one
                // line inside its section. A null signCert or strCertHashForPDFSign throws here,
                // which lands in the catch and yields 0.
                WriteXmlSection(encFileIndexStream, "<EncCert>", signCert.Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("\b", ""));
                strMsg = string.Format("----对称密钥为:", new object[0]);
                ShowLog(strMsg);
                WriteXmlSection(encFileIndexStream, "<FILEHASH>", strCertHashForPDFSign.Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("\b", ""));

                strMsg = string.Format("----原文解密随机因子使用指定国密对称密钥加密结束----", new object[0]);
                ShowLog(strMsg);

                // enveloperCert is written here as it stands. The KEYINFO section later holds the
                // EncryptStr output for the same value.
                WriteXmlSection(encFileIndexStream, "<LLoadPerKeyXValue>", enveloperCert);
                // LLoadPerKeyYValue appears only for a non-empty enveloperCertOri, so a reader of
                // the envelope must treat it as optional.
                if (!string.IsNullOrEmpty(enveloperCertOri))
                {
                    WriteXmlSection(encFileIndexStream, "<LLoadPerKeyYValue>", enveloperCertOri);
                }

                // key is written as its decimal text into the page-number section.
                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOPAGENUMBER>", key.ToString());
                WriteXmlSection(encFileIndexStream, "<UNITNAME>", strClientSeal);
                //盖章印模
                WriteXmlSection(encFileIndexStream, "<CLIENTSEAL>", imageData);
                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOCORX>", txtOffsetX);
                // The timestamp is formatted once and reused, so SIGNTIME and the SEALCHECKCODE
                // input below hold the same string.
                string date = DateTime.Now.ToString("yyyy年MM月dd日 HH时mm分ss秒");
                WriteXmlSection(encFileIndexStream, "<SIGNTIME>", date);
                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOCORY>", txtOffsetY);
                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOWIDTH>", txtWidth);
                // The hash is taken from the closed side file, so it equals the SHA1 of exactly
                // the bytes written between EncData tags.
                string hashfile = NorvoBex.ComFunction.HashFile(encFileIndex, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                // The side file is deleted right after hashing. Only its hash survives, in
                // FILEINDEXHASH.
                System.IO.File.Delete(encFileIndex);
                // EncryptStr is given a constant key string and enveloperCert, and its result
                // becomes the KEYINFO section.
                string enveloperCertOriEnc = EncryptStr("ENCRYPTION_KEY_PLACEHOLDER", enveloperCert);
                WriteXmlSection(encFileIndexStream, "<KEYINFO>", enveloperCertOriEnc);
                WriteXmlSection(encFileIndexStream, "<FILEINDEXHASH>", hashfile);

                WriteXmlSection(encFileIndexStream, "<SEALTYPE>", sealType);

                // SEALCHECKCODE is HashString of SIGNTIME text followed by sealType. A reader can
                // recompute it from those two sections to spot an edited time or seal type.
                strMsg = date + sealType;
                strMsg = NorvoBex.ComFunction.HashString(strMsg);
                WriteXmlSection(encFileIndexStream, "<SEALCHECKCODE>", strMsg);
                WriteUtf8(encFileIndexStream, "</FILEBODY>");

                // Flush and Close run before the return, so the finally block receives a stream
                // that is already closed on success.
                encFileIndexStream.Flush();
                encFileIndexStream.Close();
                ShowLog("加密离线文件完成");
                return 1;
            }
            catch (Exception ee)
            {
                // The exception is only logged. Control falls through to the finally block and
                // then returns 0.
                ShowLog("!!!!!!!!!!!!!!!!!!" + ee.StackTrace + ee.ToString());
            }
            finally
            {
                // The side-file path is handed over only when the side file was opened. Otherwise
                // null is passed, so the call is never given a path this call did not create.
                ReleaseRecordFiles(encFileWrightForSeal != null ? encFileIndex : null, orgFile, encFileWrightForSeal, encFileIndexStream);
            }
            return 0;
        }

        /// <summary>
        /// Same envelope as ExportSignedFile with two additions: a SUBMITCONTENT section placed
        /// before EncCert, and SIGNCONTENT with its check code placed after SEALCHECKCODE. The
        /// parameter count logged below still reads 16, although this method takes 18.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ExportSignedFileWithDigest(
string notechFilePath, string strEncfilePath, string strSignedData,
string strSignDataOri, string signCert, string strCertHashForPDFSign, string enveloperCert,
string enveloperCertOri, int key, string strClientSeal, string imageData, string txtOffsetX,
string txtOffsetY, string txtWidth, string sealType, string guid, string submitcontent, string signcontent
)
        {
            FileStream encFileIndexStream = null;
            FileStream encFileWrightForSeal = null;
            FileStream orgFile = null;
            string encFileIndex = null;
            try
            {
                ShowLog("***********进入加密附件*****************");
                ShowLog("1.参数个数：16");
                if (string.IsNullOrEmpty(notechFilePath) || string.IsNullOrEmpty(strEncfilePath))
                {
                    return 0;
                }
                string strMsg;

                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(strCertHashForPDFSign))
                {
                    NorvoBex.TBFile.RtnMsg rtnMsg = NorvoBex.ComFunction.CheckCertIsSymmetric(this, signCert, strCertHashForPDFSign, strSignDataOri);
                    if (rtnMsg != null && rtnMsg.RtnContent != "")
                    {
                        ShowLog(rtnMsg.RtnContent);
                        return -1;
                    }
                }

                ShowLog("2.文件路径:" + strEncfilePath);
                encFileIndex = strEncfilePath + "_index";
                encFileIndexStream = System.IO.File.Open(strEncfilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                encFileWrightForSeal = System.IO.File.Open(encFileIndex, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                ShowLog("3.文件创建成功");
                WriteUtf8(encFileIndexStream, "<FILEBODY>");
                WriteUtf8(encFileIndexStream, "<EncInfo>");
                //签名部分
                WriteXmlSection(encFileIndexStream, "cert", strSignedData);
                WriteXmlSection(encFileIndexStream, "signdata", strSignDataOri);

                strMsg = string.Format("----印章获取加密证书----", new object[0]);
                ShowLog(strMsg);

                WriteUtf8(encFileIndexStream, "<EncData>");

                int secArraySize = 777;
                byte[] secArray = new byte[secArraySize];

                byte[] encArray = new byte[1200];

                int readLen = 0;
                int totalLen = 0;
                //获取文件大小
                long fileLen = new FileInfo(notechFilePath).Length;

                orgFile = System.IO.File.Open(notechFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

                do
                {
                    // The same 768-byte chunking as ExportSignedFile applies here, so the encoded
                    // body and its side-file hash are produced identically.
                    if ((readLen = orgFile.Read(secArray, 0, secArraySize - 9)) == 0)
                    //读取文件失败则退出 防止处于死循环
                    {
                        break;
                    }

                    totalLen = totalLen + readLen;

                    readLen = NorvoBex.ComFunction.Base64Enc(secArray, encArray, readLen);
                    encFileIndexStream.Write(encArray, 0, readLen);  //写原文编码	
                    encFileWrightForSeal.Write(encArray, 0, readLen);
                    //写下原文的编码

                } while (totalLen < fileLen);
                orgFile.Close();
                encFileWrightForSeal.Close();

                WriteUtf8(encFileIndexStream, "</EncData>");

                strMsg = string.Format("----任务解密用随机因子加密结束----", new object[0]);
                ShowLog(strMsg);
                // submitcontent is concatenated into the tag text as given and written directly.
                // EncCert is opened in the same write and filled by the next two calls rather than
                // by WriteXmlSection.
                WriteUtf8(encFileIndexStream, "<SUBMITCONTENT>" + submitcontent + "</SUBMITCONTENT><EncCert>");
                // signCert is stripped of line breaks and backspaces exactly as in the other
                // methods before it goes between the EncCert tags.
                WriteUtf8(encFileIndexStream, signCert.Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("\b", ""));
                WriteUtf8(encFileIndexStream, "</EncCert>");
                strMsg = string.Format("----对称密钥为:", new object[0]);
                ShowLog(strMsg);
                WriteXmlSection(encFileIndexStream, "<FILEHASH>", strCertHashForPDFSign.Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("\b", ""));

                strMsg = string.Format("----原文解密随机因子使用指定国密对称密钥加密结束----", new object[0]);
                ShowLog(strMsg);

                WriteXmlSection(encFileIndexStream, "<LLoadPerKeyXValue>", enveloperCert);
                if (!string.IsNullOrEmpty(enveloperCertOri))
                {
                    WriteXmlSection(encFileIndexStream, "<LLoadPerKeyYValue>", enveloperCertOri);
                }

                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOPAGENUMBER>", key.ToString());
                WriteXmlSection(encFileIndexStream, "<UNITNAME>", strClientSeal);
                //盖章印模
                WriteXmlSection(encFileIndexStream, "<CLIENTSEAL>", imageData);
                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOCORX>", txtOffsetX);
                string date = DateTime.Now.ToString("yyyy年MM月dd日 HH时mm分ss秒");
                WriteXmlSection(encFileIndexStream, "<SIGNTIME>", date);
                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOCORY>", txtOffsetY);
                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOWIDTH>", txtWidth);
                // As in ExportSignedFile, the side file was closed earlier in this method, so the
                // SHA1 here covers the complete encoded body.
                string hashfile = NorvoBex.ComFunction.HashFile(encFileIndex, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                System.IO.File.Delete(encFileIndex);
                string enveloperCertOriEnc = EncryptStr("ENCRYPTION_KEY_PLACEHOLDER", enveloperCert);
                WriteXmlSection(encFileIndexStream, "<KEYINFO>", enveloperCertOriEnc);
                WriteXmlSection(encFileIndexStream, "<FILEINDEXHASH>", hashfile);

                WriteXmlSection(encFileIndexStream, "<SEALTYPE>", sealType);

                strMsg = date + sealType;
                strMsg = NorvoBex.ComFunction.HashString(strMsg);
                WriteXmlSection(encFileIndexStream, "<SEALCHECKCODE>", strMsg);
                // signcontent follows SEALCHECKCODE and precedes the closing FILEBODY tag.
                WriteXmlSection(encFileIndexStream, "<SIGNCONTENT>", signcontent);
                // SIGNCONTENTCODE pairs the same timestamp with signcontent, following the pattern
                // of SEALCHECKCODE, so both codes depend on the SIGNTIME value written earlier.
                strMsg = date + signcontent;
                strMsg = NorvoBex.ComFunction.HashString(strMsg);
                WriteXmlSection(encFileIndexStream, "<SIGNCONTENTCODE>", strMsg);
                WriteUtf8(encFileIndexStream, "</FILEBODY>");

                encFileIndexStream.Flush();
                encFileIndexStream.Close();
                ShowLog("加密离线文件完成");
                return 1;
            }
            catch (Exception ee)
            {
                ShowLog("!!!!!!!!!!!!!!!!!!" + ee.StackTrace + ee.ToString());
            }
            finally
            {
                // Cleanup is identical to ExportSignedFile: the side-file path is passed only when
                // that file was opened.
                ReleaseRecordFiles(encFileWrightForSeal != null ? encFileIndex : null, orgFile, encFileWrightForSeal, encFileIndexStream);
            }
            return 0;
        }
        /// <summary>
        /// Writes the same envelope as ExportSignedFile but never calls CheckCertIsSymmetric. It
        /// can therefore return only 1 or 0, never -1, whatever IsNeedCheckCertEncrypt reports.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ExportSignedFileSingle(
    string notechFilePath, string strEncfilePath, string strSignedData,
     string strSignDataOri, string signCert, string strCertHashForPDFSign, string enveloperCert,
     string enveloperCertOri, int key, string strClientSeal, string imageData, string txtOffsetX,
     string txtOffsetY, string txtWidth, string sealType, string guid
    )
        {
            FileStream encFileIndexStream = null;
            FileStream encFileWrightForSeal = null;
            FileStream orgFile = null;
            string encFileIndex = null;
            try
            {
                ShowLog("***********进入加密附件*****************");
                ShowLog("1.参数个数：16");
                if (string.IsNullOrEmpty(notechFilePath) || string.IsNullOrEmpty(strEncfilePath))
                {
                    return 0;
                }
                // Without the certificate check, file creation follows directly after the path
                // validation.
                ShowLog("2.文件路径:" + strEncfilePath);
                string strMsg;
                encFileIndex = strEncfilePath + "_index";
                encFileIndexStream = System.IO.File.Open(strEncfilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                encFileWrightForSeal = System.IO.File.Open(encFileIndex, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                ShowLog("3.文件创建成功");
                WriteUtf8(encFileIndexStream, "<FILEBODY>");
                WriteUtf8(encFileIndexStream, "<EncInfo>");
                //签名部分
                WriteXmlSection(encFileIndexStream, "cert", strSignedData);
                WriteXmlSection(encFileIndexStream, "signdata", strSignDataOri);

                strMsg = string.Format("----印章获取加密证书----", new object[0]);
                ShowLog(strMsg);

                WriteUtf8(encFileIndexStream, "<EncData>");

                int secArraySize = 777;
                byte[] secArray = new byte[secArraySize];

                byte[] encArray = new byte[1200];

                int readLen = 0;
                int totalLen = 0;
                //获取文件大小
                long fileLen = new FileInfo(notechFilePath).Length;

                orgFile = System.IO.File.Open(notechFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

                do
                {
                    // Chunking, the loop exit conditions and the dual writes match the other two
                    // methods, so the encoded body is byte-for-byte the same for the same source
                    // file.
                    if ((readLen = orgFile.Read(secArray, 0, secArraySize - 9)) == 0)
                    //读取文件失败则退出 防止处于死循环
                    {
                        break;
                    }

                    totalLen = totalLen + readLen;

                    readLen = NorvoBex.ComFunction.Base64Enc(secArray, encArray, readLen);
                    encFileIndexStream.Write(encArray, 0, readLen);  //写原文编码	
                    encFileWrightForSeal.Write(encArray, 0, readLen);
                    //写下原文的编码

                } while (totalLen < fileLen);
                orgFile.Close();
                encFileWrightForSeal.Close();

                WriteUtf8(encFileIndexStream, "</EncData>");

                strMsg = string.Format("----任务解密用随机因子加密结束----", new object[0]);
                ShowLog(strMsg);

                WriteXmlSection(encFileIndexStream, "<EncCert>", signCert.Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("\b", ""));
                strMsg = string.Format("----对称密钥为:", new object[0]);
                ShowLog(strMsg);
                WriteXmlSection(encFileIndexStream, "<FILEHASH>", strCertHashForPDFSign.Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("\b", ""));

                strMsg = string.Format("----原文解密随机因子使用指定国密对称密钥加密结束----", new object[0]);
                ShowLog(strMsg);

                WriteXmlSection(encFileIndexStream, "<LLoadPerKeyXValue>", enveloperCert);
                if (!string.IsNullOrEmpty(enveloperCertOri))
                {
                    WriteXmlSection(encFileIndexStream, "<LLoadPerKeyYValue>", enveloperCertOri);
                }

                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOPAGENUMBER>", key.ToString());
                WriteXmlSection(encFileIndexStream, "<UNITNAME>", strClientSeal);
                //盖章印模
                WriteXmlSection(encFileIndexStream, "<CLIENTSEAL>", imageData);
                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOCORX>", txtOffsetX);
                string date = DateTime.Now.ToString("yyyy年MM月dd日 HH时mm分ss秒");
                WriteXmlSection(encFileIndexStream, "<SIGNTIME>", date);
                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOCORY>", txtOffsetY);
                WriteXmlSection(encFileIndexStream, "<SIGNPHOTOWIDTH>", txtWidth);
                // The side file is hashed only after it was closed following the loop, and it is
                // deleted straight after.
                string hashfile = NorvoBex.ComFunction.HashFile(encFileIndex, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                System.IO.File.Delete(encFileIndex);
                string enveloperCertOriEnc = EncryptStr("ENCRYPTION_KEY_PLACEHOLDER", enveloperCert);
                WriteXmlSection(encFileIndexStream, "<KEYINFO>", enveloperCertOriEnc);
                WriteXmlSection(encFileIndexStream, "<FILEINDEXHASH>", hashfile);

                WriteXmlSection(encFileIndexStream, "<SEALTYPE>", sealType);

                // The check code is built the same way as in the other methods, from the SIGNTIME
                // text followed by sealType.
                strMsg = date + sealType;
                strMsg = NorvoBex.ComFunction.HashString(strMsg);
                WriteXmlSection(encFileIndexStream, "<SEALCHECKCODE>", strMsg);
                WriteUtf8(encFileIndexStream, "</FILEBODY>");

                encFileIndexStream.Flush();
                encFileIndexStream.Close();
                ShowLog("加密离线文件完成");
                return 1;
            }
            catch (Exception ee)
            {
                ShowLog("!!!!!!!!!!!!!!!!!!" + ee.StackTrace + ee.ToString());
            }
            finally
            {
                // On an early return or an exception, whatever streams are still open, plus the
                // side-file path when that file was opened, go to ReleaseRecordFiles.
                ReleaseRecordFiles(encFileWrightForSeal != null ? encFileIndex : null, orgFile, encFileWrightForSeal, encFileIndexStream);
            }
            // Reached only after the catch block has logged an exception.
            return 0;
        }
    }
}
