using System.Collections.Generic;
using DSkin.Controls;

namespace Alvorio.QB.QingBiaoModel
{
    /// <summary>
    /// 清标结果列表的一项：列表头（listColumn）与其数据源（dataSource），
    /// 由 QingBiaoCommonHelper.GetNewQBListColumn / GetOldQBListColumn 按检查项填好。
    /// </summary>
    public class QBItemResult
    {
        public object dataSource;

        public List<DSkinGridListColumn> listColumn;
    }
}
