/*
 * A value-type bundle that carries the file paths, the project and section identifiers, the
 * selected unit's name and certificate number, and the login parameters into a section check.
 * Because it is a struct, assigning it or passing it by value copies every field, so a callee's
 * changes do not reach the caller's copy.
 */
using ZaldaLio.Common.Entity;

namespace TorveRex.Bizlogic.EntityPro
{
    /// <summary>
    /// 标段检测所需的文件路径及单位信息
    /// </summary>
    public struct BSCheckInfo
    {
        public string ZBQDPath;
        public string ZBIntelligentPath;
        public string UnJmTbFilePath;
        public string TBQDPath;
        public string BDQDPath;
        public string XMType;
        public string BiaoDuanType;
        public string BiaoDuanBM;
        public string selFileDWName;
        public string selFileCertNo;
        public string DQInfo;
        public string ZBGuid;
        public string ZBTemplatePath;
        public LoginParams loginParams;
        public string AnbiaoFormatPath;
        public string OrgTBQDPath;
        public bool IsHomePageQB { get; set; }
        public string UseZBTempCode { get; set; }
        public string UseZBTempName { get; set; }
    }
}
