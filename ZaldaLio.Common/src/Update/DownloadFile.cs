/*
 * Holds the description of one downloadable file as four strings (name, path, archive name and
 * size), each in a private field behind a plain get/set property with no checks.
 */
namespace ZaldaLio.Common.Update
{
    /// <summary>
    /// 下载文件model
    /// </summary>
    public class DownloadFile
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _name;

        /// <summary>
        /// 路径
        /// </summary>
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }
        private string _path;

        /// <summary>
        /// 压缩包名称
        /// </summary>
        public string Rar
        {
            get { return _rar; }
            set { _rar = value; }
        }
        private string _rar;

        /// <summary>
        /// 文件大小
        /// </summary>
        public string Size
        {
            get { return _size; }
            set { _size = value; }
        }
        /// <summary>
        /// Size is text, not a number, so its unit and parsing are left to whoever sets and reads
        /// it.
        /// </summary>
        private string _size;
    }
}
