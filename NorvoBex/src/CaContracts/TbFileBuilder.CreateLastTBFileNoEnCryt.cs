/*
 * Writes a TB file as UTF-8 markup: opening text, item and certificate sections, then the source
 * file encoded chunk by chunk with ComFunction.Base64Enc, then signature, certificate, date, unit,
 * machine-key, hash and check sections. Each encoded chunk goes both to the output and to a
 * temporary copy, so the encoded body alone can be hashed afterwards and the copy then deleted.
 * Tags and fixed texts come from the string table. The method returns one string-table value on
 * success and another on failure, after it removes any partial files.
 */
using System;
using System.IO;

using NorvoBex;

using log4net;
using ThoughtWorks.QRCode.Codec;
using CaContracts;
namespace CaContracts
{
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        public override string CreateLastTBFileNoEnCryt(
               string strSourceFile,
                string strFileName,
                string strCertB64,
                short iFileType,
                string strItemCode,
                string strItemName,
                string strStartDate,
                string strEndDate,
                string strMachKey,
                string strAdditionalData,
                string strAdditionalData2
                )
        {
            string strMsg;
            // Starts null so the catch block can tell whether the temporary file was ever named.
            string strB64TempFile = null;
            FileStream tbStream = null;
            FileStream b64Stream = null;
            byte[] readBuffer;
            byte[] encodeBuffer;
            int count;
            int totalRead;
            long fileLength;
            FileStream sourceStream = null;
            string fileSign;
            string certContent;
            string certEncrypt;
            string certContext;
            string unitName;
            string createTime;
            string fileHash;
            string checkData;
            string encryptedCheck;
            DateTime now;
            string result;
            try
            {
                strMsg = string.Format(StringTable.StringTable.GetString2(84732), new object[0]);
                ShowLog(strMsg);
                strB64TempFile = strFileName + StringTable.StringTable.GetString2(84834);
                // FileMode.Create truncates an existing output file, so a failed run never leaves
                // old content mixed with new.
                tbStream = File.Open(strFileName, FileMode.Create, FileAccess.Write);
                // The temporary copy gets exactly the bytes written to the output body, so its
                // hash later matches the encoded body in the output.
                b64Stream = File.Open(strB64TempFile, FileMode.Create, FileAccess.Write);
                ShowLog(StringTable.StringTable.GetString2(84846));
                WriteUtf8Text(tbStream, StringTable.StringTable.GetString2(84862));
                WriteUtf8Text(tbStream, StringTable.StringTable.GetString2(84946));
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85078), strItemCode);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85108), strItemName);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85168), GetCertSN());
                strMsg = string.Format(StringTable.StringTable.GetString2(85200), new object[0]);
                ShowLog(strMsg);
                WriteUtf8Text(tbStream, StringTable.StringTable.GetString2(85254));

                // Each read fills only the first 768 bytes. 768 is a multiple of three, so if the
                // encoder is standard Base64, every full chunk becomes 1024 characters with no
                // padding in the middle of the stream. That fits in the 1200-byte buffer.
                readBuffer = new byte[777];
                encodeBuffer = new byte[1200];
                count = 0;
                totalRead = 0;
                // The length is taken before the file is opened and is the loop's stop point. An
                // empty file gives 0, the first Read returns 0, and the loop breaks at once with
                // an empty body.
                fileLength = new FileInfo(strSourceFile).Length;
                // FileShare.ReadWrite lets the source stay open in other processes while it is
                // read.
                sourceStream = File.Open(strSourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                do
                {
                    count = sourceStream.Read(readBuffer, 0, 768);
                    if (count == 0)
                    {
                        break;
                    }
                    totalRead += count;
                    // The count returned here replaces the read count, so the two writes below
                    // copy only the encoded bytes.
                    count = ComFunction.Base64Enc(readBuffer, encodeBuffer, count);
                    tbStream.Write(encodeBuffer, 0, count);
                    b64Stream.Write(encodeBuffer, 0, count);
                } while (totalRead < fileLength);
                sourceStream.Close();
                // The copy is closed here, before it is hashed below, so all of its bytes are on
                // disk when the hash is taken.
                b64Stream.Close();

                WriteUtf8Text(tbStream, StringTable.StringTable.GetString2(85412));
                strMsg = string.Format(StringTable.StringTable.GetString2(85492), new object[0]);
                ShowLog(strMsg);

                // The signature covers the raw source file, not its encoded form.
                fileSign = SignFileWithSha1(strSourceFile, iFileType);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85630), fileSign);
                certContent = ComFunction.GetCertContent(strCertB64);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85724), certContent);
                certEncrypt = GetCertEncrypt();
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85766), certEncrypt);
                certContext = GetCertConext();
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85808), certContext);
                // This section is always written with empty content.
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85836), "");
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85914), strStartDate);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85938), strEndDate);
                unitName = GetCertUnitName();
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(85966), unitName);

                now = DateTime.Now;
                createTime = now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86028), createTime);

                // The current machine key is combined with the creation time so the hash below is
                // tied to both this machine and this moment.
                strMsg = GetCurrentMachineKey();
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86052), GetCurrentMachineKey());
                strMsg = createTime + strMsg;
                strMsg = ComFunction.HashString(strMsg);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86076), strMsg);

                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86108), strMachKey);
                // The caller's machine key gets the same treatment: it is joined to the creation
                // time and hashed.
                strMsg = createTime + strMachKey;
                strMsg = ComFunction.HashString(strMsg);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86126), strMsg);

                // The hash covers only the encoded body, taken from the temporary copy. The copy
                // is then deleted right away.
                fileHash = ComFunction.HashFile(strB64TempFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(strB64TempFile);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86230), fileHash);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));

                // Joins the body hash, file signature, both dates and the unit name with one
                // string-table separator, adds a string-table suffix, and encrypts the result into
                // a single check section.
                checkData = fileHash + StringTable.StringTable.GetString2(68794) + fileSign
                    + StringTable.StringTable.GetString2(68794) + strStartDate
                    + StringTable.StringTable.GetString2(68794) + strEndDate
                    + StringTable.StringTable.GetString2(68794) + unitName
                    + StringTable.StringTable.GetString2(86272);
                encryptedCheck = EncryptStr(StringTable.StringTable.GetString2(86306), checkData);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86338), encryptedCheck);

                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86356), strAdditionalData);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86376), strAdditionalData2);
                // The additional data is bound to the creation time the same way the machine keys
                // are.
                strMsg = createTime + strAdditionalData + strAdditionalData2;
                strMsg = ComFunction.HashString(strMsg);
                WriteXmlSection(tbStream, StringTable.StringTable.GetString2(86402), strMsg);

                WriteUtf8Text(tbStream, StringTable.StringTable.GetString2(86436));
                // Flushing and closing before the success message means the file is complete when
                // success is reported.
                tbStream.Flush();
                tbStream.Close();
                ShowLog(StringTable.StringTable.GetString2(87864));
                result = StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                // Each stream is disposed before its file is deleted. Deleting an already removed
                // temporary file does not throw, so a failure after the earlier delete is handled
                // too.
                ShowLog(StringTable.StringTable.GetString2(86994) + ex.StackTrace + ex.ToString());
                sourceStream?.Dispose();
                b64Stream?.Dispose();
                tbStream?.Dispose();
                // A file is deleted only if its stream was opened, so files this call never
                // created are left alone.
                if (b64Stream != null)
                {
                    File.Delete(strB64TempFile);
                }
                if (tbStream != null)
                {
                    File.Delete(strFileName);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            return result;
        }
    }
}
