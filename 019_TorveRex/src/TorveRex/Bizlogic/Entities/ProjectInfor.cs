namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// The open project's row of the ProjectInfor table (written for the build: 024's and 027's pages
    /// read it as TBContext.ProjectFileInfo.CurrentProject, the first commit holds no copy). Only the
    /// columns the pages read.
    /// </summary>
    public class ProjectInfor
    {
        /// <summary>项目名称, 项目编码.</summary>
        public string XiangMuMC { get; set; }
        public string XiangMuBM { get; set; }
        /// <summary>工程(标段)编号, 工程(标段)名称.</summary>
        public string GCBH { get; set; }
        public string GCMC { get; set; }
        /// <summary>项目类型 ("1": a works project with a bill of quantities).</summary>
        public string XMType { get; set; }
        /// <summary>标段类型 ("1": the lot has an economic part).</summary>
        public string BiaoDuanType { get; set; }
        /// <summary>The tender template the project was made from.</summary>
        public string UseZBTempCode { get; set; }
        /// <summary>The region of the tender.</summary>
        public string AreaName { get; set; }
    }
}
