/*
 * Groups the enumerations that tag project type, user role, import tool, import page and
 * control-price check category.
 */
namespace Alvorio.QB.QingBiaoCommon
{
    /// <summary>
    /// Holds only nested enums, and each one numbers its members explicitly from 1, so a zero or
    /// default value matches none of them.
    /// </summary>
    public class MyEnum
    {
        /// <summary>
        /// 项目类型
        /// </summary>
        public enum ProjectType
        {
            房屋与市政 = 1,
            交通 = 2,
            水利 = 3,
            政府采购 = 4,
            土地整理 = 5,
            铁路 = 6,
        }

        /// <summary>
        /// 用户角色
        /// </summary>
        public enum UserType
        {
            账号管理员 = 1,
            标书制作员 = 2,
            领导 = 3
        }

        /// <summary>
        /// 导入工具
        /// </summary>
        public enum FromTool
        {
            投标文件制作软件 = 1,
            造价软件 = 2,
        }

        /// <summary>
        /// 从哪个页面导入
        /// </summary>
        public enum FromPage
        {
            /// <summary>
            /// Two members of FromPage carry Latin names while the rest are Chinese.
            /// </summary>
            标书检查 = 1,
            控制价比较 = 2,
            自检表 = 3,
            控制价比价 = 4,
            报审检查 = 5,
            投标评价 = 6,
            QingBiaoCheck = 7,
            QingDanCheckForm = 8
        }

        public enum KzjType
        {
            投标总价 = 1,
            投标单价 = 2,
            人工材料机械管理 = 3,
            措施费合计 = 4,
            措施费单价 = 5,
            价格 = 6,
            投标文件格式符合性 = 7,
            综合分析 = 8,
            投标人条件 = 9,
            偏差项 = 10,
            土建工程调价 = 11,
            措施费调价 = 12,
            人材机调价 = 13
        }


    }
}
