using System.Collections.Generic;

namespace Alvorio.QB.QingBiaoModel
{
    // The maker's 清标 setting rows (missing from the first commit), as DQCheckItemHelper fills them from
    // the DQCheckItem resource: only the fields it sets.

    /// <summary>The comparison items of one area (Item/List/add).</summary>
    public class QingBiao_Set_DQCheckInfo
    {
        public string XiaQu { get; set; }
        public List<QingBiao_Set_DQCheckInfoMx> QingBiao_Set_DQCheckInfoMxLst { get; set; }
    }

    /// <summary>One comparison item: number, name, shown or not, the table it reads and where it comes from.</summary>
    public class QingBiao_Set_DQCheckInfoMx
    {
        public string Xh { get; set; }
        public string Mc { get; set; }
        public bool IsVisibility { get; set; }
        public string Table { get; set; }
        public string ItemFrom { get; set; }
    }

    /// <summary>Whether an area uses the new 清标 database, and where its data comes from (Item/NewQB).</summary>
    public class QingBiao_Set_NewDBCheckInfo
    {
        public bool IsNewQb { get; set; }
        public string AreaCode { get; set; }
        public string DataFrom { get; set; }
    }

    /// <summary>How an area's files are unpacked: the method number and the file suffix (Item/DQDecompress).</summary>
    public class QingBiao_Set_DQDecompress
    {
        public string AreaCode { get; set; }
        public int Jmfs { get; set; }
        public string Suffix { get; set; }
    }

    /// <summary>An area's XSD check: the interface, validator code and project type (Item/XsdCheck).</summary>
    public class QingBiao_Set_XsdCheck
    {
        public string AreaCode { get; set; }
        public string Interface { get; set; }
        public string xsdCode { get; set; }
        public string projectType { get; set; }
    }

    /// <summary>The service codes of a city's licences (Item/LicenseIDList).</summary>
    public class ZLGL_Set_LicenseID
    {
        public string CityCode { get; set; }
        public string QingBiaoServiceCode { get; set; }
        public string AnBiaoServiceCode { get; set; }
        public string AnBiaoSLServiceCode { get; set; }
        public string AnBiaoJCServiceCode { get; set; }
        public string AnBiaoJLServiceCode { get; set; }
        public string ChengXiKuServiceCode { get; set; }
        public string ZaoJiaServiceCode { get; set; }
    }
}
