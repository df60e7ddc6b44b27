/*
 * Holds parsed values in public fields only, including path arrays and checked points; it has no
 * methods, defaults or checks.
 */
using System.Windows.Forms;

namespace Alvorio.QB.QingBiaoModel
{
    /// <summary>
    /// 获取文件后自动解析所需字段
    /// </summary>
    public class AnBiaoJson
    {
        public string XiaQuCode;
        public string MethodName;
        public string[] filePath;
        public string file;
        public string anbiaoFormatPath;
        public string DQArea;
        public string DanWeiName;
        public string[] CheckedPoint;

    }
}
