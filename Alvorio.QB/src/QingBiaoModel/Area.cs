/*
 * Area is a mutable record for one administrative region: codes, a platform GUID, file filters and
 * cover picture settings. Each public property reads and writes its own private backing field with
 * no checks, so null, empty or malformed values pass through unchanged. Instances live in
 * Instance.AreasInfo and Instance.CurAreaInfo, and GlobalQingBiao.InitQB matches the first list
 * entry's AreaCode against the loaded project info list.
 */
using System.Xml.Serialization;

namespace Alvorio.QB.QingBiaoModel
{
    public class Area
    {
        /// <summary>
        /// AreaSmallName is documented as the key, but nothing in this class keeps it unique across
        /// a list of areas.
        /// </summary>
        private string _areaSmallName;
        private string _areaCode;
        private string _areaBm;
        private string _ztbSoftXiaQuCode;
        private string _platformGuid;
        private string _anBiao;
        private string _fileFilter;
        private string _tbfileFilter;
        private string _qbAreaCode;
        /// <summary>
        /// DPI, height and width are kept as text, so callers must parse them. An empty or
        /// non-numeric string is not rejected here; for example "300" stays a string until some
        /// caller converts it.
        /// </summary>
        private string _picDpi;
        private string _picHeight;
        private string _picWidth;

        /// <summary>
        /// 数据对比与复制行政区划短名称
        /// key
        /// </summary>
        public string AreaSmallName { get { return _areaSmallName; } set { _areaSmallName = value; } }
        /// <summary>
        /// 数据对比与复制行政区划代码
        /// </summary>
        public string AreaCode { get { return _areaCode; } set { _areaCode = value; } }
        /// <summary>
        /// 数据对比与复制对应区划文赋值给清标archives.AreaBM
        /// </summary>
        public string AreaBM { get { return _areaBm; } set { _areaBm = value; } }
        /// <summary>
        /// 评标专家抽取行政区划代码
        /// </summary>
        public string ZtbSoftXiaQuCode { get { return _ztbSoftXiaQuCode; } set { _ztbSoftXiaQuCode = value; } }
        /// <summary>
        /// 评标系统中对应保存在tenderMain中PlatFormGuid赋值给清标MainID
        /// </summary>
        public string PlatFormGuid { get { return _platformGuid; } set { _platformGuid = value; } }
        /// <summary>
        /// 数据对比与复制地市区划编码赋值给清标archivesextent.AreaGuid
        /// </summary>
        public string AnBiao { get { return _anBiao; } set { _anBiao = value; } }
        /// <summary>
        /// 文件过滤器，复制清标相关文件用
        /// </summary>
        public string FileFilter { get { return _fileFilter; } set { _fileFilter = value; } }
        /// <summary>
        /// 文件过滤器，评标系统，复制清标相关文件用
        /// </summary>
        public string TBFileFilter { get { return _tbfileFilter; } set { _tbfileFilter = value; } }
        /// <summary>
        /// 清标系统中地市代码，主要用于创建地市清标目录 
        /// </summary>
        public string QBAreaCode { get { return _qbAreaCode; } set { _qbAreaCode = value; } }
        /// <summary>
        /// 每个区划封面分辨率
        /// </summary>
        public string PicDPI { get { return _picDpi; } set { _picDpi = value; } }
        /// <summary>
        /// 封面图片高度（像素，下同）
        /// </summary>
        public string PicHeight { get { return _picHeight; } set { _picHeight = value; } }
        /// <summary>
        /// 封面图片宽度
        /// </summary>
        public string PicWidth { get { return _picWidth; } set { _picWidth = value; } }
    }
}
