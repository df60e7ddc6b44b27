namespace Alvorio.CommonUI
{
    /// <summary>消息的种类（021 以 MessageType.Error 提示输入错误）。</summary>
    public enum MessageType
    {
        Error,
        Warning,
        Information
    }
}
