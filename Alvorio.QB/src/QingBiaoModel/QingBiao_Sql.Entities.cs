using System.Collections.Generic;

namespace Alvorio.QB.QingBiaoModel
{
    // The maker's 清标 check statements (missing from the first commit), as DQCheckSearchItemHelper fills
    // them from the DQCheckSearchItem resource; QingBiao_Sql_TBTZ is in the first commit.

    /// <summary>The checks of the old 清标 database: basic, control-price and bid-feature statements.</summary>
    public class QingBiao_Sql_OldCheck
    {
        public List<QingBiao_Sql_BSJC> listOldCheckSqlBsjc { get; set; }
        public List<QingBiao_Sql_KZJ> listOldCheckSqlKzj { get; set; }
        public List<QingBiao_Sql_TBTZ> listOldCheckSqlTbtz { get; set; }
    }

    /// <summary>The checks of the new 清标 database.</summary>
    public class QingBiao_Sql_NewCheck
    {
        public List<QingBiao_Sql_BSJC> listNewCheckSqlBsjc { get; set; }
        public List<QingBiao_Sql_KZJ> listNewCheckSqlKzj { get; set; }
        public List<QingBiao_Sql_TBTZ> listNewCheckSqlTbtz { get; set; }
    }

    /// <summary>One basic check (标书检查): its statement, the table it fills and, in the new checks, its error code.</summary>
    public class QingBiao_Sql_BSJC
    {
        public string Xh { get; set; }
        public string Mc { get; set; }
        public bool IsVisibility { get; set; }
        public string Table { get; set; }
        public string XiaQu { get; set; }
        public string ErrorCode { get; set; }
        public string Sql { get; set; }
    }

    /// <summary>One control-price check (控制价): its statement, kind ("net" or "local") and key.</summary>
    public class QingBiao_Sql_KZJ
    {
        public string Xh { get; set; }
        public string Mc { get; set; }
        public bool IsVisibility { get; set; }
        public string Type { get; set; }
        public string XiaQu { get; set; }
        public string Key { get; set; }
        public string Sql { get; set; }
    }
}
