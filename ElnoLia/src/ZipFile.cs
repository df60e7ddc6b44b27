/*
 * Builds and extracts zip archives with SharpZipLib, through one shared instance. MakeZipFile
 * expands the given paths into a file list and writes each file as an entry named relative to a
 * root folder. It returns an empty string on success or a message when the target path is
 * rejected. UnZipFile streams entries into a target folder, skipping entries that resolve outside
 * it and, when asked, files whose extension is not listed. Both methods set the library-wide
 * ZipConstants.DefaultCodePage to GBK before writing or reading entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Text.RegularExpressions;
using ElnoLia;
using System.Text;

namespace ElnoLia
{
    /// <summary>
    /// 压缩文件
    /// </summary>
    public class ZipFile
    {
        private static ZipFile m_instance=null;
        /// <summary>
        /// Created on first read and returned on every later read, so all callers share one object;
        /// the class holds no other state.
        /// </summary>
        public static ZipFile Instance
        {
            get {
                if (m_instance == null)
                    m_instance = new ZipFile();
                return m_instance;  
            }
        }

        /// <summary>
        /// 传入目录及要压缩的文件列表  生成目标zip压缩文件
        /// </summary> 
        public string MakeZipFile(string routePath, string[] filenameToZip, string Zipedfiledname, int CompressionLevel, string password, string comment)
        {
            FileStream ZipFile = null;
            ZipOutputStream ZipStream = null;
            FileStream StreamToZip = null;
            try
            {
                // Accepts only absolute paths that start with a drive letter or a UNC server name
                // and then a backslash: "C:\out\a.zip" matches, a relative "out\a.zip" does not.
                Regex re = new Regex(@"^(([a-zA-Z]:)|(\\{2}\w+)\$?)(\\(\w[\w ]*.*))");
                if (!re.Match(Zipedfiledname).Success)
                {
                    File.Delete(Zipedfiledname);
                    return "压缩文件的路径有误!";
                }

                // The list starts as a copy of the inputs. A directory input is taken out of it,
                // and each input is then passed to DirectoryOpi.GetListFiles with the same list by
                // reference.
                List<string> listfile = new List<string>(filenameToZip);
                foreach (string sub in filenameToZip)
                {
                    if (Directory.Exists(sub))
                    {
                        listfile.Remove(sub);
                    }
                    DirectoryOpi.GetListFiles(sub, ref listfile);
                }
                // Entry names are written in GBK, the code page UnZipFile reads them in.
                ZipConstants.DefaultCodePage = Encoding.GetEncoding("gbk").CodePage;
                // FileMode.Create replaces any existing archive at this path.
                using (ZipFile = File.Open(Zipedfiledname, FileMode.Create))
                {
                    using (ZipStream = new ZipOutputStream(ZipFile))
                    {
                        // A null or empty password leaves the archive unencrypted; a null or empty
                        // comment is not written.
                        if (password != null && password.Length > 0)
                        {
                            ZipStream.Password = password;
                        }
                        if (comment != null && comment.Length > 0)
                        {
                            ZipStream.SetComment(comment);
                        }
                        // 设置压缩级别
                        ZipStream.SetLevel(CompressionLevel);
                        string FileName = "";
                        // Every entry name is the full path with the first routePath.Length
                        // characters cut off, so every listed path must begin with routePath. A
                        // path shorter than routePath makes Substring throw.
                        for (int i = 0; i < listfile.Count; ++i)
                        {
                            FileName = listfile[i];
                            //判断当前文件是否是文件夹
                            if (Directory.Exists(FileName))
                            {
                                // Directory entries get a trailing "/" and no data. With routePath
                                // "C:\data\", the folder "C:\data\sub" becomes the entry "sub/".
                                ZipEntry ZipEntry = new ZipEntry(FileName.Substring(routePath.Length) + "/");
                                ZipStream.PutNextEntry(ZipEntry);
                            }
                            else
                            {
                                using (StreamToZip = File.OpenRead(FileName))
                                {
                                    /// 流的长度
                                    long FileSize = StreamToZip.Length;
                                    /// 创建一个压缩文件容器，条目名称为相对于根目录的路径
                                    ZipEntry ZipEntry = new ZipEntry(FileName.Substring(routePath.Length));
                                    // Size is taken from the open file before PutNextEntry, so the
                                    // entry header carries the length the loop below is expected
                                    // to copy.
                                    ZipEntry.DateTime = DateTime.Now;
                                    ZipEntry.Size = FileSize;
                                    //将压缩文件容器加入压缩流中
                                    ZipStream.PutNextEntry(ZipEntry);

                                    if (!re.Match(Zipedfiledname).Success)
                                    {
                                        File.Delete(Zipedfiledname);
                                        return "压缩文件目标路径不存在!";
                                    }

                                    //开辟缓冲区
                                    const int size = 5242880;
                                    // 5242880 is 5 × 1024 × 1024 bytes, allocated once per file.
                                    byte[] buffer = new byte[size];
                                    int j1 = 0;
                                    int SizeRead = 0;
                                    // The last Read returns 0, which writes nothing and ends the
                                    // loop.
                                    do
                                    {
                                        SizeRead = StreamToZip.Read(buffer, 0, buffer.Length);
                                        ZipStream.Write(buffer, 0, SizeRead);
                                        j1 += SizeRead;
                                    } while (SizeRead > 0);
                                    StreamToZip.Close();
                                }
                            }
                        }
                        // Finish writes the archive's central directory, without which the file
                        // cannot be listed or extracted.
                        ZipStream.Finish();
                        ZipStream.Close();
                    }
                    ZipFile.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure removes the partial archive and surfaces as a wrapped exception
                // rather than a returned message.
                File.Delete(Zipedfiledname);
                throw new Exception("压缩文件失败", ex);
            }
            finally
            {
                GC.Collect();
            }
            // An empty string is the success result; callers tell success from the path-error
            // messages above by checking for it.
            return "";
        }

        /// <summary>
        /// 解压功能(解压压缩文件到指定目录)
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="unzipPath"></param>
        /// <param name="password"></param>
        public void UnZipFile(string zipFile, string unzipPath, string password="")
        {
            UnZipFile(zipFile, unzipPath, null, password);
        }

        /// <summary>
        /// 解压功能(解压压缩文件到指定目录)
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="unzipPath"></param>
        /// <param name="password"></param>
        public void UnZipFile(string zipFile, string unzipPath, string[] allowFiles, string password)
        {
            // Recorded before the folder is created, so the failure handler knows whether it may
            // clear the whole folder.
            bool dirExisted = Directory.Exists(unzipPath);
            if (!Directory.Exists(unzipPath))
            {
                Directory.CreateDirectory(unzipPath);
            }
            ArrayList allowFilesList;
            // A null list becomes empty, and an empty list switches the extension filter off, so
            // every file is extracted.
            if (allowFiles == null)
            {
                allowFilesList = new ArrayList();
            }
            else
            {
                allowFilesList = new ArrayList(allowFiles);
            }

            FileStream fileStreamIn = null;
            ZipInputStream zipInStream = null;
            FileStream fileStreamOut = null;
            List<string> createdFiles = new List<string>();
            try
            {
                /*
                 
                 切换编码方式
                 */
                Encoding encoding = Encoding.GetEncoding("gbk");
                ZipConstants.DefaultCodePage = encoding.CodePage;

                //读取压缩文件(zip文件),准备解压缩
                fileStreamIn = new FileStream(zipFile, FileMode.Open, FileAccess.Read);
                zipInStream = new ZipInputStream(fileStreamIn);
                // The password is set only when non-empty, so an encrypted archive opened without
                // one fails when its data is read.
                if (!string.IsNullOrEmpty(password))
                    zipInStream.Password = password;
                ZipEntry ent = null;

                long fileSize = fileStreamIn.Length;
                int size = 5242880;
                byte[] data = new byte[size];
                string rootPath = Path.GetFullPath(unzipPath);
                // The trailing separator stops a sibling such as "C:\output\x" from passing the
                // prefix test for root "C:\out\".
                if (!rootPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    rootPath += Path.DirectorySeparatorChar;
                }
                while ((ent = zipInStream.GetNextEntry()) != null)
                {
                    // GetFullPath resolves ".." in the entry name. "..\x.txt" under "C:\out"
                    // becomes "C:\x.txt", fails the case-insensitive prefix test, and is skipped.
                    string entryPath = Path.GetFullPath(unzipPath + Path.DirectorySeparatorChar + ent.Name);
                    if (!entryPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    string dirName = Path.GetDirectoryName(entryPath);
                    // Directory entries end in a separator, so their file name is empty and only
                    // their folder is created.
                    string fileName = Path.GetFileName(ent.Name);
                    string ext = Path.GetExtension(ent.Name);
                    // Folders are created before the extension filter runs, so a skipped file can
                    // still leave its folder behind.
                    if (!Directory.Exists(dirName))
                    {
                        Directory.CreateDirectory(dirName);
                    }
                    if (fileName != String.Empty)
                    {
                        // The dot is dropped before the lookup: "a.TXT" yields "TXT".
                        // ArrayList.Contains compares strings case-sensitively, so "txt" in
                        // allowFiles does not match it.
                        if (ext.Length > 0) ext = ext.Substring(1);
                        if (allowFilesList != null && allowFilesList.Count > 0 && !allowFilesList.Contains(ext))
                        {
                            continue;
                        }
                        //解压文件到指定的目录
                        fileStreamOut = File.Create(entryPath);
                        createdFiles.Add(entryPath);
                        while (true)
                        {
                            // Read on ZipInputStream returns 0 at the end of the current entry,
                            // not at the end of the archive.
                            size = zipInStream.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                fileStreamOut.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        fileStreamOut.Close();
                    }
                }
                zipInStream.Close();
            }
            catch (Exception ex)
            {
                if (fileStreamIn != null) fileStreamIn.Close();
                if (zipInStream != null) zipInStream.Close();
                if (fileStreamOut != null) fileStreamOut.Close();

                // On failure a folder created here is cleared; in a folder that already existed
                // only the files written by this extraction are removed.
                if (dirExisted)
                {
                    foreach (string created in createdFiles) File.Delete(created);
                }
                else DirectoryOpi.TruncateDirPath(unzipPath,false);

                // Any error during extraction is reported as one wrapped exception naming the
                // archive, after the cleanup above.
                throw new Exception("减压文件失败：" + zipFile, ex);
            }
            finally
            {
                // These Close calls run again after the catch block; they run on success as well.
                if (fileStreamIn != null) fileStreamIn.Close();
                if (zipInStream != null) zipInStream.Close();
                if (fileStreamOut != null) fileStreamOut.Close();

                GC.Collect(); 
            }
        }
    }
}
