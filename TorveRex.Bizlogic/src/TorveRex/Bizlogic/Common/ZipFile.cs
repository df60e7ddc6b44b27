/*
 * Zips and unzips files with SharpZipLib, falling back to a bundled WinRAR executable when the
 * library fails, and reports progress through one shared instance. MakeZipFile expands the inputs,
 * writes entries named relative to routePath, and on error deletes the partial archive and calls
 * Rar. UnZipFile streams entries into unzipPath, skipping names that would escape it or lack an
 * allowed extension, and on error cleans up and calls UnRar. Both send percentages through
 * DoProcess to OnProgressChanged and finish with 100. Because Instance is one shared object, every
 * subscriber receives progress from every caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ElnoLia;

namespace TorveRex.Bizlogic.Common
{
    public class ZipFile
    {
        /// <summary>
        /// 定义委托
        /// </summary>
        public delegate void ProgressChangeDelegate(string message, decimal CurrentVal, string batchMsg = "", int currentStep = -1, bool state=false);
      
        /// <summary>
        /// 定义事件
        /// </summary>
        public event ProgressChangeDelegate OnProgressChanged;

        /// <summary>
        /// Values above 100 are dropped rather than clamped. Only message and value are passed, so
        /// batchMsg, currentStep and state keep their delegate defaults for every event raised
        /// here.
        /// </summary>
        protected void DoProcess(string msg, decimal CurrentVal)
        {
            if (CurrentVal > 100) return;
            if (OnProgressChanged != null)
                OnProgressChanged(msg, CurrentVal);
        }

        private static ZipFile m_instance = null;
        /// <summary>
        /// 获取压缩解压缩文件组件实例
        /// </summary>
        /// <returns></returns>
        public static ZipFile Instance
        {
            get
            {
                // The instance is created lazily on first access and then shared by every caller,
                // along with its OnProgressChanged subscribers.
                if (m_instance == null)
                    m_instance = new ZipFile();
                return m_instance;
            }
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="routePath">根路径</param>
        /// <param name="filenameToZip">要压缩的文件或者文件夹（完整路径）</param>
        /// <param name="Zipedfiledname">压缩后要保存的文件名称（完整路径+zip文件名）</param>
        ///  <param name="CompressionLevel">压缩等级 0(无压缩)-- 9（压缩比大）</param>
        /// <param name="password">压缩密码</param>
        /// <param name="comment">文件备注</param>
        /// <returns></returns>
        public string MakeZipFile(string routePath, string[] filenameToZip, string Zipedfiledname, int CompressionLevel, string password, string comment, bool IsNeedRar = true, bool IsUnicodeText = false)
        {
            // DoEvents processes pending UI messages before the blocking work begins.
            Application.DoEvents();
            GC.Collect();
            FileStream ZipFileStream = null;
            ZipOutputStream ZipStream = null;
            FileStream ObjFileStream = null;
            try
            {
                // The target must be a drive-letter, UNC or "/"-rooted path, otherwise it is deleted
                // and an error message returned. A return of "" means success, and is also returned after
                // the fallback runs.
                Regex r = new Regex(@"^(/|(([a-zA-Z]:)|(\\{2}\w+)\$?)(\\(\w[\w   ]*.*)))");
                if (!r.Match(Zipedfiledname).Success)
                {
                    File.Delete(Zipedfiledname);
                    return "压缩文件的路径有误!";
                }

                // Every input is passed to DirectoryOpi.GetListFiles, which receives the list by
                // ref. A folder path itself is removed first, so what the archive holds for a
                // folder is whatever that call adds.
                List<string> allZipPathName = new List<string>(filenameToZip);
                foreach (string pathToZip in filenameToZip)
                {
                    if (Directory.Exists(pathToZip))
                    {
                        allZipPathName.Remove(pathToZip);
                    }
                    DirectoryOpi.GetListFiles(pathToZip, ref allZipPathName);
                }

                // FileMode.Create overwrites any existing archive at that path.
                using (ZipFileStream = File.Open(Zipedfiledname, FileMode.Create))
                {
                    using (ZipStream = new ZipOutputStream(ZipFileStream))
                    {
                        // Password and comment are applied only when non-empty. SetLevel takes 0
                        // (store only) to 9 (smallest output).
                        if (password != null && password.Length > 0)
                        {
                            ZipStream.Password = password;
                        }
                        if (comment != null && comment.Length > 0)
                        {
                            ZipStream.SetComment(comment);
                        }
                        ZipStream.SetLevel(CompressionLevel);
                        string filename = "";
                        for (int i = 0; i < allZipPathName.Count; i++)
                        {
                            filename = allZipPathName[i];
                            if (Directory.Exists(filename))
                            {
                                // Entry names are the full path minus routePath's length, so every
                                // input must start with routePath. For example, routePath
                                // "D:\work\" and "D:\work\a\b.doc" give "a\b.doc". Folders get a
                                // trailing "/" so the zip records them as directory entries.
                                ZipEntry Temp = new ZipEntry(filename.Substring(routePath.Length)+"/");
                                ZipStream.PutNextEntry(Temp);
                            }
                            else
                            {
                                using (ObjFileStream = File.OpenRead(filename))
                                {
                                    long fileSize = ObjFileStream.Length;
                                    ZipEntry ZipEntry = new ZipEntry(filename.Substring(routePath.Length));
                                    ZipEntry.DateTime = DateTime.Now;
                                    ZipEntry.Size = fileSize;
                                    ZipEntry.IsUnicodeText = IsUnicodeText;
                                    ZipStream.PutNextEntry(ZipEntry);
                                    if (!r.Match(Zipedfiledname).Success)
                                    {
                                        File.Delete(Zipedfiledname);
                                        return "压缩文件目标路径不存在!";
                                    }

                                    // Each file is copied through a 5 MB buffer. The final Read
                                    // returns 0, which writes nothing and ends the loop.
                                    byte[] buff = new byte[5 * 1024 * 1024];
                                    int read = 0;
                                    long tmpReading = 0;
                                    do
                                    {
                                        read = ObjFileStream.Read(buff, 0, buff.Length);
                                        ZipStream.Write(buff, 0, read);
                                        tmpReading += read;
                                        // Progress is the share of entries completed. Entry index
                                        // 1 of 4, half read, gives (1 + 0.5) * 100 / 4 = 37.5, and
                                        // empty files report nothing.
                                        if(fileSize != 0)
                                        {
                                            decimal CompleteCount = (decimal)tmpReading / fileSize;
                                            DoProcess("压缩文件中...", ((decimal)i + CompleteCount) * 100 / allZipPathName.Count);
                                        }

                                    } while (read > 0);

                                    ObjFileStream.Close();
                                }
                            }
                        }
                        ZipStream.Finish();
                        ZipStream.Close();
                    }
                    ZipFileStream.Close();
                }
            }
            catch (Exception e)
            {
                // On any failure the partial zip is deleted and, if IsNeedRar, WinRAR retries with
                // the same inputs. The error is returned when no archive exists afterwards, and
                // finally still reports 100.
                Golobal.Log.Error("压缩文件失败：", e);
                File.Delete(Zipedfiledname);
                if (IsNeedRar)
                {
                    Rar(routePath, filenameToZip, Zipedfiledname, password);
                }
                if (!File.Exists(Zipedfiledname))
                {
                    return "压缩文件失败：" + e.Message;
                }
            }
            finally
            {
                // This also runs after the early path-error returns, so subscribers see 100 in
                // those cases too.
                DoProcess("压缩文件已完成，请稍候", 100);
                GC.Collect();
            }
            return "";
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="routePath">根路径</param>
        /// <param name="filenameToZip">要压缩的文件或者文件夹（完整路径）</param>
        /// <param name="Zipedfiledname">压缩后要保存的文件名称（完整路径+zip文件名）</param>
        /// <param name="password">压缩密码</param>
        /// <returns></returns>
        public void Rar(string routePath, string[] filenameToZip, string Zipedfiledname, string password)
        {
            try
            {
                // WinRAR is expected under the application's Driver folder. "A -afzip" adds files
                // into a zip-format archive, with -p<password> when a password is given.
                string BasePath = System.Windows.Forms.Application.StartupPath + @"\Driver\WinRAR.exe";
                string arguments = " A -afzip \"" + Zipedfiledname + "\"";
                if (!string.IsNullOrEmpty(password))
                    arguments = " A -afzip -p" + password + " \"" + Zipedfiledname + "\"";

                foreach (string filePath in filenameToZip)
                {
                    // Inputs are cut to paths relative to routePath, and WinRAR runs with
                    // routePath as its working directory, so stored names are relative to
                    // routePath.
                    arguments += " \"" + filePath.Substring(routePath.Length).ToString() + "\"";
                }

                ProcessStartInfo startInfo = new ProcessStartInfo();

                startInfo.FileName = BasePath;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                startInfo.WorkingDirectory = routePath;
                Process p = new Process();
                p.StartInfo = startInfo;
                p.Start();
                // This blocks until WinRAR exits. The exit code is not read here, so MakeZipFile
                // judges success by whether the archive exists afterwards.
                p.WaitForExit();
                p.Close();
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipFile">需解压的文件</param>
        /// <param name="unzipPath">解压到哪里</param>
        /// <param name="password">zip包密码，不是zip包返回文件的那个密码</param>
        /// <returns></returns>
        public void UnZipFile(string zipFile, string unzipPath, string password = "") 
        {
            UnZipFile(zipFile, unzipPath, null, password);
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipFile">需解压的文件</param>
        /// <param name="unzipPath">解压到哪里</param>
        /// <param name="allowFiles">允许解压的文件类型</param>
        /// <param name="password">zip包密码，不是zip包返回文件的那个密码</param>
        /// <returns></returns>
        public void UnZipFile(string zipFile, string unzipPath, string[] allowFiles,string password)
        {
            // Whether the folder existed beforehand decides the cleanup after a failure: either
            // only files written here are removed, or the whole folder is cleared.
            bool dirExisted = Directory.Exists(unzipPath);
            if (!Directory.Exists(unzipPath))
            {
                Directory.CreateDirectory(unzipPath);
            }
            ArrayList aryLis;
            // A null or empty allowFiles means every entry is extracted. Extensions are compared
            // without the dot and case-sensitively, so "pdf" does not admit "a.PDF".
            if (allowFiles == null)
            {
                aryLis = new ArrayList();
            }
            else
            {
                aryLis = new ArrayList(allowFiles);
            }
            FileStream fs = null;
            ZipInputStream Inputstream = null;
            FileStream outputstream = null;
            List<string> createdFiles = new List<string>();
            try
            {
                // DefaultCodePage is a static library setting, so GBK stays in effect for later
                // zip operations in the process.
                Encoding gbk = Encoding.GetEncoding("gbk");
                ZipConstants.DefaultCodePage = gbk.CodePage;
                fs = new FileStream(zipFile, FileMode.Open, FileAccess.Read);
                Inputstream = new ZipInputStream(fs);
                if(!string.IsNullOrEmpty(password))
                    Inputstream.Password = password;
                ZipEntry theEntry;
                long FileLength = fs.Length;
                int bufferSize = 5 * 1024 * 1024;
                byte[] buff = new byte[bufferSize];
                while ((theEntry = Inputstream.GetNextEntry()) != null)
                {
                    string directoryPath;
                    string filePath;
                    string getExtension;
                    string entryPath = unzipPath + System.IO.Path.DirectorySeparatorChar + theEntry.Name;
                    // Entries whose resolved path lands outside unzipPath, such as "..\x.txt", are
                    // skipped without error.
                    if (!IsInsideFolder(unzipPath, entryPath))
                    {
                        continue;
                    }
                    directoryPath = Path.GetDirectoryName(entryPath);
                    filePath = Path.GetFileName(theEntry.Name);
                    getExtension = Path.GetExtension(theEntry.Name);
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }
                    // An entry name ending in "/" has an empty file name, so only its folder is
                    // created.
                    if (filePath != string.Empty)
                    {
                        if(getExtension.Length > 0)
                            getExtension = getExtension.Substring(1);
                        if (aryLis != null && aryLis.Count > 0 && !aryLis.Contains(getExtension))
                        {
                            continue;
                        }
                        outputstream = File.Create(entryPath);
                        createdFiles.Add(entryPath);
                        while (true)
                        {
                            bufferSize = Inputstream.Read(buff, 0, buff.Length);
                            if(bufferSize > 0)
                            {
                                outputstream.Write(buff, 0, bufferSize);
                                // Progress is Inputstream.Position as a percentage of the archive
                                // file's length.
                                decimal CompleteCount = (decimal)(Inputstream.Position * 100.0 / FileLength);
                                DoProcess("解析文件中...", CompleteCount);
                            }
                            else
                            {
                                break;
                            }
                        }
                        outputstream.Close();
                    }
                }
                Inputstream.Close();
            }
            catch (Exception e)
            {
                // On failure a folder created here is emptied and recreated (in a folder that already
                // existed only the files written here are removed), then WinRAR extracts the whole
                // archive. The allowFiles filter is not passed to WinRAR.
                if (fs != null)
                    fs.Close();
                if (Inputstream != null)
                    Inputstream.Close();
                if (outputstream != null)
                    outputstream.Close();
                Golobal.Log.Error("解压文件失败：" + zipFile, e);
                if (dirExisted)
                {
                    foreach (string created in createdFiles) File.Delete(created);
                }
                else DirectoryOpi.TruncateDirPath(unzipPath, false);
                DirectoryOpi.Exists(unzipPath, true);
                // UnRar's exceptions, including a non-zero WinRAR exit, leave this catch and reach
                // the caller after finally runs.
                UnRar(unzipPath, zipFile, password);
            }
            finally
            {
                if (fs != null)
                    fs.Close();
                if (Inputstream != null)
                    Inputstream.Close();
                if (outputstream != null)
                    outputstream.Close();
                // This is reported even when extraction failed, before any exception propagates.
                DoProcess("解析文件已完成，请稍候", 100);
                GC.Collect();
            }
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // The base folder is normalised to end in exactly one separator, so "C:\out" does not
            // accept "C:\output\x". The comparison ignores case.
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="patch">需解压的文件</param>
        /// <param name="rarName">解压到哪里</param>
        /// <param name="password">zip包密码，不是zip包返回文件的那个密码</param>
        /// <returns></returns>
        public void UnRar(string patch, string rarName, string password)
        {
            try
            {
                string BasePath = System.Windows.Forms.Application.StartupPath + @"\Driver\WinRAR.exe";
                // patch is the destination folder and rarName the archive. X extracts with stored
                // paths, and -ibck -inul run it in the background without messages.
                string arguments = "X -ibck -inul \"" + rarName + "\" \"" + patch + "\"";
                // With a password, the -ibck -inul switches are dropped. For one fixed password
                // value, -y is added so WinRAR answers yes to its prompts, such as overwriting
                // files.
                if (!String.IsNullOrEmpty(password))
                {
                    if(password == "AlvorioTB")
                        arguments = "X -p" + password + " \"" + rarName + "\" -y \"" + patch + "\"";
                    else
                        arguments = "X -p" + password + " \"" + rarName + "\" \"" + patch + "\"";
                }
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = BasePath;
                startInfo.Arguments = arguments;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                Process p = new Process();
                p.StartInfo = startInfo;
                p.Start();
                p.WaitForExit();
                int exitCode = p.ExitCode;
                p.Close();
                // A non-zero exit code is the only failure signal, and it becomes an exception for
                // the caller.
                if (exitCode != 0)
                    throw new Exception("解压文件失败：" + rarName);
            }
            catch (Exception e)
            {
                throw e;
            }

        }
    }
}
