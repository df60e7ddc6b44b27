using System;

namespace Alvorio.QB.ZLGLEntity
{
    /// <summary>
    /// 检查点检查出来的错误
    /// </summary>
    public class CheckPointError
    {
        /// <summary>
        /// 字典中检查点的类型
        /// </summary>
        public string CheckPointType { get; set; }
        /// <summary>
        /// 字典中检查点的名称
        /// </summary>
        public string CheckPointName { get; set; }
        /// <summary>
        /// 字典中检查点的要求
        /// </summary>
        public string CheckPointRequirement { get; set; }
        /// <summary>
        /// 格式word名称
        /// </summary>
        public string DocName { get; set; }
        /// <summary>
        /// 错误的简要描述
        /// </summary>
        public string ErrorSummary { get; set; }
        /// <summary>
        /// 格式错误的详细描叙
        /// </summary>
        public string ErrorSummaryDetail { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// 章节名称
        /// </summary>
        public string SectionIndex { get; set; }
        /// <summary>
        /// 页码
        /// </summary>
        public string ErrorPage { get; set; }
        /// <summary>
        /// 段落码
        /// </summary>
        public string ErrorParagraph { get; set; }
        /// <summary>
        /// 序列下标
        /// </summary>
        public string ErrorRun { get; set; }
    }
    /// <summary>
    /// Result of reading the unit name from the hardware key. Check IfReadSuccess before using
    /// DWName; when the read fails, ErrorMsg holds the reason.
    /// </summary>
    public class KeyDWEntity
    {
        /// <summary>
        /// 是否读取成功
        /// </summary>
        public bool IfReadSuccess { get; set; }
        /// <summary>
        /// 读取失败原因
        /// </summary>
        public string ErrorMsg { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string DWName { get; set; }
    }
    /// <summary>
    /// Result of reading the key's serial numbers. ShellNo and SerialNo are two separate values, so
    /// neither one can stand in for the other. Check IfReadSuccess before using them.
    /// </summary>
    public class KeyNoEntity
    {
        /// <summary>
        /// 是否读取成功
        /// </summary>
        public bool IfReadSuccess { get; set; }
        /// <summary>
        /// 读取失败原因
        /// </summary>
        public string ErrorMsg { get; set; }
        /// <summary>
        /// 标狗序列号
        /// </summary>
        public string ShellNo { get; set; }
        /// <summary>
        /// 驱动序列号
        /// </summary>
        public string SerialNo { get; set; }
    }
    /// <summary>
    /// Result of reading the key's validity period. The failure text here is named ErrMsg, not
    /// ErrorMsg as in the other key results, so code handling all three cannot share one property
    /// name. StartDate and EndDate are plain strings, so callers must parse them before comparing
    /// dates.
    /// </summary>
    public class KeyValidateEntity
    {
        /// <summary>
        /// 是否读取成功
        /// </summary>
        public bool IfReadSuccess { get; set; }
        /// <summary>
        /// 读取失败原因
        /// </summary>
        public string ErrMsg { get; set; }
        /// <summary>
        /// 有效期开始时间
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 有效期结束时间
        /// </summary>
        public string EndDate { get; set; }
    }
    /// <summary>
    /// 文件图片实体
    /// </summary>
    public class PicEntity
    {
        /// <summary>
        /// 图片编号
        /// </summary>
        public string Num { get; set; }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string PicPath { get; set; }
    }
    /// <summary>
    /// 链接实体
    /// </summary>
    public class UrlEntity
    {
        /// <summary>
        /// Display name of the link.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Link target, stored as an unchecked string.
        /// </summary>
        public string UrlPath { get; set; }
    }
    /// <summary>
    /// 图片规范实体
    /// </summary>
    public class PicParmEntity
    {
        /// <summary>
        /// 图片宽度(cm)
        /// </summary>
        public string PicWidth { get; set; }
        /// <summary>
        /// 图片高度(cm)
        /// </summary>
        public string PicHeight { get; set; }
        /// <summary>
        /// 图片最小DPI值
        /// </summary>
        public string PicMinDPI { get; set; }
    }
    /// <summary>
    /// js进度条问题
    /// </summary>
    public class Progress
    {
        /// <summary>
        /// 进度值
        /// </summary>
        public int ProgressValue { get; set; }
        /// <summary>
        /// 进度信息
        /// </summary>
        public string ProgressMsg { get; set; }
    }
}
