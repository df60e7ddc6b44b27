namespace ZaldaLio.Common
{
    /// <summary>
    /// 可选的界面皮肤（与主窗体皮肤列表对应）。
    /// </summary>
    public enum SkinType
    {
        Blue,
        Gray
    }
}
