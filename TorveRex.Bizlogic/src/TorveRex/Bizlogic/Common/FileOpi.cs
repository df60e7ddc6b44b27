/*
 * File helpers: an existence check, move, delete with retries, copy with progress for large files,
 * hashing, picking a free file name, writing bytes, detecting files held open and formatting
 * sizes. Most members are static. Copy is an instance method because it raises OnProgressChanged,
 * so listeners must subscribe on the same object, normally Instance, that performs the copy. Move
 * depends on Delete to clear an existing destination, and Delete throws after a third failed
 * attempt.
 */
using NorvoBex;
using TorveRex.Bizlogic.Common;
using ZaldaLio.Common;
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using Newtonsoft.Json;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// 文件操作类，包括复制，删除，查重名
    /// </summary>
    public class FileOpi
    {
        static private FileOpi m_instance;

        /// <summary>
        /// Created on first access and then reused; its only state is the event's subscriber list.
        /// </summary>
        static public FileOpi Instance
        {
            get
            {
                if (m_instance == null) m_instance = new FileOpi();
                return m_instance;
            }
        }


        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="TmpPath">路径名</param>
        /// <returns>返回true表示存在</returns>
        static public bool Exists(string TmpPath)
        {
            // A null or empty path returns false without touching the disk.
            if (string.IsNullOrEmpty(TmpPath)) return false;
            if (File.Exists(TmpPath))
                return true;
            else
            {
                return false;
            }
        }




        /// <summary>
        /// Copy fills in only message and CurrentVal, a percentage from 0 to 100; the other
        /// parameters keep their defaults.
        /// </summary>
        public delegate void ProgressChangeDelegate(string message, decimal CurrentVal, string batchMsg="", int currentStep=-1, bool state=false);
        public event ProgressChangeDelegate OnProgressChanged;


        #region 文件操作

       

        public static bool Move(string sourceFileName, string destFileName)
        {
            if (!File.Exists(sourceFileName)) return false;
            // File.Move does not replace an existing file, so the destination is removed first. If
            // Delete gives up it throws, and nothing is moved.
            if (File.Exists(destFileName)) Delete(destFileName);
            File.Move(sourceFileName, destFileName);
            return true;
        }

        /// <summary>
        /// 文件删除
        /// </summary>
        /// <param name="TmpPath"></param>
        public static void Delete(string TmpPath)
        {

            if (File.Exists(TmpPath))
            {
                int i = 0;
                // Makes up to three attempts. After each failure it waits 100 ms and clears a
                // read-only flag, then retries; a failure on the third attempt rethrows that
                // attempt's exception. A missing file is a no-op.
                while(i++ < 3)
                {
                    try
                    {
                        File.Delete(TmpPath);
                    }
                    catch (Exception ex)
                    {
                        Thread.Sleep(100);
                        try
                        {
                            if ((File.GetAttributes(TmpPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(TmpPath, FileAttributes.Normal);

                            }
                        }
                        catch(Exception)
                        {
                        }
                        if (i == 3) throw ex;
                        continue;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="sourceFileName">原始路径</param>
        /// <param name="destFileName">目标路径</param>
        /// <param name="overwrite">是否强制复盖</param>
        /// <returns>返回true表示保存成功</returns>
        public bool Copy(string sourceFileName, string destFileName, bool overwrite = false)
        {
            // FileInfo.Length throws when the source does not exist, so a missing source raises an
            // exception instead of returning false.
            FileInfo fileInfo = new FileInfo(sourceFileName);

            // 标书大小为200M
            bool isSmallFile = fileInfo.Length <= (200 * 1024 * 1024L);
            // Files up to 209,715,200 bytes (200 × 1024 × 1024) go through File.Copy. That path
            // always overwrites whatever overwrite says, returns true and raises no progress
            // event.
            if (isSmallFile)
            {
                File.Copy(sourceFileName, destFileName, true);
                return true;
            }
            else
            {
                // The large-file path opens the target with FileMode.CreateNew, which fails if the
                // file exists. Without overwrite, an existing target makes Copy log the error and
                // return false.
                if (overwrite) Delete(destFileName);
                try
                {
                    // Copies in 10,485,760-byte blocks, so memory use stays fixed whatever the
                    // file size.
                    byte[] buffer = new byte[10 * 1024 * 1024];
                    using (FileStream fs = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (FileStream writeStream = new FileStream(destFileName, FileMode.CreateNew, FileAccess.Write))
                        {
                            long totalReadLength = 0;
                            int length = 0;
                            while ((length = fs.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                totalReadLength += length;
                                // Percentage of bytes copied so far: for a 314,572,800-byte file,
                                // the first full block gives 10,485,760 × 100 / 314,572,800 ≈
                                // 3.33.
                                decimal curVal = (decimal)((totalReadLength * 100.0) / fileInfo.Length);
                                writeStream.Write(buffer, 0, length);
                                if (OnProgressChanged != null) OnProgressChanged("文件保存中...", curVal);
                            }
                            writeStream.Close();
                        }
                        fs.Close();
                    }
                    return true;
                }
                catch (Exception exp)
                {
                    Golobal.Log.Error("复制文件失败：", exp);
                    return false;
                }
                finally
                {
                    // Runs on success and on failure, so listeners always get a final 100 with an
                    // empty message when the large-file path ends.
                    if (OnProgressChanged != null)

                        OnProgressChanged("", 100);


                }
            }
        }

        /// <summary>
        /// 文件内容哈希
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public static string HashFile(string strFileName)
        {
            // Hashing is delegated to ComFunction.HashFile, using the mode that
            // CryptData.GetFileHashMode returns for the default HashMode value.
            return ComFunction.HashFile(strFileName, (NorvoBex.AlvorioCAType.EpCreateTBFileHashMode)CryptData.GetFileHashMode(default(CryptData.HashMode)));
        }



        /// <summary>
        /// 取得一个对话可用的文件名，例如，传进来xxx.doc,如有相同文件名存在，则返回xxx(1).doc
        /// </summary>
        /// <param name="AbsoluteFullFileName">带路径的文件名</param>
        /// <returns>可用的文件名</returns>
        static public string GetAvailableFileName(string AbsoluteFullFileName)
        {
            FileInfo TmpF = new FileInfo(AbsoluteFullFileName);
            string FileNameWithOutExt = TmpF.Name;
            // The base name is everything before the last dot, or the whole name when there is
            // none. Bases longer than 50 characters are cut to 50, and the shortened path is the
            // one checked.
            if (TmpF.Name.LastIndexOf('.') > 0)
            {
                FileNameWithOutExt = TmpF.Name.Substring(0, TmpF.Name.LastIndexOf('.'));
            }
            if (FileNameWithOutExt.Length > 50)
            {
                FileNameWithOutExt = FileNameWithOutExt.Substring(0, 50);
                AbsoluteFullFileName = Path.Combine(TmpF.DirectoryName, FileNameWithOutExt + TmpF.Extension);
                TmpF = new FileInfo(AbsoluteFullFileName);
            }
            if (!TmpF.Exists) return AbsoluteFullFileName;
            else
            {
                int i = 0;
                while (true)
                {
                    i++;
                    // Tries (1), (2) and so on until a name is free: if report.doc and
                    // report(1).doc both exist, report(2).doc is returned. The loop has no upper
                    // bound.
                    string TmpFilePath = Path.Combine(TmpF.DirectoryName, FileNameWithOutExt + "(" + i.ToString() + ")" + TmpF.Extension);
                    if (!File.Exists(TmpFilePath)) return TmpFilePath;
                }
            }
        }

        /// <summary>
        /// byte数组写入文件流
        /// </summary>
        /// <param name="pReadByte">byte[]数据</param>
        /// <param name="fileName">写入文件的路径</param>      
        /// <returns></returns>
        public static bool WriteByteToFile(byte[] pReadByte, string fileName)
        {
            FileStream pFileStream = null;
            try
            {
                // FileMode.Create replaces any existing file. Any exception, including one from a
                // null array, turns into false, and the stream is closed in finally either way.
                pFileStream = new FileStream(fileName, FileMode.Create);
                pFileStream.Write(pReadByte, 0, pReadByte.Length);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (pFileStream != null)
                    pFileStream.Close();
            }
            return true;
        }


        #endregion


        /// <summary>
        /// 多文件是否被占用
        /// </summary>
        /// <param name="techFilePath"></param>
        /// <returns></returns>
        public static bool IsFileOccupied(string[] techFilePath)
        {
            foreach (var tp in techFilePath)
            {
                if (!File.Exists(tp))
                {
                    break;
                }
                FileStream s = null;
                try
                {
                    // FileShare.None fails while any other handle has the file open. An open
                    // failure of any kind is therefore reported as occupied and ends the scan.
                    s = new FileStream(tp, FileMode.Open, FileAccess.Read, FileShare.None);
                }
                catch
                {
                    return true;
                }
                finally
                {
                    if (s != null)
                        s.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// 文件大小转换成KB/MB
        /// </summary>
        /// <param name="FileSize"></param>
        /// <returns></returns>
        public static string getFileSizeStr(long FileSize)
        {
            string tmpFileSize = "";
            // Thresholds are 1024³, 1024² and 1024 bytes. Results keep up to two decimals without
            // trailing zeros, so 1536 gives 1.5KB and 1048576 gives 1MB, and the decimal separator
            // follows the current culture.
            if (FileSize >= 1073741824)
            {
                tmpFileSize = (((FileSize * 1.00) / 1024) / 1024 / 1024).ToString("0.##") + "GB";
            }
            else if (FileSize >= 1048576)
            {
                tmpFileSize = (((FileSize * 1.00) / 1024) / 1024).ToString("0.##") + "MB";
            }
            else if (FileSize >= 1024)
            {
                tmpFileSize = ((FileSize * 1.00) / 1024).ToString("0.##") + "KB";
            }
            else
            {
                tmpFileSize = FileSize.ToString() + "B";
            }
            return tmpFileSize;
        }
    }
}
