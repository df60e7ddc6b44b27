namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// The open project's row of its ProjectInfor table (written for the build: ProjectFileInfo's
    /// CurrentProject; 027's credit-material pages and 024's region project read these fields; the
    /// first commit holds no copy). Only the fields the callers use.
    /// </summary>
    public class ProjectInfor
    {
        public string XiangMuMC { get; set; }
        public string GCBH { get; set; }
        public string GCMC { get; set; }
        public string JSDW { get; set; }
        public string ZBDL { get; set; }
        public string TBDW { get; set; }
        public string AreaName { get; set; }
        public string BiaoDuanType { get; set; }
        public string CreateGuid { get; set; }
        public string XMType { get; set; }
        /// <summary>1 when the tender is a prequalification (资格预审/资格审查), else 0 (024's project compares it with 1).</summary>
        public int IsZGYS { get; set; }
        /// <summary>The program version the project's database was made by.</summary>
        public string DBVersion { get; set; }
        public string XiangMuBM { get; set; }
        public string ZBFileCAType { get; set; }
        /// <summary>The bidder's identity type (Sys_DanWeiType code) its credit data was fetched for.</summary>
        public string DanWeType { get; set; }
        /// <summary>When the credit data was fetched (the server's time).</summary>
        public string FetchHuiYuanInfoDate { get; set; }
        public string UseZBFileGuid { get; set; }
        public string UseZBTempCode { get; set; }
        /// <summary>The watermark image laid on the project's PDFs ("" for none).</summary>
        public string WaterPath { get; set; }
    }
}
