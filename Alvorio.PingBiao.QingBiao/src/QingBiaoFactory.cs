using System.Reflection;

namespace Alvorio.PingBiao.QingBiao
{
    /// <summary>
    /// Holds the region's 清标 plug-in assembly that the caller loaded (QingBiaoSoft.dll, or a region's
    /// .Web.Qingbiao.BLL.dll), so that later lookups use the version chosen there.
    /// </summary>
    public static class QingBiaoFactory
    {
        public static Assembly QDassembly { get; set; }
    }
}
