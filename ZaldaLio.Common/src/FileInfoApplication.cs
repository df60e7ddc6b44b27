using System.IO;
using System.Windows.Forms;

namespace ZaldaLio.Common
{
    /// <summary>
    /// 当前程序文件的信息（自动更新按文件名取下载地址）。
    /// </summary>
    public class FileInfoApplication
    {
        /// <summary>程序文件名，如 "TorveRex.exe"。</summary>
        public static string FileInfoFileName
        {
            get { return Path.GetFileName(Application.ExecutablePath); }
        }
    }
}
