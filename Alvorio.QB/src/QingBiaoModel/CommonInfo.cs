namespace Alvorio.QB.QingBiaoModel
{
    /// <summary>
    /// The tool's common look (missing from the parts): the home window's designer (023's BaseForm)
    /// draws its title, unit name and buttons in GlobalQingBiao.commonInfo.font.
    /// </summary>
    public class CommonInfo
    {
        /// <summary>
        /// 字体: the font family name; the tool's other windows are drawn in 微软雅黑.
        /// </summary>
        public string font = "微软雅黑";
    }
}
