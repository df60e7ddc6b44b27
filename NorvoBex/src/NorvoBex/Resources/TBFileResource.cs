namespace NorvoBex.Resources
{
    /// <summary>
    /// The texts of the QR-code signing form (QrLogin.QrLoginForm), missing from the parts. BI, BK
    /// and BM are the texts its twin QrCodeLogin.QrLoginForm writes out; AJ (the app's name when the
    /// setting AppName is not there) and BJ (the time-out notice, {0} the app's name) are not in the
    /// parts and are plain texts.
    /// </summary>
    internal static class TBFileResource
    {
        internal static string TBFileCA_AJ { get { return "手机签章App"; } }
        internal static string TBFileCA_BJ { get { return "二维码已过期，请刷新后用{0}重新扫码"; } }
        internal static string TBFileCA_BI { get { return "确认"; } }
        internal static string TBFileCA_BK { get { return "初始化二维码错误，请检查服务器连接是否正常,连接的服务为{0}"; } }
        internal static string TBFileCA_BM { get { return "您确认取消扫码签章吗？"; } }
    }
}
