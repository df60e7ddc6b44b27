using System.Collections.Generic;
using Alvorio.QB.ZLGLEntity;

namespace Alvorio.QB.QingBiaoModel
{
    // The maker's result rows of a 清标 run (missing from the first commit), with the members their
    // callers use: OldQingBiaoDataHelper fills the lists from the engine's result tables by column name,
    // and the result grids and ImportExcel read them.

    /// <summary>清单符合性检查 (bill consistency) errors.</summary>
    public class QingBiao_Date_QingDanAccordCheck
    {
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNo { get; set; }
        public string ErrorContent { get; set; }
        public string QingDanNO { get; set; }
        public string QingDanName { get; set; }
        public string RightContent { get; set; }
        public string ErrorType { get; set; }
    }

    /// <summary>清单项 (bill item) errors.</summary>
    public class QingBiao_Date_QingDanItem
    {
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNo { get; set; }
        public string QingDanNO { get; set; }
        public string QingDanName { get; set; }
        public string Quantity { get; set; }
        public string Unit { get; set; }
        public string ZongHeUnitPrice { get; set; }
    }

    /// <summary>措施项目符合性检查 (measures consistency) errors.</summary>
    public class QingBiao_Date_MeasureAccordCheck
    {
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNo { get; set; }
        public string ErrorContent { get; set; }
        public string ErrorDescription { get; set; }
        public string MeasureItemName { get; set; }
        public string RightContent { get; set; }
        public string XH { get; set; }
        public string ErrorType { get; set; }
    }

    /// <summary>措施项目检查 (measure items) errors.</summary>
    public class QingBiao_Date_MeasuresXMCheck
    {
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNo { get; set; }
        public string Unit { get; set; }
        public string fl { get; set; }
        public string je { get; set; }
        public string lb { get; set; }
        public string mc { get; set; }
        public string xh { get; set; }
    }

    /// <summary>其他项目符合性检查 (other items consistency) errors.</summary>
    public class QingBiao_Date_OtherAccordCheck
    {
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNo { get; set; }
        public string ErrorContent { get; set; }
        public string ErrorDescription { get; set; }
        public string ErrorType { get; set; }
        public string ItemName { get; set; }
        public string RightContent { get; set; }
        public string XH { get; set; }
    }

    /// <summary>取费检查 (fee rates) errors.</summary>
    public class QingBiao_Date_QuFeiCheck
    {
        public string CalPrice { get; set; }
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNo { get; set; }
        public string FeiLv { get; set; }
        public string QuFeiJS { get; set; }
        public string QuFeiName { get; set; }
        public string TouBiaoPriced { get; set; }
        public string GuiDingFL { get; set; }
        public string GuiDingFL_show { get; set; }
    }

    /// <summary>计算错误 (arithmetic) errors.</summary>
    public class QingBiao_Date_MathErrors
    {
        public string CalTotalPrice { get; set; }
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNo { get; set; }
        public string ErrorDW { get; set; }
        public string Formula { get; set; }
        public string TSXX { get; set; }
        public string TotalPrice { get; set; }
    }

    /// <summary>A bidder's total against the control price (投标总价).</summary>
    public class QingBiao_Data_KzjBj_TbZj
    {
        public string TouBiaoTotal { get; set; }
        public string DanWeiGuid { get; set; }
        public string OrderNum { get; set; }
    }

    /// <summary>A bill item's unit price against the control price (综合单价).</summary>
    public class QingBiao_Data_KzjBj_TbDj
    {
        public string Number { get; set; }
        public string XiangMuTZ { get; set; }
        public string QingDanName { get; set; }
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNO { get; set; }
        public string QingDanNO { get; set; }
        public int Row_ID { get; set; }
        public string ShowUnitPercent { get; set; }
        public double UnitPercent { get; set; }
        public string ZongHeTotalPrice { get; set; }
        public string ZongHeUnitPrice { get; set; }
    }

    /// <summary>A material's unit price against the control price (人材机单价).</summary>
    public class QingBiao_Data_KzjBj_RcjDj
    {
        public string DanWeiGCNO { get; set; }
        public string DanWeiGCName { get; set; }
        public string LaborUnitPrice { get; set; }
        public string MachineUnitPrice { get; set; }
        public string MaterialUnitPrice { get; set; }
        public string OverheadUnitPrice { get; set; }
        public string QingDanNO { get; set; }
        public string QingDanName { get; set; }
        public string ShowLaborUnitPrice { get; set; }
        public string ShowMachineUnitPrice { get; set; }
        public string ShowMaterialUnitPrice { get; set; }
        public string ShowOverheadUnitPrice { get; set; }
        public string XiangMuTZ { get; set; }
    }

    /// <summary>A measure's unit price against the control price (措施费单价).</summary>
    public class QingBiao_Data_KzjBj_CsfDj
    {
        public string Number { get; set; }
        public string DanWeiGCNO { get; set; }
        public string DanWeiGCName { get; set; }
        public string MeasureItemId { get; set; }
        public string MeasureItemName { get; set; }
        public int Row_ID { get; set; }
        public string ShowUnitPercent { get; set; }
        public double UnitPercent { get; set; }
        public string Xmtz { get; set; }
        public double ZongHeTotalPrice { get; set; }
        public double ZongHeUnitPrice { get; set; }
    }

    /// <summary>The bid's features read from its bill (投标特征: 清单信息).</summary>
    public class QingBiao_Data_TbTz_Qdxx
    {
        public string qdLock { get; set; }
        public string qdMackey { get; set; }
        public string qdbdbm { get; set; }
        public string qdtbdw { get; set; }
        public string qdtbzj { get; set; }
        public string qdxmmc { get; set; }
        public string qdzbdl { get; set; }
        public List<QingBiao_Data_TbTz_QingDanMessage> listTbTz_QingDanMessage { get; set; }
    }

    /// <summary>One feature of the bid's bill.</summary>
    public class QingBiao_Data_TbTz_QingDanMessage
    {
        public string Ypxlh { get; set; }
        public string Dwgc { get; set; }
        public string DwgcNo { get; set; }
        public string MachineMac { get; set; }
        public string Qdjmssh { get; set; }
        public int Xh { get; set; }
    }

    /// <summary>The unbalanced-bid figures (不平衡报价).</summary>
    public class QingBiao_Data_BphBjInfo
    {
        public string BphBJPrice { get; set; }
        public string BphBJRatio { get; set; }
        public string CSXMBJ { get; set; }
        public string CSXMRatio { get; set; }
        public string FBFXBJ { get; set; }
        public string FBFXRatio { get; set; }
        public string HightRatio { get; set; }
    }

    /// <summary>The 暗标 errors of one check point type.</summary>
    public class QingBiao_Data_AnBiaoErrDetail
    {
        public string ErrType { get; set; }
        public List<CheckPointError> listAnBiaoErrDetail { get; set; }
    }

    /// <summary>The 暗标 check's summary.</summary>
    public class QingBiao_Data_AnBiaoInfo
    {
        /// <summary>The number of check point types with errors.</summary>
        public int ErrCnt { get; set; }
    }
}

namespace Alvorio.QB.QingBiaoModel.QingBiaoCommonModel
{
    // The new engine's rows (missing from the first commit), filled by column name from its database.

    /// <summary>A bill item of a bid (清单).</summary>
    public class QD_TB_QingDan
    {
        public string Dw { get; set; }
        public string Sl { get; set; }
        public string Bh { get; set; }
        public string BiaoDuanGuid { get; set; }
        public decimal Clf { get; set; }
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNo { get; set; }
        public string DanWeiGuid { get; set; }
        public decimal Dj { get; set; }
        public decimal Glf { get; set; }
        public string JjcxId { get; set; }
        public decimal Jxf { get; set; }
        public string Mc { get; set; }
        public decimal Rgf { get; set; }
        public string Xmtz { get; set; }
    }

    /// <summary>A measure item of a bid (措施项目清单).</summary>
    public class QD_CsXm_QingDan
    {
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNo { get; set; }
        public string Unit { get; set; }
        public string fl { get; set; }
        public string je { get; set; }
        public string lb { get; set; }
        public string mc { get; set; }
        public string xh { get; set; }
    }

    /// <summary>An error the new engine found.</summary>
    public class QD_Data_Errors
    {
        public string Bh { get; set; }
        public string Bz2 { get; set; }
        public string CheckType { get; set; }
        public string DanWeiGCName { get; set; }
        public string DanWeiGCNo { get; set; }
        public string Mc { get; set; }
        public string NumA { get; set; }
        public string NumB { get; set; }
        public string StrError { get; set; }
        public string StrRight { get; set; }
        public string Summary { get; set; }
        public string Xh { get; set; }
        public string ErrorCode { get; set; }
        public int IsOK { get; set; }
    }
}
