/*
 * Builds a signing-request file in an XML-like text format from a source file and certificate and
 * node data, and returns 1 on success, 0 on empty arguments or any exception, and -1 when the
 * certificate-pair check rejects the input. All three methods run the same pipeline. They open the
 * output and a temporary shadow file, write the header fragments, and stream the source file
 * through Base64Enc into both files. They then append the certificate and node sections, take a
 * SHA-1 hash of the shadow file, and close with a trailer. The variants differ in element names,
 * in section order, and in whether the password section holds the caller's value or a hash of the
 * timestamp and a GUID.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Data;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using TextResources = CertificateTbFiles.LocalizedResources.TextResources;

namespace CertificateTbFiles
{
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// 签名方法1
        /// </summary>
        /// <param name="FileName">文件名</param>
        /// <param name="StampReqFile">TBS原文文件名（生成）</param>
        /// <param name="sUKeySN">UK编号</param>
        /// <param name="sCertSN">证书序列号</param>
        /// <param name="sSignCert">签名证书</param>
        /// <param name="sCert">加密证书</param>
        /// <param name="IssuerCertSN">证书颁发者证书序列号</param>
        /// <param name="IssuerName">证书颁发者姓名</param>
        /// <param name="EncryptCertType">加密证书类型</param>
        /// <param name="NodeOrderList">文件排序号</param>
        /// <param name="Nodename">节点名</param>
        /// <param name="NodeOrgList">单位代码</param>
        /// <param name="NodeCreateDate">创建日期</param>
        /// <param name="ProjectGuid">项目GUID</param>
        /// <param name="NodeInfo">节点附加信息</param>
        /// <param name="NodeGuid">节点GUID</param>
        /// <param name="nodePassword">节点密码</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int WriteSignedFile(
        string FileName,
            string StampReqFile,
            string sUKeySN,
            string sCertSN,
            string sSignCert,
            string sCert,
            string IssuerCertSN,
            string IssuerName,
            Int32 EncryptCertType,
            string NodeOrderList,
            string Nodename,
            string NodeOrgList,
            string NodeCreateDate,
            string ProjectGuid,
            string NodeInfo,
            string NodeGuid,
            string nodePassword)
        {
            // Declared outside the try so the finally block can close whichever streams were
            // opened, whether the method returns early, succeeds or throws.
            FileStream outFile = null, outFile1 = null, SourceFile = null;
            // Stays null until the output path is known, and the finally block deletes the shadow
            // file only when its stream was opened.
            string pdfShadowFile1 = null;
            try
            {
                ShowLog(TextResources.GetString(8238));
                ShowLog(TextResources.GetString(592));

                // Both paths are required; the method returns 0 here before any file is created or
                // truncated.
                if (string.IsNullOrEmpty(FileName) || string.IsNullOrEmpty(StampReqFile))
                {
                    return 0;
                }

                //如果启用了，就需要判断对称非对称，不同时为非对称
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(sCert))
                {
                    // The check runs only when the configuration asks for it and an encryption
                    // certificate is supplied. A non-null result with non-empty RtnContent counts
                    // as a rejection: its text is logged and -1 is returned before any output file
                    // exists.
                    var temp1 = NorvoBex.ComFunction.CheckCertIsSymmetric(this, sSignCert, sCert, sCertSN);
                    if (temp1 != null && temp1.RtnContent != "")
                    {
                        ShowLog(temp1.RtnContent);
                        return -1;
                    }
                }

                ShowLog(TextResources.GetString(592) + StampReqFile);
               
                // The shadow file sits beside the output, named with a resource suffix. It
                // receives exactly the encoded payload bytes and nothing else, so that content can
                // be hashed on its own later.
                pdfShadowFile1 = StampReqFile + TextResources.GetString(2276);  //影子文件名
                // FileMode.Create truncates an existing file at this path, so an earlier request
                // file of the same name is overwritten.
                outFile = File.Open(StampReqFile, FileMode.Create, FileAccess.Write);
                outFile1 = File.Open(pdfShadowFile1, FileMode.Create, FileAccess.Write);

                ShowLog(TextResources.GetString(2288));

                // Fragments are appended in call order, so the order of these writes is the order
                // of elements in the resulting document.
                WriteUtf8(outFile, TextResources.GetString(2304));
                WriteUtf8(outFile, TextResources.GetString(8318));
                WriteXmlSection(outFile, TextResources.GetString(8450), sUKeySN);
                WriteXmlSection(outFile, TextResources.GetString(2610), sCertSN);

                string LogString;
                LogString = string.Format(TextResources.GetString(8466));
                ShowLog(LogString);

                WriteUtf8(outFile, TextResources.GetString(8534));
                // A full read is 768 bytes, which fits the 777-byte input buffer. For standard
                // Base64, 768 bytes encode to 768 / 3 × 4 = 1024 characters, within the 1200-byte
                // output buffer.
                int BUFFER_SIZE = 777;
                byte[] InFile = new byte[BUFFER_SIZE];
                byte[] OutFile = new byte[1200];
                int nReadSize = 0;
                int nReadTotal = 0;
                long nFileTotalSize = 0;

                // The length is read from FileInfo before the file is opened. The loop ends when
                // the running total reaches that length or when Read returns 0.
                FileInfo myFileInfo = new FileInfo(FileName);
                nFileTotalSize = myFileInfo.Length;
                SourceFile = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);


                // A do-while so an empty source still enters once; Read then returns 0, the break
                // fires, and the payload section is left empty.
                do
                {
                    nReadSize = SourceFile.Read(InFile, 0, 768);
                    if (nReadSize == 0) break;
                    nReadTotal += nReadSize;

                    // Base64Enc returns the number of encoded bytes, which replaces the read count
                    // so both writes copy exactly that many bytes.
                    nReadSize = NorvoBex.ComFunction.Base64Enc(InFile, OutFile, nReadSize);
                    // The same encoded bytes go to the output and to the shadow file, keeping the
                    // shadow an exact copy of the payload.
                    outFile.Write(OutFile, 0, nReadSize);
                    outFile1.Write(OutFile, 0, nReadSize);
                }
                while (nReadTotal < nFileTotalSize);
                // The shadow stream is closed here so all its bytes are on disk before HashFile
                // reads it below.
                SourceFile.Close();
                outFile1.Close();
                WriteUtf8(outFile, TextResources.GetString(8568));

                LogString = string.Format(TextResources.GetString(8608));
                ShowLog(LogString);

                // Four resource-defined substrings are removed from the signing certificate text
                // before it is written. A null sSignCert throws here; the catch logs it and the
                // method returns 0.
                WriteXmlSection(outFile, TextResources.GetString(8662), sSignCert.Replace(TextResources.GetString(752), "").Replace(TextResources.GetString(810), "").Replace(TextResources.GetString(864), "").Replace(TextResources.GetString(870), ""));
                LogString = string.Format(TextResources.GetString(8690));
                ShowLog(LogString);

                WriteXmlSection(outFile, TextResources.GetString(3166), sCert.Replace(TextResources.GetString(752), "").Replace(TextResources.GetString(810), "").Replace(TextResources.GetString(864), "").Replace(TextResources.GetString(870), ""));
                LogString = string.Format(TextResources.GetString(8758));
                ShowLog(LogString);

                WriteXmlSection(outFile, TextResources.GetString(8824), IssuerCertSN);
                // The issuer name element is written only when a value is given; the other
                // sections are written unconditionally.
                if (IssuerName != null)
                {
                    WriteXmlSection(outFile, TextResources.GetString(8866), IssuerName);
                }
                WriteXmlSection(outFile, TextResources.GetString(8916), EncryptCertType.ToString());
                WriteXmlSection(outFile, TextResources.GetString(3356), NodeOrderList);
                WriteXmlSection(outFile, TextResources.GetString(3380), Nodename);
                WriteXmlSection(outFile, TextResources.GetString(7658), NodeInfo);
                WriteXmlSection(outFile, TextResources.GetString(3408), NodeOrgList);
                // Local time at the moment of writing, formatted with a resource pattern; it is
                // separate from the caller's NodeCreateDate.
                string time = DateTime.Now.ToString(TextResources.GetString(3428));
                WriteXmlSection(outFile, TextResources.GetString(3470), time);
                WriteXmlSection(outFile, TextResources.GetString(3550), NodeCreateDate);
                WriteXmlSection(outFile, TextResources.GetString(3686), ProjectGuid);

                // Despite the variable name, the hash is SHA-1 over the shadow file, so it covers
                // the encoded payload text, not the raw source or the surrounding markup. The
                // shadow file is deleted right after hashing.
                string fileMd5 = NorvoBex.ComFunction.HashFile(pdfShadowFile1, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                System.IO.File.Delete(pdfShadowFile1);
                WriteXmlSection(outFile, TextResources.GetString(3672), fileMd5);

                // The issuer certificate serial is stored a second time, passed through EncryptStr
                // with a resource-defined first argument.
                string issuerEncrypted = EncryptStr(TextResources.GetString(3754), IssuerCertSN);
                WriteXmlSection(outFile, TextResources.GetString(3786), issuerEncrypted);
                WriteXmlSection(outFile, TextResources.GetString(3824), NodeGuid);
                // In this variant the caller's nodePassword is written as given; the other two
                // methods write a hash in this section instead.
                WriteXmlSection(outFile, TextResources.GetString(3850), nodePassword);

                // The trailer fragment closes the document, and the stream is flushed and closed
                // before 1 is returned.
                WriteUtf8(outFile, TextResources.GetString(8938));
                outFile.Flush();
                outFile.Close();
                ShowLog(TextResources.GetString(8960));
                return 1;
            }
            catch (Exception ex)
            {
                // Any exception is logged with its stack trace and control falls through to return
                // 0. The output file is closed in finally but not deleted, so a partly written
                // file can remain at StampReqFile.
                ShowLog(TextResources.GetString(9214) + ex.StackTrace + ex.ToString());
            }
            finally
            {
                // Runs on every exit, including the early returns. Closing an already closed
                // FileStream has no effect, so the double close after the success path is
                // harmless.
                if (SourceFile != null) SourceFile.Close();
                if (outFile1 != null) outFile1.Close();
                if (outFile != null) outFile.Close();
                // Keyed on outFile1 because the shadow path is only created once that stream
                // opens. File.Delete does not throw for a file that is already gone, as on the
                // success path.
                if (outFile1 != null) File.Delete(pdfShadowFile1);
            }


            return 0;
        }

        /// <summary>
        /// 原生成tbs创建的类（非常规，即也用于归集）
        /// </summary>
        /// <param name="FileName">原文文件名</param>
        /// <param name="StampReqFile">tbs文件名</param>
        /// <param name="sUKeySN">key编号</param>
        /// <param name="sCertSN">证书序列号</param>
        /// <param name="sSignCert">签名证书</param>
        /// <param name="sCert">加密证书</param>
        /// <param name="IssuerCertSN">证书颁发者证书序列号</param>
        /// <param name="IssuerName">签发方名称</param>
        /// <param name="EncryptCertType">加密证书类型</param>
        /// <param name="NodeOrderList">流程节点顺序号</param>
        /// <param name="NodeTitleList">流程节点名称</param>
        /// <param name="NodeOrgList">流程节点所属机构代码（归集）</param>
        /// <param name="NodeCreateDate">时间</param>
        /// <param name="ProjectGuid">项目GUID</param>
        /// <param name="NodeGuid">节点GUID</param>
        /// <param name="nodePassword">节点密码</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int WriteSignedFileWithHashString(
                                string FileName,
                                 string StampReqFile,
                                 string sUKeySN,
                                 string sCertSN,
                                 string sSignCert,
                                 string sCert,
                                 string IssuerCertSN,
                                 string IssuerName,
                                 Int32 EncryptCertType,
                                 string NodeOrderList,
                                 string NodeTitleList,
                                 string NodeOrgList,
                                 string NodeCreateDate,
                                 string ProjectGuid,
                                 string NodeGuid,
                                 string nodePassword)
        {
            // Same stream and cleanup layout as WriteSignedFile, so the finally block below
            // follows the same rules.
            FileStream outFile = null, outFile1 = null, SourceFile = null;
            string pdfShadowFile1 = null;
            try
            {
                ShowLog(TextResources.GetString(592));

                // Empty paths return 0 before anything is written.
                if (string.IsNullOrEmpty(FileName) || string.IsNullOrEmpty(StampReqFile))
                {
                    return 0;
                }

                //如果启用了，就需要判断对称非对称，不同时为非对称
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(sCert))
                {
                    // Same optional certificate-pair check as WriteSignedFile: a non-empty
                    // RtnContent is logged and the method returns -1.
                    var temp1 = NorvoBex.ComFunction.CheckCertIsSymmetric(this, sSignCert, sCert, sCertSN);
                    if (temp1 != null && temp1.RtnContent != "")
                    {
                        ShowLog(temp1.RtnContent);
                        return -1;
                    }
                }

                ShowLog(TextResources.GetString(9274) + StampReqFile);
                // The shadow file again holds only the encoded payload, so its hash reflects that
                // payload alone.
                pdfShadowFile1 = StampReqFile + TextResources.GetString(2276);  //影子文件名
                outFile = File.Open(StampReqFile, FileMode.Create, FileAccess.Write);
                outFile1 = File.Open(pdfShadowFile1, FileMode.Create, FileAccess.Write);
                ShowLog(TextResources.GetString(2288));
                // The header and element names come from different resource entries than in
                // WriteSignedFile, so this variant produces a differently named document, and no
                // NodeInfo section is written.
                WriteUtf8(outFile, TextResources.GetString(2304));
                WriteUtf8(outFile, TextResources.GetString(9306));
                WriteXmlSection(outFile, TextResources.GetString(9438), sUKeySN);
                WriteXmlSection(outFile, TextResources.GetString(2610), sCertSN);

                string LogString;
                LogString = string.Format(TextResources.GetString(9454));
                ShowLog(LogString);

                WriteUtf8(outFile, TextResources.GetString(9520));
                // Same chunking as WriteSignedFile: 768-byte reads into a 777-byte buffer, encoded
                // into a 1200-byte buffer.
                int BUFFER_SIZE = 777;
                byte[] InFile = new byte[BUFFER_SIZE];
                byte[] OutFile = new byte[1200];
                int nReadSize = 0;
                int nReadTotal = 0;
                long nFileTotalSize = 0;

                FileInfo myFileInfo = new FileInfo(FileName);
                nFileTotalSize = myFileInfo.Length;
                SourceFile = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // An empty source passes through once and breaks on the zero-byte read, leaving an
                // empty payload section.
                do
                {
                    nReadSize = SourceFile.Read(InFile, 0, 768);
                    if (nReadSize == 0) break;
                    nReadTotal += nReadSize;

                    nReadSize = NorvoBex.ComFunction.Base64Enc(InFile, OutFile, nReadSize);
                    outFile.Write(OutFile, 0, nReadSize);
                    outFile1.Write(OutFile, 0, nReadSize);
                }
                while (nReadTotal < nFileTotalSize);
                // The shadow stream must be closed before HashFile reads it.
                SourceFile.Close();
                outFile1.Close();
                WriteUtf8(outFile, TextResources.GetString(9554));

                LogString = string.Format(TextResources.GetString(8608));
                ShowLog(LogString);

                // The same four substrings are stripped from both certificates. A null certificate
                // throws, the exception is caught, and the method returns 0.
                WriteXmlSection(outFile, TextResources.GetString(8662), sSignCert.Replace(TextResources.GetString(752), "").Replace(TextResources.GetString(810), "").Replace(TextResources.GetString(864), "").Replace(TextResources.GetString(870), ""));
                LogString = string.Format(TextResources.GetString(8690));
                ShowLog(LogString);

                WriteXmlSection(outFile, TextResources.GetString(3166), sCert.Replace(TextResources.GetString(752), "").Replace(TextResources.GetString(810), "").Replace(TextResources.GetString(864), "").Replace(TextResources.GetString(870), ""));
                LogString = string.Format(TextResources.GetString(8758));
                ShowLog(LogString);

                WriteXmlSection(outFile, TextResources.GetString(9594), IssuerCertSN);
                if (IssuerName != null)
                {
                    WriteXmlSection(outFile, TextResources.GetString(9636), IssuerName);
                }
                WriteXmlSection(outFile, TextResources.GetString(8916), EncryptCertType.ToString());
                WriteXmlSection(outFile, TextResources.GetString(3356), NodeOrderList);
                WriteXmlSection(outFile, TextResources.GetString(3380), NodeTitleList);
                WriteXmlSection(outFile, TextResources.GetString(3408), NodeOrgList);
                // This single timestamp is written as its own section and also feeds the hash
                // below, so both sections carry the same value.
                string time = DateTime.Now.ToString(TextResources.GetString(3428));
                WriteXmlSection(outFile, TextResources.GetString(3470), time);
                WriteXmlSection(outFile, TextResources.GetString(3550), NodeCreateDate);
                WriteXmlSection(outFile, TextResources.GetString(3686), ProjectGuid);

                // SHA-1 over the shadow file; the file is deleted at once. Unlike WriteSignedFile,
                // the hash element here comes after the encrypted issuer serial.
                string fileMd5 = NorvoBex.ComFunction.HashFile(pdfShadowFile1, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                System.IO.File.Delete(pdfShadowFile1);

                string issuerEncrypted = EncryptStr(TextResources.GetString(3754), IssuerCertSN);
                WriteXmlSection(outFile, TextResources.GetString(3786), issuerEncrypted);
                WriteXmlSection(outFile, TextResources.GetString(3672), fileMd5);
                WriteXmlSection(outFile, TextResources.GetString(3824), NodeGuid);

                // The password section gets HashString of the timestamp text concatenated directly
                // with NodeGuid, not the nodePassword argument. With time and NodeGuid both
                // present in the file, a reader can recompute this value and detect a changed
                // node.
                var msg = time + NodeGuid;
                msg = NorvoBex.ComFunction.HashString(msg);//防止节点被修改
                WriteXmlSection(outFile, TextResources.GetString(3850), msg);

                // Trailer, flush and close, then 1 for success.
                WriteUtf8(outFile, TextResources.GetString(9686));
                outFile.Flush();
                outFile.Close();
                ShowLog(TextResources.GetString(9712));
                return 1;
            }
            catch (Exception ex)
            {
                // Logged and turned into a return of 0; any partly written output file is left in
                // place.
                ShowLog(TextResources.GetString(9756) + ex.StackTrace + ex.ToString());
            }
            finally
            {
                // Cleanup runs on every path; the shadow file is removed if its stream was ever
                // opened.
                if (SourceFile != null) SourceFile.Close();
                if (outFile1 != null) outFile1.Close();
                if (outFile != null) outFile.Close();
                if (outFile1 != null) File.Delete(pdfShadowFile1);
            }


            return 0;
        }


        /// <summary>
        /// 流程签章使用的TBSorXml接口
        /// </summary>
        /// <param name="FileName">需要签名的文件名全路径</param>
        /// <param name="StampReqFile">需要生成的tbs文件名全路径</param>
        /// <param name="sUKeySN">usbkey序列号</param>
        /// <param name="sCertSN">证书序列号</param>
        /// <param name="sSignCert">签名证书content</param>
        /// <param name="sCert">加密证书　content</param>
        /// <param name="IssuerCertSN">证书颁发者证书序列号</param>
        /// <param name="IssuerName">颁发者名称</param>
        /// <param name="EncryptCertType">加密证书类型</param>
        /// <param name="NodeOrderList">节点顺序号</param>
        /// <param name="Nodename">节点名称</param>
        /// <param name="NodeOrgList">节点所在机构代码</param>
        /// <param name="NodeCreateDate">创建时间</param>
        /// <param name="ProjectGuid">项目guid</param>
        /// <param name="NodeGuid">节点guid</param>
        /// <param name="nodePassword">节点的密码</param>
        /// <param name="SignCertAttribute">写在签名证书节点上的附加内容</param>
        /// <param name="Processguid">流程guid</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int WriteSignedFileWithDualHash(
        string FileName,
            string StampReqFile,
            string sUKeySN,
            string sCertSN,
            string sSignCert,
            string sCert,
            string IssuerCertSN,
            string IssuerName,
            Int32 EncryptCertType,
            string NodeOrderList,
            string Nodename,
            string NodeOrgList,
            string NodeCreateDate,
            string ProjectGuid,
            string NodeGuid,
            string nodePassword,
            string SignCertAttribute,
            string Processguid)
        {
            // Same stream and shadow-file handling as the two methods above.
            FileStream outFile = null, outFile1 = null, SourceFile = null;
            string pdfShadowFile1 = null;
            try
            {
                ShowLog(TextResources.GetString(592));

                // Missing paths return 0 before any file is touched.
                if (string.IsNullOrEmpty(FileName) || string.IsNullOrEmpty(StampReqFile))
                {
                    return 0;
                }

                //如果启用了，就需要判断对称非对称，不同时为非对称
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(sCert))
                {
                    // Optional certificate-pair check; a rejection message is logged and -1
                    // returned.
                    var temp1 = NorvoBex.ComFunction.CheckCertIsSymmetric(this, sSignCert, sCert, sCertSN);
                    if (temp1 != null && temp1.RtnContent != "")
                    {
                        ShowLog(temp1.RtnContent);
                        return -1;
                    }
                }

                ShowLog(TextResources.GetString(9274) + StampReqFile);
                // The shadow file collects only the encoded payload so it can be hashed
                // separately.
                pdfShadowFile1 = StampReqFile + TextResources.GetString(2276);  //影子文件名
                outFile = File.Open(StampReqFile, FileMode.Create, FileAccess.Write);
                outFile1 = File.Open(pdfShadowFile1, FileMode.Create, FileAccess.Write);
                ShowLog(TextResources.GetString(2288));
                // Uses the same header and element resources as WriteSignedFileWithHashString.
                WriteUtf8(outFile, TextResources.GetString(2304));
                WriteUtf8(outFile, TextResources.GetString(9306));
                WriteXmlSection(outFile, TextResources.GetString(9438), sUKeySN);
                WriteXmlSection(outFile, TextResources.GetString(2610), sCertSN);

                string LogString;
                LogString = string.Format(TextResources.GetString(9454));
                ShowLog(LogString);

                WriteUtf8(outFile, TextResources.GetString(9520));
                // 768-byte reads; one full chunk encodes to 1024 bytes, within the 1200-byte
                // output buffer.
                int BUFFER_SIZE = 777;
                byte[] InFile = new byte[BUFFER_SIZE];
                byte[] OutFile = new byte[1200];
                int nReadSize = 0;
                int nReadTotal = 0;
                long nFileTotalSize = 0;

                FileInfo myFileInfo = new FileInfo(FileName);
                nFileTotalSize = myFileInfo.Length;
                SourceFile = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // Stops at the length recorded from FileInfo or at a zero-byte read; an empty
                // source yields an empty payload.
                do
                {
                    nReadSize = SourceFile.Read(InFile, 0, 768);
                    if (nReadSize == 0) break;
                    nReadTotal += nReadSize;

                    nReadSize = NorvoBex.ComFunction.Base64Enc(InFile, OutFile, nReadSize);
                    outFile.Write(OutFile, 0, nReadSize);
                    outFile1.Write(OutFile, 0, nReadSize);
                }
                while (nReadTotal < nFileTotalSize);
                // Closed before hashing so the shadow file is complete on disk.
                SourceFile.Close();
                outFile1.Close();
                WriteUtf8(outFile, TextResources.GetString(9554));

                LogString = string.Format(TextResources.GetString(8608));
                ShowLog(LogString);

                // The signing certificate element is assembled by hand rather than through
                // WriteXmlSection, so the caller's SignCertAttribute text is placed between the
                // two fragments that come before the certificate text. That text is inserted
                // verbatim; a null value adds nothing, since string concatenation treats null as
                // empty.
                WriteUtf8(outFile, TextResources.GetString(9056) + SignCertAttribute + TextResources.GetString(9104));
                // The same four substrings are stripped from the certificate text before it is
                // written.
                WriteUtf8(outFile, sSignCert.Replace(TextResources.GetString(752), "").Replace(TextResources.GetString(810), "").Replace(TextResources.GetString(864), "").Replace(TextResources.GetString(870), ""));
                WriteUtf8(outFile, TextResources.GetString(9112));
                LogString = string.Format(TextResources.GetString(8690));
                ShowLog(LogString);

                // The encryption certificate still uses WriteXmlSection; a null sCert throws and
                // leads to a return of 0.
                WriteXmlSection(outFile, TextResources.GetString(3166), sCert.Replace(TextResources.GetString(752), "").Replace(TextResources.GetString(810), "").Replace(TextResources.GetString(864), "").Replace(TextResources.GetString(870), ""));
                LogString = string.Format(TextResources.GetString(8758));
                ShowLog(LogString);

                WriteXmlSection(outFile, TextResources.GetString(9594), IssuerCertSN);
                if (IssuerName != null)
                {
                    WriteXmlSection(outFile, TextResources.GetString(9636), IssuerName);
                }
                WriteXmlSection(outFile, TextResources.GetString(8916), EncryptCertType.ToString());
                WriteXmlSection(outFile, TextResources.GetString(3356), NodeOrderList);
                WriteXmlSection(outFile, TextResources.GetString(3380), Nodename);
                WriteXmlSection(outFile, TextResources.GetString(3408), NodeOrgList);
                // One timestamp is captured and reused for its own section and for both hashes
                // below.
                string time = DateTime.Now.ToString(TextResources.GetString(3428));
                WriteXmlSection(outFile, TextResources.GetString(3470), time);
                WriteXmlSection(outFile, TextResources.GetString(3550), NodeCreateDate);
                WriteXmlSection(outFile, TextResources.GetString(3686), ProjectGuid);

                // SHA-1 over the encoded payload in the shadow file, which is then deleted.
                string fileMd5 = NorvoBex.ComFunction.HashFile(pdfShadowFile1, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                System.IO.File.Delete(pdfShadowFile1);

                string issuerEncrypted = EncryptStr(TextResources.GetString(3754), IssuerCertSN);
                WriteXmlSection(outFile, TextResources.GetString(3786), issuerEncrypted);
                WriteXmlSection(outFile, TextResources.GetString(3672), fileMd5);
                WriteXmlSection(outFile, TextResources.GetString(3824), NodeGuid);

                // Node password section: HashString of the timestamp concatenated with NodeGuid,
                // as in WriteSignedFileWithHashString.
                var msg = time + NodeGuid;
                msg = NorvoBex.ComFunction.HashString(msg);
                WriteXmlSection(outFile, TextResources.GetString(3850), msg);

                // Adds the process GUID and a second hash built the same way from the same
                // timestamp plus Processguid. A reader can recompute both hashes from values
                // written in the file.
                WriteXmlSection(outFile, TextResources.GetString(9150), Processguid);
                msg = time + Processguid;
                msg = NorvoBex.ComFunction.HashString(msg);
                WriteXmlSection(outFile, TextResources.GetString(9178), msg);

                // Trailer, flush and close; 1 signals that the file was written completely.
                WriteUtf8(outFile, TextResources.GetString(9686));
                outFile.Flush();
                outFile.Close();
                ShowLog(TextResources.GetString(9712));
                return 1;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and end in a return of 0, with any partial output left on
                // disk.
                ShowLog(TextResources.GetString(9756) + ex.StackTrace + ex.ToString());
            }
            finally
            {
                // Closes whatever was opened and removes the shadow file on every exit path.
                if (SourceFile != null) SourceFile.Close();
                if (outFile1 != null) outFile1.Close();
                if (outFile != null) outFile.Close();
                if (outFile1 != null) File.Delete(pdfShadowFile1);
            }


            return 0;
        }


    }
}
