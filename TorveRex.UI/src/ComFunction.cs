using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace TorveRex.UI
{
    /// <summary>
    /// The helpers of the standard pages (written for the build: 024's pages, in namespaces under
    /// TorveRex.UI, call ComFunction, one of them on an instance, new ComFunction().CheckQDXML, which
    /// 019's static TorveRex.Bizlogic.ComFunction can't be; the first commit holds no copy). Only the
    /// members the pages call; those 019's ComFunction has hand on to it (the pages' own namespace
    /// finds this class before their using of TorveRex.Bizlogic).
    /// </summary>
    public class ComFunction
    {
        /// <summary>
        /// The file dialogs' FileOk: a picked file that can't be read (held open by another
        /// program) is refused with a message and the dialog stays open.
        /// </summary>
        public static void FileDialog_FileOk(object sender, CancelEventArgs e)
        {
            FileDialog dialog = sender as FileDialog;
            if (dialog == null)
            {
                return;
            }
            foreach (string file in dialog.FileNames)
            {
                try
                {
                    using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                    }
                }
                catch (Exception ex)
                {
                    Bizlogic.Common.MsgBoxA.ShowWarning("文件无法读取，请关闭打开该文件的程序后重试！\r\n" + file + "\r\n" + ex.Message);
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>Whether the network is up (019's ComFunction.IsNetConnect).</summary>
        public static bool IsNetConnect()
        {
            return Bizlogic.ComFunction.IsNetConnect();
        }

        /// <summary>The time server's time (019's ComFunction.DataStandardTime).</summary>
        public static DateTime DataStandardTime(int timeoutSeconds)
        {
            return Bizlogic.ComFunction.DataStandardTime(timeoutSeconds);
        }

        /// <summary>Waits the given milliseconds, the window still answering (019's ComFunction.Delay).</summary>
        public static void Delay(int milliseconds)
        {
            Bizlogic.ComFunction.Delay(milliseconds);
        }

        /// <summary>Whether the PDF is encrypted (opening or other rights need a password).</summary>
        public static bool CheckPDFHasPassword(string pdfPath)
        {
            try
            {
                iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(pdfPath);
                try
                {
                    return reader.IsEncrypted();
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (iTextSharp.text.exceptions.BadPasswordException)
            {
                return true;
            }
        }

        /// <summary>Whether the file is read-only.</summary>
        public static bool CheckFileAttributes(string filePath)
        {
            return (File.GetAttributes(filePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }

        /// <summary>A time stamp for GetSpanSecond.</summary>
        public static long GetStartTick()
        {
            return Stopwatch.GetTimestamp();
        }

        /// <summary>The seconds since the time stamp.</summary>
        public static double GetSpanSecond(long startTick)
        {
            return (Stopwatch.GetTimestamp() - startTick) / (double)Stopwatch.Frequency;
        }

        /// <summary>
        /// Checks a bid's bill of quantities (XML) against the XSD rules of its standard (xsdCode)
        /// through 004's XSDCheckHelper, which runs the XSD plug-in (XSD\XSDHelper.dll); "" when the
        /// bill passes, else the plug-in's messages.
        /// </summary>
        public string CheckQDXML(Bizlogic.TBContext context, string xmlPath, string xsdCode, string projectType, string biaoDuanType, string useZBTempCode)
        {
            return Alvorio.XSDHelper.Bizlogic.XSDCheckHelper.XsdCheck("", "", "", xmlPath, "", "", context.Area, xsdCode, projectType, biaoDuanType).Trim();
        }


        #region The bid-information confirmation (BiaoShuInfoConfirm)
        /// <summary>
        /// The word that marks a remark row of the bid-opening summary (its name holds it): such a
        /// row may stay empty.
        /// </summary>
        public const string RemarkFilterName = "备注";

        /// <summary>
        /// The value types of the bid-opening summary's fields (TBYiLanBiao.Type, from the tender's
        /// KBInfo Type attribute): 0 a text, 1 a number.
        /// </summary>
        public static class BiaoShuDataType
        {
            public const string String = "0";
            public const string Number = "1";
        }

        /// <summary>
        /// Whether the file is zlib-compressed: a zlib header (RFC 1950: deflate method, header check
        /// divisible by 31) at its start or after a four-byte length, as DotZLib.Decompress takes it.
        /// </summary>
        public static bool IsZlibFile(string filePath)
        {
            byte[] head = new byte[6];
            int n;
            using (FileStream fs = File.OpenRead(filePath))
            {
                n = fs.Read(head, 0, head.Length);
            }
            return (n >= 2 && IsZlibHeader(head[0], head[1])) || (n >= 6 && IsZlibHeader(head[4], head[5]));
        }

        private static bool IsZlibHeader(byte cmf, byte flg)
        {
            return (cmf & 0x0F) == 8 && ((cmf << 8) + flg) % 31 == 0;
        }
        #endregion

        #region The bid-file page (024's GenTouBiaoFile)
        /// <summary>A note of files the program still needs (019's ComFunction.GetRepositoryFile); "" when none.</summary>
        public static string GetRepositoryFile()
        {
            return Bizlogic.ComFunction.GetRepositoryFile();
        }

        /// <summary>A project code or name made fit for a file or folder name: the characters a file name may not hold become "_" (019's ComFunction.ReplaceAndSubFileName, uncut).</summary>
        public static string ReplaceFileName(string name)
        {
            return Bizlogic.ComFunction.ReplaceAndSubFileName(name, int.MaxValue);
        }

        /// <summary>A name escaped for the bid file's XML (019's ComFunction.ReplaceZhunYiFileName).</summary>
        public static string ReplaceZhunYiFileName(string name)
        {
            return Bizlogic.ComFunction.ReplaceZhunYiFileName(name);
        }

        /// <summary>The hash (MD5, as hex) of the bytes: the bid file's type code from the program's version.</summary>
        public static string ComputeHashString(byte[] data)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
            }
        }

        /// <summary>Whether another program holds the file open (003's PDFOperate.IsFileOpen).</summary>
        public static bool IsFileOpen(string path)
        {
            return WELVILIA.PDFOperate.IsFileOpen(path);
        }

        /// <summary>Checks the bid file's XML against the region's XSD rules (CheckQDXML); "" when it passes.</summary>
        public static string CheckGenTBXML(Bizlogic.TBContext context, string xmlPath, string xsdCode, string projectType, string biaoDuanType, string useZBTempCode)
        {
            return new ComFunction().CheckQDXML(context, xmlPath, xsdCode, projectType, biaoDuanType, useZBTempCode);
        }

        /// <summary>Starts a program through the shell (019's ComFunction.CallAppExRun).</summary>
        public static void CallAppExRun(string fileName, string arguments)
        {
            Bizlogic.ComFunction.CallAppExRun(fileName, arguments, true);
        }

        /// <summary>Waits, up to the given tries of 100 ms, until the folder just deleted is gone.</summary>
        public static void ContinueDirectoryNotExists(string path, int times)
        {
            for (int i = 0; i < times && Directory.Exists(path); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
        }
        #endregion
    }
}
