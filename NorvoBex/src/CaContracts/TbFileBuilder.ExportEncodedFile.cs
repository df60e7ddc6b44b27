/*
 * Packs a source file into a TB document written at the target path. Each method writes a header
 * line and a Doc body holding the certificate and hash mode, then a Data section with the source
 * encoded as Base64, then the signing fields and UUID hashes. The same Base64 text also goes to a
 * side file, targetFile + ".tbsign". That side file is closed, hashed with SHA1 into DataP7Sign,
 * and deleted. The three methods share this flow: ExportEncodedFileWithSecondHash adds an
 * attributed Ydjg element and a second UUID pair and rethrows errors, while
 * ExportEncodedFileLegacy skips the certificate check. All of them release their streams through
 * ReleaseRecordFiles in finally.
 */
using System;
using System.IO;
using System.Diagnostics;
using NorvoBex;
using NorvoBex.TBFile;
namespace CaContracts
{
    /// <summary>
    /// TB文档操作类
    /// </summary>
    internal abstract partial class TbFileBuilder : CABase
    {
        #region  开发小组添加

        #region 生成文档
        /// <summary>
        /// Returns 1 when the document is written, 0 when either path is null or empty or an
        /// exception is caught, and -1 when the certificate check rejects ydjg and qfw. NoInlining
        /// keeps the method as its own stack frame.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ExportEncodedFile(String sourceFile, String targetFile, String certBase64, String hashMode, String ydjg, String qfw, String stampP7Sign, String whiteStampSign, int timeStampRec, String certP7, String signP7, String timeSignP7, String example, String exampleP7Sign, String uuid, String reserved)
        {
            // The streams and the side-file path are declared outside try so that finally can hand
            // whatever was opened to ReleaseRecordFiles.
            FileStream tbStream = null;
            FileStream tbWhiteStream = null;
            FileStream originalFileStream = null;
            String tbFile = null;
            try
            {
                ShowLog("create tbFile start");
                ShowLog("tbFile：");
                // This return happens inside try, so finally still runs, but all the streams are
                // still null at this point.
                if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(targetFile))
                {
                    return 0;
                }
                // The check runs only when IsNeedCheckCertEncrypt allows it and qfw is non-empty.
                // It runs before any file is opened, so a rejection leaves nothing on disk.
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(qfw))
                {
                    NorvoBex.TBFile.RtnMsg rtnmsg2 = ComFunction.CheckCertIsSymmetric(this, ydjg, qfw, hashMode);
                    // Any non-null message whose RtnContent differs from "" counts as a rejection,
                    // including a null RtnContent.
                    if (rtnmsg2 != null && rtnmsg2.RtnContent != "")
                    {
                        ShowLog(rtnmsg2.RtnContent);
                        return -1;
                    }
                }
                ShowLog("tbFile：" + targetFile);
                // The side file receives only the Base64 payload, so its hash covers exactly the
                // text between the Data tags.
                tbFile = targetFile + ".tbsign";
                // FileMode.Create truncates an existing target, and the side file is truncated the
                // same way.
                tbStream = File.Open(targetFile, FileMode.Create, FileAccess.Write);
                tbWhiteStream = File.Open(tbFile, FileMode.Create, FileAccess.Write);
                ShowLog("writting tbFile Header");
                WriteUtf8Text(tbStream, "&<!--@AlvorioTBFile Ver.1.0.0-->");
                WriteUtf8Text(tbStream, "<Doc>");
                WriteXmlSection(tbStream, "CertBase64", certBase64);
                WriteXmlSection(tbStream, "hashMode", hashMode);
                string timeStr = string.Format(StringLookup.StringTable.GetString2(91092));
                ShowLog(timeStr);
                WriteUtf8Text(tbStream, "<Data>");
                // read account orgin source
                byte[] source = new byte[777];
                // With the existing formula, a 768-byte chunk needs 768*4/3 + 4 + 768/48 = 1024 +
                // 4 + 16 = 1044 bytes, which fits in 1200.
                byte[] target = new byte[1200]; //terget = source*4/3 + 4 + source.length/48
                int countOfOriginal = 0;
                int count = 0;
                // The length is taken before the file is opened. The loop stops once this many
                // bytes have been read or Read returns 0.
                long amountOfOriginal = new FileInfo(sourceFile).Length;
                originalFileStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                // When a read returns the full 768 bytes (a multiple of 3), each chunk encodes on
                // its own without padding in the middle. For an empty source the body runs once
                // and breaks at once, which leaves Data and the side file empty.
                do
                {
                    // read file to tbFileStream
                    countOfOriginal = originalFileStream.Read(source, 0, 768);
                    // Read returning 0 means end of stream. This stops the loop even if the file
                    // got shorter after its length was taken.
                    if (countOfOriginal == 0)
                        break;
                    count += countOfOriginal;

                    // convert file to Base64
                    countOfOriginal = ComFunction.Base64Enc(source, target, countOfOriginal);
                    tbStream.Write(target, 0, countOfOriginal);
                    // Both streams get identical bytes, which keeps the side file equal to the
                    // Data content.
                    tbWhiteStream.Write(target, 0, countOfOriginal);
                } while (count < amountOfOriginal);
                originalFileStream.Close();
                // The side file is closed here, before HashFile reads it further down.
                tbWhiteStream.Close();
                WriteUtf8Text(tbStream, "</Data>");

                timeStr = string.Format(StringLookup.StringTable.GetString2(91234));
                ShowLog(timeStr);
                // CR and LF are stripped and ASCII double quotes are turned into full-width ”, so
                // the value is written on one line with no ASCII quotes. A null ydjg or qfw throws
                // here, and the catch turns that into a return of 0.
                WriteXmlSection(tbStream, "Ydjg", ydjg.Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Replace("\"", "”"));
                timeStr = string.Format(StringLookup.StringTable.GetString2(91316));
                ShowLog(timeStr);
                WriteXmlSection(tbStream, "Qfw", qfw.Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Replace("\"", "”"));
                timeStr = string.Format(StringLookup.StringTable.GetString2(91384));
                ShowLog(timeStr);

                // stampP7Sign is written as-is here and is also the input that EncryptStr turns
                // into CryptedKey.
                WriteXmlSection(tbStream, "StampP7Sign", stampP7Sign);
                // WhiteStampSign is the only optional element; it is left out when null or empty.
                if (!string.IsNullOrEmpty(whiteStampSign))
                {
                    WriteXmlSection(tbStream, "WhiteStampSign", whiteStampSign);
                }
                WriteXmlSection(tbStream, "TimeStampRec", (timeStampRec).ToString());
                WriteXmlSection(tbStream, "CertP7", certP7);
                WriteXmlSection(tbStream, "SignP7", signP7);
                WriteXmlSection(tbStream, "TimeSignP7", timeSignP7);
                // Local time in year, month, day, 24-hour hour, minute and second order, each
                // followed by its Chinese unit character. The same string feeds UUIDSign, so that
                // hash matches only this DateTimeOrgin value.
                String dateTime = DateTime.Now.ToString("yyyy年MM月dd日HH时mm分ss秒");
                WriteXmlSection(tbStream, "DateTimeOrgin", dateTime);
                WriteXmlSection(tbStream, "Example", example);
                WriteXmlSection(tbStream, "ExampleP7Sign", exampleP7Sign);
                // The SHA1 of the closed side file goes into DataP7Sign. The file is then deleted,
                // so only the hash of the Data text remains.
                String stampHashValueAfter = ComFunction.HashFile(tbFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(tbFile);
                String temp = EncryptStr("CHANGEME", stampP7Sign);
                WriteXmlSection(tbStream, "CryptedKey", temp);
                WriteXmlSection(tbStream, "DataP7Sign", stampHashValueAfter);
                WriteXmlSection(tbStream, "UUID", uuid);
                // UUIDSign is HashString over the concatenation dateTime + uuid, in that order.
                string toSign = dateTime + uuid;
                toSign = ComFunction.HashString(toSign);
                WriteXmlSection(tbStream, "UUIDSign", toSign);
                WriteUtf8Text(tbStream, "</Doc>");
                // Flush and Close come before returning 1, so a successful result means the
                // document is fully written.
                tbStream.Flush();
                tbStream.Close();
                ShowLog("create tbFile end");
                return 1;
            }
            catch (Exception err)
            {
                // The exception is only logged, and execution falls through to return 0.
                ShowLog("生成InitKG文件时, 服务器抛异常" + err.StackTrace + err.ToString());
            }
            finally
            {
                // The side-file path is passed only when that file was opened; otherwise null is
                // passed along with the stream references.
                ReleaseRecordFiles(tbWhiteStream != null ? tbFile : null, originalFileStream, tbWhiteStream, tbStream);
            }
            return 0;
        }
        /// <summary>
        /// Same flow as ExportEncodedFile, except for three things. Ydjg is written with the
        /// ydjgAttribute value in its opening text. A UUID2 and UUIDSign2 pair follows UUIDSign.
        /// Exceptions are logged and rethrown instead of producing 0, so callers see either 1, 0,
        /// -1 or an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ExportEncodedFileWithSecondHash(String sourceFile, String targetFile, String certBase64, String hashMode, String ydjg, String qfw, String stampP7Sign, String whiteStampSign, int timeStampRec, String certP7, String signP7, String timeSignP7, String example, String exampleP7Sign, String uuid, String reserved, String ydjgAttribute, String uuid2)
        {
            FileStream tbStream = null;
            FileStream tbWhiteStream = null;
            FileStream originalFileStream = null;
            String tbFile = null;
            try
            {
                ShowLog("create tbFile start");
                ShowLog("tbFile：");
                if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(targetFile))
                {
                    return 0;
                }
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(qfw))
                {
                    NorvoBex.TBFile.RtnMsg rtnmsg2 = ComFunction.CheckCertIsSymmetric(this, ydjg, qfw, hashMode);
                    if (rtnmsg2 != null && rtnmsg2.RtnContent != "")
                    {
                        ShowLog(rtnmsg2.RtnContent);
                        return -1;
                    }
                }
                ShowLog("tbFile：" + targetFile);
                tbFile = targetFile + ".tbsign";
                tbStream = File.Open(targetFile, FileMode.Create, FileAccess.Write);
                tbWhiteStream = File.Open(tbFile, FileMode.Create, FileAccess.Write);
                ShowLog("writting tbFile Header");
                WriteUtf8Text(tbStream, "&<!--@AlvorioTBFile Ver.1.0.0-->");
                WriteUtf8Text(tbStream, "<Doc>");
                WriteXmlSection(tbStream, "CertBase64", certBase64);
                WriteXmlSection(tbStream, "hashMode", hashMode);
                string timeStr = string.Format(StringLookup.StringTable.GetString2(91092));
                ShowLog(timeStr);
                WriteUtf8Text(tbStream, "<Data>");
                // read account orgin source
                byte[] source = new byte[777];
                byte[] target = new byte[1200]; //terget = source*4/3 + 4 + source.length/48
                int countOfOriginal = 0;
                int count = 0;
                long amountOfOriginal = new FileInfo(sourceFile).Length;
                originalFileStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                do
                {
                    // read file to tbFileStream
                    countOfOriginal = originalFileStream.Read(source, 0, 768);
                    if (countOfOriginal == 0)
                        break;
                    count += countOfOriginal;

                    // convert file to Base64
                    countOfOriginal = ComFunction.Base64Enc(source, target, countOfOriginal);
                    tbStream.Write(target, 0, countOfOriginal);
                    tbWhiteStream.Write(target, 0, countOfOriginal);
                } while (count < amountOfOriginal);
                originalFileStream.Close();
                tbWhiteStream.Close();
                WriteUtf8Text(tbStream, "</Data>");

                timeStr = string.Format(StringLookup.StringTable.GetString2(91234));
                ShowLog(timeStr);
                // The opening and closing text come from the string table and wrap ydjgAttribute,
                // and the cleaned ydjg is written between them. This takes the place of the
                // WriteXmlSection call the other methods use for Ydjg.
                WriteUtf8Text(tbStream, StringLookup.StringTable.GetString2(91682) + ydjgAttribute + StringLookup.StringTable.GetString2(91730));
                WriteUtf8Text(tbStream, ydjg.Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Replace("\"", "”"));
                WriteUtf8Text(tbStream, StringLookup.StringTable.GetString2(91738));
                timeStr = string.Format(StringLookup.StringTable.GetString2(91316));
                ShowLog(timeStr);
                WriteXmlSection(tbStream, "Qfw", qfw.Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Replace("\"", "”"));

                timeStr = string.Format(StringLookup.StringTable.GetString2(91384));
                ShowLog(timeStr);

                WriteXmlSection(tbStream, "StampP7Sign", stampP7Sign);
                if (!string.IsNullOrEmpty(whiteStampSign))
                {
                    WriteXmlSection(tbStream, "WhiteStampSign", whiteStampSign);
                }
                WriteXmlSection(tbStream, "TimeStampRec", (timeStampRec).ToString());
                WriteXmlSection(tbStream, "CertP7", certP7);
                WriteXmlSection(tbStream, "SignP7", signP7);
                WriteXmlSection(tbStream, "TimeSignP7", timeSignP7);
                String dateTime = DateTime.Now.ToString("yyyy年MM月dd日HH时mm分ss秒");
                WriteXmlSection(tbStream, "DateTimeOrgin", dateTime);
                WriteXmlSection(tbStream, "Example", example);
                WriteXmlSection(tbStream, "ExampleP7Sign", exampleP7Sign);
                String stampHashValueAfter = ComFunction.HashFile(tbFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(tbFile);
                String temp = EncryptStr("CHANGEME", stampP7Sign);
                WriteXmlSection(tbStream, "CryptedKey", temp);
                WriteXmlSection(tbStream, "DataP7Sign", stampHashValueAfter);
                WriteXmlSection(tbStream, "UUID", uuid);
                string toSign = dateTime + uuid;
                toSign = ComFunction.HashString(toSign);
                WriteXmlSection(tbStream, "UUIDSign", toSign);
                // UUIDSign2 is hashed from the same dateTime followed by uuid2, so both UUID
                // hashes are bound to one DateTimeOrgin value.
                WriteXmlSection(tbStream, "UUID2", uuid2);
                toSign = dateTime + uuid2;
                toSign = ComFunction.HashString(toSign);
                WriteXmlSection(tbStream, "UUIDSign2", toSign);
                WriteUtf8Text(tbStream, "</Doc>");
                tbStream.Flush();
                tbStream.Close();
                ShowLog("create tbFile end");
                return 1;
            }
            catch (Exception err)
            {
                ShowLog("生成InitKG文件时, 服务器抛异常" + err.StackTrace + err.ToString());
                // Rethrowing means no return 0 follows the try block; finally still releases the
                // streams before the exception leaves.
                throw err;
            }
            finally
            {
                // Cleanup is the same as in ExportEncodedFile and runs on success, early return
                // and rethrow alike.
                ReleaseRecordFiles(tbWhiteStream != null ? tbFile : null, originalFileStream, tbWhiteStream, tbStream);
            }
        }
        /// <summary>
        /// Same output as ExportEncodedFile, with no certificate symmetry check, so -1 is never
        /// returned. Results are 1 on success and 0 for empty paths or a caught exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ExportEncodedFileLegacy(String sourceFile, String targetFile, String certBase64, String hashMode, String ydjg, String qfw, String stampP7Sign, String whiteStampSign, int timeStampRec, String certP7, String signP7, String timeSignP7, String example, String exampleP7Sign, String uuid, String reserved)
        {
            FileStream tbStream = null;
            FileStream tbWhiteStream = null;
            FileStream originalFileStream = null;
            String tbFile = null;
            try
            {
                ShowLog("create tbFile start");
                ShowLog("tbFile：");
                if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(targetFile))
                {
                    return 0;
                }
                // With no certificate check, the files are opened right after the path test, even
                // when qfw is non-empty.
                ShowLog("tbFile：" + targetFile);
                tbFile = targetFile + ".tbsign";
                tbStream = File.Open(targetFile, FileMode.Create, FileAccess.Write);
                tbWhiteStream = File.Open(tbFile, FileMode.Create, FileAccess.Write);
                ShowLog("writting tbFile Header");
                WriteUtf8Text(tbStream, "&<!--@AlvorioTBFile Ver.1.0.0-->");
                WriteUtf8Text(tbStream, "<Doc>");
                WriteXmlSection(tbStream, "CertBase64", certBase64);
                WriteXmlSection(tbStream, "hashMode", hashMode);
                string timeStr = string.Format(StringLookup.StringTable.GetString2(91092));
                ShowLog(timeStr);
                WriteUtf8Text(tbStream, "<Data>");
                // read account orgin source
                byte[] source = new byte[777];
                byte[] target = new byte[1200]; //terget = source*4/3 + 4 + source.length/48
                int countOfOriginal = 0;
                int count = 0;
                long amountOfOriginal = new FileInfo(sourceFile).Length;
                originalFileStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                do
                {
                    // read file to tbFileStream
                    countOfOriginal = originalFileStream.Read(source, 0, 768);
                    if (countOfOriginal == 0)
                        break;
                    count += countOfOriginal;

                    // convert file to Base64
                    countOfOriginal = ComFunction.Base64Enc(source, target, countOfOriginal);
                    tbStream.Write(target, 0, countOfOriginal);
                    tbWhiteStream.Write(target, 0, countOfOriginal);
                } while (count < amountOfOriginal);
                originalFileStream.Close();
                tbWhiteStream.Close();
                WriteUtf8Text(tbStream, "</Data>");

                timeStr = string.Format(StringLookup.StringTable.GetString2(91234));
                ShowLog(timeStr);
                WriteXmlSection(tbStream, "Ydjg", ydjg.Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Replace("\"", "”"));
                timeStr = string.Format(StringLookup.StringTable.GetString2(91316));
                ShowLog(timeStr);
                WriteXmlSection(tbStream, "Qfw", qfw.Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Replace("\"", "”"));
                timeStr = string.Format(StringLookup.StringTable.GetString2(91384));
                ShowLog(timeStr);

                WriteXmlSection(tbStream, "StampP7Sign", stampP7Sign);
                if (!string.IsNullOrEmpty(whiteStampSign))
                {
                    WriteXmlSection(tbStream, "WhiteStampSign", whiteStampSign);
                }
                WriteXmlSection(tbStream, "TimeStampRec", (timeStampRec).ToString());
                WriteXmlSection(tbStream, "CertP7", certP7);
                WriteXmlSection(tbStream, "SignP7", signP7);
                WriteXmlSection(tbStream, "TimeSignP7", timeSignP7);
                String dateTime = DateTime.Now.ToString("yyyy年MM月dd日HH时mm分ss秒");
                WriteXmlSection(tbStream, "DateTimeOrgin", dateTime);
                WriteXmlSection(tbStream, "Example", example);
                WriteXmlSection(tbStream, "ExampleP7Sign", exampleP7Sign);
                // As in the other methods, the side file is closed before this hash, and the hash
                // is written after the signing fields.
                String stampHashValueAfter = ComFunction.HashFile(tbFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(tbFile);
                String temp = EncryptStr("CHANGEME", stampP7Sign);
                WriteXmlSection(tbStream, "CryptedKey", temp);
                WriteXmlSection(tbStream, "DataP7Sign", stampHashValueAfter);
                WriteXmlSection(tbStream, "UUID", uuid);
                string toSign = dateTime + uuid;
                toSign = ComFunction.HashString(toSign);
                WriteXmlSection(tbStream, "UUIDSign", toSign);
                WriteUtf8Text(tbStream, "</Doc>");
                tbStream.Flush();
                tbStream.Close();
                ShowLog("create tbFile end");
                return 1;
            }
            catch (Exception err)
            {
                ShowLog("生成InitKG文件时, 服务器抛异常" + err.StackTrace + err.ToString());
            }
            finally
            {
                ReleaseRecordFiles(tbWhiteStream != null ? tbFile : null, originalFileStream, tbWhiteStream, tbStream);
            }
            return 0;
        }

        #endregion

        #endregion
    }
}
