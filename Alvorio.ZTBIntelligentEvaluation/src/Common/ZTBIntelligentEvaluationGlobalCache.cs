using System;

namespace Alvorio.ZTBIntelligentEvaluation.Common
{
    public class ZTBIntelligentEvaluationGlobalCache
    {
        /// <summary>
        /// Created once by the static constructor before first use, so Instance is never null and
        /// every caller shares these values.
        /// </summary>
        private static readonly ZTBIntelligentEvaluationGlobalCache _instance = null;

        /// <summary>
        /// 全局实例
        /// </summary>
        public static ZTBIntelligentEvaluationGlobalCache Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// Public, so other instances can be made, but they do not share state with Instance.
        /// </summary>
        public ZTBIntelligentEvaluationGlobalCache()
        {

        }
        /// <summary>
        /// Runs once, before the first access to any static member.
        /// </summary>
        static ZTBIntelligentEvaluationGlobalCache()
        {
            _instance = new ZTBIntelligentEvaluationGlobalCache();
        }
        /// <summary>
        /// 登陆用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 登陆用户GUID
        /// </summary>
        public string UserGuid { get; set; }
        /// <summary>
        /// 操作时IP
        /// </summary>
        public string IPAddress { get; set; }
        /// <summary>
        /// 操作时IP所属区域名称
        /// </summary>
        public string IPAreaName { get; set; }
        /// <summary>
        /// OS版本
        /// </summary>
        public string OSVersion { get; set; }
        /// <summary>
        /// 软件版本
        /// </summary>
        public string SoftwareVersion { get; set; }
        /// <summary>
        /// MAC地址
        /// </summary>
        public string Mac { get; set; }
        /// <summary>
        /// 用户头像地址
        /// </summary>
        public string HeadPicUrl { get; set; }
        /// <summary>
        /// 区域代码
        /// </summary>
        public string AreaCode { get; set; }
        /// <summary>
        /// 当前执行目录
        /// </summary>
        public string AppStartupPath { get; set; }
        /// <summary>
        /// 当前标段GUID
        /// </summary>
        public string BiaoDuanGuid { get; set; }
        /// <summary>
        /// 根目录路径
        /// </summary>
        public string RootDirPath { get; set; }
        /// <summary>
        /// 数据库SQLite文件路径
        /// </summary>
        public string DBSourceFilePath { get; set; }
        /// <summary>
        /// 获取数据库连接字符串
        /// </summary>
        /// <returns></returns>
        public string GetConnectionString()
        {
            // The path goes in as is; "C:\data\a.db" gives "Data Source=C:\data\a.db;Version=3;",
            // and a null path gives "Data Source=;Version=3;".
            return "Data Source=" + this.DBSourceFilePath + ";Version=3;";
        }
    }
}
