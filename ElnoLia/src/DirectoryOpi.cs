/*
 * Static helpers for local directories: checking or creating a folder, deleting a folder tree with
 * retries, clearing read-only flags, listing a tree's entries and copying a tree. No state is kept
 * between calls. TruncateDirPath falls back on SetNotReadOnly when a delete fails, and
 * GetListFiles and Copy call themselves once for each subfolder. Between tries, TruncateDirPath
 * sleeps and pumps the Windows Forms message queue, so it blocks its calling thread while a UI
 * keeps responding.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace ElnoLia
{
    public class DirectoryOpi
    {

        /// <summary>
        /// 判断目录是否存在
        /// </summary>
        /// <param name="TmpPath">路径名</param>
        /// <param name="isCreate">若不存在是否创建</param>
        /// <returns>返回true表示存在或创建成功</returns>
        static public bool Exists(string TmpPath, bool isCreate = false)
        {
            // Returns false only when the folder is missing and isCreate is false; a failing
            // CreateDirectory throws instead of returning false.
            if (Directory.Exists(TmpPath)) return true;
            else if (!isCreate) return false;
            else
            {
                Directory.CreateDirectory(TmpPath);
                return true;
            }
        }

        #region 文件/文件夹清理

        /// <summary>
        /// 文件夹目录清理
        /// </summary>
        /// <param name="Path">路径名</param>
        /// <param name="isCreate">清除后是否再创建</param>
        static public void TruncateDirPath(string Path, bool isCreate = false)
        {
            // Counts failed deletes. On the eleventh failure the loop gives up and leaves the
            // folder in place, so callers can't assume it is gone.
            int times = 0;
            while (Directory.Exists(Path))
            {
                try
                {
                    Directory.Delete(Path, true);
                }
                catch
                {
                    try
                    {
                        // A failure may come from read-only entries, so their flags are cleared
                        // before the next try. Errors from this step are ignored, and the failure
                        // still counts.
                        SetNotReadOnly(Path);
                    }
                    catch
                    {
                    }
                    times++;
                    if (times > 10)
                    {
                        break;
                    }
                }
                // The pause and DoEvents also run after a delete that succeeded, so the loop
                // rechecks Exists until the folder is really gone.
                Thread.Sleep(100);
                Application.DoEvents();
            }


            // Repeats creation until the folder shows up, pausing 100 ms each time; with isCreate
            // false the loop never runs.
            while(!Directory.Exists(Path) & isCreate)
            {
                Directory.CreateDirectory(Path);
                Thread.Sleep(100);
                Application.DoEvents();
            }

            
            
        }


        /// <summary>
        /// 取消文件夹下所有目录和文件的只读属性
        /// </summary>
        /// <param name="dirPath"></param>
        public static void SetNotReadOnly(string dirPath)
        {
            string[] dirs = System.IO.Directory.GetDirectories(dirPath, "*.*", System.IO.SearchOption.AllDirectories);
            string[] files = System.IO.Directory.GetFiles(dirPath, "*.*", System.IO.SearchOption.AllDirectories);
            foreach (string item in dirs)
            {
                DirectoryInfo DirInfo = new DirectoryInfo(item);
                DirInfo.Attributes = FileAttributes.Normal & FileAttributes.Directory;
            }
            foreach (string item in files)
            {
                File.SetAttributes(item, FileAttributes.Normal);
            }
        }


        /// <summary>
        /// 取得文件夹下的所有文件
        /// </summary>
        /// <param name="fileName">文件或文件夹名称</param>
        /// <param name="fileLists">返回的文件列表</param>
        static public void GetListFiles(string fileName, ref List<string> fileLists)
        {
            // Appends to the caller's list without clearing it and walks depth first: each
            // subfolder's path is added just before its own contents, and a missing path adds
            // nothing.
            FileSystemInfo fileOrDir = new DirectoryInfo(fileName);
            if (!fileOrDir.Exists) return;
            DirectoryInfo t = fileOrDir as DirectoryInfo;
            if (t == null) return;
            FileSystemInfo[] files = t.GetFileSystemInfos();

            //model中的文件信息转成列表,方便操作
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo file3 = files[i] as FileInfo;
                if (file3 != null)
                {
                    fileLists.Add(file3.FullName);
                }
                else
                {
                    fileLists.Add(files[i].FullName);//添加路径
                    GetListFiles(files[i].FullName, ref fileLists);
                }
            }
        }


        /// <summary>
        /// 复制整个文件夹（srcdir 必须包含文件夹名）
        /// </summary>
        /// <param name="srcdir">原始路径</param>
        /// <param name="dstdir">目标路径</param>
        /// <param name="overwrite">是否强制复盖</param>
        static public void Copy(string srcdir, string dstdir, bool overwrite = true)
        {
            //在指定目标路径创建srcdir相同文件夹
            string _dir = Path.Combine(dstdir, Path.GetFileName(srcdir));
            // For srcdir C:\a\b and dstdir D:\x the target is D:\x\b. It is created if needed,
            // files are copied into it with overwrite passed to File.Copy, and each subfolder
            // recurses with D:\x\b as its destination.
            if (!Directory.Exists(_dir)) Directory.CreateDirectory(_dir);

            //循环取出srcdir中所有文件并创建一个相同名称文件到指定文件下
            foreach (string path in Directory.GetFiles(srcdir)) File.Copy(path, Path.Combine(_dir, Path.GetFileName(path)), overwrite);

            //递归
            foreach (string path in Directory.GetDirectories(srcdir)) Copy(path, _dir, overwrite);
        }

        #endregion


    }
}
