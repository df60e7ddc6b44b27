using System.Collections.Generic;

namespace Alvorio.QB.QingBiaoBizlogic
{
    /// <summary>
    /// 宁夏多清单（zip 内多个清单文件）的导入。OldQingDanPlug 只声明了这一字段，从不创建它，
    /// 各部分中也没有它的导入逻辑：两种导入都回报失败及原因（键 result / msg）。
    /// </summary>
    public class MultiQDImport
    {
        public Dictionary<string, string> MultiZBQDImport()
        {
            return Failed("招标");
        }

        public Dictionary<string, string> MultiTBQDImport()
        {
            return Failed("投标");
        }

        private static Dictionary<string, string> Failed(string kind)
        {
            return new Dictionary<string, string>
            {
                { "result", "false" },
                { "msg", kind + "多清单导入不可用：未安装多清单导入组件" }
            };
        }
    }
}
