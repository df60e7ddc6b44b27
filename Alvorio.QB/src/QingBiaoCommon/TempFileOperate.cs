using System;
using System.IO;
using Mono.Data.Sqlite;
using System.Diagnostics;

using log4net;

using Util = Alvorio.ZTBIntelligentEvaluation.Common;

namespace Alvorio.QB.QingBiaoCommon
{
    /// <summary>
    /// Temp files go under BaseDirectory\temp\&lt;name&gt;\&lt;guid&gt;\; nothing in this class
    /// deletes them.
    /// </summary>
    public class TempFileOperate
    {
        private static ILog logger;

        public string appDoMainPath;

        static TempFileOperate()
        {
            logger = LogManager.GetLogger(typeof(TempFileOperate));
        }

        public TempFileOperate()
        {
            appDoMainPath = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// 获取应用程序临时文件夹
        /// </summary>
        /// <param name="tempFileName"></param>
        /// <returns></returns>
        public string GetTempFilePath(string tempFileName)
        {
            // A new GUID on each call gives every call its own folder; for "db2" the result is
            // base + "temp\db2\" + guid + "\", with a trailing backslash.
            string tempUrl = appDoMainPath + "temp\\" + tempFileName + "\\" + System.Guid.NewGuid() + "\\";
            if (!Directory.Exists(tempUrl))
            {
                Directory.CreateDirectory(tempUrl);
            }
            return tempUrl;
        }

        /// <summary>
        /// 复制数据库文件
        /// </summary>
        /// <returns></returns>
        public string GetTempDB2Path()
        {
            try
            {
                // The folder was just created, so the file never exists yet and the copy runs on
                // every call; the doubled backslash is accepted by Windows paths.
                string tempDB2 = GetTempFilePath("db2") + "\\" + "db2.mdb";
                if (!File.Exists(tempDB2))
                    Alvorio.ZTB.Core.ImportCommon.CopyDB2(tempDB2);
                return tempDB2;
            }
            catch (Exception ex)
            {
                Util.Log.Write2LogFiles("放数据库临时文件失败" + ex.Message + Environment.NewLine + ex.StackTrace);
                // "" is the failure signal, and callers must check for it.
                return "";
            }
        }

        public string GetDB3Path()
        {
            try
            {
                string tempDB3 = GetTempFilePath("db3") + "\\" + "db3.db3";
                if (!File.Exists(tempDB3))
                {
                    File.WriteAllBytes(tempDB3, Alvorio.QB.Properties.Resources.DatabaseBytes);
                }
                return tempDB3;
            }
            catch (Exception ex)
            {
                Util.Log.Write2LogFiles("放数据库临时文件失败" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        #region mdb表中字段为备注的文件获得方法

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="copyFilePath">文件名称</param>
        /// <param name="fileType">存放的临时文件夹</param>
        /// <returns></returns>
        public string CopyFile(string copyFilePath, string fileType)
        {
            try
            {
                string bowName = Path.GetFileName(copyFilePath);
                string copyToPath = GetTempFilePath(fileType) + bowName;
                // A null from readFile makes WriteAllBytes throw, which the catch turns into "".
                File.WriteAllBytes(copyToPath, readFile(copyFilePath));
                return copyToPath;
            }
            catch (Exception ex)
            {
                Util.Log.Write2LogFiles("生成" + fileType + "文件失败" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// 字节类型的读取文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public byte[] readFile(string path)
        {
            GC.Collect();
            // This constructor sits outside the try, so a missing or locked file throws to the
            // caller.
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] bytes = null;
            try
            {
                // The int cast limits files to under 2 GB; larger lengths make the allocation
                // throw and the method returns null.
                bytes = new byte[(int)fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();
            }
            catch (Exception ex)
            {
                Util.Log.Write2LogFiles("复制熟悉文件失败" + ex.Message + Environment.NewLine + ex.StackTrace);
                return null;
            }
            finally
            {
                fs.Close();
            }
            return bytes;
        }

        /// <summary>
        /// 文件转成流
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Stream FileToStream(string fileName)
        {
            //将文件转为字节数组
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            // The whole file is loaded into memory and the handle released before returning; the
            // MemoryStream starts at position 0 and the caller owns it.
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();
            Stream stream = new MemoryStream(bytes);
            return stream;
        }
        #endregion
    }
}
