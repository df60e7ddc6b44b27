namespace ZaldaLio.Common
{
    /// <summary>
    /// 消息框类型：决定图标与按钮。MessageForm 以整数接收，程序中也直接写数字（2 为信息提示，4 为是/否询问）。
    /// </summary>
    public static class MsgBoxType
    {
        public const int Error = 0;
        public const int Warning = 1;
        public const int Information = 2;
        public const int OK = 3;
        public const int Question = 4;
        public const int QuestionOKCancel = 5;
        public const int QuestionYesNo = 6;
        public const int Known = 7;
        public const int ChooseHandle = 8;
    }
}
