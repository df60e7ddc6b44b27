using System;
using ZaldaLio.Common;

namespace Alvorio.CommonUI.Forms
{
    /// <summary>按钮样式：只有“确定”一个按钮。</summary>
    public enum MessageFormType
    {
        OK
    }

    /// <summary>显示方式：Support 为需要服务支持的提示（如 XSD 校验的回执）。</summary>
    public enum AlvorioMsgFormShowType
    {
        Normal,
        Support
    }

    /// <summary>
    /// 清标工具的消息窗体。整数类型与 ZaldaLio.Common 的 MsgBoxType 相同（1 警告，2 提示，4 是/否询问），
    /// 其余几种写法各对应其中一种。
    /// </summary>
    public class MessageForm : ZaldaLio.Common.MessageForm
    {
        /// <summary>窗体样式（009 的升级程序用 Normal）。</summary>
        public enum DialogStyle
        {
            Normal
        }

        public MessageForm(string message, int msgType)
            : base(message, msgType, null)
        {
        }

        public MessageForm(string message, int msgType, Exception ex, string msgTitle, string btn1Text, string btn2Text,
            int msgWidth = 0, int msgHeight = 0, bool showPic = true)
            : base(message, msgType, ex, msgTitle, btn1Text, btn2Text, msgWidth, msgHeight, showPic)
        {
        }

        public MessageForm(string message, MessageFormType type)
            : base(message, MsgBoxType.OK, null)
        {
        }

        public MessageForm(string message, MessageType type)
            : base(message, type == MessageType.Error ? MsgBoxType.Error
                : type == MessageType.Warning ? MsgBoxType.Warning : MsgBoxType.Information, null)
        {
        }

        public MessageForm(string message, DialogStyle style)
            : base(message, MsgBoxType.Information, null)
        {
        }

        public MessageForm(string message, AlvorioMsgFormShowType showType)
            : base(message, showType == AlvorioMsgFormShowType.Support ? MsgBoxType.Warning : MsgBoxType.Information, null)
        {
        }
    }
}
