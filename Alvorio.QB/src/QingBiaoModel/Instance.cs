/*
 * Instance holds the working context for one run: server time, three license IDs, the local
 * database path, and the user's permitted areas along with the currently selected one.
 * GetConnectionString turns DBSourceFilePath into a SQLite-style connection string. GlobalQingBiao
 * creates one in InitQingBiao as gSet.Instance, and InitQB reads AreasInfo[0] from it.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using System;
using System.Collections.Generic;

namespace Alvorio.QB.QingBiaoModel
{
    public class Instance
    {
        #region 数据库变量

        private String _severTime; //服务器时间
        /// <summary>
        /// License IDs are unsigned and start at 0 until set; nothing here checks them.
        /// </summary>
        private uint _licenseIdcx;//数据校验lincenseID
        private uint _licenseIdqb;//清标lincenseID
        private uint _licenseIdab;//是否有按标lincenseID
        private String _dbSourceFilePath;//源数据本地路径

        #endregion

        #region 区域相关
        /// <summary>
        /// 当前用户权限范围行政区划集合
        /// </summary>
        private List<Area> areasInfo;
        /// <summary>
        /// CurAreaName is separate from AreaName, and nothing in this class keeps the two in step.
        /// </summary>
        private String _curAreaName; //区域名称处理后
        private String _areaName; //区域名称
        private String _areaCode; //短区划
        private String _danweiName;//责任机关 
        private Area _curAreaInfo;//当前区域信息

        #endregion


        #region 数据库属性


        public String SeverTime { get => _severTime; set => _severTime = value; }
        public uint LicenseIDCX { get => _licenseIdcx; set => _licenseIdcx = value; }
        public uint LicenseIDQB { get => _licenseIdqb; set => _licenseIdqb = value; }
        public uint LicenseIDAB { get => _licenseIdab; set => _licenseIdab = value; }
        public string DBSourceFilePath { get => _dbSourceFilePath; set => _dbSourceFilePath = value; }

        /// <summary>
        /// 获取数据库连接字符串
        /// </summary>
        /// <returns></returns>
        public String GetConnectionString()
        {
            // With DBSourceFilePath "data.db" this yields "Data
            // Source=data.db;Pooling=true;FailIfMissing=false;". A null path gives "Data Source=;"
            // because string concatenation treats null as empty. FailIfMissing=false tells the
            // SQLite provider to create the file rather than fail when it does not exist.
            var connectionStr = "Data Source=" + DBSourceFilePath + ";Pooling=true;FailIfMissing=false;";

            return connectionStr;
        }

        #endregion

        #region  区域相关属性
        /// <summary>
        /// 当前用户权限范围行政区划集合
        /// </summary>
        public List<Area> AreasInfo { get => areasInfo; set => areasInfo = value; }
        /// <summary>
        /// 区域名称
        /// </summary> 
        public string AreaName { get => _areaName; set => _areaName = value; }
        public string AreaCode { get => _areaCode; set => _areaCode = value; }
        public string DanWeiName { get => _danweiName; set => _danweiName = value; }
        /// <summary>
        /// 当前操作行政区划括号内的文字
        /// </summary>
        public string CurAreaName { get => _curAreaName; set => _curAreaName = value; }
        //当前区域(对应软件操作区划)区域编码、目录code、数据库路径、licenseid、文件匹配器
        public Area CurAreaInfo { get => _curAreaInfo; set => _curAreaInfo = value; }
        #endregion

        public Instance()
        {
            // The list starts empty rather than null, so callers can add areas directly, but the
            // AreasInfo[0] lookup in GlobalQingBiao.InitQB throws until one is added. The setter
            // can still replace the list with null.
            areasInfo = new List<Area>();
        }
    }
}
