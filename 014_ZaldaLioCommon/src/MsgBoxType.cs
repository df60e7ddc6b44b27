namespace ZaldaLio.Common
{
    /// <summary>
    /// 消息框类型：决定图标与按钮。
    /// </summary>
    public enum MsgBoxType
    {
        Error,
        Warning,
        Information,
        OK,
        Question,
        QuestionOKCancel,
        QuestionYesNo,
        Known,
        ChooseHandle
    }
}
