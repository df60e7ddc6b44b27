namespace ZaldaLio.Common.Enum
{
    /// <summary>
    /// 模块窗体的打开方式。0（blank）为独立弹出窗体，其余在主窗体中打开或按各自含义处理。
    /// </summary>
    public enum FormTarget
    {
        blank = 0,
        tab,
        web,
        rHome,
        Normal,
        none,
        Dialog,
        DialogForm,
        ModalWindow,
        Window,
        NewForm,
        SubForm,
        Container,
        ExternalBrowser
    }
}
